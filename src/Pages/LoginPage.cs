/*
 * Shows a sign-in form for one community: construction applies its theme and prefills credentials
 * from a matching saved favorite, and appearing shows its notices before focusing the username.
 * Signing in sets IsLoading around the account service call, then replaces the main page with tabs
 * and starts the realtime client and background location updates. The forgot-password tap pushes a
 * web view and pops it once the site navigates to its logon path.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using OrbiterApp.Controls;
using OrbiterApp.Helpers;
using static OrbiterApp.Models.Switcher;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrbiterApp.Pages
{
	public partial class LoginPage : ContentPage
	{
		bool _isLoading;
		public bool IsLoading
		{
			get => _isLoading;
			set
			{
				_isLoading = value;
				// IsReady is derived from IsLoading, so both notifications are raised for
				// bindings.
				OnPropertyChanged(nameof(IsLoading));
				OnPropertyChanged(nameof(IsReady));
			}
		}

		public Models.CommunityInfo CommunityInfo { get; set; }

		public Community Community { get; set; }

		/// <summary>
		/// 16:9 height for the full screen width in device units: 1080 px at density 3 gives 360 *
		/// 9 / 16 = 202.5.
		/// </summary>
		public double HeroImageHeight => DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density * 9 / 16.0;
		public bool IsReady => !IsLoading;

		App App => Application.Current as App;
		AccountService AccountService { get; set; } = (Application.Current as App).AccountService;

		public LoginPage(Community community)
		{
			Community = community;
			InitializeComponent();

			BindingContext = this;
			if (Device.RuntimePlatform == Device.Android) Title = Community.Name;
			AccountService.UseTheme(Community);

			var favorite = AccountService.Favorites.FirstOrDefault(f => f.CommunityName == community.Name);
			if (favorite != null)
			{
				Username.Text = favorite.UserName;
				Password.Text = favorite.Password;
			}
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			await AccountService.DisplayNotices(Community.Code, true);
			Username.Focus();
		}

		async void OnSignInTap(object sender, EventArgs e)
		{
			IsLoading = true;
			try
			{
				await AccountService.SignInAsync(Community.Name, Username.Text.Trim(), Password.Text);
				App.MainPage = new TabbedPage();
				App.SignalrClient.Start();
				// Started without awaiting, so sign-in finishes without waiting for location
				// updates.
				LocationService.BackgroundUpdateAsync(AccountService.CurrentCommunity).ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				await DisplayAlert("Oops...", ex.Message, "Dismiss");
				Username.Focus();
			}
			// Runs after success or a handled failure, re-enabling the form either way.
			IsLoading = false;
		}

		async void OnForgetTap(object sender, EventArgs e)
		{
			var wv = new WebView
			{
				Source = $"https://www.{Community.Domain}/Account/LostPassword?inApp=true"
			};
			wv.Navigating += async (s, args) =>
			{
				if (args.Url.Contains("/Account/LogOn"))
				{
					await Navigation.PopAsync();
					Username.Focus();
					await DisplayAlert("Password Reset Completed", "Check your email, we just sent you your username and new password.", "Dismiss");
				}
			};
			var page = new ContentPage { Title = "Lost Password", Content = wv };
			await Navigation.PushAsync(page);
		}
	}
}
