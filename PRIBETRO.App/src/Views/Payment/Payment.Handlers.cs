/*
 * Event handlers for the payment menu page: when the page appears it enables the side-menu
 * gesture, forces portrait orientation and checks the login, and each tap handler opens one
 * payment flow. The tap handlers share the isInCall field: each returns at once if it is set, sets
 * it before awaiting navigation and clears it afterwards, so a second tap during a pending
 * navigation is dropped. The barcode path checks and, if needed, requests camera permission, opens
 * a ZXing scanner, looks the read code up through BarcodeInfos and moves on to the boleto summary
 * page. The resume handler replaces the main page instead of pushing onto the stack.
 */
using PRIBETRO.App.Resources;
using PRIBETRO.App.Views.Payment.Boleto;
using PRIBETRO.App.Views.Payment.DARF;
using PRIBETRO.App.Views.Payment.FGTS;
using PRIBETRO.App.Views.Payment.GARE;
using PRIBETRO.App.Views.Payment.GPS;
using PRIBETRO.App.Views.User;
using PRIBETRO.App.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using ZXing;
using System.Threading.Tasks;
using PRIBETRO.App.Code;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using Newtonsoft.Json;
using Application = Xamarin.Forms.Application;

namespace PRIBETRO.App.Views.Payment
{
	public partial class Payment : BaseContentPage
	{
        /// <summary>
        /// Runs on every appearance, so the login is checked again whenever the user comes back to
        /// this page, not only the first time.
        /// </summary>
        protected async override void OnAppearing()
        {
            App.MasterDetailPage.IsGestureEnabled = true;
            base.OnAppearing();
            DependencyService.Get<Natives.IOrientationHandler>().ForcePortrait();
            try
            {
                JsonConvert.SerializeObject(string.Empty);
                var result = await UserService.ValidateLoginAsync();
                // A failed validation always shows its message; only codes PT013 and PT014 also
                // push the sign-in page, and any other failure leaves the user on this page.
                if (!result.Success)
                {
                    await DisplayAlert(AppMsg.APP_AlertTitleError, result.Message, AppMsg.APP_AlertActionTextOkay);
                    if (result.Code == "PT013" || result.Code == "PT014")
                    {
                        await Navigation.PushAsync(new SignIn());
                    }
                };
                result = null;
            }
            catch (System.Exception ex)
            {
                // Errors are shown rather than thrown, since an exception leaving an async void
                // method would not be observed by any caller.
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
        }

        private async void btnPaymentDarf_Tapped(object sender, System.EventArgs e)
        {
            // If isInCall is already set, a navigation started by an earlier tap is still being
            // awaited, so this tap returns without doing anything.
            lock (new object())
            {
                if (isInCall)
                    return;
                isInCall = true;
            }
            try
            {
                // The flag stays set until the push task completes, not until the user leaves
                // PaymentDarf.
                await Navigation.PushAsync(new PaymentDarf());
            }
            catch (System.Exception ex)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
            finally
            {
                // Cleared in finally so that a failed push does not leave every tap handler on the
                // page blocked.
                lock (new object())
                {
                    isInCall = false;
                }
            }
        }

        /// <summary>
        /// Same guard pattern as the DARF handler; only the pushed page differs.
        /// </summary>
        private async void btnPaymentGare_Tapped(object sender, System.EventArgs e)
        {
            lock (new object())
            {
                if (isInCall)
                    return;
                isInCall = true;
            }
            try
            {
                await Navigation.PushAsync(new PaymentGare());
            }
            catch (System.Exception ex)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
            finally
            {
                lock (new object())
                {
                    isInCall = false;
                }
            }
        }

        /// <summary>
        /// Same guard pattern as the DARF handler; only the pushed page differs.
        /// </summary>
        private async void btnPaymentGps_Tapped(object sender, System.EventArgs e)
        {
            lock (new object())
            {
                if (isInCall)
                    return;
                isInCall = true;
            }
            try
            {
                await Navigation.PushAsync(new PaymentGps());
            }
            catch (System.Exception ex)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
            finally
            {
                lock (new object())
                {
                    isInCall = false;
                }
            }
        }

        /// <summary>
        /// Same guard pattern as the DARF handler, passing null to the PaymentFgts constructor.
        /// </summary>
        private async void btnPaymentFgts_Tapped(object sender, System.EventArgs e)
        {
            lock (new object())
            {
                if (isInCall)
                    return;
                isInCall = true;
            }
            try
            {
                await Navigation.PushAsync(new PaymentFgts(null));
            }
            catch (System.Exception ex)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
            finally
            {
                lock (new object())
                {
                    isInCall = false;
                }
            }
        }

        private async void btnPaymentBoleto_Tapped(object sender, System.EventArgs e)
        {
            // Unlike the other handlers, the catch here wraps the finally, so after a failed push
            // the flag is cleared first and then the alert is shown; a tap made while that alert
            // is open is therefore accepted.
            try
            {
                lock (new object())
                {
                    if (isInCall)
                        return;
                    isInCall = true;
                }
                try
                {
                    await Navigation.PushAsync(new DigitableLineBoleto());
                }
                finally
                {
                    lock (new object())
                    {
                        isInCall = false;
                    }
                }
            }
            catch (System.Exception ex)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
        }

        private async void btnScanBoleto_Tapped(object sender, System.EventArgs e)
        {
            lock (new object())
            {
                if (isInCall)
                    return;
                isInCall = true;
            }
            try
            {
                // Only Granted opens the scanner at once. Unknown does nothing at all: no request
                // is made and no message is shown. The guard flag is cleared once the scanner page
                // is open or nothing was opened.
                var permissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                if (permissionStatus == PermissionStatus.Granted)
                {
                    await CameraRequestAllow();
                }
                else if (permissionStatus != PermissionStatus.Unknown)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                    // RequestPermissionsAsync returns a dictionary keyed by permission, so the
                    // camera result is read back by its key.
                    if (results[Permission.Camera] == PermissionStatus.Granted)
                    {
                        await CameraRequestAllow();
                    }
                    else
                    {
                        // A refusal only explains how to grant the permission in the device
                        // settings; no further request is made from here.
                        await DisplayAlert(PRIBETRO.App.Resources.AppMsg.AlertTitle, "Permissão para câmera negada, por favor entre no app de configurações de seu aparelho e conceda a seguinte permissão: Permissão para Câmera", PRIBETRO.App.Resources.AppMsg.APP_AlertActionTextOkay);
                        isInCall = false;
                    }
                }
            }
            catch (System.Exception ex)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
                isInCall = false;
            }
            isInCall = false;
        }

