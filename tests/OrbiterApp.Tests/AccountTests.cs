using System.Linq;
using Acr.UserDialogs;
using OrbiterApp.Pages;
using Xamarin.Forms;
using Xunit;

namespace OrbiterApp.Tests
{
	public class AccountTests : AppTest
	{
		/// <summary>
		/// Returns the started app so a test can read its AccountService after the change.
		/// </summary>
		static App SignInAsVegaOnTheMePage()
		{
			var app = SignedIn();
			SelectTab("Me");
			WaitFor(() => Shown is MePage, "the Me page");
			return app;
		}

		/// <summary>
		/// Activates the toolbar item whose text is Save through IMenuItemController, the same path
		/// a tap on the item takes.
		/// </summary>
		static void Save() => OnMain(() => ((IMenuItemController)Shown.ToolbarItems.First(t => t.Text == "Save")).Activate());

		/// <summary>
		/// Single throws when no cell, or more than one, has that text, so a duplicated row fails
		/// the test.
		/// </summary>
		static string Detail(string cell) => OnMain(() => FindAll<TextCell>(c => c.Text == cell).Single().Detail);

		/// <summary>
		/// Takes the first toolbar item whatever its text; on the editor page that is the button
		/// that submits the text.
		/// </summary>
		static void Done() => OnMain(() => ((IMenuItemController)Shown.ToolbarItems.First()).Activate());

		[Fact]
		public void TheMePageShowsTheAccount()
		{
			SignInAsVegaOnTheMePage();
			WaitFor(() => FindAll<TextCell>(c => c.Text == "Username" && c.Detail == "vega").Any(), "the user name");
			Assert.Equal("Toronto, ON", Detail("Location"));
			Assert.Equal("3.2.0 (build 0)", Detail("Version"));
			Assert.Equal("0", Detail("Blocked Users"));
			Assert.Contains("Public Photos (1)", OnMain(() => Find<TableView>().Root.Select(section => section.Title).ToList()));
		}

		[Fact]
		public void ChangesTheUserNameWithinTheServersRules()
		{
			var app = SignInAsVegaOnTheMePage();
			WaitFor(() => FindAll<TextCell>(c => c.Text == "Username" && c.Detail == "vega").Any(), "the user name");
			TapCell("Username");
			WaitFor(() => Shown is Controls.EditorPage, "the editor");
			System.Threading.Thread.Sleep(500); // the editor takes the keyboard's focus after 300 ms on Android

			Type("TextEditor", "orion");
			Done();
			// Each refused name leaves the editor open, so the next attempt types into the same
			// TextEditor.
			WaitFor(() => UserDialogs.Shown.Contains("Oops...: The user name orion is taken."), "the taken name refused");
			Type("TextEditor", "vera lyra");
			Done();
			WaitFor(() => UserDialogs.Shown.Any(d => d.StartsWith("Oops...: A user name starts with a letter")), "the space refused");

			Type("TextEditor", "veralyra");
			Done();
			WaitFor(() => Shown is MePage && Detail("Username") == "veralyra", "the new name on the Me page");
			// The server's member 1 and the one saved favorite account both carry the new name, so
			// a later sign-in uses it.
			Assert.Equal("veralyra", Stargazers.Member(1).UserName);
			Assert.Equal("veralyra", app.AccountService.Favorites.Single().UserName);
			// The app's own sign-in call to the backend must still give 1 after the change.
			Assert.Equal(1, OnMain(() => Backend.Data.Retrieve(api => api.AccountSignIn("3.2.0"))).Result);
		}

		[Fact]
		public void ChangesThePasswordAfterTheServerChecksIt()
		{
			var app = SignInAsVegaOnTheMePage();
			TapCell("Change Password");
			WaitFor(() => Shown is ChangePasswordPage, "the change password page");

			// The old password is wrong, so the server refuses before it compares the two new
			// ones.
			Type("OldPassword", "not it");
			Type("NewPassword1", "Deneb#1");
			Type("NewPassword2", "Deneb#1");
			Save();
			WaitFor(() => UserDialogs.Shown.Contains("Oops...: The current password is incorrect."), "the wrong password refused");

			Type("OldPassword", "Lyra#2026");
			// Type replaces only NewPassword2; OldPassword is now right and NewPassword1 still
			// holds Deneb#1, so only the mismatch remains.
			Type("NewPassword2", "Deneb#2");
			Save();
			WaitFor(() => UserDialogs.Shown.Contains("Oops...: The new passwords don't match."), "the mismatch refused");

			Type("NewPassword2", "Deneb#1");
			Save();
			WaitFor(() => Shown is MePage, "back on the Me page");
			Assert.Contains("Password Changed: Your password has been changed.", UserDialogs.Shown);
			Assert.Equal("Deneb#1", Stargazers.Member(1).Password);
			Assert.Equal("Deneb#1", app.AccountService.Favorites.Single().Password);
			Assert.Equal(1, OnMain(() => Backend.Data.Retrieve(api => api.AccountSignIn("3.2.0"))).Result);
		}

		[Fact]
		public void DeletesTheAccountOnlyWithTheRightPassword()
		{
			var app = SignInAsVegaOnTheMePage();
			TapCell("Settings");
			WaitFor(() => Shown is SettingsPage, "the settings page");

			// The password prompt takes its answer from this queue, so the answer is queued before
			// the tap that opens it.
			UserDialogs.Answers.Enqueue("Lyra");
			TapCell("Delete My Account");
			WaitFor(() => UserDialogs.Shown.Contains("Operation cancelled: You entered an invalid password."), "the wrong password cancelled");
			// A wrong password leaves the account in place on the server.
			Assert.False(Stargazers.Member(1).Deleted);

			UserDialogs.Answers.Enqueue("Lyra#2026");
			TapCell("Delete My Account");
			WaitFor(() => Shown is SwitcherPage, "the community list");
			Assert.True(Stargazers.Members.Single(m => m.Id == 1).Deleted);

			// After deletion the old credentials no longer sign in.
			SignIn("Stargazers", "vega", "Lyra#2026");
			WaitFor(() => UserDialogs.Shown.Contains("Oops...: The user name or password is incorrect."), "the sign-in refused");
		}
	}
}
