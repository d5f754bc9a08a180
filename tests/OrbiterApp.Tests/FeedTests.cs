/*
 * Tests of the newsfeed: the Global, Local, Following and Search sections, writing and editing
 * posts, the post and comment menus, likes, comments, reports, videos, the feed settings, paging
 * and empty states. Each test may change the seeded Stargazers community on the server under a
 * lock, then signs in as a member and waits on the shown page's items. The helpers read pages on
 * the main thread, find rows by the Post or Comment bound to them, and queue UserDialogs answers
 * before the tap that opens a dialog, since the dialog takes them in order. Assertions then
 * compare what the page lists with the server's posts, comments and member records.
 */
using System;
using System.Linq;
using Acr.UserDialogs;
using Host;
using OrbiterApp.Controls;
using OrbiterApp.Fragments;
using OrbiterApp.Models;
using OrbiterApp.Pages;
using Xamarin.Forms;
using Xunit;

namespace OrbiterApp.Tests
{
	public class FeedTests : AppTest
	{
		/// <summary>The ids of the posts the shown feed lists, top first.</summary>
		static int[] PostIds() => (Shown as NewsfeedPage)?.Items.Select(p => p.Id).ToArray() ?? new int[0];

		/// <summary>Waits until the shown feed lists those posts and has loaded all its pages.</summary>
		static void WaitForPosts(string what, params int[] ids) => WaitFor(() =>
			PostIds().SequenceEqual(ids) && Shown.FindByName<SmartFlowListView>("FlowList") is var list && !list.FlowIsLoadingInfinite && list.FlowTotalRecords == ids.Length, what);

		/// <summary>
		/// Gives an empty Post when the shown page is no feed or lacks the id, so a wait condition
		/// reads default fields instead of failing on null.
		/// </summary>
		static Post Listed(int id) => (Shown as NewsfeedPage)?.Items.FirstOrDefault(p => p.Id == id) ?? new Post();

		/// <summary>
		/// Find keeps waiting, up to 30 seconds, until a PostView bound to that post is on the
		/// shown page.
		/// </summary>
		static PostView PostRow(int id) => Find<PostView>(v => (v.BindingContext as Post)?.Id == id);

		/// <summary>
		/// A section header is a tappable StackLayout holding a label whose StyleId names the
		/// section, such as Local or Settings.
		/// </summary>
		static void ShowSection(string name) =>
			Tap(Find<StackLayout>(s => s.GestureRecognizers.Any() && s.Children.OfType<Label>().Any(l => l.StyleId == name)));

		/// <summary>Opens the post's "..." menu; the user's answers are given beforehand.</summary>
		static void PostMenu(int id, params string[] answers)
		{
			// A call like PostMenu(104, "Mute Notifications", "For 8 Hours") answers the menu and
			// then the duration prompt it opens.
			foreach (var answer in answers)
				UserDialogs.Answers.Enqueue(answer);
			var row = PostRow(id);
			// The row's first Button that is not a SmartButton is taken as the "..." menu button.
			OnMain(() => Phone.Descendants(row).OfType<Button>().First(b => !(b is SmartButton)).SendClicked());
		}

		/// <summary>Taps the label of a post's row, or clicks its button, with that text.</summary>
		static void TapInRow(int id, string text)
		{
			var row = PostRow(id);
			// The text must match a label's or button's text exactly; a label is then tapped
			// through its first TapGestureRecognizer.
			var view = OnMain(() => Phone.Descendants(row).OfType<View>().First(v => (v as Label)?.Text == text || (v as Button)?.Text == text));
			if (view is Button button)
				OnMain(button.SendClicked);
			else
				Tap(view);
		}

		/// <summary>
		/// Pops the navigation stack without waiting; the caller waits for the page it expects.
		/// </summary>
		static void Back() => OnMain(() => Shown.Navigation.PopAsync());

		/// <summary>Adds to the seed a post showing one of the member's photos, as a photo shows in the feeds.</summary>
		static int PhotoPost(int photoId)
		{
			lock (Stargazers)
			{
				var photo = Stargazers.Photos.Single(p => p.Id == photoId);
				// The post takes the photo's caption and posting date, so it sorts among the feed
				// by that date.
				var post = new Server.Post { Id = Stargazers.NewId(), MemberId = photo.MemberId, PhotoId = photoId, Text = photo.Caption, DateCreated = photo.DatePosted };
				Stargazers.Posts.Add(post);
				return post.Id;
			}
		}

