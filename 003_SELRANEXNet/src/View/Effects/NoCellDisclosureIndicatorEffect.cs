/*
 * Routes to the platform effect registered as "SELRANEX.NoCellDisclosureIndicatorEffect" and adds
 * no behavior of its own.
 */
using Xamarin.Forms;

namespace SELRANEX.Net.View.Effects
{
    public class NoCellDisclosureIndicatorEffect : RoutingEffect
    {
        public NoCellDisclosureIndicatorEffect() : base("SELRANEX.NoCellDisclosureIndicatorEffect")
        {
        }
    }
}
