/*
 * Checks the unnamed-card binding form one field at a time, then builds an
 * InputBindUnnamedCardModel from the entered values and pushes a ConfirmCardForm page with it. The
 * handler disables its button first and re-enables it on each return path, so the button stays off
 * while an alert or the navigation is awaited. The checks stop at the first failure with an error
 * alert, so their order decides which message the user sees.
 */
using System.Text.RegularExpressions;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Money.Card;
using PRIBETRO.App.Resources;
using Xamarin.Forms;

namespace PRIBETRO.App.Views.Money.Card
{
    public partial class CardForm : ContentPage
    {
        /// <summary>
        /// Runs as an async void event handler, so the awaits give control back to the UI loop and
        /// nothing returns a result to the caller.
        /// </summary>
        private async void btnBindUnnamedCard_OnClicked(object sender, System.EventArgs e)
        {
            btnBindUnnamedCard.IsEnabled = false;

            if (string.IsNullOrEmpty(txtHolderTaxNumber.Text))
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0119, AppMsg.APP_AlertActionTextOkay);
                btnBindUnnamedCard.IsEnabled = true;

                return;
            }

            // Keeps only the digits, so punctuation typed in the field does not count toward the
            // length. Eleven or fewer digits go to the CPF check and more go to the CNPJ check.
            // For example, 14 digits after stripping go to IsCnpj. Input with no digits becomes an
            // empty string, which is still passed to IsCpf.
            var holderTaxNumber = Regex.Replace(txtHolderTaxNumber.Text, "[^\\d]", "");

            if (holderTaxNumber.Length <= 11)
            {
                if (!Validation.IsCpf(holderTaxNumber))
                {
                    await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0119, AppMsg.APP_AlertActionTextOkay);
                    btnBindUnnamedCard.IsEnabled = true;

                    return;
                }
            }
            else
            {
                if (!Validation.IsCnpj(holderTaxNumber))
                {
                    await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0119, AppMsg.APP_AlertActionTextOkay);
                    btnBindUnnamedCard.IsEnabled = true;

                    return;
                }
            }

            if (string.IsNullOrEmpty(txtBarcode.Text))
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0770, AppMsg.APP_AlertActionTextOkay);
                btnBindUnnamedCard.IsEnabled = true;

                return;
            }

            if (string.IsNullOrEmpty(txtIdentityDocument.Text))
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0771, AppMsg.APP_AlertActionTextOkay);
                btnBindUnnamedCard.IsEnabled = true;

                return;
            }

            if (string.IsNullOrEmpty(txtNationality.Text))
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0772, AppMsg.APP_AlertActionTextOkay);
                btnBindUnnamedCard.IsEnabled = true;

                return;
            }

            if (string.IsNullOrEmpty(txtFullName.Text))
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0773, AppMsg.APP_AlertActionTextOkay);
                btnBindUnnamedCard.IsEnabled = true;

                return;
            }

            if (string.IsNullOrEmpty(txtMotherName.Text))
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0774, AppMsg.APP_AlertActionTextOkay);
                btnBindUnnamedCard.IsEnabled = true;

                return;
            }

            // A null Key means no option has been chosen in the picker. The gender and marital
            // status checks both show APP0775.
            if (pickerGender.Selected.Key == null)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0775, AppMsg.APP_AlertActionTextOkay);
                btnBindUnnamedCard.IsEnabled = true;

                return;
            }

            if (pickerMaritalStatus.Selected.Key == null)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0775, AppMsg.APP_AlertActionTextOkay);
                btnBindUnnamedCard.IsEnabled = true;

                return;
            }

            if (string.IsNullOrEmpty(txtMail.Text))
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0776, AppMsg.APP_AlertActionTextOkay);
                btnBindUnnamedCard.IsEnabled = true;

                return;
            }

            if (string.IsNullOrEmpty(txtPhone.Text))
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0777, AppMsg.APP_AlertActionTextOkay);
                btnBindUnnamedCard.IsEnabled = true;

                return;
            }

            // The birth date must be strictly earlier than today. A date equal to today is
            // rejected along with future dates.
            if (dtBirthDate.Date >= System.DateTime.Today)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0778, AppMsg.APP_AlertActionTextOkay);
                btnBindUnnamedCard.IsEnabled = true;

                return;
            }

            // HolderTaxNumber takes the field text as typed, not the digits-only holderTaxNumber
            // used for validation. The Value of each picker is cast to the matching Code enum.
            var input = new InputBindUnnamedCardModel
            {
                IdentifierCard = txtBarcode.Text,
                HolderTaxNumber = txtHolderTaxNumber.Text,
                IdentityDocument = txtIdentityDocument.Text,
                Nationality = txtNationality.Text,
                FullName = txtFullName.Text,
                MotherName = txtMotherName.Text,
                Gender = (Code.GenderType)pickerGender.Selected.Value,
                MaritalStatus = (Code.MaritalStatusType)pickerMaritalStatus.Selected.Value,
                BirthDate = dtBirthDate.Date,
                Mail = txtMail.Text,
                Phone = txtPhone.Text
            };

            // The button is re-enabled once PushAsync completes, which means after the
            // confirmation page is pushed and not when that page is closed.
            await Navigation.PushAsync(new ConfirmCardForm(input));
            btnBindUnnamedCard.IsEnabled = true;
        }
    }
}
