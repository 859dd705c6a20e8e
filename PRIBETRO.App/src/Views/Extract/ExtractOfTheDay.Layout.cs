/*
 * Builds the page's view tree in code: a full-size absolute layout holds a vertical stack (initial
 * balance bar, hidden empty-state panel, list, final balance bar), then a centered hidden loading
 * panel, then a hidden full-screen overlay. Later children draw above earlier ones, so the overlay
 * covers everything. Helper factories and a two-level resource lookup style the labels alike.
 */
using Xamarin.Forms;

namespace PRIBETRO.App.Views.Extract
{
    public partial class ExtractOfTheDay : BaseContentPage, PRIBETRO.App.Code.IMainNavigation
    {
        ToolbarItem lblFilter;
        StackLayout mainContent;
        StackLayout stkInicialBalance;
        StackLayout stkFinalBalance;
        StackLayout contentEmpty;
        StackLayout absLoading;
        ListView listExtract;
        Image imgContentEmpty;
        BoxView overlayMask;
        Label lblIinicialBalance;
        Label lblGetCurrencyInicialBalance;
        Label lblContentEmpty;
        Label lblFilterTitle;
        Label lblFilterInicialDate;
        Label lblFilterFinalDate;
        Label lblFilterInfosOption;
        Label lblBalance;
        Label lblGetCurrencyBalance;
        Label activeIndicator;

        /// <summary>
        /// Every field is assigned here, so none can be used before this runs; the loading panel's
        /// -1 width and height let it size to its content.
        /// </summary>
        private void InitializeComponent()
        {
            this.BackgroundColor = Color.White;

            lblFilter = new ToolbarItem();
            lblFilter.Icon = "filter.png";
            lblFilter.Activated += EventFilter;
            ToolbarItems.Add(lblFilter);

            AbsoluteLayout rootLayout = new AbsoluteLayout();
            rootLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            rootLayout.VerticalOptions = LayoutOptions.FillAndExpand;

            mainContent = new StackLayout();
            AbsoluteLayout.SetLayoutFlags(mainContent, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(mainContent, new Rectangle(0, 0, 1, 1));
            mainContent.Spacing = 0;

            stkInicialBalance = new StackLayout();
            stkInicialBalance.Orientation = StackOrientation.Horizontal;
            stkInicialBalance.BackgroundColor = GetStaticResource<Color>("base-light-gray");
            stkInicialBalance.Padding = new Thickness(10, 15, 10, 15);

            lblIinicialBalance = CreateBalanceLabel(LayoutOptions.Start);
            stkInicialBalance.Children.Add(lblIinicialBalance);

            lblGetCurrencyInicialBalance = CreateBalanceLabel(LayoutOptions.EndAndExpand);
            stkInicialBalance.Children.Add(lblGetCurrencyInicialBalance);

            mainContent.Children.Add(stkInicialBalance);

            contentEmpty = new StackLayout();
            contentEmpty.Spacing = 20;
            contentEmpty.IsVisible = false;
            contentEmpty.VerticalOptions = LayoutOptions.CenterAndExpand;

            imgContentEmpty = new Image();
            imgContentEmpty.HorizontalOptions = LayoutOptions.Center;
            imgContentEmpty.VerticalOptions = LayoutOptions.Center;
            contentEmpty.Children.Add(imgContentEmpty);

            StackLayout stkFilterInfos = new StackLayout();
            stkFilterInfos.Spacing = 0;
            stkFilterInfos.HorizontalOptions = LayoutOptions.Center;

            lblContentEmpty = CreateFilterLabel();
            stkFilterInfos.Children.Add(lblContentEmpty);

            lblFilterTitle = CreateFilterLabel();
            stkFilterInfos.Children.Add(lblFilterTitle);

            lblFilterInicialDate = CreateFilterLabel();
            stkFilterInfos.Children.Add(lblFilterInicialDate);

            lblFilterFinalDate = CreateFilterLabel();
            stkFilterInfos.Children.Add(lblFilterFinalDate);

            lblFilterInfosOption = CreateFilterLabel();
            stkFilterInfos.Children.Add(lblFilterInfosOption);

            contentEmpty.Children.Add(stkFilterInfos);
            mainContent.Children.Add(contentEmpty);

            listExtract = new ListView();
            listExtract.ItemTapped += listExtract_ItemTapped;
            listExtract.SeparatorColor = GetStaticResource<Color>("base-dark-gray");
            listExtract.HasUnevenRows = true;
            listExtract.ItemTemplate = new DataTemplate(LoadDataTemplate);
            mainContent.Children.Add(listExtract);

            stkFinalBalance = new StackLayout();
            stkFinalBalance.Orientation = StackOrientation.Horizontal;
            stkFinalBalance.BackgroundColor = GetStaticResource<Color>("base-light-gray");
            stkFinalBalance.Padding = new Thickness(10, 15, 10, 15);

            lblBalance = CreateBalanceLabel(LayoutOptions.Start);
            stkFinalBalance.Children.Add(lblBalance);

            lblGetCurrencyBalance = CreateBalanceLabel(LayoutOptions.EndAndExpand);
            stkFinalBalance.Children.Add(lblGetCurrencyBalance);

            mainContent.Children.Add(stkFinalBalance);
            rootLayout.Children.Add(mainContent);

            absLoading = new StackLayout();
            absLoading.IsVisible = false;
            absLoading.Padding = new Thickness(12);
            AbsoluteLayout.SetLayoutFlags(absLoading, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(absLoading, new Rectangle(0.5, 0.5, -1, -1));

            ActivityIndicator loadingIndicator = new ActivityIndicator();
            loadingIndicator.IsRunning = true;
            loadingIndicator.Color = GetStaticResource<Color>("primary-color");
            absLoading.Children.Add(loadingIndicator);

            activeIndicator = new Label();
            activeIndicator.HorizontalOptions = LayoutOptions.Center;
            activeIndicator.TextColor = GetStaticResource<Color>("primary-color");
            absLoading.Children.Add(activeIndicator);

            rootLayout.Children.Add(absLoading);

            overlayMask = new BoxView();
            overlayMask.Style = GetStaticResource<Style>("overlayMaskStyle");
            overlayMask.IsVisible = false;
            AbsoluteLayout.SetLayoutFlags(overlayMask, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(overlayMask, new Rectangle(0, 0, 1, 1));
            rootLayout.Children.Add(overlayMask);

            this.Content = rootLayout;
        }

        private Label CreateBalanceLabel(LayoutOptions horizontalOptions)
        {
            Label label = new Label();
            label.TextColor = GetStaticResource<Color>("primary-color");
            label.Style = GetStaticResource<Style>("fontBold");
            label.HorizontalOptions = horizontalOptions;
            label.VerticalTextAlignment = TextAlignment.Center;
            return label;
        }

        private Label CreateFilterLabel()
        {
            Label label = new Label();
            label.TextColor = GetStaticResource<Color>("primary-color");
            label.HorizontalTextAlignment = TextAlignment.Center;
            label.FontAttributes = FontAttributes.Italic;
            label.FontSize = 14;
            return label;
        }

        /// <summary>
        /// Page resources win over application resources with the same key; a stored value of
        /// another type makes the cast throw.
        /// </summary>
        private T GetStaticResource<T>(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return (T)value;

            return (T)Application.Current.Resources[key];
        }
    }
}
