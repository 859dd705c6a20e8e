/*
 * Lets the user choose filter criteria for bills to pay and hands the result to the BillsToPayList
 * page. The criteria are a date range (a quick-range strip or specific start and end pickers), a
 * date type, a status, a transaction type and tags. The constructor and OnResume load an incoming
 * ItemsToPayFilter into the controls. btnFilter_Clicked reads them back into a new filter, sends
 * it through MessagingCenter and pops to the root page. Tag editing happens on a separate Tags
 * page, which returns its list through the "BillsToPayFilterTags" message; isInCallTags stops that
 * page from being pushed twice while it is open.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Filters;
using PRIBETRO.App.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.BillsToPay
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BillsToPayFilter : ContentPage
    {
        /// <summary>
        /// Size becomes PageSize of the filter built in btnFilter_Clicked. That filter always
        /// starts at Index 0, whatever is stored here.
        /// </summary>
        int Index;
        int Size;

        /// <summary>
        /// When true, btnFilter_Clicked reads the specific date pickers instead of the quick-range
        /// fields, and ValidateFilter checks that the start is not after the end.
        /// </summary>
        bool isEspecificFilter = false;
        /// <summary>
        /// Set just before the Tags page is pushed and cleared in OnAppearing or when the tags
        /// message arrives, so repeated taps on boxTags open only one Tags page.
        /// </summary>
        bool isInCallTags;

        /// <summary>
        /// Holds the selected tag strings, kept in step with the TagLabel chips in stkTagsSelect.
        /// </summary>
        List<string> tags = new List<string>();

        /// <summary>
        /// Loads every control from filters and attaches the tap handlers once. OnResume later
        /// refreshes the same instance without attaching them again.
        /// </summary>
        public BillsToPayFilter(ContentPage authorizationRoot, int index, int size, Models.BillsToPay.ItemsToPayFilter filters)
        {
            InitializeComponent();
            this.Size = size;
            this.Index = index;

            refreshLblFilter(filters.FromDate.Date.ToString("dd/MM/yyyy"), filters.ToDate.Date.ToString("dd/MM/yyyy"));

            // A value of 1 selects the specific mode. Both calls are needed: the first passes the
            // button to radioFilterType's change handler, and the second shows the specific panel
            // and sets isEspecificFilter.
            if (filters.typeDateFilter == 1)
            {
                radioFilterType.OnItemRadioTypeCheckedChanged(radiobtnOpenFilterEspecific, null);
                radiobtnOpenFilterEspecific_Clicked(radiobtnOpenFilterEspecific, null);
            }
            
            // Sets texts, adds the boxTags tap recognizer and subscribes to the tags message.
            // Calling it a second time would attach a second recognizer.
            ItensResouce();

            pickerByDate.Source = FilterSelectPicker.GetFilterByDateItems();
            // First throws InvalidOperationException if no item's value equals filters.DateType.
            // The matching item's key, as a string, is what SetSelectedItem selects by.
            pickerByDate.SetSelectedItem(FilterSelectPicker.GetFilterByDateItems().First(x => (int)x.Value == filters.DateType).Key.ToString());

            dtBeginEspecific.Date = filters.FromDate;
            dtEndEspecific.Date = filters.ToDate;
            // Seeding the quick-range fields from the incoming filter means that pressing Filter
            // without tapping a strip resends the same dates.
            DatepickerFromDate = filters.FromDate;
            DatepickerToDate = filters.ToDate;
            IndexDatePickerSelected = filters.IndexEspecifcData;

            // Values 0 to 6 pick the same icons as linkDatePicker1 to linkDatePicker7, in that
            // order. Any other value leaves the icon as it was.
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

            // The pairs are swapped so the key is what the picker lists and the value is the
            // BillsToPayType enum. Duplicate values in the source would make ToDictionary throw
            // ArgumentException.
            pickerByStatus.Source = BillsToPayTypeClass.GetBillsToPayType().ToDictionary(g => g.Value, g => g.Key);
            pickerByStatus.SetSelectedItem(BillsToPayTypeClass.GetBillsToPayType().ToDictionary(g => g.Value, g => g.Key).First(x => (BillsToPayType)x.Value == filters.BillsToPayType).Key.ToString());

            pickerByTransaction.Source = FilterSelectPicker.GetFilterByTransactionItems();
            pickerByTransaction.SetSelectedItem(FilterSelectPicker.GetFilterByTransactionItems().First(x => (int)x.Value == filters.PaymentType).Key.ToString());

            // Duplicates are dropped without regard to case. For example, "Rent" followed by
            // "RENT" keeps only "Rent" and adds a single chip.
            if (filters.Tags != null && filters.Tags.Count > 0)
            {
                foreach (var tag in filters.Tags)
                {
                    if (tags == null)
                    {
                        tags = new List<string>();
                    }

                    if (!tags.Any(x => x.ToUpper().Equals(tag.ToUpper())))
                    {
                        tags.Add(tag);
                        AddingTagListXaml(tag);
                    }
                }
            }
            
            // Each of the seven strips gets its recognizer only here. OnResume skips this step, so
            // one tap never fires twice.
            createDatePickerClickEvent();
        }

        /// <summary>
        /// Refreshes an existing page from filters. Unlike the constructor, it explicitly falls
        /// back to simple mode when typeDateFilter is not 1. It also leaves picker sources, texts,
        /// gestures and the subscription as they are.
        /// </summary>
        public void OnResume(ContentPage authorizationRoot, int index, int size, Models.BillsToPay.ItemsToPayFilter filters)
        {
            this.Size = size;
            this.Index = index;

            refreshLblFilter(filters.FromDate.Date.ToString("dd/MM/yyyy"), filters.ToDate.Date.ToString("dd/MM/yyyy"));

            if (filters.typeDateFilter == 1)
            {
                radioFilterType.OnItemRadioTypeCheckedChanged(radiobtnOpenFilterEspecific, null);
                radiobtnOpenFilterEspecific_Clicked(radiobtnOpenFilterEspecific, null);
            }
            else
            {
                radioFilterType.OnItemRadioTypeCheckedChanged(radioOpenFilterSimple, null);
                radioOpenFilterSimple_Clicked(radioOpenFilterSimple, null);
            }

            pickerByDate.SetSelectedItem(FilterSelectPicker.GetFilterByDateItems().First(x => (int)x.Value == filters.DateType).Key.ToString());

            dtBeginEspecific.Date = filters.FromDate;
            dtEndEspecific.Date = filters.ToDate;
            DatepickerFromDate = filters.FromDate;
            DatepickerToDate = filters.ToDate;
            IndexDatePickerSelected = filters.IndexEspecifcData;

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

            pickerByStatus.SetSelectedItem(BillsToPayTypeClass.GetBillsToPayType().ToDictionary(g => g.Value, g => g.Key).First(x => (BillsToPayType)x.Value == filters.BillsToPayType).Key.ToString());
            pickerByTransaction.SetSelectedItem(FilterSelectPicker.GetFilterByTransactionItems().First(x => (int)x.Value == filters.PaymentType).Key.ToString());

            if (filters.Tags != null && filters.Tags.Count > 0)
            {
                // Both the chips and the list are reset before reloading, so tags from the
                // previous load do not remain beside the new ones.
                stkTagsSelect.Children.Clear();
                tags = new List<string>();
                foreach (var tag in filters.Tags)
                {
                    if (tags == null)
                    {
                        tags = new List<string>();
                    }

                    if (!tags.Any(x => x.ToUpper().Equals(tag.ToUpper())))
                    {
                        tags.Add(tag);
                        AddingTagListXaml(tag);
                    }
                }
            }
            else
            {
                // Children are copied first because removing from a collection while enumerating
                // it invalidates the enumerator. The cast throws InvalidCastException if
                // stkTagsSelect holds any view other than TagLabel.
                var labelsToRemove = new List<TagLabel>();

                foreach (var stkFilterChild in stkTagsSelect.Children)
                {
                    labelsToRemove.Add((TagLabel)stkFilterChild);
                }

                foreach (var label in labelsToRemove)
                {
                    stkTagsSelect.Children.Remove(label);
                }

                tags = new List<string>();
            }
        }

        /// <summary>
        /// Sets localized texts from AppMsg and wires boxTags to open the Tags page, then registers
        /// for its reply through Subscribe.
        /// </summary>
        public void ItensResouce()
        {
            Title = AppMsg.APP0043;
            lblPeriod.Text = AppMsg.APP0045;
            radioOpenFilterSimple.Text = AppMsg.APP0046;
            radiobtnOpenFilterEspecific.Text = AppMsg.APP0047;
            lblTo.Text = AppMsg.APP0048;
            lblFrom.Text = AppMsg.APP0049;
            lblPerDate.Text = AppMsg.APP0065;
            pickerByDate.Title = AppMsg.APP0087;
            pickerByTransaction.Title = AppMsg.APP0087;
            lblPerTransaction.Text = AppMsg.APP0088;
            btnFilter.Text = AppMsg.APP0051;
            lblTag.Text = AppMsg.APP0109;
            lblPerStatus.Text = AppMsg.APP0171;
            imgAdd.Source = ImageSource.FromResource("PRIBETRO.App.Images.Index.billsToReceive.png");

            boxTags.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    if (!isInCallTags)
                    {
                        isInCallTags = true;
                        // The Tags page receives this page and the same tags list instance, not a
                        // copy. The push is not awaited.
                        Navigation.PushAsync(new Tags.Tags(this, tags));
                    }
                })
            });

            Subscribe();
        }

        /// <summary>
        /// Dims the content and shows the loading indicator and mask while a filter or clean action
        /// runs; EnableContent reverses all three settings.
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
        /// Coming back from the Tags page without a message, for example through the back button,
        /// still clears the guard so boxTags works again.
        /// </summary>
        protected override void OnAppearing()
        {
            isInCallTags = false;
        }

        private void Subscribe()
        {
            // Registration happens only while FilterMessage.BillsToPayFilterAssigned is false.
            // Once the flag is set, later calls skip subscribing.
            if (!FilterMessage.BillsToPayFilterAssigned)
            {
                MessagingCenter.Subscribe<BillsToPayFilter, List<string>>(this, "BillsToPayFilterTags", (sender, item) =>
                {
                    // Any reply reopens boxTags, even a null list. A null list leaves the current
                    // tags and chips untouched.
                    isInCallTags = false;

                    if (item != null)
                    {
                        stkTagsSelect.Children.Clear();
                        // The received list replaces tags by reference. The chips built below
                        // carry only their Tag, not the remove image and tap recognizer that
                        // AddingTagListXaml adds.
                        tags = item;

                        foreach (var tag in tags)
                        {
                            var label = new TagLabel();
                            label.Tag = tag;

                            stkTagsSelect.Children.Add(label);
                        }
                    }

                }, null);

                // Set only after the subscription is in place, so the registration is never
                // skipped before it has happened once.
                FilterMessage.BillsToPayFilterAssigned = true;
            }
        }

        /// <summary>
        /// Validates, builds the filter, sends it to the BillsToPayList page on the navigation
        /// stack and pops to root. The content is re-enabled whether or not validation passed.
        /// </summary>
        private async void btnFilter_Clicked(object sender, EventArgs e)
        {
            DisabledContent();

            if (ValidateFilter())
            {
                DateTime fromDate = DateTime.Now;
                DateTime toDate = DateTime.Now;
                int typeFilter = 0; //0 => simple filter, 1 => especific filter

                // In specific mode the two pickers supply the range and typeFilter becomes 1.
                if (isEspecificFilter)
                {
                    fromDate = dtBeginEspecific.Date;
                    toDate = dtEndEspecific.Date;
                    typeFilter = 1;
                }
                else
                {
                    // Quick-range dates hold the opened filter's dates until a range strip is tapped.
                    fromDate = DatepickerFromDate;
                    toDate = DatepickerToDate;
                }

                // The tags message can replace tags with another list, so a null is guarded here
                // before ToList is called.
                if (tags == null)
                {
                    tags = new List<string>();
                }

                // Tags are copied with ToList, so later edits to tags do not change the sent
                // filter. Index 0 makes the list reload from its first page.
                Models.BillsToPay.ItemsToPayFilter filters = new Models.BillsToPay.ItemsToPayFilter
                {
                    FromDate = fromDate,
                    ToDate = toDate,
                    PaymentType = (int)pickerByTransaction.Selected.Value,
                    Index = 0,
                    PageSize = Size,
                    Tags = tags.ToList(),
                    DateType = (int)pickerByDate.Selected.Value,
                    HasData = true,
                    SocialSecurity = LoginProvider.SocialSecurity,
                    BillsToPayType = (BillsToPayType)pickerByStatus.Selected.Value,
                    typeDateFilter = typeFilter,
                    IndexEspecifcData = IndexDatePickerSelected
                };

                // SingleOrDefault throws if more than one BillsToPayList is on the stack and
                // yields null if none is. The message name "BillsToPayFilter" is what the list
                // page listens for.
                MessagingCenter.Send(this.Navigation.NavigationStack.SingleOrDefault(x => x.GetType() == typeof(BillsToPayList)) as BillsToPayList, "BillsToPayFilter", filters);

                await Navigation.PopToRootAsync();
            }

            EnableContent();
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, which shows an alert that is not
        /// awaited and returns false. The date check runs only in specific mode; a start later than
        /// the end fails.
        /// </summary>
        private bool ValidateFilter()
        {
            if(isEspecificFilter && dtBeginEspecific.Date > dtEndEspecific.Date)
            {
                DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0001, "Ok");
                return false;
            }

            if(pickerByTransaction.Selected.Value == null)
            {
                DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0002, "Ok");
                return false;
            }

            if(pickerByDate.Selected.Value == null)
            {
                DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0003, "Ok");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends a null filter under "BillsToPayFilterClean" with no validation, so the list page
        /// can drop its filter, then pops to root.
        /// </summary>
        private async void btnCleanFilter_Clicked(object sender, EventArgs e)
        {
            DisabledContent();

            Models.BillsToPay.ItemsToPayFilter filters = null;
            MessagingCenter.Send(this.Navigation.NavigationStack.SingleOrDefault(x => x.GetType() == typeof(BillsToPayList)) as BillsToPayList, "BillsToPayFilterClean", filters);
            await Navigation.PopToRootAsync();

            EnableContent();
        }

        /// <summary>
        /// Shows the quick-range panel. The quick-range fields keep whatever they held, so the last
        /// strip tapped or the loaded dates are still used.
        /// </summary>
        private void radioOpenFilterSimple_Clicked(object sender, EventArgs e)
        {
            stkFilterBySimple.IsVisible = true;
            stkFilterByEspecific.IsVisible = false;
            isEspecificFilter = false;
        }

        /// <summary>
        /// Shows the start and end pickers. btnFilter_Clicked then reads those pickers instead of
        /// the quick-range fields.
        /// </summary>
        private void radiobtnOpenFilterEspecific_Clicked(object sender, EventArgs e)
        {
            stkFilterBySimple.IsVisible = false;
            stkFilterByEspecific.IsVisible = true;
            isEspecificFilter = true;
        }

        /// <summary>
        /// Defaults to today through today with index 3, which matches the "today" strip and icon.
        /// </summary>
        DateTime DatepickerFromDate = DateTime.Today;
        DateTime DatepickerToDate = DateTime.Today;
        int IndexDatePickerSelected = 3;

        /// <summary>
        /// Attaches one tap recognizer to each of the seven range strips. Each tap sets the icon,
        /// both dates, the index and the label. Dates are taken from DateTime.Today when tapped:
        /// strip 2 gives 30 days before today through today, and strip 6 gives today through 30
        /// days ahead.
        /// </summary>
        private void createDatePickerClickEvent()
        {
            linkDatePicker1.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    imgDatePicker.Source = ImageSource.FromResource("PRIBETRO.App.Images.Filter.minor60.png");

                    DatepickerFromDate = DateTime.Today.AddDays(-60);
                    DatepickerToDate = DateTime.Today;
                    IndexDatePickerSelected = 0;
                    refreshLblFilter(DatepickerFromDate.Date.ToString("dd/MM/yyyy"), DatepickerToDate.Date.ToString("dd/MM/yyyy"));
                })
            });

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

            linkDatePicker5.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    imgDatePicker.Source = ImageSource.FromResource("PRIBETRO.App.Images.Filter.major15.png");

                    DatepickerFromDate = DateTime.Today;
                    DatepickerToDate = DateTime.Today.AddDays(15);
                    IndexDatePickerSelected = 4;
                    refreshLblFilter(DatepickerFromDate.Date.ToString("dd/MM/yyyy"), DatepickerToDate.Date.ToString("dd/MM/yyyy"));
                })
            });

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
        /// Removes the chip and the first tag that matches exactly, with case counting. A chip with
        /// a null Tag is ignored.
        /// </summary>
        private void TagLabel_Clicked(object sender, EventArgs e)
        {
            var tagLabel = (TagLabel)sender;

            if (tagLabel.Tag == null)
            {
                return;
            }

            // The cast throws InvalidCastException if Tag holds something other than a string.
            var tag = (string)tagLabel.Tag;
            tags.Remove(tag);
            stkTagsSelect.Children.Remove(tagLabel);
        }

        /// <summary>
        /// Builds a removable chip whose single tap calls TagLabel_Clicked with the chip itself as
        /// sender.
        /// </summary>
        private void AddingTagListXaml(string tag)
        {
            var tagLabel = new TagLabel();
            tagLabel.Image = (FileImageSource)ImageSource.FromFile("remove.png");
            tagLabel.Tag = tag;
            tagLabel.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    TagLabel_Clicked(tagLabel, null);
                }),
                NumberOfTapsRequired = 1
            });

            stkTagsSelect.Children.Add(tagLabel);
        }

        /// <summary>
        /// Joins both dates with the APP0048 and APP0049 texts, separated by single spaces. Callers
        /// pass dates already formatted as dd/MM/yyyy.
        /// </summary>
        private void refreshLblFilter(string fromDate, string toDate)
        {
            lblFilter.Text = AppMsg.APP0048 + " " + fromDate + " " + AppMsg.APP0049 + " " + toDate;
        }

        /// <summary>
        /// Rebuilds the label from both specific pickers after either one changes, so it always
        /// shows the current pair.
        /// </summary>
        private void Especific_DateSelected(object sender, DateChangedEventArgs e)
        {
            refreshLblFilter(dtBeginEspecific.Date.ToString("dd/MM/yyyy"), dtEndEspecific.Date.ToString("dd/MM/yyyy"));
        }
    }
}