		static Comment[] Comments() => (Shown as CommentsPage)?.Items.ToArray() ?? new Comment[0];

		static EditorSubmitView CommentEntry() => (Shown as CommentsPage)?.FindByName<EditorSubmitView>("CommentEntry");

		/// <summary>Types in the comment entry, then taps its send icon.</summary>
		static void SendComment(string text)
		{
			var entry = OnMain(CommentEntry);
			OnMain(() => entry.Text = text);
			// The send icon is the last tappable StackLayout inside the comment entry.
			Tap(OnMain(() => Phone.Descendants(entry).OfType<StackLayout>().Last(l => l.GestureRecognizers.Any())));
		}

		/// <summary>Long-presses a comment's user name; the user's answers are given beforehand.</summary>
		static void LongPress(int commentId, params string[] answers)
		{
			foreach (var answer in answers)
				UserDialogs.Answers.Enqueue(answer);
			// The user name label is the one bound to that comment that carries a GesturesEffect,
			// which raises the long press.
			var name = Find<Label>(l => (l.BindingContext as Comment)?.Id == commentId && l.Effects.OfType<GesturesEffect>().Any());
			OnMain(() => name.Effects.OfType<GesturesEffect>().First().InvokeLongPressed(name));
		}

		static void Activate(string item) => OnMain(() => ((IMenuItemController)Shown.ToolbarItems.First(t => t.Text == item)).Activate());

		/// <summary>Types the query in the search page and presses the keyboard's search button.</summary>
		static void Search(string query)
		{
			WaitFor(() => Shown is NewsfeedSearchPage, "the search page");
			Type("SearchBar1", query);
			// Raises the search as the keyboard's search button does; typing into the bar alone
			// starts none.
			OnMain(() => ((ISearchBarController)Shown.FindByName<SearchBar>("SearchBar1")).OnSearchButtonPressed());
		}

		/// <summary>Taps a link in a text, as the platform reports a tap on its span.</summary>
		static void TapLink(View within, string text) => OnMain(() =>
		{
			// The span's command runs directly with its parameter, as a tap on the platform would
			// run it.
			var span = Phone.Descendants(within).OfType<HtmlLabel>().SelectMany(l => l.FormattedText.Spans).First(s => s.Text == text);
			var tap = span.GestureRecognizers.OfType<TapGestureRecognizer>().First();
			tap.Command.Execute(tap.CommandParameter);
		});

		/// <summary>Types in the editor once it is open (on Android it opens the keyboard after 300 ms) and presses its button.</summary>
		static void Edit(string text, string button, int typingMs = 500)
		{
			WaitFor(() => Shown is EditorPage, "the editor");
			System.Threading.Thread.Sleep(typingMs);
			Type("TextEditor", text);
			// A null button leaves the editor open for the test to go on typing.
			if (button != null)
				Activate(button);
		}

		/// <summary>Writes a post in the editor the panel opens; the user takes a while, longer than the Global feed is kept (5 s).</summary>
		static void WritePost(string panel, string text)
		{
			Tap(Find<StackLayout>(s => s.GestureRecognizers.Any() && s.Children.OfType<Label>().Any(l => l.Text == panel)));
			Edit(text, "Post", 5000);
		}

		[Fact]
		public void J11_ReadsTheGlobalLocalAndFollowingFeeds()
		{
			// A premium member until 30 days from now, so the app hides ads.
			lock (Stargazers)
				Stargazers.Member(1).PremiumEndsOn = DateTime.UtcNow.AddDays(30);
			var app = SignedIn();

			// 101, the announcement that J14 hides, is expected at the bottom below the newer
			// posts.
			WaitForPosts("everyone's posts, newest first", 102, 103, 104, 105, 106, 101);
			WaitFor(() => app.AccountService.Current.IsPremium == true, "the premium status");
			Assert.False(OnMain(() => app.AccountService.Current.ShowAds));

			ShowSection("Local");
			// Only the posts placed near Toronto, vega's location, remain.
			WaitForPosts("the posts from Toronto", 102, 104, 106);
			ShowSection("Following");
			WaitForPosts("the posts of orion and cassie", 102, 103, 106);
		}

