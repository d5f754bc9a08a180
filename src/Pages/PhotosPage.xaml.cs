/*
 * Shows a three-column grid of photos whose source depends on the intent and the active section
 * tab, loaded in pages of BATCH_SIZE. The list's loading command and the pull-to-refresh handler
 * both call FetchFlowListItems. That method picks the API call from Intent and the active section,
 * sends lastItemTicks as the paging cursor and advances it from each response. Refreshes and
 * section changes reset that cursor and cancel the last request's token before the list is
 * refilled or cleared. Taps open a photo's comments and long presses open a viewer, and each gets
 * a snapshot of the loaded items.
 */
using DLToolkit.Forms.Controls;
using MyToolkit.Command;
using OrbiterApp.Backend;
using OrbiterApp.Helpers;
using OrbiterApp.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static OrbiterApp.Controls.SectionTabs;
using static OrbiterApp.Fragments.PostDisplayModes;

namespace OrbiterApp.Pages
{
    public partial class PhotosPage : Controls.SmartContentPage
    {
        /// <summary>
        /// With three columns, one batch of 60 fills 20 rows.
        /// </summary>
        private const int BATCH_SIZE = 60;

        /// <summary>
        /// Paging cursor sent with each request. A value of 0 means the first page, and the total
        /// record count is read only then.
        /// </summary>
        private long lastItemTicks = 0;
        /// <summary>
        /// A new source is made on every fetch, so cancelling it reaches only the most recent
        /// request.
        /// </summary>
        private CancellationTokenSource cts;

        public FlowObservableCollection<Photo> Items { get; set; } = new FlowObservableCollection<Photo>();
        public ICommand FlowListLoadingCmd { get; private set; }
        public AccountService AccountService => (Application.Current as App).AccountService;
        public PhotosListIntents Intent { get; set; }
        public int MemberId { get; set; }

        /// <summary>
        /// The intent chooses the tab set: four feed tabs by default, or Public and Private for one
        /// member, with openPrivate picking which member tab starts active. Any other intent leaves
        /// the tabs unset.
        /// </summary>
        public PhotosPage(PhotosListIntents intent = PhotosListIntents.Default, int memberId = 0, bool openPrivate = false)
        {
            Intent = intent;
            MemberId = memberId;
            // Appends the next page. A null or empty result leaves the list unchanged.
            FlowListLoadingCmd = new AsyncRelayCommand(async () =>
            {
                var newItems = await FetchFlowListItems();
                if (newItems?.Count > 0)
                {
                    Items.AddRange(newItems);
                }
            });

            BindingContext = this;
            InitializeComponent();
            InitSectionTabsForScroll(SectionTabs);
            if (intent == PhotosListIntents.Default)
            {
                SectionTabs.Sections = String.Join(",", new List<string> { "Global", "Following", "Private", "Liked" });
                SectionTabs.ActiveSection = "Global";
            }
            else if (intent == PhotosListIntents.MemberPhotos)
            {
                SectionTabs.Sections = String.Join(",", new List<string> { "Public", "Private" });
                SectionTabs.ActiveSection = openPrivate ? "Private" : "Public";
            }
            FlowList.FlowColumnCount = 3;
            // Both subscriptions are removed again in CleanUpCode, so each handler added here
            // needs a matching removal there.
            ResetViewState += FlowList.ScrollToFirst;
            SizeChanged += FlowList.OnPageSizeChanged;
        }

        protected override void CleanUpCode()
        {
            ResetViewState -= FlowList.ScrollToFirst;
            SizeChanged -= FlowList.OnPageSizeChanged;
            FlowListLoadingCmd = null;
            base.CleanUpCode();
        }

        /// <summary>
        /// The cursor is reset so the fetch returns the first page. The whole list is replaced only
        /// when a response came back, so on a failure with no cache the old items stay.
        /// </summary>
        async void OnFlowListRefreshing(object sender, EventArgs e)
        {
            lastItemTicks = 0;
            cts.Cancel();
            var newItems = await FetchFlowListItems();
            if (newItems != null)
            {
                Items.Repopulate(newItems);
            }
        }

        void OnActiveSectionChanged(object sender, EventArgs e)
        {
            var args = e as ActiveSectionChangedEventArgs;
            // Changes coming from a no-focus previous section are ignored.
            if (args.PreviousSectionIsNoFocus)
                return;
            // Any section other than Settings drops the loaded items and the cursor, so the next
            // load starts from the first page of the new section.
            if (args.ActiveSection != "Settings")
            {
                FlowList.FlowTotalRecords = 1;
                lastItemTicks = 0;
                cts.Cancel();
                Items.Clear();
            }
        }

