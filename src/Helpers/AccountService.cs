/*
 * Keeps the signed-in login and a list of saved logins, one per community, stores both as JSON in
 * the platform's secure storage, and drives sign-in, sign-out and moving between communities.
 * Sign-in writes the login into Current, points the REST and SignalR clients at that community's
 * domain, asks the server for the member id, saves the login among the favorites, and then posts
 * the push token in the background. Sign-out clears the member id, cleans up the old pages and
 * returns to the community list. The class also applies community colour themes to the app
 * resources, builds support e-mails, shows help pages and server notices, and counts launches
 * before asking for a store review.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using OrbiterApp.Backend;
using OrbiterApp.Controls;
using OrbiterApp.Interfaces;
using OrbiterApp.Models;
using OrbiterApp.Pages;
using Acr.UserDialogs;
using FFImageLoading;
using Xamarin.Essentials;
using Xamarin.Forms;
using Semver;
using Plugin.PushNotification;

namespace OrbiterApp.Helpers
{
	public partial class AccountService
	{
		/// <summary>
		/// One login for one community. It is serialized as JSON both as Current and inside
		/// Favorites, and it raises change notices so bound views can update.
		/// </summary>
		public class Credentials : BasePropertyNotify
		{
			/// <summary>
			/// Null means the premium state is not known yet. SignInAsync resets it to null until
			/// UpdateCurrentPremiumStatus sets a value.
			/// </summary>
			private bool? _isPremium;

			public string CommunityName { get; set; }
			public string UserName { get; set; }
			public string Password { get; set; }

			public int? MemberId { get; set; }
			public bool? IsPremium
			{
				get => _isPremium;
				set
				{
					_isPremium = value;
					// ShowAds is derived from IsPremium, so both names are raised from this
					// setter.
					OnPropertyChanged("IsPremium");
					OnPropertyChanged("ShowAds");
				}
			}

			/// <summary>
			/// Ads show only when IsPremium is explicitly false, so an unknown state hides them.
			/// The value is computed, so it is left out of the stored JSON.
			/// </summary>
			[JsonIgnore]
			public bool ShowAds => IsPremium == false;
		}

		/// <summary>
		/// Several methods replace this with a new instance rather than clearing it, so code that
		/// still holds the old object keeps seeing the old values.
		/// </summary>
		public Credentials Current { get; set; } = new Credentials();
		/// <summary>
		/// AddOrUpdateFavoriteAsync keeps at most one entry per community name and sorts the list
		/// by name.
		/// </summary>
		public List<Credentials> Favorites { get; set; } = new List<Credentials>();

		private Switcher _switcher = null;
		public Switcher Switcher
		{
			get
			{
				// The switcher list is loaded from an embedded resource on first access and
				// cached. If the resource is missing, the StreamReader constructor throws on the
				// null stream.
				if (_switcher == null)
				{
					var assembly = typeof(AccountService).GetTypeInfo().Assembly;
					var stream = assembly.GetManifestResourceStream("OrbiterApp.Switcher.json");
					var text = "";

					using (var reader = new System.IO.StreamReader(stream))
					{
						text = reader.ReadToEnd();
					}

					this._switcher = JsonConvert.DeserializeObject<Switcher>(text);
				}

				return _switcher;
			}
		}

		/// <summary>
		/// This is null when the saved community name no longer appears in the switcher list. The
		/// constructor relies on that to drop stale logins.
		/// </summary>
		public Switcher.Community CurrentCommunity
			=> Switcher.Communities.FirstOrDefault(c => c.Name == Current.CommunityName);

		/// <summary>
		/// Sign-out clears only MemberId, so that is what normally turns this to false.
		/// </summary>
		public bool IsSignedIn => Current.MemberId != null && Current.CommunityName != null;
		/// <summary>
		/// Keeps the text before the first hyphen. For example, "2.3.1-beta" gives "2.3.1", and a
		/// version with no hyphen is returned whole.
		/// </summary>
		public string AppVersion => AppInfo.VersionString.Split('-').FirstOrDefault();
		/// <summary>
		/// The user name and password are joined with a colon, so "ann" and "pw" give "ann:pw", and
		/// the result is passed to Encoding.Base64Encode.
		/// </summary>
		public string AuthToken => Encoding.Base64Encode(Current.UserName + ':' + Current.Password);

		/// <summary>
		/// This is null when the running application is not an App, and then every member that uses
		/// App throws.
		/// </summary>
		private App App => Xamarin.Forms.Application.Current as App;

		public AccountService()
		{
			// Task.Run moves the storage read onto a pool thread, and Wait blocks until Current
			// and Favorites are loaded, so the check below sees the stored values.
			Task.Run(ReadFromSecureStorageAsync).Wait();

			// Favorites are left alone here, so a favorite for a community that no longer exists
			// stays in the list.
			if (IsSignedIn && this.CurrentCommunity == null) //community name changed? reset
			{
				Current = new Credentials();
			}
		}


		public async Task SignInAsync(string communityName, string username, string password)
		{
			// The new login is written into Current before any request is made. If the sign-in
			// request throws, Current keeps these values with the previous MemberId, and nothing
			// is saved.
			Current.CommunityName = communityName;
			Current.UserName = username;
			Current.Password = password;
			Current.IsPremium = null;

			// This runs before the sign-in request, so the REST and SignalR clients are already
			// set up for this community when the request is made.
			InitBackendServices(communityName);

			// MemberId is set only after the request succeeds. The favorite copy and the secure
			// storage are then updated from it.
			Current.MemberId = await Backend.Data.Retrieve(api => api.AccountSignIn(AppVersion));
			await AddOrUpdateFavoriteAsync(Current);

			//sett push token in a separate task
			Task.Run(async () =>
			{
				// This is not awaited, so sign-in returns at once. SetPushTokenAsync polls for up
				// to about ten seconds for the token and for a signed-in state.
				await SetPushTokenAsync();
			});
		}

		/// <summary>
		/// Passing false skips the server sign-out call. NavigateToMessageAsync does this after a
		/// failed community switch.
		/// </summary>
		public async Task SignOutAsync(bool goOffline = true)
		{
			var signalrClient = this.App.SignalrClient;
			// The live connection is aborted first, before the server call and before the pages
			// are torn down.
			signalrClient?.Abort();

			if (goOffline)
			{
				try
				{
					// A failed server sign-out is ignored, so the local sign-out below always
					// runs.
					await Backend.Data.Update(api => api.AccountSignOut());
				}
				catch { }
			}

			// Only MemberId is cleared. Community, user name and password stay saved, so
			// IsSignedIn becomes false while the stored login can still be reused. The next
			// sign-in sets the services up again, so its live connection carries its own login.
			Current.MemberId = null;
			_backendServicesInitializedFor = null;
			// Saving now means that on the next start the stored login has no member id, and the
			// app starts signed out.
			await SaveToSecureStorageAsync();

			// This walks the current page tree, so it must run before MainPage is replaced below.
			CleanUpSmartContentPages();

			await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() =>
			{
				this.App.MainPage = new SmartNavigationPage(new SwitcherPage());
			});

			// Dropping the image memory cache and forcing a full collection lets the images loaded
			// by the discarded pages be reclaimed.
			ImageService.Instance.InvalidateMemoryCache();
			GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
		}

		public async Task UpdateCurrentPremiumStatus(bool? isPremium)
		{
			// Storage is written only when the value actually changes. For example, a true-to-true
			// update does nothing.
			if (Current.IsPremium != isPremium)
			{
				Current.IsPremium = isPremium;
				await AddOrUpdateFavoriteAsync(Current);
			}
		}

		/// <summary>
		/// Nothing happens unless MainPage is a TabbedPage. CleanUp is called on every
		/// SmartContentPage in each tab's navigation stack, and the custom tabbed page then gets
		/// CleanUpCode.
		/// </summary>
		public void CleanUpSmartContentPages()
		{
			if (App.MainPage is Xamarin.Forms.TabbedPage tabbedPage)
			{
				foreach (var rootPage in tabbedPage.Children)
				{
					if (rootPage is SmartNavigationPage navPage)
					{
						foreach (var page in navPage.Navigation.NavigationStack)
						{
							if (page is SmartContentPage cPage)
							{
								cPage.CleanUp();
							}
						}
					}
				}

				if (tabbedPage is Pages.TabbedPage customTabbedPage)
				{
					customTabbedPage.CleanUpCode();
				}
			}
		}

		/// <summary>
		/// Only the locally saved password changes, in Current and in its favorite. No server call
		/// is made here.
		/// </summary>
		public async Task UpdatePasswordAsync(string newPassword)
		{
			Current.Password = newPassword;
			await AddOrUpdateFavoriteAsync(Current);
		}

		public int GetMemberId()
		{
			if (IsSignedIn)
			{
				// The cast cannot fail, because IsSignedIn already requires MemberId to be set.
				return (int)Current.MemberId;
			}

			throw new Exception("User not signed in.");
		}

		/// <summary>
		/// Holds the community name the REST and SignalR clients are currently set up for. Null
		/// means none; SignOutAsync resets it so the next sign-in builds the clients again.
		/// </summary>
		private string _backendServicesInitializedFor = null;

		public void InitBackendServices(string communityName = null)
		{
			//setup refit apis and signalr base urls
			if (communityName == null && !IsSignedIn)
			{
				throw new Exception("Cannot initialize backend services. The community is unknown.");
			}

			if (communityName == null)
			{
				communityName = Current.CommunityName;
			}

			// Re-initializing for the same community is skipped, so the existing SignalR client
			// and REST setup are kept. Switching communities stops the old SignalR client before
			// it is replaced.
			if (_backendServicesInitializedFor == communityName)
			{
				return;
			}
			_backendServicesInitializedFor = communityName;

			// GetCommunity uses First, so a name that is not in the switcher list throws
			// InvalidOperationException here.
			var community = GetCommunity(communityName);
			RestClients.Init(new Uri($"https://www.{community.Domain}/api"), community.Name);

			this.App.SignalrClient?.Abort();
			// The new client is created but not started. NavigateToCommunity starts it after the
			// new pages are in place.
			this.App.SignalrClient = new SignalrClient(new Uri($"https://www.{community.Domain}/"));
		}

		public bool IsBackendServicesInitialized
		{
			get
			{
				// This is true only when the clients were set up for the very community of the
				// current login. SetPushTokenAsync waits for it.
				if (Current.CommunityName != null && _backendServicesInitializedFor == Current.CommunityName)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Unlike CurrentCommunity, this throws when no community matches the name.
		/// </summary>
		public Switcher.Community GetCommunity(string communityName) => Switcher.Communities.First(c => c.Name == communityName);

		/// <summary>
		/// A snapshot of the app's original resource colours, taken by InitDefaultThemeIfNeeded at
		/// the first theme call.
		/// </summary>
		public Theme DefaultTheme { get; set; }

		public void UseDefaultTheme()
		{
			var darkMode = Configuration.DarkModeEnabled;

			// This must run before the resources are overwritten. Called later, it would capture a
			// community's colours as the defaults.
			InitDefaultThemeIfNeeded();

			this.App.Resources["ColorPrimary"] = DefaultTheme.ColorPrimary;
			// The light and dark variants come from the primary colour: luminosity +0.3 for light,
			// +0.8 for extra light and −0.15 for dark.
			this.App.Resources["ColorPrimaryLight"] = DefaultTheme.ColorPrimary.AddLuminosity(0.3);
			this.App.Resources["ColorPrimaryExtraLight"] = DefaultTheme.ColorPrimary.AddLuminosity(0.8);
			this.App.Resources["ColorPrimaryDark"] = DefaultTheme.ColorPrimary.AddLuminosity(-0.15);
			this.App.Resources["ColorOverPrimary"] = DefaultTheme.ColorOverPrimary;
			this.App.Resources["ColorAccent"] = DefaultTheme.ColorAccent;

			SetResourceColors(darkMode);

			// DependencyService returns the platform's registered theming implementation. Without
			// a registration this call throws on null.
			DependencyService.Get<IThemingProvider>().ApplyThemeColors(DefaultTheme.ColorPrimary, DefaultTheme.ColorAccent, darkMode);
		}

		public void UseTheme(Switcher.Community community)
		{
			var darkMode = Configuration.DarkModeEnabled;

			InitDefaultThemeIfNeeded();

			// Community colours are stored as hex strings and parsed each time they are applied.
			this.App.Resources["ColorPrimary"] = Color.FromHex(community.ColorPrimary);
			this.App.Resources["ColorPrimaryLight"] = Color.FromHex(community.ColorPrimary).AddLuminosity(0.3);
			this.App.Resources["ColorPrimaryExtraLight"] = Color.FromHex(community.ColorPrimary).AddLuminosity(0.8);
			this.App.Resources["ColorPrimaryDark"] = Color.FromHex(community.ColorPrimary).AddLuminosity(-0.15);
			this.App.Resources["ColorOverPrimary"] = Color.FromHex(community.ColorOverPrimary);
			this.App.Resources["ColorAccent"] = Color.FromHex(community.ColorAccent);

			SetResourceColors(darkMode);

			DependencyService.Get<IThemingProvider>().ApplyThemeColors(Color.FromHex(community.ColorPrimary), Color.FromHex(community.ColorAccent), darkMode);
		}

		/// <summary>
		/// Neutral colours are always taken from the saved defaults, inverted or not. Switching
		/// dark mode on and off therefore never inverts a colour twice.
		/// </summary>
		private void SetResourceColors(bool dark)
		{
			if (dark) //invert
			{
				this.App.Resources["ColorBackground"] = ColorHelpers.Invert(DefaultTheme.ColorBackground);
				this.App.Resources["ColorButtonLight"] = ColorHelpers.Invert(DefaultTheme.ColorButtonLight);
				this.App.Resources["ColorLargeIcon"] = ColorHelpers.Invert(DefaultTheme.ColorLargeIcon);
				this.App.Resources["ColorPostSeparator"] = ColorHelpers.Invert(DefaultTheme.ColorPostSeparator);
				this.App.Resources["ColorFineLine"] = ColorHelpers.Invert(DefaultTheme.ColorFineLine);
				this.App.Resources["ColorEditorBackground"] = ColorHelpers.Invert(DefaultTheme.ColorEditorBackground);
				this.App.Resources["ColorText"] = ColorHelpers.Invert(DefaultTheme.ColorText);
				this.App.Resources["ColorTextGray"] = ColorHelpers.Invert(DefaultTheme.ColorTextGray);
				this.App.Resources["ColorTextShadow"] = ColorHelpers.Invert(DefaultTheme.ColorTextShadow);
				this.App.Resources["ColorTip"] = ColorHelpers.Invert(DefaultTheme.ColorTip);
				this.App.Resources["ColorBubble"] = ColorHelpers.Invert(DefaultTheme.ColorBubble);
			}
			else //reset to default
			{
				this.App.Resources["ColorBackground"] = DefaultTheme.ColorBackground;
				this.App.Resources["ColorButtonLight"] = DefaultTheme.ColorButtonLight;
				this.App.Resources["ColorLargeIcon"] = DefaultTheme.ColorLargeIcon;
				this.App.Resources["ColorPostSeparator"] = DefaultTheme.ColorPostSeparator;
				this.App.Resources["ColorFineLine"] = DefaultTheme.ColorFineLine;
				this.App.Resources["ColorEditorBackground"] = DefaultTheme.ColorEditorBackground;
				this.App.Resources["ColorText"] = DefaultTheme.ColorText;
				this.App.Resources["ColorTextGray"] = DefaultTheme.ColorTextGray;
				this.App.Resources["ColorTextShadow"] = DefaultTheme.ColorTextShadow;
				this.App.Resources["ColorTip"] = DefaultTheme.ColorTip;
				this.App.Resources["ColorBubble"] = DefaultTheme.ColorBubble;
			}
		}

		public async Task RemoveFavorite(string communityName)
		{
			// Only the first entry with this name is removed. Favorites keep one entry per name,
			// so that covers it.
			var cached = Favorites.FirstOrDefault(f => f.CommunityName == communityName);
			if (cached != null)
			{
				Favorites.Remove(cached);
			}

			if (Current.CommunityName == communityName)
			{
				// Removing the active community also drops the current login, so IsSignedIn
				// becomes false.
				Current = new Credentials();
			}

			await SaveToSecureStorageAsync();
		}

		public async Task<string> SetPushTokenAsync()
		{
			int count = 0;
			// Waits one second per round for both a push token and a signed-in state with clients
			// set up, for at most ten rounds. For example, a token that arrives after 3 s ends the
			// loop on the fourth check.
			while (string.IsNullOrEmpty(CrossPushNotification.Current.Token) || (!IsSignedIn || !IsBackendServicesInitialized))
			{
				await Task.Delay(1000);
				count++;
				if (count >= 10)
				{
					break;
				}
			}

			// After the wait, a missing token or sign-in state gives null and nothing is sent.
			if (string.IsNullOrEmpty(CrossPushNotification.Current.Token) || !IsSignedIn || !IsBackendServicesInitialized)
			{
				return null;
			}

			var token = CrossPushNotification.Current.Token;

			try
			{
				// The push type is "APN" on iOS and "FCM" on every other platform.
				await Backend.Data.Update(api => api.SetPushToken(new PushTokenPayload()
				{
					PushType = Device.RuntimePlatform == Device.iOS ? "APN" : "FCM",
					Token = token
				}));
			}
			catch (Exception)
			{
				//sent outside UI. handle exceptions so app doesn't crash
			}

			// The token is returned even when the server update failed, because that error is
			// caught above.
			return token;
		}

		public async Task SubmitTicketAsync(Member reportedMember)
		{
			// Each report overload builds a context line with links on the current community's
			// domain and passes it to the string overload. CurrentCommunity must not be null here.
			var context = $"Context (Member): {reportedMember.UserName} ({reportedMember.Id}) https://{this.CurrentCommunity.Domain}/Member/Details/{reportedMember.UserName}";
			await SubmitTicketAsync(subject: "Member Report", context: context);
		}
		public async Task SubmitTicketAsync(Post reportedPost)
		{
			var context = $"Context (Post from {reportedPost.Member.Id} {reportedPost.Member.UserName}): https://{this.CurrentCommunity.Domain}/Go/Post/{reportedPost.Id}";
			context += $"\nPost Text: {reportedPost.Text}";
			await SubmitTicketAsync(subject: "Post Report", context: context);
		}
		public async Task SubmitTicketAsync(Comment reportedComment, int? postId = null, Guid? photoGuid = null)
		{
			// A null postId makes the lifted comparison false, so the photo link is used. A null
			// photoGuid leaves an empty last segment.
			var url = postId > 0
				? $"https://{this.CurrentCommunity.Domain}/Go/Post/{postId}"
				: $"https://{this.CurrentCommunity.Domain}/Photo/Details/{photoGuid}";
			var context = $"Context (Comment from {reportedComment.Member.Id} {reportedComment.Member.UserName}): {url}";
			context += $"\nComment Text: {reportedComment.Text}";
			await SubmitTicketAsync(subject: "Post Report", context: context);
		}
		public async Task SubmitTicketAsync(Photo reportedPhoto)
		{
			var context = $"Context (Photo from {reportedPhoto.Member.Id} {reportedPhoto.Member.UserName}): https://{this.CurrentCommunity.Domain}/Photo/Details/{reportedPhoto.Guid}";
			await SubmitTicketAsync(subject: "Photo Report", context: context);
		}
		public async Task SubmitTicketAsync(string subject, string context = null, Switcher.Community community = null)
		{
			var cred = Current;
			// Without a community, the current login is reported. With one, that community's
			// favorite is reported, and it may be null, which leaves the user fields empty.
			if (community == null)
			{
				community = this.CurrentCommunity;
			}
			else
			{
				cred = Favorites.FirstOrDefault(f => f.CommunityName == community.Name);
			}

			try
			{
				// The body leaves blank lines between the two dashed rules for the user's text,
				// followed by the community, app, device and user details.
				var message = new EmailMessage
				{
					Subject = subject,
					Body = $"Please type your request between the lines\n" +
						$"------------------------\n" +
						$"\n" +
						$"\n" +
						$"------------------------\n" +
						$"Community: {community.Name}\n" +
						$"App Version: {AppInfo.VersionString} (build {AppInfo.BuildString})\n" +
						$"Device: {DeviceInfo.Platform} {DeviceInfo.Manufacturer} {DeviceInfo.Model}\n" +
						$"\n" +
						$"Signed-In User: {cred?.UserName} ({cred?.MemberId}) https://{community.Domain}/Member/Details/{cred?.UserName}\n" +
						$"\n" +
						$"{context}\n",
					To = new List<string>() { "support@helpdesk.example" }
				};
				await Email.ComposeAsync(message);
			}
			catch (FeatureNotSupportedException)
			{
				await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Email not supported on this device. Please configure an email account in your device settings.", "Error", "Dismiss");
			}
			catch (Exception e)
			{
				await Acr.UserDialogs.UserDialogs.Instance.AlertAsync($"[{System.Reflection.MethodBase.GetCurrentMethod().Name}] {e.Message}", "Error", "Dismiss");
			}
		}

		public async Task ShowRulesWebpageAsync(Page sender)
		{
			// Each help-page method pushes a fresh page with a web view onto the sender's
			// navigation stack, so the sender needs to sit inside a navigation page.
			var webPage = new ContentPage()
			{
				Title = "Community Rules",
				Content = new WebView()
				{
					Source = "https://helpdesk.example/servicedesk/customer/portal/4/topic/9e045c7a-d475-45c7-8f3f-90779ada1949/article/10551297"
				}
			};
			await sender.Navigation.PushAsync(webPage);
		}

		public async Task ShowLegalNoticesWebpageAsync(Page sender)
		{
			var webPage = new ContentPage()
			{
				Title = "Legal Notices",
				Content = new WebView()
				{
					Source = "https://helpdesk.example/servicedesk/customer/portal/4/topic/9630ea01-2d5c-4b27-8406-acde947fe307",
				}
			};
			await sender.Navigation.PushAsync(webPage);
		}

		public async Task ShowPrivacyPolicyWebpageAsync(Page sender)
		{
			var webPage = new ContentPage()
			{
				Title = "Privacy Policy",
				Content = new WebView()
				{
					Source = $"https://helpdesk.example/servicedesk/customer/portal/4/topic/9630ea01-2d5c-4b27-8406-acde947fe307/article/65667073",
				}
			};
			await sender.Navigation.PushAsync(webPage);
		}

		public async Task ShowTermsOfUseWebpageAsync(Page sender)
		{
			var webPage = new ContentPage()
			{
				Title = "Terms of Use",
				Content = new WebView()
				{
					Source = $"https://helpdesk.example/servicedesk/customer/portal/4/topic/9630ea01-2d5c-4b27-8406-acde947fe307/article/852757",
				}
			};
			await sender.Navigation.PushAsync(webPage);
		}
		public async Task ShowMembershipAgreementWebpageAsync(Page sender)
		{
			var webPage = new ContentPage()
			{
				Title = "Membership Agreement",
				Content = new WebView()
				{
					Source = "https://helpdesk.example/servicedesk/customer/portal/4/topic/9630ea01-2d5c-4b27-8406-acde947fe307/article/5505076"
				}
			};
			await sender.Navigation.PushAsync(webPage);
		}

		public async Task ShowPhotoPolicyWebpageAsync(Page sender)
		{
			var webPage = new ContentPage()
			{
				Title = "Photo Policy",
				Content = new WebView()
				{
					Source = $"https://helpdesk.example/servicedesk/customer/portal/4/topic/9e045c7a-d475-45c7-8f3f-90779ada1949/article/10551306",
				}
			};
			await sender.Navigation.PushAsync(webPage);
		}

		public async Task ShowLocationTipsWebpageAsync(Page sender)
		{
			var webPage = new ContentPage()
			{
				Title = "Location Tips & Privacy",
				Content = new WebView()
				{
					Source = $"https://helpdesk.example/servicedesk/customer/portal/4/topic/31643be6-a388-431b-babf-5b0878975193/article/10453004",
				}
			};
			await sender.Navigation.PushAsync(webPage);
		}

		public static void ShowToast(string message, string actionText = null, Action action = null)
		{
			// Colours come from the current app resources, with white and black as fallbacks. The
			// background is drawn at 95% alpha.
			var config = new ToastConfig(message)
			{
				MessageTextColor = Configuration.GetResource<Color>("ColorOverPrimary", Color.White),
				BackgroundColor = Configuration.GetResource<Color>("ColorPrimary", Color.Black).MultiplyAlpha(0.95)
			};

			// The action button is added only when both the text and the callback are given.
			if (actionText != null && action != null)
			{
				config.Action = new ToastAction { Action = action, Text = actionText };
			}

			UserDialogs.Instance.Toast(config);
		}

		/// <summary>
		/// Set while a navigation is in progress. It is reset after the message is sent and on the
		/// failure path.
		/// </summary>
		bool _navigateToMessageInvoked = false;
		public async Task NavigateToMessageAsync(string communityName, int messageId)
		{
			// the function can potentially be invoked multiple times one after the other. ignore the subsequent invokes.
			if (_navigateToMessageInvoked)
			{
				return;
			}

			_navigateToMessageInvoked = true;

			try
			{
				// When no favorite exists for the community, this returns without switching, and
				// the message below is still sent.
				await NavigateToCommunity(communityName);
			}
			catch (Exception ex)
			{
				// A failed community switch has left the sign-in half changed, so the member is
				// told why and signed out to the community list; no message is requested.
				_navigateToMessageInvoked = false;
				await UserDialogs.Instance.AlertAsync(ex.Message, "Oops...", "Dismiss");
				await SignOutAsync(false);
				return;
			}

			if (Device.RuntimePlatform == Device.Android)
			{
				await Task.Delay(1500);
			}

			// The message id is sent with the string sender "NavigateToMessageAsync" and the
			// message name "GoToConvo"; only subscribers to that pair receive it.
			MessagingCenter.Send<string, int>("NavigateToMessageAsync", "GoToConvo", messageId);
			_navigateToMessageInvoked = false;
		}

		public async Task NavigateToCommunity(string communityName)
		{
			// Nothing happens when the user is already signed in to this community. Otherwise the
			// saved favorite's login is used to switch.
			if (!IsSignedIn || Current?.CommunityName != communityName)
			{
				var favorite = Favorites.FirstOrDefault(f => f.CommunityName == communityName);
				if (favorite == null)
				{
					return;
				}

				// The order matters: sign in, which also rebuilds the clients, then clean up the
				// old pages, apply the new theme, replace the main page, and only then start the
				// live connection.
				await SignInAsync(communityName, favorite.UserName, favorite.Password);
				CleanUpSmartContentPages();
				UseTheme(CurrentCommunity);
				App.MainPage = new Pages.TabbedPage();

				// The client was created by InitBackendServices during sign-in. It is started only
				// here.
				App.SignalrClient.Start();
			}
		}

		public static async Task PaywallRestriction(Page page, string message = null)
		{
			var msg = message ?? "Sorry, this feature is only available to members who have a Premium plan.";
			// The page to the premium plans opens only if the user confirms.
			var userResponse = await UserDialogs.Instance.ConfirmAsync(msg, "Premium Plan Required", "Get Premium", "Dismiss");
			if (userResponse)
			{
				await page.Navigation.PushAsync(new PremiumPlansPage());
			}
		}

		public async Task DisplayNotices(string communityCode="gardarex", bool downtimeOnly=false)
		{
			// The version is parsed outside the try, so a version string that is not valid
			// semantic-version text throws from here.
			var appVersion = SemVersion.Parse(AppInfo.VersionString);

			IEnumerable<Notice> notices;

			try
			{
				// A failed fetch ends the method quietly, because notices are optional.
				notices = await Backend.HttpClients.GetNotices(communityCode);
			}
			catch (Exception)
			{
				return;
			}


			if (!notices.Any())
			{
				return;
			}

			// Keeps notices whose target is "all", "app" or the lower-cased platform name, such as
			// "ios".
			var targets = new string[] { "all", "app", Device.RuntimePlatform.ToLower() };

			notices = notices.Where(n => targets.Contains(n.Target));

			if (downtimeOnly)
			{
				notices = notices.Where(n => n.Downtime);
			}

			foreach (var notice in notices.ToList())
			{
				// The key combines up to four upper-cased letters of the community code with the
				// notice id. For example, "gardarex" and id 12 give "GARD12", so ids from different
				// communities do not collide.
				var viewedKey = $"{communityCode.Substring(0, Math.Min(4, communityCode.Length)).ToUpper()}{notice.Id}";

				// The app version must lie between VersionMin and VersionMax, both ends included.
				// For example, 2.3.0 with 2.0.0 and 2.9.9 passes. Downtime notices show every
				// time; other notices show only while their key is not yet recorded.
				if (SemVersion.ComparePrecedence(appVersion, SemVersion.Parse(notice.VersionMin)) >= 0 && SemVersion.ComparePrecedence(appVersion, SemVersion.Parse(notice.VersionMax)) <= 0
					&& (notice.Downtime || !Configuration.ViewedNotices.Contains(viewedKey)))
				{
					if (string.IsNullOrEmpty(notice.Url))
					{
						await UserDialogs.Instance.AlertAsync(notice.Text,
							(notice.Downtime ? "Important Announcement" : "Announcement"),
							notice.Button);
					}
					else
					{
						var openLink = await UserDialogs.Instance.ConfirmAsync(notice.Text,
							(notice.Downtime ? "Important Announcement" : "Announcement"),
							"More...", notice.Button);
						if (openLink)
						{
							var url = notice.Url;
							await Browser.OpenAsync(url, new BrowserLaunchOptions
							{
								LaunchMode = BrowserLaunchMode.SystemPreferred,
								PreferredControlColor = (System.Drawing.Color)Configuration.GetResource<Color>("ColorText")
							});
						}
					}

					// Only non-downtime notices are recorded as seen. The list holds at most 20
					// keys: with 20 stored, the oldest is dropped before the new key is added.
					if (!notice.Downtime)
					{
						var viewedNotices = Configuration.ViewedNotices;
						if (!viewedNotices.Contains(viewedKey))
						{
							if (viewedNotices.Count >= 20) //max 20 items
							{
								viewedNotices.RemoveAt(0);
							}

							viewedNotices.Add(viewedKey);
							Configuration.ViewedNotices = viewedNotices;
							Configuration.SaveChanges();
						}
					}
				}
			}
		}

		public async Task AddOrUpdateFavoriteAsync(Credentials cred)
		{
			// Updating is done as remove-then-add, which keeps one entry per community name.
			var cached = Favorites.FirstOrDefault(f => f.CommunityName == cred.CommunityName);
			if (cached != null)
			{
				Favorites.Remove(cached);
			}

			// A copy is stored, so later changes to Current do not reach the favorite until this
			// runs again.
			Favorites.Add(new Credentials
			{
				CommunityName = cred.CommunityName,
				MemberId = cred.MemberId,
				UserName = cred.UserName,
				Password = cred.Password,
				IsPremium = cred.IsPremium
			});
			// Ordinal comparison sorts by character code, so "Zeta" comes before "alpha".
			Favorites.Sort((x, y) => string.Compare(x.CommunityName, y.CommunityName, StringComparison.Ordinal));

			await SaveToSecureStorageAsync();
		}

		private void InitDefaultThemeIfNeeded()
		{
			// The defaults are captured only once, from whatever the resources hold at the first
			// call.
			if (DefaultTheme != null)
			{
				return;
			}

			DefaultTheme = new Theme
			{
				ColorPrimary = (Color)this.App.Resources["ColorPrimary"],
				ColorOverPrimary = (Color)this.App.Resources["ColorOverPrimary"],
				ColorAccent = (Color)this.App.Resources["ColorAccent"],
				ColorBackground = (Color)this.App.Resources["ColorBackground"],
				ColorButtonLight = (Color)this.App.Resources["ColorButtonLight"],
				ColorLargeIcon = (Color)this.App.Resources["ColorLargeIcon"],
				ColorPostSeparator = (Color)this.App.Resources["ColorPostSeparator"],
				ColorFineLine = (Color)this.App.Resources["ColorFineLine"],
				ColorEditorBackground = (Color)this.App.Resources["ColorEditorBackground"],
				ColorText = (Color)this.App.Resources["ColorText"],
				ColorTextGray = (Color)this.App.Resources["ColorTextGray"],
				ColorTextShadow = (Color)this.App.Resources["ColorTextShadow"],
				ColorTip = (Color)this.App.Resources["ColorTip"],
				ColorBubble = (Color)this.App.Resources["ColorBubble"],
			};
		}

		private async Task ReadFromSecureStorageAsync()
		{
			// On emulators and simulators nothing is read, so each start there begins with an
			// empty login and no favorites.
			if (DeviceInfo.DeviceType == DeviceType.Virtual)
			{
				return;
			}

			// A missing key returns null and leaves the default value in place.
			var cred = await SecureStorage.GetAsync("Credentials");
			if (cred != null)
			{
				Current = JsonConvert.DeserializeObject<Credentials>(cred);
			}

			var favorites = await SecureStorage.GetAsync("Favorites");
			if (favorites != null)
			{
				Favorites = JsonConvert.DeserializeObject<List<Credentials>>(favorites);
			}
		}

		private async Task SaveToSecureStorageAsync()
		{
			if (DeviceInfo.DeviceType == DeviceType.Virtual)
			{
				return;
			}

			// Both keys are rewritten on every save, so Current and Favorites are always stored
			// together.
			await SecureStorage.SetAsync("Credentials", JsonConvert.SerializeObject(Current));
			await SecureStorage.SetAsync("Favorites", JsonConvert.SerializeObject(Favorites));
		}

		private void ClearSecureStorage()
		{
			if (DeviceInfo.DeviceType == DeviceType.Virtual)
			{
				return;
			}

			// RemoveAll clears every secure-storage entry of the app, not only the two keys used
			// here.
			SecureStorage.RemoveAll();
		}


		public partial class Theme
		{
			/// <summary>
			/// The colour set captured as the default theme. Only the first three are replaced by
			/// community themes; the rest feed SetResourceColors.
			/// </summary>
			public Color ColorPrimary { get; set; }
			public Color ColorOverPrimary { get; set; }
			public Color ColorAccent { get; set; }
			public Color ColorBackground { get; set; }
			public Color ColorButtonLight { get; set; }
			public Color ColorLargeIcon { get; set; }
			public Color ColorPostSeparator { get; set; }
			public Color ColorFineLine { get; set; }
			public Color ColorEditorBackground { get; set; }
			public Color ColorText { get; set; }
			public Color ColorTextGray { get; set; }
			public Color ColorTextShadow { get; set; }
			public Color ColorTip { get; set; }
			public Color ColorBubble { get; set; }
		}

		public static async Task AppReviewPromptAsync()
		{
			// Counts app starts. At 30, for example going from 29 to 30, it waits ten seconds,
			// asks the store for a review and resets the count to zero. The count is saved on
			// every call.
			Configuration.AppReviewStartupCount++;

			if (Configuration.AppReviewStartupCount >= 30)
			{
				await Task.Delay(10000);
				await Plugin.StoreReview.CrossStoreReview.Current.RequestReview(false);
				Configuration.AppReviewStartupCount = 0;
			}

			Configuration.SaveChanges();
		}
	}
}
