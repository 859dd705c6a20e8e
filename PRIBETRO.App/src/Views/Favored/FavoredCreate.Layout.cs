/*
 * Builds the whole create page in code: account-type radios, an in-house search block and an
 * other-bank block inside a scroll view, a footer button, and a hidden loading panel and mask
 * stacked over everything.
 */
using Xamarin.Forms;

namespace PRIBETRO.App.Views.Favored
{
    public partial class FavoredCreate : ContentPage
    {
        private Label lblAccount, lblScGarritia, lblSearchTaxNumber, lblInfoTaxNumber, lblPhoneNumberX, lblInfoPhoneNumberX;
        private Label lblNameSearch, txtNameSearch, lblSameOwnership, lblName, lblTaxNumber, lblBankCode, lblAccountType;
        private Label lblBankBranch, lblBankAccount, lblLoading;
        private Entry txtSearchTaxNumber, txtPhoneNumberX, txtName, txtTaxNumber, txtBankCode, txtBankBranch, txtBankAccount, txtBankAccountDigit;
        private ItemRadio radioGarritia, radioBank, cpfSearch, phoneSearch, radioOtherOwnership, radioSameOwnership;
        private FilterRadio filterRadioFavoredType, transferTypeId;
        private StackLayout stkNameSearch, stkGarritiaInfos, stkBankInfos, mainContent, absLoading;
        private Button btnBankCode;
        private CustomPicker pickerAccountType;
        private BtnWithBorderRadius btnCreate;
        private BoxView overlayMask;

