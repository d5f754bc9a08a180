/*
 * Main tabbed page whose constructor subscribes to three MessagingCenter channels: one sets the
 * messages badge, one queues alerts-badge changes with a one-second pause after each, and one
 * moves the messages tab to a given conversation. The badge setters raise change notifications for
 * both the count and its text form, which is blank at zero. On first appearance it shows account
 * notices and, once per app version, a what's-new modal. Tab switches call hooks on the selected
 * tab's root page, and CleanUpCode removes the subscriptions.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using OrbiterApp.Helpers;
using OrbiterApp.Models;
using OrbiterApp.Backend;
using System.Threading;
using OrbiterApp.Controls;
using Xamarin.Essentials;

namespace OrbiterApp.Pages
{
    /// <summary>
    /// The main TabbedPage with the newsfeed and other controls, containing a reference to the user's community
    /// </summary>
    public partial class TabbedPage : BottomBarPage
    {
        public TabbedPage()
        {
            // The page is its own binding context, so XAML bindings resolve against the badge and
            // community properties declared below.
            BindingContext = this;

            InitializeComponent();

            //Setup global badge updating messaging
            MessagingCenter.Subscribe<string, int>(this, "UpdateMessagesBadge", (sender, count) =>
            {
                MessagesBadge = count;
            });

            //Setup global badge updating messaging
            MessagingCenter.Subscribe<string, int>(this, "UpdateAlertsBadge", (sender, count) =>
            {
                // The update is enqueued rather than applied directly, and the sleep runs inside
                // the queued work, so the one-second pause follows every alerts-badge change.
                queueBadgeUpdate.Enqueue(() =>
                {
                    AlertsBadge = count;
                    Thread.Sleep(1000);
                });                
            });

            //Setup Messaging Navigation down nav tree
            var _gotoConvoInvoked = false;
            MessagingCenter.Subscribe<string, int>(this, "GoToConvo", async (sender, messageId) =>
            {
                // This flag is a local captured by the handler, so it persists across messages; a
                // GoToConvo arriving while an earlier one is still fetching or pushing is dropped.
                if (!_gotoConvoInvoked)
                {
                    //Extract the tab page
                    var navPage = this.Children.Single(page => page.StyleId == "MESSAGES_TAB");

                    //Decide if we're already on the convo page
                    if (!(navPage.Navigation.NavigationStack.LastOrDefault() is ConversationPage convoPage && convoPage.Message?.Id == messageId))
                    {
                        // This point is reached only when the messages tab is not already showing
                        // a conversation whose message Id matches messageId.
                        _gotoConvoInvoked = true;

                        //Push to the root
                        await Device.InvokeOnMainThreadAsync(() =>
                        {
                            // Popping without animation and selecting the tab resets the messages
                            // tab to its root before the conversation is pushed.
                            navPage.Navigation.PopToRootAsync(false);
                            this.CurrentPage = navPage;
                        });

                        //Get the passed message
                        var messages = new MessagesView();
                        // If the fetch throws, messages stays an empty MessagesView, no page is
                        // pushed, and the flag is still reset below.
                        try
                        {
                            //Get the message request
                            var cts = new CancellationTokenSource();
                            messages = await Data.Retrieve<MessagesView>(api => api.GetMessage(messageId, cts.Token));
                        }
                        catch (Exception)
                        {
                            //Do nothing
                        }
                        Message message = messages?.Items?.FirstOrDefault();

                        //Push a convo page onto the nav page
                        if (message != null)
                        {
                            await Device.InvokeOnMainThreadAsync(() => navPage.Navigation.PushAsync(new ConversationPage(message, false)));
                        }

                        _gotoConvoInvoked = false;
                    }
                }
            });           
        }

        //Cleanup for renderers
        public void CleanUpCode()
        {
            // All three subscriptions hold this page, so they stay active until this runs.
            MessagingCenter.Unsubscribe<string, int>(this, "UpdateMessagesBadge");
            MessagingCenter.Unsubscribe<string, int>(this, "UpdateAlertsBadge");
            MessagingCenter.Unsubscribe<string, int>(this, "GoToConvo");
        }

        /*
         * Fields
         */
        public int MessagesBadge
        {
            get => _messagesBadge;
            set
            {
                _messagesBadge = value;
                OnPropertyChanged(nameof(MessagesBadge));
                OnPropertyChanged(nameof(MessagesBadgeText));
            }
        }
        private int _messagesBadge;

        /// <summary>
        /// A count of 3 gives "3"; a count of 0 gives an empty string.
        /// </summary>
        public string MessagesBadgeText => MessagesBadge == 0 ? string.Empty : MessagesBadge.ToString();

        public int AlertsBadge
        {
            get => _alertsBadge;
            set
            {
                _alertsBadge = value;
                OnPropertyChanged(nameof(AlertsBadge));
                OnPropertyChanged(nameof(AlertsBadgeText));
            }
        }
        private int _alertsBadge;

        public string AlertsBadgeText => AlertsBadge == 0 ? string.Empty : AlertsBadge.ToString();

        /// <summary>
        /// Read from the current community on each access; nothing raises a change notification for
        /// it.
        /// </summary>
        public string CommunityName => ((App)Application.Current).AccountService.CurrentCommunity.Name;

        readonly SerialQueue queueBadgeUpdate = new SerialQueue();
        AccountService AccountService { get; set; } = ((App)Application.Current).AccountService;

        private bool _hasAppeared;
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The flag is set only after the notices and the what's-new check have completed.
            if (!_hasAppeared)
            {
                await AccountService.DisplayNotices(AccountService.CurrentCommunity.Code, false);

                //Check if we should show the updates page
                if (Configuration.ViewedWhatsNewVersion != AppInfo.VersionString)
                {
                    // The current version is saved before the modal is pushed, so the page appears
                    // once per version string.
                    Configuration.ViewedWhatsNewVersion = AppInfo.VersionString;
                    Configuration.SaveChanges();

                    await Navigation.PushModalAsync(new WhatsNewPage());
                }

                _hasAppeared = true;
            }
        }

        protected override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();

            if (CurrentPage is SmartNavigationPage navPage &&
                navPage.RootPage is SmartContentPage contentPage)
            {
                // A stack count of 1 means the tab is at its root; the first-appearing hook runs
                // once per root page, while OnTabSelected runs on every switch to that tab.
                if (navPage.Navigation.NavigationStack.Count == 1 && !contentPage.TabChangedFirstAppearingDone)
                {
                    contentPage.TabChangedFirstAppearingDone = true;
                    contentPage.OnTabChangedFirstAppearing();
                }

                contentPage.OnTabSelected();
            }
        }
    }
}
