/*
 * Shows the full details of one payable item chosen from a list and lets the user download its
 * receipt, cancel it or attach images. The item constructor sets every caption, then GetDetails
 * fetches the details from PaymentService and rewrites several fields in place: tax numbers get
 * punctuation masks, reference dates get a slash, and barcodes become digitable lines. It also
 * sets status texts, colours and section visibility, then makes the fetched details object the
 * BindingContext so the XAML bindings show the edited values. The download and cancel handlers
 * later read that BindingContext back, while the images handler uses the bill field kept from the
 * constructor. Across the type-based methods, the numeric item type 0 to 6 picks the visible
 * section, the cancel endpoint name and the image type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.BillsToPay;
using PRIBETRO.App.Natives;
using PRIBETRO.App.Services;
using Xamarin.Forms;
using static PRIBETRO.App.Code.NoteStatusClass;

namespace PRIBETRO.App.Views.BillsToPay
{
    public partial class BillsToPayDetails : ContentPage
    {
        /// <summary>
        /// The list item given to the second constructor. btnImages_Clicked reads its Type and
        /// ItemId; the parameterless constructor leaves it null.
        /// </summary>
        private ItemToPayModel bill;

        /// <summary>
        /// Only sets the localized captions; no details are loaded and bill stays null.
        /// </summary>
        public BillsToPayDetails()
        {
            InitializeComponent();

            InicializationItensResource();
        }

        /// <summary>
        /// Captions are set before GetDetails starts. GetDetails is async void, so this constructor
        /// returns at its first await while loading goes on; failures inside it are caught there
        /// and shown as an alert, not thrown to the caller.
        /// </summary>
        public BillsToPayDetails(ItemToPayModel item)
        {
            InitializeComponent();

            InicializationItensResource();

            bill = item;

            GetDetails(item);
        }

        /// <summary>
        /// Gives every static caption its text from the AppMsg resources, and sets the page title
        /// and button texts. Several labels in different type sections share one resource, such as
        /// the creation-date captions. lblDraweeTaxNumber is not set here because its caption
        /// depends on the drawee tax number length and is chosen in GetDetails.
        /// </summary>
        private void InicializationItensResource()
        {
            Title = PRIBETRO.App.Resources.AppMsg.APP0100;

            lblDescription.Text = PRIBETRO.App.Resources.AppMsg.APP0069;
            lblType.Text = PRIBETRO.App.Resources.AppMsg.APP0070;
            lblValue.Text = PRIBETRO.App.Resources.AppMsg.APP0042;
            lblSituation.Text = PRIBETRO.App.Resources.AppMsg.APP0218;
            lblReason.Text = PRIBETRO.App.Resources.AppMsg.APP0749;
            lblCustomerName.Text = PRIBETRO.App.Resources.AppMsg.APP0071;
            lblDiscountValue.Text = PRIBETRO.App.Resources.AppMsg.APP0030;

            lblCreationM.Text = PRIBETRO.App.Resources.AppMsg.APP0141;
            lblCreationB.Text = PRIBETRO.App.Resources.AppMsg.APP0141;
            lblCreationD.Text = PRIBETRO.App.Resources.AppMsg.APP0141;
            lblCancellation.Text = PRIBETRO.App.Resources.AppMsg.APP0186;
            lblExtraValue.Text = PRIBETRO.App.Resources.AppMsg.APP0019;
            lblDueDate.Text = PRIBETRO.App.Resources.AppMsg.APP0022;
            lblDigitableLine.Text = PRIBETRO.App.Resources.AppMsg.APP0137;
            lblPaymentDate.Text = PRIBETRO.App.Resources.AppMsg.APP0031;

            lblCustomerName_1.Text = PRIBETRO.App.Resources.AppMsg.APP0071;
            lblCodeRevenue.Text = PRIBETRO.App.Resources.AppMsg.APP0017;
            lblCpfCnpj.Text = PRIBETRO.App.Resources.AppMsg.APP0074;
            lblTaxNumber.Text = PRIBETRO.App.Resources.AppMsg.APP0075;
            lblCalculationPeriod.Text = PRIBETRO.App.Resources.AppMsg.APP0016;
            lblReferenceNumber.Text = PRIBETRO.App.Resources.AppMsg.APP0021;
            lblPrincipalValue.Text = PRIBETRO.App.Resources.AppMsg.APP0018;
            lblFineValue.Text = PRIBETRO.App.Resources.AppMsg.APP0019;
            lblInterestValue.Text = PRIBETRO.App.Resources.AppMsg.APP0020;
            lblDueDate_1.Text = PRIBETRO.App.Resources.AppMsg.APP0022;

            lblPaymentDate_1.Text = PRIBETRO.App.Resources.AppMsg.APP0031;

            lblContribuitorName.Text = PRIBETRO.App.Resources.AppMsg.APP0076;
            lblValueRecipeGrossAccumulated.Text = PRIBETRO.App.Resources.AppMsg.APP0023;
            lblPercentageRecipeGrossAccumulated.Text = PRIBETRO.App.Resources.AppMsg.APP0024;

            lblDraweeName.Text = PRIBETRO.App.Resources.AppMsg.APP0071;
            lblBankName.Text = PRIBETRO.App.Resources.AppMsg.APP0077;
            lblBankBranch.Text = PRIBETRO.App.Resources.AppMsg.APP0056;
            lblBankAccount.Text = PRIBETRO.App.Resources.AppMsg.APP0057;
            lblBankAccountDigit.Text = PRIBETRO.App.Resources.AppMsg.APP0078;
            lblPaymentDate_2.Text = PRIBETRO.App.Resources.AppMsg.APP0031;
            lblRateValue.Text = PRIBETRO.App.Resources.AppMsg.APP0079;
            lblTiTleValue.Text = PRIBETRO.App.Resources.AppMsg.APP0354;
            lblAuthorizationDate.Text = PRIBETRO.App.Resources.AppMsg.APP0080;
            lblUserAuthorization.Text = PRIBETRO.App.Resources.AppMsg.APP0081;

            btnCancelBill.Text = PRIBETRO.App.Resources.AppMsg.APP0098;

            activeIndicator.Text = PRIBETRO.App.Resources.AppMsg.APP0026;

            lblTags.Text = PRIBETRO.App.Resources.AppMsg.APP0109;

            lblTitleAuthentication.Text = PRIBETRO.App.Resources.AppMsg.APP0156;

            btnImages.Text = PRIBETRO.App.Resources.AppMsg.APP0113;
            btnDownload.Text = PRIBETRO.App.Resources.AppMsg.APP0256;

            lblFromPersonTaxNumber.Text = PRIBETRO.App.Resources.AppMsg.APP0238;
            lblFromPersonName.Text = PRIBETRO.App.Resources.AppMsg.APP0237;

            lblToPersonTaxNumber.Text = PRIBETRO.App.Resources.AppMsg.APP0240;
            lblToPersonName.Text = PRIBETRO.App.Resources.AppMsg.APP0239;
            lblPrincipalValueInternalTransfer.Text = PRIBETRO.App.Resources.AppMsg.APP0053;
            lblRateValueInternalTransfer.Text = PRIBETRO.App.Resources.AppMsg.APP0079;

            lblCreationDateI.Text = PRIBETRO.App.Resources.AppMsg.APP0141;
            lblDueDateI.Text = PRIBETRO.App.Resources.AppMsg.APP0022;

            lblBeneficiaryTaxNumber.Text = PRIBETRO.App.Resources.AppMsg.APP0257;

            lblPayerTaxNumber.Text = PRIBETRO.App.Resources.AppMsg.APP0258;
            lblBeneficiaryName.Text = PRIBETRO.App.Resources.AppMsg.APP0259;
            lblPayerName.Text = PRIBETRO.App.Resources.AppMsg.APP0260;
            lblCreationDateG.Text = PRIBETRO.App.Resources.AppMsg.APP0141;
            lblPaymentDateG.Text = PRIBETRO.App.Resources.AppMsg.APP0031;
            lblFineInterestValue.Text = PRIBETRO.App.Resources.AppMsg.APP0326;
            lblContributorTaxNumber.Text = PRIBETRO.App.Resources.AppMsg.APP0015;
            lblOtherValues.Text = PRIBETRO.App.Resources.AppMsg.APP0325;
            lblPaymentCode.Text = PRIBETRO.App.Resources.AppMsg.APP0303;
            lblJurisdictionDate.Text = PRIBETRO.App.Resources.AppMsg.APP0304;

            lblDueDateGareOut.Text = PRIBETRO.App.Resources.AppMsg.APP0022;
            lblContributorTaxNumberGareOut.Text = PRIBETRO.App.Resources.AppMsg.APP0015;

            lblContributorTaxNumberFgts.Text = PRIBETRO.App.Resources.AppMsg.APP0340;
            lblDigitableLineFgts.Text = PRIBETRO.App.Resources.AppMsg.APP0137;

            lblPaymentDateGareOut.Text = PRIBETRO.App.Resources.AppMsg.APP0183;
            lblCodeRevenueF.Text = PRIBETRO.App.Resources.AppMsg.APP0017;
            lblFgtsIdentifier.Text = PRIBETRO.App.Resources.AppMsg.APP0311;
            lblSocialConnectivityCode.Text = PRIBETRO.App.Resources.AppMsg.APP0312;
            lblSocialConnectivityDigit.Text = PRIBETRO.App.Resources.AppMsg.APP0313;
            lblCreationDateF.Text = PRIBETRO.App.Resources.AppMsg.APP0141;
            lblPaymentDateF.Text = PRIBETRO.App.Resources.AppMsg.APP0031;

            lblCodeRevenueGA.Text = PRIBETRO.App.Resources.AppMsg.APP0017;
            lblStateRegistration.Text = PRIBETRO.App.Resources.AppMsg.APP0305;
            lblActiveDebit.Text = PRIBETRO.App.Resources.AppMsg.APP0306;
            lblNumberReference.Text = PRIBETRO.App.Resources.AppMsg.APP0307;
            lblQuoteNumberNotification.Text = PRIBETRO.App.Resources.AppMsg.APP0308;
            lblFineValueGA.Text = PRIBETRO.App.Resources.AppMsg.APP0310;
            lblInterestValueGA.Text = PRIBETRO.App.Resources.AppMsg.APP0309;
            lblCreationDateGA.Text = PRIBETRO.App.Resources.AppMsg.APP0141;
            lblPaymentDateGA.Text = PRIBETRO.App.Resources.AppMsg.APP0031;
        }

        /// <summary>
        /// Dims mainContent to 20% opacity and shows the loading view plus the overlay mask over
        /// the page. EnableContent() undoes exactly these three settings.
        /// </summary>
        private void DisabledContent()
        {
            mainContent.Opacity = .2;
            absLoading.IsVisible = true;
            overlayMask.IsVisible = true;
        }

        private void EnableContent()
        {
            mainContent.Opacity = 1;
            absLoading.IsVisible = false;
            overlayMask.IsVisible = false;
        }

        /// <summary>
        /// Fetches the details, edits the returned object in place, and only then assigns it as
        /// BindingContext. The steps in between depend on this order: formatting must happen before
        /// binding, and EnableContent(type, ...) must pick the section first. Any exception from
        /// the service, the formatting or the barcode conversion ends in the catch, which shows its
        /// message and restores the page.
        /// </summary>
        async void GetDetails(ItemToPayModel item)
        {
            DisabledContent();

            try
            {
                // A second loading state works on sktDetalhesTransaction, dimming it and disabling
                // input, on top of DisabledContent above. Both are reversed on success and in the
                // catch.
                ShowLoadingAndHideContent();

                // The lookup uses the list item's ItemId and Type. The reply wraps a Success flag
                // and the ItemToPayDetails object used below.
                var item_ = await PaymentService.GetItemsToPayDetailsAsync(item.ItemId, item.Type);

                if (item_.Success)
                {
                    // Items in any of these three states never show the download button, even when
                    // they have a receipt URL.
                    var statusArray = new [] { NoteStatus.Canceled, NoteStatus.Error, NoteStatus.Rejected };

                    btnDownload.IsVisible = !String.IsNullOrEmpty(item_.ItemToPayDetails.ReceiptUrl) && !statusArray.Contains(item_.ItemToPayDetails.Status);

                    // The situation text comes from the list item passed in, not from the freshly
                    // fetched details.
                    txtSituation.Text = item.StatusDescription;

                    if (item_.ItemToPayDetails.StatusReasonList != null)
                    {
                        listViewReasonList.ItemsSource = item_.ItemToPayDetails.StatusReasonList;

                        // The row height changes with the count. Up to three reasons get 40 units
                        // each, so 3 reasons give 120. Four or more get 50 each, so 4 reasons give
                        // 200.
                        if (item_.ItemToPayDetails.StatusReasonList.Count <= 3)
                        {
                            listViewReasonList.HeightRequest = 40 * item_.ItemToPayDetails.StatusReasonList.Count;
                        }
                        else
                        {
                            listViewReasonList.HeightRequest = 50 * item_.ItemToPayDetails.StatusReasonList.Count;
                        }
                    }

                    // Puts a slash before the third character of JurisdictionDate. For example
                    // "122023" becomes "12/2023", an empty string stays empty, and a two-character
                    // value gets no slash. The edited value goes back into the object so the
                    // binding shows it.
                    if (item_.ItemToPayDetails != null && item_.ItemToPayDetails.GpsOut != null)
                    {
                        var date = item_.ItemToPayDetails.GpsOut.JurisdictionDate;
                        var res = string.Empty;

                        var count = 1;

                        foreach (var str in date)
                        {
                            if (count == 3) res += "/";
                            res += str.ToString();
                            count++;
                        }

                        item_.ItemToPayDetails.GpsOut.JurisdictionDate = res;
                    }

                    // Same slash insertion as above, applied to GareOut.NumberReference. For
                    // example "052024" becomes "05/2024".
                    if (item_.ItemToPayDetails != null && item_.ItemToPayDetails.GareOut != null)
                    {
                        var date = item_.ItemToPayDetails.GareOut.NumberReference;
                        var res = string.Empty;

                        var count = 1;

                        foreach (var str in date)
                        {
                            if (count == 3) res += "/";
                            res += str.ToString();
                            count++;
                        }

                        item_.ItemToPayDetails.GareOut.NumberReference = res;
                    }

                    // Strips every non-digit and reformats the number through a ulong custom
                    // format. More than 11 digits use the 14-digit mask: "12.345.678/0001-90"
                    // becomes 12345678000190, then "12.345.678/0001-90". Otherwise the 11-digit
                    // mask gives "123.456.789-09". The zero placeholders restore leading zeros
                    // lost by the ulong conversion, so "123" prints as "000.000.001-23". A value
                    // with no digits makes Convert.ToUInt64 throw, which lands in the outer catch.
                    if (item_.ItemToPayDetails != null && item_.ItemToPayDetails.InternalTransfer != null && !string.IsNullOrEmpty(item_.ItemToPayDetails.InternalTransfer.FromPersonTaxNumber))
                    {
                        var def = Regex.Replace(item_.ItemToPayDetails.InternalTransfer.FromPersonTaxNumber, "[^\\d]", "");
                        if (def.Length > 11)
                        {
                            var e = Convert.ToUInt64(def);

                            def = e.ToString(@"00\.000\.000\/0000\-00");
                        }
                        else
                        {
                            var e = Convert.ToUInt64(def);
                            def = e.ToString(@"000\.000\.000\-00");
                        }

                        lblFromPersonTaxNumberValue.Text = def;
                    }

                    // Same digit stripping and 11/14-digit masking as the sender's tax number,
                    // written to the recipient label.
                    if (item_.ItemToPayDetails != null && item_.ItemToPayDetails.InternalTransfer != null && !string.IsNullOrEmpty(item_.ItemToPayDetails.InternalTransfer.ToPersonTaxNumber))
                    {
                        var def = Regex.Replace(item_.ItemToPayDetails.InternalTransfer.ToPersonTaxNumber, "[^\\d]", "");
                        if (def.Length > 11)
                        {
                            var e = Convert.ToUInt64(def);
                            def = e.ToString(@"00\.000\.000\/0000\-00");
                        }
                        else
                        {
                            var e = Convert.ToUInt64(def);
                            def = e.ToString(@"000\.000\.000\-00");
                        }

                        lblToPersonTaxNumberValue.Text = def;
                    }

                    // Same 11/14-digit masking, for the GpsOut contributor. The result goes
                    // straight to the label rather than back into the model.
                    if (item_.ItemToPayDetails != null && item_.ItemToPayDetails.GpsOut != null && !string.IsNullOrEmpty(item_.ItemToPayDetails.GpsOut.ContributorTaxNumber))
                    {
                        var def = Regex.Replace(item_.ItemToPayDetails.GpsOut.ContributorTaxNumber, "[^\\d]", "");
                        if (def.Length > 11)
                        {
                            var e = Convert.ToUInt64(def);
                            def = e.ToString(@"00\.000\.000\/0000\-00");
                        }
                        else
                        {
                            var e = Convert.ToUInt64(def);
                            def = e.ToString(@"000\.000\.000\-00");
                        }

                        txtContributorTaxNumber.Text = def;
                    }

                    // Same 11/14-digit masking, for the GareOut contributor.
                    if (item_.ItemToPayDetails != null && item_.ItemToPayDetails.GareOut != null && !string.IsNullOrEmpty(item_.ItemToPayDetails.GareOut.ContributorTaxNumber))
                    {
                        var def = Regex.Replace(item_.ItemToPayDetails.GareOut.ContributorTaxNumber, "[^\\d]", "");
                        if (def.Length > 11)
                        {
                            var e = Convert.ToUInt64(def);
                            def = e.ToString(@"00\.000\.000\/0000\-00");
                        }
                        else
                        {
                            var e = Convert.ToUInt64(def);
                            def = e.ToString(@"000\.000\.000\-00");
                        }

                        txtContributorTaxNumberGareOut.Text = def;
                    }

                    // FgtsOut uses a different split. Values of up to 12 digits get a 12-digit
                    // mask, so "123456789012" becomes "12.345.67890/12". Longer values get the
                    // 14-digit mask. Leading zeros are restored the same way as above.
                    if (item_.ItemToPayDetails != null && item_.ItemToPayDetails.FgtsOut != null && !string.IsNullOrEmpty(item_.ItemToPayDetails.FgtsOut.ContributorTaxNumber))
                    {
                        var def = Regex.Replace(item_.ItemToPayDetails.FgtsOut.ContributorTaxNumber, "[^\\d]", "");
                        if (def.Length <= 12)
                        {
                            var e = Convert.ToUInt64(def);
                            def = e.ToString(@"00\.000\.00000\/00");
                        }
                        else
                        {
                            var e = Convert.ToUInt64(def);
                            def = e.ToString(@"00\.000\.000\/0000\-00");
                        }

                        txtContributorTaxNumberFgts.Text = def;
                    }

                    // The length test picks both the caption and the mask here. More than 11
                    // digits give one resource caption with the 14-digit mask; otherwise the other
                    // caption and the 11-digit mask are used.
                    if (item_.ItemToPayDetails != null && item_.ItemToPayDetails.MoneyTransferOut != null && !string.IsNullOrEmpty(item_.ItemToPayDetails.MoneyTransferOut.DraweeTaxNumber))
                    {
                        var def = Regex.Replace(item_.ItemToPayDetails.MoneyTransferOut.DraweeTaxNumber, "[^\\d]", "");
                        if (def.Length > 11)
                        {
                            lblDraweeTaxNumber.Text = PRIBETRO.App.Resources.AppMsg.APP0355;

                            var e = Convert.ToUInt64(def);
                            def = e.ToString(@"00\.000\.000\/0000\-00");
                        }
                        else
                        {
                            lblDraweeTaxNumber.Text = PRIBETRO.App.Resources.AppMsg.APP0356;

                            var e = Convert.ToUInt64(def);
                            def = e.ToString(@"000\.000\.000\-00");
                        }

                        txtDraweeTaxNumber.Text = def;
                    }

                    // Finds the status table entry whose key, cast to NoteStatus, equals the
                    // fetched status. SingleOrDefault throws if the table holds two matching keys.
                    // Its Value text is then compared with resource strings to choose the branch
                    // below.
                    var noteStatus = GetNoteStatus().Where(x => (NoteStatus)x.Key == item_.ItemToPayDetails.Status).SingleOrDefault();
                    var selectedNoteStatus = noteStatus.Value.ToString();

                    // Only this first status branch makes the cancel button visible. Each branch
                    // sets a status caption and a HelperColor read from the application resource
                    // dictionary by key. A status matching none of the three leaves both
                    // unchanged.
                    if (selectedNoteStatus == PRIBETRO.App.Resources.AppMsg.APP0234)
                    {
                        lblStatus.Text = PRIBETRO.App.Resources.AppMsg.APP0262;

                        btnCancelBill.IsVisible = true;
                        item_.ItemToPayDetails.HelperColor = (Color)Application.Current.Resources["warning"];

                    }
                    else if (selectedNoteStatus == PRIBETRO.App.Resources.AppMsg.APP0235)
                    {
                        lblStatus.Text = PRIBETRO.App.Resources.AppMsg.APP0263;
                        item_.ItemToPayDetails.HelperColor = (Color)Application.Current.Resources["base-light-gray"];

                    }
                    else if (selectedNoteStatus == PRIBETRO.App.Resources.AppMsg.APP0236)
                    {
                        lblStatus.Text = PRIBETRO.App.Resources.AppMsg.APP0264;
                        item_.ItemToPayDetails.HelperColor = (Color)Application.Current.Resources["success"];
                    }

                    // The reason section stays visible only for canceled items; every other status
                    // hides it.
                    if (item_.ItemToPayDetails.Status != NoteStatus.Canceled)
                    {
                        stkReason.IsVisible = false;
                    }

                    // Replaces BarCode with the digitable line built for the module type that
                    // ModuleBarcodeHelper picks from the raw barcode. The first-character test and
                    // the UI both use the converted value.
                    if (item_.ItemToPayDetails.BoletoOut != null && item_.ItemToPayDetails != null)
                    {
                        var barcodeBuilder = new BarcodeBuilder();
                        var moduleType = await ModuleBarcodeHelper.GetModule(item_.ItemToPayDetails.BoletoOut.BarCode);

                        item_.ItemToPayDetails.BoletoOut.BarCode = barcodeBuilder.ConvertBarcodeInDigitableLine(item_.ItemToPayDetails.BoletoOut.BarCode, moduleType).DigitableLine;

                        // A converted line starting with "8" hides the bank section. Any other
                        // line keeps it, and each empty beneficiary or payer field is set to "--"
                        // so the bound labels show a dash instead of nothing.
                        if (!string.Equals(item_.ItemToPayDetails.BoletoOut.BarCode.Substring(0, 1), "8"))
                        {
                            if (string.IsNullOrEmpty(item_.ItemToPayDetails.BoletoOut.BeneficiaryTaxNumber))
                            {
                                item_.ItemToPayDetails.BoletoOut.BeneficiaryTaxNumber = "--";
                            }
                            if (string.IsNullOrEmpty(item_.ItemToPayDetails.BoletoOut.BeneficiaryName))
                            {
                                item_.ItemToPayDetails.BoletoOut.BeneficiaryName = "--";
                            }
                            if (string.IsNullOrEmpty(item_.ItemToPayDetails.BoletoOut.PayerTaxNumber))
                            {
                                item_.ItemToPayDetails.BoletoOut.PayerTaxNumber = "--";
                            }
                            if (string.IsNullOrEmpty(item_.ItemToPayDetails.BoletoOut.PayerName))
                            {
                                item_.ItemToPayDetails.BoletoOut.PayerName = "--";
                            }
                        }
                        else
                        {
                            stkBoletoOutBank.IsVisible = false;
                        }
                    }

                    // FGTS barcodes always use ModuleEleven. The digitable line is split into four
                    // 12-character groups joined by spaces, so a 48-character line becomes
                    // "AAAAAAAAAAAA BBBBBBBBBBBB CCCCCCCCCCCC DDDDDDDDDDDD". A shorter line makes
                    // Substring throw into the outer catch.
                    if (item_.ItemToPayDetails.FgtsOut != null)
                    {
                        var barcodeBuilder = new BarcodeBuilder();

                        var barcodeConverted = barcodeBuilder.ConvertBarcodeInDigitableLine(item_.ItemToPayDetails.FgtsOut.BarCode, ModuleCalculatorType.ModuleEleven);

                        item_.ItemToPayDetails.FgtsOut.DigitableLine = barcodeConverted.DigitableLine.Substring(0, 12) + " " + barcodeConverted.DigitableLine.Substring(12, 12) + " " + barcodeConverted.DigitableLine.Substring(24, 12) + " " + barcodeConverted.DigitableLine.Substring(36, 12);
                    }

                    // A missing tag list is replaced with an empty one so the count check below
                    // and any binding to Tags see a list.
                    if (item_.ItemToPayDetails.Tags == null)
                    {
                        item_.ItemToPayDetails.Tags = new List<string>();
                    }

                    // Each tag becomes its own TagLabel in stkTags. With no tags the whole tag
                    // section is hidden.
                    if (item_.ItemToPayDetails.Tags.Count > 0)
                    {
                        foreach (var tag in item_.ItemToPayDetails.Tags)
                        {
                            AddingTagListXaml(tag);
                        }
                    }
                    else
                    {
                        stkTags.IsVisible = false;
                    }

                    // An empty description is replaced by a resource text so the bound field is
                    // never blank.
                    if (string.IsNullOrEmpty(item_.ItemToPayDetails.Description))
                    {
                        item_.ItemToPayDetails.Description = PRIBETRO.App.Resources.AppMsg.APP0131;
                    }

                    // The authorizing user row and its caption are shown or hidden together,
                    // depending on whether UserAuthorization has text.
                    if (string.IsNullOrEmpty(item_.ItemToPayDetails.UserAuthorization))
                    {
                        stkUserAuthorization.IsVisible = false;
                        lblUserAuthorization.IsVisible = false;
                    }
                    else
                    {
                        stkUserAuthorization.IsVisible = true;
                        lblUserAuthorization.IsVisible = true;
                    }

                    // Without an authorization date, a placeholder label with resource text takes
                    // the place of the value label. With a date, the two are swapped back.
                    if (item_.ItemToPayDetails.AuthorizationDate == null)
                    {
                        placeholderAuthorizationDate.IsVisible = true;
                        placeholderAuthorizationDate.Text = PRIBETRO.App.Resources.AppMsg.APP0135;
                        lblAuthorizationDateValue.IsVisible = false;
                    }
                    else
                    {
                        lblAuthorizationDateValue.IsVisible = true;
                        placeholderAuthorizationDate.IsVisible = false;
                    }

                    // The authentication section is only ever made visible here, when
                    // PaymentAuthentication has text; otherwise its default visibility stays.
                    if (!string.IsNullOrEmpty(item_.ItemToPayDetails.PaymentAuthentication))
                    {
                        stkAuthentication.IsVisible = true;
                        lblAuthentication.Text = item_.ItemToPayDetails.PaymentAuthentication;
                    }

                    if (item_.ItemToPayDetails.WasAuthorized)
                    {
                        stkAuthorization.IsVisible = true;
                    }
                    else
                    {
                        stkAuthorization.IsVisible = false;
                    }

                    // Picks the section for the item type and shows the creation and cancellation
                    // rows. This happens before BindingContext is assigned below.
                    EnableContent(item_.ItemToPayDetails.Type, item_.ItemToPayDetails.CreationDate, item_.ItemToPayDetails.CancellationDate);
                    // Assigned after every edit above, so the bindings first evaluate against the
                    // reformatted tax numbers, dates, barcodes and defaults. The download and
                    // cancel handlers later cast BindingContext back to ItemToPayDetails.
                    BindingContext = item_.ItemToPayDetails;

                    ShowContentAndHideLoading();
                    EnableContent();

                }
                else
                {
                    // On an unsuccessful reply, the whole response object is passed to the error
                    // page.
                    ShowContentAndHideLoading();
                    NavigationService.GoToErrorPage(item_);
                }
            }
            catch (Exception ex)
            {
                // Shows the exception message, then restores both loading states so the page can
                // be used again.
                await DisplayAlert(PRIBETRO.App.Resources.AppMsg.APP_AlertTitleError, ex.Message, PRIBETRO.App.Resources.AppMsg.APP_AlertActionTextOkay);

                ShowContentAndHideLoading();
                EnableContent();
            }

        }

        /// <summary>
        /// Adds one TagLabel for the given text, 30 units tall, to the end of stkTags, so tags
        /// appear in list order.
        /// </summary>
        private void AddingTagListXaml(string tag)
        {
            var teg = new TagLabel
            {
                Tag = tag,
                HeightRequest = 30
            };

            stkTags.Children.Add(teg);
        }

        /// <summary>
        /// Overload of EnableContent that takes the item type and dates. Dates are formatted as
        /// dd/MM/yyyy in pt-BR culture. The cancellation row is shown for any type that has a
        /// cancellation date. Each type from 0 to 6 sets all seven section stacks, making exactly
        /// one visible. Any other type changes none of them, so the XAML defaults stay.
        /// </summary>
        private void EnableContent(long type, DateTime? creationDate, DateTime? cancellationDate)
        {
            var cultura = new System.Globalization.CultureInfo("pt-BR");

            if (cancellationDate != null)
            {
                stcCancellation.IsVisible = true;
                lblCancellationDate.Text = cancellationDate.Value.ToString("dd/MM/yyyy", cultura);
            }

            // Types 0, 1 and 2 also write the creation date text into their own labels. Types 3 to
            // 6 only toggle visibility of their date rows.
            if (type == 0)
            {
                stkMoneyTransferOut.IsVisible = true;
                stkBoletoOut.IsVisible = false;
                stkDarfOut.IsVisible = false;
                stkInternalTransfer.IsVisible = false;
                stkGpsOut.IsVisible = false;
                stkGareOut.IsVisible = false;
                stkFgtsOut.IsVisible = false;

                if (creationDate != null)
                {
                    stcCreationM.IsVisible = true;
                    lblCreationDateM.Text = creationDate.Value.ToString("dd/MM/yyyy", cultura);
                }
            }
            else if (type == 1)
            {
                stkMoneyTransferOut.IsVisible = false;
                stkBoletoOut.IsVisible = true;
                stkDarfOut.IsVisible = false;
                stkInternalTransfer.IsVisible = false;
                stkGpsOut.IsVisible = false;
                stkGareOut.IsVisible = false;
                stkFgtsOut.IsVisible = false;

                if (creationDate != null)
                {
                    stcCreationB.IsVisible = true;
                    lblCreationDateB.Text = creationDate.Value.ToString("dd/MM/yyyy", cultura);
                }
            }
            else if (type == 2)
            {
                stkMoneyTransferOut.IsVisible = false;
                stkBoletoOut.IsVisible = false;
                stkDarfOut.IsVisible = true;
                stkInternalTransfer.IsVisible = false;
                stkGpsOut.IsVisible = false;
                stkGareOut.IsVisible = false;
                stkFgtsOut.IsVisible = false;

                if (creationDate != null)
                {
                    stcCreationD.IsVisible = true;
                    lblCreationDateD.Text = creationDate.Value.ToString("dd/MM/yyyy", cultura);
                }
            }
            else if (type == 3)
            {
                stkMoneyTransferOut.IsVisible = false;
                stkBoletoOut.IsVisible = false;
                stkDarfOut.IsVisible = false;
                stkGpsOut.IsVisible = false;
                stkInternalTransfer.IsVisible = true;
                stkGareOut.IsVisible = false;
                stkFgtsOut.IsVisible = false;

                if (creationDate != null)
                {
                    stcCreationD.IsVisible = true;
                }
            }
            else if (type == 4)
            {
                stkMoneyTransferOut.IsVisible = false;
                stkBoletoOut.IsVisible = false;
                stkDarfOut.IsVisible = false;
                stkInternalTransfer.IsVisible = false;
                stkGpsOut.IsVisible = true;
                stkGareOut.IsVisible = false;
                stkFgtsOut.IsVisible = false;

                // For types 4, 5 and 6, the payment-date row is shown together with the
                // creation-date row, and only when a creation date exists.
                if (creationDate != null)
                {
                    stcCreationG.IsVisible = true;
                    stcPaymentG.IsVisible = true;
                }
            }
            else if (type == 5)
            {
                stkMoneyTransferOut.IsVisible = false;
                stkBoletoOut.IsVisible = false;
                stkDarfOut.IsVisible = false;
                stkInternalTransfer.IsVisible = false;
                stkGpsOut.IsVisible = false;
                stkGareOut.IsVisible = true;
                stkFgtsOut.IsVisible = false;
                if (creationDate != null)
                {
                    stcCreationGA.IsVisible = true;
                    stcPaymentGA.IsVisible = true;
                }
            }
            else if (type == 6)
            {
                stkMoneyTransferOut.IsVisible = false;
                stkBoletoOut.IsVisible = false;
                stkDarfOut.IsVisible = false;
                stkInternalTransfer.IsVisible = false;
                stkGpsOut.IsVisible = false;
                stkGareOut.IsVisible = false;
                stkFgtsOut.IsVisible = true;

                if (creationDate != null)
                {
                    stcCreationGA.IsVisible = true;
                    stcPaymentGA.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Opens the receipt URL of the bound details with the platform handler. A bad or missing
        /// URL throws from the Uri constructor, and the message is shown as an alert. The button is
        /// only visible when GetDetails found a non-empty URL and an allowed status.
        /// </summary>
        async void btnDownload_Clicked(object sender, EventArgs e)
        {
            try
            {
                Device.OpenUri(new Uri(((ItemToPayDetails)BindingContext).ReceiptUrl));
            }
            catch (Exception ex)
            {
                await DisplayAlert(PRIBETRO.App.Resources.AppMsg.APP_AlertTitleError, ex.Message, PRIBETRO.App.Resources.AppMsg.APP_AlertActionTextOkay);
            }
        }

        /// <summary>
        /// Dims and disables sktDetalhesTransaction while showing the loading view. It is paired
        /// with ShowContentAndHideLoading, which restores full opacity and input.
        /// </summary>
        private void ShowLoadingAndHideContent()
        {
            absLoading.IsVisible = true;
            sktDetalhesTransaction.Opacity = .2;
            sktDetalhesTransaction.IsEnabled = false;

        }

        private void ShowContentAndHideLoading()
        {
            absLoading.IsVisible = false;
            sktDetalhesTransaction.Opacity = 1;
            sktDetalhesTransaction.IsEnabled = true;
        }

        /// <summary>
        /// Dims the page, asks for confirmation, and cancels only on "yes". The payment id and the
        /// endpoint name from GetUrl identify what to cancel. On success a toast shows the server
        /// message, the main page is reset to Index and the stack pops to root. A failed reply goes
        /// to the error page and an exception is shown as an alert. EnableContent() runs on every
        /// path, including a "no" answer.
        /// </summary>
        async void btnCancelBill_Clicked(object sender, EventArgs e)
        {
            DisabledContent();

            var item_ = (ItemToPayDetails)BindingContext;
            var resolution = await DisplayAlert(PRIBETRO.App.Resources.AppMsg.AppAlertAttention, PRIBETRO.App.Resources.AppMsg.AppAlertCancelBillsToPay, PRIBETRO.App.Resources.AppMsg.APP_AlertTextActionYes, PRIBETRO.App.Resources.AppMsg.APP_AlertTextActionNo);
            if (resolution)
            {
                try
                {
                    var item = await PaymentService.CancelBillAsync(item_.PaymentId, GetUrl(item_));

                    if (item.Success)
                    {
                        DependencyService.Get<IToastMessage>().MakeMessage(item.Message);

                        NavigationService.SetMainPage<Index.Index>();
                        await Navigation.PopToRootAsync();
                    }
                    else
                    {
                        NavigationService.GoToErrorPage(item);
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert(PRIBETRO.App.Resources.AppMsg.APP_AlertTitleError, ex.Message, PRIBETRO.App.Resources.AppMsg.APP_AlertActionTextOkay);
                }
            }

            EnableContent();
        }

        /// <summary>
        /// Maps the item type to the name of its cancel endpoint, for types 0 to 6, in the same
        /// order as the sections in EnableContent. Any other type returns an empty string.
        /// </summary>
        private string GetUrl(ItemToPayDetails item)
        {
            var url = string.Empty;

            if (item.Type.Equals(0L))
            {
                url = "CancelMoneyTransferOutPayment";
            }
            else if (item.Type.Equals(1L))
            {
                url = "CancelBoletoOutPayment";
            }
            else if (item.Type.Equals(2L))
            {
                url = "CancelDarfPayment";
            }
            else if (item.Type.Equals(3L))
            {
                url = "CancelInternalTransfer";
            }
            else if (item.Type.Equals(4L))
            {
                url = "CancelGpsPayment";
            }
            else if (item.Type.Equals(5L))
            {
                url = "CancelGarePayment";
            }
            else if (item.Type.Equals(6L))
            {
                url = "CancelFgtsPayment";
            }

            return url;
        }

        /// <summary>
        /// Opens the image upload page for the bill's ItemId, with an image type chosen by the same
        /// 0 to 6 numbering. It reads the bill field, not BindingContext. Types outside 0 to 6 do
        /// nothing.
        /// </summary>
        async void btnImages_Clicked(object sender, EventArgs e)
        {
            switch (bill.Type)
            {
                case 0:
                    await Navigation.PushAsync(new UploadImages.UploadImages(bill.ItemId, ImageType.Transfer));
                    break;
                case 1:
                    await Navigation.PushAsync(new UploadImages.UploadImages(bill.ItemId, ImageType.BankTitle));
                    break;
                case 2:
                    await Navigation.PushAsync(new UploadImages.UploadImages(bill.ItemId, ImageType.Darf));
                    break;
                case 3:
                    await Navigation.PushAsync(new UploadImages.UploadImages(bill.ItemId, ImageType.InternalTransfer));
                    break;
                case 4:
                    await Navigation.PushAsync(new UploadImages.UploadImages(bill.ItemId, ImageType.Gps));
                    break;
                case 5:
                    await Navigation.PushAsync(new UploadImages.UploadImages(bill.ItemId, ImageType.Gare));
                    break;
                case 6:
                    await Navigation.PushAsync(new UploadImages.UploadImages(bill.ItemId, ImageType.Fgts));
                    break;
            }
        }
    }
}
