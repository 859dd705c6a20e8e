/*
 * Builds the transfer page's view tree in code. Its parts are a warning subtitle, a scrolling form
 * (description, value, read-only rate value, date and tag picker), read-only beneficiary and bank
 * fields, and image and transfer buttons at the bottom. The form, a centred loading panel and a
 * full-page overlay mask share one AbsoluteLayout, and the last two start hidden. Resources is
 * filled first because later lookups read it, and the transfer button starts disabled.
 */
using PRIBETRO.App.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace PRIBETRO.App.Views.Transfer
{
    public partial class Transfer : ContentPage
    {
        /// <summary>
        /// Proportional bounds (0,0,1,1) stretch this over the whole AbsoluteLayout. The loading
        /// panel and mask are added after it, so they draw on top.
        /// </summary>
        private StackLayout mainContent;
        private StackLayout pageSubtitle;
        private Label lblpageSubtitle;
        private Label lblDescription;
        private Entry txtDescription;
        private Label lblValue;
        private MoneyEntry txtValue;
        private Label lblRateValue;
        private MoneyEntry txtRateValue;
        private Label lblDate;
        private CustomDatePicker dtDate;
        private Label lblTag;
        private BoxView boxTags;
        private Image imgAdd;
        private StackLayout stkTagsSelect;
        private Label lblInfos;
        private Label lblName;
        private Label txtName;
        private Label lblTaxNumber;
        private Label txtTaxNumber;
        private StackLayout stkInfoBankType;
        private Label lblBankCode;
        private Label txtBankCode;
        private Label lblAccountType;
        private Label txtAccountType;
        private Label lblBankBranch;
        private Label txtBankBranch;
        private Label lblBankAccount;
        private Label txtBankAccount;
        private Label lblOwnership;
        private Label txtOwnership;
        private BtnWithBorderRadius btnImages;
        private BtnWithBorderRadius btnTransfer;
        /// <summary>
        /// Centred at proportional position (0.5, 0.5) and sized to its content.
        /// </summary>
        private StackLayout absLoading;
        private Label activeIndicator;
        private BoxView overlayMask;

        /// <summary>
        /// Builds the page layout
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "lblTitleStyle", 14d },
                { "lblValueStyle", 22d },
                { "lblMainValueStyle", 34d }
            };

            BackgroundColor = Color.White;
            NavigationPage.SetHasBackButton(this, false);

            var cancelItem = new ToolbarItem { Text = "Cancelar" };
            ToolbarItems.Add(cancelItem);

            var darkGray = getResource<Color>("base-dark-gray");
            var primaryColor = getResource<Color>("primary-color");

            lblpageSubtitle = new Label
            {
                TextColor = darkGray,
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.Center
            };

            pageSubtitle = new StackLayout
            {
                Padding = new Thickness(10),
                BackgroundColor = getResource<Color>("warning"),
                Children = { lblpageSubtitle }
            };

            lblDescription = new Label { TextColor = darkGray };

            txtDescription = new Entry
            {
                StyleId = "txtDescription",
                Keyboard = Keyboard.Text,
                Style = getResource<Style>("entryfontBold"),
                TextColor = darkGray,
                FontSize = 22
            };
            txtDescription.Completed += setFocusNextField;

            lblValue = new Label { TextColor = darkGray };

            txtValue = new MoneyEntry
            {
                StyleId = "txtValue",
                TextColor = primaryColor,
                FontSize = (double)Resources["lblValueStyle"],
                HeightRequest = 46
            };
            txtValue.TextChanged += formIsFilled;
            txtValue.Unfocused += txtValue_Unfocused;
            txtValue.Completed += setFocusNextField;
            txtValue.Behaviors.Add(new MoneyMask());

            lblRateValue = new Label { TextColor = darkGray };

            txtRateValue = new MoneyEntry
            {
                TextColor = primaryColor,
                IsEnabled = false
            };
            txtRateValue.Behaviors.Add(new MoneyMask());

            lblDate = new Label { TextColor = darkGray };

            dtDate = new CustomDatePicker
            {
                StyleId = "dtDate",
                Format = "dd/MM/yyyy",
                MaximumDate = new DateTime(2050, 1, 1),
                TextColor = primaryColor,
                HeightRequest = 46
            };
            dtDate.DateSelected += setFocusNextField;

            lblTag = new Label { TextColor = darkGray };

            boxTags = new BoxView { BackgroundColor = Color.White };
            Grid.SetColumn(boxTags, 0);
            Grid.SetRow(boxTags, 0);

            imgAdd = new Image { HorizontalOptions = LayoutOptions.End };
            Grid.SetColumn(imgAdd, 0);

            var tagsGrid = new Grid
            {
                BackgroundColor = Color.Black,
                Padding = new Thickness(0, 0, 0, 1),
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } }
            };
            tagsGrid.Children.Add(boxTags);
            tagsGrid.Children.Add(imgAdd);

            stkTagsSelect = new StackLayout();

            lblInfos = new Label
            {
                TextColor = darkGray,
                Style = getResource<Style>("fontBold"),
                FontSize = (double)Resources["lblTitleStyle"]
            };

            var infosHeader = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    lblInfos,
                    new BoxView { HeightRequest = 4, BackgroundColor = getResource<Color>("base-light-gray") }
                }
            };

            stkInfoBankType = new StackLayout
            {
                Spacing = 20,
                Children =
                {
                    createInfoField(lblBankCode = new Label(), txtBankCode = new Label()),
                    createInfoField(lblAccountType = new Label(), txtAccountType = new Label()),
                    createInfoField(lblBankBranch = new Label(), txtBankBranch = new Label()),
                    createInfoField(lblBankAccount = new Label(), txtBankAccount = new Label()),
                    createInfoField(lblOwnership = new Label(), txtOwnership = new Label())
                }
            };

            var formContent = new StackLayout
            {
                Padding = new Thickness(20),
                Spacing = 20,
                Children =
                {
                    new StackLayout { Children = { lblDescription, txtDescription } },
                    new StackLayout { Children = { lblValue, txtValue } },
                    new StackLayout { Children = { lblRateValue, txtRateValue } },
                    new StackLayout { Children = { lblDate, dtDate } },
                    new StackLayout { Children = { lblTag, tagsGrid } },
                    stkTagsSelect,
                    infosHeader,
                    createInfoField(lblName = new Label(), txtName = new Label()),
                    createInfoField(lblTaxNumber = new Label(), txtTaxNumber = new Label()),
                    stkInfoBankType
                }
            };

            var scrollArea = new StackLayout
            {
                IsClippedToBounds = true,
                Children =
                {
                    new ScrollView
                    {
                        Content = new StackLayout { Children = { formContent } }
                    }
                }
            };

            btnImages = new BtnWithBorderRadius { Style = getResource<Style>("secondaryButtonStyle") };
            btnImages.Clicked += OnClick_btnImages;

            btnTransfer = new BtnWithBorderRadius
            {
                IsEnabled = false,
                Style = getResource<Style>("buttonStyle")
            };
            btnTransfer.Clicked += OnClick_btnSave;

            var buttonsBar = new StackLayout
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                Children = { btnImages, btnTransfer }
            };

            mainContent = new StackLayout
            {
                Spacing = 0,
                Children = { pageSubtitle, scrollArea, buttonsBar }
            };
            AbsoluteLayout.SetLayoutFlags(mainContent, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(mainContent, new Rectangle(0, 0, 1, 1));

            activeIndicator = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                TextColor = primaryColor
            };

            absLoading = new StackLayout
            {
                IsVisible = false,
                Padding = new Thickness(12),
                Children =
                {
                    new ActivityIndicator { IsRunning = true, Color = primaryColor },
                    activeIndicator
                }
            };
            AbsoluteLayout.SetLayoutFlags(absLoading, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(absLoading, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            overlayMask = new BoxView
            {
                Style = getResource<Style>("overlayMaskStyle"),
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutFlags(overlayMask, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(overlayMask, new Rectangle(0, 0, 1, 1));

            Content = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { mainContent, absLoading, overlayMask }
            };
        }

        /// <summary>
        /// Creates a title and value block of the beneficiary data
        /// </summary>
        /// <param name="title">Title label</param>
        /// <param name="value">Value label</param>
        private StackLayout createInfoField(Label title, Label value)
        {
            // The cast of Resources["lblTitleStyle"] needs InitializeComponent to have filled the
            // page dictionary first, or the lookup fails.
            title.TextColor = getResource<Color>("base-dark-gray");
            title.FontSize = (double)Resources["lblTitleStyle"];

            value.TextColor = getResource<Color>("primary-color");
            value.Style = getResource<Style>("fontBold");
            value.FontSize = (double)Resources["lblValueStyle"];

            return new StackLayout
            {
                Spacing = 0,
                Children = { title, value }
            };
        }

        /// <summary>
        /// Gets a resource from the page or from the application
        /// </summary>
        /// <param name="key">Resource key</param>
        private T getResource<T>(string key)
        {
            object value;

            // The page dictionary wins. For example, "lblValueStyle" gives 22d here, while
            // "primary-color" falls through to the application dictionary.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return (T)value;

            // The cast to T throws if the stored value has another type.
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// Handler TapGestureRecognizer item tap
        /// </summary>
        /// <param name="sender">Class who invokes</param>
        /// <param name="e">Stack of params</param>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            dtDate.Focus();
        }
    }
}
