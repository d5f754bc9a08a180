/*
 * UI tests for the photo features: the latest-photos grid and its sections, paging, the full-size
 * viewer and its daily quota, paywalls, uploads from the album, profile photo changes and the menu
 * on a photo's comments page. Each test seeds the shared Stargazers server state with AddPhoto or
 * member fields, signs in, and drives the pages through taps, gesture effects and dialog answers.
 * It then checks both the rendered views and the server's records. Dialog answers are queued with
 * Answer before the action that shows the dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Acr.UserDialogs;
using FFImageLoading.Forms;
using Host;
using OrbiterApp.Controls;
using OrbiterApp.Fragments;
using OrbiterApp.Pages;
using OrbiterApp.Views;
using Stormlion.PhotoBrowser;
using Xamarin.Forms;
using Xunit;
using ServerPhoto = Server.Photo;

namespace OrbiterApp.Tests
{
	/// <summary>
	/// Uses Stargazers, Phone, Shown and the wait, find and tap helpers unqualified, so they come
	/// from AppTest.
	/// </summary>
	public class PhotoTests : AppTest
	{
		/// <summary>
		/// Fixed bytes used as image content: written to the album for picks and sent as cassie's
		/// upload. Tests then check that the server hands back these same bytes.
		/// </summary>
		static readonly byte[] Jpeg = { 0xFF, 0xD8, 0xFF, 0xE0, 0, 16, (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 2, 3, 0xFF, 0xD9 };

		/// <summary>
		/// Adds a photo for memberId to the server state, posted ago before now, and returns it.
		/// The lock on Stargazers covers both the new id and the list change; the tests also take
		/// this lock when they change member fields. Example: ago of 10 minutes sets DatePosted to
		/// UtcNow minus 10 minutes, so a larger ago places the photo further down the grids below.
		/// </summary>
		static ServerPhoto AddPhoto(int memberId, TimeSpan ago, bool isPrivate = false)
		{
			var c = Stargazers;
			lock (c)
			{
				var photo = new ServerPhoto { Id = c.NewId(), MemberId = memberId, IsPrivate = isPrivate, DatePosted = DateTime.UtcNow - ago };
				c.Photos.Add(photo);
				return photo;
			}
		}

		/// <summary>
		/// Index 4 is the fifth tab, titled "Me" in the sign-in test. The wait also requires member
		/// 1 on the page, so the cast on return cannot fail.
		/// </summary>
		static MePage OpenMe()
		{
			OnMain(() => { var tabs = (Pages.TabbedPage)Phone.App.MainPage; tabs.CurrentPage = tabs.Children[4]; });
			WaitFor(() => Shown is MePage me && me.Member.Id == 1, "the Me page");
			return (MePage)Shown;
		}

		/// <summary>
		/// Callers sign in first; the section tabs must be on the shown page.
		/// </summary>
		static void OpenLatestPhotos()
		{
			Section("Photos");
			WaitFor(() => Shown is PhotosPage, "the photos page");
		}

		/// <summary>A tap on a section of the shown page's section tabs.</summary>
		static void Section(string name) =>
			Tap(Find<StackLayout>(s => s.GestureRecognizers.Any() && s.Children.OfType<Label>().Any(l => l.StyleId == name)));

		/// <summary>The photos of the shown grid, row by row.</summary>
		static int[] GridIds() => OnMain(() => Find<DLToolkit.Forms.Controls.FlowListView>().ItemsSource.OfType<List<object>>()
			.SelectMany(row => row).Select(p => ((Models.Photo)p).Id).ToArray());

		/// <summary>
		/// The image is matched by its bound photo id and must carry a GesturesEffect. A restricted
		/// photo is bound with a negative id, so callers pass -id for it. The effect is invoked on
		/// the main thread.
		/// </summary>
		static void GridGesture(int photoId, bool longPress = false)
		{
			var image = Find<CachedImage>(i => (i.BindingContext as Models.Photo)?.Id == photoId && i.Effects.OfType<GesturesEffect>().Any());
			OnMain(() =>
			{
				var effect = image.Effects.OfType<GesturesEffect>().First();
				if (longPress) effect.InvokeLongPressed(image); else effect.InvokeTapped(image);
			});
		}

		/// <summary>
		/// Each call adds a new file with a random name, so earlier album files are kept rather
		/// than replaced.
		/// </summary>
		static void Album(byte[] image)
		{
			var album = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "album");
			Directory.CreateDirectory(album);
			File.WriteAllBytes(Path.Combine(album, Guid.NewGuid().ToString("N") + ".jpg"), image);
		}

		/// <summary>
		/// Example: slider "PublicPhotosSlider" with button "AddPhotosBtn" opens the add-photo
		/// sheet.
		/// </summary>
		static void TapSliderButton(MePage me, string slider, string button) =>
			Tap(OnMain(() => me.FindByName<PhotoSliderCell>(slider).FindByName<CachedImage>(button)));

		/// <summary>
		/// Answers are queued in argument order; queue them before the action whose dialogs use
		/// them.
		/// </summary>
		static void Answer(params string[] answers)
		{
			foreach (var answer in answers)
				UserDialogs.Answers.Enqueue(answer);
		}

		/// <summary>On a photo's comments page: the "…" menu, answered with the entry and any further answers.</summary>
		static void PhotoMenu(params string[] answers)
		{
			var post = Find<PostView>();
			// The exact type check skips subclasses of Button, so only a plain Button, the "…"
			// menu, is matched.
			var dots = OnMain(() => Phone.Descendants(post).OfType<Button>().First(b => b.GetType() == typeof(Button)));
			// Answers go in before the click so the menu and any confirmation that follows find
			// them.
			Answer(answers);
			OnMain(() => dots.SendClicked());
		}

		/// <summary>
		/// Ids of the photo views in the slider's PhotosLayout, in display order.
		/// </summary>
		static int[] SliderIds(MePage me, string slider) => OnMain(() => me.FindByName<PhotoSliderCell>(slider).FindByName<StackLayout>("PhotosLayout")
			.Children.OfType<PhotoImageView>().Select(v => v.Photo.Id).ToArray());

		[Fact]
		public void BrowsesTheLatestPhotosSectionsAndOpensAPhotosComments()
		{
			SignedIn();
			OpenLatestPhotos();

			WaitFor(() => GridIds().SequenceEqual(new[] { 202, 204, 201 }), "the global photos");
			// ItemsSource holds rows; a single row with all three photos is expected here.
			Assert.Equal(3, OnMain(() => Find<DLToolkit.Forms.Controls.FlowListView>().ItemsSource.OfType<List<object>>().Single().Count));
			Section("Following");
			// Following drops 201, vega's own photo.
			WaitFor(() => GridIds().SequenceEqual(new[] { 202, 204 }), "the photos of the members vega follows");
			Section("Private");
			// The private and liked sections each show their own empty message.
			WaitFor(() => Shows("No private photos available"), "the empty private section");
			Section("Liked");
			WaitFor(() => Shows("No liked photo available"), "the empty liked section");

			Section("Following");
			WaitFor(() => GridIds().Length == 2, "the photos of the members vega follows");
			// A plain tap opens the comments page; the long-press tests below open the full-size
			// viewer instead.
			GridGesture(204);
			WaitFor(() => Shown is CommentsPage page && page.Photo?.Id == 204 && page.Post.Text == "Refractor", "the photo's comments page");
		}

		[Fact]
		public void PagesThroughOnesOwnPublicPhotosAndShowsPrivateOnesOnlyToWhomTheyAreUnlocked()
		{
			// 64 of vega's photos aged 10 to 73 minutes, enough to need a second page of 60.
			for (var i = 0; i < 64; i++)
				AddPhoto(1, TimeSpan.FromMinutes(10 + i));
			var orions = AddPhoto(2, TimeSpan.FromMinutes(5), isPrivate: true);
			AddPhoto(3, TimeSpan.FromMinutes(6), isPrivate: true);
			// Member 2 unlocks their private photos for member 1; member 3's photo stays hidden.
			lock (Stargazers) Stargazers.Member(2).Unlocked.Add(1);
			SignedIn();
			OpenLatestPhotos();
			WaitFor(() => GridIds().Length == 60, "the first page of the global photos");
			Section("Private");
			WaitFor(() => GridIds().SequenceEqual(new[] { orions.Id, 203 }), "orion's private photos, unlocked to vega, and not cassie's");

			var me = OpenMe();
			TapSliderButton(me, "PublicPhotosSlider", "MorePhotosBtn");
			WaitFor(() => Shown is PhotosPage { Title: "My Photos" } && GridIds().Length > 0, "vega's public photos");
			// Vega's own public photos: 64 added plus 201 make 65, loaded as 60 and then 5.
			WaitFor(() => GridIds().Length == 60, "the first page of 60");
			// Two scrolls reach the end of the list and load the second page.
			for (var i = 0; i < 2; i++)
				Phone.ScrollDown(Find<DLToolkit.Forms.Controls.FlowListView>());
			// 201 is older than every added photo, so it comes last.
			WaitFor(() => GridIds().Length == 65 && GridIds().Last() == 201, "the second page");
			// Checks that no photo repeats across the two pages.
			Assert.Equal(65, GridIds().Distinct().Count());
			Section("Private");
			WaitFor(() => Shows("No private photos available"), "vega's empty private section");
			var mine = AddPhoto(1, TimeSpan.FromMinutes(1), isPrivate: true);
			// The private photo is added after the section loaded, so it shows only after a
			// refresh.
			OnMain(() => Find<ListView>().BeginRefresh());
			WaitFor(() => GridIds().SequenceEqual(new[] { mine.Id }), "vega's private photo on refresh");
			// Removing it on the server and refreshing again must empty the grid and bring back
			// the empty message.
			lock (Stargazers) Stargazers.Photos.Remove(mine);
			OnMain(() => Find<ListView>().BeginRefresh());
			WaitFor(() => GridIds().Length == 0 && Shows("No private photos available"), "the private section emptied on refresh");
		}

		[Fact]
		public void ViewsPhotosFullSizeUntilTheDailyQuotaEnds()
		{
			// Two hours old, so it lands between 204 and 201 in the grid.
			var rigels = AddPhoto(4, TimeSpan.FromMinutes(120));
			var views = Stargazers.Member(1).FullSizeViews;
			// One view short of the daily quota, so one more counted view reaches it.
			lock (Stargazers) views.AddRange(Enumerable.Repeat(DateTime.UtcNow, Server.CommunityServer.FullSizePhotosPerDay - 1));
			SignedIn();
			OpenLatestPhotos();
			WaitFor(() => GridIds().SequenceEqual(new[] { 202, 204, rigels.Id, 201 }), "the global photos");

			// A long press opens the full-size viewer at the pressed photo.
			GridGesture(202, longPress: true);
			WaitFor(() => PhotoBrowser.Shown?.Photos.Count == 4, "the viewer");
			var viewer = PhotoBrowser.Shown;
			Assert.Equal("https://www.stargazers.example/photos/202-full.jpg", viewer.Photos[viewer.StartIndex].URL);
			// After these two moves the count reaches the quota while the same viewer stays open.
			OnMain(() => viewer.ShowPhoto(3));
			OnMain(() => viewer.ShowPhoto(1));
			WaitFor(() => views.Count == Server.CommunityServer.FullSizePhotosPerDay, "the view of cassie's photo counted");
			Assert.Same(viewer, PhotoBrowser.Shown);

			// With the quota used up, the next photo shows the limit dialog. Its queued answer
			// leads to the premium plans, and the viewer is gone.
			Answer("Get Premium");
			OnMain(() => viewer.ShowPhoto(2));
			WaitFor(() => UserDialogs.Shown.Contains("Viewing Limit Reached: Sorry, your daily full-size photos limit has been reached"), "the limit");
			Assert.Null(PhotoBrowser.Shown);
			WaitFor(() => Shown is PremiumPlansPage, "the premium plans");
		}

		[Fact]
		public void ARestrictedPhotoAndPhotosPastTheQuotaShowThePaywall()
		{
			// One day past the free window, so this photo is restricted in the grid.
			var old = AddPhoto(4, TimeSpan.FromDays(Server.CommunityServer.FreePhotoDays + 1));
			// The whole daily quota is already used.
			lock (Stargazers) Stargazers.Member(1).FullSizeViews.AddRange(Enumerable.Repeat(DateTime.UtcNow, Server.CommunityServer.FullSizePhotosPerDay));
			// Cassie uploads a public photo through the server; the feed then shows a post for it
			// carrying the quota message.
			SendAs("cassie", "W-shape#5", "Photo/Upload?isPrivate=False&isPrimary=False", null, Jpeg);
			var cassies = Stargazers.Photos.Last().Id;
			SignedIn();
			var post = Find<PostView>(v => (v.BindingContext as Models.Post)?.PhotoId == cassies);
			Assert.True(OnMain(() => Shows("Daily full-size photos limit reached. Get Premium")));

			Tap(OnMain(() => Phone.Descendants(post).OfType<Label>().First(l => l.Text == "cassie")));
			// Tapping her name opens her member page, which must list the uploaded photo.
			WaitFor(() => Shown is MemberPage && FindAll<CachedImage>(i => (i.BindingContext as Models.Photo)?.Id == cassies).Any(), "cassie's gallery");
			GridGesture(cassies, longPress: true);
			WaitFor(() => UserDialogs.Shown.Contains("Premium Plan Required: Sorry, your daily full-size photos limit has been reached"), "the quota paywall on her page");
			// Cleared so the later Contains checks cannot match this dialog.
			UserDialogs.Shown.Clear();
			OnMain(() => Shown.Navigation.PopAsync());

			OpenLatestPhotos();
			// The old photo shows up with its id negated, and its image carries transformations.
			WaitFor(() => GridIds().SequenceEqual(new[] { cassies, 202, 204, 201, -old.Id }), "the global photos, rigel's old one restricted");
			Assert.NotNull(Find<CachedImage>(i => (i.BindingContext as Models.Photo)?.Id == -old.Id).Transformations);

			// A tap on the restricted photo shows the premium paywall; a long press on another
			// photo shows the quota paywall, and no viewer opens.
			GridGesture(-old.Id);
			WaitFor(() => UserDialogs.Shown.Contains("Premium Plan Required: Sorry, this feature is only available to members who have a Premium plan."), "the paywall");
			GridGesture(202, longPress: true);
			WaitFor(() => UserDialogs.Shown.Contains("Premium Plan Required: Sorry, your daily full-size photos limit has been reached"), "the quota paywall");
			Assert.Null(PhotoBrowser.Shown);
		}

		[Fact]
		public void UploadsAPublicAndAPrivatePhotoFromTheAlbum()
		{
			SignedIn();
			var me = OpenMe();
			// No profile photo yet, so the first public upload becomes it, as the last assert
			// checks.
			Assert.False(me.Member.HasProfilePhoto);

			Album(Jpeg);
			Answer("Pick from Album");
			TapSliderButton(me, "PublicPhotosSlider", "AddPhotosBtn");
			// Two: the new upload plus 201.
			WaitFor(() => SliderIds(me, "PublicPhotosSlider").Length == 2, "the new public photo in the slider");
			// The sheet is recorded as its title, then its buttons joined by " | ".
			Assert.Contains("ADD A PUBLIC PHOTO: Read our Photo Policy | Take a Photo | Pick from Album", UserDialogs.Shown);
			var uploaded = Stargazers.Photos.Last();
			Assert.Equal(new[] { uploaded.Id, 201 }, SliderIds(me, "PublicPhotosSlider"));
			Assert.Equal(Jpeg, uploaded.Image);
			Assert.Equal($"https://www.stargazers.example/photos/{uploaded.Id}-icon.jpg", OnMain(() => me.Member.IconUrl));
			using (var http = new HttpClient())
			{
				// The server serves the uploaded bytes at both the icon and the full-size URL.
				Assert.Equal(Jpeg, http.GetByteArrayAsync(me.Member.IconUrl).Result);
				Assert.Equal(Jpeg, http.GetByteArrayAsync($"https://www.stargazers.example/photos/{uploaded.Id}-full.jpg").Result);
			}

			Answer("Pick from Album");
			TapSliderButton(me, "PrivatePhotosSlider", "AddPhotosBtn");
			WaitFor(() => SliderIds(me, "PrivatePhotosSlider").Length == 1, "the new private photo in the slider");
			Assert.True(Stargazers.Photos.Last().IsPrivate);
			// Only the public upload created a post; the private one did not.
			Assert.Equal(new int?[] { uploaded.Id }, Stargazers.Posts.Where(p => p.PhotoId != null).Select(p => p.PhotoId));
			Assert.Equal("Private Photos (1)", OnMain(() => me.Member.PrivatePhotosHeader));
			Assert.Equal(uploaded.Id, Stargazers.Member(1).ProfilePhotoId);
		}

		[Fact]
		public void ACancelledPickSendsNothingAndTheCameraIsNotAvailable()
		{
			SignedIn();
			var me = OpenMe();
			var count = Stargazers.Photos.Count;

			// No album file is written in this test, and the pick must send nothing.
			Answer("Pick from Album");
			TapSliderButton(me, "PublicPhotosSlider", "AddPhotosBtn");
			Answer("Take a Photo");
			TapSliderButton(me, "PrivatePhotosSlider", "AddPhotosBtn");
			WaitFor(() => UserDialogs.Shown.Contains("Oops...: Camera not available or access is not authorized. Please check the app's permissions."), "the camera error");
			Assert.Equal(count, Stargazers.Photos.Count);
			// Exactly one error dialog: the camera one. The cancelled pick adds none.
			Assert.Single(UserDialogs.Shown, d => d.StartsWith("Oops..."));
		}

		[Fact]
		public void ChangesAndRemovesTheProfilePhoto()
		{
			// Starts with 201 as the avatar, so the sheet offers removal.
			lock (Stargazers) Stargazers.Member(1).ProfilePhotoId = 201;
			SignedIn();
			var me = OpenMe();
			Assert.Equal("https://www.stargazers.example/photos/201-icon.jpg", me.Member.IconUrl);
			var table = OnMain(() => me.FindByName<SmartTableView>("TableView1"));
			var avatar = OnMain(() => table.Root[0][0]);

			Album(Jpeg);
			Answer("Pick from Album");
			// Selecting the avatar row through the table model opens the change sheet, answered
			// with Pick from Album.
			OnMain(() => ((ITableViewController)table).Model.RowSelected(avatar));
			// The upload adds a second public photo and becomes the avatar.
			WaitFor(() => me.Member.PublicPhotos?.Count == 2, "the upload");
			var uploaded = Stargazers.Photos.Last();
			Assert.Equal($"https://www.stargazers.example/photos/{uploaded.Id}-icon.jpg", me.Member.IconUrl);
			Assert.Contains("CHANGE PROFILE PHOTO: Take a Photo | Pick from Album | Remove Profile Photo", UserDialogs.Shown);

			// One answer for the sheet entry, one for the confirmation.
			Answer("Remove Profile Photo", "Remove");
			OnMain(() => ((ITableViewController)table).Model.RowSelected(avatar));
			WaitFor(() => me.Member.IconUrl == null && !me.Member.HasProfilePhoto, "the avatar removed");
			Assert.Contains("Remove Profile Photo: Are you sure you want to remove your profile photo? This will not remove the photo itself.", UserDialogs.Shown);
			// Both of vega's photos stay; only the avatar link is removed.
			Assert.Equal(2, Stargazers.Photos.Count(p => p.MemberId == 1));
		}

		[Fact]
		public void ManagesOnesOwnPhotoFromItsCommentsPage()
		{
			SignedIn();
			var me = OpenMe();
			WaitFor(() => SliderIds(me, "PublicPhotosSlider").SequenceEqual(new[] { 201 }), "vega's photo");
			Tap(FindAll<PhotoImageView>(v => v.Photo.Id == 201).Single());
			WaitFor(() => Shown is CommentsPage page && page.Photo?.Id == 201, "the photo's comments page");
			var photoPage = Shown;
			var photo = Stargazers.Photos.Single(p => p.Id == 201);

			PhotoMenu("Edit Caption");
			WaitFor(() => Shown is EditorPage, "the caption editor");
			Type("TextEditor", "My Dobsonian under the stars");
			// The editor's first toolbar item saves the caption and returns to the photo page.
			OnMain(() => ((IMenuItemController)Shown.ToolbarItems[0]).Activate());
			WaitFor(() => Shown == photoPage && photo.Caption == "My Dobsonian under the stars", "the new caption");
			Assert.Equal("My Dobsonian under the stars", OnMain(() => ((CommentsPage)photoPage).Post.Text));

			PhotoMenu("Set as Profile Photo");
			WaitFor(() => me.Member.IconUrl == "https://www.stargazers.example/photos/201-icon.jpg", "the new avatar on the Me page");
			Assert.Contains("Success: This is now your profile photo.", UserDialogs.Shown);

			// Review, privacy and delete entries each need a second answer for their confirmation.
			PhotoMenu("Request Review", "Request Review");
			WaitFor(() => UserDialogs.Shown.Contains("Success: Your photo has been queued for manual review."), "the review requested");
			// After a request the server no longer marks the photo eligible for review.
			Assert.False(photo.EligibleForReview);

			PhotoMenu("Make Private", "Make Private");
			// The profile photo goes private, so it leaves the public count and the avatar is
			// cleared.
			WaitFor(() => me.Member.PrivatePhotosCount == 1 && me.Member.PublicPhotosCount == 0 && !me.Member.HasProfilePhoto, "the photo moved to private");
			Assert.True(photo.IsPrivate);

			PhotoMenu("Delete", "Delete");
			// Deleting returns to the Me page and removes the photo from the server.
			WaitFor(() => Shown is MePage && me.Member.PrivatePhotosCount == 0, "the photo deleted");
			Assert.DoesNotContain(Stargazers.Photos, p => p.Id == 201);
			Assert.Contains("Delete Photo: Are you sure you want to permanently delete this photo?", UserDialogs.Shown);
		}

		[Fact]
		public void AnotherMembersPhotoOffersOnlyReportAndAReviewIsRequestedOnce()
		{
			SignedIn();
			OpenLatestPhotos();
			WaitFor(() => GridIds().Length == 3, "the global photos");
			GridGesture(202);
			WaitFor(() => Shown is CommentsPage page && page.Photo?.Id == 202, "orion's photo");
			// No answers: the menu only records its title and entries.
			PhotoMenu();
			// On another member's photo the menu holds only Report, titled with the owner's name.
			WaitFor(() => UserDialogs.Shown.Contains("PHOTO FROM ORION: Report"), "only the report entry");

			OnMain(() => Shown.Navigation.PopAsync());
			WaitFor(() => Shown is PhotosPage, "the photos page");
			GridGesture(201);
			WaitFor(() => Shown is CommentsPage page && page.Photo?.Id == 201, "vega's photo");
			PhotoMenu("Request Review", "Request Review");
			WaitFor(() => UserDialogs.Shown.Contains("Success: Your photo has been queued for manual review."), "the review requested");
			// A second request for the same photo is refused.
			PhotoMenu("Request Review", "Request Review");
			WaitFor(() => UserDialogs.Shown.Contains("Oops...: Each photo can only be reviewed once."), "the second request refused");
		}
	}
}
