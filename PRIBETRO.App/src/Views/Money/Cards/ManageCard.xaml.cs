/*
 * Shows a card's holder name and identifier, asks the card service for the card's current status
 * and whether it has an active PIN, and shows or hides the action buttons to match. Both
 * constructors call Initialize after InitializeComponent. Initialize sets the labels, then awaits
 * the PIN lookup, then the status lookup, and only then decides which buttons are visible. The
 * change-PIN, block and unblock handlers push pages that receive the same CardModel; activation
 * calls the service directly and moves on to the PIN form on success.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Card;
using PRIBETRO.App.Models.Money.Card;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace PRIBETRO.App.Views.Money.Cards
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ManageCard : ContentPage
	{
        /// <summary>
        /// Set by Initialize from the PIN lookup and passed to the change-PIN form, so the form is
        /// told whether a PIN already exists.
        /// </summary>
        bool HasPinCardActive = false;
        public string Info { get; set; }
        PRIBETRO.App.Models.Money.Card.CardModel CardModel = new PRIBETRO.App.Models.Money.Card.CardModel();
        
        public ManageCard ()
		{
			InitializeComponent ();
            Initialize();
        }

        /// <summary>
        /// The selected card becomes this page's CardModel, so the later Status assignment also
        /// changes the caller's object.
        /// </summary>
        public ManageCard(PRIBETRO.App.Models.Money.Card.CardModel selectedCard){
            Info = selectedCard.Info;
            CardModel = selectedCard;
            InitializeComponent();
            Initialize();
        }

        async public Task Initialize()
        {
            this.On<iOS>().SetUseSafeArea(true);
            Title = AppMsg.APP0805; 

            // LABELS
            txtFullName.Text = CardModel.FullName;
            txtIdentifierInfo.Text = Info;
            btnUnblockCard.Text = AppMsg.APP0806;
            btnBlockCard.Text = AppMsg.APP0800;
            btnActivateCard.Text = AppMsg.APP0811;
            var pinCardActive = await GetPinCardActiveAsync();
            // A failed lookup returns null, so any service failure is treated as having no active
            // PIN.
            HasPinCardActive = (pinCardActive != null ? true : false);
            btnChangePinCard.Text = ((HasPinCardActive) ? AppMsg.APP0779 : AppMsg.APP0812);

            CardModel.Status = await GetCardStatusAsync();

            // The activate button is shown for every status other than Active.
            btnActivateCard.IsVisible = !(CardModel.Status == CardStatus.Active);

            // Block and unblock visibility is set only for active cards; for any other status both
            // are left as they are.
            if(CardModel.IsBlocked && CardModel.Status == CardStatus.Active){
                btnBlockCard.IsVisible = false;
                btnUnblockCard.IsVisible = true;
            }else if(!CardModel.IsBlocked && CardModel.Status == CardStatus.Active){
                btnBlockCard.IsVisible = true;
                btnUnblockCard.IsVisible = false;
            }
        }

        async void BtnChangePinCard_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new PRIBETRO.App.Views.Money.Cards.ChangePinCard.ChangePinCardForm(CardModel, HasPinCardActive));
        }

        async void BtnBlockCard_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new BlockCard(CardModel));
        }

        async void BtnUnblockCard_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new CardAuth(CardModel, CardActionType.Unblock));
        }

        async void BtnActivateCard_Clicked(object sender, EventArgs args)
        {
            var jsonBase = await CardService.ActivateCard(new JsonActivateCard { IdentifierCard = CardModel.IdentifierCard});
            if (jsonBase.Success)
            {
                // A newly activated card goes to the PIN form with false, so it is treated as
                // having no active PIN.
                await Navigation.PushAsync(new PRIBETRO.App.Views.Money.Cards.ChangePinCard.ChangePinCardForm(CardModel, false));
            }
            else
                await DisplayAlert(AppMsg.APP_AlertTitleError, $"{AppMsg.ActivateCardErrorMessage} {jsonBase.Message}", AppMsg.APP_AlertActionTextOkay);

        }

        async Task<CardStatus> GetCardStatusAsync()
        {
            var jsonBase = await CardService.GetCardByIdentifier(new JsonGetCardByIdentifier { IdentifierCard = CardModel.IdentifierCard });
            // The Message field carries the serialized card as JSON on success; otherwise the
            // model's current status is kept.
            if (!jsonBase.Success)
                return CardModel.Status;
            // The JSON is read as the Models.Card type, not the page's Money.Card model, and only
            // its Status is used.
            return JsonConvert.DeserializeObject<PRIBETRO.App.Models.Card.CardModel>(jsonBase.Message).Status;
        }

        async Task<PinCardModel> GetPinCardActiveAsync()
        {
            var jsonBase = await CardService.GetPinCardActiveByIdentifierCard(new JsonGetPinCardActive(CardModel.IdentifierCard));
            // On success the Message field holds the serialized PIN record.
            return (jsonBase.Success ? JsonConvert.DeserializeObject<PinCardModel>(jsonBase.Message) : null);

        }
    }
}
