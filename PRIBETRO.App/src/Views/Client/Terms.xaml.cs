/*
 * Shows the service terms as a fixed HTML document in a web view and lets the user accept them for
 * one person group. The user first ticks a checkbox frame, then taps a confirmation box to send
 * the acceptance. The constructor stores the group id, builds the HTML and hands it to the web
 * view. AcceptTerms is the only place that toggles the page between its unticked and ticked
 * states. On each tick it calls AddTapGestureRecognizer, which attaches an async handler to
 * termsContainer. That handler sends the stored group id through UserService.Sign and, on success,
 * notifies the menu page and replaces the main page with Index. IsChecked and the gesture
 * recognizer list of termsContainer are the shared state that keeps the two branches of
 * AcceptTerms in step.
 */
using System;
using PRIBETRO.App.Code;
using PRIBETRO.App.Components;
using PRIBETRO.App.Models;
using PRIBETRO.App.Models.Client.JSON;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using PRIBETRO.App.Views.Index;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace PRIBETRO.App.Views.Client
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Terms : ContentPage
    {
        /// <summary>
        /// Private auto-property, since no access modifier is given. Only the constructor and
        /// AcceptTerms write it, and only AcceptTerms reads it, to choose a branch. Trace: it
        /// starts false, so the first checkbox tap sets it true and attaches the confirmation tap.
        /// The second tap sets it false and clears that tap, and the third tap makes it true again.
        /// </summary>
        bool IsChecked { get; set; }
        /// <summary>
        /// Assigned once in the constructor and never changed afterwards. The tap handler reads
        /// this property when the tap fires, not when the recognizer is attached. Because nothing
        /// else writes it, every Sign request sends the same value the page was created with.
        /// </summary>
        long PersonGroupId { get; set; }
        
        /// <summary>
        /// The page starts unticked, and the confirmation box does nothing until the checkbox is
        /// ticked. personGroupId is kept unchanged and later sent as the group whose terms are
        /// being accepted.
        /// </summary>
        public Terms(long personGroupId)
        {
            // InitializeComponent must run first, because it creates webview, termsContainer,
            // termsText and imgCheckbox, which the rest of the constructor and the handlers use.
            InitializeComponent();
            // This runs before any content is set, so the iOS safe-area setting is in place when
            // the page first lays out.
            Initialize();
            // Starting false matches the XAML defaults: the gray background, the black text and
            // the checkboxTerms.png image. AcceptTerms relies on this to decide which branch to
            // take on the first tap.
            this.IsChecked = false;
            // Stored before any confirmation handler exists. The handler is only attached later by
            // AcceptTerms, after the constructor has returned, so the id is always set by the time
            // a Sign request can be built.
            this.PersonGroupId = personGroupId;

            // An HtmlWebViewSource renders the string it is given instead of loading a remote
            // address. The styling sits in an inline style element and the markup references no
            // external files, so no BaseUrl is set.
            var htmlSource = new HtmlWebViewSource();

            // The terms are a fixed inline HTML document built by string concatenation. Any change
            // to the wording the user agrees to must be made here. Adjacent pieces are joined with
            // no separator, so each piece needs its own leading space where words would otherwise
            // run together.
            htmlSource.Html = "<!DOCTYPEhtml>" +
                "<body>" +
                " <style> html { font-family: sans-serif; font-size: 16px; padding: 20px; } h1 { color: black; font-size: 1.4em; margin: 20px" +
                "0; } h2 { color: rgb(7, 18, 81); font-size: 1.1em; margin: 20px" +
                "0; } p { font-size: 1em; line-height: 1.8; } li { padding: 8px" +
                "0; } </style> <h1>TERMO DE SERVIÇO –" +
                " CONTRATO DE PRESTAÇÃO DE SERVIÇOS DE GESTÃO (OU ADMINISTRAÇÃO) DE PAGAMENTO</h1> <h2>1. DEFINIÇÕES</h2>" +
                " <p>1.1. Para o perfeito entendimento e interpretação do Termo de Serviço, fica estabelecido que:</p>" +
                " <p>a) BRARALIA CONTA DIGITAL: empresa sediada na Rua Exemplo, 100, Vila Modelo – MG 5º Andar, sob razão Social: Vertente Sistemas S.A., CNPJ 00.000.000/0001-00." +
                " Interligada a instituições de pagamentos (IP), autorizadas pelo Banco Central, sob o arranjo de pagamentos reguladas pela lei 12.865/13.</p>" +
                " <p>b) USUÁRIO: é a pessoa física e/ou jurídica que contrata/utiliza o serviço.</p>" +
                " <p>c) CONTA: conta de registro de crédito e/ou débito detida em nome do USUÁRIO para a execução dos saques e recebimentos dos recursos e/ou transações de pagamento através do aplicativo.</p>" +
                " <p>d) INSTRUMENTO DE PAGAMENTO: é o dispositivo utilizado para a execução da transação de pagamento.</p>" +
                " <p>e) CICLO DE LIQUIDAÇÃO: é o período de tempo entre a transferência do crédito em sua conta que o USUÁRIO tem junto ao aplicativo para a sua conta bancária cadastrada.</p>" +
                " <p>f) COMPENSAÇÃO: é um conjunto de procedimentos que permite a transferência dos valores compensados do meio de pagamento à conta de titularidade do USUÁRIO cadastrado no aplicativo.</p>" +
                " <p>g) SMS (SHORT MESSAGE SERVICE): Serviço de envio de mensagens por meio de telefone móvel.</p>" +
                " <p>h) CENTRAL DO CLIENTE: é o serviço de suporte técnico disponibilizado ao USUÁRIO por meio eletrônico.</p>" +
                " <p>i) OPERAÇÃO: a operação entre o USUÁRIO e o sacado.</p>" +
                " <p>j) SACADO: aquele responsável pelo pagamento do instrumento de pagamento (boleto bancário ou outro meio de pagamento).</p>" +
                " <p>k) REMUNERAÇÃO: valores cobrados pelos Serviços Prestados.</p>" +
                " <p>l) PROPRIEDADE INTELECTUAL: Todos os direitos de propriedade intelectual, sem limitação, toda e qualquer patente, marca registrada, nome comercial, nome empresarial (inclusive nomes de domínio e URL), softwares, direito autoral, desenho registrado, direito a banco de dados, direito a desenho não registrado (inclusive direitos sobre semicondutores) ou https://conta-digital.braralia.example" +
                " proteção de propriedade intelectual ou industrial e qualquer pedido de proteção dessa natureza, e todos os direitos sobre processos sigilosos, direitos morais, conhecimento técnico e invenções (passíveis ou não de registro ou patente), ou outras Informações Confidenciais, em cada caso, registrados ou não registrados, inclusive os pedidos de concessão de tais direitos e todos os outros direitos ou formas correlatas de proteção, em qualquer parte do mundo.</p>" +
                " <p>m) INSTITUIDOR DE MEIO DE PAGAMENTO: pessoa jurídica responsável pelo Arranjo de pagamento, podendo ser uma administradora de cartão de crédito, uma instituição financeira e/ou pessoa jurídica que tenha desenvolvido e/ou disponibilize um determinado meio de pagamento/ recebimento.</p>" +
                " <p>n) MEIO DE PAGAMENTO: : é um conjunto de regras e procedimentos que disciplina a prestação de serviço de pagamento, previsto na Lei 12.865/2013 e nas normas infra legais do Banco Central do Brasil e do Conselho Monetário Nacional.</p>" +
                " <p>o) INSTITUIÇÃO DE PAGAMENTO: pessoa jurídica que, através de contratos firmados com um ou mais Instituidores de Arranjos de Pagamentos, tem como atividade principal ou acessória, a prestação de serviços relacionados, direta ou indiretamente, com o gerenciamento dos Meios de Pagamento.</p>" +
                " <p>p) LEI APLICÁVEL: Lei nº 12.865, de 9 de outubro de 2013, as Resoluções do Conselho Monetário Nacional e as Circulares do Banco Central do Brasil aplicáveis aos Arranjos de pagamento e às Instituições de Pagamento que integram o Sistema de Pagamentos Brasileiro (SPB) e a legislação aplicável aos contratos em geral.</p>" +
                " <p>q) BACEN: Banco Central do Brasil.</p>" +
                " <p>r) SERVIÇO (S): são conjuntos de ferramentas e serviços online oferecidos pela BRARALIA CONTA DIGITAL e seus prestadores de serviços ao USUÁRIO. Os serviços são fornecidos por meio do aplicativo móvel ou plataforma web BRARALIA CONTA DIGITAL, acessados por meio de dispositivos próprios de responsabilidade do USUÁRIO, tendo por escopo a gestão de cobrança, cobrança efetiva e acompanhamento do pagamento.</p>" +
                " <p>s) LIQUIDAÇÃO: é a transferência bancária realizada pela BRARALIA CONTA DIGITAL e seus prestadores de serviços à conta bancária do USUÁRIO cadastrada no aplicativo/plataforma web dos valores líquidos pagos pelo sacado.</p>" +
                " <p>t) VALOR DE LIQUIDAÇÃO: Valor líquido (valor bruto do pagamento recebido do sacado ededuzido da remuneração devida a BRARALIA CONTA DIGITAL e seus prestadores de serviços , a ser transferido à conta bancária do USUÁRIO cadastrada.</p>" +
                " <p>u) KYC (KNOW YOUR CUSTOMER - CONHEÇA O SEU CLIENTE): é o processo realizado pelo BRARALIA CONTA DIGITAL com o objetivo de atender ao requisito de análise do cliente estipulado pelos Instituidores dos Meios de Pagamento ou pelas autoridades competentes.</p>" +
                " <h2>2. OBJETO</h2> <p>2.1. O presente Termo tem por objeto a prestação de serviços de gestão de cobrança e pagamento, cobrança efetiva e acompanhamento de pagamento, que consiste no fornecimento de uma ferramenta online (aplicativo/plataforma web) ao USUÁRIO, de maneira https://conta-digital.braralia.example" +
                " a lhe permitir a cobrança, o acompanhamento e o recebimento de pagamentos do sacado. Em contrapartida, devido aos serviços prestados, haverá o pagamento da remuneração, pelo USUÁRIO.</p>" +
                " <p>2.2. O USUÁRIO se declara ciente de que o “Serviço” não é e nem se destina a ser comparável aos serviços financeiros oferecidos por instituições bancárias ou administradores de cartão de crédito, consistindo em modelo de facilitação de Gestão de Cobrança/ Pagamento/ Recebimento entre o USUÁRIO e o sacado.</p>" +
                " <p>2.3. O serviço será prestado nos formatos abaixo ofertados:</p>" +
                " <p>a) Conta Gratuita: acesso gratuito ao Aplicativo/Plataforma Web;</p>" +
                " <p>b) O USUÁRIO pagará a BRARALIA CONTA DIGITAL uma remuneração, em contraprestação, conforme estabelecido em cláusula específica do presente Instrumento.</p>" +
                " <p>2.4. Para a consecução do objeto disposto na cláusula 2.1., o instrumento de pagamento adotado pela BRARALIA CONTA DIGITAL é o “boleto bancário”. Fica a critério, todavia, da BRARALIA CONTA DIGITAL e seus prestadores de serviços disponibilizarem outros instrumentos de pagamento, caso seja de sua conveniência comercial e tecnológica.</p>" +
                " <p>2.5. Fica expressamente ajustado entre as partes que a BRARALIA CONTA DIGITAL e seus prestadores de serviços não é de maneira alguma responsável, principal ou solidariamente, por qualquer valor devido pelo sacado ao USUÁRIO, sendo vedada, portanto, a cobrança ou imputação de obrigação a BRARALIA CONTA DIGITAL e seus prestadores de serviços quanto ao inadimplemento do sacado de eventuais créditos.</p>" +
                " <p>2.6. A BRARALIA CONTA DIGITAL se reserva ao direito de, a qualquer momento, alterar a ferramenta fornecida via aplicativo móvel ou plataforma web, bem como alterar as opções de contas, valores e formatos a serem ofertados ao USUÁRIO, em conformidade à cláusula 15ª.</p>" +
                " <h2>3. DO ACESSO AO SERVIÇO </h2>"+ 
                " <p>3.1. Para utilizar o Serviço, o USUÁRIO deverá se cadastrar como pessoa física, inserindo os dados exigidos no formulário online disponível no aplicativo e na plataforma web BRARALIA CONTA DIGITAL, devendo possuir o equipamento e software necessários à utilização do serviço, que deverão estar conectados à internet, sendo de sua obrigação deixar todos os seus dados atualizados.</p>" +
                " <p>3.2. O USUÁRIO poderá, ainda, cadastrar uma pessoa jurídica, desde que ele seja o titular da pessoa jurídica, individual ou da EIRELE, desde que ele faça parte do quadro societário na hipótese de sociedade Limitada ou desde que seja “detentor de procuração” outorgada pelo titular da pessoa.</p>" +
                " <p>3.3. O USUÁRIO deverá possuir e cadastrar no aplicativo ao menos uma conta bancária de sua própria titularidade como pessoa física (CPF) ou ao menos uma conta bancária da pessoa jurídica cadastrada (CNPJ) junto a uma instituição financeira devidamente constituída e autorizada a funcionar no território nacional, a ser mantida durante toda a vigência deste Termo ou, na hipótese de o USUÁRIO deixar de movimentar a conta bancária cadastrada, ele deverá prestar de imediato a informação a BRARALIA CONTA DIGITAL, realizando, para tanto, a alteração no formulário online disponível no aplicativo. https://conta-digital.braralia.example</p>" +
                " <h2>4. DAS INTERRUPÇÕES, GARANTIAS E RESPONSABILIDADES</h2> <p>4.1. A BRARALIA CONTA DIGITAL e seus prestadores de serviços empreenderão esforços comercialmente razoáveis para tornar o serviço disponível, no mínimo, 99% (noventa e nove por cento) durante cada Ano de Serviço. Todavia, o Serviço poderá ser interrompido, sem que haja qualquer direito de indenização ou compensação ao USUÁRIO, para:</p>" +
                " <ol type='a'>" +
                " <li>Manutenções técnicas e/ou operacionais que exijam o desligamento temporário do sistema ou impossibilitem o acesso a ele.</li>" +
                " <li>Casos fortuitos e de força maior.</li>" +
                " <li>Ações de terceiros que impeçam a prestação.</li>" +
                " <li>Interrupção ou suspensão da prestação dos serviços de telecomunicações. Ocorrências de falhas no sistema de transmissão e/ou roteamento no acesso à Internet.</li>" +
                " </ol>" +
                " <h2>5. DAS INFORMAÇÕES DADAS PELO USUÁRIO</h2> <p>5.1. Para se cadastrar, abrir e manter uma conta, o USUÁRIO deverá possuir um endereço de email e telefone celular válidos e informá-los a BRARALIA CONTA DIGITAL no campo correspondente do formulário online disponível no aplicativo móvel e na plataforma Web, cujas informações serão utilizadas para validação de seu cadastro ou conta para o uso do serviço.</p>" +
                " <p>5.2. O USUÁRIO deverá ter preenchido o formulário online com informações precisas, verdadeiras e completas, conforme solicitadas pela BRARALIA CONTA DIGITAL. O USUÁRIO se responsabiliza civil e criminalmente pela veracidade e exatidão das informações fornecidas no formulário enviado a BRARALIA CONTA DIGITAL e seus prestadores de serviços.</p>" +
                " <p>5.3. Para a validação do cadastro, a BRARALIA CONTA DIGITAL e seus prestadores de serviços poderá, a seu exclusivo critério, solicitar ao USUÁRIO a apresentação de cópias do RG (Registro Geral) e do CPF (Comprovante de Inscrição e de Situação Cadastral), que poderão ser substituídas pela cópia da CNH (Carteira Nacional de Habilitação), desde que esteja no seu prazo de validade.</p>" +
                " <p>5.4. Na hipótese de o USUÁRIO cadastrar uma pessoa jurídica de sua titularidade, ele deverá, impreterivelmente, informar o número do CNPJ (Cadastro Nacional de Pessoa Jurídica) a ser inserido em local específico no formulário online.</p>" +
                " <p>5.5. O USUÁRIO terá uma senha (password) pessoal e intransferível para o uso do serviço, a qual deverá ser informada, juntamente com seu e-mail cadastrado (login), toda vez que o USUÁRIO desejar acessar a sua conta e utilizar o serviço. O USUÁRIO se obriga a manter a sua senha em sigilo e não revelar a terceiro, respondendo, individualmente, por eventuais revelações a terceiros.</p>" +
                " <p>5.6. . A BRARALIA CONTA DIGITAL e seus prestadores de serviços se reservam ao direito de:</p>" +
                " <ol type='a'>" +
                " <li>Verificação de identidade. A qualquer tempo o USUÁRIO autoriza a BRARALIA CONTA DIGITAL e seus prestadores de serviços, diretamente ou por meio de terceiros, a fazer todas as consultas e/ ou solicitações consideradas https://conta-digital.braralia.example" +
                " para validar sua identidade e informações. Nesse sentido, poderá ser solicitado (i) que o USUÁRIO apresente documentos ou informações adicionais, (ii) número de CPF/CNPJ, (iii) que o USUÁRIO siga alguns passos para confirmar que é o titular do e-mail, do celular, ou conta bancária informada, dentre outras solicitações.</li>" +
                " <li>Autorização de relatório de crédito. O USUÁRIO autoriza a BRARALIA CONTA DIGITAL e seus prestadores de serviços a obterem seu relatório de crédito pessoal e/ou comercial junto a um birô de crédito como, entre outros, o SPC e a SERASA. Além disso, o USUÁRIO autoriza a BRARALIA CONTA DIGITAL e seus prestadores de serviços a obterem seu relatório de crédito pessoal e/ou comercial sempre que houver razões e/ou indícios do nível de risco associado à sua conta.</li>" +
                " <li>Atualização das informações. O USUÁRIO deverá manter atualizado seu cadastro, essencialmente os dados de sua conta bancária e dados pessoais.</li>" +
                " </ol>" +
                " <p>5.7. O USUÁRIO se obriga a tomar todas as cautelas necessárias a fim de evitar que terceiros utilizem a sua conta e consequentemente o serviço. O USUÁRIO se responsabiliza pelas operações realizadas em seu nome por terceiros, ainda que sem sua autorização, caso esses terceiros tenham/ tiveram, sem culpa exclusiva da BRARALIA CONTA DIGITAL e seus prestadores de serviços, acesso à senha ou a outros dados do USUÁRIO, de forma a realizar em nome dele quaisquer operações.</p>" +
                " <p>5.8. Como já disposto, o USUÁRIO poderá ter contas vinculadas ao seu CPF e ao CNPJ da empresa na qual ele figura como o único titular ou como sócio. No entanto, a liquidação/ transferência do crédito será realizada à conta corrente bancária cadastrada na Conta daquele que faturar. No caso da “Conta – CNPJ”, a liquidação/transferência do numerário poderá ser realizada à conta bancária cadastrada da própria pessoa jurídica (CNPJ) que faturou ou à conta bancária do titular - pessoa física (CPF).</p>" +
                " <p>5.9. Considerando que a liquidação não se dará – de maneira alguma - por transferência para conta de terceiro ou saque direto, na hipótese de falecimento do USUÁRIO, o seu herdeiro deverá apresentar Formal/Escritura de Partilha ou Adjudicação, que indique precisamente o nome do beneficiário/herdeiro e o valor do numerário, assim como deverá indicar uma conta para transferência.</p>" +
                " <h2>6. SEGURANÇA DE DADOS E DE INFORMAÇÕES</h2> <p>6.1. A BRARALIA CONTA DIGITAL e seus prestadores de serviços utilizam tecnologia de codificação e também outras tecnologias, a fim de proteger as informações confidenciais do USUÁRIO de acessos não autorizados (fraude interna, externa, hackers, entre outros).</p>"+ 
                " <p>6.2. A BRARALIA CONTA DIGITAL e seus prestadores de serviços irão gerenciar a segurança dos dados e das informações, com esforços razoáveis, para restringir o acesso não autorizado.</p>" +
                " <p>6.3. A BRARALIA CONTA DIGITAL e seus prestadores de serviços garantem que: (i) as informações e os dados sob sua responsabilidade serão devidamente salvos diariamente em cópia de segurança e que as configurações necessárias à recuperação dos dados estarão sempre funcionando; e (ii) medidas adequadas estejam implantadas viabilizando a continuidade dos Serviços, em caso de interrupção imprevista dos serviços.</p>" +
                " <h2>7. DAS INFORMAÇÕES DO SACADO</h2> <p>"+
                "7.1. O USUÁRIO obriga-se a emitir o boleto bancário a quem efetivamente é o responsável por seu pagamento, devendo inserir todos os dados do sacado e outras informações no sistema, conforme disponibilizado no cadastro de sacado/cliente do Serviço, responsabilizando-se pela veracidade das informações fornecidas sobre o sacado. Com efeito, na hipótese de o USUÁRIO alimentar dados equivocados no sistema ou indicar terceiro/sacado, que não tem responsabilidade pelo pagamento, o USUÁRIO assumirá, única e exclusivamente, as eventuais consequências jurídicas e comerciais decorrentes.</p>" +
                " <p>7.2. A qualquer tempo a BRARALIA CONTA DIGITAL e seus prestadores de serviços reservam-se ao direito de contatar o sacado para validar a veracidade das informações, bem como o reconhecimento da transação/emissão do boleto bancário ou de outro meio de pagamento solicitada pelo USUÁRIO. Em caso de sinalização negativa de legitimidade e veracidade das informações, a BRARALIA CONTA DIGITAL e seus prestadores de serviços poderão efetuar o cancelamento/bloqueio da conta.</p>" +
                " <h2>8. DA REMUNERAÇÃO, DAS DESPESAS E DOS TRIBUTOS </h2>" +
                " <p>8.1. Pela contraprestação do Serviços, disponibilizados pela BRARALIA CONTA DIGITAL e seus prestadores de serviços ao USUÁRIO, os valores devidos serão correspondentes às condições que foram estabelecidas e acordadas entre BRARALIA CONTA DIGITAL e USUÁRIO.</p>" +
                " <p>8.2. Sempre que houver alteração quanto ao valor da remuneração, a BRARALIA CONTA DIGITAL informará e prestará as devidas informações no aplicativo (Resumo da Cobrança), sendo vedada a possibilidade ao USUÁRIO, para todos os efeitos, alegar ignorância ou desconhecimento do novo valor para fundamentar o inadimplemento da remuneração, para cancelar a ordem de pagamento, ou para solicitar o ressarcimento entre a diferença do valor revisado e o valor praticado anteriormente.</p>" +
                " <p>8.3. Na hipótese de o sacado inadimplir determinado boleto bancário e o USUÁRIO não pagar a remuneração devida a BRARALIA CONTA DIGITAL e seus prestadores de serviços relativa a tal boleto, este poderá, a seu critério, descontar o pagamento da remuneração em aberto em outro boleto bancário, independentemente de quem seja o sacado.</p>" +
                " <p>8.4. Cada parte será somente responsável pelo pagamento dos tributos que são devidos em decorrência direta ou indireta de sua atividade, de acordo com a responsabilidade do contribuinte, conforme definido na legislação tributária. Com efeito, nenhuma parte se responsabilizará, subsidiariamente ou solidariamente, pelo pagamento de tributos que sejam obrigação da outra parte.</p>" +
                " <h2>9. DOS BOLETOS DE PAGAMENTO/BANCÁRIO EMITIDOS E DOS CRÉDITOS EM CONTA</h2>" +
                " <p>9.1. O USUÁRIO poderá consultar o andamento da compensação e liquidação dos boletos emitidos (Ciclo de Liquidação), assim como os créditos depositados em sua Conta, a qualquer momento, por meio de mecanismos disponibilizados pela BRARALIA CONTA DIGITAL e seus prestadores de serviços no aplicativo móvel e ou na plataforma Web, sendo que as informações são atualizadas automaticamente no sistema.</p>" +
                " <p>9.2. Os créditos existentes na Conta do USUÁRIO não sofrerão qualquer correção monetária, acréscimo de juros ou qualquer tipo de atualização financeira, permanecendo inalterados por todo o prazo em que forem mantidos na Conta. A BRARALIA CONTA DIGITAL e seus prestadores de serviços não terão qualquer responsabilidade pela desvalorização ou desatualização monetária do valor dos créditos mantidos pelo USUÁRIO em sua Conta. A BRARALIA CONTA DIGITAL e seus prestadores de serviços poderão receber juros sobre os valores que mantiver em seu nome.</p>" +
                " <p>9.3. Os prazos e procedimentos relativos à liquidação dos créditos à conta bancária doUSUÁRIO estão estabelecidos na cláusula 12, que trata da liquidação.</p>" +
                " <h2>10. DA LIQUIDAÇÃO </h2>" +
                " <p>10.1. A BRARALIA CONTA DIGITAL e seus prestadores de serviços somente realizarão a liquidação dos montantes processados quando receberem as referidas quantias das Instituições Financeiras, isto é, somente quando o crédito já estiver disponível na conta do USUÁRIO.</p>" +
                " <p>10.2. O USUÁRIO reconhece que a BRARALIA CONTA DIGITAL e seus prestadores de serviços não têm influência sobre a duração dos períodos de compensação praticados pelas Instituições Financeiras.</p>" +
                " <p>10.3. Esclarece-se, ainda, que a BRARALIA CONTA DIGITAL e seus prestadores de serviços são obrigados a seguir as Regras de cada Instituidor de Meio de Pagamento e de Instituições Financeiras e não tem qualquer controle sobre elas.</p>" +
                " <h2>11. DA PROIBIÇÃO DE PRÁTICAS ILÍCITAS E IMORAIS E DAS OBRIGAÇÕES DO USUÁRIO</h2>" +
                " <p>11.1. O Serviço não poderá ser utilizado de forma alguma em desacordo com o previsto e autorizado no presente Instrumento. Ainda, o USUÁRIO se obriga a respeitar:</p>" +
                " <ol type='a'>" +
                " <li>as cláusulas e condições do presente Termo.</li>" +
                " <li>a Política de Privacidade e as Regras de Uso do aplicativo.</li>" +
                " <li>a legislação brasileira aplicável, inclusive as normas de proteção ao consumidor.</li>" +
                " </ol>" +
                " <p>11.2. Ainda, em hipótese alguma o USUÁRIO poderá utilizar o serviço para:</p>" +
                " <ol type='a'>" +
                " <li>prestação de serviço, que origina a gestão do pagamento e recebimento, seja ilícita ou contrária à moral ou aos bons costumes, ou que viole este Termo ou a política de privacidade, ou cuja finalidade seja a de fraudar a lei ou os direitos de terceiros.</li>" +
                " <li>utilizar indevidamente o login e senha de terceiros.</li>" +
                " <li>utilizar para fins ilegais ou em desacordo com a legislação brasileira ou ainda que caracterizem prática tipificada como crime.</li>" +
                " </ol>" +
                " <p>11.3. São obrigações do USUÁRIO, além das demais previstas neste instrumento e na legislação aplicável:</p>" +
                " <ol type='a'>" +
                " <li>pagar a remuneração devida.</li>" +
                " <li>ser o único responsável pelo uso e guarda do login e senha de acesso ao Serviço, obrigando se a honrar todos os compromissos financeiros e/ou legais daí resultantes.</li>" +
                " <li>utilizar o software colocado à sua disposição somente para os fins estabelecidos no presente.</li>" +
                " </ol>" +
                " <p>11.4. O USUÁRIO será o único e exclusivo responsável pela utilização do Serviço, respondendo perante a BRARALIA CONTA DIGITAL e/ou terceiros pelos danos e prejuízos, inclusive lucros cessantes que vier a ocasionar em razão da má utilização do mesmo.</p>" +
                " <p>11.5. O USUÁRIO será o único responsável pelas infrações que cometer quanto ao direito de uso dos softwares ou outro processo de execução protegido por marcas e patentes relacionados a este instrumento, respondendo diretamente por quaisquer indenizações, taxas ou comissões que forem devidas, bem como por quaisquer reclamações resultantes de sua utilização inadequada.</p>" +
                " <p>11.6. O USUÁRIO não poderá alterar endereços de máquinas, ou o IP (Internet Protocol) de rede ou de correio eletrônico, na tentativa de responsabilizar terceiros ou ocultar sua identidade ou autoria. Na hipótese de ocorrência dos casos aqui mencionados, a BRARALIA CONTA DIGITAL e seus prestadores de serviços poderão disponibilizar a qualquer tempo às autoridades competentes toda e qualquer informação sobre o USUÁRIO, bem como cancelar sua Conta sem prévio aviso, respondendo este civil e penalmente pelos atos praticados.</p>" +
                " <p>11.7. O USUÁRIO assumirá toda e qualquer responsabilidade civil e criminal perante a BRARALIA CONTA DIGITAL e terceiros pelo descumprimento das obrigações, pela inexatidão das declarações e por qualquer outra conduta ilícita cometida, sob pena de indenizar prontamente a BRARALIA CONTA DIGITAL e/ou terceiros pelos prejuízos decorrentes de tais descumprimentos e ilícitos.</p>" +
                " <p>11.8. Na ocorrência de ação, ato ou procedimento administrativo ou judicial ajuizados pelo (s) sacado (s) em face da BRARALIA CONTA DIGITAL e seus prestadores de serviços , o USUÁRIO se compromete a requerer a exclusão e/ou substituição dela no polo passivo ou, caso esta exclusão e/ou substituição não sejam deferidas, a arcar com os custos de honorários advocatícios e custas judiciais. O USUÁRIO concorda, ainda, que a BRARALIA CONTA DIGITAL e seus prestadores de serviços os denunciarão à lide ou o chamarão ao processo, se necessário.</p>" +
                " <p>11.9. O USUÁRIO se compromete a assumir quaisquer débitos, independentemente da natureza, oriundos de ações, atos e procedimentos administrativos ou judiciais interpostos pelo sacado em face da BRARALIA CONTA DIGITAL e seus prestadores de serviços , inclusive os débitos apurados em acordo administrativo ou judicial celebrado a critério da BRARALIA CONTA DIGITAL e seus prestadores de serviços , responsabilizando-se o USUÁRIO, para todos os fins e efeitos de direito, de forma exclusiva, solidária entre si, incomunicável e irretratável pelo adimplemento de todas as respectivas obrigações e/ou condenações decorrentes de mencionadas ações, atos e procedimentos administrativos e judiciais.</p>" +
                " <p>11.10. Todas as despesas judiciais e/ou extrajudiciais, como custas processuais, honorários de advogado, acordos, obrigações e/ou condenações, decorrentes de ações, atos ou procedimentos administrativos e/ou judiciais resultantes de ilícitos contratuais e/ou ilegalidades cometidos pelo USUÁRIO e eventualmente despendidos/antecipados pela BRARALIA CONTA DIGITAL e seus prestadores de serviços , serão única e exclusivamente suportadas pelo USUÁRIO. Para a efetivação do ressarcimento, a BRARALIA CONTA DIGITAL e seus prestadores de serviços poderão realizar diretamente descontos das quantias constantes na Conta do USUÁRIO e, caso inexista crédito em Conta, mediante o encaminhamento de boleto bancário ao USUÁRIO para a realização do pagamento, sem prejuízo da cobrança de juros, correção monetária e multa.</p>" +
                " <h2>12. DIREITOS DE PROPRIEDADE INTELECTUAL</h2>" +
                " <p>12.1. Cada Parte reconhece os direitos de Propriedade Intelectual da outra, registrados ou não.</p>" +
                " <p>12.2. São de propriedade exclusiva da BRARALIA CONTA DIGITAL e seus prestadores de serviços o conteúdo do aplicativo e plataforma Web, como textos, gráficos, planilhas, ícones, desenhos, programas de computador, aí incluídos o suporte lógico, a descrição básica e o material de apoio, os dados de qualquer natureza relacionados aos serviços objeto deste Termo, estando todos protegidos pelas leis brasileiras de direito intelectual, especialmente as de direito autoral, de proteção jurídica do programa de computador, de marcas, patentes, modelos e desenhos industriais, bem como pelos tratados internacionais relativos à matéria.</p>" +
                " <p>12.3. A BRARALIA CONTA DIGITAL e seus prestadores de serviços tomarão todas as medidas judiciais e extra judiciais cabíveis para coibir eventuais violações de seus direitos de Propriedade Intelectual por parte do USUÁRIO, sendo que todos os custos e despesas incorridos pela BRARALIA CONTA DIGITAL e seus prestadores de serviços nesse sentido, incluindo honorários advocatícios,deverão ser devidamente reembolsados pelo USUÁRIO.</p>" +
                " <h2>13. PRAZO E ALTERAÇÕES CONTRATUAIS</h2>" +
                " <p>13.1. Este termo é celebrado por prazo indeterminado, entrando e mantendo-se em vigor partir da data de sua aceitação pelo USUÁRIO.</p>" +
                " <p>13.2. A BRARALIA CONTA DIGITAL e seus prestadores de serviços poderão, a seu exclusivo critério e a qualquer tempo, modificar, adicionar ou remover quaisquer cláusulas ou condições deste Termo,inclusive as relativas à remuneração, desde que o USUÁRIO seja devidamente informado quanto a alteração do presente termo.</p>" +
                " <p>13.3. A fim de manter e atender os últimos requisitos de mercado e de desenvolvimento tecnológicos, a BRARALIA CONTA DIGITAL e seus prestadores de serviços poderão, a seu exclusivo critério e a qualquer tempo, alterar, tanto em forma como em conteúdo, suspender ou cancelar quaisquer dos Serviços, produtos, utilidade ou aplicação, disponibilizados por si ou por terceiros, inclusive com relação ao Serviço e à remuneração e a qualquer dos serviços adicionais prestados nos termos deste Termo.</p>" +
                " <p>13.4. O presente Termo poderá ser rescindido pela BRARALIA CONTA DIGITAL e seus prestadores de serviços, de pleno direito, independentemente de qualquer notificação ou interpelação, judicial ou extrajudicial, no caso de descumprimento pelo USUÁRIO de suas obrigações ou pela inexatidão das declarações assumidas ou prestadas por ele no presente instrumento.</p>" +
                " <p>13.5. O presente Termo, também, será rescindido de pleno direito, independentemente de qualquer notificação ou interpelação, judicial ou extrajudicial, no caso de o USUÁRIO,de qualquer forma, comprometer a imagem pública da BRARALIA CONTA DIGITAL e/ou de qualquer empresa associada a ela na prestação do Serviço.</p>" +
                " <p>13.6. Caso o término do presente Termo ocorra consoante as cláusulas 15.4 ou 15.5, por culpa do USUÁRIO, a BRARALIA CONTA DIGITAL e seus prestadores de serviços poderão bloquear o seu acesso à Conta e ressarcir-se de todos os custos, despesas, encargos operacionais e eventuais indenizações mediante a dedução dos créditos da Conta do USUÁRIO. Caso haja excedente, a BRARALIA CONTA DIGITAL e seus prestadores de serviços procederão conforme o disposto no presente Termo, isto é, encaminhará ao USUÁRIO um boleto bancário para pagamento.</p>" +
                " <h2>14. DAS GARANTIAS LIMITADAS</h2>" +
                " <p>14.1. Na extensão máxima permitida pela lei em vigor, o serviço é fornecido “no estado em que se encontra” e “conforme a disponibilidade”, com todas as falhas e sem garantia de qualquer espécie.</p>" +
                " <p>14.2. A BRARALIA CONTA DIGITAL e seus prestadores de serviços não garantem que as funções contidas no serviço atendam às necessidades do USUÁRIO, que a operação do serviço será ininterrupta ou livre de erros, que qualquer serviço continuará disponível, que os defeitos no serviço serão corrigidos ou que o serviço será compatível ou funcione com qualquer serviço, aplicações ou serviços de terceiros.</p>" +
                " <h2>15. LIMITAÇÃO DE RESPONSABILIDADE</h2>" +
                " <p>15.1. Em hipótese alguma, a BRARALIA CONTA DIGITAL e seus prestadores de serviços serão responsáveis por danos pessoais ou qualquer prejuízo incidental, indireto ou consequente, incluindo, sem limitação, prejuízos por perda de lucro, corrupção ou perda de dados, falha de transmissão ou recepção de dados, não continuidade do negócio ou qualquer outro prejuízo ou perda comercial, decorrentes ou relacionados ao seu uso ou à sua inabilidade em usar o serviço, por qualquer outro motivo.</p>" +
                " <h2>16. DISPOSIÇÕES GERAIS</h2>" +
                " <p>16.1. Lei aplicável. Este instrumento está sujeito à Lei n. 12.865, de 9 de outubro de 2013, às Resoluções do Conselho Monetário Nacional e às Circulares do Banco Central do Brasil aplicáveis aos Meios de Pagamento e às Instituições de Meios de Pagamento que integram o Sistema de Pagamentos Brasileiro (SPB) e às demais disposições relativas aos contratos em geral.</p>" +
                " <p>16.2. O USUÁRIO se obriga a obedecer a todas as leis aplicáveis relativas às suas obrigações contratuais, devendo levar imediatamente ao conhecimento da BRARALIA CONTA DIGITAL e seus prestadores de serviços quaisquer circunstâncias que possam ser impeditivas do cumprimento das suas obrigações contratuais.</p>" +
                " <p>16.3. Apesar de, tecnicamente, o serviço ser passível de utilização em qualquer local, a relação entre a BRARALIA CONTA DIGITAL e seus prestadores de serviços e o USUÁRIO estará sempre sujeito à legislação brasileira, sendo que a liquidação será necessariamente em moeda nacional (“Real”) e realizada por meio de Instituição Financeira brasileira.</p>" +
                " <p>16.4. Comunicação. As partes reconhecem os serviços de SMS, e-mail e o canal próprio de mensagem do aplicativo como formas válidas, eficazes e suficientes de comunicação e aceitam a página inicial de acesso do Portal como meio válido, eficaz e suficiente para a divulgação de qualquer assunto que se refere aos serviços objeto deste Termo, bem como as condições de sua prestação ou a qualquer outro assunto nele abordado.</p>" +
                " <p>16.5. Tributos. A BRARALIA CONTA DIGITAL e seus prestadores de serviços não se responsabilizam pelo pagamento dos tributos devidos pelo USUÁRIO, seja na qualidade de pessoa física ou jurídica,ou por seus tomadores de serviços, sacados, em razão das transações realizadas.</p>" +
                " <p>16.6. Cessão. O USUÁRIO não poderá ceder o presente Termo a terceiros. Em contrapartida, BRARALIA CONTA DIGITAL e seus prestadores de serviços poderão, independentemente de qualquer aviso ou notificação ao USUÁRIO, ceder o presente instrumento, no todo ou em parte, às empresas de seu grupo econômico ou não, a qualquer momento.</p>" +
                " <p>16.7. Novação. O não exercício por qualquer uma das partes de qualquer direito consagrado no presente instrumento não representará novação, transação ou renúncia de tal direito, oqual poderá ser exercido a qualquer tempo.</p>" +
                " <p>16.8. A BRARALIA CONTA DIGITAL e seus prestadores de serviços não serão responsáveis por nenhum dano que porventura seja ocasionado por perda de conteúdo armazenado, por atrasos (de qualquer tipo) na transmissão, perda na transmissão, ou interrupção dos serviços causados por negligência das empresas envolvidas no processo ou erros e omissões do USUÁRIO, falha de performance, interrupção, delegação, defeito, atrasos na operação ou transmissão falha de linha de comunicação de acesso ocasionada pela empresa de telefonia responsável pelo serviço de suporte ao serviço prestado, furto ou destruição por algum acesso não autorizado, alterações ou uso de gravações, não se responsabilizando, inclusive, por informações sigilosas enviadas por email.</p>" +
                " <p>16.9. As partes concordam que a BRARALIA CONTA DIGITAL e seus prestadores de serviços poderão, a seu exclusivo critério, alterar qualquer procedimento técnico referente aos serviços contratados sem prévio aviso.</p>" +
                " <p>16.10. Se qualquer cláusula, termo ou condição deste Termo for considerada nula ou vier a ser anulada por qualquer decisão judicial transitada e julgada, tal nulidade ou anulabilidade não contaminará as demais cláusulas deste Instrumento, que permanecerão em pleno vigor,desde que ainda se possa manter o equilíbrio contratual ora ajustado.</p>" +
                " <p>16.11. Os títulos empregados para referenciar as cláusulas deste instrumento são meramente ilustrativos, devendo em todas as ocasiões os termos das cláusulas prevaleceram em relação aos títulos empregados.</p>" +
                " <h2>17. DA ACEITAÇÃO DO TERMO DE SERVIÇO</h2>" +
                " <p>17.1. Ao preencher e enviar o formulário disponível no aplicativo móvel e ao aceitar o presente Termo de Uso, o USUÁRIO automaticamente concederá aceitação ao seu conteúdo. A aceitação deste Termo de Serviço manifesta a vontade inequívoca das partes de celebrar um contrato por meio eletrônico e na concordância com as condições necessárias para a utilização do serviço, dispostas abaixo. A não aceitação ou violação ao Termo de Serviço resultará no encerramento da conta do USUÁRIO perante a BRARALIA CONTA DIGITAL e seus prestadores de serviços. Pelo presente instrumento particular, de um lado, Vertente Sistemas S.A., com sede na cidade de Vila Modelo/MG, na na Rua Exemplo, 100, 5 Andar, CNPJ 00.000.000/0001-00, doravante denominada BRARALIA CONTA DIGITAL e, de outro lado, a pessoa, física ou jurídica, doravante denominada ‘USUÁRIO/ CONTRATANTE’, que preencheu e enviou o formulário de identificação e qualificação disponível no aplicativo móvel e ou plataforma Web BRARALIA CONTA DIGITAL, concordando com o presente Termo, com as normas de segurança e privacidade e com as regras de uso do aplicativo.</p>" +
                " <h2>18. FORO</h2>" +
                " <p>18.1. As Partes elegem, para dirimir eventuais demandas oriundas do presente instrumento, com renúncia a qualquer outro, por mais privilegiado que seja, o Foro da cidade de Vila Modelo/MG.</p></body></html>";

            // The source is assigned only after the whole HTML string is built, so the web view
            // loads the complete document in a single pass.
            this.webview.Source = htmlSource;
        }


            /// <summary>
            /// SetUseSafeArea is an iOS platform-specific setting. It keeps page content out of
            /// areas covered by the status bar or notch, and it has no effect on other platforms.
            /// </summary>
            public void Initialize()
            {
            // On<iOS>() returns the iOS-specific configuration view of this page. Calling
            // Initialize again only sets the same flag to true a second time, so repeated calls
            // change nothing.
            this.On<iOS>().SetUseSafeArea(true);
            }

        /// <summary>
        /// This attaches the confirmation tap to termsContainer. It is called only from the ticking
        /// branch of AcceptTerms, so the box sends nothing while the checkbox is unticked.
        /// </summary>
        public void AddTapGestureRecognizer()
        {
            // A fresh recognizer is built on every call, each with its own handler closure over
            // this page. NumberOfTapsRequired keeps its default of one, so a single tap on
            // termsContainer fires Tapped.
            var tapGestureRecognizer = new TapGestureRecognizer();

            // Async lambda used as an event handler, so the UI thread is released while Sign is
            // awaited. Nothing disables termsContainer while a request is pending. Two quick taps
            // on the ticked box therefore start two separate Sign calls, and each handles its own
            // result.
            tapGestureRecognizer.Tapped += async (s, ev) =>
            {
              // The request carries only the PersonGroupId given to the constructor. Acceptance is
              // recorded for that group on the server.
              var result = await UserService.Sign(new JsonSendPersonGroupId() { PersonGroupId = PersonGroupId});

              // The try covers reading result.Success, the MessagingCenter send and the page
              // replacement. A null result, a Master that is not a MenuPage, or an exception
              // thrown during navigation all end in the alert below. For example, a wrong Master
              // type raises InvalidCastException, and its message text is what the user sees.
              try{
              // Navigation happens only when the server reports Success. Otherwise the page stays
              // as it is and the user can tap again.
              if (result.Success) 
              {
              // The menu page is notified before the main page is replaced, so it can react to the
              // newly set group. The cast requires App.MasterDetailPage.Master to be a MenuPage.
              // If it is not, the cast throws and the error goes to the alert below.
              MessagingCenter.Send((MenuPage)App.MasterDetailPage.Master, "PersonGroupSetted");
              // This replaces the main page with Index, so the terms page is no longer shown after
              // acceptance.
              NavigationService.SetMainPage<Index.Index>();
              }
              }catch(Exception err){
              // The exception message is shown to the user as it is, with the app's standard error
              // title and OK button.
              await DisplayAlert(AppMsg.APP_AlertTitleError, err.Message, AppMsg.APP_AlertActionTextOkay);
              }

            };

            // Each call adds one more recognizer. The unticking branch of AcceptTerms clears them
            // all, so an alternating tick and untick sequence keeps at most one recognizer
            // attached at a time.
            this.termsContainer.GestureRecognizers.Add(tapGestureRecognizer);
        }

        /// <summary>
        /// This is wired in XAML to a tap on the checkbox frame. Each tap flips IsChecked and
        /// updates the color, text, image and confirmation tap of termsContainer together, so they
        /// always match.
        /// </summary>
        public void AcceptTerms(object sender, EventArgs e) 
        {
            // The branch depends on the state before this tap. Unticked (false) leads to the
            // ticking branch, and ticked (true) leads to the unticking branch. Each branch leaves
            // the page in the state the other branch expects, so taps alternate cleanly.
            if(!this.IsChecked){
                // The color keys must exist in the application resources, and each value must be a
                // Color or the cast fails.
                this.termsContainer.BackgroundColor = (Color)Application.Current.Resources["secondary-color"];
                // Text from the app's message resources for the ticked state. The unticking branch
                // sets APP0694 in its place, so the label always matches the current state.
                this.termsText.Text = AppMsg.APP0693;
                // Changed together with the background so the text color always belongs to the
                // current state. The key "white" must exist in the application resources and hold
                // a Color value.
                this.termsText.TextColor = (Color)Application.Current.Resources["white"];
                // The string converts implicitly to a file image source. checkboxTermsActive.png
                // must therefore be bundled with each platform's resources, or the image area
                // shows nothing. The unticking branch swaps back to checkboxTerms.png.
                this.imgCheckbox.Source = "checkboxTermsActive.png";
                // Setting the flag here means the next checkbox tap takes the unticking branch.
                // The confirmation tap added just after does not read IsChecked, so placing this
                // line before or after that call changes nothing.
                this.IsChecked = true;

                // Attaching the tap only here means a confirmation can be sent only while the
                // checkbox shows as ticked.
                this.AddTapGestureRecognizer();


            }else 
            {
                // Restores the unticked background. Like the ticking branch, it needs the key to
                // exist in the application resources and to hold a Color.
                this.termsContainer.BackgroundColor = (Color)Application.Current.Resources["base-light-gray"];
                // Clearing removes every recognizer on termsContainer, including the one added
                // when ticking. This stops the box from sending acceptance while unticked. XAML
                // defines no recognizers on termsContainer, so nothing else is lost.
                this.termsContainer.GestureRecognizers.Clear();
                // The text changes to a different message from the XAML default, so after
                // unticking the user sees a message set by code.
                this.termsText.Text = AppMsg.APP0694;
                // Returns the text to black for the unticked look, matching the gray background
                // set above. The key "black" must be present in the application resources as a
                // Color.
                this.termsText.TextColor = (Color)Application.Current.Resources["black"];
                // Restores the plain checkbox image, which is the counterpart of
                // checkboxTermsActive.png in the ticking branch. This file must also be bundled
                // with each platform's resources.
                this.imgCheckbox.Source = "checkboxTerms.png";
                // After this the next checkbox tap enters the ticking branch again and attaches a
                // new recognizer. A tick, untick, tick sequence therefore ends with exactly one
                // confirmation handler on termsContainer.
                this.IsChecked = false;
            }
        }
    } 
}
