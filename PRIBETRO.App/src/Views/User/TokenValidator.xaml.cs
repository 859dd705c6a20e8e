/*
 * Collects a six-character token, posts it with the device IP address to the pending-account check
 * endpoint, and on success opens the SignUp page. Token_TextChanged caps the input at six
 * characters and sets tokenOk, which EverythingIsOk reads both to gate the button and to gate the
 * click handler. While the request runs, DisableFront dims the form and shows the loading overlay,
 * and each failure after the request calls EnableFront before its alert. The reply is wrapped
 * twice: an outer envelope whose string Payload holds a second serialized envelope.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Newtonsoft.Json;
using PRIBETRO.App.Code;
using AppMsg = PRIBETRO.App.Resources.AppMsg;

namespace PRIBETRO.App.Views.User
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TokenValidator : ContentPage
    {
        /// <summary>
        /// Set only in Token_TextChanged: true when the text is exactly six characters, false
        /// otherwise, so it starts false until the user types.
        /// </summary>
        bool tokenOk;

        public TokenValidator()
        {
            InitializeComponent();

            Initialize();

            UIAnimate.SlideDown(frmToken, -5, 400);
            UIAnimate.SlideDown(btnValidateToken, -10, 600);
        }

        public void Initialize()
        {
            backButton.Source = ImageSource.FromFile("arrowLeftPrimary.png");
            backButton.Aspect = Aspect.AspectFit;
            newAccountText.Text = AppMsg.APP0719;
            descriptionPhrase.Text = AppMsg.APP0720;
            btnValidateToken.Text = AppMsg.APP0721;
        }

        #region "buttons"
        async void btnValidateToken_Clicked(object sender, EventArgs e)
        {
            if (EverythingIsOk())
            {
                DisableFront();

                // IdUsuario, IdSessionUsuario and MCAddress are sent empty; only Codigo and
                // DireccionIP carry values.
                var request = JsonConvert.SerializeObject(
                    new
                    {
                        IdUsuario = "",
                        IdSessionUsuario = "",
                        Codigo = txtToken.Text,
                        DireccionIP = DependencyService.Get<Natives.IIPAddress>().GetIpAddress(),
                        MCAddress = ""
                    }
                );

                var response = await RestService.HttpPost("/Payment/CheckPendingAccount", request, "1", true);
                // A null or empty reply counts as a failed call; EnableFront comes first so the
                // form is usable again when the alert closes.
                if (string.IsNullOrEmpty(response))
                {
                    EnableFront();
                    await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0739, AppMsg.APP0737);
                }
                else
                {
                    // The outer envelope is read with a string payload, which is deserialized
                    // again as the check result.
                    var jsonResult1 = JsonConvert.DeserializeObject<Models.JsonDefaultResponse<string>>(response);
                    if (jsonResult1.Success)
                    {
                        var jsonResult2 = JsonConvert.DeserializeObject<Models.JsonDefaultResponse<Models.Payment.JSON.JsonResultCheckPendingAccount>>(jsonResult1.Payload);
                        if (jsonResult2.Success)
                        {
                            // BusinessUnitId comes from the outer envelope and the result from the
                            // inner one; the front stays disabled on this path.
                            await Navigation.PushAsync(new SignUp(jsonResult1.BusinessUnitId, jsonResult2));
                        }
                        else 
                        {
                            EnableFront();
                            await DisplayAlert(AppMsg.APP_AlertTitleError, jsonResult2.Message, AppMsg.APP_AlertActionTextOkay);
                        }
                    }
                    else
                    {
                        EnableFront();
                        await DisplayAlert(AppMsg.APP_AlertTitleError, jsonResult1.Message, AppMsg.APP_AlertActionTextOkay);
                    }
                }
            }
            else
            {
                // Reached when no six-character token has been entered; the front was never
                // disabled, so nothing needs restoring.
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0378, AppMsg.APP0737);
            }
        }
        #endregion

        #region "token"
        private void Token_TextChanged(object sender, TextChangedEventArgs e)
        {
            TokenMask(sender, e);
            // Runs after TokenMask, so a seventh character already reverted to the old
            // six-character text passes this check.
            if (txtToken.Text.Length == 6)
            {
                tokenOk = true;

                if (EverythingIsOk())
                {
                    EnableValidateTokenButton();
                }
                else
                {
                    DisableValidateTokenButton();
                }
            }
            else
            {
                // The button is not disabled here, so a button enabled earlier stays enabled, and
                // the click handler rechecks the flag.
                tokenOk = false;
            }
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
        #endregion

        #region "validations"
        private void TokenMask(object sender, TextChangedEventArgs e)
        {
            Entry entry = sender as Entry;

            // At six characters, focus moves to the button so the user can submit at once.
            if (e.NewTextValue.Length == 6)
            {
                entry.Unfocus();
                btnValidateToken.Focus();
            }
            if (e.NewTextValue.Length > 6)
            {
                // OldTextValue can be null on the first change, so the text falls back to empty;
                // setting Text raises TextChanged again with the shorter value.
                entry.Text = e.OldTextValue ?? string.Empty;
                entry.Unfocus();
            }
        }

        private bool EverythingIsOk()
        {
            if (tokenOk)
            {
                return true;
            }

            return false;
        }
        #endregion

        #region "page actions"
        public void EnableFront()
        {
            mainStack.Opacity = 1;
            absLoading.IsVisible = false;
            overlayMask.IsVisible = false;
            // Re-enabling also moves focus to the button through EnableValidateTokenButton.
            EnableValidateTokenButton();
        }
        public void DisableFront()
        {
            // 0.4 opacity dims the form while absLoading and overlayMask show that the request is
            // running.
            mainStack.Opacity = 0.4;
            absLoading.IsVisible = true;
            overlayMask.IsVisible = true;
            DisableValidateTokenButton();
        }
        private void EnableValidateTokenButton()
        {
            btnValidateToken.IsEnabled = true;
            btnValidateToken.Focus();
        }
        private void DisableValidateTokenButton()
        {
            btnValidateToken.IsEnabled = false;
        }
        #endregion
    }
}
