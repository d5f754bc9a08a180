/*
 * Turns a Color into an #AARRGGBB hex string for XAML. Each channel is scaled from 0 to 1 up to 0
 * to 255 and truncated, not rounded.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrbiterApp.Extensions
{
    [ContentProperty("Source")]
    public partial class ColorToHexExtension : IMarkupExtension
    {
        public Color Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // Example: Color(1, 0.5, 0, 1) gives red 255, green 127 (127.5 truncated), blue 0 and
            // alpha 255, which formats as "#FFFF7F00".
            int red = (int)(Source.R * 255.0);
            int green = (int)(Source.G * 255.0);
            int blue = (int)(Source.B * 255.0);
            int alpha = (int)(Source.A * 255.0);
            // Alpha is written first, before red, green and blue.
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", alpha, red, green, blue);
        }
    }
}
