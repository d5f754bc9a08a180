/*
 * Code-behind for the settings screen, which binds to itself. It loads the account settings from
 * the backend when the page first appears and sends each toggle change back to the server,
 * flipping the switch back if the call fails. The isLoadingSettings flag makes the toggle handler
 * ignore Toggled events raised while settings load or while a switch is reverted in code, so those
 * changes are not sent back. The page also switches the local theme, clears the caches, resets the
 * push token and deletes the account after a password prompt.
 */
using OrbiterApp.Backend;
using OrbiterApp.Controls;
using OrbiterApp.Helpers;
using OrbiterApp.Interfaces;
using OrbiterApp.Models;
using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.PushNotification;

namespace OrbiterApp.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        /// <summary>
        /// Assumes Application.Current is the app's App class, since the cast result is
        /// dereferenced directly.
        /// </summary>
        private AccountService AccountService => (Application.Current as App).AccountService;
        /// <summary>
        /// Set only after a successful load, so a failed load is tried again the next time the page
        /// appears.
        /// </summary>
        private bool hasAppeared;
        private bool isLoadingSettings;

        public bool DarkModeEnabled => Configuration.DarkModeEnabled;

        /// <summary>
        /// The theme toggle is shown only when the provider returns null, meaning the OS reports no
        /// dark-mode preference of its own.
        /// </summary>
        public bool DarkModeIsVisible => DependencyService.Get<IThemingProvider>().IsOsDarkModeEnabled() == null;

        public AccountSettings AccountSettings { get; set; }
        public bool SettingsLoaded => AccountSettings != null;

        public SettingsPage()
        {
			// Set before InitializeComponent so XAML bindings resolve against this page's
			// properties as soon as they are created.
			BindingContext = this;
			InitializeComponent();
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			if (hasAppeared) return;
			// Bound cells raise Toggled when the loaded values arrive, and OnSettingChanged must
			// not send those back to the server.
			isLoadingSettings = true;
            using (CancellationTokenSource cts = new CancellationTokenSource())
            {
                try
                {
                    AccountSettings = await Data.Retrieve<AccountSettings>(api => api.GetAccountSettings(cts.Token));
                    // AccountSettings is an auto-property with no change notification, so bindings
                    // are told about it and about the derived SettingsLoaded by hand.
                    OnPropertyChanged(nameof(AccountSettings));
                    OnPropertyChanged(nameof(SettingsLoaded));
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Oops...", ex.Message, "Dismiss");
                    return;
                }
            }
			isLoadingSettings = false;
			hasAppeared = true;
		}

		async void OnSettingChanged(object sender, ToggledEventArgs e)
		{
			if (isLoadingSettings) return;
			SmartCell cell = sender as SmartCell;
			try
			{
				// The cell's StyleId is used as the setting key, and e.Value is the new on or off
				// state.
				await Data.Update(api => api.SetAccountSetting(cell.StyleId, e.Value));
			}
			catch (Exception ex)
			{
				await DisplayAlert("Oops...", ex.Message, "Dismiss");
				// Wrapping the revert in the flag stops the resulting Toggled event from sending
				// the old value back to the server.
				isLoadingSettings = true;
				cell.On = !e.Value;
				isLoadingSettings = false;
			}
		}

        async void OnDarkModeChanged(object sender, ToggledEventArgs e)
        {
            SmartCell smartCell = sender as SmartCell;
            // When the user declines, the else branch sets On back to the stored value, which
            // fires this handler again with e.Value equal to DarkModeEnabled. This check stops
            // that second event from prompting a second time.
            if (e.Value == DarkModeEnabled) return;
            if (await UserDialogs.Instance.ConfirmAsync("You'll be taken back to the home screen after the new theme is applied.", "Theme Change", "Proceed"))
            {
                Configuration.DarkModeEnabled = e.Value;
                Configuration.SaveChanges();
                OnPropertyChanged(nameof(DarkModeEnabled));
				// The theme is applied first, then the user is signed out without the usual flag
				// so the app returns to the home screen, as the dialog warns.
				AccountService.UseTheme(AccountService.CurrentCommunity);
                await AccountService.SignOutAsync(false).ConfigureAwait(false);
            }
            else smartCell.On = !e.Value;
        }

        private async void OnInvalidateCache(object sender, EventArgs e)
        {
            // Clears the Akavache data cache and the FFImageLoading image cache before confirming
            // both to the user.
            Akavache.BlobCache.LocalMachine.InvalidateAll();
            Akavache.BlobCache.LocalMachine.Vacuum();
            await FFImageLoading.ImageService.Instance.InvalidateCacheAsync(FFImageLoading.Cache.CacheType.All);
            await DisplayAlert("Operation Completed", $"The images and data caches have been cleared.", "Dismiss");
        }

        private async void OnResetPushNotifications(object sender, EventArgs e)
        {
            string token = CrossPushNotification.Current.Token;
            string newToken;
            using (Acr.UserDialogs.UserDialogs.Instance.Loading("Resetting...", null, null, true))
            {
                CrossPushNotification.Current.ClearAllNotifications();
                CrossPushNotification.Current.UnregisterForPushNotifications();
                CrossPushNotification.Current.RegisterForPushNotifications();
                // A fixed four-second wait gives the platform time to issue a new token before
                // SetPushTokenAsync reads it.
                await Task.Delay(4 * 1000);
                newToken = await AccountService.SetPushTokenAsync();
            }
            // An empty new token means registration failed. A non-empty old token equal to the new
            // one means no new token was issued. Otherwise, for example old empty and new "x", the
            // reset counts as successful.
            if (string.IsNullOrEmpty(newToken))
                await DisplayAlert("A problem was detected", "It seems that we can't enable push notifications. Make sure the app has the permission to send push notifications and that the device supports them.", "Dismiss");
            else if (!string.IsNullOrEmpty(token) && token == newToken)
                await DisplayAlert("A problem was detected", "It seems that we can't register a new push notification token. If you don't receive push notifications you can try uninstalling and reinstalling the app.", "Dismiss");
            else
                await DisplayAlert("Operation Completed", $"For reference, the new assigned push notification token is: \n\n{newToken}", "Dismiss");
        }

        private async void OnDeleteAccount(object sender, EventArgs e)
        {
            PromptResult result = await Acr.UserDialogs.UserDialogs.Instance.PromptAsync(new Acr.UserDialogs.PromptConfig
            {
                Title = "Delete Account",
                Message = "We are sorry to see you leave. Note that this operation is IRREVOCABLE and all content and images associated with your account will be gone. If you wish to come back later you will have to create a new account. To proceed, type your password below.",
                Placeholder = "Enter your password to proceed",
                CancelText = "Cancel",
                OkText = "DELETE"
            });

            if (result.Ok)
            {
                // The typed text is checked against the locally stored password before any request
                // is sent.
                if (result.Text == AccountService.Current.Password)
                {
                    using (UserDialogs.Instance.Loading("Deleting account...", null, null, true))
                    {
                        try
                        {
                            await Data.Update(api => api.DeleteAccount());
                        }
                        catch (TaskCanceledException)
                        {
                            await DisplayAlert("Operation still in progress...", $"Due to the amount of content you have, the operation is taking longer than expected. Don't worry, your account will soon be deleted. Goodbye!", "Sign Out");
                        }
                        catch (Exception ex)
                        {
                            await DisplayAlert("Oops...", ex.Message, "Dismiss");
                            return;
                        }
                        await AccountService.SignOutAsync(false);
                    }
                }
                else await DisplayAlert("Operation cancelled", $"You entered an invalid password.", "Dismiss");
            }
        }
    }
}
