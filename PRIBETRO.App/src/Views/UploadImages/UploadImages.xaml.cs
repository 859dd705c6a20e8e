/*
 * Lets the user capture up to two photos for a payment document, in slots 1 and 2, shrinks each
 * one and keeps it as Base64 inside an InputPaymentImageModel. The constructor picks one of two
 * modes. Given a caller page and a model, photos stay in memory and Save hands the model back to
 * the caller through MessagingCenter, under a message name chosen by the caller's type. Given a
 * stored item id, existing images are fetched from PaymentService and Save uploads only the
 * entries flagged WasChanged. Whether NoteId has a value decides the branch in both takePhoto and
 * btnSalvar_Clicked, and DisabledContent/EnableContent wrap each async step in a loading overlay.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.BillsToPay.JSON;
using PRIBETRO.App.Models.Payment;
using PRIBETRO.App.Models.Payment.JSON;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using PRIBETRO.App.Views.Payment.Boleto;
using PRIBETRO.App.Views.Payment.DARF;
using PRIBETRO.App.Views.Payment.FGTS;
using PRIBETRO.App.Views.Payment.GARE;
using PRIBETRO.App.Views.Payment.GPS;
using PRIBETRO.App.Views.Transfer;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.UploadImages
{
    /// <summary>
    /// Página de Upload das imagens.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UploadImages
    {
        /// <summary>
        /// Caller page, set only by the first constructor and null in stored-record mode; its exact
        /// runtime type picks the MessagingCenter message on save.
        /// </summary>
        private ContentPage NotificationPage;
        /// <summary>
        /// Set only by the id constructor; having a value switches takePhoto, save and loading to
        /// stored-record mode.
        /// </summary>
        private long? NoteId;
        /// <summary>
        /// Working set of images; in the first constructor this is the caller's own instance, so
        /// photos added in memory mode end up in the caller's object.
        /// </summary>
        private InputPaymentImageModel inputPaymentImageModel = new InputPaymentImageModel();
        /// <summary>
        /// Set only when a photo is taken in stored-record mode; while false, Save skips the upload
        /// and just closes the page.
        /// </summary>
        protected bool edited = false;
        /// <summary>
        /// Stamped on each new ImageModel and, before an upload, on every entry in the list.
        /// </summary>
        private ImageType _type;

        /// <summary>
        /// Página de Upload das imagens.
        /// </summary>
        public UploadImages(ContentPage authorizationRoot, InputPaymentImageModel imageModel, ImageType imgType)
        {
            InitializeComponent();
            // Called after InitializeComponent because it sets the named overlay elements that
            // InitializeComponent creates.
            DisabledContent();
            this.camera.Source = ImageSource.FromResource("PRIBETRO.App.Images.Features.camera.png");
            NotificationPage = authorizationRoot;
            // A null model is replaced with an empty one so the Images checks below and in
            // takePhoto never dereference null.
            if (imageModel == null) { imageModel = new InputPaymentImageModel(); };
            inputPaymentImageModel = imageModel;
            _type = imgType;

            // Images must be a list here because takePhoto's memory-mode branch iterates it and
            // calls Add without a null check.
            if (inputPaymentImageModel.Images == null)
            {
                inputPaymentImageModel.Images = new System.Collections.Generic.List<ImageModel>();
            }
            else
            {
                // Only entries numbered 1 or 2 are shown; any other NumberImage stays in the list
                // but has no slot on screen.
                foreach (var imagem in inputPaymentImageModel.Images)
                {
                    if (imagem.NumberImage == 1)
                    {

                        // The factory decodes the Base64 again each time the image asks for a
                        // stream, so no decoded buffer has to be kept.
                        img1.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(imagem.Base64)));
                    }
                    else if (imagem.NumberImage == 2)
                    {

                        img2.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(imagem.Base64)));
                    }
                }
            }

            // Texts come from the AppMsg resources; both slot labels share one text followed by
            // the slot number.
            Title = AppMsg.APP0114;
            lblImg1.Text = $"{AppMsg.APP0115} 1";
            lblImg2.Text = $"{AppMsg.APP0115} 2";
            btnSalvar.Text = AppMsg.APP0116;
            lblLoading.Text = AppMsg.APP0026;

            // Nothing in this constructor is asynchronous, so the overlay is hidden again before
            // the page appears.
            EnableContent();
        }

        /// <summary>
        /// Página de Upload das imagens.
        /// </summary>
        public UploadImages(long ItemId, ImageType type)
        {
            // No DisabledContent call here because GetPaymentImage shows the overlay itself.
            InitializeComponent();

            NoteId = ItemId;
            _type = type;
            // Not awaited, as it is async void, so the constructor continues at once and the slots
            // fill in whenever the service answers; until then Images may still be null.
            GetPaymentImage();
            Title = AppMsg.APP0114;
            lblImg1.Text = $"{AppMsg.APP0115} 1";
            lblImg2.Text = $"{AppMsg.APP0115} 2";
            btnSalvar.Text = AppMsg.APP0116;
            lblLoading.Text = AppMsg.APP0026;
            this.camera.Source = ImageSource.FromResource("PRIBETRO.App.Images.Features.camera.png");
        }

        /// <summary>
        /// Toque na imagem 1, tira a foto da imagem 1.
        /// </summary>
        private async void TapGestureImag1_Tapped(object sender, EventArgs e)
        {
            // Not awaited; takePhoto shows the overlay itself and keeps all error handling inside.
            takePhoto(1);
        }

        /// <summary>
        /// Tira uma foto, exibe o caminho do arquivo e mostra a foto na imagem da página.
        /// </summary>
        public async void AndroidPhoto(int target)
        {
            // Takes a photo, shows its file path in an alert and displays it in the element named
            // image; it does not touch the image model.
            Image image = (Image)FindByName("image");

            // The media plugin has to be initialized before its availability flags are read.
            await CrossMedia.Current.Initialize();

            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                await DisplayAlert("No Camera", ":( No camera available.", "OK");
                return;
            }

            var file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
            {
                PhotoSize = PhotoSize.Full,
            });

            if (file == null)
                return;
            await DisplayAlert("File Location", file.Path, "OK");

            // The factory reopens the MediaFile stream each time the image needs it.
            image.Source = ImageSource.FromStream(() => file.GetStream());
        }

        /// <summary>
        /// Toque na imagem 2, tira a foto da imagem 2.
        /// </summary>
        private async void TapGestureImag2_Tapped(object sender, EventArgs e)
        {
            // Same flow as slot 1, with target 2.
            takePhoto(2);
        }

        /// <summary>
        /// Toma a foto.
        /// </summary>
        private async void takePhoto(int target)
        {
            // Every path below, early returns and caught exceptions included, ends in
            // EnableContent, so the overlay never stays up.
            DisabledContent();

            try
            {
                // Gates the capture; it stays false only when Android permissions are refused.
                bool status = false;

                // On Android, camera and storage are checked first and both are requested again if
                // either is missing; the request results then replace the checked values. Other
                // platforms go straight to capture.
                if (Device.RuntimePlatform == Device.Android)
                {
                    var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                    var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                    if (cameraStatus != PermissionStatus.Granted || storageStatus != PermissionStatus.Granted)
                    {
                        var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera, Permission.Storage });
                        cameraStatus = results[Permission.Camera];
                        storageStatus = results[Permission.Storage];
                    }

                    if (cameraStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted)
                    {
                        status = true;
                    }
                    else
                    {
                        // On refusal nothing is captured and btnSalvar stays as it was.
                        await DisplayAlert(AppMsg.APP0117, AppMsg.APP0118, AppMsg.APP_AlertActionTextOkay);
                    }
                }
                else
                {
                    status = true;
                }

                if (status)
                {
                    // Memory mode: the photo is written into the caller's model in place, and
                    // nothing is uploaded from here.
                    if (!NoteId.HasValue)
                    {
                        MediaFile file = null;

                        await CrossMedia.Current.Initialize();

                        // Without a usable camera an alert is shown and the overlay removed before
                        // returning.
                        if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                        {
                            await DisplayAlert(AppMsg.APP0117, AppMsg.APP0118, "OK");
                            EnableContent();
                            return;
                        }

                        try
                        {
                            // Full-size capture, opening on the rear camera.
                            file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                            {
                                PhotoSize = PhotoSize.Full,
                                DefaultCamera = CameraDevice.Rear,
                            });
                        }
                        catch (Exception ex)
                        {
                            // The rethrown exception reaches the outer catch, which drops it;
                            // EnableContent still runs.
                            throw ex;
                        }

                        // No photo returned, so nothing changes and the overlay is removed.
                        if (file == null)
                        {
                            EnableContent();
                            return;
                        }

                        var stream = file.GetStream();

                        file.Dispose();

                        var imgSaved = false;

                        // An entry that already exists for the slot has its Base64 replaced in
                        // place rather than a second entry being added.
                        foreach (var image in inputPaymentImageModel.Images)
                        {
                            if (image.NumberImage == target)
                            {
                                using (var memoryStream = new MemoryStream())
                                {
                                    stream.CopyTo(memoryStream);

                                    var originalByteArrayImage = memoryStream.ToArray();
                                    // The captured bytes go through the platform IImageResizer
                                    // from DependencyService with 1000 and 1000, and only the
                                    // resized result is kept, as a Base64 string.
                                    var resizedByteArrayImage = await DependencyService.Get<IImageResizer>().ResizeImage(originalByteArrayImage, 1000, 1000);
                                    image.Base64 = Convert.ToBase64String(resizedByteArrayImage);
                                }
                                imgSaved = true;
                                // The slot's view is refreshed from the new Base64 so it shows the
                                // resized image.
                                if (target == 1)
                                {
                                    img1.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(image.Base64)));
                                }
                                else if (target == 2)
                                {
                                    img2.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(image.Base64)));
                                }
                            }
                        }

                        // First photo for this slot: a new entry is built with the page's type,
                        // the slot number and WasChanged set, and appended to the caller's list.
                        if (!imgSaved)
                        {

                            var imageModel = new ImageModel();
                            using (var memoryStream = new MemoryStream())
                            {
                                stream.CopyTo(memoryStream);

                                var originalByteArrayImage = memoryStream.ToArray();
                                var resizedByteArrayImage = await DependencyService.Get<IImageResizer>().ResizeImage(originalByteArrayImage, 1000, 1000);
                                imageModel.Base64 = Convert.ToBase64String(resizedByteArrayImage);
                            }
                            imageModel.ImageType = _type;
                            imageModel.NumberImage = target;
                            imageModel.WasChanged = true;
                            inputPaymentImageModel.Images.Add(imageModel);

                            if (target == 1)
                            {
                                img1.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(imageModel.Base64)));
                            }
                            else if (target == 2)
                            {
                                img2.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(imageModel.Base64)));
                            }
                        }

                        // Only drops the local reference; the stream is not used after this.
                        stream = null;
                    }
                    else
                    {

                        // Stored-record mode: the photo becomes a new entry flagged for upload,
                        // and the loaded entry for the slot is kept.
                        await CrossMedia.Current.Initialize();

                        if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                        {
                            await DisplayAlert(AppMsg.APP0117, AppMsg.APP0118, "OK");
                            EnableContent();
                            return;
                        }

                        var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                        {
                            PhotoSize = PhotoSize.Full,
                            DefaultCamera = CameraDevice.Rear,
                        });

                        if (file == null)
                        {
                            EnableContent();
                            return;
                        }

                        var stream = file.GetStream();

                        file.Dispose();

                        // A stream is required before anything is read or added.
                        if (stream != null)
                        {
                            // The new entry gets no PaymentImageId and no NoteId here; NoteId is
                            // filled in on save.
                            var imageModel = new ImageModel();

                            using (var memoryStream = new MemoryStream())
                            {
                                stream.CopyTo(memoryStream);

                                var originalByteArrayImage = memoryStream.ToArray();
                                var resizedByteArrayImage = await DependencyService.Get<IImageResizer>().ResizeImage(originalByteArrayImage, 1000, 1000);

                                imageModel.Base64 = Convert.ToBase64String(resizedByteArrayImage);
                            }

                            imageModel.ImageType = _type;
                            imageModel.NumberImage = target;
                            imageModel.WasChanged = true;

                            if (target == 1)
                            {
                                img1.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(imageModel.Base64)));
                            }
                            else if (target == 2)
                            {
                                img2.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(imageModel.Base64)));
                            }

                            // Turns on the upload in btnSalvar_Clicked.
                            edited = true;

                            // Images can still be null when GetPaymentImage found no images or has
                            // not finished yet, because the field initializer's model is left as
                            // it is in that case.
                            if (inputPaymentImageModel.Images == null) { inputPaymentImageModel.Images = new System.Collections.Generic.List<ImageModel>(); };
                            // Flags the first entry for this slot, usually the loaded one, so it
                            // survives the WasChanged filter applied on save.
                            if (inputPaymentImageModel.Images.Count > 0)
                            {
                                foreach (var model in inputPaymentImageModel.Images)
                                {
                                    if (model.NumberImage == target)
                                    {
                                        model.WasChanged = true;
                                        break;
                                    }
                                }
                            }

                            // A retaken photo on a stored record is appended as a new entry,
                            // replacing any earlier new photo for the same slot. The stored entry
                            // for the slot stays in the list with its PaymentImageId. So two
                            // entries with the same NumberImage can coexist, and both are sent.
                            inputPaymentImageModel.Images = inputPaymentImageModel.Images.Where(x => !(x.NumberImage == target && Equals(x.PaymentImageId, imageModel.PaymentImageId))).ToList();
                            // Example: loaded entries are slot 1 (id 10) and slot 2 (id 11).
                            // Retaking slot 1 flags id 10 and appends a new slot 1 entry, giving
                            // three entries. Retaking slot 1 again filters out that unsaved entry
                            // and appends the newer one, so the count stays at three.
                            inputPaymentImageModel.Images.Add(imageModel);
                        }
                    }

                    // Reached only after the permission check passes and none of the early returns
                    // fired.
                    btnSalvar.IsEnabled = true;
                }
            }
            catch (Exception)
            {
            }

            // Common exit, after success or a swallowed exception.
            EnableContent();
        }

        /// <summary>
        /// Salvar as imagens no banco da aplicação, através de uma chamada no WebService.
        /// Testa primeiro qual página de Origem solicitou tirar a foto (Resume).
        /// </summary>
        private async void btnSalvar_Clicked(object sender, EventArgs e)
        {
            try
            {
                DisabledContent();
                // Memory mode: nothing is uploaded; the model goes back to the caller page, which
                // is expected to subscribe under the matching message name.
                if (!NoteId.HasValue)
                {
                    // Exact type comparison, so a subclass of these pages matches none of the
                    // branches; in that case nothing is sent and the page still closes.
                    if (NotificationPage.GetType() == typeof(PaymentDarf))
                    {
                        MessagingCenter.Send(NotificationPage, "PaymentDarfImage", inputPaymentImageModel);
                    }
                    else if (NotificationPage.GetType() == typeof(ResumeBoleto))
                    {
                        MessagingCenter.Send(NotificationPage, "ResumeBoletoImage", inputPaymentImageModel);
                    }
                    else if (NotificationPage.GetType() == typeof(Transfer.Transfer))
                    {
                        MessagingCenter.Send(NotificationPage, "TransferImage", inputPaymentImageModel);
                    }
                    else if (NotificationPage.GetType() == typeof(PaymentGps))
                    {
                        MessagingCenter.Send(NotificationPage, "PaymentGpsImage", inputPaymentImageModel);
                    }
                    else if (NotificationPage.GetType() == typeof(PaymentGare))
                    {
                        MessagingCenter.Send(NotificationPage, "PaymentGareImage", inputPaymentImageModel);
                    }
                    else if (NotificationPage.GetType() == typeof(PaymentFgts))
                    {
                        MessagingCenter.Send(NotificationPage, "PaymentFgtsImage", inputPaymentImageModel);
                    }
                }
                else
                {
                    // Upload happens only after at least one photo was taken here; otherwise the
                    // page just closes.
                    if (inputPaymentImageModel != null && inputPaymentImageModel.Images != null && edited)
                    {
                        // The request carries the current login and person group taken from
                        // LoginProvider.
                        inputPaymentImageModel.Login = LoginProvider.SocialSecurity;
                        inputPaymentImageModel.PersonGroupId = LoginProvider.CurrentPersonGroupId;
                        // Goes through the string form of NoteId and ends up with the same numeric
                        // value.
                        long idNota = Convert.ToInt64(NoteId.ToString());
                        // Every entry, loaded ones included, gets this note's id and the page's
                        // type, so the type read from the server is overwritten.
                        foreach (var model in inputPaymentImageModel.Images)
                        {
                            model.NoteId = idNota;
                            model.ImageType = _type;
                        }
                        // Only entries flagged WasChanged are sent: the loaded entry of a retaken
                        // slot together with its new photo. The model's list is replaced by this
                        // filtered list, so a retry after a failure sends the same subset.
                        inputPaymentImageModel.Images = inputPaymentImageModel.Images.Where(x => x.WasChanged == true).ToList();
                        JsonResultSavePaymentImage json = await PaymentService.SavePaymentImageAsync(inputPaymentImageModel);

                        // On failure the service message is shown and the page stays open so the
                        // user can try again.
                        if (!json.Success)
                        {
                            await DisplayAlert(AppMsg.APP_AlertTitleError, json.Message, AppMsg.APP_AlertActionTextOkay);
                            EnableContent();
                            return;
                        }
                    }
                }

                EnableContent();
                // Reached in memory mode and after a successful upload; returns to the previous
                // page.
                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                EnableContent();
                // Any exception, from the service or from messaging, is shown by its message and
                // the page stays open.
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
        }

        /// <summary>
        /// Como as demais funções da aplicação são assíncronas, um ou mais componentes são desativados durante o processo.
        /// </summary>
        private void DisabledContent()
        {
            // Dims the main content and shows the loading indicator and the mask over it.
            mainContent.Opacity = 0.2;
            absLoading.IsVisible = true;
            overlayMask.IsVisible = true;
        }

        /// <summary>
        /// Como as demais funções da aplicação são assíncronas, um ou mais componentes são desativados durante o processo.
        /// </summary>
        private void EnableContent()
        {
            // Undoes DisabledContent exactly; the two are always called in pairs.
            mainContent.Opacity = 1;
            absLoading.IsVisible = false;
            overlayMask.IsVisible = false;
        }

        /// <summary>
        /// Busca as fotos existentes no banco da aplicação, através de uma chamada no WebService, filtrando pelo
        /// identificador da nota que pode ser de Darf, Guia, Boleto, etc.
        /// </summary>
        private async void GetPaymentImage()
        {
            try
            {
                DisabledContent();
                // NoteId.Value is read without a check, which holds because only the id
                // constructor calls this method.
                var jsonObject = await PaymentService.GetPaymentImageAsync(NoteId.Value);

                if (jsonObject.Success)
                {
                    // Images are mapped to slots by position: the first returned image goes to
                    // slot 1, the second to slot 2, and any beyond two are ignored. With zero
                    // images, Images keeps its earlier value.
                    if (jsonObject.Images.Count > 0)
                    {
                        inputPaymentImageModel.Images = new System.Collections.Generic.List<ImageModel>();
                        img1.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(jsonObject.Images[0].Base64)));
                        var model1 = new ImageModel();
                        model1.PaymentImageId = jsonObject.Images[0].PaymentImageId;
                        model1.Base64 = jsonObject.Images[0].Base64;
                        // The service's image type is converted through int into the app's
                        // ImageType enum, so both enums are assumed to share numeric values.
                        model1.ImageType = (ImageType)(int)jsonObject.Images[0].ImageType;
                        model1.NoteId = NoteId.Value;
                        model1.NumberImage = 1;
                        inputPaymentImageModel.Images.Add(model1);

                        if (jsonObject.Images.Count > 1)
                        {
                            img2.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(jsonObject.Images[1].Base64)));
                            var model2 = new ImageModel();
                            model2.PaymentImageId = jsonObject.Images[1].PaymentImageId;
                            model2.Base64 = jsonObject.Images[1].Base64;
                            model2.ImageType = (ImageType)(int)jsonObject.Images[1].ImageType;
                            model2.NoteId = NoteId.Value;
                            model2.NumberImage = 2;
                            inputPaymentImageModel.Images.Add(model2);
                        }
                    }
                }
                else
                {
                    // When the service reports failure, navigation goes to the error page, and the
                    // overlay is still cleared below.
                    NavigationService.GoToErrorPage(jsonObject);
                }
                EnableContent();
            }
            catch (Exception ex)
            {
                EnableContent();
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
        }
    }
}
