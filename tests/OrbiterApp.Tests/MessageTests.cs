/*
 * Drives the Messages tab end to end. Each test signs a member in through OpenInbox, acts through
 * helpers that find views under the shown page and invoke them on the main thread, and then checks
 * both the screen and the server data in Stargazers. Rows, Bubbles and Weight read inbox and
 * conversation state. Swipe, ViewProfile and the dialog answers queued by Answer drive the row
 * menus, so answers must be queued before the action that opens the dialog. SendAs posts as
 * another member to produce the live updates that the inbox, badge and open conversation must
 * show.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Acr.UserDialogs;
using Host;
using OrbiterApp.Controls;
using OrbiterApp.Fragments;
using OrbiterApp.Models;
using OrbiterApp.Pages;
using Plugin.Badge.Abstractions;
using Xamarin.Forms;
using Xunit;
using TabbedPage = OrbiterApp.Pages.TabbedPage;

namespace OrbiterApp.Tests
{
	/// <summary>The inbox, conversations, replies and live updates (J32, J33, J35-J37).</summary>
	public class MessageTests : AppTest, IDisposable
	{
		/// <summary>
		/// The app of the current sign-in. It is null before OpenInbox and after Dispose, which is
		/// how Dispose knows there is nothing to tear down.
		/// </summary>
		App app;

		/// <summary>
		/// The app leaves the phone as its process ends: pages drop their subscriptions and the live
		/// connection closes, so no page of this test answers a later test's events.
		/// </summary>
		public void Dispose()
		{
			// OpenInbox calls Dispose before every sign-in, and xUnit calls it again at the end,
			// so it must accept having nothing to clean up.
			if (app == null)
				return;
			// This touches pages, so it runs on the main thread, and it runs before the sleep
			// while the app is still alive.
			OnMain(() => app.AccountService.CleanUpSmartContentPages());
			Phone.Sleep();
			// Clearing the field turns a second Dispose, such as the one after a test that already
			// called it, into a no-op.
			app = null;
		}

		TabbedPage Tabs => (TabbedPage)app.MainPage;
		/// <summary>
		/// Single throws unless exactly one tab carries this StyleId.
		/// </summary>
		NavigationPage MessagesTab => (NavigationPage)OnMain(() => Tabs.Children.Single(c => c.StyleId == "MESSAGES_TAB"));

		/// <summary>From the start: signs in, closes what's new and opens the Messages tab.</summary>
		void OpenInbox(string user = "vega", string password = "Lyra#2026")
		{
			// Tears down the app of an earlier OpenInbox in the same test, so two apps never
			// answer the same events.
			Dispose();
			app = SignedIn(user, password);
			OnMain(() => Tabs.CurrentPage = MessagesTab);
			WaitFor(() => Shown is MessagesPage, "the inbox");
		}

		/// <summary>The inbox rows on screen, in the list's order.</summary>
		static Message[] Rows() => OnMain(() =>
		{
			// Only items whose SwipeView is in the visual tree count, which excludes Items that
			// are filtered out or not yet rendered. The set gives a quick membership check, while
			// the order still comes from Items.
			var shown = Phone.Descendants(Shown).OfType<SwipeView>().Select(s => s.BindingContext).ToHashSet();
			return ((MessagesPage)Shown).Items.Where(shown.Contains).ToArray();
		});

		/// <summary>Whether the list's header shows that panel title (an empty state or an error).</summary>
		static bool ShowsPanel(string title) => OnScreen().OfType<Label>().Any(l => l.Text == title && l.IsVisible);

		/// <summary>
		/// Compares user names in order and exactly, so WaitForRows("cassie") keeps waiting while
		/// orion's row is still shown.
		/// </summary>
		static void WaitForRows(params string[] names) =>
			WaitFor(() => Rows().Select(m => m.Member.UserName).SequenceEqual(names), "rows " + string.Join(", ", names));

		/// <summary>Swipes the row and taps its delete (0) or more (1) item.</summary>
		static void Swipe(string user, int item) => OnMain(() =>
			((ISwipeItem)Phone.Descendants(Shown).OfType<SwipeView>().First(s => (s.BindingContext as Message)?.Member.UserName == user).RightItems[item]).OnInvoked());

		/// <summary>
		/// The text is set first so that pressing the search button searches for it.
		/// </summary>
		static void Search(string text) => OnMain(() =>
		{
			var bar = Shown.FindByName<SmartSearchBar>("SearchBar");
			bar.Text = text;
			((ISearchBarController)bar).OnSearchButtonPressed();
		});

		/// <summary>
		/// A section is the tappable StackLayout whose label has that StyleId, and the tap goes to
		/// the layout, not the label.
		/// </summary>
		static void TapSection(string name) => Tap(Find<StackLayout>(s => s.GestureRecognizers.Any() && s.Children.OfType<Label>().Any(l => l.StyleId == name)));

		/// <summary>
		/// Raises the list's item tap with the Message taken from Rows, so the row must already be
		/// on screen.
		/// </summary>
		static void OpenRow(string user) => OnMain(() =>
			Phone.Descendants(Shown).OfType<SmartFlowListView>().First().SendItemTapped(Rows().First(m => m.Member.UserName == user)));

		/// <summary>
		/// The cast throws unless a conversation is shown, so callers wait for one first.
		/// </summary>
		static ConversationPage Conversation => (ConversationPage)Shown;

		/// <summary>
		/// Own items get a "me: " prefix and photo items read "photo", so an own text "Hi" gives
		/// "me: Hi".
		/// </summary>
		static string[] Bubbles() => OnMain(() => Conversation.Items.Select(i => (i.IsFromMe ? "me: " : "") + (i.IsPhoto ? "photo" : i.Text)).ToArray());

		/// <summary>Waits until the conversation shows these bubbles, oldest first, and its list is shown.</summary>
		static void WaitForBubbles(params string[] bubbles) => WaitFor(() => Shown is ConversationPage page && Bubbles().SequenceEqual(bubbles)
			&& page.FindByName<SmartFlowListView>("FlowList").Opacity == 1, "bubbles " + string.Join(" / ", bubbles));

		/// <summary>
		/// Writes into the first editor under the page, which is the reply box of the conversation.
		/// </summary>
		static void Write(string text) => OnMain(() => Phone.Descendants(Shown).OfType<SmartEditor>().First().Text = text);

		static string Written() => OnMain(() => Phone.Descendants(Shown).OfType<SmartEditor>().First().Text);

		/// <summary>Taps the editor's button that shows that icon (send.svg, camera.svg).</summary>
		static void TapIcon(string icon) => Tap(Find<StackLayout>(s => s.GestureRecognizers.Any() && s.Children.OfType<FFImageLoading.Svg.Forms.SvgCachedImage>()
			.Any(i => (i.Source as FFImageLoading.Forms.EmbeddedResourceImageSource)?.Uri.OriginalString.EndsWith(icon) == true)));

		static void TapSend() => TapIcon("send.svg");

		/// <summary>
		/// Only a visible thumbs-up label counts, so a hidden one is never tapped.
		/// </summary>
		static void TapLike() => Tap(Find<Label>(l => l.Text == "👍" && l.IsVisible));

		static void TapCamera() => TapIcon("camera.svg");

		/// <summary>The phone's back button.</summary>
		void Back() => OnMain(() => MessagesTab.SendBackButtonPressed());

		/// <summary>What is on screen, the lists' headers included.</summary>
		static Element[] OnScreen() => OnMain(() => Phone.Descendants(Shown)
			.Concat(Phone.Descendants(Shown).OfType<ListView>().Where(l => l.Header is View).SelectMany(l => Phone.Descendants((View)l.Header))).ToArray());

		/// <summary>
		/// Waits until a matching visible button exists, then finds it again and clicks the first
		/// match. OnScreen includes list headers, so a header button such as "Show older messages"
		/// is found.
		/// </summary>
		static void ClickOnScreen(Func<Button, bool> fits)
		{
			WaitFor(() => OnScreen().OfType<Button>().Any(b => b.IsVisible && fits(b)), "the button");
			OnMain(() => OnScreen().OfType<Button>().First(b => b.IsVisible && fits(b)).SendClicked());
		}

		/// <summary>
		/// Single throws if the user name appears in more than one Message-bound label. The tests
		/// read Bold as unread and None as read.
		/// </summary>
		static FontAttributes Weight(string user) => FindAll<Label>(l => l.Text == user && l.BindingContext is Message).Single().FontAttributes;

		/// <summary>
		/// Answers are queued in the order the dialogs will appear, for example a menu choice
		/// followed by its confirmation.
		/// </summary>
		static void Answer(params string[] answers)
		{
			foreach (var answer in answers)
				UserDialogs.Answers.Enqueue(answer);
		}

		/// <summary>From the inbox row: "..." then View Profile, and the member's profile loads.</summary>
		static void ViewProfile(string user)
		{
			// The answer is queued before the swipe because the more item opens the menu that
			// consumes it.
			Answer("View Profile");
			Swipe(user, 1);
			WaitFor(() => Shown is MemberPage page && page.Member?.UserName == user, "the profile");
		}

		/// <summary>A photo in the phone's album, for "Pick from Album".</summary>
		static void PutInAlbum()
		{
			// CreateDirectory succeeds when the folder already exists and WriteAllBytes overwrites
			// the file, so calling this twice is harmless.
			var album = Directory.CreateDirectory(Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "album"));
			File.WriteAllBytes(Path.Combine(album.FullName, "m31.jpg"), new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 });
		}

		/// <summary>
		/// Single throws if no message has this id.
		/// </summary>
		static Server.Message Convo(int id) => Stargazers.Messages.Single(m => m.Id == id);

		[Fact]
		public void TheInboxListsConversationsNewestFirstWithUnreadAndOnlineAndSearch()
		{
			OpenInbox();

			// Newest first: cassie's conversation comes before orion's.
			WaitForRows("cassie", "orion");
			// Bold marks the unread conversation.
			Assert.Equal(FontAttributes.Bold, Weight("cassie"));
			Assert.Equal(FontAttributes.None, Weight("orion"));
			Assert.True(OnMain(() => Shows("Hi Vera, are you going to the meetup?") && Shows("With a laser collimator, takes five minutes.")));
			// The badge counts unread conversations, and only cassie's is unread.
			WaitFor(() => TabBadge.GetBadgeText(MessagesTab) == "1", "the badge");

			TapSection("Unread");
			WaitForRows("cassie");
			// Changes to the server data are made under its lock, as everywhere in these tests.
			lock (Stargazers)
				Stargazers.Member(3).IsOnline = false;
			// With member 3 offline, only orion is left online.
			TapSection("Online");
			WaitForRows("orion");
			TapSection("All");
			WaitForRows("cassie", "orion");

			// Upper-case "ORI" still matches orion.
			Search("ORI");
			WaitForRows("orion");
		}

		[Fact]
		public void AnEmptyInboxAndASearchWithoutMatchesSayWhy()
		{
			OpenInbox();
			WaitForRows("cassie", "orion");
			Search("zeta");
			WaitFor(() => ShowsPanel("Can't find any matches"), "no matches");
			Assert.Empty(Rows());
			// Clearing the text brings both rows back without pressing search again.
			OnMain(() => Shown.FindByName<SmartSearchBar>("SearchBar").Text = "");
			WaitForRows("cassie", "orion");

			Dispose();
			// A new device folder means the next sign-in starts without the state stored by the
			// earlier app.
			Environment.SetEnvironmentVariable("ORBITER_DEVICE_DIR", Path.Combine(Path.GetTempPath(), "orbiter-tests", Guid.NewGuid().ToString("N")));
			OpenInbox("nova", "Bright#burst");
			WaitFor(() => ShowsPanel("Your mailbox is empty"), "the empty inbox");
			// Another member starts a conversation with member 5, and the row must appear without
			// a reload.
			SendAs("rigel", "Blue#giant", "Message/NewWithMember/5/v2", "Welcome, nova!");
			WaitForRows("rigel");
		}

		[Fact]
		public void OpeningAConversationReadsItOnTheServerAndTheRowTurnsReadOnLeaving()
		{
			OpenInbox();
			WaitForRows("cassie", "orion");
			OpenRow("cassie");

			WaitForBubbles("Hi Vera, are you going to the meetup?");
			// Member 1 is the signed-in member, and opening the conversation marks it read on the
			// server.
			Assert.Contains(1, Convo(404).ReadBy);
			// The badge goes empty once its only unread conversation is read.
			WaitFor(() => TabBadge.GetBadgeText(MessagesTab) == "", "the badge cleared");
			Back();
			// The row's weight is checked only after going back to the inbox.
			WaitFor(() => Shown is MessagesPage && Weight("cassie") == FontAttributes.None, "the row read");
		}

		[Fact]
		public void ALongConversationOpensOnItsNewestPageAndShowsOlderMessages()
		{
			// Adds 18 items after the existing two, 20 in all. i % 2 + 1 makes odd i come from
			// member 2 and even i from member 1, the signed-in "me", and the times rise from 39 to
			// 22 minutes ago.
			lock (Stargazers)
				for (var i = 1; i <= 18; i++)
					Convo(401).Items.Add(new Server.MessageItem { Id = Stargazers.NewId(), From = i % 2 + 1, Text = $"Star {i}", DateCreated = DateTime.UtcNow.AddMinutes(i - 40) });
			OpenInbox();
			WaitForRows("orion", "cassie");
			OpenRow("orion");

			// The first page holds the 14 newest items, Star 5 to Star 18. Even numbers are mine:
			// Star 6 shows as "me: Star 6".
			WaitForBubbles(Enumerable.Range(5, 14).Select(i => (i % 2 == 0 ? "me: " : "") + $"Star {i}").ToArray());
			// Keeps the last collection change so the test can check how the older items arrive.
			System.Collections.Specialized.NotifyCollectionChangedEventArgs inserted = null;
			OnMain(() => ((ConversationPage)Shown).Items.CollectionChanged += (s, e) => inserted = e);
			ClickOnScreen(b => b.Text == "Show older messages");
			WaitFor(() => Bubbles().Length == 20, "the older messages");
			// The 6 older items, the 2 original messages plus Star 1 to 4, must be inserted at
			// index 0 in a single change.
			Assert.Equal((0, 6), (inserted.NewStartingIndex, inserted.NewItems.Count));
			Assert.Equal(new[] { "How do you collimate a Dob?", "me: With a laser collimator, takes five minutes.", "Star 1", "me: Star 2" }, Bubbles().Take(4));
			// The button hides once nothing older is left.
			Assert.False(OnScreen().OfType<Button>().Any(b => b.Text == "Show older messages" && b.IsVisible));
		}

		[Fact]
		public void AProfilesChatButtonOpensTheLastConversationWithThatMember()
		{
			OpenInbox();
			WaitForRows("cassie", "orion");
			ViewProfile("orion");

			// The profile's only toolbar item is the chat button.
			OnMain(() => ((IMenuItemController)Shown.ToolbarItems.Single()).Activate());
			WaitForBubbles("How do you collimate a Dob?", "me: With a laser collimator, takes five minutes.");
			// 401 is the existing conversation with orion.
			Assert.Equal(401, OnMain(() => Conversation.Message.Id));
		}

		[Fact]
		public void RepliesTextAndThumbsUpComeBackAsMineAndDraftsStay()
		{
			OpenInbox();
			WaitForRows("cassie", "orion");
			OpenRow("cassie");
			WaitForBubbles("Hi Vera, are you going to the meetup?");

			Write("Yes, <b>with</b> my scope!");
			TapSend();
			// The text comes back HTML-encoded, so the markup shows literally.
			WaitForBubbles("Hi Vera, are you going to the meetup?", "me: Yes, &lt;b&gt;with&lt;/b&gt; my scope!");
			TapLike();
			WaitForBubbles("Hi Vera, are you going to the meetup?", "me: Yes, &lt;b&gt;with&lt;/b&gt; my scope!", "me: 👍");
			// Sending leaves the conversation read by the sender only.
			Assert.Equal(new[] { 1 }, Convo(404).ReadBy);
			// After a send the editor is null, not an empty string.
			Assert.Null(Written());

			// Text left unsent must survive leaving and reopening the same conversation.
			Write("Bring the red torch");
			Back();
			WaitForRows("cassie", "orion");
			OpenRow("cassie");
			WaitFor(() => Shown is ConversationPage && Written() == "Bring the red torch", "the draft");
		}

		[Fact]
		public void AFirstMessageToAMemberStartsAConversationThatThenTakesPhotos()
		{
			OpenInbox();
			WaitForRows("cassie", "orion");
			ViewProfile("orion");
			Answer("View All Messages");
			// The profile's "..." button opens the menu whose queued answer is "View All
			// Messages", which lists only orion's conversations.
			ClickOnScreen(b => (b.ImageSource as FileImageSource)?.File == "IcDotsHorizJet24F");
			WaitFor(() => Shown is MessagesPage page && page.UserName == "orion", "orion's messages");
			WaitForRows("orion");
			Answer("Delete");
			// Deletes from the filtered list. The delete item asks for confirmation, which takes
			// the queued "Delete".
			Swipe("orion", 0);
			WaitFor(() => Rows().Length == 0, "the conversation deleted");
			// Deleting records member 1 in DeletedBy.
			Assert.Contains(1, Convo(401).DeletedBy);
			Back();
			WaitFor(() => Shown is MemberPage, "the profile");
			// With the old conversation deleted, the chat button opens an empty one.
			OnMain(() => ((IMenuItemController)Shown.ToolbarItems.Single()).Activate());
			// No arguments means waiting for a conversation with no bubbles.
			WaitForBubbles();

			TapCamera();
			// A photo is refused while the conversation has no message yet.
			WaitFor(() => UserDialogs.Shown.Contains("Photos can't be sent first: Please write a message, then you can send a photo."), "the alert");
			// Sending with an empty editor adds nothing, as the next check shows a single bubble.
			TapSend();
			Write("Clear skies tonight?");
			TapSend();
			WaitForBubbles("me: Clear skies tonight?");
			// The first send created a new conversation, the last in the list.
			var message = Stargazers.Messages.Last();
			Assert.Equal(new[] { 1, 2 }, message.Members);
			Assert.Equal(message.Id, OnMain(() => Conversation.Message.Id));

			PutInAlbum();
			Answer("Pick from Album");
			TapCamera();
			WaitForBubbles("me: Clear skies tonight?", "me: photo");
			var photo = Stargazers.Photos.Single(p => p.Id == message.Items.Last().PhotoId);
			Assert.Equal(message.Id, photo.MessageId);
			// The bubble's full-size URL is built from the photo's id.
			Assert.EndsWith($"/photos/{photo.Id}-full.jpg", OnMain(() => Conversation.Items.Last().PhotoFullSizeUrl));
		}

		[Fact]
		public void EmptyTextSendsNothingAndARecipientWhoRefusesPhotosGetsNone()
		{
			lock (Stargazers)
				Stargazers.Member(3).Settings["InboundMessagePhotos"] = false;
			OpenInbox();
			WaitForRows("cassie", "orion");
			OpenRow("cassie");
			WaitForBubbles("Hi Vera, are you going to the meetup?");

			// Text made only of spaces.
			Write("   ");
			TapSend();
			PutInAlbum();
			Answer("Pick from Album");
			TapCamera();
			// The refusal shown is the server's message.
			WaitFor(() => UserDialogs.Shown.Contains("Oops...: cassie doesn't accept photos in messages."), "the server's message");
			// Neither the blank text nor the photo reached the server.
			Assert.Single(Convo(404).Items);
			Assert.Equal(new[] { "Hi Vera, are you going to the meetup?" }, Bubbles());
		}

		[Fact]
		public void InboxActionsDeleteMarkReadOrUnreadAndBlock()
		{
			OpenInbox();
			WaitForRows("cassie", "orion");

			Answer("Mark as Read");
			// Index 1 is the more item. Its menu takes the queued "Mark as Read".
			Swipe("cassie", 1);
			WaitFor(() => Weight("cassie") == FontAttributes.None, "cassie read");
			Assert.Contains(1, Convo(404).ReadBy);
			Answer("Mark as Unread");
			Swipe("orion", 1);
			// Marking as unread turns the row bold and brings the badge back to 1.
			WaitFor(() => Weight("orion") == FontAttributes.Bold, "orion unread");
			Assert.DoesNotContain(1, Convo(401).ReadBy);
			WaitFor(() => TabBadge.GetBadgeText(MessagesTab) == "1", "the badge");

			// The first delete is cancelled at its confirmation, and only the second one removes
			// the row.
			Answer("Cancel");
			Swipe("orion", 0);
			Answer("Delete");
			Swipe("orion", 0);
			WaitForRows("cassie");
			Assert.Contains("Confirmation: Proceed with removal of the conversation with orion?", UserDialogs.Shown);
			Assert.Equal(new[] { 1 }, Convo(401).DeletedBy);

			// First the menu choice, then the confirmation of the block.
			Answer("Block cassie", "Block");
			Swipe("cassie", 1);
			WaitFor(() => UserDialogs.Shown.Contains("Success: The user cassie has been blocked"), "the block");
			Assert.True(Stargazers.Member(1).Blocked.ContainsKey(3));
		}

		[Fact]
		public void APushNotificationOrItsToastOpensTheConversation()
		{
			OpenInbox();
			WaitForRows("cassie", "orion");
			// Moves away from the Messages tab so the notification has to bring it back.
			OnMain(() => Tabs.CurrentPage = Tabs.Children[0]);
			var data = new Dictionary<string, object> { ["messageId"] = "404", ["communityName"] = "Stargazers", ["body"] = "cassie: Hi Vera" };

			// A notification received while the app runs shows a toast instead of opening
			// anything.
			OnMain(() => Plugin.PushNotification.CrossPushNotification.Current.RaiseNotificationReceived(data));
			var toast = UserDialogs.Toasts.Single();
			Assert.Equal("cassie: Hi Vera", toast.Message);
			// Running the toast's action opens the conversation and selects the Messages tab.
			OnMain(() => toast.Action.Action());
			WaitForBubbles("Hi Vera, are you going to the meetup?");
			Assert.Same(MessagesTab, OnMain(() => Tabs.CurrentPage));
			// While that conversation is open, a repeat notification adds no toast.
			OnMain(() => Plugin.PushNotification.CrossPushNotification.Current.RaiseNotificationReceived(data));
			Assert.Single(UserDialogs.Toasts);

			Back();
			OnMain(() => Tabs.CurrentPage = Tabs.Children[0]);
			// An opened notification goes straight to the conversation, with no toast.
			OnMain(() => Plugin.PushNotification.CrossPushNotification.Current.RaiseNotificationOpened(data));
			WaitForBubbles("Hi Vera, are you going to the meetup?");
		}

		[Fact]
		public void LiveUpdatesReachTheInboxTheBadgeAndTheOpenConversation()
		{
			OpenInbox();
			WaitForRows("cassie", "orion");
			WaitFor(() => TabBadge.GetBadgeText(MessagesTab) == "1", "the badge");

			// A reply to conversation 401 moves orion to the top, bold, and raises the badge to 2.
			SendAs("orion", "Belt#3stars", "Message/401/AddReply/v2", "Jupiter is up!");
			WaitForRows("orion", "cassie");
			WaitFor(() => Weight("orion") == FontAttributes.Bold, "orion unread");
			Assert.True(OnMain(() => Shows("Jupiter is up!")));
			WaitFor(() => TabBadge.GetBadgeText(MessagesTab) == "2", "the badge counting orion");

			OpenRow("cassie");
			WaitForBubbles("Hi Vera, are you going to the meetup?");
			// A reply to the open conversation appends a bubble live.
			SendAs("cassie", "W-shape#5", "Message/404/AddReply/v2", "Meet at the observatory");
			WaitForBubbles("Hi Vera, are you going to the meetup?", "Meet at the observatory");

			var status = Find<ConnectionStatusView>().Content;
			Assert.False(OnMain(() => status.IsVisible));
			// Sleep closes the live connection, which shows the banner, and Resume reconnects and
			// hides it.
			Phone.Sleep();
			WaitFor(() => status.IsVisible && ((Label)status).Text == "Disconnected", "the disconnected banner");
			Phone.Resume();
			WaitFor(() => !status.IsVisible, "the connection again");
		}
	}
}
