/*
 * Inverts a color, rescaling bright inputs so their dark inverses are lifted toward mid tones.
 */
using Xamarin.Forms;

namespace OrbiterApp.Helpers
{
    public static class ColorHelpers
    {
        public static Color Invert(this Color color)
        {
            // Gray 0.8 gives 1.4 × (0.8 + 0.2) = 1.4, so its inverse 0.2 becomes 0.28; black gives
            // 0.28, which is raised to 1.
            double cFactor = 1.4 * ((color.R + color.B + color.G) / 3.0 + 0.2);

            if (cFactor < 1 || color == Color.White)
                cFactor = 1;

            double r = 1 - color.R;
            double g = 1 - color.G;
            double b = 1 - color.B;

            return Color.FromRgba(r * cFactor, g * cFactor, b * cFactor, color.A);
        }
    }
}
