/*
 * Shows the transfer menu, sends each tapped option to its page, and handles receiving money by
 * reading a QR or ITF code. Tapping receive builds a new scanner page with a code-built overlay
 * and stores it in the scanner field. Each scan result is checked against the scanner's IsBusy
 * flag, then handed on the main thread to GetMoneyTransfered. That method posts the scanned text
 * with the logged-in account data to the server. A good reply opens the resume page; a failure
 * shows an alert and clears IsBusy so the next read is taken.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PRIBETRO.App.Code;
using System;
using ZXing;
using PRIBETRO.App.Models.QrCode;
using PRIBETRO.App.Models.BillsToReceive.JSON;
using PRIBETRO.App.Resources;
using Newtonsoft.Json;
using ZXing.Mobile;
using System.Collections.Generic;
using ZXing.Net.Mobile.Forms;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace PRIBETRO.App.Views.Transfer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferMain : ContentPage
    {
        /// <summary>
        /// Replaced on every receive tap; HandleScanResult, GetMoneyTransfered, DisableFront and
        /// EnableFront all use it, so it must be set by TurnScanOn before any of them runs.
        /// </summary>
        ZXingScannerPage scanner;

		public TransferMain ()
		{
            InitializeComponent ();
            // Has to come after InitializeComponent, because the labels and images it sets are
            // created by the XAML load and are null before it.
            Initialize();
		}

        private void Initialize()
        {
            // Keeps the page content inside the iOS safe area so the notch and status bar do not
            // cover it.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            lblSend.Text = AppMsg.lblSend;
            lblReceive.Text = AppMsg.lblReceive;
            lblTransferFavored.Text = AppMsg.APP0371;
            lblBankFavored.Text = AppMsg.APP0372;
            lblSeeFavored.Text = AppMsg.APP0373;
            lblTransFast.Text = AppMsg.APP0367;
            lblGeneration.Text = AppMsg.APP0368;
            // These second assignments to lblSend and lblReceive are the texts that end up on
            // screen, since they replace the ones set above.
            lblSend.Text = AppMsg.APP0369;
            lblReceive.Text = AppMsg.APP0370;

            Title = AppMsg.APP0379;
            // FromResource looks up an embedded resource by its full manifest name, so the string
            // must match the assembly namespace, folder and file name exactly.
            img1.Source = ImageSource.FromResource("PRIBETRO.App.Images.Transfer.favoreds.png");
            img2.Source = ImageSource.FromResource("PRIBETRO.App.Images.Transfer.qrcode.png");
        }

		private void FavoredFrame_OnTapped (object sender, EventArgs e)
		{
			Navigation.PushAsync(new Views.Favored.FavoredMain());
		}

        private void SendFrame_OnTapped(object sender, EventArgs e)
        {
            // Regular here and Offline in CouponFrame_OnTapped open the same SendMoneyMain page
            // for the two different send flows.
            Navigation.PushAsync(new SendMoneyMain(TransferType.Regular));
        }

        private void ReceiveFrame_OnTapped(object sender, EventArgs e)
        {
            TurnScanOn();            
        }

        /// <summary>
        /// The scanner can raise results repeatedly while the camera runs, so IsBusy is tested
        /// first and only a free scanner goes on to handle the result on the UI thread.
        /// </summary>
        private void HandleScanResult(ZXing.Result result)
        {
            if (!scanner.IsBusy)
                Device.BeginInvokeOnMainThread(async () =>
                {                    
                    try
                    {
                        scanner.IsBusy = true;

                        // A null read shows a toast and frees the scanner at once, so scanning
                        // goes on without leaving the page.
                        if (result == null)
                        {
                            DependencyService.Get<Natives.IToastMessage>().MakeMessage(AppMsg.APP0196);
                            scanner.IsBusy = false;
                        }
                        else
                            GetMoneyTransfered(result.Text);
                    }
                    catch (Exception ex)
                    {
                        // Any exception while handling the result is dropped, but IsBusy is
                        // cleared so the next scanned code is still processed.
                        scanner.IsBusy = false;
                    }
                });
        }

        private async void TurnScanOn()
        {
            try
            {
                scanner = InstanceScanner();
                // The handler stays attached to this scanner instance; the next tap builds a fresh
                // scanner with its own handler.
                scanner.OnScanResult += (result) => { HandleScanResult(result); };

                await Navigation.PushAsync(scanner);                
            }
            catch
            {
                // Reached when building or pushing the scanner page throws; the user gets an error
                // alert.
                await this.DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0190, AppMsg.APP_AlertActionTextOkay);
                InstanceScanner();
            }
        }

        private async void GetMoneyTransfered(string hash)
        {
            // The scanned text goes out as trans_seq together with the current user id, device IP
            // and bank, branch, account and digit from LoginProvider; the anonymous property names
            // become the JSON keys as written.
            var jsonContent = JsonConvert.SerializeObject(new
			{
                usr_seq = LoginProvider.CurrentPersonGroupId,
                trans_seq = hash,
                ip_add = DependencyService.Get<Natives.IIPAddress>().GetIpAddress(),
                bank = LoginProvider.Bank,
                branch_code = LoginProvider.BankBranch,
                bank_account = LoginProvider.BankAccount,
                bank_dig_account = LoginProvider.BankAccountDigit,
			});

            var ar = await RestService.HttpPost("/Payment/ReadHashTransaction", jsonContent, "1", false);

			// A null reply means the request returned nothing, so a token validation error is
			// shown and the scanner is freed.
			if (ar == null)
			{
                await this.DisplayAlert(AppMsg.APP0179, AppMsg.TokenValidationError, AppMsg.APP_AlertActionTextOkay);
                scanner.IsBusy = false;
			}
			else
			{
				// The reply is nested: the outer object's Payload is itself a JSON string of
				// another JsonTokenValidated, whose Payload holds the QrCodeReaded JSON. So
				// {Success:true, Payload:"{\"Success\":true,\"Payload\":\"{...}\"}"} gets parsed
				// three times.
				var jsonValidClassToken = JsonConvert.DeserializeObject<JsonTokenValidated>(ar);

				if (jsonValidClassToken.Success)
				{
					jsonValidClassToken = JsonConvert.DeserializeObject<JsonTokenValidated>(jsonValidClassToken.Payload);

					// The inner Success is the server's verdict on the scanned transaction; its
					// Message is shown as is when it is false.
					if (jsonValidClassToken.Success == false)
					{
						await this.DisplayAlert(AppMsg.APP0179, jsonValidClassToken.Message, AppMsg.APP_AlertActionTextOkay);
						scanner.IsBusy = false;
					}
					else
						await Navigation.PushAsync(new ReceiveMoneyResume(JsonConvert.DeserializeObject<QrCodeReaded>(jsonValidClassToken.Payload), hash));
				}
				else
				{
					// Outer failure: the request itself was rejected, so its Message is shown and
					// scanning resumes.
					await this.DisplayAlert(AppMsg.APP0179, jsonValidClassToken.Message, AppMsg.APP_AlertActionTextOkay);
					scanner.IsBusy = false;
				}
			}
        }

        private void CouponFrame_OnTapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SendMoneyMain(TransferType.Offline));
        }

        public ZXingScannerPage InstanceScanner()
        {
            // Create the options
            var options = new MobileBarcodeScanningOptions
            {
                PossibleFormats = new List<ZXing.BarcodeFormat> 
                {
                    ZXing.BarcodeFormat.QR_CODE,
                    ZXing.BarcodeFormat.ITF
                },
                AutoRotate = true,
                TryHarder = true,
                CameraResolutionSelector = (List<ZXing.Mobile.CameraResolution> availableResolutions) =>
                {
                    // Picks the first resolution whose width is 1920; for [1280x720, 1920x1080] it
                    // returns 1920x1080. If none matches, the first entry is used, so the list
                    // must hold at least one item.
                    foreach (ZXing.Mobile.CameraResolution ar in availableResolutions)
                    {
                        if (ar.Width.Equals(1920))
                        {
                            return ar;
                        }
                    }

                    // Return the first if quality not found
                    return availableResolutions[0];
                }
            };

            Grid overlayGrid = new Grid();
            var overlay = new Label
            {
                Text = AppMsg.APP0374,
                FontSize = 18,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            overlayGrid.Children.Add(overlay, 0, 0);
            var overlay2 = new StackLayout
            {
                Padding = new Thickness(10, Device.OnPlatform<int>(10, 0, 0), 10, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = (Color)Application.Current.Resources["primary-color"],
                Children =
                {
                    overlayGrid
                }
            };

            // The middle area holds only the 300 by 300 target image from LayoutDesign, centred
            // vertically.
            var overlayStack = new StackLayout();
            overlayStack.Children.Add(LayoutDesign());
            var overlayStackCenter = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            overlayStackCenter.Children.Add(overlayStack);

            var footer = new StackLayout
            {
                Padding = new Thickness(20),
                BackgroundColor = (Color)Application.Current.Resources["primary-color"],
                VerticalOptions = LayoutOptions.EndAndExpand
            };

            // The loading indicator and the mask start hidden.
            var loadingAnimation = new StackLayout
            {
                Padding = 12,
                IsVisible = false,
                Children =
                {
                    new ActivityIndicator
                    {
                        IsRunning = true,
                        Color = Color.FromHex("5E80A3")
                    },
                    new Label
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        TextColor = Color.FromHex("5E80A3"),
                        FontSize = 42
                    }
                }
            };

            var boxView = new BoxView
            {
                IsVisible = false,
                Style = (Style)Application.Current.Resources["overlayMaskStyle"],
            };

            
            AbsoluteLayout.SetLayoutFlags(loadingAnimation, AbsoluteLayoutFlags.PositionProportional);
            // With PositionProportional, x 0.5 and y 1 place the auto-sized indicator at the
            // horizontal centre along the bottom edge.
            AbsoluteLayout.SetLayoutBounds(loadingAnimation, new Rectangle(0.5, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            AbsoluteLayout.SetLayoutFlags(boxView, AbsoluteLayoutFlags.All);
            // Flags All with bounds 0, 0, 1, 1 make the mask cover the whole absolute layout.
            AbsoluteLayout.SetLayoutBounds(boxView, new Rectangle(0, 0, 1, 1));

            var mainGrid = new Grid()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Star rows of 1 and 5 split the height one to five; on a 600 unit screen the header
            // band gets 100 and the scan area 500.
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5, GridUnitType.Star) });
            mainGrid.Children.Add(overlay2, 0, 0);
            mainGrid.Children.Add(overlayStackCenter, 0, 1);

            var screen = new AbsoluteLayout();

            screen.Children.Add(mainGrid);
            screen.Children.Add(loadingAnimation);
            screen.Children.Add(boxView);

            // Create our custom overlay
            var scanPage = new ZXingScannerPage(options, mainGrid)
            {
                DefaultOverlayTopText = AppMsg.APP0126,
                DefaultOverlayBottomText = AppMsg.APP0127,
            };

            var toolbarItem = new ToolbarItem
            {
                Command = new Command(async () =>
                {
                    // Scanning is switched off before the page is popped, so the camera stops
                    // feeding results into HandleScanResult.
                    scanPage.IsScanning = false;
                    var a1 = await Navigation.PopAsync();
                })
            };
            scanPage.ToolbarItems.Add(toolbarItem);


            scanPage.AutoFocus();

            return scanPage;
        }


        /// <summary>
        /// Builds the translucent target mark drawn over the camera view; the Auto column and row
        /// size the grid to the image.
        /// </summary>
        Grid LayoutDesign()
        {
            var geral = new Grid { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            geral.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            geral.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var imageCircle = new Image
            {
                Source = ImageSource.FromResource("PRIBETRO.App.Images.QrCode.qrCodeMark.png"),
                HeightRequest = 300,
                WidthRequest = 300,
                Aspect = Aspect.AspectFit,
                Opacity = 0.8
            };

            geral.Children.Add(imageCircle);

            return geral;
        }

        /// <summary>
        /// Dims the scanner page and shows the named loading stack and mask, which FindByName looks
        /// up by name in the overlay; EnableFront reverses both changes.
        /// </summary>
        private void DisableFront()
        {
            scanner.Opacity = 0.4;
            scanner.Overlay.FindByName<StackLayout>("stackLayout").IsVisible = true;
            scanner.Overlay.FindByName<BoxView>("boxView").IsVisible = true;
        }

        private void EnableFront()
        {
            scanner.Opacity = 1;
            scanner.Overlay.FindByName<StackLayout>("stackLayout").IsVisible = false;
            scanner.Overlay.FindByName<BoxView>("boxView").IsVisible = false;
        }
    }
}
