/*
 * Shows today's account extract list, with an initial and a final balance, and switches to a
 * filtered view when an "ExtractFilter" message arrives. The constructor loads items, sets
 * localized labels and a title ending in today's date, then subscribes to the message once. A null
 * filter restores today's view, and a non-null filter reloads the list with a different title.
 * ToggleEmptyContent decides whether the list or the empty-state panel is shown, and for an empty
 * filtered result it describes the filter in labels.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Helpers;
using PRIBETRO.App.Services;
using PRIBETRO.App.Views.Index;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Runtime.CompilerServices;


using PRIBETRO.App.Models.Extract;

using PRIBETRO.App.Models.Filters;

namespace PRIBETRO.App.Views.Extract
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtractOfTheDay : BaseContentPage, IMainNavigation
    {
        private List<Models.Extract.ExtractItemModel> items = new List<Models.Extract.ExtractItemModel>();
        /// <summary>
        /// Holds the active filter; null means the unfiltered view of today, and OnResume and a
        /// null message reset it.
        /// </summary>
        private ExtractListFilter Filter;
        private bool isInCall = false;
        private bool WasNotFiltered = true;
        public ExtractOfTheDay()
        {
            InitializeComponent();
            this.GetItems();
            imgContentEmpty.Source = ImageSource.FromResource("PRIBETRO.App.Images.List.warning.png");
            Title = PRIBETRO.App.Resources.AppMsg.APP0357 + DateTime.Now.ToString("dd/MM/yyyy");
            lblContentEmpty.Text = PRIBETRO.App.Resources.AppMsg.App_ContentEmptyDefault;
            activeIndicator.Text = PRIBETRO.App.Resources.AppMsg.APP0026;
            lblIinicialBalance.Text = PRIBETRO.App.Resources.AppMsg.APP0097;
            lblBalance.Text = PRIBETRO.App.Resources.AppMsg.App_ViewExtractOfTheDayLabelBalance;
            lblFilter.Text = PRIBETRO.App.Resources.AppMsg.APP0043;
            this.Subscribe();
        }

        /// <summary>
        /// Clears any filter and shows both balance panels again before reloading, so a resumed
        /// page always starts from today's view.
        /// </summary>
        public override void OnResume(NavigationParam[] parameters)
        {
            Filter = null;
            stkInicialBalance.IsVisible = true;
            stkFinalBalance.IsVisible = true;
            this.GetItems(true);
        }
        /// <summary>
        /// Dims the main content and shows the loading overlay and mask, so input is blocked while
        /// the page is updated; EnableContent undoes each of these three changes.
        /// </summary>
        private void DisabledContent()
        {
            mainContent.Opacity = 0.2;
            absLoading.IsVisible = true;
            overlayMask.IsVisible = true;
        }
        private void EnableContent()
        {
            mainContent.Opacity = 1;
            absLoading.IsVisible = false;
            overlayMask.IsVisible = false;
        }
        /// <summary>
        /// Shows the list only when ItemsSource is a non-empty List of ExtractItemModel; an unset
        /// source, or one of another type, counts as empty.
        /// </summary>
        private void ToggleEmptyContent()
        {
            this.DisabledContent();
            var datasource = this.listExtract.ItemsSource as List<Models.Extract.ExtractItemModel>;
            bool showEmptyContent = false;
            if (datasource != null)
            {
                if (datasource.Count > 0)
                {
                    this.listExtract.IsVisible = true;
                    this.contentEmpty.IsVisible = false;
                }
                else
                {
                    this.listExtract.IsVisible = false;
                    this.contentEmpty.IsVisible = true;
                    showEmptyContent = true;
                }
            }
            else
            {
                this.listExtract.IsVisible = false;
                this.contentEmpty.IsVisible = true;
                showEmptyContent = true;
            }
            // Filter details are written only for an empty result under a filter; in every other
            // case the four filter labels are cleared.
            if (showEmptyContent && Filter != null)
            {
                // Dates are always formatted with the pt-BR culture, so a filter date such as
                // March 5, 2024 shows as 05/03/2024.
                var cs = new CultureInfo("pt-BR");
                lblFilterTitle.Text = PRIBETRO.App.Resources.AppMsg.APP0246;
                lblFilterInicialDate.Text = PRIBETRO.App.Resources.AppMsg.APP0048 + ": " + Filter.InicialDate.ToString("dd/MM/yyyy", cs);
                lblFilterFinalDate.Text = PRIBETRO.App.Resources.AppMsg.APP0049 + ": " + Filter.FinalDate.ToString("dd/MM/yyyy", cs);
                if (Filter.TypeFilter != TypeFilterTypeExtract.Unknown)
                {
                    // Looks up the picker entry whose value matches the filter type and removes
                    // line breaks from its label; First throws if no entry matches.
                    string TypeFilter = FilterSelectPicker.GetFilterByFilterTypeExtract().First(item => (int)item.Value == Filter.TypeFilter.GetHashCode()).Key.ToString().Replace(Environment.NewLine, "");
                    lblFilterInfosOption.Text = PRIBETRO.App.Resources.AppMsg.APP0070 + ": " + TypeFilter;
                }
            }
            else
            {
                lblFilterTitle.Text = string.Empty;
                lblFilterInicialDate.Text = string.Empty;
                lblFilterFinalDate.Text = string.Empty;
                lblFilterInfosOption.Text = string.Empty;
            }
            EnableContent();
        }
        private void Subscribe()
        {
            // The shared ExtractAssigned flag makes the subscription happen only once, even when
            // several pages are created.
            if (!FilterMessage.ExtractAssigned)
            {
                MessagingCenter.Subscribe<ExtractOfTheDay, ExtractListFilter>(this, "ExtractFilter", (sender, item) =>
                {
                    Filter = item;
                    // A null message returns to the unfiltered view of today: both balance panels
                    // are shown again and the dated title is restored.
                    if (item == null)
                    {
                        stkInicialBalance.IsVisible = true;
                        stkFinalBalance.IsVisible = true;
                        this.GetItems();
                        Title = PRIBETRO.App.Resources.AppMsg.APP0357 + DateTime.Now.ToString("dd/MM/yyyy");
                    }
                    else
                    {
                        Title = PRIBETRO.App.Resources.AppMsg.APP0358;
                        this.GetItems(false);
                    }
                });
                FilterMessage.ExtractAssigned = true;
            }
        }
        /// <summary>
        /// Closes the side menu and makes Index the main page; returning true stops the default
        /// back navigation.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            App.MasterDetailPage.IsPresented = false;
            NavigationService.SetMainPage<Index.Index>();
            return true;
        }
        protected override void OnDisappearing()
        {
            Title = PRIBETRO.App.Resources.AppMsg.APP0357 + DateTime.Now.ToString("dd/MM/yyyy");
        }


    }
}
