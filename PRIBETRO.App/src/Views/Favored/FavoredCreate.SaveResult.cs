/*
 * Handles the server's reply to saving a new favored entry. On success it asks whether to transfer
 * to the new favored. Depending on the answer and the favored's type, it opens the invite page,
 * the transfer page, or the favored list. On failure it shows the error page. UI work is
 * marshalled to the main thread because the alert's continuation may run elsewhere, and each
 * branch re-enables the content.
 */
using System;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Favored;
using PRIBETRO.App.Models.Favored.JSON;
using PRIBETRO.App.Views.Transfer;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Favored
{
    public partial class FavoredCreate
    {
        private void ValidateSaveFavored(JsonNewFavored jsonObject, FavoredModel garritiaFavored)
        {
            if (jsonObject.Success)
            {

                Device.BeginInvokeOnMainThread(() =>
                {

                    DisplayAlert(
                        AppMsg.APP0165,
                        AppMsg.APP0184,
                        AppMsg.APP_AlertTextActionYes,
                        AppMsg.APP_AlertTextActionNo
                    ).ContinueWith(x =>
                    {
                        // The result is true when the user picks the Yes action.
                        AskToTransferNewFavored(x.Result, jsonObject, garritiaFavored);
                    });
                });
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

        private void AskToTransferNewFavored(bool result, JsonNewFavored jsonObject, FavoredModel garritiaFavored)
        {

            if (result)
            {
                // Copies the server-assigned id so the next page works with the saved record.
                garritiaFavored.FavoredId = jsonObject.FavoredId;

                if (garritiaFavored.Type == FavoredType.Other)
                {
                    var pageInvite = new InviteContact(garritiaFavored);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Navigation.PushAsync(pageInvite);
                        EnableContent();
                    });
                }
                else
                {
                    // Strips every non-digit, so "123.456.789-00" becomes "12345678900", before
                    // comparing with the logged-in group's tax number to choose the ownership
                    // text.
                    if (System.Text.RegularExpressions.Regex.Replace(garritiaFavored.TaxNumber, @"[^\d]", "") ==
                        LoginProvider.CurrentTaxNumberPersonGroup)
                    {
                        garritiaFavored.Ownership = AppMsg.APP0164;
                    }
                    else
                    {
                        garritiaFavored.Ownership = AppMsg.APP0187;
                    }

                    Transfer.Transfer page = new Transfer.Transfer(garritiaFavored, true);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Navigation.PushAsync(page);
                        EnableContent();
                    });
                }
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Replaces the detail page instead of pushing onto the stack, so the create
                    // page is left behind, and restyles the bar with the primary-color resource.
                    var mainPage = new NavigationPage(new FavoredMain())
                    {
                        BarBackgroundColor = (Color)Application.Current.Resources["primary-color"],
                        BarTextColor = Color.White
                    };

                    App.MasterDetailPage.Detail = mainPage;
                    EnableContent();

                });
            }
        }
    }
}
