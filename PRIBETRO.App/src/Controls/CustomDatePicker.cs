using Xamarin.Forms;

namespace PRIBETRO.App
{
    /// <summary>
    /// The app's date field; a DatePicker whose format and limits the pages set.
    /// </summary>
    public class CustomDatePicker : DatePicker
    {
    }
}
