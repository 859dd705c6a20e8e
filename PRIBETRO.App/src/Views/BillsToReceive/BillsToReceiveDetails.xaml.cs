/*
 * Builds the bill details page in code: a coloured header with the total, a scrollable column of
 * title/value pairs, a products section, and a hidden loading panel and overlay mask on top. Every
 * label is created without text, and the fields keep references so the page can fill and show
 * them. Colours and styles are looked up through GetStaticResource.
 */
using PRIBETRO.App.Services;
using Plugin.ContactService;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace PRIBETRO.App.Views.BillsToReceive
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BillsToReceiveDetails : ContentPage
    {
        /// <summary>
        /// mainContent, absLoading and overlayMask all sit in the root AbsoluteLayout, so the mask
        /// is added last and draws above the other two.
        /// </summary>
        StackLayout mainContent;
        /// <summary>
        /// The payment and creation pairs start hidden, and setting IsVisible on their StackLayout
        /// shows the title and value together.
        /// </summary>
        StackLayout stcPayment;
        StackLayout stcCreation;
        StackLayout stkProducts;
        StackLayout absLoading;
        BoxView overlayMask;
        Label lblTotalValueTitle;
        Label lblTotalValue;
        Label lblTransactionType;
        Label lblOperationTypeDescription;
        Label lblDue;
        Label lblDueDate;
        Label lblTransfer;
        Label lblTransferDate;
        Label lblPayment;
        Label lblPaymentDate;
        Label lblCreation;
        Label lblCreationDate;
        Label lblPayer;
        Label lblCustomerName;
        Label lblStatus;
        Label txtStatus;
        Label lblProducts;
        Label activeIndicator;

        /// <summary>
        /// Resources is assigned before any control is built, because the value labels read their
        /// font sizes through GetStaticResource.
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

            var root = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            mainContent = new StackLayout { Spacing = 0 };
            AbsoluteLayout.SetLayoutFlags(mainContent, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(mainContent, new Rectangle(0, 0, 1, 1));

            var header = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = (Color)GetStaticResource("primary-color"),
                Padding = new Thickness(10, 20)
            };
            lblTotalValueTitle = new Label
            {
                TextColor = Color.White,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Center
            };
            header.Children.Add(lblTotalValueTitle);
            lblTotalValue = new Label
            {
                TextColor = Color.White,
                FontSize = (double)GetStaticResource("lblMainValueStyle"),
                HorizontalOptions = LayoutOptions.Center,
                Style = (Style)GetStaticResource("fontBold")
            };
            header.Children.Add(lblTotalValue);
            mainContent.Children.Add(header);

            var clipped = new StackLayout { IsClippedToBounds = true };
            var scroll = new ScrollView();
            var scrollContent = new StackLayout();

            var fields = new StackLayout
            {
                Padding = new Thickness(20),
                Spacing = 20
            };

            lblTransactionType = CreateTitleLabel();
            lblOperationTypeDescription = CreateValueLabel();
            fields.Children.Add(CreateField(lblTransactionType, lblOperationTypeDescription));

            lblDue = CreateTitleLabel();
            lblDueDate = CreateValueLabel();
            fields.Children.Add(CreateField(lblDue, lblDueDate));

            lblTransfer = CreateTitleLabel();
            lblTransferDate = CreateValueLabel();
            fields.Children.Add(CreateField(lblTransfer, lblTransferDate));

            lblPayment = CreateTitleLabel();
            lblPaymentDate = CreateValueLabel();
            stcPayment = CreateField(lblPayment, lblPaymentDate);
            stcPayment.IsVisible = false;
            fields.Children.Add(stcPayment);

            lblCreation = CreateTitleLabel();
            lblCreationDate = CreateValueLabel();
            stcCreation = CreateField(lblCreation, lblCreationDate);
            stcCreation.IsVisible = false;
            fields.Children.Add(stcCreation);

            lblPayer = CreateTitleLabel();
            lblCustomerName = CreateValueLabel();
            fields.Children.Add(CreateField(lblPayer, lblCustomerName));

            lblStatus = CreateTitleLabel();
            txtStatus = CreateValueLabel();
            fields.Children.Add(CreateField(lblStatus, txtStatus));

            scrollContent.Children.Add(fields);

            stkProducts = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(20, 0, 20, 0)
            };
            lblProducts = new Label
            {
                TextColor = (Color)GetStaticResource("base-dark-gray"),
                Style = (Style)GetStaticResource("fontBold"),
                FontSize = (double)GetStaticResource("lblTitleStyle")
            };
            stkProducts.Children.Add(lblProducts);
            stkProducts.Children.Add(new BoxView
            {
                HeightRequest = 4,
                BackgroundColor = (Color)GetStaticResource("base-light-gray")
            });
            scrollContent.Children.Add(stkProducts);

            scroll.Content = scrollContent;
            clipped.Children.Add(scroll);
            mainContent.Children.Add(clipped);
            root.Children.Add(mainContent);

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
            activeIndicator = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                TextColor = (Color)GetStaticResource("primary-color")
            };
            absLoading.Children.Add(activeIndicator);
            root.Children.Add(absLoading);

            overlayMask = new BoxView
            {
                Style = (Style)GetStaticResource("overlayMaskStyle"),
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutFlags(overlayMask, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(overlayMask, new Rectangle(0, 0, 1, 1));
            root.Children.Add(overlayMask);

            Content = root;
        }

        private Label CreateTitleLabel()
        {
            // Title labels use dark gray at the 14-point size from the page resources.
            return new Label
            {
                TextColor = (Color)GetStaticResource("base-dark-gray"),
                FontSize = (double)GetStaticResource("lblTitleStyle")
            };
        }

        private Label CreateValueLabel()
        {
            // Value labels use the 22-point size with the bold style, which comes from the
            // application resources.
            return new Label
            {
                TextColor = (Color)GetStaticResource("black"),
                Style = (Style)GetStaticResource("fontBold"),
                FontSize = (double)GetStaticResource("lblValueStyle")
            };
        }

        /// <summary>
        /// The title goes above the value, with no spacing between them.
        /// </summary>
        private static StackLayout CreateField(Label title, Label value)
        {
            var field = new StackLayout { Spacing = 0 };
            field.Children.Add(title);
            field.Children.Add(value);
            return field;
        }

        /// <summary>
        /// Looks in the page's own resources first, then falls back to the application's. The page
        /// only defines the three font sizes, so colours and styles always come from the
        /// application, and a key missing there throws.
        /// </summary>
        private object GetStaticResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
