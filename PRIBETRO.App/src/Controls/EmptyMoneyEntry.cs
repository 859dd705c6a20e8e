using Xamarin.Forms;

namespace PRIBETRO.App
{
    /// <summary>
    /// An Entry for an amount of money that starts empty. EmptyMoneyMask formats the text without a
    /// currency sign, keeps Value in step with it and refuses amounts above MaximumValue.
    /// </summary>
    public class EmptyMoneyEntry : Entry
    {
        /// <summary>
        /// Whether the amount is shown with the currency sign; the pages set it to False and put the
        /// sign in a label beside the field.
        /// </summary>
        public bool HasSign { get; set; } = true;

        /// <summary>
        /// The largest amount accepted; no limit unless the page sets one.
        /// </summary>
        public decimal MaximumValue { get; set; } = decimal.MaxValue;

        /// <summary>
        /// The amount shown, set by EmptyMoneyMask.
        /// </summary>
        public decimal Value { get; set; }
    }
}
