/*
 * Marker effect that resolves to the platform effect "OrbiterApp.PickerCellEffect".
 */
using Xamarin.Forms;

namespace OrbiterApp.Controls
{
    // https://github.com/xamarin/Xamarin.Forms/issues/6313
    public class PickerCellEffect : RoutingEffect
    {
        public PickerCellEffect() : base("OrbiterApp.PickerCellEffect")
        {
        }
    }
}
