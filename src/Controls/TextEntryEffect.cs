/*
 * Routes to the platform effect "OrbiterApp.TextEntryEffect", carrying border style, width, radius
 * and color, plus a flag for hiding the keyboard accessory.
 */
using Xamarin.Forms;

namespace OrbiterApp.Controls
{
    public class TextEntryEffect : RoutingEffect
    {
        public TextBorderStyle Style { get; set; }
        public double BorderWidth { get; set; }
        public double BorderRadius { get; set; }
        public bool HideKeyboardAccessoryView { get; set; }
        public Color BorderColor { get; set; }

        public TextEntryEffect() : base("OrbiterApp.TextEntryEffect")
        {
        }
    }
}
