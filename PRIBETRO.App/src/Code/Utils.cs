/*
 * Static helpers for Xamarin.Forms input and text. They strip non-digits from an Entry, parse
 * masked money strings, Base64-encode UTF-8 text and check a password against a list of regex
 * patterns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using PRIBETRO.App.Resources;
using Xamarin.Forms;

namespace PRIBETRO.App.Code
{
    public static class Utils
    {
        public static void EntryOnlyNumbers(ref object sender, TextChangedEventArgs e)
        {
            // The sender must be an Entry, because the cast throws for any other type.
            var entry = (Entry)sender;
            var text = e.NewTextValue;

            // A null new text skips the regex and is written back to the Entry as null.
            if (e.NewTextValue != null)
            {
                text = Regex.Replace(text, "[^\\d]", string.Empty);
            }
            entry.Text = text;
        }

        public static decimal GetDecimalFromStringWithMask(string number)
        {
            var strValue = Regex.Replace(number, "[^\\d]", string.Empty);

            // Digits are read as cents, so "1.234,56" becomes 123456 and then 1234.56. A string
            // with no digits makes Convert.ToDecimal throw.
            return Convert.ToDecimal(strValue) / 100;
        }

        public static string EncodingUTF8Base64(string input)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(input));
        }

        public static bool ValidatePasswordWithRegex(string password, List<string> patterns, out string message)
        {
            var isValid = true;

            // The loop stops at the first pattern that fails, and an empty list passes.
            foreach (var pattern in patterns)
            {
                if (!Regex.IsMatch(password, pattern))
                {
                    isValid = false;
                    break;
                }
            }

            message = isValid ? AppMsg.ValidatePasswordSuccessMessage : AppMsg.ValidatePasswordErrorMessage;

            return isValid;
        }
    }
}
