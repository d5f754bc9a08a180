using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OrbiterApp.Backend;
using OrbiterApp.Controls;
using OrbiterApp.Models;
using Xamarin.Forms;
using static OrbiterApp.Controls.SectionTabs;

namespace OrbiterApp.Pages
{
	public partial class PeoplePage : SmartContentPage
    {
        #region Bindables

        public DLToolkit.Forms.Controls.FlowObservableCollection<Member> Items { get; set; }
            = new DLToolkit.Forms.Controls.FlowObservableCollection<Member>();

        public Helpers.AccountService AccountService
            => (App.Current as App).AccountService;

        public System.Windows.Input.ICommand FlowListLoadingCmd { get; private set; }

        public string SearchPlaceholder
            => Helpers.LocationService.LastCustomPlacemark?.PlaceName ?? "Address, city or postal code";

        #endregion Bindables

        private const int BATCH_SIZE = 60;

        private MemberProfileSearch SearchProfile { get; set; }

        private SearchCard SearchCard { get; set; } = new SearchCard {username = "_____!__!!___"};

        private double? latOverride;

        private double? lngOverride;

        private long lastItemTicks;

        private CancellationTokenSource cts;

        public PeoplePage ()
        {
            FlowListLoadingCmd = new MyToolkit.Command.AsyncRelayCommand(LoadMoreItemsAsync);

            BindingContext = this;
            InitializeComponent();

            InitSectionTabsForScroll(SectionTabs);

            // Initializing sections, the one below is active by default
            SectionTabs.Sections =
                string.Join(",", new List<string> {
                    "Online", "Nearby", "Following", "Visitors",
                    "Followers", "Birthdays", "New Members", "Search", "Settings"});
            SectionTabs.NoFocusSections = "Settings,Visitors"; // Can't focus on Settings or Visitors, which open their own pages
            // Setting ActiveSection here happens before any data is loaded; FlowTotalRecords is 1
            // until the first batch reports the real count.
            SectionTabs.ActiveSection = Helpers.Configuration.PeopleDefaultView;

            // Default grid size
            FlowList.FlowColumnCount = Helpers.Configuration.PeopleGridSize;

            ResetViewState += FlowList.ScrollToFirst;
            SizeChanged += FlowList.OnPageSizeChanged;

            UpdateInfoPanel();
            NavigationPage.SetBackButtonTitle(this, "People");
            MessagingCenter.Subscribe<Models.Member>(this, "MemberBlocked", (member) =>
            {
                // ToList copies the matches first, so the collection is never changed while it is
                // being enumerated. Every entry with the blocked member's Id is removed,
                // duplicates included.
                foreach (var m in Items.Where((m) => m.Id == member.Id).ToList())
                    Items.Remove(m);
            });
        }

        protected override void CleanUpCode()
        {
            // Unhooks the handlers and the messaging subscription attached in the constructor, so
            // the page is no longer kept alive by FlowList or MessagingCenter.
            ResetViewState -= FlowList.ScrollToFirst;
            SizeChanged -= FlowList.OnPageSizeChanged;
            FlowListLoadingCmd = null;
            MessagingCenter.Unsubscribe<Models.Member>(this, "MemberBlocked");
            base.CleanUpCode();
        }

        /// <summary>
        /// Called by base class when the above page is first appearing after switching tabs on
        /// the MainPage
        /// </summary>
        public override void OnTabChangedFirstAppearing()
        {
            base.OnTabChangedFirstAppearing();
            // Starts the first batch load now that TabChangedFirstAppearingDone allows
            // LoadMoreItemsAsync to fetch.
            FlowListLoadingCmd.Execute(null);
        }

        /// <summary>
        /// Called by base class when the page is appearing after switching tabs on the MainPage
        /// </summary>
        public override void OnAppearingInTab()
        {
            base.OnAppearingInTab();
            OnPropertyChanged(nameof(SearchPlaceholder));
        }

