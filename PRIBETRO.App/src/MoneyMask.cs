/*
 * Formats a MoneyEntry's text as a currency amount while the user types, treating the typed digits
 * as a number with two implied decimal places. The behavior hooks TextChanged on attach and
 * unhooks it on detach. Each change strips the text back to digits, inserts a decimal comma and
 * parses the result into the entry's Value, then writes back a currency-formatted string.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PRIBETRO.App
{
    public class MoneyMask : Behavior<MoneyEntry>
    {
        /// <summary>
        /// Built once per behavior instance from the current culture; its decimal separator
        /// replaces the comma that SetMask inserts before parsing.
        /// </summary>
        private CultureInfo cultureInfo = new CultureInfo(CultureInfo.CurrentCulture.Name);

        protected override void OnAttachedTo(MoneyEntry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(MoneyEntry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        private async void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            var entry = sender as MoneyEntry;

            // Unsubscribed while Text is rewritten, so the assignment does not re-enter this
            // handler; Task.Yield lets the resulting change pass before subscribing again.
            entry.TextChanged -= OnEntryTextChanged;
            try
            {
                entry.Text = SetMask(args.NewTextValue, entry);
            }
            catch (System.FormatException)
            {
                // A parse failure restores the previous text; Value is not assigned on that path,
                // so it keeps its last parsed amount.
                entry.Text = args.OldTextValue;
            }
            await Task.Yield();
            entry.TextChanged += OnEntryTextChanged;
        }

        private string SetMask(string newText, MoneyEntry entry)
        {
            // Empty or null input clears the text without assigning Value.
            if (string.IsNullOrEmpty(newText))
                return string.Empty;

            // Separators and currency symbol characters are dropped so the previously formatted
            // text reduces to raw digits.
            string textClean = newText.Replace(".", "").Replace(",", "");

            foreach (char item in NumberFormatInfo.CurrentInfo.CurrencySymbol.ToCharArray())
                textClean = textClean.Replace(item.ToString(), "");

            string textFinal = string.Empty;
            // When the loop reaches this 1-based position, the comma is prepended before that
            // digit is, so it ends up right after it; for "12345" this is 3.
            var newDecimalSeparatorPosition = textClean.Length - 2;

            IEnumerable<char> reverseTextClean = textClean.ToCharArray().Reverse();
            string textClenRevert = string.Empty;

            foreach (var item in reverseTextClean)
                textClenRevert += item.ToString();

            // Walks right to left, placing "," before the last two digits: "12345" gives "123,45",
            // a two-digit "45" becomes "0,45" and a single "5" becomes "0,05".
            for (var characterPosition = textClenRevert.Length; characterPosition != 0 ; characterPosition--)
            {
                if (characterPosition == newDecimalSeparatorPosition)
                    textFinal = ",".ToString() + textFinal;

                textFinal = textClean[characterPosition - 1].ToString() + textFinal;

                // Short inputs are padded so two decimal digits always follow the comma; each
                // branch fires once, at the final loop step.
                if (textClenRevert.Length == 2 && characterPosition == 1)
                    textFinal = "0" + "," + textFinal;
                else if (textClenRevert.Length == 1)
                    textFinal = "0,0" + textFinal;
            }

            // The fixed comma becomes the culture's decimal separator so the string matches the
            // culture it is parsed with: "123,45" parses to 123.45.
            var value = decimal.Parse(textFinal.Replace(",", cultureInfo.NumberFormat.NumberDecimalSeparator), cultureInfo);
            entry.Value = value;
            // The returned text is the currency symbol followed by the value in N2 format under
            // the current culture.
            return NumberFormatInfo.CurrentInfo.CurrencySymbol + string.Format("{0:N2}", value);           
        }
    }
}
