using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using Acr.UserDialogs;
using Host;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OrbiterApp.Tests
{
	/// <summary>
	/// Starts the app on the stand-in phone with a fresh device folder, and works its pages as a
	/// user would. Application.Current is process-wide, so tests run one at a time.
	/// </summary>
	public abstract class AppTest
	{
		protected AppTest()
		{
			// The previous test's app ends first, so that none of its work reaches the new device.
			Phone.End();
			var device = Path.Combine(Path.GetTempPath(), "orbiter-tests", Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("ORBITER_DEVICE_DIR", device);
			UserDialogs.Shown.Clear();
			UserDialogs.Answers.Clear();
			Server.CommunityServer.Start();
			Server.CommunityServer.Reset();
		}

		protected static Server.Community Stargazers => Server.CommunityServer.State.Communities["Stargazers"];

		protected static App StartApp() => Phone.Start();

		protected static Page Shown => Phone.ShownPage;

		protected static T OnMain<T>(Func<T> function) => Phone.MainThread.Invoke(function);

		protected static void OnMain(Action action) => Phone.MainThread.Invoke(action);

		/// <summary>Waits until the condition, read on the main thread, holds.</summary>
		protected static void WaitFor(Func<bool> condition, string what, int seconds = 30)
		{
			var until = DateTime.Now.AddSeconds(seconds);
			while (!OnMain(condition))
			{
				Assert.True(DateTime.Now < until, $"Timed out waiting for {what} on {Phone.ShownPage}; dialogs: {string.Join(" / ", UserDialogs.Shown)}; crashes: {string.Join(" / ", Phone.MainThread.Crashes)}");
				if (Phone.MainThread.IsCurrent)
					Phone.MainThread.RunPending(50);
				else
					Thread.Sleep(50);
			}
		}

		/// <summary>The elements of that type on the shown page that fit.</summary>
		protected static T[] FindAll<T>(Func<T, bool> fits = null) where T : Element =>
			OnMain(() => Phone.Descendants(Phone.ShownPage).OfType<T>().Where(e => fits == null || fits(e)).ToArray());

		protected static T Find<T>(Func<T, bool> fits = null) where T : Element
		{
			T found = null;
			WaitFor(() => (found = Phone.Descendants(Phone.ShownPage).OfType<T>().FirstOrDefault(e => fits == null || fits(e))) != null, typeof(T).Name);
			return found;
		}

		protected static void Tap(View view) => OnMain(() =>
			view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view));

		protected static void Type(string entryName, string text) => OnMain(() =>
			Phone.ShownPage.FindByName<InputView>(entryName).Text = text);

		/// <summary>From the community list: opens the community's page.</summary>
		protected static void OpenCommunity(string community)
		{
			WaitFor(() => Phone.ShownPage is Pages.SwitcherPage, "the community list");
			Tap(Find<FFImageLoading.Forms.CachedImage>(i => (i.BindingContext as Models.Switcher.Community)?.Name == community));
			WaitFor(() => Phone.ShownPage is Pages.CommunityPage, "the community page");
		}

		/// <summary>On the sign-in page: signs in with the name and password.</summary>
		protected static void SignInOnThePage(string userName, string password)
		{
			Type("Username", userName);
			Type("Password", password);
			Click("Sign In");
		}

		/// <summary>From the start: opens the community and signs in with the name and password.</summary>
		protected static void SignIn(string community, string userName, string password)
		{
			OpenCommunity(community);
			Click("Sign In");
			WaitFor(() => Phone.ShownPage is Pages.LoginPage, "the sign-in page");
			SignInOnThePage(userName, password);
		}

		/// <summary>Taps the settings row with that text, as a table renderer reports a row tap.</summary>
		protected static void TapCell(string text) => OnMain(() =>
		{
			var table = Phone.Descendants(Phone.ShownPage).OfType<TableView>().First(t => t.Root.SelectMany(s => s).OfType<TextCell>().Any(c => c.Text == text));
			((ITableViewController)table).Model.RowSelected(table.Root.SelectMany(s => s).OfType<TextCell>().First(c => c.Text == text));
		});

		/// <summary>Taps the tab with that title.</summary>
		protected static void SelectTab(string title) => OnMain(() =>
		{
			var tabs = (TabbedPage)Phone.App.MainPage;
			tabs.CurrentPage = tabs.Children.First(c => c.Title == title);
		});

		/// <summary>From the start: signs in to Stargazers, closes what's new and waits for the newsfeed, the first tab.</summary>
		protected static App SignedIn(string user = "vega", string password = "Lyra#2026")
		{
			var app = StartApp();
			SignIn("Stargazers", user, password);
			CloseWhatsNew();
			WaitFor(() => Phone.ShownPage is Pages.NewsfeedPage, "the newsfeed");
			return app;
		}

		/// <summary>The first sign-in on a device shows what's new; the user closes it.</summary>
		protected static void CloseWhatsNew()
		{
			WaitFor(() => Phone.ShownPage is Pages.WhatsNewPage, "what's new");
			Tap(Find<View>(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()));
			WaitFor(() => !(Phone.ShownPage is Pages.WhatsNewPage), "what's new closed");
		}

		/// <summary>A member sends a text, or with no text a public photo, through the server, as their own app does.</summary>
		protected static void SendAs(string user, string password, string path, string text, byte[] photo = null)
		{
			using var http = new HttpClient { BaseAddress = new Uri("https://www.stargazers.example/api/") };
			http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"{user}:{password}")));
			var response = http.PostAsync(path, photo == null ? new StringContent($"{{\"Text\":\"{text}\"}}", Encoding.UTF8, "application/json")
				: new MultipartFormDataContent { { new ByteArrayContent(photo), "myPhoto", "photo.jpg" } }).Result;
			Assert.True(response.IsSuccessStatusCode, response.Content.ReadAsStringAsync().Result);
		}

		protected static void Click(string text) => OnMain(() =>
			Phone.Descendants(Phone.ShownPage).OfType<Button>().First(b => b.Text == text && b.IsVisible).SendClicked());

		protected static bool Shows(string text) => Phone.Descendants(Phone.ShownPage).Any(e =>
			(e is Label label && (label.Text ?? label.FormattedText?.ToString())?.Contains(text) == true) ||
			(e is Button button && button.Text == text));
	}
}
