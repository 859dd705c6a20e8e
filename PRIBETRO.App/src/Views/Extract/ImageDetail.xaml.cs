/*
 * Shows one payment image fetched by its id. The page dims itself behind a loading overlay, asks
 * PaymentService for the image, and decodes its Base64 text into the image control. It then hands
 * both that source and the raw Base64 to an ImageDetailShare object, sets it as the binding
 * context and reveals the content. Any failure shows an error alert.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PRIBETRO.App.Components;
using PRIBETRO.App.Services;

namespace PRIBETRO.App.Views.Extract
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ImageDetail : ContentPage
	{
        /// <summary>
        /// Created in the constructor before the fetch starts, so the async method can fill it in.
        /// </summary>
        private ImageDetailShare _shareImageViewModel;

		public ImageDetail (long paymentImageId, ImageSource imageSource)
		{
            InitializeComponent();

            this.lblLoading.Text = PRIBETRO.App.Resources.AppMsg.APP0026;
            this.lblpageSubtitle.Text = PRIBETRO.App.Resources.AppMsg.APP0277;
            this.toolbarItem.Name = PRIBETRO.App.Resources.AppMsg.APP0276;
            this.Title = PRIBETRO.App.Resources.AppMsg.APP0275;

            this._shareImageViewModel = new ImageDetailShare();

            // Called after InitializeComponent because the fetch touches the named controls at
            // once.
            GetSpecificImage(paymentImageId);
		}

        private void EnableContent()
        {
            mainContent.Opacity = 1;
            absLoading.IsVisible = false;
            overlayMask.IsVisible = false;
        }

        private void DisabledContent()
        {
            mainContent.Opacity = 0.2;
            absLoading.IsVisible = true;
            overlayMask.IsVisible = true;
        }

        public async void GetSpecificImage(long paymentImageId)
        {
            try
            {
                DisabledContent();

                var jsonGetSpecificImage = await PaymentService.GetSpecificImageAsync(paymentImageId);

                // The factory opens a new stream over freshly decoded bytes each time it runs;
                // invalid Base64 throws and ends in the catch below.
                this.LogoImage.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(jsonGetSpecificImage.Image.Base64)));

                this._shareImageViewModel.Source = this.LogoImage.Source;
                this._shareImageViewModel.Base64File = jsonGetSpecificImage.Image.Base64;
                this.BindingContext = this._shareImageViewModel;

                EnableContent();
            }
            catch (Exception ex)
            {
                await DisplayAlert(PRIBETRO.App.Resources.AppMsg.APP_AlertTitleError, ex.Message, PRIBETRO.App.Resources.AppMsg.APP_AlertActionTextOkay);
            }
        }
    }
}
