/*
 * Handles the two button taps on the GARE payment page. The pay handler checks the form fields in
 * a fixed order and stops at the first failure with an error alert. When every check passes, it
 * builds an InputPaymentGareModel from the fields and the bank details held on LoginProvider, then
 * opens ConfirmPaymentGare with that model and inputPaymentImageModel. The images handler opens
 * the upload page with the same inputPaymentImageModel field, so images added there go to the
 * confirmation page along with the model. The pay button stays disabled while the checks run and
 * is re-enabled on every exit path.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Payment;
using PRIBETRO.App.Resources;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Payment.GARE
{
    public partial class PaymentGare : ContentPage
    {
        private async void btnToPay_Clicked(object sender, EventArgs e)
        {
            // Disabling the button first blocks a second tap while the awaited alerts or
            // navigation are pending, so each early return below must re-enable it.
            btnToPay.IsEnabled = false;

            if (txtContributorTaxNumber.Text == null)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0119, AppMsg.APP_AlertActionTextOkay);
                btnToPay.IsEnabled = true;
                return;
            }

            // Removes every non-digit, so "123.456.789-09" becomes "12345678909" (11 digits); the
            // digit count then picks the check.
            string strCpfCnpj = Regex.Replace(txtContributorTaxNumber.Text, "[^\\d]", "");

            // Eleven or fewer digits are checked as a CPF, including an empty result when no
            // digits were typed. Anything longer, such as 14 digits, is checked as a CNPJ.
            if (strCpfCnpj.Length <= 11)
            {
                if (!Validation.IsCpf(strCpfCnpj))
                {
                    await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0119, AppMsg.APP_AlertActionTextOkay);
                    btnToPay.IsEnabled = true;
                    return;
                }
            }
            else
            {
                if (!Validation.IsCnpj(strCpfCnpj))
                {
                    await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0119, AppMsg.APP_AlertActionTextOkay);
                    btnToPay.IsEnabled = true;
                    return;
                }
            }

            // Only dates compare here, so a due date of today passes and yesterday fails.
            if (dtDueDate.Date < DateTime.Today)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0223, AppMsg.APP_AlertActionTextOkay);
                btnToPay.IsEnabled = true;
                return;
            }

            if (string.IsNullOrEmpty(txtCodeRevenue.Text))
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0035, AppMsg.APP_AlertActionTextOkay);
                btnToPay.IsEnabled = true;
                return;
            }
            else if (txtCodeRevenue.Text.Length != 4)
            {
                // The length counts every character, not only digits, so "123" or "12345" land
                // here.
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0122, AppMsg.APP_AlertActionTextOkay);
                btnToPay.IsEnabled = true;
                return;
            }

            if (string.IsNullOrEmpty(txtStateRegistration.Text))
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0332, AppMsg.APP_AlertActionTextOkay);
                btnToPay.IsEnabled = true;
                return;
            }

            if (string.IsNullOrEmpty(txtActiveDebit.Text))
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0333, AppMsg.APP_AlertActionTextOkay);
                btnToPay.IsEnabled = true;
                return;
            }

            if (string.IsNullOrEmpty(txtQuoteNumberNotification.Text))
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0334, AppMsg.APP_AlertActionTextOkay);
                btnToPay.IsEnabled = true;
                return;
            }

            if (string.IsNullOrEmpty(txtReferenceNumber.Text))
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0036, AppMsg.APP_AlertActionTextOkay);
                btnToPay.IsEnabled = true;
                return;
            }
            else if (txtReferenceNumber.Text.Length < 7)
            {
                // Seven characters is the shortest input for which Substring(3, 4) below stays in
                // range.
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0038, AppMsg.APP_AlertActionTextOkay);
                btnToPay.IsEnabled = true;
                return;
            }
            else
            {
                // The first two characters are read as the month, and index 2 is skipped as a
                // separator. For example, "05/2024" gives 5.
                var txt = Convert.ToInt16(txtReferenceNumber.Text.Substring(0, 2));

                // The month must be 1 to 12, so "00/2024" and "13/2024" are rejected.
                if (txt == 0 || txt > 12)
                {
                    await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0038, AppMsg.APP_AlertActionTextOkay);
                    btnToPay.IsEnabled = true;
                    return;
                }

                // Characters 3 to 6 are read as the year. "05/2024" yields 2024, which passes,
                // while "05/1899" fails.
                if (Convert.ToInt16(txtReferenceNumber.Text.Substring(3, 4)) < 1900)
                {
                    await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0038, AppMsg.APP_AlertActionTextOkay);
                    btnToPay.IsEnabled = true;
                    return;
                }
            }


            // Only the principal must be positive. Fine and interest go into the model without
            // checks.
            if (txtPrincipalValue.Value <= 0)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0037, AppMsg.APP_AlertActionTextOkay);
                btnToPay.IsEnabled = true;
                return;
            }

            // The description is the only text field with no earlier check, so a null becomes ""
            // before it goes into the model.
            if (txtDescription.Text == null)
            {
                txtDescription.Text = "";
            }

            if (txtContributorTaxNumber.Text == null)
            {
                txtContributorTaxNumber.Text = "";
            }

            if (txtStateRegistration.Text == null)
            {
                txtStateRegistration.Text = "";
            }

            if (txtActiveDebit.Text == null)
            {
                txtActiveDebit.Text = "";
            }

            if (txtQuoteNumberNotification.Text == null)
            {
                txtQuoteNumberNotification.Text = "";
            }

            // ContributorTaxNumber takes the text as typed, with any punctuation, not the stripped
            // digits. Each tap that reaches here gets a new GUID as Identifier.
            InputPaymentGareModel inputPaymentGareModel = new InputPaymentGareModel
            {
                Login = LoginProvider.SocialSecurity,
                Description = txtDescription.Text,
                ContributorTaxNumber = txtContributorTaxNumber.Text,
                DueDate = dtDueDate.Date,
                CodeRevenue = txtCodeRevenue.Text,
                StateRegistration = txtStateRegistration.Text,
                ActiveDebit = txtActiveDebit.Text,
                ReferenceNumber = txtReferenceNumber.Text,
                QuoteNumberNotification = txtQuoteNumberNotification.Text,
                PrincipalValue = txtPrincipalValue.Value,
                FineValue = txtFineValue.Value,
                InterestValue = txtInterestValue.Value,
                PaymentDate = dtPaymentDate.Date,
                Tags = tags,
                Identifier = Guid.NewGuid().ToString(),
                FromBank = LoginProvider.Bank,
                FromBankBranch = LoginProvider.BankBranch,
                FromBankAccount = LoginProvider.BankAccount,
                FromBankAccountDigit = LoginProvider.BankAccountDigit
            };

            await Navigation.PushAsync(new ConfirmPaymentGare(inputPaymentGareModel, inputPaymentImageModel));

            // The button is re-enabled once the push completes, so it works again if the user
            // comes back to this page.
            btnToPay.IsEnabled = true;
        }

        private async void btnImages_Clicked(object sender, EventArgs e)
        {
            // Passing this page and the shared image model lets the upload page work on the same
            // instance that the pay handler later forwards.
            await Navigation.PushAsync(new UploadImages.UploadImages(this, inputPaymentImageModel, Code.ImageType.Gare));
        }
    }
}
