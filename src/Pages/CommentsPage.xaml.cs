/*
 * Shows one post or photo with its comment thread and lets the user page through, add, edit, like,
 * delete and report comments. The constructor picks the target from a post, a post id or a photo
 * id, and restores any unsent draft from the local Akavache cache under a key tied to that target;
 * every text change writes the draft back. OnAppearing loads the post or photo when only an id was
 * given, alongside the first page of comments. Comment fetches go through FetchFlowListItems,
 * which moves two tick cursors: firstItemTicks pages backward to older comments, and lastItemTicks
 * pages forward to newer ones after sending. Refresh and "show previous" cancel the shared token
 * source before fetching again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Akavache;
using Acr.UserDialogs;
using DLToolkit.Forms.Controls;
using OrbiterApp.Backend;
using OrbiterApp.Controls;
using OrbiterApp.Helpers;
using OrbiterApp.Fragments;
using OrbiterApp.Models;
using Plugin.Badge.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrbiterApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommentsPage : SmartContentPage
    {
        // Public properties

        public Post Post { get; set; }
        public Photo Photo { get; set; }

        public int? PostId { get; set; }
        public int? PhotoId { get; set; }

        public bool ShowKeyboard { get; set; }
        public PostDisplayModes PostDisplayMode { get; set; } = PostDisplayModes.Minimal;
        List<Photo> PhotosContext { get; set; }
        public bool IsPost => !IsPhoto;

        /// <summary>
        /// A photo is shown when a positive photo id was passed or a photo object has been loaded;
        /// every other page is treated as a post, so IsPost is simply the negation of this.
        /// </summary>
        public bool IsPhoto => (PhotoId ?? 0) > 0 || Photo != null;

        /// <summary>
        /// For a post this reads Post.IsAuthor, so it expects Post to be loaded; for a photo it
        /// reads the loaded Photo's ownership.
        /// </summary>
        public bool IsOwner => IsPost ? Post.IsAuthor : IsPhoto && Photo.IsOwner;
        public bool HasPost => (Post != null);

        /// <summary>
        /// Set by FetchFlowListItems after a first load or an older page; true only when a full
        /// page came back and the total exceeds one page.
        /// </summary>
        public bool HasShowPrevious { get; set; }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                // Raised by hand because the page is its own binding context.
                OnPropertyChanged("IsLoading");
            }
        }

        public SmartFlowObservableCollection<Comment> Items { get; set; } = new SmartFlowObservableCollection<Comment>();

        // Backed properties

        AccountService AccountService => (App.Current as App).AccountService;

        bool _isLoading = true;

        // Private members

        const int PAGE_SIZE = 24;
        /// <summary>
        /// Tick cursors of the oldest and newest loaded comment; 0 means nothing has been loaded
        /// yet, which FetchFlowListItems treats as a first load.
        /// </summary>
        long firstItemTicks;
        long lastItemTicks;
        /// <summary>
        /// Replaced on every fetch; refresh and show-previous cancel it to abandon the request in
        /// flight.
        /// </summary>
        CancellationTokenSource cts;
        string cacheKey;
        IBlobCache cache = BlobCache.LocalMachine;

        // .ctor

        public CommentsPage
            (
                Post post = null,
                int? postId = null,
                int? photoId = null,
                bool showKeyboard = false,
                PostDisplayModes postDisplayMode = PostDisplayModes.Minimal,
                List<Photo> photosContext = null
            )
        {
            Post = post;
            // Without an explicit id the post's own id is used, so a page opened with just a Post
            // still knows which thread to fetch.
            PostId = postId ?? post?.Id;

            PhotoId = photoId;

            ShowKeyboard = showKeyboard;
            PostDisplayMode = postDisplayMode;

            PhotosContext = photosContext;

            // Separate prefixes keep a post and a photo with the same numeric id from sharing a
            // draft: post 7 gives CommentEntry-p7, photo 7 gives CommentEntry-ph7.
            cacheKey = PhotoId == null ? $"CommentEntry-p{PostId}" : $"CommentEntry-ph{PhotoId}";

            BindingContext = this;

            InitializeComponent();

            // Blocks until the cached draft is read; a missing key throws KeyNotFoundException,
            // which just leaves the entry empty.
            try { CommentEntry.Text = cache.GetObject<string>(cacheKey).Wait(); }
            catch (KeyNotFoundException) { }
        }

        // Events

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            Func<Task> FetchPost = null;

            // This local source, not the field, is what the post and photo requests use, so
            // cancelling the field from refresh does not stop them.
            var cts = new CancellationTokenSource();

            Func<Task> FetchFlowListItemsAsync = async () =>
            {
                // Both cursors are 0 on first appearance, so the first page is requested with
                // reverse set and a skip of 0; on later appearances lastItemTicks is set and only
                // comments newer than the last shown one are appended.
                var newItems = await FetchFlowListItems(lastItemTicks == 0);

                if (newItems != null && newItems.Any())
                {
                    Items.AddRange(newItems);
                }
            };

            if (Post == null && (PhotoId ?? 0) > 0)
            {
                FetchPost = async () =>
                {
                    var response = await Data.Retrieve<PhotosView>(api => api.GetPhoto((int)PhotoId, cts.Token));

                    Photo = response.Items?.FirstOrDefault();

                    // The photo is wrapped as a Post so the same post header view can display it.
                    Post = Photo.ToPost();

                    OnPropertyChanged("Post");
                    OnPropertyChanged("HasPost");

                    // The toolbar check keeps a second Add Caption button from being added;
                    // committing a caption copies it into the header and removes the button.
                    if (Photo != null && Photo.IsOwner && string.IsNullOrEmpty(Photo.Caption) && !ToolbarItems.Any())
                    {
                        ToolbarItems.Add(new ToolbarItem
                        {
                            Text = "Add Caption",
                            Command = new Command(async () =>
                            {
                                await Photo.UIEditCaptionCommitAsync(this, () =>
                                {
                                    Post.Text = Photo.Caption;
                                    ToolbarItems.Clear();
                                });
                            })
                        });
                    }
                };
            }
            else if (Post == null && (PostId ?? 0) > 0)
            {
                FetchPost = async () =>
                {
                    var response = await Data.Retrieve<PostsView>(api => api.GetPost((int)PostId, cts.Token));

                    Post = response.Items?.FirstOrDefault();

                    OnPropertyChanged("Post");
                    OnPropertyChanged("HasPost");
                };
            }

            try
            {
                if (FetchPost != null)
                {
                    // The post and the first comment page load in parallel; a failure in either
                    // shows the list's error panel.
                    await Task.WhenAll
                    (
                        FetchPost.Invoke(),
                        FetchFlowListItemsAsync()
                    );
                }
                else await FetchFlowListItemsAsync();
            }
            catch (Exception ex) { await FlowList.ShowErrorPanelAsync(ex, true); }

            if (ShowKeyboard)
            {
                await Device.InvokeOnMainThreadAsync(CommentEntry.FocusEntry);
            }
        }

        // Events - UI

        async void OnFlowListRefreshing(object sender, EventArgs e)
        {
            // Cancels the request in flight before the reload starts.
            cts.Cancel();

            // Reset pagination

            var (shownFirstTicks, shownLastTicks) = (firstItemTicks, lastItemTicks);
            firstItemTicks = lastItemTicks = 0;

            // With both cursors zeroed this is treated as a first load, so the total record count
            // and HasShowPrevious are recalculated.
            var newItems = await FetchFlowListItems(true);

            // Repopulate with whatever the server has now, even nothing

            if (newItems != null)
            {
                Items.Repopulate(newItems);
            }
            else
            {
                // On a failed reload the existing comments stay with their cursors, so a network
                // error doesn't blank the list and the next send fetches only newer comments.
                (firstItemTicks, lastItemTicks) = (shownFirstTicks, shownLastTicks);
            }
        }

        async void OnShowPreviousClicked(object sender, EventArgs e)
        {
            cts.Cancel();

            // A reverse fetch skips from firstItemTicks, the oldest shown comment.
            var olderItems = await FetchFlowListItems(true);

            if ((olderItems?.Count ?? 0) > 0)
            {
                Items.InsertRange(0, olderItems);

                // After inserting, the former first comment sits at index olderItems.Count, e.g.
                // 24 inserted comments put it at index 24, so the list scrolls back to where the
                // reader was.
                if (Device.RuntimePlatform == Device.Android) // https://github.com/xamarin/Xamarin.Forms/issues/9025
                    FlowList.FlowScrollTo(Items[olderItems.Count], ScrollToPosition.Center, animated: false);
            }
        }

        void OnPostDotsMenuTapped(object sender, EventArgs e)
        {
            if (IsPhoto)
            {
                var actions = new ActionSheetConfig
                {
                    Title = Post.Heading.ToUpper()
                };

                if (IsOwner)
                {
                    actions.Add("Edit Caption", async () => await Photo.UIEditCaptionCommitAsync(this, () => Post.Text = Photo.Caption), "ic_as_edit");

                    // Offered only for a public photo that is not already the profile photo; on
                    // success the header icon is updated.
                    if (!Photo.IsProfilePhoto && Photo.IsPublic)
                    {
                        actions.Add("Set as Profile Photo", async () => await Photo.UISetAsProfile(this, () => Post.Member.IconUrl = Photo.IconUrl), "ic_as_photo_select");
                    }

                    if (Photo.IsPublic)
                    {
                        actions.Add("Make Private", async () => await Photo.UISetAsPrivate(this), "ic_as_lock");
                    }

                    if (Photo.EligibleForReview)
                    {
                        actions.Add("Request Review", async () => await Photo.UIRequestReview(this));
                    }

                    actions.Add("Delete", async () => await Photo.UIDeleteCommitAsync(this, true), "ic_as_delete");
                }
                else
                {
                    actions.Add("Report", async () => await AccountService.SubmitTicketAsync(Photo), "ic_as_feedback");
                }

                UserDialogs.Instance.ActionSheet(actions.SetCancel());

            } else if (IsPost)
            {
                var actions = new ActionSheetConfig
                {
                    Title = Post.Heading.ToUpper()
                };

                if (Post.IsAuthor)
                {
                    // After a successful delete the page pops off the navigation stack.
                    actions.Add("Delete", async () => await Post.UIDeleteCommitAsync(this, () => Navigation.PopAsync()), "ic_as_delete");
                }
                else
                {
                    actions.Add("Report", async () => await AccountService.SubmitTicketAsync(Post), "ic_as_feedback");
                }

                UserDialogs.Instance.ActionSheet(actions.SetCancel());
            }
        }

        async void OnPostLikesTapped(object sender, EventArgs e)
        {
            await ((sender as PostView).BindingContext as Post).UINavigateToLikesAsync(this);
        }

        async void OnPostLikeTapped(object sender, EventArgs e)
        {
            await ((sender as PostView).BindingContext as Post).UIPostLikeCommitAsync(this);
        }

        async void OnPostCommentTapped(object sender, EventArgs e)
        {
            await Device.InvokeOnMainThreadAsync(CommentEntry.FocusEntry);
        }

        async void OnPostQuotaExceededTap(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new PremiumPlansPage());
        }

        void OnCommentTap(object sender, EventArgs e)
        {
            CommentEntry.UnfocusEntry();

            var comment = (sender as BindableObject).BindingContext as Comment;
            
            var actions = new ActionSheetConfig
            {
                Title = comment.Heading.ToUpper()
            };

            actions.Add("Copy", async () => await Clipboard.SetTextAsync(StringExtensions.FromHtmlToText(comment.Text)), "ic_as_copy");

            if (comment.IsAuthor)
            {
                actions.Add("Edit", async () => await comment.UIEditCommitAsync(this, null), "ic_as_edit");
            }

            // Deleting is allowed to the comment's author and to the owner of the post or photo it
            // is on.
            if (comment.IsAuthor || (Post?.IsAuthor ?? false) || (Photo?.IsOwner ?? false))
            {
                actions.Add("Delete", async () => {

                    if (await DisplayAlert("Confirmation", "Proceed with the comment removal?", "Delete", "Cancel"))
                    {
                        try
                        {
                            // The comment leaves the list only after the server call succeeds; on
                            // failure it stays and the error is shown.
                            await Data.Update<string>(api => api.CommentDelete(comment.Id));

                            Items.Remove(comment);
                        }
                        catch (Exception ex) { await DisplayAlert("Oops...", ex.Message, "Dismiss"); }
                    }

                }, "ic_as_delete");
            }

            if (!comment.IsAuthor)
            {
                // Reports carry the post id and photo guid along with the comment.
                actions.Add("Report", async () => await AccountService.SubmitTicketAsync(comment, PostId, Photo?.Guid), "ic_as_feedback");
            }

            UserDialogs.Instance.ActionSheet(actions.SetCancel());
        }

        async void OnLikeCommentTappedAsync(object sender, EventArgs e)
        {
            var comment = (sender as Button).BindingContext as Comment;

            // The like is toggled optimistically and the request follows the new state: an unliked
            // comment becomes liked and sends CommentLike; if that fails, the second toggle puts
            // it back to unliked.
            comment.LikeToggle();

            try
            {
                // Send request
                await Data.Update<string>(api => comment.IsLiked ? api.CommentLike(comment.Id) : api.CommentUnlike(comment.Id));
            }
            catch (Exception ex)
            {
                await DisplayAlert("Oops...", ex.Message, "Dismiss");

                comment.LikeToggle();
            }
        }

        async void OnLikesTappedAsync(object sender, EventArgs e)
        {
            var comment = (sender as Label).BindingContext as Comment;

            await Navigation.PushAsync(new ListOfMembersPage(ListOfMembersIntents.LikingComment, comment.Id) { Title = "Likes" });
        }

        void UnfocusEntry(object sender, EventArgs e)
        {
            CommentEntry.UnfocusEntry();
        }

        async void OnPostMemberTapped(object sender, EventArgs e)
        {
            await Post.Member.UINavigateToProfileAsync(this);
        }

        async void OnPostPhotoTapped(object sender, EventArgs e)
        {
            // The quota check runs before the viewer opens, so an exhausted quota shows the
            // paywall instead.
            if (Post.PhotoQuotaExceeded)
            {
                await AccountService.PaywallRestriction(this, "Sorry, your daily full-size photos limit has been reached");
                return;
            }

            await Post.UIShowPhotoInViewer(this, false, PhotosContext);
        }

        async void OnPostPhotoRatingTapped(object sender, EventArgs e)
        {
            if (Photo.EligibleForReview) await Photo?.UIRequestReview(this);
        }

        async void OnPostHashtagTap(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new NewsfeedPage((e as LinkTappedEventArgs).Hashtag));
        }

        async void OnMemberTapped(object sender, EventArgs e)
        {
            await ((sender as BindableObject).BindingContext as Comment).Member.UINavigateToProfileAsync(this);
        }

        async void OnCommentEntryFocused(object sender, EventArgs e)
        {
            if (Items.Any())
            {
                // Scrolls to the last comment 200 ms after focus, and only when there are
                // comments.
                await Task.Delay(200);

                FlowList.ScrollToLast(animated: true);
            }
        }

        void OnCommentEntryTextChanged(object sender, EventArgs e)
        {
            var eventArgs = e as TextChangedEventArgs;

            // Every text change saves the draft for a day, so leaving the page keeps unsent text;
            // clearing the entry after a send overwrites it.
            cache.InsertObject(cacheKey, eventArgs.NewTextValue, DateTime.UtcNow.AddDays(1));
        }

        async void OnCommentSendAsync(object sender, EventArgs e)
        {
            try
            {
                // A photo id takes precedence over a post id, matching the target chosen in the
                // constructor.
                if ((PhotoId ?? 0) > 0)
                {
                    await Data.Update<string>(api => api.AddCommentOnPhoto((int)PhotoId, new Comment { Text = CommentEntry.Text }));

                } else if ((PostId ?? 0) > 0)
                {
                    await Data.Update<string>(api => api.AddCommentOnPost((int)PostId, new Comment { Text = CommentEntry.Text }));

                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Oops...", ex.Message, "Dismiss");

                // On failure the entry is reset but its text kept, so the user can send again.
                CommentEntry.CurrentState = EditorSubmitView.States.Ready;

                return;
            }

            CommentEntry.Text = null;

            await Task.Delay(100);

            // A forward fetch from lastItemTicks returns only comments newer than the last shown
            // one, which includes the one just sent.
            var newItems = await FetchFlowListItems(false);

            if (newItems?.Count > 0)
            {
                Items.AddRange(newItems);
            }

            // Wait a little longer in order to not conflict with the clearing of the text

            await Task.Delay(100);

            FlowList.ScrollToLast(animated: true);

            CommentEntry.CurrentState = EditorSubmitView.States.Ready;
        }

        // Private

        async Task<List<Comment>> FetchFlowListItems(bool reverse = false)
        {
            IsLoading = true;

            CommentsView response = null;

            try
            {
                // A token source is passed in to cancel current http task when a new one is fired

                cts = new CancellationTokenSource();

                // Backward fetches start from the oldest shown comment and forward ones from the
                // newest.
                var skip = reverse ? firstItemTicks : lastItemTicks;

                // With neither id positive no request is made, response stays null and the method
                // returns null.
                if ((PhotoId ?? 0) > 0)
                {
                    response = await Data.Retrieve<CommentsView>(api => api.GetCommentsOnPhoto((int)PhotoId, skip, PAGE_SIZE, reverse, cts.Token));
                } else if ((PostId ?? 0) > 0)
                {
                    response = await Data.Retrieve<CommentsView>(api => api.GetCommentsOnPost((int)PostId, skip, PAGE_SIZE, reverse, cts.Token));
                }

                await FlowList.HideErrorPanelAsync();
            }
            catch (Exception ex)
            {
                await FlowList.ShowErrorPanelAsync(ex, true);

                // When the data layer falls back to a cached payload, the error panel is still
                // shown but the cached comments are used.
                if (ex is CacheFallbackException fallback)
                {
                    response = fallback.CachePayload as CommentsView;
                }
            }

            FlowList.HideSpinners();

            IsLoading = false;

            // Null tells callers the fetch failed, as opposed to an empty list, which is a
            // successful fetch with nothing new.
            if (response == null) return null;

            // Set the total records

            if (lastItemTicks == 0)
            {
                // The total is only taken on a first load, including after a refresh has reset the
                // cursors.
                FlowList.FlowTotalRecords = response.ItemCount ?? 0;
            }

            if (reverse || lastItemTicks == 0)
            {
                // With 30 comments in total a first page of 24 shows the button, while with
                // exactly 24 it stays hidden.
                HasShowPrevious = (response.Items.Count == PAGE_SIZE && FlowList.FlowTotalRecords > PAGE_SIZE);

                OnPropertyChanged("HasShowPrevious");
            }

            // Adjust pointers

            // The backward cursor moves only with an older page or the first one, so a forward
            // fetch after sending leaves "Show older comments" paging from the oldest shown.
            if (reverse || firstItemTicks == 0)
                firstItemTicks = response.FirstItemTicks ?? firstItemTicks;
            // Math.Max keeps the forward cursor from moving back when an older page arrives.
            lastItemTicks = Math.Max(response.LastItemTicks ?? lastItemTicks, lastItemTicks);

            await FlowList.ShowHeaderAsync(PanelType.InfoPanel, true);

            return response.Items;
        }
    }
}
