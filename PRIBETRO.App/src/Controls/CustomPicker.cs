using Xamarin.Forms;

namespace PRIBETRO.App
{
    /// <summary>
    /// The app's list field; a Picker whose items the pages fill.
    /// </summary>
    public class CustomPicker : Picker
    {
    }
}
