// Stand-in for the Plugin.Media package (Xam.Plugin.Media): a phone with no camera whose photo album is the folder "album" in the device folder.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Media
{
	public static class CrossMedia
	{
		public static IMedia Current { get; } = new MediaImplementation();
	}

	public class MediaImplementation : IMedia
	{
		static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp", ".heic" };

		static string AlbumDirectory => Path.Combine(FileSystem.AppDataDirectory, "album");

		public Task<bool> Initialize() => Task.FromResult(true);

		public bool IsCameraAvailable => false;
		public bool IsTakePhotoSupported => true;
		public bool IsPickPhotoSupported => true;

		// As on an Android phone without a camera.
		public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default) =>
			throw new NotSupportedException("This device has no camera.");

		// The user picks the newest image of the album; an empty or missing album leaves nothing to pick, so the picker is cancelled.
		public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default)
		{
			var newest = Directory.Exists(AlbumDirectory)
				? new DirectoryInfo(AlbumDirectory).EnumerateFiles()
					.Where(f => ImageExtensions.Contains(f.Extension.ToLowerInvariant()))
					.OrderByDescending(f => f.LastWriteTimeUtc)
					.FirstOrDefault()
				: null;
			return Task.FromResult(newest == null ? null : new MediaFile(newest.FullName));
		}
	}
}
