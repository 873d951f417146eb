/*
 * Sets the platform status bar to a given Xamarin.Forms Color.
 */
using Xamarin.Forms;

namespace SELRANEX.Net.Helpers
{
    public interface IStatusBarColorHelper
    {
        void SetStatusBarColor(Color color);
    }
}
