using Xamarin.Forms;

namespace OrbiterApp.Models
{
    /// <summary>
    /// One slide of the premium features carousel; Icon names an svg in the embedded resources.
    /// </summary>
    public class FeatureCard
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Icon { get; set; }
        public Color BackgroundColor { get; set; }

        public string IconFullPath => "resource://OrbiterApp.Resources." + this.Icon + ".svg";
    }
}
