using PRIBETRO.App.Models;
using PRIBETRO.App.Services;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.ContactService.Abstractions;
using Plugin.ContactService;
using Plugin.ContactService.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Diagnostics;

namespace PRIBETRO.App.Views.Payment.DARF
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentDarf : ContentPage
    {

        #region Fields

        public List<string> _listaTags { get; set; }
        public List<Taq> _taqs { get; set; }

        #endregion

        #region Controls

        StackLayout pageSubtitle;
        Label lblpageSubtitle;
        Label lblInfos;
        Label lblDarfType;
        CustomPicker pickerDarfType;
        Label lblContributor;
        Entry txtContributorIdentification;
        Label lblCalculationPeriod;
        CustomDatePicker dtCalculationPeriod;
        Label lblRevenueCode;
        Entry txtRevenueCode;
        Label lblPrincipalValue;
        MoneyEntry txtPrincipalValue;
        Label lblFineValue;
        MoneyEntry txtFineValue;
        Label lblInterestValue;
        MoneyEntry txtInterestValue;
        Label lblReferenceNumber;
        NumberEntry txtReferenceNumber;
        Label lblDueDate;
        CustomDatePicker dtDueDate;
        Label lblPaymentDate;
        CustomDatePicker dtPaymentDate;
        Label lblInfosPaymentExtra;
        Label lblDescription;
        Entry txtDescription;
        Label lblTag;
        BoxView boxTags;
        Image imgAdd;
        StackLayout stkTagsSelect;
        BtnWithBorderRadius btnImages;
        BtnWithBorderRadius btnToPay;
        StackLayout absLoading;
        Label lblLoading;
        BoxView overlayMask;

        #endregion


        #region Constructors

        public PaymentDarf()
        {
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// Runs on every appearance, so the tag selection and the buttons disabled by earlier taps
        /// are reset whenever the page comes back into view, including after the image modal
        /// closes.
        /// </summary>
        protected override async void OnAppearing()
        {
            _listaTags = new List<string>();

            btnToPay.IsEnabled = true;
            btnImages.IsEnabled = true;
            // SelecionarTags changes child views, so the background task hands it back to the main
            // thread rather than running it there.
            Task.Run(delegate ()
            {
                Device.BeginInvokeOnMainThread(delegate ()
                {
                    SelecionarTags();
                });

            });

            base.OnAppearing();

        }

        #region Events

        Action<Image> setSourceAction;

        async void btnImages_Clicked(object sender, EventArgs e)
        {
            btnImages.IsEnabled = false;
            await App.Current.MainPage.Navigation.PushModalAsync(new SelecionarImagens());

            // PushModalAsync completes once the modal is shown, not when it closes, so this
            // subscription is in place before an image can be sent back.
            setSourceAction = delegate (Image image)
            {
                imgAdd.Source = image.Source;
            };

            MessagingCenter.Subscribe<Image>(this, "ImageReceived", setSourceAction);
        }

        /// <summary>
        /// The button is disabled before the awaited call so a second tap cannot send the same
        /// payment twice. It is enabled again only in OnAppearing. If no DARF type is selected,
        /// none of the branches match and nothing is sent.
        /// </summary>
        async void btnToPay_Clicked(object sender, EventArgs e)
        {
            if (BarCodeInterleave2Of5Reader.TestInp.Text == null)
            {
                btnToPay.IsEnabled = false;
                // 854: PRINCIPAL DARF 
                if (lblDarfType.Text == "854: Principal DARF")
                {
                    // Each DARF type passes its own code pair, which must match the picker text
                    // exactly as compared here.
                    await CreatePayment("854", "100054");
                }

                //104: MULTA DARF
                else if (lblDarfType.Text == "104: Multa DARF")
                {
                    await CreatePayment("104", "100063");
                }

                //112: JUROS DARF
                else if (lblDarfType.Text == "112: Juros DARF")
                {
                    await CreatePayment("112", "100097");
                }
            }
            else
            {
                btnToPay.IsEnabled = false;
                // 854: PRINCIPAL DARF 
                if (lblDarfType.Text == "854: Principal DARF")
                {
                   await CreatePayment("854", "100054");
                }

                //104: MULTA DARF
                else if (lblDarfType.Text == "104: Multa DARF")
                {
                    await CreatePayment("104", "100063");
                }

                //112: JUROS DARF
                else if (lblDarfType.Text == "112: Juros DARF")
                {
                    await CreatePayment("112", "100097");
                }
            }
        }

        /// <summary>
        /// SelectedIndex is -1 when the picker has no selection, and SelectedItem is null then, so
        /// the index is checked before ToString.
        /// </summary>
        void pickerDarfType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (pickerDarfType.SelectedIndex < 0)
                lblDarfType.Text = null;
            else lblDarfType.Text = pickerDarfType.SelectedItem.ToString();
        }

        private void value_Completed(object sender, EventArgs e)
        {
            txtDescription.Focus();
        }

        /// <summary>
        /// The description mirrors the contributor text, and the reference number gets a prefix for
        /// the current type. Changing the type afterwards does not rebuild the prefix until the
        /// contributor text changes again.
        /// </summary>
        private void txtContributorIdentification_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (BarCodeInterleave2Of5Reader.TestInp.Text == null)
            {
                txtDescription.Text = e.NewTextValue;
                if (lblDarfType.Text == "854: Principal DARF")
                {
                    txtReferenceNumber.Text = "DARF-" + e.NewTextValue;
                }
                else if (lblDarfType.Text == "104: Multa DARF")
                {
                    txtReferenceNumber.Text = "MULTA-" + e.NewTextValue;
                }
                else if (lblDarfType.Text == "112: Juros DARF")
                {
                    txtReferenceNumber.Text = "JUROS-" + e.NewTextValue;
                }
            }
            else
            {
                string newTextValue = "";
                txtDescription.Text = newTextValue;
                if (lblDarfType.Text == "854: Principal DARF")
                {
                    txtReferenceNumber.Text = "DARF-" + newTextValue;
                }
                else if (lblDarfType.Text == "104: Multa DARF")
                {
                    txtReferenceNumber.Text = "MULTA-" + newTextValue;
                }
                else if (lblDarfType.Text == "112: Juros DARF")
                {
                    txtReferenceNumber.Text = "JUROS-" + newTextValue;
                }
            }
        }

        /// <summary>
        /// Writing back the same value raises no second TextChanged, because Xamarin.Forms only
        /// notifies when the value differs. The empty-string branch changes the text at most once,
        /// then settles.
        /// </summary>
        private void txtReferenceNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (BarCodeInterleave2Of5Reader.TestInp.Text == null)
            {
                txtReferenceNumber.Text = e.NewTextValue;
            }
            else
            {
                string newTextValue = "";
                txtReferenceNumber.Text = newTextValue;
            }
        }

        /// <summary>
        /// The same self-assignment rule applies here: an equal value ends the chain, and the reset
        /// to an empty string fires one extra event only.
        /// </summary>
        private void txtRevenueCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (BarCodeInterleave2Of5Reader.TestInp.Text == null)
            {
                txtRevenueCode.Text = e.NewTextValue;
            }
            else
            {
                string newTextValue = "";
                txtRevenueCode.Text = newTextValue;
            }
        }

        #endregion

        #region Methos

        /// <summary>
        /// This is async void, so the catch keeps a failed tag load from crashing the app. On
        /// failure the list is left empty.
        /// </summary>
        private async void SelecionarTags()
        {
            try
            {
                // Cleared first so that repeated appearances do not stack duplicate tag frames.
                stkTagsSelect.Children.Clear();

                _taqs = await CarregarTags();

                foreach (var item in _taqs)
                {
                    // exibicao das tags diponiveis
                    Frame taqFrame = CodigosCompetencia(item);
                    stkTagsSelect.Children.Add(taqFrame);
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e);
            }
        }

        public Frame CodigosCompetencia(Taq taqCompetencia)
        {
            var layTags = new StackLayout
            {
                Padding = new Thickness(0, 10, 0, 0),
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            layTags.Children.Add(new Label
            {
                Text = taqCompetencia.session,
                FontFamily = (OnPlatform<string>)Application.Current.Resources["FontFamilyName"],
                FontSize = 18,
                TextColor = Color.DimGray
            });

            layTags.Children.Add(new BoxView
            {
                Color = Color.Silver,
                WidthRequest = variaveis.mDefaultResListQuarter.Width,
            });

            var lblTaq = new Label
            {
                Text = taqCompetencia.competence,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Font = Font.SystemFontOfSize(18)
            };

            // Each tag label gets its own recognizer. The tapped text is read back from the
            // sender, so the label must stay the sender.
            var tap = new TapGestureRecognizer();
            tap.Tapped += TagSelect_Click;
            lblTaq.GestureRecognizers.Add(tap);

            layTags.Children.Add(lblTaq);

            return new Frame
            {
                Scale = .9,
                HasShadow = true,
                Content = layTags,
                CornerRadius = 15,
                OutlineColor = Color.Honeydew,
                Padding = new Thickness(5),
                IsClippedToBounds = true,
                BackgroundColor = Color.Honeydew,
                BorderColor = Color.Honeydew,
                Margin = new Thickness(10, 5, 10, 5)
            };
        }

        /// <summary>
        /// Single selection: the list is cleared, so it never holds more than the last tapped tag.
        /// </summary>
        void TagSelect_Click(object sender, System.EventArgs e)
        {
            taq = ((Label)sender).Text;

            _listaTags.Clear();
            _listaTags.Add(((Label)sender).Text);
            CarregarCompetencias(((Label)sender).Text);
            CarregarCompetenciasAll(((Label)sender).Text);
        }
        #endregion

        #region Layout

        /// <summary>
        /// Resources must be assigned before any GetResource call, because the page dictionary is
        /// searched first. FontFamilyName must also exist for the dynamic font binding in
        /// ApplyEntryStyle.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "FontFamilyName", new OnPlatform<string> { iOS = "Quicksand-Bold", Android = "Fonts/Quicksand-Bold.ttf#Quicksand-Bold" } },
                { "EntryHeightRequest", 45d },
                { "lblTitleStyle", 14d }
            };
            BackgroundColor = Color.White;

            var darkGray = GetResource<Color>("base-dark-gray");
            var lightGray = GetResource<Color>("base-light-gray");
            var primaryColor = GetResource<Color>("primary-color");
            var fontBold = GetResource<Style>("fontBold");
            var entryStyle = GetResource<Style>("entrySimpleStyle");
            var titleSize = GetResource<double>("lblTitleStyle");
            var entryHeight = GetResource<double>("EntryHeightRequest");

            // subtitle bar
            lblpageSubtitle = new Label { FontSize = 14, HorizontalTextAlignment = TextAlignment.Center };
            pageSubtitle = new StackLayout
            {
                Padding = new Thickness(10),
                BackgroundColor = GetResource<Color>("warning"),
                IsClippedToBounds = true
            };
            pageSubtitle.Children.Add(lblpageSubtitle);

            // payment data header
            lblInfos = new Label { TextColor = darkGray, Style = fontBold, FontSize = titleSize };
            var infosHeader = new StackLayout { Spacing = 0 };
            infosHeader.Children.Add(lblInfos);
            infosHeader.Children.Add(new BoxView { HeightRequest = 4, BackgroundColor = lightGray });

            lblDarfType = new Label { TextColor = darkGray, Margin = new Thickness(0, 0, 0, -15) };
            pickerDarfType = new CustomPicker { HeightRequest = entryHeight };
            pickerDarfType.SelectedIndexChanged += pickerDarfType_SelectedIndexChanged;

            lblContributor = new Label { TextColor = darkGray };
            txtContributorIdentification = new Entry { Keyboard = Keyboard.Numeric };
            ApplyEntryStyle(txtContributorIdentification, entryStyle, entryHeight);
            txtContributorIdentification.TextChanged += txtContributorIdentification_TextChanged;
            txtContributorIdentification.Completed += value_Completed;

            lblCalculationPeriod = new Label { TextColor = darkGray };
            dtCalculationPeriod = CreateDatePicker(entryHeight);

            lblRevenueCode = new Label { TextColor = darkGray };
            txtRevenueCode = new Entry();
            ApplyEntryStyle(txtRevenueCode, entryStyle, entryHeight);
            txtRevenueCode.TextChanged += txtRevenueCode_TextChanged;
            txtRevenueCode.Completed += value_Completed;

            lblPrincipalValue = new Label { TextColor = darkGray };
            txtPrincipalValue = CreateMoneyEntry(entryHeight);

            lblFineValue = new Label { TextColor = darkGray };
            txtFineValue = CreateMoneyEntry(entryHeight);

            lblInterestValue = new Label { TextColor = darkGray };
            txtInterestValue = CreateMoneyEntry(entryHeight);

            lblReferenceNumber = new Label { TextColor = darkGray };
            txtReferenceNumber = new NumberEntry { Keyboard = Keyboard.Numeric };
            ApplyEntryStyle(txtReferenceNumber, entryStyle, entryHeight);
            txtReferenceNumber.TextChanged += txtReferenceNumber_TextChanged;
            txtReferenceNumber.Completed += value_Completed;

            lblDueDate = new Label { TextColor = darkGray };
            dtDueDate = CreateDatePicker(entryHeight);

            lblPaymentDate = new Label { TextColor = darkGray };
            dtPaymentDate = CreateDatePicker(entryHeight);

            // extra information header
            lblInfosPaymentExtra = new Label { TextColor = darkGray, Style = fontBold, FontSize = titleSize };
            var extraHeader = new StackLayout { Spacing = 0 };
            extraHeader.Children.Add(lblInfosPaymentExtra);
            extraHeader.Children.Add(new BoxView { HeightRequest = 4, BackgroundColor = lightGray });

            lblDescription = new Label { TextColor = darkGray };
            txtDescription = new Entry { Keyboard = Keyboard.Text };
            ApplyEntryStyle(txtDescription, entryStyle, entryHeight);

            // tags
            lblTag = new Label { TextColor = darkGray };
            boxTags = new BoxView { BackgroundColor = Color.White };
            imgAdd = new Image { HorizontalOptions = LayoutOptions.End };
            var tagsGrid = new Grid { BackgroundColor = Color.Black, Padding = new Thickness(0, 0, 0, 1) };
            tagsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            tagsGrid.Children.Add(boxTags, 0, 0);
            tagsGrid.Children.Add(imgAdd, 0, 0);
            var tagsField = new StackLayout();
            tagsField.Children.Add(lblTag);
            tagsField.Children.Add(tagsGrid);

            stkTagsSelect = new StackLayout();

            var form = new StackLayout { Padding = new Thickness(10, 2, 10, 10), Spacing = 20 };
            form.Children.Add(infosHeader);
            form.Children.Add(lblDarfType);
            form.Children.Add(pickerDarfType);
            form.Children.Add(CreateField(lblContributor, txtContributorIdentification));
            form.Children.Add(CreateField(lblCalculationPeriod, dtCalculationPeriod));
            form.Children.Add(CreateField(lblRevenueCode, txtRevenueCode));
            form.Children.Add(CreateField(lblPrincipalValue, txtPrincipalValue));
            form.Children.Add(CreateField(lblFineValue, txtFineValue));
            form.Children.Add(CreateField(lblInterestValue, txtInterestValue));
            form.Children.Add(CreateField(lblReferenceNumber, txtReferenceNumber));
            form.Children.Add(CreateField(lblDueDate, dtDueDate));
            form.Children.Add(CreateField(lblPaymentDate, dtPaymentDate));
            form.Children.Add(extraHeader);
            form.Children.Add(CreateField(lblDescription, txtDescription));
            form.Children.Add(tagsField);
            form.Children.Add(stkTagsSelect);

            var body = new StackLayout { Spacing = 0, IsClippedToBounds = true };
            body.Children.Add(new ScrollView { Content = form });

            // buttons
            btnImages = new BtnWithBorderRadius { Style = GetResource<Style>("secondaryButtonStyle") };
            btnImages.Clicked += btnImages_Clicked;
            btnToPay = new BtnWithBorderRadius { Style = GetResource<Style>("buttonStyle") };
            btnToPay.Clicked += btnToPay_Clicked;
            var buttons = new StackLayout { Padding = new Thickness(10), BackgroundColor = Color.White };
            buttons.Children.Add(btnImages);
            buttons.Children.Add(btnToPay);

            var main = new StackLayout { Spacing = 0 };
            main.Children.Add(pageSubtitle);
            main.Children.Add(body);
            main.Children.Add(buttons);
            AbsoluteLayout.SetLayoutFlags(main, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(main, new Rectangle(0, 0, 1, 1));

            // loading indicator
            absLoading = new StackLayout { IsVisible = false, Padding = new Thickness(12) };
            AbsoluteLayout.SetLayoutFlags(absLoading, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(absLoading, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            absLoading.Children.Add(new ActivityIndicator { IsRunning = true, Color = primaryColor });
            lblLoading = new Label { HorizontalOptions = LayoutOptions.Center, TextColor = primaryColor };
            absLoading.Children.Add(lblLoading);

            overlayMask = new BoxView { Style = GetResource<Style>("overlayMaskStyle"), IsVisible = false };
            AbsoluteLayout.SetLayoutFlags(overlayMask, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(overlayMask, new Rectangle(0, 0, 1, 1));

            var root = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            root.Children.Add(main);
            root.Children.Add(absLoading);
            root.Children.Add(overlayMask);

            Content = root;
        }

        /// <summary>
        /// Page resources win over application resources. A key missing from both makes the
        /// application dictionary indexer throw, and a wrong type fails the cast.
        /// </summary>
        T GetResource<T>(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }

        void ApplyEntryStyle(Entry entry, Style style, double height)
        {
            entry.Style = style;
            // SetDynamicResource keeps the font tied to the resource key, so replacing
            // FontFamilyName later updates every entry.
            entry.SetDynamicResource(Entry.FontFamilyProperty, "FontFamilyName");
            entry.FontSize = 22;
            entry.HeightRequest = height;
        }

        CustomDatePicker CreateDatePicker(double height)
        {
            var picker = new CustomDatePicker
            {
                Format = "dd/MM/yyyy",
                MinimumDate = new DateTime(1900, 1, 1),
                MaximumDate = new DateTime(2050, 1, 1),
                HeightRequest = height
            };
            // Picking a date reuses the Completed handler, which moves focus to the description.
            picker.DateSelected += value_Completed;
            return picker;
        }

        MoneyEntry CreateMoneyEntry(double height)
        {
            var entry = new MoneyEntry { HeightRequest = height };
            entry.Completed += value_Completed;
            // Each money field gets its own MoneyMask instance; the behavior is attached per entry
            // rather than shared.
            entry.Behaviors.Add(new MoneyMask());
            return entry;
        }

        static StackLayout CreateField(View label, View input)
        {
            var field = new StackLayout();
            field.Children.Add(label);
            field.Children.Add(input);
            return field;
        }

        #endregion
    }
}
