/*
 * Shows a summary of a scanned boleto before payment, filled from a BarcodeInfos instance. The
 * digitable line's length picks the path: 47 characters load bank data and 48 load concessionaire
 * data, and the text fields start at "0" until those lookups fill them. Tags and the payment image
 * model arrive from other pages through MessagingCenter messages, which replace this page's shared
 * tags list and image model. The first time the page appears, it removes the page beneath it from
 * the navigation stack.
 */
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
        private Code.BarcodeInfos BarcodeInfos;
        /// <summary>
        /// Shared with the Tags page, which gets this same list reference. The "PaymentBoletoTags"
        /// message replaces it, and OnResume resets it.
        /// </summary>
        List<string> tags = new List<string>();
        private InputPaymentImageModel inputPaymentImageModel;
        /// <summary>
        /// ItensResource sets this to false, so the constructor and OnResume each allow OnAppearing
        /// to remove the page below once more.
        /// </summary>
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

            // Length 47 goes to the bank path and 48 to the concessionaire path. Any other length
            // loads nothing, and the fields keep their "0" values.
            if (barcodeInfos.DigitableLine.Length == 47)
            {
                // The last 14 characters, from index 33, are parsed as one number, so this part of
                // the line must be digits or Convert.ToInt64 throws. When they are all zero, today
                // is used as the due date and the user may edit it.
                if (Convert.ToInt64(barcodeInfos.DigitableLine.Substring(33)) == 0)
                {
                    barcodeInfos.DueDate = DateTime.Now;
                    txtDueDate.IsEnabled = true;
                }

                // LoadBankInfos and LoadConcessionaireInfos are async void and are not awaited.
                // Fields are filled once their lookups return, after the constructor has finished.
                LoadBankInfos();
            }
            else if (barcodeInfos.DigitableLine.Length == 48)
            {
                LoadConcessionaireInfos();
            }

            // Tapping either the tag box or the add image opens the same Tags page with this page
            // and the current tags list.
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

            // The constructor is the only place that subscribes. OnResume does not subscribe
            // again.
            Subscribe();
        }

        /// <summary>
        /// Sets the localized captions. It creates the image model only when none exists yet, and
        /// it re-arms the one-time page removal in OnAppearing.
        /// </summary>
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

            if (inputPaymentImageModel == null)
            {
                inputPaymentImageModel = new InputPaymentImageModel();
            }

            scanIsRemoved = false;
        }

        /// <summary>
        /// Rebuilds the page for a new barcode by running InitializeComponent and the same load
        /// path as the constructor. It resets fewer fields and adds a due-date caption when the
        /// last 14 digits are zero. At the end it discards the tags and image model collected for
        /// the earlier boleto.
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

                LoadBankInfos();
            }
            else if (barcodeInfos.DigitableLine.Length == 48)
            {
                LoadConcessionaireInfos();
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

        /// <summary>
        /// Resets isInCallTags so tags can be opened again after returning from the Tags page.
        /// </summary>
        protected override void OnAppearing()
        {
            NavigationPage.SetHasNavigationBar(this, true);
            App.MasterDetailPage.IsGestureEnabled = true;
            App.MasterDetailPage.IsEnabled = true;
            isInCallTags = false;
            if (!scanIsRemoved)
            {
                // Removes the entry just below this page, which needs at least two pages on the
                // stack. The flag stops it from running again each time the page reappears.
                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                scanIsRemoved = true;
            }

            base.OnAppearing();
        }

        /// <summary>
        /// Dims the main content to 20% opacity and shows the loading indicator and overlay.
        /// EnableContent undoes all three.
        /// </summary>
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

        /// <summary>
        /// The image message is accepted from any ContentPage sender, and a null item leaves the
        /// current model unchanged.
        /// </summary>
        private void Subscribe()
        {
            MessagingCenter.Subscribe<ContentPage, InputPaymentImageModel>(this, "ResumeBoletoImage", (sender, item) => {
                if (item != null)
                {
                    inputPaymentImageModel = item;
                }
            });

            // A non-null list replaces tags and rebuilds stkTagsSelect, with one TagLabel per tag.
            // A null list keeps the old tags but still clears isInCallTags.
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

        /// <summary>
        /// Shows or hides the same seven label and entry pairs together.
        /// </summary>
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

        /// <summary>
        /// Bank path: hides the concessionaire section, shows the bank code and name, and displays
        /// the digitable line with the bank boleto mask. It then fills and reveals the value
        /// fields.
        /// </summary>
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
            // A TotalValue of zero falls back to the nominal Value. For example, Value 150 with
            // TotalValue 0 shows 150 in the current culture's currency format.
            lblTotalValue.Text = (BarcodeInfos.TotalValue == 0 ? BarcodeInfos.Value.ToString("c") : BarcodeInfos.TotalValue.ToString("c"));
            // A null DueDate leaves the date picker at whatever it already holds.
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
            // All value and date fields become read-only here, which undoes any earlier enabling
            // of txtDueDate.
            txtDueDate.IsEnabled = false;
            txtInterestValue.IsEnabled = false;
            txtFineValue.IsEnabled = false;
            txtDiscountValue.IsEnabled = false;
            txtMaxPaymentValue.IsEnabled = false;
            txtMinPaymentValue.IsEnabled = false;
            txtNominalValue.IsEnabled = false;
        }

        void btnConfirmPayment_Clicked(object sender, EventArgs e)
        {
            ConfirmPayment();
        }

        void btnImages_Clicked(object sender, EventArgs e)
        {
            CallBarcodeAction();
        }

        /// <summary>
        /// Formats a tax-number entry as the user types. It strips non-digits, keeps at most 14,
        /// and puts separators before given 1-based digit positions.
        /// </summary>
        void taxNumberMask(object sender, EventArgs e)
        {
            var args = e as TextChangedEventArgs;
            if (args.NewTextValue != args.OldTextValue)
            {
                var sendEntry = (Entry)sender;
                string mask = System.Text.RegularExpressions.Regex.Replace(args.NewTextValue, @"[^\d]", "");
                if (mask.Length > 14)
                    mask = mask.Remove(14);

                string cnpjCpf = string.Empty;
                // More than 11 digits uses the 14-digit pattern. For example, 12345678000195
                // becomes 12.345.678/0001-95. Up to 11 digits uses the shorter pattern, so
                // 12345678901 becomes 123.456.789-01.
                bool isCpf = mask.Length > 11 ? true : false;
                int count = 1;

                foreach (char o in mask)
                {
                    // count is the position of the digit about to be added, so each separator goes
                    // just before that digit.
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
                // Setting Text raises TextChanged again. Reformatting an already formatted value
                // gives the same string, so the nested call makes no further change.
                sendEntry.Text = cnpjCpf;
            }
        }

        /// <summary>
        /// Validates after stripping non-digits. Up to 11 digits, the empty string included, uses
        /// Validation.IsCpf, and longer input uses Validation.IsCnpj.
        /// </summary>
        bool validateTaxNumber(string taxnumber)
        {
            var _taxnumber = System.Text.RegularExpressions.Regex.Replace(taxnumber, @"[^\d]", "");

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
    }
}
