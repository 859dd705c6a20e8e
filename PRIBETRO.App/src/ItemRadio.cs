/*
 * Subclass of BtnWithBorderRadius with white 20-point text in a per-platform Quicksand-Bold font.
 * It has a two-way bindable CheckOrder integer, default 0, for callers to set and read; changing
 * it runs no logic.
 */
using Xamarin.Forms;


namespace PRIBETRO.App
{
    public class ItemRadio : BtnWithBorderRadius
    {
        public static readonly BindableProperty CheckOrderProperty =
            BindableProperty.CreateAttached("CheckOrder", typeof(int), typeof(int), 0, defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnCheckOrderChanged);

        public int CheckOrder
        {
            get { return (int)GetValue(CheckOrderProperty); }
            set { SetValue(CheckOrderProperty, value); }
        }

        public ItemRadio()
        {
            TextColor = Color.White;
            FontSize = 20;
            // Android takes an asset path plus "#" and the family name, while iOS takes the family
            // name alone.
            FontFamily = Device.OnPlatform(iOS: "Quicksand-Bold", Android: "Fonts/Quicksand-Bold.ttf#Quicksand-Bold", WinPhone: null);
        }

        private static void OnCheckOrderChanged(BindableObject bindable, object value, object newValue)
        {
        }
    }
}
