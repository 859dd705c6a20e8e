using PRIBETRO.App.Code;
using Xamarin.Forms;

namespace PRIBETRO.App.Views
{
    /// <summary>
    /// A tabbed page that NavigationService loads and resumes with parameters, as BaseContentPage.
    /// </summary>
    public class BaseTabbedPage : TabbedPage
    {
        public virtual void OnResume(NavigationParam[] parameters)
        {
        }

        public virtual void OnLoad(NavigationParam[] parameters)
        {
        }
    }
}