        /// <summary>
        /// Called by base class when this page's details are set to their initial state. Typically
        /// means that sub-page states are popped (i.e.: navigation stack is cleared).
        /// </summary>
        public override void OnResetViewState(object sender, EventArgs e)
        {
            FlowList.ScrollToFirst(ScrollToPosition.Start, true);
        }

        private async Task LoadMoreItemsAsync()
        {
            // Batches are only loaded after the page has first appeared in its tab. Until then,
            // infinite-scroll requests do nothing.
            if (TabChangedFirstAppearingDone)
            {
                var items = await FetchFlowListItems();
                if (items?.Count > 0)
                    Items.AddRange(items);
            }
        }

        private async void OnFlowListRefreshing(object sender, EventArgs e)
        {
            // Reload fresh data
            lastItemTicks = 0;
            // Cancels any running batch load before the first batch is fetched again. Items are
            // only replaced when that batch returns data, so an empty result leaves the old items
            // on screen.
            cts?.Cancel();
            var items = await FetchFlowListItems();
            if (items?.Count > 0)
                Items.Repopulate(items);
        }

        /// <summary>
        /// Update UI controls and UX flow based on what the new tab is.
        /// </summary>
        private async void OnActiveSectionChanged(object sender, EventArgs e)
        {
            ActiveSectionChangedEventArgs args = e as ActiveSectionChangedEventArgs;

            await UpdateInfoPanel();

            // Leaving a no-focus tab (Settings) hands focus back to the previous section. That
            // change raises this event again, and returning here, once its info panel is back,
            // stops the list from reloading.
            if (args.PreviousSectionIsNoFocus)
                return;

            switch (args.ActiveSection)
            {
                case "Visitors":
                    await Navigation.PushAsync(new ListOfMembersPage(ListOfMembersIntents.Visitors, null)
                    {
                        Title = "Visitors"
                    });
                    // Visitors opens on its own page, so the tab bar goes back to the previous
                    // section once the push has finished.
                    SectionTabs.ActiveSection = args.PreviousSection;
                    break;

                case "Search":
                    await SearchAsync();
                    break;

                case "Settings":
                    var page = new PeopleOptionsPage
                    {
                        GridSize = FlowList.FlowColumnCount.Value
                    };
                    // The options page changes the column count directly, and a type-filter change
                    // starts a reload from the first batch.
                    page.GridSizeChanged += FlowList.SetFlowColumnCount;
                    page.MyTypeFilterChanged += () => ReloadListItems();
                    await Navigation.PushModalAsync(new SmartNavigationPage(page));

                    // Settings is never kept as the active tab. The tab bar goes back to the
                    // previous section after the options page has been pushed.
                    SectionTabs.ActiveSection = args.PreviousSection;
                    break;

                default:
                    ReloadListItems();
                    break;
            }
        }

        /// <summary>
        /// Handle user tapping on search icon in the menu bar.
        /// </summary>
        private async void OnSearchToolbarItemActivated(object sender, EventArgs e)
        {
            if (SectionTabs.ActiveSection == "Search")
                await SearchAsync();
            else
            {
                // Scroll to the end where we have member search button
                var scrollView = SectionTabs.Content as SmartScrollView;
                // Scrolls the tab strip all the way to the right so the Search tab is visible
                // before it becomes active.
                var endOfScroll = scrollView.Content.Width - scrollView.Width;
                await scrollView.ScrollToAsync(endOfScroll, 0, false);

                // Show search panel
                SectionTabs.ActiveSection = "Search";
            }
        }

