using Xamarin.Forms;

namespace PRIBETRO.App
{
    /// <summary>
    /// One choice of a RangeDatePicker: a button whose CheckOrder gives its position in the group;
    /// RangeDatePicker sets its Image to show whether it is selected.
    /// </summary>
    public class ItemRangeDatePicker : Button
    {
        public static readonly BindableProperty CheckOrderProperty =
            BindableProperty.Create(nameof(CheckOrder), typeof(int), typeof(ItemRangeDatePicker), 0);

        public int CheckOrder
        {
            get { return (int)GetValue(CheckOrderProperty); }
            set { SetValue(CheckOrderProperty, value); }
        }
    }
}
