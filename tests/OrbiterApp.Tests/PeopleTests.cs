/*
 * Covers the People tab and member profiles: the online, nearby, follow, birthday, new-member and
 * visitor lists, member search and its live count, per-device people settings, the server-side My
 * Type filter, follow and block rules, private photo access and paging. A device is the folder in
 * ORBITER_DEVICE_DIR. OtherPhone points it at a new folder and signs in, while BackToPhone
 * restores a saved folder and restarts the app, which is still signed in. Member lists are
 * compared by user name through Listed, in any order, and actions are checked against the member
 * records in Stargazers.
 */
using System;
using System.Linq;
using Acr.UserDialogs;
using FFImageLoading.Forms;
using Host;
using OrbiterApp.Models;
using OrbiterApp.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace OrbiterApp.Tests
{
	public class PeopleTests : AppTest
	{
		/// <summary>
		/// Picks the first tab with that title and fails if none has it.
		/// </summary>
		static void OpenTab(string title) => OnMain(() =>
		{
			var tabs = (Xamarin.Forms.TabbedPage)Phone.App.MainPage;
			tabs.CurrentPage = tabs.Children.First(c => c.Title == title);
		});

		/// <summary>
		/// The label only marks the section. The tap goes to its tappable StackLayout parent.
		/// </summary>
		static void Section(string name) => Tap((View)Find<Label>(l => l.StyleId == name && l.Parent is StackLayout s && s.GestureRecognizers.Any()).Parent);

		/// <summary>The user names of the member tiles or rows on screen.</summary>
		static string[] Listed() => FindAll<Label>(l => l.BindingContext is Member m && l.Text == m.UserName)
			.Select(l => l.Text).Distinct().OrderBy(n => n).ToArray();

		/// <summary>
		/// Both sides are sorted and Listed removes duplicates, so order and several labels on one
		/// tile don't matter.
		/// </summary>
		static void WaitForListed(params string[] names) =>
			WaitFor(() => Listed().SequenceEqual(names.OrderBy(n => n)), "the members " + string.Join(", ", names));

		/// <summary>The user puts the finger in a field (a focus the platform reports).</summary>
		static void Focus(VisualElement view) => OnMain(() =>
		{
			// Clearing the flag first makes the change to true happen even when the view was
			// already focused.
			view.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
			view.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
		});

		/// <summary>A tap on the row of a list or table on screen.</summary>
		static void TapRow(Func<Cell, bool> fits) => OnMain(() =>
		{
			// Walks a snapshot of the tree and taps the first matching cell of the first table or
			// list that has one.
			foreach (var element in Phone.Descendants(Shown).ToList())
				if (element is TableView table && table.Root.SelectMany(s => s).FirstOrDefault(fits) is Cell tableCell)
				{
					((ITableViewController)table).Model.RowSelected(tableCell);
					return;
				}
				else if (element is ListView list && !(list is DLToolkit.Forms.Controls.FlowListView))
				{
					var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
					for (var i = 0; i < cells.Count; i++)
						if (fits(cells[i]))
						{
							// Tapping by index reports the row as the list would for a finger tap.
							list.NotifyRowTapped(i, cells[i]);
							return;
						}
				}
			// Reached only when no table or list on the page has a matching cell.
			throw new InvalidOperationException("No such row on " + Shown);
		});

		/// <summary>A tap on the member's row of a list on screen.</summary>
		static void TapItem(string userName) => OnMain(() =>
		{
			var list = Phone.Descendants(Shown).OfType<DLToolkit.Forms.Controls.FlowListView>().First();
			list.SendItemTapped(list.FlowItemsSource.OfType<Member>().First(m => m.UserName == userName));
		});

		static void Search(string text)
		{
			Type("SearchBar1", text);
			OnMain(() => ((ISearchBarController)Shown.FindByName<SearchBar>("SearchBar1")).OnSearchButtonPressed());
		}

		static void Toolbar(string text) => OnMain(() => ((IMenuItemController)Shown.ToolbarItems.First(t => t.Text == text)).Activate());

		/// <summary>The system Back button.</summary>
		static void Back() => OnMain(() => ((Page)Shown.Parent).SendBackButtonPressed());

		/// <summary>
		/// A visible element counts only if every ancestor up to its page is visible too. Elements
		/// that are not visual pass through, so a button inside a hidden StackLayout is off screen.
		/// </summary>
		static bool OnScreen(Element e) => e == null || e is Page || (!(e is VisualElement v) || v.IsVisible) && OnScreen(e.Parent);

		static bool ShowsButton(string text) => FindAll<Button>(b => b.Text == text && OnScreen(b)).Any();

		/// <summary>
		/// Taps the tile image bound to that member.
		/// </summary>
		static void TapTile(string userName) => Tap(Find<CachedImage>(i => (i.BindingContext as Member)?.UserName == userName));

		/// <summary>Opens a search parameter's editor, types the text and taps Done.</summary>
		static void EditField(string detail, string text)
		{
			// Each search parameter row is found by its Detail text, such as "Age (min)".
			TapRow(c => (c as TextCell)?.Detail == detail);
			// The numeric keyboard identifies the number editor.
			WaitFor(() => Shown is Controls.EditorPage page && page.FindByName<Editor>("TextEditor").Keyboard == Keyboard.Numeric, "the editor");
			Type("TextEditor", text);
			Toolbar("Done");
			WaitFor(() => Shown is MemberSearchPage, "the search parameters");
		}

		/// <summary>Another phone: a fresh device where the member signs in.</summary>
		static void OtherPhone(string user, string password)
		{
			// Sleep ends the current app before the device folder changes.
			Phone.Sleep();
			Environment.SetEnvironmentVariable("ORBITER_DEVICE_DIR", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "orbiter-tests", Guid.NewGuid().ToString("N")));
			SignedIn(user, password);
		}

		/// <summary>Back to a phone used before: the app starts again, still signed in.</summary>
		static void BackToPhone(string device)
		{
			Phone.Sleep();
			// Reuses a saved folder, so the app starts with that member's stored sign-in and lands
			// on the feeds tab.
			Environment.SetEnvironmentVariable("ORBITER_DEVICE_DIR", device);
			StartApp();
			WaitFor(() => Shown is NewsfeedPage, "the feeds tab");
		}

		static string Device => Environment.GetEnvironmentVariable("ORBITER_DEVICE_DIR");

		static void OpenProfile(string userName)
		{
			TapTile(userName);
			// The profile is ready only when the header has loaded, the title names the member and
			// the profile view exists.
			WaitFor(() => Shown is MemberPage page && page.IsFinishedLoadingHeader && Shown.Title == userName && FindAll<Fragments.MemberProfileView>().Any(), "the profile of " + userName);
		}

		[Fact]
		public void PeopleListsOnlineAndNearbyByTheStoredLocationOrAPickedPlace()
		{
			SignedIn();
			OpenTab("People");
			// The title counts the listed members: two are online.
			WaitFor(() => Shown is PeoplePage && Shown.Title == "People (2)", "the online count");
			WaitForListed("cassie", "orion");

			Section("Nearby");
			// Nearby first uses the stored location, where only orion is close.
			WaitForListed("orion");
			// Focusing the search bar opens the location picker.
			Focus(Find<SearchBar>());
			WaitFor(() => Shown is LocationPicker, "the location picker");
			Search("Paris");
			WaitFor(() => FindAll<TextCell>(t => t.Text == "Paris, Île-de-France, France").Any(), "the place");
			TapRow(c => (c as TextCell)?.Text == "Paris, Île-de-France, France");
			WaitFor(() => Shown is PeoplePage, "the people page");
			// With Paris picked, cassie is the nearby member.
			WaitForListed("cassie");

			// A second focus brings back the list by the stored location, as the title count of 1
			// confirms.
			Focus(Find<SearchBar>());
			WaitForListed("orion");
			Assert.Equal("People (1)", OnMain(() => Shown.Title));
		}
		[Fact]
		public void PeopleListsFollowingFollowersBirthdaysNewMembersAndVisitors()
		{
			lock (Stargazers)
			{
				// Member 4 goes online, members 4 and 5 get birthdays today, member 5 opts out of
				// the birthday list, and member 3 visited member 1 an hour ago.
				Stargazers.Member(4).IsOnline = true;
				Stargazers.Member(4).BirthDate = DateTime.UtcNow.Date.AddYears(-40);
				Stargazers.Member(5).BirthDate = DateTime.UtcNow.Date.AddYears(-25);
				Stargazers.Member(5).Settings["BirthdayList"] = false;
				Stargazers.Member(1).Visitors[3] = DateTime.UtcNow.AddHours(-1);
			}
			SignedIn();
			OpenTab("People");
			// Online now includes rigel, member 4.
			WaitForListed("cassie", "orion", "rigel");

			Section("Following");
			WaitForListed("cassie", "orion");
			Section("Followers");
			WaitForListed("cassie", "nova", "orion");
			Assert.Equal("People (3)", OnMain(() => Shown.Title));
			Section("Birthdays");
			// Nova is left out because she opted out of the birthday list.
			WaitForListed("rigel");
			Section("New Members");
			WaitForListed("cassie", "nova");

			Section("Visitors");
			// Visitors opens its own page whose title carries the count.
			WaitFor(() => Shown is ListOfMembersPage && Shown.Title == "Visitors (1)", "the visitors");
			WaitForListed("cassie");
		}

		[Fact]
		public void MemberSearchCountsTheMatchesAsParametersChangeAndListsThem()
		{
			SignedIn();
			OpenTab("People");
			WaitForListed("cassie", "orion");
			Section("Search");
			// The default parameters match 4 members.
			WaitFor(() => Shown is MemberSearchPage && Shows("4 matching members"), "the search parameters and the count");
			Back();
			// Backing out without applying leaves the list empty.
			WaitFor(() => Shown is PeoplePage && Shows("No members found"), "no match before any search");
			Assert.Empty(Listed());

			Click("Search Parameters...");
			WaitFor(() => Shown is MemberSearchPage && Shows("4 matching members"), "the search parameters");
			EditField("Age (min)", "40");
			WaitFor(() => Shows("2 matching members"), "the count of members aged 40 or more");
			// "4O" holds a letter O, so the age is dropped and the count returns to 4.
			EditField("Age (min)", "4O");
			WaitFor(() => Shows("4 matching members"), "the typo dropped");
			EditField("Age (min)", "40");
			WaitFor(() => Shows("2 matching members"), "the count again");

			Toolbar("Apply");
			WaitFor(() => Shown is PeoplePage, "the people page");
			// Applying lists the two members aged 40 or more.
			WaitForListed("orion", "rigel");
			Assert.Equal("People (2)", OnMain(() => Shown.Title));
		}

		[Fact]
		public void PeopleSettingsKeepTheGridSizeAndDefaultViewOnThePhone()
		{
			SignedIn();
			// Saved so the test can return to this device later.
			var device = Device;
			OpenTab("People");
			WaitForListed("cassie", "orion");
			Section("Settings");
			WaitFor(() => Shown is PeopleOptionsPage && Find<Controls.SmartCell>(c => c.Text == "Filter Enabled").IsEnabled, "the people settings");
			OnMain(() =>
			{
				// Five columns and Nearby as the default view.
				Find<Stepper>().Value = 5;
				Find<Picker>().SelectedItem = "Nearby";
			});
			Toolbar("Done");
			WaitFor(() => Shown is PeoplePage, "the people page");
			Assert.Equal(5, OnMain(() => Find<Controls.SmartFlowListView>().FlowColumnCount));

			// After a restart on the same device, both settings are read back.
			BackToPhone(device);
			OpenTab("People");
			WaitForListed("orion");
			Assert.Equal("Nearby", OnMain(() => Find<Controls.SectionTabs>().ActiveSection));
			Assert.Equal(5, OnMain(() => Find<Controls.SmartFlowListView>().FlowColumnCount));
		}

		[Fact]
		public void TheMyTypeFilterIsConfiguredAndSwitchedOnTheServerAndNarrowsTheLists()
		{
			SignedIn();
			OpenTab("People");
			WaitForListed("cassie", "orion");
			Section("Settings");
			WaitFor(() => Shown is PeopleOptionsPage && Find<Controls.SmartCell>(c => c.Text == "Filter Enabled").IsEnabled, "the people settings");
			TapRow(c => (c as TextCell)?.Text == "Filter Configuration");
			// The filter is configured on the same search page.
			WaitFor(() => Shown is MemberSearchPage && Shown.Title == "Filter Configuration" && Shows("4 matching members"), "the filter configuration");
			TapRow(c => (c as TextCell)?.Detail == "Gender");
			WaitFor(() => Shown is GenericPicker, "the genders");
			// Selects women only.
			OnMain(() => Find<Controls.SmartCell>(c => c.Text == "Woman").On = true);
			Back();
			WaitFor(() => Shown is MemberSearchPage && Shows("2 matching members"), "the women counted");
			Toolbar("Apply");
			WaitFor(() => Shown is PeopleOptionsPage, "the people settings");
			Toolbar("Done");
			WaitFor(() => Shown is PeoplePage, "the people page");
			WaitForListed("cassie");
			// Applying the filter switches it on in the server record.
			lock (Stargazers)
				Assert.True(Stargazers.Member(1).MyTypeFilterEnabled);

			Section("Settings");
			WaitFor(() => Shown is PeopleOptionsPage && Find<Controls.SmartCell>(c => c.Text == "Filter Enabled").IsEnabled, "the people settings");
			var filterSwitch = Find<Controls.SmartCell>(c => c.Text == "Filter Enabled");
			Assert.True(OnMain(() => filterSwitch.On));
			OnMain(() => filterSwitch.On = false);
			// The switch alone turns the filter off on the server, before Done.
			WaitFor(() => !Stargazers.Member(1).MyTypeFilterEnabled, "the filter switched off");
			Toolbar("Done");
			WaitForListed("cassie", "orion");
		}

		[Fact]
		public void AMembersProfileShowsTheHeaderAboutPhotosWallAndFollowLists()
		{
			SignedIn();
			OpenTab("People");
			OpenProfile("orion");
			WaitFor(() => Shows("Oscar") && Shows("Follows You") && Shows("Toronto") && ShowsButton("Following"), "the header");
			// All three counts (public photos, private photos, posts) must be 1.
			WaitFor(() => FindAll<Label>(l => l.Text == "Public (1)" || l.Text == "Private (1)" || l.Text == "Posts (1)").Length == 3, "the counts");
			WaitFor(() => FindAll<CachedImage>(i => (i.BindingContext as Photo)?.Id == 202).Any(), "the photo grid");
			// Opening a profile records member 1 as a visitor of member 2.
			Assert.Contains(1, Stargazers.Member(2).Visitors.Keys);

			Click("See More");
			WaitFor(() => Shown is MemberAboutPage && FindAll<Controls.HtmlLabel>(l => l.Html == "Astrophotography, mostly nebulae.").Any(), "the about page");
			Back();
			Section("Posts");
			WaitFor(() => Shown is NewsfeedPage && FindAll<Controls.HtmlLabel>(l => l.Html?.Contains("Orion nebula") == true).Any(), "the wall");
			Back();
			// The tap goes to the label's parent, which is the tappable counter.
			Tap((View)Find<Label>(l => l.Text == "FOLLOWERS").Parent);
			WaitFor(() => Shown is ListOfMembersPage && Shown.Title == "Followers (1)", "the followers");
			WaitForListed("vega");
			Back();
			Tap((View)Find<Label>(l => l.Text == "FOLLOWING").Parent);
			WaitFor(() => Shown is ListOfMembersPage && Shown.Title == "Following (1)", "the followings");
			WaitForListed("vega");

			OpenTab("Me");
			WaitFor(() => Shown is MePage page && page.Member.Id == 1, "the account");
			OnMain(() => ((IMenuItemController)Shown.ToolbarItems.Single()).Activate());
			WaitFor(() => Shown is MemberPage page && page.IsFinishedLoadingHeader && Shows("Vera"), "the own profile");
			// The own profile has no toolbar item and no follow button.
			Assert.Empty(OnMain(() => Shown.ToolbarItems));
			Assert.False(ShowsButton("Follow") || ShowsButton("Following"));
		}

		[Fact]
		public void FollowUnfollowAndBlockFromTheProfileThenUnblockAfter72Hours()
		{
			SignedIn();
			OpenTab("People");
			WaitForListed("cassie", "orion");
			Section("Followers");
			WaitForListed("cassie", "nova", "orion");
			OpenProfile("nova");
			Click("Follow");
			WaitFor(() => ShowsButton("Following") && Stargazers.Member(1).Following.Contains(5), "the follow");
			// The answer confirms the unfollow question that the click opens.
			UserDialogs.Answers.Enqueue("Unfollow");
			Click("Following");
			WaitFor(() => ShowsButton("Follow") && !Stargazers.Member(1).Following.Contains(5), "the unfollow");
			Assert.Contains("Unfollow: Are you sure you want to unfollow nova?", UserDialogs.Shown);

			// Menu choice and then the block confirmation, both taken by the "..." button.
			UserDialogs.Answers.Enqueue("Block");
			UserDialogs.Answers.Enqueue("Block");
			OnMain(() => Find<Button>(b => b.ImageSource is FileImageSource f && f.File == "IcDotsHorizJet24F").SendClicked());
			// A blocked profile shows Unblock and hides the sections.
			WaitFor(() => ShowsButton("Unblock") && !Find<Controls.SectionTabs>().IsVisible, "the blocked layout");
			Back();
			// The blocked member disappears from the lists.
			WaitForListed("cassie", "orion");

			lock (Stargazers)
				Stargazers.Member(1).Blocked[5] = DateTime.UtcNow.AddHours(-73);
			OpenTab("Me");
			TapRow(c => (c as TextCell)?.Text == "Blocked Users");
			WaitFor(() => Shown is ListOfMembersPage && Shown.Title == "Blocked (1)", "the blocked users");
			TapItem("nova");
			WaitFor(() => Shown is MemberPage page && page.IsFinishedLoadingHeader && ShowsButton("Unblock"), "the blocked profile");
			UserDialogs.Answers.Enqueue("Unblock");
			Click("Unblock");
			WaitFor(() => !ShowsButton("Unblock") && Find<Controls.SectionTabs>().IsVisible && ShowsButton("Follow"), "the profile unblocked");
			Assert.Empty(Stargazers.Member(1).Blocked);
		}

		[Fact]
		public void ABlockCantBeUndoneFor72HoursAnOlderOneIsUndoneFromTheBlockedUsers()
		{
			lock (Stargazers)
			{
				// A 4-day-old block on rigel and a 1-hour-old block on nova.
				Stargazers.Member(1).Blocked[4] = DateTime.UtcNow.AddDays(-4);
				Stargazers.Member(1).Blocked[5] = DateTime.UtcNow.AddHours(-1);
			}
			SignedIn();
			OpenTab("Me");
			TapRow(c => (c as TextCell)?.Text == "Blocked Users");
			WaitFor(() => Shown is ListOfMembersPage && Shown.Title == "Blocked (2)", "the blocked users");
			WaitForListed("nova", "rigel");

			UserDialogs.Answers.Enqueue("Unblock");
			OnMain(() => FindAll<Button>(b => b.Text == "Unblock" && (b.CommandParameter as Member)?.UserName == "nova").Single().SendClicked());
			// Nova's block is only an hour old, so unblocking is refused.
			WaitFor(() => UserDialogs.Shown.Contains("Oops...: A block can't be undone for 72 hours after it was made."), "the refusal");
			UserDialogs.Answers.Enqueue("Unblock");
			OnMain(() => FindAll<Button>(b => b.Text == "Unblock" && (b.CommandParameter as Member)?.UserName == "rigel").Single().SendClicked());
			WaitFor(() => !Stargazers.Member(1).Blocked.ContainsKey(4), "rigel unblocked");
			// The refused block on member 5 stays.
			Assert.True(Stargazers.Member(1).Blocked.ContainsKey(5));
			// The unblocked member's button leaves the screen.
			Assert.False(OnMain(() => FindAll<Button>(b => b.Text == "Unblock" && (b.CommandParameter as Member)?.UserName == "rigel" && OnScreen(b)).Any()));
		}

		[Fact]
		public void PrivatePhotoAccessIsRequestedAcceptedUsedAndRevoked()
		{
			SignedIn();
			var vegasPhone = Device;
			OpenTab("People");
			OpenProfile("orion");
			Section("Private");
			WaitFor(() => Shows("You don't have access to this folder. You can request access if content is available."), "the locked folder");
			// The button text includes its spaces and must match exactly.
			Click("  Request Access  ");
			WaitFor(() => Shows("Your access request has been submitted"), "the request");

			// Orion signs in on a new device to answer the request.
			OtherPhone("orion", "Belt#3stars");
			var orionsPhone = Device;
			OpenTab("Alerts");
			WaitFor(() => Shows("asked to see your private photos.") && ShowsButton("Accept"), "the request as a notification");
			Click("Accept");
			// Accepting records member 1 as unlocked by member 2.
			WaitFor(() => ShowsButton("Manage") && Stargazers.Member(2).Unlocked.Contains(1), "the acceptance");
			Click("Manage");
			WaitFor(() => Shown is ListOfMembersPage && Shown.Title == "Authorized Viewers (1)", "the authorised viewers");
			WaitForListed("vega");

			BackToPhone(vegasPhone);
			OpenTab("People");
			OpenProfile("orion");
			Section("Private");
			// Back on vega's device, the private photo is now visible.
			WaitFor(() => FindAll<CachedImage>(i => (i.BindingContext as Photo)?.Id == 203).Any(), "the private photo");

			BackToPhone(orionsPhone);
			OpenTab("People");
			OpenProfile("vega");
			// Chooses the revoke item and then cancels its confirmation.
			UserDialogs.Answers.Enqueue("Revoke Private Photos Access");
			UserDialogs.Answers.Enqueue("Cancel");
			OnMain(() => Find<Button>(b => b.ImageSource is FileImageSource f && f.File == "IcDotsHorizJet24F").SendClicked());
			WaitFor(() => UserDialogs.Shown.Any(d => d.StartsWith("Revoke Private Photo Access:")), "the question");
			// Leaves time for any toast to appear before checking that none did.
			System.Threading.Thread.Sleep(500);
			Assert.DoesNotContain(UserDialogs.Toasts, t => t.Message == "The authorization has been revoked!");
			Assert.True(OnMain(() => ((MemberPage)Shown).Member.IsAuthorizedViewer));
			Back();
			OpenTab("Alerts");
			WaitFor(() => ShowsButton("Manage"), "the accepted request");
			Click("Manage");
			WaitForListed("vega");
			UserDialogs.Answers.Enqueue("Revoke");
			Click("Revoke");
			// Revoking from the authorised viewers list empties Unlocked.
			WaitFor(() => !Stargazers.Member(2).Unlocked.Any(), "the access revoked");
		}

		[Fact]
		public void ANewFollowerIsNotifiedAndCanFollowBackAnAnonymousVisitIsNotListed()
		{
			lock (Stargazers)
			{
				Stargazers.Member(4).IsOnline = true;
				// With anonymous viewing on, visits by member 1 aren't recorded.
				Stargazers.Member(1).Settings["AnonymousViewing"] = true;
			}
			SignedIn();
			OpenTab("People");
			OpenProfile("rigel");
			// The visit left no entry in the visited member's visitors.
			Assert.Empty(Stargazers.Member(4).Visitors);
			Click("Follow");
			WaitFor(() => Stargazers.Member(1).Following.Contains(4), "the follow");

			OtherPhone("rigel", "Blue#giant");
			OpenTab("Alerts");
			WaitFor(() => Shows("started following you.") && Shows("vega"), "the new follower");
			// The notification row offers a follow-back button.
			Click("Follow");
			WaitFor(() => Stargazers.Member(4).Following.Contains(1) && ShowsButton("Following"), "the follow back");
			Assert.Contains(Stargazers.Notifications, n => n.OwnerId == 1 && n.ActorId == 4 && n.Text == "started following you");
		}
		[Fact]
		public void LongListsPageByOffsetAndNotificationsByTheirTimeCursor()
		{
			lock (Stargazers)
				for (var i = 0; i < 25; i++)
				{
					if (i < 20)
					{
						// 20 extra members, comet00 to comet19, each visiting member 1 one minute
						// apart.
						Stargazers.Members.Add(new Server.Member { Id = 2000 + i, UserName = $"comet{i:00}", Password = "Tail#1", BirthDate = new DateTime(1990, 1, 1) });
						Stargazers.Member(1).Visitors[2000 + i] = DateTime.UtcNow.AddMinutes(-i);
					}
					// 25 notifications one minute apart. The actors cycle through the 20 members,
					// so i = 20 to 24 reuse comet00 to comet04.
					Stargazers.Notifications.Add(new Server.Notification { Id = 3000 + i, OwnerId = 1, ActorId = 2000 + i % 20, Text = "started following you", DateCreated = DateTime.UtcNow.AddMinutes(-i) });
				}
			SignedIn();
			OpenTab("People");
			WaitForListed("cassie", "orion");
			Section("Visitors");
			// The title counts all 20 visitors before every row has loaded.
			WaitFor(() => Shown is ListOfMembersPage && Shown.Title == "Visitors (20)", "the first page of visitors");
			// Two scroll-downs load the remaining visitors by offset.
			Phone.ScrollDown(Find<ListView>());
			Phone.ScrollDown(Find<ListView>());
			WaitFor(() => Listed().Length == 20, "all the visitors");

			OpenTab("Alerts");
			// Counts distinct Post rows, since a row has several labels.
			Func<int> rows = () => FindAll<Label>(l => l.BindingContext is Post).Select(l => l.BindingContext).Distinct().Count();
			// The first load fills exactly one screen of rows.
			WaitFor(() => Shown is NotificationsPage && rows() == Phone.ScreenRows, "the first screen of notifications");
			Phone.ScrollDown(Find<ListView>());
			Phone.ScrollDown(Find<ListView>());
			Phone.ScrollDown(Find<ListView>());
			// Three scroll-downs reach all 25 notifications.
			WaitFor(() => rows() == 25, "all the notifications");
		}
	}
}
