// Stand-in for the FFImageLoading package: the image service keeps the keys of what it has cached, in memory and on disk, until invalidated.
using System.Collections.Generic;
using System.Threading.Tasks;
using FFImageLoading.Cache;

namespace FFImageLoading
{
	public interface IImageService
	{
		void InvalidateMemoryCache();
		Task InvalidateCacheAsync(CacheType cacheType);
	}

	public class ImageService : IImageService
	{
		public static IImageService Instance { get; } = new ImageService();

		readonly HashSet<string> memory = new HashSet<string>();
		readonly HashSet<string> disk = new HashSet<string>();

		// Driver members: what is cached now.
		public IReadOnlyCollection<string> MemoryCache { get { lock (memory) return new List<string>(memory); } }
		public IReadOnlyCollection<string> DiskCache { get { lock (disk) return new List<string>(disk); } }

		internal void Add(string key, CacheType? cacheType)
		{
			if (cacheType != CacheType.Disk) lock (memory) memory.Add(key);
			if (cacheType != CacheType.Memory) lock (disk) disk.Add(key);
		}

		public void InvalidateMemoryCache()
		{
			lock (memory) memory.Clear();
		}

		public Task InvalidateCacheAsync(CacheType cacheType)
		{
			if (cacheType != CacheType.Disk) InvalidateMemoryCache();
			if (cacheType != CacheType.Memory) lock (disk) disk.Clear();
			return Task.CompletedTask;
		}
	}
}

namespace FFImageLoading.Cache
{
	public enum CacheType { Memory, Disk, All }
}

namespace FFImageLoading.Work
{
	public interface ITransformation { }

	public enum LoadingPriority { Normal = 0, High = 5 }
}
