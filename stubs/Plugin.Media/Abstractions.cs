// Stand-in for the Plugin.Media package (Xam.Plugin.Media): its abstractions, the media service, its options and the file it hands back.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
	public interface IMedia
	{
		Task<bool> Initialize();
		bool IsCameraAvailable { get; }
		bool IsTakePhotoSupported { get; }
		bool IsPickPhotoSupported { get; }
		Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default);
		Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default);
	}

	public enum PhotoSize
	{
		MaxWidthHeight,
	}

	public class StoreMediaOptions
	{
		public string Name { get; set; }
	}

	public class StoreCameraMediaOptions : StoreMediaOptions
	{
		public PhotoSize PhotoSize { get; set; }
		public int CompressionQuality { get; set; } = 100;
		public int? MaxWidthHeight { get; set; }
		public bool RotateImage { get; set; } = true;
		public bool SaveToAlbum { get; set; }
	}

	public class PickMediaOptions
	{
		public PhotoSize PhotoSize { get; set; }
		public int CompressionQuality { get; set; } = 100;
		public int? MaxWidthHeight { get; set; }
		public bool RotateImage { get; set; } = true;
	}

	public class MediaFile : IDisposable
	{
		internal MediaFile(string path) => Path = path;

		public string Path { get; }

		// The bytes of the picked image file as the album holds them.
		public Stream GetStreamWithImageRotatedForExternalStorage() => File.OpenRead(Path);

		public void Dispose() { }
	}
}
