/*
 * Account-activation page that shows localized title and button texts, then pushes the token
 * validator page when the user has a token or the card verification page when they don't.
 */
using System;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Views.Card;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace PRIBETRO.App.Views.User
{
    public partial class ReceivedToken : ContentPage
    {
        public ReceivedToken()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the XAML buttons this method writes
            // to.
            Initialize();
        }

        public void Initialize()
        {
            this.Title = AppMsg.AccountActivation;
            btnReceiveToken.Text = AppMsg.btnReceiveToken;
            btnDidntReceiveToken.Text = AppMsg.btnDidntReceiveToken;
            // Keeps the page content inside the iOS safe area.
            this.On<iOS>().SetUseSafeArea(true);

        }

        void Handler_ReceiveToken(object sender, EventArgs e)
        {
            Navigation.PushAsync(new CardTokenValidator(true));

        }

        private void Handler_DidntReceiveToke(object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new CardVerification());
        }
    }
}
