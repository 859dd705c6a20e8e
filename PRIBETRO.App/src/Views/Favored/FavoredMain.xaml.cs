/*
 * Sets up a two-tab page for favoured entries, with FavoredGarritia first and FavoredList second.
 * It picks the tab icons and bar colours by platform, turns on the iOS safe area, and passes
 * resume parameters on to every tab.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Resources;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Page = Xamarin.Forms.Page;
using Application = Xamarin.Forms.Application;

namespace PRIBETRO.App.Views.Favored
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavoredMain : BaseTabbedPage
    {
        public FavoredMain()
        {
            InitializeComponent();
            Initialize();

            // Tab icons are set only on iOS; other platforms get null.
            Children.Add(new FavoredGarritia
                      { Icon = Device.OS == TargetPlatform.iOS ? "garritiaAccount.png" : null});
            
            Children.Add(new FavoredList
                      { Icon = Device.OS == TargetPlatform.iOS ? "bankAccount.png" : null});

            Title = AppMsg.APP0159; //Favored

            // Both colour keys must be present in the application resources, because the indexer
            // is read and cast directly.
            BarBackgroundColor = Device.OS == TargetPlatform.iOS ? (Color)Application.Current.Resources["base-light-gray"] : (Color)Application.Current.Resources["primary-color"];

            if (Device.OS == TargetPlatform.Android)
            {
                BarTextColor = Color.White;
            }
        }

        public void Initialize()
        {
            On<iOS>().SetUseSafeArea(true);
        }

        /// <summary>
        /// The cast assumes every child derives from BaseContentPage; any other page type would
        /// throw an InvalidCastException here.
        /// </summary>
        public override void OnResume(NavigationParam[] parameters)
        {
            foreach (var page in Children)
            {
                ((BaseContentPage)page).OnResume(parameters);
            }

        }

        public override void OnLoad(NavigationParam[] parameters)
        {
        }
    }
}
