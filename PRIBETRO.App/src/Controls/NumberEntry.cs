using Xamarin.Forms;

namespace PRIBETRO.App
{
    /// <summary>
    /// An Entry for numbers such as a reference number; the page sets the numeric keyboard and
    /// filters the text.
    /// </summary>
    public class NumberEntry : Entry
    {
    }
}
