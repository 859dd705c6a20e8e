/*
 * Lets the user set a card PIN of fixed length. The constructor stores the card model and builds
 * the XAML controls, then starts Initialize, which fills the labels, asks the card service whether
 * the card already has an active PIN and wires the eye icons that toggle masking. Typing in the
 * two entries moves focus and enables the save button only when both values match at the required
 * length. Saving dims the page and sends both entries, encoded, through the card service. On
 * success it replaces the main page, and the active-PIN flag chooses which success or error text
 * is shown.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PRIBETRO.App.Models.User;
using PRIBETRO.App.Services;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Code;
using Newtonsoft.Json;
using PRIBETRO.App.Models.Money;
using PRIBETRO.App.Models.Money.Json;

namespace PRIBETRO.App.Views.Card
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateCardPassword : ContentPage
    {
        /// <summary>
        /// Supplies the holder name, card name, card identifier, person group and login used for
        /// the labels and the PIN request.
        /// </summary>
        Models.Card.CreateCardPasswordModel model;

        /// <summary>
        /// Set once by Initialize and read by GetMessage. It stays false when the lookup fails or
        /// throws, so the other pair of message texts is used.
        /// </summary>
        bool HasPinCardActive = false;

        /// <summary>
        /// These flags track only which eye icon is shown. Masking itself is each entry's
        /// IsPassword, which every tap flips separately.
        /// </summary>
        private bool NewPwdVisible = true;
        private bool NewPwdConfirmVisible = true;

        /// <summary>
        /// Used as both entries' MaxLength, as the exact length the confirmation check requires,
        /// and as argument 0 of the instruction text.
        /// </summary>
        const int _RequiredPinLength = 4;

        string RequiredPinLengthErrorMessage
        {
            get { return String.Format(AppMsg.ChangePinInstructions, _RequiredPinLength); }
        }

        /// <summary>
        /// InitializeComponent must run before Initialize, because Initialize writes to the named
        /// controls it creates.
        /// </summary>
        public CreateCardPassword(Models.Card.CreateCardPasswordModel model)
        {
            this.model = model;

            InitializeComponent();

            Initialize();
        }

        public async Task Initialize()
        {
            backButton.Source = ImageSource.FromFile("arrowLeftPrimary.png");
            backButton.Aspect = Aspect.AspectFit;
            createCardPasswordHolder.Text = AppMsg.CreatePasswordHolderText;
            createCardPasswordHolderName.Text = model.FullName;
            createCardPasswordCard.Text = "Cartão";
            createCardPasswordCardName.Text = model.CardName;
            btnSaveChange.Text = AppMsg.App_BtnGenericNext;
            activeIndicator.Text = AppMsg.APP0026;
            tooltipCreateCardPassword.Text = AppMsg.CreateCardPasswordMessage;

            Models.Card.PinCardModel pinCardModel = null;
            // Any exception from the lookup is turned into null, so a failed call is handled the
            // same way as a card with no active PIN.
            try
            {
                pinCardModel = await GetPinCardActiveAsync();
            }
            catch (Exception)
            {
                pinCardModel = null;
            }

            HasPinCardActive = pinCardModel != null;

            createCardPasswordCardInstruction.Text = RequiredPinLengthErrorMessage;

            newPwdShowPassword.Source = ImageSource.FromResource("PRIBETRO.App.Images.User.iconEye.png");
            newPwdHidePassword.Source = ImageSource.FromResource("PRIBETRO.App.Images.User.iconEyeSlash.png");

            confirmNewPwdShowPassword.Source = ImageSource.FromResource("PRIBETRO.App.Images.User.iconEye.png");
            confirmNewPwdHidePassword.Source = ImageSource.FromResource("PRIBETRO.App.Images.User.iconEyeSlash.png");

            txtNewPwd.Placeholder = AppMsg.APP0701;
            txtNewPwd.MaxLength = _RequiredPinLength;
            // The show and hide icons share one handler, so tapping whichever icon is visible
            // flips both the masking and the icon pair.
            newPwdShowPassword.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => checkVisibilityNewPwdShowPassword()) });
            newPwdHidePassword.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => checkVisibilityNewPwdShowPassword()) });


            txtNewPwdConfirm.Placeholder = AppMsg.APP0702;
            txtNewPwdConfirm.MaxLength = _RequiredPinLength;
            confirmNewPwdShowPassword.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => checkVisibilityNewPwdConfirmShowPassword()) });
            confirmNewPwdHidePassword.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => checkVisibilityNewPwdConfirmShowPassword()) });
        }

        /// <summary>
        /// For example, on the first tap NewPwdVisible is true: the show icon is hidden, the hide
        /// icon appears, and the flag becomes false. The next tap reverses all of this.
        /// </summary>
        void checkVisibilityNewPwdShowPassword()
        {
            this.txtNewPwd.IsPassword = !this.txtNewPwd.IsPassword;

            if(NewPwdVisible)
            {
                this.newPwdShowPassword.IsVisible = false;
                this.newPwdHidePassword.IsVisible = true;
                NewPwdVisible = false;
            }
            else
            {
                NewPwdVisible = true;
                this.newPwdShowPassword.IsVisible = true;
                this.newPwdHidePassword.IsVisible = false;
            }
        }

        void checkVisibilityNewPwdConfirmShowPassword()
        {
            this.txtNewPwdConfirm.IsPassword = !this.txtNewPwdConfirm.IsPassword;

            if (NewPwdConfirmVisible)
            {
                this.confirmNewPwdShowPassword.IsVisible = false;
                this.confirmNewPwdHidePassword.IsVisible = true;
                NewPwdConfirmVisible = false;
            }
            else
            {
                NewPwdConfirmVisible = true;
                this.confirmNewPwdShowPassword.IsVisible = true;
                this.confirmNewPwdHidePassword.IsVisible = false;
            }
        }

        /// <summary>
        /// Undoes DisabledContent: full opacity, and the loading view and mask are hidden.
        /// </summary>
        void EnableContent()
        {
            mainContent.Opacity = 1;

            absLoading.IsVisible = false;
            overlayMask.IsVisible = false;
        }

        void DisabledContent()
        {
            mainContent.Opacity = 0.20;

            absLoading.IsVisible = true;
            overlayMask.IsVisible = true;
        }

        void NewPassword_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Once the first entry reaches 4 characters, focus jumps to the confirmation entry.
            if (txtNewPwd.Text.Length == _RequiredPinLength)
                txtNewPwdConfirm.Focus();
        }

        void NewPasswordConfirm_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The button is enabled only when both fields are equal, non-empty and exactly
            // _RequiredPinLength long.
            if (txtNewPwd.Text == txtNewPwdConfirm.Text && !string.IsNullOrEmpty(txtNewPwd.Text) && txtNewPwd.Text.Length == _RequiredPinLength)
            {
                // Restores the default tooltip when the entries match; otherwise the tooltip shows
                // a mismatch text.
                tooltipCreateCardPassword.Text = AppMsg.CreateCardPasswordMessage;

                EnableSaveChange();
            }
            else
            {
                tooltipCreateCardPassword.Text = "As senhas não coincidem";
                DisableSaveChange();
            }
                
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back button, so the page stays and only the
            // loading overlay is cleared. Leaving the page goes through
            // TapGestureRecognizer_Tapped instead.
            EnableContent();

            return true;
        }

        void EnableSaveChange()
        {
            btnSaveChange.IsEnabled = true;
            btnSaveChange.Focus();
        }

        void DisableSaveChange()
        {
            btnSaveChange.IsEnabled = false;
        }

        async void BtnSaveChange_Clicked(object sender, EventArgs e)
        {
            // Dims the content to 20% and shows the loading overlay. ChangePin calls EnableContent
            // on each of its outcomes.
            DisabledContent();

            ChangePin();
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        public async Task ChangePin()
        {
            try
            {
                // A request that does not throw ends either with the success path below or with an
                // error alert that appends the server's Message.
                JsonBase jsonResult = await ChangePinCardRequest();


                if (jsonResult.Success)
                {
                    EnableContent();

                    await DisplayAlert(AppMsg.APP0767, this.GetMessage(false), AppMsg.APP_AlertActionTextOkay);

                    // This page is removed from the stack before the main page is replaced. An
                    // empty LoginProvider.SocialSecurity sends the user to SignIn; otherwise the
                    // user goes to Index.
                    this.Navigation.RemovePage(this);

                    if (String.IsNullOrEmpty(Code.LoginProvider.SocialSecurity))
                    {
                        NavigationService.SetMainPage<User.SignIn>();
                    }
                    else
                    {
                        NavigationService.SetMainPage<Index.Index>();
                    }
                }
                else
                {
                    EnableContent();

                    await DisplayAlert(AppMsg.APP_AlertTitleError, this.GetMessage(true) + " " + jsonResult.Message, AppMsg.APP_AlertActionTextOkay);
                }
            }
            catch (Exception ex)
            {
                EnableContent();

                // The exception message is appended directly to the error text, with no separator,
                // unlike the server message above.
                await DisplayAlert(AppMsg.APP_AlertTitleError, this.GetMessage(true) + ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
        }

        public async Task<JsonBase> ChangePinCardRequest()
        {
            return await Services.CardService.ChangePinCard(MapJsonChangePinCardRequest());
        }

        public JsonChangePinCard MapJsonChangePinCardRequest()
        {
            // CurrentPin is sent as null. Both Pin and PinCheck are taken from the entries at the
            // moment of the call and passed through Utils.EncodingUTF8Base64.
            return new JsonChangePinCard
            {
                PersonGroupId = model.PersonGroupId,
                CurrentPin = null,
                IdentifierCard = model.CardIdentifier,
                Login = model.Login,
                Pin = Utils.EncodingUTF8Base64(txtNewPwd.Text),
                PinCheck = Utils.EncodingUTF8Base64(txtNewPwdConfirm.Text)
            };
        }

        private async Task<Models.Card.PinCardModel> GetPinCardActiveAsync()
        {
            // On success, the response's Message field holds JSON that is deserialized into
            // PinCardModel; otherwise the method returns null.
            var jsonResult = await Services.CardService.GetPinCardActiveByIdentifierCard(new Models.Card.JsonGetPinCardActive(model.CardIdentifier));

            return jsonResult.Success ? JsonConvert.DeserializeObject<Models.Card.PinCardModel>(jsonResult.Message) : null;
        }

        /// <summary>
        /// Picks one of four texts. The isError flag chooses between the error and success pairs,
        /// and HasPinCardActive chooses the change variant or the alternative text within each
        /// pair.
        /// </summary>
        private string GetMessage(bool isError = false)
        {
            if (isError)
            {
                return HasPinCardActive ? AppMsg.ChangePinRequestError : AppMsg.APP0814;
            }

            return HasPinCardActive ? AppMsg.ChangePinRequestSuccess : AppMsg.APP0813;
        }
    }
}
