/*
 * Backs a boleto payment summary page: it loads the page layout and binds its named views, fills
 * in bank or concessionaire details for the scanned slip, and turns the filled form into a payment
 * request. Slip data flows in through the shared BarcodeInfos object, which the loaders enrich
 * with names fetched from AuthorizationService and PaymentService before writing them to labels.
 * ConfirmPayment reads the entry fields back and converts masked money text to decimals. It adds
 * login and device data and hands the model to the Finalization page as a navigation parameter.
 * The loaders and ConfirmPayment are async void, so each catches its own exceptions and reports
 * them in an alert instead of passing them to a caller.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Payment;
using PRIBETRO.App.Models.Payment.JSON;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Payment.Boleto
{
    public partial class ResumeBoleto : ContentPage
    {
        /// <summary>
        /// Loads the page's layout and then resolves each named element into its field; the layout
        /// load has to come first, because the name lookups below search the name scope that the
        /// load fills.
        /// </summary>
        private void __InitComponentRuntime()
        {
            // Passing this page and the ResumeBoleto type applies the layout tied to that type to
            // this instance.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml((global::Xamarin.Forms.ContentPage) this, typeof(global::PRIBETRO.App.Views.Payment.Boleto.ResumeBoleto));
            
            // Each lookup uses the exact element name as a string, so renaming an element in the
            // layout means changing the matching string here, or this lookup no longer finds it.
            this.MainContent = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>((global::Xamarin.Forms.Element) (this), "MainContent");
            
            
            this.lblTotalValueTitle = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element) (this), "lblTotalValueTitle");
            
            
            this.lblTotalValue = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element) (this), "lblTotalValue");
            
            
            this.pageSubtitle = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>((global::Xamarin.Forms.Element) (this), "pageSubtitle");
            
            
            this.lblpageSubtitle = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element) (this), "lblpageSubtitle");
            
            
            this.lblInfos = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element) (this), "lblInfos");
            
            
            this.lblDigitable = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element) (this), "lblDigitable");
            
            
            this.lblDigitableLine = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element) (this), "lblDigitableLine");
            
            
            this.lblBank = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element) (this), "lblBank");
            
            
            this.lblBankInfo = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element) (this), "lblBankInfo");
            
            
            this.stkConcessionaire = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>((global::Xamarin.Forms.Element) (this), "stkConcessionaire");
            
            
            this.lblConcessionaire = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element) (this), "lblConcessionaire");
            
            
            this.lblConcessionaireInfo = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element) (this), "lblConcessionaireInfo");
            
            
            this.lblDueDate = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element) (this), "lblDueDate");
            
            
            // Both date fields use the app's CustomDatePicker, and ConfirmPayment reads their Date
            // values into the request.
            this.txtDueDate = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::PRIBETRO.App.CustomDatePicker>((global::Xamarin.Forms.Element) (this), "txtDueDate");
            
            
            this.lblPaymentDate = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element) (this), "lblPaymentDate");
            
            
            this.dtPaymentDate = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::PRIBETRO.App.CustomDatePicker>((global::Xamarin.Forms.Element) (this), "dtPaymentDate");
            
            
            this.stkIdentification = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>((global::Xamarin.Forms.Element) (this), "stkIdentification");
            
            
            this.lblIdentification = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element) (this), "lblIdentification");
            
            
            this.lblBeneficiaryName = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element) (this), "lblBeneficiaryName");
            
            
            this.txtBeneficiaryName = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>((global::Xamarin.Forms.Element) (this), "txtBeneficiaryName");
            
            
            this.lblBeneficiaryTaxNumber = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element) (this), "lblBeneficiaryTaxNumber");
            
            
            this.txtBeneficiaryTaxNumber = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>((global::Xamarin.Forms.Element) (this), "txtBeneficiaryTaxNumber");
            
            
            this.lblPayerName = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element) (this), "lblPayerName");
            
            
            this.txtPayerName = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>((global::Xamarin.Forms.Element) (this), "txtPayerName");
            
            
            this.lblPayerTaxNumber = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element) (this), "lblPayerTaxNumber");
            
            
            this.txtPayerTaxNumber = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>((global::Xamarin.Forms.Element) (this), "txtPayerTaxNumber");
            
            
            this.lblMoreInfos = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element) (this), "lblMoreInfos");
            
            
            this.lblAmountToBePaid = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element) (this), "lblAmountToBePaid");
            
            
            // These MoneyEntry fields hold masked amounts. ConfirmPayment strips every non-digit
            // from their text and divides by 100, so the text is treated as a count of cents.
            this.txtAmountToBePaid = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::PRIBETRO.App.MoneyEntry>((global::Xamarin.Forms.Element) (this), "txtAmountToBePaid");
            
            
            this.lblNominalValue = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element) (this), "lblNominalValue");
            
            
            this.txtNominalValue = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::PRIBETRO.App.MoneyEntry>((global::Xamarin.Forms.Element) (this), "txtNominalValue");
            
            
            this.lblFineValue = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element) (this), "lblFineValue");
            
            
            this.txtFineValue = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::PRIBETRO.App.MoneyEntry>((global::Xamarin.Forms.Element) (this), "txtFineValue");
            
            
            this.lblInterestValue = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element) (this), "lblInterestValue");
            
            
            this.txtInterestValue = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::PRIBETRO.App.MoneyEntry>((global::Xamarin.Forms.Element) (this), "txtInterestValue");
            
            
            this.lblDiscountValue = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element) (this), "lblDiscountValue");
            
            
            this.txtDiscountValue = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::PRIBETRO.App.MoneyEntry>((global::Xamarin.Forms.Element) (this), "txtDiscountValue");
            
            
            this.lblMaxPaymentValue = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element) (this), "lblMaxPaymentValue");
            
            
            this.txtMaxPaymentValue = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::PRIBETRO.App.MoneyEntry>((global::Xamarin.Forms.Element) (this), "txtMaxPaymentValue");
            
            
            this.lblMinPaymentValue = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element) (this), "lblMinPaymentValue");
            
            
            this.txtMinPaymentValue = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::PRIBETRO.App.MoneyEntry>((global::Xamarin.Forms.Element) (this), "txtMinPaymentValue");
            
            
            this.lblTag = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element) (this), "lblTag");
            
            
            this.boxTags = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.BoxView>((global::Xamarin.Forms.Element) (this), "boxTags");
            
            
            this.imgAdd = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>((global::Xamarin.Forms.Element) (this), "imgAdd");
            
            
            this.stkTagsSelect = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>((global::Xamarin.Forms.Element) (this), "stkTagsSelect");
            
            
            this.btnImages = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::PRIBETRO.App.BtnWithBorderRadius>((global::Xamarin.Forms.Element) (this), "btnImages");
            
            
            this.btnConfirmPayment = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::PRIBETRO.App.BtnWithBorderRadius>((global::Xamarin.Forms.Element) (this), "btnConfirmPayment");
            
            
            this.absLoading = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>((global::Xamarin.Forms.Element) (this), "absLoading");
            
            
            this.lblLoading = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element) (this), "lblLoading");
            
            
            this.overlayMask = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.BoxView>((global::Xamarin.Forms.Element) (this), "overlayMask");
            
            
        }

        /// <summary>
        /// Pulses the subtitle to draw attention. It fades to full opacity in 250 ms, then
        /// alternates between 0.5 and 1 twice at 500 ms per step, ending fully opaque after 2250 ms
        /// in total. Being async void, it cannot be awaited, so the animation runs alongside
        /// whatever the caller does next.
        /// </summary>
        private async void AnimateSubtitle()
        {
            await pageSubtitle.FadeTo(1, 250, Easing.CubicInOut);
            await pageSubtitle.FadeTo(0.5, 500, Easing.CubicInOut);
            await pageSubtitle.FadeTo(1, 500, Easing.CubicInOut);
            await pageSubtitle.FadeTo(0.5, 500, Easing.CubicInOut);
            await pageSubtitle.FadeTo(1, 500, Easing.CubicInOut);
        }

        /// <summary>
        /// Resolves the bank name for the slip's bank code and stores it on BarcodeInfos before
        /// SetInfosBank is called to display it.
        /// </summary>
        private async void LoadBankInfos()
        {
            try
            {
                // Set before the await, so the identification block is visible while the bank
                // request is in flight.
                stkIdentification.IsVisible = true;
                var jsonBank = await AuthorizationService.GetBankAsync(BarcodeInfos.BankCode);
                if (jsonBank.Success)
                {
                    BarcodeInfos.BankName = jsonBank.Bank.Name;
                    SetInfosBank();
                }
                else
                {
                    // An unsuccessful response leaves BankName unchanged and sends the whole
                    // response to the error page instead of showing an alert.
                    NavigationService.GoToErrorPage(jsonBank);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the request, including any thrown inside SetInfosBank, surface
                // only as this alert, because an async void method has no caller to rethrow to.
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
        }

        /// <summary>
        /// Switches the page to the concessionaire layout. It relabels the bank heading and swaps
        /// the identification block for the concessionaire block. It then shows the masked
        /// digitable line and tries to resolve the concessionaire's name.
        /// </summary>
        private async void LoadConcessionaireInfos()
        {
            try
            {
                lblBank.Text = AppMsg.APP0139;
                stkConcessionaire.IsVisible = true;
                stkIdentification.IsVisible = false;

                // The builder is seeded with the slip's digitable line and then asked for the
                // concessionaire mask, so the label shows the formatted line rather than the raw
                // text.
                var barcodeBuilder = new BarcodeBuilder();
                barcodeBuilder.SetCodeClean(BarcodeInfos.DigitableLine);
                lblBankInfo.Text = BarcodeInfos.BankName;
                lblDigitableLine.Text = barcodeBuilder.SetMaskBoletoConcessionaria();
                // SetTextFields runs before the concessionaire request, so the form is filled even
                // when that request fails or throws.
                SetTextFields();

                // With no concessionaire code, no request is made and lblConcessionaireInfo keeps
                // its current text.
                if (BarcodeInfos.ConcessionaireCode != null)
                {
                    var jsonConcessionaire = await PaymentService.GetConcessionaireAsync(BarcodeInfos.ConcessionaireCode, BarcodeInfos.ConcessionaireSegment);
                    // Only a response whose Success converts to true overwrites the stored
                    // concessionaire name.
                    if (Convert.ToBoolean(jsonConcessionaire.Success))
                    {
                        BarcodeInfos.ConcessionaireName = jsonConcessionaire.Name;
                    }
                    // Runs whether or not the lookup succeeded; after a failed lookup the label
                    // shows whatever ConcessionaireName already held.
                    lblConcessionaireInfo.Text = BarcodeInfos.ConcessionaireName;
                }

                // Reached with or without a concessionaire code, so the bank details are hidden on
                // every path that does not throw before this line.
                HideOrShowBankInfos(false);
            }
            catch (Exception ex)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
        }

        /// <summary>
        /// Validates the form and checks the schedule through OverCuttingSchedule. It then builds
        /// the boleto payment request and replaces the main page with Finalization, which carries
        /// the request.
        /// </summary>
        private async void ConfirmPayment()
        {
            try
            {
                // DisabledContent runs before any await. Each early exit below either calls
                // EnableContent or relies on CheckFields to undo it.
                DisabledContent();

                // When validation fails CheckFields re-enables the content before its alert, so the
                // user can correct the form and confirm again.
                if (!await CheckFields())
                    return;

                // A false result stops the flow with the form re-enabled and nothing sent.
                if (!await OverCuttingSchedule())
                {
                    EnableContent();
                    return;
                }

                // Money fields are read by removing every non-digit and dividing by 100m; for
                // example, "R$ 1.234,56" becomes "123456" and then 1234.56. ExtraValue is the sum
                // of the fine and interest fields, so "2,00" and "0,35" give 2.35.
                var inputPaymentBoletoModel = new InputPaymentBoletoModel
                {
                    TaxNumber = LoginProvider.SocialSecurity,
                    PersonGroupId = LoginProvider.CurrentPersonGroupId,
                    Barcode = BarcodeInfos.Barcode,
                    AmountToBePaid = Convert.ToDecimal(Regex.Replace(txtAmountToBePaid.Text, "[^\\d]", "")) / 100m,
                    PrincipalValue = Convert.ToDecimal(Regex.Replace(txtNominalValue.Text, "[^\\d]", "")) / 100m,
                    DiscountValue = Convert.ToDecimal(Regex.Replace(txtDiscountValue.Text, "[^\\d]", "")) / 100m,
                    ExtraValue = Convert.ToDecimal(Regex.Replace(txtFineValue.Text, "[^\\d]", "")) / 100m
                               + Convert.ToDecimal(Regex.Replace(txtInterestValue.Text, "[^\\d]", "")) / 100m
                };
                // A non-null ExpectedPaymentDate takes precedence over the date picked in
                // dtPaymentDate.
                inputPaymentBoletoModel.PaymentDate = ExpectedPaymentDate ?? dtPaymentDate.Date;
                inputPaymentBoletoModel.DueDate = txtDueDate.Date;
                inputPaymentBoletoModel.UseIpAddress = IPProvider.IP;
                inputPaymentBoletoModel.Tags = tags;
                // A new GUID is generated on each confirmation, so two confirmations of the same
                // slip carry different identifiers.
                inputPaymentBoletoModel.Identifier = Guid.NewGuid().ToString();
                inputPaymentBoletoModel.BeneficiaryTaxNumber = txtBeneficiaryTaxNumber.Text;
                inputPaymentBoletoModel.BeneficiaryName = txtBeneficiaryName.Text;
                inputPaymentBoletoModel.PayerTaxNumber = txtPayerTaxNumber.Text;
                inputPaymentBoletoModel.PayerName = txtPayerName.Text;
                inputPaymentBoletoModel.Bank = LoginProvider.Bank;
                inputPaymentBoletoModel.BankBranch = LoginProvider.BankBranch;
                inputPaymentBoletoModel.BankAccount = LoginProvider.BankAccount;
                inputPaymentBoletoModel.BankAccountDigit = LoginProvider.BankAccountDigit;
                // Images come from inputPaymentImageModel, which this method reads but does not
                // fill.
                inputPaymentBoletoModel.Images = inputPaymentImageModel.Images;

                // Closes the master-detail flyout before the main page is replaced.
                App.MasterDetailPage.IsPresented = false;

                // The model and the automatic-authorization result travel as named parameters. The
                // keys are plain strings, so a rename on either side is not caught at compile
                // time.
                var paymentParam = new NavigationParam("InputPaymentBoletoModel", inputPaymentBoletoModel);
                var authorizationParam = new NavigationParam("JsonCheckAutomaticAuthorization", Payment.JsonCheckAutomaticAuthorization);
                NavigationService.SetMainPage<Finalization>(new NavigationParam[] { paymentParam, authorizationParam });

                // The content is re-enabled before the navigation stack is popped back to its root
                // page.
                EnableContent();
                await Navigation.PopToRootAsync();
            }
            catch (Exception ex)
            {
                // Re-enabling here means that a failure anywhere after validation, including in
                // the decimal conversions, leaves the form usable when the alert appears.
                EnableContent();
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
        }
    }
}
