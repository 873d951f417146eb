/*
 * Shows modal popups through Rg.Plugins.Popup: alerts closed by one button, and confirmations
 * whose task resolves to true or false. AlertAsync skips an alert when one with the same message,
 * title and button text is already on the popup stack, or was queued within the last two seconds.
 * That history is shared static state, checked and updated under a lock. The alert page is built
 * inside the lock and pushed after it.
 */
namespace SELRANEX.Net.View.Pages.Framework
{
    using SELRANEX.Net.View.ViewModels.Framework;
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Services;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    public static class Dialogs
    {
        /// <summary>
        /// Guards the stack check and AlertHistory together, so two concurrent identical calls
        /// cannot both pass the duplicate checks.
        /// </summary>
        private static readonly object AlertLocker = new object();
        /// <summary>
        /// Alerts queued recently, matched on message, title and button text; entries are removed
        /// only by CleanAlertHistory.
        /// </summary>
        private static readonly List<(DateTime timestamp, string message, string title, string closeButtonText)> AlertHistory = new List<(DateTime timestamp, string message, string title, string closeButtonText)>();
        /// <summary>
        /// Suppression window: an identical alert queued at t=0 is skipped until about t=2s, when
        /// its entry falls below the threshold.
        /// </summary>
        private static readonly TimeSpan AlertHistoryMaximumTimespan = TimeSpan.FromSeconds(2);

        public static Task AlertAsync(string message, string title)
        {
            // Uses the KN010 resource as the button text and runs no action on close.
            return AlertAsync(message, title, Resources.Resources.KN010, null);
        }

        public static async Task AlertAsync(string message, string title, string closeButtonText, Action action = null)
        {
            // Declared outside the lock so it can be pushed after the lock is released; the close
            // command captures this variable and sees the assigned page.
            GenericPopupPage queuedPage = null;
            lock (AlertLocker)
            {
                var stack = PopupNavigation.Instance.PopupStack;
                if (stack.Any())
                {
                    foreach (var popupPage in stack)
                    {
                        if (popupPage.BindingContext is GenericPopupViewModel genericPopupViewModel
                            && genericPopupViewModel.Text == message
                            && genericPopupViewModel.Title == title
                            && genericPopupViewModel.CloseButtonText == closeButtonText)
                        {
                            // dialog is already being shown
                            return;
                        }
                    }
                }

                CleanAlertHistory();

                if (AlertHistory.Any(x => x.message == message && x.title == title && x.closeButtonText == closeButtonText))
                {
                    // dialog has been shown recently.
                    return;
                }

                // Recorded before the page is shown, so the window starts when the alert is
                // queued.
                AlertHistory.Add((DateTime.UtcNow, message, title, closeButtonText));

                queuedPage = new GenericPopupPage(
                    new GenericPopupViewModel
                    {
                        CloseButtonText = closeButtonText,
                        Title = title,
                        Text = message,
                        CloseCommand = new Command(async (obj) =>
                        {
                            // Only this popup is closed, and the action runs only after it is
                            // closed.
                            if (PopupNavigation.Instance.PopupStack.Contains(queuedPage))
                            {
                                await PopupNavigation.Instance.RemovePageAsync(queuedPage);
                            }

                            // Runs even if the page had already been removed by other code.
                            action?.Invoke();
                        })
                    });
            }

            // The push happens outside the lock because await is not allowed inside a lock
            // statement.
            await PopupNavigation.Instance.PushAsync(queuedPage);
        }

        public static Task<bool> ConfirmAsync(string message, string title, string okButtonText, string cancelButtonText)
        {
            // Completes once; a later button press calls TrySetResult, which leaves the first
            // result in place.
            var result = new TaskCompletionSource<bool>();
            var queuedPage = new GenericPopupPage(
                new GenericPopupViewModel
                {
                    CloseButtonText = cancelButtonText,
                    Title = title,
                    Text = message,
                    CloseCommand = new Command(async (obj) =>
                    {
                        if (PopupNavigation.Instance.PopupStack.Count > 0)
                        {
                            // PopAllAsync closes every popup on the stack, including unrelated
                            // alerts, not only this page.
                            await PopupNavigation.Instance.PopAllAsync();
                        }

                        result.TrySetResult(false);
                    }),
                    OkButtonText = okButtonText,
                    OkCommand = new Command(async (obj) =>
                    {
                        if (PopupNavigation.Instance.PopupStack.Count > 0)
                        {
                            await PopupNavigation.Instance.PopAllAsync();
                        }

                        result.TrySetResult(true);
                    })
                });

            // Not awaited; the returned task tracks the user's choice, not the push.
            PopupNavigation.Instance.PushAsync(queuedPage);

            return result.Task;
        }

        private static void CleanAlertHistory()
        {
            DateTime utcNow = DateTime.UtcNow;
            DateTime threshold = utcNow - AlertHistoryMaximumTimespan;

            // Iterates a snapshot because Remove would invalidate enumeration of the list itself;
            // callers hold AlertLocker.
            foreach (var alertHistory in AlertHistory.ToArray())
            {
                // At 10:00:03 the threshold is 10:00:01, so an entry from 10:00:00.5 is removed.
                if (alertHistory.timestamp < threshold)
                {
                    AlertHistory.Remove(alertHistory);
                }
            }
        }
    }
}
