/*
 * Adds a bindable ImageColor to Button; this class only stores the value and never reads it.
 */
using Xamarin.Forms;

namespace OrbiterApp.Controls
{
    public class SmartButton : Button
    {
        public static readonly BindableProperty ImageColorProperty = BindableProperty.Create(nameof(ImageColor), typeof(Color), typeof(SmartButton), Color.Default);

        public Color ImageColor
        {
            get => (Color)GetValue(ImageColorProperty);
            set => SetValue(ImageColorProperty, value);
        }
    }
}
