/*
 * Shows the outcome of a batch of payments. The constructor stores the payment result and the
 * authorization flag, then fills the title, a subtitle taken from the result message, and a list
 * with one summary row per payment showing its type label, a success or failure status with a
 * color, its value and its due date. OnResume runs the same setup with a new result. The conclude
 * button clears the shared payment items, sets the index page as the main page with the stored
 * flag, and pops the navigation stack to its root.
 */
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Xamarin.Forms.Xaml;
using PRIBETRO.App.Models.Payment.JSON;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Models.Payment;
using PRIBETRO.App.Services;
using PRIBETRO.App.Code;
using PRIBETRO.App.Views.Index;

namespace PRIBETRO.App.Views.Payment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentResultList : ContentPage
    {

        /// <summary>
        /// The empty instance is replaced in the constructor before inicialization reads it.
        /// </summary>
        private JsonGeneratePayment resultPayment = new JsonGeneratePayment();
        private bool isAuthorized;

        public PaymentResultList(JsonGeneratePayment jsonGeneratePayment, bool authorization)
        {
            InitializeComponent();
            resultPayment = jsonGeneratePayment;
            isAuthorized = authorization;
            // Must run after resultPayment is set, because it reads Message and Payments.
            inicialization();
        }

        /// <summary>
        /// Método executado ao retornar a página em caso de envio de dados cadastrais
        /// </summary>
        public async void OnResume(JsonGeneratePayment jsonGeneratePayment)
        {
            try
            {
                // Loads the page's XAML again before the controls are refilled with the new
                // result.
                this.InitializeComponent();
                // isAuthorized is not changed here, so the flag given to the constructor is kept.
                resultPayment = jsonGeneratePayment;
                this.inicialization();
                return;
            }
            catch (Exception ex)
            {
                // Any setup error is shown as an alert instead of escaping the async void method.
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
                return;
            }
        }

        /// <summary>
        /// Método que inicializa os componentes da página
        /// </summary>
        private void inicialization()
        {
            //Titulo da página
            this.Title = AppMsg.APP0084;

            lblpageSubtitle.Text = resultPayment.Message;

            //listagem de pagamentos
            listViewPayment.ItemsSource = GetPaymentsResult(resultPayment.Payments);

            btnConclude.Text = AppMsg.APP0204;
        }

        /// <summary>
        /// Método que resgata os pagamentos e os exibi na listagem
        /// Apenas com o número do documento, valor e vencimento
        /// </summary>
        public ObservableCollection<ResumePaymentsModel> GetPaymentsResult(List<JsonPaymentResults> jsonPaymentResults)
        {
            //Listagem padrão
            var listPayments = new ObservableCollection<ResumePaymentsModel>();

            // An empty list gives an empty collection and an empty list view.
            foreach (var payment in jsonPaymentResults)
            {
                var initPayment = new ResumePaymentsModel();

                // Payment types that are not listed here get the default label.
                switch (payment.PaymentType)
                {
                    case Code.PaymentType.BoletoOut:
                        initPayment.Name = AppMsg.APP0146;
                        break;
                    case Code.PaymentType.DarfOut:
                        initPayment.Name = AppMsg.APP0145;
                        break;
                    case Code.PaymentType.GARE:
                        initPayment.Name = AppMsg.APP0329;
                        break;
                    case Code.PaymentType.FGTS:
                        initPayment.Name = AppMsg.APP0330;
                        break;
                    case Code.PaymentType.GPS:
                        initPayment.Name = AppMsg.APP0331;
                        break;
                    default:
                        initPayment.Name = AppMsg.APP0743;
                        break;
                }

                // Stores the numeric value of the enum.
                initPayment.Type = (int) payment.PaymentType;

                // Only the exact string "false" counts as failure. Any other value, including
                // "False" or null, shows the success text in green.
                if (payment.Success != "false")
                {
                    initPayment.StatusText = AppMsg.APP0741;
                    initPayment.StatusColor = Color.FromRgb(74, 164, 111);
                }
                else
                {
                    initPayment.StatusText = AppMsg.APP0742;
                    initPayment.StatusColor = Color.FromRgb(140, 0, 0);
                }
                
                initPayment.Value = payment.Value;
                // The text must be exactly two-digit day, two-digit month and four-digit year
                // separated by slashes. A value such as "5/3" plus a year throws a FormatException
                // and stops the whole list.
                initPayment.Date = DateTime.ParseExact(payment.DueDate, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                
                listPayments.Add(initPayment);
            }

            //Retorno da lista com os pagamentos
            return listPayments;
        }

        /// <summary>
        /// Método para limpar o dados de pagamentos ao finalizar a listagem de resultados
        /// </summary>
        public async void btnConclude_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Resets the shared pending items so the next payment flow starts empty.
                Finalization.PaymentItems = new PaymentItemsModel();

                // Passes the authorization flag captured at construction under the key
                // "IsAuthorized".
                NavigationParam param = new NavigationParam("IsAuthorized", this.isAuthorized);
                NavigationService.SetMainPage<Index.Index>(param);

                //Limpando a pilha de navegação em caso de permissão desse método
                await Navigation.PopToRootAsync();

                return;
            }
            catch (Exception ex)
            {
                // Errors from resetting or navigating are shown as an alert with the exception
                // message.
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
                return;
            }
        }
    }
}
