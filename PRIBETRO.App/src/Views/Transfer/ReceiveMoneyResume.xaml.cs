/*
 * Shows a summary page for receiving a money transfer from a scanned QR code and submits the
 * authorization. The constructor fills the labels from the QR data, formats the owner's tax number
 * with the masking helper and starts the slide-down animations. Tapping the primary button locks
 * the UI with DisableFront and posts a JSON request. The request combines the QR transaction hash,
 * the hash passed to the constructor and the logged-in account data. The page then unlocks with
 * EnableFront and, depending on the response, replaces the main page, returns to the previous page
 * or stays open with an alert.
 */
using System;
using System.Text.RegularExpressions;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.BillsToReceive.JSON;
using PRIBETRO.App.Models.QrCode;
using PRIBETRO.App.Natives;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Transfer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiveMoneyResume
    {
        /// <summary>
        /// Both values are kept from the constructor so the click handler can build the request
        /// later; _hash is sent as HashPassword.
        /// </summary>
        private QrCodeReaded _qrCodeReaded;
        private string _hash;

        /// <summary>
        /// Keeps only the digits, at most 14 of them, and inserts separators before certain digit
        /// positions. With more than 11 digits, dots go before the 3rd and 6th digits, a slash
        /// before the 9th and a dash before the 13th, so 12345678901234 becomes 12.345.678/9012-34.
        /// Otherwise, dots go before the 4th and 7th digits and a dash before the 10th, so
        /// 12345678901 becomes 123.456.789-01.
        /// </summary>
        public string TaxNumberAndSocialSecurityMaskedString(string val)
        {
            var cleanValues = Regex.Replace(val, @"[^\d]", "");
            if (cleanValues.Length > 14)
            {
                cleanValues = cleanValues.Remove(14);
            }

            var resultValue = string.Empty;
            // Inputs of 12 or 13 digits also take the longer pattern, so 123456789012 becomes
            // 12.345.678/9012; shorter inputs get only the separators they reach.
            var legalPerson = cleanValues.Length > 11;
            // count is the 1-based position of the digit about to be appended, so each separator
            // lands before that digit.
            var count = 1;

            foreach (var c in cleanValues)
            {
                if ((legalPerson && count == 3)
                    || (legalPerson && count == 6))
                {
                    resultValue = resultValue + ".";
                }
                else if ((!legalPerson && count == 4)
                         || (!legalPerson && count == 7))
                {
                    resultValue = resultValue + ".";
                }
                else if (legalPerson && count == 9)
                {
                    resultValue = resultValue + "/";
                }
                else if ((legalPerson && count == 13)
                         || (!legalPerson && count == 10))
                {
                    resultValue = resultValue + "-";
                }

                resultValue = resultValue + c;
                count++;
            }

            return resultValue;
        }

        public ReceiveMoneyResume(QrCodeReaded qrCodeReaded, string hash)
        {
            InitializeComponent();
            
            Initialize();

            _qrCodeReaded = qrCodeReaded;
            _hash = hash;

            Title = AppMsg.APP0376;
            
            btnPrimary.Text = AppMsg.APP0362;
            
            Anima02.Text = AppMsg.APP0363;
            lblTransferName.Text = qrCodeReaded.OwnerName;
            lblTaxNumber.Text = TaxNumberAndSocialSecurityMaskedString(qrCodeReaded.OwnerTaxNumber);
            lblTransferValue.Text = qrCodeReaded.TransactionValue.ToString();
            activeIndicator.Text = AppMsg.APP0364;
            
            img1.Source = ImageSource.FromResource("PRIBETRO.App.Images.Transfer.qrcode.png");
            img2.Source = ImageSource.FromResource("PRIBETRO.App.Images.Misc.iconCheckCircleSuccess.png");
            
            // Show animations
            Code.UIAnimate.SlideDown(Anima02, -50, 100);
            Code.UIAnimate.SlideDown(Anima03, -50, 200);
            Code.UIAnimate.SlideDown(Anima04, -50, 300);
        }

        public void Initialize()
        {
            // Makes the page lay out its content inside the iOS safe area.
            On<iOS>().SetUseSafeArea(true);
        }

        private async void btnPrimary_Clicked(object sender, EventArgs e)
        {
            // Blocks further taps and shows the loading overlay while the request is in flight.
            DisableFront();

            //Convert request data to JSON
            var obj = new
            {
                Hash = _qrCodeReaded.HashTransactionId,
                ReceiptPersonGroupId = LoginProvider.CurrentPersonGroupId,
                HashPassword = _hash,
                IpAddress = DependencyService.Get<IIPAddress>().GetIpAddress(),
                Bank = LoginProvider.Bank,
                BankBranch = LoginProvider.BankBranch,
                BankAccount = LoginProvider.BankAccount,
                BankAccountDigit = LoginProvider.BankAccountDigit
            };
            var jsonRequestData = JsonConvert.SerializeObject(obj);
                            
            //Send /JSON/ to API
            JsonTokenValidated dados = null;
            // Any failure in the post or in deserialization leaves dados null, which is reported
            // as no server response rather than as a rejected transfer.
            try
            {
                string jsonRtn = await RestService.HttpPost("/Payment/AuthorizeHashTransactionMoneyTransfer",
                    jsonRequestData, "1");

                dados = JsonConvert.DeserializeObject<JsonTokenValidated>(jsonRtn);
            }
            catch (Exception)
            {
                dados = null;
            }
            if (dados != null)
            {
                if (dados.Success)
                {
                    // The loading state is cleared before TransferMain replaces the main page, and
                    // then the server's message is shown as a toast.
                    EnableFront();

                    NavigationService.SetMainPage<TransferMain>();

                    DependencyService.Get<IToastMessage>().MakeMessage(dados.Message);
                }
                else
                {
                    EnableFront();

                    await DisplayAlert(AppMsg.APP0179, AppMsg.MoneyTransferError, AppMsg.APP_AlertActionTextOkay);
                    // After a rejected transfer, the user is sent back to the previous page.
                    await Navigation.PopAsync();
                }
            }
            else
            {
                EnableFront();

                // In this case the summary page stays open after the alert.
                await DisplayAlert(AppMsg.TransactionFinished,
                    "Não foi possível receber uma resposta do servidor. Por favor, tente novamente mais tarde.",
                    AppMsg.APP_AlertActionTextOkay);
            }
        }
        
        /// <summary>
        /// Disables the button, shows the overlay mask and loading indicator, and dims the main
        /// content to 40% opacity.
        /// </summary>
        public void DisableFront()
        {
            btnPrimary.IsEnabled = false;
            overlayMask.IsVisible = true;
            absLoading.IsVisible = true;
            mainContent.Opacity = 0.4;
        }

        /// <summary>
        /// Reverses the overlay, loading indicator and opacity changes made by DisableFront.
        /// </summary>
        public void EnableFront()
        {
            overlayMask.IsVisible = false;
            absLoading.IsVisible = false;
            mainContent.Opacity = 1;
        }
    }
}
