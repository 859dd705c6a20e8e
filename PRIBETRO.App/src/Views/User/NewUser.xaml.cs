/*
 * Sets the page title and button captions from localized strings and turns on the iOS safe area,
 * then pushes one of two follow-up pages depending on which button is tapped.
 */
using PRIBETRO.App.Resources;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;

namespace PRIBETRO.App.Views.User
{
    public partial class NewUser : ContentPage
    {
        public NewUser()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it sets text on buttons that the XAML load
            // creates.
            Initialize();
        }

        public void Initialize()
        {
            this.Title = AppMsg.AccountActivation;
            btnSMSTransfer.Text = AppMsg.btnReceivedSMSTransfer;
            btnReceivedCard.Text = AppMsg.btnReceivedCard;
            // Applies only on iOS, keeping content out of areas such as the status bar.
            this.On<iOS>().SetUseSafeArea(true);
        }

        private void Handler_SMSTransfer(object sender, EventArgs e)
        {
            Navigation.PushAsync(new TokenValidator());
        }

        private void Handler_ReceivedCard(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ReceivedToken());
        }
    }
}
