using PRIBETRO.App.Code;
using PRIBETRO.App.Resources;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Help
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Help : BaseContentPage
    {
        public Help()
        {
            // Named elements from the XAML stay null until InitializeComponent has run, so every
            // assignment below must come after it.
            InitializeComponent();
            // The string is the embedded resource name: the assembly's default namespace plus the
            // folder path with dots. Moving or renaming the image file changes it.
            support.Source = ImageSource.FromResource("PRIBETRO.App.Images.Help.support.png");
            youtube.Source = ImageSource.FromResource("PRIBETRO.App.Images.Help.youtube.png");

            #region Traduções
            Title = AppMsg.APP0096;
            description.Text = AppMsg.App_ViewHelpDescription;
            labelEmail.Text = AppMsg.App_ViewHelpEmailLabel;
            email.Text = AppMsg.App_ViewHelpEmail;
            labelphone.Text = AppMsg.App_ViewHelpPhoneLabel;
            phone.Text = AppMsg.App_ViewHelpPhone;
            labelAddress.Text = AppMsg.App_ViewHelpAddress;
            address01.Text = AppMsg.App_ViewHelpAddress01;
            address02.Text = AppMsg.App_ViewHelpAddress02;
            youtubeUrl.Text = AppMsg.App_ViewHelpYoutubeUrl;

            labelWhatsapp.Text = AppMsg.APP0111;
            whatsapp.Text = AppMsg.APP0112;
            #endregion
        }

        #region Navegação
        /// <summary>
        /// OnResume o que fazer quando a página é apresentada
        /// </summary>
        /// <param name="parameters">NavigationParam[] parametros de navegação</param>
        public override void OnResume(NavigationParam[] parameters)
        {

        }
        #endregion

        #region Ações

        /// <summary>
        /// Ligando para o suporte
        /// </summary>
        /// <param name="sender">Objeto que executou a chamada do evento</param>
        /// <param name="e">Argumentos de evento</param>
        private void Phone_Call_Tapped(object sender, EventArgs e)
        {
            // The row wired to this handler has IsVisible="false" in the XAML, so it fires only if
            // that row is shown.
            Device.OpenUri(new Uri("tel: 0000000000"));
        }

        /// <summary>
        /// Iniciando WhatsApp
        /// </summary>
        /// <param name="sender">Objeto que executou a chamada do evento</param>
        /// <param name="e">Argumentos de evento</param>
        private void WhatsApp_Tapped(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("tel: 0000000001"));
        }

        /// <summary>
        /// Send e-mail 
        /// </summary>
        /// <param name="sender">Objeto que executou a chamada do evento</param>
        /// <param name="e">Argumentos de evento</param>
        private void Mail_Send_Tapped(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("mailto: tecnologia@suporte.example"));
        }

        /// <summary>
        /// Abrindo cadastro complementar da conta digital  
        /// </summary>
        /// <param name="sender">Objeto que executou a chamada do evento</param>
        /// <param name="e">Argumentos de evento</param>
        private void YoutubeUrl_Tapped(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("https://www.suporte.example/conta-digital"));
        }

        /// <summary>
        /// Evento botão Voltar.
        /// </summary>
        /// <returns>bool que indica de o evento não volta para a tela principal se for falso.</returns>
        protected override bool OnBackButtonPressed()
        {
            // Closes the side menu before the main page is swapped, so Index does not open with
            // the menu still showing.
            App.MasterDetailPage.IsPresented = false;
            Services.NavigationService.SetMainPage<Index.Index>();
            // Returning true marks the back press as handled, so the platform default (popping the
            // page or leaving the app) does not happen and the Index page is shown instead.
            return true;
        }
        #endregion
    }
}
