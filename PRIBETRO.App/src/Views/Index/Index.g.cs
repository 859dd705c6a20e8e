using System;
using System.Collections.Generic;
using PRIBETRO.App.Code;
using Xamarin.Forms;

namespace PRIBETRO.App.Views.Index
{
    public partial class Index : BaseContentPage, PRIBETRO.App.Code.IMainNavigation
    {
        private StackLayout MainContent, stkCurrentBalance, ActualDateBar, stkBillsToReceive, stkBillsToPay, absLoading;
        private Frame btnExtract;
        private BoxView overlayMask;
        private Image imgArrowRight, imgBillsToReceive, imgArrowRightBlue01, imgArrowRightBlue02, imgBillsToPay;
        private Label lblBalanceDescription, lblCurrentBlancePlaceholder, lblCurrentBalance, lblCurrentDay, lblPersonGroup,
            lblCurrentPersonGroup, lblCurrentTaxNumberPersonGroup, lblBillsToReceive, lblQuantity_1,
            lblQuantityNotAuthorizedBillsToReceive, lblValue_2, lblValueNotAuthorizedBillsToReceive, lblBillsToPay, lblQuantity,
            lblQuantityNotAuthorizedBillsToPay, lblValue_1, lblValueNotAuthorizedBillsToPay, lblLoading;

        private void InitializeComponent()
        {
            Func<string, object> staticResource = key =>
            {
                object value;
                if (Resources != null && Resources.TryGetValue(key, out value))
                    return value;
                return Application.Current.Resources[key];
            };

            NavigationPage.SetBackButtonTitle(this, "Voltar");
            BackgroundColor = Color.White;
            Title = "Início";

            var root = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var contentHost = new StackLayout();
            AbsoluteLayout.SetLayoutFlags(contentHost, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(contentHost, new Rectangle(0, 0, 1, 1));

            MainContent = new StackLayout { Spacing = 0 };

            // Current balance
            stkCurrentBalance = new StackLayout
            {
                BackgroundColor = (Color)staticResource("primary-color"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10),
                Spacing = 0
            };

            var balanceGrid = new Grid { RowSpacing = 1 };
            balanceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            balanceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            balanceGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            balanceGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            lblBalanceDescription = new Label
            {
                TextColor = Color.White,
                FontSize = 16
            };
            Grid.SetRow(lblBalanceDescription, 0);
            Grid.SetColumn(lblBalanceDescription, 0);
            balanceGrid.Children.Add(lblBalanceDescription);

            btnExtract = new Frame
            {
                HeightRequest = 20,
                Padding = new Thickness(8, 2),
                CornerRadius = 8,
                HasShadow = false,
                Content = new Label
                {
                    FontSize = 14,
                    Text = "Extrato"
                }
            };
            btnExtract.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => btnExtract_Tapped()) });
            Grid.SetRow(btnExtract, 0);
            Grid.SetColumn(btnExtract, 1);
            balanceGrid.Children.Add(btnExtract);

            lblCurrentBlancePlaceholder = new Label
            {
                TextColor = Color.White,
                FontSize = 38,
                Style = (Style)staticResource("fontBold")
            };
            Grid.SetRow(lblCurrentBlancePlaceholder, 1);
            Grid.SetColumn(lblCurrentBlancePlaceholder, 0);
            balanceGrid.Children.Add(lblCurrentBlancePlaceholder);

            lblCurrentBalance = new Label
            {
                TextColor = Color.White,
                FontSize = 38,
                Style = (Style)staticResource("fontBold")
            };
            Grid.SetRow(lblCurrentBalance, 1);
            Grid.SetColumn(lblCurrentBalance, 0);
            balanceGrid.Children.Add(lblCurrentBalance);

            imgArrowRight = new Image
            {
                IsVisible = false,
                WidthRequest = 8
            };
            Grid.SetRow(imgArrowRight, 1);
            Grid.SetColumn(imgArrowRight, 1);
            balanceGrid.Children.Add(imgArrowRight);

            stkCurrentBalance.Children.Add(balanceGrid);
            MainContent.Children.Add(stkCurrentBalance);

