/*
 * Masks a percent entry as the user types: digits are shifted so the last two are decimals, and
 * the parsed number goes into the entry's Value. The handler detaches itself while writing the
 * text and reattaches after Task.Yield, so its own write is not masked again. Text longer than six
 * characters is refused, which caps input at two integer digits.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Globalization;

using Xamarin.Forms;

namespace PRIBETRO.App
{
    public class PercentMask : Behavior<PercentEntry>
    {
        private CultureInfo cultureInfo = new CultureInfo(CultureInfo.CurrentCulture.Name);

        protected override void OnAttachedTo(PercentEntry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(PercentEntry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        private async void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            var entry = sender as PercentEntry;
            entry.TextChanged -= OnEntryTextChanged;
            entry.Text = SetMask(args.NewTextValue, entry, args);
            await Task.Yield();
            entry.TextChanged += OnEntryTextChanged;
        }

        private string SetMask(string newText, PercentEntry entry, TextChangedEventArgs args)
        {
            if (String.IsNullOrEmpty(newText))
            {
                // Cleared text stays empty, and Value is not touched.
                return String.Empty;
            }
            // The user deleted the trailing "%", so one more character is dropped to make the
            // backspace remove a digit. Old "55,55%" with new "55,55" becomes "55,5", which masks
            // to "5,55%".
            if (!newText.Contains("%") && args.OldTextValue != null && args.OldTextValue.Contains("%"))
            {
                newText = newText.Remove(newText.Length - 1);
            }
            // Typing into "55,55%" gives seven characters and is refused. Value is recomputed from
            // the kept text: "5555" divided by 100 gives 55.55.
            if (newText.Length > 6)
            {
                entry.Value = decimal.Parse(args.OldTextValue.Replace(".", "").Replace(",", "").Replace("%", ""), cultureInfo) / 100;
                return args.OldTextValue;
            }

            var newTextValue = newText.Replace(".", "").Replace(",", "").Replace("%", "");

            var result = String.Empty;
            // count is the index before which the comma goes. For example, "0,05%5" strips to
            // "0055", gives count 2, rebuilds as "00,55" and parses as 0.55.
            var count = newTextValue.Length - 2;
            var chars = Enumerable.Reverse(newTextValue.ToCharArray());
            var reversedDigits = String.Empty;
            foreach (var item in chars)
            {
                reversedDigits += item.ToString();
            }
            decimal number;
            for (int i = reversedDigits.Length; i != 0; i--)
            {
                if (i == count)
                {
                    result = "," + result;
                }
                result = newTextValue[i - 1].ToString() + result;

            }
            // Two digits get a leading zero: "45" becomes "0,45", and one digit "5" becomes "0,05".
            if (reversedDigits.Length == 2)
            {
                result = "0," + result;
            }
            else if (reversedDigits.Length == 1)
            {
                result = "0,0" + result;
            }
            number = Decimal.Parse(result.Replace(",", cultureInfo.NumberFormat.NumberDecimalSeparator), cultureInfo);
            entry.Value = number;
            // "{0:N2}" formats in the current culture with two decimals.
            var str = String.Format("{0:N2}", number) + "%";

            return str;
        }
    }
}
