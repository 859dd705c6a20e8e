// Stands in for Xamarin.Forms.Platform.Android's Platform in its role as the application's navigation
// (Application.NavigationProxy.Inner): it keeps the modal pages shown over the main page.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PRIBETRO.Stubs.Host.Platform
{
    public sealed class ModalNavigation : INavigation
    {
        private readonly List<Page> modals = new List<Page>();

        public IReadOnlyList<Page> ModalStack => modals.ToArray();

        public IReadOnlyList<Page> NavigationStack => Array.Empty<Page>();

        public Task PushModalAsync(Page page)
        {
            return PushModalAsync(page, true);
        }

        public Task PushModalAsync(Page page, bool animated)
        {
            // The page is only added to the list and the task completes at once, with the animated
            // flag ignored; Android's platform builds a renderer for the page and shows it over
            // the main page, animated when asked.
            modals.Add(page);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync()
        {
            return PopModalAsync(true);
        }

        public Task<Page> PopModalAsync(bool animated)
        {
            if (modals.Count == 0)
            {
                return Task.FromResult<Page>(null);
            }

            var page = modals[modals.Count - 1];
            modals.RemoveAt(modals.Count - 1);
            return Task.FromResult(page);
        }

        /// <summary>A new main page replaces the whole screen, modal pages included.</summary>
        public void Clear()
        {
            modals.Clear();
        }

        public void InsertPageBefore(Page page, Page before)
        {
            throw Unsupported();
        }

        public Task<Page> PopAsync()
        {
            throw Unsupported();
        }

        public Task<Page> PopAsync(bool animated)
        {
            throw Unsupported();
        }

        public Task PopToRootAsync()
        {
            throw Unsupported();
        }

        public Task PopToRootAsync(bool animated)
        {
            throw Unsupported();
        }

        public Task PushAsync(Page page)
        {
            throw Unsupported();
        }

        public Task PushAsync(Page page, bool animated)
        {
            throw Unsupported();
        }

        public void RemovePage(Page page)
        {
            throw Unsupported();
        }

        private static Exception Unsupported()
        {
            return new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
        }
    }
}
