/*
 * Drives the card-binding flow for a new account. It looks up the card by its identifier, finds or
 * creates the user tied to that card's business unit, polls until the card is active, and then
 * opens the card password page or reports why it cannot. The constructor starts the flow in
 * CreateUserRequest, which keeps its interim results in the Card, User and CardInformation fields
 * that later mappers read. Card must be loaded before any user request is built, and User before
 * the action status request.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Card;
using PRIBETRO.App.Models.User;
using System.Collections.Generic;
using PRIBETRO.App.Models.User.Json;
using PRIBETRO.App.Views.Card;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;

namespace PRIBETRO.App.Views.Money.Cards.CardBinding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateUser : ContentPage
    {
        /// <summary>
        /// Input collected on earlier pages. Every request mapper reads its identifier, login or
        /// personal data.
        /// </summary>
        private InputCreateUser model;
        /// <summary>
        /// Set from the first card lookup, then replaced by the polling result. Its business unit
        /// supplies the ids for the user query and for user creation.
        /// </summary>
        private CardModel Card;
        private UserModel User;
        private int MaxNumberOfTries;
        /// <summary>
        /// Only Initialize sets this, so the count is never reset for the life of the page.
        /// </summary>
        private int NumberOfTries;
        private int DelayInMilliseconds;
        /// <summary>
        /// Filled only once the card is active. MapCreateCardPasswordModel reads its last PAN
        /// digits.
        /// </summary>
        public CardInformation CardInformation { get; private set; }

        public CreateUser(InputCreateUser model)
        {
            InitializeComponent();
            // Model is assigned before the flow starts because every mapper the flow calls reads
            // it.
            Initialize();
            this.model = model;
            // The returned task is not awaited, so the page shows while the flow runs and updates
            // the message label.
            CreateUserRequest();
        }
        public void Initialize()
        {
            backButton.Source = Xamarin.Forms.ImageSource.FromFile("arrowLeftPrimary.png");
            backButton.Aspect = Aspect.AspectFit;
            // Polling settings read by GetCardInformationByIdentifierPooling.
            MaxNumberOfTries = 5;
            NumberOfTries = 1;
            DelayInMilliseconds = 3000;
        }
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Restores the page before leaving, in case the loading overlay is still showing.
            EnableFront();
            await Navigation.PopAsync();
        }
        public void UpdateMessage(string message)
        {
            lblCreateUserMessage.Text = message;
        }
        private async Task<bool> CreateUserRequest()
        {
            DisableFront();
            try
            {
                var createCardPassword = false;
                UpdateMessage(AppMsg.CreateUserFindingCard);
                var cardResult = await GetCardByIdentifierCard();
                if (!cardResult.Success)
                {
                    UpdateMessage(AppMsg.CreateUserFindingCardError);
                    await this.DisplayAlert(AppMsg.APP_AlertTitleError, $"{AppMsg.BindCardErrorMessage} {cardResult.Message}", AppMsg.APP_AlertActionTextOkay);
                }
                // The user query below reads Card's business unit, so Card must be set before
                // GetUserGeneric.
                Card = JsonConvert.DeserializeObject<CardModel>(cardResult.Message);
                var resultUser = await GetUserGeneric();
                // No user was found for this login, so one is created from the input and then
                // queried again so resultUser holds it.
                if (!resultUser.Success)
                {
                    UpdateMessage(AppMsg.CreateUserCreatingUser);
                    var resultCreateUser = await UserService.CreateUser(await MapJsonCreateUser());
                    if (!resultCreateUser.Success)
                    {
                        UpdateMessage(AppMsg.CreateUserCreatingUserError);
                        await this.DisplayAlert(AppMsg.APP_AlertTitleError, $"{AppMsg.BindCardErrorMessage} {resultCreateUser.Message}", AppMsg.APP_AlertActionTextOkay);
                    }
                    UpdateMessage(resultCreateUser.Message);
                    resultUser = await GetUserGeneric();
                }
                // User must be set here because the action status request and the password model
                // both take its first person group.
                User = JsonConvert.DeserializeObject<UserModel>(resultUser.User);
                UpdateMessage(AppMsg.CreateUserVerifyngCard);
                // If polling hits an exception it returns null, and reading Status then throws
                // into the catch below.
                Card = await GetCardInformationByIdentifierPooling();
                if (Card.Status != CardStatus.Active)
                {
                    UpdateMessage(AppMsg.CreateUserNotActiveCard);
                    EnableFront();
                    // The card is still not active after polling. The Activate action status tells
                    // whether activation is still running.
                    var resultActiveCard = await GetCardActionStatus();
                    // Only a successful lookup that reports IsProcessing opens the processing
                    // page. Any other result shows the not-active alert.
                    if(resultActiveCard.Success && resultActiveCard.Status == CardActionStatus.IsProcessing)
                    {
                        await Navigation.PushAsync(new IsProcessingCardAction(AppMsg.ActivateCard));
                        EnableFront();
                        createCardPassword = false;
                    }
                    else
                    {
                        EnableFront();
                        await this.DisplayAlert(AppMsg.APP_AlertTitleError, $"{AppMsg.BindCardErrorMessage} {AppMsg.CreateUserNotActiveCard}", AppMsg.APP_AlertActionTextOkay);
                        createCardPassword = false;
                    }
                }
                else
                {
                    CardInformation = await GetCardInformationByIdentifier();
                    // A failed information lookup yields null. Throwing sends control to the
                    // catch, which shows the activation error.
                    if (CardInformation == null)
                    {
                        throw new Exception();
                    }
                    UpdateMessage(AppMsg.CreateUserActiveCard);
                    EnableFront();
                    // This local hides the model field only inside this block.
                    // MapCreateCardPasswordModel still reads the field.
                    CreateCardPasswordModel model = await MapCreateCardPasswordModel();
                    await Navigation.PushAsync(new CreateCardPassword(model));
                    createCardPassword = true;
                }
                return createCardPassword;
            }
            catch (Exception ex)
            {
                // Any exception in the steps above ends here: the page is re-enabled and the flow
                // returns false.
                EnableFront();
                UpdateMessage(AppMsg.ActivateCardError);
                await this.DisplayAlert(AppMsg.APP_AlertTitleError, $"{AppMsg.ActivateCardError}", AppMsg.APP_AlertActionTextOkay);
                return false;
            }
        }
        public async Task<CardInformation> GetCardInformationByIdentifier()
        {
            // An unsuccessful result gives null instead of throwing. CreateUserRequest turns that
            // null into an exception.
            var result = await CardService.GetCardInformationByIdentifier(await MapJsonGetCardInformationByIdentifier());
            if (result.Success)
            {
                return JsonConvert.DeserializeObject<CardInformation>(result.Message);
            }
            return null;
        }
        public async Task<JsonGetCardInformationByIdentifier> MapJsonGetCardInformationByIdentifier()
        {
            return new JsonGetCardInformationByIdentifier { IdentifierCard = model.Identifier };
        }
        public async Task<CreateCardPasswordModel> MapCreateCardPasswordModel()
        {
            // For example, with PanLastDigits "1234" the name becomes the PrePaidCard text
            // followed by " Final (1234)".
            var cardName = String.Format("{0} Final ({1})", AppMsg.PrePaidCard, CardInformation.PanLastDigits);
            // PersonGroupId comes from the logged-in session when LoginProvider has a social
            // security value. Otherwise it comes from the first person group of the user found
            // earlier.
            return new CreateCardPasswordModel
            {
                CardName = cardName,
                FullName = model.Name,
                Login = model.Login,
                CardIdentifier = model.Identifier,
                PersonGroupId = LoginProvider.SocialSecurity != null ? LoginProvider.CurrentPersonGroupId : (long)User.PersonGroups.FirstOrDefault().PersonGroupId
            };
        }
        public async Task<CardModel> GetCardInformationByIdentifierPooling()
        {
            DisableFront();
            try
            {
                var cardResult = new JsonBase();
                // If no lookup ever succeeds, this empty CardModel is what gets returned.
                var card = new CardModel();
                // The loop runs on a thread-pool task. EnableFront below runs only after the whole
                // loop has finished.
                await Task.Run(async () =>
                {
                    while (true)
                    {
                        cardResult = await GetCardByIdentifierCard();
                        if (cardResult.Success)
                        {
                            card = JsonConvert.DeserializeObject<CardModel>(cardResult.Message);
                            // NumberOfTries starts at 1 and grows after each lookup that does not
                            // find the card active, failed ones included, so with MaxNumberOfTries
                            // 5 the loop makes six checks at most, about 15 seconds of waiting at
                            // 3000 ms each.
                            if (card.Status == CardStatus.Active || NumberOfTries > MaxNumberOfTries) 
                                break;
                            NumberOfTries++;
                        }
                        else if (NumberOfTries++ > MaxNumberOfTries)
                            break;
                        await Task.Delay(DelayInMilliseconds);
                    }
                });
                EnableFront();
                return card;
            }
            catch (Exception ex)
            {
                EnableFront();
                return null;
            }
        }
        public Task<JsonCardActionResult> GetCardActionStatus()
        {
            return CardService.GetCardActionStatus(MapJsonGetCardActionStatus());
        }

        public JsonGetCardActionStatus MapJsonGetCardActionStatus()
        {
            // Asks about the Activate action for this login, this card and the user's first person
            // group, so User must already be set.
            return new JsonGetCardActionStatus
            {
                Login = model.Login,
                PersonGroupId = (long)this.User.PersonGroups.FirstOrDefault().PersonGroupId,
                IdentifierCard = model.Identifier,
                Action = CardActionType.Activate
            };
        }
        public async Task<JsonReturnGetUserGeneric> GetUserGeneric()
        {
            var queryResult = await UserService.GetUserGeneric(await MapJsonGetUserGeneric());
            return queryResult;
        }

        private async Task<JsonGetUserGeneric> MapJsonGetUserGeneric()
        {
            // PersonGroupId is sent as 0. The wallet and primary business unit come from the card,
            // so Card must be loaded first.
            return new JsonGetUserGeneric {
                LoginToQuery = model.Login,
                PersonGroupId = 0, 
                PrimaryBusinessUnitId = (long)Card.BusinessUnit.PrimaryBusinessUnit.Id, 
                WalletId = (long)Card.BusinessUnit.Wallet.Id,
                SocialSecurity =  model.SocialSecurity };
        }
        private async Task<JsonCreateUser> MapJsonCreateUser()
        {
            // The tax number list holds just the input's social security number.
            var accountsTaxNumber = new List<string>();
            accountsTaxNumber.Add(model.SocialSecurity);
            return new JsonCreateUser
            {
                SocialSecurity = model.SocialSecurity,
                Login = model.Login,
                Password = model.Password,
                PasswordConfirm = model.PasswordConfirm,
                Cellphone = model.Cellphone,
                Mail = model.Mail,
                Name = model.Name,
                BusinessUnitId = (long)Card.BusinessUnit.Id,
                AccountsTaxNumber = accountsTaxNumber
            };
        }
        public async Task<JsonBase> GetCardByIdentifierCard()
        {
            // Each call rebuilds the request from model.Identifier, so polling repeats the same
            // lookup.
            return await CardService.GetCardByIdentifier(MapJsonGetCardByCardIdentifier());
        }

        private JsonGetCardByIdentifier MapJsonGetCardByCardIdentifier()
        {
            return new JsonGetCardByIdentifier { IdentifierCard = model.Identifier };
        }
        public void EnableFront()
        {
            mainStack.Opacity = 1;
            absLoading.IsVisible = false;
            overlayMask.IsVisible = false;
        }
        public void DisableFront()
        {
            // Dims the content to 40% and shows the loading indicator and a mask over it.
            // EnableFront undoes all three.
            mainStack.Opacity = 0.4;
            absLoading.IsVisible = true;
            overlayMask.IsVisible = true;
        }

        /// <summary>
        /// Returning true cancels the hardware back navigation, so this button only clears the
        /// overlay. Leaving the page goes through the back arrow tap.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            EnableFront();
            return true;
        }
    }
}
