/*
 * Returns the screen's safe-area insets as a Xamarin.Forms Thickness.
 */
using Xamarin.Forms;

namespace SELRANEX.Net.DependencyServices
{
    public interface ISafeAreaService
    {
        Thickness GetSafeArea();
    }
}