        /// <summary>
        /// btnBankCode is added after txtBankCode in the same grid cell, so it sits on top and
        /// receives taps meant for the entry.
        /// </summary>
        private void InitializeComponent()
        {
            var appResources = Application.Current.Resources;
            var darkGray = (Color)appResources["base-dark-gray"];
            var entryStyle = (Style)appResources["entryfontBold"];
            var radioPadding = Device.RuntimePlatform == Device.Android ? new Thickness(5) : new Thickness(0);

            Resources = new ResourceDictionary();
            Resources.Add("FontFamilyName", new OnPlatform<string>
            {
                iOS = "Quicksand-Bold",
                Android = "Fonts/Quicksand-Bold.ttf#Quicksand-Bold"
            });
            BackgroundColor = Color.White;

            // Account type selection
            lblAccount = new Label { TextColor = darkGray };

            radioGarritia = new ItemRadio { HorizontalOptions = LayoutOptions.FillAndExpand };
            radioGarritia.Clicked += radioType_Clicked;
            radioGarritia.SetValue(Button.BorderRadiusProperty, 10);
            radioGarritia.SetValue(Button.PaddingProperty, radioPadding);

            radioBank = new ItemRadio { HorizontalOptions = LayoutOptions.FillAndExpand };
            radioBank.Clicked += radioType_Clicked;
            radioBank.SetValue(Button.BorderRadiusProperty, 10);
            radioBank.SetValue(Button.PaddingProperty, radioPadding);

            filterRadioFavoredType = new FilterRadio { HorizontalOptions = LayoutOptions.FillAndExpand };
            filterRadioFavoredType.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
            filterRadioFavoredType.Children.Add(radioGarritia);
            filterRadioFavoredType.Children.Add(radioBank);

            var accountSection = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            accountSection.Children.Add(lblAccount);
            accountSection.Children.Add(filterRadioFavoredType);

            // In-house search
            lblScGarritia = new Label { TextColor = darkGray };

            cpfSearch = new ItemRadio { HorizontalOptions = LayoutOptions.FillAndExpand };
            cpfSearch.Clicked += cpfSearch_Clicked;
            cpfSearch.SetValue(Button.BorderRadiusProperty, 10);
            cpfSearch.SetValue(Button.PaddingProperty, radioPadding);

            phoneSearch = new ItemRadio { HorizontalOptions = LayoutOptions.FillAndExpand };
            phoneSearch.Clicked += phoneSearch_Clicked;
            phoneSearch.SetValue(Button.BorderRadiusProperty, 10);
            phoneSearch.SetValue(Button.PaddingProperty, radioPadding);

            transferTypeId = new FilterRadio { HorizontalOptions = LayoutOptions.FillAndExpand };
            transferTypeId.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
            transferTypeId.Children.Add(cpfSearch);
            transferTypeId.Children.Add(phoneSearch);

            lblSearchTaxNumber = new Label { TextColor = darkGray };

            txtSearchTaxNumber = new Entry
            {
                Keyboard = Keyboard.Numeric,
                Style = entryStyle,
                TextColor = darkGray,
                FontSize = 22
            };
            txtSearchTaxNumber.TextChanged += txtSearchTaxNumber_TextChanged;

            lblInfoTaxNumber = new Label { TextColor = darkGray, IsVisible = false };

            var taxNumberSearch = new StackLayout { Margin = new Thickness(0, 5, 0, 0) };
            taxNumberSearch.Children.Add(lblSearchTaxNumber);
            taxNumberSearch.Children.Add(txtSearchTaxNumber);
            taxNumberSearch.Children.Add(lblInfoTaxNumber);

            lblPhoneNumberX = new Label { Text = "Telefone", TextColor = darkGray, IsVisible = false };

            txtPhoneNumberX = new Entry
            {
                Keyboard = Keyboard.Numeric,
                Style = entryStyle,
                TextColor = darkGray,
                FontSize = 22,
                IsVisible = false
            };
            txtPhoneNumberX.TextChanged += Handle_PhoneChanged;

            lblInfoPhoneNumberX = new Label { TextColor = darkGray, IsVisible = false };

            var phoneSearchSection = new StackLayout { TranslationY = -4 };
            phoneSearchSection.Children.Add(lblPhoneNumberX);
            phoneSearchSection.Children.Add(txtPhoneNumberX);
            phoneSearchSection.Children.Add(lblInfoPhoneNumberX);

            lblNameSearch = new Label { TextColor = darkGray };
            txtNameSearch = new Label
            {
                TextColor = (Color)appResources["black"],
                Style = (Style)appResources["fontBold"],
                FontSize = 22
            };

            stkNameSearch = new StackLayout { IsVisible = false };
            stkNameSearch.Children.Add(lblNameSearch);
            stkNameSearch.Children.Add(txtNameSearch);

            stkGarritiaInfos = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            stkGarritiaInfos.Children.Add(lblScGarritia);
            stkGarritiaInfos.Children.Add(transferTypeId);
            stkGarritiaInfos.Children.Add(taxNumberSearch);
            stkGarritiaInfos.Children.Add(phoneSearchSection);
            stkGarritiaInfos.Children.Add(stkNameSearch);

            // Other bank details
            lblSameOwnership = new Label { TextColor = darkGray, HorizontalOptions = LayoutOptions.FillAndExpand };

            radioOtherOwnership = new ItemRadio { HorizontalOptions = LayoutOptions.FillAndExpand };
            radioOtherOwnership.Clicked += radioOwnership_Clicked;
            radioOtherOwnership.SetValue(Button.BorderRadiusProperty, 10);
            radioOtherOwnership.SetValue(Button.PaddingProperty, radioPadding);

            radioSameOwnership = new ItemRadio { HorizontalOptions = LayoutOptions.FillAndExpand };
            radioSameOwnership.Clicked += radioOwnership_Clicked;
            radioSameOwnership.SetValue(Button.BorderRadiusProperty, 10);
            radioSameOwnership.SetValue(Button.PaddingProperty, radioPadding);

            var ownershipRadios = new FilterRadio();
            ownershipRadios.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
            ownershipRadios.Children.Add(radioOtherOwnership);
            ownershipRadios.Children.Add(radioSameOwnership);

            var ownershipSection = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            ownershipSection.Children.Add(lblSameOwnership);
            ownershipSection.Children.Add(ownershipRadios);

            lblName = new Label { TextColor = darkGray };
            txtName = new Entry
            {
                Keyboard = Keyboard.Text,
                Style = entryStyle,
                TextColor = darkGray,
                FontSize = 22
            };
            txtName.Completed += setFocusNextField;

            var nameSection = new StackLayout();
            nameSection.Children.Add(lblName);
            nameSection.Children.Add(txtName);

            lblTaxNumber = new Label { TextColor = darkGray };
            txtTaxNumber = new Entry
            {
                Keyboard = Keyboard.Numeric,
                Style = entryStyle,
                TextColor = darkGray,
                FontSize = 22
            };
            txtTaxNumber.Completed += setFocusNextField;
            txtTaxNumber.TextChanged += txtTaxNumber_TextChanged;

            var taxNumberSection = new StackLayout();
            taxNumberSection.Children.Add(lblTaxNumber);
            taxNumberSection.Children.Add(txtTaxNumber);

            lblBankCode = new Label { TextColor = darkGray };
            txtBankCode = new Entry
            {
                Style = entryStyle,
                TextColor = darkGray,
                FontSize = 22
            };
            txtBankCode.TextChanged += txtBankCode_TextChanged;
            Grid.SetColumn(txtBankCode, 0);
            Grid.SetRow(txtBankCode, 0);

            btnBankCode = new Button { Opacity = 1 };
            btnBankCode.Clicked += txtBankCode_Tapped;
            Grid.SetColumn(btnBankCode, 0);
            Grid.SetRow(btnBankCode, 0);

            var bankCodeGrid = new Grid();
            bankCodeGrid.Children.Add(txtBankCode);
            bankCodeGrid.Children.Add(btnBankCode);

            var bankCodeSection = new StackLayout();
            bankCodeSection.Children.Add(lblBankCode);
            bankCodeSection.Children.Add(bankCodeGrid);

            lblAccountType = new Label { TextColor = darkGray };
            pickerAccountType = new CustomPicker { HeightRequest = 46, TextColor = darkGray };
            pickerAccountType.SelectedIndexChanged += pickerAccountType_SelectedIndexChanged;

            var accountTypeSection = new StackLayout();
            accountTypeSection.Children.Add(lblAccountType);
            accountTypeSection.Children.Add(pickerAccountType);

            lblBankBranch = new Label { TextColor = darkGray };
            txtBankBranch = new Entry
            {
                Keyboard = Keyboard.Numeric,
                Style = entryStyle,
                TextColor = darkGray,
                FontSize = 22,
                MaxLength = 4
            };
            txtBankBranch.TextChanged += txtBankBranch_TextChanged;
            txtBankBranch.Completed += setFocusNextField;

            var bankBranchSection = new StackLayout();
            bankBranchSection.Children.Add(lblBankBranch);
            bankBranchSection.Children.Add(txtBankBranch);

            lblBankAccount = new Label { TextColor = darkGray };
            txtBankAccount = new Entry
            {
                Keyboard = Keyboard.Numeric,
                WidthRequest = 260,
                Style = entryStyle,
                TextColor = darkGray,
                FontSize = 22
            };
            txtBankAccount.TextChanged += txtBankAccount_TextChanged;
            txtBankAccount.Completed += setFocusNextField;

            txtBankAccountDigit = new Entry
            {
                Keyboard = Keyboard.Numeric,
                WidthRequest = 50,
                Style = entryStyle,
                TextColor = darkGray,
                FontSize = 22
            };
            txtBankAccountDigit.TextChanged += txtBankAccountDigit_TextChanged;

            var bankAccountRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            bankAccountRow.Children.Add(txtBankAccount);
            bankAccountRow.Children.Add(new Label { Text = "-" });
            bankAccountRow.Children.Add(txtBankAccountDigit);

            var bankAccountSection = new StackLayout();
            bankAccountSection.Children.Add(lblBankAccount);
            bankAccountSection.Children.Add(bankAccountRow);

            stkBankInfos = new StackLayout();
            stkBankInfos.Children.Add(ownershipSection);
            stkBankInfos.Children.Add(nameSection);
            stkBankInfos.Children.Add(taxNumberSection);
            stkBankInfos.Children.Add(bankCodeSection);
            stkBankInfos.Children.Add(accountTypeSection);
            stkBankInfos.Children.Add(bankBranchSection);
            stkBankInfos.Children.Add(bankAccountSection);

            var form = new StackLayout { Padding = new Thickness(20), Spacing = 15 };
            form.Children.Add(accountSection);
            form.Children.Add(stkGarritiaInfos);
            form.Children.Add(stkBankInfos);

            var scroll = new ScrollView { Content = form };

            var scrollContainer = new StackLayout { IsClippedToBounds = true };
            scrollContainer.Children.Add(scroll);

            // Footer
            btnCreate = new BtnWithBorderRadius { Style = (Style)appResources["buttonStyle"] };
            btnCreate.Clicked += btnCreate_Clicked;

            var footer = new StackLayout
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(10)
            };
            footer.Children.Add(btnCreate);

            mainContent = new StackLayout { Spacing = 0 };
            AbsoluteLayout.SetLayoutFlags(mainContent, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(mainContent, new Rectangle(0, 0, 1, 1));
            mainContent.Children.Add(scrollContainer);
            mainContent.Children.Add(footer);

            // Loading indicator
            var primaryColor = (Color)appResources["primary-color"];

            absLoading = new StackLayout { IsVisible = false, Padding = new Thickness(12) };
            AbsoluteLayout.SetLayoutFlags(absLoading, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(absLoading, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            absLoading.Children.Add(new ActivityIndicator { IsRunning = true, Color = primaryColor });

            lblLoading = new Label { HorizontalOptions = LayoutOptions.Center, TextColor = primaryColor };
            absLoading.Children.Add(lblLoading);

            overlayMask = new BoxView
            {
                Style = (Style)appResources["overlayMaskStyle"],
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutFlags(overlayMask, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(overlayMask, new Rectangle(0, 0, 1, 1));

            var root = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            root.Children.Add(mainContent);
            root.Children.Add(absLoading);
            root.Children.Add(overlayMask);

            Content = root;
        }
    }
}
