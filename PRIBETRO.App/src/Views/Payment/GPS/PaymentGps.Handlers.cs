/*
 * Handles the two button taps on the GPS payment page. One tap opens the image upload page. The
 * other checks the form fields one at a time, stops at the first check that fails, shows an error
 * alert and re-enables the pay button. If every check passes, it builds an InputPaymentGpsModel
 * and opens the confirmation page. The page's inputPaymentImageModel field is handed to both the
 * upload page and the confirmation page.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PRIBETRO.App.Resources;
using PRIBETRO.App.Code;

using PRIBETRO.App.Models.Payment;
using PRIBETRO.App.Views.UploadImages;
using Plugin.Media.Abstractions;
using System.Text.RegularExpressions;

namespace PRIBETRO.App.Views.Payment.GPS
{
    public partial class PaymentGps : ContentPage
    {
        /// <summary>
        /// Passes this page, the shared inputPaymentImageModel and ImageType.Gps, so the upload
        /// page works on the same model object that the confirmation page receives later.
        /// </summary>
        private async void btnImages_Clicked(object sender, EventArgs e)
        {
             await Navigation.PushAsync(new UploadImages.UploadImages(this, inputPaymentImageModel, ImageType.Gps));
        }

        private async void btnToPay_Clicked(object sender, EventArgs e)
        {
            // Disabled first so repeated taps can't run overlapping checks or push the
            // confirmation page twice. Every early return re-enables it, and so does the end after
            // navigation.
            btnToPay.IsEnabled = false;

            // Only null is rejected here. An empty string passes on to the digit check below and
            // reaches IsCpf with zero digits.
            if(txtContributorTaxNumber.Text == null)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0119, AppMsg.APP_AlertActionTextOkay);
                btnToPay.IsEnabled = true;
                return;
            }
            else
            {
                // Strips every non-digit character, so "123.456.789-09" becomes "12345678909" (11
                // digits). The model still receives the unstripped text.
                var taxIdentifier = System.Text.RegularExpressions.Regex.Replace(txtContributorTaxNumber.Text, "[^\\d]", "");

                // Eleven digits or fewer goes to IsCpf and more than eleven goes to IsCnpj. The
                // ranges don't overlap, so exactly one of the two checks runs.
                if (taxIdentifier.Length <= 11)
                {
                    if (!Validation.IsCpf(taxIdentifier))
                    {
                        await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0119, AppMsg.APP_AlertActionTextOkay);
                        btnToPay.IsEnabled = true;
                        return;
                    }
                }
                if (taxIdentifier.Length > 11)
                {
                    if (!Validation.IsCnpj(taxIdentifier))
                    {
                        await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0119, AppMsg.APP_AlertActionTextOkay);
                        btnToPay.IsEnabled = true;
                        return;
                    }
                }
            }

            // Each check shows its own message and returns, so the order of the checks decides
            // which error the user sees first.
            if (string.IsNullOrEmpty(txtPaymentCode.Text))
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0342, AppMsg.APP_AlertActionTextOkay); btnToPay.IsEnabled = true;
                return;
            }

            if (string.IsNullOrEmpty(txtJurisdictionDate.Text))
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0343, AppMsg.APP_AlertActionTextOkay); btnToPay.IsEnabled = true;
                return;
            }

            if (string.IsNullOrEmpty(txtJurisdictionDate.Text))
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0036, AppMsg.APP_AlertActionTextOkay); btnToPay.IsEnabled = true;
                return;
            }

            // The field is read as MM/YYYY: at least seven characters, with the month in the first
            // two and the year at index 3 to 6. For example, "03/2021" gives month 3 and year
            // 2021.
            if (txtJurisdictionDate.Text.Length < 7)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0038, AppMsg.APP_AlertActionTextOkay); btnToPay.IsEnabled = true;
                return;
            }

            // Month 00 or anything above 12 is rejected. Non-digit characters make Convert.ToInt16
            // throw a FormatException.
            if (Convert.ToInt16(txtJurisdictionDate.Text.Substring(0, 2)) == 0 
                || Convert.ToInt16(txtJurisdictionDate.Text.Substring(0, 2)) > 12)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0038, AppMsg.APP_AlertActionTextOkay); btnToPay.IsEnabled = true;
                return;
            }

            // Substring(3, 4) takes the four year characters after the separator. Years below 1900
            // are rejected.
            if (Convert.ToInt16(txtJurisdictionDate.Text.Substring(3, 4)) < 1900)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0038, AppMsg.APP_AlertActionTextOkay); btnToPay.IsEnabled = true;
                return;
            }

            if (txtPrincipalValue.Value <= 0)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0345, AppMsg.APP_AlertActionTextOkay); btnToPay.IsEnabled = true;
                return;
            }

            // The date is compared with today at midnight, so today is accepted and only earlier
            // days fail. The due date below follows the same rule.
            if (dtPaymentDate.Date < DateTime.Today)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0339, AppMsg.APP_AlertActionTextOkay); btnToPay.IsEnabled = true;
                return;
            }

            if (dtDueDate.Date < DateTime.Today)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0223, AppMsg.APP_AlertActionTextOkay); btnToPay.IsEnabled = true;
                return;
            }

            // A new GUID string is made for each tap that gets this far, so each model gets a
            // distinct Identifier. The login, person group and source account fields come from
            // LoginProvider rather than from the form.
            var paymentGps = new InputPaymentGpsModel()
            {
                Login = LoginProvider.SocialSecurity,
                Identifier = Guid.NewGuid().ToString(),
                PersonGroupId = LoginProvider.CurrentPersonGroupId,                
                ContributorTaxNumber = txtContributorTaxNumber.Text,
                PaymentCode = txtPaymentCode.Text,
                PaymentDate = dtPaymentDate.Date,
                DueDate = dtDueDate.Date,
                JurisdictionDate = txtJurisdictionDate.Text,
                PrincipalValue = txtPrincipalValue.Value,
                OtherValues = txtOtherValues.Value,
                FineInterestValue =  txtFineInterestValue.Value,
                Description = txtDescription.Text,
                Tags = tags,
                FromBank = LoginProvider.Bank,
                FromBankBranch = LoginProvider.BankBranch,
                FromBankAccount = LoginProvider.BankAccount,
                FromBankAccountDigit = LoginProvider.BankAccountDigit,
            };

            // The button is re-enabled only after PushAsync completes, so it is usable again when
            // the user returns to this page.
            await Navigation.PushAsync(new ConfirmPaymentGps(paymentGps, inputPaymentImageModel));
            btnToPay.IsEnabled = true;
        }
    }
}
