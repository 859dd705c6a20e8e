/*
 * A Xamarin.Forms page that checks a six-digit token for a card and then sends the user either to
 * card binding or to card activation followed by password creation. One constructor takes a model
 * and a card subtype; it pre-fills and hides the identifier field. The other constructor takes a
 * token-received flag; the user then types the identifier, the holder is looked up, and the
 * subtype comes from the fetched card. Token_TextChanged keeps tokenOk in step with the token
 * length, and the validate handler refuses to proceed without it. DisableFront and EnableFront
 * wrap each server call. The model field is shared state: the holder lookup can replace it, and
 * validation, resend and activation then read it.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Card;
using PRIBETRO.App.Models.Money.Card;
using PRIBETRO.App.Models.Money.Json;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using PRIBETRO.App.Views.Money.Cards.CardBinding;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CardModel = PRIBETRO.App.Models.Card.CardModel;

namespace PRIBETRO.App.Views.Card
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardTokenValidator : ContentPage
    {
        /// <summary>
        /// Set only in Token_TextChanged, and true exactly when the token field holds six
        /// characters.
        /// </summary>
        bool tokenOk;
        /// <summary>
        /// Set only by the second constructor; when true, the holder lookup and the card fetch run
        /// and the subtype is read from the server.
        /// </summary>
        bool isReceivedToken;
        /// <summary>
        /// Null when the second constructor is used, until
        /// MapCardHolderContactToInputBindUnnamedCardModel replaces it.
        /// </summary>
        private InputBindUnnamedCardModel model;
        /// <summary>
        /// Keeps its default value under the second constructor until it is overwritten from the
        /// fetched card.
        /// </summary>
        CardSubType _cardSubType;

        public CardTokenValidator(InputBindUnnamedCardModel model, CardSubType cardSubType)
        {
            // The fields are assigned before Initialize runs, because Initialize reads model to
            // decide which fields are visible.
            this.model = model;
            _cardSubType = cardSubType;
            InitializeComponent();
            Initialize();
        }

        public CardTokenValidator(bool isReceivedToken = false)
        {
            // model stays null here, so Initialize shows the identifier field and hides the resend
            // button, whose request would read model.
            this.isReceivedToken = isReceivedToken;
            InitializeComponent();
            Initialize();
        }

        public void Initialize()
        {
            backButton.Source = ImageSource.FromFile("arrowLeftPrimary.png");
            backButton.Aspect = Aspect.AspectFit;

            // Only the heading and description texts depend on this check; the rest of the setup
            // is shared.
            if (LoginProvider.SocialSecurity == null)
            {
                newAccountText.Text = AppMsg.APP0719;
                descriptionPhrase.Text = AppMsg.APP0720;
            }
            else
            {
                newAccountText.Text = AppMsg.APP0815;
                descriptionPhrase.Text = AppMsg.APP0816;
            }

            btnValidateToken.Text = AppMsg.APP0721;
            btnResendToken.Text = AppMsg.APP0820;
            txtIdentifier.Placeholder = AppMsg.CardTokenValidatorBarcode;
            txtToken.Placeholder = AppMsg.CardTokenValidatorToken;
            UIAnimate.SlideDown(frmToken, -5, 400);
            UIAnimate.SlideDown(btnValidateToken, -10, 600);

            if (model != null)
            {
                // The identifier is copied into the hidden field, so lookups that read
                // txtIdentifier still get the card number.
                txtIdentifier.Text = model.IdentifierCard;
                frmIdentifier.IsVisible = false;
            }
            else
            {
                frmIdentifier.IsVisible = true;
                btnResendToken.IsVisible = false;
            }
        }

        private async void btnValidateToken_Clicked(object sender, EventArgs e)
        {
            // Reached even when the button is enabled with an incomplete token (EnableFront
            // re-enables it); the else branch rejects that click.
            if (tokenOk)
            {
                DisableFront();
                // The holder lookup runs for a named card opened with a model, or for any card
                // when the page was opened by the token-received constructor. It replaces model
                // with server data, so later steps use the looked-up holder.
                if ((model != null && _cardSubType == CardSubType.Named) || isReceivedToken)
                {
                    CardHolderContact CheckData = await GetCardHolderContactByTokenAndIdentifier();
                    if (CheckData == null)
                    {
                        await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.BindCardErrorMessage, AppMsg.APP_AlertActionTextOkay);
                        EnableFront();
                        return;
                    }
                    else
                    {
                        if (!isReceivedToken)
                        {
                            if (model != null && model.HolderTaxNumber != CheckData.CardHolder.TaxNumber)
                            {
                                await DisplayAlert(AppMsg.APP_AlertTitleError, string.Format(AppMsg.TaxNumberDiffCardHolderTaxNumber, model.HolderTaxNumberFormatted, model.IdentifierCard), AppMsg.APP_AlertActionTextOkay);
                                EnableFront();
                                return;
                            }
                        }
                        MapCardHolderContactToInputBindUnnamedCardModel(CheckData);
                    }
                }

                CardModel outputCard = null;
                // On the token-received path the card is fetched so that its subtype can choose
                // between binding and activation further down.
                if (isReceivedToken)
                {
                    JsonBase jsonBase = await GetCardByIdentifierAsync();
                    if (!jsonBase.Success)
                    {
                        await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.CardNotFoundOrNotExists, AppMsg.APP_AlertActionTextOkay);
                        EnableFront();
                        return;
                    }
                    else
                    {
                    // On success the response Message carries the card as JSON.
                    outputCard = JsonConvert.DeserializeObject<CardModel>(jsonBase.Message);
                    }
                    _cardSubType = outputCard.SubType;
                    jsonBase = null;
                }

                // The request is built after the holder lookup, so it uses the identifier that the
                // lookup may have put into model.
                JsonValidateCardToken jsonValidateCardToken = MapValidateCardToken();
                try
                {
                    JsonBase jsonBase = await CardService.ValidateCardToken(jsonValidateCardToken);
                    if (jsonBase.Success)
                    {
                        if (_cardSubType == CardSubType.Unnamed)
                        {
                            // On the token-received path this model is the one built from the
                            // holder lookup; otherwise it is the model the page was opened with.
                            await Navigation.PushAsync(new CardBinding(model));
                        }
                        else
                        {
                            // ActivateCard is async void and is not awaited; it handles its own
                            // errors and re-enables the page when it finishes.
                            ActivateCard();
                            return;
                        }
                    }
                    else
                    {
                        await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.BindCardErrorMessage + " " + jsonBase.Message, AppMsg.APP_AlertActionTextOkay);
                    }
                }
                catch (Exception exception)
                {
                    await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.BindCardErrorMessage, AppMsg.APP_AlertActionTextOkay);
                }
                // Runs after both success and failure (activation re-enables the page itself), so
                // the page is usable again when the user comes back from the pushed page.
                EnableFront();
            }
            else
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0821, AppMsg.APP_AlertActionTextOkay);
                EnableFront();
            }
        }

        /// <summary>
        /// Requests a new token to be sent to the phone and mail held in model; this button is
        /// hidden when the page has no model.
        /// </summary>
        private async void btnResendToken_Clicked(object sender, EventArgs e)
        {
            DisableFront();

            JsonGenerateCardToken jsonGenerateCardToken = MapJsonGenerateCardToken();
            try
            {
                JsonBase jsonBase = await CardService.GenerateCardToken(jsonGenerateCardToken);
                if (!jsonBase.Success)
                {
                    await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.BindCardErrorMessage + " " + jsonBase.Message, AppMsg.APP_AlertActionTextOkay);
                }
            }
            catch (Exception exception)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.BtnResendTokenFail, AppMsg.APP_AlertActionTextOkay);
            }
            // The field is cleared whatever the outcome. If it held text, Token_TextChanged fires
            // and resets tokenOk to false.
            txtToken.Text = "";
            EnableFront();
        }

        /// <summary>
        /// Reads model directly, so it is only valid when a model exists, which the hidden resend
        /// button ensures.
        /// </summary>
        private JsonGenerateCardToken MapJsonGenerateCardToken()
        {
            return new JsonGenerateCardToken
            {
                IdentifierCard = model.IdentifierCard,
                SendToken = true,
                CellPhone = model.Phone,
                Mail = model.Mail,
                DefaultUserId = 1
            };
        }

        /// <summary>
        /// Builds a new model from the server holder data, taking the card number from the
        /// identifier field and leaving IdentityDocument unset.
        /// </summary>
        private void MapCardHolderContactToInputBindUnnamedCardModel(CardHolderContact cardHolderContact)
        {
            InputBindUnnamedCardModel inputBindUnnamedCardModel = new InputBindUnnamedCardModel
            {
                IdentifierCard = txtIdentifier.Text,
                HolderTaxNumber = cardHolderContact.CardHolder.TaxNumber,
                IdentityDocument = null,
                Nationality = cardHolderContact.CardHolder.Nationality,
                FullName = cardHolderContact.CardHolder.FullName,
                MotherName = cardHolderContact.CardHolder.MotherName,
                Gender = cardHolderContact.CardHolder.Gender,
                MaritalStatus = cardHolderContact.CardHolder.MaritalStatus.Value,
                BirthDate = cardHolderContact.CardHolder.BirthDate,
                Mail = cardHolderContact.Mail,
                Phone = cardHolderContact.Phone
            };
            model = inputBindUnnamedCardModel;
        }

        /// <summary>
        /// Returns null when the service reports failure; otherwise the response Message is
        /// deserialized into the holder contact.
        /// </summary>
        private async Task<CardHolderContact> GetCardHolderContactByTokenAndIdentifier()
        {
            CardHolderContact cardHolderContact;
            JsonBase jsonBase = await CardService.GetCardHolderContactByTokenAndIdentifier(MapJsonGetCardHolderContactByTokenAndIdentifier());
            if (!jsonBase.Success)
            {
                cardHolderContact = null;
            }
            else
            {
                cardHolderContact = JsonConvert.DeserializeObject<CardHolderContact>(jsonBase.Message);
            }
            return cardHolderContact;
        }

        private JsonGetCardHolderContactByTokenAndIdentifier MapJsonGetCardHolderContactByTokenAndIdentifier()
        {
            // Sends the token as typed together with the identifier field, which holds the card
            // number on both paths.
            return new JsonGetCardHolderContactByTokenAndIdentifier
            {
                IdentifierCard = txtIdentifier.Text,
                Token = txtToken.Text
            };

        }

        private JsonValidateCardToken MapValidateCardToken()
        {
            // On the token-received path, or without a model, the card number comes from the
            // visible field; otherwise the model card number is used, since that field is hidden.
            return new JsonValidateCardToken
            {
                IdentifierCard = isReceivedToken || model == null ? txtIdentifier.Text : model.IdentifierCard,
                VerificationCode = txtToken.Text
            };
        }

        void Token_TextChanged(object sender, TextChangedEventArgs e)
        {
            TokenMask(sender, e);
            // TokenMask runs first and may roll back the text, which raises this event again. For
            // example, typing "1234567" is reverted to "123456", and both calls then see a length
            // of 6.
            if (txtToken.Text.Length == 6)
            {
                EnableValidateTokenButton();
                tokenOk = true;
            }
            else
            {
                DisableValidateTokenButton();
                tokenOk = false;
            }
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        void TokenMask(object sender, TextChangedEventArgs e)
        {
            Entry entry = sender as Entry;
            // At exactly six characters, focus moves from the entry to the validate button.
            if (e.NewTextValue.Length == 6)
            {
                entry.Unfocus();
                btnValidateToken.Focus();
            }
            if (e.NewTextValue.Length > 6)
            {
                // Longer input is undone by restoring the previous value, or an empty string when
                // there was none.
                entry.Text = e.OldTextValue ?? string.Empty;
                entry.Unfocus();
            }
        }

        private void EnableValidateTokenButton()
        {
            this.btnValidateToken.IsEnabled = true;
            // Enabling also focuses the button, so the user can confirm straight away.
            this.btnValidateToken.Focus();
        }

        private void DisableValidateTokenButton()
        {
            this.btnValidateToken.IsEnabled = false;
        }

        /// <summary>
        /// Undoes DisableFront: restores opacity, hides the loading overlay and re-enables both
        /// buttons.
        /// </summary>
        public void EnableFront()
        {
            mainStack.Opacity = 1;
            absLoading.IsVisible = false;
            overlayMask.IsVisible = false;
            btnResendToken.IsEnabled = true;
            EnableValidateTokenButton();
        }

        public void DisableFront()
        {
            // Dims the page and shows the overlay so the user cannot act again while a request is
            // pending.
            mainStack.Opacity = 0.3;
            absLoading.IsVisible = true;
            overlayMask.IsVisible = true;
            DisableValidateTokenButton();
            btnResendToken.IsEnabled = false;
        }

        /// <summary>
        /// Activates the card named in model; on success it opens password creation with the same
        /// model. Failures and exceptions only show an alert.
        /// </summary>
        private async void ActivateCard()
        {
            try
            {
                var json = await CardService.ActivateCard(new JsonActivateCard { IdentifierCard = model.IdentifierCard });
                if (!json.Success)
                {
                    await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.ActivateCardErrorMessage + " " + json.Message, AppMsg.APP_AlertActionTextOkay);
                }
                else
                {
                    await Navigation.PushAsync(new CreatePassword(model));
                }
            }
            catch (Exception)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.ActivateCardErrorMessage, AppMsg.APP_AlertActionTextOkay);
            }
            // Runs after success, failure or exception, because the validate handler returns
            // without re-enabling the page on this path.
            EnableFront();
        }

        private async Task<JsonBase> GetCardByIdentifierAsync()
        {
            // Looks the card up by the identifier the user typed, not by model.
            return await CardService.GetCardByIdentifier(new JsonGetCardByIdentifier { IdentifierCard = txtIdentifier.Text });
        }
    }
}
