/*
 * Shows the user's notifications as a paged list that loads more rows as it scrolls, with
 * pull-to-refresh, swipe-to-delete and clear-all. Every load goes through FetchFlowListItems,
 * which pages by a tick cursor kept in lastItemTicks; refresh and push-driven reloads set that
 * cursor back to zero so the fetch starts over and recomputes the list's total record count. An
 * "UpdateAlerts" message reloads at once while the page is active, or sets pendingUpdates so the
 * reload runs when the tab next appears. Buttons inside a row stamp lastItemTap so that, on
 * Android, the row's own tap handler can ignore the tap that follows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DLToolkit.Forms.Controls;
using Humanizer;
using OrbiterApp.Backend;
using OrbiterApp.Controls;
using OrbiterApp.Helpers;
using OrbiterApp.Models;
using Plugin.Media;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MyToolkit.Command;
using OrbiterApp.Fragments;


namespace OrbiterApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsPage : SmartContentPage
    {
        public AccountService AccountService => (Application.Current as App).AccountService;
        public ICommand FlowListLoadingCmd { get; private set; }
        public FlowObservableCollection<Post> Items { get; set; } = new FlowObservableCollection<Post>();

        /// <summary>
        /// Starts a day in the past so the first row tap is never taken as following a button tap.
        /// </summary>
        DateTime lastItemTap = DateTime.UtcNow.AddDays(-1);

        public NotificationsPage ()
		{
            // Appends the next page, fetched from the current cursor, to Items; nothing is fetched
            // until the tab has first appeared.
            FlowListLoadingCmd = new AsyncRelayCommand(async () =>
            {
                if (FlowList.FlowTotalRecords == 0) // first/empty load - FlowDataTemplate Loading Template will show
                {
                    FlowList.HideSpinners();
                    return;
                }

                if (TabChangedFirstAppearingDone)
                {
                    var items = await FetchFlowListItems(PAGE_SIZE);
                    if (items != null && items.Any())
                    {
                        Items.AddRange(items);
                    }

                    // Gives UpdateNotifications a starting time; while lastPush is null it skips
                    // every reload.
                    if (!lastPush.HasValue) lastPush = DateTime.UtcNow;
                }
            });

            // setting AC to root
            BindingContext = this;
            
            InitializeComponent ();

            // Removed again in CleanUpCode.
            this.ResetViewState += FlowList.ScrollToFirst;

            // subscribing push notification 'UpdateAlerts'
            MessagingCenter.Subscribe<string, int>(this, "UpdateAlerts", async (sender, count) =>
            {
                // Before the first tab appearance the message is dropped, since nothing has been
                // loaded yet to go stale.
                if (IsPageActive)
                {
                    await UpdateNotifications();
                } 
                else if (TabChangedFirstAppearingDone)
                {
                    pendingUpdates = true;
                }
            });

            MessagingCenter.Subscribe<Member>(this, "MemberFollowUnfollow", member => {
                // Only the first matching row is updated, even when several rows refer to this
                // member; the row's member or target member that matched is toggled.
                var post = Items.FirstOrDefault(p => p.Member?.Id == member.Id || p.TargetMember?.Id == member.Id);
                (post?.Member?.Id == member.Id ? post.Member : post?.TargetMember)?.FollowingToggle(member.IsFollowing);
            });
        }

        /// <summary>
        /// Undoes the event handler and both MessagingCenter subscriptions made in the constructor,
        /// then runs the base cleanup.
        /// </summary>
        protected override void CleanUpCode()
        {
            this.ResetViewState -= FlowList.ScrollToFirst;
            FlowListLoadingCmd = null;
            MessagingCenter.Unsubscribe<string, int>(this, "UpdateAlerts");
            MessagingCenter.Unsubscribe<Member>(this, "MemberFollowUnfollow");
            base.CleanUpCode();
        }

        public override void OnTabChangedFirstAppearing()
        {
            base.OnTabChangedFirstAppearing();
            // Runs the loading command; it fetches only when the list reports records and
            // TabChangedFirstAppearingDone is set.
            FlowListLoadingCmd.Execute(null);
        }

        public override async void OnAppearingInTab()
        {
            base.OnAppearingInTab();
            // Applies a push that arrived while the page was inactive.
            if (pendingUpdates)
                await UpdateNotifications();
        }




        async void OnListItemTapped(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                // wait a little to see if it's FlowList scrolling and bail out
                await Task.Delay(100);

                // Example: a follow button stamps lastItemTap at time t; this check runs at about
                // t+100 ms, inside the 500 ms window, so the row tap is ignored.
                if (lastItemTap > DateTime.UtcNow.AddMilliseconds(-500))
                    return;
            }

            var eventArgs = e as ItemTappedEventArgs;
            var post = eventArgs.Item as Post;
            if (post == null)
                return;

            // Rows tied to a photo or post open its comments; other rows fall back to the member's
            // profile.
            if (post.PhotoId.HasValue || post.PostId.HasValue)
            {
                await post.UINavigateToCommentsAsync(this, false);
            }
            else if (post.Member != null)
            {
                // tap on member profile
                await post.Member.UINavigateToProfileAsync(this);
            }
        }

        async void OnPostContextDelete(object sender, EventArgs e)
        {
            var swipeItem = sender as SwipeItemView;
            var post = swipeItem.CommandParameter as Post;
            
            try
            {
                await Data.Update(api => api.PostDelete(post.Id));
                Items.Remove(post);

                // Deleting the last row triggers a reload, which may show the "All caught up"
                // panel; the 3-second rule in UpdateNotifications still applies.
                if (Items.Count == 0)
                {
                    await UpdateNotifications();
                }
            }
            catch (Exception x)
            {
                await DisplayAlert("Oops...", x.Message, "Dismiss");
            }
        }

        async void OnClearToolbarItemActivated(object sender, EventArgs args)
        {
            var result = await DisplayAlert("Confirmation", "Proceed with the removal of ALL your notifications?", "Delete", "Cancel");
            if (result == true)
            {
                try
                {
                    // The list is reloaded only after the server call returns; if it throws, Items
                    // is left as it was.
                    await Data.Update(api => api.ClearNotifications());
                    await UpdateNotifications();
                }
                catch (Exception x)
                {
                    await DisplayAlert("Oops...", x.Message, "Dismiss");
                }
            }
        }

        async void OnMemberTapped(object sender, EventArgs e)
        {
            lastItemTap = DateTime.UtcNow;
            var post = (sender as BindableObject).BindingContext as Post;
            await post.Member.UINavigateToProfileAsync(this);
        }

        async void OnFollowToggleTapped(object sender, EventArgs e)
        {
            lastItemTap = DateTime.UtcNow;
            var member = (sender as Button).CommandParameter as Member;
            await member.UIFollowingToggleCommitAsync(this);
        }

        async void OnUnlockAcceptTapped(object sender, EventArgs e)
        {
            lastItemTap = DateTime.UtcNow;
            var post = (sender as Button).CommandParameter as Post;
            await post.UIPhotoUnlockCommitAsync(this);
        }

        async void OnUnlockManageTapped(object sender, EventArgs e)
        {
            lastItemTap = DateTime.UtcNow;
            var post = (sender as Button).CommandParameter as Post;
            await post.Member.UINavigateToUnlockedAsync(this);
        }

        async void OnFlowListRefreshing(object sender, EventArgs e)
        {
            // Stops any fetch still running and resets the cursor so the list reloads from the
            // newest notification and recomputes its total.
            cts?.Cancel();
            lastItemTicks = 0;
            var result = await FetchFlowListItems(PAGE_SIZE);
            // A failed reload leaves the list as it is.
            if (result != null)
                Items.Repopulate(result);
        }

        const int PAGE_SIZE = 20;
        long lastItemTicks = 0;
        CancellationTokenSource cts;

        DateTime? lastPush;
        bool pendingUpdates;
        async Task UpdateNotifications()
        {
            pendingUpdates = false;
            // Reloads only if the last load was more than 3 seconds ago; pendingUpdates was
            // already cleared, so a push that arrives inside that window is not applied later.
            if (lastPush != null && DateTime.UtcNow.Subtract(lastPush.Value).TotalSeconds > 3)
            {
                if (cts != null)
                    cts.Cancel();

                lastItemTicks = 0;
                // Asks for as many rows as are shown, so the user keeps their place: 45 items
                // gives 45, 10 gives 20, and 0 or 250 gives 20.
                var count = (Items.Count < 200 && Items.Count > 0) ? Math.Max(Items.Count, PAGE_SIZE) : PAGE_SIZE;
                var result = await FetchFlowListItems(count);
                if (result?.Count > 0)
                {
                    Items.Repopulate(result);
                }
                else
                {
                    // An empty or failed reload empties the list.
                    Items.Clear();
                }

                lastPush = DateTime.UtcNow;
            }
        }

        async Task<List<Post>> FetchFlowListItems(int pageSize = PAGE_SIZE)
        {
            PostsView response = null;
            try
            {
                // Each fetch gets a new source, so refresh and UpdateNotifications cancel only the
                // most recent one.
                cts = new CancellationTokenSource();

                response = await Data.Retrieve(api => api.GetNotifications(this.lastItemTicks, pageSize, cts.Token));
                await FlowList.HideErrorPanelAsync();
            }
            catch (Exception x)
            {
                // A CacheFallbackException carries cached data, which is then used as the response
                // while the error panel stays shown.
                await FlowList.ShowErrorPanelAsync(x, true);

                if (x is CacheFallbackException cacheEx)
                {
                    response = cacheEx.CachePayload as PostsView;
                }
            }

            FlowList.HideSpinners();

            if (Device.RuntimePlatform == Device.Android)
                await Task.Delay(50);

            // Null here means the fetch failed with no cache, and callers leave Items as it is.
            if (response == null)
                return null;

            if (this.lastItemTicks == 0)
            {
                // Set only on a first page: the server's ItemCount wins; without it a short page
                // gives its own size (7 items for a page of 20 gives 7), and a full page gives
                // 500.
                FlowList.FlowTotalRecords = response.ItemCount ?? ((response.Items.Count < pageSize) ? response.Items.Count : 500);
            }

            if (response.LastItemTicks > 0)
            {
                // Moves the cursor so the next load-more continues after the last item received.
                this.lastItemTicks = response.LastItemTicks.Value;
            }
            else
            {
                // A first page with no items and no cursor means there are no notifications, so
                // the caught-up panel replaces the list.
                if (this.lastItemTicks == 0 && response.Items.Count == 0)
                {
                    var ex = new NoRecordsException("All caught up!", "Check back later", IconResource.FolderCheck);
                    await FlowList.ShowErrorPanelAsync(ex, true);
                }
            }

            return response.Items;
        }
    }
}