            // Current date
            ActualDateBar = new StackLayout
            {
                Padding = new Thickness(10),
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center
            };

            lblCurrentDay = new Label
            {
                FontSize = 10,
                TextColor = (Color)staticResource("black"),
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            ActualDateBar.Children.Add(lblCurrentDay);
            MainContent.Children.Add(ActualDateBar);

            var cardsContainer = new StackLayout
            {
                Spacing = 15,
                Padding = new Thickness(10),
                Margin = new Thickness(0, 2, 0, 0)
            };

            // Person group
            var personGroupFrame = new Frame
            {
                CornerRadius = 15,
                HasShadow = false,
                BackgroundColor = (Color)staticResource("base-light-gray"),
                Padding = new Thickness(0)
            };

            var personGroupGrid = new Grid { Padding = new Thickness(20, 10) };
            personGroupGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            personGroupGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            personGroupGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            personGroupGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var personGroupLabelStack = new StackLayout();
            Grid.SetRow(personGroupLabelStack, 0);
            Grid.SetColumn(personGroupLabelStack, 0);

            lblPersonGroup = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                Style = (Style)staticResource("fontBold"),
                TextColor = (Color)staticResource("primary-color"),
                FontSize = 12
            };
            personGroupLabelStack.Children.Add(lblPersonGroup);
            personGroupGrid.Children.Add(personGroupLabelStack);

            var currentPersonGroupStack = new StackLayout();
            Grid.SetRow(currentPersonGroupStack, 0);
            Grid.SetColumn(currentPersonGroupStack, 1);

            lblCurrentPersonGroup = new Label
            {
                Style = (Style)staticResource("fontBold"),
                TextColor = (Color)staticResource("primary-color"),
                LineBreakMode = LineBreakMode.TailTruncation,
                FontSize = 13,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            currentPersonGroupStack.Children.Add(lblCurrentPersonGroup);
            personGroupGrid.Children.Add(currentPersonGroupStack);

            var taxNumberStack = new StackLayout();
            Grid.SetRow(taxNumberStack, 1);
            Grid.SetColumn(taxNumberStack, 1);

            lblCurrentTaxNumberPersonGroup = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                LineBreakMode = LineBreakMode.TailTruncation,
                FontSize = 14
            };
            taxNumberStack.Children.Add(lblCurrentTaxNumberPersonGroup);
            personGroupGrid.Children.Add(taxNumberStack);

            personGroupFrame.Content = personGroupGrid;
            cardsContainer.Children.Add(personGroupFrame);

            // Bills to receive
            var billsToReceiveFrame = new Frame
            {
                CornerRadius = 15,
                HasShadow = false,
                BackgroundColor = (Color)staticResource("base-light-gray"),
                Padding = new Thickness(0)
            };

            stkBillsToReceive = new StackLayout { Padding = new Thickness(20, 20, 0, 20) };

            var billsToReceiveGrid = new Grid { RowSpacing = 1 };
            billsToReceiveGrid.ColumnDefinitions.Add(new ColumnDefinition());
            billsToReceiveGrid.ColumnDefinitions.Add(new ColumnDefinition());
            billsToReceiveGrid.ColumnDefinitions.Add(new ColumnDefinition());
            billsToReceiveGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var billsToReceiveHeader = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetRow(billsToReceiveHeader, 0);
            Grid.SetColumnSpan(billsToReceiveHeader, 3);

            imgBillsToReceive = new Image
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            billsToReceiveHeader.Children.Add(imgBillsToReceive);

            lblBillsToReceive = new Label
            {
                Style = (Style)staticResource("fontBold"),
                FontSize = 16,
                VerticalTextAlignment = TextAlignment.Center
            };
            billsToReceiveHeader.Children.Add(lblBillsToReceive);
            billsToReceiveGrid.Children.Add(billsToReceiveHeader);

