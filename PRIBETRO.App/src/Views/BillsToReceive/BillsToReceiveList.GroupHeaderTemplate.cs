/*
 * Builds the group header cell for the bills list: a bold, primary-colored label showing each
 * group's Key, with style and color resolved from the page's resources first and then from the
 * application's.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.BillsToReceive
{
    public partial class BillsToReceiveList : BaseContentPage, IMainNavigation
    {
        private DataTemplate CreateGroupHeaderTemplate()
        {
            // The factory runs once per header cell, so each cell gets its own label.
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    Style = (Style)FindStaticResource("fontBold"),
                    TextColor = (Color)FindStaticResource("primary-color")
                };
                label.SetBinding(Label.TextProperty, "Key");

                return new ViewCell { View = label };
            });
        }

        private object FindStaticResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;

            // Reached when the page has no such key.
            return Application.Current.Resources[key];
        }
    }
}
