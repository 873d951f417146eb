/*
 * Sets the status bar colour of the current activity's window from a Xamarin.Forms colour. The
 * assembly attribute registers the class with DependencyService.
 */
using SELRANEX.Net.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

using Xamarin.Forms.Platform.Android;

[assembly: Dependency(typeof(SELRANEX.Droid.DependencyServices.StatusBarColorHelper))]

namespace SELRANEX.Droid.DependencyServices
{
    public class StatusBarColorHelper: IStatusBarColorHelper
    {
        public void SetStatusBarColor(Color color)
        {
            Xamarin.Essentials.Platform.CurrentActivity.Window.SetStatusBarColor(color.ToAndroid());
        }
    }

}
