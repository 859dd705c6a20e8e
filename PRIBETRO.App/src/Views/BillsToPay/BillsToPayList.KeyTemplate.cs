/*
 * Builds a list cell template that shows each item's Key in a bold, primary-coloured label,
 * looking up styling in the page's resources before the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.BillsToPay
{
    public partial class BillsToPayList : BaseContentPage, PRIBETRO.App.Code.IMainNavigation
    {
        private DataTemplate LoadKeyTemplate()
        {
            // The factory runs once per created cell, so each cell gets its own label.
            return new DataTemplate(() =>
            {
                var cell = new ViewCell();
                var b = new Label
                {
                    Style = (Style)FindResource("fontBold"),
                    TextColor = (Color)FindResource("primary-color"),
                    VerticalTextAlignment = TextAlignment.Center
                };
                b.SetBinding(Label.TextProperty, "Key");
                cell.View = b;
                return cell;
            });
        }

        private object FindResource(string key)
        {
            object value;
            // Page-level entries override application-wide ones with the same key.
            if (this.Resources != null && this.Resources.TryGetValue(key, out value))
                return value;
            // Falls back to the application dictionary, whose indexer throws when the key is
            // absent.
            return Application.Current.Resources[key];
        }
    }
}
