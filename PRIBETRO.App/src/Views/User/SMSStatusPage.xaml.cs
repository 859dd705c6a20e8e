/*
 * Shows a success screen after an SMS step. The constructor fills in localized texts, the success
 * background and embedded icons, stores the account flag and tax number, then starts the entry
 * animations. The button swaps the master-detail page's detail for a SignIn page inside a new
 * NavigationPage, passing the stored values.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

using PRIBETRO.App.Code;
using PRIBETRO.App.Resources;

namespace PRIBETRO.App.Views.User {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SMSStatusPage:ContentPage {
        /// <summary>
        /// Set once in the constructor and read only by the button handler.
        /// </summary>
        private bool NewAccount;
        private string TaxNumber;
        public SMSStatusPage(bool newAccount, string taxNumber = null) {
            InitializeComponent();
            InitializeSuccess();

            NewAccount = newAccount;
            TaxNumber = taxNumber;

            UIAnimate.FadeIn(iconStars, 1.0, 1000, Easing.SinIn);
            UIAnimate.SlideDown(iconMobile, 1, 1300, Easing.SpringOut);
            UIAnimate.ShakeItBaby(iconSMS, 150);
            // The label, message and button get rising values of 300, 500 and 700, so they appear
            // one after another.
            UIAnimate.SlideDown(lblStatus, -10, 300);
            UIAnimate.SlideDown(lblMessage, -10, 500);
            UIAnimate.SlideDown(btnBackToLogin, -10, 700);


        }
        //--------------------------------------------------------------------------
        private void InitializeSuccess() {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);

            lblStatus.Text = AppMsg.APP0716;
            lblMessage.Text = AppMsg.APP0717;
            btnBackToLogin.Text = AppMsg.APP0718;

            // Throws if the "success" resource key is missing or its value is not a Color.
            layoutPage.BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["success"];
            iconMobile.Source = ImageSource.FromResource("PRIBETRO.App.Images.Misc.iconMobile.png");
            iconStars.Source = ImageSource.FromResource("PRIBETRO.App.Images.Misc.iconStars.png");
            iconSMS.Source = ImageSource.FromResource("PRIBETRO.App.Images.Misc.iconSMS.png");
        }
        //--------------------------------------------------------------------------
        private void BtnBackToLogin_Clicked(object sender,EventArgs e) {
            // The first SignIn argument is true only for a new account, and the tax number and
            // flag are passed along unchanged.
            if( NewAccount ) {
                App.MasterDetailPage.Detail = new NavigationPage(new SignIn(true, TaxNumber, NewAccount));
            } else {
                App.MasterDetailPage.Detail = new NavigationPage(new SignIn(false, TaxNumber, NewAccount));
            }
        }

    }
}
