/*
 * Shows a member's profile: a header loaded once when the page appears, and a three-column photo
 * grid paged in batches from the member's public or private folder, chosen by section tabs. The
 * grid's loading command fetches the next batch after the lastItemTicks cursor. A batch that
 * arrives before the member details is held in ItemsQueued and appended when FetchInfoPanel
 * finishes. ReloadList resets the cursor and repopulates the grid, and every fetch replaces the
 * shared cts, so a cancel reaches only the request started last. Tap handlers hand navigation and
 * block, unblock and revoke work to the member model, then refresh the header or grid.
 */
using DLToolkit.Forms.Controls;
using MyToolkit.Command;
using OrbiterApp.Backend;
using OrbiterApp.Controls;
using OrbiterApp.Extensions;
using OrbiterApp.Fragments;
using OrbiterApp.Helpers;
using OrbiterApp.Models;
using PhotoBrowser=Stormlion.PhotoBrowser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;


namespace OrbiterApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberPage : SmartContentPage
    {
        /// <summary>
        /// Photos requested per page; with three columns this fills seven rows.
        /// </summary>
        const int BATCH_SIZE = 21;
        /// <summary>
        /// Paging cursor: 0 means the first page, which also sets the list's total record count;
        /// after each response it becomes response.LastItemTicks when that is present.
        /// </summary>
        long lastItemTicks;
        /// <summary>
        /// Shared by the header fetch and the list fetch, and replaced at the start of each, so
        /// Cancel affects only the source assigned last.
        /// </summary>
        CancellationTokenSource cts;
        /// <summary>
        /// Set while a long press is being handled and for two seconds after, so further long
        /// presses in that time are ignored.
        /// </summary>
        bool _onLongPressedRunning;

        /// <summary>
        /// Invoked by the flow list to load the next batch; cleared in CleanUpCode.
        /// </summary>
        public ICommand FlowListLoadingCmd { get; private set; }

        public FlowObservableCollection<Photo> Items { get; set; } = new FlowObservableCollection<Photo>();
        /// <summary>
        /// Holds a batch fetched before Member was set; FetchInfoPanel appends it to Items and then
        /// sets this to null.
        /// </summary>
        List<Photo> ItemsQueued { get; set; } = new List<Photo>();

        public int MemberId { get; set; }
        public MemberDetails Member { get; set; }

        bool _isLoadingHeader = true;
        /// <summary>
        /// The setter also raises IsFinishedLoadingHeader, since that property is derived from this
        /// one.
        /// </summary>
        public bool IsLoadingHeader
        {
            get
            {
                return _isLoadingHeader;
            }
            set
            {
                _isLoadingHeader = value;
                OnPropertyChanged(nameof(IsLoadingHeader));
                OnPropertyChanged(nameof(IsFinishedLoadingHeader));
            }
        }

        public bool IsFinishedLoadingHeader
        {
            get
            {
                return !IsLoadingHeader;
            }
        }

        bool _isLoading = true;
        /// <summary>
        /// True while FetchFlowListItems is running.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        /// <summary>
        /// Holds "Public" or "Private" as set by the tabs; "Posts" is never stored, and any other
        /// value makes FetchFlowListItems request nothing.
        /// </summary>
        string _activeSection = "Public";
        public string ActiveSection
        {
            get
            {
                return _activeSection;
            }
            // Raises the three properties that depend on the section, so their views update
            // together.
            set
            {
                _activeSection = value;
                OnPropertyChanged(nameof(ActiveSection));
                OnPropertyChanged(nameof(ShowPrivateFolderRequestView));
                OnPropertyChanged(nameof(ShowPrivateFolderRequestedView));
                OnPropertyChanged(nameof(IsTipVisible));
            }
        }

        public bool IsTipVisible
        {
            get
            {
                // The tip shows only in the Public section and until the first long press clears
                // the saved flag.
                return Configuration.ShowTipPhotoTapAndHold && ActiveSection == "Public";
            }
        }

        public bool ShowPrivateFolderRequestView
        {
            get
            {
                // This and ShowPrivateFolderRequestedView are mutually exclusive: both need the
                // Private section and a locked folder, and IsUnlockRequestPending picks which one
                // shows.
                return ActiveSection == "Private" &&
                       !Member.IsPrivateFolderUnlocked &&
                       !Member.IsUnlockRequestPending;
            }
        }

        public bool ShowPrivateFolderRequestedView
        {
            get
            {
                return ActiveSection == "Private" &&
                       !Member.IsPrivateFolderUnlocked &&
                       Member.IsUnlockRequestPending;
            }
        }

        public AccountService AccountService { get => (Application.Current as App).AccountService; }

        // --

        public MemberPage(int memberId)
        {
            this.MemberId = memberId;
            // Member is null until the header has loaded, so a batch fetched earlier is queued
            // rather than shown; a null or empty batch adds nothing.
            this.FlowListLoadingCmd = new AsyncRelayCommand(async () =>
            {
                var photos = await FetchFlowListItems(); // check page init, photos are queued if Member is null
                if (Member != null)
                {
                    if (photos?.Count > 0)
                    {
                        Items.AddRange(photos);
                    }
                }
                else if (photos != null)
                {
                    ItemsQueued.AddRange(photos);
                }
            });
            // The XAML bindings resolve against the page's own properties.
            this.BindingContext = this;

            InitializeComponent();

            // Viewing one's own profile removes the toolbar items.
            if (memberId == AccountService.Current.MemberId)
            {
                ToolbarItems.Clear();
            }

            FlowList.FlowColumnCount = 3;
            // Both handlers are detached again in CleanUpCode.
            this.ResetViewState += FlowList.ScrollToFirst;
            this.SizeChanged += FlowList.OnPageSizeChanged;
        }

        protected override void CleanUpCode()
        {
            this.ResetViewState -= FlowList.ScrollToFirst;
            this.SizeChanged -= FlowList.OnPageSizeChanged;
            FlowListLoadingCmd = null;
            base.CleanUpCode();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The header is fetched only while Member is null, so returning to the page does not
            // reload it.
            if (Member == null)
            {
                // Await instead of fire-and-forget because not being separate async op, this plus flowfetch could be concurrent before lots of props are not null
                await this.FetchInfoPanel();
            }
        }

        private async void OnFlowListRefreshing(object sender, EventArgs e)
        {
            await this.ReloadList();
        }

        private async void OnActiveSectionChanged(object sender, EventArgs e)
        {
            // Tab changes are ignored until the header has finished loading.
            if (IsLoadingHeader)
                return;

            var tabs = sender as SectionTabs;
            if (ActiveSection == tabs.ActiveSection)
                return;

            // Posts is not a grid section: the tab is put back to the current section and the wall
            // page opens instead.
            if (tabs.ActiveSection == "Posts")
            {
                tabs.ActiveSection = ActiveSection;
                await Member.UINavigateToWallAsync(this).ConfigureAwait(false);
            }
            else
            {
                ActiveSection = tabs.ActiveSection;
                // Zeroing the total and clearing the items keeps the previous section's photos
                // from showing; ReloadList then resets the cursor.
                FlowList.FlowTotalRecords = 0;
                Items.Clear();
                await this.ReloadList();
            }
        }

        private async void OnAboutButtonTapped(object sender, EventArgs e)
        {
            await Member.UINavigateToAboutAsync(this);
        }

        private void OnMoreButtonTapped(object sender, EventArgs e)
        {
            // Revoke appears only for authorized viewers and Block only for members not already
            // blocked.
            var cfg = new ActionSheetConfig
            {
                Title = Member.UserName.ToUpper(),
            };
            cfg.Add("View All Messages", () => Member.UINavigateToMessagesAsync(this), "ic_as_messages");
            if (Member.IsAuthorizedViewer)
            {
                cfg.Add("Revoke Private Photos Access", async () =>
                    {
                        await Member.UIUnlockRevokeCommitAsync(this);
                        // A cancelled or failed revoke leaves the member as it was.
                        if (!Member.IsUnlockRevoked)
                            return;
                        // Reached only after a successful revoke, so the menu stops offering it.
                        Member.IsAuthorizedViewer = false;
                        AccountService.ShowToast("The authorization has been revoked!");
                    });
            }
            cfg.Add("Report", () => AccountService.SubmitTicketAsync(Member), "ic_as_feedback");
            if (!Member.IsBlocked)
            {
                cfg.Add("Block", async () =>
                    {
                        await Member.UIBlockCommitAsync(this);
                        // If the member did not end up unblocked, the header is fetched again; for
                        // a blocked member that hides the tabs and empties the grid.
                        if (!Member.IsUnblocked)
                            await this.FetchInfoPanel();
                    }, "ic_as_block");
            }
            UserDialogs.Instance.ActionSheet(cfg.SetCancel());
        }

        private async void OnChatButtonTapped(object sender, EventArgs e)
        {
            if (IsLoadingHeader)
                return;

            if (Member != null)
            {
                await Member.UINavigateToLastConversationAsync(this);
            }
        }

        private async void OnFollowToggleTapped(object sender, EventArgs e)
        {
            try
            {
                // The member comes from the tapped view's binding context; a
                // NullReferenceException is swallowed, so a view without one does nothing.
                await ((sender as BindableObject).BindingContext as Member).UIFollowingToggleCommitAsync(this);
            }
            catch (NullReferenceException) { }
        }

        private async void OnFollowingTapped(object sender, EventArgs e)
        {
            await ((sender as BindableObject).BindingContext as Member).UINavigateToFollowingsAsync(this);
        }

        private async void OnFollowersTapped(object sender, EventArgs e)
        {
            await ((sender as BindableObject).BindingContext as Member).UINavigateToFollowersAsync(this);
        }

        private async void OnUnblockTapped(object sender, EventArgs e)
        {
            try
            {
                await Member.UIUnblockCommitAsync(this);
                // After a successful unblock the tabs come back and the grid is loaded from
                // scratch.
                if (Member.IsUnblocked)
                {
                    Member.IsBlocked = false;
                    SectionTabs.IsVisible = true;
                    SectionTabsLine.IsVisible = true;
                    FlowList.FlowTotalRecords = 1; // to trigger flowlist reload event, it need a non-zero value... so HACK!!!
                    // Calls the refresh handler directly; it ignores its arguments.
                    OnFlowListRefreshing(null, EventArgs.Empty); // force reload
                }
            }
            catch (NullReferenceException) { }
        }

        private async void OnRequestAccessTapped(object sender, EventArgs e)
        {
            try
            {
                // On success the member's pending-request state is toggled; on failure the error
                // message is shown, and in both cases the two private-folder views are
                // re-evaluated below.
                await Data.Update<string>(api => api.PhotoUnlockRequest(Member.Id));
                Member.RequestAccessToggle();
            }
            catch (Exception x)
            {
                await DisplayAlert("Oops...", x.Message, "Dismiss");
            }
            OnPropertyChanged(nameof(ShowPrivateFolderRequestView));
            OnPropertyChanged(nameof(ShowPrivateFolderRequestedView));
        }

        private void OnProfilePhotoTapped(object sender, EventArgs e)
        {
            if (Member == null)
                return;
            var photos = new List<PhotoBrowser.Photo>();
            // Opens a one-photo browser on the profile picture.
            photos.Add(new PhotoBrowser.Photo { URL = Member.PhotoUrl });
            var photobrowser = new PhotoBrowser.PhotoBrowser { Photos = photos, StartIndex = 0 };
            photobrowser.Show();
        }

        private async void OnPhotoTapped(object sender, EventArgs e)
        {
            var photo = (sender as BindableObject).BindingContext as Photo;
            // The comments page gets a copy of the photos loaded so far as its context.
            await photo.UINavigateToCommentsAsync(this, postDisplayMode: PostDisplayModes.WithActionButtons, photosContext: this.Items.ToList());
        }

        private async void OnPhotoLongPressed(object sender, EventArgs e)
        {
            if (_onLongPressedRunning) return;
            _onLongPressedRunning = true;
            // The first long press in the Public section turns the tip off and saves that setting.
            if (IsTipVisible)
            {
                Configuration.ShowTipPhotoTapAndHold = false;
                Configuration.SaveChanges();
                OnPropertyChanged(nameof(IsTipVisible));
            }
            var photo = (sender as BindableObject).BindingContext as Photo;
            await photo.UIShowInViewer(this, photos: this.Items.ToList());
            await Task.Delay(2000);
            _onLongPressedRunning = false;
        }

        async Task ReloadList()
        {
            // triggered by switching pills and pulling-to-refresh

            if (Member?.IsBlocked ?? true)
            {
                // With no member yet, or a blocked member, there is nothing to load, so only the
                // refresh spinners are stopped.
                FlowList.HideSpinners();
                return;
            }
            lastItemTicks = 0; // reset...
            // Cancels the previous request's token before FetchFlowListItems assigns a new one.
            cts.Cancel(); // first, cancel any active tasks
            var photos = await FetchFlowListItems();
            if (photos?.Count > 0)
            {
                // Repopulate replaces the contents; a null or empty result leaves Items as it was,
                // which after a section switch is already empty.
                Items.Repopulate(photos);
            }
        }

        async Task FetchInfoPanel()
        {
            this.IsLoadingHeader = true;
            try
            {
                // New source for this request; ReloadList and a blocked result cancel it.
                cts = new CancellationTokenSource();
                this.Member = await Data.Retrieve<MemberDetails>(api => api.GetMember(MemberId, cts.Token));
                OnPropertyChanged(nameof(Member));
                // For a blocked member any pending fetch is cancelled, the grid is emptied and the
                // tabs hidden.
                if (Member.IsBlocked)
                {
                    cts.Cancel();
                    FlowList.FlowTotalRecords = 0;
                    Items.Clear();
                    SectionTabs.IsVisible = false;
                    SectionTabsLine.IsVisible = false;
                }
                else
                {
                    // Comma-separated counts in tab order: public photos, private photos, posts.
                    SectionTabs.Badges = $"{Member.PublicPhotosCount},{Member.PrivatePhotosCount},{Member.PostsCountSimplified}";
                    // late-attach to photos because it's async, not available after constructor call
                    if (ItemsQueued?.Any() == true)
                    {
                        Items.AddRange(ItemsQueued);
                        ItemsQueued = null; // marks that we've already inserted it to items
                    }
                }

                // Admin profiles also lose the toolbar items.
                if (Member.IsAdmin)
                {
                    ToolbarItems.Clear();
                }
            }
            catch (Exception x)
            {
                // Errors go to the list's error panel; IsLoadingHeader is still cleared
                // afterwards, so the tab and chat handlers respond even after a failure.
                await FlowList.ShowErrorPanelAsync(x);
            }
            this.IsLoadingHeader = false;
        }

        async Task<List<Photo>> FetchFlowListItems()
        {
            // Returns the batch's items, or null when neither the service nor a cached fallback
            // gave a response.
            PhotosView response = null;
            this.IsLoading = true;
            try
            {
                cts = new CancellationTokenSource();
                switch (this.ActiveSection)
                {
                    case "Public":
                        // The last flag before the token selects the private folder; the Private
                        // case below passes true.
                        response = await Data.Retrieve<PhotosView>(api => api.GetMemberPhotos(MemberId, lastItemTicks, BATCH_SIZE, false, cts.Token));
                        break;
                    case "Private":
                        response = await Data.Retrieve<PhotosView>(api => api.GetMemberPhotos(MemberId, lastItemTicks, BATCH_SIZE, true, cts.Token));
                        break;
                }
                await FlowList.HideErrorPanelAsync();
            }
            catch (Exception x)
            {
                await FlowList.ShowErrorPanelAsync(x);
                // A CacheFallbackException carries a cached payload, which is used as the response
                // while the error panel stays visible.
                if (x is CacheFallbackException cf)
                    response = cf.CachePayload as PhotosView;
            }
            this.IsLoading = false;
            FlowList.HideSpinners();
            if (response == null)
                return null;
            // Only the first page sets the total, taking 0 when ItemCount is absent.
            if (lastItemTicks == 0)
            {
                FlowList.FlowTotalRecords = response.ItemCount.GetValueOrDefault();
            }
            // A response carrying LastItemTicks moves the cursor so the next call asks for items
            // after it; without one the cursor stays, and the next call repeats the same request.
            lastItemTicks = response.LastItemTicks.HasValue ? response.LastItemTicks.Value : lastItemTicks;
            await FlowList.ShowHeaderAsync(PanelType.InfoPanel); // necessary for dynamic InfoPanel header background-colors
            return response.Items;
        }
    }
}