		[Fact]
		public void J12_SearchesPostsByQueryAndHashtag()
		{
			lock (Stargazers)
				Stargazers.Searches.AddRange(new[] { "refractor", "Perseids", "perseids" });
			SignedIn();
			WaitForPosts("the global feed", 102, 103, 104, 105, 106, 101);

			ShowSection("Search");
			WaitFor(() => Shown is NewsfeedSearchPage page && page.Items.Count == 2, "the popular terms");
			var terms = OnMain(() => ((NewsfeedSearchPage)Shown).Items.Select(g => g.Key + ": " + string.Join(", ", g)).ToArray());
			// The hashtag group's key ends with a space, hence the space before the colon.
			Assert.Equal(new[] { "Popular Hashtags : #meteors, #nebula, #telescope", "Popular Searches: Perseids, refractor" }, terms);
			Search("clear skies");
			WaitForPosts("the post matching the query", 102);
			// The server records the query among its searches.
			Assert.Contains("clear skies", Stargazers.Searches);

			TapLink(PostRow(102), "#nebula");
			WaitFor(() => Shown is NewsfeedPage { Title: "Search Results" }, "the hashtag's page");
			WaitForPosts("the posts with the hashtag", 102);
		}

		[Fact]
		public void J13_WritesAPostOnOnesOwnFeedAndOnAnotherMembersWall()
		{
			SignedIn();
			WaitForPosts("the global feed", 102, 103, 104, 105, 106, 101);

			WritePost("What's on your mind?", "Saturn's rings tonight!");
			// Seven posts once the new one is listed, which must be on top.
			WaitFor(() => PostIds().Length == 7 && ((NewsfeedPage)Shown).Items[0].Text == "Saturn's rings tonight!", "the new post on top");

			Tap(Find<Label>(l => l.Text == "orion" && (l.BindingContext as Post)?.Id == 102));
			WaitFor(() => Shown is MemberPage { IsLoadingHeader: false }, "orion's page");
			ShowSection("Posts");
			WaitFor(() => Shown is NewsfeedPage { Title: "Posts" }, "orion's wall");
			WaitForPosts("orion's wall", 102);
			WritePost("Write on orion's timeline", "Great shot of M42!");
			WaitFor(() => PostIds().Length == 2, "the new post on the wall");
			var id = OnMain(PostIds)[0];
			var post = Stargazers.Posts.Single(p => p.Id == id);
			// Written by vega (member 1) on the wall of orion (member 2).
			Assert.Equal((1, 2, "Great shot of M42!"), (post.MemberId, post.WallMemberId, post.Text));
		}

		[Fact]
		public void J14_EditsMutesHidesAndDeletesFromThePostMenu()
		{
			SignedIn();
			WaitForPosts("the global feed", 102, 103, 104, 105, 106, 101);

			PostMenu(104, "Edit");
			Edit("Who is up for the Perseids meetup?", "Done");
			// Saving an edit appends " (Edited)" to the listed text.
			WaitFor(() => Listed(104).Text == "Who is up for the Perseids meetup? (Edited)", "the edited post");
			// Each menu is recorded as its title and its options joined by " | ".
			Assert.Contains("YOUR POST: Edit | Mute Notifications | Delete", UserDialogs.Shown);

			PostMenu(104, "Mute Notifications", "For 8 Hours");
			WaitFor(() => Stargazers.Member(1).MutedPosts.ContainsKey(104), "the post muted");
			PostMenu(104, "Unmute Notifications");
			WaitFor(() => !Stargazers.Member(1).MutedPosts.ContainsKey(104), "the post unmuted");
			Assert.Contains("YOUR POST: Edit | Unmute Notifications | Delete", UserDialogs.Shown);

			// Hiding the announcement records it for member 1 only; member 2 still sees it.
			PostMenu(101, "Hide This Announcement");
			WaitForPosts("the feed without the announcement", 102, 103, 104, 105, 106);
			Assert.Equal((true, false), (Stargazers.Member(1).HiddenStickies.Contains(101), Stargazers.Member(2).HiddenStickies.Contains(101)));

			// The second Delete confirms the deletion.
			PostMenu(104, "Delete", "Delete");
			WaitForPosts("the feed without the post", 102, 103, 105, 106);
			ShowSection("Local");
			// The deleted post leaves the Local feed as well, and the server drops its comments.
			WaitForPosts("the local feed without the post", 102, 106);
			Assert.DoesNotContain(Stargazers.Comments, c => c.PostId == 104);
		}

