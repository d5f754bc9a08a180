// Stand-in for the Akavache package: BlobCache.LocalMachine is a key/value store with expiry, kept as JSON in a file in the device folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace Akavache
{
	public interface IBlobCache
	{
		IObservable<Unit> Vacuum();
		IObservable<Unit> Flush();
		IObservable<Unit> InvalidateAll();
	}

	public static class Registrations
	{
		public static void Start(string appName)
		{
			BlobCache.ApplicationName = appName;
			BlobCache.Open();
		}
	}

	public static class BlobCache
	{
		static IBlobCache localMachine;

		public static string ApplicationName { get; set; }

		public static IBlobCache LocalMachine => localMachine ?? Open();

		internal static IBlobCache Open() => localMachine = new FileBlobCache(Path.Combine(FileSystem.AppDataDirectory, "blobs.json"));
	}

	// Like Akavache, each call does its work at once, whether or not the observable is subscribed.
	internal sealed class FileBlobCache : IBlobCache
	{
		internal sealed class Entry
		{
			public string Json;
			public DateTimeOffset? Expires;
			public bool IsExpired() => Expires != null && Expires <= DateTimeOffset.UtcNow;
		}

		readonly string path;
		readonly Dictionary<string, Entry> entries;

		internal FileBlobCache(string path)
		{
			this.path = path;
			entries = File.Exists(path)
				? JsonConvert.DeserializeObject<Dictionary<string, Entry>>(File.ReadAllText(path))
				: new Dictionary<string, Entry>();
		}

		static IObservable<Unit> Done() => Observable.Return(Unit.Default);

		void Save() => File.WriteAllText(path, JsonConvert.SerializeObject(entries));

		internal bool TryGet(string key, out string json)
		{
			lock (entries)
			{
				json = entries.TryGetValue(key, out var entry) && !entry.IsExpired() ? entry.Json : null;
				return json != null;
			}
		}

		internal void Insert(string key, string json, DateTimeOffset? expires)
		{
			lock (entries)
			{
				entries[key] = new Entry { Json = json, Expires = expires };
				Save();
			}
		}

		public IObservable<Unit> Vacuum()
		{
			lock (entries)
			{
				foreach (var key in entries.Where(e => e.Value.IsExpired()).Select(e => e.Key).ToList())
					entries.Remove(key);
				Save();
			}
			return Done();
		}

		public IObservable<Unit> Flush()
		{
			lock (entries)
				Save();
			return Done();
		}

		public IObservable<Unit> InvalidateAll()
		{
			lock (entries)
			{
				entries.Clear();
				Save();
			}
			return Done();
		}
	}

	public static class JsonSerializationMixin
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None };

		/// <summary>
		/// This stub accepts only its own FileBlobCache and fails the cast on any other IBlobCache,
		/// unlike the package's extension, which works on any IBlobCache.
		/// </summary>
		public static IObservable<T> GetObject<T>(this IBlobCache blobCache, string key) =>
			((FileBlobCache)blobCache).TryGet(key, out var json)
				? Observable.Return(JsonConvert.DeserializeObject<T>(json, settings))
				: Observable.Throw<T>(new KeyNotFoundException($"The given key '{key}' was not present in the cache."));

		public static IObservable<Unit> InsertObject<T>(this IBlobCache blobCache, string key, T value, DateTimeOffset? absoluteExpiration = null)
		{
			((FileBlobCache)blobCache).Insert(key, JsonConvert.SerializeObject(value, settings), absoluteExpiration);
			return Observable.Return(Unit.Default);
		}
	}
}
