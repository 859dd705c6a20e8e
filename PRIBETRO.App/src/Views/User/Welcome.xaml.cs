/*
 * Welcome screen that offers sign-in or registration, and opens SignIn at once when the local
 * database already holds a UserInfo row. OnBackButtonPressed and ExitApp share a back-press
 * counter: on Android the first press shows a toast, and on any platform the second press closes
 * the app.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using PRIBETRO.App.Code;
using PRIBETRO.App.Natives;
using PRIBETRO.App.Tables;
using System.Linq;
using PRIBETRO.App.Resources;

namespace PRIBETRO.App.Views.User
{
	public partial class Welcome : ContentPage
	{
        /// <summary>
        /// Never reset, so two back presses, however far apart, close the app.
        /// </summary>
        int CountBackPressed = 0;

		public Welcome ()
		{
			InitializeComponent ();

            // The push is not awaited, so the rest of the constructor still runs and Welcome stays
            // beneath SignIn.
            if (AlreadyHasLogged())
                Navigation.PushAsync(new SignIn(alreadyHasLogged: true));

            UIAnimate.SlideDown(btnSignIn, -50, 500);
            UIAnimate.SlideDown(btnNewUser, -50, 600);

            CompanyLogo.Source = ImageSource.FromResource("PRIBETRO.App.Images.Branding.trademark.png");
            WelcomePhrase.Text = AppMsg.APP0703;
            btnSignIn.Text = AppMsg.APP0704;
            btnNewUser.Text = AppMsg.btnNewUser;

            this.On<iOS>().SetUseSafeArea(true);
        }

        void Handler_SignIn(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SignIn());
        }

        void Handler_NewUser(object sender, EventArgs e)
        {
            Navigation.PushAsync(new NewUser());
        }

        protected override bool OnBackButtonPressed()
        {
            CountBackPressed++;
            
            ExitApp();

            // Returning true cancels the default back navigation, so only ExitApp decides whether
            // the app closes.
            return true;
        }

        private void ExitApp()
        {
            // Off Android the first press does nothing, and from the third press on neither branch
            // runs.
            if (CountBackPressed == 1 && Device.RuntimePlatform == "Android")
            {
                DependencyService.Get<IToastMessage>().MakeMessage(AppMsg.AppAlertCloseApplication);
            }
            else if (CountBackPressed == 2)
            {
                DependencyService.Get<ICloseApp>().CloseApplication();
            }
        }

        public bool AlreadyHasLogged()
        {
            SqLiteManager sql = new SqLiteManager();

            // Checking first keeps the query from running against a table that does not exist yet,
            // as on first launch.
            if (!sql.TableExists<UserInfo>())
                return false;

            var users = sql._Connection.Query<UserInfo>("SELECT * FROM UserInfo");
            if (users != null && users.Any())
                return true;

            return false;
        }

    }
}