		[Fact]
		public void J15_LikesAndUnlikesAPostAndAPhotoPost()
		{
			var photoPost = PhotoPost(202);
			// Member 3, cassie, already likes the photo, so vega's like makes it "You and 1
			// person".
			lock (Stargazers)
				Stargazers.Photos.Single(p => p.Id == 202).Likes.Add(3);
			SignedIn();
			// The photo post sorts second, by the photo's posting date.
			WaitForPosts("the global feed", 102, photoPost, 103, 104, 105, 106, 101);

			TapInRow(102, "Like");
			TapInRow(photoPost, "Like");
			WaitFor(() => Listed(102).LikesAsHumanized == "You like this" && Listed(photoPost).LikesAsHumanized == "You and 1 person like this"
				&& Stargazers.Posts.Single(p => p.Id == 102).Likes.Contains(1) && Stargazers.Photos.Single(p => p.Id == 202).Likes.Contains(1), "the likes");
			ShowSection("Following");
			// Following reloads from the server, so the like texts and counts come from the
			// server's records.
			WaitForPosts("the reloaded posts of orion and cassie", 102, photoPost, 103, 106);
			Assert.Equal(("Liked", 1, "Liked", 2), OnMain(() => (Listed(102).FeedLikeText, Listed(102).LikesCount, Listed(photoPost).FeedLikeText, Listed(photoPost).LikesCount)));

			TapInRow(photoPost, "You and 1 person like this");
			WaitFor(() => Shown is ListOfMembersPage { Title: "Likes (2)" } page && page.Items.Count == 2, "the likers");
			// The likers of the photo post are the photo's likers, cassie and vega.
			Assert.Equal(new[] { "cassie", "vega" }, OnMain(() => ((ListOfMembersPage)Shown).Items.Select(m => m.UserName).ToArray()));
			Back();
			// Tapping "Liked" takes the like back.
			TapInRow(102, "Liked");
			WaitFor(() => Listed(102).LikesCount == 0 && Stargazers.Posts.Single(p => p.Id == 102).Likes.Count == 0, "the post unliked");
		}

		[Fact]
		public void J16_ReadsTheCommentsOfAPostPageByPageAndOfAPhotoThroughItsPost()
		{
			var photoPost = PhotoPost(204);
			lock (Stargazers)
			{
				// Thirty comments on post 103 from members 1 to 5 in turn, dated 80 to 51 minutes
				// ago, so Comment 0 is the oldest.
				for (var i = 0; i < 30; i++)
					Stargazers.Comments.Add(new Server.Comment { Id = Stargazers.NewId(), PostId = 103, MemberId = 1 + i % 5, Text = $"Comment {i}", DateCreated = DateTime.UtcNow.AddMinutes(i - 80) });
				Stargazers.Comments.Add(new Server.Comment { Id = Stargazers.NewId(), PhotoId = 204, MemberId = 2, Text = "Nice tube!", DateCreated = DateTime.UtcNow });
			}
			SignedIn();
			WaitForPosts("the global feed", 102, 103, photoPost, 104, 105, 106, 101);

			TapInRow(103, "30 comments");
			// Only the 24 newest are loaded first, Comment 6 to Comment 29, oldest on top.
			WaitFor(() => Shown is CommentsPage { HasShowPrevious: true } page && page.Items.Count == 24, "the newest comments");
			string[] Texts() => OnMain(() => ((CommentsPage)Shown).Items.Select(c => c.Text).ToArray());
			Assert.Equal(Enumerable.Range(6, 24).Select(i => $"Comment {i}"), Texts());
			SendComment("Comment 30");
			WaitFor(() => ((CommentsPage)Shown).Items.Count == 25, "the comment sent");
			Click("Show older comments...");
			WaitFor(() => ((CommentsPage)Shown).Items.Count >= 31, "the older comments");
			// Loading the older ones gives all 31 in order, with the sent Comment 30 last.
			Assert.Equal(Enumerable.Range(0, 31).Select(i => $"Comment {i}"), Texts());

			Back();
			// The photo post's comment count comes from the comment made on photo 204.
			TapInRow(photoPost, "1 comment");
			WaitFor(() => Shown is CommentsPage { HasPost: true } page && page.Items.Count == 1, "the photo's comments");
			// The page's post is the photo post, whose text is the photo's caption.
			Assert.Equal(("Refractor", "Nice tube!"), OnMain(() => (((CommentsPage)Shown).Post.Text, ((CommentsPage)Shown).Items[0].Text)));
		}

