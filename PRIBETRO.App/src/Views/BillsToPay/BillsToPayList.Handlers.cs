/*
 * Event handlers for a paged list of bills to pay. Rows can be selected for authorization, opened
 * in detail, filtered, or sent to a summary page. GetItemsToPay appends each fetched page to
 * ItemsToPay and keeps the index and Filter.Index offsets in step, stepping them back when a page
 * fails. The isInCall flag keeps the tap and filter handlers from running twice while a navigation
 * is awaited. The summary button uses its own isInCallNextPage flag for the same purpose.
 */
namespace PRIBETRO.App.Views.BillsToPay
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using PRIBETRO.App.Code;
    using PRIBETRO.App.Models.BillsToPay;
    using PRIBETRO.App.Models.BillsToPay.JSON;
    using PRIBETRO.App.Resources;
    using PRIBETRO.App.Services;
    using Xamarin.Forms;

    public partial class BillsToPayList : BaseContentPage, IMainNavigation
    {
        private async void btnSelectAll_Activated(object sender, EventArgs e)
        {
            // Unmarking needs no confirmation. Marking asks first, so a stray tap cannot select
            // every bill.
            if (this.WasSelectedAll)
            {
                this.txtMarkAll.Text = AppMsg.APP0216;
                this.btnSelectAll.Source = "listMarkAllWhitePopUp.png";
                this.WasSelectedAll = false;
                // Both branches replace the selection with a new collection, so unmarking leaves
                // nothing selected for the summary page.
                this.SelectedItemsToAuthorize = new ObservableCollection<ItemToPayModel>();
                foreach (var item in this.ItemsToPay)
                {
                    // Only rows whose check button is enabled are touched, so rows that cannot be
                    // authorized keep their RowSelected state.
                    if (item.BtnCheckEnabled)
                    {
                        item.RowSelected = false;
                    }
                }
                // Assigning an empty collection first makes the next line a real change of source,
                // so the list rebuilds its rows and shows the new RowSelected values.
                this.listViewAuthorization.ItemsSource = new ObservableCollection<ItemToPayModel>();
                this.listViewAuthorization.ItemsSource = this.ItemsToPay;
            }
            else
            {
                bool selectAll = await this.DisplayAlert(AppMsg.AppAlertAttention, AppMsg.AppAlertSelectAllBills, AppMsg.APP_AlertTextActionYes, AppMsg.APP_AlertTextActionNo);
                // Content stays disabled from the answer until the rows are rebuilt, then the call
                // below re-enables it whatever the answer was.
                this.DisabledContent();

                if (selectAll)
                {
                    this.txtMarkAll.Text = AppMsg.APP0217;
                    this.btnSelectAll.Source = "listUnmarkAllpopUp.png";
                    this.WasSelectedAll = true;
                    this.SelectedItemsToAuthorize = new ObservableCollection<ItemToPayModel>();
                    // For example, with five rows of which three have BtnCheckEnabled set, three
                    // rows are marked and SelectedItemsToAuthorize ends with three items.
                    foreach (var item in this.ItemsToPay)
                    {
                        if (item.BtnCheckEnabled)
                        {
                            item.RowSelected = true;
                            this.SelectedItemsToAuthorize.Add(item);
                        }
                    }
                    this.listViewAuthorization.ItemsSource = new ObservableCollection<ItemToPayGroupModel>();
                    this.listViewAuthorization.ItemsSource = this.ItemsToPay;
                }

                this.EnableContent();
            }
        }

        private async void Handle_ItemTappedAsync(object sender, ItemTappedEventArgs e)
        {
            // The flag is cleared in finally, so a throwing navigation does not block later taps.
            if (isInCall == false)
            {
                isInCall = true;

                try
                {
                    if (this.stkSubMenu.IsVisible)
                    {
                        this.stkSubMenu.IsVisible = false;
                    }

                    // The fast filter is closed here and content is enabled again, since the page
                    // being left must not stay disabled.
                    if (this.stkFastFilter.IsVisible)
                    {
                        this.EnableContent();
                        this.stkFastFilter.IsVisible = false;
                    }

                    var element = e.Item as ItemToPayModel;

                    await Navigation.PushAsync(new BillsToPayDetails(element));
                }
                finally
                {
                    isInCall = false;
                }
            }
        }

        private async void btnFilterApply_ActivatedAsync(object sender, EventArgs e)
        {
            if (isInCall == false)
            {
                isInCall = true;

                try
                {
                    // With WasSelectedAll set, the select-all handler takes its unmark branch,
                    // which has no await and so finishes before filtering. The filter page
                    // therefore starts from an empty selection.
                    if (this.WasSelectedAll)
                    {
                        this.btnSelectAll_Activated(this.btnSelectAll, null);
                    }

                    if (this.Filter != null)
                    {
                        // A FromDate on 1 January 1753 is replaced by the current time before the
                        // filter page receives it.
                        if (this.Filter.FromDate.Date == new DateTime(1753, 1, 1))
                        {
                            this.Filter.FromDate = DateTime.Now;
                        }
                    }

                    bool WasAdd = false;
                    // A filter page already kept in NavigatorHelper.Stack is reused: OnResume
                    // hands it this page, the current offset, page size and filter before it is
                    // pushed again.
                    foreach (var filter in NavigatorHelper.Stack)
                    {
                        if (filter.GetType() == typeof(BillsToPayFilter))
                        {
                            WasAdd = true;
                            (filter as BillsToPayFilter).OnResume(this, this.index, size, this.Filter);
                            await Navigation.PushAsync(filter as BillsToPayFilter);
                        }
                    }

                    // Only when the stack holds no filter page is a new one built and registered,
                    // so later calls find and reuse it.
                    if (WasAdd == false)
                    {
                        var page = new BillsToPayFilter(this, this.index, size, this.Filter);
                        NavigatorHelper.SetPageInStack(page);
                        await Navigation.PushAsync(page);
                    }
                }
                finally
                {
                    isInCall = false;
                }
            }
        }

        private async void BtnMarkClicked(object sender, EventArgs e)
        {
            // This separate flag guards only the summary navigation, so it does not block and is
            // not blocked by the isInCall handlers.
            if (this.isInCallNextPage == false)
            {
                this.isInCallNextPage = true;

                try
                {
                    this.stkSubMenu.IsVisible = false;
                    // The summary receives the live SelectedItemsToAuthorize collection built by
                    // the select-all handler.
                    var sumariesPage = new BillsToPaySummary(SelectedItemsToAuthorize);
                    await Navigation.PushAsync(sumariesPage);
                }
                catch (Exception ex)
                {
                    var msg = ex.Message;
                }
                finally
                {
                    this.isInCallNextPage = false;
                }
            }
        }

        private async void GetItemsToPay(bool defaultFilter)
        {
            this.isLoading = true;
            this.DisabledContent();
            // The filter is prepared before the request, because the service call below reads
            // this.Filter.
            this.CheckDefaultFilter(defaultFilter);
            try
            {
                JsonItemToPay response = await PaymentService.GetItemsToPayAsync(this.Filter, defaultFilter, size, this.index);

                // On the first page (offset 0) the total is reset to a zero currency amount. Later
                // pages keep the running label until a non-empty page replaces it.
                if (this.index == 0)
                {
                    this.lblTotalValueToPay.Text = string.Format("{0:C}", 0);
                }

                if (Convert.ToBoolean(response.Success))
                {
                    List<ItemToPayModel> aux = response.ItemsToPay;
                    foreach (var item in aux)
                    {
                        // Items without tags hide the tag area but are still padded below.
                        if (item.Tags.Count == 0)
                        {
                            item.showTags = false;
                            item.hideTags = true;
                        }

                        // Tags are padded with empty strings to at least three entries, e.g. ["A"]
                        // becomes ["A", "", ""], so the row can always read three tags.
                        while (item.Tags.Count < 3)
                        {
                            item.Tags.Add(string.Empty);
                        }

                        // Each known status text maps to a colour resource. A status matching none
                        // of the texts keeps whatever StatusColor it already had.
                        if (item.StatusDescription == AppMsg.APP0213)
                        {
                            item.StatusColor = (Color)Application.Current.Resources["warning"];
                        }
                        else if (item.StatusDescription == AppMsg.APP0210)
                        {
                            item.StatusColor = (Color)Application.Current.Resources["warning"];
                        }
                        else if (item.StatusDescription == AppMsg.APP0214)
                        {
                            item.StatusColor = (Color)Application.Current.Resources["info"];
                        }
                        else if (item.StatusDescription == AppMsg.APP0209)
                        {
                            item.StatusColor = (Color)Application.Current.Resources["pending"];
                        }
                        else if (item.StatusDescription == AppMsg.APP0176)
                        {
                            item.StatusColor = (Color)Application.Current.Resources["danger"];
                        }
                        else if (item.StatusDescription == AppMsg.APP0215)
                        {
                            item.StatusColor = (Color)Application.Current.Resources["success"];
                        }
                        else if (item.StatusDescription == AppMsg.APP0178)
                        {
                            item.StatusColor = (Color)Application.Current.Resources["danger"];
                        }
                        else if (item.StatusDescription == AppMsg.APP0179)
                        {
                            item.StatusColor = (Color)Application.Current.Resources["danger"];
                        }
                        else if (item.StatusDescription == AppMsg.APP0361)
                        {
                            item.StatusColor = (Color)Application.Current.Resources["pending"];
                        }

                        // Only items that are not yet authorized and still in Created status can
                        // be checked, which also limits what select-all marks.
                        item.BtnCheckEnabled = !item.WasAuthorized && item.Status == NoteStatus.Created;

                        // Items are appended, not replaced, so each loaded page extends the list
                        // already shown.
                        this.ItemsToPay.Add(item);
                    }

                    this.listViewAuthorization.ItemsSource = this.ItemsToPay;
                    // An empty page leaves the previous total untouched.
                    if (aux != null && aux.Count() > 0)
                    {
                        this.lblTotalValueToPay.Text = string.Format("{0:C}", response.TotalValue);
                    }

                    if (this.Filter.BillsToPayType == BillsToPayType.Canceled)
                    {
                        this.lblTotalToPay.Text = AppMsg.APP0226;
                    }
                    else
                    {
                        this.lblTotalToPay.Text = AppMsg.APP0083;
                    }

                    this.ToggleEmptyContent();
                }
                else
                {
                    // Both offsets are stepped back first, so the failed page is asked for again
                    // after returning from the error page.
                    this.StepBackFailedPage();
                    NavigationService.GoToErrorPage(response);
                }

                this.isLoading = false;
            }
            catch (Exception ex)
            {
                // Any exception also steps the offsets back and shows the message, leaving
                // isLoading false so loading can be tried again.
                this.StepBackFailedPage();
                this.isLoading = false;
                await this.DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }

            // While the fast filter is open the content stays disabled; closing it from the tap
            // handler enables it.
            var CtrlEvent = this.stkFastFilter.IsVisible;
            if (CtrlEvent != true)
            {
                this.EnableContent();
            }
        }

        /// <summary>
        /// A next page that failed to load takes both offsets back, so the next time the last row
        /// appears the same page is asked for again instead of the one after it.
        /// </summary>
        private void StepBackFailedPage()
        {
            // The check on Filter.Index keeps the first page from stepping back. For example, with
            // size 20 and Filter.Index 40, both offsets become 20; with Filter.Index 0 nothing
            // changes, so neither offset turns negative.
            if (this.Filter.Index >= size)
            {
                this.index -= size;
                this.Filter.Index -= size;
            }
        }
    }
}
