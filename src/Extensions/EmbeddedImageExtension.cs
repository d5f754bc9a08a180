using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrbiterApp.Extensions
{
    [ContentProperty("Source")]
    public class EmbeddedImageExtension : IMarkupExtension
    {
        public string Source
        {
            get;
            set;
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Source == null)
            {
                return null;
            }

            return ImageSource.FromResource(Source);
        }
    }

    /// <summary>
    /// Converts in one direction only: ConvertBack throws NotImplementedException, so a TwoWay
    /// binding that writes back through this converter fails.
    /// </summary>
    internal class ImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string path = (string)value;
            string Scheme = "resource://";

            if (path.StartsWith(Scheme, StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring(Scheme.Length);
            }

            return ImageSource.FromResource(path);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