		[Fact]
		public void J17_CommentsOnAPost()
		{
			SignedIn();
			WaitForPosts("the global feed", 102, 103, 104, 105, 106, 101);
			TapInRow(102, "2 comments");
			WaitFor(() => Comments().Length == 2, "the comments");

			SendComment("Which mount do you use?");
			WaitFor(() => Comments().Length == 3, "the new comment");
			// The new comment is vega's, comes last, and the entry is emptied to null once sent.
			Assert.Equal(("Which mount do you use?", true, null), OnMain(() => (Comments()[2].Text, Comments()[2].IsAuthor, CommentEntry()?.Text)));
			Back();
			ShowSection("Following");
			// Reloading Following shows the post's count raised to 3.
			WaitFor(() => Listed(102).CommentsAsHumanized == "3 comments", "the post's count");

			TapInRow(102, "3 comments");
			WaitFor(() => Comments().Length == 3, "the comments again");
			lock (Stargazers) Stargazers.Comments.RemoveAll(c => c.PostId == 102);
			OnMain(() => Find<ListView>().BeginRefresh());
			// Removing the comments on the server and refreshing the list leaves none on the page.
			WaitFor(() => Comments().Length == 0, "the comments deleted elsewhere gone on refresh");
			SendComment("Anyone?");
			WaitFor(() => Comments().Any(), "the new comment");
			Assert.Equal(new[] { "Anyone?" }, OnMain(() => Comments().Select(c => c.Text).ToArray()));
		}

		[Fact]
		public void J18_ReportsAPostACommentAndAMember()
		{
			SignedIn();
			WaitForPosts("the global feed", 102, 103, 104, 105, 106, 101);
			var outbox = Xamarin.Essentials.Email.Outbox;
			var sent = outbox.Count;

			PostMenu(102, "Report");
			WaitFor(() => outbox.Count == sent + 1, "the post report");
			TapInRow(102, "2 comments");
			// Comment 302 is cassie's, reported through its long-press menu.
			LongPress(302, "Report");
			WaitFor(() => outbox.Count == sent + 2, "the comment report");
			Back();
			Tap(Find<Label>(l => l.Text == "orion" && (l.BindingContext as Post)?.Id == 102));
			WaitFor(() => Shown is MemberPage { IsLoadingHeader: false }, "orion's page");
			UserDialogs.Answers.Enqueue("Report");
			// The member page's menu is the button whose image is the horizontal dots icon.
			OnMain(Find<Button>(b => (b.ImageSource as FileImageSource)?.File == "IcDotsHorizJet24F").SendClicked);
			WaitFor(() => outbox.Count == sent + 3, "the member report");

			var reports = outbox.Skip(sent).ToList();
			Assert.All(reports, m => Assert.Equal(new[] { "support@helpdesk.example" }, m.To));
			Assert.Equal(new[] { "Post Report", "Post Report", "Member Report" }, reports.Select(m => m.Subject));
			// A post report carries the post's link and its text.
			Assert.Contains("https://stargazers.example/Go/Post/102\nPost Text: Clear skies tonight", reports[0].Body);
			Assert.Contains("(Comment from 3 cassie): https://stargazers.example/Go/Post/102\nComment Text: Jealous, cloudy here.", reports[1].Body);
			Assert.Contains("orion (2) https://stargazers.example/Member/Details/orion", reports[2].Body);
		}

