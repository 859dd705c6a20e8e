/*
 * Builds the GPS payment form in code instead of from markup. InitializeComponent sets the page
 * resources, creates each caption, entry, date picker and money entry, attaches their TextChanged,
 * Completed, DateSelected and Clicked events to the page's handlers, and stacks them into a
 * scrolling form. A hidden loading indicator and overlay sit on top in an absolute layout. The
 * small helpers give fields a shared caption layout, entry styling and date range, and resolve
 * resources from the page first, then from the application.
 */
using System;
using System.Linq;
using ZXing.Mobile;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Media.Abstractions;
using Plugin.Media;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using PRIBETRO.App.Helpers;
using Newtonsoft.Json;
using ZXing.Net.Mobile.Forms;
using ZXing;

namespace PRIBETRO.App.Views.Payment.GPS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentGps : ContentPage
    {
        string jurisdictionDateSelected = "";
        string dueDateSelected = "";
        string paymentDateSelected = "";
        string paymentCodeValue = "";

        /// <summary>
        /// InitializeComponent assigns all of these. Each call replaces them with new controls.
        /// </summary>
        StackLayout pageSubtitle;
        Label lblpageSubtitle;
        Label lblInfos;
        Label lblContributorTaxNumber;
        Entry txtContributorTaxNumber;
        Label lblPaymentDate;
        CustomDatePicker dtPaymentDate;
        Label lblDueDate;
        CustomDatePicker dtDueDate;
        Label lblPaymentCode;
        Entry txtPaymentCode;
        Label lblJurisdictionDate;
        Entry txtJurisdictionDate;
        Label lblPrincipalValue;
        MoneyEntry txtPrincipalValue;
        Label lblOtherValues;
        MoneyEntry txtOtherValues;
        Label lblFineInterestValue;
        MoneyEntry txtFineInterestValue;
        Label lblInfosPaymentExtra;
        Label lblDescription;
        Entry txtDescription;
        Label lblTags;
        BoxView boxTags;
        Image imgAdd;
        StackLayout stkTagsSelect;
        BtnWithBorderRadius btnImages;
        BtnWithBorderRadius btnToPay;
        StackLayout absLoading;
        Label lblLoading;
        BoxView overlayMask;


        /// <summary>
        /// Resources is assigned before anything else because the StaticResource calls below read
        /// EntryHeightRequest and lblTitleStyle from it. Colors and styles are not defined here, so
        /// those lookups fall through to the application resources.
        /// </summary>
        void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "FontFamilyName", new OnPlatform<string> { iOS = "Quicksand-Bold", Android = "Fonts/Quicksand-Bold.ttf#Quicksand-Bold" } },
                { "EntryHeightRequest", 45d },
                { "lblTitleStyle", 14d }
            };
            BackgroundColor = Color.White;

            // Subtitle
            lblpageSubtitle = new Label { FontSize = 14, HorizontalTextAlignment = TextAlignment.Center };
            pageSubtitle = new StackLayout { Padding = new Thickness(10), BackgroundColor = StaticResource<Color>("warning") };
            pageSubtitle.Children.Add(lblpageSubtitle);
            var subtitleContainer = new StackLayout();
            subtitleContainer.Children.Add(pageSubtitle);

            // Payment data
            lblInfos = new Label
            {
                TextColor = StaticResource<Color>("base-dark-gray"),
                Style = StaticResource<Style>("fontBold"),
                FontSize = StaticResource<double>("lblTitleStyle")
            };
            var infosHeader = new StackLayout { Spacing = 0 };
            infosHeader.Children.Add(lblInfos);
            infosHeader.Children.Add(new BoxView { HeightRequest = 4, BackgroundColor = StaticResource<Color>("base-dark-gray") });

            lblContributorTaxNumber = CreateCaption();
            txtContributorTaxNumber = new Entry { Keyboard = Keyboard.Numeric };
            txtContributorTaxNumber.TextChanged += txtContributorTaxNumber_TextChanged;
            txtContributorTaxNumber.Completed += value_Completed;
            ApplyEntryStyle(txtContributorTaxNumber);

            lblPaymentDate = CreateCaption();
            dtPaymentDate = new CustomDatePicker();
            ConfigureDatePicker(dtPaymentDate);

            lblDueDate = CreateCaption();
            dtDueDate = new CustomDatePicker();
            ConfigureDatePicker(dtDueDate);

            lblPaymentCode = CreateCaption();
            txtPaymentCode = new Entry { Keyboard = Keyboard.Numeric };
            ApplyEntryStyle(txtPaymentCode);
            txtPaymentCode.Completed += value_Completed;

            lblJurisdictionDate = CreateCaption();
            txtJurisdictionDate = new Entry();
            txtJurisdictionDate.TextChanged += txtJurisdictionDate_TextChanged;
            txtJurisdictionDate.Keyboard = Keyboard.Numeric;
            ApplyEntryStyle(txtJurisdictionDate);
            txtJurisdictionDate.Completed += value_Completed;

            lblPrincipalValue = CreateCaption();
            txtPrincipalValue = new MoneyEntry();
            txtPrincipalValue.Completed += value_Completed;
            txtPrincipalValue.HeightRequest = StaticResource<double>("EntryHeightRequest");
            txtPrincipalValue.Behaviors.Add(new MoneyMask());

            lblOtherValues = CreateCaption();
            txtOtherValues = new MoneyEntry();
            txtOtherValues.Completed += value_Completed;
            txtOtherValues.HeightRequest = StaticResource<double>("EntryHeightRequest");
            txtOtherValues.Behaviors.Add(new MoneyMask());

            lblFineInterestValue = CreateCaption();
            txtFineInterestValue = new MoneyEntry();
            txtFineInterestValue.HeightRequest = StaticResource<double>("EntryHeightRequest");
            txtFineInterestValue.Behaviors.Add(new MoneyMask());

            // Extra information
            lblInfosPaymentExtra = new Label
            {
                TextColor = StaticResource<Color>("base-dark-gray"),
                Style = StaticResource<Style>("fontBold"),
                FontSize = StaticResource<double>("lblTitleStyle")
            };
            var extraHeader = new StackLayout { Spacing = 0 };
            extraHeader.Children.Add(lblInfosPaymentExtra);
            extraHeader.Children.Add(new BoxView { HeightRequest = 4, BackgroundColor = StaticResource<Color>("base-dark-gray") });

            lblDescription = CreateCaption();
            txtDescription = new Entry { Keyboard = Keyboard.Text };
            ApplyEntryStyle(txtDescription);

            // Tags
            lblTags = CreateCaption();
            var tagsGrid = new Grid { BackgroundColor = Color.Black, Padding = new Thickness(0, 0, 0, 1) };
            tagsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            boxTags = new BoxView { BackgroundColor = Color.White };
            Grid.SetColumn(boxTags, 0);
            Grid.SetRow(boxTags, 0);
            tagsGrid.Children.Add(boxTags);
            imgAdd = new Image { HorizontalOptions = LayoutOptions.End };
            Grid.SetColumn(imgAdd, 0);
            tagsGrid.Children.Add(imgAdd);
            var tagsSection = new StackLayout();
            tagsSection.Children.Add(lblTags);
            tagsSection.Children.Add(tagsGrid);

            stkTagsSelect = new StackLayout();

            var form = new StackLayout { Padding = new Thickness(10), Spacing = 20 };
            form.Children.Add(infosHeader);
            form.Children.Add(CreateField(lblContributorTaxNumber, txtContributorTaxNumber));
            form.Children.Add(CreateField(lblPaymentDate, dtPaymentDate));
            form.Children.Add(CreateField(lblDueDate, dtDueDate));
            form.Children.Add(CreateField(lblPaymentCode, txtPaymentCode));
            form.Children.Add(CreateField(lblJurisdictionDate, txtJurisdictionDate));
            form.Children.Add(CreateField(lblPrincipalValue, txtPrincipalValue));
            form.Children.Add(CreateField(lblOtherValues, txtOtherValues));
            form.Children.Add(CreateField(lblFineInterestValue, txtFineInterestValue));
            form.Children.Add(extraHeader);
            form.Children.Add(CreateField(lblDescription, txtDescription));
            form.Children.Add(tagsSection);
            form.Children.Add(stkTagsSelect);

            var scrollContainer = new StackLayout { IsClippedToBounds = true };
            scrollContainer.Children.Add(new ScrollView { Content = form });

            // Buttons
            btnImages = new BtnWithBorderRadius();
            btnImages.Clicked += btnImages_Clicked;
            btnImages.Style = StaticResource<Style>("secondaryButtonStyle");
            btnToPay = new BtnWithBorderRadius();
            btnToPay.Clicked += btnToPay_Clicked;
            btnToPay.Style = StaticResource<Style>("buttonStyle");
            var buttons = new StackLayout { Padding = new Thickness(10) };
            buttons.Children.Add(btnImages);
            buttons.Children.Add(btnToPay);

            var mainStack = new StackLayout();
            AbsoluteLayout.SetLayoutFlags(mainStack, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(mainStack, new Rectangle(0, 0, 1, 1));
            mainStack.Children.Add(subtitleContainer);
            mainStack.Children.Add(scrollContainer);
            mainStack.Children.Add(buttons);

            // Loading
            absLoading = new StackLayout { IsVisible = false, Padding = new Thickness(12) };
            AbsoluteLayout.SetLayoutFlags(absLoading, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(absLoading, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            absLoading.Children.Add(new ActivityIndicator { IsRunning = true, Color = StaticResource<Color>("primary-color") });
            lblLoading = new Label { HorizontalOptions = LayoutOptions.Center, TextColor = StaticResource<Color>("primary-color") };
            absLoading.Children.Add(lblLoading);

            overlayMask = new BoxView { Style = StaticResource<Style>("overlayMaskStyle"), IsVisible = false };
            AbsoluteLayout.SetLayoutFlags(overlayMask, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(overlayMask, new Rectangle(0, 0, 1, 1));

            var root = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            root.Children.Add(mainStack);
            root.Children.Add(absLoading);
            root.Children.Add(overlayMask);

            Content = root;
        }

        /// <summary>
        /// Resolves a resource by key and casts it to T.
        /// </summary>
        T StaticResource<T>(string key)
        {
            object value;
            // Page-level resources are checked first, so a key defined here (such as
            // "EntryHeightRequest") wins over an application-wide one with the same key.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return (T)value;
            // Any key missing from both dictionaries throws here, and a stored value of another
            // type fails the cast, so keys and types must match the app resources.
            return (T)Application.Current.Resources[key];
        }

        Label CreateCaption()
        {
            return new Label { TextColor = StaticResource<Color>("base-dark-gray") };
        }

        /// <summary>
        /// Stacks a caption above its input so every form field shares one layout.
        /// </summary>
        StackLayout CreateField(View caption, View input)
        {
            var field = new StackLayout();
            field.Children.Add(caption);
            field.Children.Add(input);
            return field;
        }

        void ApplyEntryStyle(Entry entry)
        {
            entry.Style = StaticResource<Style>("entrySimpleStyle");
            // Bound dynamically, so the platform-specific font chosen by OnPlatform in the page
            // resources is picked up when they resolve.
            entry.SetDynamicResource(Entry.FontFamilyProperty, "FontFamilyName");
            // These values are set after the style, so they take precedence over any font size or
            // height the style sets.
            entry.FontSize = 22;
            entry.HeightRequest = StaticResource<double>("EntryHeightRequest");
        }

        void ConfigureDatePicker(CustomDatePicker picker)
        {
            picker.Format = "dd/MM/yyyy";
            // The user can only pick dates from 1900-01-01 to 2050-01-01 inclusive; the format
            // displays them day first, as 05/03/2024.
            picker.MinimumDate = new DateTime(1900, 1, 1);
            picker.MaximumDate = new DateTime(2050, 1, 1);
            // Picking a date raises the same handler as completing the text entries.
            picker.DateSelected += value_Completed;
            picker.HeightRequest = StaticResource<double>("EntryHeightRequest");
        }
    }
}
