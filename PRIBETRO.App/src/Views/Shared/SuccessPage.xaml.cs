/*
 * Shows an animated success screen, then moves on by itself after five seconds. The constructor
 * fills the labels and images through InitializeSuccess, which runs unawaited, and then starts the
 * entry animations. When the wait ends, the page closes the master menu and opens either the
 * client page or the index page.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using PRIBETRO.App.Views.Client;
using PRIBETRO.App.Views.Index;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace PRIBETRO.App.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SuccessPage : ContentPage
    {
        public SuccessPage()
        {
            InitializeComponent();
            InitializeSuccess();
            Initialize();
            iconSuccess.Rotation = -90;
            UIAnimate.ZoomIn(iconSuccess, 1.0, 0.0, 800);
            UIAnimate.FadeIn(stars, 1.0, 800, Easing.SinIn);
            UIAnimate.SlideDown(lblStatusSuccess, -50, 300);
            UIAnimate.SlideDown(lblMessageSuccess, -40, 600);
        }

        public void Initialize()
        {
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
        }

        /// <summary>
        /// Everything before the first await runs synchronously, so the text, images and colour are
        /// set before the constructor starts the animations. As async void, any exception after the
        /// delay never reaches the constructor.
        /// </summary>
        private async void InitializeSuccess()
        {
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            lblStatusSuccess.Text = AppMsg.APP0711;
            lblMessageSuccess.Text = AppMsg.APP0712;
            stars.Source = ImageSource.FromResource("PRIBETRO.App.Images.Misc.iconStars.png");
            iconSuccess.Source = ImageSource.FromResource("PRIBETRO.App.Images.Misc.iconCheckCircleSuccess.png");
            successLayoutPage.BackgroundColor = (Color)Application.Current.Resources["success"];

            await Task.Run(async () =>
            {
                // wait 5 seconds in this background thread
                await Task.Delay(5000);
            });

            // More than one person group pushes the client page onto the stack. Zero or one group
            // makes the index the main page and pops this stack to its root.
            if (LoginProvider.PersonGroups.Count > 1)
            {
                App.MasterDetailPage.IsPresented = false;
                Client.Client clientPage = new Client.Client();
                await Navigation.PushAsync(clientPage);
            }
            else
            {
                App.MasterDetailPage.IsPresented = false;
                NavigationService.SetMainPage<Index.Index>();
                await Navigation.PopToRootAsync();
            }
        }
    }
}
