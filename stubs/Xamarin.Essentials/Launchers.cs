// Stand-in for Xamarin.Essentials (a device): the browser, launcher, email, clipboard and vibrator record what they were given.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
	public enum BrowserLaunchMode { SystemPreferred }

	public class BrowserLaunchOptions
	{
		public BrowserLaunchMode LaunchMode { get; set; }
		public Color? PreferredControlColor { get; set; }
	}

	public static class Browser
	{
		// Driver: every address opened in the browser.
		public static readonly List<string> Opened = new List<string>();

		public static Task OpenAsync(string uri) => OpenAsync(uri, new BrowserLaunchOptions());

		public static Task OpenAsync(string uri, BrowserLaunchOptions options)
		{
			Opened.Add(uri);
			return Task.CompletedTask;
		}
	}

	public static class Launcher
	{
		// Driver: every address handed to another app.
		public static readonly List<string> Opened = new List<string>();

		public static Task OpenAsync(string uri)
		{
			Opened.Add(uri);
			return Task.CompletedTask;
		}

		public static Task OpenAsync(Uri uri) => OpenAsync(uri.OriginalString);
	}

	public class EmailMessage
	{
		public string Subject { get; set; }
		public string Body { get; set; }
		public List<string> To { get; set; } = new List<string>();
	}

	public static class Email
	{
		// Driver: every message composed, oldest first.
		public static readonly List<EmailMessage> Outbox = new List<EmailMessage>();

		public static Task ComposeAsync(EmailMessage message)
		{
			Outbox.Add(message);
			return Task.CompletedTask;
		}
	}

	public static class Clipboard
	{
		// Driver: the text on the clipboard.
		public static string Text { get; private set; }

		public static Task SetTextAsync(string text)
		{
			Text = text;
			return Task.CompletedTask;
		}
	}

	public static class Vibration
	{
		// Driver: the length in milliseconds of each vibration.
		public static readonly List<double> Vibrated = new List<double>();

		public static void Vibrate(double duration) => Vibrated.Add(duration);
	}
}
