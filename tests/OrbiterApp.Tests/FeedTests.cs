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
		/// <summary>From the start: signs in to Stargazers and waits for the newsfeed, the first tab.</summary>
		static App SignedIn(string user, string password)
		{
			var app = StartApp();
			SignIn("Stargazers", user, password);
			CloseWhatsNew();
			WaitFor(() => Shown is NewsfeedPage, "the newsfeed");
			return app;
		}

		/// <summary>The ids of the posts the shown feed lists, top first.</summary>
		static int[] PostIds() => ((NewsfeedPage)Shown).Items.Select(p => p.Id).ToArray();

		/// <summary>Waits until the shown feed lists those posts and has loaded all its pages.</summary>
		static void WaitForPosts(string what, params int[] ids) => WaitFor(() =>
			PostIds().SequenceEqual(ids) && Shown.FindByName<SmartFlowListView>("FlowList") is var list && !list.FlowIsLoadingInfinite && list.FlowTotalRecords == ids.Length, what);

		static PostView PostRow(int id) => Find<PostView>(v => (v.BindingContext as Post)?.Id == id);

		static void ShowSection(string name) =>
			Tap(Find<StackLayout>(s => s.GestureRecognizers.Any() && s.Children.OfType<Label>().Any(l => l.StyleId == name)));

		[Fact]
		public void J11_ReadsTheGlobalLocalAndFollowingFeeds()
		{
			lock (Stargazers)
				Stargazers.Member(1).PremiumEndsOn = DateTime.UtcNow.AddDays(30);
			var app = SignedIn("vega", "Lyra#2026");

			WaitForPosts("everyone's posts, newest first", 102, 103, 104, 105, 106, 101);
			WaitFor(() => app.AccountService.Current.IsPremium == true, "the premium status");
			Assert.False(OnMain(() => app.AccountService.Current.ShowAds));

			ShowSection("Local");
			WaitForPosts("the posts from Toronto", 102, 104, 106);
			ShowSection("Following");
			WaitForPosts("the posts of orion and cassie", 102, 103, 106);
		}
	}
}
