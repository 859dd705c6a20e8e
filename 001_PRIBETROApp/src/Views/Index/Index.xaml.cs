using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PRIBETRO.App.Code;
using PRIBETRO.App.Services;
using PRIBETRO.App.Views.BillsToPay;
using PRIBETRO.App.Views.BillsToReceive;
using PRIBETRO.App.Helpers;
using PRIBETRO.App.Resources;
using System.Text.RegularExpressions;

namespace PRIBETRO.App.Views.Index
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Index : BaseContentPage, IMainNavigation
	{
		Color menuPrimeryColor = (Color)Application.Current.Resources["primary-color"];
		decimal _balance;
		bool _stop = false;

		int CountBackPressed = 0;

        public Index()
		{
			InitializeComponent();
			inicialize();
            lblPersonGroup.Text = AppMsg.APP0359;
            

            lblCurrentPersonGroup.Text = LoginProvider.CurrentNamePersonGroup;
            MaskTaxNumber(LoginProvider.CurrentTaxNumberPersonGroup);
            // Refreshes the group name and tax number whenever MenuPage publishes
            // "PersonGroupSetted", while this page stays subscribed.
            MessagingCenter.Subscribe<MenuPage>(this, "PersonGroupSetted", (sender) =>
            {
                lblCurrentPersonGroup.Text = LoginProvider.CurrentNamePersonGroup;
                MaskTaxNumber(LoginProvider.CurrentTaxNumberPersonGroup);
            });
        }

        /// <summary>
        /// Strips every non-digit, then formats by length. More than 11 digits uses the 14-digit
        /// mask, e.g. "12345678000195" gives "12.345.678/0001-95". Anything else uses the 11-digit
        /// mask, e.g. "12345678901" gives "123.456.789-01". Zero placeholders restore leading zeros
        /// lost by the numeric conversion. A null argument makes Regex.Replace throw. No digits at
        /// all, or more than 20, makes Convert.ToUInt64 throw.
        /// </summary>
        private void MaskTaxNumber(string taxNumber)
        {
            string n = Regex.Replace(taxNumber, "[^\\d]", "");
            if (n.Length > 11)
            {
                n = Convert.ToUInt64(n).ToString(@"00\.000\.000\/0000\-00");
                lblCurrentTaxNumberPersonGroup.Text = n;
            }
            else
            {
                n = Convert.ToUInt64(n).ToString(@"000\.000\.000\-00");
                lblCurrentTaxNumberPersonGroup.Text = n;
            }

            
        }

        void DisabledContent()
        {
            MainContent.Opacity = 0.2d;
            absLoading.IsVisible = true;
            overlayMask.IsVisible = true;
        }

        /// <summary>
        /// Each tap recognizer is added only when the element has none yet, so repeated calls don't
        /// stack handlers that would navigate twice.
        /// </summary>
        void CreateFrameBehavior()
        {
            if (stkBillsToPay.GestureRecognizers.Count == 0)
            {
                stkBillsToPay.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(() =>
                    {
                        Handle_BillsToPayClicked();
                    })
                });
            }

            if (stkBillsToReceive.GestureRecognizers.Count == 0)
            {
                stkBillsToReceive.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(() =>
                    {
                        Handle_BillsToReceiveClicked();
                    })
                });
            }

            if (stkCurrentBalance.GestureRecognizers.Count == 0)
            {
                stkCurrentBalance.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(() =>
                    {
                        OnNavigeteToExtract();
                    })
                });
            }

        }

        async void OnNavigeteToExtract()
        {
            await NavigationService.SetMainPage<Extract.ExtractOfTheDay>();
        }

        void Handle_BillsToPayClicked()
        {
            App.MasterDetailPage.IsPresented = false;
            NavigationService.SetMainPage<BillsToPayList>();
        }

        void Handle_BillsToReceiveClicked()
        {
            App.MasterDetailPage.IsPresented = false;
            NavigationService.SetMainPage<BillsToReceiveList>();
        }

        void Handle_ExtractOfTheDay()
        {
            App.MasterDetailPage.IsPresented = false;
            NavigationService.SetMainPage<Views.Extract.ExtractOfTheDay>();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true tells Xamarin.Forms the press was handled, so back never pops this
            // page. Only the double-press logic below can leave it.
            CountBackPressed += 1;

            Logout();

            return true;
        }

        void inicialize()
        {
			// Safe-area insets apply on iOS only. Other platforms ignore this setting.
			Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

			SetNavigationBar(this);
            GetDashboard();

            CreateFrameBehavior();

            imgBillsToPay.Source = ImageSource.FromResource("PRIBETRO.App.Images.Index.billsToPay.png");
            imgBillsToReceive.Source = ImageSource.FromResource("PRIBETRO.App.Images.Index.billsToReceive.png");

            imgArrowRight.Source = ImageSource.FromResource("PRIBETRO.App.Images.List.arrowRightWhite.png");
            imgArrowRightBlue01.Source = ImageSource.FromResource("PRIBETRO.App.Images.List.arrowRightBlue.png");
            imgArrowRightBlue02.Source = ImageSource.FromResource("PRIBETRO.App.Images.List.arrowRightBlue.png");

            Title = AppMsg.APP_MenuItemIndex;
            lblLoading.Text = AppMsg.APP0026;
            lblBalanceDescription.Text = AppMsg.APP0039;
            lblCurrentBlancePlaceholder.Text = AppMsg.APP0040;
            lblBillsToPay.Text = AppMsg.APP_MenuItemBillsToPay;
            lblQuantity.Text = AppMsg.APP0041;
            lblQuantity_1.Text = AppMsg.APP0041;
            lblValue_1.Text = AppMsg.APP0042;
            lblValue_2.Text = AppMsg.APP0042;
            lblBillsToReceive.Text = AppMsg.APP_MenuItemBillsToReceive;

            // The colour goes through a hex string and back, then alpha is scaled to 40% for the
            // date bar.
            ActualDateBar.BackgroundColor = Color.FromHex(ColorHelper.ConvertColorToHexadecimal((Color)Application.Current.Resources["primary-color"])).MultiplyAlpha(0.4);
        }

        async public override void OnResume(NavigationParam[] parameters)
        {
            // With no cached balance the labels keep whatever text they already had.
            if (BalanceProvider.BalanceMenu != null)
            {
                lblBillsToPayAmount.Text = BalanceProvider.BalanceMenu.BillsToPayAmount.ToString("n2");

                lblQuantityNotAuthorizedBillsToPay.Text = BalanceProvider.BalanceMenu.BillsToPayQuantityNotAuthorized.ToString();
                // The currency prefix is fixed text and "n2" follows the current culture. Group
                // and decimal separators therefore depend on device settings.
                lblValueNotAuthorizedBillsToPay.Text = "R$ " + BalanceProvider.BalanceMenu.BillsToPayAmountNotAuthorized.ToString("n2");

                lblBillsToReceiveAmount.Text = BalanceProvider.BalanceMenu.BillsToReceiveAmount.ToString("n2");
                lblQuantityNotAuthorizedBillsToReceive.Text = BalanceProvider.BalanceMenu.BillsToReceiveQuantityNotAuthorized.ToString();
                lblValueNotAuthorizedBillsToReceive.Text = "R$ " + BalanceProvider.BalanceMenu.BillsToReceiveAmountNotAuthorized.ToString("n2");

                await AnimatedLabel.AnimatedAppear(lblCurrentBalance, BalanceProvider.BalanceMenu.Balance);
            }
           
        }

        /// <summary>
        /// Each back press starts its own two-second wait. If the counter grew during the wait, a
        /// second press came within two seconds, so the logout prompt is shown. The counter is then
        /// reset, so a single press only waits and does nothing.
        /// </summary>
        async void Logout()
        {          
            // Snapshot of the press count at the moment this press started. It is compared with
            // the live field after the delay.
            int countBackPressed = CountBackPressed;

            await Task.Delay(2000);

            if (CountBackPressed > countBackPressed)
            {
                // The continuation after Task.Delay may not be on the UI thread, so the alert is
                // marshalled to it.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var result = await DisplayAlert(ResourceControl.Resources.MSG_P0001, ResourceControl.Resources.MSG_P0400, ResourceControl.Resources.MSG_P0026, ResourceControl.Resources.MSG_P0378);

                    // True only when the user picks the accept button (the third argument).
                    if (result)
                    {
                        await NavigationService.SetMainPage<Account.Login>();
                    }
                });
            }

            CountBackPressed = 0;
        }     

       

        void EnableContent()
        {
            MainContent.Opacity = 1d;
            absLoading.IsVisible = false;
            overlayMask.IsVisible = false;
        }

        public void SetNavigationBar(Page page)
        {
            NavigationPage.SetHasNavigationBar(page, true);

            App.MasterDetailPage.Master.IsVisible = true;
            App.MasterDetailPage.Master.IsEnabled = true;
            App.MasterDetailPage.IsGestureEnabled = true;
            App.MasterDetailPage.IsPresented = false;
        }

        async void GetDashboard()
        {
            await NavigationService.SetMainPage<Extract.ExtractOfTheDay>();


            return;

        }

        /// <summary>
        /// The press counter is cleared on both appearing and disappearing, so presses from a
        /// previous visit never count toward a double press.
        /// </summary>
        protected override void OnAppearing()
        {
            CountBackPressed = 0;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            CountBackPressed = 0;
            _stop = true;
            base.OnDisappearing();
        }
    }
}
