/*
 * Sign-up page that collects a name, an 11-digit tax number and a phone number, masks each as it
 * is typed, and enables the create-account button only when three validity flags are all set. Each
 * TextChanged handler updates its own flag and then asks EverythingIsOk. The phone length and
 * prefix come from a CountryPhonePattern, which OnAppearing replaces with
 * CountryCodes.CurrentPattern when that is set. Creating an account requires the token payload
 * given to the constructor; the form is serialized to JSON and posted, and a success is stored
 * locally before moving to SMSStatusPage. DisableFront and EnableFront bracket the modal and
 * network work.
 */
using System;
using PRIBETRO.App.Code;
using Newtonsoft.Json;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Models.Payment.JSON;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PRIBETRO.App.Models;
using System.Text.RegularExpressions;
using PRIBETRO.App.Natives;

namespace PRIBETRO.App.Views.User
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUp : ContentPage
    {
        /// <summary>
        /// The three flags start false, are written only by the TextChanged handlers, and are
        /// combined by EverythingIsOk.
        /// </summary>
        bool nameOk = false;
        bool taxNumberOk = false;
        bool phoneNumberOk = false;
        /// <summary>
        /// Stays 0 unless the constructor gets a non-zero id; it is posted as BusinessUnitId.
        /// </summary>
        long BusinessUnitId = 0;
        /// <summary>
        /// Supplies the digit count for the phone mask and the prefix added to short numbers.
        /// </summary>
        CountryPhonePattern Pattern;
		/// <summary>
		/// Only checked for null in Handler_CreateAccount; without it no request is sent.
		/// </summary>
		JsonDefaultResponse<JsonResultCheckPendingAccount> TokenPayload = null;

        public SignUp(long businessUnitId = 0, JsonDefaultResponse<JsonResultCheckPendingAccount> tokenPayload = null)
        {
            InitializeComponent();
            // Initialize writes to controls named in XAML, so it must run after
            // InitializeComponent has created them.
            Initialize();

            if(businessUnitId != 0)
            {
                this.BusinessUnitId = businessUnitId;
            }

			if (tokenPayload != null)
			{
				this.TokenPayload = tokenPayload;
			}
        }

        public void Initialize()
        {
            // A default pattern whose flag and prefix stay on screen until OnAppearing finds a
            // chosen one.
            Pattern = new CountryPhonePattern();

            FlagPath.Source = Pattern.FlagPath;
            Prefix.Text = Pattern.Prefix;

            this.backButton.Source = ImageSource.FromFile("arrowLeftPrimary.png");
            this.backButton.Aspect = Aspect.AspectFit;
            this.newAccountText.Text = AppMsg.APP0719;
            this.descriptionPhrase.Text = AppMsg.APP0722;
            this.btnCreateAccount.Text = AppMsg.APP0721;
            this.activeIndicator.Text = AppMsg.APP0026;

            this.txtName.Placeholder = AppMsg.APP0733;
            this.txtTaxNumber.Placeholder = AppMsg.APP0734;
            this.txtPhoneNumber.Placeholder = AppMsg.APP0735;

            // The rising delay values make the three fields slide in one after another and the
            // button last.
            UIAnimate.SlideDown(this.frmName, -5, 100);
            UIAnimate.SlideDown(this.frmTaxNumber, -5, 200);
            UIAnimate.SlideDown(this.frmPhoneNumber, -5, 300);
            UIAnimate.SlideDown(this.btnCreateAccount, -10, 600);
        }

        /// <summary>
        /// Name_s the text changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        void Name_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any non-empty text counts as a valid name.
            if (((Entry)sender).Text.Length > 0)
            {
                this.nameOk = true;

                if (EverythingIsOk())
                {
                    EnableCreateAccountButton();
                }
                else
                {
                    DisableCreateAccountButton();
                }
            }
            else
            {
                this.nameOk = false;
            }
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Taxs the number text changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        void TaxNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The mask runs first and may rewrite Text, so the length check below sees the masked
            // form.
            this.TaxNumberMask(sender, e);

            // 14 characters is a full masked number: 11 digits plus two dots and a dash, as in
            // 123.456.789-01.
            if (((Entry)sender).Text.Length == 14)
            {
                if (Code.TextFormatter.TaxNumberValidatior(((Entry)sender).Text.ToString()))
                {
                    this.frmTaxNumber.BackgroundColor = (Color)Application.Current.Resources["primary-color"];
                    this.taxNumberOk = true;

                    // A valid tax number moves the cursor on to the phone field.
                    this.txtPhoneNumber.Focus();

                    if (EverythingIsOk())
                    {
                        EnableCreateAccountButton();
                    }
                    else
                    {
                        DisableCreateAccountButton();
                    }
                }
                else
                {
                    this.frmTaxNumber.BackgroundColor = (Color)Application.Current.Resources["danger"];
                    this.taxNumberOk = false;

                    if (EverythingIsOk())
                    {
                        EnableCreateAccountButton();
                    }
                    else
                    {
                        DisableCreateAccountButton();
                    }
                }
            }
            else
            {
                this.taxNumberOk = false;
            }
        }

        async void CountryCodes_Tapped(object sender, EventArgs e)
        {
            // The page is dimmed and locked while the country list is pushed.
            DisableFront();

            await Navigation.PushModalAsync(new CountryCodes());

            EnableFront();
        }

        /// <summary>
        /// Phones the number text changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        void PhoneNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Pattern.Length both caps the digits in the mask and marks the number as complete.
            this.PhoneNumberMask(sender, e, Pattern.Length);

            if (((Entry)sender).Text.Length == Pattern.Length)
            {
                this.frmPhoneNumber.BackgroundColor = (Color)Application.Current.Resources["primary-color"];
                this.boxPhoneNumber.BackgroundColor = (Color)Application.Current.Resources["primary-color"];
                this.phoneNumberOk = true;

                this.btnCreateAccount.Focus();
            }
            else
            {
                this.frmPhoneNumber.BackgroundColor = (Color)Application.Current.Resources["danger"];
                this.boxPhoneNumber.BackgroundColor = (Color)Application.Current.Resources["danger"];
                this.phoneNumberOk = false;
            }

            // Re-evaluated on every phone edit, so shortening the number disables the button
            // again.
            if (EverythingIsOk())
            {
                EnableCreateAccountButton();
            }
            else
            {
                DisableCreateAccountButton();
            }
        }

        async void Handler_CreateAccount(object sender, EventArgs e)
        {
			if (this.TokenPayload == null)
			{
				// The front is re-enabled before the alert so the user can go back.
				EnableFront();
				await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0736, AppMsg.APP0737);
			}
			else
			{
				if (EverythingIsOk())
				{
					DisableFront();

					// Writing the unmasked number back into the entry raises
					// PhoneNumber_TextChanged again, and the local record below stores this
					// unmasked value.
					this.txtPhoneNumber.Text = TextFormatter.RemovePhoneMask(this.txtPhoneNumber.Text);

					// The device IP comes from the platform implementation of IIPAddress
					// registered with DependencyService.
					var ipAdressDevice = DependencyService.Get<IIPAddress>().GetIpAddress();

					// A phone text of 13 or more characters that starts with 55 is sent unchanged;
					// anything else gets the pattern prefix without its plus sign in front. For
					// example, prefix +55 and text 11987654321 (11 characters) give 5511987654321.
					var strPost = JsonConvert.SerializeObject(new
					{
						Name = this.txtName.Text,
                        TaxNumber = TextFormatter.RemoveTaxNumberMask(this.txtTaxNumber.Text),
						CodeActivation = "",
						BusinessUnitId = this.BusinessUnitId,
                        IP = ipAdressDevice,
                        PhoneNumber = (this.txtPhoneNumber.Text.Length >= 13 && this.txtPhoneNumber.Text.StartsWith("55")) ? this.txtPhoneNumber.Text : Pattern.Prefix.TrimStart('+') + this.txtPhoneNumber.Text
					});

                    var retorno = await RestService.HttpPost("/user/CreateAccount", strPost, "1", true);

                    // A null or empty reply is treated as a failure and shows the create-account
                    // error.
                    if (!string.IsNullOrEmpty(retorno))
                    {
                        var response = JsonConvert.DeserializeObject<JsonDefaultResponse<Models.User.CreateAccountReturn>>(retorno);

                        if (response.Success)
                        {
                            try
                            {
								// Stores the name, the phone (the placeholder if the text is null)
								// and the masked tax number; an exception here shows its message
								// and the page stays.
								SqLiteManager.RegisterFirstTimeLogin(this.txtName.Text, this.txtPhoneNumber.Text == null ? this.txtPhoneNumber.Placeholder : this.txtPhoneNumber.Text, this.txtTaxNumber.Text);

                                EnableFront();
                                await Navigation.PushAsync(new SMSStatusPage(true, this.txtTaxNumber.Text));
                            }
                            catch (Exception ex)
                            {
                                EnableFront();
                                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
                            }
                        }
                        else
                        {
                            // A rejected request alerts and then pushes the Welcome page.
                            await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0744, AppMsg.APP_AlertActionTextOkay);

                            EnableFront();
                            await Navigation.PushAsync(new Welcome());
                        }
                    }
                    else
                    {
                        EnableFront();
                        await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.AppAlertCreateAccountError, AppMsg.APP_AlertActionTextOkay);
                    }
                }
                else
                {
                    // Incomplete fields only alert; the front was never disabled, so nothing needs
                    // restoring.
                    await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.FieldFillError, AppMsg.APP_AlertActionTextOkay);
                }
			}
        }

		protected override void OnAppearing()
		{
			// Runs on every appearance, so a chosen pattern also clears the phone entry; that
			// clearing raises PhoneNumber_TextChanged, which resets phoneNumberOk for any positive
			// Length.
			if (CountryCodes.CurrentPattern != null)
			{
				Pattern = CountryCodes.CurrentPattern;

				FlagPath.Source = Pattern.FlagPath;

				Prefix.Text = Pattern.Prefix;

				this.txtPhoneNumber.Text = string.Empty;
			}
                
			base.OnAppearing();
		}

        /// <summary>
        /// Taxs the number mask.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        void TaxNumberMask(object sender, EventArgs e)
        {
            // The handler passes TextChangedEventArgs, which the as-cast relies on.
            TextChangedEventArgs _event = e as TextChangedEventArgs;

            if (_event.NewTextValue != _event.OldTextValue)
            {
                Entry ent = (Entry)sender;

                // Trace: typing 1234 gives digits 1234, padded with spaces to 11, then the dots
                // and dash are inserted and the trailing spaces, dots and dash trimmed, leaving
                // 123.4. Twelve digits are cut to 11 and become 123.456.789-01.
                string val = Regex.Replace(_event.NewTextValue, "[^0-9]", "");

                // Padding to 11 keeps the Insert positions 3, 7 and 11 in range for short input.
                val = val.PadRight(11);

                if (val.Length > 11)
                {
                    val = val.Remove(11);
                }

                val = val.Insert(3, ".").Insert(7, ".").Insert(11, "-").TrimEnd(' ', '.', '-');

                // Writing only on a difference stops the TextChanged that this assignment raises
                // from looping.
                if (ent.Text != val)
                {
                    ent.Text = val;
                }
            }
        }

        /// <summary>
        /// Phones the number mask.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        void PhoneNumberMask(object sender, TextChangedEventArgs e, int length)
        {       
            Entry ent = ((Entry)sender);

            // Over-long input first falls back to the previous text; the digit-only value computed
            // below then sets the final text when it differs.
            if (e.NewTextValue.Length > length)
            {
                ent.Text = e.OldTextValue;
            }

            // Keeps digits only, so (11) 9876 becomes 119876, then cuts to the pattern length.
            string mask = Regex.Replace(e.NewTextValue, "[^0-9]", "");
         
            if (mask.Length > length)
            {
                mask = mask.Remove(length);
            }
       
            if (ent.Text != mask)
            {
                ent.Text = mask;
            }   
        }

        /// <summary>
        /// Enables the create account button.
        /// </summary>
        void EnableCreateAccountButton()
        {
            this.btnCreateAccount.IsEnabled = true;
            // Moves focus to the button once the form is complete.
            this.btnCreateAccount.Focus();
        }

        /// <summary>
        /// Disables the create account button.
        /// </summary>
        void DisableCreateAccountButton()
        {
            this.btnCreateAccount.IsEnabled = false;
        }

        /// <summary>
        /// Everys the thing is ok.
        /// </summary>
        /// <returns><c>true</c>, if thing is ok was everythinged, <c>false</c> otherwise.</returns>
        bool EverythingIsOk()
        {
            if (nameOk && taxNumberOk && phoneNumberOk)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Disables the front.
        /// </summary>
        void DisableFront()
        {
            // Dims and locks the form and shows the overlay and loading indicator while work is
            // running.
            this.mainStack.Opacity = 0.4;
            this.mainStack.IsEnabled = false;
            this.btnCreateAccount.IsEnabled = false;
            this.overlayMask.IsVisible = true;
            this.absLoading.IsVisible = true;
        }

        /// <summary>
        /// Enables the front.
        /// </summary>
        void EnableFront()
        {
            this.mainStack.Opacity = 1;
            this.mainStack.IsEnabled = true;
            // Re-enables the button whatever the three flags say.
            this.btnCreateAccount.IsEnabled = true;
            this.overlayMask.IsVisible = false;
            this.absLoading.IsVisible = false;
        }
    }
}
