/*
 * Routes incoming deeplinks to the first registered handler that accepts them, currently the
 * personal-message handler. A link that arrives while the main page is not showing is stored and
 * opened later by HandleDelayedDeeplink; only the most recent pending link is kept.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SELRANEX.Net.Services.Deeplinking.Handlers;
using SELRANEX.Net.View.Pages;
using Xamarin.Forms;

namespace SELRANEX.Net.Services.Deeplinking
{
    public class DeeplinkService
    {
        private static DeeplinkService instance;
        private readonly List<IDeeplinkHandler> _handlers;
        private string _deeplinkForDelayedOpening;

        private DeeplinkService()
        {
            _handlers = new List<IDeeplinkHandler>
            {
                new PersonalMessageDeeplinkHandler()
            };
        }

        public static DeeplinkService Instance => instance ??= new DeeplinkService();

        public async Task DeeplinkReceived(string deeplink)
        {
            // See if mainapp is active (shown in its NavigationPage, as ShowStartPage does), otherwise save deeplink for opening when main app is loaded
            if (Application.Current.MainPage is NavigationPage { CurrentPage: MainPage })
            {
                await OpenDeeplink(deeplink);
            }
            else
            {
                // Overwrites any earlier pending link, so only the latest one is opened later.
                _deeplinkForDelayedOpening = deeplink;
            }
        }

        public async Task HandleDelayedDeeplink()
        {
            try
            {
                if (!string.IsNullOrEmpty(_deeplinkForDelayedOpening))
                {
                    await OpenDeeplink(_deeplinkForDelayedOpening);
                }
            }
            finally
            {
                // The finally block clears the pending link even when the handler throws, so a
                // failing link is not retried on the next call.
                _deeplinkForDelayedOpening = null;
            }
        }

        private async Task OpenDeeplink(string deeplink)
        {
            // Handlers are tried in list order and the first match wins; a link no handler accepts
            // is silently ignored.
            foreach (var deeplinkHandler in _handlers)
            {
                if (deeplinkHandler.CanHandle(deeplink))
                {
                    await deeplinkHandler.Handle(deeplink);
                    return;
                }
            }
        }
    }
}
