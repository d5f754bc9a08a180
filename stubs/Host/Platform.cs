// Stand-in for the phone's Xamarin.Forms platform: the services a platform project hands to
// Xamarin.Forms (main thread, timers, sizes, saved Application.Properties) and the app's own
// platform interfaces, as a phone without an OS dark mode implements them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using OrbiterApp.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
	public class PlatformServices : IPlatformServices
	{
		static readonly HttpClient Http = new HttpClient();
		readonly MainThread mainThread;

		public PlatformServices(MainThread mainThread) => this.mainThread = mainThread;

		public bool IsInvokeRequired => !mainThread.IsCurrent;
		public string RuntimePlatform => Device.Android;
		/// <summary>
		/// Always Light here, whereas a real Android platform reports the OS night mode setting.
		/// </summary>
		public OSAppTheme RequestedTheme => OSAppTheme.Light;

		public void BeginInvokeOnMainThread(Action action) => mainThread.Post(action);

		public Ticker CreateTicker() => new TimerTicker(mainThread);

		public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

		public string GetHash(string input) => GetMD5Hash(input);

		public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
		{
			NamedSize.Micro => 10,
			NamedSize.Small or NamedSize.Caption => 12,
			NamedSize.Medium or NamedSize.Subtitle => 17,
			NamedSize.Large => 22,
			NamedSize.Title => 24,
			NamedSize.Body => 16,
			_ => 14,
		};

		public Color GetNamedColor(string name) => Color.Default;

		public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => await Http.GetStreamAsync(uri, cancellationToken);

		public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage();

		public void OpenUriAction(Uri uri) => Xamarin.Essentials.Launcher.OpenAsync(uri);

		public void QuitApplication() { }

		/// <summary>Nothing is drawn: a view's own content takes no room.</summary>
		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));

		/// <summary>
		/// Ticks come from a thread-pool timer and are posted to the main thread, so they are
		/// spaced from the timer's start rather than, as with Android's handler, from the end of
		/// the last callback.
		/// </summary>
		public void StartTimer(TimeSpan interval, Func<bool> callback)
		{
			Timer timer = null;
			timer = new Timer(_ => mainThread.Post(() =>
			{
				if (!callback())
					timer.Dispose();
			}), null, interval, interval);
		}

		class TimerTicker : Ticker
		{
			readonly MainThread mainThread;
			Timer timer;

			public TimerTicker(MainThread mainThread) => this.mainThread = mainThread;

			protected override void EnableTimer() => timer = new Timer(_ => mainThread.Post(() => SendSignals()), null, 16, 16);

			protected override void DisableTimer() => timer?.Dispose();
		}
	}

	/// <summary>The app's own storage: a folder in the device folder.</summary>
	public class FolderStorage : IIsolatedStorageFile
	{
		static string Full(string path) => Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "storage", path);

		public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
		public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
		public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
		public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
		public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
		public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
			return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
		}
	}

	/// <summary>A phone screen of 1080 x 2160 pixels at 3 pixels a unit.</summary>
	public class PhoneDeviceInfo : Xamarin.Forms.Internals.DeviceInfo
	{
		public override Size PixelScreenSize => new Size(1080, 2160);
		public override Size ScaledScreenSize => new Size(360, 720);
		public override double ScalingFactor => 3;
	}

	public class SystemResourcesProvider : ISystemResourcesProvider
	{
		/// <summary>
		/// An empty dictionary here, so the Device.Styles keys that a real platform's resources
		/// provider defines, such as TitleStyle and BodyStyle, are not defined.
		/// </summary>
		public IResourceDictionary GetSystemResources() => new ResourceDictionary();
	}

	/// <summary>Application.Properties, kept in the device folder.</summary>
	public class PropertiesDeserializer : IDeserializer
	{
		static string FilePath => Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "properties.json");

		public Task<IDictionary<string, object>> DeserializePropertiesAsync()
		{
			// Read back through Json.NET, so whole numbers come back as long and objects as
			// JObject, unlike the real store's DataContractSerializer, which keeps the saved
			// types.
			IDictionary<string, object> properties = File.Exists(FilePath)
				? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
				: new Dictionary<string, object>();
			return Task.FromResult(properties);
		}

		public Task SerializePropertiesAsync(IDictionary<string, object> properties)
		{
			lock (this)
				File.WriteAllText(FilePath, JsonConvert.SerializeObject(properties));
			return Task.CompletedTask;
		}
	}

	/// <summary>A phone whose OS has no dark mode setting; theme colours and the status bar are kept as set.</summary>
	public class ThemingProvider : IThemingProvider
	{
		public bool StatusBarHidden { get; private set; }
		public Color[] ThemeColors { get; private set; }

		public bool? IsOsDarkModeEnabled() => null;
		public void HideStatusBar() => StatusBarHidden = true;
		public void ShowStatusBar() => StatusBarHidden = false;
		public void ApplyThemeColors(Color primary, Color accent, bool darkMode) => ThemeColors = new[] { primary, accent };
	}

	/// <summary>The soft keyboard: how often it was hidden is kept.</summary>
	public class KeyboardProvider : IKeyboardProvider
	{
		public int Hidden { get; private set; }
		public double ChromeHeight => 0;
		public void HideKeyboard() => Hidden++;
	}
}