        private async Task SearchAsync()
        {
            // The list is cleared before the search profile loads or the search page opens, so
            // results from the previous tab never show under Search.
            ReloadListItems();

            // The profile is fetched only once and then reused. If the fetch fails without a
            // cached payload, an alert is shown and the search page does not open.
            if (SearchProfile == null)
            {
                // We'll need the search profile. Fetch it.
                using (var cts = new CancellationTokenSource())
                {
                    try
                    {
                        // If the call fails, fall back to the cached settings
                        SearchProfile = await Data.Retrieve(
                            (api) => api.GetMemberSearchData(cts.Token));
                    }
                    catch (CacheFallbackException cacheEx) when (cacheEx.CachePayload is MemberProfileSearch)
                    {
                        // A cached payload that is not a MemberProfileSearch is handled as any
                        // other failure below, and the next search tries the fetch again.
                        SearchProfile = cacheEx.CachePayload as MemberProfileSearch;
                    }
                    catch (Exception ex)
                    {
                        await DisplayAlert("Oops...", ex.Message, "Dismiss");
                        return;
                    }
                }
            }

            await Navigation.PushModalAsync(new SmartNavigationPage(
                new MemberSearchPage(SearchProfile)
                {
                    OnDone = async (searchCard, profile) =>
                    {
                        // Update the search profile for fast re-launch
                        SearchProfile = profile;
                        // Update member search settings card
                        SearchCard = searchCard;

                        await FlowList.HideErrorPanelAsync();
                        ReloadListItems();
                    }
                }));
        }

        private async Task UpdateInfoPanel()
        {
            if (SectionTabs.ActiveSection == "Nearby")
            {
                // The Nearby and Search tabs get their own header panel from the page resources.
                // All other tabs have no info panel.
                FlowList.InfoPanel = Resources.First((r) => r.Key == "SearchBarView").Value as ContentView;
                await FlowList.ShowHeaderAsync(PanelType.InfoPanel, true);
            }
            else if (SectionTabs.ActiveSection == "Search")
            {
                FlowList.InfoPanel = Resources.First((r) => r.Key == "MemberSearchBarView").Value as ContentView;
                await FlowList.ShowHeaderAsync(PanelType.InfoPanel, true);
            }
            else
            {
                FlowList.InfoPanel = null;
            }
        }

        private async void OnMemberTapped(object sender, System.EventArgs e)
        {
            await ((sender as BindableObject).BindingContext as Member).UINavigateToProfileAsync(this);
        }

        /// <summary>
        /// Tap on the search parameters button in search sub-page
        /// </summary>
        private async void OnMemberSearchFilterTap(object sender, System.EventArgs e)
        {
            await SearchAsync();
        }

        private async void OnLocationSearchTapped(object sender, FocusEventArgs e)
        {
            var searchBar = sender as SearchBar;

            // clear control
            if (searchBar.Text != null)
            {
                // Just clear the text field
                searchBar.Text = null;
                try
                {
                    // Undo view readiness when keyboard accidentally opens on empty search
                    searchBar.Unfocus();
                }
                catch (ObjectDisposedException) { }
                return;
            }

            // Bring the location picker.
            await Navigation.PushAsync(
                new LocationPicker((p) =>
                {
                    searchBar.Text = p.PlaceName;
                    // A pick with no placemark location sets both overrides to null.
                    latOverride = p.Placemark?.Location?.Latitude;
                    lngOverride = p.Placemark?.Location?.Longitude;
                    // Cue reload
                    ReloadListItems();
                }, closeOnPick: true, showCustom: false));
        }

        // Clear the changed value, reload data
        private void OnLocationSearchTextChanged(object sender, TextChangedEventArgs e)
        {
            // Only a cleared field (null) drops the location override. Text set from the picker
            // does not reload here, because the picker callback reloads on its own.
            if (e.NewTextValue == null)
            {
                latOverride = default;
                lngOverride = default;
                ReloadListItems();
            }
        }

        /// <summary>
        /// Called to indicate the list should be loaded with the first batch and has no data.
        /// </summary>
        private void ReloadListItems()
        {
            // Resetting the total to 1 together with clearing Items makes the list ask for a first
            // batch again through FlowListLoadingCmd, which matches the initial
            // FlowTotalRecords="1" in the XAML.
            FlowList.FlowTotalRecords = 1;
            lastItemTicks = 0;
            // Cancels the request still in flight for the previous tab or filter.
            // FetchFlowListItems replaces cts with a new source on each call, so only the latest
            // call can be cancelled this way.
            cts?.Cancel();
            Items.Clear();
        }

