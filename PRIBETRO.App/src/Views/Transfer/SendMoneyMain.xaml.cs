/*
 * A Xamarin.Forms page where the user picks an amount to send, either by typing into the entry or
 * by tapping quick-add buttons worth 1, 5, 10 and 50. The constructor stores the transfer kind and
 * the optional favored party, and sets the captions through Initialize. It then wires the tap
 * gestures. The generate button starts disabled and the TextChanged handler turns it on for any
 * text other than "0,00". On click, the transfer kind picks the route: Offline opens the coupon
 * page, DoesntHaveAccountYet builds a transfer model for token authorization, and every other kind
 * posts the amount to the server and opens a summary holding the returned QR code. disableFront
 * and enableFront bracket that request.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Favored;
using PRIBETRO.App.Models.Transfer;
using Newtonsoft.Json;
using PRIBETRO.App.Models.BillsToReceive.JSON;
using PRIBETRO.App.Models.QrCode;
using PRIBETRO.App.Models.Payment;
using PRIBETRO.App.Natives;
using PRIBETRO.App.Resources;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace PRIBETRO.App.Views.Transfer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SendMoneyMain : ContentPage
    {
        /// <summary>
        /// Fixed by the constructor; it chooses both the button caption in Initialize and the
        /// branch taken in btnGenerate_Clicked.
        /// </summary>
        TransferType TransferType;
        decimal _TotalValue = 0.0m;
        /// <summary>
        /// May be null; it is passed on only in the DoesntHaveAccountYet branch.
        /// </summary>
        FavoredMerged Favored;

        public SendMoneyMain(TransferType type, FavoredMerged favored = null)
        {
            // Set before Initialize runs, because Initialize reads it to choose the button
            // caption.
            TransferType = type;
            InitializeComponent();
            Initialize();
            // Stays off until TextChanged sees text other than "0,00".
            btnGenerate.IsEnabled = false;
            Favored = favored;
            NavigationPage.SetBackButtonTitle(this, AppMsg.APP0378);

            UIAnimate.SlideDown(Anima01, -50, 50);
            UIAnimate.SlideDown(Anima02, -50, 200);
            UIAnimate.SlideDown(btnGenerate, -50, 300);

            // Each quick button animates its own label and adds a fixed amount: btn1 adds 1, btn2
            // adds 5, btn3 adds 10 and btn4 adds 50.
            btn1.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
            {
                this.ScaleUpDownAnimation(lb1);
                this.IncreaseTotalValue(1);
            })
            });

            btn2.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    this.ScaleUpDownAnimation(lb2);
                    this.IncreaseTotalValue(5);
                })
            });

            btn3.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    this.ScaleUpDownAnimation(lb3);
                    this.IncreaseTotalValue(10);
                })
            });

            btn4.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    this.ScaleUpDownAnimation(lb4);
                    this.IncreaseTotalValue(50);
                })
            });

            // This tap only animates the frame; the handler changes no state.
            radio2.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    this.ScaleUpDownAnimationRadio(radio2);
                })
            });

        }

        /// <summary>
        /// Adds the quick-button amount to the current entry text, e.g. "10,00" plus 5 gives "15,00". It
        /// relies on Convert.ToDecimal reading the text as it stands under the current culture; the sum is
        /// written with its two decimals, so the mask does not read a bare "10" as cents.
        /// </summary>
        void IncreaseTotalValue(double val)
        {
            // The button amounts arrive as doubles, so they are converted before being added to
            // the decimal parsed from the entry.
            var fgds = Convert.ToDecimal(val);
            entrySendMoneyValue.Text = (Convert.ToDecimal(entrySendMoneyValue.Text) + fgds).ToString("F2");
        }

        void ScaleUpDownAnimation(Label el)
        {
            UIAnimate.LargerTap(el);
        }

        void ScaleUpDownAnimationRadio(Frame el)
        {
            UIAnimate.DefaultTap(el);
        }

        public void Initialize()
        {
            // Keeps the iOS layout inside the safe-area insets.
            On<iOS>().SetUseSafeArea(true);

            Title = AppMsg.SendMoneyTitle;
            lblSendDesc.Text = AppMsg.lblSendDesc;
            lblCurrency.Text = AppMsg.lblCurrency;

            activeIndicator.Text = "Estamos gerando o seu QRCode...";

            // Regular (QR code) gets the localized caption, Offline gets the coupon caption, and every other
            // kind gets the generic proceed caption.
            btnGenerate.Text = TransferType == TransferType.Regular ? AppMsg.generateQrCode : TransferType == TransferType.Offline ? "Gerar Cupom" : "Prosseguir";

            iconCheck1.Source = ImageSource.FromResource("PRIBETRO.App.Images.Buttons.btnCheckIcon.png");
            iconCheck2.Source = ImageSource.FromResource("PRIBETRO.App.Images.Buttons.btnCheckIcon.png");
        }

        async void btnGenerate_Clicked(object sender, EventArgs e)
        {
            // Checked before any branch, so the Offline and DoesntHaveAccountYet routes also need
            // non-blank text.
            if (String.IsNullOrWhiteSpace(entrySendMoneyValue.Text))
            {
                await DisplayAlert(
                    AppMsg.APP0179,
                    AppMsg.ErrorEmptyField,
                    AppMsg.APP_AlertActionTextOkay
                );
                return;
            }

            if (TransferType == TransferType.Offline)
            {
                await Navigation.PushAsync(new CouponPaymentMain());
                return;
            }
            else if (TransferType == TransferType.DoesntHaveAccountYet)
            {
                // Uses the entry's Value property rather than its text. Both dates are today, and
                // Identifier is a new GUID on every click.
                var infos = new MoneyTransferModel
                {
                    Login = LoginProvider.SocialSecurity,
                    Token = LoginProvider.Token,
                    UseIpAddress = IPProvider.IP,
                    PersonGroupId = LoginProvider.CurrentPersonGroupId,
                    Value = entrySendMoneyValue.Value,
                    DueDate = DateTime.Now.Date,
                    PaymentDate = DateTime.Now.Date,
                    Identifier = Guid.NewGuid().ToString(),
                    FromBank = LoginProvider.Bank,
                    FromBankBranch = LoginProvider.BankBranch,
                    FromBankAccount = LoginProvider.BankAccount,
                    FromBankAccountDigit = LoginProvider.BankAccountDigit,
                    Type = FavoredType.Other
                };
                await Navigation.PushAsync(new Authorizations.GenerateToken(this.Favored, infos));
                return;

            }

            // Strips the currency sign and the thousands dots, then turns the decimal comma into a
            // dot, e.g. "R$1.234,56" becomes "1234.56"; that string is what gets sent as value.
            var convertedValue = entrySendMoneyValue.Text.Replace("R$", "").Replace(".", "").Replace(",", ".");

            // The zero check happens only on this server route; the coupon and no-account routes
            // return before reaching it.
            if (Convert.ToDouble(convertedValue) == 0.0)
            {
                await DisplayAlert(
                    AppMsg.APP0179,
                    string.Format(AppMsg.ErrorValueToSend, convertedValue),
                    AppMsg.APP_AlertActionTextOkay
                );
                return;
            }

            // Dims the page and disables the button so the request cannot be sent twice; each exit
            // path below calls enableFront before alerting or navigating.
            this.disableFront();
            var dataSend = JsonConvert.SerializeObject(new
            {
                clientId = LoginProvider.CurrentPersonGroupId,
                value = convertedValue,
                ip = DependencyService.Get<IIPAddress>().GetIpAddress(),
                bank = LoginProvider.Bank,
                bankBranch = LoginProvider.BankBranch,
                bankAccount = LoginProvider.BankAccount,
                bankAccountDigit = LoginProvider.BankAccountDigit
            });
            // The reply carries Success, Message and QrCode, where QrCode is itself a JSON string
            // that is parsed a second time below.
            var result = await RestService.HttpPost("/Payment/GenerateHashTransaction", dataSend, apiVersion: "1");
            var convert = JsonConvert.DeserializeObject<JsonTokenReceived>(result);

            // A server-side failure shows the server's message next to the generic error text.
            if (convert.Success == false)
            {
                this.enableFront();
                await DisplayAlert(
                    AppMsg.APP0179,
                    $"{AppMsg.GenerateQrCodeError} - {convert.Message}",
                    AppMsg.APP_AlertActionTextOkay
                );
                return;
            }

            // The inner JSON has its own Success flag, so the outer call can succeed while QR
            // generation still fails.
            var converted = JsonConvert.DeserializeObject<QrCodeReceived>(convert.QrCode);

            if (converted.Success)
            {
                // Built from the returned hash and the normalized amount string, not from a parsed
                // number.
                var qrCode = new QrCode(converted.HashCode, convertedValue);

                this.enableFront();
                await Navigation.PushAsync(new SendMoneyResume(qrCode));
            }
            else
            {
                this.enableFront();
                await DisplayAlert(
                    AppMsg.APP0179,
                    AppMsg.GenerateQrCodeError,
                    AppMsg.APP_AlertActionTextOkay
                );
            }

        }

        /// <summary>
        /// Shows the overlay and the loading block over the half-transparent content; enableFront
        /// undoes each of these four settings.
        /// </summary>
        protected void disableFront()
        {
            overlayMask.IsVisible = true;
            absLoading.IsVisible = true;
            mainContent.Opacity = 0.4d;
            btnGenerate.IsEnabled = false;
        }

        protected void enableFront()
        {
            overlayMask.IsVisible = false;
            absLoading.IsVisible = false;
            mainContent.Opacity = 1;
            btnGenerate.IsEnabled = true;
        }

        void entrySendMoneyValue_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Only the exact text "0,00" disables the button; empty text enables it, and the blank
            // check in the click handler catches that case.
            if (e.NewTextValue == "0,00")
            {
                btnGenerate.IsEnabled = false;
            }
            else
            {
                btnGenerate.IsEnabled = true;
            }

            // A lone separator resets the total to zero. Text ending in a separator keeps the
            // previous text's value, e.g. typing "12," keeps the value parsed from "12". Any other
            // text is parsed as it stands.
            if (e.NewTextValue == "" || e.NewTextValue == "." || e.NewTextValue == ",")
            {
                _TotalValue = Convert.ToDecimal(0.0);
            }
            else if (e.NewTextValue.EndsWith(".") || e.NewTextValue.EndsWith(","))
            {
                _TotalValue = Convert.ToDecimal(e.OldTextValue);
            }
            else
            {
                _TotalValue = Convert.ToDecimal(e.NewTextValue);
            }
        }
    }
}
