/*
 * Shows a loading overlay popup while a long task runs: callers await Start, do their work, then
 * dispose the returned object. In voice-over mode, Start first speaks a resource message and waits
 * one second. Dispose pops every popup on the stack, not only the overlay.
 */
using System;
using System.Threading.Tasks;
using SELRANEX.Net.DependencyServices;
using Rg.Plugins.Popup.Services;

namespace SELRANEX.Net.View.Pages.Framework
{
    public class LongRunningOperation : IDisposable {
        private LongRunningOperation()
        {
        }

        public static async Task<LongRunningOperation> Start()
        {
            var a11yService  = ServiceContainer.Resolve<IA11yService>();
            await PopupNavigation.Instance.PushAsync(new LoadingOverlay(), true);

            if (a11yService.IsInVoiceOverMode())
            {
                a11yService?.Speak(Resources.Resources.AC026);
                await Task.Delay(1000);
            }
            return new LongRunningOperation();
        }

        public void Dispose()
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                PopupNavigation.Instance.PopAllAsync(true);
            }
        }
    }
}