		[Fact]
		public void J19_CopiesEditsLikesAndDeletesComments()
		{
			SignedIn();
			WaitForPosts("the global feed", 102, 103, 104, 105, 106, 101);
			TapInRow(102, "2 comments");
			WaitFor(() => Comments().Length == 2, "the comments");

			LongPress(301, "Copy");
			WaitFor(() => Xamarin.Essentials.Clipboard.Text == "Stunning! What exposure?", "the copied text");
			LongPress(301, "Edit");
			Edit("Stunning! Which exposure?", "Done");
			WaitFor(() => Comments().FirstOrDefault()?.Text == "Stunning! Which exposure?", "the edited comment");

			// The button bound to comment 302 likes it, which gives it the "1 like" label.
			OnMain(Find<Button>(b => (b.BindingContext as Comment)?.Id == 302).SendClicked);
			Tap(Find<Label>(l => l.Text == "1 like"));
			WaitFor(() => Shown is ListOfMembersPage { Title: "Likes (1)" } page && page.Items.FirstOrDefault()?.UserName == "vega", "the comment's likers");
			Back();
			// Vega deletes her own comment; the second Delete confirms.
			LongPress(301, "Delete", "Delete");
			WaitFor(() => Comments().Select(c => c.Id).SequenceEqual(new[] { 302 }), "the own comment deleted");

			Back();
			TapInRow(104, "1 comment");
			// Orion's comment on vega's post 104 can be deleted by vega as the post's author.
			LongPress(303, "Delete", "Delete");
			WaitFor(() => Shown is CommentsPage && Comments().Length == 0, "orion's comment deleted by the post's author");
			// Own comments offer Edit; others' offer Report instead.
			Assert.Equal(new[] { "YOUR COMMENT: Copy | Edit | Delete", "COMMENT FROM ORION: Copy | Delete | Report" }, UserDialogs.Shown.Where(d => d.Contains("COMMENT")).Distinct());
			Assert.Equal(new[] { 302 }, Stargazers.Comments.Select(c => c.Id));
		}

		[Fact]
		public void J20_OpensAPostsYouTubeVideo()
		{
			SignedIn();
			var row = PostRow(105);
			// The video is the row's only Grid holding two CachedImages: the thumbnail first, then
			// the image that is tapped to play.
			var video = OnMain(() => Phone.Descendants(row).OfType<Grid>().Select(g => g.Children.OfType<FFImageLoading.Forms.CachedImage>().ToList()).Single(images => images.Count == 2));
			Assert.Equal("https://img.youtube.com/vi/aqz-KE-bpKQ/mqdefault.jpg", OnMain(() => ((UriImageSource)video[0].Source).Uri.ToString()));
			Tap(video[1]);
			// The watch address is built from the same video id as the thumbnail.
			WaitFor(() => Xamarin.Essentials.Launcher.Opened.LastOrDefault() == "https://www.youtube.com/watch?v=aqz-KE-bpKQ", "the video");
		}

