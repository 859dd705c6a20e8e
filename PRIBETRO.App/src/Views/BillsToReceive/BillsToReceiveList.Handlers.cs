/*
 * Handles the bills-to-receive list screen. GetItemsToReceive asks ReceivementService for one page
 * using Filter, size and index. It colours each returned item by its status, appends it to
 * itemsToReceive and adds the page's TotalValue to a running balance. The tap and filter handlers
 * share the isInCall flag, so a second tap is ignored while one is in progress. Opening the
 * fast-filter panel disables the content; choosing an entry there clears the list and the total,
 * then reloads from the first page.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.BillsToReceive;
using PRIBETRO.App.Models.BillsToReceive.JSON;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace PRIBETRO.App.Views.BillsToReceive
{
    public partial class BillsToReceiveList : BaseContentPage, IMainNavigation
    {

        #region Methods

        #region GetItemsToReceive
        /// <summary>
        /// Because this is async void, callers cannot await it, so all of its exceptions are caught
        /// here and shown as an alert instead of escaping.
        /// </summary>
        public async void GetItemsToReceive(bool defaultFilter)
        {
            try
            {
                // isLoading is cleared both after a handled response and in the catch, so it does
                // not stay set after a failure.
                isLoading = true;
                DisabledContent();
                CheckDefaultFilter(defaultFilter);

                // size and index select the page; the paging calls in StepBackFailedPage also keep
                // Filter.Index alongside index.
                var jsonPreview = await ReceivementService.GetItemsToReceiveAsync(Filter, defaultFilter, size, index);

                // An unsuccessful response rolls the page offsets back and hands the whole
                // response to the error page.
                if (Convert.ToBoolean(jsonPreview.Success))
                {
                    var items = JsonConvert.DeserializeObject<List<ItemToReceiveModel>>(jsonPreview.ItemsToReceive);

                    foreach (var item in items)
                    {
                        // Descriptions that match none of these cases leave StatusColor untouched.
                        switch (item.StatusDescription)
                        {
                            case "A vencer":
                                item.StatusColor = (Color)Application.Current.Resources["pending"];
                                break;
                            case "Atrasado":
                                item.StatusColor = (Color)Application.Current.Resources["warning"];
                                break;
                            case "Rejeitado":
                                item.StatusColor = (Color)Application.Current.Resources["danger"];
                                break;
                            case "Recebido":
                                item.StatusColor = (Color)Application.Current.Resources["success"];
                                break;
                            case "Cancelado":
                                item.StatusColor = (Color)Application.Current.Resources["danger"];
                                break;
                            case "Erro":
                                item.StatusColor = (Color)Application.Current.Resources["danger"];
                                break;
                        }

                        // Items are appended, not replaced, so each loaded page extends the list;
                        // only the fast filter starts a fresh collection.
                        itemsToReceive.Add(item);
                    };

                    listBillsToReceiveList.ItemsSource = itemsToReceive;

                    // The balance adds up across pages: a page totalling 100 followed by one
                    // totalling 50 shows 150.
                    currentValueToReceive = jsonPreview.TotalValue + currentValueToReceive;
                    lblGetCurrencyBalance.Text = string.Format("{0:C}", currentValueToReceive);

                    // The canceled type gets its own caption above the total; every other type
                    // shares the default caption.
                    if (Filter.BillsToReceiveType == BillsToReceiveType.Canceled)
                    {
                        lblTotalReceive.Text = AppMsg.APP0225;
                    }
                    else
                    {
                        lblTotalReceive.Text = AppMsg.APP0063;
                    }

                    ToggleEmptyContent();
                }
                else
                {
                    StepBackFailedPage();
                    NavigationService.GoToErrorPage(jsonPreview);
                }

                isLoading = false;
            }
            catch (Exception ex)
            {
                StepBackFailedPage();
                isLoading = false;
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }

            // Content is re-enabled only while the fast-filter panel is hidden, because opening
            // that panel disables it.
            if (!stkFastFilter.IsVisible)
            {
                EnableContent();
            }
        }

        /// <summary>
        /// A next page that failed to load takes both offsets back, so the next time the last row
        /// appears the same page is asked for again instead of the one after it.
        /// </summary>
        void StepBackFailedPage()
        {
            // The first page (Filter.Index 0) is never rolled back; with size 20 and Filter.Index
            // 40, both offsets drop by 20.
            if (Filter.Index >= size)
            {
                index -= size;
                Filter.Index -= size;
            }
        }
        #endregion GetItemsToReceive

        #region OnItemsListView_ItemTapped
        private async void OnItemsListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Ignores the tap while another handler that sets isInCall is still running.
            if (isInCall) return;
            isInCall = true;

            try
            {
                // Tapping an item while the fast-filter panel is open closes it and restores the
                // content it had disabled.
                if (stkFastFilter.IsVisible)
                {
                    EnableContent();
                    stkFastFilter.IsVisible = false;
                }

                // If the tapped item is not an ItemToReceiveModel, this cast yields null and the
                // details page receives null.
                var itemSelected = e.Item as ItemToReceiveModel;
                await Navigation.PushAsync(new BillsToReceiveDetails(itemSelected));
            }
            finally
            {
                isInCall = false;
            }

        }
        #endregion OnItemsListView_ItemTapped

        #region OnFilter_Clicked
        private async void OnFilter_Clicked(object sender, EventArgs e)
        {
            if (isInCall) return;
            isInCall = true;

            try
            {
                if (stkFastFilter.IsVisible)
                {
                    EnableContent();
                    stkFastFilter.IsVisible = false;
                }

                if (Filter != null)
                {
                    var fromDate = Filter.FromDate;

                    // A 1753-01-01 start date, set by the fast filter, is replaced with the
                    // current time before the filter page shows it.
                    if (fromDate.Date == new DateTime(1753, 01, 01))
                    {
                        Filter.FromDate = DateTime.Now;
                    }
                }

                await Navigation.PushAsync(new BillsToReceiveFilter(this, index, size, Filter));
            }
            finally
            {
                isInCall = false;
            }


        }
        #endregion OnFilter_Clicked

        #region ItemsListView_OnItemTapped
        private async void ItemsListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (isInCall) return;
            isInCall = true;

            try
            {
                // Fast-filter entries are key/value pairs whose value is the BillsToReceiveType to
                // apply.
                var item = (KeyValuePair<object, object>)e.Item;

                // Filter.Index restarts at the first page, and the range runs from 1753-01-01 to
                // now.
                Filter.Index = 0;
                Filter.BillsToReceiveType = (BillsToReceiveType)item.Value;
                Filter.FromDate = new DateTime(1753, 01, 01);
                Filter.ToDate = DateTime.Now;

                // A new collection and a zero total stop the reload from adding to the previous
                // filter's results.
                itemsToReceive = new ObservableCollection<ItemToReceiveModel>();
                currentValueToReceive = 0;
                // This call is not awaited, so the panel hides and isInCall clears before the load
                // finishes.
                GetItemsToReceive(false);

                stkFastFilter.IsVisible = false;
            }
            finally
            {
                isInCall = false;
            }
        }
        #endregion ItemsListView_OnItemTapped

        #region OnFastFilter_Clicked
        private async void OnFastFilter_Clicked(object sender, EventArgs e)
        {
            if (isInCall) return;
            isInCall = true;

            try
            {
                // The content stays disabled until an item tap or the filter button hides the
                // panel.
                DisabledContent();
                stkFastFilter.IsVisible = true;
            }
            finally
            {
                isInCall = false;
            }

        }
        #endregion OnFastFilter_Clicked

        #endregion Methods

    }
}
