/*
 * Starts the signed-out app on the community list and waits for its categories and communities to
 * appear. It then taps a community's banner and checks that the community page shows its HTML
 * description and a visible Sign In button.
 */
using System.Linq;
using FFImageLoading.Forms;
using OrbiterApp.Controls;
using OrbiterApp.Pages;
using Xunit;

namespace OrbiterApp.Tests
{
	public class StartTests : AppTest
	{
		[Fact]
		public void StartsOnTheCommunityListAndOpensACommunity()
		{
			StartApp();

			Assert.IsType<SwitcherPage>(Shown);
			WaitFor(() => Shows("Hobbies") && Shows("Outdoors") && Shows("Amateur astronomers") && Shows("Ceramics, coming soon"), "the categories and communities");

			var banner = Find<CachedImage>(i => (i.BindingContext as Models.Switcher.Community)?.Name == "Trailblazers");
			Tap(banner);

			WaitFor(() => Shown is CommunityPage, "the community page");
			var description = Find<HtmlLabel>();
			Assert.Contains("Find hiking partners", OnMain(() => description.Html));
			WaitFor(() => FindAll<Xamarin.Forms.Button>(b => b.Text == "Sign In" && b.IsVisible).Any(), "the sign-in button");
		}
	}
}
