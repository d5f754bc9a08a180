/*
 * Passes taps from the profile layout to public events that the hosting page subscribes to.
 * Hashtag taps are handled here instead, by opening a newsfeed page.
 */
using OrbiterApp.Controls;
using OrbiterApp.Extensions;
using OrbiterApp.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrbiterApp.Fragments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberProfileView : ContentView
    {
        public event EventHandler FollowToggleTapped;
        public event EventHandler FollowersTapped;
        public event EventHandler FollowingTapped;
        public event EventHandler UnblockTapped;
        public event EventHandler AboutButtonTapped;
        public event EventHandler MoreButtonTapped;
        public event EventHandler ProfilePhotoTapped;

        public MemberProfileView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each of these handlers discards the original sender and arguments. It raises its event
        /// with this view as sender and EventArgs.Empty. If no one has subscribed, the tap is
        /// ignored.
        /// </summary>
        void OnFollowToggleTapped(object sender, EventArgs e) { FollowToggleTapped?.Invoke(this, EventArgs.Empty); }
        void OnFollowersTapped(object sender, EventArgs e) { FollowersTapped?.Invoke(this, EventArgs.Empty); }
        void OnFollowingTapped(object sender, EventArgs e) { FollowingTapped?.Invoke(this, EventArgs.Empty); }
        void OnAboutButtonTapped(object sender, EventArgs e) { AboutButtonTapped?.Invoke(this, EventArgs.Empty); }
        void OnMoreButtonTapped(object sender, EventArgs e) { MoreButtonTapped?.Invoke(this, EventArgs.Empty); }
        void OnProfilePhotoTapped(object sender, EventArgs e) { ProfilePhotoTapped?.Invoke(this, EventArgs.Empty); }
        void OnUnblockTapped(object sender, EventArgs e) { UnblockTapped?.Invoke(this, EventArgs.Empty); }

        async void OnHashtagTap(object sender, EventArgs e)
        {
            // Reads the hashtag from the link-tap arguments and pushes a NewsfeedPage built for
            // that hashtag onto this view's Navigation stack.
            await this.Navigation.PushAsync(new NewsfeedPage((e as LinkTappedEventArgs).Hashtag));
        }
    }
}
