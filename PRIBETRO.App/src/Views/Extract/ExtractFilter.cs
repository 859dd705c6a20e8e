/*
 * Lets the user pick a date range and a transaction type for the extract list, then sends the
 * resulting ExtractListFilter back under the "ExtractFilter" message key and pops to the root
 * page. The range comes from one of two sources. Five preset taps (60, 30, 15 or 7 days back, or
 * today only) store the range in fields. Two explicit date pickers supply it when specific mode is
 * on. The isEspecificFilter flag chooses which source is read. The second constructor restores a
 * previously sent filter's dates, preset index, type and mode before wiring the preset taps.
 * Clearing sends a null filter instead.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Extract;
using PRIBETRO.App.Models.Filters;
using PRIBETRO.App.Resources;

namespace PRIBETRO.App.Views.Extract
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtractFilter : ContentPage
    {
        /// <summary>
        /// Used as the sender of every "ExtractFilter" message, so only subscribers registered for
        /// ExtractOfTheDay with that key receive the result.
        /// </summary>
        ExtractOfTheDay NotificationPage;
        /// <summary>
        /// Chooses which date source btnFilter_Clicked reads and whether ValidateFilter checks the
        /// order of the dates; only the two radio handlers change it.
        /// </summary>
        bool isEspecificFilter = false;

        DateTime _inicialDate;
        DateTime _finalDate;

        /// <summary>
        /// Preset range used in simple mode; the default of the last 7 days matches the default
        /// index 3.
        /// </summary>
        DateTime DatepickerFromDate = DateTime.Today.AddDays(-7);
        DateTime DatepickerToDate = DateTime.Today;
        /// <summary>
        /// Preset index: 0 to 4 stand for 60, 30, 15 and 7 days back and today. It is stored in the
        /// filter so a reopened page can restore the preset image.
        /// </summary>
        int IndexDatePickerSelected = 3;

        public ExtractFilter(ExtractOfTheDay notificationPage)
        {
            // A fresh page starts in simple mode with the 7-day preset, and the specific pickers
            // are hidden.
            InitializeComponent();
            NotificationPage = notificationPage;
            itensResource();

            stkFilterByEspecific.IsVisible = false;
            pickerByTypeFilter.Source = FilterSelectPicker.GetFilterByFilterTypeExtract().OrderBy(i => i.Key).
                        ToDictionary(x => x.Key, x => x.Value);

            createDatePickerClickEvent();
        }
        public ExtractFilter(ExtractOfTheDay notificationPage, ExtractListFilter filter)
        {
            // These fields do not touch controls, so they can be set before InitializeComponent.
            // Copying the saved range into the preset fields means that pressing filter in simple
            // mode resends the same dates without any preset being tapped.
            _inicialDate = filter.InicialDate;
            _finalDate = filter.FinalDate;

            DatepickerFromDate = filter.InicialDate;
            DatepickerToDate = filter.FinalDate;
            
            IndexDatePickerSelected = filter.IndexEspecifcData;

            InitializeComponent();
            NotificationPage = notificationPage;
            itensResource();

            stkFilterByEspecific.IsVisible = false;
            pickerByTypeFilter.Source = FilterSelectPicker.GetFilterByFilterTypeExtract().OrderBy(i => i.Key).
                        ToDictionary(x => x.Key, x => x.Value);
            // Selects the picker entry whose value equals the saved type, passing its key as a
            // string. First throws InvalidOperationException if no entry matches
            // filter.TypeFilter.
            pickerByTypeFilter.SetSelectedItem(FilterSelectPicker.GetFilterByFilterTypeExtract().
                                               First(x => (TypeFilterTypeExtract)x.Value == 
                                                                 filter.TypeFilter).Key.ToString() );
            // The specific pickers get the saved dates in either mode, so switching to specific
            // mode starts from the previous range.
            dtBeginEspecific.Date = filter.InicialDate;
            dtEndEspecific.Date = filter.FinalDate;
            refreshLblFilter(filter.InicialDate.Date.ToString("dd/MM/yyyy"), filter.FinalDate.Date.ToString("dd/MM/yyyy"));

            // typeDateFilter 1 marks specific mode. The radio group is checked and the click
            // handler is invoked directly, so the visible panel and isEspecificFilter agree with
            // the restored filter.
            if (filter.typeDateFilter == 1)
            {
                radioFilterType.OnItemRadioTypeCheckedChanged(radiobtnOpenFilterEspecific, null);
                radiobtnOpenFilterEspecific_Clicked(radiobtnOpenFilterEspecific, null);
            }
            // Restores the image for the saved preset index; an index outside 0 to 4 leaves the
            // image as the layout defines it.
            if(filter.IndexEspecifcData == 0)
                imgDatePicker.Source = ImageSource.FromResource("PRIBETRO.App.Images.Filter.filterExtractminor60.png");
            else if (filter.IndexEspecifcData == 1)
                imgDatePicker.Source = ImageSource.FromResource("PRIBETRO.App.Images.Filter.filterExtractminor30.png");
            else if (filter.IndexEspecifcData == 2)
                imgDatePicker.Source = ImageSource.FromResource("PRIBETRO.App.Images.Filter.filterExtractminor15.png");
            else if (filter.IndexEspecifcData == 3)
                imgDatePicker.Source = ImageSource.FromResource("PRIBETRO.App.Images.Filter.filterExtractminor7.png");
            else if (filter.IndexEspecifcData == 4)
                imgDatePicker.Source = ImageSource.FromResource("PRIBETRO.App.Images.Filter.filterExtracttoday.png");

            createDatePickerClickEvent();
        }

        /// <summary>
        /// Dims the page and shows the loading overlay while the message is sent and navigation
        /// runs; EnableContent reverses every one of these three settings.
        /// </summary>
        void DisabledContent()
        {
            mainContent.Opacity = 0.2;
            absLoading.IsVisible = true;
            overlayMask.IsVisible = true;
        }

        void EnableContent()
        {
            mainContent.Opacity = 1;
            absLoading.IsVisible = false;
            overlayMask.IsVisible = false;
        }
        /// <summary>
        /// Assigns localized texts from AppMsg. Both constructors call it after
        /// InitializeComponent, because the controls must exist first.
        /// </summary>
        public void itensResource()
        {
            Title = AppMsg.APP0043;

            lblPeriod.Text = AppMsg.APP0045;
            radioOpenFilterSimple.Text = AppMsg.APP0046;
            radiobtnOpenFilterEspecific.Text = AppMsg.APP0047;

            lblDe.Text = AppMsg.APP0048;
            lblAte.Text = AppMsg.APP0049;
            lblTax.Text = AppMsg.APP0070;
            pickerByTypeFilter.Title = AppMsg.APP0087;

            btnFilter.Text = AppMsg.APP0051;
        }

        void radioOpenFilterSimple_Clicked(System.Object sender, System.EventArgs e)
        {
            stkFilterBySimple.IsVisible = true;
            stkFilterByEspecific.IsVisible = false;
            isEspecificFilter = false;
        }

        /// <summary>
        /// Sends a null filter under the same key as btnFilter_Clicked, so the receiving page gets
        /// null and the choice of clearing is left to that page.
        /// </summary>
        async void btnCleanFilter_Clicked(System.Object sender, System.EventArgs e)
        {
            DisabledContent();

            ExtractListFilter filter = null;   
            MessagingCenter.Send<ExtractOfTheDay, ExtractListFilter>(this.NotificationPage, "ExtractFilter", filter);
            await Navigation.PopToRootAsync();          
            
            EnableContent();
        }

        /// <summary>
        /// Only specific mode is checked, and equal begin and end dates pass. Preset ranges are
        /// built from today backwards, so they are always ordered. The alert is not awaited, so
        /// false is returned while it is still showing.
        /// </summary>
        bool ValidateFilter()
        {
            if (isEspecificFilter && dtBeginEspecific.Date > dtEndEspecific.Date)
            {
                DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0001, AppMsg.APP_AlertActionTextOkay);
                return false;
            }
            return true;
        }

        /// <summary>
        /// When validation fails, the page stays open and is re-enabled at the end.
        /// </summary>
        async void btnFilter_Clicked(System.Object sender, System.EventArgs e)
        {
            DisabledContent();

            if (ValidateFilter())
            {
                // These Now values are placeholders; both branches below overwrite them.
                DateTime dtBegin = DateTime.Now;
                DateTime dtEnd = DateTime.Now;
                int typeDateFilter = 0; // 0 = simple, 1 = especific

                if (isEspecificFilter)
                {
                    dtBegin = dtBeginEspecific.Date;
                    dtEnd = dtEndEspecific.Date;

                    typeDateFilter = 1;
                }
                else
                {
                    // Preset dates were computed when a preset was tapped or the page was built,
                    // not at this moment.
                    dtBegin = DatepickerFromDate;
                    dtEnd = DatepickerToDate;
                }

                ExtractListFilter filter = null;
                // Every branch builds the same filter except for TypeFilter. A missing selection
                // or Unknown gives Unknown, and any other type passes the selected value. SendApi
                // is true on every branch, and bank data always comes from LoginProvider.
                if (pickerByTypeFilter.Selected.Value == null)
                    filter = new ExtractListFilter() { InicialDate = dtBegin, FinalDate = dtEnd, TypeFilter = TypeFilterTypeExtract.Unknown, HasData = true, SendApi = true, IndexEspecifcData = IndexDatePickerSelected, typeDateFilter = typeDateFilter, 
                        Bank = LoginProvider.Bank, BankBranch = LoginProvider.BankBranch, BankAccount = LoginProvider.BankAccount, BankAccountDigit = LoginProvider.BankAccountDigit
                    };
                else
                {
                    // Selected.Value holds the enum value boxed as an object, so it is cast before
                    // comparing.
                    if ((TypeFilterTypeExtract)pickerByTypeFilter.Selected.Value == TypeFilterTypeExtract.Unknown)
                        filter = new ExtractListFilter() { InicialDate = dtBegin, FinalDate = dtEnd, TypeFilter = TypeFilterTypeExtract.Unknown, HasData = true, SendApi = true, IndexEspecifcData = IndexDatePickerSelected, typeDateFilter = typeDateFilter,
                            Bank = LoginProvider.Bank, BankBranch = LoginProvider.BankBranch, BankAccount = LoginProvider.BankAccount, BankAccountDigit = LoginProvider.BankAccountDigit
                        };
                    else {
                        // AllCredit and AllDebit pass their selected value unchanged.
                        if ((TypeFilterTypeExtract)pickerByTypeFilter.Selected.Value == TypeFilterTypeExtract.AllCredit 
                            || (TypeFilterTypeExtract)pickerByTypeFilter.Selected.Value == TypeFilterTypeExtract.AllDebit)
                        {
                            filter = new ExtractListFilter()
                            {
                                InicialDate = dtBegin,
                                FinalDate = dtEnd,
                                TypeFilter = (TypeFilterTypeExtract)pickerByTypeFilter.Selected.Value,
                                HasData = true,
                                SendApi = true,
                                IndexEspecifcData = IndexDatePickerSelected,
                                typeDateFilter = typeDateFilter,
                                Bank = LoginProvider.Bank,
                                BankBranch = LoginProvider.BankBranch,
                                BankAccount = LoginProvider.BankAccount,
                                BankAccountDigit = LoginProvider.BankAccountDigit
                            };
                        }
                        else
                        {
                            // Any other type also keeps its selected value; SendApi is taken from
                            // this local, which is true.
                            bool naoSabeTipoIgnoraDoApi = true;
                            filter = new ExtractListFilter() { InicialDate = dtBegin, FinalDate = dtEnd, TypeFilter = (TypeFilterTypeExtract)pickerByTypeFilter.Selected.Value, HasData = true, SendApi = naoSabeTipoIgnoraDoApi, IndexEspecifcData = IndexDatePickerSelected, typeDateFilter = typeDateFilter,
                            Bank = LoginProvider.Bank, BankBranch = LoginProvider.BankBranch, BankAccount = LoginProvider.BankAccount, BankAccountDigit = LoginProvider.BankAccountDigit
                        };
                        }
                    }
                }

                // The message is sent before navigation, so the receiving page has the filter by
                // the time it is shown again.
                MessagingCenter.Send<ExtractOfTheDay, ExtractListFilter>(this.NotificationPage, "ExtractFilter", filter);
                await Navigation.PopToRootAsync();
            
            }

            EnableContent();
        }

        /// <summary>
        /// Shows the explicit pickers and switches btnFilter_Clicked and ValidateFilter to specific
        /// mode.
        /// </summary>
        void radiobtnOpenFilterEspecific_Clicked(System.Object sender, System.EventArgs e)
        {
            stkFilterBySimple.IsVisible = false;
            stkFilterByEspecific.IsVisible = true;
            isEspecificFilter = true;
        }

        /// <summary>
        /// Adds one tap recognizer to each preset link. Each handler sets the image, a range ending
        /// today, the index and the label text. It runs once per constructor; calling it again
        /// would stack recognizers, and each handler would then run twice per tap.
        /// </summary>
        void createDatePickerClickEvent()
        {
            linkDatePicker1.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    imgDatePicker.Source = ImageSource.FromResource("PRIBETRO.App.Images.Filter.filterExtractminor60.png");
                    // For example, this gives a range from today minus 60 days through today;
                    // AddDays keeps the time at midnight because Today has no time part.
                    DatepickerFromDate = DateTime.Today.AddDays(-60);
                    DatepickerToDate = DateTime.Today;
                    IndexDatePickerSelected = 0; 

                    refreshLblFilter(DatepickerFromDate.Date.ToString("dd/MM/yyyy"),
                                     DatepickerToDate.Date.ToString("dd/MM/yyyy"));
                })
            });

            linkDatePicker2.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    imgDatePicker.Source = ImageSource.FromResource("PRIBETRO.App.Images.Filter.filterExtractminor30.png");
                    DatepickerFromDate = DateTime.Today.AddDays(-30);
                    DatepickerToDate = DateTime.Today;
                    IndexDatePickerSelected = 1;

                    refreshLblFilter(DatepickerFromDate.Date.ToString("dd/MM/yyyy"),
                                     DatepickerToDate.Date.ToString("dd/MM/yyyy"));
                })
            });

            linkDatePicker3.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    imgDatePicker.Source = ImageSource.FromResource("PRIBETRO.App.Images.Filter.filterExtractminor15.png");
                    DatepickerFromDate = DateTime.Today.AddDays(-15);
                    DatepickerToDate = DateTime.Today;
                    IndexDatePickerSelected = 2;

                    refreshLblFilter(DatepickerFromDate.Date.ToString("dd/MM/yyyy"),
                                     DatepickerToDate.Date.ToString("dd/MM/yyyy"));
                })
            });

            linkDatePicker4.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    imgDatePicker.Source = ImageSource.FromResource("PRIBETRO.App.Images.Filter.filterExtractminor7.png");
                    DatepickerFromDate = DateTime.Today.AddDays(-7);
                    DatepickerToDate = DateTime.Today;
                    IndexDatePickerSelected = 3;

                    refreshLblFilter(DatepickerFromDate.Date.ToString("dd/MM/yyyy"),
                                     DatepickerToDate.Date.ToString("dd/MM/yyyy"));
                })
            });

            linkDatePicker5.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    imgDatePicker.Source = ImageSource.FromResource("PRIBETRO.App.Images.Filter.filterExtracttoday.png");
                    // Both ends are Today, which gives a single-day range.
                    DatepickerFromDate = DateTime.Today;
                    DatepickerToDate = DateTime.Today;
                    IndexDatePickerSelected = 4;

                    refreshLblFilter(DatepickerFromDate.Date.ToString("dd/MM/yyyy"),
                                     DatepickerToDate.Date.ToString("dd/MM/yyyy"));
                })
            });
        }

        /// <summary>
        /// Builds text such as "&lt;APP0048&gt; 01/02/2024 &lt;APP0049&gt; 08/02/2024", reusing the
        /// same resource texts shown by lblDe and lblAte.
        /// </summary>
        void refreshLblFilter(string fromDate, string toDate)
        {
            lblFilter.Text = AppMsg.APP0048 + " " + fromDate + " " + AppMsg.APP0049 + " " + toDate;
        }

        /// <summary>
        /// Reads both pickers rather than e.NewDate, so the label shows the full range whichever
        /// picker changed. It does not check the order of the dates; ValidateFilter does that when
        /// the filter is sent.
        /// </summary>
        void Especific_DateSelected(System.Object sender, Xamarin.Forms.DateChangedEventArgs e)
        {
            refreshLblFilter(dtBeginEspecific.Date.ToString("dd/MM/yyyy"),
                             dtEndEspecific.Date.ToString("dd/MM/yyyy"));
        }
    }
}
