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
		/// <summary>
		/// Read from the application resources when the page is constructed, so later changes to
		/// "primary-color" do not update this field.
		/// </summary>
		Color menuPrimeryColor = (Color)Application.Current.Resources["primary-color"];
		decimal _balance;
		bool _stop = false;

		int CountBackPressed = 0;

        public Index()
		{
			// InitializeComponent must run before inicialize and the label assignments, because
			// the named controls they use are only created by it.
			InitializeComponent();
			inicialize();
            lblPersonGroup.Text = AppMsg.APP0359;
            

            lblCurrentPersonGroup.Text = LoginProvider.CurrentNamePersonGroup;
            MaskTaxNumber(LoginProvider.CurrentTaxNumberPersonGroup);
            // Whenever MenuPage sends "PersonGroupSetted", the group name and the masked tax
            // number are read again from LoginProvider, so the header follows a group change while
            // this page stays alive.
            MessagingCenter.Subscribe<MenuPage>(this, "PersonGroupSetted", (sender) =>
            {
                lblCurrentPersonGroup.Text = LoginProvider.CurrentNamePersonGroup;
                MaskTaxNumber(LoginProvider.CurrentTaxNumberPersonGroup);
            });
        }

        /// <summary>
        /// Strips every non-digit, then picks a mask by digit count. For example,
        /// "12.345.678/0001-90" gives 14 digits and becomes "12.345.678/0001-90", and "12345678909"
        /// gives 11 digits and becomes "123.456.789-09". Shorter inputs are zero-padded on the
        /// left, and an input with no digits makes Convert.ToUInt64 throw.
        /// </summary>
        private void MaskTaxNumber(string taxNumber)
        {
            string n = Regex.Replace(taxNumber, "[^\\d]", "");
            // Exactly 11 digits or fewer take the shorter mask, and anything longer takes the
            // 14-digit mask.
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

        /// <summary>
        /// Dims the main content to 20% opacity and shows the loading indicator and overlay.
        /// EnableContent restores exactly these three properties.
        /// </summary>
        void DisabledContent()
        {
            MainContent.Opacity = 0.2d;
            absLoading.IsVisible = true;
            overlayMask.IsVisible = true;
        }

        void CreateFrameBehavior()
        {
            // The Count checks keep repeated calls from stacking extra tap recognizers, which
            // would fire a navigation once per recognizer.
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
            NavigationService.SetMainPage<Extract.ExtractOfTheDay>();
        }

        void Handle_BillsToPayClicked()
        {
            // Closes the flyout menu before switching the main page.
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

        /// <summary>
        /// Returning true consumes the hardware back press, so the page itself is not popped.
        /// Handling is left to HardwareButtonIsPressed, with CountBackPressed recording how many
        /// presses occurred.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            CountBackPressed += 1;

            HardwareButtonIsPressed();

            return true;
        }

        void inicialize()
        {
			// Keeps the content inside the iOS safe area and has no effect on other platforms.
			Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

			SetNavigationBar(this);
            // The dashboard load starts before the tap recognizers, images and texts are set up.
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

            // Converts the primary color to hex and back, then MultiplyAlpha(0.4) scales its
            // alpha. A fully opaque primary color gives a bar at alpha 0.4.
            ActualDateBar.BackgroundColor = Color.FromHex(ColorHelper.ConvertColorToHexadecimal((Color)Application.Current.Resources["primary-color"])).MultiplyAlpha(0.4);
        }

        /// <summary>
        /// First load and resume share the same parameter handling.
        /// </summary>
        public override void OnLoad(NavigationParam[] parameters)
        {
            InicializeWithNavigationParams(parameters);
        }

        public override void OnResume(NavigationParam[] parameters)
        {
            InicializeWithNavigationParams(parameters);
        }

        void EnableContent()
        {
            MainContent.Opacity = 1d;
            absLoading.IsVisible = false;
            overlayMask.IsVisible = false;
        }

        /// <summary>
        /// Re-enables the master menu and its swipe gesture, but leaves it closed.
        /// </summary>
        public void SetNavigationBar(Page page)
        {
            NavigationPage.SetHasNavigationBar(page, true);

            App.MasterDetailPage.Master.IsVisible = true;
            App.MasterDetailPage.Master.IsEnabled = true;
            App.MasterDetailPage.IsGestureEnabled = true;
            App.MasterDetailPage.IsPresented = false;
        }

        void GetDashboard()
        {
            LoadDashboard();
        }

        protected override void OnAppearing()
        {
            // Resetting the counter here and on disappearing limits the back-press count to a
            // single visit of the page.
            CountBackPressed = 0;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            CountBackPressed = 0;
            // Raised when the page leaves the screen.
            _stop = true;
            base.OnDisappearing();
        }
    }
}
