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
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class BillsToPayList : BaseContentPage, IMainNavigation
	{
        ObservableCollection<ItemToPayModel> SelectedItemsToAuthorize;
        ObservableCollection<ItemToPayModel> ItemsToPay;
        int index = 0;
        /// <summary>
        /// Page size. index and Filter.Index both advance by this amount on each next page.
        /// </summary>
        const int size = 10;
        decimal currentValueToPay = 0;
        bool isLoading;
        /// <summary>
        /// True while the mark-all action is in its unmark state.
        /// </summary>
        bool WasSelectedAll = false;
        bool isInCall = false;
        bool isInCallNextPage = false;

        ItemsToPayFilter Filter { get; set; }

        public BillsToPayList ()
		{
			InitializeComponent ();

            inicialize(true);

            GetItemsToPay(defaultFilter: true);
            Subscribe();

            listViewAuthorization.ItemAppearing += (object sender, ItemVisibilityEventArgs e) =>
            {
                if (stkSubMenu.IsVisible)
                    stkSubMenu.IsVisible = false;

                // isLoading stays true while a request runs, so more rows appearing during a fetch
                // cannot start a second fetch for the same offset.
                if (isLoading || ItemsToPay.Count == 0)
                    return;

                // A next page is requested only when at least one full page is loaded and the last
                // row appears. Both offsets move by size, so after a first page of 10 rows,
                // showing row 10 asks for Index 10.
                if (ItemsToPay.Count >= size && e.Item == ItemsToPay[ItemsToPay.Count - 1])
                {
                    index += size;
                    Filter.Index += size;
                    GetItemsToPay(defaultFilter: false);
                }
            };
        }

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

            // Filter is null only on first construction or after OnResume clears it. Otherwise the
            // current filter is kept. The default range runs from one month ago to now.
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

            // The tap handlers are added only on the first load, because OnResume runs inicialize
            // again and would stack duplicate handlers.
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
                        ToolbarSearch_Clicked(null, null);
                    })
                });
            }

            // Key and value are swapped, so the option number ends up in Value.
            // lstFastFilter_ItemTapped reads it from there.
            lstFastFilter.ItemsSource = BillsToPayFastFilterClass.GetFastFilterOptions().Select(x => new KeyValuePair<object, int>(x.Value, x.Key));

            ToggleEmptyContent();
            currentValueToPay = 0;
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, true);
        }

        public override void OnResume(NavigationParam[] parameters)
        {
            this.stkFastFilter.IsVisible = false;
            stkSubMenu.IsVisible = false;
            index = 0;

            if (WasSelectedAll)
            {
                txtMarkAll.Text = AppMsg.APP0217;
                btnSelectAll.Source = "listMarkAllWhitePopUp.png";
                WasSelectedAll = false;
            }

            // Filter is cleared before inicialize, so the default filter is rebuilt and the paging
            // offset starts again at 0.
            Filter = null;
            inicialize(false);
            GetItemsToPay(defaultFilter: true);
        }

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

        void ToggleEmptyContent()
        {
            // Does nothing until ItemsSource holds an ObservableCollection, so before the first
            // load neither the list nor the empty view changes.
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

                    // The filter summary is shown only when the filter reports data. Otherwise
                    // every summary label is blanked so an earlier summary is not left showing.
                    if (Filter.HasData)
                    {
                        // Dates are always shown as dd/MM/yyyy in pt-BR, whatever the device
                        // culture.
                        CultureInfo culture = new CultureInfo("pt-BR");
                        lblFilterTitle.Text = AppMsg.APP0246;
                        lblFilterInicialDate.Text = AppMsg.APP0048 + ": " + Filter.FromDate.ToString("dd/MM/yyyy", culture);
                        lblFilterFinalDate.Text = AppMsg.APP0049 + ": " + Filter.ToDate.ToString("dd/MM/yyyy", culture);
                        // First throws if Filter.DateType is not one of the picker's values. The
                        // same holds for PaymentType and BillsToPayType on the next two lines.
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
        /// Cells are reused, so on each new binding the checkbox image is reset from the bound
        /// item's RowSelected.
        /// </summary>
        private void Button_BindingContextChanged(object sender, EventArgs e)
        {
            var button = sender as Button;
            var item = button.CommandParameter as ItemToPayModel;
            if (item == null)
                return;

            if (item.RowSelected)
            {
                button.Image = ImageSource.FromFile("checkboxCheckedIcon.png");
                item.RowSelected = true;
            }
            else
            {
                button.Image = ImageSource.FromFile("checkboxUncheckedIcon.png");
                item.RowSelected = false;
            }
        }

        /// <summary>
        /// Keeps SelectedItemsToAuthorize in step with RowSelected as cells load. The Contains
        /// checks stop a reused cell from adding a bill twice. A disabled row gets the disabled
        /// image and never joins the selection.
        /// </summary>
        private void Handle_ReloadCell(object sender, EventArgs e)
        {
            var button = sender as Button;
            var item = button.CommandParameter as ItemToPayModel;
            if (item != null)
            {
                if (!item.BtnCheckEnabled)
                {
                    button.Image = "checkboxDisabledIcon.png";
                    button.IsEnabled = item.BtnCheckEnabled;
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

                // Next is enabled only while at least one bill is selected.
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

        private void Handle_Click_CheckTransaction(object sender, EventArgs e)
        {
            stkSubMenu.IsVisible = false;
            var button = sender as Button;
            var item = button.CommandParameter as ItemToPayModel;

            // The current checkbox image decides the toggle, so it must always match RowSelected.
            // Handle_ReloadCell and Button_BindingContextChanged keep the two in step.
            if (button.Image.File.Equals("checkboxUncheckedIcon.png"))
            {
                item.RowSelected = true;
                button.Image = ImageSource.FromFile("checkboxCheckedIcon.png");
                this.SelectedItemsToAuthorize.Add(item);
            }
            else
            {
                item.RowSelected = false;
                button.Image = ImageSource.FromFile("checkboxUncheckedIcon.png");
                this.SelectedItemsToAuthorize.Remove(item);
            }

            // Any single selection switches the mark-all action to its unmark state, even when not
            // every row is selected.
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
        /// Picks the detail page from the bill type. A bill with none of the four related objects,
        /// or whose type does not match the related object it has, opens the generic detail.
        /// </summary>
        private async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = (ItemToPayModel)e.Item;

            if (item.CreditCard == null && item.ContractCustomer == null && item.Favored == null && item.Request == null)
                await NavigationService.PushAsync<BillsToPayDetail>(new NavigationParam("ItemId", item.ItemId));
            else if (item.Type == BillsToPayItemEntity.CreditCard && item.CreditCard != null)
                await NavigationService.PushAsync<CreditCard.InvoiceToPayDetail>(new NavigationParam("ItemId", item.ItemId));
            else if (item.Type == BillsToPayItemEntity.ServiceContract && item.ContractCustomer != null)
                await NavigationService.PushAsync<ServiceContract.BillToPayDetail>(new NavigationParam("ItemId", item.ItemId));
            else if (item.Type == BillsToPayItemEntity.ElectronicInvoice && item.Favored != null)
                await NavigationService.PushAsync<ElectronicInvoice.BillToPayDetail>(new NavigationParam("ItemId", item.ItemId));
            else
                await NavigationService.PushAsync<BillsToPayDetail>(new NavigationParam("ItemId", item.ItemId));
        }

        /// <summary>
        /// Builds the default filter but keeps the current paging offset in Filter.Index.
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
        /// With defaultFilter the content is dimmed, the filter is reset to defaults and the list
        /// is replaced. Without it, the rows are appended to the bound list and the content stays
        /// enabled.
        /// </summary>
        async void GetItemsToPay(bool defaultFilter)
        {
            // With no network the method returns before isLoading is set, so paging is not
            // blocked.
            if (!this.IsApplicationNetworkAlive())
                return;

            isLoading = true;

            try
            {
                if (defaultFilter)
                {
                    DisabledContent();
                    CheckDefaultFilter(defaultFilter);
                }

                var result = await this.RequestGetBillsToPay(Filter, false);

                // A response without data leaves the list unchanged. Only a null response shows
                // the error alert.
                if (result != null && result.HasData)
                {
                    var itemToPay = (listViewAuthorization.ItemsSource as ObservableCollection<ItemToPayModel>);

                    if (defaultFilter)
                    {
                        ItemsToPay = itemToPay = new ObservableCollection<ItemToPayModel>(result.DataList);
                    }
                    else
                    {
                        foreach (var item in result.DataList)
                        {
                            itemToPay.Add(item);
                        }
                    }

                    // Only bills from the page just fetched count here, and only those already
                    // selected and past due. Two such bills of 100 and 50 add 150.
                    foreach (var item in result.DataList)
                    {
                        if (item.RowSelected && item.DueDate < DateTime.Now)
                        {
                            currentValueToPay += item.Value;
                        }
                    }

                    listViewAuthorization.ItemsSource = itemToPay;
                }
                else if (result == null)
                {
                    await DisplayAlert(AppMsg.APP_Error, AppMsg.App_ErrorFail, AppMsg.App_ButtonOk);
                }

                ToggleEmptyContent();
                isLoading = false;
            }
            catch (Exception ex)
            {
                ToggleEmptyContent();
                isLoading = false;
            }
            finally
            {
                // The content is re-enabled only when this call dimmed it.
                if (defaultFilter)
                {
                    EnableContent();
                }
            }
        }
        
        async void Handle_Click_NavigateNextPage(object sender, EventArgs e)
        {
            await NavigationService.Instance.SetLoading(true);

            var page = new BillsToPayPrint();
            // The page gets the selection collection itself, not a copy.
            page.billsToBePaid = this.SelectedItemsToAuthorize;

            await NavigationService.PushAsync(page);

            await NavigationService.Instance.SetLoading(false);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press. The menu is closed and Index becomes the
            // main page instead of going back.
            App.MasterDetailPage.IsPresented = false;
            NavigationService.SetMainPage<Index.Index>();
            return true;
        }

        async void ToolbarSearch_Clicked(object sender, EventArgs e)
        {
            stkSubMenu.IsVisible = false;

            await NavigationService.PushAsync<BillsToPay.BillsToPayFilter>(new NavigationParam("Filter", Filter));
        }

        async void btnSelectAll_Activated(object sender, EventArgs e)
        {
            stkSubMenu.IsVisible = false;
            if (!WasSelectedAll)
            {
                // Only enabled rows are sent, as comma-joined ids. With no enabled row the method
                // returns before any request and leaves the selection as it is.
                string billIds = string.Join(",", (listViewAuthorization.ItemsSource as ObservableCollection<ItemToPayModel>).Where(x => x.BtnCheckEnabled == true).Select(x => x.ItemId));

                if (string.IsNullOrEmpty(billIds))
                    return;

                var result = await this.RequestGetBillsToPayById(billIds);

                if (result == null)
                {
                    await DisplayAlert(AppMsg.APP_Error, AppMsg.App_ErrorFail, AppMsg.App_ButtonOk);
                }

                if (result != null && result.HasData)
                {
                    // The selection is rebuilt from scratch, so bills selected earlier do not
                    // appear twice.
                    if (SelectedItemsToAuthorize.Count > 0)
                        SelectedItemsToAuthorize.Clear();

                    foreach (var item in listViewAuthorization.ItemsSource as ObservableCollection<ItemToPayModel>)
                    {
                        if (item.BtnCheckEnabled)
                        {
                            item.RowSelected = true;
                            this.SelectedItemsToAuthorize.Add(item);
                        }
                    }

                    var itemToPay = (listViewAuthorization.ItemsSource as ObservableCollection<ItemToPayModel>);

                    if (result.HasData)
                    {
                        foreach (var selected in result.DataList)
                        {
                            // Only ids returned as enabled and past due add their value, and only
                            // if that id is in ItemsToPay.
                            if (selected.BtnCheckEnabled && selected.DueDate < DateTime.Now)
                            {
                                var item = ItemsToPay.FirstOrDefault(x => x.ItemId == selected.ItemId);
                                if (item != null)
                                {
                                    currentValueToPay += item.Value;
                                    item.RowSelected = true;

                                }
                            }
                        }
                    }

                    // Setting ItemsSource to an empty collection and then back to the same one
                    // makes the ListView rebuild its cells, so each checkbox image is redrawn from
                    // RowSelected.
                    ListView lstView = new ListView();
                    lstView.ItemsSource = new ObservableCollection<ItemToPayModel>();
                    listViewAuthorization.ItemsSource = lstView.ItemsSource;
                    listViewAuthorization.ItemsSource = itemToPay;

                    txtMarkAll.Text = AppMsg.APP0217;
                    btnSelectAll.Source = "listUnmarkAllpopUp.png";
                    this.WasSelectedAll = true;

                    btnAvancar.IsEnabled = true;
                }
            }
            else
            {
                // Unmarking clears the selection and the running total, and unchecks only enabled
                // rows.
                if (SelectedItemsToAuthorize.Count > 0)
                    SelectedItemsToAuthorize.Clear();
                currentValueToPay = 0;

                foreach (var item in listViewAuthorization.ItemsSource as ObservableCollection<ItemToPayModel>)
                {
                    if (item.BtnCheckEnabled)
                    {
                        item.RowSelected = false;
                    }
                }

                var itemToPay = (listViewAuthorization.ItemsSource as ObservableCollection<ItemToPayModel>);

                // The ListView is rebuilt through an empty source so the cleared RowSelected
                // values show on every checkbox.
                ListView lstView = new ListView();
                lstView.ItemsSource = new ObservableCollection<ItemToPayModel>();
                listViewAuthorization.ItemsSource = lstView.ItemsSource;
                listViewAuthorization.ItemsSource = itemToPay;

                txtMarkAll.Text = AppMsg.APP0216;
                btnSelectAll.Source = "listMarkAllWhitePopUp.png";
                this.WasSelectedAll = false;
                btnAvancar.IsEnabled = false;
            }

            await NavigationService.Instance.SetLoading(false);
        }

        private async void lstFastFilter_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            await NavigationService.Instance.SetLoading(true);

            if (Filter != null)
                Filter = new ItemsToPayFilter();

            int quantityKeywordOption = ((KeyValuePair<object, int>)(e.Item)).Value;

            switch (quantityKeywordOption)
            {
                case 0:
                    Filter.FromDate = DateTime.Now;
                    Filter.ToDate = DateTime.Now;
                    break;
                case 1:
                    // Yesterday only, as both start and end.
                    Filter.FromDate = DateTime.Now.AddDays(-1);
                    Filter.ToDate = DateTime.Now.AddDays(-1);
                    break;
                case 2:
                    Filter.FromDate = DateTime.Now;
                    Filter.ToDate = DateTime.Now.AddDays(7);
                    break;
                case 3:
                    Filter.FromDate = DateTime.Now.AddMonths(-1);
                    Filter.ToDate = DateTime.Now;
                    break;
                case 4:
                    Filter.FromDate = DateTime.Now;
                    Filter.ToDate = DateTime.Now.AddMonths(1);
                    break;
                case 5:
                    Filter.FromDate = DateTime.Now;
                    // From today to the last day of this month. On 15 March, one month ahead is 15
                    // April, and going back 15 days gives 31 March.
                    Filter.ToDate = DateTime.Now.AddMonths(1).AddDays(-DateTime.Now.Day);
                    break;
            }

            Filter.DateType = 2;
            Filter.PaymentType = 99;
            Filter.IndexEspecifcData = 3;
            Filter.Tags = new System.Collections.Generic.List<string>();
            Filter.Index = index;
            Filter.WasAuthorized = null;
            // IndexFilter keeps the chosen quick option, and FilterDescription marks the filter as
            // a date range.
            Filter.IndexFilter = quantityKeywordOption;
            Filter.FilterDescription = BillsToPayFilterDescription.DateRange;
            ToolbarEspecificSearchClose_Clicked();

            currentValueToPay = 0;
            GetItemsToPay(false);
            await NavigationService.Instance.SetLoading(false);
        }

        /// <summary>
        /// Rebuilds the selection from ItemsToPay, matching the removed bill by ItemId rather than
        /// by reference.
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

            // The mark-all action shows its unmark state while anything is still selected.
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

            // Binding an empty collection first forces the cells to redraw, so the deselected
            // bill's checkbox updates.
            listViewAuthorization.ItemsSource = new ObservableCollection<ItemToPayModel>();
            listViewAuthorization.ItemsSource = this.ItemsToPay;
        }

        void Subscribe()
        {
            MessagingCenter.Subscribe<BillsToPayList, ItemsToPayFilter>(this, "BillsToPayFilter", (sender, item) =>
            {
                ItemsToPay = new ObservableCollection<ItemToPayModel>();
                this.Filter = item;
                this.currentValueToPay = 0;
                GetItemsToPay(defaultFilter: false);
            });

            // A cleared filter also resets the paging offset to 0 and loads as a default request.
            MessagingCenter.Subscribe<BillsToPayList, ItemsToPayFilter>(this, "BillsToPayFilterClean", (sender, item) =>
            {
                ItemsToPay = new ObservableCollection<ItemToPayModel>();
                this.Filter = item;
                this.currentValueToPay = 0;
                this.index = 0;
                GetItemsToPay(defaultFilter: true);
            });

            // A "SelectedBills" message deselects that bill through ProcessRemoveBill.
            MessagingCenter.Subscribe<BillsToPayList, ItemToPayModel>(this, "SelectedBills", (sender, item) =>
            {
                ProcessRemoveBill(item);
            });
        }

        /// <summary>
        /// While isInCall is set, a call that arrives returns at once. The finally block always
        /// clears the flag, even if hiding the panel throws. btnSubMenu_Activated shares the same
        /// flag.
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
        /// Opening the quick filter panel dims and disables the list. Closing it restores the list.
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
                // An open quick filter panel is closed and the list re-enabled before the submenu
                // is toggled.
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
