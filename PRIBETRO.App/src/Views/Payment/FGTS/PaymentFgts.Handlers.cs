/*
 * Backs the FGTS payment form page. The named XAML controls are bound to fields, and every handler
 * reads them. The pay handler checks each input in a fixed order and turns the digitable line into
 * a barcode. It then builds an InputPaymentFgtsModel and opens the confirmation page. Other
 * handlers strip line breaks from the description, adjust the tag layout and open image upload.
 * The fields tags, inputPaymentImageModel, digitableLineCompleted and barcodeBuilder are read here
 * but never assigned.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models;
using PRIBETRO.App.Models.Payment;
using PRIBETRO.App.Services;
using PRIBETRO.App.Resources;
using ZXing.Net.Mobile.Forms;

namespace PRIBETRO.App.Views.Payment.FGTS
{
    public partial class PaymentFgts : ContentPage
    {
        #region InitComponentRuntime

        /// <summary>
        /// Loads the page's XAML, then looks up each named element into its field. FindByName can
        /// only find names after LoadFromXaml has run. The handlers below use these fields, so this
        /// must run before any of them fire. A name missing from the XAML leaves its field null.
        /// </summary>
        private void __InitComponentRuntime()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(PaymentFgts));
            pageSubtitle = this.FindByName<global::Xamarin.Forms.StackLayout>("pageSubtitle");
            lblpageSubtitle = this.FindByName<global::Xamarin.Forms.Label>("lblpageSubtitle");
            lblInfosPayment = this.FindByName<global::Xamarin.Forms.Label>("lblInfosPayment");
            lblFgtsIdentifier = this.FindByName<global::Xamarin.Forms.Label>("lblFgtsIdentifier");
            txtFgtsIdentifier = this.FindByName<global::Xamarin.Forms.Entry>("txtFgtsIdentifier");
            lblContributorTaxNumber = this.FindByName<global::Xamarin.Forms.Label>("lblContributorTaxNumber");
            txtContributorTaxNumber = this.FindByName<global::Xamarin.Forms.Entry>("txtContributorTaxNumber");
            lblCodeRevenue = this.FindByName<global::Xamarin.Forms.Label>("lblCodeRevenue");
            txtCodeRevenue = this.FindByName<global::Xamarin.Forms.Entry>("txtCodeRevenue");
            lblDigitableLine = this.FindByName<global::Xamarin.Forms.Label>("lblDigitableLine");
            txtLinhaDigitavel1 = this.FindByName<global::Xamarin.Forms.Editor>("txtLinhaDigitavel1");
            txtLinhaDigitavel2 = this.FindByName<global::Xamarin.Forms.Editor>("txtLinhaDigitavel2");
            txtLinhaDigitavel3 = this.FindByName<global::Xamarin.Forms.Editor>("txtLinhaDigitavel3");
            txtLinhaDigitavel4 = this.FindByName<global::Xamarin.Forms.Editor>("txtLinhaDigitavel4");
            lblPaymentDate = this.FindByName<global::Xamarin.Forms.Label>("lblPaymentDate");
            dtPaymentDate = this.FindByName<CustomDatePicker>("dtPaymentDate");
            lblSocialConnectivityCode = this.FindByName<global::Xamarin.Forms.Label>("lblSocialConnectivityCode");
            txtSocialConnectivityCode = this.FindByName<global::Xamarin.Forms.Entry>("txtSocialConnectivityCode");
            lblSocialConnectivityDigit = this.FindByName<global::Xamarin.Forms.Label>("lblSocialConnectivityDigit");
            txtSocialConnectivityDigit = this.FindByName<global::Xamarin.Forms.Entry>("txtSocialConnectivityDigit");
            lblPrincipalValue = this.FindByName<global::Xamarin.Forms.Label>("lblPrincipalValue");
            txtPrincipalValue = this.FindByName<MoneyEntry>("txtPrincipalValue");
            lblInfos = this.FindByName<global::Xamarin.Forms.Label>("lblInfos");
            lblDescription = this.FindByName<global::Xamarin.Forms.Label>("lblDescription");
            txtDescription = this.FindByName<global::Xamarin.Forms.Entry>("txtDescription");
            lblTag = this.FindByName<global::Xamarin.Forms.Label>("lblTag");
            boxTags = this.FindByName<global::Xamarin.Forms.BoxView>("boxTags");
            imgAdd = this.FindByName<global::Xamarin.Forms.Image>("imgAdd");
            stkTagsSelect = this.FindByName<global::Xamarin.Forms.StackLayout>("stkTagsSelect");
            btnImages = this.FindByName<BtnWithBorderRadius>("btnImages");
            btnToPay = this.FindByName<BtnWithBorderRadius>("btnToPay");
            absLoading = this.FindByName<global::Xamarin.Forms.StackLayout>("absLoading");
            lblLoading = this.FindByName<global::Xamarin.Forms.Label>("lblLoading");
            overlayMask = this.FindByName<global::Xamarin.Forms.BoxView>("overlayMask");
        }
        #endregion

        #region DisplayErrorAlert

        /// <summary>
        /// Shows a generic error alert. Because it is async void, a caller cannot await it and gets
        /// control back before the alert is dismissed.
        /// </summary>
        private async void DisplayErrorAlert()
        {
            await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0130, AppMsg.APP_AlertActionTextOkay);
        }

        #endregion

        #region btnToPay_Clicked

        /// <summary>
        /// Checks the inputs in order and stops at the first failure with an alert. The button
        /// stays disabled while the handler runs, so repeated taps can't start a second submission.
        /// It is re-enabled before each early return and after the push to the confirmation page.
        /// </summary>
        private async void btnToPay_Clicked(Object sender, EventArgs e)
        {
            btnToPay.IsEnabled = false;

            if (String.IsNullOrEmpty(txtFgtsIdentifier.Text))
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0315, AppMsg.APP_AlertActionTextOkay);

                btnToPay.IsEnabled = true;
                return;
            }

            if (!String.IsNullOrEmpty(txtContributorTaxNumber.Text))
            {
                // Removes every non-digit so mask characters don't count toward the length. For
                // example, "12.345.678/0001-90" becomes "12345678000190", which has 14 digits.
                string taxNumber = Regex.Replace(txtContributorTaxNumber.Text, @"[^\d]", "");

                // The digit count picks the check: 12 or fewer digits are checked as a CEI, more
                // as a CNPJ. Text with no digits at all leaves an empty string of length 0, which
                // goes to the CEI check.
                if (taxNumber.Length <= 12)
                {
                    if (!Validation.IsCei(taxNumber))
                    {
                        await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0346, AppMsg.APP_AlertActionTextOkay);

                        btnToPay.IsEnabled = true;
                        return;
                    }
                }
                else
                {
                    if (!Validation.IsCnpj(taxNumber))
                    {
                        await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0346, AppMsg.APP_AlertActionTextOkay);

                        btnToPay.IsEnabled = true;
                        return;
                    }
                }
            }
            else
            {
                // A missing tax number gets the same message, APP0346, as an invalid one.
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0346, AppMsg.APP_AlertActionTextOkay);

                btnToPay.IsEnabled = true;
                return;
            }

            if (string.IsNullOrEmpty(txtCodeRevenue.Text))
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0035, AppMsg.APP_AlertActionTextOkay);

                btnToPay.IsEnabled = true;
                return;
            }

            // All four parts must be filled. The line converted below comes from
            // digitableLineCompleted, not from these editors directly.
            if (string.IsNullOrEmpty(txtLinhaDigitavel1.Text) ||
                string.IsNullOrEmpty(txtLinhaDigitavel2.Text) ||
                string.IsNullOrEmpty(txtLinhaDigitavel3.Text) ||
                string.IsNullOrEmpty(txtLinhaDigitavel4.Text))
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0033, AppMsg.APP_AlertActionTextOkay);

                btnToPay.IsEnabled = true;
                return;
            }

            // Separators are stripped before the line is matched to a module and turned into a
            // barcode, so "1234.5 678" and "12345678" give the same result. This runs once the
            // line fields are known to be filled.
            string digitableLine = digitableLineCompleted.Replace(".", "").Replace(" ", "");
            // The module is found from the cleaned line and handed to the builder. The resulting
            // myBarcode supplies both Barcode and DigitableLine for the model.
            var myModule = await ModuleBarcodeHelper.GetModule(digitableLine);
            BarcodeInfos myBarcode = barcodeBuilder.ConvertDigitableLineInBarcode(digitableLine, myModule);

            // DateTime.Today is midnight of the current day, so today's date passes and only
            // earlier dates are rejected.
            if (dtPaymentDate.Date < DateTime.Today)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0339, AppMsg.APP_AlertActionTextOkay);

                btnToPay.IsEnabled = true;
                return;
            }

            // The code must parse as a long, so "12a" fails with APP0320. No sign or range check
            // follows, so "-5" is accepted.
            long socialConnectivityCode;
            if (string.IsNullOrEmpty(txtSocialConnectivityCode.Text) ||
                !long.TryParse(txtSocialConnectivityCode.Text, out socialConnectivityCode))
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0320, AppMsg.APP_AlertActionTextOkay);

                btnToPay.IsEnabled = true;
                return;
            }

            // The digit only has to parse as an int; "12" or "-1" pass because there is no range
            // check.
            int socialConnectivityDigit;
            if (string.IsNullOrEmpty(txtSocialConnectivityDigit.Text) ||
                !int.TryParse(txtSocialConnectivityDigit.Text, out socialConnectivityDigit))
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0321, AppMsg.APP_AlertActionTextOkay);

                btnToPay.IsEnabled = true;
                return;
            }

            // The value must be strictly positive; 0.00 and negative amounts are rejected with
            // APP0322.
            if (txtPrincipalValue.Value <= 0.00m)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0322, AppMsg.APP_AlertActionTextOkay);

                btnToPay.IsEnabled = true;
                return;
            }

            // A null description is swapped for an empty string, so the model always carries a
            // string.
            if (txtDescription.Text == null)
            {
                txtDescription.Text = "";
            }

            // Identifier is a fresh GUID on each tap, so two submissions of the same data carry
            // different identifiers. The code and digit used here were parsed and checked above.
            var myInput = new InputPaymentFgtsModel()
            {
                Login = LoginProvider.SocialSecurity,
                Description = txtDescription.Text,
                FgtsIdentifier = txtFgtsIdentifier.Text,
                ContributorTaxNumber = txtContributorTaxNumber.Text,
                CodeRevenue = txtCodeRevenue.Text,
                Barcode = myBarcode.Barcode,
                DigitableLine = myBarcode.DigitableLine,
                PaymentDate = dtPaymentDate.Date,
                SocialConnectivityCode = socialConnectivityCode,
                SocialConnectivityDigit = socialConnectivityDigit,
                PrincipalValue = txtPrincipalValue.Value,
                Tags = tags,
                Identifier = Guid.NewGuid().ToString(),
                FromBank = LoginProvider.Bank,
                FromBankBranch = LoginProvider.BankBranch,
                FromBankAccount = LoginProvider.BankAccount,
                FromBankAccountDigit = LoginProvider.BankAccountDigit
            };

            // Awaiting PushAsync waits only for the navigation, not for the confirmation page to
            // close. The line below re-enables the button once that page is shown.
            await Navigation.PushAsync(new ConfirmPaymentFgts(myInput, inputPaymentImageModel));

            btnToPay.IsEnabled = true;
        }

        #endregion

        #region txtDescription_TextChanged

        /// <summary>
        /// Removes every "\r\n" pair from the entry. Setting Text raises TextChanged again, but the
        /// new text has no pair left, so the second call changes nothing. A lone "\n" or "\r" is
        /// kept.
        /// </summary>
        private void txtDescription_TextChanged(Object sender, TextChangedEventArgs e)
        {
            if (e.NewTextValue.Contains("\r\n"))
            {
                ((Entry)sender).Text = ((Entry)sender).Text.Replace("\r\n", "");
            }
        }

        #endregion

        #region OnAppearing

        /// <summary>
        /// Calls only the base implementation; no extra setup runs when the page appears.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        #endregion

        #region lblpageSubtitle_SizeChanged

        /// <summary>
        /// When the subtitle label is at least twice the page width, the tag stack is set to
        /// StartAndExpand. Nothing here resets it later. Any exception is swallowed, so a failure
        /// leaves the layout unchanged without notice.
        /// </summary>
        private void lblpageSubtitle_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                if (lblpageSubtitle.Width >= Width * 2)
                {
                    stkTagsSelect.VerticalOptions = LayoutOptions.StartAndExpand;
                }
            }
            catch { }
        }

        /// <summary>
        /// Opens the upload page with this page, the image model and the Fgts image type. That same
        /// inputPaymentImageModel field is what btnToPay_Clicked passes to ConfirmPaymentFgts.
        /// </summary>
        private async void btnImages_Clicked(Object sender, EventArgs e)
        {
            await Navigation.PushAsync(new UploadImages.UploadImages(this, inputPaymentImageModel, ImageType.Fgts));
        }
        #endregion
    }
}