		[Fact]
		public void J21_PhotosLeaveTheGlobalFeedAndTheDefaultViewIsKept()
		{
			SendAs("cassie", "W-shape#5", "Photo/Upload?isPrivate=False&isPrimary=False", null, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
			// The upload adds the photo's post at the end of the server's list.
			var photoPost = Stargazers.Posts.Last().Id;
			SignedIn();
			WaitForPosts("the global feed with cassie's photo", photoPost, 102, 103, 104, 105, 106, 101);

			ShowSection("Settings");
			// The switch is read only after SettingsLoaded, so it shows the server's value.
			WaitFor(() => Shown is NewsfeedOptionsPage page && page.SettingsLoaded, "the feed settings");
			var photos = Find<SmartCell>(c => c.StyleId == "PhotosInNewsfeed");
			Assert.True(OnMain(() => photos.On));
			OnMain(() => photos.On = false);
			// Turning the switch off saves the setting on the server at once, with no toolbar item
			// pressed.
			WaitFor(() => !Stargazers.Member(1).Setting("PhotosInNewsfeed"), "the setting saved");
			OnMain(() => Shown.FindByName<Picker>("DefaultViewPicker").SelectedItem = "Following");
			// The page's single toolbar item saves the default view choice.
			OnMain(() => ((IMenuItemController)Shown.ToolbarItems.Single()).Activate());
			WaitFor(() => Shown is NewsfeedPage, "the feed");
			Assert.Equal("Following", Helpers.Configuration.NewsfeedDefaultView);

			System.Threading.Thread.Sleep(5000); // longer than the Global feed is kept
			ShowSection("Following");
			// Following still lists cassie's photo post; Global no longer does.
			WaitForPosts("the following feed, photos included", photoPost, 102, 103, 106);
			ShowSection("Global");
			WaitForPosts("the global feed without photos", 102, 103, 104, 105, 106, 101);
		}

		[Fact]
		public void FollowingAndLocalFeedsWithNothingInThemSayWhy()
		{
			// Member 4's location is cleared before signing in as rigel, so the Local feed has
			// nothing to show.
			lock (Stargazers)
				Stargazers.Member(4).Latitude = Stargazers.Member(4).Longitude = null;
			SignedIn("rigel", "Blue#giant");
			WaitForPosts("the global feed", 102, 103, 104, 105, 106, 101);

			ShowSection("Following");
			WaitFor(() => Shows("This feed is empty") && Shows("Grow your network, follow more people"), "the empty Following feed");
			ShowSection("Local");
			WaitFor(() => Shows("Could be that no one nearby recently posted, or that the app can't access your location"), "the empty Local feed");
			Assert.Empty(OnMain(PostIds));
		}

		[Fact]
		public void TheGlobalFeedLoadsOlderPagesByTheTimeCursor()
		{
			var older = new int[20];
			lock (Stargazers)
				for (var i = 0; i < older.Length; i++)
					Stargazers.Posts.Add(new Server.Post { Id = older[i] = Stargazers.NewId(), MemberId = 5, Text = $"Older {i}", DateCreated = DateTime.UtcNow.AddMinutes(-700 - i) });
			SignedIn();

			// The first page ends after the ten newest of the older posts.
			WaitFor(() => PostIds().SequenceEqual(new[] { 102, 103, 104, 105 }.Concat(older.Take(10))), "the first page");
			var list = Find<SmartFlowListView>();
			Phone.ScrollDown(list);
			// 26 is every post; the further scrolls must add none twice.
			WaitFor(() => PostIds().Length == 26, "the second page");
			Phone.ScrollDown(list);
			Phone.ScrollDown(list);
			WaitForPosts("every post once, newest first", new[] { 102, 103, 104, 105 }.Concat(older).Concat(new[] { 106, 101 }).ToArray());
		}

		[Fact]
		public void ASearchWithoutHitsSaysSoAndAnEmptyOneAsksForKeywords()
		{
			SignedIn();
			WaitForPosts("the global feed", 102, 103, 104, 105, 106, 101);

			ShowSection("Search");
			Search("comet");
			WaitFor(() => Shows("No matches"), "no matches");
			ShowSection("Following");
			WaitForPosts("the following feed", 102, 103, 106);
			ShowSection("Search");
			Search("");
			WaitFor(() => Shows("Let's search!") && Shows("Enter your search keywords. We'll look for posts matching them."), "the prompt to search");
			Assert.Empty(OnMain(PostIds));
			// The empty search asks for keywords and is not recorded; only "comet" is.
			Assert.Equal(new[] { "comet" }, Stargazers.Searches);
		}

		[Fact]
		public void EmptyTextSendsNothingAndAnUnsentCommentIsKeptAsADraft()
		{
			SignedIn();
			WaitForPosts("the global feed", 102, 103, 104, 105, 106, 101);

			Tap(Find<StackLayout>(s => s.GestureRecognizers.Any() && s.Children.OfType<Label>().Any(l => l.Text == "What's on your mind?")));
			Edit("Saturn", null);
			// Clearing the text and pressing Post closes the editor without posting; the six
			// seeded posts remain.
			Type("TextEditor", "");
			Activate("Post");
			WaitFor(() => Shown is NewsfeedPage, "the editor closed");

			// The row's comment label starts with a space, so its text must match as shown.
			TapInRow(103, " Comment");
			WaitFor(() => Shown is CommentsPage, "the comments");
			// An empty comment sends nothing; the text typed next stays as a draft when the user
			// goes back and reopens the comments.
			SendComment("");
			OnMain(() => CommentEntry().Text = "Half a thought");
			Back();
			TapInRow(103, " Comment");
			WaitFor(() => Shown is CommentsPage && CommentEntry()?.Text == "Half a thought", "the draft");
			Assert.Equal(6, Stargazers.Posts.Count);
			Assert.DoesNotContain(Stargazers.Comments, c => c.PostId == 103);
		}
	}
}
