/*
 * Builds in code the layout for one list row: a ViewCell whose stack holds a detailed grid, a
 * compact grid and a strip of three tags. The row's ShowDetails and HideDetails properties decide
 * which grid is visible. Each grid calls the label helpers itself, so it gets its own label
 * instances, and both sets bind to the same row properties. Styles and colors come from the page's
 * resources first and from the application's resources otherwise.
 */
using Xamarin.Forms;
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Views.Extract
{
    public partial class ExtractOfTheDay : BaseContentPage, IMainNavigation
    {
        private object LoadDataTemplate()
        {
            var content = new StackLayout { Padding = new Thickness(10), Spacing = 0 };

            var detailsGrid = new Grid { ColumnSpacing = 5, RowSpacing = 4 };
            // The compact grid below binds to HideDetails instead, so these two row flags choose
            // which layout is shown.
            detailsGrid.SetBinding(VisualElement.IsVisibleProperty, "ShowDetails");
            // Column 0 is a fixed 15 units wide for the icon, and the two star columns split the
            // remaining width equally.
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(15) });
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var detailsIcon = new Image
            {
                Source = ImageSource.FromFile("detailsList.png"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 80
            };
            detailsGrid.Children.Add(detailsIcon, 0, 0);
            detailsGrid.Children.Add(CreateNameLabel(), 1, 0);
            // Uses the left, right, top, bottom overload, so the details label covers columns 0
            // and 1 of row 1, under both the icon and the name.
            detailsGrid.Children.Add(CreateDetailsLabel(), 0, 2, 1, 2);
            detailsGrid.Children.Add(CreateValueLabel(), 2, 0);
            detailsGrid.Children.Add(CreateDateLabel(), 2, 1);
            content.Children.Add(detailsGrid);

            var compactGrid = new Grid { ColumnSpacing = 5, RowSpacing = 4 };
            compactGrid.SetBinding(VisualElement.IsVisibleProperty, "HideDetails");
            compactGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            compactGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // Without the icon column, the name and details stack on the left and the value and
            // date stack on the right.
            compactGrid.Children.Add(CreateNameLabel(), 0, 0);
            compactGrid.Children.Add(CreateDetailsLabel(), 0, 1);
            compactGrid.Children.Add(CreateValueLabel(), 1, 0);
            compactGrid.Children.Add(CreateDateLabel(), 1, 1);
            content.Children.Add(compactGrid);

            var tagsLayout = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 0),
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center
            };
            var tagsGrid = new Grid();
            // Makes three tag slots, one per column, bound by index into the row's Tags
            // collection.
            for (int index = 0; index < 3; index++)
            {
                var tag = new TagLabel { VerticalOptions = LayoutOptions.End };
                // For index 1 this builds the path "Tags[1]".
                tag.SetBinding(TagLabel.TagProperty, "Tags[" + index + "]");
                tagsGrid.Children.Add(tag, index, 0);
            }
            tagsLayout.Children.Add(tagsGrid);
            content.Children.Add(tagsLayout);

            // The stack is wrapped in a ViewCell so the result can serve as a list cell.
            return new ViewCell { View = content };
        }

        private Label CreateNameLabel()
        {
            var label = new Label
            {
                FontSize = 16,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)FindResource("fontBold"),
                TextColor = (Color)FindResource("primary-color"),
                LineBreakMode = LineBreakMode.TailTruncation
            };
            label.SetBinding(Label.TextProperty, "Name");
            return label;
        }

        private Label CreateDetailsLabel()
        {
            var label = new Label
            {
                FontSize = 12,
                TextColor = (Color)FindResource("base-dark-gray"),
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            label.SetBinding(Label.TextProperty, "Details");
            return label;
        }

        private ColorLabel CreateValueLabel()
        {
            var label = new ColorLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.End,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 16,
                Style = (Style)FindResource("fontBold")
            };
            // Binds the custom Value property instead of Text, so the ColorLabel receives the
            // row's EntryValue.
            label.SetBinding(ColorLabel.ValueProperty, "EntryValue");
            label.Behaviors.Add(new ColorLabelBehavior());
            return label;
        }

        private Label CreateDateLabel()
        {
            var label = new Label
            {
                TextColor = (Color)FindResource("base-dark-gray"),
                HorizontalOptions = LayoutOptions.End,
                FontSize = 12,
                VerticalTextAlignment = TextAlignment.Center
            };
            // The format pads day and month to two digits and writes a four-digit year, separated
            // by slashes.
            label.SetBinding(Label.TextProperty, new Binding("EntryDate", stringFormat: "{0:dd/MM/yyyy}"));
            return label;
        }

        /// <summary>
        /// The cast at each call site depends on the key holding a Style or a Color.
        /// </summary>
        private object FindResource(string key)
        {
            object value;
            // A key defined on the page takes precedence over an application-wide key with the
            // same name.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            // The ResourceDictionary indexer throws if the key is not defined at application level
            // either.
            return Application.Current.Resources[key];
        }
    }
}
