/*
 * Shows a summary page for a generated QR code: the constructor fills titles and labels from
 * resource strings, adds the code's view and formatted value, then animates two elements in, and
 * the primary button replaces the main page with the index page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models;
using ZXing.Mobile;
using ZXing.Common;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using PRIBETRO.App.Services;
using PRIBETRO.App.Views.Index;

namespace PRIBETRO.App.Views.Transfer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SendMoneyResume : ContentPage
    {
        public SendMoneyResume(Models.QrCode.QrCode code)
        {
            InitializeComponent();
            Initialize();
            Title = PRIBETRO.App.Resources.AppMsg.APP0377;
            btnPrimary.Text = PRIBETRO.App.Resources.AppMsg.APP0365;
            lblDescReceiver.Text = PRIBETRO.App.Resources.AppMsg.APP0366;
            lblGeneratedQrCode.Text = PRIBETRO.App.Resources.AppMsg.APP0375;
            qrCodeStack.Children.Add(code.qrCode);
            // Every dot becomes a comma, so "12.50" displays as "12,50".
            lblValueToSend.Text = code.QrCodevalue.Replace(".", ",");
            UIAnimate.SlideDown(Anima01, -50, 50);
            UIAnimate.SlideDown(Anima02, -50, 250);
        }
        public void Initialize()
        {
            // Keeps content inside the iOS safe area; other platforms are unaffected.
            On<iOS>().SetUseSafeArea(true);
        }
        private void btnPrimary_Clicked(object sender, EventArgs e)
        {
            NavigationService.SetMainPage<PRIBETRO.App.Views.Index.Index>();
        }
    }
}
