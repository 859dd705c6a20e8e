using System.ComponentModel;
using Xamarin.Forms;

namespace PRIBETRO.App
{
    /// <summary>
    /// Writes a ColorLabel's Value as currency ("{0:C}") and colours it: the "danger" colour below
    /// zero, the "success" colour otherwise.
    /// </summary>
    public class ColorLabelBehavior : Behavior<ColorLabel>
    {
        protected override void OnAttachedTo(ColorLabel label)
        {
            label.PropertyChanged += OnLabelPropertyChanged;
            base.OnAttachedTo(label);
            // Prints once on attach because the label may already hold a Value that no later
            // change event will report.
            Print(label);
        }

        protected override void OnDetachingFrom(ColorLabel label)
        {
            // Without this, the handler keeps rewriting the label after the behavior is removed.
            label.PropertyChanged -= OnLabelPropertyChanged;
            base.OnDetachingFrom(label);
        }

        private static void OnLabelPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == ColorLabel.ValueProperty.PropertyName)
                Print((ColorLabel)sender);
        }

        private static void Print(ColorLabel label)
        {
            // "{0:C}" follows the current culture's currency symbol and decimal places.
            label.Text = string.Format("{0:C}", label.Value);
            // Zero gets the success colour; only negative values get the danger colour.
            label.TextColor = label.Value < 0
                ? GetColor("danger", Color.FromHex("#C62828"))
                : GetColor("success", Color.FromHex("#2E7D32"));
        }

        private static Color GetColor(string key, Color fallback)
        {
            object value;
            // Uses the fallback when no application is running or the key is missing or not a
            // Color.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value) && value is Color)
                return (Color)value;
            return fallback;
        }
    }
}