        /// <summary>
        /// Helper fetching first or subsequent batches of list items
        /// </summary>
        /// <returns>List of fetched items or null if no items available.</returns>
        private async Task<List<Member>> FetchFlowListItems()
        {
            MembersView response = null;

            try
            {
                // Each fetch gets its own source, and the lambdas below read cts when they run. A
                // later reload therefore cancels this request through the field.
                cts = new CancellationTokenSource();

                switch (SectionTabs.ActiveSection)
                {
                    case "Online":
                        response = await Data.Retrieve(
                            (api) => api.GetMembersOnline(lastItemTicks, BATCH_SIZE, cts.Token));
                        break;

                    case "Nearby":
                        response = await Data.Retrieve(
                            (api) => api.GetMembersNearby(lastItemTicks, BATCH_SIZE, latOverride, lngOverride, cts.Token));
                        break;

                    case "Following":
                        response = await Data.Retrieve(
                            (api) => api.GetMembersNetwork(lastItemTicks, BATCH_SIZE, cts.Token));
                        break;

                    case "Visitors":
                        response = await Data.Retrieve(
                            (api) => api.GetVisitors(lastItemTicks, BATCH_SIZE, cts.Token));
                        break;

                    case "Followers":
                        response = await Data.Retrieve(
                            (api) => api.GetFollowers(lastItemTicks, BATCH_SIZE, cts.Token));
                        break;

                    case "Birthdays":
                        response = await Data.Retrieve(
                            (api) => api.GetTodaysBirthdays(lastItemTicks, BATCH_SIZE, cts.Token));
                        break;

                    case "New Members":
                        response = await Data.Retrieve(
                            (api) => api.GetNewMembers(lastItemTicks, BATCH_SIZE, cts.Token));
                        break;

                    case "Search":
                        response = await Data.Retrieve(
                            (api) => api.GetMembersFromSearch(lastItemTicks, BATCH_SIZE, SearchCard, cts.Token));
                        break;
                }

                await FlowList.HideErrorPanelAsync();
            }
            catch (Exception ex)
            {
                // The error panel is shown even when cached data is recovered below, so the user
                // sees stale results next to the error. A request cancelled for a newer one shows
                // none.
                if (!(ex is OperationCanceledException))
                    await FlowList.ShowErrorPanelAsync(ex, true);
                // Any salvagable cached data regardless of call issues?
                if (ex is CacheFallbackException cacheEx)
                    response = cacheEx.CachePayload as MembersView;
            }

            FlowList.HideSpinners();

            // With no live or cached response the caller adds nothing and the list stays as it is.
            if (response == null)
                return null;

            // A cursor of 0 marks the first batch, so only that response sets the total record
            // count and the title count; later batches leave both as they are.
            if (lastItemTicks == 0)
            {
                // A missing ItemCount sets the total to 0, and the title then stays plain
                // "People".
                FlowList.FlowTotalRecords = response.ItemCount ?? default;

                Title = response.ItemCount > 0 ?
                    $"People ({response.ItemCount})" : "People";
            }

            // The server's LastItemTicks cursor is used when present; otherwise the cursor becomes
            // an offset, e.g. 0 then 60 then 120 after two full batches of 60.
            lastItemTicks = response.LastItemTicks ?? (lastItemTicks + response.Items.Count);

            // The empty-state panels only appear when the first batch comes back empty and nothing
            // is listed yet. Other tabs show an empty grid with no message.
            if (response.Items.Count == 0 && lastItemTicks == 0 && Items.Count == 0)
            {
                // This check is more informative in nature.
                if (SectionTabs.ActiveSection == "Following")
                    await FlowList.ShowErrorPanelAsync(
                        new NoRecordsException("Your followings list is empty")
                        {
                            Details = "Start following people to see them here",
                            Icon = IconResource.UserStar
                        }, true);

                // We can't give details on search results here
                if (SectionTabs.ActiveSection == "Search")
                    await FlowList.ShowErrorPanelAsync(
                        new NoRecordsException("No members found")
                        {
                            Details = "Please check your search parameters",
                            Icon = IconResource.Default
                        }, true);
            }

            return response.Items;
        }
    }
}
