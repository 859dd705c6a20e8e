/*
 * Builds the app's side menu in code: a header with the signed-in user's name and login, the
 * selected person group's name, tax number and initials badge, and a list of tappable navigation
 * entries. InitializeMenu creates the whole view tree, stores the header labels in fields and
 * replaces Content. It runs once from the constructor and again whenever a "MenuItemRemoved"
 * message arrives. SubscribeNameSetted registers the MessagingCenter handlers that fill the header
 * labels and trigger rebuilds, and FilterMessage.MenuAssigned keeps them from being registered
 * twice. Each tap handler first awaits checkExitPage, which may ask before discarding pending
 * payment items, then hides the master pane and swaps the main page through NavigationService.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using PRIBETRO.App.Views.BillsToPay;
using PRIBETRO.App.Views.BillsToReceive;
using PRIBETRO.App.Views.Client;
using PRIBETRO.App.Views.Extract;
using PRIBETRO.App.Views.Help;
using PRIBETRO.App.Views.Money;
using PRIBETRO.App.Views.OfflinePIN;
using PRIBETRO.App.Views.Payment;
using static PRIBETRO.App.Views.Payment.Finalization;
using PRIBETRO.App.Views.Transfer;
using PRIBETRO.App.Views.User;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Index
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        /// <summary>
        /// Set to true when the Payment entry is tapped. While it is true and any PaymentItems list
        /// holds entries, checkExitPage asks before leaving, and only a confirmed exit resets it to
        /// false.
        /// </summary>
        public bool IsPayment = false;

        #region Constructors and Create Screen

        //Menu Items and Buttons
        private Label lblLogin;
        /// <summary>
        /// Header labels are created anew by each InitializeMenu call. The MessagingCenter handlers
        /// read these fields when a message arrives, so they write to the labels of the latest
        /// build.
        /// </summary>
        private Label lblName;
        private Label lblTaxNumberPerson;
        private Label lblNamePerson;
        /// <summary>
        /// Holds the converter output, centered over the rounded CircleBox in row 2, column 0 of
        /// the header grid.
        /// </summary>
        private Label txtCircle;
        private BoxView divisorLine;
        //Menu itemsInMenu
        private List<View> itemsInMenu;

        //Menu colors
        Color menuPrimeryColor = (Color)Application.Current.Resources["primary-color"];
        /// <summary>
        /// Field initializers run before the constructor body, so these keys must already be in
        /// Application.Current.Resources when a MenuPage is created. A missing key makes the
        /// resource indexer throw KeyNotFoundException.
        /// </summary>
        Color menuItemIndicatorColor = (Color)Application.Current.Resources["white"];
        Color menuItemDivisorColor = (Color)Application.Current.Resources["black"];

        /// <summary>
        /// Uses the same "white" key as the item indicator bar; it paints the upper stack with the
        /// logo, slogan and header.
        /// </summary>
        Color menuBackgroundColor = (Color)Application.Current.Resources["white"];

        Color sloganColor = (Color)Application.Current.Resources["primary-color"];
        Color accountColor = (Color)Application.Current.Resources["base-dark-gray"];
        Color taxNumberColor = (Color)Application.Current.Resources["black"];

        Color detailColor = (Color)Application.Current.Resources["base-dark-gray"];

        Color circleColor = (Color)Application.Current.Resources["base-light-gray"];

        /// <summary>
        /// Applied to the two name labels; the two small upper-case labels in the header look the
        /// same style up again directly.
        /// </summary>
        Style fontBold = (Style)Application.Current.Resources["fontBold"];

        /// <summary>
        /// Initializes a new instance of the <see cref="T:PRIBETRO.App.Views.Index.MenuPage"/> class.
        /// </summary>
        public MenuPage()
        {
            // Keeps the page's content inside the iOS safe area; the setting has effect only on
            // iOS.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this.On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            // The first build gets an empty removal list, so every entry is shown, including the
            // statement and My money entries.
            var itemsInMenuToRemove = new List<Code.MenuItems>();

            InitializeMenu(itemsInMenuToRemove);
        }

        /// <summary>
        /// Builds the complete menu from scratch and assigns it to Content. The list decides which
        /// optional entries are left out, and the call ends by making sure the message handlers are
        /// registered.
        /// </summary>
        private void InitializeMenu(List<Code.MenuItems> itemsInMenuToRemove)
        {
            // Reset on every build so a rebuild does not append to the entries of the previous
            // one.
            itemsInMenu = new List<View>();

            // Three rows: name and login, a 1-unit divider row, then person group details. Four
            // columns: 40 for the avatar or initials circle, the remaining width for text, 50 for
            // a small caption and 30 for the arrow.
            var grdMenuTop = new Grid
            {
                RowSpacing = 10,
                IsClippedToBounds = false,
                RowDefinitions =
                        {
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) },
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                        },
                ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(40,GridUnitType.Absolute)},
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(50,GridUnitType.Absolute)},
                            new ColumnDefinition { Width = new GridLength(30,GridUnitType.Absolute)}
                        }
            };

            lblLogin = new Label { TextColor = menuPrimeryColor, FontSize = 14 };
            lblTaxNumberPerson = new Label { TextColor = taxNumberColor, FontSize = 14 };
            lblName = new Label { LineBreakMode = LineBreakMode.TailTruncation, TextColor = menuPrimeryColor, Style = fontBold, FontSize = 16 };
            lblNamePerson = new Label { LineBreakMode = LineBreakMode.TailTruncation, TextColor = accountColor, Style = fontBold, FontSize = 14 };
            divisorLine = new BoxView { Color = detailColor, HeightRequest = 1 };

            // A corner radius of 20 is half of the 40-unit first column the circle sits in.
            var imgCircle = new CircleBox
            {
                CornerRadius = 20,
                BackgroundColor = circleColor
            };
            // Placed in the same cell as imgCircle and added after it, so it is drawn on top of
            // the circle.
            txtCircle = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };


            var topMenu = new StackLayout { Spacing = 0 };
            topMenu.Children.Add(lblName);
            topMenu.Children.Add(lblLogin);
            var topPersonGroup = new StackLayout { Spacing = 0 };
            topPersonGroup.Children.Add(lblNamePerson);
            topPersonGroup.Children.Add(lblTaxNumberPerson);
            // ImageSource.FromResource loads the avatar by its embedded resource name, so the name
            // must match the embedded file exactly.
            grdMenuTop.Children.Add(new Image { Source = ImageSource.FromResource("PRIBETRO.App.Images.User.userAvatar.png"), Aspect = Aspect.AspectFit }, 0, 0);
            grdMenuTop.Children.Add(topMenu, 1, 0);
            grdMenuTop.Children.Add(new Label { Text = AppMsg.APP0247.ToUpper(), TextColor = menuPrimeryColor, Margin = new Thickness(0, 4), HorizontalOptions = LayoutOptions.End, FontSize = 10, Style = (Style)Application.Current.Resources["fontBold"] }, 2, 0);
            // The circle and its text share cell (0, 2); later children of a Grid are drawn above
            // earlier ones.
            grdMenuTop.Children.Add(imgCircle, 0, 2);
            grdMenuTop.Children.Add(txtCircle, 0, 2);
            grdMenuTop.Children.Add(topPersonGroup, 1, 2);

            var imgMoreInfo = new Image { Source = ImageSource.FromResource("PRIBETRO.App.Images.List.arrowRightBlue.png"), HorizontalOptions = LayoutOptions.EndAndExpand };

            // The divider spans columns 0 to 2 of the row that is fixed at 1 unit high, matching
            // its HeightRequest of 1.
            grdMenuTop.Children.Add(divisorLine, 0, 1);
            Grid.SetColumnSpan(divisorLine, 3);
            grdMenuTop.Children.Add(new Label { Text = AppMsg.APP0248.ToUpper(), TextColor = sloganColor, Margin = new Thickness(0, 4), HorizontalOptions = LayoutOptions.End, FontSize = 10, Style = (Style)Application.Current.Resources["fontBold"] }, 2, 2);
            grdMenuTop.Children.Add(imgMoreInfo, 3, 2);

            // Transparent overlay added after the row-2 views, so it sits above them and receives
            // the taps. It spans columns 0 to 2; the arrow in column 3 lies outside it.
            var itemMenuTopToClient = new BoxView();
            itemMenuTopToClient.BackgroundColor = Color.Transparent;
            grdMenuTop.Children.Add(itemMenuTopToClient, 0, 2);
            Grid.SetColumnSpan(itemMenuTopToClient, 3);

            itemMenuTopToClient.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Handle_ClientClicked()) });

            var stackMenu = new StackLayout();
            stackMenu.Padding = new Thickness(10);
            stackMenu.BackgroundColor = menuBackgroundColor;
            stackMenu.Spacing = 8;
            // The upper block (logo, slogan, header grid) becomes the first child of the main
            // stack, above the scrolling entry list.
            stackMenu.Children.Add(new Image { Source = ImageSource.FromResource("PRIBETRO.App.Images.Branding.logo.png"), Aspect = Aspect.AspectFit, Margin = new Thickness(0, 0, 15, 0) });
            stackMenu.Children.Add(new Label { TextColor = sloganColor, Text = AppMsg.APP_Slogan, FontSize = 12, HorizontalOptions = LayoutOptions.CenterAndExpand, HorizontalTextAlignment = TextAlignment.Center });
            stackMenu.Children.Add(grdMenuTop);


            #region Menu itemsInMenu

            #region Home Item
            // Each top-level entry follows this pattern: a horizontal stack 30 high with a 3-wide
            // indicator bar, an icon and a white label. The tap recognizer is on the whole stack,
            // so a tap anywhere in the row triggers it.
            var homeItem = new StackLayout { Orientation = StackOrientation.Horizontal, HeightRequest = 30}; //StackLayout
            homeItem.Children.Add(new BoxView { Color = menuItemIndicatorColor, WidthRequest = 3, Opacity = 30 });
            homeItem.Children.Add(new Image { Source = ImageSource.FromResource("PRIBETRO.App.Images.Menu.index.png"), Aspect = Aspect.AspectFit });
            homeItem.Children.Add(new Label { TextColor = Color.White, Text = AppMsg.APP_MenuItemIndex, VerticalTextAlignment = TextAlignment.Center, FontSize = 14 });

            homeItem.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Handle_IndexClicked())
            });

            itemsInMenu.Add(homeItem);
            #endregion

            #region Extract
            var extractItem = new StackLayout { Orientation = StackOrientation.Horizontal, HeightRequest = 30}; //StackLayout
            extractItem.Children.Add(new BoxView { Color = menuItemIndicatorColor, WidthRequest = 3, Opacity = 30 });
            extractItem.Children.Add(new Image { Source = ImageSource.FromResource("PRIBETRO.App.Images.Menu.extract.png"), Aspect = Aspect.AspectFit });
            // The label text here is a literal rather than an AppMsg entry.
            extractItem.Children.Add(new Label { TextColor = Color.White, Text = "Extrato", VerticalTextAlignment = TextAlignment.Center, FontSize = 14 });

            extractItem.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Handle_ExtractClicked())
            });

            // Tapping opens ExtractOfTheDay through Handle_ExtractClicked.
            if (!(itemsInMenuToRemove.Contains(Code.MenuItems.Extract)))
                itemsInMenu.Add(extractItem);
            #endregion

            #region Bill to Receibe
            var billToReceibeItem = new StackLayout { Orientation = StackOrientation.Horizontal, HeightRequest = 30}; //StackLayout
            billToReceibeItem.Children.Add(new BoxView { Color = menuItemIndicatorColor, WidthRequest = 3, Opacity = 30 });
            billToReceibeItem.Children.Add(new Image { Source = ImageSource.FromResource("PRIBETRO.App.Images.Menu.billsToReceive.png") });
            billToReceibeItem.Children.Add(new Label { TextColor = Color.White, Text = AppMsg.APP_MenuItemBillsToReceive, VerticalTextAlignment = TextAlignment.Center, FontSize = 14 });

            billToReceibeItem.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Handle_BillsToReceiveClicked())
            });

            itemsInMenu.Add(billToReceibeItem);
            #endregion

            #region Bill to Pay
            var billToPayItem = new StackLayout { Orientation = StackOrientation.Horizontal, HeightRequest = 30}; //StackLayout
            billToPayItem.Children.Add(new BoxView { Color = menuItemIndicatorColor, WidthRequest = 3, Opacity = 30 });
            billToPayItem.Children.Add(new Image { Source = ImageSource.FromResource("PRIBETRO.App.Images.Menu.billsToPay.png") });
            billToPayItem.Children.Add(new Label { TextColor = Color.White, Text = AppMsg.APP_MenuItemBillsToPay, VerticalTextAlignment = TextAlignment.Center, FontSize = 14 });

            billToPayItem.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Handle_BillsToPayClicked())
            });

            itemsInMenu.Add(billToPayItem);
            #endregion

            #region Payment
            // Payment and transfer are indented by a left padding of 15 and show a sub-item image
            // instead of the indicator bar, so they appear as children of the entry above.
            var paymentItem = new StackLayout { Orientation = StackOrientation.Horizontal, HeightRequest = 30, Padding = new Thickness(15, 0, 0, 0) }; //StackLayout
            paymentItem.Children.Add(new Image { Source = ImageSource.FromResource("PRIBETRO.App.Images.Menu.subItem.png"), Aspect = Aspect.AspectFit });
            paymentItem.Children.Add(new Image { Source = ImageSource.FromResource("PRIBETRO.App.Images.Menu.payment.png") });
            paymentItem.Children.Add(new Label { TextColor = Color.White, Text = AppMsg.APP0084, VerticalTextAlignment = TextAlignment.Center, FontSize = 14 });

            // The payment handler is the only one that calls checkExitPage with true, which arms
            // the pending-payment check.
            paymentItem.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Handle_PaymentClicked())
            });

            itemsInMenu.Add(paymentItem);
            #endregion

            #region Sub Transfer
            var subTransfer = new StackLayout { Orientation = StackOrientation.Horizontal, HeightRequest = 30, Padding = new Thickness(15, 0, 0, 0) }; //StackLayout
            subTransfer.Children.Add(new Image { Source = ImageSource.FromResource("PRIBETRO.App.Images.Menu.subItem.png") });
            subTransfer.Children.Add(new Image { Source = ImageSource.FromResource("PRIBETRO.App.Images.Menu.moneyTransfer.png") });
            subTransfer.Children.Add(new Label { TextColor = Color.White, Text = AppMsg.APP0055, VerticalTextAlignment = TextAlignment.Center, FontSize = 14 });

            subTransfer.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Handle_TransferClicked())
            });

            itemsInMenu.Add(subTransfer);
            #endregion

            #region Money Cell
            var moneyItem = new StackLayout { Orientation = StackOrientation.Horizontal, HeightRequest = 30 }; //StackLayout
            moneyItem.Children.Add(new BoxView { Color = menuItemIndicatorColor, WidthRequest = 3, Opacity = 30 });
            // Reuses the bills-to-receive icon.
            moneyItem.Children.Add(new Image { Source = ImageSource.FromResource("PRIBETRO.App.Images.Menu.billsToReceive.png") });
            moneyItem.Children.Add(new Label { TextColor = Color.White, Text = AppMsg.APP_MenuItemMyMoney, VerticalTextAlignment = TextAlignment.Center, FontSize = 14 });

            moneyItem.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Handle_MoneyClicked())
            });

            // The statement and my money are the entries that the removal list can hide. The
            // other items are always added.
            if (!(itemsInMenuToRemove.Contains(Code.MenuItems.MyMoney)))
                itemsInMenu.Add(moneyItem);
            #endregion

            #region Create PIN
            // This entry has no icon image, only the indicator bar and the label.
            var createPinItem = new StackLayout { Orientation = StackOrientation.Horizontal, HeightRequest = 30 }; //StackLayout
            createPinItem.Children.Add(new BoxView { Color = menuItemIndicatorColor, WidthRequest = 3, Opacity = 30 });
            createPinItem.Children.Add(new Label { TextColor = Color.White, Text = "PIN offline", VerticalTextAlignment = TextAlignment.Center, FontSize = 14 });
            createPinItem.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Handle_CreatePINClicked()) });
            itemsInMenu.Add(createPinItem);
            #endregion

            #region Help
            var HelpItem = new StackLayout { Orientation = StackOrientation.Horizontal, HeightRequest = 30 }; //StackLayout
            HelpItem.Children.Add(new BoxView { Color = menuItemIndicatorColor, WidthRequest = 3, Opacity = 30 });
            HelpItem.Children.Add(new Image { Source = ImageSource.FromResource("PRIBETRO.App.Images.Menu.help.png"), Aspect = Aspect.AspectFit });
            HelpItem.Children.Add(new Label { TextColor = Color.White, Text = AppMsg.APP0096, VerticalTextAlignment = TextAlignment.Center, FontSize = 14 });

            HelpItem.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Handle_HelpClicked())
            });

            itemsInMenu.Add(HelpItem);
            #endregion

            #region Logout
            var logoutItem = new StackLayout { Orientation = StackOrientation.Horizontal, HeightRequest = 30 }; //StackLayout
            logoutItem.Children.Add(new BoxView { Color = menuItemIndicatorColor, WidthRequest = 3, Opacity = 30 });
            logoutItem.Children.Add(new Image { Source = ImageSource.FromResource("PRIBETRO.App.Images.Menu.logout.png"), Aspect = Aspect.AspectFit });
            logoutItem.Children.Add(new Label { TextColor = Color.White, Text = AppMsg.APP_MenuItemLogout, VerticalTextAlignment = TextAlignment.Center, FontSize = 14 });

            logoutItem.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Handle_LogoutClicked())
            });

            itemsInMenu.Add(logoutItem);
            #endregion

            var menuItemsLayout = new StackLayout()
            {
                Padding = new Thickness(10, 10, 0, 0),
                Spacing = 10
            };

            // A faint divider follows every entry. With all 10 entries this adds 20 children.
            foreach (var item in itemsInMenu)
            {
                menuItemsLayout.Children.Add(item);
                menuItemsLayout.Children.Add(new BoxView { Color = menuItemDivisorColor, HeightRequest = 1, Opacity = 0.05 });
            }

            // Drops the trailing divider so dividers sit only between entries, which gives 19
            // children for 10 entries. Home is always added, so Last() always finds an element.
            menuItemsLayout.Children.Remove(menuItemsLayout.Children.Last());

            // Fills the space left under the upper block with the primary color behind the
            // entries.
            var _menuStackLayoutBotton = new StackLayout()
            {
                IsClippedToBounds = false,
                BackgroundColor = menuPrimeryColor,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    menuItemsLayout
                }
            };

            // Lets the entry list scroll when it is taller than the space left under the header.
            var _menuScrollView = new ScrollView()
            {
                HeightRequest = 1000,
                IsClippedToBounds = false,
                BackgroundColor = menuPrimeryColor,
                Content = _menuStackLayoutBotton,
                Padding = new Thickness(0, 0, 0, 8)
            };

            var _menuStackLayout = new StackLayout()
            {
                IsClippedToBounds = true,
                Padding = new Thickness(0, 0),
                Children =
                {
                    _menuScrollView
                }
            };

            #endregion

            //Menu bottom
            var _mainStackLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                BackgroundColor = menuPrimeryColor,
                Children =
                        {
                            stackMenu,
                            _menuStackLayout
                        }
            };

            // Replacing Content discards the previous view tree together with its tap recognizers.
            Content = _mainStackLayout;
            Title = AppMsg.APP0181;
            // The menu icon is set only on iOS; other platforms get null.
            Icon = Device.RuntimePlatform == Device.iOS ? "menu.png" : null;

            // Runs on every build, including rebuilds; after the first call the flag turns it into
            // a no-op.
            SubscribeNameSetted();
        }

        /// <summary>
        /// Subscribes to name setted.
        /// </summary>
        private void SubscribeNameSetted()
        {
            // Guards against registering the same handlers again on a rebuild, which would make
            // each message run its handler more than once.
            if (!FilterMessage.MenuAssigned)
            {
                // Subscribe<MenuPage, string> only receives "NameSetted" messages whose sender is
                // typed as MenuPage and whose argument is a string.
                MessagingCenter.Subscribe<MenuPage, string>(this, "NameSetted", (sender, item) =>
                {
                    lblName.Text = item;
                });

                MessagingCenter.Subscribe<MenuPage, string>(this, "LoginSetted", (sender, item) =>
                {
                    // The '.' in a custom numeric format is the decimal point, so underscores
                    // stand in as group separators and are swapped for dots afterwards. For
                    // example, "12345678901" formats to "123_456_789-01" and ends as
                    // "123.456.789-01"; '0' keeps leading zeros, so "01234567890" shows as
                    // "012.345.678-90". A non-numeric item makes Convert.ToInt64 throw
                    // FormatException.
                    lblLogin.Text = string.Format("{0:000_000_000-00}", Convert.ToInt64(item)).Replace("_", ".");
                });

                // This message carries no argument; the handler pulls the person group data from
                // LoginProvider instead.
                MessagingCenter.Subscribe<MenuPage>(this, "PersonGroupSetted", (sender) =>
                {
                    // Strips every non-digit so punctuated input converts. For example,
                    // "12.345.678/0001-90" becomes "12345678000190".
                    string taxNumberPersonGroup = Regex.Replace(LoginProvider.CurrentTaxNumberPersonGroup, "[^\\d]", "");
                    // More than 11 digits selects the 14-digit pattern; 11 or fewer selects the
                    // 11-digit pattern.
                    if (taxNumberPersonGroup.Length > 11)
                    {
                        // "12345678000190" formats as "12.345.678/0001-90". A 12-digit value also
                        // takes this branch and is zero-padded, so "123456789012" shows as
                        // "00.123.456/7890-12". The backslashes make the dots, slash and dash
                        // literal.
                        lblTaxNumberPerson.Text = Convert.ToUInt64(taxNumberPersonGroup).ToString(@"00\.000\.000\/0000\-00");
                    }
                    else
                    {
                        // "12345678901" formats as "123.456.789-01", and shorter input is
                        // zero-padded, so "123" shows as "000.000.001-23". An empty digit string
                        // makes Convert.ToUInt64 throw FormatException.
                        lblTaxNumberPerson.Text = Convert.ToUInt64(taxNumberPersonGroup).ToString(@"000\.000\.000\-00");
                    }

                    lblNamePerson.Text = LoginProvider.CurrentNamePersonGroup;

                    InitialsName converter = new InitialsName();
                    // The circle text is the ToString of whatever the InitialsName converter
                    // returns for the person group name just set.
                    txtCircle.Text = converter.Convert(lblNamePerson.Text, lblNamePerson.GetType(), null, null).ToString();
                });

                // Rebuilds the whole menu with the given entries hidden. The rebuilt header labels
                // start empty until the name, login and person group messages are sent again.
                MessagingCenter.Subscribe<MenuPage, List<Code.MenuItems>>(this, "MenuItemRemoved", (sender, itemsInMenuToRemove) =>
                {
                    InitializeMenu(itemsInMenuToRemove);
                });

                // Set only after all four subscriptions exist, so any later call skips the whole
                // block.
                FilterMessage.MenuAssigned = true;
            }
        }

        #endregion

        #region Handles Menu Clicks


        /// <summary>
        /// Handle_s the home clicked.
        /// </summary>
        async void Handle_IndexClicked()
        {
            // Every navigation handler follows this order: ask checkExitPage first, then hide the
            // master pane, then replace the main page. Navigation does not happen if the user
            // declines to discard pending payment items.
            if (await checkExitPage())
            {
                App.MasterDetailPage.IsPresented = false;
                NavigationService.SetMainPage<Index>();
            }
        }

        async void Handle_ExtractClicked()
        {
            if (await checkExitPage())
            {
                App.MasterDetailPage.IsPresented = false;
                NavigationService.SetMainPage<ExtractOfTheDay>();
            }
        }

        /// <summary>
        /// Handle_s the bills to receive clicked.
        /// </summary>
        async void Handle_BillsToReceiveClicked()
        {
            if (await checkExitPage())
            {
                App.MasterDetailPage.IsPresented = false;
                NavigationService.SetMainPage<BillsToReceiveList>();
            }
        }

        /// <summary>
        /// Handle_s the bills to pay clicked.
        /// </summary>
        async void Handle_BillsToPayClicked()
        {
            if (await checkExitPage())
            {
                App.MasterDetailPage.IsPresented = false;
                NavigationService.SetMainPage<BillsToPayList>();
            }
        }

        /// <summary>
        /// Handle_s the payment clicked.
        /// </summary>
        async void Handle_PaymentClicked()
        {
            // Passing true marks this page as being in the payment flow, so this call never
            // prompts and always navigates.
            if (await checkExitPage(true))
            {
                App.MasterDetailPage.IsPresented = false;

                // Tells the Payment page, through a navigation parameter, to run its automatic
                // authorization check.
                var automaticAuthorization = new Code.NavigationParam("CheckAutomaticAuthorization", true);
                NavigationService.SetMainPage<PRIBETRO.App.Views.Payment.Payment>(automaticAuthorization);
            }
        }

        /// <summary>
        /// Handle_s the client clicked.
        /// </summary>
        async void Handle_ClientClicked()
        {
            // An exception escaping an async void method cannot be observed by any caller, so this
            // handler catches it and writes only the message to debug output.
            try
            {
                if (await checkExitPage())
                {
                    App.MasterDetailPage.IsPresented = false;
                    NavigationService.SetMainPage<PRIBETRO.App.Views.Client.Client>();
                }
            }
            catch (System.Exception error)
            {
                System.Diagnostics.Debug.WriteLine(error.Message);
            }
        }

        /// <summary>
        /// Handle_s the transfer clicked.
        /// </summary>
        async void Handle_TransferClicked()
        {
            if (await checkExitPage())
            {
                App.MasterDetailPage.IsPresented = false;
                NavigationService.SetMainPage<PRIBETRO.App.Views.Transfer.TransferMain>();
            }
        }

        /// <summary>
        /// Handle_s the create PIN clicked.
        /// </summary>
        async void Handle_CreatePINClicked()
        {
            if (await checkExitPage())
            {
                App.MasterDetailPage.IsPresented = false;
                NavigationService.SetMainPage<CreatePinMain>();
            }
        }

        async void Handle_MoneyClicked()
        {
            if (await checkExitPage())
            {
                App.MasterDetailPage.IsPresented = false;
                NavigationService.SetMainPage<PRIBETRO.App.Views.Money.Money>();
            }
        }

        async void Handle_HelpClicked()
        {
            if (await checkExitPage())
            {
                App.MasterDetailPage.IsPresented = false;
                NavigationService.SetMainPage<PRIBETRO.App.Views.Help.Help>();
            }
        }

        async void Handle_LogoutClicked()
        {
            if (await checkExitPage())
            {
                // Logout asks its own confirmation after the pending-payment check, so the user
                // may see two dialogs in a row.
                if (await DisplayAlert(AppMsg.APP_AlertTitle001, AppMsg.APP_AlertMsgExitApp, AppMsg.APP_AlertTextActionYes, AppMsg.APP_AlertTextActionNo))
                {
                    // Swipe-to-open is switched off and the pane hidden before Detail is swapped
                    // for a fresh NavigationPage rooted at Welcome.
                    App.MasterDetailPage.IsEnabled = true;
                    App.MasterDetailPage.IsGestureEnabled = false;
                    App.MasterDetailPage.IsPresented = false;

                    App.MasterDetailPage.Detail = new NavigationPage(new Welcome())
                    {
                        BarBackgroundColor = menuPrimeryColor,
                        BarTextColor = Color.White
                    };
                }
                else {
                    // Declining the logout only closes the menu and leaves the current page in
                    // place.
                    App.MasterDetailPage.IsPresented = false;
                }
            }
        }

        /// <summary>
        /// Returns whether navigation may go ahead. The parameter shadows the field of the same
        /// name: the parameter says whether the caller is the Payment entry, and this.IsPayment
        /// says whether the payment flow was entered earlier.
        /// </summary>
        async Task<bool> checkExitPage(bool IsPayment = false)
        {
            if (!IsPayment)
            {

                // The prompt appears only when the payment flow was entered and at least one of
                // the five PaymentItems lists is non-empty. For example, tapping Payment, adding
                // one Boleto and then tapping Help shows the prompt. With all lists empty, the
                // method returns true and the flag stays set.
                if ((this.IsPayment) && ((PaymentItems.Boletos.Count > 0 || PaymentItems.Darfs.Count > 0 || PaymentItems.Gares.Count > 0 || PaymentItems.Fgts.Count > 0 || PaymentItems.Gps.Count > 0)))
                {
                    if (await DisplayAlert(AppMsg.APP0268, AppMsg.APP0269, AppMsg.APP_AlertTextActionYes, AppMsg.APP_AlertTextActionNo))
                    {
                        // Confirming clears the flag and replaces PaymentItems with a new, empty
                        // model, which discards the queued items held in it.
                        this.IsPayment = false;
                        PaymentItems = new Models.Payment.PaymentItemsModel();

                        return true;
                    }
                    else return false;
                }
            }

            else
            {
                // Entering Payment only arms the flag; a payment already in progress is never
                // prompted about when Payment itself is tapped again.
                this.IsPayment = true;
            }

            return true;
        }
        #endregion
    }

}
