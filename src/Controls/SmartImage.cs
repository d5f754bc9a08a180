/*
 * On Android, hyphens in a file image source's name are replaced with underscores, and the source
 * is assigned back, because Android resource names cannot contain hyphens.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace OrbiterApp.Controls
{
    public class SmartImage : Image
    {
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(Source) && Device.RuntimePlatform == Device.Android && Source is FileImageSource fileImageSource)
            {              
                fileImageSource.File = fileImageSource.File.Replace("-", "_");
                Source = fileImageSource;
            }
        }

    }
}
