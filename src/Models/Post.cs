/*
 * Models one feed item (a post, a photo post or a notification) for Xamarin.Forms data binding.
 * JSON fills the settable properties, and the [JsonIgnore] getters turn them into display text,
 * visibility flags and colours. The UI*Async methods send user actions to the backend through
 * Data.Retrieve or Data.Update, and show a "Oops..." alert with the exception message when a call
 * fails. Likes and unlock approval are applied locally before the request and reverted if it
 * throws. Only Text, IsUnlockAccepted and LikeToggle raise change notifications; the other
 * auto-properties raise none themselves.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Humanizer;
using Newtonsoft.Json;
using OrbiterApp.Backend;
using OrbiterApp.Controls;
using OrbiterApp.Fragments;
using OrbiterApp.Helpers;
using OrbiterApp.Pages;
using Xamarin.Forms;

namespace OrbiterApp.Models {
	[JsonObject]
	public class Post : BasePropertyNotify {
		string _text;
		bool _isUnlockAccepted;

		public int Id { get; set; }
		/// <summary>
		/// Also notifies HasText and NotificationText because both getters read Text, so any new
		/// getter derived from Text needs its name added here.
		/// </summary>
		public string Text {
			get { return _text; }
			set {
				_text = value;
				OnPropertyChanged("Text");
				OnPropertyChanged("HasText");
				OnPropertyChanged("NotificationText");
			}
		}
		public DateTime DateCreated { get; set; }
		public Member Member { get; set; }
		public Member TargetMember { get; set; }
		public int LikesCount { get; set; }
		public int CommentsCount { get; set; }
		public bool IsNotification { get; set; }
		public bool IsSticky { get; set; }
		public bool IsAuthor { get; set; }
		public bool IsLiked { get; set; }
		public int? PhotoId { get; set; }
		public string PhotoUrl { get; set; }
		public string PhotoIconUrl { get; set; }
		public int? PostId { get; set; }
		public string PostType { get; set; }
		public bool CanEdit { get; set; }
		public string YouTubeId { get; set; }
		public string PhotoRatingText { get; set; }
		public QuotaTypes OverQuota { get; set; }
		/// <summary>
		/// IsUnlockPending is the inverse of this flag, so it is notified together with it.
		/// </summary>
		public bool IsUnlockAccepted {
			get { return _isUnlockAccepted; }
			set {
				_isUnlockAccepted = value;
				OnPropertyChanged("IsUnlockAccepted");
				OnPropertyChanged("IsUnlockPending");
			}
		}

		[JsonIgnore] public bool PhotoQuotaExceeded { get { return OverQuota != QuotaTypes.None; } }
		[JsonIgnore] public string PhotoQuotaMessage {
			get {
				// Any QuotaTypes value other than these two, including None, yields null.
				if (OverQuota == QuotaTypes.FullSizePhoto) return "Daily full-size photos limit reached";
				if (OverQuota == QuotaTypes.PhotoStream) return "Daily newsfeed photos limit reached";
				return null;
			}
		}
		[JsonIgnore] public List<FFImageLoading.Work.ITransformation> PhotoTransformations { get { return null; } }
		/// <summary>
		/// A photo over any quota is shown at 40% scale.
		/// </summary>
		[JsonIgnore] public double PhotoScale { get { return OverQuota != QuotaTypes.None ? 0.40 : 1; } }
		[JsonIgnore] public bool IsPhoto { get { return PhotoId.HasValue; } }
		[JsonIgnore] public string Heading {
			// Examples: an author's photo gives "Your Photo", and someone else's text post gives
			// "Post from " plus the name. Member.UserName is read only when IsAuthor is false.
			get { return IsPhoto ? (IsAuthor ? "Your Photo" : "Photo from " + Member.UserName) : IsAuthor ? "Your Post" : "Post from " + Member.UserName; }
		}
		[JsonIgnore] public bool HasPhoto { get { return PhotoUrl != null; } }
		[JsonIgnore] public bool HasNoPhoto { get { return !HasPhoto; } }
		[JsonIgnore] public bool HasPhotoIcon { get { return PhotoIconUrl != null; } }
		[JsonIgnore] public bool HasYouTube { get { return YouTubeId != null; } }
		[JsonIgnore] public string YouTubeImageUrl { get { return YouTubeId == null ? null : "https://img.youtube.com/vi/" + YouTubeId + "/mqdefault.jpg"; } }
		/// <summary>
		/// Keeps the 320:180 thumbnail ratio against the main page width, e.g. a width of 360 gives
		/// 360*180/320 = 202.5, which the cast truncates to 202.
		/// </summary>
		[JsonIgnore] public int YouTubeImageHeight { get { return (int)((Application.Current.MainPage.Width * 180) / 320); } }
		[JsonIgnore] public bool HasText { get { return Text != null; } }
		[JsonIgnore] public bool HasPhotoRatingText { get { return HasPhoto && PhotoRatingText != null; } }
		[JsonIgnore] public string NotificationText {
			get {
				if (!IsNotification) return null;
				// When Text is null, Text?.Trim() is null and the result is just ".".
				return Text?.Trim() + ".";
			}
		}
		/// <summary>
		/// Shown only on notifications that are not unlock requests and reference neither a photo
		/// nor a post.
		/// </summary>
		[JsonIgnore] public bool HasFollowButton { get { return IsNotification && !HasUnlockButtons && !PhotoId.HasValue && !PostId.HasValue; } }
		[JsonIgnore] public bool HasUnlockButtons { get { return IsNotification && PostType == "NotifyUnlockRequest"; } }
		[JsonIgnore] public bool IsUnlockPending { get { return !IsUnlockAccepted; } }
		/// <summary>
		/// The culture is fixed to en-US, so the relative-time wording stays English whatever the
		/// device culture is.
		/// </summary>
		[JsonIgnore] public string DateCreatedAsAgo { get { return DateCreated.Humanize(culture: new CultureInfo("en-US")); } }
		[JsonIgnore] public bool HasLikes { get { return LikesCount > 0; } }
		[JsonIgnore] public bool HasComments { get { return CommentsCount > 0; } }
		[JsonIgnore] public bool HasLikesOrComments { get { return HasLikes || HasComments; } }
		/// <summary>
		/// &amp;&amp; binds tighter than ||, so this reads (HasNoPhoto &amp;&amp; !HasYouTube) ||
		/// HasLikesOrComments.
		/// </summary>
		[JsonIgnore] public bool IsSeparatorVisible { get { return HasNoPhoto && !HasYouTube || HasLikesOrComments; } }
		[JsonIgnore] public string LikesAsHumanized {
			get {
				// The viewer's own like is split out of the count. Liked with 1 gives "You like
				// this", liked with 3 gives "You and 2 people like this", and not liked with 5
				// gives "5 people like this". Humanizer picks the singular or plural form of
				// "people" from the quantity.
				var one = IsLiked && LikesCount == 1;
				var you = IsLiked ? "You" : "";
				var and = IsLiked && !one ? " and " : "";
				var people = one ? "" : "people".ToQuantity(IsLiked ? (LikesCount - 1) : LikesCount, ShowQuantityAs.Numeric);
				var like = !IsLiked && LikesCount == 1 ? "likes" : "like";
				return $"{you}{and}{people} {like} this";
			}
		}
		/// <summary>
		/// For example, 3 gives "3 comments".
		/// </summary>
		[JsonIgnore] public string CommentsAsHumanized { get { return "comments".ToQuantity(CommentsCount, ShowQuantityAs.Numeric); } }
		[JsonIgnore] public string FeedLikeText { get { return IsLiked ? "Liked" : "Like"; } }
		[JsonIgnore] public string FeedLikeImage { get { return IsLiked ? "IcLikeGray24F" : "IcLikeGray24O"; } }
		[JsonIgnore] public Color FeedLikeColor { get { return IsLiked ? Configuration.GetResource<Color>("ColorAccent") : Configuration.GetResource<Color>("ColorTextGray"); } }

		/// <summary>
		/// Returns null both when the server answers null and when the request fails after the
		/// alert, so callers cannot tell those two cases apart.
		/// </summary>
		public async Task<bool?> GetMutedState(Page page) {
			bool? mutedState = null;
			try {
				var cts = new CancellationTokenSource();
				mutedState = await Data.Retrieve<bool?>(api => api.GetPostMutedState(Id, cts.Token));
			} catch (Exception ex) {
				await page.DisplayAlert("Oops...", ex.Message, "Dismiss");
			}
			return mutedState;
		}

		public async Task UIDeleteCommitAsync(Page page, Action callback = null) {
			// Nothing is sent unless the user picks "Delete". The callback runs only after the
			// server call succeeds.
			var result = await page.DisplayAlert("Confirmation", "Proceed with the post removal?", "Delete", "Cancel");
			if (result) {
				try {
					await Data.Update(api => api.PostDelete(Id));
					callback?.Invoke();
				} catch (Exception ex) {
					await page.DisplayAlert("Oops...", ex.Message, "Dismiss");
				}
			}
		}

		public async Task UIHideStickyCommitAsync(Page page, Action callback = null) {
			try {
				await Data.Update(api => api.PostHideSticky(Id));
				// The callback runs only on success, never after a failure.
				callback?.Invoke();
			} catch (Exception ex) {
				await page.DisplayAlert("Oops...", ex.Message, "Dismiss");
			}
		}

		public async Task UIEditCommitAsync(Page page, Action callback = null) {
			var currentText = Text;
			// Strips the " (Edited)" marker so it is not opened in the editor along with the text.
			if (currentText.EndsWith(" (Edited)")) {
				currentText = currentText.Replace(" (Edited)", "");
			}
			await page.Navigation.PushModalAsync(new SmartNavigationPage(new EditorPage(EditorType.TextEditor) {
				Title = "Edit Post",
				Text = currentText,
				OnDoneAsync = async newText => {
					try {
						// On success, Text is taken from the server response rather than from
						// newText, so the model holds what the server stored.
						var response = await Data.Update(api => api.EditPost(Id, new Post { Text = newText }));
						Text = response.Text;
						callback?.Invoke();
						return true;
					} catch (Exception ex) {
						// On failure, returns the alert's answer: true for "Cancel" and false for
						// "Keep Editing".
						return await page.DisplayAlert("Oops...", ex.Message, "Cancel", "Keep Editing");
					}
				}
			}), true);
		}

		public async Task UIPostLikeCommitAsync(Page page) {
			// Toggling first means IsLiked already holds the new state when the lambdas below pick
			// like or unlike. The toggle in the catch block restores the previous state and count.
			LikeToggle();
			try {
				if (HasPhoto && PhotoId.HasValue) {
					// Photo posts are liked through the photo endpoints by PhotoId, and all other
					// posts through the post endpoints by Id.
					await Data.Update(api => IsLiked ? api.PhotoLike((int)PhotoId) : api.PhotoUnlike((int)PhotoId));
				} else {
					await Data.Update(api => IsLiked ? api.PostLike(Id) : api.PostUnlike(Id));
				}
			} catch (Exception ex) {
				await page.DisplayAlert("Oops...", ex.Message, "Dismiss");
				LikeToggle();
			}
		}


		public void UIPostMuteOptionsAsync(Page page) {
			var config = new ActionSheetConfig() {
				Title = "Mute Notifications"
			};
			// Durations are given in minutes: 60, 480 and 1440, with -1 used for "Until I Unmute".
			config.Add("For 1 Hour", () => UIPostMuteCommitAsync(page, 60));
			config.Add("For 8 Hours", () => UIPostMuteCommitAsync(page, 8 * 60));
			config.Add("For 24 Hours", () => UIPostMuteCommitAsync(page, 24 * 60));
			config.Add("Until I Unmute", () => UIPostMuteCommitAsync(page, -1));
			UserDialogs.Instance.ActionSheet(config.SetCancel());
		}

		async Task UIPostMuteCommitAsync(Page page, int minutes) {
			try {
				await Data.Update(api => api.PostMute(Id, minutes));
			} catch (Exception ex) {
				await page.DisplayAlert("Oops...", ex.Message, "Dismiss");
			}
		}

		public async Task UIPostUnMuteCommitAsync(Page page) {
			try {
				await Data.Update(api => api.PostUnMute(Id));
			} catch (Exception ex) {
				await page.DisplayAlert("Oops...", ex.Message, "Dismiss");
			}
		}

		public async Task UIPhotoUnlockCommitAsync(Page page) {
			// Set before the request so the view updates at once, and reset to false if the
			// request throws.
			IsUnlockAccepted = true;
			try {
				await Data.Update(api => api.PostUnlockApproval(Id, "ACCEPT"));
				// On success, "MePageUpdated" is broadcast with a new, empty Member as the sender.
				MessagingCenter.Send(new Member(), "MePageUpdated");
			} catch (Exception ex) {
				await page.DisplayAlert("Oops...", ex.Message, "Dismiss");
				IsUnlockAccepted = false;
			}
		}

		/// <summary>
		/// Adds or removes one like to match the new IsLiked and raises notifications for every
		/// getter derived from the like state, because IsLiked and LikesCount raise none
		/// themselves. Calling it twice restores the original state.
		/// </summary>
		public void LikeToggle() {
			IsLiked = !IsLiked;
			LikesCount = IsLiked ? LikesCount + 1 : LikesCount - 1;
			OnPropertyChanged("IsLiked");
			OnPropertyChanged("FeedLikeText");
			OnPropertyChanged("FeedLikeImage");
			OnPropertyChanged("FeedLikeColor");
			OnPropertyChanged("LikesCount");
			OnPropertyChanged("HasLikes");
			OnPropertyChanged("HasLikesOrComments");
			OnPropertyChanged("IsSeparatorVisible");
			OnPropertyChanged("LikesAsHumanized");
		}

		public async Task UINavigateToLikesAsync(Page page) {
			// Mirrors the like routing: photo likes by PhotoId, otherwise post likes by Id.
			if (HasPhoto && PhotoId.HasValue) {
				await page.Navigation.PushAsync(new ListOfMembersPage(ListOfMembersIntents.LikingPhoto, PhotoId.Value) { Title = "Likes" });
			} else {
				await page.Navigation.PushAsync(new ListOfMembersPage(ListOfMembersIntents.LikingPost, Id) { Title = "Likes" });
			}
		}

		public async Task UINavigateToCommentsAsync(Page page, bool showKeyboard = false) {
			// A lifted comparison with null is false, so PhotoId > 0 also means PhotoId has a
			// value.
			if (IsNotification && PhotoId > 0) {
				await page.Navigation.PushAsync(new CommentsPage(null, null, PhotoId, showKeyboard, PostDisplayModes.Minimal) { Title = "Photo" });
			} else if (IsNotification && PostId > 0) {
				// A notification about a post passes only PostId and shows action buttons, so
				// CommentsPage works from the id alone.
				await page.Navigation.PushAsync(new CommentsPage(null, PostId, null, showKeyboard, PostDisplayModes.WithActionButtons) { Title = "Post" });
			} else if (IsNotification) {
				// Notifications that reference neither a photo nor a post do not navigate.
				return;
			} else if (PhotoId > 0) {
				await page.Navigation.PushAsync(new CommentsPage(null, null, PhotoId, showKeyboard, PostDisplayModes.Minimal) { Title = "Photo" });
			} else {
				// A plain text post hands this instance to the page instead of an id.
				await page.Navigation.PushAsync(new CommentsPage(this, null, null, showKeyboard, PostDisplayModes.Minimal) { Title = "Post" });
			}
		}

		public async Task UIShowPhotoInViewer(Page page, bool checkQuota = false, List<Photo> photos = null) {
			// Does nothing for posts without a photo. Otherwise it copies this post's fields into
			// a Photo and lets the Photo open the viewer.
			if (!PhotoId.HasValue) return;
			await new Photo {
				Id = PhotoId.Value,
				FullSizeUrl = PhotoUrl,
				Caption = Text,
				LikesCount = LikesCount,
				CommentsCount = CommentsCount,
				LikedByViewer = IsLiked,
				IsOwner = IsAuthor,
				DatePosted = DateCreated
			}.UIShowInViewer(page, checkQuota, photos);
		}

	}

	public class PostsView : BaseView {
		/// <summary>
		/// The JSON key "PostItems" maps to Items.
		/// </summary>
		[JsonProperty(PropertyName = "PostItems")]
		public List<Post> Items { get; set; }
		public bool? IsPremium { get; set; }
	}

	public class PushTokenPayload {
		public string PushType { get; set; }
		public string Token { get; set; }
	}
}
