using PRIBETRO.App.Views.Index;
using PRIBETRO.App.Views.User;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace PRIBETRO.App
{
    /// <summary>
    /// The application: the side menu as master and the welcome page as detail.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Set anew by every App construction. Each one replaces the previous master-detail page.
        /// </summary>
        public static MasterDetailPage MasterDetailPage { get; private set; }

        public App()
        {
            // This loads the XAML resources first. The "primary-color" lookup below throws if the
            // key is not loaded yet.
            InitializeComponent();

            // With gestures off, swiping does not open the side menu.
            MasterDetailPage = new MasterDetailPage
            {
                Master = new MenuPage(),
                Detail = new NavigationPage(new Welcome())
                {
                    BarBackgroundColor = (Color)Resources["primary-color"],
                    BarTextColor = Color.White
                },
                IsGestureEnabled = false
            };

            MainPage = MasterDetailPage;
        }
    }
}
