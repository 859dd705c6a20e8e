using Xamarin.Forms;

namespace PRIBETRO.App
{
    /// <summary>
    /// The app's standard button. Its look (corner radius, colours) comes from the buttonStyle style
    /// or from the caller; ItemRadio derives from it.
    /// </summary>
    public class BtnWithBorderRadius : Button
    {
    }
}
