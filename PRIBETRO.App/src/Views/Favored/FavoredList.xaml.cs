/*
 * Shows a paged list of bank-transfer favoreds. Each load dims the page, fetches the bank list and
 * one page of favoreds from FavoredService, fills in bank name and ownership, formats tax numbers
 * and accounts, and appends the results to an ObservableCollection bound to the list view. Paging
 * runs on index and size: reaching the last visible item advances index and loads again, OnResume
 * restarts at the first page, and a failed load rolls the offset back. isLoading stops the scroll
 * handler from starting a second load while one is running, and isInCall blocks repeated taps
 * while a page is being pushed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using PRIBETRO.App.Code;
using PRIBETRO.App.Helpers;
using PRIBETRO.App.Models.Bank;
using PRIBETRO.App.Models.Bank.JSON;
using PRIBETRO.App.Models.Favored;
using PRIBETRO.App.Models.Favored.JSON;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Favored
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavoredList : BaseContentPage, IMainNavigation
    {
        #region  Attributes
        /// <summary>
        /// Guards the tap handlers so a second tap during an in-flight PushAsync is ignored.
        /// </summary>
        bool isInCall;
        private List<BankModel> banksList;
        private ObservableCollection<FavoredModel> items;
        private bool isLoading;
        /// <summary>
        /// Page size sent to the service; index is the offset of the next page, so with size 10 the
        /// offsets go 0, 10, 20.
        /// </summary>
        private int size = 10;
        private int index;

        #endregion

        public FavoredList()
        {
            InitializeComponent();
            inicialize();
            GetFavored();

            listViewFavored.ItemAppearing += (d, e) =>
            {
                // Loads the next page only when the appearing row is the last loaded one and no
                // load is running.
                if (!isLoading && items.Count > 0 && e.Item == items[items.Count - 1])
                {
                    index += size;
                    GetFavored();
                }
            };
        }


        #region Methods
        public override void OnResume(NavigationParam[] parameters)
        {
            // Offset 0 makes GetFavored build a new collection instead of appending to the old
            // rows.
            index = 0;
            size = 10;
            GetFavored();
        }

        private void inicialize()
        {
            On<iOS>().SetUseSafeArea(true);

            Title = AppMsg.BankTransfer;


            lblFavoredsNotFound.Text = AppMsg.App_ContentEmptyDefault;
            lblLoading.Text = AppMsg.APP0026;

            items = new ObservableCollection<FavoredModel>();

        }

        /// <summary>
        /// Being async void, callers cannot await it; the loading overlay is lifted by
        /// EnableContent only after the request and any error alert finish.
        /// </summary>
        public async void GetFavored()
        {
            DisabledContent();

            try
            {
                isLoading = true;
                banksList = await GetBanksList();

                JsonFavored jsonFavoreds = await FavoredService.GetFavoredsAsync(FavoredType.Bank, index, size);
                if (Convert.ToBoolean(jsonFavoreds.Success))
                {
                    foreach (FavoredModel item in jsonFavoreds.Favoreds)
                    {
                        // If no bank has the item's code, First throws, and the catch below shows
                        // that message and rolls the offset back.
                        item.BankCode = banksList.First(x => x.Code == item.BankCode).Code;
                        item.BankName = banksList.First(x => x.Code == item.BankCode).Name;

                        if (item.TaxNumber == LoginProvider.CurrentTaxNumberPersonGroup)
                            item.Ownership = AppMsg.APP0164.ToUpper();
                        else
                            item.Ownership = AppMsg.APP0187.ToUpper();

                        // Keeps digits only, so "123.456.789-01" becomes "12345678901" before
                        // reformatting; an empty result makes ToUInt64 throw into the catch.
                        string taxNumber = Regex.Replace(item.TaxNumber, @"[^\d]", "");

                        // More than 11 digits uses the 14-digit mask, e.g. 12345678000190 becomes
                        // "12.345.678/0001-90"; otherwise 12345678901 becomes "123.456.789-01",
                        // and shorter values are zero-padded, so 123 becomes "000.000.001-23".
                        if (taxNumber.Length > 11)
                        {
                            UInt64 number = Convert.ToUInt64(taxNumber);
                            taxNumber = number.ToString(@"00\.000\.000\/0000\-00");
                        }
                        else
                        {
                            UInt64 number = Convert.ToUInt64(taxNumber);
                            taxNumber = number.ToString(@"000\.000\.000\-00");
                        }

                        item.TaxNumber = taxNumber;

                        // Accounts longer than 15 characters get a dot after the fourth, e.g.
                        // "0001234567890123" becomes "0001.234567890123".
                        if (item.BankAccount.Length > 15)
                            item.BankAccount = item.BankAccount.Insert(4, ".");
                    }

                    if (index == 0)
                        items = new ObservableCollection<FavoredModel>();
                    
                    foreach (FavoredModel item in jsonFavoreds.Favoreds)
                    {
                        items.Add(item);
                    }

                    // Reassigning ItemsSource is needed when a fresh collection was created for
                    // offset 0; when appending, the ObservableCollection already updates the view.
                    listViewFavored.ItemsSource = items;
                    ToggleEmptyContent(items.Count);
                }
                else
                {
                    // A failed next page takes the offset back, so it is asked for again.
                    if (index > 0) index -= size;
                    NavigationService.GoToErrorPage(jsonFavoreds); 
                }

                isLoading = false;
            }
            catch (Exception ex)
            {
                // Same rollback as a failed response, so scrolling to the end retries the same
                // offset.
                if (index > 0) index -= size;
                isLoading = false;
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }

            EnableContent();
        }

        async void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            // Prevent multiple executions
            if (isInCall) return;
            isInCall = true;

            try
            {
                FavoredModel item = e.Item as FavoredModel; // Get FavoredModel from Binding

                await Navigation.PushAsync(new FavoredDetails(item, false));
            }
            finally
            {
                // End prevention
                isInCall = false;
            }
        }

        async void CreateFavored_Clicked(object sender, EventArgs e)
        {
            // Prevent multiple executions
            if (isInCall) return;
            isInCall = true;

            try
            {
                await Navigation.PushAsync(new FavoredCreate(this));
            }
            finally
            {
                // End prevention
                isInCall = false;
            }
        }
        #endregion

        #region Functions

        async Task<List<BankModel>> GetBanksList()
        {
            try
            {
                JsonBank jsonBanks = await FavoredService.GetBankListAsync();

                // On failure the error page is opened and null is returned to GetFavored.
                if (Convert.ToBoolean(jsonBanks.Success))
                    return jsonBanks.Banks;
                else
                {
                    NavigationService.GoToErrorPage(jsonBanks);
                    return null;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
                return null;
            }
        }

        private void ToggleEmptyContent(int itemsCount)
        {
            if (itemsCount > 0)
            {
                listViewFavored.IsVisible = true;
                EmptyContent.IsVisible = false;
            }
            else
            {
                listViewFavored.IsVisible = false;
                EmptyContent.IsVisible = true;
            }
        }

        private void DisabledContent()
        {
            mainContent.Opacity = .2;
            absLoading.IsVisible = true;
            overlayMask.IsVisible = true;
        }

        private void EnableContent()
        {
            mainContent.Opacity = 1;
            absLoading.IsVisible = false;
            overlayMask.IsVisible = false;
        }

        protected override bool OnBackButtonPressed()
        {
            App.MasterDetailPage.IsPresented = false;
            NavigationService.SetMainPage<Views.Index.Index>();
            // Returning true consumes the back press; it closes the flyout and swaps the main page
            // to Index instead of popping.
            return true;
        }

        #endregion

    }
}
