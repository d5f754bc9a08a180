/*
 * Runs the Alerts tab through live reloads caused by other members' actions, the badge count,
 * opening a notification's post, and deleting one notification or clearing them all, checking both
 * the list and Stargazers.Notifications.
 */
using System.Linq;
using Acr.UserDialogs;
using Host;
using OrbiterApp.Controls;
using OrbiterApp.Models;
using OrbiterApp.Pages;
using Xamarin.Forms;
using Xunit;

namespace OrbiterApp.Tests
{
	public class NotificationTests : AppTest
	{
		/// <summary>
		/// Reads the list's item source, not the views, so rows that are scrolled off still count.
		/// </summary>
		static Post[] Rows() => OnMain(() => Phone.Descendants(Shown).OfType<SmartFlowListView>().First().FlowItemsSource.OfType<Post>().ToArray());

		[Fact]
		public void TheAlertsTabListsWhatOthersDidAndDeletesOrClearsIt()
		{
			var app = SignedIn();
			SelectTab("Alerts");
			// A new member starts with no notifications.
			WaitFor(() => Shown is NotificationsPage && Shows("All caught up!"), "the empty list");

			// The page ignores live reloads within 3 seconds of the last one.
			System.Threading.Thread.Sleep(3500);
			// Another member comments on post 104, which should produce a notification for the
			// signed-in member.
			SendAs("orion", "Belt#3stars", "Post/104/AddComment/v2", "See you there");
			WaitFor(() => Rows().Length == 1 && ((Pages.TabbedPage)app.MainPage).AlertsBadgeText == "1", "the live reload and badge");
			System.Threading.Thread.Sleep(3500);
			SendAs("cassie", "W-shape#5", "Post/New/1", "Welcome to the club!");
			WaitFor(() => Rows().Length == 2 && ((Pages.TabbedPage)app.MainPage).AlertsBadgeText == "2", "the second reload");
			// Newest first: the wall post comes before the comment.
			Assert.Equal(new[] { "posted on your wall.", "commented on your post." }, OnMain(() => Rows().Select(r => r.NotificationText).ToArray()));

			var comment = Rows().Single(r => r.PostId == 104);
			// Tapping a comment notification opens that post's comments.
			OnMain(() => Phone.Descendants(Shown).OfType<SmartFlowListView>().First().SendItemTapped(comment));
			WaitFor(() => Shown is CommentsPage, "the post's comments");
			OnMain(() => Shown.Navigation.PopAsync());
			WaitFor(() => Shown is NotificationsPage, "the alerts again");

			var swipe = Find<SwipeView>(v => (v.BindingContext as Post)?.PostId == 104);
			// The first right swipe item deletes the notification, both on screen and on the
			// server.
			OnMain(() => ((ISwipeItem)swipe.RightItems.First()).OnInvoked());
			WaitFor(() => Rows().Length == 1, "the row deleted");
			Assert.Single(Stargazers.Notifications, n => n.OwnerId == 1);

			// Clearing reloads the list too, so it waits out the 3-second window again.
			System.Threading.Thread.Sleep(3500);
			// Answers the confirmation that Clear asks for.
			UserDialogs.Answers.Enqueue("Delete");
			OnMain(() => ((IMenuItemController)Shown.ToolbarItems.First(t => t.Text == "Clear")).Activate());
			WaitFor(() => Shows("All caught up!") && Rows().Length == 0, "all cleared");
			Assert.DoesNotContain(Stargazers.Notifications, n => n.OwnerId == 1);
		}
	}
}
