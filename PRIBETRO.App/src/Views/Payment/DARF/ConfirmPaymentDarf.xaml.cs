/*
 * Confirmation step for a DARF payment: the constructor binds the typed PaymentDarfModel to the
 * layout and keeps the attached images. Pressing confirm merges that model, the images and the
 * logged-in account and IP data into an InputPaymentDarfModel. It then makes Finalization the main
 * page, passing that model and the automatic-authorization JSON, and pops this page's stack to its
 * root.
 */
using System;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Payment;
using PRIBETRO.App.Services;
using Xamarin.Forms;

namespace PRIBETRO.App.Views.Payment.DARF
{
    public partial class ConfirmPaymentDarf : ContentPage
    {
        /// <summary>
        /// Bound as BindingContext and read again on confirm as the source of the DARF fields.
        /// </summary>
        PaymentDarfModel model;
        /// <summary>
        /// Only its Images list is passed on, into the input model.
        /// </summary>
        InputPaymentImageModel images;

        /// <summary>
        /// Shows the DARF typed on PaymentDarf (bound to the layout) before it is queued.
        /// </summary>
        public ConfirmPaymentDarf(PaymentDarfModel model, InputPaymentImageModel images)
        {
            InitializeComponent();
            this.model = model;
            this.images = images;
            BindingContext = model;
        }

        /// <summary>
        /// Pulses the subtitle with five awaited 500 ms fades alternating between full and half
        /// opacity, about 2.5 seconds in total, ending fully opaque.
        /// </summary>
        async void FriendlyName(object sender, EventArgs e)
        {
            await pageSubtitle.FadeTo(1, 500, Easing.CubicInOut);
            await pageSubtitle.FadeTo(0.5, 500, Easing.CubicInOut);
            await pageSubtitle.FadeTo(1, 500, Easing.CubicInOut);
            await pageSubtitle.FadeTo(0.5, 500, Easing.CubicInOut);
            await pageSubtitle.FadeTo(1, 500, Easing.CubicInOut);
        }

        async void NavConfirm(object sender, EventArgs e)
        {
            // Disabled while the input model is built and the main page replaced, and re-enabled
            // before the pop.
            btnConfirmar.IsEnabled = false;

            // This local named model shadows the field, so every page value is read through
            // this.model.
            var model = new InputPaymentDarfModel
            {
                Login = LoginProvider.SocialSecurity,
                PersonGroupId = LoginProvider.CurrentPersonGroupId,
                UseIpAddress = IPProvider.IP,                
                DarfType = this.model.DarfType,
                CalculationPeriod = Convert.ToDateTime(this.model.CalculationPeriod).Date,
                ContributorTaxNumber = this.model.ContributorIdentification,
                RevenueCode = this.model.RevenueCode,
                PrincipalValue = this.model.PrincipalValue,
                FineValue = this.model.FineValue,
                InterestValue = this.model.InterestValue,
                ReferenceNumber = this.model.ReferenceNumber,
                DueDate = this.model.DueDate,
                PaymentDate = this.model.PaymentDate.AddHours(3),
                GrossRevenueValue = this.model.GrossRevenueValue,
                GrossRevenuePercentage = this.model.GrossRevenuePercentage,
                Tags = this.model.Tags,
                Identifier = this.model.Identifier,
                Description = this.model.Description,
                Images = images.Images,
                FromBank = LoginProvider.Bank,
                FromBankBranch = LoginProvider.BankBranch,
                FromBankAccount = LoginProvider.BankAccount,
                FromBankAccountDigit = LoginProvider.BankAccountDigit
            };

            // Closes the side menu before the main page changes.
            App.MasterDetailPage.IsPresented = false;

            // The string keys name each value for the Finalization page.
            var param = new NavigationParam("InputPaymentDarfModel", model);
            var param2 = new NavigationParam("JsonCheckAutomaticAuthorization", Payment.JsonCheckAutomaticAuthorization);
            NavigationService.SetMainPage<Finalization>(param, param2);

            btnConfirmar.IsEnabled = true;

            // Back to the payment menu, so including another payment does not show this page again.
            await Navigation.PopToRootAsync();
        }
    }
}
