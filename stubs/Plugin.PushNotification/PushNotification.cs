// Stand-in for the Plugin.PushNotification package: the phone's push registration, with a token made once per device folder and kept
// in a file there, and the notifications it shows; whoever drives the app raises received, opened and action notifications.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Xamarin.Essentials;

namespace Plugin.PushNotification
{
	public delegate void PushNotificationTokenEventHandler(object source, PushNotificationTokenEventArgs e);
	public delegate void PushNotificationDataEventHandler(object source, PushNotificationDataEventArgs e);
	public delegate void PushNotificationResponseEventHandler(object source, PushNotificationResponseEventArgs e);

	public class PushNotificationTokenEventArgs : EventArgs
	{
		public PushNotificationTokenEventArgs(string token) => Token = token;
		public string Token { get; }
	}

	public class PushNotificationDataEventArgs : EventArgs
	{
		public PushNotificationDataEventArgs(IDictionary<string, object> data) => Data = data;
		public IDictionary<string, object> Data { get; }
	}

	public class PushNotificationResponseEventArgs : EventArgs
	{
		public PushNotificationResponseEventArgs(IDictionary<string, object> data) => Data = data;
		public IDictionary<string, object> Data { get; }
	}

	public interface IPushNotification
	{
		string Token { get; }
		event PushNotificationTokenEventHandler OnTokenRefresh;
		event PushNotificationDataEventHandler OnNotificationReceived;
		event PushNotificationResponseEventHandler OnNotificationOpened;
		event PushNotificationResponseEventHandler OnNotificationAction;
		void RegisterForPushNotifications();
		void UnregisterForPushNotifications();
		void ClearAllNotifications();
	}

	public static class CrossPushNotification
	{
		static readonly ConcurrentDictionary<string, PushNotificationManager> Devices = new ConcurrentDictionary<string, PushNotificationManager>();

		// One registration per device folder, so each test's fresh folder gets its own.
		public static PushNotificationManager Current => Devices.GetOrAdd(FileSystem.AppDataDirectory, dir => new PushNotificationManager(dir));
	}

	public class PushNotificationManager : IPushNotification
	{
		readonly string tokenFile;
		readonly List<IDictionary<string, object>> shown = new List<IDictionary<string, object>>();

		// The phone registers on its first start: the token is made once, when the device folder has none.
		internal PushNotificationManager(string deviceDirectory)
		{
			tokenFile = Path.Combine(deviceDirectory, "push-token.txt");
			if(!File.Exists(tokenFile))
				File.WriteAllText(tokenFile, NewToken());
		}

		static string NewToken() =>
			Convert.ToBase64String(RandomNumberGenerator.GetBytes(8)).TrimEnd('=').Replace('+', '-').Replace('/', '_') + ":APA91b"
			+ Convert.ToBase64String(RandomNumberGenerator.GetBytes(100)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

		public string Token => File.ReadAllText(tokenFile);

		public event PushNotificationTokenEventHandler OnTokenRefresh;
		public event PushNotificationDataEventHandler OnNotificationReceived;
		public event PushNotificationResponseEventHandler OnNotificationOpened;
		public event PushNotificationResponseEventHandler OnNotificationAction;

		// Keeps the token while there is one; after an unregister a new one is made and reported.
		public void RegisterForPushNotifications()
		{
			if(Token != "")
				return;
			File.WriteAllText(tokenFile, NewToken());
			OnTokenRefresh?.Invoke(this, new PushNotificationTokenEventArgs(Token));
		}

		public void UnregisterForPushNotifications() => File.WriteAllText(tokenFile, "");

		public void ClearAllNotifications() => shown.Clear();

		// Driver: the notifications shown in the tray, oldest first.
		public IReadOnlyList<IDictionary<string, object>> ShownNotifications => shown;

		// Driver: a push message with this data arrives; the phone shows it and tells the app.
		public void RaiseNotificationReceived(IDictionary<string, object> data)
		{
			shown.Add(data);
			OnNotificationReceived?.Invoke(this, new PushNotificationDataEventArgs(data));
		}

		// Driver: the user taps a notification with this data; it leaves the tray and the app is told.
		public void RaiseNotificationOpened(IDictionary<string, object> data)
		{
			shown.Remove(data);
			OnNotificationOpened?.Invoke(this, new PushNotificationResponseEventArgs(data));
		}

		// Driver: the user taps an action button of a notification with this data; it leaves the tray and the app is told.
		public void RaiseNotificationAction(IDictionary<string, object> data)
		{
			shown.Remove(data);
			OnNotificationAction?.Invoke(this, new PushNotificationResponseEventArgs(data));
		}
	}
}
