/*
 * Drives a sign-in page that takes an 11-digit tax number, shown as 14 masked characters, and a
 * password, and enables the login button only when both pass their checks. Each text change runs
 * the mask and validation and updates loginOk or pwdOk, which EverythingIsOk combines. A login tap
 * first makes sure the device holds a server-issued authorization code in SQLite and validates it,
 * then logs in. It then loads the first person group of the reply into LoginProvider and routes to
 * the group chooser, terms, index or first-access page. A constructor flag switches to a
 * new-account mode where the link below the password requests an SMS instead of opening password
 * reset.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models;
using PRIBETRO.App.Models.User;
using PRIBETRO.App.Models.User.Json;
using PRIBETRO.App.Natives;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using PRIBETRO.App.Tables;
using PRIBETRO.App.Views.Client;
using PRIBETRO.App.Views.Index;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using PRIBETRO.App.Models.Client.JSON;

namespace PRIBETRO.App.Views.User
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignIn : ContentPage
    {
        LoginModel loginModel;

        /// <summary>
        /// pwdOk and loginOk are set only by the two TextChanged handlers and read together by
        /// EverythingIsOk. isPasswordVisible and isUserRememberVisible record which icon of each
        /// toggle pair is currently showing.
        /// </summary>
        bool pwdOk, loginOk, isPasswordVisible = true, isUserRememberVisible = true;
        /// <summary>
        /// Counts hardware back presses for ExitApp; it is never reset, so only the first and
        /// second presses have an effect.
        /// </summary>
        int CountBackPressed;
        /// <summary>
        /// When true, the page acts as a root: the back arrow is hidden and hardware back leads
        /// toward closing the app instead of popping.
        /// </summary>
        bool alreadyLogged;
        /// <summary>
        /// Selects new-account mode: changed labels, hidden remember-user controls, and an SMS
        /// request behind the forgotten-password link.
        /// </summary>
        bool NewAccount;
        /// <summary>
        /// Masked tax number passed in by the caller; RequestNewSMS strips it to digits, while
        /// SMSStatusPage receives it as given.
        /// </summary>
        string TaxNumber;

        public SignIn()
        {
            InitializeComponent();
            Initialize();
        }

        /// <summary>
        /// The fields are assigned before Initialize because Initialize reads alreadyLogged and
        /// NewAccount. The tax number is written after it, so it replaces any login restored from
        /// the stored UserLogged property.
        /// </summary>
        public SignIn(bool alreadyHasLogged, string taxNumber = null, bool newAccount = false)
        {
            InitializeComponent();

            NewAccount = newAccount;
            TaxNumber = taxNumber;
            alreadyLogged = alreadyHasLogged;

            Initialize();

            // Assigning Text raises txtLogin_TextChanged, so a passed tax number is masked and
            // validated just like typed input.
            if (!string.IsNullOrEmpty(TaxNumber))
                txtLogin.Text = TaxNumber;
        }

        public void Initialize()
        {
            // Keeps content out of the iOS unsafe screen areas; other platforms ignore this
            // setting.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);

            if (alreadyLogged)
                backButton.IsVisible = false;

            if (NewAccount)
            {
                txtPwd.Placeholder = AppMsg.APP0726;
                rememberUserUnchecked.IsVisible = false;
                rememberUserChecked.IsVisible = false;
                cpfRemember.IsVisible = false;
                passwordForgeted.Text = AppMsg.APP0727;
                btnLogin.Text = AppMsg.APP0728;
                activeIndicator.Text = AppMsg.APP0729;
            }
            else
            {
                txtPwd.Placeholder = AppMsg.APP0730;
                cpfRemember.Text = AppMsg.APP0697;
                passwordForgeted.Text = AppMsg.APP0731;
                btnLogin.Text = AppMsg.App_ViewLoginButton;
                activeIndicator.Text = AppMsg.APP0695;
                rememberUserUnchecked.Source = ImageSource.FromResource("PRIBETRO.App.Images.User.iconLoginUnchecked.png");
                rememberUserChecked.Source = ImageSource.FromResource("PRIBETRO.App.Images.User.iconLoginChecked.png");

                // isUserRememberVisible starts as true, so on a fresh page the unchecked icon is
                // hidden and remember-user appears selected. The checked icon's visibility is what
                // Handler_Login later reads as the choice.
                if (isUserRememberVisible)
                    rememberUserUnchecked.IsVisible = false;
                else
                    rememberUserChecked.IsVisible = true;
            }

            txtLogin.Placeholder = AppMsg.APP0732;
            backButton.Source = ImageSource.FromFile("arrowLeftPrimary.png");
            backButton.Aspect = Aspect.AspectFit;
            CompanyLogo.Source = ImageSource.FromResource("PRIBETRO.App.Images.Branding.logo.png");
            login.Source = ImageSource.FromResource("PRIBETRO.App.Images.User.iconLogin.png");
            password.Source = ImageSource.FromResource("PRIBETRO.App.Images.User.iconPassword.png");
            showPassword.Source = ImageSource.FromResource("PRIBETRO.App.Images.User.iconEye.png");
            hidePassword.Source = ImageSource.FromResource("PRIBETRO.App.Images.User.iconEyeSlash.png");

            try
            {
                // A login saved by an earlier sign-in is restored into the entry, which also
                // triggers masking and validation, and the checked icon is shown. If reading the
                // properties throws, remember-user is still shown as checked.
                if (Application.Current.Properties.ContainsKey("UserLogged"))
                {
                    txtLogin.Text = Application.Current.Properties["UserLogged"].ToString();
                    rememberUserChecked.IsVisible = true;
                }
            }
            catch
            {
                rememberUserChecked.IsVisible = true;
            }

            // Both eye icons call the same toggle, since only one of them is visible at a time.
            showPassword.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => checkVisibilityShowPassword())
            });

            hidePassword.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => checkVisibilityShowPassword())
            });

            stackRememberUser.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => checkVisibilityRememberUser())
            });

            // Elements slide or fade in with delays rising from 100 to 600, so the form builds
            // from the logo down to the button.
            UIAnimate.SlideDown(CompanyLogo, -10, 100);
            UIAnimate.SlideDown(login, 0, 200);
            UIAnimate.SlideDown(frmLogin, -10, 200);
            UIAnimate.SlideDown(password, 0, 300);
            UIAnimate.SlideDown(frmPassword, -10, 300);
            UIAnimate.SlideDown(showPassword, 0, 400);
            UIAnimate.SlideDown(hidePassword, 0, 400);
            UIAnimate.FadeIn(rememberUserChecked, 1, 500);
            UIAnimate.FadeIn(rememberUserUnchecked, 1, 500);
            UIAnimate.FadeIn(cpfRemember, 1, 500);
            UIAnimate.FadeIn(passwordForgeted, 1, 500);
            UIAnimate.SlideDown(btnLogin, -10, 600);
        }

        /// <summary>
        /// Masking runs first and may rewrite the entry's Text, which raises this handler again
        /// re-entrantly. The outer call then continues with the already-masked text read from
        /// sender.
        /// </summary>
        void txtLogin_TextChanged(object sender, TextChangedEventArgs e)
        {
            taxNumberMask(sender, e);

            // Validation runs only when the masked text is complete at 14 characters; shorter text
            // clears loginOk and disables the button.
            if (((Entry)sender).Text.Length == 14)
            {
                // A valid number colors the login frame with the primary color and moves focus to
                // the password; an invalid complete number colors it with the danger color. Either
                // way the button follows EverythingIsOk, so it enables only if the password is
                // already long enough.
                if (TextFormatter.TaxNumberValidatior(((Entry)sender).Text.ToString()))
                {
                    frmLogin.BackgroundColor = (Color)Application.Current.Resources["primary-color"];
                    loginOk = true;
                    txtPwd.Focus();

                    if (EverythingIsOk())
                        EnableLoginButton();
                    else
                        DisableLoginButton();
                }
                else
                {
                    frmLogin.BackgroundColor = (Color)Application.Current.Resources["danger"];
                    loginOk = false;

                    if (EverythingIsOk())
                        EnableLoginButton();
                    else
                        DisableLoginButton();
                }
            }
            else
            {
                loginOk = false;
                DisableLoginButton();
            }
        }

        /// <summary>
        /// Writes or removes the stored login in application properties; unlike Handler_Login, it
        /// does not call SavePropertiesAsync.
        /// </summary>
        void RememberUser_Toggled(object sender, ToggledEventArgs e)
        {
            if (e.Value)
                Application.Current.Properties["UserLogged"] = txtLogin.Text;
            else
                Application.Current.Properties.Remove("UserLogged");
        }

        /// <summary>
        /// Returning true marks the hardware back press as handled, so the platform performs no
        /// back navigation of its own. ExitApp decides what happens and runs without being awaited.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            CountBackPressed++;
            ExitApp();

            return true;
        }

        void Password_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Six characters is the only password rule here. A shorter password clears pwdOk
            // and disables the button.
            if (((Entry)sender).Text.Length >= 6)
            {
                pwdOk = true;

                if (EverythingIsOk())
                    EnableLoginButton();
                else
                    DisableLoginButton();
            }
            else
            {
                pwdOk = false;
                DisableLoginButton();
            }
        }

        /// <summary>
        /// In new-account mode the link requests a fresh SMS and opens SMSStatusPage only if
        /// RequestNewSMS reports success. The overlay stays up during the request and is removed
        /// whatever the outcome. Otherwise the link opens PasswordReset.
        /// </summary>
        async void PasswordForgeted_Clicked(object sender, EventArgs e)
        {
            if (NewAccount)
            {
                DisableFront();

                if (await RequestNewSMS())
                    await Navigation.PushAsync(new SMSStatusPage(NewAccount, TaxNumber));

                EnableFront();
            }
            else
            {
                await Navigation.PushAsync(new PasswordReset());
            }
        }

        /// <summary>
        /// Pushing Welcome before removing this page keeps a page on the stack throughout and
        /// leaves SignIn out of the history behind Welcome.
        /// </summary>
        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Welcome());
            Navigation.RemovePage(this);
        }

        /// <summary>
        /// Login runs in stages, each ending with an alert on failure: device authorization, code
        /// validation, credential login, then session setup and navigation.
        /// </summary>
        async void Handler_Login(object sender, EventArgs e)
        {
            try
            {
                // The enabled check and the disable both happen before the first await. A second
                // tap arriving while this handler waits therefore finds the button disabled and
                // returns. Each early exit below re-enables the button.
                lock (btnLogin)
                {
                    if (btnLogin.IsEnabled)
                        DisableLoginButton();
                    else
                        return;
                }

                // Strips the mask, e.g. 123.456.789-01 becomes 12345678901, the form used for the
                // local lookup and all server calls.
                string login = txtLogin.Text.Replace(".", "").Replace("-", "");
                var userAuth = SqLiteManager.GetUserAuthorization(login);

                // With no stored authorization, a new GUID code is sent to the server with the
                // device name and version, and saved locally only if the server accepts it. The
                // handler then shows the server's message and ends, so the user must tap login
                // again to continue with the stored code.
                if (userAuth == null)
                {
                    var code = Guid.NewGuid();
                    var device = DependencyService.Get<IDeviceInfo>();
                    var resultAuth = await UserService.GenerateUserAuthorization(
                        new JsonGenerateUserAuthorization
                        {
                            AuthCode = code.ToString(),
                            DeviceName = device.DeviceName,
                            DeviceVersion = device.Version,
                            Login = login
                        });

                    if (resultAuth.Success)
                        SqLiteManager.RegisterUserAuthorization(login, device.DeviceName, code.ToString(), null, device.VersionNumber);

                    EnableLoginButton();

                    await DisplayAlert(AppMsg.APP_AlertTitleWarning,
                           resultAuth.Message,
                           AppMsg.APP_AlertActionTextOkay);
                    return;
                }

                // The stored code and its login are checked with the server before any password is
                // sent; a rejected code ends the attempt with the server's message.
                var resultValidate = await UserService.ValidateAuthCodeAsync(
                    new JsonValidateAuthCode { AuthCode = userAuth.AuthCode, Login = userAuth.SocialSecurity });

                if (!resultValidate.Success)
                {
                    EnableLoginButton();

                    await DisplayAlert(AppMsg.APP_AlertTitleWarning,
                           resultValidate.Message,
                           AppMsg.APP_AlertActionTextOkay);

                    return;
                }

                var login_model = new LoginModel
                {
                    SocialSecurity = login,
                    Pwd = txtPwd.Text,
                    AuthCode = userAuth.AuthCode
                };

                // Keeps an empty login or password from reaching LoginAsync even when the button
                // was enabled without both field checks passing.
                if (string.IsNullOrEmpty(login_model.SocialSecurity) || string.IsNullOrEmpty(login_model.Pwd))
                {
                    EnableLoginButton();

                    await DisplayAlert(AppMsg.APP_AlertTitleError,
                           AppMsg.AppAlertDescriptionNoLogin,
                           AppMsg.APP_AlertActionTextOkay);
                    return;
                }

                // From here the whole form is covered. Each outcome below calls EnableFront,
                // either before navigating or in the failure and exception branches.
                DisableFront();

                var jsonResult = await UserService.LoginAsync(login_model);

                if (jsonResult.Success)
                {
                    // WasPwdChanged true is the normal path; false leads to the first-access flow,
                    // which receives the password just typed. Both paths load the session from
                    // PersonGroups[0], so the reply needs at least one group, and the normal path
                    // also reads PersonGroupId.Value.
                    if (jsonResult.User.WasPwdChanged)
                    {
                        LoginProvider.SetSocialSecurity(jsonResult.User.SocialSecurity);
                        LoginProvider.SetLoginToken(jsonResult.User.TokenCode);
                        LoginProvider.SetName(jsonResult.User.Name);
                        LoginProvider.SetCurrentPersonGroupId(jsonResult.User.PersonGroups[0].PersonGroupId);
                        LoginProvider.SetCurrentNamePersonGroup(jsonResult.User.PersonGroups[0].Name);
                        LoginProvider.SetCurrentTaxNumberPersonGroup(jsonResult.User.PersonGroups[0].TaxNumber);
                        LoginProvider.SetCurrentBankInfos(
                            jsonResult.User.PersonGroups[0].Bank,
                            jsonResult.User.PersonGroups[0].BankBranch,
                            jsonResult.User.PersonGroups[0].BankAccount,
                            jsonResult.User.PersonGroups[0].BankAccountDigit);

                        var sndPersonGroupId = new JsonSendPersonGroupId
                        {
                            PersonGroupId = jsonResult.User.PersonGroups[0].PersonGroupId.Value
                        };

                        EnableFront();

                        // The visible checked icon is the remember-user choice. A remembered login
                        // is written to disk at once with SavePropertiesAsync, while the removal
                        // branch does not save.
                        if (rememberUserChecked.IsVisible)
                        {
                            Application.Current.Properties["UserLogged"] = LoginProvider.SocialSecurity;
                            await Application.Current.SavePropertiesAsync();
                        }
                        else
                        {
                            Application.Current.Properties.Remove("UserLogged");
                        }

                        LoginProvider.SetPersonGroups(jsonResult.User.PersonGroups);
                        SetMenuPageLoginLabels();

                        // Users with several groups go to the Client page to choose one. With a
                        // single group, the menu is first told which items to drop for it, and
                        // then the terms check chooses between Index and Terms.
                        if (jsonResult.User.PersonGroups.Count > 1)
                            await Navigation.PushAsync(new Client.Client());
                        else
                        {
                            var itemsToRemove = await NavigatorHelper.GetItemsInMenuToRemove(sndPersonGroupId.PersonGroupId);
                            MessagingCenter.Send(App.MasterDetailPage.Master as MenuPage, "MenuItemRemoved", itemsToRemove);

                            // When this resource string, lowercased, equals the literal, the
                            // terms-of-service check is skipped and Index becomes the main page
                            // directly.
                            if (AppMsg.APP0199.ToLower() == "garritia")
                                NavigationService.SetMainPage<Index.Index>();
                            else
                            {
                                // IsSigned is asked about the single group; an unsigned result
                                // opens Terms for that group instead of Index.
                                var terms = await UserService.IsSigned(sndPersonGroupId);

                                if (terms.TermsOfService.IsSigned)
                                    NavigationService.SetMainPage<Index.Index>();
                                else
                                    await Navigation.PushAsync(new Terms(jsonResult.User.PersonGroups[0].PersonGroupId.Value));
                            }
                        }

                        sndPersonGroupId = null;

                    }
                    else
                    {
                        LoginProvider.SetSocialSecurity(jsonResult.User.SocialSecurity);
                        LoginProvider.SetLoginToken(jsonResult.User.TokenCode);
                        LoginProvider.SetName(jsonResult.User.Name);
                        LoginProvider.SetCurrentPersonGroupId(jsonResult.User.PersonGroups[0].PersonGroupId);
                        LoginProvider.SetCurrentNamePersonGroup(jsonResult.User.PersonGroups[0].Name);
                        LoginProvider.SetCurrentTaxNumberPersonGroup(jsonResult.User.PersonGroups[0].TaxNumber);
                        LoginProvider.SetCurrentBankInfos(
                            jsonResult.User.PersonGroups[0].Bank,
                            jsonResult.User.PersonGroups[0].BankBranch,
                            jsonResult.User.PersonGroups[0].BankAccount,
                            jsonResult.User.PersonGroups[0].BankAccountDigit);

                        SetMenuPageLoginLabels();

                        if (rememberUserChecked.IsVisible)
                        {
                            Application.Current.Properties["UserLogged"] = LoginProvider.SocialSecurity;
                            await Application.Current.SavePropertiesAsync();
                        }
                        else
                        {
                            Application.Current.Properties.Remove("UserLogged");
                        }

                        LoginProvider.SetPersonGroups(jsonResult.User.PersonGroups);

                        await DisplayAlert(AppMsg.AppAlertTitleFirstAccess,
                               AppMsg.AppAlertDescriptionFirstAccess,
                               AppMsg.APP_AlertActionTextOkay);

                        EnableFront();
                        await Navigation.PushAsync(new FirstAccess(txtPwd.Text));
                    }

                    // Runs after the navigation above on both paths. It records the login in
                    // SQLite, unlocks the master-detail menu and its swipe gesture with the menu
                    // closed, and resends the menu labels.
                    SqLiteManager.RegisterFirstTimeLogin(jsonResult.User.Name, "", jsonResult.User.SocialSecurity);
                    App.MasterDetailPage.IsEnabled = true;
                    App.MasterDetailPage.IsGestureEnabled = true;
                    App.MasterDetailPage.IsPresented = false;
                    SetMenuPageLoginLabels();
                }
                else
                {
                    // A rejected login restores the form and button so the user can retry, and
                    // shows the server's message.
                    EnableLoginButton();
                    EnableFront();

                    await DisplayAlert(AppMsg.APP_AlertTitleError,
                           jsonResult.Message,
                           AppMsg.APP_AlertActionTextOkay);
                }

                login = null;
                userAuth = null;
                jsonResult = null;
            }
            catch (Exception ex)
            {
                // Any exception from storage, the network or an empty group list ends here, with
                // the form restored and the exception message shown.
                EnableLoginButton();
                EnableFront();

                await DisplayAlert(AppMsg.APP_AlertTitleError,
                       ex.Message,
                       AppMsg.APP_AlertActionTextOkay);
            }
        }

        /// <summary>
        /// Turns any input into the masked form 000.000.000-00, keeping at most 11 digits, e.g.
        /// 1234567890123 is cut to 12345678901 and masked to 123.456.789-01.
        /// </summary>
        void taxNumberMask(object sender, EventArgs e)
        {
            TextChangedEventArgs evArgs = e as TextChangedEventArgs;

            // This check and the comparison before assigning end the re-entrant TextChanged: the
            // nested call produces the same masked text and does not assign it again.
            if (evArgs.NewTextValue != evArgs.OldTextValue)
            {
                // Padding to 11 keeps the three Insert positions in range for short input, and
                // TrimEnd then drops the padding and any separators it left dangling. For 12345
                // the masked text is 123.45, a space, a dot, three spaces, a dash and two spaces,
                // which trims to 123.45.
                Entry entry = (Entry)sender;
                //take off not numbers
                string formattedText = System.Text.RegularExpressions.Regex.Replace(evArgs.NewTextValue, "[^0-9]", "");
                //add not necessary spaces
                formattedText = formattedText.PadRight(11);
                //parse to max length 11 digits
                if (formattedText.Length > 11)
                    formattedText = formattedText.Remove(11);
                //add mask
                formattedText = formattedText.Insert(3, ".").Insert(7, ".").Insert(11, "-").TrimEnd(' ', '.', '-');
                //set back without textchanged event
                if (entry.Text != formattedText)
                    entry.Text = formattedText;
            }
        }

        /// <summary>
        /// Flips the entry between hidden and plain text and swaps the eye icons; isPasswordVisible
        /// records which icon is shown, not whether the text is hidden.
        /// </summary>
        void checkVisibilityShowPassword()
        {
            txtPwd.IsPassword = !txtPwd.IsPassword;

            if (isPasswordVisible)
            {
                showPassword.IsVisible = false;
                hidePassword.IsVisible = true;
                isPasswordVisible = false;
            }
            else
            {
                isPasswordVisible = true;
                showPassword.IsVisible = true;
                hidePassword.IsVisible = false;
            }
        }

        /// <summary>
        /// Swaps the two remember-user icons. isUserRememberVisible is true while the checked icon
        /// is showing, and Handler_Login reads that icon's visibility as the choice.
        /// </summary>
        void checkVisibilityRememberUser()
        {
            if (!isUserRememberVisible)
            {
                rememberUserUnchecked.IsVisible = false;
                rememberUserChecked.IsVisible = true;
            }
            else
            {
                rememberUserUnchecked.IsVisible = true;
                rememberUserChecked.IsVisible = false;
            }

            isUserRememberVisible = !isUserRememberVisible;
        }

        /// <summary>
        /// Sends the current login, the name and a bare group notice from LoginProvider to the
        /// master page. Being static, it relies only on LoginProvider and App.MasterDetailPage, so
        /// the labels are current only after LoginProvider has been filled.
        /// </summary>
        internal static void SetMenuPageLoginLabels()
        {
            MessagingCenter.Send(App.MasterDetailPage.Master as MenuPage,
                "LoginSetted", LoginProvider.SocialSecurity);
            MessagingCenter.Send(App.MasterDetailPage.Master as MenuPage,
                "NameSetted", LoginProvider.Name);
            MessagingCenter.Send(App.MasterDetailPage.Master as MenuPage, "PersonGroupSetted");
        }

        /// <summary>
        /// On a root sign-in page, the first back press shows a toast on Android only and the
        /// second closes the app. On a pushed page it pops back to the previous page.
        /// </summary>
        async void ExitApp()
        {
            if (alreadyLogged)
            {
                if (CountBackPressed == 1)
                {
                    if (Device.RuntimePlatform == "Android")
                        DependencyService.Get<IToastMessage>().MakeMessage(AppMsg.AppAlertCloseApplication);
                }
                else if (CountBackPressed == 2)
                    DependencyService.Get<ICloseApp>().CloseApplication();
            }
            else
            {
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// The login button may be enabled only when both the tax number and the password checks
        /// currently pass.
        /// </summary>
        bool EverythingIsOk()
        {
            if (loginOk && pwdOk)
                return true;
            else
                return false;
        }

        void EnableLoginButton()
        {
            btnLogin.IsEnabled = true;
        }

        void DisableLoginButton()
        {
            btnLogin.IsEnabled = false;
        }

        /// <summary>
        /// Posts the digits of TaxNumber to the new-password endpoint. An empty response shows a
        /// generic reset error; otherwise the reply is parsed and its Success decides the result,
        /// with the server's message shown on failure.
        /// </summary>
        async Task<bool> RequestNewSMS()
        {
            var data = JsonConvert.SerializeObject(new
            {
                login = Regex.Replace(TaxNumber, "[^0-9]", ""),
                personGroupType = 1
            });

            string requestResult = await RestService.HttpPost("/user/GenerateNewPassword", data, "1", true);

            if (string.IsNullOrEmpty(requestResult))
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError,
                       AppMsg.AppAlertResetPasswordError,
                       AppMsg.APP_AlertActionTextOkay);

                return false;
            }

            var result = JsonConvert.DeserializeObject<JsonDefaultResponse<string>>(requestResult);

            if (result.Success)
            {
                return true;
            }
            else
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError,
                       result.Message,
                       AppMsg.APP_AlertActionTextOkay);

                return false;
            }
        }

        /// <summary>
        /// Shows the overlay and loading indicator, dims the form to 20 percent opacity, and
        /// disables it together with the login button.
        /// </summary>
        public void DisableFront()
        {
            overlayMask.IsVisible = true;
            absLoading.IsVisible = true;
            stkLoginInfo.Opacity = 0.2;
            stkLoginInfo.IsEnabled = false;
            btnLogin.IsEnabled = false;
        }

        /// <summary>
        /// Undoes DisableFront and also enables the login button directly, without consulting
        /// EverythingIsOk.
        /// </summary>
        public void EnableFront()
        {
            overlayMask.IsVisible = false;
            absLoading.IsVisible = false;
            stkLoginInfo.Opacity = 1;
            stkLoginInfo.IsEnabled = true;
            btnLogin.IsEnabled = true;
        }
    }
}