        async void OnPhotoTapped(object sender, EventArgs e)
        {
            await (sender as BindableObject).BindingContext
                .As<Photo>()
                .UINavigateToCommentsAsync(this, false, WithActionButtons, Items.ToList(), true);
        }

        /// <summary>
        /// Blocks repeated long presses while the viewer opens and for two seconds after it
        /// returns.
        /// </summary>
        bool _onLongPressedRunning = false;
        async void OnPhotoLongPressed(object sender, EventArgs e)
        {
            if (_onLongPressedRunning)
                return;
            _onLongPressedRunning = true;
            await (sender as BindableObject).BindingContext
                .As<Photo>()
                .UIShowInViewer(this, true, Items.ToList());
            await Task.Delay(2000);
            _onLongPressedRunning = false;
        }

        async Task<List<Photo>> FetchFlowListItems()
        {
            PhotosView response = null;
            try
            {
                // Each of the switch cases below passes this source's token.
                cts = new CancellationTokenSource();
                if (Intent == PhotosListIntents.Default)
                {
                    // An unmatched section leaves response null, so the method returns null
                    // without moving the cursor.
                    switch (SectionTabs.ActiveSection)
                    {
                        case "Global":
                            response = await Backend.Data.Retrieve(
                                api => api.GetPhotos(lastItemTicks, BATCH_SIZE, cts.Token));
                            break;
                        case "Following":
                            response = await Backend.Data.Retrieve(
                                api => api.GetPhotosFollowings(lastItemTicks, BATCH_SIZE, cts.Token));
                            break;
                        case "Private":
                            response = await Backend.Data.Retrieve(
                                api => api.GetPhotosPrivate(lastItemTicks, BATCH_SIZE, cts.Token));
                            break;
                        case "Liked":
                            response = await Backend.Data.Retrieve(
                                api => api.GetPhotosLiked(lastItemTicks, BATCH_SIZE, cts.Token));
                            break;
                    }
                }
                else if (Intent == PhotosListIntents.MemberPhotos)
                {
                    switch (SectionTabs.ActiveSection)
                    {
                        case "Public":
                            response = await Backend.Data.Retrieve(
                                api => api.GetMemberPhotos(MemberId, lastItemTicks, BATCH_SIZE, false, cts.Token));
                            break;
                        case "Private":
                            response = await Backend.Data.Retrieve(
                                api => api.GetMemberPhotos(MemberId, lastItemTicks, BATCH_SIZE, true, cts.Token));
                            break;
                    }
                }
                await FlowList.HideErrorPanelAsync();
            }
            catch (Exception ex)
            {
                await FlowList.ShowErrorPanelAsync(ex, true);
                // A cache fallback still shows the error panel, but it fills the list from the
                // cached payload.
                if (ex is CacheFallbackException cfe)
                {
                    response = cfe.CachePayload as PhotosView;
                }
            }
            FlowList.HideSpinners();

            if (response == null)
            {
                return null;
            }
            // Only the first page sets the total record count. Later pages keep it.
            if (lastItemTicks == 0)
            {
                FlowList.FlowTotalRecords = response.ItemCount ?? 0;
            }
            // If the server sends no cursor, the cursor is advanced by the item count: starting at
            // 0 with 60 items gives 60.
            lastItemTicks = response.LastItemTicks ?? (lastItemTicks + response.Items.Count);
            // Empty-list hints appear when the first page came back empty; a refresh replaces
            // whatever is displayed with it.
            if (response.Items.Count == 0 && lastItemTicks == 0)
            {
                if (SectionTabs.ActiveSection == "Following")
                {
                    await FlowList.ShowErrorPanelAsync(
                        new NoRecordsException("Your followings list is empty") { Details = "Start following people to see their photos here", Icon = IconResource.UserStar }, true);
                }
                if (SectionTabs.ActiveSection == "Liked")
                {
                    await FlowList.ShowErrorPanelAsync(
                        new NoRecordsException("No liked photo available") { Details = "Start liking photos to see them here", Icon = IconResource.UserStar }, true);
                }
                if (SectionTabs.ActiveSection == "Private")
                {
                    await FlowList.ShowErrorPanelAsync(
                        new NoRecordsException("No private photos available") { Details = "Request private photos from others to see them here", Icon = IconResource.UserStar }, true);
                }
            }
            // An empty page comes back as an empty list, not null, so the loading command adds
            // nothing while a refresh empties the grid.
            return response.Items;
        }
    }
}
