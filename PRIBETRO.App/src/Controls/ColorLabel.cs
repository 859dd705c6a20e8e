using Xamarin.Forms;

namespace PRIBETRO.App
{
    /// <summary>
    /// A Label for an amount; ColorLabelBehavior shows Value as currency, green when it is a credit
    /// and red when it is a debit.
    /// </summary>
    public class ColorLabel : Label
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(decimal), typeof(ColorLabel), 0m);

        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }
}
