/*
 * Marker effect that resolves to the platform effect "OrbiterApp.TransparentRippleEffect".
 */
using Xamarin.Forms;

namespace OrbiterApp.Controls
{
    public class TransparentRippleEffect : RoutingEffect
    {
        public TransparentRippleEffect() : base("OrbiterApp.TransparentRippleEffect")
        {
        }
    }
}
