/*
 * Turns a file name into a file-based ImageSource. A null Source yields null, and on Android
 * hyphens in the name are replaced by underscores before the file is loaded.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrbiterApp.Extensions
{
    [ContentProperty("Source")]
    public class FileImageExtension : IMarkupExtension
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

            if (Device.RuntimePlatform == Device.Android)
            {
                // Android resource file names cannot contain hyphens. For example, "icon-back.png"
                // becomes "icon_back.png". The Source property itself is overwritten with the new
                // name.
                Source = Source.Replace("-", "_");
            }

            return ImageSource.FromFile(Source);
        }
    }
}
