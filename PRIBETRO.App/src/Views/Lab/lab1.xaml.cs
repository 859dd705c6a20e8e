/*
 * Builds the page's view tree in code: a scrolling form and a button, with a loading panel and an
 * overlay that start hidden.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Lab
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Views\\Lab\\lab1.xaml")]
    public partial class Lab1 : ContentPage
    {
        /// <summary>
        /// Resource lookups check the page's own resources first, then fall back to the
        /// application's.
        /// </summary>
        private void InitializeComponent()
        {
            T Resource<T>(string key)
            {
                if (Resources != null && Resources.TryGetValue(key, out var value))
                    return (T)value;
                return (T)Application.Current.Resources[key];
            }

            mainContent = new StackLayout();
            lblAccount = new Label();
            filterRadioFavoredType = new FilterRadio();
            radioBank = new ItemRadio();
            stkGarritiaInfos = new StackLayout();
            lblScGarritia = new Label();
            transferTypeId = new FilterRadio();
            cpfSearch = new ItemRadio();
            phoneSearch = new ItemRadio();
            lblSearchTaxNumber = new Label();
            txtSearchTaxNumber = new Entry();
            taxNumberIconSearch = new Image();
            lblPhoneNumberX = new Label();
            txtPhoneNumberX = new Entry();
            phoneNumbericonSearch = new Image();
            listViewPhoneFavored = new ListView();
            stkNameSearch = new StackLayout();
            lblNameSearch = new Label();
            txtNameSearch = new Label();
            stkBankInfos = new StackLayout();
            lblSameOwnership = new Label();
            radioOtherOwnership = new ItemRadio();
            radioSameOwnership = new ItemRadio();
            lblName = new Label();
            txtName = new Entry();
            lblTaxNumber = new Label();
            txtTaxNumber = new Entry();
            lblBankCode = new Label();
            pickerBankCode = new CustomPicker();
            lblAccountType = new Label();
            pickerAccountType = new CustomPicker();
            lblBankBranch = new Label();
            txtBankBranch = new Entry();
            lblBankAccount = new Label();
            txtBankAccount = new Entry();
            txtBankAccountDigit = new Entry();
            btnCreate = new BtnWithBorderRadius();
            absLoading = new StackLayout();
            lblLoading = new Label();
            overlayMask = new BoxView();

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);

            void RegisterName(string name, Element element)
            {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null)
                    element.StyleId = name;
            }

            RegisterName("mainContent", mainContent);
            RegisterName("lblAccount", lblAccount);
            RegisterName("filterRadioFavoredType", filterRadioFavoredType);
            RegisterName("radioBank", radioBank);
            RegisterName("stkGarritiaInfos", stkGarritiaInfos);
            RegisterName("lblScGarritia", lblScGarritia);
            RegisterName("transferTypeId", transferTypeId);
            RegisterName("cpfSearch", cpfSearch);
            RegisterName("phoneSearch", phoneSearch);
            RegisterName("lblSearchTaxNumber", lblSearchTaxNumber);
            RegisterName("txtSearchTaxNumber", txtSearchTaxNumber);
            RegisterName("taxNumberIconSearch", taxNumberIconSearch);
            RegisterName("lblPhoneNumberX", lblPhoneNumberX);
            RegisterName("txtPhoneNumberX", txtPhoneNumberX);
            RegisterName("phoneNumbericonSearch", phoneNumbericonSearch);
            RegisterName("listViewPhoneFavored", listViewPhoneFavored);
            RegisterName("stkNameSearch", stkNameSearch);
            RegisterName("lblNameSearch", lblNameSearch);
            RegisterName("txtNameSearch", txtNameSearch);
            RegisterName("stkBankInfos", stkBankInfos);
            RegisterName("lblSameOwnership", lblSameOwnership);
            RegisterName("radioOtherOwnership", radioOtherOwnership);
            RegisterName("radioSameOwnership", radioSameOwnership);
            RegisterName("lblName", lblName);
            RegisterName("txtName", txtName);
            RegisterName("lblTaxNumber", lblTaxNumber);
            RegisterName("txtTaxNumber", txtTaxNumber);
            RegisterName("lblBankCode", lblBankCode);
            RegisterName("pickerBankCode", pickerBankCode);
            RegisterName("lblAccountType", lblAccountType);
            RegisterName("pickerAccountType", pickerAccountType);
            RegisterName("lblBankBranch", lblBankBranch);
            RegisterName("txtBankBranch", txtBankBranch);
            RegisterName("lblBankAccount", lblBankAccount);
            RegisterName("txtBankAccount", txtBankAccount);
            RegisterName("txtBankAccountDigit", txtBankAccountDigit);
            RegisterName("btnCreate", btnCreate);
            RegisterName("absLoading", absLoading);
            RegisterName("lblLoading", lblLoading);
            RegisterName("overlayMask", overlayMask);

            var rootLayout = new AbsoluteLayout();
            rootLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            rootLayout.VerticalOptions = LayoutOptions.FillAndExpand;

            mainContent.Spacing = 0.0;
            AbsoluteLayout.SetLayoutFlags(mainContent, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(mainContent, new Rectangle(0.0, 0.0, 1.0, 1.0));

            var clippedLayout = new StackLayout();
            clippedLayout.IsClippedToBounds = true;

            var scrollView = new ScrollView();

            var formLayout = new StackLayout();
            formLayout.Padding = new Thickness(20.0);
            formLayout.Spacing = 10.0;
            formLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

            var accountLayout = new StackLayout();
            accountLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            lblAccount.TextColor = Resource<Color>("base-dark-gray");
            accountLayout.Children.Add(lblAccount);
            filterRadioFavoredType.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
            filterRadioFavoredType.HorizontalOptions = LayoutOptions.FillAndExpand;
            var firstFavoredTypeRadio = new ItemRadio();
            firstFavoredTypeRadio.SetValue(Button.TextProperty, "Text");
            firstFavoredTypeRadio.HorizontalOptions = LayoutOptions.FillAndExpand;
            filterRadioFavoredType.Children.Add(firstFavoredTypeRadio);
            radioBank.HorizontalOptions = LayoutOptions.FillAndExpand;
            filterRadioFavoredType.Children.Add(radioBank);
            accountLayout.Children.Add(filterRadioFavoredType);
            formLayout.Children.Add(accountLayout);

            stkGarritiaInfos.HorizontalOptions = LayoutOptions.FillAndExpand;
            lblScGarritia.TextColor = Resource<Color>("base-dark-gray");
            stkGarritiaInfos.Children.Add(lblScGarritia);
            transferTypeId.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
            transferTypeId.HorizontalOptions = LayoutOptions.FillAndExpand;
            cpfSearch.HorizontalOptions = LayoutOptions.FillAndExpand;
            transferTypeId.Children.Add(cpfSearch);
            phoneSearch.HorizontalOptions = LayoutOptions.FillAndExpand;
            transferTypeId.Children.Add(phoneSearch);
            stkGarritiaInfos.Children.Add(transferTypeId);

            var taxNumberSearchLayout = new StackLayout();
            lblSearchTaxNumber.TextColor = Resource<Color>("base-dark-gray");
            taxNumberSearchLayout.Children.Add(lblSearchTaxNumber);
            txtSearchTaxNumber.Keyboard = Keyboard.Numeric;
            txtSearchTaxNumber.Style = Resource<Style>("entryfontBold");
            txtSearchTaxNumber.TextColor = Resource<Color>("base-dark-gray");
            txtSearchTaxNumber.FontSize = 22.0;
            taxNumberSearchLayout.Children.Add(txtSearchTaxNumber);
            taxNumberIconSearch.HorizontalOptions = LayoutOptions.End;
            taxNumberIconSearch.Scale = 0.5;
            taxNumberIconSearch.TranslationY = -54.0;
            taxNumberSearchLayout.Children.Add(taxNumberIconSearch);
            stkGarritiaInfos.Children.Add(taxNumberSearchLayout);

            var phoneSearchLayout = new StackLayout();
            lblPhoneNumberX.Text = "Telefone";
            lblPhoneNumberX.TextColor = Resource<Color>("base-dark-gray");
            lblPhoneNumberX.IsVisible = false;
            phoneSearchLayout.Children.Add(lblPhoneNumberX);
            txtPhoneNumberX.Keyboard = Keyboard.Numeric;
            txtPhoneNumberX.Style = Resource<Style>("entryfontBold");
            txtPhoneNumberX.TextColor = Resource<Color>("base-dark-gray");
            txtPhoneNumberX.FontSize = 22.0;
            txtPhoneNumberX.IsVisible = false;
            phoneSearchLayout.Children.Add(txtPhoneNumberX);
            phoneNumbericonSearch.HorizontalOptions = LayoutOptions.End;
            phoneNumbericonSearch.Scale = 0.5;
            phoneNumbericonSearch.TranslationY = -54.0;
            phoneNumbericonSearch.IsVisible = false;
            phoneSearchLayout.Children.Add(phoneNumbericonSearch);
            stkGarritiaInfos.Children.Add(phoneSearchLayout);

            listViewPhoneFavored.HasUnevenRows = true;
            listViewPhoneFavored.SeparatorColor = new Color(0.9607843160629272, 0.9607843160629272, 0.9607843160629272, 1.0);
            var phoneFavoredTemplateLoader = new PhoneFavoredTemplate();
            phoneFavoredTemplateLoader.root = this;
            var phoneFavoredTemplate = new DataTemplate(phoneFavoredTemplateLoader.LoadDataTemplate);
            phoneFavoredTemplateLoader.parentValues = new object[]
            {
                phoneFavoredTemplate, listViewPhoneFavored, stkGarritiaInfos, formLayout,
                scrollView, clippedLayout, mainContent, rootLayout, this
            };
            listViewPhoneFavored.ItemTemplate = phoneFavoredTemplate;
            stkGarritiaInfos.Children.Add(listViewPhoneFavored);

            stkNameSearch.IsVisible = false;
            lblNameSearch.TextColor = Resource<Color>("base-dark-gray");
            stkNameSearch.Children.Add(lblNameSearch);
            txtNameSearch.TextColor = Resource<Color>("black");
            txtNameSearch.Style = Resource<Style>("fontBold");
            txtNameSearch.FontSize = 22.0;
            stkNameSearch.Children.Add(txtNameSearch);
            stkGarritiaInfos.Children.Add(stkNameSearch);
            formLayout.Children.Add(stkGarritiaInfos);

            var ownershipLayout = new StackLayout();
            lblSameOwnership.TextColor = Resource<Color>("base-dark-gray");
            ownershipLayout.Children.Add(lblSameOwnership);
            var ownershipRadio = new FilterRadio();
            ownershipRadio.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
            ownershipRadio.Children.Add(radioOtherOwnership);
            ownershipRadio.Children.Add(radioSameOwnership);
            ownershipLayout.Children.Add(ownershipRadio);
            stkBankInfos.Children.Add(ownershipLayout);

            var nameLayout = new StackLayout();
            lblName.TextColor = Resource<Color>("base-dark-gray");
            nameLayout.Children.Add(lblName);
            txtName.Keyboard = Keyboard.Text;
            txtName.Style = Resource<Style>("entryfontBold");
            txtName.TextColor = Resource<Color>("base-dark-gray");
            txtName.FontSize = 22.0;
            nameLayout.Children.Add(txtName);
            stkBankInfos.Children.Add(nameLayout);

            var taxNumberLayout = new StackLayout();
            lblTaxNumber.TextColor = Resource<Color>("base-dark-gray");
            taxNumberLayout.Children.Add(lblTaxNumber);
            txtTaxNumber.Keyboard = Keyboard.Numeric;
            txtTaxNumber.Style = Resource<Style>("entryfontBold");
            txtTaxNumber.TextColor = Resource<Color>("base-dark-gray");
            txtTaxNumber.FontSize = 22.0;
            taxNumberLayout.Children.Add(txtTaxNumber);
            stkBankInfos.Children.Add(taxNumberLayout);

            var bankCodeLayout = new StackLayout();
            lblBankCode.TextColor = Resource<Color>("base-dark-gray");
            bankCodeLayout.Children.Add(lblBankCode);
            pickerBankCode.HeightRequest = 46.0;
            bankCodeLayout.Children.Add(pickerBankCode);
            stkBankInfos.Children.Add(bankCodeLayout);

            var accountTypeLayout = new StackLayout();
            lblAccountType.TextColor = Resource<Color>("base-dark-gray");
            accountTypeLayout.Children.Add(lblAccountType);
            pickerAccountType.HeightRequest = 46.0;
            accountTypeLayout.Children.Add(pickerAccountType);
            stkBankInfos.Children.Add(accountTypeLayout);

            var bankBranchLayout = new StackLayout();
            lblBankBranch.TextColor = Resource<Color>("base-dark-gray");
            bankBranchLayout.Children.Add(lblBankBranch);
            txtBankBranch.Keyboard = Keyboard.Numeric;
            txtBankBranch.Style = Resource<Style>("entryfontBold");
            txtBankBranch.TextColor = Resource<Color>("base-dark-gray");
            txtBankBranch.FontSize = 22.0;
            bankBranchLayout.Children.Add(txtBankBranch);
            stkBankInfos.Children.Add(bankBranchLayout);

            var bankAccountLayout = new StackLayout();
            lblBankAccount.TextColor = Resource<Color>("base-dark-gray");
            bankAccountLayout.Children.Add(lblBankAccount);
            var bankAccountRow = new StackLayout();
            bankAccountRow.Orientation = StackOrientation.Horizontal;
            txtBankAccount.Keyboard = Keyboard.Numeric;
            txtBankAccount.WidthRequest = 130.0;
            txtBankAccount.Style = Resource<Style>("entryfontBold");
            txtBankAccount.TextColor = Resource<Color>("base-dark-gray");
            txtBankAccount.FontSize = 22.0;
            bankAccountRow.Children.Add(txtBankAccount);
            var digitSeparator = new Label();
            digitSeparator.Text = "-";
            bankAccountRow.Children.Add(digitSeparator);
            txtBankAccountDigit.Keyboard = Keyboard.Numeric;
            txtBankAccountDigit.WidthRequest = 50.0;
            txtBankAccountDigit.Style = Resource<Style>("entryfontBold");
            txtBankAccountDigit.TextColor = Resource<Color>("base-dark-gray");
            txtBankAccountDigit.FontSize = 22.0;
            bankAccountRow.Children.Add(txtBankAccountDigit);
            bankAccountLayout.Children.Add(bankAccountRow);
            stkBankInfos.Children.Add(bankAccountLayout);
            formLayout.Children.Add(stkBankInfos);

            scrollView.Content = formLayout;
            clippedLayout.Children.Add(scrollView);
            mainContent.Children.Add(clippedLayout);

            var buttonLayout = new StackLayout();
            buttonLayout.VerticalOptions = LayoutOptions.EndAndExpand;
            buttonLayout.Padding = new Thickness(10.0);
            btnCreate.Style = Resource<Style>("buttonStyle");
            btnCreate.IsEnabled = false;
            buttonLayout.Children.Add(btnCreate);
            mainContent.Children.Add(buttonLayout);
            rootLayout.Children.Add(mainContent);

            absLoading.IsVisible = false;
            absLoading.Padding = new Thickness(12.0);
            AbsoluteLayout.SetLayoutFlags(absLoading, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(absLoading, new Rectangle(0.5, 0.5, -1.0, -1.0));
            var activityIndicator = new ActivityIndicator();
            activityIndicator.IsRunning = true;
            activityIndicator.Color = Resource<Color>("primary-color");
            absLoading.Children.Add(activityIndicator);
            lblLoading.HorizontalOptions = LayoutOptions.Center;
            lblLoading.TextColor = Resource<Color>("primary-color");
            absLoading.Children.Add(lblLoading);
            rootLayout.Children.Add(absLoading);

            overlayMask.Style = Resource<Style>("overlayMaskStyle");
            overlayMask.IsVisible = false;
            AbsoluteLayout.SetLayoutFlags(overlayMask, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(overlayMask, new Rectangle(0.0, 0.0, 1.0, 1.0));
            rootLayout.Children.Add(overlayMask);

            Content = rootLayout;
        }
    }
}
