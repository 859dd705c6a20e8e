/*
 * Lets the user choose a filter for the bills-to-receive list and hands it back to the
 * BillsToReceiveList page. The constructor loads a previous ItemsToReceiveFilter into the
 * controls, then wires seven tap presets that each set a stored date range and preset index. The
 * user works in one of two modes: a preset range, or explicit begin and end pickers. A flag tracks
 * the mode and decides which dates btnFilter_Clicked reads. Applying validates, builds a new
 * filter, sends it through MessagingCenter to the list page found in the navigation stack and pops
 * to the root. Clearing sends a null filter under a different message name instead.
 */
using System;
using System.Linq;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.BillsToReceive;
using PRIBETRO.App.Models.Filters;
using PRIBETRO.App.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.BillsToReceive
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BillsToReceiveFilter : ContentPage
    {
        /// <summary>
        /// Preset range used in simple mode. Both start at today, which matches the default preset
        /// index of 3.
        /// </summary>
        DateTime DatepickerFromDate = DateTime.Today;
        DateTime DatepickerToDate = DateTime.Today;
        /// <summary>
        /// True while the specific panel is shown. The apply and validate steps read it to choose
        /// between the specific pickers and the preset fields.
        /// </summary>
        bool isEspecificFilter;
        int Index;
        /// <summary>
        /// Page size copied unchanged into every filter this page sends.
        /// </summary>
        int Size;
        /// <summary>
        /// Which of the seven presets is active (0 to 6). It is stored in the filter so the same
        /// preset image can be restored when the page is reopened.
        /// </summary>
        int IndexDatePickerSelected = 3;

        /// <summary>
        /// Every control is filled from filters, so the page reopens in the state it was last
        /// applied with.
        /// </summary>
        public BillsToReceiveFilter(ContentPage authorizationRoot, int index, int size, ItemsToReceiveFilter filters)
        {
            InitializeComponent();

            Size = size;
            this.Index = index;

            // The summary label starts from the saved range. In specific mode it is only refreshed
            // again when a picker date changes.
            refreshLblFilter(filters.FromDate.Date.ToString("dd/MM/yyyy"), filters.ToDate.Date.ToString("dd/MM/yyyy"));

            // The radio group is checked and the click handler is also called, so the visible
            // panel and isEspecificFilter agree with the saved mode. Any other typeDateFilter
            // value leaves the page in its default simple layout.
            if (filters.typeDateFilter == 1)
            {
                radioFilterType.OnItemRadioTypeCheckedChanged(radiobtnOpenFilterEspecific, null);
                radiobtnOpenFilterEspecific_Clicked(radiobtnOpenFilterEspecific, null);
            }

            pickerByDate.Source = FilterSelectPicker.GetFilterByDateItems();
            // First throws if no item's Value equals filters.DateType, so the saved DateType must
            // be one of the listed values.
            pickerByDate.SetSelectedItem(FilterSelectPicker.GetFilterByDateItems().First(x => (int)x.Value == filters.DateType).Key.ToString());

            // The pairs are inverted, so each original Value becomes a dictionary key and each
            // original Key becomes the picker value. ToDictionary throws if two entries share a
            // Value.
            pickerByStatus.Source = BillsToReceiveTypeClass.GetBillsToReceiveType().ToDictionary(x => x.Value, x => x.Key);
            // The selection searches the same inverted dictionary for the saved
            // BillsToReceiveType. First throws if none matches.
            pickerByStatus.SetSelectedItem(BillsToReceiveTypeClass.GetBillsToReceiveType().ToDictionary(x => x.Value, x => x.Key).First(x => (BillsToReceiveType)x.Value == filters.BillsToReceiveType).Key.ToString());

            if (!string.IsNullOrEmpty(filters.Payer))
            {
                payer.Text = filters.Payer;
            }

            // The saved dates go to both the specific pickers and the preset fields, so either
            // mode applies the previous range unchanged.
            dtBeginEspecific.Date = filters.FromDate;
            dtEndEspecific.Date = filters.ToDate;
            DatepickerFromDate = filters.FromDate;
            DatepickerToDate = filters.ToDate;
            IndexDatePickerSelected = filters.IndexEspecifcData;

            // The saved preset index also picks the strip image. Values outside 0..6 leave the
            // image unset.
            if (filters.IndexEspecifcData == 0)
            {
                imgDatePicker.Source = ImageSource.FromResource("PRIBETRO.App.Images.Filter.minor60.png");
            }
            else if (filters.IndexEspecifcData == 1)
            {
                imgDatePicker.Source = ImageSource.FromResource("PRIBETRO.App.Images.Filter.minor30.png");
            }
            else if (filters.IndexEspecifcData == 2)
            {
                imgDatePicker.Source = ImageSource.FromResource("PRIBETRO.App.Images.Filter.minor15.png");
            }
            else if (filters.IndexEspecifcData == 3)
            {
                imgDatePicker.Source = ImageSource.FromResource("PRIBETRO.App.Images.Filter.today.png");
            }
            else if (filters.IndexEspecifcData == 4)
            {
                imgDatePicker.Source = ImageSource.FromResource("PRIBETRO.App.Images.Filter.major15.png");
            }
            else if (filters.IndexEspecifcData == 5)
            {
                imgDatePicker.Source = ImageSource.FromResource("PRIBETRO.App.Images.Filter.major30.png");
            }
            else if (filters.IndexEspecifcData == 6)
            {
                imgDatePicker.Source = ImageSource.FromResource("PRIBETRO.App.Images.Filter.major60.png");
            }

            Title = AppMsg.APP0043;
            lblPerPeriod.Text = AppMsg.APP0045;
            radioOpenFilterSimple.Text = AppMsg.APP0046;
            radiobtnOpenFilterEspecific.Text = AppMsg.APP0047;
            lblFrom.Text = AppMsg.APP0048;
            lblTo.Text = AppMsg.APP0049;
            lblPerDate.Text = AppMsg.APP0065;
            lblStatus.Text = AppMsg.APP0171;
            lblPayer.Text = AppMsg.APP0061;
            btnFilter.Text = AppMsg.APP0051;
            pickerByDate.Title = AppMsg.APP0087;

            // Call this only once per page. Each call adds another recognizer to every preset
            // link.
            this.createDatePickerClickEvent();
        }

        /// <summary>
        /// Dims the form and shows the loading overlay while a filter is being sent and the page is
        /// being popped.
        /// </summary>
        private void DisabledContent()
        {
            this.mainContent.Opacity = 0.2;
            this.absLoading.IsVisible = true;
            this.overlayMask.IsVisible = true;
        }

        private void EnableContent()
        {
            this.mainContent.Opacity = 1;
            this.absLoading.IsVisible = false;
            this.overlayMask.IsVisible = false;
        }

        /// <summary>
        /// This async void handler runs on the UI thread. Its result is seen only through the
        /// message it sends and the navigation it triggers.
        /// </summary>
        private async void btnFilter_Clicked(object sender, EventArgs e)
        {
            DisabledContent();

            if (ValidateFilter())
            {
                // Both placeholders are overwritten in either branch below.
                DateTime fDate = DateTime.Now,
                tDate = DateTime.Now;

                // 1 marks the specific mode. The constructor reads this value back to restore that
                // mode.
                int typeFilter = 0;

                if (isEspecificFilter)
                {
                    fDate = dtBeginEspecific.Date;
                    tDate = dtEndEspecific.Date;
                    typeFilter = 1;
                }
                else
                {
                    fDate = DatepickerFromDate;
                    tDate = DatepickerToDate;
                }

                // Index is reset to 0 so the list reloads from its first page with the new
                // criteria.
                var f = new ItemsToReceiveFilter()
                {
                    SocialSecurity = LoginProvider.SocialSecurity,
                    FromDate = fDate,
                    ToDate = tDate,
                    DateType = (int)pickerByDate.Selected.Value,
                    Payer = payer.Text,
                    Index = 0,
                    HasData = true,
                    PageSize = Size,
                    IndexEspecifcData = IndexDatePickerSelected,
                    BillsToReceiveType = (BillsToReceiveType)pickerByStatus.Selected.Value,
                    typeDateFilter = typeFilter
                };

                // SingleOrDefault gives null when no BillsToReceiveList is on the stack and throws
                // when there is more than one. The null or found page becomes the MessagingCenter
                // sender.
                MessagingCenter.Send((BillsToReceiveList)Navigation.NavigationStack.SingleOrDefault(x => x.GetType() == typeof(BillsToReceiveList)), "BillsToReceiveFilter", f);

                await Navigation.PopToRootAsync();
            }

            // This runs whether or not validation passed, so a rejected filter leaves the form
            // usable again.
            EnableContent();
        }

        private bool ValidateFilter()
        {
            // Only the specific mode can produce an inverted range, because every preset sets From
            // on or before To.
            if (isEspecificFilter && dtBeginEspecific.Date > dtEndEspecific.Date)
            {
                // The alert is not awaited, so false is returned while the alert is still showing.
                DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0001, "Ok");
                return false;
            }

            if (pickerByDate.Selected.Value == null)
            {
                DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0003, "Ok");
                return false;
            }

            return true;
        }

        private async void btnCleanFilter_Clicked(object sender, EventArgs e)
        {
            DisabledContent();

            // The typed local makes MessagingCenter.Send infer ItemsToReceiveFilter as the
            // argument type. Subscribers must register with that same type to receive a null
            // argument.
            ItemsToReceiveFilter f = null;

            MessagingCenter.Send((BillsToReceiveList)Navigation.NavigationStack.SingleOrDefault(x => x.GetType() == typeof(BillsToReceiveList)), "BillsToReceiveFilterClean", f);

            await Navigation.PopToRootAsync();

            EnableContent();
        }

        /// <summary>
        /// Shows the preset panel and turns off specific mode. The specific pickers keep their
        /// dates.
        /// </summary>
        private void radioOpenFilterSimple_Clicked(object sender, EventArgs e)
        {
            this.stkFilterBySimple.IsVisible = true;
            this.stkFilterByEspecific.IsVisible = false;
            isEspecificFilter = false;
        }

        private void radiobtnOpenFilterEspecific_Clicked(object sender, EventArgs e)
        {
            this.stkFilterBySimple.IsVisible = false;
            this.stkFilterByEspecific.IsVisible = true;
            isEspecificFilter = true;
        }

        /// <summary>
        /// Each preset is a fixed offset from DateTime.Today. Today is midnight, so ranges cover
        /// whole days.
        /// </summary>
        private void createDatePickerClickEvent()
        {
            //Criando clique para Data de até 60 dias atraś
            linkDatePicker1.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    imgDatePicker.Source = ImageSource.FromResource("PRIBETRO.App.Images.Filter.minor60.png");

                    // Tapped on any day D, this preset gives From = D minus 60 days and To = D,
                    // with index 0.
                    DatepickerFromDate = DateTime.Today.AddDays(-60);
                    DatepickerToDate = DateTime.Today;
                    IndexDatePickerSelected = 0;

                    refreshLblFilter(DatepickerFromDate.Date.ToString("dd/MM/yyyy"), DatepickerToDate.Date.ToString("dd/MM/yyyy"));
                })
            });

            //Criando clique para Data de até 30 dias atrás
            linkDatePicker2.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    imgDatePicker.Source = ImageSource.FromResource("PRIBETRO.App.Images.Filter.minor30.png");

                    DatepickerFromDate = DateTime.Today.AddDays(-30);
                    DatepickerToDate = DateTime.Today;
                    IndexDatePickerSelected = 1;

                    refreshLblFilter(DatepickerFromDate.Date.ToString("dd/MM/yyyy"), DatepickerToDate.Date.ToString("dd/MM/yyyy"));
                })
            });

            //Criando clique para Data de até 15 dias atrás
            linkDatePicker3.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    imgDatePicker.Source = ImageSource.FromResource("PRIBETRO.App.Images.Filter.minor15.png");

                    DatepickerFromDate = DateTime.Today.AddDays(-15);
                    DatepickerToDate = DateTime.Today;
                    IndexDatePickerSelected = 2;

                    refreshLblFilter(DatepickerFromDate.Date.ToString("dd/MM/yyyy"), DatepickerToDate.Date.ToString("dd/MM/yyyy"));
                })
            });

            //Criando clique para Data de hoje
            linkDatePicker4.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    imgDatePicker.Source = ImageSource.FromResource("PRIBETRO.App.Images.Filter.today.png");

                    DatepickerFromDate = DateTime.Today;
                    DatepickerToDate = DateTime.Today;
                    IndexDatePickerSelected = 3;

                    refreshLblFilter(DatepickerFromDate.Date.ToString("dd/MM/yyyy"), DatepickerToDate.Date.ToString("dd/MM/yyyy"));
                })
            });

            //Criando clique para Data de até 15 dias a frente
            linkDatePicker5.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    imgDatePicker.Source = ImageSource.FromResource("PRIBETRO.App.Images.Filter.major15.png");

                    // Forward presets keep From at today and move To ahead. Here To is today plus
                    // 15 days, with index 4.
                    DatepickerFromDate = DateTime.Today;
                    DatepickerToDate = DateTime.Today.AddDays(15);
                    IndexDatePickerSelected = 4;

                    refreshLblFilter(DatepickerFromDate.Date.ToString("dd/MM/yyyy"), DatepickerToDate.Date.ToString("dd/MM/yyyy"));
                })
            });

            //Criando clique para Data de até 30 dias a frente
            linkDatePicker6.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    imgDatePicker.Source = ImageSource.FromResource("PRIBETRO.App.Images.Filter.major30.png");

                    DatepickerFromDate = DateTime.Today;
                    DatepickerToDate = DateTime.Today.AddDays(30);
                    IndexDatePickerSelected = 5;

                    refreshLblFilter(DatepickerFromDate.Date.ToString("dd/MM/yyyy"), DatepickerToDate.Date.ToString("dd/MM/yyyy"));
                })
            });

            //Criando clique para Data de até 60 dias a frente
            linkDatePicker7.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    imgDatePicker.Source = ImageSource.FromResource("PRIBETRO.App.Images.Filter.major60.png");

                    DatepickerFromDate = DateTime.Today;
                    DatepickerToDate = DateTime.Today.AddDays(60);
                    IndexDatePickerSelected = 6;

                    refreshLblFilter(DatepickerFromDate.Date.ToString("dd/MM/yyyy"), DatepickerToDate.Date.ToString("dd/MM/yyyy"));
                })
            });
        }

        /// <summary>
        /// The label reads as the "from" text, the start date, the "to" text and the end date,
        /// joined by single spaces. Both dates are formatted as dd/MM/yyyy.
        /// </summary>
        private void refreshLblFilter(string fromDate, string toDate)
        {
            lblFilter.Text = AppMsg.APP0048 + " " + fromDate + " " + AppMsg.APP0049 + " " + toDate;
        }

        /// <summary>
        /// Both specific pickers are reread whichever one changed, so the summary always shows the
        /// current pair.
        /// </summary>
        private void Especific_DateSelected(object sender, DateChangedEventArgs e)
        {
            refreshLblFilter(dtBeginEspecific.Date.ToString("dd/MM/yyyy"), dtEndEspecific.Date.ToString("dd/MM/yyyy"));
        }
    }
}
