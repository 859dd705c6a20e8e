/*
 * Shows a page where the user enters a token to confirm one pending operation: authorizing a list
 * of items, a boleto or DARF payment with optional images, a batch of payment items, a transfer, a
 * pre-transfer to a merged payee, or deleting a payee. Each constructor stores the model for one
 * operation in a field, and the confirm handler starts the Run method for the first non-null field
 * without awaiting it. While a call is in flight, the token panel is dimmed and a loading panel is
 * shown. On failure or exception the Run method restores those controls and reports the error. On
 * success it navigates away, mostly to the index page, but to a result list for payment items and
 * to the payee list after a deletion.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Models;
using PRIBETRO.App.Models.BillsToPay;
using PRIBETRO.App.Models.Favored;
using PRIBETRO.App.Models.Payment;
using PRIBETRO.App.Models.Payment.JSON;
using PRIBETRO.App.Models.Transfer;
using PRIBETRO.App.Models.Transfer.JSON;
using PRIBETRO.App.Natives;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Authorizations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuthorizeTransactions : ContentPage
    {
        /// <summary>
        /// The operation fields below are each set by one or more constructors and left null
        /// otherwise. The confirm handler tests them for null to decide which operation to run.
        /// </summary>
        ObservableCollection<ItemToPayModel> ItemsToAuthorize;
        /// <summary>
        /// Read only by RunDarfPayment. The images field next to it is shared by the DARF and
        /// boleto flows.
        /// </summary>
        InputPaymentDarfModel darfPaymentModel;
        InputPaymentImageModel images;
        InputPaymentBoletoModel boletoPaymentModel;
        /// <summary>
        /// Used by RunPaymentItems. Its five lists (Boletos, Darfs, Gares, Fgts, Gps) are iterated
        /// there, so none of them may be null on that path.
        /// </summary>
        PaymentItemsModel paymentItemsModel;
        FavoredModel Favored;
        /// <summary>
        /// Set only together with preTransfer, and sent with NewTransfer to the pre-transfer
        /// service call.
        /// </summary>
        FavoredMerged FavoredMerged;
        MoneyTransferModel NewTransfer;
        string Action;
        /// <summary>
        /// False by default, which makes RunPaymentItems mark every item to generate an
        /// authorization. Only an explicit true from the constructor skips that marking.
        /// </summary>
        bool NotAuthorizeAndGeneratePayments = false;
        /// <summary>
        /// True only when the FavoredMerged constructor ran. It routes a transfer to
        /// RunPreInternalTransfer instead of RunCreateTransfer.
        /// </summary>
        bool preTransfer;
        
        public AuthorizeTransactions()
        {
            // InitializeComponent must run before inicializationItensResource, because the named
            // controls it sets text on are created here.
            InitializeComponent();
            inicializationItensResource();
            // The collection is empty but not null, so confirming from this page routes to
            // RunAuthorizeTransactions with an empty list.
            ItemsToAuthorize = new ObservableCollection<ItemToPayModel>();
        }

        public AuthorizeTransactions(ObservableCollection<ItemToPayModel> itemsToAuthorize)
        {
            InitializeComponent();
            // The button starts disabled here, and Handle_txtToken_TextChanged enables it once the
            // entry holds exactly six characters.
            this.btnAuthorize.IsEnabled = false;

            
            inicializationItensResource();
            ItemsToAuthorize = itemsToAuthorize;
        }

        public AuthorizeTransactions(InputPaymentDarfModel darfPaymentModel , InputPaymentImageModel images)
        {
            InitializeComponent();
            inicializationItensResource();
            this.darfPaymentModel = darfPaymentModel;
            this.images = images;
        }

        public AuthorizeTransactions(InputPaymentBoletoModel boletoPaymentModel, InputPaymentImageModel images)
        {
            InitializeComponent();
            inicializationItensResource();
            this.boletoPaymentModel = boletoPaymentModel;
            this.images = images;
        }

        public AuthorizeTransactions(PaymentItemsModel paymentItemsModel)
        {
            InitializeComponent();
            inicializationItensResource();
            this.paymentItemsModel = paymentItemsModel;
        }

        /// <summary>
        /// Because of overload resolution, a call with only a PaymentItemsModel binds to the
        /// one-argument constructor above. This one is reached only when the bool is passed
        /// explicitly.
        /// </summary>
        public AuthorizeTransactions(PaymentItemsModel paymentItemsModel, bool notAuthorizeAndGeneratePayments = false)
        {
            InitializeComponent();
            inicializationItensResource();
            this.NotAuthorizeAndGeneratePayments = notAuthorizeAndGeneratePayments;
            this.paymentItemsModel = paymentItemsModel;
        }

        /// <summary>
        /// This constructor sets only the payee, so the confirm button sends the page to
        /// RunDeleteFavored.
        /// </summary>
        public AuthorizeTransactions(FavoredModel favored, string action)
        {
            // NewTransfer and ItemsToAuthorize stay null here. The confirm handler therefore
            // reaches the payee branch only if Favored itself is non-null.
            InitializeComponent();
            inicializationItensResource();
            this.Favored = favored;
            this.Action = action;
        }
      
        public AuthorizeTransactions(MoneyTransferModel transfer)
        {
            InitializeComponent();
            inicializationItensResource();
            this.NewTransfer = transfer;
        }

        /// <summary>
        /// Confirming with this page runs RunCreateTransfer, because NewTransfer is set and
        /// preTransfer stays false. Favored is only kept alongside it.
        /// </summary>
        public AuthorizeTransactions(FavoredModel favored, MoneyTransferModel transfer)
        {
            InitializeComponent();
            inicializationItensResource();
            this.NewTransfer = transfer;
            this.Favored = favored;
            this.Action = "create";
        }

        public AuthorizeTransactions(FavoredMerged favored, MoneyTransferModel transfer)
        {
            InitializeComponent();
            inicializationItensResource();
            // Setting preTransfer makes the confirm handler prefer RunPreInternalTransfer over the
            // plain transfer branch.
            this.preTransfer = true;
            this.NewTransfer = transfer;
            this.FavoredMerged = favored;
            this.Action = "create";
        }

        private void inicializationItensResource()
        {
            // All captions come from the AppMsg resource class, so the page text follows whatever
            // resources are loaded at construction time.
            this.Title = AppMsg.APP0110;
          
            lblMessage.Text = AppMsg.APP0093;
            lblAuthorization.Text = AppMsg.APP0092;
            btnAuthorize.Text = AppMsg.APP0094;

            txtToken.Placeholder = AppMsg.APP0095;
            lblLoading.Text = AppMsg.APP0026;
        }

        async void lblAuthorization_Clicked(object sender, EventArgs e)
        {
            // The token panel is disabled and dimmed while the pop runs. The controls are restored
            // afterwards, when this page is already leaving the stack.
            stkInserirToken.IsEnabled = false;
            stkInserirToken.Opacity = .20;
            sktLoadingTransactions.IsVisible = true;

            await Navigation.PopAsync();

            stkInserirToken.Opacity = 1;
            sktLoadingTransactions.IsVisible = false;
            stkInserirToken.IsEnabled = true;
        }

        private void Handle_txtToken_TextChanged(object sender, TextChangedEventArgs e)
        {
            Entry entry = sender as Entry;

            // Exactly six characters enables confirmation and hides the keyboard. Any other length
            // disables the button.
            if (e.NewTextValue.Length == 6)
            {
                this.btnAuthorize.IsEnabled = true;
                entry.Unfocus();
            }
            else this.btnAuthorize.IsEnabled = false;

            // A seventh character is undone by writing back the previous text. That write raises
            // this handler again with six characters, which re-enables the button. For example,
            // "1234567" reverts to "123456".
            if (e.NewTextValue.Length > 6)
            {
                entry.Text = e.OldTextValue ?? string.Empty;
                entry.Unfocus();
            }
        }

        /// <summary>
        /// Checks the sources in a fixed order: ItemsToAuthorize, boleto, DARF, payment items,
        /// pre-transfer, transfer, then payee. The first non-null one wins, so the order matters when a
        /// constructor sets more than one field.
        /// </summary>
        async void Handle_Click_SaveTransactions(object sender, EventArgs e)
        {
            // Only emptiness is checked here, so the token length depends on the button state that
            // the text handler maintains.
            if (string.IsNullOrEmpty(txtToken.Text))
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.AppAlertTokenNecessary, AppMsg.APP_AlertActionTextOkay);
            }
            else
            {
                // The input is locked before dispatch because the Run methods are async void and
                // the handler returns at once. Each Run method unlocks the controls on its own
                // failure paths.
                txtToken.IsEnabled = false;
                stkInserirToken.Opacity = .20;
                sktLoadingTransactions.IsVisible = true;

                this.btnAuthorize.IsEnabled = false;

                // Because the checks run in this order, the parameterless constructor's empty
                // collection always takes the first branch.
                if (ItemsToAuthorize != null)
                   RunAuthorizeTransactions();
                else if (boletoPaymentModel != null)
                    RunBoletoPayment();
                else if (darfPaymentModel != null)
                    RunDarfPayment();
                else if (paymentItemsModel != null)
                    RunPaymentItems();
                else if (NewTransfer != null && preTransfer == true)
                    RunPreInternalTransfer();
                else if (NewTransfer != null)
                    RunCreateTransfer("");
                else if (Favored != null)
                    RunDeleteFavored();
            }
        }

        async void RunDarfPayment()
        {
            try
            {
                // The token is read from the entry when the call starts. The entry was disabled by
                // the click handler, so it cannot change mid-call.
                var result = await PaymentService.GenerateDarfPaymentAsync(darfPaymentModel, txtToken.Text);
                if (result.Success)
                {
                    // Images are optional. When present, each one is tied to the note id returned
                    // by the payment call, so the image upload must follow a successful payment.
                    if (images != null)
                    {
                        if (images.Images != null)
                        {
                            images.Login = LoginProvider.SocialSecurity;
                            images.PersonGroupId = LoginProvider.CurrentPersonGroupId;

                            long NoteId = result.NoteId;
                            foreach (var image in images.Images)
                            {
                                image.NoteId = NoteId;
                                image.ImageType = ImageType.Darf;
                            }

                            JsonResultSavePaymentImage ResultSaveImage = await PaymentService.SavePaymentImageAsync(images);
                            if (!ResultSaveImage.Success)
                            {
                                // A failed image upload only shows an alert. The payment already
                                // succeeded, so the flow still continues to the toast and
                                // navigation below.
                                await DisplayAlert(AppMsg.APP_AlertTitleError, ResultSaveImage.Message, AppMsg.APP_AlertActionTextOkay);
                            }
                        }
                    }

                    DependencyService.Get<IToastMessage>().MakeMessage(AppMsg.APP0136);

                    App.MasterDetailPage.IsPresented = false;
                    // The index page is replaced rather than pushed. The IsAuthorized flag is
                    // handed to it as a navigation parameter.
                    var param = new NavigationParam("IsAuthorized", true);
                    NavigationService.SetMainPage<Index.Index>(param);
                }
                else
                {
                    // This failure path re-enables the entry but not btnAuthorize. The button
                    // comes back only when the text handler next sees six characters.
                    this.stkInserirToken.Opacity = 1;
                    this.sktLoadingTransactions.IsVisible = false;
                    this.txtToken.IsEnabled = true;

                    await DisplayAlert(AppMsg.APP_AlertTitleError, result.Message, AppMsg.APP_AlertActionTextOkay);
                }
            }
            catch (Exception ex)
            {
                this.stkInserirToken.Opacity = 1;
                this.sktLoadingTransactions.IsVisible = false;
                this.txtToken.IsEnabled = true;

                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
        }

        async void RunBoletoPayment()
        {
            try
            {
                // The flow mirrors RunDarfPayment, except images are tagged as BankTitle.
                // Navigation also differs: the index page gets no parameter and the stack is then
                // popped to its root.
                var result = await PaymentService.GenerateBoletoOutPaymentAsync(boletoPaymentModel, txtToken.Text);
                if (result.Success)
                {
                    if (images != null)
                    {
                        if (images.Images != null)
                        {
                            images.Login = LoginProvider.SocialSecurity;
                            images.PersonGroupId = LoginProvider.CurrentPersonGroupId;

                            long NoteId = result.NoteId;
                            foreach (var image in images.Images)
                            {
                                image.NoteId = NoteId;
                                image.ImageType = ImageType.BankTitle;
                            }

                            JsonResultSavePaymentImage ResultSaveImage = await PaymentService.SavePaymentImageAsync(images);
                            if (!ResultSaveImage.Success)
                            {
                                await DisplayAlert(AppMsg.APP_AlertTitleError, ResultSaveImage.Message, AppMsg.APP_AlertActionTextOkay);
                            }
                        }
                    }

                    DependencyService.Get<IToastMessage>().MakeMessage(AppMsg.APP0136);

                    App.MasterDetailPage.IsPresented = false;
                    NavigationService.SetMainPage<Index.Index>();

                    await this.Navigation.PopToRootAsync();
                }
                else
                {
                    this.stkInserirToken.Opacity = 1;
                    this.sktLoadingTransactions.IsVisible = false;
                    this.txtToken.IsEnabled = true;

                    await DisplayAlert(AppMsg.APP_AlertTitleError, result.Message, AppMsg.APP_AlertActionTextOkay);
                }
            }
            catch (Exception ex)
            {
                this.stkInserirToken.Opacity = 1;
                this.sktLoadingTransactions.IsVisible = false;
                this.txtToken.IsEnabled = true;

                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
        }

        async void RunPaymentItems()
        {
            try
            {
                // Unless the caller opted out, every item in all five lists is flagged so the
                // service generates an authorization alongside each payment.
                if (!NotAuthorizeAndGeneratePayments)
                {
                    foreach (var Boleto in paymentItemsModel.Boletos)
                    {
                        Boleto.GenerateAuthorization = true;
                    }

                    foreach (var Darf in paymentItemsModel.Darfs)
                    {
                        Darf.GenerateAuthorization = true;
                    }

                    foreach (var Gare in paymentItemsModel.Gares)
                    {
                        Gare.GenerateAuthorization = true;
                    }

                    foreach (var Fgts in paymentItemsModel.Fgts)
                    {
                        Fgts.GenerateAuthorization = true;
                    }

                    foreach (var Gps in paymentItemsModel.Gps)
                    {
                        Gps.GenerateAuthorization = true;
                    }
                }

                var result = await PaymentService.GeneratePaymentsAsync(paymentItemsModel, txtToken.Text);
                if (result.Success)
                {
                    // On success the result list is pushed on top of this page. The dimmed panel
                    // is not restored, because this page stays underneath in the stack.
                    await this.Navigation.PushAsync(new Payment.PaymentResultList(result, true));
                }
                else
                {
                    this.stkInserirToken.Opacity = 1;
                    this.sktLoadingTransactions.IsVisible = false;
                    // This path and the catch below restore all four controls, including
                    // btnAuthorize, unlike the DARF and boleto failure paths.
                    this.btnAuthorize.IsEnabled = true;
                    this.txtToken.IsEnabled = true;
                    await DisplayAlert(AppMsg.APP_AlertTitleError, result.Message, AppMsg.APP_AlertActionTextOkay);
                }
            }
            catch (Exception ex)
            {
                this.stkInserirToken.Opacity = 1;
                this.sktLoadingTransactions.IsVisible = false;
                this.btnAuthorize.IsEnabled = true;
                this.txtToken.IsEnabled = true;
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
        }

        async void RunAuthorizeTransactions()
        {

            try
            {
                // ToList sends a snapshot of the observable collection, so later changes to the
                // collection do not affect the request.
                var result = await AuthorizationService.AuthorizeTransactionAsync(ItemsToAuthorize.ToList(), txtToken.Text);
                if (result.Success)
                {
                    DependencyService.Get<IToastMessage>().MakeMessage(AppMsg.APP0136);

                    // The controls are restored before navigating away, so this page is usable
                    // again if it is returned to.
                    this.stkInserirToken.Opacity = 1;
                    this.sktLoadingTransactions.IsVisible = false;
                    this.btnAuthorize.IsEnabled = true;
                    this.txtToken.IsEnabled = true;

                    App.MasterDetailPage.IsPresented = false;

                    var param = new NavigationParam("IsAuthorized", true);
                    NavigationService.SetMainPage<Index.Index>(param);
                    await this.Navigation.PopToRootAsync();
                }
                else
                {
                    this.stkInserirToken.Opacity = 1;
                    this.sktLoadingTransactions.IsVisible = false;
                    this.btnAuthorize.IsEnabled = true;
                    this.txtToken.IsEnabled = true;

                    // Service failures go to the shared error page with the whole result, while
                    // exceptions below get only an alert with their message.
                    NavigationService.GoToErrorPage(result);
                }
            }
            catch (Exception ex)
            {
                this.stkInserirToken.Opacity = 1;
                this.sktLoadingTransactions.IsVisible = false;
                this.btnAuthorize.IsEnabled = true;
                this.txtToken.IsEnabled = true;
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
           
        }

        /// <summary>
        /// Called from the confirm click when only a payee has been set.
        /// </summary>
        async void RunDeleteFavored()
        {
            try
            {
                var result = await FavoredService.DeleteFavoredAsync(Favored, txtToken.Text);
                if (result.Success)
                {
                    // Unlike the other flows, the toast shows the server's message, not a fixed
                    // resource text.
                    DependencyService.Get<IToastMessage>().MakeMessage(result.Message);

                    // The detail area is replaced by a fresh navigation stack rooted at the payee
                    // list, which drops this page and the pages beneath it.
                    NavigationPage newPage = new NavigationPage(new PRIBETRO.App.Views.Favored.FavoredMain())
                    {
                        BarBackgroundColor = (Color)Application.Current.Resources["primary-color"],
                        BarTextColor = Color.White
                    };
                    App.MasterDetailPage.Detail = newPage;
                }
                else
                {
                    this.stkInserirToken.Opacity = 1;
                    this.sktLoadingTransactions.IsVisible = false;
                    this.btnAuthorize.IsEnabled = true;
                    this.txtToken.IsEnabled = true;

                    NavigationService.GoToErrorPage(result);
                }
            }
            catch (Exception ex)
            {
                this.stkInserirToken.Opacity = 1;
                this.sktLoadingTransactions.IsVisible = false;
                this.btnAuthorize.IsEnabled = true;
                this.txtToken.IsEnabled = true;
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
        }

        async void RunCreateTransfer(string token)
        {
            try
            {
                
                // An empty argument means the token typed on this page is used. The confirm
                // handler always passes "", so this is the path it takes.
                if (string.IsNullOrEmpty(token))
                {
                    NewTransfer.Token = txtToken.Text;
                }
                else
                {
                    NewTransfer.Token = token;
                }
                JsonMoneyTransferOut result;
                // Bank-type payees go through the external transfer call. Every other FavoredType
                // is treated as an internal transfer.
                if (NewTransfer.Type == FavoredType.Bank)
                {
                    result = await PaymentService.GenerateMoneyTransferOutAsync(NewTransfer);
                }
                else
                {
                    result = await PaymentService.GenerateInternalTransferAsync(NewTransfer);
                }
                
                // Success is converted with Convert.ToBoolean before testing, and the same result
                // object is handed to the error page on failure.
                if (Convert.ToBoolean(result.Success))
                {
                    DependencyService.Get<IToastMessage>().MakeMessage(AppMsg.APP0136);

                    App.MasterDetailPage.IsPresented = false;

                    var param = new NavigationParam("IsAuthorized", true);
                    NavigationService.SetMainPage<Index.Index>(param);
                    await this.Navigation.PopToRootAsync();
                }
                else
                {
                    this.stkInserirToken.Opacity = 1;
                    this.sktLoadingTransactions.IsVisible = false;
                    this.btnAuthorize.IsEnabled = true;
                    this.txtToken.IsEnabled = true;

                    NavigationService.GoToErrorPage(result);
                }
            }
            catch (Exception ex)
            {
                this.stkInserirToken.Opacity = 1;
                this.sktLoadingTransactions.IsVisible = false;
                this.btnAuthorize.IsEnabled = true;
                this.txtToken.IsEnabled = true;
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
        }

        async void RunPreInternalTransfer()
        {
            try
            {
                // The token travels on the transfer model, while the merged payee is passed as a
                // separate argument.
                NewTransfer.Token = txtToken.Text;
                var result = await PaymentService.GeneratePreInternalTransfer(FavoredMerged, NewTransfer);
                if (result.Success)
                {
                    // Both outcomes restore the controls before the toast or alert. Success only
                    // replaces the main page, without closing the flyout or popping this stack.
                    EnableFront();

                    // The toast text is a literal string here, not an AppMsg resource like the
                    // other flows use.
                    DependencyService.Get<IToastMessage>().MakeMessage("Transferencia realizada!");
                 
                    NavigationService.SetMainPage<Index.Index>();
                }
                else
                {
                    EnableFront();
                    await DisplayAlert(AppMsg.APP_AlertTitleError, result.Message, AppMsg.APP_AlertActionTextOkay);
                }
            }
            catch (System.Exception ex)
            {
                EnableFront();
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }

            // EnableFront runs again after every path. It only repeats the same four assignments,
            // so the second call changes nothing.
            EnableFront();
        }

        /// <summary>
        /// Restores the four controls that the confirm handler locked. The other Run methods repeat
        /// these assignments inline instead of calling this method.
        /// </summary>
        public void EnableFront()
        {
            this.txtToken.IsEnabled = true;
            this.stkInserirToken.Opacity = 1;
            this.sktLoadingTransactions.IsVisible = false;
            this.btnAuthorize.IsEnabled = true;
        }
    }
}
