using Xamarin.Forms;

namespace PRIBETRO.App
{
    /// <summary>
    /// An Entry for an amount of money. MoneyMask formats the text as currency and keeps Value in
    /// step with it.
    /// </summary>
    public class MoneyEntry : Entry
    {
        /// <summary>
        /// The amount shown, set by MoneyMask; 0 until something is typed.
        /// </summary>
        public decimal Value { get; set; }

        public MoneyEntry()
        {
            Keyboard = Keyboard.Numeric;
        }
    }
}
