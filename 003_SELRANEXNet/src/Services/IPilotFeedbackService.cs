/*
 * Records when the Toeslagen view is shown, and asks for feedback through the given navigation
 * when needed.
 */
using System.Threading.Tasks;

using Xamarin.Forms;

namespace SELRANEX.Net.Services
{
    public interface IPilotFeedbackService
    {
        void RegisterShowingToeslagenView();

        Task AskFeedbackIfNeededAsync(INavigation navigation);
    }
}
