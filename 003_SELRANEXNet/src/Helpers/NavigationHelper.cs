/*
 * Finds the visible page and closes pages in Xamarin.Forms navigation. GetCurrentPage unwraps a
 * TabbedPage's selected tab and then a NavigationPage's top page. CloseUntilAsync removes the
 * pages between the top and the nearest page bound to the requested view model type, then calls
 * CloseAsync, which pops either the open modal or the top page, so the user lands on that view
 * model's page.
 */
using Xamarin.Forms;
using System.Linq;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace SELRANEX.Net.Helpers
{
    public static class NavigationHelper
    {
        public static Page GetCurrentPage()
        {
            Page page = Application.Current.MainPage;
            if (page is TabbedPage)
            {
                page = ((TabbedPage) page).CurrentPage;
            }
            return (page as NavigationPage)?.CurrentPage ?? page;
        }

        public static async Task CloseUntilAsync<TViewmodel>(bool animated = true)
        {
            var vmType = typeof(TViewmodel);
            var page = GetCurrentPage();

            // Nothing changes when no page in the stack has a binding context of exactly that
            // type.
            if (page.Navigation == null ||
                !page.Navigation.NavigationStack.Any(p => p.BindingContext != null && p.BindingContext.GetType() == vmType))
            {
                return;
            }
            
            var stackTellerWaarVanafStoppen = page.Navigation.NavigationStack.Count();
            if (stackTellerWaarVanafStoppen < 2)
            {
                return;
            }
            var stackItem = page.Navigation.NavigationStack[stackTellerWaarVanafStoppen - 2];
            // Example: stack [A(vm), B, C, D]; C is removed, then B, leaving [A, D], and
            // CloseAsync pops D. The count > 2 guard means the bottom page is never removed, even
            // when it is not bound to the type.
            while (stackItem.BindingContext?.GetType() != vmType && stackTellerWaarVanafStoppen > 2)
            {
                page.Navigation.RemovePage(stackItem);
                stackTellerWaarVanafStoppen = page.Navigation.NavigationStack.Count();
                stackItem = page.Navigation.NavigationStack[stackTellerWaarVanafStoppen - 2];
            }
            
            await CloseAsync(animated);
        }     

        public static async Task CloseAsync(bool animated = true)
        {
            var currentPage = GetCurrentPage();
            var currentlyOpenedModal = Application.Current.MainPage?.Navigation?.ModalStack?.LastOrDefault();
            // The modal is popped when it is the current page itself, or is a NavigationPage whose
            // stack holds one page, since a plain pop would have nothing to go back to.
            if (currentlyOpenedModal != null && ((currentlyOpenedModal == currentPage) || (currentlyOpenedModal is NavigationPage modalAsNav && modalAsNav.Navigation?.NavigationStack?.Count == 1)))
            {
                await currentlyOpenedModal.Navigation.PopModalAsync(animated);
                return;
            }
            await currentPage.Navigation.PopAsync(animated);
        }
    }
}
