/*
 * Code-behind for the payment menu page. It fills the page's labels and buttons with localized
 * text from AppMsg and loads the icons from embedded resources. It shows the summary section only
 * when Finalization already holds pending payment items. It can start an asynchronous
 * authorization check whose result goes into a static field shared by every instance.
 * InstanceScanner builds a ZXing scanner page for QR and ITF codes with a custom overlay. Both the
 * overlay's back tap and its footer button make this page the main page again, with the
 * CheckAutomaticAuthorization parameter set to true.
 */
using PRIBETRO.App.Models.Payment.JSON;
using PRIBETRO.App.Code;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using Plugin.Media;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Payment
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Payment : BaseContentPage
	{
		bool isInCall = false;
		/// <summary>
		/// Static and shared by all Payment instances. It stays null until the first
		/// CheckAutomaticAuthorization call completes, and each later call overwrites it.
		/// </summary>
		public static JsonCheckAutomaticAuthorization JsonCheckAutomaticAuthorization;

		/// <summary>
		/// Construtor
		/// </summary>
		public Payment()
		{
			InitializeComponent();
			// A newly constructed page always starts the authorization check.
			inicialize(true);
		}

		/// <summary>
		/// Evento de Resume
		/// </summary>
		/// <param name="parameters"></param>
		public override void OnResume(NavigationParam[] parameters)
		{
			// With null parameters the page is left exactly as it was, and labels are not
			// reapplied.
			if (parameters != null)
			{
				//boolean
				var isScan = parameters.SingleOrDefault(x => x.Name == "CheckAutomaticAuthorization");
				if (isScan != null)
				{
					// Labels and summary visibility are refreshed whenever the parameter is
					// present, but the check runs only if its value converts to true.
					inicialize(Convert.ToBoolean(isScan.Value));
				}
			}
		}

		/// <summary>
		/// Inicializa parametros
		/// </summary>
		private void inicialize(bool checkAutomaticAuthorization)
		{
			Title = AppMsg.APP0142;

			swtLabel_1.Text = AppMsg.APP0005;
			swtLabel_2.Text = AppMsg.APP0006;

			btnScanBoleto.Text = AppMsg.APP0007;

			btnPaymentBoleto.Text = AppMsg.APP0008;

			swtLabel_3.Text = AppMsg.APP0009;
			swtLabel_4.Text = AppMsg.APP0010;

			btnPaymentDarf.Text = AppMsg.APP0011;
			btnPaymentGps.Text = AppMsg.APP0287;
			btnPaymentFgts.Text = AppMsg.APP0286;
			btnPaymentGare.Text = AppMsg.APP0288;

			swtLabel_5.Text = AppMsg.APP0032;
			swtLabel_6.Text = AppMsg.APP0254;
            btnResumePayments.Text = AppMsg.APP0032;

            //Image - Resorces
            icoBarcode.Source = ImageSource.FromResource("PRIBETRO.App.Images.Payment.barcode.png");
			icoLion.Source = ImageSource.FromResource("PRIBETRO.App.Images.Payment.lion.png");
			icoCheck.Source = ImageSource.FromResource("PRIBETRO.App.Images.Payment.check.png");


            // The summary stack appears if any one of the five lists is non-empty. For example,
            // one Darf with all other lists empty makes it visible, and it is hidden only when all
            // five counts are zero.
            if (Finalization.PaymentItems.Boletos.Count > 0 
                || Finalization.PaymentItems.Darfs.Count > 0 
                || Finalization.PaymentItems.Gares.Count > 0
                || Finalization.PaymentItems.Fgts.Count > 0
                || Finalization.PaymentItems.Gps.Count > 0)
            {
                stkResumePayments.IsVisible = true;
            }
            else
            {
                stkResumePayments.IsVisible = false;
            }

            // CheckAutomaticAuthorization is async void and is not awaited. inicialize returns at
            // once, and the static field keeps its previous value until the service call finishes.
            if (checkAutomaticAuthorization)
            {
                CheckAutomaticAuthorization();
            }
            
        }

		/// <summary>
		/// Instancia Scanner
		/// </summary>
		/// <returns></returns>
		public ZXingScannerPage InstanceScanner()
		{
			// Only QR and ITF symbologies are decoded. TryHarder and AutoRotate trade speed for
			// more reliable reads.
			MobileBarcodeScanningOptions options = new MobileBarcodeScanningOptions
			{
				PossibleFormats = new System.Collections.Generic.List<BarcodeFormat>
				{
					BarcodeFormat.QR_CODE,
					BarcodeFormat.ITF
				},
				AutoRotate = true,
				TryHarder = true
			};
			// Takes the first camera resolution whose width is 1920, otherwise the first one
			// offered. For example, from [1280x720, 1920x1080] it returns 1920x1080; an empty list
			// would throw on index 0.
			options.CameraResolutionSelector = delegate (List<CameraResolution> availableResolutions)
			{
				foreach (CameraResolution availableResolution in availableResolutions)
				{
					if (availableResolution.Width.Equals(1920))
						return availableResolution;
				}
				return availableResolutions[0];
			};

			// Only one column, 80 wide, is declared. Adding the title at column 1 and the subtitle
			// at row 1 creates the extra column and row implicitly.
			var header=  new Grid()
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				ColumnDefinitions = {

                    new ColumnDefinition() { Width = new GridLength(80) },

                }
			};
			var icoBack = new Image()
			{
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Source = ImageSource.FromResource("PRIBETRO.App.Images.Payment.iconBackButton.png"),

			};
			//vai para página anterior
			var stkBackContent =  new StackLayout()
			{
				Children = {
				   icoBack
               },
				GestureRecognizers =
					{
						new TapGestureRecognizer
						{
							// Closes the side menu and makes a fresh Payment page the main page,
							// asking for the authorization check again.
							Command = new Command(() =>{
                            
                                App.MasterDetailPage.IsPresented = false;
                                
                                var idIndex = new NavigationParam("CheckAutomaticAuthorization", true);
                                NavigationService.SetMainPage<Payment>(idIndex);

                            }),
							NumberOfTapsRequired = 1
						}
					},
			};
			
			var title = new Label()
			{
				FontAttributes = FontAttributes.Bold,
				Text = AppMsg.APP0126,
				 
				FontSize = 22,
                TextColor = Color.White,
				HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
			var subtitle = new Label()
			{
				Text = AppMsg.APP0128,
				FontSize = 13,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
			header.Children.Add(stkBackContent, 0, 0);
			header.Children.Add(title, 1, 0);
			header.Children.Add(subtitle, 0, 1);
			// The subtitle spans both columns below the title, while the back icon spans both rows
			// on the left.
			Grid.SetColumnSpan(subtitle, 2);
			Grid.SetRowSpan(stkBackContent, 2);

			//Título
			var grdHeader = new StackLayout()
			{
				Children =
				{
					header
				},
				VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, Device.OnPlatform(20,0,0), 10,0),
				BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["primary-color"]
			};
			
			// A translucent orange bar 6 units high, centred in the middle row, serves as the scan
			// line over the camera view.
			var customOverlay = new StackLayout
			{
				Children =
				{

					new BoxView()
					{
						Color = Color.Orange,
						HeightRequest = 6,
						Opacity = 0.4,
					}
				}
			};

			var stkOverlay = new StackLayout()
			{
				Children = {
					customOverlay
				},
				VerticalOptions = LayoutOptions.CenterAndExpand
			};

			var btn = new BtnWithBorderRadius()
			{
				Text = AppMsg.APP0008,
				Style = (Style)Xamarin.Forms.Application.Current.Resources["buttonStyle"]
			};
			btn.Clicked += PrimaryButton_Clicked;
            

            var stkfooter = new StackLayout()
			{
				Children =
				{
					btn
				},
                Padding = new Thickness(20),
                BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["primary-color"],
                VerticalOptions = LayoutOptions.EndAndExpand
			};

			// Star rows share the height left after the auto-sized footer. The header gets one
			// third of it and the overlay two thirds.
			var grid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				RowDefinitions =
				{
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
					new RowDefinition { Height = new GridLength(2, GridUnitType.Star) },
					new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
				}
			};

			grid.Children.Add(grdHeader, 0, 0);
			grid.Children.Add(stkOverlay, 0, 1);
			grid.Children.Add(stkfooter, 0, 2);

			// The grid replaces the default overlay layout. No scan-result handler is attached
			// here, and the page is returned without being displayed.
			var scanner = new ScannerPage(options, grid)
			{
				DefaultOverlayTopText = AppMsg.APP0126,
				DefaultOverlayBottomText = AppMsg.APP0127,
			};
			// Autofocus is requested before the page is handed back.
			scanner.AutoFocus();

			return scanner;

		}

		async void PrimaryButton_Clicked(object sender, EventArgs e)
		{
			// Does the same as the back tap: the scanner is left without reading any code, and
			// Payment is set again with the check flag.
			App.MasterDetailPage.IsPresented = false;
			var id = new NavigationParam("CheckAutomaticAuthorization", true);
			NavigationService.SetMainPage<Payment>(id);
		}

        //check automatic authorization
        async void CheckAutomaticAuthorization()
        {
            // Awaits the service and stores its result in the shared static field.
            JsonCheckAutomaticAuthorization = await PaymentService.CheckAutomaticAuthorizationAsync();
        }

        //Desabilita campos
        private void DisabledContent()
        {
            // Dims and disables the whole main layout and shows the spinner. EnableContent
            // reverses exactly these three settings, so the two should be called in pairs.
            mainLayout.Opacity = 0.2;
            mainLayout.IsEnabled = false;
            actLoading.IsVisible = true;
        }

        //Habilita campos
        private void EnableContent()
        {
            // Restores full opacity and input, and hides the spinner shown by DisabledContent.
            mainLayout.Opacity = 1;
            mainLayout.IsEnabled = true;
            actLoading.IsVisible = false;
        }
    }
}
