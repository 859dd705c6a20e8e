/*
 * Reformats a money entry on every keystroke so its digits read as an amount with two decimal
 * places, and writes the parsed decimal into the entry's Value. The handler detaches itself,
 * replaces the text with SetMask's result and reattaches, so its own write does not start another
 * pass. SetMask returns the old text to refuse input that is too long, ends in a separator or
 * exceeds MaximumValue.
 */
using System;
using System.Threading.Tasks;
using System.Globalization;
using Xamarin.Forms;
using System.Linq;

namespace PRIBETRO.App
{
    public class EmptyMoneyMask : Behavior<EmptyMoneyEntry>
    {
        /// <summary>
        /// Used only to parse the rebuilt string once its comma is swapped for this culture's
        /// decimal separator.
        /// </summary>
        private CultureInfo cultureInfo = new CultureInfo(CultureInfo.CurrentCulture.Name);

        protected override void OnAttachedTo(EmptyMoneyEntry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(EmptyMoneyEntry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        private async void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            var entry = sender as EmptyMoneyEntry;
            entry.TextChanged -= OnEntryTextChanged;
            entry.Text = SetMask(args.NewTextValue, args.OldTextValue, entry);
            // Reattaching after Task.Yield defers it to a later continuation instead of running
            // inside the text write.
            await Task.Yield();
            entry.TextChanged += OnEntryTextChanged;
        }

        private string SetMask(string newText, string oldText, EmptyMoneyEntry entry)
        {
            if(String.IsNullOrEmpty(newText))
            {
                // Cleared input shows zero rather than an empty field, and the amount follows.
                entry.Value = 0;
                return "0,00";
            }
            if (!String.IsNullOrEmpty(oldText))
            {
                // Once a previous value exists, text longer than nine characters is refused by
                // restoring the old text.
                if (entry.Text.Length > 9)
                {
                    return oldText;
                }
            }

            if (newText.EndsWith(",") || newText.EndsWith("."))
                return oldText;

            // Only digits should remain: separators are stripped, and so is each character of the
            // current culture's currency symbol.
            var newTextValue = newText.Replace(".", "").Replace(",", "");
            foreach (var symbol in NumberFormatInfo.CurrentInfo.CurrencySymbol.ToCharArray())
            {
                newTextValue = newTextValue.Replace(symbol.ToString(), "");
            }

            var result = String.Empty;
            decimal number;
            // count is the index before which the comma goes, leaving the last two digits as
            // cents. For "0,005", the digits "0005" give count 2 and rebuild as "00,05", which
            // parses to 0.05.
            var count = newTextValue.Length - 2;
            var chars = Enumerable.Reverse(newTextValue.ToCharArray());
            var reversedDigits = String.Empty;
            foreach (var item in chars)
            {
                reversedDigits += item.ToString();
            }

            for (int i = reversedDigits.Length; i != 0; i--)
            {
                if (i == count)
                {
                    result = "," + result;
                }
                result = newTextValue[i - 1].ToString() + result;
                // With exactly two digits the loop inserts no comma, so "45" becomes "0,45" here.
                if (reversedDigits.Length == 2 && i == 1)
                {
                    result = "0," + result;
                }

            }
            number = Decimal.Parse(result.Replace(",", cultureInfo.NumberFormat.NumberDecimalSeparator), cultureInfo);
            entry.Value = number;
            var str = String.Format("{0:N2}", number);
            // An amount above the entry's MaximumValue keeps the previous text.
            if (number > entry.MaximumValue)
            {
                return oldText;
            }
            return str;
        }
    }
}
