/*
 * Drives the quick-filter panel of the bills-to-pay list. FastFilter_Clicked hides the sub-menu,
 * calls DisabledContent and shows stkFastFilter. FastFilter_ItemTapped resets Filter to fixed
 * defaults, applies the preset picked by the tapped item's integer, clears the list and selection,
 * reloads through GetItemsToPay(false) and hides the panel. Both handlers share the isInCall flag:
 * each returns at once while it is set and clears it in finally.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models;
using PRIBETRO.App.Models.BillsToPay;
using PRIBETRO.App.Services;
using Plugin.ContactService;
using Plugin.ContactService.Shared;
using Plugin.ContactService.Shared.Constants;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.BillsToPay
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BillsToPayList : BaseContentPage, IMainNavigation
    {
        /// <summary>
        /// Expects e.Item to be a KeyValuePair&lt;object, int&gt;; its Value selects the preset.
        /// </summary>
        private async void FastFilter_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            lock (new object())
            {
                // A second tap while isInCall is set is dropped, not queued.
                if (isInCall)
                    return;
                isInCall = true;
            }

            try
            {
                // Selection and paging restart so the new query begins at the first page with
                // nothing selected.
                SelectedItemsToAuthorize = new ObservableCollection<ItemToPayModel>();
                index = 0;

                // Defaults are written first so each case only overrides what differs. Case 1 and
                // any value without a case keep all of them.
                Filter.BillsToPayType = BillsToPayType.All;
                Filter.FromDate = new DateTime(2010, 1, 1);
                Filter.ToDate = DateTime.Now;
                Filter.DateType = 2;
                Filter.PaymentType = 99;
                Filter.IndexEspecifcData = 3;
                Filter.PageSize = size;
                Filter.Tags = new List<string>();
                Filter.Index = index;
                Filter.WasAuthorized = null;

                // The unboxing cast throws if the item is null or another type. That happens
                // inside try, so finally still clears isInCall.
                var item = (KeyValuePair<object, int>)e.Item;
                switch (item.Value)
                {
                    case 1:
                        break;
                    case 2:
                        Filter.FromDate = DateTime.Today;
                        Filter.ToDate = DateTime.Today;
                        Filter.BillsToPayType = BillsToPayType.Payed;
                        Filter.DateType = 2;
                        Filter.WasAuthorized = true;
                        break;
                    case 3:
                        Filter.BillsToPayType = BillsToPayType.Payed;
                        Filter.DateType = 2;
                        Filter.WasAuthorized = true;
                        break;
                    case 4:
                        Filter.WasAuthorized = true;
                        Filter.DateType = 1;
                        break;
                    case 5:
                        Filter.WasAuthorized = false;
                        break;
                    case 6:
                        Filter.BillsToPayType = BillsToPayType.Delayed;
                        Filter.WasAuthorized = false;
                        break;
                    case 7:
                        Filter.WasAuthorized = false;
                        Filter.BillsToPayType = BillsToPayType.ToWin;
                        Filter.DateType = 1;
                        // ToDate starts as DateTime.Now, so this ends the range one month from
                        // now, keeping the time of day.
                        Filter.ToDate = Filter.ToDate.AddMonths(1);
                        break;
                    case 8:
                        Filter.DateType = 1;
                        Filter.BillsToPayType = BillsToPayType.ToWin;
                        Filter.FromDate = DateTime.Today;
                        // FromDate and ToDate are both midnight today, so the range covers one
                        // day.
                        Filter.ToDate = DateTime.Today;
                        Filter.WasAuthorized = false;
                        break;
                    case 9:
                        Filter.DateType = 1;
                        Filter.BillsToPayType = BillsToPayType.ToWin;
                        Filter.FromDate = DateTime.Today;
                        // Range runs from midnight today to midnight seven days later.
                        Filter.ToDate = DateTime.Today.AddDays(7);
                        Filter.WasAuthorized = false;
                        break;
                    case 10:
                        Filter.BillsToPayType = BillsToPayType.Canceled;
                        break;
                }

                Filter.Index = 0;
                // The old rows and running total are cleared before reloading so results from the
                // previous filter are not kept.
                ItemsToPay = new ObservableCollection<ItemToPayModel>();
                currentValueToPay = 0m;
                GetItemsToPay(false);
                // The panel closes after the reload is started.
                stkFastFilter.IsVisible = false;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                // Runs after success or failure so later taps are not blocked.
                lock (new object())
                {
                    isInCall = false;
                }
            }
        }

        /// <summary>
        /// Opens the quick-filter panel, guarded by the same isInCall flag as the item handler.
        /// </summary>
        private async void FastFilter_Clicked(object sender, EventArgs e)
        {
            lock (new object())
            {
                if (isInCall)
                    return;
                isInCall = true;
            }

            try
            {
                // An open sub-menu is closed before the filter panel is shown.
                if (stkSubMenu.IsVisible)
                    stkSubMenu.IsVisible = false;

                DisabledContent();
                stkFastFilter.IsVisible = true;
            }
            finally
            {
                lock (new object())
                {
                    isInCall = false;
                }
            }
        }
    }
}
