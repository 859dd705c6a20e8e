/*
 * Full-screen ZXing scanner page that hides the navigation bar and back button and turns off the
 * master-detail menu gesture while open. Pressing back replaces the master-detail Detail with a
 * new Payment page, wrapped in a navigation bar styled from the app's primary-color resource.
 * Portrait orientation is forced then and also whenever the page disappears.
 */
using ZXing.Net.Mobile.Forms;
using ZXing.Mobile;
using Xamarin.Forms;
using PRIBETRO.App.Natives;
using PRIBETRO.App.Code;
using PRIBETRO.App.Views.Payment;

namespace PRIBETRO.App
{
    public class ScannerPage : ZXingScannerPage
    {
        public ScannerPage(MobileBarcodeScanningOptions options, View customOverlay = null) : base(options, customOverlay) 
        {
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            App.MasterDetailPage.IsGestureEnabled = false;
            App.MasterDetailPage.IsPresented = false;
        }

        protected override bool OnBackButtonPressed()
        {
            DependencyService.Get<IOrientationHandler>().ForcePortrait();
            App.MasterDetailPage.IsPresented = false;

            var currentPage = new NavigationPage(new Payment());
            currentPage.BarBackgroundColor = (Color)Application.Current.Resources["primary-color"];
            currentPage.BarTextColor = Color.White;
         
            NavigatorHelper.SetPageInStack(currentPage);
            App.MasterDetailPage.Detail = currentPage;
            
            
            // Returning true marks the back press as handled, so the default navigation does not
            // also run.
            return true;
        }

        protected override void OnDisappearing()
        {
            DependencyService.Get<IOrientationHandler>().ForcePortrait();
            base.OnDisappearing();
        }
    }
}
