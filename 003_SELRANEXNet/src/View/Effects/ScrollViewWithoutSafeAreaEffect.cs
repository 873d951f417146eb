/*
 * Routes to the platform effect registered as "SELRANEX.ScrollViewWithoutSafeAreaEffect" and adds
 * no behavior of its own.
 */
using Xamarin.Forms;

namespace SELRANEX.Net.View.Effects
{
    public class ScrollViewWithoutSafeAreaEffect : RoutingEffect
    {
        public ScrollViewWithoutSafeAreaEffect() : base("SELRANEX.ScrollViewWithoutSafeAreaEffect")
        {
        }
    }
}
