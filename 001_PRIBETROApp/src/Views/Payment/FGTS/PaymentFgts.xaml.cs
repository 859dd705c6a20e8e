using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Payment;
using PRIBETRO.App.Views.Tags;
using Plugin.Media;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ZXing.Net.Mobile.Forms;
using Plugin.Permissions.Abstractions;
using PRIBETRO.App.Helpers;
using PRIBETRO.App.Resources;
using Newtonsoft.Json;
using System.Linq;

namespace PRIBETRO.App.Views.Payment.FGTS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentFgts : ContentPage
    {
        /// <summary>
        /// One builder instance is shared by the submit handler, the four line-field handlers and
        /// both validators.
        /// </summary>
        readonly BarcodeBuilder barcodeBuilder = new BarcodeBuilder();

        private InputPaymentImageModel inputPaymentImageModel;
        private string barcode;
        /// <summary>
        /// Running concatenation of the digits typed into the line fields. Field 1 leaves it at 11
        /// characters, and fields 2, 3 and 4 append only when it has reached 11, 22 and 33
        /// characters.
        /// </summary>
        private string digitableLineCompleted = string.Empty;
        private List<string> tags = new List<string>();
        /// <summary>
        /// Set back to false by inicialize, so a constructed or resumed page removes the page
        /// beneath it again the next time it appears.
        /// </summary>
        private bool scanIsRemoved;

        protected override void OnAppearing()
        {
            // The removal runs only once per initialization. Later appearances, such as returning
            // from Tags or the image picker, must not remove another page.
            if (!scanIsRemoved)
            {
                // Drops the page just below this one from the stack, so back navigation skips it.
                // The stack must hold at least two pages here, or the index goes negative.
                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                scanIsRemoved = true;
            }

            base.OnAppearing();
        }

        public PaymentFgts(BarcodeInfos barcodeInfo = null)
        {
            InitializeComponent();
            inicialize(barcodeInfo);
            Subscribe();
        }

        /// <summary>
        /// Rebuilds the view and clears the selected tags and attached images, so a resumed page
        /// starts empty.
        /// </summary>
        public void OnResume(BarcodeInfos barcodeInfo = null)
        {
            InitializeComponent();
            inicialize(barcodeInfo);
            tags = new List<string>();
            inputPaymentImageModel = new InputPaymentImageModel();
            this.Parent = null;
        }

        /// <summary>
        /// Resets labels, the payment date and the barcode. It also registers tap handlers on the
        /// tags box and the add icon, which open the tag picker with the current selection.
        /// </summary>
        public void inicialize(BarcodeInfos barcodeInfo)
        {
            scanIsRemoved = false;
            Title = AppMsg.APP0314;

            lblpageSubtitle.Text = AppMsg.APP0347;
            lblInfosPayment.Text = AppMsg.APP0034;
            lblFgtsIdentifier.Text = AppMsg.APP0311;
            lblContributorTaxNumber.Text = AppMsg.APP0340;
            lblCodeRevenue.Text = AppMsg.APP0017;
            lblDigitableLine.Text = AppMsg.APP0137;
            lblPaymentDate.Text = AppMsg.APP0183;
            lblSocialConnectivityCode.Text = AppMsg.APP0316;
            lblSocialConnectivityDigit.Text = AppMsg.APP0317;
            lblPrincipalValue.Text = AppMsg.APP0318;
            lblInfos.Text = AppMsg.APP0025;
            lblDescription.Text = AppMsg.APP0059;
            lblTag.Text = AppMsg.APP0109;
            btnImages.Text = AppMsg.APP0113;
            btnToPay.Text = AppMsg.APP0032;

            imgAdd.Source = ImageSource.FromResource("PRIBETRO.App.Images.Index.billsToReceive.png");
            barcode = string.Empty;
            dtPaymentDate.Date = DateTime.Now;

            // Images picked before a reinitialization are kept unless the caller clears them
            // first, as OnResume does afterwards.
            if (inputPaymentImageModel == null)
            {
                inputPaymentImageModel = new InputPaymentImageModel();
            }

            boxTags.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new Tags.Tags(this, tags));
                })
            });

            imgAdd.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new Tags.Tags(this, tags));
                })
            });
        }

        private async void showMessageErrorInNumberStructure()
        {
            // Yes clears the taxpayer number and refocuses it. No only re-enables the page.
            var action = await App.Current.MainPage.DisplayAlert("", AppMsg.MSG0129, AppMsg.YES, AppMsg.NO);
            if (action)
            {
                txtContributorTaxNumber.Text = string.Empty;
                txtContributorTaxNumber.Focus();
            }
            else
            {
                this.IsEnabled = true;
            }
        }

        private async void btnImages_Clicked(object sender, EventArgs e)
        {
            var action = await DisplayActionSheet(AppMsg.PAYMENTACTION,
                AppMsg.CANCEL,
                null,
                AppMsg.PHOTOS,
                AppMsg.CAMERA
                );

            // Permission API handle, used only in the camera branch.
            var status = Plugin.Permissions.CrossPermissions.Current;
            if (action == AppMsg.PHOTOS)
            {
                // Hides the back button before the modal opens. The same pair of calls comes
                // before every push from this page.
                NavigationPage.SetBackButtonTitle(this, string.Empty);
                NavigationPage.SetHasBackButton(this, false);
                var sca = new SelectCameraAndAlbum(EnumConfigTypePayment.FGTS)
                {
                    inputPaymentImage = inputPaymentImageModel
                };
                await Navigation.PushModalAsync(sca);
            }
            else if (action == AppMsg.CAMERA)
            {
                if (CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported)
                {
                    // If the camera permission is not granted, it is requested, and the scanner
                    // page is pushed either way.
                    var cameraStatus = await status.CheckPermissionStatusAsync(Permission.Camera);
                    if (cameraStatus != PermissionStatus.Granted)
                    {
                        await status.RequestPermissionsAsync(new[] { Permission.Camera });
                    }

                    NavigationPage.SetBackButtonTitle(this, string.Empty);
                    NavigationPage.SetHasBackButton(this, false);
                    var navigationPage = new NavigationPage(new CameraToBarCode(EnumConfigTypePayment.FGTS))
                    {
                        BarTextColor = Color.White,
                        BarBackgroundColor = ColorsEnum.MelroVoOrange.ToFormsColor()
                    };
                    await App.Current.MainPage.Navigation.PushModalAsync(navigationPage);
                }
                else
                {
                    await App.Current.MainPage.DisplayAlert("Sem câmera", "Nenhuma câmera disponível.", "OK");
                }
            }
        }

        private async void btnToPay_Clicked(object sender, EventArgs e)
        {
            // The same dictionary is checked below and then handed to the confirmation screen,
            // possibly with CodeRevenue rewritten.
            var dadosPagar = DadosPagar();

            var decodedBarcode = BarcodeBuilder.Decode(barcodeBuilder.Build(dadosPagar).BarcodeFormated, false);
            // Decoded barcode shape: 3 or 4 zeros, one digit 1–9, one of E, Q or T, then 10
            // digits, 8 digits, one character from the set 0/2/4, 3 digits and 8 digits.
            var patternFgts = "^([0]{3,4})([1-9]{1})([EQT]{1})([0-9]{10})([0-9]{8})([0204]{1})([0-9]{3})([0-9]{8})$";
            // The line must start with "82", then 6 or 9, then "6". An optional separator may
            // follow, then three groups of four digits each followed by a space, three digits and
            // a space, and a final digit.
            var patternLinhaDigitavelFgts = @"^82([69]{1})6[0127,45]{1}([\d]{1})[\-| ]?([0-9]{4} ){3}([0-9]{3} )[0-9]{1}$";

            if (Regex.IsMatch(decodedBarcode.BarcodeFormated, patternFgts)
                && Regex.IsMatch(Convert.ToString(dadosPagar["DigitableLine"]), patternLinhaDigitavelFgts))
            {
                // Characters at index 2–3 are read as a two-digit number and compared with the
                // four-digit current year. Substring(4, 6) needs the revenue code to be at least
                // 10 characters long.
                var date = txtCodeRevenue.Text.Substring(2, 2);
                var sixLastDigits = txtCodeRevenue.Text.Substring(4, 6);

                if (Convert.ToInt32(date) > DateTime.Now.Year)
                {
                    // The prompt offers a revenue code built from "78" and the six digits at index
                    // 4–9. Yes sends the rewritten code to the confirmation screen, and No
                    // re-enables the page without navigating.
                    var action = await App.Current.MainPage.DisplayAlert("", String.Format(AppMsg.MSG0126, $"78{sixLastDigits}"), AppMsg.YES, AppMsg.NO);
                    if (action)
                    {
                        NavigationPage.SetBackButtonTitle(this, string.Empty);
                        NavigationPage.SetHasBackButton(this, false);

                        dadosPagar["CodeRevenue"] = $"78{sixLastDigits}";
                        await Navigation.PushAsync(new FgtsConferencia(new List<Dictionary<string, object>> { dadosPagar }));
                        return;
                    }

                    else if (!action)
                    {
                        this.IsEnabled = true;
                        return;
                    }
                }

                // Reached when both patterns match and the two-digit value is not greater than the
                // year. The dictionary goes through unchanged.
                NavigationPage.SetBackButtonTitle(this, string.Empty);
                NavigationPage.SetHasBackButton(this, false);
                await Navigation.PushAsync(new FgtsConferencia(new List<Dictionary<string, object>> { dadosPagar }));
            }
            else
            {
                await DisplayAlert("", AppMsg.INVALIDBARCODE, AppMsg.OK);
                // Both pattern checks must pass. Otherwise the user sees the invalid-barcode alert
                // and the page is re-enabled for editing.
                this.IsEnabled = true;
            }
        }

        private void Subscribe()
        {
            // The image picker posts its result here. A null result keeps the images already
            // attached.
            MessagingCenter.Subscribe(this, "PaymentFgtsImage", (ContentPage sender, InputPaymentImageModel item) =>
            {
                if (item != null)
                {
                    inputPaymentImageModel = item;
                }
            });

            // Replaces the tag list and redraws the chips from scratch, so repeated messages never
            // duplicate them.
            MessagingCenter.Subscribe<PaymentFgts, List<string>>(this, "PaymentFgtsTags", (sender, item) =>
            {
                if (item != null)
                {
                    stkTagsSelect.Children.Clear();
                    tags = item;
                    foreach (var tag in tags)
                    {
                        var tagLabel = new TagLabel
                        {
                            Tag = tag
                        };
                        stkTagsSelect.Children.Add(tagLabel);
                    }
                }
            });
        }

        private void txtContributorTaxNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            ContributorTaxNumberMask(sender, e);
        }

        private void txtCodeRevenue_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Setting Text below raises this event again. The second time the new and old values
            // are equal, which stops the recursion.
            if (e.NewTextValue != e.OldTextValue)
            {
                var txt = (Entry)sender;
                // Keeps digits only, capped at four. For example, "12a345" becomes "1234".
                var str = Regex.Replace(e.NewTextValue, "[^\\d]", "");

                if (str.Length > 4)
                    str = str.Remove(4);

                txt.Text = str;
            }
        }

        /// <summary>
        /// Moves focus along the form in fixed order when an entry is completed. The taxpayer
        /// number and the line fields are not part of this chain.
        /// </summary>
        private void value_Completed(object sender, EventArgs e)
        {
            if (sender == txtFgtsIdentifier)
            {
                txtCodeRevenue.Focus();
            }
            else if (sender == txtCodeRevenue)
            {
                dtPaymentDate.Focus();
            }
            else if (sender == dtPaymentDate)
            {
                txtSocialConnectivityCode.Focus();
            }
            else if (sender == txtSocialConnectivityCode)
            {
                txtSocialConnectivityDigit.Focus();
            }
            else if (sender == txtSocialConnectivityDigit)
            {
                txtPrincipalValue.Focus();
            }
            else if (sender == txtPrincipalValue)
            {
                txtDescription.Focus();
            }
        }

        /// <summary>
        /// Keeps digits only, capped at 14, and inserts a separator before the 1-based digit
        /// positions below. Twelve digits or fewer use the first layout, and 13 or 14 digits use
        /// the second. Setting Text re-enters this method, and the equality check at the top ends
        /// that.
        /// </summary>
        void ContributorTaxNumberMask(object sender, EventArgs e)
        {
            var changed = e as TextChangedEventArgs;
            if (changed.NewTextValue != changed.OldTextValue)
            {
                var txt = (Entry)sender;
                var str = Regex.Replace(changed.NewTextValue, "[^\\d]", "");

                if (str.Length > 14)
                    str = str.Remove(14);

                var newStr = string.Empty;
                // Examples: "12345678901" becomes "12.345.67890/1", and "12345678000190" becomes
                // "12.345.678/0001-90".
                var isCNPJ = str.Length > 12;

                var posCaracter = 1;
                foreach (var caracter in str)
                {
                    if (posCaracter == 3 || posCaracter == 6)
                    {
                        newStr += ".";
                    }
                    else if ((!isCNPJ && posCaracter == 11) || (isCNPJ && posCaracter == 9))
                    {
                        newStr += "/";
                    }
                    else if (isCNPJ && posCaracter == 13)
                    {
                        newStr += "-";
                    }

                    newStr += caracter.ToString();
                    posCaracter++;
                }

                txt.Text = newStr;
            }
        }

        private void txtSocialConnectivityDigit_TextChanged(object sender, TextChangedEventArgs e)
        {
            Utils.EntryOnlyNumbers(ref sender, e);
        }

        private void txtSocialConnectivityCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            Utils.EntryOnlyNumbers(ref sender, e);
        }

        /// <summary>
        /// Dots and spaces are ignored, and the buffer is overwritten on every change, deletions
        /// included.
        /// </summary>
        private async void txtLinhaDigitavel_TextChanged1(object sender, TextChangedEventArgs e)
        {
            var text = e.NewTextValue.Replace(".", "").Replace(" ", "");
            var length = text.Length;
            digitableLineCompleted = text;

            //CASO O USUÁRIO ESTEJA APAGANDO OS CARACTERES
            if (e.OldTextValue?.Length > text.Length)
            {
                return;
            }

            if (length == 11)
            {
                // A trailing space is appended before validation. IsDigitableLine takes the string
                // by ref and may rewrite it.
                var linhaDigitavel = $"{text} ";
                if (PRIBETRO.App.Code.Utils.IsDigitableLine(ref linhaDigitavel, out string mensage) && await ValidateBoletoBancario(linhaDigitavel))
                {
                    var line = new Line("79", linhaDigitavel);
                    // The taken slices require the validated line to be at least 47 characters
                    // long: the first 4 characters plus 15 from index 32.
                    var campoLivre = linhaDigitavel.Substring(0, 4) + linhaDigitavel.Substring(32, 15);
                    digitableLineCompleted = barcodeBuilder.Build(new Barcode(new AddConvenio(donanNF.Select, convenio: line), campoLivre)).Digitable;
                    txtCodeRevenue.Text = linhaDigitavel;
                    // Shows the first 11 digits with a dot after the fifth. For example,
                    // "12345678901" becomes "12345.678901".
                    txtLinhaDigitavel1.Text = digitableLineCompleted.Substring(0, 11).Insert(5, ".");
                    return;
                }
                else
                {
                    await App.Current.MainPage.DisplayAlert("", mensage, AppMsg.OK);
                    txtLinhaDigitavel1.Text = string.Empty;
                    txtLinhaDigitavel1.Focus();
                    return;
                }
            }

            if (length == 12)
            {
                // At 12 digits the field is treated as complete and becomes both the barcode and
                // the buffer.
                if (PRIBETRO.App.Code.Utils.IsDigitableLine(ref text, out string mensage))
                {
                    barcode = digitableLineCompleted = text;
                    return;
                }
                else
                {
                    txtLinhaDigitavel1.Text = string.Empty;
                    await App.Current.MainPage.DisplayAlert("", mensage, AppMsg.OK);
                    txtLinhaDigitavel1.Focus();
                    return;
                }
            }
        }

        private async void txtLinhaDigitavel_TextChanged2(object sender, TextChangedEventArgs e)
        {
            var text = e.NewTextValue.Replace(".", "").Replace(" ", "");
            var length = text.Length;

            //CASO O USUÁRIO ESTEJA APAGANDO OS CARACTERES
            if (e.OldTextValue?.Length > text.Length)
            {
                return;
            }

            // Acts only when field 1 left exactly 11 characters and this field holds 10, making 21
            // in the buffer.
            if (digitableLineCompleted.Length == 11 && length == 10)
            {
                digitableLineCompleted += text;
                barcode = digitableLineCompleted;

                var linhaDigitavel = BarcodeBuilder.Decode(barcodeBuilder.Build(digitableLineCompleted
                    , new Line("79", digitableLineCompleted)).BarcodeFormated).Digitable;

                if (PRIBETRO.App.Code.Utils.IsDigitableLine(ref linhaDigitavel, out string mensage) && await ValidateBoletoBancario(linhaDigitavel))
                {
                    var line = new Line("79", linhaDigitavel);
                    var campoLivre = linhaDigitavel.Substring(0, 4) + linhaDigitavel.Substring(32, 15);

                    digitableLineCompleted = barcodeBuilder.Build(new Barcode(new AddConvenio(donanNF.Select, convenio: line), campoLivre)).Digitable;
                    txtCodeRevenue.Text = digitableLineCompleted;
                    // Shows characters 11–21 of the rebuilt line with a dot after the fifth.
                    txtLinhaDigitavel2.Text = digitableLineCompleted.Substring(11, 11).Insert(5, ".");
                    return;
                }
                else
                {
                    await App.Current.MainPage.DisplayAlert("", mensage, AppMsg.OK);
                    // On failure all earlier fields and the buffer are cleared, so entry restarts
                    // at field 1.
                    txtLinhaDigitavel1.Text = string.Empty;
                    txtLinhaDigitavel2.Text = string.Empty;
                    txtCodeRevenue.Text = string.Empty;

                    digitableLineCompleted = string.Empty;
                    txtLinhaDigitavel1.Focus();
                    return;
                }
            }
        }

        private async void txtLinhaDigitavel_TextChanged3(object sender, TextChangedEventArgs e)
        {
            var text = e.NewTextValue.Replace(".", "").Replace(" ", "");
            var length = text.Length;

            //CASO O USUÁRIO ESTEJA APAGANDO OS CARACTERES
            if (e.OldTextValue?.Length > text.Length)
            {
                return;
            }

            // Requires 22 characters already buffered plus 10 here.
            if (digitableLineCompleted.Length == 22 && length == 10)
            {
                digitableLineCompleted += text;
                barcode = digitableLineCompleted;

                var linhaDigitavel = BarcodeBuilder.Decode(barcodeBuilder.Build(digitableLineCompleted
                    , new Line("79", digitableLineCompleted)).BarcodeFormated).Digitable;

                if (PRIBETRO.App.Code.Utils.IsDigitableLine(ref linhaDigitavel, out string mensage) && await ValidateBoletoBancario(linhaDigitavel))
                {
                    var line = new Line("79", linhaDigitavel);
                    var campoLivre = linhaDigitavel.Substring(0, 4) + linhaDigitavel.Substring(32, 15);

                    digitableLineCompleted = barcodeBuilder.Build(new Barcode(new AddConvenio(donanNF.Select, convenio: line), campoLivre)).Digitable;
                    txtCodeRevenue.Text = digitableLineCompleted;
                    txtLinhaDigitavel3.Text = digitableLineCompleted.Substring(22, 11).Insert(5, ".");
                    return;
                }
                else
                {
                    await App.Current.MainPage.DisplayAlert("", mensage, AppMsg.OK);
                    txtLinhaDigitavel1.Text = string.Empty;
                    txtLinhaDigitavel2.Text = string.Empty;
                    txtLinhaDigitavel3.Text = string.Empty;
                    txtCodeRevenue.Text = string.Empty;

                    digitableLineCompleted = string.Empty;
                    txtLinhaDigitavel1.Focus();
                    return;
                }
            }
        }

        /// <summary>
        /// Unlike the other fields, this one has no deletion guard. It acts only when 33 characters
        /// are buffered and this field holds 10.
        /// </summary>
        private async void txtLinhaDigitavel_TextChanged4(object sender, TextChangedEventArgs e)
        {
            var text = e.NewTextValue.Replace(".", "").Replace(" ", "");
            var length = text.Length;

            if (digitableLineCompleted.Length == 33 && length == 10)
            {
                digitableLineCompleted += text;
                barcode = digitableLineCompleted;

                var linhaDigitavel = barcodeBuilder.Build(new Barcode(new AddConvenio(donanNF.Select, convenio: null, sn: "U", ne: "t"), digitableLineCompleted)).Digitable;
                if (PRIBETRO.App.Code.Utils.IsDigitableLine(ref linhaDigitavel, out string mensage))
                {
                    var campoLivre = BarcodeBuilder.Decode(digitableLineCompleted).GetInterpreterCode("8031").Code;
                    var barcodeTranslator = barcodeBuilder.Build(digitableLineCompleted, new CampoLivre(campoLivre)).Digitable;

                    // A false result means the validator has already pushed the confirmation
                    // screen.
                    if (!await ValidadeBoletoConcessionaria(barcodeTranslator))
                    {
                        NavigationPage.SetBackButtonTitle(this, string.Empty);
                        NavigationPage.SetHasBackButton(this, false);

                        await Navigation.PushAsync(new FgtsConferencia(BoletoInfos.GetBoletoInfo(digitableLineCompleted)));
                        return;
                    }
                    else
                    {
                        await App.Current.MainPage.DisplayAlert("", mensage, AppMsg.OK);

                        txtLinhaDigitavel1.Text = string.Empty;
                        txtLinhaDigitavel2.Text = string.Empty;
                        txtLinhaDigitavel3.Text = string.Empty;
                        txtLinhaDigitavel4.Text = string.Empty;
                        txtCodeRevenue.Text = string.Empty;

                        digitableLineCompleted = string.Empty;
                        txtLinhaDigitavel1.Focus();
                        return;
                    }
                }
                else
                {
                    await App.Current.MainPage.DisplayAlert("", mensage, AppMsg.OK);

                    txtLinhaDigitavel1.Text = string.Empty;
                    txtLinhaDigitavel2.Text = string.Empty;
                    txtLinhaDigitavel3.Text = string.Empty;
                    txtLinhaDigitavel4.Text = string.Empty;
                    txtCodeRevenue.Text = string.Empty;

                    digitableLineCompleted = string.Empty;
                    txtLinhaDigitavel1.Focus();
                    return;
                }
            }
        }

        /// <summary>
        /// Returns false when the convenio lookup finds data, after pushing the confirmation
        /// screen. Returns true when the rebuilt line differs from the input or the lookup returns
        /// null.
        /// </summary>
        private async Task<bool> ValidateBoletoBancario(string digitableine)
        {
            var loberBarcodeInfos = new LoberBarcodeInfos();
            var barcodeTranslator = barcodeBuilder.Build(new Barcode(new AddConvenio(donanNF.Select, convenio: new Line("79", digitableine), sn: "U", ne: "t"))).Digitable;

            // The line rebuilt from the input must equal the input once dots and spaces are
            // ignored. Otherwise the server is never called.
            if (barcodeTranslator.Replace(".", "") == digitableine.Replace(".", "").Replace(" ", ""))
            {
                // The overlay covers the awaited lookup, which is keyed by the first four
                // characters, the full line and the user's identifier.
                LoadingOverlay(true);
                loberBarcodeInfos = await BarcodeBusiness.VerifyConvenioAsync(
                    digitableine.Substring(0, 4),
                    digitableine,
                    SettingsAccounts.getUserGuid
                );
                LoadingOverlay(false);

                if (loberBarcodeInfos != null)
                {
                    NavigationPage.SetBackButtonTitle(this, string.Empty);
                    NavigationPage.SetHasBackButton(this, false);

                    await Navigation.PushAsync(new FgtsConferencia(BoletoInfos.GetBoletoInfo(digitableine)));
                    return false;
                }
                else
                {
                    LoadingOverlay(false);
                    return true;
                }
            }

            return true;
        }

        private async Task<bool> ValidadeBoletoConcessionaria(string digitableLine)
        {
            var loberBarcodeInfos = new LoberBarcodeInfos();
            var barcodeTranslator = barcodeBuilder.Build(digitableLine, new Line("82")).Digitable;

            // Only dots are stripped from the rebuilt line, so the input must already contain no
            // dots or spaces to match.
            if (barcodeTranslator.Replace(".", "") == digitableLine)
            {
                LoadingOverlay(true);
                loberBarcodeInfos = await BarcodeBusiness.VerifyConvenioAsync(
                    digitableLine.Substring(0, 4),
                    digitableLine,
                    SettingsAccounts.getUserGuid
                );
                LoadingOverlay(false);

                if (loberBarcodeInfos != null)
                {
                    NavigationPage.SetBackButtonTitle(this, string.Empty);
                    NavigationPage.SetHasBackButton(this, false);

                    await Navigation.PushAsync(new FgtsConferencia(BoletoInfos.GetBoletoInfo(digitableLine)));
                    return false;
                }
                else
                {
                    LoadingOverlay(false);
                    return true;
                }
            }

            return true;
        }
    }
}
