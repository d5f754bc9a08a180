#region Using Statements

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Akavache;
using Humanizer;
using OrbiterApp.Backend;
using OrbiterApp.Controls;
using OrbiterApp.Fragments;
using OrbiterApp.Helpers;
using OrbiterApp.Models;
using Refit;
using Stormlion.PhotoBrowser;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#endregion

namespace OrbiterApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConversationPage : SmartContentPage
    {
        #region Properties

        public Message Message { get; set; }
        public SmartFlowObservableCollection<ConversationItem> Items { get; set; } = new SmartFlowObservableCollection<ConversationItem>();

        public bool ShowKeyboard { get; set; }

        public new bool IsLoading
        {
            get { return _IsLoading; }
            set
            {
                _IsLoading = value;
                OnPropertyChanged();
            }
        }
        private bool _IsLoading = true;

        const int PAGE_SIZE = 14;

        public bool HasShowPrevious
        {
            get { return _hasShowPrevious; }
            set
            {
                _hasShowPrevious = value;
                OnPropertyChanged();
            }
        }
        private bool _hasShowPrevious;

        public bool HasShowPreviousSpinner
        {
            get { return _hasShowPreviousSpinner; }
            set
            {
                _hasShowPreviousSpinner = value;
                OnPropertyChanged();
            }
        }
        private bool _hasShowPreviousSpinner;

        long firstItemTicks = 0;
        long lastItemTicks = 0;

        int totalRecords = 0;


        public bool IsTimeAgoVisible
        {
            get { return _IsTimeAgoVisible; }
            set
            {
                _IsTimeAgoVisible = value;
                OnPropertyChanged();
                Configuration.ShowTimeAgoInConversations = value;
                Configuration.SaveChanges();
                FlowList.ForceReload(false);
            }
        }
        private bool _IsTimeAgoVisible = Configuration.ShowTimeAgoInConversations;

        bool readyForUpdates = false;

        CancellationTokenSource cts;

        private App App => Application.Current as App;

        Akavache.IBlobCache cache = BlobCache.LocalMachine;
        #endregion

        public ConversationPage(Message message, bool showKeyboard = false)
        {
            Message = message;
            ShowKeyboard = showKeyboard;
            BindingContext = this;
            InitializeComponent();
            Init();
        }

        public ConversationPage(Member member, bool showKeyboard = false)
        {
            Message = new Message { Member = member };
            ShowKeyboard = showKeyboard;
            BindingContext = this;
            InitializeComponent();
            Init();
        }

        void Init()
        {
            Title = Message.Member.UserName;

            // Reload reply entry from cache
            try
            {
                ReplyEntry.Text = cache.GetObject<string>($"ReplyEntry-{Message.Id}-{Message.Member?.Id}").Wait();
            }
            catch (KeyNotFoundException) //Don't throw an exception if it's not in the cache
            {

            }

            // After sending a message, signalr will have to send an event.
            MessagingCenter.Subscribe<string, int?>(this, "UpdateConvo", async (sender, messageId) =>
            {
                if (this.readyForUpdates && (messageId == Message.Id || messageId == null))
                {
                    await FetchNewMessages(); // checks if loading below
                }
            });
        }

        protected override void CleanUpCode()
        {
            // After sending a message, signalr will have to send an event.
            MessagingCenter.Unsubscribe<string, int?>(this, "UpdateConvo");
            base.CleanUpCode();
        }
        bool hasAppeared = false;

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            this.App.ActiveMessageId = this.Message?.Id ?? 0;

            if (hasAppeared)
                return;

            hasAppeared = true;
            bool isIos = Device.RuntimePlatform == Device.iOS;
            IsLoading = true;
            // Load very first page of messages
            var items = await FetchFlowListItems(lastItemTicks == 0);
            if (items != null && items.Any())
            {
                Items.AddRange(items);
            }

            if (ShowKeyboard) //scroll is done if no keyboard needed
            {
                await Device.InvokeOnMainThreadAsync(ReplyEntry.FocusEntry);
            }
            else if (Items.Any())
            {
                FlowList.ScrollToLast(isIos);
            }

            // Delays in the middle of bulky loading so that ScrollToLast works
            if (Items.Any())
            {
                await Task.Delay(isIos ? 150 + (Items.Count * 20) : 100);   // iOS SO SLOW!!!
            }
            IsLoading = false;
            await Task.Delay(50);   // iOS SO DAMN SLOW!!!!!!
            FlowList.Opacity = 1;

            this.readyForUpdates = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            this.App.ActiveMessageId = 0;
        }

        public override void OnPoppedFromNavigation(object sender, EventArgs e)
        {
            base.OnPoppedFromNavigation(sender, e);
            MessagingCenter.Send<object, int>(this, "MarkMessageAsRead", Message.Id);
        }

        async void OnShowPreviousClicked(object sender, EventArgs e)
        {
            cts.Cancel();
            HasShowPrevious = false;
            HasShowPreviousSpinner = true;
            var items = await FetchFlowListItems(true);
            HasShowPreviousSpinner = false;

            // Scroll after inserting previous messages
            if (items != null && items.Count > 0)
            {
                Items.InsertRange(0, items);

                if (Device.RuntimePlatform == Device.Android)
                {
                    FlowList.FlowScrollTo(Items[items.Count], ScrollToPosition.Center, false);
                }
            }
        }
        void OnReplyTap(object sender, EventArgs e)
        {
            ReplyEntry.UnfocusEntry();

            var reply = (sender as BindableObject).BindingContext as ConversationItem;

            var actionConfig = new ActionSheetConfig();
            actionConfig.Title = ("Sent on " + reply.DateCreated.ToLocalTime().ToShortDateString() +
                                  " at " + reply.DateCreated.ToLocalTime().ToShortTimeString()).ToUpper();
            actionConfig.Add("Copy", async () =>
            {
                await Clipboard.SetTextAsync(reply.Text.FromHtmlToText());
            }, "ic_as_copy");

            if (IsTimeAgoVisible)
            {
                actionConfig.Add("Hide Timestamps", () =>
                {
                    IsTimeAgoVisible = false;
                }, "ic_as_clock");
            }
            else
            {
                actionConfig.Add("Show Timestamps", () =>
                {
                    IsTimeAgoVisible = true;
                }, "ic_as_clock");
            }

            UserDialogs.Instance.ActionSheet(actionConfig.SetCancel());
        }

        async void OnReplyHashtagTap(object sender, EventArgs e)
        {
            await this.Navigation.PushAsync(new NewsfeedPage((e as LinkTappedEventArgs).Hashtag));
        }

        void UnfocusEntry(object sender, EventArgs e)
        {
            ReplyEntry.UnfocusEntry();
        }

        async void OnMemberTapped(object sender, EventArgs e)
        {
            await Message.Member.UINavigateToProfileAsync(this);
        }

        void OnPhotoTapped(object sender, EventArgs e)
        {
            var conversationItem = (sender as BindableObject).BindingContext as ConversationItem;
            var photos = Items.Where(i => i.IsPhoto == true).ToList();
            var photoBrowserPhotos = new List<Stormlion.PhotoBrowser.Photo>();
            photoBrowserPhotos.AddRange(photos.Select(s => new Stormlion.PhotoBrowser.Photo
            {
                URL = s.PhotoFullSizeUrl
            }));
            var photoBrowser = new PhotoBrowser
            {
                Photos = photoBrowserPhotos,
                StartIndex = photos.IndexOf(conversationItem),
            };
            photoBrowser.Show();
        }


        async void OnReplyEntryFocused(object sender, EventArgs e)
        {
            await Task.Delay(300);
            FlowList.ScrollToLast(true);
        }

        void OnReplyEntryTextChanged(object sender, EventArgs e)
        {
            var textChangedEvent = e as TextChangedEventArgs;
            cache.InsertObject($"ReplyEntry-{Message.Id}-{Message.Member?.Id}", textChangedEvent.NewTextValue,
                DateTime.UtcNow.AddDays(1)); // expire in 1 day
        }

        async void OnReplySendTap(object sender, EventArgs e)
        {
            await SendReply(ReplyEntry.Text);
        }

        async void OnSendPhotoTap(object sender, EventArgs e)
        {
            if (Message.Id == 0)
            {
                await DisplayAlert("Photos can't be sent first", "Please write a message, then you can send a photo.",
                    "Dismiss");
                return;
            }
            var actionConfig = new ActionSheetConfig();
            actionConfig.Title = ($"Send a Photo to {Message.Member.UserName}").ToUpper();
            actionConfig.Add("Take a Photo", async () =>
            {
                await UploadPhoto(true);
            }, "ic_as_camera");
            actionConfig.Add("Pick from Album", async () =>
            {
                await UploadPhoto();
            }, "ic_as_folder");

            UserDialogs.Instance.ActionSheet(actionConfig.SetCancel());
        }

        async void OnLikeTap(object sender, EventArgs e)
        {
            await SendReply("👍");
        }

        async Task SendReply(string text)
        {
            try
            {
                if (Message.Id > 0)
                {
                    await Data.Update(api =>
                        api.AddItemOnMessage(Message.Id, new ConversationItem { Text = text }));
                }
                else
                {
                    Message.Id = await Data.Update(api => api.AddItemOnNewMessage(Message.Member.Id, new ConversationItem
                    {
                        Text = text
                    }));
                }

                MessagingCenter.Send<string, int?>("signalr", "UpdateConvo", Message.Id);
                ReplyEntry.Text = null;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Oops...", ex.Message, "Dismiss");
            }
            ReplyEntry.CurrentState = EditorSubmitView.States.Ready;
        }

        async Task UploadPhoto(bool fromCamera = false)
        {
            try
            {
                using (var file = fromCamera ? await Media.TakePhoto() : await Media.PickPhoto())
                {
                    if (file != null)
                    {
                        ReplyEntry.CurrentState = EditorSubmitView.States.Sending;
                        var stream = new StreamPart(file.GetStreamWithImageRotatedForExternalStorage(), "photo.jpg", "image/jpeg");

                        await Data.Update(api =>
                            api.PhotoUploadToMessage(Message.Id, stream));
                        MessagingCenter.Send<string, int?>("signalr", "UpdateConvo", Message.Id);
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Oops...", ex.Message, "Dismiss");
            }
            ReplyEntry.CurrentState = EditorSubmitView.States.Ready;
        }

        bool _isFetchingNewMessages;
        async Task FetchNewMessages()
        {
            if (_isFetchingNewMessages)
                return;

            _isFetchingNewMessages = true;
            var items = await FetchFlowListItems();
            if (items?.Count > 0)
            {
                Items.AddRange(items);
            }

            if (Device.RuntimePlatform == Device.iOS)
                await Task.Delay(400);

            FlowList.ScrollToLast(true);
            _isFetchingNewMessages = false;
        }


        async Task<List<ConversationItem>> FetchFlowListItems(bool reverse = false)
        {
            ConversationView response = null;

            try
            {
                cts = new CancellationTokenSource();
                var skip = reverse ? firstItemTicks : lastItemTicks;
                if (Message.Id > 0)
                {
                    response = await Data.Retrieve(api => api.GetConversation(Message.Id, skip, PAGE_SIZE, reverse, cts.Token));
                }
                else
                {
                    response =
                        await Data.Retrieve(api => api.GetLastConversationWith(Message.Member.Id, skip, PAGE_SIZE, reverse, cts.Token));
                    if (response?.MessageId > 0 && Message.Id == 0)
                    {
                        Message.Id = (int)response?.MessageId;
                    }
                }

                await FlowList.HideErrorPanelAsync();
            }
            catch (Exception ex)
            {
                await FlowList.ShowErrorPanelAsync(ex);

                if (ex is CacheFallbackException cacheFallbackException)
                {
                    response = cacheFallbackException.CachePayload as ConversationView;
                }
            }
            FlowList.HideSpinners();

            if (lastItemTicks == 0)
                totalRecords = response?.ItemCount ?? 0;

            if (response?.Items == null)
                return null;

            if (reverse || lastItemTicks == 0)
            {
                HasShowPrevious = response.Items.Count == PAGE_SIZE && totalRecords > PAGE_SIZE;
            }

            if (response.Items.Any())
            {
                firstItemTicks = Math.Min(response.Items[0].DateCreated.Ticks,
                        firstItemTicks > 0 ? firstItemTicks : long.MaxValue);
                lastItemTicks = Math.Max(response.LastItemTicks ?? lastItemTicks, lastItemTicks);
            }

            await FlowList.ShowHeaderAsync(PanelType.InfoPanel);

            if (response.Items.Count == 0 && lastItemTicks == 0 && Items.Count == 0)
            {
                await Device.InvokeOnMainThreadAsync(this.ReplyEntry.FocusEntry);
            }

            return response.Items;
        }
    }
}
