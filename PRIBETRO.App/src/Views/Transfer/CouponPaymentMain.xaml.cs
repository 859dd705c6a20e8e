/*
 * Drives a page where the user types a four-digit PIN and taps a button to pay with a coupon. The
 * entry's text-changed handler caps input at four characters and rejects a lone decimal separator.
 * The click handler checks the length, shows a balance warning, then builds a confirmation card in
 * code and appends it to absoluteLayout. The card's Ok button leaves for TransferMain.
 * DisableFront and EnableFront dim and restore the page, and EnableFront expects the card to be
 * absoluteLayout's second child.
 */
using PRIBETRO.App.Services;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using static PRIBETRO.App.Resources.AppMsg;

namespace PRIBETRO.App.Views.Transfer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CouponPaymentMain : ContentPage
    {
        public CouponPaymentMain()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it writes to btnPrimary, which only exists
            // once the XAML has been loaded.
            Initialize();
        }

        public void Initialize()
        {
            // Keeps the page content inside the iOS safe area so it is not drawn under the status
            // bar or notch.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);
            btnPrimary.Text = "Pagar";
        }

        async void btnPrimary_Clicked(object sender, System.EventArgs e)
        {
            // A null Text counts as length 0. So an empty entry, or one holding "12" (length 2),
            // gets the alert and stops here.
            if ((PINEntry.Text?.Length ?? 0) != 4)
            {
                await DisplayAlert(APP0179, "O Campo precisa conter 4 dígitos", APP_AlertActionTextOkay);
                return;
            }

            await DisplayAlert(AppAlertAttention, "Essa operação está sujeita a disponibilidade de saldo no momento do pagamento.", APP_AlertActionTextOkay);
            // The card is built only after the warning alert is dismissed, because the await holds
            // the handler until then.
            GenerateModal();
        }

        void PINEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Setting Text below raises TextChanged again. The old value has at most four
            // characters, so the second pass leaves it alone. For example, old "1234" and new
            // "12345" gives back "1234".
            if ((e.NewTextValue?.Length ?? 0) > 4)
            {
                PINEntry.Text = e.OldTextValue;
            }

            // Only a text that is exactly one separator is rejected. "12." is not equal to "." and
            // passes.
            if (e.NewTextValue == "." || e.NewTextValue == ",")
            {
                if (e.OldTextValue == null || e.OldTextValue == "")
                {
                    PINEntry.Text = "";
                }
                else
                {
                    PINEntry.Text = e.OldTextValue;
                }
            }
        }

        public void EnableFront()
        {
            MainPage.Opacity = 1;
            PINEntry.IsEnabled = true;
            overlayMask.IsVisible = false;
            btnPrimary.IsEnabled = true;
            // Assumes the card appended by GenerateModal sits at index 1, after the page's own
            // first child.
            absoluteLayout.Children.RemoveAt(1);
        }

        public void DisableFront()
        {
            MainPage.Opacity = 0.4;
            PINEntry.IsEnabled = false;
            overlayMask.IsVisible = true;
            btnPrimary.IsEnabled = false;
        }

        private void GenerateModal()
        {
            var modalWrapper = new StackLayout()
            {
                Padding = 12
            };

            AbsoluteLayout.SetLayoutFlags(modalWrapper, AbsoluteLayoutFlags.PositionProportional);
            // PositionProportional makes 0.3, 0.3 fractions of the layout's free space rather than
            // device units. AutoSize lets the card take its content's size.
            AbsoluteLayout.SetLayoutBounds(modalWrapper, new Rectangle(0.3, 0.3, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            var frame = new Frame
            {
                CornerRadius = 10,
                BackgroundColor = Color.AliceBlue
            };

            var image = new Image
            {
                HeightRequest = 35,
                BackgroundColor = Color.Green,
                Source = ImageSource.FromResource("PRIBETRO.App.Images.Buttons.btnCheckIcon.png")
            };

            var modalDetail = new StackLayout
            {
                Children = {
                    new Label { FontSize = 22, Text = "Cupom gerado!", VerticalOptions = LayoutOptions.CenterAndExpand, TextColor = Color.Green },
                    new Label { FontSize = 15, Text = "Bacon Bacon", VerticalOptions = LayoutOptions.CenterAndExpand },
                    new Label { FontSize = 15, Text = "Bife fritas", VerticalOptions = LayoutOptions.CenterAndExpand },

                }
            };

            var btnOkay = new BtnWithBorderRadius
            {
                Text = "Ok",
                Margin = new Thickness(0, 10, 0, 0),
                Style = (Style)App.Current.Resources["buttonStyle"]
            };

            // Instruct the button to do something when clicked
            btnOkay.Clicked += btnModal_Clicked;


            // Three auto-height rows stack the image, the text block and the Ok button in that
            // order.
            var grid = new Grid();

            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(image, 0);
            Grid.SetRow(modalDetail, 1);
            Grid.SetRow(btnOkay, 2);

            grid.Children.Add(image);
            grid.Children.Add(modalDetail);
            grid.Children.Add(btnOkay);

            frame.Content = grid;

            modalWrapper.Children.Add(frame);

            // Add it to the AbsoluteLayout
            absoluteLayout.Children.Add(modalWrapper);
        }

        private void btnModal_Clicked(object sender, System.EventArgs e)
        {
            // Leaves the coupon page by asking NavigationService to make TransferMain the main
            // page.
            NavigationService.SetMainPage<TransferMain>();
        }
    }
}
