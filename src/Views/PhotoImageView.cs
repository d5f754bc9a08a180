/*
 * Shows a Photo as a cached image filled to its bounds, loading its IconUrl with embedded loading
 * and error placeholders.
 */
using System;
using OrbiterApp.Models;
using Xamarin.Forms;
using FFImageLoading.Forms;

namespace OrbiterApp.Views
{
    public class PhotoImageView : CachedImage
    {
        public Photo Photo { get; set; }        
        public PhotoImageView(Photo photo, PhotoSize photoSize)
        {
            this.Photo = photo;
            // Only Icon60 fixes a 60x60 size and downsamples to it; any other size leaves the view
            // sized by its layout.
            if (photoSize == PhotoSize.Icon60)
            {
                this.WidthRequest = 60;
                this.HeightRequest = 60;
                this.DownsampleToViewSize = true;
            }
            
            this.Aspect = Aspect.AspectFill;
            // Reads the Photo property assigned above, so a null photo throws here.
            this.Source = Photo.IconUrl;
            this.BackgroundColor = Color.LightGray;
            this.LoadingPlaceholder = new EmbeddedResourceImageSource(new Uri("resource://OrbiterApp.Resources.loading60.png"));
            this.ErrorPlaceholder = new EmbeddedResourceImageSource(new Uri("resource://OrbiterApp.Resources.loaderror60.png"));
            this.LoadingPriority = FFImageLoading.Work.LoadingPriority.Normal;

        }
    }
}
