/*
 * Searches for a favored by tax number or phone number and saves a new one when none exists. Input
 * is reduced to digits and checked by length before FavoredService is asked for an existing
 * favored. If one is found, FavoredDetails opens or an alert is shown. If none is found, an
 * account check runs; a successful check builds a FavoredModel in the shared GarritiaFavored field
 * and passes it to SaveFavoredAsync, which hands the service reply to ValidateSaveFavored. The
 * service continuations run off the UI thread, so UI work is routed through
 * Device.BeginInvokeOnMainThread.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Favored;
using PRIBETRO.App.Models.Favored.JSON;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using PRIBETRO.App.Views.Shared;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Favored
{
    public partial class FavoredCreate : ContentPage
    {
        private async void btnSearchTaxNumberClicked(object sender, EventArgs e)
        {
            // Regex.Replace throws on a null input, so empty text is substituted first.
            if (txtSearchTaxNumber.Text == null)
                txtSearchTaxNumber.Text = "";

            // Removes every non-digit, so "123.456.789-09" becomes "12345678909", which has 11
            // digits and passes the length check.
            string taxOnlyNumbers = Regex.Replace(txtSearchTaxNumber.Text, @"[^\d]", "");

            // Only 11 or 14 digits start a lookup; any other length only re-enables the content.
            if (taxOnlyNumbers.Length == 11 || taxOnlyNumbers.Length == 14)
            {

                // The continuation reads x.Result and runs the validation outside the UI thread.
                // That is why the handler below dispatches all its UI calls.
                await FavoredService.GetFavoredByTaxNumberAsync(taxOnlyNumbers).ContinueWith(x =>
                {
                    ValidateGetFavoredByTaxNumberAsync(x.Result, taxOnlyNumbers);
                });
            }
            else
                EnableContent();
        }

        /// <summary>
        /// Success goes through Convert.ToBoolean, so its value must be convertible to a bool.
        /// </summary>
        async private void ValidateGetFavoredByTaxNumberAsync(JsonFavoredModel jsonObject, string taxOnlyNumbers)
        {
            if (Convert.ToBoolean(jsonObject.Success))
            {
                if (jsonObject.HasFavored)
                {
                    // A favored returned without a tax number produces an alert and does not open
                    // details.
                    if (jsonObject.Favored.TaxNumber == null)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DisplayAlert(
                                AppMsg.AppAlertAttention,
                                AppMsg.APP0231,
                                AppMsg.APP_AlertActionTextOkay);
                        });
                    }
                    else
                    {
                        // This call is dispatched through BeginInvokeOnMainThread, as in the
                        // phone-number path.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.PushAsync(new FavoredDetails(jsonObject.Favored, true));
                        });
                    }
                    // EnableContent is queued whichever branch ran above.
                    Device.BeginInvokeOnMainThread(() => EnableContent());
                }
                else
                {
                    // When no favored exists, the account check runs with the same digits. The
                    // first lookup's jsonObject is passed along so a failed check can still be
                    // reported through it.
                    await FavoredService.CheckAccountPersonAsync(taxOnlyNumbers).ContinueWith(r =>
                    {
                        ValidateCheckAccountPerson(r.Result, jsonObject, taxOnlyNumbers);
                    });
                }
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    NavigationService.GoToErrorPage(jsonObject);
                    EnableContent();
                });
            }
        }

        async private void ValidateCheckAccountPerson(JsonCheckAccountPerson jsonCheckAccountPerson, JsonFavoredModel jsonObject, string taxOnlyNumbers)
        {
            if (jsonCheckAccountPerson.Success)
            {
                if (jsonCheckAccountPerson.ExistsAccountValid)
                {
                    // Only the UI updates are dispatched. The model is built and saved on the
                    // current thread immediately, without waiting for them.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        txtNameSearch.Text = jsonCheckAccountPerson.Name;
                        stkNameSearch.IsVisible = true;
                        btnCreate.IsEnabled = true;
                    });
                    // The model takes login and person group from LoginProvider, the caller's IP
                    // from IPProvider, the searched digits as tax number, and type Direta.
                    GarritiaFavored = new FavoredModel
                    {
                        Login = LoginProvider.SocialSecurity,
                        Name = jsonCheckAccountPerson.Name,
                        PersonGroupId = LoginProvider.CurrentPersonGroupId,
                        TaxNumber = taxOnlyNumbers,
                        Type = FavoredType.Direta,
                        UseIpAddress = IPProvider.IP
                    };

                    SaveFavoredAsync(GarritiaFavored);
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The yes/no answer is passed to ValidateTaxNumberAsync from the
                        // DisplayAlert continuation. EnableContent is not called on this path.
                        DisplayAlert(AppMsg.APP0206, AppMsg.APP0207, AppMsg.APP_AlertTextActionYes, AppMsg.APP_AlertTextActionNo).ContinueWith(delegate (Task<bool> x)
                        {
                            ValidateTaxNumberAsync(x.Result);
                        });
                    });
                }
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The error page receives the favored lookup response, not the account-check
                    // response.
                    NavigationService.GoToErrorPage(jsonObject);
                    EnableContent();
                });
            }
        }

        async void btnSearchPhoneNumberClicked(object sender, EventArgs e)
        {
            try
            {
                // The alert and EnableContent are queued, but the method does not return here. It
                // goes on to the steps below.
                if (txtPhoneNumberX.Text == null || txtPhoneNumberX.Text == "")
                    Device.BeginInvokeOnMainThread(() => { DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0243, AppMsg.APP_AlertActionTextOkay); EnableContent(); });

                var justNumbers = TextFormatter.RemovePhoneMask(txtPhoneNumberX.Text);

                // Only 11 or more digits start a lookup; a shorter number only re-enables the content.
                if (justNumbers.Length >= 11)
                {
                    // An 11-digit number gets 55 prepended, so 11987654321
                    // becomes 5511987654321 before the lookup; 12 or more digits are sent
                    // unchanged.
                    if (justNumbers.Length == 11)
                        justNumbers = "55" + justNumbers;

                    await FavoredService.GetFavoredByPhoneNumberAsync(justNumbers).ContinueWith(x =>
                    {
                        ValidateGetFavoredByPhoneNumberAsync(x.Result, justNumbers);
                    });
                }
                else
                    EnableContent();
            }
            catch (Exception ex)
            {
                // Any exception raised in the try block, including one rethrown by the awaited
                // lookup, is shown as an alert with its message, and the content is re-enabled.
                Device.BeginInvokeOnMainThread(() => { DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay); EnableContent(); });
            }
        }

        async private void ValidateGetFavoredByPhoneNumberAsync(JsonFavoredModel jsonObject, string justNumbers)
        {
            if (Convert.ToBoolean(jsonObject.Success))
            {
                if (jsonObject.HasFavored)
                {
                    // The whole branch, including PushAsync, is dispatched to the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Unlike the tax path, the tax-number check, the navigation and
                        // EnableContent all run inside one main-thread dispatch.
                        if (jsonObject.Favored.TaxNumber == null)
                        {
                            DisplayAlert(
                                AppMsg.AppAlertAttention,
                                AppMsg.APP0231,
                                AppMsg.APP_AlertActionTextOkay);
                        }
                        else
                        {
                            Navigation.PushAsync(new FavoredDetails(jsonObject.Favored, true));
                        }
                        EnableContent();
                    });
                }
                else
                {
                    // The account check uses the same digits, so any 55 prefix added above is
                    // kept.
                    await FavoredService.CheckAccountPersonPhoneNumberAsync(justNumbers).ContinueWith(result =>
                    {
                        JsonCheckAccountPerson jsonCheckAccountPerson = result.Result;

                        ValidateCheckAccountPersonPhoneNumberAsync(jsonCheckAccountPerson, jsonObject, justNumbers);
                    });
                }
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    NavigationService.GoToErrorPage(jsonObject);
                    EnableContent();
                });
            }
        }

        /// <summary>
        /// The check's Success is compared to true directly here, while the favored lookup goes
        /// through Convert.ToBoolean.
        /// </summary>
        async private void ValidateCheckAccountPersonPhoneNumberAsync(JsonCheckAccountPerson jsonCheckAccountPerson, JsonFavoredModel jsonObject, string justNumbers)
        {
            if (jsonCheckAccountPerson.Success == true)
            {
                // A phone favored carries only the digits, type Other and a fixed name from
                // resources. Login, person group and IP are not set here.
                GarritiaFavored = new FavoredModel
                {
                    PhoneNumber = justNumbers,
                    Type = FavoredType.Other,
                    Name  = AppMsg.lblGarritiaContact
                };

                SaveFavoredAsync(GarritiaFavored);
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // As in the tax path, the error page receives the favored lookup response.
                    NavigationService.GoToErrorPage(jsonObject);
                    EnableContent();
                });
            }
        }

        async private void btnCreateClicked(object sender, EventArgs e)
        {
            // Builds the model from the form fields. The bank code comes from
            // ListSearch.bankModel. The account type is the picker's SelectedIndex cast to
            // BankingDataAccountType, so the picker order must match the enum values.
            GarritiaFavored = new FavoredModel
            {
                Login = LoginProvider.SocialSecurity,
                PersonGroupId = LoginProvider.CurrentPersonGroupId,
                TaxNumber = txtTaxNumber.Text,
                BankCode = ListSearch.bankModel.Code,
                BankBranch = txtBankBranch.Text,
                BankAccount = txtBankAccount.Text,
                BankAccountDigit = txtBankAccountDigit.Text,
                AccountType = (BankingDataAccountType)pickerAccountType.SelectedIndex,
                Name = txtName.Text,
                Ownership = Ownership.ToString(),
                Type = Type
            };

            SaveFavoredAsync(GarritiaFavored);
        }

        async private void SaveFavoredAsync(Models.Favored.FavoredModel garritiaFavored)
        {
            // When the page holds a Favored value, that id is copied into the model before saving.
            // Otherwise FavoredId is left as built.
            if (Favored.HasValue)
                garritiaFavored.FavoredId = Favored.Value;

            // ValidateSaveFavored receives the service reply and the same model, outside the UI
            // thread.
            await FavoredService.SaveFavoredAsync(garritiaFavored).ContinueWith(x =>
            {
                ValidateSaveFavored(x.Result, garritiaFavored);
            });
        }

    }
}
