/*
 * Shows a page where the user requests an authorization token, then opens the
 * AuthorizeTransactions page for the operation the page was built with. Each constructor stores
 * one kind of payload in its own field: bills, a DARF or boleto payment with images, payment
 * items, a favored-party change, or a money transfer. The click handler calls
 * AuthorizationService.GenerateTokenAsync and, on success, checks those fields in a fixed order,
 * pushing the first one that is set. The helper methods switch the form between enabled, busy and
 * blocked states around that call.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Authorization;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Authorizations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenerateToken : ContentPage
    {
        private System.Collections.ObjectModel.ObservableCollection<Models.BillsToPay.ItemToPayModel> ItemsToAuthorize;
        private Models.Payment.InputPaymentDarfModel darfPaymentModel;
        private Models.Payment.InputPaymentImageModel images;
        private Models.Payment.InputPaymentBoletoModel boletoPaymentModel;
        private Models.Payment.PaymentItemsModel paymentItemsModel;
        private Models.Favored.FavoredModel Favored;
        private Models.Favored.FavoredMerged FavoredMerged;
        private Models.Transfer.MoneyTransferModel NewTransfer;
        private string Action;
        /// <summary>
        /// When true, payment items skip the plain payment-items branch and reach the last branch,
        /// which passes this flag on to AuthorizeTransactions.
        /// </summary>
        private bool NotAuthorizeAndGeneratePayments = false;
        /// <summary>
        /// Only the FavoredMerged constructor sets this, which sends the transfer down the
        /// FavoredMerged branch instead of the plain transfer branch.
        /// </summary>
        private bool preTransfer = false;

        public GenerateToken()
        {
            InitializeComponent();

            // With this constructor both ItemsToAuthorize and darfPaymentModel are non-null, so
            // the click handler always takes the first branch and passes the empty collection.
            inicializationItensResource();
            ItemsToAuthorize = new System.Collections.ObjectModel.ObservableCollection<Models.BillsToPay.ItemToPayModel>();
            darfPaymentModel = new Models.Payment.InputPaymentDarfModel();
        }

        public GenerateToken(System.Collections.ObjectModel.ObservableCollection<Models.BillsToPay.ItemToPayModel> itemsToAuthorize)
        {
            InitializeComponent();

            inicializationItensResource();
            ItemsToAuthorize = itemsToAuthorize;
        }

        public GenerateToken(Models.Payment.InputPaymentDarfModel darfPaymentModel, Models.Payment.InputPaymentImageModel images)
        {
            InitializeComponent();

            inicializationItensResource();
            this.darfPaymentModel = darfPaymentModel;
            this.images = images;
        }

        public GenerateToken(Models.Payment.InputPaymentBoletoModel boletoPaymentModel, Models.Payment.InputPaymentImageModel images)
        {
            InitializeComponent();

            inicializationItensResource();
            this.boletoPaymentModel = boletoPaymentModel;
            this.images = images;
        }

        public GenerateToken(Models.Payment.PaymentItemsModel paymentItemsModel)
        {
            InitializeComponent();

            inicializationItensResource();
            this.paymentItemsModel = paymentItemsModel;
        }

        /// <summary>
        /// A call with a single PaymentItemsModel argument binds to the one-parameter constructor
        /// above, not to this one. C# prefers the overload that needs no default values filled in.
        /// </summary>
        public GenerateToken(Models.Payment.PaymentItemsModel paymentItemsModel, bool notAuthorizeAndGeneratePayments = false)
        {
            InitializeComponent();

            inicializationItensResource();
            this.NotAuthorizeAndGeneratePayments = notAuthorizeAndGeneratePayments;
            this.paymentItemsModel = paymentItemsModel;
        }

        public GenerateToken(Models.Favored.FavoredModel favored, string action)
        {
            InitializeComponent();
            // Favored and Action are assigned before the resource call because the "favored" label
            // path reads them to choose the token text.
            this.Favored = favored;
            this.Action = action;

            inicializationItensResource("favored");
        }

        public GenerateToken(Models.Transfer.MoneyTransferModel transfer)
        {
            InitializeComponent();

            inicializationItensResource();
            NewTransfer = transfer;
        }

        public GenerateToken(Models.Favored.FavoredModel favored, Models.Transfer.MoneyTransferModel transfer)
        {
            InitializeComponent();

            // Action is set after a call without a label, so the default token text shows. In the
            // click handler the NewTransfer branch is checked before the Favored branch, so this
            // page opens AuthorizeTransactions with the transfer only.
            inicializationItensResource();
            NewTransfer = transfer;
            this.Favored = favored;
            this.Action = "create";
        }

        public GenerateToken(Models.Favored.FavoredMerged favored, Models.Transfer.MoneyTransferModel transfer)
        {
            InitializeComponent();

            inicializationItensResource();
            // Both transfer constructors set NewTransfer, so this flag is what lets the click
            // handler tell them apart.
            preTransfer = true;
            this.FavoredMerged = favored;
            NewTransfer = transfer;
            this.Action = "create";
        }

        /// <summary>
        /// Any non-null label picks the favored text; its value is never compared. Example: a
        /// Favored with no FavoredId shows APP0192; with an id and Action "delete" it shows
        /// APP0193; with an id and any other Action it shows APP0191.
        /// </summary>
        private void inicializationItensResource(string label = null)
        {
            this.Title = AppMsg.APP0089;
            if (label == null)
            {
                this.lblToken.Text = AppMsg.APP0090;
            }
            else
            {
                if (this.Favored != null && !this.Favored.FavoredId.HasValue)
                {
                    this.lblToken.Text = AppMsg.APP0192;
                }
                else
                {
                    this.lblToken.Text = (this.Action != null && this.Action == "delete") ? AppMsg.APP0193 : AppMsg.APP0191;
                }
            }
            this.btnReceiveToken.Text = AppMsg.APP0089;
            this.lblLoading.Text = AppMsg.APP0026;
        }

        /// <summary>
        /// Dims and locks the form and shows the spinner while the token request is pending.
        /// </summary>
        private void DisabledContent()
        {
            stkGerarToken.IsEnabled = false;
            stkGerarToken.Opacity = 0.2;
            actLoading.IsVisible = true;
            btnReceiveToken.IsEnabled = false;
        }

        private void DisabledContentWhithoutLoading()
        {
            // Leaves the form locked but hides the spinner, so the user cannot retry from this
            // page after a failed response.
            stkGerarToken.IsEnabled = false;
            stkGerarToken.Opacity = 0.2;
            actLoading.IsVisible = false;
            btnReceiveToken.IsEnabled = false;
        }

        // Habilita conteudo
        private void EnableContent()
        {
            // Restores full opacity and interaction, hides the spinner, and enables the button
            // again.
            stkGerarToken.IsEnabled = true;
            stkGerarToken.Opacity = 1;
            actLoading.IsVisible = false;
            btnReceiveToken.IsEnabled = true;
        }

        /// <summary>
        /// async void is required by the event signature. Exceptions must be caught here, because
        /// none can reach a caller.
        /// </summary>
        private async void Handle_Click_GoToReceiveToken(object sender, System.EventArgs e)
        {
            try
            {
                PRIBETRO.App.Models.Authorization.GenerateTokenModel request = new Models.Authorization.GenerateTokenModel();

                // Locking before the await stops repeated taps from sending several token
                // requests.
                DisabledContent();
                JsonBase response = await AuthorizationService.GenerateTokenAsync();
                if (response.Success)
                {
                    // Re-enabled before navigating so the page is usable if the user comes back to
                    // it.
                    EnableContent();

                    if (ItemsToAuthorize != null)
                    {
                        await Navigation.PushAsync(new Authorizations.AuthorizeTransactions(ItemsToAuthorize));
                        return;
                    }

                    if (darfPaymentModel != null)
                    {
                        await Navigation.PushAsync(new Authorizations.AuthorizeTransactions(darfPaymentModel, images));
                        return;
                    }

                    if (boletoPaymentModel != null)
                    {
                        await Navigation.PushAsync(new Authorizations.AuthorizeTransactions(boletoPaymentModel, images));
                        return;
                    }
                    // Payment items that carry NotAuthorizeAndGeneratePayments skip this branch
                    // and reach the last one.
                    if (paymentItemsModel != null && !NotAuthorizeAndGeneratePayments)
                    {
                        await Navigation.PushAsync(new Authorizations.AuthorizeTransactions(paymentItemsModel));
                        return;
                    }

                    // This must come before the plain NewTransfer check. Otherwise a pre-transfer
                    // would open AuthorizeTransactions without its FavoredMerged data.
                    if(NewTransfer != null && preTransfer)
                    {
                        await Navigation.PushAsync(new Authorizations.AuthorizeTransactions(FavoredMerged, NewTransfer));
                        return;
                    }

                    if (NewTransfer != null)
                    {
                        await Navigation.PushAsync(new Authorizations.AuthorizeTransactions(NewTransfer));
                        return;
                    }

                    if (Favored != null)
                    {
                        await Navigation.PushAsync(new Authorizations.AuthorizeTransactions(Favored, Action));
                        return;
                    }

                    // This is the last branch. If no field matches, the handler ends with no
                    // navigation.
                    if (paymentItemsModel != null && NotAuthorizeAndGeneratePayments)
                    { 
                        await Navigation.PushAsync(new Authorizations.AuthorizeTransactions(paymentItemsModel, NotAuthorizeAndGeneratePayments));
                    }
                }
                else
                {
                    // The failure response goes to the error page while this page stays locked
                    // behind it.
                    DisabledContentWhithoutLoading();
                    NavigationService.GoToErrorPage(response);
                }
            }
            catch (Exception ex)
            {
                // The exception message is shown to the user, and the form is re-enabled so the
                // request can be retried.
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
                EnableContent();
            }
        }
    }
}
