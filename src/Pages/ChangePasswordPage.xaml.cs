/*
 * Submits the old password and the new one entered twice as a PasswordChangeRequest through
 * Data.Update, then saves the new password via AccountService and returns to the previous page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Reactive;
using System.Reactive.Linq;
using OrbiterApp.Backend;
using OrbiterApp.Helpers;
using OrbiterApp.Models;

namespace OrbiterApp.Pages {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChangePasswordPage : ContentPage {

		/// <summary>
		/// Read at construction, so Application.Current must already be an App.
		/// </summary>
		private AccountService AccountService { get; set; } = (Application.Current as App).AccountService;

		public ChangePasswordPage() {
			InitializeComponent();
		}

		protected override void OnAppearing () {
			base.OnAppearing();
			OldPassword.Focus();
		}

		async void OnSaveTap (Object sender, EventArgs e) {
			var pw = new PasswordChangeRequest {
				OldPassword = OldPassword.Text,
				NewPassword1 = NewPassword1.Text,
				NewPassword2 = NewPassword2.Text
			};
			try {
				// If this throws, the catch shows its message and the saved password and
				// navigation stay unchanged.
				await Data.Update(api => api.AccountChangePassword(pw));

				// Display alert for password change.
				await DisplayAlert("Password Changed", "Your password has been changed.", "Dismiss");

				// Save user password.
				await AccountService.UpdatePasswordAsync(pw.NewPassword1);

				// Navigate back to settings page.
				await Navigation.PopAsync();

			} catch (Exception ex) {
				await DisplayAlert("Oops...", ex.Message, "Dismiss");
			}
		}

	}
}
