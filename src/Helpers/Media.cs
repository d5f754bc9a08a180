/*
 * Takes or picks photos with the Media plugin and uploads them to the backend. Both capture paths
 * initialize the plugin, check its capability flags, and throw with a permissions message when the
 * flag says the action is unavailable. The upload sends the rotated JPEG stream as a multipart
 * part.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using OrbiterApp.Backend;
using System;
using System.Threading.Tasks;
using Refit;

namespace OrbiterApp.Helpers
{
    public static class Media
    {
        public static async Task<MediaFile> TakePhoto()
        {
            // The plugin must be initialized before its capability flags are read.
            await CrossMedia.Current.Initialize();

            if (CrossMedia.Current.IsTakePhotoSupported && CrossMedia.Current.IsCameraAvailable)
            {
                // The photo is scaled so its longer side is at most 2160 pixels, compressed at
                // quality 90, and also saved to the album.
                return await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    Name = "photo.jpg",
                    CompressionQuality = 90,
                    MaxWidthHeight = 9 * 240, // 2160,
                    RotateImage = true,
                    SaveToAlbum = true,
                });
            }

            throw new Exception("Camera not available or access is not authorized. Please check the app's permissions.");
        }

        public static async Task<MediaFile> PickPhoto()
        {
            await CrossMedia.Current.Initialize();

            if (CrossMedia.Current.IsPickPhotoSupported)
            {
                return await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    CompressionQuality = 90,
                    MaxWidthHeight = 9 * 240, // 2160,
                    RotateImage = true
                });
            }

            throw new Exception("Picking a photo from the library is not authorized. Please check the app's permissions.");
        }

        public static async Task UploadPhoto(MediaFile file, bool isPrivate = false, bool isPrimary = false)
        {
            // The part is always sent as "photo.jpg" with an image/jpeg content type, and the
            // stream is rotated for external storage before sending.
            var stream = new StreamPart(file.GetStreamWithImageRotatedForExternalStorage(), "photo.jpg", "image/jpeg");
            await Data.Update(api => api.PhotoUpload(isPrivate, isPrimary, stream));
        }
    }
}
