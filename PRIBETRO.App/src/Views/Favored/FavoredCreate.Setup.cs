/*
 * Sets up and drives the favored-creation page of the partial FavoredCreate class. Initialize
 * fills the labels, loads the bank list into bankModels through GetBanksList and fills the
 * account-type picker; when the page was opened from FavoredList it switches the form to
 * radioBank. btnCreate_Clicked sends each tap to one of three handlers, chosen by Type and guarded
 * by the shared isInCall flag. ValidatePhoneNumber cleans up a typed phone number, asks
 * FavoredService about it and enables btnCreate only when both checks pass. Steps are wrapped in
 * DisableContent and EnableContent calls so the page is locked while work is running.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;

using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Bank;
using PRIBETRO.App.Models.Bank.JSON;
using PRIBETRO.App.Models.Favored;
using PRIBETRO.App.Models.Favored.JSON;
using PRIBETRO.App.Services;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Views.Shared;

namespace PRIBETRO.App.Views.Favored
{
    public partial class FavoredCreate : ContentPage
    {
        private void setTextSearchCreateFavored()
        {
            // The tax number typed in the search step is carried over into the creation form,
            // after radioType_Clicked has cleared the fields.
            var taxNumber = txtSearchTaxNumber.Text;

            // Both the filter's change handler and radioType_Clicked are called directly with
            // radioBank and a null event argument. Initialize makes the same pair of calls when it
            // is opened from FavoredList.
            filterRadioFavoredType.OnItemRadioTypeCheckedChanged(radioBank, null);
            radioType_Clicked(radioBank, null);
            txtTaxNumber.Text = taxNumber;
            EnableContent();
        }
        private void ShowPhoneNumberRequiredAlert()
        {
            // The alert is not awaited, so EnableContent runs while the alert is still on screen.
            DisplayAlert(AppMsg.APP_AlertTitleError, "Você se esqueceu de digitar o telefone.", AppMsg.APP_AlertActionTextOkay);
            EnableContent();
        }
        private async void ValidateTaxNumberAsync(bool create)
        {
            // Only when create is true is setTextSearchCreateFavored queued on the UI thread;
            // otherwise the method does nothing.
            if (create) Device.BeginInvokeOnMainThread(setTextSearchCreateFavored);
        }
        private async void Initialize(ContentPage context)
        {
            // The page stays locked while the labels are set and the banks are downloaded. The
            // final EnableContent runs whether or not an exception was caught.
            DisableContent();
            Subscribe();

            try
            {
                Title = AppMsg.APP0166;
                
                lblAccount.Text = AppMsg.APP0169;
                lblSameOwnership.Text = AppMsg.APP0164;
                lblName.Text = AppMsg.APP0161;
                lblNameSearch.Text = AppMsg.APP0161;
                lblTaxNumber.Text = AppMsg.APP0162;
                lblSearchTaxNumber.Text = AppMsg.APP0162;
                lblBankCode.Text = AppMsg.APP0077;
                lblAccountType.Text = AppMsg.APP0169;
                lblBankBranch.Text = AppMsg.APP0056;
                lblBankAccount.Text = AppMsg.APP0163;

                btnCreate.Text = AppMsg.APP0032;

                lblLoading.Text = AppMsg.APP0026;
                radioGarritia.Text = AppMsg.APP0199;
                radioBank.Text = AppMsg.APP0200;

                radioSameOwnership.Text = AppMsg.APP_AlertTextActionYes;
                radioOtherOwnership.Text = AppMsg.APP_AlertTextActionNo;
                
                phoneSearch.Text = AppMsg.APP0681;
                cpfSearch.Text = AppMsg.APP0680;
                lblPhoneNumberX.Text = AppMsg.APP0682;
                lblScGarritia.Text = AppMsg.APP0683;

                // bankModels is null when GetBanksList fails, and that value is what
                // OpenListSearch later passes to ListSearch.
                bankModels = await GetBanksList();

                SetMainBanks();
                if (Device.RuntimePlatform == "iOS") btnBankCode.Opacity = 1;
                else btnBankCode.Opacity = 0;
                txtBankCode.Keyboard = null;

                // Populate Bank Account Type Picker
                foreach (var item in BankingDataAccountTypeClass.GetBankingDataAccountType())
                {
                    // Each account type's Value text becomes a picker item, in the order
                    // GetBankingDataAccountType returns them.
                    pickerAccountType.Items.Add(item.Value.ToString());
                }

                // Set First Selected Index
                pickerAccountType.SelectedIndexChanged -= pickerAccountType_SelectedIndexChanged;
                // The handler is detached while index 0 is set, so the first selection doesn't
                // fire pickerAccountType_SelectedIndexChanged during setup. It is attached again
                // so that user changes still fire it.
                pickerAccountType.SelectedIndex = 0;
                pickerAccountType.SelectedIndexChanged += pickerAccountType_SelectedIndexChanged;

                stkBankInfos.IsVisible = false;

                // This is an exact type match, so a subclass of FavoredList would not switch the
                // form to radioBank.
                if (context.GetType() == typeof(FavoredList))
                {
                    filterRadioFavoredType.OnItemRadioTypeCheckedChanged(radioBank, null);
                    radioType_Clicked(radioBank, null);
                }
            }
            catch (Exception x)
            {
                // The exception text is not shown; the error title is used as both the alert title
                // and its message.
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP_AlertTitleError, AppMsg.APP_AlertActionTextOkay);
            }

            EnableContent();
        }
        private async Task<List<BankModel>> GetBanksList()
        {
            try
            {
                var response = await FavoredService.GetBankListAsync();
                // If Success converts to false, the user is sent to the error page and the method
                // falls through to return null. It also returns null after an exception, once the
                // alert has been shown.
                if (Convert.ToBoolean(response.Success))
                {
                    return response.Banks;
                }
                else NavigationService.GoToErrorPage(response);
            }
            catch (Exception e)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP_AlertTitleError, AppMsg.APP_AlertActionTextOkay);
            }
            return null;
        }
        private async void btnCreate_Clicked(object sender, EventArgs e)
        {
            DisableContent();
            try
            {
                lock (new object())
                {
                    // While isInCall is set, a second tap returns here without calling any
                    // handler.
                    if (isInCall) return;
                    isInCall = true;
                }

                try
                {
                    // A Type that matches none of the three cases calls nothing. isInCall is
                    // cleared in the finally block as soon as the chosen handler hands control
                    // back.
                    switch (Type)
                    {
                        case FavoredType.Direta:
                            btnSearchTaxNumberClicked(sender, e);
                            break;
                        case FavoredType.Bank:
                            btnCreateClicked(sender, e);
                            break;
                        case FavoredType.Other:
                            btnSearchPhoneNumberClicked(sender, e);
                            break;
                    }
                }
                finally
                {
                    lock (new object())
                    {
                        isInCall = false;
                    }
                }
            }
            catch (Exception x)
            {
                // Only this failure path calls EnableContent inside this method.
                await DisplayAlert(AppMsg.APP_AlertTitleError, x.Message, AppMsg.APP_AlertActionTextOkay);

                EnableContent();
            }
        }
        private async void OpenListSearch()
        {
            DisableContent();

            // Content is enabled again as soon as the push finishes, not when ListSearch is
            // closed.
            await Navigation.PushAsync(new ListSearch(bankModels));

            EnableContent();
        }
        private async void ValidatePhoneNumber()
        {
            try
            {
                DisableContent();

                // An empty field shows the reminder, but the code still goes on to remove the mask
                // below.
                if (string.IsNullOrEmpty(txtPhoneNumberX.Text))
                {
                    lblInfoPhoneNumberX.Text = "Você se esqueceu de digitar o telefone.";
                    lblInfoPhoneNumberX.IsVisible = true;
                }

                var phoneNumber = TextFormatter.RemovePhoneMask(txtPhoneNumberX.Text);

                // Numbers shorter than 11 digits skip both lookups, so the method only enables the
                // content again.
                if (phoneNumber.Length >= 11)
                {
                    // An 11-digit number gets "55"
                    // prepended, so "11987654321" is sent as "5511987654321". Numbers of 12 or
                    // more digits are sent exactly as typed, once the mask is removed.
                    if (phoneNumber.Length==11)
                    {
                        phoneNumber = "55" + phoneNumber;
                    }
                    var jsonFavoredModel = await FavoredService.GetFavoredByPhoneNumberAsync(phoneNumber);
                    if (Convert.ToBoolean(jsonFavoredModel.Success))
                    {
                        // When the lookup reports a favored for this number, APP0231 is shown and
                        // btnCreate is left as it was.
                        if (jsonFavoredModel.HasFavored)
                        {
                            lblInfoPhoneNumberX.Text = AppMsg.APP0231;
                            lblInfoPhoneNumberX.IsVisible = true;
                        }
                        else
                        {
                            // The account check runs only when no favored was found. If it
                            // succeeds, btnCreate is enabled. If it fails, the label shows
                            // jsonFavoredModel.Message from the first lookup rather than anything
                            // from resp.
                            var resp = await FavoredService.CheckAccountPersonPhoneNumberAsync(phoneNumber);

                            if (resp.Success)
                            {
                                btnCreate.IsEnabled=true;
                            }
                            else
                            {
                                lblInfoPhoneNumberX.Text=jsonFavoredModel.Message;
                            lblInfoPhoneNumberX.IsVisible = true;
                            }
                        }
                    }
                    else
                    {
                        lblInfoPhoneNumberX.Text=jsonFavoredModel.Message;
                            lblInfoPhoneNumberX.IsVisible = true;
                    }
                }

                // This re-enable is skipped when an exception is caught, so the catch re-enables
                // the content after the error message is shown.
                EnableContent();
            }
            catch (Exception x)
            {
                // Any exception from the lookups is shown in the phone label instead of an alert.
                lblInfoPhoneNumberX.Text = x.Message;
                lblInfoPhoneNumberX.IsVisible = true;
                EnableContent();
            }
        }
    }
}
