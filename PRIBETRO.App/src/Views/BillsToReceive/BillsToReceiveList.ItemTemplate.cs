/*
 * Builds in code the row template for the bills-to-receive list. Each cell is a grid whose first
 * row shows a type icon, item name and currency value, and whose second row shows a status dot,
 * status text and date, with an arrow spanning both rows. Every control is bound to properties of
 * the row's data object. Styles and colors come from FindResource, which looks in the page
 * resources first and then the application resources.
 */
using PRIBETRO.App.Code;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.BillsToReceive
{
    public partial class BillsToReceiveList : BaseContentPage, IMainNavigation
    {
        /// <summary>
        /// Returns null when neither dictionary has the key. The Style casts below then just yield
        /// null, but the Color casts throw.
        /// </summary>
        private object FindResource(string key)
        {
            object value;
            // The page dictionary is checked first, so a page-level entry overrides an application
            // entry with the same key.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        private object LoadDataTemplate()
        {
          // The factory runs once for each cell the list creates, so every row gets its own
          // controls and its own resource lookups.
          return new DataTemplate(() =>
            {
                // Rows 0 and 1 are fixed at 25 units and row 2 takes what is left. The columns are
                // a 40-unit icon/dot column, a star column for name and status, an auto column for
                // value and date, and a 20-unit arrow column.
                Grid element = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = 10,
                    RowDefinitions =
                {
                    new RowDefinition {Height = new GridLength(25)},
                    new RowDefinition {Height = new GridLength(25)},
                    new RowDefinition(),
                },
                    ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength(40)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = GridLength.Auto},
                    new ColumnDefinition {Width = new GridLength(20)},
                }
                };

                var typeImage = new ParameterImage()
                {
                    Behaviors =
                    {
                        new TypeTransactionImageBehavior()
                    }
                };
                typeImage.SetBinding(ParameterImage.ParameterProperty, "ImageType");
                element.Children.Add(typeImage, 0, 0);

                var nameLabel = new Label() { Style = (Xamarin.Forms.Style)FindResource("itemNameList") };
                nameLabel.SetBinding(Label.TextProperty, "ItemName");
                element.Children.Add(nameLabel, 1, 0);

                var valueLabel = new Label() { Style = (Xamarin.Forms.Style)FindResource("itemCurrencyList") };
                // "{0:C}" formats the value as currency for the current culture.
                valueLabel.SetBinding(Label.TextProperty, "Value", stringFormat: "{0:C}");
                element.Children.Add(valueLabel, 2, 0);

                var statusCircle = new CircleBox()
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    CornerRadius = 6,
                    WidthRequest = 12,
                    HeightRequest = 12
                };
                statusCircle.SetBinding(VisualElement.BackgroundColorProperty, "StatusColor");
                element.Children.Add(statusCircle, 0, 1);

                var statusLabel = new Label() { Style = (Xamarin.Forms.Style)FindResource("itemNameList") };
                statusLabel.SetBinding(Label.TextProperty, "StatusDescription");
                statusLabel.SetBinding(Label.TextColorProperty, "StatusColor");
                element.Children.Add(statusLabel, 1, 1);

                var dateLabel = new Label()
                {
                    Style = (Xamarin.Forms.Style)FindResource("itemCurrencyList"),
                    FontSize = 14,
                    TextColor = (Color)FindResource("base-dark-gray")
                };
                // The date is shown day first, whatever the device culture.
                dateLabel.SetBinding(Label.TextProperty, "Date", stringFormat: "{0:dd/MM/yyyy}");
                element.Children.Add(dateLabel, 2, 1);

                var arrowImage = new Image()
                {
                    Source = ImageSource.FromFile("arrowRightIcon.png"),
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 15
                };
                // The arguments are left, right, top, bottom, so the arrow occupies column 3 only
                // and spans rows 0 and 1.
                element.Children.Add(arrowImage, 3, 4, 0, 2);

                return new ViewCell() { View = new StackLayout { BackgroundColor = (Color)FindResource("white"),
                    Children = { element },} };
            });
        }
    }
}
