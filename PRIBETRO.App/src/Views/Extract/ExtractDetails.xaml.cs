/*
 * Shows the details of one statement entry. The constructor starts GetDetails, which looks up the
 * entry by the item's InternalIdentifier through EntryService. It then deserializes the nested
 * details JSON and fills the labels, the payment date, the images, the tags and the download
 * button. The fetched response and the parsed model are kept in static fields, so every instance
 * of this page shares them. The download and image buttons read those fields, so they act on the
 * most recent successful fetch. DisabledContent and EnableContent dim the page and show the
 * loading overlay around that work.
 */
using PRIBETRO.App.Services;
using PRIBETRO.App.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Newtonsoft.Json;

using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Extract;
using PRIBETRO.App.Models.Payment;

using PRIBETRO.App.Models.Extract.Json;

namespace PRIBETRO.App.Views.Extract
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtractDetails : ContentPage
    {
        /// <summary>
        /// Assigned only after GetDetails has already started; GetDetails works from its own
        /// parameter, not from this property.
        /// </summary>
        ExtractItemModel Item { get; set; }
        /// <summary>
        /// GetDetails gives it a new empty Images list when the entry has at least one image.
        /// </summary>
        InputPaymentImageModel inputPaymentImageModel = new InputPaymentImageModel();
        
        public ExtractDetails(ExtractItemModel item)
        {
            InitializeComponent();

            // GetDetails is async void and is not awaited, so the constructor goes on setting
            // captions while the fetch is still running; its errors are handled inside GetDetails.
            GetDetails(item);

            Title = AppMsg.APP0100;

            lblTotalValueTitle.Text = AppMsg.APP0053;
            lblDescription.Text = AppMsg.APP0059;
            lblPaymentDate.Text = AppMsg.APP0183;

            lblPhotos.Text = AppMsg.APP0255;

            btnDownload.Text = AppMsg.APP0256;

            activeIndicator.Text = AppMsg.APP0026;

            Item = item;
        }

        /// <summary>
        /// Drops the main content to 20% opacity and shows both the loading indicator and the
        /// overlay mask.
        /// </summary>
        private void DisabledContent()
        {
            mainContent.Opacity = 0.2;

            absLoading.IsVisible = true;
            overlayMask.IsVisible = true;
        }

        private void EnableContent()
        {
            mainContent.Opacity = 1;

            absLoading.IsVisible = false;
            overlayMask.IsVisible = false;
        }

        /// <summary>
        /// Resets the page to placeholders: empty description, today's date as dd/MM/yyyy, the
        /// item's value, and the default document image in both slots.
        /// </summary>
        public void SetInfo(ExtractItemModel item)
        {
            DisabledContent();

            txtDescription.Text = "";
            txtPaymentDate.Text = DateTime.Today.ToString("dd/MM/yyyy");

            // "{0:C}" formats with the current culture's currency symbol, separators and decimals.
            lblTotalValue.Text = string.Format("{0:C}", item.PrincipalValue);

            img1.Source = ImageSource.FromResource("PRIBETRO.App.Images.Features.documentImages.png");
            img2.Source = ImageSource.FromResource("PRIBETRO.App.Images.Features.documentImages.png");

            EnableContent();
        }

        /// <summary>
        /// Static, so it is shared across pages; each successful GetDetails replaces it.
        /// </summary>
        private static ExtractItemDetailsModel extractItemDetailsModel = new ExtractItemDetailsModel();

        private async void btnDownload_Clicked(object sender, EventArgs e)
        {
            try
            {
                // ReceiptFileName must be an absolute URI. A null or relative value makes the Uri
                // constructor throw, and the catch below shows that message in an alert.
                Device.OpenUri(new Uri(extractItemDetailsModel.ReceiptFileName));
            }
            catch (Exception ex)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
        }

        /// <summary>
        /// Static response from the entry service; GetDetails overwrites it on every call, whatever
        /// the result.
        /// </summary>
        private static JsonGetEntryDetails extractItemDetails = new JsonGetEntryDetails();
        private async void btnImage1Details_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Needs at least one image; the second button below needs exactly two, so with
                // three or more images only the first button opens anything.
                if (extractItemDetails.Images != null && extractItemDetails.Images.Count >= 1)
                {

                    // ImageDetail gets the image's PaymentImageId and a stream source that decodes
                    // its Base64 text.
                    await Navigation.PushAsync(new ImageDetail(extractItemDetails.Images[0].PaymentImageId, ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(extractItemDetails.Images[0].Base64)))));                    
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
        }

        private async void btnImage2Details_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (extractItemDetails.Images != null && extractItemDetails.Images.Count == 2)
                {
                    await Navigation.PushAsync(new ImageDetail(extractItemDetails.Images[1].PaymentImageId, ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(extractItemDetails.Images[1].Base64)))));
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
        }

        /// <summary>
        /// Appends one TagLabel of height 30 to stkTags without clearing it, so repeated calls add
        /// duplicates.
        /// </summary>
        private void AddTagsInView(string tag)
        {
            var tagItem = new TagLabel()
            {
                Tag = tag,
                HeightRequest = 30
            };

            stkTags.Children.Add(tagItem);
        }

        private async void GetDetails(ExtractItemModel item)
        {
            try
            {
                DisabledContent();

                // The awaited reply replaces the static response before Success is checked.
                extractItemDetails = await Services.EntryService.GetEntryDetailsAsync(item.InternalIdentifier);
                // somente se o json estiver com sucesso igual a true

                if (Convert.ToBoolean(extractItemDetails.Success))
                {
                    // The details arrive as a JSON string inside the response and are parsed a
                    // second time into the model.
                    extractItemDetailsModel = JsonConvert.DeserializeObject<ExtractItemDetailsModel>(extractItemDetails.ExtractItemDetailsModel);

                    // The overlay stays up until EnableContent at the end of the try block.
                    DisabledContent();

                    var noDownloadStatus = new[] { NoteStatus.Canceled, NoteStatus.Error, NoteStatus.Rejected };

                    // Download shows only when there is a receipt name and the status is not
                    // Canceled, Error or Rejected; a Rejected entry with a receipt name stays
                    // hidden.
                    btnDownload.IsVisible = (!string.IsNullOrEmpty(extractItemDetailsModel.ReceiptFileName) && !noDownloadStatus.Contains(extractItemDetailsModel.Status)) ? true : false;

                    txtDescription.Text = extractItemDetailsModel.Description;

                    // Without a payment date, the list item's EntryDate is shown instead; both are
                    // shown as two-digit day and month and a four-digit year.
                    if (extractItemDetailsModel.PaymentDate == null)
                        txtPaymentDate.Text = string.Format("{0:dd/MM/yyyy}", item.EntryDate);
                    else
                        txtPaymentDate.Text = string.Format("{0:dd/MM/yyyy}", extractItemDetailsModel.PaymentDate);

                    lblTotalValue.Text = string.Format("{0:C}", extractItemDetailsModel.PrincipalValue);

                    // Only TransferBySMS entries show the favored phone; for other types
                    // stkPhoneFavored keeps its XAML visibility.
                    if (extractItemDetailsModel.OperationType == OperationType.TransferBySMS)
                    {
                        lblPhoneFavored.Text = AppMsg.APP0160;
                        txtPhoneFavored.Text = TextFormatter.PhoneFormat(extractItemDetailsModel.PhoneFavored, true, true, true);
                        stkPhoneFavored.IsVisible = true;
                    }

                    // One image fills img1 and leaves img2 as the placeholder; two or more fill
                    // both from the first two; none leaves both as placeholders.
                    if (extractItemDetails.Images.Count >= 1)
                    {
                        inputPaymentImageModel.Images = new List<ImageModel>();

                        img1.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(extractItemDetails.Images[0].Base64)));

                        if (extractItemDetails.Images.Count > 1)
                            img2.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(extractItemDetails.Images[1].Base64)));
                        else
                            img2.Source = ImageSource.FromResource("PRIBETRO.App.Images.Features.documentImages.png");
                    }
                    else
                    {
                        img1.Source = ImageSource.FromResource("PRIBETRO.App.Images.Features.documentImages.png");
                        img2.Source = ImageSource.FromResource("PRIBETRO.App.Images.Features.documentImages.png");
                    }
                    
                    // A null tag list becomes empty, so the count check below hides stkTags
                    // instead of failing.
                    if (extractItemDetailsModel.Tags == null)
                        extractItemDetailsModel.Tags = new List<string>();

                    if (extractItemDetailsModel.Tags.Count > 0) // Somente se existir Tags relacionadas ao pagamento
                    {
                        foreach (string tag in extractItemDetailsModel.Tags)
                        {
                            AddTagsInView(tag);
                        }
                    }
                    else
                        stkTags.IsVisible = false;
                }
                else
                    NavigationService.GoToErrorPage(extractItemDetails);
                
                // Runs after both the success branch and the error-page branch, so the overlay is
                // cleared either way.
                EnableContent();
            }
            catch (Exception ex)
            {
                // Errors from the fetch, the parsing or the view updates are shown as an alert,
                // and the content is enabled again so the overlay does not stay.
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
                EnableContent();
            }
        }
    }
}
