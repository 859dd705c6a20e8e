// Stand-in for the ZXing.Net.Mobile and ZXing.Net.Mobile.Forms packages (camera barcode scanner and
// barcode image view), which the package registry does not serve. There is no camera here: the scanner
// page reads the barcode text from ScannerSettings, which the headless host and the tests set.
using System.Collections.Generic;
using Xamarin.Forms;
using ZXing.Common;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public delegate CameraResolution CameraResolutionSelectorDelegate(List<CameraResolution> availableResolutions);

    public class CameraResolution
    {
        public int Width { get; set; }

        public int Height { get; set; }
    }

    public class MobileBarcodeScanningOptions
    {
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();

        public bool? AutoRotate { get; set; }

        public bool? TryHarder { get; set; }

        public bool? TryInverted { get; set; }

        public bool? UseFrontCameraIfAvailable { get; set; }

        public int DelayBetweenContinuousScans { get; set; }

        public CameraResolutionSelectorDelegate CameraResolutionSelector { get; set; }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// What is in front of the stand-in camera. Setting NextResult while a scanner page is showing and
    /// scanning reads it at once; otherwise the next scanner page reads it when it appears. A barcode is
    /// read once and the setting goes back to null.
    /// </summary>
    public static class ScannerSettings
    {
        static string nextResult;

        internal static ZXingScannerPage ActivePage;

        /// <summary>Barcode text the camera sees next; null means nothing in front of it.</summary>
        public static string NextResult
        {
            get { return nextResult; }
            set
            {
                nextResult = value;
                ActivePage?.ScanPending();
            }
        }

        /// <summary>Format reported with the text; when null, all-digit text of even length is ITF
        /// (the bank slip barcode) and anything else QR_CODE.</summary>
        public static BarcodeFormat? NextFormat { get; set; }

        internal static Result Take()
        {
            var text = nextResult;
            if (text == null)
                return null;
            nextResult = null;
            var format = NextFormat ?? (IsInterleavedDigits(text) ? BarcodeFormat.ITF : BarcodeFormat.QR_CODE);
            NextFormat = null;
            return new Result(text, null, null, format);
        }

        static bool IsInterleavedDigits(string text)
        {
            if (text.Length == 0 || text.Length % 2 != 0)
                return false;
            foreach (var c in text)
            {
                if (c < '0' || c > '9')
                    return false;
            }
            return true;
        }
    }

    public class ZXingScannerPage : ContentPage
    {
        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        bool? isScanning;
        bool shown;

        public ZXingScannerPage(MobileBarcodeScanningOptions options = null, View customOverlay = null)
        {
            Options = options ?? new MobileBarcodeScanningOptions();
            Overlay = customOverlay;
            if (customOverlay != null)
                Content = customOverlay;
        }

        public MobileBarcodeScanningOptions Options { get; }

        public View Overlay { get; }

        public string DefaultOverlayTopText { get; set; }

        public string DefaultOverlayBottomText { get; set; }

        public bool IsScanning
        {
            get { return isScanning == true; }
            set
            {
                isScanning = value;
                ScanPending();
            }
        }

        public void AutoFocus()
        {
            // The stand-in camera is always in focus.
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            shown = true;
            ScannerSettings.ActivePage = this;
            // Like the real page, scanning starts when the page appears unless the caller turned it off.
            if (isScanning != false)
                IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            shown = false;
            if (ScannerSettings.ActivePage == this)
                ScannerSettings.ActivePage = null;
            base.OnDisappearing();
        }

        internal void ScanPending()
        {
            if (!shown || isScanning != true)
                return;
            var result = ScannerSettings.Take();
            if (result != null)
                OnScanResult?.Invoke(result);
        }
    }

    public class ZXingBarcodeImageView : View
    {
        public static readonly BindableProperty BarcodeFormatProperty = BindableProperty.Create(
            nameof(BarcodeFormat), typeof(BarcodeFormat), typeof(ZXingBarcodeImageView), BarcodeFormat.QR_CODE);

        public static readonly BindableProperty BarcodeOptionsProperty = BindableProperty.Create(
            nameof(BarcodeOptions), typeof(EncodingOptions), typeof(ZXingBarcodeImageView),
            defaultValueCreator: bindable => new EncodingOptions());

        public static readonly BindableProperty BarcodeValueProperty = BindableProperty.Create(
            nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView), string.Empty);

        public BarcodeFormat BarcodeFormat
        {
            get { return (BarcodeFormat)GetValue(BarcodeFormatProperty); }
            set { SetValue(BarcodeFormatProperty, value); }
        }

        public EncodingOptions BarcodeOptions
        {
            get { return (EncodingOptions)GetValue(BarcodeOptionsProperty); }
            set { SetValue(BarcodeOptionsProperty, value); }
        }

        public string BarcodeValue
        {
            get { return (string)GetValue(BarcodeValueProperty); }
            set { SetValue(BarcodeValueProperty, value); }
        }
    }
}
