using System.Linq;
using Acr.UserDialogs;
using Host;
using OrbiterApp.Pages;
using Xunit;

namespace OrbiterApp.Tests
{
	public class SessionTests : AppTest
	{
		[Fact]
		public void SignsInToTheTabbedPageWithTheLiveConnection()
		{
			var app = StartApp();
			SignIn("Stargazers", "vega", "Lyra#2026");

			WaitFor(() => app.MainPage is Pages.TabbedPage, "the tabbed page");
			Assert.Equal(new[] { "Feeds", "People", "Messages", "Alerts", "Me" }, OnMain(() => ((Pages.TabbedPage)app.MainPage).Children.Select(c => c.Title).ToArray()));
			WaitFor(() => app.SignalrClient.IsVisible == false, "the live connection");
			Assert.True(Stargazers.Member(1).IsOnline);
			Assert.Equal(1, app.AccountService.Current.MemberId);
		}

		[Fact]
		public void AWrongPasswordShowsTheServersMessageAndStaysOnTheLoginPage()
		{
			StartApp();
			SignIn("Stargazers", "vega", "wrong");

			WaitFor(() => UserDialogs.Shown.Contains("Oops...: The user name or password is incorrect."), "the alert");
			Assert.IsType<LoginPage>(Shown);
		}
	}
}
