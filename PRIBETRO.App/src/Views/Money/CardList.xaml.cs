/*
 * Shows the user's cards in a list. The constructor sets the localized texts and the iOS safe
 * area, then loads cards from CardService into the list view while an overlay blocks input.
 * Tapping a card opens its management page, and the received-card button opens verification for
 * the current tax number group. Errors from loading or navigation appear as alerts.
 */
using System;
using System.Threading.Tasks;

using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using PlatformConfiguration = Xamarin.Forms.PlatformConfiguration;

using ZXing.Net.Mobile.Forms;

using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Money.Card;
using PRIBETRO.App.Models.Money.Json;
using PRIBETRO.App.Services;
using PRIBETRO.App.Views.Card;
using PRIBETRO.App.Views.Money.Cards;

namespace PRIBETRO.App.Views.Money
{
    public partial class CardList : ContentPage
    {
        public CardList()
        {
            InitializeComponent();
            Initialize();
            // The load is started without await, so the constructor returns before the cards
            // arrive; GetCardList catches and reports its own failures.
            GetCardList();
        }

        public void Initialize()
        {
            this.On<PlatformConfiguration.iOS>().SetUseSafeArea(true);

            Title = PRIBETRO.App.Resources.AppMsg.APP0751;
            btnCardReceived.Text = PRIBETRO.App.Resources.AppMsg.APP0752;
            lblLoading.Text = PRIBETRO.App.Resources.AppMsg.APP0026;
        }

        async void BtnCardReceived_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new CardVerification(LoginProvider.CurrentTaxNumberPersonGroup));
            }
            catch(Exception ex)
            {
                await DisplayAlert(PRIBETRO.App.Resources.AppMsg.APP_AlertTitleError, ex.Message, PRIBETRO.App.Resources.AppMsg.APP_AlertActionTextOkay);
            }
        }
 
        private async Task GetCardList()
        {
            try
            {
                DisableFront();

                var resultCardList = await CardService.GetCardListAsync();

                // A null result leaves ItemsSource unchanged, so on first load the list stays
                // empty.
                if (resultCardList != null)
                    listViewCards.ItemsSource = resultCardList.CardInfoList;

                EnableFront();
            }
            catch(Exception ex)
            {
                // The page is re-enabled before the alert so a failed load does not leave the
                // overlay blocking the page.
                EnableFront();

                await DisplayAlert(PRIBETRO.App.Resources.AppMsg.APP_AlertTitleError, ex.Message, PRIBETRO.App.Resources.AppMsg.APP_AlertActionTextOkay);
            }
        }

        async void SelectCard(object sender, ItemTappedEventArgs e)
        {
            // The tapped item comes from the CardInfoList bound as ItemsSource.
            var cardModel = (e.Item as CardModel);
            await Navigation.PushAsync(new ManageCard(cardModel));
        }

        /// <summary>
        /// Mirrors EnableFront. It shows the overlay and loading indicator, dims the content to 0.2
        /// opacity and disables it and the button until EnableFront runs.
        /// </summary>
        public void DisableFront()
        {
            overlayMask.IsVisible = true;
            absLoading.IsVisible = true;
            mainContent.Opacity = 0.2;
            mainContent.IsEnabled = false;

            btnCardReceived.IsEnabled = false;
        }

        public void EnableFront()
        {
            overlayMask.IsVisible = false;
            absLoading.IsVisible = false;
            mainContent.Opacity = 1;
            mainContent.IsEnabled = true;

            btnCardReceived.IsEnabled = true;
        }
    }
}
