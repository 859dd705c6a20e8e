/*
 * Switches the detail area of the app's master-detail page to a requested page type. SetMainPage
 * reuses a navigation page that NavigatorHelper already keeps for that type and calls OnResume on
 * its current page. Otherwise it builds a new themed navigation page, registers it with
 * NavigatorHelper and calls OnLoad, so each page type gets only one instance that later calls
 * reuse.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Views;
using Xamarin.Forms;

namespace PRIBETRO.App.Services
{
    public static class NavigationService
    {
        /// <summary>
        /// Roteia para página de erro.
        /// </summary>
        /// <param name="jsonBase"></param>
        public static void GoToErrorPage(JsonBase jsonBase)
        {
            // Passes the reply straight to BaseContentPage, which decides whether to show the
            // error page.
            BaseContentPage.CheckPageError(jsonBase);
        }

        /// <summary>
        /// Coloca no Main a página escolhida para navegar.
        /// </summary>
        /// <param name="parameters"></param>
        public static void SetMainPage<T>(params NavigationParam[] parameters) where T : Page
        {
            //caso a página já existe na pilha
            if (NavigatorHelper.PageExistsInStack(typeof(T)))
            {
                // The stored page must be a NavigationPage, or this cast throws
                // InvalidCastException.
                var navigationPage = (NavigationPage)NavigatorHelper.GetPage(typeof(T));

                // Only BaseContentPage and BaseTabbedPage get the parameters; any other page type
                // is shown without a callback.
                if (navigationPage.CurrentPage is BaseContentPage)
                    ((BaseContentPage)navigationPage.CurrentPage).OnResume(parameters);

                else if (navigationPage.CurrentPage is BaseTabbedPage)
                    ((BaseTabbedPage)navigationPage.CurrentPage).OnResume(parameters);

                App.MasterDetailPage.Detail = navigationPage;
            }
            else  //caso a página não exite na pilha
            {
                var navigationPage = new NavigationPage(NavigatorHelper.GetInstancePage(typeof(T)))
                {
                    // The resource is unboxed as a Color, so "primary-color" must hold a Color
                    // value.
                    BarBackgroundColor = (Color)Application.Current.Resources["primary-color"],
                    BarTextColor = Color.White
                };

                // The page is registered before OnLoad, so the next call for this type takes the
                // resume branch.
                NavigatorHelper.SetPageInStack(navigationPage);

                if (navigationPage.CurrentPage is BaseContentPage)
                    ((BaseContentPage)navigationPage.CurrentPage).OnLoad(parameters);

                else if (navigationPage.CurrentPage is BaseTabbedPage)
                    ((BaseTabbedPage)navigationPage.CurrentPage).OnLoad(parameters);

                App.MasterDetailPage.Detail = navigationPage;
            }
        }

        public static void SetMainPage<T>() where T : Page
        {
            // An explicit null makes the params array itself null rather than empty, so OnLoad and
            // OnResume receive null.
            SetMainPage<T>(null);
        }
    }
}
