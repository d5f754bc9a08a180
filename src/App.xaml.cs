/*
 * Bootstraps the Xamarin.Forms app: the constructor configures UI flags, the Akavache cache, App
 * Center and platform options, then picks the start page from the sign-in state. Lifecycle
 * overrides stop and restart the SignalR client and flush or vacuum the local cache. Push handlers
 * read messageId, communityName and body from notification data and either navigate to the message
 * or show an in-app toast.
 */
using Acr.UserDialogs;
using Akavache;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using OrbiterApp.Backend;
using OrbiterApp.Helpers;
using OrbiterApp.Pages;
using Plugin.PushNotification;
using System;
using System.Drawing;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;

namespace OrbiterApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class App : Xamarin.Forms.Application
	{
		//Just cache the message that is sent, to avoid notification duplications.
		public int ActiveMessageId;
		public SignalrClient SignalrClient { get; set; }
		public AccountService AccountService { get; } = new AccountService();

		public App()
		{
			InitializeComponent();

			// The experimental carousel, indicator and swipe flags are set before any page is
			// constructed below.
			Device.SetFlags(new[] { "CarouselView_Experimental", "IndicatorView_Experimental", "SwipeView_Experimental" });

			DLToolkit.Forms.Controls.FlowListView.Init();

			FixLinkerIssues();

			Akavache.Registrations.Start("OrbiterApp");
			BlobCache.ApplicationName = "OrbiterApp";
			ActionSheetConfig.DefaultUseBottomSheet = true;
			AppCenter.Start("ios={your-ios-app-secret};android={your-android-app-secret}", typeof(Analytics), typeof(Crashes));

			Xamarin.Forms.Application.Current.On<Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
			On<iOS>().SetHandleControlUpdatesOnMainThread(true);

			// Signed-in users get the community theme and backend services before the tabbed page
			// is built. Everyone else starts on the switcher page inside a navigation page.
			if (AccountService.IsSignedIn)
			{
				AccountService.UseTheme(AccountService.CurrentCommunity);
				AccountService.InitBackendServices();
				MainPage = new Pages.TabbedPage();
				SignalrClient.Start();
				// This runs on the thread pool and is not awaited, so startup does not wait for
				// the push-token call.
				Task.Run(async () => await AccountService.SetPushTokenAsync());
				// The returned task is not awaited, so the constructor returns while the location
				// update runs.
				LocationService.BackgroundUpdateAsync(AccountService.CurrentCommunity).ConfigureAwait(false);
			}
			else
				MainPage = new Controls.SmartNavigationPage(new SwitcherPage());
		}

		protected override void OnStart()
		{
			AccountService.AppReviewPromptAsync().ConfigureAwait(false);

			// Only iOS re-sends a refreshed token. On other platforms this handler does nothing.
			CrossPushNotification.Current.OnTokenRefresh += (s, p) =>
		{
			if (Device.RuntimePlatform == Device.iOS)
				AccountService.SetPushTokenAsync().ConfigureAwait(false);
		};

			CrossPushNotification.Current.OnNotificationReceived += OnNotificationReceived;

			CrossPushNotification.Current.OnNotificationOpened += async (s, p) =>
			{
				// messageId is a nullable int. When the key is absent, the lifted comparison
				// messageId > 0 is false and the handler does nothing. Ids of 0 or less are
				// ignored the same way.
				var messageId = p.Data.ContainsKey("messageId") ? p.Data["messageId"].ToString().ToNullableInt() : null;
				var communityName = p.Data.ContainsKey("communityName") ? p.Data["communityName"].ToString() : null;

				if (messageId > 0)
				{
					// This handler waits 1.5 s before navigating, while the action handler below
					// waits 0.5 s.
					await Task.Delay(1500);

					await AccountService.NavigateToMessageAsync(communityName, messageId.Value);
				}
			};

			CrossPushNotification.Current.OnNotificationAction += async (s, p) =>
			{
				var messageId = p.Data.ContainsKey("messageId") ? p.Data["messageId"].ToString().ToNullableInt() : null;
				var communityName = p.Data.ContainsKey("communityName") ? p.Data["communityName"].ToString() : null;

				if (messageId > 0)
				{
					await Task.Delay(500);

					await AccountService.NavigateToMessageAsync(communityName, messageId.Value);
				}
			};

			// OnStart is blocked until the local cache has been vacuumed.
			BlobCache.LocalMachine.Vacuum().Wait();
		}

		protected override void OnSleep()
		{
			SignalrClient?.Abort();

			// This blocks until pending cache writes are flushed, so they are stored before the
			// app sleeps.
			BlobCache.LocalMachine.Flush().Wait();

			base.OnSleep();
		}

		protected override void OnResume()
		{
			// As in the constructor, SignalR and location updates restart only for a signed-in
			// user.
			if (AccountService.IsSignedIn)
			{
				SignalrClient?.Start();

				LocationService.BackgroundUpdateAsync(AccountService.CurrentCommunity).ConfigureAwait(false);
			}

			base.OnResume();
		}

		void FixLinkerIssues()
		{
			// The comparison is not expected to match, so these constructors do not run. They only
			// keep references to the calendar types in the code.
			if (Environment.CurrentDirectory == "_never_POSSIBLE_")
			{
				new System.Globalization.ChineseLunisolarCalendar();
				new System.Globalization.HebrewCalendar();
				new System.Globalization.HijriCalendar();
				new System.Globalization.JapaneseCalendar();
				new System.Globalization.JapaneseLunisolarCalendar();
				new System.Globalization.KoreanCalendar();
				new System.Globalization.KoreanLunisolarCalendar();
				new System.Globalization.PersianCalendar();
				new System.Globalization.TaiwanCalendar();
				new System.Globalization.TaiwanLunisolarCalendar();
				new System.Globalization.ThaiBuddhistCalendar();
				new System.Globalization.UmAlQuraCalendar();
			}
		}

		void OnNotificationReceived(object s, PushNotificationDataEventArgs p)
		{
			var messageId = p.Data.ContainsKey("messageId") ? p.Data["messageId"].ToString().ToNullableInt() : null;
			var communityName = p.Data.ContainsKey("communityName") ? p.Data["communityName"].ToString() : null;

			var body = p.Data.ContainsKey("body") ? p.Data["body"].ToString() : null;

			var isInCommunity = communityName == AccountService.Current.CommunityName;

			// For example, body "Hello" from community "Chess" while the current one is "Go"
			// becomes "Hello on Chess". A missing body becomes " on Chess", because concatenating
			// null adds nothing.
			if (!isInCommunity && !string.IsNullOrEmpty(communityName))
				body += $" on {communityName}";

			if (messageId > 0)
			{
				// The toast is suppressed only when the id matches ActiveMessageId and the message
				// is in the current community. The same id from another community still shows.
				if (messageId == ActiveMessageId && isInCommunity)
					return;

				var config = new ToastConfig(body)
				{
					Position = ToastPosition.Bottom,
					MessageTextColor = System.Drawing.Color.White,
					BackgroundColor = System.Drawing.Color.FromArgb(40, 40, 40),
					Duration = TimeSpan.FromMilliseconds(4000),
					Icon = "nav_chat",
					Action = new ToastAction()
						.SetText("View")
						.SetTextColor(Color.FromHex(AccountService.CurrentCommunity.ColorAccent))
						.SetAction(async () => await AccountService.NavigateToMessageAsync(communityName, messageId.Value))
				};

				UserDialogs.Instance.Toast(config);

				Vibration.Vibrate(200);
			}
		}
	}
}
