/*
 * Opens a personal message in the user interface. The message is first selected in
 * BerichtenService. Then, on the main thread, the second tab of the app's tabbed page becomes
 * current. On devices that are not tablets, that tab's navigation stack is also reset and a
 * DetailPage is pushed on top of it.
 */
using System;
using System.Threading.Tasks;
using SELRANEX.Net.Services.Backend.ApiModel.ARB;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.Pages.Berichten;
using Xamarin.Forms;

namespace SELRANEX.Net.Services.Navigation
{
    public class NavigationService
    {
        private static NavigationService _instance;

        private NavigationService()
        {
        }

        public static NavigationService Instance
        {
            get
            {
                // The instance is created on first access and then reused.
                if (_instance == null)
                {
                    _instance = new NavigationService();
                }

                return _instance;
            }
        }

        public async Task OpenPersonalMessage(PersonalMessage message)
        {
            await BerichtenService.Instance.SelectMessage(message.Id);

            Device.BeginInvokeOnMainThread(async () =>
            {
                // Requires MainPage to be a NavigationPage whose current page is a TabbedPage; any
                // other layout makes these casts throw InvalidCastException.
                var mainPage = (TabbedPage)((NavigationPage)Application.Current.MainPage).CurrentPage;

                // Index 1 is the second tab; the push below goes to that same tab.
                mainPage.CurrentPage = mainPage.Children[1];

                //openbericht bij iPad niet openen
                if (Device.Idiom != TargetIdiom.Tablet)
                {
                    // Popping to the root first means the new DetailPage sits directly on the
                    // tab's root page rather than on top of earlier pages.
                    await mainPage.CurrentPage.Navigation.PopToRootAsync();
                    await mainPage.Children[1].Navigation.PushAsync(new DetailPage());
                }
            });
        }
    }
}
