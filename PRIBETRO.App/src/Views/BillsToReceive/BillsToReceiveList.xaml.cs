/*
 * Shows a paged list of bills to receive, with a quick panel to filter by type and further filters
 * that arrive as MessagingCenter messages. The constructor runs inicialize, which creates Filter
 * and the item collection, then requests the first page and subscribes to the filter messages.
 * Scrolling to the last loaded item advances both index and Filter.Index by size and requests the
 * next page. Filter, itemsToReceive, index and currentValueToReceive are shared by the handlers,
 * and each handler resets them before reloading. OnResume drops the current filter and reloads
 * with defaults.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.BillsToReceive;
using PRIBETRO.App.Models.Filters;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.BillsToReceive
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BillsToReceiveList : BaseContentPage, IMainNavigation
    {
        /// <summary>
        /// Re-entry flag for the toolbar handlers: set on entry, cleared in their finally blocks,
        /// and a handler returns at once while it is set.
        /// </summary>
        bool isInCall = false;
        ObservableCollection<Models.BillsToReceive.ItemToReceiveModel> itemsToReceive;
        /// <summary>
        /// Page step: each time the last item appears, index and Filter.Index grow by it, e.g. 0 to
        /// 10 to 20.
        /// </summary>
        int size = 10;
        int index = 0;
        decimal currentValueToReceive = 0;
        /// <summary>
        /// Stays null until inicialize or CheckDefaultFilter creates it; OnResume sets it to null
        /// so that defaults are rebuilt.
        /// </summary>
        ItemsToReceiveFilter Filter;
        /// <summary>
        /// While true, the ItemAppearing handler requests no further page.
        /// </summary>
        bool isLoading;

        public BillsToReceiveList()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, true);
            // Must run before GetItemsToReceive, because it creates Filter and the itemsToReceive
            // collection that the scroll handler reads.
            inicialize(true);
            this.GetItemsToReceive(true);
            Subscribe();


            listBillsToReceiveList.ItemAppearing += async (sender, e) =>
            {
                if (isLoading)
                    return;

                // Guards the last-element lookup below, which would index -1 on an empty
                // collection.
                if (itemsToReceive.Count == 0)
                    return;

                // Compares by reference with the last loaded element: with 10 items loaded, the
                // appearance of item 9 moves index from 0 to 10 and Filter.Index from 0 to 10.
                if (e.Item == itemsToReceive[itemsToReceive.Count - 1])
                {
                    index += size;
                    Filter.Index += size;
                    GetItemsToReceive(false);
                }
            };

            stkFastFilter.IsVisible = false;
        }

        public override void OnResume(NavigationParam[] parameters)
        {
            if (stkFastFilter.IsVisible)
            {
                stkFastFilter.IsVisible = false;
            }
            // Clearing Filter makes inicialize build a new default filter, so filters chosen
            // earlier are dropped; false keeps it from adding a second tap recognizer.
            index = 0;
            Filter = null;
            inicialize(false);
            GetItemsToReceive(true);
        }

        private void inicialize(bool firstLoading)
        {
            Title = AppMsg.APP_MenuItemBillsToReceive;
            lblLoading.Text = AppMsg.APP0026;
            lblTotalReceive.Text = AppMsg.APP0063;
            lblFiltersNotFound.Text = AppMsg.APP0064;

            itemsToReceive = new ObservableCollection<ItemToReceiveModel>();

            if (Filter == null)
            {
                Filter = new ItemsToReceiveFilter();
                // Defaults span from 1 January 1753 to now; only the type filter and Payer are
                // left unset here, unlike in CheckDefaultFilter.
                Filter.FromDate = new DateTime(1753, 1, 1);
                Filter.ToDate = System.DateTime.Now;
                Filter.DateType = 1;
                Filter.IndexEspecifcData = 3;
            }

            if (firstLoading)
            {
                // Added only on the first call, so that repeated calls from OnResume don't stack
                // recognizers on the close image.
                imgCloseFastFilter.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => ToolbarEspecificSearchClose_Clicked()) });
            }

            // Key and Value are swapped: each list item's Value holds the BillsToReceiveType key,
            // which the tap and preselect handlers cast and compare.
            lstFastFilter.ItemsSource = BillsToReceiveTypeClass.GetBillsToReceiveType().Select(x => new KeyValuePair<object, object>(x.Value, x.Key)); ;

            currentValueToReceive = decimal.Zero;
        }

        /// <summary>
        /// Dims and disables the main content and shows the spinner while the quick filter panel is
        /// open.
        /// </summary>
        private void DisabledContent()
        {
            stkAuthorizations.IsEnabled = false;
            stkAuthorizations.Opacity = 0.2;
            actLoading.IsVisible = true;
        }

        private void EnableContent()
        {
            stkAuthorizations.IsEnabled = true;
            stkAuthorizations.Opacity = 1;
            actLoading.IsVisible = false;
        }

        /// <summary>
        /// Retira a apresentação do EmptyContent quando a ListView está preenchida
        /// </summary>
        private void ToggleEmptyContent()
        {
            // Acts only when ItemsSource is an ObservableCollection of ItemToReceiveModel;
            // otherwise visibility and labels are left unchanged.
            var list = listBillsToReceiveList.ItemsSource as ObservableCollection<ItemToReceiveModel>;
            if (list != null)
            {
                if (list.Count > 0)
                {
                    listBillsToReceiveList.IsVisible = true;
                    EmptyContent.IsVisible = false;
                }
                else
                {
                    listBillsToReceiveList.IsVisible = false;
                    EmptyContent.IsVisible = true;

                    // When a filter is set, the labels describe the filter that gave the empty
                    // result, with dates as dd/MM/yyyy; DateType and BillsToReceiveType must match
                    // a listed entry, since First throws otherwise.
                    if (Filter.HasData)
                    {
                        var cultureInfo = new CultureInfo("pt-BR");

                        lblFilterTitle.Text = AppMsg.APP0246;
                        lblFilterInicialDate.Text = AppMsg.APP0048 + ": " + Filter.FromDate.ToString("dd/MM/yyyy", cultureInfo);
                        lblFilterFinalDate.Text = AppMsg.APP0049 + ": " + Filter.ToDate.ToString("dd/MM/yyyy", cultureInfo);
                        lblFilterInfosOption.Text = AppMsg.APP0065 + ": " + FilterSelectPicker.GetFilterByDateItems().First(x => (int)x.Value == Filter.DateType).Key;
                        lblFilterStatus.Text = AppMsg.APP0171 + ": " + BillsToReceiveTypeClass.GetBillsToReceiveType().First(x => (BillsToReceiveType)x.Key == Filter.BillsToReceiveType).Value;

                        if (!string.IsNullOrEmpty(Filter.Payer))
                        {
                            lblFilterPayer.Text = AppMsg.APP0061 + ": " + Filter.Payer;
                        }
                        else
                        {
                            lblFilterPayer.Text = "";
                        }
                    }
                    else
                    {
                        lblFilterTitle.Text = string.Empty;
                        lblFilterInicialDate.Text = string.Empty;
                        lblFilterFinalDate.Text = string.Empty;
                        lblFilterInfosOption.Text = string.Empty;
                        lblFilterStatus.Text = string.Empty;
                        lblFilterPayer.Text = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the filter when it is null or when forced, also setting Payer to empty and the
        /// type to All.
        /// </summary>
        private void CheckDefaultFilter(bool DefaultFilter)
        {
            if (Filter == null || DefaultFilter)
            {
                Filter = new ItemsToReceiveFilter();
                Filter.FromDate = new DateTime(1753, 1, 1);
                Filter.ToDate = System.DateTime.Now;
                Filter.DateType = 1;
                Filter.Payer = string.Empty;
                Filter.IndexEspecifcData = 3;
                Filter.BillsToReceiveType = BillsToReceiveType.All;
            }
        }

        async private void lstFastFilter_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Value holds the type because of the key/value swap made in inicialize.
            var item = (BillsToReceiveType)((KeyValuePair<object, object>)e.Item).Value;
            index = 0;

            // Restores the content that ToolbarEspecificSearch_Clicked disabled; the quick panel
            // itself stays visible.
            EnableContent();

            // Passing true discards the previous dates and payer, so a quick filter applies only
            // the tapped type over the defaults.
            CheckDefaultFilter(true);
            this.Filter.BillsToReceiveType = item;
            this.itemsToReceive = new ObservableCollection<ItemToReceiveModel>();

            GetItemsToReceive(false);
        }

        async private void ToolbarEspecificSearch_Clicked(object sender, EventArgs e)
        {
            lock (this)
            {
                if (isInCall)
                    return;

                isInCall = true;
            }

            try
            {
                this.DisabledContent();
                stkFastFilter.IsVisible = true;

                // Preselects the entry matching the current type; FirstOrDefault gives a default
                // pair when none matches.
                lstFastFilter.SelectedItem = lstFastFilter.ItemsSource.Cast<KeyValuePair<object, object>>().Where(x => (BillsToReceiveType)x.Value == this.Filter.BillsToReceiveType).FirstOrDefault();
            }
            finally
            {
                lock (this)
                {
                    isInCall = false;
                }
            }
        }

        private void ToolbarEspecificSearchClose_Clicked()
        {
            lock (new object())
            {
                // Returns at once while another toolbar handler has the flag set.
                if (isInCall)
                    return;

                isInCall = true;
            }

            try
            {
                EnableContent();
                stkFastFilter.IsVisible = false;
            }
            finally
            {
                lock (new object())
                {
                    isInCall = false;
                }
            }
        }

        private void Subscribe()
        {
            // Subscribes only when the flag is unset, and sets it afterwards so later calls skip
            // subscribing again.
            if (!FilterMessage.BillsToReceiveAssigned)
            {
                // A "BillsToReceiveFilter" message reloads with false and
                // "BillsToReceiveFilterClean" reloads with true; both first clear the items and
                // the running total.
                MessagingCenter.Subscribe<BillsToReceiveList, ItemsToReceiveFilter>(this, "BillsToReceiveFilter",
                (sender, item) =>
                {
                    this.itemsToReceive = new ObservableCollection<ItemToReceiveModel>();
                    currentValueToReceive = decimal.Zero;

                    // The payload replaces the whole filter, including its Index.
                    Filter = (ItemsToReceiveFilter)item;
                    GetItemsToReceive(false);
                });

                MessagingCenter.Subscribe<BillsToReceiveList, ItemsToReceiveFilter>(this, "BillsToReceiveFilterClean",
                    (sender, item) =>
                    {
                        this.itemsToReceive = new ObservableCollection<ItemToReceiveModel>();
                        currentValueToReceive = decimal.Zero;

                        Filter = (ItemsToReceiveFilter)item;
                        GetItemsToReceive(true);
                    });

                FilterMessage.BillsToReceiveAssigned = true;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Closes the side menu and sets the Index page as main; returning true consumes the
            // back press.
            App.MasterDetailPage.IsPresented = false;
            NavigationService.SetMainPage<Index.Index>();

            return true;
        }
    }
}
