/*
 * Routes to the platform effect registered as "SELRANEX.StyleFontEffect" and adds no shared
 * behavior.
 */
using Xamarin.Forms;

namespace SELRANEX.Net.View.Effects
{
    public class StyleFontEffect : RoutingEffect
    {
        public StyleFontEffect() : base("SELRANEX.StyleFontEffect") { }        
    }
}
