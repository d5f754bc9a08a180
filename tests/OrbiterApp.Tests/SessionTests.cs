/*
 * UI tests for community pages, sign-in and sign-out, saved favorites under My Communities,
 * switching communities from a notification, account creation and password recovery on web pages,
 * and notices. Tests start the app with StartApp, sometimes twice to check what a fresh start
 * restores. They then check the shown pages, the recorded dialogs, the member's online flag on the
 * server and the account service. The web-page tests post the page's form over HttpClient
 * themselves and then pass the server's redirect to the WebView's navigating event, which the app
 * handles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Acr.UserDialogs;
using Host;
using OrbiterApp.Controls;
using OrbiterApp.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace OrbiterApp.Tests
{
	public class SessionTests : AppTest
	{
		/// <summary>
		/// Signs in member 1 and closes the what's-new screen, so later steps start on the tabs.
		/// </summary>
		static void SignInAsVega(App app)
		{
			SignIn("Stargazers", "vega", "Lyra#2026");
			WaitFor(() => app.MainPage is Pages.TabbedPage, "the tabbed page");
			CloseWhatsNew();
		}

		/// <summary>The "My Communities" icon of a saved community, with its gestures.</summary>
		static (View Icon, GesturesEffect Gestures) Favorite(string community)
		{
			// Needs both the gestures effect and a CredentialsUI binding of that community. The
			// effect is returned so tests can invoke its tap or long press.
			var icon = Find<View>(v => v.Effects.OfType<GesturesEffect>().Any() && (v.BindingContext as SwitcherPage.CredentialsUI)?.CommunityName == community);
			return (icon, icon.Effects.OfType<GesturesEffect>().First());
		}

		[Fact]
		public void ACommunityPageShowsItsCountsLinksAndContact()
		{
			Stargazers.MerchandiseUrl = "";
			StartApp();
			OpenCommunity("Stargazers");
			// Waits until the community page shows 5 members with 2 online.
			WaitFor(() => Shown is CommunityPage page && page.CommunityInfo?.MembersTotal == 5 && page.CommunityInfo.MembersOnline == 2, "the members and online counts");

			TapCell("Find Us on Social Media & More");
			WaitFor(() => Shown is SocialMediaPage, "the social media page");
			Tap(Find<StackLayout>(s => (s.BindingContext as SocialMediaPage.Tile)?.Url == "https://instagram.example/stargazers" && s.GestureRecognizers.Any()));
			Assert.Contains("https://instagram.example/stargazers", Browser.Opened);
			// Three tappable tiles.
			Assert.Equal(3, FindAll<StackLayout>(s => s.BindingContext is SocialMediaPage.Tile && s.GestureRecognizers.Any()).Length);

			OnMain(() => Shown.Navigation.PopAsync());
			WaitFor(() => Shown is CommunityPage, "the community page");
			TapCell("Contact Us");
			// Contact Us composes an email whose body names the community.
			WaitFor(() => Email.Outbox.Any(m => m.Subject == "Request for information" && m.Body.Contains("Community: Stargazers")), "the email");
		}

		[Fact]
		public void SignsInToTheTabbedPageWithTheLiveConnection()
		{
			var app = StartApp();
			SignInAsVega(app);

			Assert.Equal(new[] { "Feeds", "People", "Messages", "Alerts", "Me" }, OnMain(() => ((Pages.TabbedPage)app.MainPage).Children.Select(c => c.Title).ToArray()));
			// The live-connection indicator hides once connected, and the server then marks member
			// 1 online.
			WaitFor(() => app.SignalrClient.IsVisible == false, "the live connection");
			Assert.True(Stargazers.Member(1).IsOnline);
			Assert.Equal(1, app.AccountService.Current.MemberId);
		}

		[Fact]
		public void AWrongOrEmptyPasswordShowsTheServersMessageAndStaysOnTheLoginPage()
		{
			StartApp();
			SignIn("Stargazers", "vega", "wrong");
			WaitFor(() => UserDialogs.Shown.Contains("Oops...: The user name or password is incorrect."), "the alert");
			Assert.IsType<LoginPage>(Shown);

			// Cleared so the second wait needs a new alert.
			UserDialogs.Shown.Clear();
			// An empty password gets the same server message.
			Type("Password", "");
			Click("Sign In");
			WaitFor(() => UserDialogs.Shown.Contains("Oops...: The user name or password is incorrect."), "the alert for the empty password");
			Assert.IsType<LoginPage>(Shown);
		}

		[Fact]
		public void StartsAgainSignedInWithoutASignInCall()
		{
			var app = StartApp();
			SignInAsVega(app);
			// Cleared so a sign-in call on restart would set it true again; the last assert checks
			// that it stays false.
			OnMain(() => Stargazers.Member(1).IsOnline = false);

			app = StartApp();
			// The fresh start opens straight to the tabs from the saved session.
			Assert.IsType<Pages.TabbedPage>(OnMain(() => app.MainPage));
			WaitFor(() => app.SignalrClient.IsVisible == false, "the live connection");
			Assert.False(Stargazers.Member(1).IsOnline);
		}

		[Fact]
		public void SignsOutFromTheMePageAndBackInFromMyCommunities()
		{
			var app = StartApp();
			SignInAsVega(app);
			SelectTab("Me");
			WaitFor(() => Shown is MePage, "the Me page");
			// Confirms the sign-out dialog.
			UserDialogs.Answers.Enqueue("Sign Out");
			TapCell("Sign Out...");
			WaitFor(() => Shown is SwitcherPage, "the community list");
			Assert.False(Stargazers.Member(1).IsOnline);

			var favorite = Favorite("Stargazers");
			// Tapping the saved community signs back in, and the server marks the member online
			// again.
			OnMain(() => favorite.Gestures.InvokeTapped(favorite.Icon));
			WaitFor(() => app.MainPage is Pages.TabbedPage, "the tabbed page again");
			Assert.True(Stargazers.Member(1).IsOnline);
		}

		[Fact]
		public void SwitchingFromTheFeedLogoKeepsTheMemberOnlineAndTheFavorite()
		{
			var app = StartApp();
			SignInAsVega(app);
			var logo = Find<Image>(i => i.Effects.OfType<GesturesEffect>().Any());
			OnMain(() => logo.Effects.OfType<GesturesEffect>().First().InvokeTapped(logo));

			WaitFor(() => Shown is SwitcherPage, "the community list");
			// Switching from the logo leaves the member online on the server while the app is no
			// longer signed in.
			Assert.True(Stargazers.Member(1).IsOnline);
			Assert.False(app.AccountService.IsSignedIn);
			// Favorite finds the icon, so the saved community is kept.
			Favorite("Stargazers");
		}

		[Fact]
		public void AFavoriteWhosePasswordChangedOpensTheLoginPageAndALongPressRemovesIt()
		{
			var app = StartApp();
			SignInAsVega(app);
			// The second start restores the session before the local sign-out.
			app = StartApp();
			OnMain(() => app.AccountService.SignOutAsync(false));
			WaitFor(() => Shown is SwitcherPage, "the community list");
			// Changed on the server, so the saved credentials no longer work.
			OnMain(() => Stargazers.Member(1).Password = "changed elsewhere");

			var favorite = Favorite("Stargazers");
			OnMain(() => favorite.Gestures.InvokeTapped(favorite.Icon));
			WaitFor(() => Shown is LoginPage && UserDialogs.Shown.Contains("Oops...: The user name or password is incorrect."), "the login page");

			OnMain(() => Shown.Navigation.PopAsync());
			WaitFor(() => Shown is SwitcherPage, "the community list");
			// Queued before the long press, which asks for the removal.
			UserDialogs.Answers.Enqueue("Remove");
			favorite = Favorite("Stargazers");
			OnMain(() => favorite.Gestures.InvokeLongPressed(favorite.Icon));
			WaitFor(() => !FindAll<View>(v => (v.BindingContext as SwitcherPage.CredentialsUI)?.CommunityName == "Stargazers").Any(), "the favorite removed");
			Assert.Empty(app.AccountService.Favorites);
		}

		[Fact]
		public void AnotherMemberSigningInAfterASignOutGetsTheirOwnLiveUpdates()
		{
			// Two messages to member 2, orion, from other members, sent before vega signs in.
			SendAs("rigel", "Blue#giant", "Message/NewWithMember/2/v2", "Clear skies tonight?");
			SendAs("cassie", "W-shape#5", "Message/NewWithMember/2/v2", "Meetup at nine");
			var app = StartApp();
			SignInAsVega(app);
			WaitFor(() => ((Pages.TabbedPage)app.MainPage).MessagesBadge == 1, "vega's unread conversations");
			OnMain(() => app.AccountService.SignOutAsync(true));

			SignIn("Stargazers", "orion", "Belt#3stars");
			// Computed on the server; more than one, so it cannot match vega's badge of 1 by
			// chance.
			var orionsUnread = Server.CommunityServer.UnreadMessages(Stargazers, Stargazers.Member(2));
			Assert.True(orionsUnread > 1);
			WaitFor(() => app.MainPage is Pages.TabbedPage tabs && tabs.MessagesBadge == orionsUnread, "orion's unread conversations from the live connection");
		}

		[Fact]
		public void AMessageFromAnotherFavoriteSwitchesToItsCommunityOrSignsOutWhenThatSignInFails()
		{
			var trailblazers = Server.CommunityServer.State.Communities["Trailblazers"];
			// A conversation between members 11 and 12 of Trailblazers, with one item from 12,
			// added under that community's lock.
			var message = new Server.Message { Id = trailblazers.NewId(), Members = new[] { 11, 12 } };
			message.Items.Add(new Server.MessageItem { Id = trailblazers.NewId(), From = 12, Text = "Trail is open", DateCreated = DateTime.UtcNow });
			lock (trailblazers) trailblazers.Messages.Add(message);
			var app = StartApp();
			SignIn("Trailblazers", "hiker", "Summit#8848");
			CloseWhatsNew();
			// Trailblazers is signed in once and out again before Stargazers, so the notification
			// targets a community other than the current one.
			OnMain(() => app.AccountService.SignOutAsync(false));
			SignIn("Stargazers", "vega", "Lyra#2026");
			WaitFor(() => app.MainPage is Pages.TabbedPage, "the tabbed page");
			var stargazersLive = app.SignalrClient;
			WaitFor(() => !stargazersLive.IsVisible, "the live connection");

			// Raises a notification open whose message id and community name are both strings.
			void Opened(string community, int messageId) => OnMain(() => Plugin.PushNotification.CrossPushNotification.Current.RaiseNotificationOpened(
				new Dictionary<string, object> { ["messageId"] = messageId.ToString(), ["communityName"] = community }));
			Opened("Trailblazers", message.Id);
			WaitFor(() => Shown is ConversationPage page && page.Message.Id == message.Id, "the conversation in Trailblazers");
			// Opening a message in another community closes the Stargazers live connection.
			WaitFor(() => stargazersLive.ManagedConnectionState == "Disconnected", "the Stargazers connection closed");

			// With the password changed, the switch back fails, so the app ends on the community
			// list, signed out.
			OnMain(() => Stargazers.Member(1).Password = "changed elsewhere");
			Opened("Stargazers", 404);
			WaitFor(() => Shown is SwitcherPage && UserDialogs.Shown.Contains("Oops...: The user name or password is incorrect."), "the community list and why");
			Assert.False(app.AccountService.IsSignedIn);
		}

		/// <summary>The web view's browser: posts the form of the page it shows and follows no redirect.</summary>
		static HttpResponseMessage PostForm(WebView view, params (string, string)[] fields)
		{
			// Redirects are not followed, so the redirect status and its Location reach
			// FollowRedirect.
			using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
			var url = OnMain(() => ((UrlWebViewSource)view.Source).Url);
			// Fetches the page first and checks that it carries a post form.
			Assert.Contains("<form method=\"post\">", http.GetStringAsync(url).Result);
			return http.PostAsync(url, new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2)))).Result;
		}

		/// <summary>The web view follows the page's redirect, which the app's handler sees first.</summary>
		static void FollowRedirect(WebView view, HttpResponseMessage response)
		{
			Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
			// Location may be relative, so it is resolved against the web view's current URL.
			var url = new Uri(new Uri(OnMain(() => ((UrlWebViewSource)view.Source).Url)), response.Headers.Location).ToString();
			OnMain(() => view.SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, url)));
		}

		[Fact]
		public void CreatesAnAccountAndRecoversALostPasswordOnTheWebPages()
		{
			var app = StartApp();
			OpenCommunity("Stargazers");
			Click("Create Account");
			var register = Find<WebView>();
			Assert.Equal("https://www.stargazers.example/Account/Register?inApp=true", OnMain(() => ((UrlWebViewSource)register.Source).Url));
			// "Vega" is refused though the seeded name is "vega", so the name check ignores case.
			var refused = PostForm(register, ("UserName", "Vega"), ("Password", "Sirius#1"), ("Email", "lyra@mail.example"));
			Assert.Contains("The user name Vega is taken.", refused.Content.ReadAsStringAsync().Result);
			Assert.Contains("valid email", PostForm(register, ("UserName", "lyra"), ("Password", "Sirius#1"), ("Email", "lyra")).Content.ReadAsStringAsync().Result);
			// A valid form redirects, and passing that redirect to the web view returns the app to
			// its sign-in page.
			FollowRedirect(register, PostForm(register, ("UserName", "lyra"), ("Password", "Sirius#1"), ("Email", "lyra@mail.example")));
			WaitFor(() => Shown is LoginPage, "the sign-in page");
			SignInOnThePage("lyra", "Sirius#1");
			CloseWhatsNew();

			OnMain(() => app.AccountService.SignOutAsync(false));
			OpenCommunity("Stargazers");
			Click("Sign In");
			WaitFor(() => Shown is LoginPage, "the sign-in page");
			// A tappable label on the login page opens the lost-password page.
			Tap(Find<Label>(l => l.GestureRecognizers.Any()));
			var lost = Find<WebView>();
			Assert.Equal("https://www.stargazers.example/Account/LostPassword?inApp=true", OnMain(() => ((UrlWebViewSource)lost.Source).Url));
			// The address in different case still finds lyra's account.
			FollowRedirect(lost, PostForm(lost, ("UserNameOrEmail", "LYRA@mail.example")));
			WaitFor(() => Shown is LoginPage && UserDialogs.Shown.Any(s => s.StartsWith("Password Reset Completed")), "the reset alert");
			// Exactly one mail, carrying lyra's new password, which is used for the sign-in below.
			var mail = Stargazers.Mails.Single();
			Assert.Equal(("lyra@mail.example", "lyra"), (mail.To, mail.UserName));
			SignInOnThePage("lyra", mail.Password);
			WaitFor(() => Phone.App.MainPage is Pages.TabbedPage, "the tabbed page");
		}

		[Fact]
		public void NoticesShowOnceForTheAppAndEachTimeForDowntime()
		{
			var app = StartApp();
			WaitFor(() => UserDialogs.Shown.Contains("Announcement: Welcome to the new Gardarex Communities app!"), "the app's notice");
			SignInAsVega(app);
			WaitFor(() => UserDialogs.Shown.Contains("Announcement: Meteor shower this weekend: share your shots!"), "the community's notice");
			// The maintenance notice is shown twice across the start and the sign-in.
			Assert.Equal(2, UserDialogs.Shown.Count(s => s == "Important Announcement: Maintenance tonight from 02:00 to 03:00 UTC."));
			Assert.DoesNotContain(UserDialogs.Shown, s => s.Contains("iPhone") || s.Contains("version 9"));

			UserDialogs.Shown.Clear();
			app = StartApp();
			OnMain(() => app.AccountService.SignOutAsync(false));
			WaitFor(() => Shown is SwitcherPage, "the community list");
			// A fixed pause gives a late dialog time to appear before checking that the app's
			// welcome notice did not show again.
			System.Threading.Thread.Sleep(500);
			Assert.DoesNotContain(UserDialogs.Shown, s => s.Contains("Welcome to the new"));
		}
	}
}
