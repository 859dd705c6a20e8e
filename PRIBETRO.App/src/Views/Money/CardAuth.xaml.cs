/*
 * A Xamarin.Forms page asks for a password before it blocks or unblocks the card held in a
 * CardModel. The constructor stores the card, the action type and an optional reason code, then
 * builds the XAML controls, and InitializeAsync fills in the title, the labels and the eye icons
 * that toggle password masking. On confirm, the page first asks CardService whether an action on
 * this card is still processing, and if so it opens a separate page. Otherwise it sends the
 * Base64-encoded password to the block or unblock call. DisableFront and EnableFront show and hide
 * a loading overlay around these calls, and a success swaps the application's main page.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Card;
using PRIBETRO.App.Models.Money.Card;
using PRIBETRO.App.Models.Money.Json;
using PRIBETRO.App.Services;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Views.Card;
using PRIBETRO.App.Views.Index;
using PRIBETRO.App.Views.User;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using CardModel = PRIBETRO.App.Models.Money.Card.CardModel;

namespace PRIBETRO.App.Views.Money
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardAuth : ContentPage
    {
        private CardActionType _cardActionType;
        /// <summary>
        /// Only the three-argument constructor sets this field, and only the block request reads
        /// it.
        /// </summary>
        private CardActionReasonCode _cardActionReasonCode;
        /// <summary>
        /// The constructor always replaces this initial instance with the card it is given.
        /// </summary>
        private CardModel _cardModel = new CardModel();

        /// <summary>
        /// Tracks which eye icon is showing. It starts false in InitializeAsync and is flipped on
        /// every tap of either icon.
        /// </summary>
        public bool PwdVisible { get; private set; }

        public CardAuth(CardModel cardModel, CardActionType cardActionType, CardActionReasonCode cardActionReasonCode)
        {
            _cardModel = cardModel;
            this._cardActionType = cardActionType;
            this._cardActionReasonCode = cardActionReasonCode;

            // Must run before InitializeAsync, which writes to the named controls that this call
            // creates.
            InitializeComponent();

            InitializeAsync();
        }

        /// <summary>
        /// This overload leaves _cardActionReasonCode at its enum default value.
        /// </summary>
        public CardAuth(CardModel cardModel, CardActionType cardActionType)
        {
            _cardModel = cardModel;
            this._cardActionType = cardActionType;

            InitializeComponent();

            InitializeAsync();
        }

        /// <summary>
        /// Despite being async void, this method contains no await, so it finishes before the
        /// constructor returns.
        /// </summary>
        public async void InitializeAsync()
        {
            PwdVisible = false;

            On<iOS>().SetUseSafeArea(true);            

            // Any action type other than Block gets the unblock title.
            if (_cardActionType == CardActionType.Block)
            {
                Title = AppMsg.APP0800;
            }
            else
            {
                Title = AppMsg.APP0806;
            }

            btnUnlockConfirm.Text = AppMsg.ActionConfirmation;

            txtPwd.Placeholder = AppMsg.APP0730;

            lblLoading.Text = AppMsg.APP0026;

            txtFullName.Text = this._cardModel.FullName;
            txtIdentifierInfo.Text = this._cardModel.Info;

            pwdShowPassword.Source = ImageSource.FromResource("PRIBETRO.App.Images.User.iconEye.png");
            pwdHidePassword.Source = ImageSource.FromResource("PRIBETRO.App.Images.User.iconEyeSlash.png");

            // Both icons call the same toggle, so a tap on whichever one is visible has the same
            // effect.
            pwdShowPassword.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    checkVisibilityPwdShowPassword();
                }),
            });

            pwdHidePassword.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    checkVisibilityPwdShowPassword();
                }),
            });

        }

        private void checkVisibilityPwdShowPassword()
        {
            // The input's masking is inverted on each tap. If PwdVisible starts false, one tap
            // shows pwdShowPassword and sets PwdVisible true, and a second tap brings back the
            // slashed icon.
            txtPwd.IsPassword = !txtPwd.IsPassword;

            if (PwdVisible)
            {

                pwdShowPassword.IsVisible = false;
                pwdHidePassword.IsVisible = true;
                PwdVisible = false;
            }
            else
            {
                PwdVisible = true;
                pwdShowPassword.IsVisible = true;
                pwdHidePassword.IsVisible = false;
            }

        }

        /// <summary>
        /// This is an async void event handler, so the catch below is the only place where errors
        /// from the service calls are handled.
        /// </summary>
        private async void BtnUnlock_Confirm(object sender, EventArgs e)
        {
            try
            {
                // An empty or null password stops here, before the overlay or any service call.
                if (string.IsNullOrEmpty(txtPwd.Text))
                {
                    await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.AppAlertPasswordNull, AppMsg.APP_AlertActionTextOkay);
                }
                else
                {
                    // The overlay is raised before the first network call, which disables the
                    // button against repeated taps.
                    this.DisableFront();

                    var jsonResult = await this.GetCardActionStatus();

                    if (jsonResult.Success)
                    {
                        // A pending action on this card opens the processing page under the
                        // current title, and no block or unblock request is sent.
                        if (jsonResult.Status == PRIBETRO.App.Code.CardActionStatus.IsProcessing)
                        {
                            await this.Navigation.PushAsync(new IsProcessingCardAction(this.Title));
                        }
                        else
                        {
                            var jsonBase = new JsonBase();

                            if (_cardActionType == CardActionType.Block)
                            {
                                // The password's UTF-8 bytes are Base64-encoded, so "1234" is sent
                                // as "MTIzNA==".
                                var pwdBase64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(txtPwd.Text));

                                jsonBase = await BlockCard.Block(new JsonBlockCard
                                {
                                    Login = LoginProvider.SocialSecurity,
                                    PersonGroupId = LoginProvider.CurrentPersonGroupId,
                                    ReasonCode = this._cardActionReasonCode,
                                    Pin = pwdBase64,
                                    IdentifierCard = this._cardModel.IdentifierCard
                                });

                                if (jsonBase.Success)
                                {
                                    await DisplayAlert(AppMsg.APP0767, AppMsg.APP0803, AppMsg.APP_AlertActionTextOkay);

                                    // This page is removed from the stack, then the main page is
                                    // replaced: SignIn when SocialSecurity is empty, otherwise
                                    // Index.
                                    this.Navigation.RemovePage(this);

                                    if (string.IsNullOrEmpty(LoginProvider.SocialSecurity))
                                        NavigationService.SetMainPage<SignIn>();
                                    else
                                        NavigationService.SetMainPage<Index.Index>();
                                }
                                else
                                {
                                    // The page is re-enabled before the alert so the user can
                                    // retry, and the server message is appended to the error text.
                                    this.EnableFront();

                                    await DisplayAlert(
                                        AppMsg.APP_AlertTitleError,
                                        AppMsg.APP0807 + " " + jsonBase.Message,
                                        AppMsg.APP_AlertActionTextOkay);
                                }
                            }
                            else
                            {
                                // Unblock encodes the password the same way as the block path
                                // above.
                                jsonBase = await Unblock();

                                if (jsonBase.Success)
                                {
                                    await DisplayAlert(AppMsg.APP0767, AppMsg.APP0802, AppMsg.APP_AlertActionTextOkay);

                                    this.Navigation.RemovePage(this);

                                    if (string.IsNullOrEmpty(LoginProvider.SocialSecurity))
                                        NavigationService.SetMainPage<SignIn>();
                                    else
                                        NavigationService.SetMainPage<Index.Index>();
                                }
                                else
                                {
                                    this.EnableFront();

                                    await DisplayAlert(
                                        AppMsg.APP_AlertTitleError,
                                        AppMsg.APP0808 + " " + jsonBase.Message,
                                        AppMsg.APP_AlertActionTextOkay);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A failed status call only re-enables the page and shows no alert.
                        this.EnableFront();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the service calls, alerts or navigation re-enables the page
                // and shows the exception message.
                this.EnableFront();

                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
        }

        /// <summary>
        /// This builds the unblock request from the current login, the person group, the encoded
        /// password and the card identifier, and returns the service's JsonBase as is.
        /// </summary>
        private async Task<JsonBase> Unblock()
        {
            var pwdBase64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(txtPwd.Text));

            return await CardService.UnblockCard(new JsonUnblockCard
            {
                Login = LoginProvider.SocialSecurity,
                PersonGroupId = LoginProvider.CurrentPersonGroupId,
                Pin = pwdBase64,
                IdentifierCard = this._cardModel.IdentifierCard
            });
        }

        /// <summary>
        /// The request is built first, and the status call's result is passed straight back to
        /// BtnUnlock_Confirm.
        /// </summary>
        private async Task<JsonCardActionResult> GetCardActionStatus()
        {
            var jsonResult = await CardService.GetCardActionStatus(await this.MapJsonGetCardActionStatus());

            return jsonResult;
        }

        /// <summary>
        /// This method contains no await, so the request it returns is already complete. Action
        /// carries the block or unblock type to the status check.
        /// </summary>
        public async Task<JsonGetCardActionStatus> MapJsonGetCardActionStatus()
        {
            return new JsonGetCardActionStatus
            {
                Login = LoginProvider.SocialSecurity,
                PersonGroupId = LoginProvider.CurrentPersonGroupId,
                IdentifierCard = this._cardModel.IdentifierCard,
                Action = this._cardActionType
            };
        }

        /// <summary>
        /// The mask and spinner are shown, mainContent is dimmed to 20% opacity and disabled, and
        /// the confirm button is turned off.
        /// </summary>
        public void DisableFront()
        {
            this.overlayMask.IsVisible = true;
            this.absLoading.IsVisible = true;

            this.mainContent.Opacity = 0.2;
            this.mainContent.IsEnabled = false;

            btnUnlockConfirm.IsEnabled = false;
        }

        /// <summary>
        /// This reverses each of the five settings made by DisableFront, restoring full opacity and
        /// input.
        /// </summary>
        public void EnableFront()
        {
            this.overlayMask.IsVisible = false;
            this.absLoading.IsVisible = false;

            this.mainContent.Opacity = 1;
            this.mainContent.IsEnabled = true;

            btnUnlockConfirm.IsEnabled = true;
        }
    }
}