            lblQuantity_1 = new Label
            {
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(lblQuantity_1, 1);
            Grid.SetColumn(lblQuantity_1, 0);
            billsToReceiveGrid.Children.Add(lblQuantity_1);

            lblQuantityNotAuthorizedBillsToReceive = new Label
            {
                TextColor = (Color)staticResource("primary-color"),
                FontSize = 22,
                Style = (Style)staticResource("fontBold"),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(lblQuantityNotAuthorizedBillsToReceive, 1);
            Grid.SetColumn(lblQuantityNotAuthorizedBillsToReceive, 1);
            Grid.SetColumnSpan(lblQuantityNotAuthorizedBillsToReceive, 2);
            billsToReceiveGrid.Children.Add(lblQuantityNotAuthorizedBillsToReceive);

            lblValue_2 = new Label
            {
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(lblValue_2, 2);
            Grid.SetColumn(lblValue_2, 0);
            billsToReceiveGrid.Children.Add(lblValue_2);

            lblValueNotAuthorizedBillsToReceive = new Label
            {
                TextColor = (Color)staticResource("primary-color"),
                FontSize = 22,
                Style = (Style)staticResource("fontBold"),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(lblValueNotAuthorizedBillsToReceive, 2);
            Grid.SetColumn(lblValueNotAuthorizedBillsToReceive, 1);
            Grid.SetColumnSpan(lblValueNotAuthorizedBillsToReceive, 2);
            billsToReceiveGrid.Children.Add(lblValueNotAuthorizedBillsToReceive);

            imgArrowRightBlue02 = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 30
            };
            Grid.SetRowSpan(imgArrowRightBlue02, 3);
            Grid.SetColumn(imgArrowRightBlue02, 3);
            billsToReceiveGrid.Children.Add(imgArrowRightBlue02);

            stkBillsToReceive.Children.Add(billsToReceiveGrid);
            billsToReceiveFrame.Content = stkBillsToReceive;
            cardsContainer.Children.Add(billsToReceiveFrame);

            // Bills to pay
            var billsToPayFrame = new Frame
            {
                CornerRadius = 15,
                HasShadow = false,
                BackgroundColor = (Color)staticResource("base-light-gray"),
                Padding = new Thickness(0)
            };

            stkBillsToPay = new StackLayout { Padding = new Thickness(20, 20, 0, 20) };

            var billsToPayGrid = new Grid { RowSpacing = 1 };
            billsToPayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            billsToPayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            billsToPayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            billsToPayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var billsToPayHeader = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetRow(billsToPayHeader, 0);
            Grid.SetColumnSpan(billsToPayHeader, 3);

            imgBillsToPay = new Image
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            billsToPayHeader.Children.Add(imgBillsToPay);

            lblBillsToPay = new Label
            {
                Style = (Style)staticResource("fontBold"),
                FontSize = 16,
                VerticalTextAlignment = TextAlignment.Center
            };
            billsToPayHeader.Children.Add(lblBillsToPay);
            billsToPayGrid.Children.Add(billsToPayHeader);

            lblQuantity = new Label
            {
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(lblQuantity, 1);
            Grid.SetColumn(lblQuantity, 0);
            billsToPayGrid.Children.Add(lblQuantity);

            lblQuantityNotAuthorizedBillsToPay = new Label
            {
                TextColor = (Color)staticResource("primary-color"),
                FontSize = 22,
                Style = (Style)staticResource("fontBold"),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(lblQuantityNotAuthorizedBillsToPay, 1);
            Grid.SetColumn(lblQuantityNotAuthorizedBillsToPay, 1);
            Grid.SetColumnSpan(lblQuantityNotAuthorizedBillsToPay, 2);
            billsToPayGrid.Children.Add(lblQuantityNotAuthorizedBillsToPay);

            lblValue_1 = new Label
            {
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(lblValue_1, 2);
            Grid.SetColumn(lblValue_1, 0);
            billsToPayGrid.Children.Add(lblValue_1);

            lblValueNotAuthorizedBillsToPay = new Label
            {
                TextColor = (Color)staticResource("primary-color"),
                FontSize = 22,
                Style = (Style)staticResource("fontBold"),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(lblValueNotAuthorizedBillsToPay, 2);
            Grid.SetColumn(lblValueNotAuthorizedBillsToPay, 1);
            Grid.SetColumnSpan(lblValueNotAuthorizedBillsToPay, 2);
            billsToPayGrid.Children.Add(lblValueNotAuthorizedBillsToPay);

            imgArrowRightBlue01 = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 30
            };
            Grid.SetRowSpan(imgArrowRightBlue01, 3);
            Grid.SetColumn(imgArrowRightBlue01, 3);
            billsToPayGrid.Children.Add(imgArrowRightBlue01);

            stkBillsToPay.Children.Add(billsToPayGrid);
            billsToPayFrame.Content = stkBillsToPay;
            cardsContainer.Children.Add(billsToPayFrame);

            MainContent.Children.Add(cardsContainer);
            contentHost.Children.Add(MainContent);
            root.Children.Add(contentHost);

            // Loading indicator
            absLoading = new StackLayout
            {
                IsVisible = false,
                Padding = new Thickness(12)
            };
            AbsoluteLayout.SetLayoutFlags(absLoading, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(absLoading, new Rectangle(0.5, 0.5, -1, -1));

            absLoading.Children.Add(new ActivityIndicator
            {
                IsRunning = true,
                Color = (Color)staticResource("primary-color")
            });

            lblLoading = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                TextColor = (Color)staticResource("primary-color")
            };
            absLoading.Children.Add(lblLoading);
            root.Children.Add(absLoading);

            overlayMask = new BoxView
            {
                Style = (Style)staticResource("overlayMaskStyle"),
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutFlags(overlayMask, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(overlayMask, new Rectangle(0, 0, 1, 1));
            root.Children.Add(overlayMask);

            Xamarin.Forms.Internals.INameScope nameScope = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            var namedElements = new Dictionary<string, Element>
            {
                { "MainContent", MainContent },
                { "stkCurrentBalance", stkCurrentBalance },
                { "lblBalanceDescription", lblBalanceDescription },
                { "btnExtract", btnExtract },
                { "lblCurrentBlancePlaceholder", lblCurrentBlancePlaceholder },
                { "lblCurrentBalance", lblCurrentBalance },
                { "imgArrowRight", imgArrowRight },
                { "ActualDateBar", ActualDateBar },
                { "lblCurrentDay", lblCurrentDay },
                { "lblPersonGroup", lblPersonGroup },
                { "lblCurrentPersonGroup", lblCurrentPersonGroup },
                { "lblCurrentTaxNumberPersonGroup", lblCurrentTaxNumberPersonGroup },
                { "stkBillsToReceive", stkBillsToReceive },
                { "imgBillsToReceive", imgBillsToReceive },
                { "lblBillsToReceive", lblBillsToReceive },
                { "lblQuantity_1", lblQuantity_1 },
                { "lblQuantityNotAuthorizedBillsToReceive", lblQuantityNotAuthorizedBillsToReceive },
                { "lblValue_2", lblValue_2 },
                { "lblValueNotAuthorizedBillsToReceive", lblValueNotAuthorizedBillsToReceive },
                { "imgArrowRightBlue02", imgArrowRightBlue02 },
                { "stkBillsToPay", stkBillsToPay },
                { "imgBillsToPay", imgBillsToPay },
                { "lblBillsToPay", lblBillsToPay },
                { "lblQuantity", lblQuantity },
                { "lblQuantityNotAuthorizedBillsToPay", lblQuantityNotAuthorizedBillsToPay },
                { "lblValue_1", lblValue_1 },
                { "lblValueNotAuthorizedBillsToPay", lblValueNotAuthorizedBillsToPay },
                { "imgArrowRightBlue01", imgArrowRightBlue01 },
                { "absLoading", absLoading },
                { "lblLoading", lblLoading },
                { "overlayMask", overlayMask }
            };
            foreach (var named in namedElements)
            {
                nameScope.RegisterName(named.Key, named.Value);
                if (named.Value.StyleId == null)
                    named.Value.StyleId = named.Key;
            }

            Content = root;
        }
    }
}
