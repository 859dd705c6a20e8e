/*
 * Lets the user register a four-digit PIN and shows a confirmation overlay afterwards. A valid PIN
 * is stored together with details read from the platform's IDeviceInfo service in a local SQLite
 * table. The form is then dimmed and locked, and a modal card is added on top of it inside
 * absoluteLayout. Pressing the card's Ok button restores the form, removes the card and replaces
 * the main page with Index. EnableFront removes the child at position 2, so it relies on
 * GenerateModal having added the card as that child.
 */
using PRIBETRO.App.Natives;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using PRIBETRO.App.Views.Index;
using PRIBETRO.App.Tables;
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Views.OfflinePIN
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreatePinMain : ContentPage
    {
       

        public CreatePinMain()
        {
            InitializeComponent();
            // Runs after InitializeComponent because btnPrimary only exists once the XAML has been
            // loaded.
            Initialize();
        }

        public void Initialize() {
            btnPrimary.Text = "Cadastrar";
        }

        //Permite apenas números
        private void PINEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Input longer than four characters is put back to the previous text; setting Text
            // raises this handler again with the old value, which passes the checks.
            if ((e.NewTextValue?.Length ?? 0) > 4)
            {
                PINEntry.Text = e.OldTextValue;
            }

            // Only a value that is exactly "." or "," is cleared or reverted; other non-digit
            // input such as "1." is kept.
            if (e.NewTextValue == "." || e.NewTextValue == ",")
            {
                if ((e.OldTextValue == null || e.OldTextValue == ""))
                {
                    PINEntry.Text = "";
                }
                else
                {
                    PINEntry.Text = e.OldTextValue;
                }
            }
        }

        async void btnPrimary_Clicked(object sender, EventArgs e)
        {
            // Null, "123" or "12345" all trigger the alert; nothing is saved and the form stays
            // enabled.
            if (PINEntry.Text == null || PINEntry.Text.Length != 4)
            {
                await DisplayAlert(AppMsg.APP0179, "O Campo precisa conter 4 dígitos", AppMsg.APP_AlertActionTextOkay);
            }
            else
            {                
                var deviceInfo = DependencyService.Get<IDeviceInfo>();
                var tabela = new DeviceInfo();
                tabela.Model = deviceInfo.GetModel();
                tabela.DeviceName = deviceInfo.GetDeviceName();
                tabela.VersionNumber = deviceInfo.GetVersion();
                tabela.VendorIdentifier = deviceInfo.GetVendorIdentifier();
                tabela.Pin = PINEntry.Text;
                var db = new SqLiteManager();
                // CreateTable in sqlite-net leaves an existing table unchanged, so calling it on
                // every registration is harmless.
                db._Connection.CreateTable<DeviceInfo>();
                // InsertOrReplace overwrites any existing row with the same primary key instead of
                // failing on a duplicate.
                db._Connection.InsertOrReplace(tabela);

                // The form is locked before the modal appears, so the PIN cannot be edited or
                // submitted again while the card is shown.
                DisableFront();

                GenerateModal();
            }
        }

        public void EnableFront()
        {
            MainPage.Opacity = 1; 
            PINEntry.IsEnabled = true;
            overlayMask.IsVisible = false;
            btnPrimary.IsEnabled = true;
            // Re-enables the form and removes the modal (added after the form and the mask) before
            // the main page is swapped, so this screen is left in its usable state.
            absoluteLayout.Children.RemoveAt(2);
        }

        public void DisableFront() {
            MainPage.Opacity = 0.4;
            PINEntry.IsEnabled = false;
            overlayMask.IsVisible = true;
            btnPrimary.IsEnabled = false;
        }

        //Chama o modal
        void GenerateModal ()
        {
            StackLayout modalDashboard = new StackLayout
            {
                Padding = 12
            };
            AbsoluteLayout.SetLayoutFlags(modalDashboard, Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional);
            // Places the card at 30% of the free width and height; the -1 sizes tell
            // AbsoluteLayout to size it to its content.
            AbsoluteLayout.SetLayoutBounds(modalDashboard, new Rectangle(0.3, 0.3, -1, -1));

            Frame modalContainerDashboard = new Frame
            {
                BackgroundColor = Color.AliceBlue,
                CornerRadius = 10
            };

            Image imgCheck = new Image
            {
                HeightRequest = 35,
                BackgroundColor = Color.Green,
                Source = ImageSource.FromResource("PRIBETRO.App.Images.Buttons.btnCheckIcon.png")
            };

            StackLayout containerLabel = new StackLayout
            {
                Children =
                 {
                     new Label
                     {
                         FontSize = 22,
                         Text = "Cupom gerado!",
                         VerticalOptions = LayoutOptions.CenterAndExpand,
                         TextColor = Color.Green
                     },
                     new Label
                     {
                         FontSize = 15,
                         Text = "Token gerado com sucesso!",
                         VerticalOptions =  LayoutOptions.CenterAndExpand
                     },
                     new Label
                     {
                         FontSize = 15,
                         Text = "texto teste",
                         VerticalOptions =  LayoutOptions.CenterAndExpand
                     }
                 }
            };

            BtnWithBorderRadius btnModalOk = new BtnWithBorderRadius
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["buttonStyle"],
                Text = "Ok",
                Margin = new Thickness(0 , 10, 0, 0)
            };
            // This handler is the only way out of the modal, because the form underneath stays
            // disabled until EnableFront runs.
            btnModalOk.Clicked += btnModal_Clicked;

            Grid modalGridDashboard = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto},
                    new RowDefinition { Height = GridLength.Auto},
                    new RowDefinition { Height = GridLength.Auto}
                }
            };
            modalGridDashboard.Children.Add(imgCheck, 0, 0);
            modalGridDashboard.Children.Add(containerLabel, 0, 1);
            modalGridDashboard.Children.Add(btnModalOk, 0, 2);

            modalContainerDashboard.Content = modalGridDashboard;
            modalDashboard.Children.Add(modalContainerDashboard);
            // Must be added after the form and overlayMask, since EnableFront removes the child at
            // position 2.
            absoluteLayout.Children.Add(modalDashboard);
        }

        void btnModal_Clicked(object sender, EventArgs e)
        {
            EnableFront();
            // Called after EnableFront, so the card is already removed when the main page is
            // replaced.
            NavigationService.SetMainPage<Index.Index>();
        }
    }
}
