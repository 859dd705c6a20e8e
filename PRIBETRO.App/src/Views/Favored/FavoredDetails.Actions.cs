/*
 * Shows the details of one FavoredModel and lets the user edit it, delete it or start a transfer
 * with it. The constructor stores the model and sets label texts from AppMsg. OnAppearing then
 * fills the value fields behind a loading overlay. DisabledContent and EnableContent show and hide
 * that overlay. The three button handlers share the isInCall flag, so while one of them is
 * awaiting, further taps on any of them are ignored.
 */
using System;
using System.Linq;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Favored;
using PRIBETRO.App.Natives;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Favored
{
    public partial class FavoredDetails : ContentPage
    {
        /// <summary>
        /// Re-entry guard shared by the edit, delete and transfer handlers. It is read and set
        /// under lock(this), and each handler clears it in a finally block once its awaited work
        /// ends.
        /// </summary>
        private bool isInCall = false;

        private FavoredModel Favored;

        /// <summary>
        /// Chains to the parameterless constructor first, so the XAML controls exist before their
        /// Text is assigned here.
        /// </summary>
        public FavoredDetails(FavoredModel favored, bool isGarritia) : this()
        {
            Favored = favored;

            Title = AppMsg.APP0160;
            lblName.Text = AppMsg.APP0161;
            lblTaxNumber.Text = AppMsg.APP0162;
            lblBankCode.Text = AppMsg.APP0077;
            lblAccountType.Text = AppMsg.APP0169;
            lblBankBranch.Text = AppMsg.APP0056;
            lblBankAccount.Text = AppMsg.APP0163;
            lblOwnership.Text = AppMsg.APP0188;
            btnTransfer.Text = AppMsg.APP0165;
            lblLoading.Text = AppMsg.APP0026;
        }

        /// <summary>
        /// Dims the page and shows the loading indicator and a mask over it; EnableContent undoes
        /// exactly these three settings.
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
        /// Fields are filled on every appearance, so returning from the edit page shows the model's
        /// current values.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            DisabledContent();

            try
            {
                if (Favored != null)
                {
                    if (Favored.Type == FavoredType.Bank)
                    {
                        stkFavoredBankInfos.IsVisible = true;

                        txtBankCode.Text = Favored.BankName;

                        // First throws if no account-type entry has a key equal to
                        // Favored.AccountType; the catch below turns that into an error alert.
                        txtAccountType.Text = BankingDataAccountTypeClass.GetBankingDataAccountType().First(x => (BankingDataAccountType)x.Key == Favored.AccountType).Value.ToString();

                        txtBankBranch.Text = Favored.BankBranch;
                        // Joins account and digit with a hyphen, e.g. "12345" and "6" give
                        // "12345-6".
                        txtBankAccount.Text = $"{Favored.BankAccount}-{Favored.BankAccountDigit}";
                        // Capitalizes only the first character, e.g. "aBC" becomes "Abc"; an empty
                        // Ownership makes Substring throw, which the catch reports.
                        txtOwnership.Text = $"{Favored.Ownership.Substring(0, 1).ToUpper()}{Favored.Ownership.Substring(1).ToLower()}";
                    }
                    else
                    {
                        stkFavoredBankInfos.IsVisible = false;
                    }

                    txtName.Text = Favored.Name;
                    txtTaxNumber.Text = Favored.TaxNumber;
                    txtFavoredType.Text = Favored.Type.ToString();
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }

            // Runs after success or a handled error, so the overlay never stays up after a caught
            // exception.
            EnableContent();
        }

        /// <summary>
        /// Only bank-type entries open the edit page; other types get an information alert and
        /// never touch isInCall.
        /// </summary>
        public async void BtnEditFavored_Clicked(object sender, EventArgs e)
        {
            if (Favored.Type == FavoredType.Bank)
            {
                lock (this)
                {
                    if (isInCall) return;

                    isInCall = true;
                }

                try
                {
                    await Navigation.PushAsync(new FavoredEdit(Favored));
                }
                finally
                {
                    lock (this)
                    {
                        isInCall = false;
                    }
                }
            }
            else
            {
                await DisplayAlert(AppMsg.APP0167, AppMsg.APP0212, AppMsg.APP_AlertActionTextOkay);
            }
        }

        public async void BtnDeleteFavored_Clicked(object sender, EventArgs e)
        {
            lock (this)
            {
                if (isInCall) return;

                isInCall = true;
            }

            try
            {
                // The overlay goes up before the confirmation dialog. EnableContent runs whether
                // the user answers yes or no.
                DisabledContent();

                if (await DisplayAlert(AppMsg.AppAlertAttention, AppMsg.APP0242, AppMsg.APP_AlertTextActionYes, AppMsg.APP_AlertTextActionNo))
                {
                    try
                    {
                        // On success SetMainPage replaces the root with FavoredMain instead of
                        // popping this page. On failure the result goes to the error page.
                        var result = await FavoredService.DeleteFavoredAsync(Favored, string.Empty);

                        if (result.Success)
                        {
                            DependencyService.Get<IToastMessage>().MakeMessage(result.Message);

                            NavigationService.SetMainPage<FavoredMain>();
                        }
                        else
                        {
                            NavigationService.GoToErrorPage(result);
                        }
                    }
                    catch (Exception ex)
                    {
                        await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
                    }
                }

                EnableContent();
            }
            finally
            {
                lock (this)
                {
                    isInCall = false;
                }
            }
        }

        public async void BtnTransfer_Clicked(object sender, EventArgs e)
        {
            lock (this)
            {
                if (isInCall) return;

                isInCall = true;
            }

            try
            {
                var transfer = new Transfer.Transfer(Favored, false);

                await Navigation.PushAsync(transfer);
            }
            catch (Exception ex)
            {
                // Rethrows with only the message, so the finally below still clears isInCall
                // first.
                throw new Exception(ex.Message);
            }
            finally
            {
                lock (this)
                {
                    isInCall = false;
                }
            }
        }
    }
}
