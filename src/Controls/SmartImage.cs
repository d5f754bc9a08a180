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

            // On Android, hyphens in file image names become underscores before the source is set
            // again.
            if (propertyName == nameof(Source) && Device.RuntimePlatform == Device.Android && Source is FileImageSource)
            {              
                var ImageFileSource = Source as FileImageSource;
                ImageFileSource.File = ImageFileSource.File.Replace("-", "_");
                Source = ImageFileSource;
            }
        }

    }
}
