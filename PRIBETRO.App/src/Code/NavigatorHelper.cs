using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PRIBETRO.App.Models.Permission;
using PRIBETRO.App.Services;
using Xamarin.Forms;

namespace PRIBETRO.App.Code
{
    /// <summary>
    /// Keeps the pages already built for the detail area, so NavigationService can show them
    /// again instead of building new ones.
    /// </summary>
    public static class NavigatorHelper
    {
        private static readonly List<Page> stack = new List<Page>();

        public static IEnumerable<Page> Stack => stack.ToList();

        /// <summary>
        /// A navigation page stands for the page it shows, so one with other pages pushed on top of that page
        /// is not reused (NavigationService resumes its CurrentPage).
        /// </summary>
        private static Type PageType(Page page) =>
            page is NavigationPage navigationPage ? navigationPage.CurrentPage.GetType() : page.GetType();

        public static bool PageExistsInStack(Type type) => stack.Any(page => PageType(page) == type);

        public static Page GetPage(Type type) => stack.First(page => PageType(page) == type);

        public static Page GetInstancePage(Type type) => (Page)Activator.CreateInstance(type);

        /// <summary>
        /// Replaces the page kept for the same type, if any.
        /// </summary>
        public static void SetPageInStack(Page page)
        {
            stack.RemoveAll(kept => PageType(kept) == PageType(page));
            stack.Add(page);
        }

        /// <summary>
        /// Menu items the user may not see in the person group: the statement needs the bank
        /// statement permission.
        /// </summary>
        public static async Task<List<MenuItems>> GetItemsInMenuToRemove(long personGroupId)
        {
            var itemsToRemove = new List<MenuItems>();
            var permission = await PermissionService.CheckPermissionAsync(new CheckPermissionModel
            {
                SocialSecurity = LoginProvider.SocialSecurity,
                PersonGroupId = personGroupId
            });

            if (permission == null || !permission.Success || !permission.HasAccessToViewBankStatementPortal)
                itemsToRemove.Add(MenuItems.Extract);

            return itemsToRemove;
        }
    }
}
