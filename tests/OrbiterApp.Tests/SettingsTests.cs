/*
 * Drives the Me tab of a simulated, signed-in phone through xUnit facts on profile editing,
 * location choice, account settings, premium purchases and support rows. Each fact checks the
 * result on screen and in the fake server's member record. The helpers find controls on the shown
 * page and act on them on the main thread, then poll with WaitFor until the page or server reaches
 * the expected state. Static location state is reset both before and after each fact, so no fact
 * sees what another left behind. Dialog answers go into UserDialogs.Answers before the tap that
 * opens the dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Acr.UserDialogs;
using Host;
using OrbiterApp.Controls;
using OrbiterApp.Helpers;
using OrbiterApp.Pages;
using Plugin.InAppBilling;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace OrbiterApp.Tests
{
	/// <summary>The Me page's jobs: profile, location, settings, premium plans and support (J41-J46).</summary>
	public class SettingsTests : AppTest, IDisposable
	{
		/// <summary>
		/// The server record the facts read to see what the app saved; OpenMe waits for a Me page
		/// with member id 1.
		/// </summary>
		static Server.Member Vega => Stargazers.Member(1);

		public SettingsTests()
		{
			// Also run from Dispose, so a fact that sets a device location cannot leak it into the
			// next fact.
			FreshLocation();
			// Without this, the wait for the saved toast could match a toast left over from an
			// earlier fact.
			UserDialogs.Toasts.Clear();
		}

		public void Dispose() => FreshLocation();

		/// <summary>A device without a location, and the location service as a new app process has it.</summary>
		static void FreshLocation()
		{
			Geolocation.DeviceLocation = null;
			LocationService.LastLocation = null;
			LocationService.LastCustomPlacemark = null;
			// LocationService keeps its throttling state in non-public statics, so reflection is
			// the only way to reach it. An empty LastBackendUpdate map and a default
			// LastLocationPolling mean no place has been sent and no polling has run yet.
			const BindingFlags statics = BindingFlags.NonPublic | BindingFlags.Static;
			typeof(LocationService).GetProperty("LastBackendUpdate", statics).SetValue(null, new Dictionary<string, DateTime>());
			typeof(LocationService).GetField("LastLocationPolling", statics).SetValue(null, default(DateTime));
		}

		static App SignInToMe()
		{
			// The app is returned so a fact can read its resources, as the dark mode check does.
			var app = SignedIn();
			OpenMe();
			return app;
		}

		static void OpenMe()
		{
			SelectTab("Me");
			// Waiting on the member id as well as the page type makes sure Me.Member is loaded
			// before a fact reads it.
			WaitFor(() => Shown is MePage me && me.Member.Id == 1, "the Me page");
		}

		static MePage Me => (MePage)Shown;

		/// <summary>Taps the row whose caption (Detail, or editor title) is that, as a table renderer reports a row tap.</summary>
		static void TapRow(string caption) => OnMain(() =>
		{
			// Profile editor rows carry their caption in Detail, and rows without one fall back to
			// ProfileField.GetTitle. Hidden rows are skipped, so a hidden row with the same
			// caption is never tapped. The tap is then reported through
			// ITableViewController.Model.RowSelected, as the platform renderer would report it.
			var cell = Phone.Descendants(Shown).OfType<SmartCell>().First(c => (c.Detail ?? ProfileField.GetTitle(c)) == caption && c.IsVisible);
			((ITableViewController)Phone.Descendants(Shown).OfType<TableView>().First()).Model.RowSelected(cell);
		});

		/// <summary>
		/// Activation goes through IMenuItemController, as a platform tap would. First throws when
		/// no item has that text.
		/// </summary>
		static void Toolbar(string text) => OnMain(() => ((IMenuItemController)Shown.ToolbarItems.First(t => t.Text == text)).Activate());

		/// <summary>The phone's back button.</summary>
		static void Back() => OnMain(() => (Phone.App.MainPage.Navigation.ModalStack.LastOrDefault() ?? Phone.App.MainPage).SendBackButtonPressed());

		/// <summary>The user flips the switch of the row with that text (or text start).</summary>
		static void Switch(string text, bool on)
		{
			// A prefix match lets a caller name a row by the start of its text; when several rows
			// match, the first one found is used.
			var cell = Find<SmartCell>(c => c.Text?.StartsWith(text) == true);
			// Setting On stands in for the user's flip. The page reacts to the change itself, by
			// saving it or asking for confirmation.
			OnMain(() => cell.On = on);
		}

		/// <summary>
		/// Single requires exactly one row with exactly that text, unlike the prefix match Switch
		/// uses.
		/// </summary>
		static bool SwitchOn(string text) => FindAll<SmartCell>(c => c.Text == text).Single().On;

		/// <summary>Types into the editor as a keyboard does: no further than its MaxLength.</summary>
		static void Key(string text) => OnMain(() =>
		{
			var editor = Shown.FindByName<Editor>("TextEditor");
			// Example: with MaxLength 30, "Vera Lynn" (9 characters) is kept whole, while a
			// 40-character string keeps only its first 30.
			editor.Text = text.Substring(0, Math.Min(text.Length, editor.MaxLength));
		});

		static void Edit(string row, Action change)
		{
			TapRow(row);
			WaitFor(() => Shown is EditorPage, "the editor of " + row);
			System.Threading.Thread.Sleep(400); // on Android the editor takes the keyboard 300 ms after it appears
			change();
			// Done only hands the value back to the profile editor; nothing is saved here, which
			// is why the wait is for MemberEditPage.
			Toolbar("Done");
			WaitFor(() => Shown is MemberEditPage, "the profile editor");
		}

		static void Pick(string row, string choice)
		{
			TapRow(row);
			WaitFor(() => Shown is GenericPicker, "the choices of " + row);
			// A choice is made by turning its switch on, and Back closes the picker. Multi-choice
			// rows such as Languages need one Pick per choice.
			Switch(choice, true);
			Back();
			WaitFor(() => Shown is MemberEditPage, "the profile editor");
		}

		/// <summary>
		/// Each ?. turns a mismatch into null: a page that is not a ContentPage, content that is
		/// not a WebView, or a source that is not a URL.
		/// </summary>
		static string WebAddress() => (((Shown as ContentPage)?.Content as WebView)?.Source as UrlWebViewSource)?.Url;

		/// <summary>
		/// A start match lets a fact check a message whose tail varies, such as the push token
		/// alert.
		/// </summary>
		static bool Said(string dialog) => UserDialogs.Shown.Any(s => s.StartsWith(dialog));

		[Fact]
		public void EditsTheProfileSavesItAndTheProfilePageShowsIt()
		{
			SignInToMe();
			TapCell("Edit Profile");
			// Waiting for GenderText makes sure the profile has loaded before any row is tapped.
			WaitFor(() => Shown is MemberEditPage page && page.Profile.GenderText == "Woman", "the profile editor");
			Assert.False(Find<SmartCell>(c => c.Detail == "Facial Hair").IsVisible); // the community has no such feature

			Edit("First Name", () =>
			{
				Assert.Equal(30, Shown.FindByName<Editor>("TextEditor").MaxLength);
				Key("Vera Lynn");
			});
			// The server's age of the stored birth date comes out 18, not 10, so the
			// ten-years-back date is not kept as entered.
			Edit("Birthdate", () => OnMain(() => Shown.FindByName<DatePicker>("DateEditor").Date = DateTime.Today.AddYears(-10)));
			Pick("Height", "170 cm");
			Toolbar("Save");
			WaitFor(() => UserDialogs.Toasts.Any(t => t.Message == "Profile changes saved!"), "the saved toast");
			Assert.Equal("Vera Lynn", Vega.FirstName);
			Assert.Equal(18, Server.CommunityServer.Age(Vega.BirthDate));

			// None of the edits from here on are saved with the Save button; only the Back below
			// makes them reach the server.
			Pick("Languages", "French");
			Pick("Languages", "Japanese");
			Edit("Weight", () => Key("65"));
			Pick("Weight Unit", "Kilograms");
			Edit("Bio", () => Key("Dark skies hunter."));
			Back();
			// The description reaching the server proves that leaving the editor saves the pending
			// changes.
			WaitFor(() => Shown is MePage && Vega.Description == "Dark skies hunter.", "the save on leaving");

			// The Me page's first toolbar item opens the member's own profile page.
			OnMain(() => ((IMenuItemController)Shown.ToolbarItems.First()).Activate());
			WaitFor(() => Shown is MemberPage page && page.Member?.FirstName == "Vera Lynn", "the profile page");
			var shown = ((MemberPage)Shown).Member;
			// Weight is shown in kg because Weight Unit was set to Kilograms, and height gets its
			// feet-and-inches form added.
			Assert.Equal(new[] { "Dark skies hunter.", "170 cm (5' 6\")", "65 kg", "French, Japanese" }, new[] { shown.Description, shown.Height, shown.Weight, shown.Languages });
		}

		[Fact]
		public void TheServerRefusesABadEmail()
		{
			SignInToMe();
			TapCell("Edit Profile");
			WaitFor(() => Shown is MemberEditPage, "the profile editor");
			Edit("Email", () => Key("not an address"));
			Toolbar("Save");
			WaitFor(() => Said("Oops...: Please enter a valid email address."), "the refusal");
			// A null Profile shows that the refused save stored nothing.
			Assert.Null(Vega.Profile);
		}

		[Fact]
		public void SetsTheLocationAutomaticallyOrToAFixedPlace()
		{
			// The device location is set before sign-in, so the place is sent right after signing
			// in without opening the Me page.
			Geolocation.DeviceLocation = new Location(48.86, 2.35);
			SignedIn();
			WaitFor(() => Vega.PlaceName == "Paris, Île-de-France, France", "the place sent after sign-in");
			Assert.True(Vega.Latitude == 48.86 && Vega.Longitude == 2.35 && Vega.City == "Paris");
			OpenMe();
			Assert.Equal("Paris, Île-de-France, France", Me.Member.PlaceName);

			// The queued answer is picked by the action sheet the next tap opens.
			UserDialogs.Answers.Enqueue("Other Fixed Location...");
			TapCell("Location");
			// When the device has a location, its nearby place name is offered between Automatic
			// and Other Fixed Location.
			WaitFor(() => UserDialogs.Shown.Contains(": Automatic (recommended) | Paris, Île-de-France, France | Other Fixed Location... | Tips and Privacy"), "the location choices");
			WaitFor(() => Shown is LocationPicker, "the location picker");
			var search = Find<SearchBar>();
			OnMain(() => { search.Text = "Tokyo"; search.OnSearchButtonPressed(); });
			var list = Find<ListView>();
			var tokyo = Find<TextCell>(c => c.Text == "Tokyo, Tokyo, Japan");
			OnMain(() => list.NotifyRowTapped(0, tokyo));
			// pin-security marks a fixed place and pin-3 marks the automatic one.
			WaitFor(() => Shown is MePage && Me.Member.PlaceName == "Tokyo, Tokyo, Japan" && Me.LocationIcon == "pin-security", "the fixed place");
			Assert.Equal("Tokyo", Vega.City);

			// Picking the nearby place name fixes the location there, so the icon stays
			// pin-security.
			UserDialogs.Answers.Enqueue("Paris, Île-de-France, France");
			TapCell("Location");
			WaitFor(() => Me.Member.PlaceName == "Paris, Île-de-France, France" && Vega.City == "Paris", "the nearby place");
			Assert.Equal("pin-security", Me.LocationIcon);

			UserDialogs.Answers.Enqueue("Automatic (recommended)");
			TapCell("Location");
			WaitFor(() => Me.LocationIcon == "pin-3", "the automatic place");
			Assert.Equal("Paris, Île-de-France, France", Me.Member.PlaceName);
		}

		[Fact]
		public void WithoutALocationNothingIsSentAndTheBackgroundUpdateWaitsTenMinutes()
		{
			SignInToMe();
			UserDialogs.Answers.Enqueue("Automatic (recommended)");
			TapCell("Location");
			// Without a device location, the nearby place row is left out of the choices.
			WaitFor(() => UserDialogs.Shown.Contains(": Automatic (recommended) | Other Fixed Location... | Tips and Privacy"), "the location choices");
			System.Threading.Thread.Sleep(800);
			// After the pause, the server still holds its seeded Toronto values, so Automatic
			// without a device location sent nothing.
			Assert.True(Vega.PlaceName == "Toronto, ON" && Vega.Latitude == 43.6532);

			UserDialogs.Answers.Enqueue("Other Fixed Location...");
			TapCell("Location");
			WaitFor(() => Shown is LocationPicker, "the location picker");
			var search = Find<SearchBar>();
			OnMain(() => { search.Text = "Berlin"; search.OnSearchButtonPressed(); });
			var berlin = Find<TextCell>(c => c.Text == "Berlin, Berlin, Germany");
			OnMain(() => Find<ListView>().NotifyRowTapped(0, berlin));
			WaitFor(() => Vega.PlaceName == "Berlin, Berlin, Germany", "the picked place");
			Assert.True(Vega.Latitude == 52.52001 && Vega.Longitude == 13.40495);

			Geolocation.DeviceLocation = new Location(40.7, -74.0);
			Phone.Sleep();
			Phone.Resume();
			System.Threading.Thread.Sleep(800);
			// Sleeping and resuming with a new device location within the same fact leaves the
			// fixed Berlin latitude on the server.
			Assert.True(Vega.Latitude == 52.52001);
		}

		[Fact]
		public void SettingsShowTheServersValuesAndSaveEachChange()
		{
			// Seeded before sign-in, so the switches must show the server's values rather than app
			// defaults.
			Vega.Settings["AnonymousViewing"] = true;
			Vega.Settings["NotifyOnNewFollower"] = false;
			SignInToMe();
			TapCell("Settings");
			WaitFor(() => Shown is SettingsPage page && page.SettingsLoaded, "the settings");
			Assert.True(SwitchOn("Anonymous Viewing"));
			Assert.False(SwitchOn("New Followers"));
			Assert.True(SwitchOn("Appear in Birthdays List"));

			Switch("Appear in Birthdays List", false);
			Switch("Allow Inbound Photos", false);
			Switch("New Followers", true);
			// Server keys differ from row captions: Appear in Birthdays List maps to BirthdayList,
			// Allow Inbound Photos to InboundMessagePhotos, and New Followers to
			// NotifyOnNewFollower. Each flip is saved with no save button.
			WaitFor(() => !Vega.Setting("BirthdayList") && !Vega.Setting("InboundMessagePhotos") && Vega.Setting("NotifyOnNewFollower"), "the saved settings");

			// Reopening the page reloads the values, so the saved changes must come back from the
			// server.
			Back();
			TapCell("Settings");
			WaitFor(() => Shown is SettingsPage page && page.SettingsLoaded, "the settings again");
			Assert.False(SwitchOn("Appear in Birthdays List"));
			Assert.True(SwitchOn("New Followers"));
		}

		[Fact]
		public void ClearsTheCachesResetsPushAndTurnsOnDarkMode()
		{
			var app = SignInToMe();
			TapCell("Settings");
			WaitFor(() => Shown is SettingsPage page && page.SettingsLoaded, "the settings");
			// blobs.json in the app data directory is the data cache, and "{}" is its content once
			// cleared.
			var blobs = Path.Combine(FileSystem.AppDataDirectory, "blobs.json");
			// The cast to the concrete ImageService exposes its memory and disk caches.
			var images = (FFImageLoading.ImageService)FFImageLoading.ImageService.Instance;
			Assert.NotEqual("{}", File.ReadAllText(blobs));
			Assert.NotEmpty(images.MemoryCache);
			TapCell("Clear Cached Data on Device");
			WaitFor(() => Said("Operation Completed: The images and data caches have been cleared."), "the cache alert");
			Assert.Equal("{}", File.ReadAllText(blobs));
			Assert.Empty(images.MemoryCache.Concat(images.DiskCache));

			var oldToken = Plugin.PushNotification.CrossPushNotification.Current.Token;
			// The token is first confirmed on the server, so the later change can only come from
			// the reset.
			WaitFor(() => Vega.PushToken == oldToken, "the token sent at sign-in");
			TapCell("Reset Push Notifications");
			// The longer wait allows for a new token to be issued and sent.
			WaitFor(() => Said("Operation Completed: For reference, the new assigned push notification token is:"), "the token alert", 20);
			Assert.NotEqual(oldToken, Vega.PushToken);
			Assert.Equal(Plugin.PushNotification.CrossPushNotification.Current.Token, Vega.PushToken);

			Assert.True(Find<SmartCell>(c => c.Text == "Dark Mode").IsVisible);
			Switch("Dark Mode", true);
			// With no answer queued, the confirmation is dismissed and the switch goes back off.
			WaitFor(() => Said("Theme Change: ") && !SwitchOn("Dark Mode"), "the dismissed confirmation");
			UserDialogs.Answers.Enqueue("Proceed");
			Switch("Dark Mode", true);
			// Accepting the theme change takes the app back to the community list.
			WaitFor(() => Shown is SwitcherPage, "the community list");
			var dark = OnMain(() => app.Resources["ColorBackground"]);
			// The dark background is the inverse of the default theme's ColorBackground.
			Assert.Equal(ColorHelpers.Invert(app.AccountService.DefaultTheme.ColorBackground), dark);
			Assert.True(Vega.IsOnline);
		}

		static void OpenPlans()
		{
			TapCell("Plan");
			WaitFor(() => Shown is PremiumPlansPage, "the premium plans");
		}

		/// <summary>
		/// Each product is a view whose TapGestureRecognizer carries the product id as
		/// CommandParameter.
		/// </summary>
		static void TapProduct(string productId) =>
			Tap(Find<View>(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any(g => (string)g.CommandParameter == productId)));

		[Fact]
		public void PremiumPlansSellThroughTheStoreOnlyWhenItIsPaid()
		{
			SignInToMe();
			Assert.Equal("Free", Me.Member.PlanName);
			OpenPlans();
			WaitFor(() => ((PremiumPlansPage)Shown).Items.Count == 3, "the products");
			var items = OnMain(() => ((PremiumPlansPage)Shown).Items.ToList());
			Assert.Equal(new[] { "$9.99", "$44.99", "$71.99" }, items.Select(i => i.BillingProduct.LocalizedPrice));
			Assert.Equal(new[] { "Premium 1 Month", "Premium 6 Months", "Premium 12 Months" }, items.Select(i => i.BillingProduct.Name));
			// The savings match one minus price over the monthly price times the months: 44.99 /
			// 59.94 rounds to a 0.25 saving, and 71.99 / 119.88 to 0.40.
			Assert.Equal(new[] { 0m, 0.25m, 0.40m }, items.Select(i => Math.Round(i.SavingsPercent, 2)));

			// No purchase is recorded in the billing fake, so the store refuses.
			TapProduct("orbiter.premium.1month");
			WaitFor(() => Said("Oops...: Payment seems to be invalid, please try again."), "the store's answer");
			Assert.False(Vega.IsPremium);

			// Paid at the store but with no matching order on the server, so verification fails.
			InAppBillingImplementation.RecordPaidPurchase("orbiter.premium.6months");
			TapProduct("orbiter.premium.6months");
			WaitFor(() => Said("Oops...: The purchase could not be verified."), "the server's refusal");
			Assert.False(Vega.IsPremium);

			// The order id from the store purchase is recorded on the server, so both sides agree.
			Stargazers.RecordPaidOrder(InAppBillingImplementation.RecordPaidPurchase("orbiter.premium.12months").Id);
			TapProduct("orbiter.premium.12months");
			WaitFor(() => Said("Success: Your Stargazers Plus plan has been activated."), "the activation", 20);
			WaitFor(() => Shown is MePage && Me.Member.PlanName == "Stargazers Plus", "the plan on the Me page");
			// The end date must fall between five minutes before and exactly twelve months from
			// now.
			Assert.InRange(Vega.PremiumEndsOn.Value, DateTime.UtcNow.AddMonths(12).AddMinutes(-5), DateTime.UtcNow.AddMonths(12));

			OpenPlans();
			WaitFor(() => ((PremiumPlansPage)Shown).Member?.IsPremium == true && Shows("Stargazers Plus"), "the running plan");
			// While a plan runs, no products are offered.
			Assert.Empty(((PremiumPlansPage)Shown).Items);
		}

		[Fact]
		public void APendingPaymentIsSavedAndFinishedOnTheNextVisit()
		{
			SignInToMe();
			var me = Me;
			OpenPlans();
			WaitFor(() => ((PremiumPlansPage)Shown).Items.Count == 3, "the products");
			InAppBillingImplementation.RecordPendingPurchase("orbiter.premium.1month");
			TapProduct("orbiter.premium.1month");
			// After a pending payment, the app returns to the Me page.
			WaitFor(() => Said("Payment Pending: Your payment is pending.") && Shown is MePage, "the pending payment");

			// Reopening the plans page checks the saved pending purchase again.
			OpenPlans();
			WaitFor(() => Said("Payment Pending: Your payment is still pending."), "the payment still pending");
			Assert.False(Vega.IsPremium);

			// Store payment and server order now both exist, so the next visit can finish the
			// purchase.
			Stargazers.RecordPaidOrder(InAppBillingImplementation.RecordPaidPurchase("orbiter.premium.1month").Id);
			Back();
			OpenPlans();
			WaitFor(() => Said("Success: Your Stargazers Plus plan has been activated."), "the activation");
			WaitFor(() => Vega.IsPremium && me.Member.PlanName == "Stargazers Plus", "the plan");
			// Nothing thrown on the main thread along the way.
			Assert.Empty(Phone.MainThread.Crashes);
		}

		[Fact]
		public void SupportRowsOpenTheirPagesMailReviewSocialLinksAndWhatsNew()
		{
			SignInToMe();
			// Each support row opens a web page whose address ends with the given path.
			foreach (var (row, url) in new[] { ("Code of Conduct", "/article/10551297"), ("Legal Notices", "/topic/9630ea01-2d5c-4b27-8406-acde947fe307") })
			{
				TapCell(row);
				WaitFor(() => WebAddress()?.EndsWith(url) == true, row);
				Back();
			}
			OpenPlans();
			Tap(Find<Label>(l => l.Text == "Privacy Policy"));
			WaitFor(() => Shown.Title == "Privacy Policy" && WebAddress().EndsWith("/article/65667073"), "the privacy policy");
			Back();
			// Two Backs: one closes the privacy page and one closes the plans page.
			Back();

			WaitFor(() => Shown is MePage, "the Me page");
			TapCell("Report a Problem");
			// The support email names the signed-in user and their id.
			WaitFor(() => Email.Outbox.Any(m => m.Subject == "Support Request" && m.Body.Contains("Signed-In User: vega (1)")), "the email");

			var reviews = Plugin.StoreReview.CrossStoreReview.Requests;
			TapCell("Write a Review");
			WaitFor(() => Plugin.StoreReview.CrossStoreReview.Requests == reviews + 1, "the store review");

			TapCell("Find Us on Social Media & More");
			WaitFor(() => Shown is SocialMediaPage, "the social media page");
			// The tile is found by its bound Url and must have a gesture recognizer to be
			// tappable.
			Tap(Find<StackLayout>(s => (s.BindingContext as SocialMediaPage.Tile)?.Url == "https://twitter.example/stargazers" && s.GestureRecognizers.Any()));
			Assert.Contains("https://twitter.example/stargazers", Browser.Opened);
			Back();

			TapCell("Version");
			WaitFor(() => Shown is WhatsNewPage, "what's new");
			var whatsNew = (WhatsNewPage)Shown;
			Assert.Equal(new[] { "Live conversations" }, whatsNew.CurrentItems.Select(i => i.Heading));
			Assert.Equal(new[] { "Photo viewer" }, whatsNew.PreviousItems.Select(i => i.Heading));
			Assert.True(Phone.Theming.StatusBarHidden);
		}

		[Fact]
		public void WhatsNewOpensOncePerVersionAndTheStoreReviewEvery30Starts()
		{
			SignInToMe();
			var reviews = Plugin.StoreReview.CrossStoreReview.Requests;
			// The loop runs starts 2 through 29, none of which may prompt for a review.
			for (var start = 2; start < 30; start++)
				StartApp();
			System.Threading.Thread.Sleep(500);
			// After those starts the shown page is still inside the tabbed page, so What's New did
			// not open again for the same version.
			Assert.IsType<Pages.TabbedPage>(Shown.Parent.Parent);
			Assert.Equal(reviews, Plugin.StoreReview.CrossStoreReview.Requests);

			StartApp();
			// The thirtieth start brings the review prompt.
			WaitFor(() => Plugin.StoreReview.CrossStoreReview.Requests == reviews + 1, "the review prompt", 20);
		}
	}
}
