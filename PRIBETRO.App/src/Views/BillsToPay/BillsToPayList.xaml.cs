/*
 * Shows a list of bills to pay, loaded ten at a time, and lets the user tick bills for
 * authorization and open or close filter and sub-menu panels. The constructor runs
 * inicialize(true), loads the first page with the default filter, registers the messaging handlers
 * and hooks the list's scroll event so that the next page loads when the last row appears.
 * ItemsToPay, SelectedItemsToAuthorize, Filter and index are shared by every handler: the checkbox
 * handlers keep the selection list in step with each row's RowSelected flag, and the filter and
 * page offset decide what GetItemsToPay requests. OnResume clears Filter and runs
 * inicialize(false), which resets the page without attaching the tap gestures a second time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PRIBETRO.App.Code;
using PRIBETRO.App.Models.BillsToPay;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Models.Filters;
using PRIBETRO.App.Services;
using System.Globalization;

namespace PRIBETRO.App.Views.BillsToPay
{
	public partial class BillsToPayList : BaseContentPage, IMainNavigation
	{
        /// <summary>
        /// Rows the user has ticked; btnAvancar is enabled only while this holds at least one item,
        /// and it is replaced by a new collection in inicialize and ProcessRemoveBill.
        /// </summary>
        ObservableCollection<ItemToPayModel> SelectedItemsToAuthorize;
        /// <summary>
        /// Rows loaded so far; the scroll handler compares the appearing row with the last entry
        /// here to decide when to ask for another page.
        /// </summary>
        ObservableCollection<ItemToPayModel> ItemsToPay;
        /// <summary>
        /// Offset of the next page, moved forward by size together with Filter.Index and set back
        /// to 0 by OnResume and by the clean-filter message.
        /// </summary>
        int index = 0;
        /// <summary>
        /// Page size; after the first page index becomes 10, after the second 20.
        /// </summary>
        const int size = 10;
        decimal currentValueToPay = 0;
        /// <summary>
        /// While true, the scroll handler asks for no further page.
        /// </summary>
        bool isLoading;
        /// <summary>
        /// True whenever at least one row is ticked; OnResume reads it to reset the mark-all
        /// caption and icon.
        /// </summary>
        bool WasSelectedAll = false;
        /// <summary>
        /// Re-entry flag checked and set by the fast-filter close handler and the sub-menu handler,
        /// so a call arriving while one is running returns at once.
        /// </summary>
        bool isInCall = false;
        bool isInCallNextPage = false;

        /// <summary>
        /// Criteria passed to each load; its Index property carries the page offset.
        /// </summary>
        ItemsToPayFilter Filter { get; set; }

        public BillsToPayList ()
		{
			InitializeComponent ();

            // Must come before the load and the scroll hook, because it creates ItemsToPay and the
            // default Filter that both read; true attaches the tap gestures.
            inicialize(true);

            GetItemsToPay(defaultFilter: true);
            Subscribe();

            // Any row appearing also hides the sub-menu. Example: 10 rows are loaded and row 10
            // appears, so index goes from 0 to 10, Filter.Index grows by 10 and the next page is
            // requested; with only 7 rows the size check fails and nothing more is fetched.
            listViewAuthorization.ItemAppearing += (object sender, ItemVisibilityEventArgs e) =>
            {
                if (stkSubMenu.IsVisible)
                    stkSubMenu.IsVisible = false;

                if (isLoading || ItemsToPay.Count == 0)
                    return;

                if (ItemsToPay.Count >= size && e.Item == ItemsToPay[ItemsToPay.Count - 1])
                {
                    index += size;
                    Filter.Index += size;
                    GetItemsToPay(defaultFilter: false);
                }
            };
        }

        /// <summary>
        /// Resets selection, rows, panel visibility and captions, and creates a default filter only
        /// if none exists.
        /// </summary>
        void inicialize(bool firstLoading)
        {
            SelectedItemsToAuthorize = new ObservableCollection<ItemToPayModel>();
            ItemsToPay = new ObservableCollection<ItemToPayModel>();

            btnAvancar.IsEnabled = false;
            stkFastFilter.IsVisible = false;
            stkSubMenu.IsVisible = false;

            this.Title = AppMsg.APP_MenuItemBillsToPay;
            lblFilterNotDatas.Text = AppMsg.APP0064;
            lblTotalToPay.Text = AppMsg.APP0083;
            btnAvancar.Text = AppMsg.App_BtnGenericNext;
            lblLoading.Text = AppMsg.APP0026;
            lblRapidFilters.Text = AppMsg.APP0232;
            txtMarkAll.Text = AppMsg.APP0221;
            txtAdvancedFilter.Text = AppMsg.APP0222;
            btnSelectAll.Source = "listMarkAllWhitePopUp.png";

            // Default range is the last month up to now; these values match the ones
            // CheckDefaultFilter sets.
            if (Filter == null)
            {
                Filter = new ItemsToPayFilter();
                Filter.FromDate = DateTime.Now.AddMonths(-1);
                Filter.ToDate = DateTime.Now;
                Filter.DateType = 2;
                Filter.PaymentType = 99;
                Filter.IndexEspecifcData = 3;
                Filter.Tags = new System.Collections.Generic.List<string>();
            }

            // Runs only on first load, because OnResume calls this method again and each call
            // would otherwise add one more tap handler to the same views.
            if (firstLoading)
            {
                imgCloseFastFilter.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(() =>
                    {
                        ToolbarEspecificSearchClose_Clicked();
                    })
                });
                stkMarkAll.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(() =>
                    {
                        stkSubMenu.IsVisible = false;
                        btnSelectAll_Activated(null, null);
                    })
                });
                stkFilter.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(() =>
                    {
                        stkSubMenu.IsVisible = false;
                        btnFilterApply_ActivatedAsync(null, null);
                    })
                });
            }

            // The fast-filter options are turned around, so each entry's value becomes the key and
            // its key the value.
            lstFastFilter.ItemsSource = BillsToPayFastFilterClass.GetFastFilterOptions().Select(x => new KeyValuePair<object, int>(x.Value, x.Key));

            ToggleEmptyContent();
            currentValueToPay = 0;
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, true);
        }

        /// <summary>
        /// Sets Filter to null so that inicialize builds a fresh default filter, then reloads from
        /// offset 0.
        /// </summary>
        public override void OnResume(NavigationParam[] parameters)
        {
            this.stkFastFilter.IsVisible = false;
            stkSubMenu.IsVisible = false;
            index = 0;

            // Resets the selection flag and the mark-all icon, because inicialize has just emptied
            // the selection list.
            if (WasSelectedAll)
            {
                txtMarkAll.Text = AppMsg.APP0217;
                btnSelectAll.Source = "listMarkAllWhitePopUp.png";
                WasSelectedAll = false;
            }

            Filter = null;
            inicialize(false);
            GetItemsToPay(defaultFilter: true);
        }

        /// <summary>
        /// Dims and disables the list and shows the spinner; EnableContent reverses all three.
        /// </summary>
        void DisabledContent()
        {
            stkAuthorizations.Opacity = 0.2;
            stkAuthorizations.IsEnabled = false;
            actLoading.IsVisible = true;
        }

        void EnableContent()
        {
            stkAuthorizations.Opacity = 1;
            stkAuthorizations.IsEnabled = true;
            actLoading.IsVisible = false;
        }

        /// <summary>
        /// Reads the list's current ItemsSource rather than ItemsToPay, and does nothing when that
        /// source is null or is not an ObservableCollection of rows.
        /// </summary>
        void ToggleEmptyContent()
        {
            var list = (listViewAuthorization.ItemsSource as ObservableCollection<ItemToPayModel>);

            if (list != null)
            {
                if (list.Count > 0)
                {
                    listViewAuthorization.IsVisible = true;
                    EmptyContent.IsVisible = false;
                }
                else
                {
                    listViewAuthorization.IsVisible = false;
                    EmptyContent.IsVisible = true;

                    // Shows the active filter when nothing matched. Dates use dd/MM/yyyy in pt-BR,
                    // and each First lookup throws InvalidOperationException if the filter holds a
                    // value that none of the picker options has.
                    if (Filter.HasData)
                    {
                        CultureInfo culture = new CultureInfo("pt-BR");
                        lblFilterTitle.Text = AppMsg.APP0246;
                        lblFilterInicialDate.Text = AppMsg.APP0048 + ": " + Filter.FromDate.ToString("dd/MM/yyyy", culture);
                        lblFilterFinalDate.Text = AppMsg.APP0049 + ": " + Filter.ToDate.ToString("dd/MM/yyyy", culture);
                        lblFilterDateType.Text = AppMsg.APP0065 + ": " + FilterSelectPicker.GetFilterByDateItems().First(x => (int)(x.Value) == Filter.DateType).Key.ToString();
                        lblFilterPaymentType.Text = AppMsg.APP0088 + ": " + FilterSelectPicker.GetFilterByTransactionItems().First(x => (int)(x.Value) == Filter.PaymentType).Key.ToString();
                        lblFilterStatus.Text = AppMsg.APP0171 + ": " + BillsToPayTypeClass.GetBillsToPayType().First(x => (BillsToPayType)(x.Key) == Filter.BillsToPayType).Value?.ToString();
                        if (Filter.Tags.Count > 0)
                        {
                            lblFilterTags.Text = AppMsg.APP0109 + ": " + string.Join(", ", Filter.Tags);
                        }
                        else
                        {
                            lblFilterTags.Text = "";
                        }
                    }
                    else
                    {
                        lblFilterTitle.Text = string.Empty;
                        lblFilterInicialDate.Text = string.Empty;
                        lblFilterFinalDate.Text = string.Empty;
                        lblFilterDateType.Text = string.Empty;
                        lblFilterPaymentType.Text = string.Empty;
                        lblFilterTags.Text = string.Empty;
                        lblFilterStatus.Text = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// When a cell is bound to a row, the checkbox icon is set to follow the row's RowSelected
        /// flag.
        /// </summary>
        private void Button_BindingContextChanged(object sender, EventArgs e)
        {
            var button = sender as Button;
            var item = button.CommandParameter as ItemToPayModel;
            if (item == null)
                return;

            if (item.RowSelected)
            {
                button.Image = (FileImageSource)ImageSource.FromFile("checkboxCheckedIcon.png");
                item.RowSelected = true;
            }
            else
            {
                button.Image = (FileImageSource)ImageSource.FromFile("checkboxUncheckedIcon.png");
                item.RowSelected = false;
            }
        }

        /// <summary>
        /// Refreshes a cell's checkbox from its row. Rows with BtnCheckEnabled false get a disabled
        /// button. The Contains checks stop a cell that reloads several times from adding the same
        /// row twice or removing a row that is not there.
        /// </summary>
        private void Handle_ReloadCell(object sender, EventArgs e)
        {
            var button = sender as Button;
            var item = button.CommandParameter as ItemToPayModel;
            if (item != null)
            {
                button.IsEnabled = item.BtnCheckEnabled;
                if (!item.BtnCheckEnabled)
                {
                    button.Image = "checkboxDisabledIcon.png";
                }
                else if (item.RowSelected)
                {
                    button.Image = "checkboxCheckedIcon.png";
                    if (!SelectedItemsToAuthorize.Contains(item))
                        SelectedItemsToAuthorize.Add(item);
                }
                else
                {
                    button.Image = "checkboxUncheckedIcon.png";
                    if (SelectedItemsToAuthorize.Contains(item))
                        SelectedItemsToAuthorize.Remove(item);
                }

                if (SelectedItemsToAuthorize.Count > 0)
                {
                    btnAvancar.IsEnabled = true;
                }
                else
                {
                    btnAvancar.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Uses the icon's file name to decide the new state: an unchecked icon means select, and
        /// any other icon means deselect. Disabled rows never get here, because Handle_ReloadCell
        /// turns their button off.
        /// </summary>
        private void Handle_Click_CheckTransaction(object sender, EventArgs e)
        {
            stkSubMenu.IsVisible = false;
            var button = sender as Button;
            var item = button.CommandParameter as ItemToPayModel;

            if (button.Image.File.Equals("checkboxUncheckedIcon.png"))
            {
                item.RowSelected = true;
                button.Image = (FileImageSource)ImageSource.FromFile("checkboxCheckedIcon.png");
                this.SelectedItemsToAuthorize.Add(item);
            }
            else
            {
                item.RowSelected = false;
                button.Image = (FileImageSource)ImageSource.FromFile("checkboxUncheckedIcon.png");
                this.SelectedItemsToAuthorize.Remove(item);
            }

            // Any ticked row switches the mark-all control to its unmark state and enables Next;
            // an empty selection puts both back.
            if (SelectedItemsToAuthorize.Count > 0)
            {
                txtMarkAll.Text = AppMsg.APP0217;
                btnSelectAll.Source = "listUnmarkAllpopUp.png";
                WasSelectedAll = true;
                btnAvancar.IsEnabled = true;
            }
            else
            {
                txtMarkAll.Text = AppMsg.APP0216;
                btnSelectAll.Source = "listMarkAllWhitePopUp.png";
                WasSelectedAll = false;
                btnAvancar.IsEnabled = false;
            }
        }

        /// <summary>
        /// Replaces Filter when there is none or when the caller asks for defaults. Index is copied
        /// from the page offset, so the new filter starts at the page already reached, and
        /// WasAuthorized is cleared.
        /// </summary>
        void CheckDefaultFilter(bool defaultFilter)
        {
            if (Filter == null 
                || defaultFilter)
            {
                Filter = new ItemsToPayFilter();
                Filter.FromDate = DateTime.Now.AddMonths(-1);
                Filter.ToDate = DateTime.Now;
                Filter.DateType = 2;
                Filter.PaymentType = 99;
                Filter.IndexEspecifcData = 3;
                Filter.Tags = new System.Collections.Generic.List<string>();
                Filter.Index = index;
                Filter.WasAuthorized = null;
            }
        }

        /// <summary>
        /// Back closes the side menu and goes to the main index page; returning true stops the
        /// default back navigation.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            App.MasterDetailPage.IsPresented = false;
            NavigationService.SetMainPage<Index.Index>();
            return true;
        }

        /// <summary>
        /// Rebuilds the selection from ItemsToPay, unticking every row whose ItemId equals the
        /// given item's, so any other ticked rows stay selected.
        /// </summary>
        public void ProcessRemoveBill(ItemToPayModel item)
        {
            SelectedItemsToAuthorize = new ObservableCollection<ItemToPayModel>();

            foreach (var itemBill in ItemsToPay)
            {
                if (itemBill.ItemId.Equals(item.ItemId))
                    itemBill.RowSelected = false;

                if (itemBill.RowSelected)
                    this.SelectedItemsToAuthorize.Add(itemBill);
            }

            if (SelectedItemsToAuthorize.Count > 0)
            {
                txtMarkAll.Text = AppMsg.APP0217;
                btnSelectAll.Source = "listUnmarkAllpopUp.png";
                WasSelectedAll = true;
            }
            else
            {
                txtMarkAll.Text = AppMsg.APP0216;
                btnSelectAll.Source = "listMarkAllWhitePopUp.png";
                WasSelectedAll = false;
            }

            // Setting an empty collection first makes the list bind ItemsToPay again and redraw
            // its cells, which refreshes the checkbox icons.
            listViewAuthorization.ItemsSource = new ObservableCollection<ItemToPayModel>();
            listViewAuthorization.ItemsSource = this.ItemsToPay;
        }

        /// <summary>
        /// All three subscriptions only accept messages whose sender is typed as BillsToPayList.
        /// </summary>
        void Subscribe()
        {
            // Applying a filter keeps the current index and uses the received filter as it is,
            // with its own Index.
            MessagingCenter.Subscribe<BillsToPayList, ItemsToPayFilter>(this, "BillsToPayFilter", (sender, item) =>
            {
                ItemsToPay = new ObservableCollection<ItemToPayModel>();
                this.Filter = item;
                this.currentValueToPay = 0;
                GetItemsToPay(defaultFilter: false);
            });

            // Clearing the filter resets the offset to 0 and asks for defaults, so the received
            // filter is replaced by a new default one.
            MessagingCenter.Subscribe<BillsToPayList, ItemsToPayFilter>(this, "BillsToPayFilterClean", (sender, item) =>
            {
                ItemsToPay = new ObservableCollection<ItemToPayModel>();
                this.Filter = item;
                this.currentValueToPay = 0;
                this.index = 0;
                GetItemsToPay(defaultFilter: true);
            });

            // Carries a row to untick after it is removed from the selection elsewhere.
            MessagingCenter.Subscribe<BillsToPayList, ItemToPayModel>(this, "SelectedBills", (sender, item) =>
            {
                ProcessRemoveBill(item);
            });
        }

        /// <summary>
        /// Closes the fast-filter panel and restores the list.
        /// </summary>
        private void ToolbarEspecificSearchClose_Clicked()
        {
            lock (new object())
            {
                if (isInCall)
                {
                    return;
                }
                isInCall = true;
            }
            try
            {
                EnableContent();
                this.stkFastFilter.IsVisible = false;
            }
            finally
            {
                lock (new object())
                {
                    isInCall = false;
                }
            }
        }

        /// <summary>
        /// Toggles the fast-filter panel and dims the list while the panel is open; the sub-menu is
        /// hidden either way.
        /// </summary>
        async void ToolbarEspecificSearch_Clicked(object sender, EventArgs e)
        {
            if (this.stkFastFilter.IsVisible)
            {
                EnableContent();
                this.stkFastFilter.IsVisible = false;
            }
            else
            {
                DisabledContent();
                this.stkFastFilter.IsVisible = true;
            }
            stkSubMenu.IsVisible = false;
        }

        /// <summary>
        /// Closes an open fast-filter panel first and then flips the sub-menu, so the two panels
        /// are never shown together through this handler.
        /// </summary>
        private void btnSubMenu_Activated(object sender, EventArgs e)
        {
            lock (new object())
            {
                if (isInCall)
                {
                    return;
                }
                isInCall = true;
            }
            try
            {
                if (this.stkFastFilter.IsVisible == true)
                {
                    EnableContent();
                    this.stkFastFilter.IsVisible = false;
                }
                stkSubMenu.IsVisible = (stkSubMenu.IsVisible == true) ? false : true;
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
