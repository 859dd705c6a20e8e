/*
 * Builds the bills-to-receive page in code. An AbsoluteLayout stacks three layers: the full-size
 * list with its hidden empty-state labels and totals bar, a centred loading indicator, and the
 * fast-filter frame, which is added last and so is drawn on top. The fields hold the controls so
 * the rest of the partial class can reach them.
 */
using PRIBETRO.App.Code;
using Xamarin.Forms;

namespace PRIBETRO.App.Views.BillsToReceive
{
    public partial class BillsToReceiveList : BaseContentPage, IMainNavigation
    {
        StackLayout EmptyContent;
        StackLayout stkAuthorizations;
        StackLayout actLoading;
        Frame stkFastFilter;
        ListView listBillsToReceiveList;
        ListView lstFastFilter;
        Image imgCloseFastFilter;
        Label lblFiltersNotFound;
        Label lblFilterTitle;
        Label lblFilterInicialDate;
        Label lblFilterFinalDate;
        Label lblFilterInfosOption;
        Label lblFilterStatus;
        Label lblFilterPayer;
        Label lblTotalReceive;
        Label lblGetCurrencyBalance;
        Label lblLoading;

        private void InitializeComponent()
        {
            NavigationPage.SetBackButtonTitle(this, "Voltar");
            BackgroundColor = Color.White;

            var toolbarEspecificSearch = new ToolbarItem { Icon = "EspecificFilter.png" };
            toolbarEspecificSearch.Activated += ToolbarEspecificSearch_Clicked;
            ToolbarItems.Add(toolbarEspecificSearch);

            var toolbarSearch = new ToolbarItem { Icon = "filter.png" };
            toolbarSearch.Activated += OnFilter_Clicked;
            ToolbarItems.Add(toolbarSearch);

            lblFiltersNotFound = CreateFilterLabel();
            lblFiltersNotFound.VerticalTextAlignment = TextAlignment.Center;
            lblFilterTitle = CreateFilterLabel();
            lblFilterInicialDate = CreateFilterLabel();
            lblFilterFinalDate = CreateFilterLabel();
            lblFilterInfosOption = CreateFilterLabel();
            lblFilterStatus = CreateFilterLabel();
            lblFilterPayer = CreateFilterLabel();

            EmptyContent = new StackLayout
            {
                Spacing = 20,
                IsVisible = false,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    new Image
                    {
                        Source = "warningIconInverted.png",
                        WidthRequest = 100,
                        HeightRequest = 100
                    },
                    new StackLayout
                    {
                        Spacing = 0,
                        HorizontalOptions = LayoutOptions.Center,
                        Children =
                        {
                            lblFiltersNotFound,
                            lblFilterTitle,
                            lblFilterInicialDate,
                            lblFilterFinalDate,
                            lblFilterInfosOption,
                            lblFilterStatus,
                            lblFilterPayer
                        }
                    }
                }
            };

            listBillsToReceiveList = new ListView
            {
                SeparatorColor = GetResource<Color>("base-dark-gray"),
                BackgroundColor = Color.Transparent,
                RowHeight = new OnPlatform<int> { iOS = 75, Android = 80 },
                ItemTemplate = (DataTemplate)LoadDataTemplate()
            };
            listBillsToReceiveList.ItemTapped += OnItemsListView_ItemTapped;

            lblTotalReceive = new Label
            {
                TextColor = GetResource<Color>("primary-color"),
                Style = GetResource<Style>("fontBold"),
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center
            };

            lblGetCurrencyBalance = new Label
            {
                TextColor = GetResource<Color>("primary-color"),
                Style = GetResource<Style>("fontBold"),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };

            stkAuthorizations = new StackLayout
            {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new StackLayout
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Spacing = 0,
                        Children =
                        {
                            EmptyContent,
                            listBillsToReceiveList,
                            new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                BackgroundColor = GetResource<Color>("base-light-gray"),
                                Padding = new Thickness(10, 15, 10, 15),
                                Children = { lblTotalReceive, lblGetCurrencyBalance }
                            }
                        }
                    }
                }
            };

            var mainContent = new StackLayout
            {
                Spacing = 0,
                Children = { stkAuthorizations }
            };
            AbsoluteLayout.SetLayoutFlags(mainContent, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(mainContent, new Rectangle(0, 0, 1, 1));

            lblLoading = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                TextColor = GetResource<Color>("primary-color")
            };

            actLoading = new StackLayout
            {
                Padding = new Thickness(12),
                Children =
                {
                    new ActivityIndicator
                    {
                        IsRunning = true,
                        Color = GetResource<Color>("primary-color")
                    },
                    lblLoading
                }
            };
            AbsoluteLayout.SetLayoutFlags(actLoading, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(actLoading, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            imgCloseFastFilter = new Image
            {
                Source = "remove.png",
                WidthRequest = 30,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.End
            };

            lstFastFilter = new ListView
            {
                SeparatorColor = GetResource<Color>("base-dark-gray"),
                ItemTemplate = CreateGroupHeaderTemplate()
            };
            lstFastFilter.ItemTapped += ItemsListView_OnItemTapped;

            stkFastFilter = new Frame
            {
                CornerRadius = 5,
                Padding = new Thickness(5),
                BackgroundColor = GetResource<Color>("base-dark-gray"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HasShadow = false,
                Content = new StackLayout
                {
                    Spacing = 0,
                    Children =
                    {
                        new StackLayout
                        {
                            Padding = new Thickness(0, 5),
                            Orientation = StackOrientation.Horizontal,
                            Children =
                            {
                                new Label
                                {
                                    Text = "Filtros rápidos",
                                    TextColor = GetResource<Color>("white"),
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    VerticalTextAlignment = TextAlignment.Center,
                                    HorizontalOptions = LayoutOptions.CenterAndExpand
                                },
                                imgCloseFastFilter
                            }
                        },
                        new StackLayout
                        {
                            Padding = new Thickness(10, 0),
                            BackgroundColor = GetResource<Color>("white"),
                            Children = { lstFastFilter }
                        }
                    }
                }
            };
            AbsoluteLayout.SetLayoutFlags(stkFastFilter, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(stkFastFilter, new OnPlatform<Rectangle>
            {
                iOS = new Rectangle(0.5, 0.5, 300, 270),
                Android = new Rectangle(0.5, 0.5, 300, 270)
            });

            Content = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { mainContent, actLoading, stkFastFilter }
            };
        }

        private static Label CreateFilterLabel()
        {
            return new Label
            {
                TextColor = GetResource<Color>("primary-color"),
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Italic,
                FontSize = 14
            };
        }

        private static T GetResource<T>(string key)
        {
            // Throws if the key is missing from the application resources or its value is not a T,
            // so Application.Current must be set up before the page is built.
            return (T)Application.Current.Resources[key];
        }
    }
}
