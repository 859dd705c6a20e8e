/*
 * Lets a user replace the password they signed in with by a new one. The constructor keeps the old
 * password, binds a FirstAccessModel and wires the eye icons that mask or unmask the two entries.
 * Each text change checks both entries again, and the save button is enabled only when the new
 * password is valid and both entries match. Saving sends the model to
 * UserService.ChangePasswordAsync behind a loading overlay. On success the menu is refreshed and
 * the user goes to the main page or the terms page; otherwise the user goes to the error page.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Client.JSON;
using PRIBETRO.App.Models.User;
using PRIBETRO.App.Services;
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Views.Client;

namespace PRIBETRO.App.Views.User
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirstAccess : ContentPage
    {
        /// <summary>
        /// Set only by the constructor and copied into the model's OldPwd at save time; null when
        /// the page is built without an argument.
        /// </summary>
        string OldPassword;
        /// <summary>
        /// True while the show icon is displayed, so the first tap hides it and shows the hide
        /// icon.
        /// </summary>
        bool NewPwdVisible = true;
        bool NewPwdConfirmVisible = true;
        /// <summary>
        /// Both start false, so EverythingIsOk stays false until the text handlers have set both.
        /// </summary>
        bool NewPasswordOk;
        bool NewPasswordConfirmOk;

        public FirstAccess(string password = null)
        {
            OldPassword = password;

            // Must run before Initialize, which sets properties on the controls named in XAML.
            InitializeComponent();
            Initialize();
        }

        void Initialize()
        {
            firstAccessTitle.Text = AppMsg.APP0698;
            firstAccessPhrase.Text = AppMsg.APP0699;

            tooltipText1.Text = AppMsg.APP0723;
            tooltipTextBold.Text = AppMsg.APP0724;
            tooltipText2.Text = AppMsg.APP0725;

            //3.0 - BR-02
            txtNewPwd.Placeholder = AppMsg.APP0701;
            txtNewPwdConfirm.Placeholder = AppMsg.APP0702;

            btnSaveChange.Text = AppMsg.App_BtnGenericNext; //3.0
            activeIndicator.Text = AppMsg.APP0026;

            //3.0 - BR-04
            newPwdShowPassword.Source =  ImageSource.FromResource("PRIBETRO.App.Images.User.iconEye.png");
            newPwdHidePassword.Source =   ImageSource.FromResource("PRIBETRO.App.Images.User.iconEyeSlash.png");

            confirmNewPwdShowPassword.Source = ImageSource.FromResource("PRIBETRO.App.Images.User.iconEye.png");
            confirmNewPwdHidePassword.Source = ImageSource.FromResource("PRIBETRO.App.Images.User.iconEyeSlash.png");

            // SocialSecurity is read from LoginProvider once, at construction; the save handler
            // casts BindingContext back to this model.
            BindingContext = new FirstAccessModel
            {
                NewPwd = string.Empty,
                SocialSecurity = LoginProvider.SocialSecurity
            };

            //3.0 - BR-11
            newPwdShowPassword.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => { checkVisibilityNewPwdShowPassword(); })
            });

            // Both icons of a pair call the same toggle, and only one of them is visible at a
            // time.
            newPwdHidePassword.GestureRecognizers.Add(new TapGestureRecognizer
            {
				Command = new Command(() => { checkVisibilityNewPwdShowPassword(); })
            });

            confirmNewPwdShowPassword.GestureRecognizers.Add(new TapGestureRecognizer
            {
				Command = new Command(() => { checkVisibilityNewPwdConfirmShowPassword(); })
            });

            confirmNewPwdHidePassword.GestureRecognizers.Add(new TapGestureRecognizer
            {
				Command = new Command(() => { checkVisibilityNewPwdConfirmShowPassword(); })
            });
        }

        //3.0 - BR-11
        void checkVisibilityNewPwdShowPassword() {
			// Masking is flipped here whatever the flag holds; the flag only picks the icon.
			// Tapping twice returns the entry and both icons to where they started.
			txtNewPwd.IsPassword = !txtNewPwd.IsPassword;

			if (NewPwdVisible)
			{
				newPwdShowPassword.IsVisible = false;
				newPwdHidePassword.IsVisible = true;

				NewPwdVisible = false;
			}
			else {
				NewPwdVisible = true;

				newPwdShowPassword.IsVisible = true;
				newPwdHidePassword.IsVisible = false;
			}
        }

		//3.0 - BR-11
		void checkVisibilityNewPwdConfirmShowPassword()
		{
			// Same toggle as above, for the confirm entry and its own flag.
			txtNewPwdConfirm.IsPassword = !txtNewPwdConfirm.IsPassword;

			if (NewPwdConfirmVisible)
			{
				confirmNewPwdShowPassword.IsVisible = false;
				confirmNewPwdHidePassword.IsVisible = true;

				NewPwdConfirmVisible = false;
			}
			else
			{
				NewPwdConfirmVisible = true;

				confirmNewPwdShowPassword.IsVisible = true;
				confirmNewPwdHidePassword.IsVisible = false;
			}
		}

		void EnableContent()
        {
            mainContent.Opacity = 1;
            absLoading.IsVisible = false;
            overlayMask.IsVisible = false;
        }

        void DisabledContent()
        {
            // EnableContent reverses these three settings, and each branch of the save handler
            // calls it.
            mainContent.Opacity = .2;
            absLoading.IsVisible = true;
            overlayMask.IsVisible = true;
        }

        void NewPassword_TextChanged(object sender, TextChangedEventArgs e)
        {
			// The whole text must be six or more ASCII letters or digits: "abc123" passes, while
			// "abc12" (too short) and "abc12!" (has a symbol) fail.
			NewPasswordOk = Regex.IsMatch(((Entry)sender).Text, "^[a-zA-Z0-9]{6,}$");
            // Equality is checked here too, because editing the first entry can break or restore
            // the match with the confirm entry.
            NewPasswordConfirmOk = txtNewPwd.Text == txtNewPwdConfirm.Text;

            if (EverythingIsOk())
                EnableSaveChange();
            else
                DisableSaveChange();
        }

        void NewPasswordConfirm_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only equality is checked; NewPasswordOk keeps the value last set by the other
            // handler.
            NewPasswordConfirmOk = txtNewPwd.Text == txtNewPwdConfirm.Text;

            if (EverythingIsOk())
                EnableSaveChange();
            else
                DisableSaveChange();
        }

        bool EverythingIsOk()
        {
            return NewPasswordOk && NewPasswordConfirmOk;
        }

        void EnableSaveChange()
        {
            btnSaveChange.IsEnabled = true;
        }

        void DisableSaveChange()
        {
            btnSaveChange.IsEnabled = false;
        }

        async void btnSaveChange_Clicked(object sender, EventArgs e)
        {
            try
            {
                DisabledContent();

                var model = BindingContext as FirstAccessModel;
                model.OldPwd = OldPassword;

                var user = await UserService.ChangePasswordAsync(model);

                if (user.Success)
                {
                    // The menu is rebuilt without the items the group may not see, then its labels are set again.
                    MessagingCenter.Send(App.MasterDetailPage.Master as Index.MenuPage, "MenuItemRemoved", await NavigatorHelper.GetItemsInMenuToRemove(LoginProvider.PersonGroups[0].PersonGroupId.Value));
                    SignIn.SetMenuPageLoginLabels();

                    // When the lowercased APP0199 message is "garritia", the terms check is
                    // skipped and the user goes straight to Index.
                    if (AppMsg.APP0199.ToLower() == "garritia") //3.0 - BR-17
                        NavigationService.SetMainPage<Index.Index>();
                    else
                    {
                        // Only the first person group is used; an empty list or a null id throws,
                        // and the catch below handles it.
                        var termsofservice = await UserService.IsSigned(new JsonSendPersonGroupId { PersonGroupId = LoginProvider.PersonGroups[0].PersonGroupId.Value }); //3.0

                        if (termsofservice.TermsOfService.IsSigned) //3.0
                            NavigationService.SetMainPage<Index.Index>();
                        else
                            await Navigation.PushAsync(new Views.Client.Terms(LoginProvider.PersonGroups[0].PersonGroupId.Value));
                    }

                    // The overlay is cleared only after navigation; when Terms is pushed, this
                    // page stays on the stack beneath it.
                    EnableContent();
                }
                else
                {
                    EnableContent();
                    // The overlay is cleared before leaving for the error page, which is handed
                    // the whole failed result.
                    NavigationService.GoToErrorPage(user);
                }
            }
            catch (Exception ex)
            {
                // An exception from any call above shows its message in an alert, and then the
                // page is enabled again.
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
                EnableContent();
            }
        }
    }
}
