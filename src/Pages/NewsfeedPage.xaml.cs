/*
 * Loads and shows a paged list of posts in one of three modes, chosen by the constructor: the main
 * feed with section tabs, one member's wall (the hidden "Posts" section), or a fixed hashtag
 * search (the hidden "Search" section). The list's load command runs flowListLoad, and a
 * pull-to-refresh runs OnFlowListRefreshing. Both go through FetchFlowListItems, which picks the
 * API call from the active section and pages with lastItemTicks as a cursor. Tab changes, searches
 * and refreshes reset that cursor and cancel the pending request through the shared cts before new
 * pages are fetched. Init must run before SectionTabs or FlowList is touched, because
 * InitializeComponent creates them.
 */
using Acr.UserDialogs;
using DLToolkit.Forms.Controls;
using FFImageLoading.Work;
using MyToolkit.Command;
using OrbiterApp.Backend;
using OrbiterApp.Controls;
using OrbiterApp.Fragments;
using OrbiterApp.Helpers;
using OrbiterApp.Models;
using static OrbiterApp.Models.Switcher;
using Plugin.StoreReview;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace OrbiterApp.Pages
{
    public partial class NewsfeedPage : SmartContentPage
    {
        /// <summary>
        /// Number of posts asked for in each request; every feed API call in FetchFlowListItems
        /// passes it.
        /// </summary>
        private const int PAGE_SIZE = 14;
        /// <summary>
        /// Set only by the hashtag constructor; it stops the Search tab from opening the search
        /// page, so the hashtag query stays in place.
        /// </summary>
        private bool IsHashtagSearch;

        /// <summary>
        /// Built in Init around flowListLoad and set to null again in CleanUpCode.
        /// </summary>
        public ICommand FlowListLoadingCmd { get; private set; }
        /// <summary>
        /// Backing list for the feed: pages are appended by flowListLoad, replaced on refresh,
        /// cleared by ReloadListItems and Search, and pruned when a member is blocked or a post is
        /// hidden or deleted.
        /// </summary>
        public FlowObservableCollection<Post> Items { get; set; } = new FlowObservableCollection<Post>();
        public Community Community
        {
            get { return AccountService.CurrentCommunity; }
        }
        /// <summary>
        /// Decides the possessive wording in the profile constructor and whether a new post is sent
        /// with a target member id.
        /// </summary>
        private bool IsOwnWall
        {
            get
            {
                return MemberId == AccountService.Current.MemberId;
            }
        }
        public AccountService AccountService
        {
            get
            {
                return (Application.Current as App).AccountService;
            }
        }

        public string NewPostLabel { get; set; } = "What's on your mind?";
        /// <summary>
        /// "Search" doubles as the marker for no query: while it holds this value
        /// FetchFlowListItems skips the search call and Search shows a prompt instead, so a typed
        /// query of exactly "Search" behaves the same way.
        /// </summary>
        public string SearchQuery { get; set; } = "Search";
        /// <summary>
        /// Set only by the profile constructor; the "Posts" section reads MemberId.Value, so it
        /// must be set whenever that section is active.
        /// </summary>
        public int? MemberId;

        /// <summary>
        /// Paging cursor: 0 asks for the first page, and after each fetch it takes the response's
        /// LastItemTicks, or 0 when that is missing.
        /// </summary>
        private long lastItemTicks;
        /// <summary>
        /// Replaced at the start of each fetch; refresh and reload cancel the current one so the
        /// request in flight is abandoned.
        /// </summary>
        private CancellationTokenSource cts;

        // new feed constructor used by the main feed page
        public NewsfeedPage()
        {
            // Init has to come first, because InitializeComponent creates the SectionTabs control
            // configured below.
            Init();
            this.SectionTabs.Sections = string.Join(",", new List<string>
            {
                "Global",
                "Local",
                "Following",
                "Photos",
                "Search",
                "Settings"
            });
            // These tabs open other pages instead of becoming the shown feed;
            // OnActiveSectionChanged switches back to the previous tab after navigating.
            this.SectionTabs.NoFocusSections = string.Join(",", new List<string>
            {
                "Photos",
                "Settings"
            });
            // The starting tab comes from the stored configuration.
            this.SectionTabs.ActiveSection = Configuration.NewsfeedDefaultView;
        }

        // profile constructor used by new feed
        public NewsfeedPage (Member member)
		{
            // MemberId must be set before IsOwnWall is read. A name ending in "s", such as "cats",
            // gives "cats'", while "dog" gives "dog's"; the viewer's own wall gives "my".
            MemberId = member.Id;
            var member_name = IsOwnWall ? "my" : member.UserName + "'" + (member.UserName.EndsWith("s", StringComparison.Ordinal) ? "" : "s");
            NewPostLabel = "Write on " + member_name + " timeline";
            Init();
            // Drops the main feed's title view and toolbar; the single hidden "Posts" section
            // routes every fetch to the member wall.
            NavigationPage.SetTitleView(this, null);
            this.ToolbarItems.Clear();
            this.SectionTabs.Sections = "Posts";
            this.SectionTabs.ActiveSection = "Posts";
            this.SectionTabs.IsVisible = false;
        }

        //search results constructor used from hashtags
        public NewsfeedPage(string hashtag)
        {
            // Because SearchQuery no longer holds the "Search" marker, fetches go straight to the
            // hashtag query.
            IsHashtagSearch = true;
            SearchQuery = hashtag;
            Init();
            NavigationPage.SetTitleView(this, null);
            Title = "Search Results";
            this.ToolbarItems.Clear();
            this.SectionTabs.Sections = "Search";
            this.SectionTabs.ActiveSection = "Search";
            this.SectionTabs.IsVisible = false;
            UpdateInfoPanelAsync();                // shifts item list down to accommodate search bar
        }

        private void Init()
        {
            // The property raises no change notification, so it is set before InitializeComponent
            // creates the bindings that read it.
            FlowListLoadingCmd = new AsyncRelayCommand(flowListLoad);
            BindingContext = this;
            InitializeComponent();
            InitSectionTabsForScroll(this.SectionTabs);
            UpdateInfoPanelAsync();                // initial situation: not searching but posting; raises item list margin
            // Both this handler and the MessagingCenter subscription are undone in CleanUpCode.
            ResetViewState += FlowList.ScrollToFirst;
            MessagingCenter.Subscribe<Member>(this, "MemberBlocked", memberBlocked);
        }

        /// <summary>
        /// Reverses what Init wired up, so the page stops reacting to scroll resets and block
        /// messages once it is cleaned up.
        /// </summary>
        protected override void CleanUpCode()
        {
            ResetViewState -= FlowList.ScrollToFirst;
            FlowListLoadingCmd = null;
            MessagingCenter.Unsubscribe<Member>(this, "MemberBlocked");
            base.CleanUpCode();
        }

        private async void OnFlowListRefreshing(object sender, EventArgs e)
        {
            // Cancels any pending fetch and restarts from the first page; Items is replaced only
            // when the new page has posts, so on failure or an empty result the old list stays.
            cts.Cancel();
            lastItemTicks = 0;
            var response = await FetchFlowListItems();
            if (response?.Count > 0)
                Items.Repopulate(response);
        }

        private void memberBlocked(Member member)
        {
            // Copied with ToList first, because removing from Items while enumerating it would
            // throw; posts with no Member are kept.
            var olditems = Items.Where(p => p.Member?.Id == member.Id).ToList();
            foreach (var p in olditems)
                Items.Remove(p);
        }

        /// <summary>
        /// Fetches the next page from the current cursor and appends it to what is already shown.
        /// </summary>
        private async Task flowListLoad()
        {
            var response = await FetchFlowListItems();
            if (response != null && response.Any())
                Items.AddRange(response);
        }

        private async void OnActiveSectionChanged(object sender, EventArgs e)
        {
            var args = e as SectionTabs.ActiveSectionChangedEventArgs;
            // Events whose previous tab was Photos or Settings come from switching back after
            // navigation, and they are ignored here.
            if (args.PreviousSectionIsNoFocus)
                return;

            switch (args.ActiveSection)
            {
                case "Photos":
                    // After the pushed page returns, the previous tab is restored so Photos never
                    // stays selected.
                    await Navigation.PushAsync(new PhotosPage(PhotosListIntents.Default) { Title = "Latest Photos" });
                    SectionTabs.ActiveSection = args.PreviousSection;
                    break;
                case "Search":
                    // The hashtag page keeps its fixed query instead of opening the search page.
                    if (!IsHashtagSearch)
                        await Search();
                    break;
                case "Settings":
                    await Navigation.PushModalAsync(new SmartNavigationPage(new NewsfeedOptionsPage()));
                    SectionTabs.ActiveSection = args.PreviousSection;
                    break;
                default:
                    // Global, Local, Following and Posts all clear the list and reset the cursor
                    // so the new section loads from its first page.
                    ReloadListItems();
                    break;
            }
            // Swaps between the search bar and the new-post panel after each handled change.
            await UpdateInfoPanelAsync();
        }

        #region Event handlers
        private async void OnSwitcherTap(object sender, EventArgs e)
        {
            // Shows a loading dialog, waits 500 ms and then signs out, closing the dialog when the
            // using block ends.
            using (UserDialogs.Instance.Loading("Please wait...", null, null, true, null))
            {
                await Task.Delay(500);
                await AccountService.SignOutAsync(false);
            }
        }

        private async void OnNewPostTap(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new SmartNavigationPage(new EditorPage(EditorType.TextEditor)
            {
                Title = "Create Post",
                EntryPlaceholder = "Enter your post's text here...",
                DoneButtonLabel = "Post",
                OnDoneAsync = async (newText) =>
                {
                    // Empty text closes the editor without posting.
                    if (string.IsNullOrEmpty(newText))
                        return true;

                    try
                    {
                        // A null target posts to the user's own wall: on the main feed, on the
                        // hashtag page, or on their own profile. Otherwise the post goes on the
                        // viewed member's wall.
                        await Data.Update<string>(api => api.NewPost(new Post { Text = newText }, IsOwnWall ? null : MemberId));
                        // On Global or a wall the list is refreshed and scrolled to the top; any
                        // other tab is switched to Global, which reloads the list through
                        // OnActiveSectionChanged.
                        if (SectionTabs.ActiveSection == "Global" || SectionTabs.ActiveSection == "Posts")
                        {
                            OnFlowListRefreshing(this, EventArgs.Empty);
                            FlowList.ScrollToFirst();
                        }
                        else
                            SectionTabs.ActiveSection = "Global";
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // The alert result becomes the editor's result: true when "Cancel" is
                        // chosen and false for "Keep Editing".
                        return await DisplayAlert("Oops...", ex.Message, "Cancel", "Keep Editing");
                    }
                }
            }), true);
        }

        private async void OnSearchFocused(object sender, FocusEventArgs e)
        {
            SearchBar searchBar = sender as SearchBar;
            // When the bar already holds text, focusing it only clears and unfocuses it instead of
            // opening the search page.
            if (searchBar.Text != null)
            {
                searchBar.Text = null;
                try
                {
                    searchBar.Unfocus(); // android crash fix
                }
                catch (ObjectDisposedException) { }
                return;
            }
            await Search();
        }

        private async void OnPostMemberTapped(object sender, EventArgs e)
        {
            await ((sender as BindableObject).BindingContext as Post).Member.UINavigateToProfileAsync(this);
        }

        private async void OnPostDotsMenuTapped(object sender, EventArgs e)
        {
            var post = (sender as BindableObject).BindingContext as Post;
            // A null muted state adds neither mute option.
            bool? muted = await post.GetMutedState(this);
            var actionSheetConfig = new ActionSheetConfig
            {
                Title = post.Heading.ToUpper()
            };
            if (post.IsSticky)
                actionSheetConfig.Add("Hide This Announcement", async () =>
                {
                    await post.UIHideStickyCommitAsync(this, () => Items.Remove(post));
                }, "ic_as_remove");
            if (post.CanEdit && !post.IsPhoto)
                actionSheetConfig.Add("Edit", async () => await post.UIEditCommitAsync(this), "ic_as_edit");
            if (muted == false)
                actionSheetConfig.Add("Mute Notifications", () => post.UIPostMuteOptionsAsync(this), "ic_as_alarm_disable");
            if (muted == true)
                actionSheetConfig.Add("Unmute Notifications", async () => await post.UIPostUnMuteCommitAsync(this), "ic_as_alarm");
            // Authors get Delete; other users can report any post except a sticky announcement.
            if (post.IsAuthor)
                actionSheetConfig.Add("Delete", async () =>
                {
                    await post.UIDeleteCommitAsync(this, () => Items.Remove(post));
                }, "ic_as_delete");
            else if(!post.IsSticky)
                actionSheetConfig.Add("Report", async () => await AccountService.SubmitTicketAsync(post), "ic_as_feedback");
            actionSheetConfig.SetCancel();
            UserDialogs.Instance.ActionSheet(actionSheetConfig);
        }

        private async void OnPostCommentsTapped(object sender, EventArgs e)
        {
            await ((sender as BindableObject).BindingContext as Post).UINavigateToCommentsAsync(this);
        }

        private async void OnPostAddCommentTapped(object sender, EventArgs e)
        {
            await ((sender as BindableObject).BindingContext as Post).UINavigateToCommentsAsync(this, true);
        }

        private async void OnPostLikesTapped(object sender, EventArgs e)
        {
            await ((sender as BindableObject).BindingContext as Post).UINavigateToLikesAsync(this);
        }

        private async void OnPostLikeTapped(object sender, EventArgs e)
        {
            await ((sender as BindableObject).BindingContext as Post).UIPostLikeCommitAsync(this);
        }

        private async void OnPostPhotoTapped(object sender, EventArgs e)
        {
            await ((sender as BindableObject).BindingContext as Post).UIShowPhotoInViewer(this);
        }

        private async void OnPostVideoTapped(object sender, EventArgs e)
        {
            var post = (sender as BindableObject).BindingContext as Post;
            // Opens the post's video as a YouTube watch link through the system launcher.
            await Launcher.OpenAsync(new Uri("https://www.youtube.com/watch?v=" + post.YouTubeId));
        }

        private async void OnPostQuotaExceededTap(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new PremiumPlansPage());
        }

        private async void OnPostHashtagTapped(object sender, EventArgs e)
        {
            // Each hashtag tap pushes a new page built with the hashtag constructor.
            await Navigation.PushAsync(new NewsfeedPage((e as LinkTappedEventArgs).Hashtag));
        }

        #endregion

        private async Task UpdateInfoPanelAsync()
        {
            if (SectionTabs.ActiveSection == "Search")
                FlowList.InfoPanel = Resources["SearchBarView"] as ContentView;
            else
                FlowList.InfoPanel = Resources["NewPostView"] as ContentView;
            await FlowList.ShowHeaderAsync(PanelType.InfoPanel, true);
        }

        private void ReloadListItems()
        {
            // Resets the paging state and cancels the pending fetch before emptying the list.
            FlowList.FlowTotalRecords = 1;
            lastItemTicks = 0;
            cts.Cancel();
            Items.Clear();
        }

        private async Task Search()
        {
            // Returns to the no-query marker and clears the list before the search page opens.
            SearchQuery = "Search";
            ReloadListItems();

            await Navigation.PushAsync(new NewsfeedSearchPage(async (query) =>
            {
                SearchQuery = string.IsNullOrEmpty(query) ? "Search" : query;
                // SearchQuery's setter raises no notification, so the change is announced by hand.
                OnPropertyChanged("SearchQuery");
                if (SearchQuery == "Search")
                {
                    Items.Clear();
                    await FlowList.ShowErrorPanelAsync(new NoRecordsException("Let's search!", "Enter your search keywords. We'll look for posts matching them.", IconResource.FolderSearch), true);
                }
                else
                    Items.Clear();
            }));
        }

        private async Task<List<Post>> FetchFlowListItems()
        {
            PostsView response = null;
            try
            {
                // A fresh token source for each fetch lets refresh and reload cancel only the
                // latest request.
                cts = new CancellationTokenSource();
                switch (SectionTabs.ActiveSection)
                {
                    case "Global":
                        response = await Data.Retrieve<PostsView>(api => api.GetNewsfeedGlobal(lastItemTicks, PAGE_SIZE, cts.Token));
                        break;
                    case "Local":
                        response = await Data.Retrieve<PostsView>(api => api.GetNewsfeedLocal(lastItemTicks, PAGE_SIZE, cts.Token));
                        break;
                    case "Following":
                        response = await Data.Retrieve<PostsView>(api => api.GetNewsfeedNetwork(lastItemTicks, PAGE_SIZE, cts.Token));
                        break;
                    case "Search":
                        // Without a real query no request is made, response stays null, and the
                        // method returns null.
                        if (SearchQuery != "Search")
                            response = await Data.Retrieve<PostsView>(api => api.GetNewsfeedSearch(SearchQuery, lastItemTicks, PAGE_SIZE, cts.Token));
                        break;

                    case "Posts":
                        response = await Data.Retrieve<PostsView>(api => api.GetMemberWall(MemberId.Value, lastItemTicks, PAGE_SIZE, cts.Token));
                        break;
                }
                if (SectionTabs.ActiveSection != "Search" || SearchQuery != "Search")       // hack to ensure no message obscures Search Cmd link
                    await FlowList.HideErrorPanelAsync();
            }
            catch(Exception ex)
            {
                await FlowList.ShowErrorPanelAsync(ex, SectionTabs.ActiveSection == "Search");
                // A cache fallback still shows its error panel, but its cached payload is used as
                // the page.
                if(ex is CacheFallbackException cacheFallback)
                {
                    response = cacheFallback.CachePayload as PostsView;
                }
            }
            FlowList.HideSpinners();

            if (response == null)
                return null;

            // With 14 posts shown and 14 received the total becomes 29, one more than will be
            // loaded; an empty page sets it to the current 14.
            FlowList.FlowTotalRecords = response.Items.Any()
                ? Items.Count + response.Items.Count + 1
                : Items.Count;

            lastItemTicks = response.LastItemTicks.GetValueOrDefault();
            // The empty-state message shows only when nothing has ever loaded: an empty page,
            // cursor 0 and an empty list. Global shows no message.
            if (response.Items.Count == 0 && lastItemTicks == 0 && Items.Count == 0)
            {
                if (SectionTabs.ActiveSection == "Following")
                    await FlowList.ShowErrorPanelAsync(new NoRecordsException("This feed is empty", "Grow your network, follow more people", IconResource.UserStar), true);
                else if (SectionTabs.ActiveSection == "Local")
                    await FlowList.ShowErrorPanelAsync(new NoRecordsException("This feed is empty", "Could be that no one nearby recently posted, or that the app can't access your location", IconResource.Default), true);
                else if (SectionTabs.ActiveSection == "Posts")
                    await FlowList.ShowErrorPanelAsync(new NoRecordsException("Empty wall", "The member hasn't posted anything", IconResource.Default), true);
                else if (SectionTabs.ActiveSection == "Search")
                    await FlowList.ShowErrorPanelAsync(new NoRecordsException("No matches", "This search didn't produce any results.", IconResource.Default), true);
            }
            // The premium status is passed on only when the response includes it.
            if (response.IsPremium.HasValue)
                await AccountService.UpdateCurrentPremiumStatus(response.IsPremium);
            // Returns only the page's posts; the caller decides whether to append them or replace
            // the list.
            return response.Items;
        }
    }
}