        /// <summary>
        /// Builds the scanner page, attaches the scan handler and pushes it; the awaited task ends
        /// once the scanner is on the stack, not when a code is read.
        /// </summary>
        private async Task CameraRequestAllow()
        {
            try
            {
                // Rear camera only, 3000 ms between continuous scans, automatic rotation, and
                // TryInverted so inverted images are also tried.
                var scanner = new ZXingScannerPage(new ZXing.Mobile.MobileBarcodeScanningOptions
                {
                    AutoRotate = true,
                    DelayBetweenContinuousScans = 3000,
                    UseFrontCameraIfAvailable = false,
                    TryInverted = true
                });
                scanner.OnScanResult += (result) =>
                {
                    // Results that arrive while scanner.IsBusy is true are ignored.
                    if (!scanner.IsBusy)
                    {
                        // The lookup, alerts and navigation are posted to the main thread because
                        // they touch the UI.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            // Scanning pauses during the lookup, so a barcode still in view is not
                            // read again; a failed lookup turns it back on below.
                            scanner.IsScanning = false;
                            string code = result.Text;
                            try
                            {
                                // BarcodeInfos.GetAsync turns the raw barcode text into boleto
                                // data; on Success its JsonContent is handed to ResumeBoleto,
                                // which is pushed on top of the scanner page.
                                var infos = await BarcodeInfos.GetAsync(code);
                                if (infos.Success)
                                {
                                    await Navigation.PushAsync(new ResumeBoleto(infos.JsonContent));
                                }
                                else
                                {
                                    // On a failed lookup the service's own message is shown and
                                    // scanning resumes so the user can try again.
                                    await DisplayAlert("Aviso", infos.Message, "OK");
                                    scanner.IsScanning = true;
                                }

                            }
                            catch (System.Exception ex)
                            {
                                // Any exception is replaced by a fixed message pointing to manual
                                // entry of the digitable line, and scanning resumes.
                                await DisplayAlert("Aviso", "Ocorreu um erro com a leitura do Boleto!\n Tente digitar as linhas no INFORME O CÓDIGO", "OK");
                                scanner.IsScanning = true;
                            }
                        });
                    }
                };
                await Navigation.PushAsync(scanner);
            }
            catch (System.Exception ex)
            {
                // Errors while building or pushing the scanner are shown here and not rethrown, so
                // the catch in btnScanBoleto_Tapped does not see them.
                await DisplayAlert("Aviso", ex.Message, "OK");
            }
        }

        private async void btnResumePayments_Tapped(object sender, System.EventArgs e)
        {
            lock (new object())
            {
                if (isInCall)
                    return;
                isInCall = true;
            }
            // SetMainPage replaces the main page rather than pushing onto the stack, and receives
            // the JsonCheckAutomaticAuthorization value under a key of the same name; the call is
            // not awaited, so the flag is cleared right after it returns.
            try
            {
                // The queued payments are shown by the finalization page.
                NavigationService.SetMainPage<Finalization>(new NavigationParam("JsonCheckAutomaticAuthorization", JsonCheckAutomaticAuthorization));
            }
            catch (System.Exception ex)
            {
                await DisplayAlert("Aviso", ex.Message, "OK");
            }
            finally
            {
                lock (new object())
                {
                    isInCall = false;
                }
            }
        }
    }
}
