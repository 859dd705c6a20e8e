/*
 * Builds, in code, the cell template for the bills-to-pay list: a grid with a tap button on the
 * left, a middle area, and an arrow on the right. The middle area holds two alternative layouts,
 * each with its own copy of the row built by CreateItemGrid. The bound item's showTags and
 * hideTags values decide which layout is visible, and the tagged one adds up to three tag labels
 * underneath. Text, colors and visibility all come from bindings on the cell's item, and styles
 * come from application resources looked up by key.
 */
using System;

using Xamarin.Forms;

using PRIBETRO.App.Code;

namespace PRIBETRO.App.Views.BillsToPay
{
    public partial class BillsToPayList : BaseContentPage, IMainNavigation
    {
        #region PRIVATE METHODS
        /// <summary>
        /// The declared return type is object, but the value is always a new ViewCell that wraps
        /// the grid built here.
        /// </summary>
        object CreateDataTemplate()
        {
            // Column 0 is a fixed 22 units wide for the check button, column 1 takes all remaining
            // width, and column 2 sizes itself to the arrow image.
            var grid = new Grid
            {
                Padding = 10,
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(22) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                }
            };

            var checkButton = new Button();
            Grid.SetColumn(checkButton, 0);
            Grid.SetRow(checkButton, 0);
            // This handler runs whenever the button's binding context changes, for example when
            // the cell is given another item. Binding the command parameter to "." hands the whole
            // item, not one of its properties, to the button.
            checkButton.BindingContextChanged += Handle_ReloadCell;
            checkButton.SetBinding(Button.CommandParameterProperty, ".");
            checkButton.BackgroundColor = Color.Transparent;
            checkButton.Clicked += Handle_Click_CheckTransaction;
            grid.Children.Add(checkButton);

            // The tagged and untagged areas share column 1, row 0. If both flags are true they
            // overlap, and if both are false the middle column is empty.
            var taggedArea = new StackLayout { Spacing = 0 };
            Grid.SetColumn(taggedArea, 1);
            Grid.SetRow(taggedArea, 0);
            taggedArea.SetBinding(VisualElement.IsVisibleProperty, "showTags");
            taggedArea.Children.Add(CreateItemGrid());

            var tagsArea = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 0),
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center
            };

            var tagsGrid = new Grid();

            // There are exactly three tag slots, bound to Tags[0] through Tags[2], so any tags
            // after the third are never shown.
            for (int index = 0; index < 3; index++)
            {
                var tag = new TagLabel();
                Grid.SetRow(tag, 0);
                Grid.SetColumn(tag, index);
                tag.SetBinding(TagLabel.TagProperty, string.Format("Tags[{0}]", index));
                tag.VerticalOptions = LayoutOptions.End;
                tagsGrid.Children.Add(tag);
            }

            tagsArea.Children.Add(tagsGrid);
            taggedArea.Children.Add(tagsArea);
            grid.Children.Add(taggedArea);

            var untaggedArea = new StackLayout { Spacing = 0 };
            Grid.SetColumn(untaggedArea, 1);
            Grid.SetRow(untaggedArea, 0);
            untaggedArea.SetBinding(VisualElement.IsVisibleProperty, "hideTags");
            untaggedArea.Children.Add(CreateItemGrid());
            grid.Children.Add(untaggedArea);

            var arrowImage = new Image
            {
                Source = "arrowRightIcon.png",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 25
            };
            Grid.SetColumn(arrowImage, 2);
            Grid.SetRow(arrowImage, 0);
            grid.Children.Add(arrowImage);

            return new ViewCell
            {
                View = grid
            };
        }

        /// <summary>
        /// This is called once for each area, because a view can have only one parent and the two
        /// areas cannot share one row.
        /// </summary>
        Grid CreateItemGrid()
        {
            // The fixed 28-unit first column lines up the type icon above the status dot.
            var itemGrid = new Grid
            {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(28, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                }
            };

            var typeImage = new ParameterImage();
            Grid.SetColumn(typeImage, 0);
            Grid.SetRow(typeImage, 0);
            typeImage.SetBinding(ParameterImage.ParameterProperty, "Type");
            typeImage.Behaviors.Add(new TypeTransactionImageBehavior());
            itemGrid.Children.Add(typeImage);

            var itemNameLabel = new Label
            {
                Style = (Style) Application.Current.Resources["itemNameList"]
            };
            Grid.SetColumn(itemNameLabel, 1);
            Grid.SetRow(itemNameLabel, 0);
            itemNameLabel.SetBinding(Label.TextProperty, "ItemName");
            itemGrid.Children.Add(itemNameLabel);

            var valueLabel = new Label
            {
                Style = (Style) Application.Current.Resources["itemCurrencyList"]
            };
            Grid.SetColumn(valueLabel, 2);
            Grid.SetRow(valueLabel, 0);
            // {0:C} formats the value as currency for the current culture; for example, 12.5 is
            // shown as $12.50 under en-US.
            valueLabel.SetBinding(Label.TextProperty, "Value", stringFormat: "{0:C}");
            itemGrid.Children.Add(valueLabel);

            var statusBox = new CircleBox
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                CornerRadius = 6,
                WidthRequest = 12,
                HeightRequest = 12
            };
            Grid.SetColumn(statusBox, 0);
            Grid.SetRow(statusBox, 1);
            statusBox.SetBinding(VisualElement.BackgroundColorProperty, "StatusColor");
            itemGrid.Children.Add(statusBox);

            var statusLabel = new Label
            {
                Style = (Style) Application.Current.Resources["itemNameList"],
                FontSize = 12,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Grid.SetColumn(statusLabel, 1);
            Grid.SetRow(statusLabel, 1);
            statusLabel.SetBinding(Label.TextProperty, "StatusDescription");
            // StatusColor drives both the dot's background and this text, so the two always match.
            statusLabel.SetBinding(Label.TextColorProperty, "StatusColor");
            itemGrid.Children.Add(statusLabel);

            var dateLabel = new Label
            {
                Style = (Style) Application.Current.Resources["itemCurrencyList"],
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.End,
                HorizontalOptions = LayoutOptions.End,
                TextColor = (Color)Application.Current.Resources["base-dark-gray"]
            };
            Grid.SetColumn(dateLabel, 2);
            Grid.SetRow(dateLabel, 1);
            // The day always comes before the month, whatever the culture. In a .NET custom
            // format, "/" is replaced by the culture's date separator.
            dateLabel.SetBinding(Label.TextProperty, "Date", stringFormat: "{0:dd/MM/yyyy}");
            itemGrid.Children.Add(dateLabel);

            return itemGrid;
        }
        #endregion
    }
}
