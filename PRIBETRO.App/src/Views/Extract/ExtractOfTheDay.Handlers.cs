/*
 * Handles the extract page's user actions: opening the filter page, loading and filtering the list
 * of entries, and opening an entry's details. GetItems either fetches entries through
 * EntryService, keeping the full result in the items field and showing a filtered copy, or, when
 * the filter says no API call is needed, filters that stored list again locally. The filter and
 * tap handlers share the isInCall flag, so a second tap during an awaited navigation is ignored.
 * EventFilter creates the Filter object on first use and hands it, together with this page, to
 * ExtractFilter.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Extract;
using PRIBETRO.App.Models.Extract.Json;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Extract
{
    /// <summary>
    /// Page to view product extract
    /// </summary>
    public partial class ExtractOfTheDay : BaseContentPage, IMainNavigation
    {
        #region Private Method    
        #region Event
        /// <summary>
        /// Event to filter
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="args">Parameter</param>
        private async void EventFilter(object sender, EventArgs args)
        {
            // Shared re-entry guard: while a navigation push is being awaited, further taps return
            // at once.
            if (isInCall)
                return;
            isInCall = true;

            try
            {
                // The first time, the filter defaults to today only, with the account data taken
                // from LoginProvider. Later opens reuse the same object, so earlier choices are
                // kept.
                if (Filter == null)
                {
                    this.Filter = new ExtractListFilter();
                    this.Filter.InicialDate = DateTime.Now;
                    this.Filter.FinalDate = DateTime.Now;
                    this.Filter.IndexEspecifcData = 4;
                    this.Filter.Bank = LoginProvider.Bank;
                    this.Filter.BankBranch = LoginProvider.BankBranch;
                    this.Filter.BankAccount = LoginProvider.BankAccount;
                    this.Filter.BankAccountDigit = LoginProvider.BankAccountDigit;
                }

                await this.Navigation.PushAsync(new ExtractFilter(this, this.Filter));
            }
            finally
            {
                // Reset in finally so the guard is released even if the push throws.
                isInCall = false;
            }
        }
        #endregion

        /// <summary>
        /// Method to list extract
        /// </summary>
        private async void GetItems(bool defaultFilter = true)
        {
            // Content stays disabled while loading and is enabled again at the end of the method.
            DisabledContent();
            var items = new List<ExtractItemModel>();
            bool sendApi = true;

            // With no Filter, sendApi stays true, so the API is called. The balance rows are shown
            // only when no type filter (Unknown) is chosen.
            if (Filter != null)
            {
                sendApi = Filter.SendApi;
                this.stkInicialBalance.IsVisible = Filter.TypeFilter == TypeFilterTypeExtract.Unknown;
                this.stkFinalBalance.IsVisible = Filter.TypeFilter == TypeFilterTypeExtract.Unknown;
            }

            // The API is called on the default load or when the filter asks for it. Otherwise the
            // stored result is filtered again, which is reached only when Filter is set.
            if (sendApi || defaultFilter)
            {
                try
                {
                    // Filter can still be null here when defaultFilter is true.
                    var entry = await EntryService.GetEntryAsync(defaultFilter, Filter);
                    if (entry.Success)
                    {
                        // The full list is kept in the field so a later local re-filter can start
                        // from it. The local items variable holds what is displayed.
                        this.items = JsonConvert.DeserializeObject<List<ExtractItemModel>>(entry.Entry);

                        items = this.items;
                        foreach (var item in this.items)
                        {
                            // Entries without tags switch to the no-tags layout. Every tag list is
                            // then padded with empty strings to at least three; for example, one
                            // tag becomes that tag plus two empty strings.
                            if (item.Tags.Count == 0)
                            {
                                item.showTags = false;
                                item.hideTags = true;
                            }
                            while (item.Tags.Count < 3)
                            {
                                item.Tags.Add(string.Empty);
                            }
                        }


                        // Credits are entries with a positive EntryValue and debits those with a
                        // negative one, so an entry of zero matches neither.
                        if (!defaultFilter)
                        {
                            if (Filter.TypeFilter == TypeFilterTypeExtract.AllCredit)
                                items = items.Where(x => x.EntryValue > 0).ToList();
                            else if (Filter.TypeFilter == TypeFilterTypeExtract.AllDebit)
                                items = items.Where(x => x.EntryValue < 0).ToList();
                            else if (Filter.TypeFilter != TypeFilterTypeExtract.Unknown)
                                items = items.Where(x => x.FilterType.Equals((long)Filter.TypeFilter) ||
                                (x.FilterType).Equals(21) &&(x.FilterType).Equals(20)).ToList();
                        }

                        lblGetCurrencyInicialBalance.Text = String.Format("{0:C}", entry.InicialBalance);
                        lblGetCurrencyBalance.Text = String.Format("{0:C}", entry.Balance);
                        ToggleEmptyContent();
                    }
                    else
                        NavigationService.GoToErrorPage(entry);
                }
                catch (Exception ex)
                {
                    // After the alert the method goes on to bind the list, which is empty if the
                    // failure came before deserialization.
                    await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
                    EnableContent();
                }
            }
            else
            {
                var listExtract = this.items;
                // For other types, each entry's FilterType is compared with the enum's integer
                // value, and Unknown keeps every entry.
                if (Filter.TypeFilter == TypeFilterTypeExtract.AllCredit)
                    items = listExtract.Where(x => x.EntryValue > 0).ToList();
                else if (Filter.TypeFilter == TypeFilterTypeExtract.AllDebit)
                    items = listExtract.Where(x => x.EntryValue < 0).ToList();
                else
                {
                    foreach (ExtractItemModel item in listExtract)
                    {
                        if (item.FilterType == Convert.ToInt32(Filter.TypeFilter) || Filter.TypeFilter == TypeFilterTypeExtract.Unknown)
                            items.Add(item);
                    }
                }
            }

            listExtract.ItemsSource = items;
            ToggleEmptyContent();
            EnableContent();
        }

        /// <summary>
        /// Event of the item click
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event</param>
        private async void listExtract_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (isInCall)
                return;
            isInCall = true;

            try
            {
                var item = e.Item as ExtractItemModel;

                // Only entries flagged ShowDetails open the details page; a tap on any other entry
                // does nothing.
                if (item.ShowDetails)
                {
                    await this.Navigation.PushAsync(new ExtractDetails(item));
                }
            }
            finally
            {
                isInCall = false;
            }
        }
        #endregion
    }
}
