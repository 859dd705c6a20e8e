/*
 * Finishes a payment flow: it collects the payment items passed in through navigation into one
 * shared list and decides whether to offer the authorize option. loadData runs on both first load
 * and resume. It appends any boleto, DARF, GARE, FGTS or GPS item found among the parameters, and
 * fetches automatic-authorization rules from PaymentService when none were passed or kept. The
 * three buttons share the isInCall guard. Include returns to the Payment page, while authorize and
 * finish set GenerateAuthorization on every item and push ResumePayments with the items and the
 * rules. A "CheckAut" message refreshes the rules and repeats the visibility choice for the list
 * it carries.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Payment;
using PRIBETRO.App.Models.Payment.JSON;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Payment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Finalization : BaseContentPage
    {
        /// <summary>
        /// InitializeComponent must run first, because initialize writes text into the XAML-defined
        /// controls; Subscribe then registers this instance for "CheckAut" messages.
        /// </summary>
        public Finalization()
        {
            InitializeComponent();

            initialize();

            Subscribe();
        }

        /// <summary>
        /// Static, so every instance of this page sees the same lists; loadData only appends to
        /// them, so each visit adds to what is already there.
        /// </summary>
        public static PaymentItemsModel PaymentItems = new PaymentItemsModel();

        /// <summary>
        /// Rules either passed in by the caller or fetched by CheckAutomaticAuthorization; null
        /// until one of these supplies them.
        /// </summary>
        private JsonCheckAutomaticAuthorization jsonCheckAutomaticAuthorization;
        /// <summary>
        /// Set while a button handler runs, so further taps on any of the three buttons return at
        /// once instead of starting a second navigation.
        /// </summary>
        private bool isInCall;

        /// <summary>
        /// Resume and first load go through the same loadData, so both add items and recompute
        /// button visibility.
        /// </summary>
        public override void OnResume(params NavigationParam[] parameters)
        {
            loadData(parameters);
        }

        public override void OnLoad(params NavigationParam[] parameters)
        {
            loadData(parameters);
        }

        /// <summary>
        /// async void, so callers do not wait for it; every failure inside is caught here. With
        /// null parameters nothing is added and visibility is left as it was.
        /// </summary>
        async void loadData(params NavigationParam[] parameters)
        {
            try
            {
                if (parameters != null)
                {
                    // SingleOrDefault throws if two parameters share this name, which lands in the
                    // catch and shows the error alert.
                    var jsonParameter = parameters.SingleOrDefault(x => x.Name == "JsonCheckAutomaticAuthorization");
                    
                    // A passed rules object replaces the kept one; when absent, rules from an
                    // earlier call stay in use.
                    if (jsonParameter != null)
                        jsonCheckAutomaticAuthorization = (JsonCheckAutomaticAuthorization)jsonParameter.Value;

                    var boletoParameter = parameters.SingleOrDefault(x => x.Name == "InputPaymentBoletoModel");

                    if (boletoParameter != null)
                    {
                        // The cast throws if the value is of another type, which is also caught
                        // below.
                        var boletoValue = (InputPaymentBoletoModel)boletoParameter.Value;
                        PaymentItems.Boletos.Add(boletoValue);
                    }

                    var darfParameter = parameters.SingleOrDefault(x => x.Name == "InputPaymentDarfModel");

                    if (darfParameter != null)
                    {
                        var darfValue = (InputPaymentDarfModel)darfParameter.Value;
                        PaymentItems.Darfs.Add(darfValue);
                    }

                    var gareParameter = parameters.SingleOrDefault(x => x.Name == "InputPaymentGareModel");

                    if (gareParameter != null)
                    {
                        var gareValue = (InputPaymentGareModel)gareParameter.Value;
                        PaymentItems.Gares.Add(gareValue);
                    }

                    var fgtsParameter = parameters.SingleOrDefault(x => x.Name == "InputPaymentFgtsModel");

                    if (fgtsParameter != null)
                    {
                        var fgtsValue = (InputPaymentFgtsModel)fgtsParameter.Value;
                        PaymentItems.Fgts.Add(fgtsValue);
                    }

                    var gpsParameter = parameters.SingleOrDefault(x => x.Name == "InputPaymentGpsModel");

                    if (gpsParameter != null)
                    {
                        var gpsValue = (InputPaymentGpsModel)gpsParameter.Value;
                        PaymentItems.Gps.Add(gpsValue);
                    }                    

                    // Without rules from the caller (or an earlier call), they are fetched here.
                    if (jsonCheckAutomaticAuthorization == null)
                        await CheckAutomaticAuthorization();

                    // The first category, in the order boleto, DARF, GARE, FGTS, GPS, that has
                    // items and does not need a token shows the button. Example: two boletos whose
                    // token is needed and one DARF whose token is not: the first test fails, the
                    // second shows the button. Both controls are hidden only when no category
                    // qualifies.
                    if (!jsonCheckAutomaticAuthorization.IsNecessaryTokenBoletoOut && PaymentItems.Boletos.Count > 0)
                    {
                        btnAuthorizePayment.IsVisible = true;
                        lblAuthorizePayment.IsVisible = true;
                    }
                    else if (!jsonCheckAutomaticAuthorization.IsNecessaryTokenDarfOut && PaymentItems.Darfs.Count > 0)
                    {
                        btnAuthorizePayment.IsVisible = true;
                        lblAuthorizePayment.IsVisible = true;
                    }
                    else if (!jsonCheckAutomaticAuthorization.IsNecessaryTokenGareOut && PaymentItems.Gares.Count > 0)
                    {
                        btnAuthorizePayment.IsVisible = true;
                        lblAuthorizePayment.IsVisible = true;
                    }
                    else if (!jsonCheckAutomaticAuthorization.IsNecessaryTokenFgtsOut && PaymentItems.Fgts.Count > 0)
                    {
                        btnAuthorizePayment.IsVisible = true;
                        lblAuthorizePayment.IsVisible = true;
                    }
                    else if (!jsonCheckAutomaticAuthorization.IsNecessaryTokenGpsOut && PaymentItems.Gps.Count > 0)
                    {
                        btnAuthorizePayment.IsVisible = true;
                        lblAuthorizePayment.IsVisible = true;
                    }
                    else
                    {
                        btnAuthorizePayment.IsVisible = false;
                        lblAuthorizePayment.IsVisible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading parameters or fetching rules ends in this alert; the
                // page stays open with its previous visibility.
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP_AlertTitleError, AppMsg.APP_AlertActionTextOkay);
            }
        }

        /// <summary>
        /// Fills the page title and every button and label text from the AppMsg resources.
        /// </summary>
        void initialize()
        {
            Title = AppMsg.APP0084;
            lblpageSubtitle.Text = AppMsg.APP0251;
            btnIncludePayment.Text = AppMsg.APP0249;
            lblIncludePayment.Text = AppMsg.APP0252;
            btnAuthorizePayment.Text = AppMsg.APP0250;
            lblAuthorizePayment.Text = AppMsg.APP0253;
            btnFinish.Text = AppMsg.APP0204;
            lblFinish.Text = AppMsg.APP0254;
            lblLoading.Text = AppMsg.APP0026;
        }

        async void btnIncludePayment_Clicked(object sender, EventArgs e)
        {
            if (isInCall)
                return;

            isInCall = true;

            try
            {
                // Closes the side menu before the main page is swapped.
                App.MasterDetailPage.IsPresented = false;

                // The Payment page receives a parameter named "CheckAutomaticAuthorization" with
                // the value true.
                var navigationParameters = new NavigationParam("CheckAutomaticAuthorization", true);
                NavigationService.SetMainPage<Payment>(navigationParameters);
            }
            catch (Exception ex)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }

            // Reset after the try/catch so that an error does not leave all three buttons locked.
            isInCall = false;
        }

        async void btnAuthorizePayment_Clicked(object sender, EventArgs e)
        {
            if (isInCall)
                return;

            isInCall = true;

            try
            {
                // Every item in all five lists is marked to generate an authorization, not only
                // those in categories that showed the button.
                foreach (var item in PaymentItems.Boletos)
                {
                    item.GenerateAuthorization = true;
                }

                foreach (var item in PaymentItems.Darfs)
                {
                    item.GenerateAuthorization = true;
                }

                foreach (var item in PaymentItems.Gares)
                {
                    item.GenerateAuthorization = true;
                }

                foreach (var item in PaymentItems.Fgts)
                {
                    item.GenerateAuthorization = true;
                }

                foreach (var item in PaymentItems.Gps)
                {
                    item.GenerateAuthorization = true;
                }

                // All token flags are set true on the kept rules object before it is handed to
                // ResumePayments. Because the field still holds this object, a later loadData on
                // this instance that receives no new rules finds every flag true and hides the
                // authorize button.
                jsonCheckAutomaticAuthorization.IsNecessaryTokenBoletoOut = true;
                jsonCheckAutomaticAuthorization.IsNecessaryTokenDarfOut = true;
                jsonCheckAutomaticAuthorization.IsNecessaryTokenGareOut = true;
                jsonCheckAutomaticAuthorization.IsNecessaryTokenFgtsOut = true;
                jsonCheckAutomaticAuthorization.IsNecessaryTokenGpsOut = true;

                var resumePage = new ResumePayments(PaymentItems, jsonCheckAutomaticAuthorization);
                await Navigation.PushAsync(resumePage);
            }
            catch (Exception ex)
            {
                // Errors from marking items or pushing the summary page show the generic alert;
                // isInCall is still reset below.
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP_AlertTitleError, AppMsg.APP_AlertActionTextOkay);
            }

            isInCall = false;
        }

        async void btnFinish_Clicked(object sender, EventArgs e)
        {
            if (isInCall)
                return;

            isInCall = true;

            try
            {
                // Finish clears the authorization mark on every item, the reverse of the authorize
                // handler.
                foreach (var item in PaymentItems.Boletos)
                {
                    item.GenerateAuthorization = false;
                }

                foreach (var item in PaymentItems.Darfs)
                {
                    item.GenerateAuthorization = false;
                }

                foreach (var item in PaymentItems.Gares)
                {
                    item.GenerateAuthorization = false;
                }

                foreach (var item in PaymentItems.Fgts)
                {
                    item.GenerateAuthorization = false;
                }

                foreach (var item in PaymentItems.Gps)
                {
                    item.GenerateAuthorization = false;
                }

                // Rules are fetched again here, so ResumePayments gets the service's answer
                // instead of the flags the authorize handler set to true.
                await CheckAutomaticAuthorization();

                var resumePage = new ResumePayments(PaymentItems, jsonCheckAutomaticAuthorization);
                await Navigation.PushAsync(resumePage);
            }
            catch (Exception ex)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }

            isInCall = false;
        }

        /// <summary>
        /// Dims the main content to 20% opacity and shows the loading indicator and an overlay over
        /// the page; EnableContent reverses all three changes.
        /// </summary>
        void DisabledContent()
        {
            MainContent.Opacity = 0.2;
            absLoading.IsVisible = true;
            overlayMask.IsVisible = true;
        }

        void EnableContent()
        {
            MainContent.Opacity = 1;
            absLoading.IsVisible = false;
            overlayMask.IsVisible = false;
        }

        /// <summary>
        /// Closes the menu and, when a Payment page exists in the navigation stack, makes it the
        /// detail page. Returning true stops the default back behaviour even when no Payment page
        /// is found, so the back press then only closes the menu.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            App.MasterDetailPage.IsPresented = false;

            if (NavigatorHelper.PageExistsInStack(typeof(Payment)))
            {
                var page = (NavigationPage)NavigatorHelper.GetPage(typeof(Payment));
                App.MasterDetailPage.Detail = page;                
            }

            return true;
        }

        /// <summary>
        /// Replaces the rules field with the service result; a result whose Success is false sends
        /// the user to the error page with that result. An exception shows an alert and leaves the
        /// field as it was. The method returns true in every case, so callers read the field rather
        /// than the return value.
        /// </summary>
        async Task<bool> CheckAutomaticAuthorization()
        {
            try
            {
                jsonCheckAutomaticAuthorization = await PaymentService.CheckAutomaticAuthorizationAsync();

                if (!jsonCheckAutomaticAuthorization.Success)
                    NavigationService.GoToErrorPage(jsonCheckAutomaticAuthorization);
            }
            catch (Exception ex)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }

            return true;
        }

        void Subscribe()
        {
            // Handles "CheckAut" messages sent with a Finalization as sender. It fetches fresh
            // rules and then applies the same visibility chain as loadData, but to the list
            // carried by the message rather than the static PaymentItems.
            MessagingCenter.Subscribe<Finalization, PaymentItemsModel>(this, "CheckAut", async (sender, item) =>
            {
                await CheckAutomaticAuthorization();

                // A null list skips the chain, so visibility keeps its previous state even though
                // the rules were refreshed.
                if (item != null)
                {
                    // Item count and flag are tested in the opposite order from loadData; since
                    // both must hold, the chosen branch is the same.
                    if (item.Boletos.Count > 0 && !jsonCheckAutomaticAuthorization.IsNecessaryTokenBoletoOut)
                    {
                        btnAuthorizePayment.IsVisible = true;
                        lblAuthorizePayment.IsVisible = true;
                    }
                    else if (item.Darfs.Count > 0 && !jsonCheckAutomaticAuthorization.IsNecessaryTokenDarfOut)
                    {
                        btnAuthorizePayment.IsVisible = true;
                        lblAuthorizePayment.IsVisible = true;
                    }
                    else if (item.Gares.Count > 0 && !jsonCheckAutomaticAuthorization.IsNecessaryTokenGareOut)
                    {
                        btnAuthorizePayment.IsVisible = true;
                        lblAuthorizePayment.IsVisible = true;
                    }
                    else if (item.Fgts.Count > 0 && !jsonCheckAutomaticAuthorization.IsNecessaryTokenFgtsOut)
                    {
                        btnAuthorizePayment.IsVisible = true;
                        lblAuthorizePayment.IsVisible = true;
                    }
                    else if (item.Gps.Count > 0 && !jsonCheckAutomaticAuthorization.IsNecessaryTokenGpsOut)
                    {
                        btnAuthorizePayment.IsVisible = true;
                        lblAuthorizePayment.IsVisible = true;
                    }
                    else
                    {
                        btnAuthorizePayment.IsVisible = false;
                        lblAuthorizePayment.IsVisible = false;
                    }
                }
            });
        }
    }
}
