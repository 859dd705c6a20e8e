/*
 * Builds the card-holder data form entirely in code and fills it in two steps: InitializeComponent
 * creates the page resources and every control, then Initialize sets the texts and the picker
 * sources. The visible layout is a header strip, a scrolling list of fields and a button at the
 * bottom. A loading indicator and a full-page mask are stacked above them in the same
 * AbsoluteLayout, both hidden. Each entry, both pickers and the date picker report completion to
 * Value_Completed, which moves the focus along one fixed order. Style and size lookups go through
 * GetStaticResource, which checks the page dictionary first and then the application one.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PRIBETRO.App.Models;
using PRIBETRO.App.Helpers;
using PRIBETRO.App.Views.Shared;

namespace PRIBETRO.App.Views.Money.Card
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardForm : ContentPage
    {
        /// <summary>
        /// These fields are assigned only in InitializeComponent, not by XAML, so they stay null
        /// until it has run.
        /// </summary>
        StackLayout MainContent, pageSubtitle, absLoading;
        Label lblpageSubtitle, lblInfosCard, lblBarcode, lblFullName, lblMotherName, lblHolderTaxNumber, lblIdentityDocument,
            lblNationality, lblMail, lblPhone, lblGender, lblMaritalStatus, lblBirthDate, lblLoading;
        Entry txtBarcode, txtFullName, txtMotherName, txtHolderTaxNumber, txtIdentityDocument, txtNationality, txtMail, txtPhone;
        BindablePicker pickerGender, pickerMaritalStatus;
        CustomDatePicker dtBirthDate;
        BtnWithBorderRadius btnBindUnnamedCard;
        BoxView overlayMask;

        public CardForm()
        {
            // Must come first, because Initialize writes to labels, pickers and the button that
            // only exist after this call.
            InitializeComponent();
            Initialize();
        }

        /// <summary>
        /// Opened from the card verification with the card, CPF and phone already typed there.
        /// </summary>
        public CardForm(string identifierCard, string cpf, string cellphone) : this()
        {
            // The chained this() has already built the entries. Setting Text raises TextChanged
            // when the value differs from the current one, so the CPF and phone values pass
            // through the same handlers as typed input.
            txtBarcode.Text = identifierCard;
            txtHolderTaxNumber.Text = cpf;
            txtPhone.Text = cellphone;
        }

        private void Initialize()
        {
            Title = PRIBETRO.App.Resources.AppMsg.APP0815;
            lblpageSubtitle.Text = "Informe os dados do titular do cartão.";
            lblInfosCard.Text = "Dados do titular";
            lblBarcode.Text = PRIBETRO.App.Resources.AppMsg.APP0757;
            lblFullName.Text = "Nome completo";
            lblMotherName.Text = "Nome da mãe";
            lblHolderTaxNumber.Text = PRIBETRO.App.Resources.AppMsg.APP0758;
            lblIdentityDocument.Text = "Documento de identidade";
            lblNationality.Text = "Nacionalidade";
            lblMail.Text = "E-mail";
            lblPhone.Text = PRIBETRO.App.Resources.AppMsg.App_ViewHelpPhoneLabel;
            lblGender.Text = "Sexo";
            lblMaritalStatus.Text = "Estado civil";
            lblBirthDate.Text = "Data de nascimento";
            lblLoading.Text = PRIBETRO.App.Resources.AppMsg.APP0026;
            btnBindUnnamedCard.Text = PRIBETRO.App.Resources.AppMsg.APP0721;

            // The pickers show the texts and give back the enum values.
            pickerGender.Source = Code.GenderTypeClass.GetGenderType().ToDictionary(g => g.Value, g => g.Key);
            // ToDictionary throws if two entries share the same display text, because that text
            // becomes the dictionary key.
            pickerMaritalStatus.Source = Code.MaritalStatusTypeClass.GetMaritalStatus().ToDictionary(g => g.Value, g => g.Key);
        }

        private void TxtHolderTaxNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            Code.Utils.EntryOnlyNumbers(ref sender, e);
        }

        private void txtPhone_TextChanged(object sender, TextChangedEventArgs e)
        {
            Code.Utils.EntryOnlyNumbers(ref sender, e);
        }

        /// <summary>
        /// A finished field moves the focus on to the next one.
        /// </summary>
        private void Value_Completed(object sender, EventArgs e)
        {
            var fields = new View[] { txtBarcode, txtFullName, txtMotherName, txtHolderTaxNumber, txtIdentityDocument, txtNationality, txtMail, txtPhone, pickerGender, pickerMaritalStatus, dtBirthDate };
            // IndexOf returns -1 for a sender not in the array, so next becomes 0 and the check
            // skips it. Example: txtPhone is at index 7, so next is 8 and focus moves to
            // pickerGender. dtBirthDate gives 11, which equals Length, so focus stays.
            var next = Array.IndexOf(fields, sender) + 1;
            if (next > 0 && next < fields.Length)
                fields[next].Focus();
        }

        /// <summary>
        /// Resources must be filled before any GetStaticResource call below, or page-level keys
        /// such as EntryHeightRequest fall back to the application dictionary.
        /// </summary>
        private void InitializeComponent()
        {
            var fontFamilyName = new OnPlatform<string>();
            fontFamilyName.iOS = "Quicksand-Bold";
            fontFamilyName.Android = "Fonts/Quicksand-Bold.ttf#Quicksand-Bold";

            Resources = new ResourceDictionary();
            Resources.Add("FontFamilyName", fontFamilyName);
            Resources.Add("lblTitleStyle", 14d);
            Resources.Add("EntryHeightRequest", 45d);
            Resources.Add("lblValueStyle", 22d);
            Resources.Add("lblMainValueStyle", 34d);

            BackgroundColor = Color.White;

            var rootLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            MainContent = new StackLayout();
            AbsoluteLayout.SetLayoutFlags(MainContent, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(MainContent, new Rectangle(0, 0, 1, 1));

            pageSubtitle = new StackLayout
            {
                Padding = new Thickness(10),
                BackgroundColor = (Color)GetStaticResource("warning")
            };
            lblpageSubtitle = new Label
            {
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.Center
            };
            pageSubtitle.Children.Add(lblpageSubtitle);
            MainContent.Children.Add(pageSubtitle);

            var scrollContainer = new StackLayout { IsClippedToBounds = true };
            var scrollView = new ScrollView();
            var formLayout = new StackLayout
            {
                Padding = new Thickness(10, 2, 10, 10),
                Spacing = 20,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var infosLayout = new StackLayout { Spacing = 0 };
            lblInfosCard = new Label
            {
                TextColor = (Color)GetStaticResource("base-dark-gray"),
                Style = (Style)GetStaticResource("fontBold"),
                FontSize = (double)GetStaticResource("lblTitleStyle")
            };
            infosLayout.Children.Add(lblInfosCard);
            infosLayout.Children.Add(new BoxView
            {
                HeightRequest = 4,
                BackgroundColor = (Color)GetStaticResource("base-dark-gray")
            });
            formLayout.Children.Add(infosLayout);

            lblBarcode = CreateFieldLabel();
            txtBarcode = CreateFieldEntry(Keyboard.Numeric);
            formLayout.Children.Add(new StackLayout { Children = { lblBarcode, txtBarcode } });

            lblFullName = CreateFieldLabel();
            txtFullName = CreateFieldEntry(Keyboard.Text);
            formLayout.Children.Add(new StackLayout { Children = { lblFullName, txtFullName } });

            lblMotherName = CreateFieldLabel();
            txtMotherName = CreateFieldEntry(Keyboard.Text);
            formLayout.Children.Add(new StackLayout { Children = { lblMotherName, txtMotherName } });

            lblHolderTaxNumber = CreateFieldLabel();
            txtHolderTaxNumber = CreateFieldEntry(Keyboard.Numeric);
            txtHolderTaxNumber.TextChanged += TxtHolderTaxNumber_TextChanged;
            formLayout.Children.Add(new StackLayout { Children = { lblHolderTaxNumber, txtHolderTaxNumber } });

            lblIdentityDocument = CreateFieldLabel();
            txtIdentityDocument = CreateFieldEntry(Keyboard.Numeric);
            formLayout.Children.Add(new StackLayout { Children = { lblIdentityDocument, txtIdentityDocument } });

            lblNationality = CreateFieldLabel();
            txtNationality = CreateFieldEntry(Keyboard.Text);
            formLayout.Children.Add(new StackLayout { Children = { lblNationality, txtNationality } });

            lblMail = CreateFieldLabel();
            txtMail = CreateFieldEntry(Keyboard.Text);
            formLayout.Children.Add(new StackLayout { Children = { lblMail, txtMail } });

            lblPhone = CreateFieldLabel();
            txtPhone = CreateFieldEntry(Keyboard.Numeric);
            txtPhone.TextChanged += txtPhone_TextChanged;
            formLayout.Children.Add(new StackLayout { Children = { lblPhone, txtPhone } });

            lblGender = new Label
            {
                TextColor = (Color)GetStaticResource("base-dark-gray"),
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };
            formLayout.Children.Add(new StackLayout { Children = { lblGender } });

            pickerGender = new BindablePicker { HeightRequest = 40 };
            pickerGender.SelectedIndexChanged += Value_Completed;
            formLayout.Children.Add(pickerGender);

            lblMaritalStatus = new Label
            {
                TextColor = (Color)GetStaticResource("base-dark-gray"),
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };
            formLayout.Children.Add(new StackLayout { Children = { lblMaritalStatus } });

            pickerMaritalStatus = new BindablePicker { HeightRequest = 40 };
            pickerMaritalStatus.SelectedIndexChanged += Value_Completed;
            formLayout.Children.Add(pickerMaritalStatus);

            lblBirthDate = CreateFieldLabel();
            dtBirthDate = new CustomDatePicker
            {
                Format = "dd/MM/yyyy",
                MinimumDate = new DateTime(1900, 1, 1),
                MaximumDate = new DateTime(2050, 1, 1)
            };
            dtBirthDate.DateSelected += Value_Completed;
            dtBirthDate.HeightRequest = (double)GetStaticResource("EntryHeightRequest");
            formLayout.Children.Add(new StackLayout { Children = { lblBirthDate, dtBirthDate } });

            scrollView.Content = formLayout;
            scrollContainer.Children.Add(scrollView);
            MainContent.Children.Add(scrollContainer);

            var buttonLayout = new StackLayout { Padding = new Thickness(25) };
            btnBindUnnamedCard = new BtnWithBorderRadius();
            btnBindUnnamedCard.Clicked += btnBindUnnamedCard_OnClicked;
            btnBindUnnamedCard.Style = (Style)GetStaticResource("buttonStyle");
            buttonLayout.Children.Add(btnBindUnnamedCard);
            MainContent.Children.Add(buttonLayout);

            rootLayout.Children.Add(MainContent);

            absLoading = new StackLayout
            {
                IsVisible = false,
                Padding = new Thickness(12)
            };
            AbsoluteLayout.SetLayoutFlags(absLoading, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(absLoading, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            absLoading.Children.Add(new ActivityIndicator
            {
                IsRunning = true,
                Color = (Color)GetStaticResource("primary-color")
            });
            lblLoading = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                TextColor = (Color)GetStaticResource("primary-color")
            };
            absLoading.Children.Add(lblLoading);
            rootLayout.Children.Add(absLoading);

            overlayMask = new BoxView
            {
                Style = (Style)GetStaticResource("overlayMaskStyle"),
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutFlags(overlayMask, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(overlayMask, new Rectangle(0, 0, 1, 1));
            rootLayout.Children.Add(overlayMask);

            Content = rootLayout;
        }

        private Label CreateFieldLabel()
        {
            // "base-dark-gray" is not added to the page dictionary, so it must come from the
            // application resources.
            return new Label { TextColor = (Color)GetStaticResource("base-dark-gray") };
        }

        private Entry CreateFieldEntry(Keyboard keyboard)
        {
            var entry = new Entry
            {
                Keyboard = keyboard,
                Style = (Style)GetStaticResource("entrySimpleStyle")
            };
            // Bound dynamically, so replacing "FontFamilyName" later restyles existing entries.
            entry.SetDynamicResource(Entry.FontFamilyProperty, "FontFamilyName");
            // Set after Style, so this overrides any font size the style gives.
            entry.FontSize = 22;
            // The page stores 45d as a boxed double. The unboxing cast would throw if the value
            // were stored as an int such as 45.
            entry.HeightRequest = (double)GetStaticResource("EntryHeightRequest");
            entry.Completed += Value_Completed;
            return entry;
        }

        /// <summary>
        /// Page resources win over application resources. A missing key returns null, and the casts
        /// callers apply ((Color), (double)) then throw, so every key used must exist in one
        /// dictionary.
        /// </summary>
        private object GetStaticResource(string key)
        {
            object value;
            // A page key shadows an application key with the same name.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
