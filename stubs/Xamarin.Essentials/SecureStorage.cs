// Stand-in for Xamarin.Essentials (a device): secure storage, kept as a JSON file in the device folder.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
	/// <summary>
	/// Values are kept as plain JSON in the device folder here, while Xamarin.Essentials encrypts
	/// them with the platform's keystore.
	/// </summary>
	public static class SecureStorage
	{
		static readonly object gate = new object();

		static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "securestorage.json");

		static Dictionary<string, string> Load() =>
			File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

		static void Save(Dictionary<string, string> values) => File.WriteAllText(FilePath, JsonSerializer.Serialize(values));

		public static Task<string> GetAsync(string key)
		{
			lock (gate)
				return Task.FromResult(Load().TryGetValue(key, out var value) ? value : null);
		}

		public static Task SetAsync(string key, string value)
		{
			lock (gate)
			{
				var values = Load();
				values[key] = value;
				Save(values);
			}
			return Task.CompletedTask;
		}

		public static bool Remove(string key)
		{
			lock (gate)
			{
				var values = Load();
				if (!values.Remove(key))
					return false;
				Save(values);
				return true;
			}
		}

		public static void RemoveAll()
		{
			lock (gate)
				File.Delete(FilePath);
		}
	}
}
