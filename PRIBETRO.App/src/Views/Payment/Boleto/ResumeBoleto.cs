/*
 * Handles part of a boleto payment summary page: it opens the image upload page for the scanned
 * slip, validates the entered amounts and tax numbers, and checks same-day payments against an
 * expected payment date from the payment service. Both checks show their own alerts and return a
 * boolean, so a caller continues only on true.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PRIBETRO.App.Services;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Code;
using System.Threading.Tasks;
using PRIBETRO.App.Views.UploadImages;

namespace PRIBETRO.App.Views.Payment.Boleto
{
    public partial class ResumeBoleto : ContentPage
    {
        /// <summary>
        /// While the isInCall flag is set, further calls return at once; the finally block clears
        /// it even if navigation throws.
        /// </summary>
        public async void CallBarcodeAction()
        {
            var obj = new object();
            lock (obj)
                if (isInCall)
                    return;
                else
                    isInCall = true;

            try
            {

                var imageType = Code.ImageType.BankTitle;

                // The digitable line's length picks the image type: 48 characters gives a
                // concessionaire title, any other length keeps the bank title.
                if (BarcodeInfos.DigitableLine.Length == 48)
                    imageType = Code.ImageType.ConcessionaireTitle;

                await Navigation.PushAsync(new UploadImages.UploadImages(this, inputPaymentImageModel, imageType));
            }
            finally
            {
                lock (obj)
                    isInCall = false;
            }

        }

        /// <summary>
        /// Checks run in order and stop at the first failure, which re-enables the page content,
        /// shows its alert and returns false.
        /// </summary>
        private async Task<bool> CheckFields()
        {
            var decAmount = Utils.GetDecimalFromStringWithMask(txtAmountToBePaid.Text);

            if (decAmount <= decimal.Zero)
            {
                EnableContent();

                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0129, AppMsg.APP_AlertActionTextOkay);

                return false;
            }

            // The amount must be strictly greater than the discount; an amount of 10.00 with a
            // discount of 10.00 fails.
            if (decAmount <= Utils.GetDecimalFromStringWithMask(txtDiscountValue.Text))
            {
                EnableContent();

                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0353, AppMsg.APP_AlertActionTextOkay);

                return false;
            }

            // Tax numbers are validated only when entered; an empty field passes.
            if (!String.IsNullOrEmpty(txtBeneficiaryTaxNumber.Text) && !this.validateTaxNumber(txtBeneficiaryTaxNumber.Text))
            {
                EnableContent();
                
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0280, AppMsg.APP_AlertActionTextOkay);
                
                return false;
            }

            if (!String.IsNullOrEmpty(txtPayerTaxNumber.Text) && !this.validateTaxNumber(txtPayerTaxNumber.Text))
            {
                EnableContent();

                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0281, AppMsg.APP_AlertActionTextOkay);

                return false;
            }

            return true;
        }

        private async Task<bool> OverCuttingSchedule()
        {
             
            // Only same-day payments are checked against the cut-off; any other date passes
            // without a service call, and the picked date is the one paid.
            this.ExpectedPaymentDate = null;
            if (dtPaymentDate.Date != DateTime.Now.Date)
                return true;

            this.ExpectedPaymentDate = await PaymentService.GetExpectedDatePaymentAsync(DateTime.Now, BarcodeInfos.Barcode); 

            // A null expected date makes this comparison false, so the alert is shown.
            if ((DateTime.Now.Date) == this.ExpectedPaymentDate?.Date)
            {
                return true;
            }
            else
            {
                // Returns true when the user chooses Okay and false on cancel, so proceeding past
                // the cut-off is up to the user.
                return await DisplayAlert(AppMsg.AppAlertAttention, AppMsg.AppAlertPaymentOverCuttingSchedule, AppMsg.APP_AlertActionTextOkay, AppMsg.ActionCancelation);
            }

        }
    }
}
