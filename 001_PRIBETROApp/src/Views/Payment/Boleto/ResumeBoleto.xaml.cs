using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Media.Abstractions;
using Plugin.Media;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using PRIBETRO.App.Code;
using PRIBETRO.App.Resources;
using ZXing.Net.Mobile.Forms;
using PRIBETRO.App.Models.Payment;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net;

namespace PRIBETRO.App.Views.Payment.Boleto
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResumeBoleto : ContentPage
    {
        /// <summary>
        /// This holds the scanned slip. The lookups write the bank name and agreement id back into
        /// it.
        /// </summary>
        private Code.BarcodeInfos BarcodeInfos;
        List<string> tags = new List<string>();
        private InputPaymentImageModel inputPaymentImageModel;
        bool scanIsRemoved;
        DateTime? ExpectedPaymentDate;
        bool isInCallTags = false;
        bool isInCall = false;

        public ResumeBoleto(Code.BarcodeInfos barcodeInfos)
        {
            InitializeComponent();
            animationPageSubtitle();
            ItensResource();

            txtAmountToBePaid.Text = "0";
            txtFineValue.Text = "0";
            txtInterestValue.Text = "0";
            txtDiscountValue.Text = "0";
            txtMaxPaymentValue.Text = "0";
            txtMinPaymentValue.Text = "0";
            txtNominalValue.Text = "0";

            BarcodeInfos = barcodeInfos;

            // The line's length selects the slip type. 47 digits means a bank slip looked up by
            // bank code, and 48 digits means a utility slip looked up by dealership. Other lengths
            // leave only the zeroed fields.
            if (barcodeInfos.DigitableLine.Length == 47)
            {
                // When every digit from index 33 onward is zero, the slip carries no due date, so
                // today is filled in and the date field is opened for editing.
                if (Convert.ToInt64(barcodeInfos.DigitableLine.Substring(33)) == 0)
                {
                    barcodeInfos.DueDate = DateTime.Now;
                    txtDueDate.IsEnabled = true;
                }

                // GetBank and SetInfosDealership are async void and are not awaited. Fields are
                // filled once their lookups return, after the constructor has finished.
                GetBank();
            }
            else if (barcodeInfos.DigitableLine.Length == 48)
            {
                SetInfosDealership();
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

            Subscribe();
        }

        void ItensResource()
        {
            this.Title = AppMsg.APP0107;
            this.lblTotalValueTitle.Text = AppMsg.APP0053;
            this.lblpageSubtitle.Text = AppMsg.APP0027;
            this.lblLoading.Text = AppMsg.APP0026;
            this.lblAmountToBePaid.Text = AppMsg.APP0029;
            this.lblDiscountValue.Text = AppMsg.APP0030;
            this.lblFineValue.Text = AppMsg.APP0019;
            this.lblDueDate.Text = AppMsg.APP0022;
            this.lblPaymentDate.Text = AppMsg.APP0183;
            this.btnConfirmPayment.Text = AppMsg.APP0028;
            this.btnImages.Text = AppMsg.APP0113;
            this.lblDigitable.Text = AppMsg.APP0137;
            this.lblBank.Text = AppMsg.APP0077;
            this.lblConcessionaire.Text = AppMsg.APP0140;
            this.lblTag.Text = AppMsg.APP0109;
            this.lblInfos.Text = AppMsg.APP0219.ToUpper();
            this.lblMoreInfos.Text = AppMsg.APP0220.ToUpper();
            this.lblInterestValue.Text = AppMsg.APP0745;
            this.lblMaxPaymentValue.Text = AppMsg.APP0746;
            this.lblMinPaymentValue.Text = AppMsg.APP0747;
            this.lblNominalValue.Text = AppMsg.APP0810;
            this.lblIdentification.Text = AppMsg.APP0261.ToUpper();
            this.lblBeneficiaryTaxNumber.Text = AppMsg.APP0257;
            this.lblPayerTaxNumber.Text = AppMsg.APP0258;
            this.lblBeneficiaryName.Text = AppMsg.APP0259;
            this.lblPayerName.Text = AppMsg.APP0260;
            this.imgAdd.Source = ImageSource.FromResource("PRIBETRO.App.Images.Index.billsToReceive.png");

            // The model is created only once, so data set by the image page survives repeated
            // calls.
            if (inputPaymentImageModel == null)
            {
                inputPaymentImageModel = new InputPaymentImageModel();
            }

            scanIsRemoved = false;
        }

        /// <summary>
        /// This repeats the constructor's setup for a fresh slip but does not subscribe to messages
        /// again, which avoids duplicate handlers. Tags and image data from the previous slip are
        /// discarded at the end.
        /// </summary>
        public void OnResume(Code.BarcodeInfos barcodeInfos)
        {
            InitializeComponent();
            animationPageSubtitle();
            ItensResource();

            txtFineValue.Text = "0";
            txtDiscountValue.Text = "0";
            txtAmountToBePaid.Text = "0";
            txtNominalValue.Text = "0";

            BarcodeInfos = barcodeInfos;

            if (barcodeInfos.DigitableLine.Length == 47)
            {
                if (Convert.ToInt64(barcodeInfos.DigitableLine.Substring(33)) == 0)
                {
                    barcodeInfos.DueDate = DateTime.Now;
                    lblDueDate.Text = "Sugestão de data de vencimento";
                    txtDueDate.IsEnabled = true;
                }

                GetBank();
            }
            else if (barcodeInfos.DigitableLine.Length == 48)
            {
                SetInfosDealership();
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

            tags = new List<string>();
            inputPaymentImageModel = new InputPaymentImageModel();
        }

        protected override void OnAppearing()
        {
            NavigationPage.SetHasNavigationBar(this, true);
            App.MasterDetailPage.IsGestureEnabled = true;
            App.MasterDetailPage.IsEnabled = true;
            // This is cleared whenever the page reappears, such as after returning from Tags
            // without a reply.
            isInCallTags = false;
            if (!scanIsRemoved)
            {
                // The page directly beneath this one is removed only on the first appearance, so
                // Back skips the previous page. This needs at least two pages on the stack, and
                // the flag keeps later appearances (such as returning from Tags or ImagePayment)
                // from removing a second page.
                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                scanIsRemoved = true;
            }

            base.OnAppearing();
        }

        void DisabledContent()
        {
            MainContent.Opacity = 0.2;
            absLoading.IsVisible = true;
            overlayMask.IsVisible = true;
        }

        void EnableContent()
        {
            MainContent.Opacity = 1;
            absLoading.IsVisible = false;
            overlayMask.IsVisible = false;
        }

        async void animationPageSubtitle()
        {
            await pageSubtitle.FadeTo(1, 200, Easing.Linear);
        }

        private void Subscribe()
        {
            // The image page sends back the edited model under this key. A null payload keeps the
            // current model.
            MessagingCenter.Subscribe<ContentPage, InputPaymentImageModel>(this, "ResumeBoletoImage", (sender, item) => {
                if (item != null)
                {
                    inputPaymentImageModel = item;
                }
            });

            // The Tags page replies under this key. The chips are redrawn from the received list,
            // and that list replaces the current one.
            MessagingCenter.Subscribe<ResumeBoleto, List<string>>(this, "PaymentBoletoTags", (sender, item) => {
                isInCallTags = false;
                if (item != null)
                {
                    stkTagsSelect.Children.Clear();
                    tags = item;
                    foreach (var s in tags)
                    {
                        TagLabel lbl = new TagLabel();
                        lbl.Tag = s;
                        stkTagsSelect.Children.Add(lbl);
                    }
                }

            });
        }

        async void GetBank()
        {
            var retorno = await new BankWS().GetList(BarcodeInfos.BankCode);
            if (retorno.objectReturn != null)
            {
                if (retorno.success)
                {
                    BarcodeInfos.BankName = retorno.objectReturn.name;
                    var barcode = new BarcodeBuilder();
                    barcode.SetCodeClean(BarcodeInfos.DigitableLine);
                    lblBankInfo.Text = BarcodeInfos.BankCode + " - " + BarcodeInfos.BankName;
                    lblDigitableLine.Text = barcode.SetMaskBoletoBancário();
                    SetTextFields();
                    inputPaymentImageModel.Boleto.BankId = retorno.objectReturn.id;
                    HideOrShowBankInfos(true);
                }
                else
                    SetInfosBank();
            }
            else
                SetInfosBank();
        }

        void HideOrShowBankInfos(bool conditition)
        {
            if (conditition)
            {
                this.lblDueDate.IsVisible = true;
                this.txtDueDate.IsVisible = true;
                this.lblDiscountValue.IsVisible = true;
                this.txtDiscountValue.IsVisible = true;
                this.lblFineValue.IsVisible = true;
                this.txtFineValue.IsVisible = true;
                this.lblInterestValue.IsVisible = true;
                this.txtInterestValue.IsVisible = true;
                this.lblMaxPaymentValue.IsVisible = true;
                this.txtMaxPaymentValue.IsVisible = true;
                this.lblMinPaymentValue.IsVisible = true;
                this.txtMinPaymentValue.IsVisible = true;
                this.lblNominalValue.IsVisible = true;
                this.txtNominalValue.IsVisible = true;
            }
            else
            {
                this.lblDueDate.IsVisible = false;
                this.txtDueDate.IsVisible = false;
                this.lblDiscountValue.IsVisible = false;
                this.txtDiscountValue.IsVisible = false;
                this.lblFineValue.IsVisible = false;
                this.txtFineValue.IsVisible = false;
                this.lblInterestValue.IsVisible = false;
                this.txtInterestValue.IsVisible = false;
                this.lblMaxPaymentValue.IsVisible = false;
                this.txtMaxPaymentValue.IsVisible = false;
                this.lblMinPaymentValue.IsVisible = false;
                this.txtMinPaymentValue.IsVisible = false;
                this.lblNominalValue.IsVisible = false;
                this.txtNominalValue.IsVisible = false;
            }
        }

        async void SetInfosDealership()
        {
            // The three digits after the first are the key for the dealership lookup.
            var retorno = await new DealershipWS().GetList(BarcodeInfos.DigitableLine.Substring(1, 3));
            if (retorno.objectReturn != null)
            {
                if (retorno.success)
                {
                    lblBank.Text = AppMsg.APP0138;
                    stkConcessionaire.IsVisible = true;
                    lblConcessionaireInfo.Text = retorno.objectReturn.name;

                    var listConvenios = await App.APIWebClient.GetAsync<ItemsList<Agreement>>(ApplicationUrls.AgreementsList(retorno.objectReturn.id));

                    if (listConvenios.success)
                    {
                        // These four digits are matched against the dealership's agreement codes,
                        // and the first match wins. With no match, or when the agreements call
                        // fails, AgreementId keeps its earlier value.
                        var cod = BarcodeInfos.DigitableLine.Substring(4, 4);
                        foreach (var item in listConvenios.objectReturn.items)
                        {
                            if (cod == item.code)
                            {
                                BarcodeInfos.AgreementId = item.externalId;
                                break;
                            }
                        }
                    }

                    var barcode = new BarcodeBuilder();
                    barcode.SetCodeClean(BarcodeInfos.DigitableLine);
                    lblConcessionaireInfo.Text = BarcodeInfos.DealershipId + " - " + retorno.objectReturn.name;
                    lblDigitableLine.Text = barcode.SetMaskConcessionária();
                    SetTextFields();

                    inputPaymentImageModel.Boleto.DealershipId = retorno.objectReturn.id;
                    inputPaymentImageModel.Boleto.AgreementId = BarcodeInfos.AgreementId;

                    HideOrShowBankInfos(false);
                }
                else
                    SetInfosBank();
            }
            else
                SetInfosBank();
        }

        void SetInfosBank()
        {
            lblBank.Text = AppMsg.APP0077;
            stkConcessionaire.IsVisible = false;
            var barcode = new BarcodeBuilder();
            barcode.SetCodeClean(BarcodeInfos.DigitableLine);
            lblBankInfo.Text = BarcodeInfos.BankCode + " - " + BarcodeInfos.BankName;
            lblDigitableLine.Text = barcode.SetMaskBoletoBancário();
            SetTextFields();
            HideOrShowBankInfos(true);
        }

        void SetTextFields()
        {
            dtPaymentDate.Date = DateTime.Now;
            // When TotalValue is zero, the slip's Value is shown as the total. The amount to be
            // paid uses the same fallback.
            lblTotalValue.Text = (BarcodeInfos.TotalValue == 0 ? BarcodeInfos.Value.ToString("c") : BarcodeInfos.TotalValue.ToString("c"));
            if (BarcodeInfos.DueDate != null)
                txtDueDate.Date = (DateTime)BarcodeInfos.DueDate;
            txtAmountToBePaid.Text = (BarcodeInfos.TotalValue == 0 ? BarcodeInfos.Value.ToString("c") : BarcodeInfos.TotalValue.ToString("c"));
            txtNominalValue.Text = BarcodeInfos.Value.ToString("c");
            txtInterestValue.Text = BarcodeInfos.InterestValue.ToString("c");
            txtFineValue.Text = BarcodeInfos.FineValue.ToString("c");
            txtMaxPaymentValue.Text = BarcodeInfos.MaxPaymentValue.ToString("c");
            txtMinPaymentValue.Text = BarcodeInfos.MinPaymentValue.ToString("c");
            txtBeneficiaryTaxNumber.Text = BarcodeInfos.BeneficiaryTaxNumber;
            txtBeneficiaryName.Text = BarcodeInfos.BeneficiaryName;
            txtPayerTaxNumber.Text = BarcodeInfos.DraweeTaxNumber;
            txtPayerName.Text = BarcodeInfos.DraweeName;
            // All derived amounts and the due date are read-only from here on, whatever was
            // enabled earlier.
            txtDueDate.IsEnabled = false;
            txtInterestValue.IsEnabled = false;
            txtFineValue.IsEnabled = false;
            txtDiscountValue.IsEnabled = false;
            txtMaxPaymentValue.IsEnabled = false;
            txtMinPaymentValue.IsEnabled = false;
            txtNominalValue.IsEnabled = false;
        }

        async void btnConfirmPayment_Clicked(object sender, EventArgs e)
        {
            if (await ValidateForm())
            {
                await ConfirmPaymentSchedule();
            }
        }

        async void btnImages_Clicked(object sender, EventArgs e)
        {
            // Tags are rebuilt from the labels on screen so that the image model matches what the
            // user sees.
            tags = new List<string>();
            inputPaymentImageModel.Boleto.Tags = new List<string>();
            foreach (View view in stkTagsSelect.Children)
            {
                if (view is TagLabel)
                {
                    TagLabel tag = view as TagLabel;
                    tags.Add(tag.Tag);
                    inputPaymentImageModel.Boleto.Tags.Add(tag.Tag);
                }
            }

            inputPaymentImageModel.Boleto.PaymentDate = dtPaymentDate.Date.ToString("yyyy-MM-dd");
            inputPaymentImageModel.Boleto.PayerName = txtPayerName.Text;
            inputPaymentImageModel.Boleto.DraweeTaxNumber = txtPayerTaxNumber.Text;
            inputPaymentImageModel.Boleto.BeneficiaryName = txtBeneficiaryName.Text;
            inputPaymentImageModel.Boleto.BeneficiaryTaxNumber = txtBeneficiaryTaxNumber.Text;
            // Fields are formatted as currency, and the first three characters ("R$ ") are dropped
            // before parsing. A displayed zero is mapped straight to zero.
            inputPaymentImageModel.Boleto.AuthorizedMaximumValuePayment = txtMaxPaymentValue.Text == "R$ 0,00" ? decimal.Zero : Convert.ToDecimal(txtMaxPaymentValue.Text.Remove(0, 3));
            inputPaymentImageModel.Boleto.AuthorizedMinimumValuePayment = txtMinPaymentValue.Text == "R$ 0,00" ? decimal.Zero : Convert.ToDecimal(txtMinPaymentValue.Text.Remove(0, 3));
            inputPaymentImageModel.Boleto.NominalValue = Convert.ToDecimal(txtNominalValue.Text.Remove(0, 3));
            inputPaymentImageModel.Boleto.Interest = Convert.ToDecimal(txtInterestValue.Text.Remove(0, 3));
            inputPaymentImageModel.Boleto.Fine = Convert.ToDecimal(txtFineValue.Text.Remove(0, 3));
            inputPaymentImageModel.Boleto.Discount = Convert.ToDecimal(txtDiscountValue.Text.Remove(0, 3));
            inputPaymentImageModel.Boleto.ExpireAt = txtDueDate.Date.ToString("yyyy-MM-dd");

            await Navigation.PushAsync(new Image.ImagePayment(this, inputPaymentImageModel));
        }

        void taxNumberMask(object sender, EventArgs e)
        {
            var args = e as TextChangedEventArgs;
            // Setting Text below raises TextChanged again. This check, together with the mask
            // producing the same text a second time, stops the loop.
            if (args.NewTextValue != args.OldTextValue)
            {
                var sendEntry = (Entry)sender;
                string mask = System.Text.RegularExpressions.Regex.Replace(args.NewTextValue, @"[^\d]", "");
                // The text is cut to 14 digits, the longest tax number this mask formats.
                if (mask.Length > 14)
                    mask = mask.Remove(14);

                string cnpjCpf = string.Empty;
                // More than 11 digits takes the 14-digit layout. For example, 12345678000195
                // becomes "12.345.678/0001-95", and 12345678901 becomes "123.456.789-01".
                bool isCpf = mask.Length > 11 ? true : false;
                int count = 1;

                foreach (char o in mask)
                {
                    if (isCpf && (count == 3 || count == 6))
                        cnpjCpf += ".";
                    else if (!isCpf && (count == 4 || count == 7))
                        cnpjCpf += ".";
                    else if (isCpf && count == 9)
                        cnpjCpf += "/";
                    else if ((isCpf && count == 13) || (!isCpf && count == 10))
                        cnpjCpf += "-";
                    cnpjCpf += o;
                    count++;
                }
                sendEntry.Text = cnpjCpf;
            }
        }

        bool validateTaxNumber(string taxnumber)
        {
            var _taxnumber = System.Text.RegularExpressions.Regex.Replace(taxnumber, @"[^\d]", "");

            // Up to 11 digits are checked as a CPF, and anything longer as a CNPJ, so empty input
            // goes to the CPF check.
            if (_taxnumber.Length <= 11)
            {
                if (!Validation.IsCpf(_taxnumber))
                    return false;
            }
            else
            {
                if (!Validation.IsCnpj(_taxnumber))
                    return false;
            }

            return true;
        }

        async Task<bool> ValidateForm()
        {
            // Amounts are checked against the slip only when the "aceitaValorDivergente" setting
            // is "0". Any other value accepts whatever the user typed.
            if (State.RetornaConfig("aceitaValorDivergente") == "0")
            {
                decimal txtAmount = Convert.ToDecimal(txtAmountToBePaid.Text.Remove(0, 2));
                // For a 47-digit slip, the typed amount must equal the displayed total exactly.
                if (BarcodeInfos.DigitableLine.Length == 47 && txtAmount != Convert.ToDecimal(lblTotalValue.Text.Remove(0, 2)))
                {
                    await DisplayAlert(AppMsg.APP0071, AppMsg.APP0103, AppMsg.APP0026);
                    return false;
                }
                else
                {
                    // The 48-digit line is cut into three 14-character chunks, skipping indexes
                    // 0-1, 16, 31 and 46-47, which gives 42 characters. Characters 4 to 14 of that
                    // string are compared with the amount's digits.
                    string digitableLine48 = BarcodeInfos.DigitableLine.Substring(2, 14) + BarcodeInfos.DigitableLine.Substring(17, 14) + BarcodeInfos.DigitableLine.Substring(32, 14);
                    // The amount's digits are padded to 11 to match the 11-character slice. For
                    // example, 123.45 becomes "12345" and then "00000012345". The separators
                    // dropped depend on the current culture's decimal formatting.
                    string amountDigits = Convert.ToString(txtAmount).Replace(".", "").Replace(",", "").PadLeft(11, '0');

                    // The length check only guards the comparison shape. The amount mismatch alone
                    // triggers the alert.
                    if (BarcodeInfos.DigitableLine.Length == 48 && (digitableLine48.Length == amountDigits.Length) && digitableLine48.Substring(4, 11) != amountDigits)
                    {
                        await DisplayAlert(AppMsg.APP0071, AppMsg.APP0103, AppMsg.APP0026);
                        return false;
                    }
                }
            }

            return true;
        }

        public async Task<bool> ConfirmPaymentSchedule()
        {
            // This flag drops taps that arrive while a submission is in flight, so the same slip
            // is not posted twice.
            if (!isInCall)
            {
                isInCall = true;
                var taxNumberConverted = System.Text.RegularExpressions.Regex.Replace(txtPayerTaxNumber.Text, @"[^\d]", "");

                var calc = new CalcDV();

                var referenceCode = CalcDV.ReferenceCode();

                var objModel = new PaymentBank
                {
                    paymentChannel = new PaymentBase.PaymentChannel
                    {
                        id = Guid.Parse(State.RetornaConfig("canalPagamento"))
                    },
                    paymentDate = dtPaymentDate.Date.ToString("yyyy-MM-dd"),
                    referenceCode = referenceCode,
                    codeCheckDigit = calc.Execute(referenceCode),
                    value = Convert.ToDecimal(txtAmountToBePaid.Text.Remove(0, 3)),
                    netValue = Convert.ToDecimal(lblTotalValue.Text.Remove(0, 3)),
                    barcode = BarcodeInfos.DigitableLine,
                    bank = new PaymentBank.BankClass
                    {
                        code = BarcodeInfos.BankCode
                    },
                    payer = new PaymentBase.Payer
                    {
                        taxNumber = taxNumberConverted,
                        name = txtPayerName.Text.Trim(),
                        mail = App.lstSettings.FirstOrDefault(x => x.key == "usuario").value 
                    },
                    actionType = 1,
                    actionDate = DateTime.Now,
                    tags = tags
                };

                // The image and partial-due-date data travel with the payment only when one of
                // these two settings is "1". Otherwise the server never receives them.
                if (State.RetornaConfig("informarVencimentoParcial") == "1" || State.RetornaConfig("informarImagemPagamento") == "1")
                {
                    inputPaymentImageModel.Boleto.TaxNumberConverted = taxNumberConverted;
                    objModel.inputPaymentSchedule = inputPaymentImageModel;
                }

                // The payment is first posted as a simulation. The model the server returns, not
                // objModel, is what gets posted as the real payment.
                var obj = await App.APIWebClient.PostAsync(ApplicationUrls.PaymentBankSimulations, JsonConvert.SerializeObject(objModel));
                var retorno = await App.APIWebClient.PostAsync(ApplicationUrls.PaymentBank, JsonConvert.SerializeObject(obj.objectReturn.model));
                var json = App.ConfigJson(retorno.returnMessage);

                Core.Accounting.Payment objRetorno = new Core.Accounting.Payment();
                bool mostrarMsg = false;
                if (json.success == false)
                {
                    mostrarMsg = true;
                    objRetorno.success = json.success;
                    objRetorno.returnMessage = json.returnMessage;
                    objRetorno.messages = json.messages;
                    objRetorno.messagesAttribute = json.messagesAttribute;
                }

                // The parsed reply is wrapped in a synthetic 200 response so that App.ConfigReturn
                // can report it. Messages are shown only when the server reported failure.
                var success = await App.ConfigReturn(new System.Net.Http.HttpResponseMessage() { StatusCode = HttpStatusCode.OK, Content = new StringContent(json.ToString(), Encoding.UTF8, "application/json") }, mostrarMsg, objRetorno, AppMsg.APP0138);

                // The flag is cleared whether or not the server accepted the payment, so the user
                // can try again after a rejection.
                isInCall = false;

                if (success == true)
                {
                    await this.DisplayRootAlert(AppMsg.ERR0007, AppMsg.APP0142, AppMsg.APP0070);
                    return true;
                }
            }

            return false;
        }
    }
}
