/*
 * Reports no safe-area insets on Android by returning zero thickness on all four sides.
 */
using SELRANEX.Net.DependencyServices;
using Plugin.CurrentActivity;
using Xamarin.Forms;

namespace SELRANEX.Droid.DependencyServices
{
    public class SafeAreaService : ISafeAreaService
    {
        public Thickness GetSafeArea()
        {
            return new Thickness(0);
        }
    }
}
