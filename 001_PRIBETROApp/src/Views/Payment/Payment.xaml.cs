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
		public static JsonCheckAutomaticAuthorization JsonCheckAutomaticAuthorization;

		/// <summary>
		/// Construtor
		/// </summary>
		public Payment()
		{
			InitializeComponent();
			// The token check and inicialize both start here without waiting for each other, so
			// the authorization check can run before token validation has finished.
			validateToken();
			inicialize(true);
		}

		/// <summary>
		/// Evento de Resume
		/// </summary>
		/// <param name="parameters"></param>
		public override void OnResume(NavigationParam[] parameters)
		{
			if (parameters != null)
			{
				//boolean
				var isScan = parameters.SingleOrDefault(x => x.Name == "CheckAutomaticAuthorization");
				if (isScan != null)
				{
					validateToken();
					// Rebuilds the labels and the pending-items panel on every resume that carries
					// this parameter; its value decides whether the automatic authorization check
					// runs again.
					inicialize(Convert.ToBoolean(isScan.Value));
				}
			}
		}

		//valida token
		async void validateToken()
		{
			try
			{
				// The page content stays disabled behind the loading indicator until validation
				// ends; every catch branch enables it again so the screen is never left locked.
				DisabledContent();
				TokenRefreshService tokenRefresh = new TokenRefreshService();
				await tokenRefresh.ValidateToken();
				EnableContent();
			}
			catch (ServiceAuthenticationException ex)
			{
				EnableContent();
			}
			catch (UnauthorizedAccessException ex)
			{
				EnableContent();
				var id = new NavigationParam("unauthorized", true);
				NavigationService.SetMainPage<Login>(id);
			}
			catch (Exception ex)
			{
				EnableContent();
				await DisplayAlert("Atenção", Messages.UNEXPECT, Messages.OK); return;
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

			swtLabel_5.Text = AppMsg.APP0032;
			swtLabel_6.Text = AppMsg.APP0254;
            btnResumePayments.Text = AppMsg.APP0032;

            //Image - Resorces
            icoBarcode.Source = ImageSource.FromResource("PRIBETRO.App.Images.Payment.barcode.png");
			icoLion.Source = ImageSource.FromResource("PRIBETRO.App.Images.Payment.lion.png");
			icoCheck.Source = ImageSource.FromResource("PRIBETRO.App.Images.Payment.check.png");


            // The summary button is shown only when at least one pending item of any of the five
            // kinds exists for payment.
            if (PRIBETRO.App.Finalization.PaymentItems.Boletos.Count > 0 
                || PRIBETRO.App.Finalization.PaymentItems.Darfs.Count > 0 
                || PRIBETRO.App.Finalization.PaymentItems.Gares.Count > 0
                || PRIBETRO.App.Finalization.PaymentItems.Fgts.Count > 0
                || PRIBETRO.App.Finalization.PaymentItems.Gps.Count > 0)
            {
                stkResumePayments.IsVisible = true;
            }
            else
            {
                stkResumePayments.IsVisible = false;
            }

            // Skipped when the page is resumed with the flag set to false, so returning from
            // another flow does not trigger the redirect again.
            if (checkAutomaticAuthorization)
            {
                CheckAutomaticAuthorization();
            }
            
        }

		/// <summary>
		/// pagar darf
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		async void btnPaymentDarf_Clicked(object sender, EventArgs e)
		{
			// Each payment button clears the pending data only for its own guide type before
			// opening that flow.
			PaymentItemService.ClearVariables(PaymentItemService.ServiceType.Darf, App.InfoApp.CustomerId);

			//pression efeito
			(sender as STLabel).PressionEffect();

			//verifica a conexão de internet
			var isConnect = await NotConnectionStop("ERR006", "CON0005");
			// NotConnectionStop returns false when there is no connection; navigation stops there.
			if (!isConnect) return;

			var id = new NavigationParam("Payment", true);
			NavigationService.SetMainPage<PaymentDarf>(id);
		}
        

        /// <summary>
        /// pagar Guia GARE SEFAZ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void btnPaymentGare_Clicked(object sender, EventArgs e)
        {
            PaymentItemService.ClearVariables(PaymentItemService.ServiceType.Gare, App.InfoApp.CustomerId);

            //pression efeito
            (sender as STLabel).PressionEffect();

            //verifica a conexão de internet
            var isConnect = await NotConnectionStop("ERR006", "CON0005");
            if (!isConnect) return;

            //Pagar Guia - Chama page
            var id = new NavigationParam("Payment", true);
            NavigationService.SetMainPage<PaymentGare>(id);
        }

        /// <summary>
        /// pagar Guia GPS SEFAZ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void btnPaymentGps_Clicked(object sender, EventArgs e)
        {
            PaymentItemService.ClearVariables(PaymentItemService.ServiceType.Gps, App.InfoApp.CustomerId);

            //pression efeito
            (sender as STLabel).PressionEffect();

            //verifica a conexão de internet
            var isConnect = await NotConnectionStop("ERR006", "CON0005");
            if (!isConnect) return;

            var id = new NavigationParam("Payment", true);
            NavigationService.SetMainPage<PaymentGps>(id);
        }

        /// <summary>
        /// pagar Guia FGTS SEFAZ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void btnPaymentFgts_Clicked(object sender, EventArgs e)
        {
            PaymentItemService.ClearVariables(PaymentItemService.ServiceType.Fgts, App.InfoApp.CustomerId);

            //pression efeito
            (sender as STLabel).PressionEffect();

            //verifica a conexão de internet
            var isConnect = await NotConnectionStop("ERR006", "CON0005");
            if (!isConnect) return;

            var id = new NavigationParam("Payment", true);
            NavigationService.SetMainPage<PaymentFgts>(id);
        }


        /// <summary>
        /// pagar Boleto
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void btnPaymentBoleto_Clicked(object sender, EventArgs e)
		{
			PaymentItemService.ClearVariables(PaymentItemService.ServiceType.Boleto, App.InfoApp.CustomerId);

			//pression efeito
			(sender as STLabel).PressionEffect();

			//verifica a conexão de internet
			var isConnect = await NotConnectionStop("ERR006", "CON0005");
			if (!isConnect) return;

			var id = new NavigationParam("Payment", true);
			NavigationService.SetMainPage<PaymentBoleto>(id);
		}

		/// <summary>
		/// ler boleto
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		async void btnScanBoleto_Clicked(object sender, EventArgs e)
		{
			// Clears any earlier slip state for this customer before scanning, so a scan never
			// mixes with data from a previous slip.
			PaymentItemService.ClearVariables(PaymentItemService.ServiceType.Boleto, App.InfoApp.CustomerId);

			//pression efeito
			(sender as STLabel).PressionEffect();

			var isConnect = await NotConnectionStop("ERR006", "CON0005");
			if (!isConnect) return;

			// Guards against opening a second scanner modal when the button is tapped repeatedly
			// while the first push is still running.
			if (isInCall) return;
			isInCall = true;

			var scanner = InstanceScanner();
			await Navigation.PushModalAsync(scanner);
		}

        /// <summary>
		/// Resume Payments
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		async void btnResumePayments_Clicked(object sender, EventArgs e)
        {
            //pression efeito
            (sender as STLabel).PressionEffect();

            //verifica a conexão de internet
            var isConnect = await NotConnectionStop("ERR006", "CON0005");
            if (!isConnect) return;

            NavigationService.SetMainPage<PaymentResume>(null);
        }

		/// <summary>
		/// Instancia Scanner
		/// </summary>
		/// <returns></returns>
		public ZXingScannerPage InstanceScanner()
		{
			// Only QR and ITF codes are decoded; ITF is the interleaved 2-of-5 format printed on
			// slips. TryHarder trades speed for more reliable reads.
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
			// Picks the first resolution exactly 1920 wide; if none matches, falls back to the
			// first one the device lists. An empty list would throw here.
			options.CameraResolutionSelector = delegate (List<CameraResolution> availableResolutions)
			{
				foreach (CameraResolution availableResolution in availableResolutions)
				{
					if (availableResolution.Width.Equals(1920))
						return availableResolution;
				}
				return availableResolutions[0];
			};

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
							// Going back from the scanner rebuilds this page with the
							// authorization check turned on instead of popping the modal.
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
			// Row 0 holds the back icon and the title; the subtitle spans both columns in row 1,
			// and the back icon spans both rows so it stays vertically centred.
			header.Children.Add(stkBackContent, 0, 0);
			header.Children.Add(title, 1, 0);
			header.Children.Add(subtitle, 0, 1);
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
			
			var customOverlay = new StackLayout
			{
				Children =
				{

					new BoxView()
					{
						// Draws a thin, semi-transparent orange line across the centre of the
						// camera view as an aiming guide.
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

			// The header and overlay split the free height 1:2, and the footer takes only the
			// height its button needs.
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

			var scanner = new ScannerPage(options, grid)
			{
				DefaultOverlayTopText = AppMsg.APP0126,
				DefaultOverlayBottomText = AppMsg.APP0127,
			};
			// Focus is requested before the page is returned and pushed.
			scanner.AutoFocus();

			return scanner;

		}

		protected override void OnAppearing()
		{
			// Turns the side-menu swipe back on, because leaving through the back button may have
			// switched it off.
			App.MasterDetailPage.IsGestureEnabled = true;
			base.OnAppearing();
			// The scanner overlay and the buttons are laid out for portrait only.
			DependencyService.Get<Natives.IOrientationHandler>().ForcePortrait();
		}

		/// <summary>
		/// The scanner footer button does the same as the back icon: it resets the main page to a
		/// fresh Payment with the authorization check enabled.
		/// </summary>
		async void PrimaryButton_Clicked(object sender, EventArgs e)
		{
			App.MasterDetailPage.IsPresented = false;
			var id = new NavigationParam("CheckAutomaticAuthorization", true);
			NavigationService.SetMainPage<Payment>(id);
		}

		/// <summary>
		/// Always returns true so the platform never pops the page itself; the exit decision runs
		/// asynchronously on the main thread and either swaps the main page to the dashboard or
		/// keeps the user here.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			Device.BeginInvokeOnMainThread(async () =>
			{
			    var isExit = await checkExitPage();
				
				if (isExit)
				{
					App.MasterDetailPage.IsGestureEnabled = true;
					NavigationService.SetMainPage<Dashboard.Dashboard>(null);
				}
				else
				{
					// Disables the side-menu swipe while the approval modal or redirect started by
					// checkExitPage is in effect.
					App.MasterDetailPage.IsGestureEnabled = false;
				}
			});
			return true;
		}

        /// <summary>
        /// Returns true only when the automatic authorization check returns null. When it returns
        /// data, this method navigates on its own (to the approval modal or the dashboard) and
        /// returns false, so the caller must not navigate a second time.
        /// </summary>
        async Task<bool> checkExitPage()
        {
            var isExit = false;

            PageBoleto pageBoleto = new PageBoleto();
            var api = new PRIBETRO.App.Services.API.APIService();

            //variaveis
            var boletos = await pageBoleto.GetBoletos(App.InfoApp.CustomerId, false);
            // Matches "open" anywhere in the status, case-insensitively, so values such as "OPEN"
            // or "reopened" also count as open slips.
            var boletosOpen = boletos.Where(a => a.boleto_status.ToLowerInvariant().Contains("open")).ToList();
            var checkAutomaticAuthorization = await api.CheckAutomaticAuthorizationAsync();

            if (checkAutomaticAuthorization != null)
            {
                // The same "WayOut" value is handed to both destinations so the next screen can
                // tell that the user arrived by leaving this page.
                string wayout = "Emergence";

                if (boletosOpen.Count > 0)
                {
                    // Adds to the shared PageParameters dictionary, so a second pass with "WayOut"
                    // still present would hit a duplicate key if that collection rejects
                    // duplicates.
                    PageParameters.Items.Add("WayOut", wayout);
                    var navParam = new NavigationParam("Titles", boletosOpen);

                    await NavigationService.ShowModalAsync<AutomaticAuthorization>(navParam);
                    isExit = false;
                }
                else
                {
                    App.MasterDetailPage.IsGestureEnabled = true;
                    NavigationService.SetMainPage<Dashboard.Dashboard>(new NavigationParam("WayOut", wayout));
                    isExit = false;
                }
            }else
            {
                isExit = true;
            }

            return isExit;
        }

        //check automatic authorization
        async void CheckAutomaticAuthorization()
        {
            var customerId = App.InfoApp.CustomerId;
            var api = new PRIBETRO.App.Services.API.APIService();
            var walletItemService = new WalletItemService();

            // Fetched before the authorization check because the no-open-slips branch needs these
            // cards to build the menu.
            var dashboardCards = await api.GetDashboardCardsAsync(customerId);

            // Stored in a static field so other pages can read the latest authorization result
            // without calling the API again.
            JsonCheckAutomaticAuthorization = await api.CheckAutomaticAuthorizationAsync();

            if (JsonCheckAutomaticAuthorization != null)
            {
                // Only an exact, lowercase "pending" status triggers the redirect; any other
                // status leaves the user on this page.
                if (JsonCheckAutomaticAuthorization.authorization.status == "pending")
                {

                    PageBoleto pageBoleto = new PageBoleto();

                    //variaveis
                    var boletos = await pageBoleto.GetBoletos(App.InfoApp.CustomerId, false);
                    var boletosOpen = boletos.Where(a => a.boleto_status.ToLowerInvariant().Contains("open")).ToList();

                    // Open slips go to the approval modal; with none open, the user goes to the
                    // dashboard menu with the slip cards taken from the dashboard response fetched
                    // above.
                    if (boletosOpen.Count > 0)
                    {
                        var navParam = new NavigationParam("Titles", boletosOpen);
                        await NavigationService.ShowModalAsync<AutomaticAuthorization>(navParam);
                    } else
                    {
                        var cardsService = walletItemService.GetCards(dashboardCards.cards, NavigatePages.Action.Boleto);
                        NavigationParam id = new NavigationParam("cardsService", cardsService);
                        NavigationService.SetMainPage<NavigationPages.DashboardMenu>(id);
                    }

                }
            }
        }

        //Desabilita campos
        private void DisabledContent()
        {
            // The whole layout is dimmed and disabled so the user cannot start a payment flow
            // while the token is being checked.
            mainLayout.Opacity = 0.2;
            mainLayout.IsEnabled = false;
            actLoading.IsVisible = true;
        }

        //Habilita campos
        private void EnableContent()
        {
            mainLayout.Opacity = 1;
            mainLayout.IsEnabled = true;
            actLoading.IsVisible = false;
        }
    }
}
