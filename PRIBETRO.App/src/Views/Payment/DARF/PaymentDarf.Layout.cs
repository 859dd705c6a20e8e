/*
 * Builds the DARF payment page entirely in code. InitializeComponent creates every control, stores
 * it in the fields below and wires its events to handlers of the partial class. It nests a
 * subtitle bar, a scrolling form and a button row in one stack that fills an AbsoluteLayout. A
 * centred loading indicator and a full-size overlay mask sit on top, both hidden, and the mask is
 * added last so it covers everything. Small helpers give entries, date pickers and money fields
 * shared settings and event wiring.
 */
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
    public partial class PaymentDarf : ContentPage
    {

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


        #region Layout

        /// <summary>
        /// Resources is replaced first, so the three local keys already exist when the GetResource
        /// calls below run.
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
            btnImages.Clicked += NewPaymentImage_Clicked;
            btnToPay = new BtnWithBorderRadius { Style = GetResource<Style>("buttonStyle") };
            btnToPay.Clicked += OnBtnToPay_Clicked;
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

        T GetResource<T>(string key)
        {
            object value;
            // Keys in the page dictionary win, and any other key comes from the application
            // dictionary; a key missing from both, or a value of another type, makes the call
            // throw.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }

        void ApplyEntryStyle(Entry entry, Style style, double height)
        {
            entry.Style = style;
            // This is a dynamic resource, so the font follows the per-platform OnPlatform value
            // and any later change to that key.
            entry.SetDynamicResource(Entry.FontFamilyProperty, "FontFamilyName");
            entry.FontSize = 22;
            entry.HeightRequest = height;
        }

        CustomDatePicker CreateDatePicker(double height)
        {
            // Dates are limited to 1900-01-01 through 2050-01-01 and shown day first.
            var picker = new CustomDatePicker
            {
                Format = "dd/MM/yyyy",
                MinimumDate = new DateTime(1900, 1, 1),
                MaximumDate = new DateTime(2050, 1, 1),
                HeightRequest = height
            };
            // Picking a date runs the same handler as finishing a text entry.
            picker.DateSelected += value_Completed;
            return picker;
        }

        MoneyEntry CreateMoneyEntry(double height)
        {
            var entry = new MoneyEntry { HeightRequest = height };
            entry.Completed += value_Completed;
            // Each money field gets its own MoneyMask instance.
            entry.Behaviors.Add(new MoneyMask());
            return entry;
        }

        static StackLayout CreateField(View label, View input)
        {
            // The label is stacked directly above its input.
            var field = new StackLayout();
            field.Children.Add(label);
            field.Children.Add(input);
            return field;
        }

        #endregion
    }
}
