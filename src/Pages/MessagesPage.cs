/*
 * Shows a paged, searchable list of message conversations, split into All, Unread and Online
 * sections and optionally narrowed to one member's name. Rows load in pages of PAGE_SIZE using a
 * ticks cursor kept in lastItemTicks. FetchFlowListItems requests the next page for the active
 * section and advances the cursor, the loading command appends that page, and FetchNewMessages
 * resets the cursor so loading starts again from the beginning. Nothing loads until the first tab
 * appearance sets TabChangedFirstAppearingDone. MessagingCenter notices either reload the list at
 * once or, while the page is inactive, set pendingUpdates so OnAppearingInTab reloads later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MyToolkit.Command;
using DLToolkit.Forms.Controls;
using System.Threading;
using Acr.UserDialogs;
using OrbiterApp.Backend;
using OrbiterApp.Controls;
using OrbiterApp.Models;
using OrbiterApp.Interfaces;
using OrbiterApp.Helpers;
using System.Threading.Tasks;
using System.Windows.Input;
using static OrbiterApp.Controls.SmartSearchBar;

namespace OrbiterApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagesPage : SmartContentPage
    {
        const int PAGE_SIZE = 14;

        /// <summary>
        /// Paging cursor returned by the server. Zero means the next request starts from the first
        /// page.
        /// </summary>
        long lastItemTicks;
        /// <summary>
        /// Token source for the fetch in flight. Each fetch replaces it, and FetchNewMessages
        /// cancels it before restarting so a stale page cannot arrive after a reset.
        /// </summary>
        CancellationTokenSource cts;
        /// <summary>
        /// Set when a notice arrives while the page is inactive. OnAppearingInTab reloads the list
        /// and clears it.
        /// </summary>
        bool pendingUpdates;

        public AccountService AccountService => (Application.Current as App).AccountService;
        public FlowObservableCollection<Message> Items { get; set; } = new FlowObservableCollection<Message>();
        public string UserName { get; set; }

        public ICommand FlowListLoadingCmd { get; private set; }

        public MessagesPage()
        {
            Init();
        }

        public MessagesPage(string userName)
        {
            // UserName is set before Init so the first fetch already includes it in the search
            // text.
            UserName = userName;
            Init();

            // A member-specific page has only the All section, which is also the only query that
            // takes search text.
            SectionTabs.Sections = "All";
            SectionTabs.ActiveSection = "All";
            SectionTabs.IsVisible = false;

            // This page is shown directly rather than through a tab, so the first load is started
            // here instead of in OnTabChangedFirstAppearing.
            if (!TabChangedFirstAppearingDone)
            {
                TabChangedFirstAppearingDone = true;
                FlowListLoadingCmd?.Execute(null);
            }
        }

        void Init()
        {
            // Infinite-loading command: it appends the page after the current cursor. Before the
            // first tab appearance it does nothing, so a hidden tab makes no requests.
            FlowListLoadingCmd = new AsyncRelayCommand(async () =>
            {
                if (TabChangedFirstAppearingDone)
                {
                    var newItems = await FetchFlowListItems(PAGE_SIZE);
                    // if newly loaded items exist, add them to the current collection
                    if (newItems != null && newItems.Any())
                    {
                        Items.AddRange(newItems);
                    }
                }
            });

            // The command is created and the binding context is set before the XAML is loaded, so
            // page bindings resolve against an existing command.
            BindingContext = this;
            InitializeComponent();
            // Hooks the base page's reset event to scroll the list back to the top. CleanUpCode
            // removes the same handler.
            ResetViewState += FlowList.ScrollToFirst;

            MessagingCenter.Subscribe<string, int?>(this, "UpdateConvo", async (sender, messageId) =>
            {
                // Waits 500 ms after the notice before reloading.
                await Task.Delay(500);
                if (IsPageActive) // if active, update immediately
                    await UpdateMessages();
                else if (TabChangedFirstAppearingDone)
                    pendingUpdates = true;
            });

            MessagingCenter.Subscribe<object, int>(this, "MarkMessageAsRead", async (sender, messageId) =>
            {
                var message = Items.FirstOrDefault(i => i.Id == messageId);
                // A message already in the list is flipped to read locally, with no request. An
                // unknown id means the list is out of date, so it is reloaded or the reload is
                // deferred.
                if (message != null)
                {
                    message.ReadToggle(true);
                }
                else
                {
                    if (IsPageActive) // if active, update immediately
                        await UpdateMessages();
                    else if (TabChangedFirstAppearingDone)
                        pendingUpdates = true;
                }
            });
        }

        protected override void CleanUpCode()
        {
            ResetViewState -= FlowList.ScrollToFirst;
            FlowListLoadingCmd = null;
            // Unsubscribe must use the same sender and argument types as Subscribe, or the
            // subscriptions stay registered.
            MessagingCenter.Unsubscribe<object, int>(this, "MarkMessageAsRead");
            MessagingCenter.Unsubscribe<string, int?>(this, "UpdateConvo");

            base.CleanUpCode();
        }

        public override void OnTabChangedFirstAppearing()
        {
            base.OnTabChangedFirstAppearing();

            FlowListLoadingCmd.Execute(null);
        }

        public override async void OnAppearingInTab()
        {
            base.OnAppearingInTab();

            // Applies a reload deferred while the page was hidden.
            if (pendingUpdates)
                await UpdateMessages();
        }

        #region UI Handlers

        async void OnFlowListRefreshing(object sender, EventArgs e)
        {
            // Pull-to-refresh replaces the list in place rather than clearing it first.
            await FetchNewMessages(PAGE_SIZE, repopulate: true);
        }

        async void OnSearchButtonPressed(object sender, EventArgs e)
        {
            // Only the All query sends search text, so a search switches to that section.
            SectionTabs.ActiveSection = "All";
            await FetchNewMessages(PAGE_SIZE);
        }

        async void OnSearchTextChanged(object sender, TextChangedEventArgs e)
        {
            // Reloads only when the text is emptied, such as after clearing the search bar. Typing
            // alone does not fetch.
            if (string.IsNullOrEmpty(e.NewTextValue))
                await FetchNewMessages(PAGE_SIZE);
        }

        void OnSearchUnfocused(object sender, FocusEventArgs e)
        {
            DependencyService.Get<IKeyboardProvider>().HideKeyboard();
        }

        async void OnActiveSectionChanged(object sender, EventArgs e)
        {
            var segmentArgs = e as Controls.SectionTabs.ActiveSectionChangedEventArgs;

            // if there's a search in progress and the active section is changed, clear the searchbar
            if (!string.IsNullOrEmpty(SearchBar.Text) && segmentArgs.ActiveSection != "All")
            {
                SearchBar.Text = "";
            }
            else
                await FetchNewMessages(PAGE_SIZE);
        }

        async void OnMessageTapped(object sender, EventArgs e)
        {
            var selectedItem = (e as ItemTappedEventArgs).Item as Message;
            if (selectedItem == null)
                return;

            await Navigation.PushAsync(new ConversationPage(selectedItem) { Title = selectedItem.Member.UserName });
        }

        async void OnMessageContextDelete(object sender, EventArgs e)
        {
            var message = (sender as SwipeItemView).CommandParameter as Message;
            // Nothing is sent unless the user confirms.
            var userConfirm = await DisplayAlert("Confirmation", $"Proceed with removal of the conversation with {message.Member.UserName}?", "Delete", "Cancel");
            if (!userConfirm)
                return;

            try
            {
                await Data.Update(api => api.MessageDelete(message.Id));
                // The row is removed only after the server call succeeds. On failure the list is
                // left unchanged and the error is shown.
                Items.Remove(message);
            }
            catch (Exception ex)
            {
                await DisplayAlert("Oops...", ex.Message, "Dismiss");
            }
        }

        void OnMessageContextMore(object sender, EventArgs e)
        {
            var message = (sender as SwipeItemView).CommandParameter as Message;
            var actionSheetConfig = new ActionSheetConfig()
                .Add("View Profile", async () => await message.Member.UINavigateToProfileAsync(this), "ic_as_profile")
                .Add(message.MarkReadUnreadLabel, async () => await OnMessageContextReadUnread(message), "ic_as_badge")
                .Add(message.BlockMemberLabel, async () => await OnMessageContextBlock(message), "ic_as_block");
            UserDialogs.Instance.ActionSheet(actionSheetConfig.SetCancel("Cancel"));
        }

        async Task OnMessageContextReadUnread(Message message)
        {
            try
            {
                // The request sent depends on the current IsRead: a read message is marked unread
                // and the other way round. The local toggle follows only on success.
                await Data.Update(api => message.IsRead ? api.MessageMarkAsUnread(message.Id) : api.MessageMarkAsRead(message.Id));
                message.ReadToggle();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Oops...", ex.Message, "Dismiss");
            }
        }

        async Task OnMessageContextBlock(Message message)
        {
            var userConfirm = await DisplayAlert("Confirmation", $"Proceed with the blocking of {message.Member.UserName}?", "Block", "Cancel");
            if (!userConfirm)
                return;

            try
            {
                await Data.Update(api => api.MemberBlock(message.Member.Id));
                await DisplayAlert("Success", $"The user {message.Member.UserName} has been blocked", "Dismiss");
            }
            catch (Exception ex)
            {
                await DisplayAlert("Oops...", ex.Message, "Dismiss");
            }
        }

        #endregion

        public async Task FetchNewMessages(int pageSize = PAGE_SIZE, bool repopulate = false)
        {
            // Restarting from a zero cursor also makes the next FetchFlowListItems treat its
            // response as the initial load and reset FlowTotalRecords.
            lastItemTicks = 0;
            cts?.Cancel();

            if (repopulate)
            {
                var newItems = await FetchFlowListItems(pageSize);
                // the loaded items replace the current collection, even when there are none
                if (newItems != null)
                {
                    // Repopulate replaces the rows with the fresh page. A null result, from an
                    // unknown section or a failed request with no cached payload, leaves the
                    // current rows in place.
                    Items.Repopulate(newItems);
                }
            }
            else
            {
                // Resetting the total to 1 and clearing the list leaves the reload to the
                // infinite-loading command, which starts again from the reset cursor.
                FlowList.FlowTotalRecords = 1;
                Items.Clear();
            }
        }

        async Task UpdateMessages()
        {
            // Cleared up front so OnAppearingInTab does not repeat this reload.
            pendingUpdates = false;

            // Reloads as many rows as are shown so a refresh keeps the scroll depth, e.g. 40
            // loaded means 40 fetched. With nothing loaded, or from 200 rows upward, the first
            // PAGE_SIZE are fetched.
            var pageSizeLimit = Items.Count > 0 && Items.Count < 200 ? Items.Count : PAGE_SIZE;

            await FetchNewMessages(pageSizeLimit, repopulate: true);
        }

        async Task<List<Message>> FetchFlowListItems(int pageSize = PAGE_SIZE)
        {
            MessagesView response = null;
            // The member name is joined to the search text, so a member page filters by that name.
            // The text is then never empty, so that page shows the no-match panel rather than the
            // empty-mailbox one.
            var searchText = SearchBar.Text + UserName;
            var errorCondition = false;

            cts = new CancellationTokenSource();

            try
            {
                switch (SectionTabs.ActiveSection)
                {
                    case "All":
                        // Each section query passes the cursor, page size and current token. A
                        // section name not matched here leaves response null, and the method
                        // returns null.
                        response = await Data.Retrieve(api => api.GetMessages(lastItemTicks, pageSize, searchText, cts.Token));
                        break;
                    case "Unread":
                        response = await Data.Retrieve(api => api.GetMessagesUnread(lastItemTicks, pageSize, cts.Token));
                        break;
                    case "Online":
                        response = await Data.Retrieve(api => api.GetMessagesOnline(lastItemTicks, pageSize, cts.Token));
                        break;
                }

                await FlowList.HideErrorPanelAsync();
            }
            catch (Exception ex)
            {
                await FlowList.ShowErrorPanelAsync(ex);
                errorCondition = true;
                // When the data layer falls back to cache, the error panel is still shown, but the
                // cached payload, if it is a MessagesView, is used as the page.
                if (ex is CacheFallbackException cacheFallbackException)
                    response = cacheFallbackException.CachePayload as MessagesView;
            }

            // Spinners are hidden on every path, including failures and null results.
            FlowList.HideSpinners();

            if (response == null)
                return null;

            // this is initial loading
            if (lastItemTicks == 0)
            {
                // On an initial load the total comes from the server, or 500 when it sends none.
                // The list uses this total to decide whether to keep loading more pages.
                FlowList.FlowTotalRecords = response.ItemCount ?? 500;
            }

            // The cursor moves to the last item of this page. A missing value becomes 0, so the
            // next load starts from the first page again.
            lastItemTicks = response.LastItemTicks ?? 0;

            // if there are no results and the user isn't searching, show info message - otherwise user searched and there is just no match
            if (response.Items.Count == 0 && lastItemTicks == 0 && Items.Count == 0)
            {
                if (string.IsNullOrEmpty(searchText))
                    await FlowList.ShowErrorPanelAsync(new NoRecordsException("Your mailbox is empty", "Send someone a message", IconResource.FolderCheck));
                else
                    await FlowList.ShowErrorPanelAsync(new NoRecordsException("Can't find any matches", "Try searching for something else", IconResource.FolderSearch));
            }
            else if (!errorCondition)
            {
                // After a successful non-empty load, only the general page shows the info header.
                // A member page shows no header.
                if (UserName == null)
                    await FlowList.ShowHeaderAsync(PanelType.InfoPanel);
                else
                    await FlowList.ShowHeaderAsync(PanelType.None);

            }

            // These rows are appended or repopulated by the caller. The cached rows are returned
            // even after an error.
            return response.Items;
        }
    }
}
