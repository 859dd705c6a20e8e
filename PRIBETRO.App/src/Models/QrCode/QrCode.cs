/*
 * Pairs a ZXing QR image view with a separate value string.
 */
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace PRIBETRO.App.Models.QrCode
{
    public class QrCode
    {
        public ZXingBarcodeImageView qrCode;
        public string QrCodevalue;
        /// <summary>
        /// Builds a view that fills and expands its layout and renders barcodeValue as a 500 by 500
        /// QR code with no margin; value is stored as given and is not what the image encodes.
        /// </summary>
        public QrCode(string barcodeValue, string value)
        {
            this.qrCode = new ZXingBarcodeImageView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            this.qrCode.BarcodeFormat = ZXing.BarcodeFormat.QR_CODE;
            this.qrCode.BarcodeOptions.Width = 500;
            this.qrCode.BarcodeOptions.Height = 500;
            this.qrCode.BarcodeOptions.Margin = 0;

            this.qrCode.BarcodeValue = barcodeValue;
            this.QrCodevalue = value;
        }
    }
}
