/*
 * Lets the holder of an unnamed card choose a password, then hands that password and the holder's
 * details from the incoming model to the CreateUser page. When the page is built, it looks up the
 * card by its identifier. It then looks up a user by the holder's tax number within the card's
 * primary business unit and wallet, and if a user is found it goes straight to CreateUser. Each
 * text change in the two entries reruns validation, which sets the tooltip text and enables the
 * next button only when both entries match and pass the digit and letter patterns.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Card;
using PRIBETRO.App.Models.Money.Card;
using PRIBETRO.App.Models.User;
using PRIBETRO.App.Models.User.Json;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CardModel = PRIBETRO.App.Models.Card.CardModel;

namespace PRIBETRO.App.Views.Money.Cards.CardBinding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreatePassword : ContentPage
    {
        /// <summary>
        /// Set by the card lookup. MapJsonGetUserGeneric reads its business unit and wallet ids, so
        /// it must be set before the user query runs.
        /// </summary>
        private CardModel Card;
        /// <summary>
        /// Stays null unless both the card lookup and the user lookup succeed. A non-null value
        /// sends InitializeAsync straight to CreateUser.
        /// </summary>
        private UserModel User;
        private InputBindUnnamedCardModel model;

        public CreatePassword(InputBindUnnamedCardModel model)
        {
            this.model = model;
            InitializeComponent();
            // Not awaited, so the constructor returns while the lookups run. Labels, placeholders
            // and icon taps are set up only after the lookups finish.
            InitializeAsync();

        }

        public async Task InitializeAsync()
        {
            await this.GetUserAsync();

            // When a user already exists, CreateUser is pushed at once with the password entries
            // read as they stand at that moment. This method then still goes on to set up its own
            // controls.
            if(User != null)
            {
                InputCreateUser inputCreateUser = await MapInputCreateUser();

                await Navigation.PushAsync(new CreateUser(inputCreateUser));
            }

            createPasswordHolder.Text = AppMsg.CreatePasswordHolderText;
            createPasswordHolderName.Text = model.FullName;
            this.UpdateMessageCreatePassword();
            txtNewPwd.Placeholder = AppMsg.APP0701;
            txtNewPwdConfirm.Placeholder = AppMsg.APP0702;
            btnSaveChange.Text = AppMsg.App_BtnGenericNext;
            activeIndicator.Text = AppMsg.APP0026;

            newPwdShowPassword.Source = ImageSource.FromResource("PRIBETRO.App.Images.User.iconEye.png");
            newPwdHidePassword.Source = ImageSource.FromResource("PRIBETRO.App.Images.User.iconEyeSlash.png");

            confirmNewPwdShowPassword.Source = ImageSource.FromResource("PRIBETRO.App.Images.User.iconEye.png");
            confirmNewPwdHidePassword.Source = ImageSource.FromResource("PRIBETRO.App.Images.User.iconEyeSlash.png");

            // The show icon and the hide icon of an entry share one toggle, so a tap on whichever
            // icon is displayed flips the state.
            newPwdShowPassword.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    checkVisibilityNewPwdShowPassword();
                })
            });

            newPwdHidePassword.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    checkVisibilityNewPwdShowPassword();
                })
            });

            confirmNewPwdShowPassword.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    checkVisibilityNewPwdConfirmShowPassword();
                })
            });

            confirmNewPwdHidePassword.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    checkVisibilityNewPwdConfirmShowPassword();
                })
            });


        }

        private async Task GetUserAsync()
        {
            // The user query runs only after a successful card lookup, because it needs Card's
            // ids. A failed card or user lookup leaves User null and raises no error.
            JsonBase jsonCard = await this.GetCardByIdentifierCard();

            if (jsonCard.Success)
            {
                this.Card = JsonConvert.DeserializeObject<CardModel>(jsonCard.Message);

                JsonReturnGetUserGeneric jsonUser = await this.GetUserGeneric();

                if (jsonUser.Success)
                    this.User = JsonConvert.DeserializeObject<UserModel>(jsonUser.User);
            }
        }

        /// <summary>
        /// A null or empty message restores the default three-part tooltip. Any other message fills
        /// only the first part and clears the bold and trailing parts.
        /// </summary>
        public void UpdateMessageCreatePassword(string message = null)
        {
            if (string.IsNullOrEmpty(message))
            {
                tooltipText1.Text = AppMsg.APP0817;
                tooltipTextBold.Text = AppMsg.APP0724;
                tooltipText2.Text = AppMsg.APP0725;
                return;
            }

            tooltipText1.Text = message;
            tooltipTextBold.Text = String.Empty;
            tooltipText2.Text = string.Empty;
        }

        /// <summary>
        /// Each flag records whether its entry's show icon is displayed. The toggle flips the flag
        /// together with the visibility of both icons.
        /// </summary>
        bool NewPwdVisible = true;
        bool NewPwdConfirmVisible = true;


        private void checkVisibilityNewPwdShowPassword()
        {
            // IsPassword is flipped separately from the flag, and focus is returned to the entry
            // afterwards.
            txtNewPwd.IsPassword = !txtNewPwd.IsPassword;

            if (NewPwdVisible)
            {
                newPwdShowPassword.IsVisible = false;
                newPwdHidePassword.IsVisible = true;
                NewPwdVisible = false;
            }
            else
            {
                NewPwdVisible = true;
                newPwdShowPassword.IsVisible = true;
                newPwdHidePassword.IsVisible = false;

            }

            txtNewPwd.Focus();
        }

        private void checkVisibilityNewPwdConfirmShowPassword()
        {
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

            txtNewPwdConfirm.Focus();
        }

        private void EnableContent()
        {
            mainContent.Opacity = 1;
            absLoading.IsVisible = false;
            overlayMask.IsVisible = false;
        }

        private void DisabledContent()
        {
            mainContent.Opacity = 0.2;
            absLoading.IsVisible = true;
            overlayMask.IsVisible = true;
        }

        void Password_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Focus moves to the confirmation entry only when the text length is exactly 6. For
            // example, typing the sixth character of "abc123" jumps there, while a seventh
            // character leaves focus where it is.
            if (txtNewPwd.Text != null && txtNewPwd.Text.Length == 6)
            {
                txtNewPwdConfirm.Focus();
            }

            // While either entry is empty, the default tooltip shows and the next button stays
            // disabled. As a result, ValidatePassword is only reached here with two non-empty
            // values.
            if (string.IsNullOrEmpty(txtNewPwd.Text) || string.IsNullOrEmpty(txtNewPwdConfirm.Text))
            {
                UpdateMessageCreatePassword();
                DisableSaveChange();
                return;
            }

            ValidatePassword();
        }

        private void ValidatePassword()
        {
            // Equal values go on to the pattern check. On success the message returned by Utils is
            // shown, and an empty message there restores the default tooltip. Unequal values show
            // the difference message.
            if (txtNewPwd.Text == txtNewPwdConfirm.Text && !string.IsNullOrEmpty(txtNewPwd.Text))
            {
                string message;
                if (ValidatePasswordRegex(txtNewPwd.Text, out message))
                {
                    UpdateMessageCreatePassword(message);
                    this.EnableSaveChange();
                }
                else
                {
                    this.UpdateMessageCreatePassword();
                    this.DisableSaveChange();
                }
            }
            else
            {
                this.UpdateMessageCreatePassword(AppMsg.ValidatePasswordDifference);
                this.DisableSaveChange();
            }
        }

        private bool ValidatePasswordRegex(string password, out string message)
        {
            // Hands one digit pattern and one letter pattern to Utils.ValidatePasswordWithRegex,
            // which decides both the result and the message.
            var numberRegex = @"\d";
            var letterRegex = @"[a-zA-Z]";

            var rules = new List<string>();

            rules.Add(numberRegex);
            rules.Add(letterRegex);


            return Utils.ValidatePasswordWithRegex(password, rules, out message);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so the page is not popped and only
            // the loading overlay is removed.
            this.EnableContent();
            return true;
        }

        private void EnableSaveChange()
        {
            btnSaveChange.IsEnabled = true;
            btnSaveChange.Focus();
        }

        private void DisableSaveChange()
        {
            btnSaveChange.IsEnabled = false;
        }

        private async Task<InputCreateUser> MapInputCreateUser()
        {
            // The tax number is used as both the login and the social security number. The
            // password fields are read at call time. The method contains no awaits, so it
            // completes synchronously.
            InputCreateUser inputCreateUser = new InputCreateUser
            {
                SocialSecurity = this.model.HolderTaxNumber,
                Login = this.model.HolderTaxNumber,
                Password = this.txtNewPwd.Text,
                PasswordConfirm = this.txtNewPwdConfirm.Text,
                Cellphone = this.model.Phone,
                Mail = this.model.Mail,
                Name = this.model.FullName,
                Identifier = this.model.IdentifierCard
            };

            return inputCreateUser;
        }

        public async Task<JsonReturnGetUserGeneric> GetUserGeneric()
        {
            JsonGetUserGeneric jsonObject = await MapJsonGetUserGeneric();

            return await UserService.GetUserGeneric(jsonObject);
        }

        private async Task<JsonGetUserGeneric> MapJsonGetUserGeneric()
        {
            // PersonGroupId is sent as 0. Each Id.Value throws InvalidOperationException if that
            // nullable id has no value, so Card must hold both ids.
            JsonGetUserGeneric jsonGetUserGeneric = new JsonGetUserGeneric
            {
                LoginToQuery = this.model.HolderTaxNumber,
                PersonGroupId = 0,
                PrimaryBusinessUnitId = this.Card.BusinessUnit.PrimaryBusinessUnit.Id.Value,
                WalletId = this.Card.BusinessUnit.Wallet.Id.Value,
                SocialSecurity = this.model.HolderTaxNumber,
            };

            return jsonGetUserGeneric;
        }

        public async Task<JsonBase> GetCardByIdentifierCard()
        {
            // Only the card identifier from the incoming model is sent. The raw result is returned
            // so that GetUserAsync can check Success and read Message.
            JsonGetCardByIdentifier jsonObject = await MapJsonGetCardByCardIdentifier();

            return await CardService.GetCardByIdentifier(jsonObject);
        }

        private async Task<JsonGetCardByIdentifier> MapJsonGetCardByCardIdentifier()
        {
            JsonGetCardByIdentifier jsonGetCardByIdentifier = new JsonGetCardByIdentifier()
            {
                IdentifierCard = this.model.IdentifierCard
            };

            return jsonGetCardByIdentifier;
        }

        private async void btnSaveChange_Clicked(object sender, EventArgs e)
        {
            InputCreateUser inputCreateUser = await MapInputCreateUser();

            // The content is dimmed behind the loading overlay during the push and restored once
            // PushAsync completes, so the page is usable again when the user comes back to it.
            DisabledContent();

            await Navigation.PushAsync(new CreateUser(inputCreateUser));

            EnableContent();
        }
    }
}
