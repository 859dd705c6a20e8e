using Xamarin.Forms;

namespace PRIBETRO.App
{
    /// <summary>
    /// The sign-in button of SignIn.xaml; styled there with buttonStyle.
    /// </summary>
    public class BtnLogin : Button
    {
    }
}
