/*
 * A password-reset page that formats the typed tax number as it is entered, validates it and then
 * asks the server for a new password. Each text change is re-masked into the "000.000.000-00"
 * shape, and the reset button is enabled only once all 14 masked characters pass validation. A
 * click locks the page with DisableFront, checks any auth code stored locally for that number
 * against the user service, posts the reset request, and then either opens the SMS status page or
 * shows an alert. EnableFront is called on every exit path of the click handler.
 */
using PRIBETRO.App.Resources;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models;
using PRIBETRO.App.Models.User.Json;
using PRIBETRO.App.Services;
using PRIBETRO.App.Tables;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.User
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordReset : ContentPage
    {
        public PasswordReset()
        {
            InitializeComponent();

            // Runs after InitializeComponent because it sets properties on the named controls that
            // the XAML creates.
            Initialize();
        }

        public void Initialize()
        {
            #region Icons
            backButton.Source = ImageSource.FromFile("arrowLeftPrimary.png");
            backButton.Aspect = Aspect.AspectFit;

            login.Source = ImageSource.FromResource("PRIBETRO.App.Images.User.iconLogin.png");
            #endregion

            #region UI Strings
            pwdResetLabel.Text = AppMsg.APP0713;
            descriptionPhrase.Text = AppMsg.APP0714;
            btnPasswordReset.Text = AppMsg.APP0715;
            activeIndicator.Text = AppMsg.APP0026;
            #endregion

            #region Animation
            login.SlideDown(0, 200);
            pwdResetLabel.SlideDown(-10, 100);
            descriptionPhrase.SlideDown(-10, 200);
            frmTaxNumber.SlideDown(-10, 300);
            btnPasswordReset.SlideDown(-10, 400);
            #endregion

            #region iOS Handling
            // On iOS the entry's background and border are painted with the primary colour from
            // the application resources.
            if (Device.RuntimePlatform == Device.iOS)
            {
                txtTaxNumber.BackgroundColor = (Color)Application.Current.Resources["primary-color"];
                txtTaxNumber.BorderColor = (Color)Application.Current.Resources["primary-color"];
            }
            #endregion
        }

        private void txtTaxNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            taxNumberMask(sender, e);

            // Only a fully masked number reaches 14 characters (11 digits plus two dots and a
            // dash), so any shorter text keeps the button disabled.
            if (txtTaxNumber.Text.Length == 14)
            {
                if (TextFormatter.TaxNumberValidatior(txtTaxNumber.Text))
                {
                    frmTaxNumber.BackgroundColor = (Color)Application.Current.Resources["primary-color"];

                    btnPasswordReset.IsEnabled = true;

                    // Focus moves from the entry to the now-enabled button once the number is
                    // valid.
                    txtTaxNumber.Unfocus();

                    btnPasswordReset.Focus();
                }
                else
                {
                    frmTaxNumber.BackgroundColor = (Color)Application.Current.Resources["danger"];

                    btnPasswordReset.IsEnabled = false;
                }
            }
            else
            {
                btnPasswordReset.IsEnabled = false;
            }
        }

        private void taxNumberMask(object sender, EventArgs e)
        {
            var input = e as TextChangedEventArgs;

            if (input.NewTextValue != input.OldTextValue)
            {
                var entry = (Entry)sender;
                // Strips everything but digits, so re-masking already formatted text starts again
                // from the raw digits.
                var cleanText = Regex.Replace(input.NewTextValue, "[^0-9]", "");

                //pads with spaces if the length is short.
                cleanText = cleanText.PadRight(11);

                //removes the typed character if there are more than 11 digits.
                if (cleanText.Length > 11)
                {
                    // A twelfth typed digit is dropped here, which caps the entry at 11 digits.
                    cleanText = cleanText.Remove(11);
                }

                // Example: "12345678901" becomes "123.456.789-01". For "1234", the padded "1234"
                // plus seven spaces becomes "123.4  .   -  ", and TrimEnd cuts this back to
                // "123.4", so separators appear only after digits.
                cleanText = cleanText.Insert(3, ".").Insert(7, ".").Insert(11, "-").TrimEnd(' ', '.', '-');

                // Setting Text raises TextChanged again; this check stops the loop because the
                // second pass yields the same string.
                if (entry.Text != cleanText)
                {
                    entry.Text = cleanText;
                }
            }
        }

        private async void btnPasswordReset_Clicked(object sender, EventArgs e)
        {
            try
            {
                DisableFront();

                string socialSecurity = Regex.Replace(txtTaxNumber.Text, "[^0-9]", "");
                // Stays empty when no authorization is stored for this number, and is sent empty
                // in the request.
                string authCode = string.Empty;

                // The local SQLite lookup returns null when nothing is stored for this number, and
                // the server check is then skipped.
                var taskValidateAuthCode = SqLiteManager.GetUserAuthorization(socialSecurity);

                if (taskValidateAuthCode != null)
                {
                    authCode = taskValidateAuthCode.AuthCode;

                    var result = await UserService.ValidateAuthCodeAsync(new JsonValidateAuthCode() { AuthCode = taskValidateAuthCode.AuthCode, Login = taskValidateAuthCode.SocialSecurity });

                    // Verify return
                    if (!result.Success)
                    {
                        EnableFront();

                        // A failed auth-code check ends the handler here, before any reset request
                        // is sent.
                        await DisplayAlert(AppMsg.APP_AlertTitleWarning, result.Message, AppMsg.APP_AlertActionTextOkay);

                        // To ensure us there are no auth code for this user.
                        return;
                    }
                }

                // The request body is an anonymous object serialised with the digits-only number
                // and the auth code under short property names.
                var jsonReset = JsonConvert.SerializeObject(new
                {
                    n = socialSecurity,
                    t = 1,
                    c = authCode,
                });

                var taskResult = await RestService.HttpPost("/user/GenerateNewPassword", jsonReset, "1", true);

                //: Primeiramente vefica o retorno;

                if (String.IsNullOrEmpty(taskResult))
                {
                    EnableFront();

                    await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.AppAlertResetPasswordError, AppMsg.APP_AlertActionTextOkay);
                }
                else
                {
                    JsonDefaultResponse<string> jsonResult = JsonConvert.DeserializeObject<JsonDefaultResponse<string>>(taskResult);

                    if (jsonResult.Success)
                    {
                        EnableFront();

                        // Only a response with Success set leads to the SMS status page.
                        await Navigation.PushAsync(new SMSStatusPage(false));
                    }
                    else
                    {
                        EnableFront();

                        await DisplayAlert(AppMsg.APP_AlertTitleError, jsonResult.Message, AppMsg.APP_AlertActionTextOkay);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the lookup, the HTTP call or deserialisation unlocks the page
                // and shows the exception message.
                EnableFront();

                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Bound to the back icon, which returns to the previous page on the navigation stack.
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Locks the page while the reset request runs by dimming it, disabling input and showing
        /// the loading indicator and overlay.
        /// </summary>
        public void DisableFront()
        {
            // Transparent the windows
            this.mainStack.Opacity = 0.4;

            // Disable SocialSecurity Entry
            txtTaxNumber.IsEnabled = false;

            // Disable the ok button
            btnPasswordReset.IsEnabled = false;

            // Show Loading message
            this.absLoading.IsVisible = true;

            // Enable Overlay Mask
            this.overlayMask.IsVisible = true;
        }

        /// <summary>
        /// Undoes every change made by DisableFront, and re-enables the reset button without
        /// re-checking the entered number.
        /// </summary>
        public void EnableFront()
        {
            // Restore the window opacity
            this.mainStack.Opacity = 1;

            // Enable SocialSecurity Entry
            txtTaxNumber.IsEnabled = true;

            // Enable the ok button
            btnPasswordReset.IsEnabled = true;

            // Hide Loading message
            this.absLoading.IsVisible = false;

            // Disable Overlay Mask
            this.overlayMask.IsVisible = false;
        }
    }
}
