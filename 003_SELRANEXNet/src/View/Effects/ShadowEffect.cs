/*
 * Routes to the platform effect registered as "SELRANEX.ShadowEffect" and carries radius, color
 * and X/Y offset values. This class only stores those values.
 */
using Xamarin.Forms;

namespace SELRANEX.Net.View.Effects
{
    public class ShadowEffect : RoutingEffect
    {
        public ShadowEffect() : base("SELRANEX.ShadowEffect") { }

        public float Radius { get; set; }
        public Color Color { get; set; }
        public float DistanceX { get; set; }
        public float DistanceY { get; set; }
    }        
}
