/*
 * Marker effect that resolves to the platform effect "OrbiterApp.TransparentRippleCircleEffect".
 */
using Xamarin.Forms;
namespace OrbiterApp.Controls
{
    public class TransparentRippleCircleEffect : RoutingEffect
    {
        public TransparentRippleCircleEffect() : base("OrbiterApp.TransparentRippleCircleEffect")
        {
        }
    }
}
