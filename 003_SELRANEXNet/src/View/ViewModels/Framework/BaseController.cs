using System.Linq;
using System.Threading.Tasks;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.Pages.Toeslagen.Huurtoeslag;
using SELRANEX.Net.View.Pages.Toeslagen.KGB;
using SELRANEX.Net.View.ViewModels.Berichten;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT;
using SELRANEX.Net.View.ViewModels.Toeslagen.Zorgtoeslag;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Framework
{
    /// <summary>
    /// Base of the flow controllers. The Cancel*/Finish* callbacks take the user back to the page
    /// the flow was started from (an allowance overview, the overview tabs or the message); that
    /// page refreshes itself when it appears again.
    /// </summary>
    public abstract class BaseController
    {
        private const string CancelTitle = "Wilt u stoppen?";
        private const string CancelText = "Wat u hebt ingevuld, wordt niet bewaard.";

        protected Page GetCurrentPage()
        {
            return NavigationHelper.GetCurrentPage();
        }

        protected void CancelKotWijziging() => BackTo<KotOverzichtViewModel>();

        protected void FinishKotWijziging() => BackTo<KotOverzichtViewModel>();

        protected void CancelZorgWijziging() => BackTo<ZorgtoeslagOverzichtViewModel>();

        protected void FinishZorgWijziging() => BackTo<ZorgtoeslagOverzichtViewModel>();

        protected async void CancelHuurWijziging() => await CloseUntilPageAsync<HuurtoeslagOverzichtPage>();

        protected async void FinishHuurWijziging() => await CloseUntilPageAsync<HuurtoeslagOverzichtPage>();

        protected async void CancelKgbWijziging() => await CloseUntilPageAsync<KgbOverzichtPage>();

        protected async void FinishKgbWijziging() => await CloseUntilPageAsync<KgbOverzichtPage>();

        /// <summary>
        /// The overview tabs are the root page, whose binding context is the MainViewModel.
        /// </summary>
        protected void CancelInkomenWijzigingFromToeslagenOverzicht() => BackTo<MainViewModel>();

        protected void FinishInkomenWijzigingFromToeslagenOverzicht() => BackTo<MainViewModel>();

        protected void CancelActieberichtWijziging() => BackTo<DetailViewModel>();

        protected void FinishActieberichtWijziging() => BackTo<DetailViewModel>();

        /// <summary>
        /// The older summary flow is the childcare one.
        /// </summary>
        protected void Cancel() => CancelKotWijziging();

        protected void Finish() => FinishKotWijziging();

        /// <summary>
        /// Asks whether the user wants to stop; only a yes goes back to the page of TViewModel.
        /// </summary>
        protected async void CancelWithConfirmation<TViewModel>()
        {
            if (await Dialogs.ConfirmAsync(CancelText, CancelTitle, Resources.Resources.KN001, Resources.Resources.KN002))
            {
                await NavigationHelper.CloseUntilAsync<TViewModel>();
            }
        }

        protected void CancelWithoutConfirmation<TViewModel>() => BackTo<TViewModel>();

        private static async void BackTo<TViewModel>()
        {
            await NavigationHelper.CloseUntilAsync<TViewModel>();
        }

        /// <summary>
        /// Like NavigationHelper.CloseUntilAsync, for an overview page whose view model the code
        /// does not name: removes the pages between it and the top page, then pops the top page.
        /// </summary>
        private static async Task CloseUntilPageAsync<TPage>() where TPage : Page
        {
            var navigation = GetCurrentPageNavigation();
            var target = navigation?.NavigationStack.LastOrDefault(p => p is TPage);
            if (target == null || target == navigation.NavigationStack.Last())
            {
                return;
            }

            while (navigation.NavigationStack[navigation.NavigationStack.Count - 2] != target)
            {
                navigation.RemovePage(navigation.NavigationStack[navigation.NavigationStack.Count - 2]);
            }

            await NavigationHelper.CloseAsync();
        }

        private static INavigation GetCurrentPageNavigation() => NavigationHelper.GetCurrentPage()?.Navigation;
    }
}
