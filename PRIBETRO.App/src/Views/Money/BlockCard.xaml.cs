/*
 * Page where the user picks why a card should be blocked. Each reason button runs one shared
 * handler, which maps the pressed button to a reason code and opens CardAuth with the card, the
 * Block action type and that code. The card comes from the constructor, or is a new empty
 * CardModel. A static Block method hands block request data straight to CardService.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Newtonsoft.Json;

using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Money.Json;
using PRIBETRO.App.Services;
using PRIBETRO.App.Models.Money.Card;

namespace PRIBETRO.App.Views.Money
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BlockCard : ContentPage
    {
        /// <summary>
        /// Starts as an empty model so the parameterless constructor still has a card to pass on.
        /// </summary>
        CardModel _cardModel = new CardModel();

        public BlockCard()
        {
            InitializeComponent();
            Initialize();
        }

        public BlockCard(CardModel cardModel)
        {
            _cardModel = cardModel;

            InitializeComponent();
            Initialize();
        }

        public void Initialize()
        {
            this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            lblCard.Text = PRIBETRO.App.Resources.AppMsg.APP0801;
        }

        async void BtnBlockCard(object sender, EventArgs e)
        {
            try
            {
                // ChangePin stays as the fallback when the sender matches none of the four buttons
                // below.
                var reasonCode = CardActionReasonCode.ChangePin;
                var sendButton = (Button)sender;

                if (sendButton.Equals(this.btnLost))
                {
                    reasonCode = CardActionReasonCode.Lost;
                }
                else if (sendButton.Equals(this.btnStolen))
                {
                    reasonCode = CardActionReasonCode.Stolen;
                }
                else if (sendButton.Equals(this.btnSuspectedFraud))
                {
                    reasonCode = CardActionReasonCode.SuspectedFraud;
                }
                else if (sendButton.Equals(this.btnFailureOrLossOnDelivery))
                {
                    reasonCode = CardActionReasonCode.FailureOrLossOnDelivery;
                }

                // A failure here lands in the catch and is shown as an alert with the exception
                // message.
                await Navigation.PushAsync(new CardAuth(_cardModel, CardActionType.Block, reasonCode));
            }
            catch (Exception ex)
            {
                await DisplayAlert(PRIBETRO.App.Resources.AppMsg.APP_AlertTitleError, ex.Message, PRIBETRO.App.Resources.AppMsg.APP_AlertActionTextOkay);
            }
        }

        /// <summary>
        /// Static, so callers need no page instance; the service's JsonBase result is returned as
        /// is.
        /// </summary>
        public static async System.Threading.Tasks.Task<JsonBase> Block(JsonBlockCard data)
        {
            return await CardService.BlockCard(data);
        }
    }
}
