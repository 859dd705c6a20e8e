/*
 * Numeric-keyboard entry that starts as a culture-formatted zero followed by "%". Its public
 * decimal Value is kept updated by PercentMask.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PRIBETRO.App
{
    public class PercentEntry : Entry
    {
        public decimal Value;
        private CultureInfo cultureInfo = new CultureInfo(CultureInfo.CurrentCulture.Name);

        public PercentEntry()
        {
            Text = String.Format("{0:N}", 0) + "%";
            Value = 0;
            Keyboard = Keyboard.Numeric;
        }
    }
}
