using Xamarin.Forms;

namespace PRIBETRO.App
{
    /// <summary>
    /// A round dot or badge: a BoxView whose CornerRadius is half its size (e.g. 6 for a 12-unit
    /// dot). BoxView.CornerRadius already takes a number, from code or XAML.
    /// </summary>
    public class CircleBox : BoxView
    {
    }
}
