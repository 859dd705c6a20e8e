/*
 * Event handlers for the DARF payment page. The pay button runs the form checks in a fixed order
 * and shows an alert for the first one that fails. Once every check passes, it builds a
 * PaymentDarfModel and pushes the confirmation page, passing the same image model that the image
 * button hands to the upload page. That shared model lets images added during upload reach the
 * confirmation step. A separate method pulses the subtitle's opacity.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Payment;
using PRIBETRO.App.Resources;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Payment.DARF
{
    public partial class PaymentDarf : ContentPage
    {
        /// <summary>
        /// The subtitle fades to full opacity over 250 ms, then goes to half and back twice at 500
        /// ms per step, about 2.25 s in all. It always ends fully visible. Because the method is
        /// async void, callers cannot await it.
        /// </summary>
        private async void AnimationLoading()
        {
            await pageSubtitle.FadeTo(1, 250, Easing.CubicInOut);
            await pageSubtitle.FadeTo(.5, 500, Easing.CubicInOut);
            await pageSubtitle.FadeTo(1, 500, Easing.CubicInOut);
            await pageSubtitle.FadeTo(.5, 500, Easing.CubicInOut);
            await pageSubtitle.FadeTo(1, 500, Easing.CubicInOut);
        }

        protected async void OnBtnToPay_Clicked(object sender, EventArgs e)
        {
            // The validator result is stored here, so true means the document is valid and false
            // triggers the APP0195 alert below.
            var containsError = true;

            // The button is disabled before any await so taps during an alert or navigation cannot
            // start a second submission. Every branch re-enables it.
            btnToPay.IsEnabled = false;

            //Verifica qual a DARF selecionada
            if (pickerDarfType.SelectedIndex < 0)
            {
                // A negative SelectedIndex means no DARF type was picked.
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0138, AppMsg.APP_AlertActionTextOkay);
                btnToPay.IsEnabled = true;
            }
            //Verificar se o campo CNPJ/CPF do contribuite foi preenchido
            else if (string.IsNullOrEmpty(txtContributorIdentification.Text))
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0119, AppMsg.APP_AlertActionTextOkay);
                btnToPay.IsEnabled = true;
            }
            //Verifica se o CPF/CNPJ do contribuite tem ao menos 11 caracteres
            else if (txtContributorIdentification.Text.Length < 11)
            {
                // The length is measured on the raw text, so mask characters count toward it. For
                // example, "123.456.78" has 10 characters and fails here.
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0119, AppMsg.APP_AlertActionTextOkay);
                btnToPay.IsEnabled = true;
            }
            //Verifica se o campo Valor Principal foi preenchido
            else if (txtPrincipalValue.Value <= 0)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0120 , AppMsg.APP_AlertActionTextOkay);
                btnToPay.IsEnabled = true;
            }
            //Verifica se o campo Código de Receita foi preenchido
            else if (txtRevenueCode.Text == null)
            {
                // Only null is caught here. An empty string reaches the next check and fails there
                // with APP0122.
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0121, AppMsg.APP_AlertActionTextOkay);
                btnToPay.IsEnabled = true;
            }
            // Verifica se o campo Código de Receita têm 4 caracteres
            else if (txtRevenueCode.Text.Length != 4)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0122, AppMsg.APP_AlertActionTextOkay);
                btnToPay.IsEnabled = true;
            }
            else
            {
                //Verificar se o CPF/CNPJ do contribuite é válido
                var contributorIdentification = System.Text.RegularExpressions.Regex.Replace(txtContributorIdentification.Text, "[^\\d]", "");

                //Valida se esta´passando um Cpf valido
                if (contributorIdentification.Length <= 11)
                {
                    // Only digits are kept. Eleven or fewer digits go to the CPF check, and more
                    // go to the CNPJ check. For example, "12.345.678/0001-90" becomes 14 digits
                    // and goes to IsCnpj.
                    containsError = Validation.IsCpf(contributorIdentification);
                }
                else //Valida se esta passando um CNPJ valido
                {
                    containsError = Validation.IsCnpj(contributorIdentification);
                }

                if(containsError == false)
                {
                    await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0195, AppMsg.APP_AlertActionTextOkay);
                    btnToPay.IsEnabled = true;
                }
                else
                {
                    // The empty default means the model never receives a null reference number.
                    string referenceNumber = string.Empty;
                    if (!string.IsNullOrEmpty(txtReferenceNumber.Text))
                    {
                        referenceNumber = txtReferenceNumber.Text.ToString();
                    }

                    // The model keeps the formatted identification text, not the stripped digits.
                    // DarfType holds the picker index. CalculationPeriod uses DateTime.ToString,
                    // so its format follows the current culture. Each successful submit gets a new
                    // GUID.
                    var model = new PaymentDarfModel
                    {
                        Login = LoginProvider.SocialSecurity,
                        ContributorIdentification = txtContributorIdentification.Text,
                        DarfType = pickerDarfType.SelectedIndex,
                        CalculationPeriod = dtCalculationPeriod.Date.ToString(),
                        RevenueCode = txtRevenueCode.Text,
                        PrincipalValue = txtPrincipalValue.Value,
                        FineValue = txtFineValue.Value,
                        InterestValue = txtInterestValue.Value,
                        ReferenceNumber = referenceNumber,
                        DueDate = dtDueDate.Date,
                        PaymentDate = dtPaymentDate.Date,
                        Tags = tags,
                        Description = txtDescription.Text,
                        Identifier = Guid.NewGuid().ToString()
                    };

                    ////Vai para a proxima página passando a model para a mesma
                    await Navigation.PushAsync(new ConfirmPaymentDarf(model, inputPaymentImageModel));

                    // The button is re-enabled only after PushAsync completes, so the user can
                    // submit again after returning from the confirmation page.
                    btnToPay.IsEnabled = true;
                }
                
            }
        }

        //Método para adicionar uma Imagem
        protected async void NewPaymentImage_Clicked(object sender, EventArgs e)
        {
            //Abre pagina para adicionar Imagens
            await Navigation.PushAsync(new Views.UploadImages.UploadImages(this, inputPaymentImageModel, ImageType.Darf));
        }
    }
}
