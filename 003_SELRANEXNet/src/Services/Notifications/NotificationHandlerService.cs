/*
 * Routes push notifications. When a notification is opened, its deeplink goes to DeeplinkService.
 * When a notification arrives while the app is running, an alert titled "Bericht ontvangen" is
 * shown. If that notification carries a deeplink, the alert gets an "Openen" button that follows
 * the same path as opening it.
 */
using System;
using System.Threading.Tasks;
using BraroNix.Analytics;
using BraroNix.Notification;
using BraroNix.PinServer;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Services.Deeplinking;
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Forms;

namespace SELRANEX.Net.Services.Notifications
{
    public class NotificationHandlerService
    {
        private static NotificationHandlerService _instance;

        private NotificationHandlerService()
        {
        }

        /// <summary>
        /// The instance is created lazily on first access; the private constructor keeps other code
        /// from building its own.
        /// </summary>
        public static NotificationHandlerService Instance => _instance ?? (_instance = new NotificationHandlerService());

        // Deeplink
        public async Task HandleNotificationOpened(string deeplink)
        {
            try
            {
                // A null or empty deeplink is ignored.
                if (!string.IsNullOrEmpty(deeplink))
                {
                    await DeeplinkService.Instance.DeeplinkReceived(deeplink);
                }
            }
            catch (Exception e)
            {
                // Errors from deeplink handling are logged and not rethrown, so a bad link cannot
                // crash the notification callback.
                Analytics.TrackHandledException(e);
            }
        }

        // Message
        public void HandleNotificationReceived(string deeplink, string message)
        {
            if (!string.IsNullOrEmpty(deeplink))
            {
                // The task returned by AlertAsync is not awaited, so this method returns before
                // the user answers the dialog.
                Dialogs.AlertAsync(message, "Bericht ontvangen", "Openen", async () =>
                {
                    await HandleNotificationOpened(deeplink);
                });
            }
            else
            {
                Dialogs.AlertAsync(message, "Bericht ontvangen");
            }
        }
    }
}
