/*
 * Shows a typed GARE for confirmation and passes it on to Finalization. The constructor binds the
 * layout to the model. The click handler then adds the current person group, the device IP and the
 * photos from the separate image model. It makes Finalization the main page, passing the model and
 * the automatic-authorization check held by Payment, and pops back to the root.
 */
using System;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Payment;
using PRIBETRO.App.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Payment.GARE
{
    /// <summary>
    /// Shows the GARE typed on PaymentGare (bound to the layout) and queues it on Finalization.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmPaymentGare : ContentPage
    {
        InputPaymentGareModel model;
        InputPaymentImageModel images;

        public ConfirmPaymentGare(InputPaymentGareModel model, InputPaymentImageModel images)
        {
            InitializeComponent();
            this.model = model;
            this.images = images;
            BindingContext = model;
        }

        async void btnConfirmar_Clicked(object sender, EventArgs e)
        {
            btnConfirmar.IsEnabled = false;

            model.PersonGroupId = LoginProvider.CurrentPersonGroupId;
            model.UseIpAddress = IPProvider.IP;
            model.Images = images.Images;

            // Closes the side menu so the new main page is what the user sees.
            App.MasterDetailPage.IsPresented = false;
            NavigationService.SetMainPage<Finalization>(
                new NavigationParam("InputPaymentGareModel", model),
                new NavigationParam("JsonCheckAutomaticAuthorization", Payment.JsonCheckAutomaticAuthorization));

            btnConfirmar.IsEnabled = true;
            await Navigation.PopToRootAsync();
        }
    }
}
