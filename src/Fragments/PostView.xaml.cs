/*
 * Shows one post whose visible controls depend on a single bindable DisplayMode value. Three
 * read-only flags are computed from DisplayMode and have no storage, so the change callback
 * announces all three whenever the mode changes. Each tap handler raises the matching public event
 * with this view as sender, so a host page subscribes to the post rather than to its inner
 * controls.
 */
using Akavache;
using Humanizer;
using OrbiterApp.Controls;
using OrbiterApp.Helpers;
using System;
using System.IO;
using System.Net.Http;
using Plugin.Badge.Abstractions;
using FFImageLoading.Transformations;

namespace OrbiterApp.Fragments
{
	public partial class PostView
	{
		/// <summary>
		/// The default is InNewsfeed, so a view that never sets the mode shows the more button and
		/// the action bar but not the separator.
		/// </summary>
		public static readonly Xamarin.Forms.BindableProperty DisplayModeProperty = Xamarin.Forms.BindableProperty.Create("DisplayMode", typeof(PostDisplayModes), typeof(PostView), PostDisplayModes.InNewsfeed, Xamarin.Forms.BindingMode.OneWay, null, OnDisplayModePropertyChanged);
		public PostDisplayModes DisplayMode
		{
			get { return (PostDisplayModes)GetValue(DisplayModeProperty); }
			set { SetValue(DisplayModeProperty, value); }
		}
		/// <summary>
		/// This is computed on each read: it is true for InNewsfeed or WithActionButtons and false
		/// for any other mode.
		/// </summary>
		public bool ShowMoreButton => DisplayMode == PostDisplayModes.InNewsfeed || DisplayMode == PostDisplayModes.WithActionButtons;
		public bool ShowActionButtonsBar => DisplayMode == PostDisplayModes.InNewsfeed || DisplayMode == PostDisplayModes.WithActionButtons;
		/// <summary>
		/// Only WithActionButtons gives true, so InNewsfeed shows the action bar without the
		/// separator.
		/// </summary>
		public bool ShowActionButtonsSeparator => DisplayMode == PostDisplayModes.WithActionButtons;

		/// <summary>
		/// The bindable property system runs this after DisplayMode changes; without these
		/// notifications, bindings to the derived flags would keep stale values.
		/// </summary>
		private static void OnDisplayModePropertyChanged(Xamarin.Forms.BindableObject bindable, object oldValue, object newValue)
		{
			var view = bindable as PostView;
			view.OnPropertyChanged(nameof(ShowMoreButton));
			view.OnPropertyChanged(nameof(ShowActionButtonsBar));
			view.OnPropertyChanged(nameof(ShowActionButtonsSeparator));
		}

		#region Event Handlers
		public event EventHandler DotsMenuTapped;
		public event EventHandler CommentsTapped;
		public event EventHandler AddCommentTapped;
		public event EventHandler LikesTapped;
		public event EventHandler LikePostTapped;
		public event EventHandler PhotoTapped;
		public event EventHandler PhotoRatingTapped;
		public event EventHandler VideoTapped;
		public event EventHandler MemberTapped;
		public event EventHandler QuotaExceededTapped;
		public event EventHandler HashtagTapped;
		#endregion

		public PostView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Listeners get this view as sender and empty args, not the tapped child.
		/// </summary>
		void OnDotsMenuTapped(object sender, EventArgs e)
		{
			DotsMenuTapped?.Invoke(this, EventArgs.Empty);
		}

		void OnCommentsTapped(object sender, EventArgs e)
		{
			CommentsTapped?.Invoke(this, EventArgs.Empty);
		}

		void OnAddCommentTapped(object sender, EventArgs e)
		{
			AddCommentTapped?.Invoke(this, EventArgs.Empty);
		}

		void OnLikesTapped(object sender, EventArgs e)
		{
			LikesTapped?.Invoke(this, EventArgs.Empty);
		}

		void OnLikePostTapped(object sender, EventArgs e)
		{
			LikePostTapped?.Invoke(this, EventArgs.Empty);
		}

		void OnPhotoTapped(object sender, EventArgs e)
		{
			PhotoTapped?.Invoke(this, EventArgs.Empty);
		}

		void OnPhotoRatingTapped(object sender, EventArgs e)
		{
			PhotoRatingTapped?.Invoke(this, EventArgs.Empty);
		}

		void OnVideoTapped(object sender, EventArgs e)
		{
			VideoTapped?.Invoke(this, EventArgs.Empty);
		}

		void OnMemberTapped(object sender, EventArgs e)
		{
			MemberTapped?.Invoke(this, EventArgs.Empty);
		}

		void OnQuotaExceededTapped(object sender, EventArgs e)
		{
			QuotaExceededTapped?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Unlike the other handlers, this one forwards the incoming args unchanged, so listeners
		/// receive whatever the tap source supplied.
		/// </summary>
		void OnHashtagTapped(object sender, EventArgs e)
		{
			HashtagTapped?.Invoke(this, e);
		}
	}
}
