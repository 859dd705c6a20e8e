/*
 * Page where the user types a digitable line, which is resolved through a QrCodeBuilder and then
 * handed, with its result, to a ReceiveMoneyResume page; any exception from the lookup or the
 * navigation is shown as an alert.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PRIBETRO.App.Code;
using PRIBETRO.App.Services;
using System.Net.Http;
using PRIBETRO.App.Models.QrCode;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Helpers;

namespace PRIBETRO.App.Views.Transfer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DigitableLineQRCode : ContentPage
    {
        QrCodeBuilder qrCodeBuilder;
        public DigitableLineQRCode()
        {
            qrCodeBuilder = new QrCodeBuilder();

            // Named controls exist only after InitializeComponent, so the focus and label
            // assignments below must follow it.
            InitializeComponent();

            this.Title = AppMsg.APP0379;

            txtLinhaDigitavel.Focus();

            lblDigitableLine.Text = AppMsg.APP0033;
            lblLoading.Text = AppMsg.APP0026;
            btnConfirmTranferWithOutQrCode.Text = "Continuar";
        }

        private async void btnConfirmTranferWithOutQrCode_Clicked(object sender, EventArgs e)
        {
            try
            {
                var digitableLine = txtLinhaDigitavel.Text;
                // The entry text is passed on without any check.
                QrCodeReaded qrCodeReaded = await qrCodeBuilder.GetMoneyTransfered(digitableLine);

                await this.Navigation.PushAsync(new ReceiveMoneyResume(qrCodeReaded, digitableLine));
            }
            catch (Exception ex)
            {
                // The page stays open after an error, so the user can edit the line and retry.
                await DisplayAlert(AppMsg.APP0179, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
        }
    }
}
