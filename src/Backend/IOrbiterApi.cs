/*
 * Declares the server's HTTP API as a Refit interface. Refit generates the implementation: it
 * fills each {name} placeholder in a route from the method parameter of the same name, serializes
 * any [Body] argument, and converts the response body into the declared return type. Reads of
 * lists and details are GETs, most paged with skip and take and cancellable through a
 * CancellationToken. Actions that change data are POSTs plus one DELETE, and nearly all of them
 * take no token. Every request carries the Authorization header declared on the interface.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using OrbiterApp.Models;
using Refit;
using FFImageLoading.Svg.Forms;
using Plugin.InAppBilling;
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace OrbiterApp.Backend
{
    /// <summary>
    /// Because it is declared on the interface, this header is added to every method's request.
    /// Only the scheme is given. The credential after it is supplied where the Refit client is
    /// built, for example through its authorization header value getter or an HTTP handler; the
    /// interface itself carries none.
    /// </summary>
    [Headers("Authorization: Basic")]
    public interface IOrbiterApi
    {
      
        /// <summary>
        /// Cache is not a Refit attribute. Here it appears only on GET methods, though not on all
        /// of them. Its first argument ranges from 0 to 3600 and its second is true everywhere.
        /// GetMyTypeFilter and GetMyTypeFilterEnabled carry none.
        /// </summary>
        [Get("/Member/Account?withPhotos={withPhotos}")]
        [Cache(0, true)]
        Task<MemberAccount> GetMemberAccount(bool withPhotos, 
            CancellationToken ct);

        /// <summary>
        /// Paging is by offset: skip is how many items to pass over and take is the page size, so
        /// the third page of 20 items is skip 40, take 20. Passing the token lets Refit abort the
        /// HTTP call when the caller cancels.
        /// </summary>
        [Get("/List/Newsfeed/Global?skip={skip}&take={take}")]
        [Cache(5, true)]
        Task<PostsView> GetNewsfeedGlobal(long skip, int take, CancellationToken ct);

        [Get("/List/Newsfeed/Local?skip={skip}&take={take}")]
        [Cache(30, true)]
        Task<PostsView> GetNewsfeedLocal(long skip,
            int take, 
            CancellationToken ct);

        [Get("/List/Newsfeed/Network?skip={skip}&take={take}")]
        [Cache(30, true)]
        Task<PostsView> GetNewsfeedNetwork(long skip,
            int take,
            CancellationToken ct);
      

        /// <summary>
        /// Refit URL-escapes the query value, so spaces or an ampersand in the search text stay
        /// inside this parameter instead of splitting the query string.
        /// </summary>
        [Get("/List/Newsfeed/Search?query={query}&skip={skip}&take={take}")]
        [Cache(60, true)]
        Task<PostsView> GetNewsfeedSearch(string query, 
            long skip, 
            int take,
            CancellationToken ct);

        /// <summary>
        /// The response JSON object is read as a map from each key to a list of strings.
        /// </summary>
        [Get("/List/SearchedTerms")]
        [Cache(3600, true)]
        Task<Dictionary<string, List<string>>> GetSearchedTerms(CancellationToken ct);

        [Get("/List/LatestPhotos?skip={skip}&take={take}")]
        [Cache(300, true)]
        Task<PhotosView> GetPhotos(long skip, int take, CancellationToken ct);

        [Get("/List/LatestPhotos/followings?skip={skip}&take={take}")]
        [Cache(300, true)]
        Task<PhotosView> GetPhotosFollowings(long skip, int take, CancellationToken ct);

        [Get("/List/LatestPhotos/private?skip={skip}&take={take}")]
        [Cache(300, true)]
        Task<PhotosView> GetPhotosPrivate(long skip, int take, CancellationToken ct);

        [Get("/List/LikedPhotos?skip={skip}&take={take}")]
        [Cache(300, true)]
        Task<PhotosView> GetPhotosLiked(long skip, int take, CancellationToken ct);

        [Get("/List/Online?skip={skip}&take={take}")]
        [Cache(60, true)]
        Task<MembersView> GetMembersOnline(long skip, int take, CancellationToken ct);

        /// <summary>
        /// Latitude and longitude are nullable, so the call can be made without coordinates.
        /// </summary>
        [Get("/List/Nearby/Recent?skip={skip}&take={take}&lat={lat}&lng={lng}")]
        [Cache(60, true)]
        Task<MembersView> GetMembersNearby(long skip, int take, double? lat, double? lng, CancellationToken ct);

        /// <summary>
        /// sortByDistance=true is fixed text in the route, not a parameter, so callers cannot turn
        /// it off; GetFollowers below does the same.
        /// </summary>
        [Get("/List/Following?skip={skip}&take={take}&sortByDistance=true")]
        [Cache(30, true)]
        Task<MembersView> GetMembersNetwork(long skip, int take, CancellationToken ct);

        [Get("/List/Visitors?skip={skip}&take={take}")]
        [Cache(60, true)]
        Task<MembersView> GetVisitors(long skip, int take, CancellationToken ct);

        [Get("/List/Followers?skip={skip}&take={take}&sortByDistance=true")]
        [Cache(300, true)]
        Task<MembersView> GetFollowers(long skip, int take, CancellationToken ct);

        [Get("/List/TodaysBirthdays?skip={skip}&take={take}")]
        [Cache(300, true)]
        Task<MembersView> GetTodaysBirthdays(long skip, int take, CancellationToken ct);

        [Get("/List/NewMembers?skip={skip}&take={take}")]
        [Cache(300, true)]
        Task<MembersView> GetNewMembers(long skip, int take, CancellationToken ct);

        [Get("/Member/SearchData")]
        [Cache(3600, true)]
        Task<MemberProfileSearch> GetMemberSearchData(CancellationToken ct);

        /// <summary>
        /// This POST reads a list. The SearchCard filter travels as the serialized request body
        /// rather than in the query string. It has no Cache attribute but, unlike most POSTs here,
        /// accepts a CancellationToken.
        /// </summary>
        [Post("/List/MemberSearch?skip={skip}&take={take}")]
        Task<MembersView> GetMembersFromSearch(long skip, int take, [Body] SearchCard searchCard, CancellationToken ct);

        [Get("/Member/MyTypeFilter")]
        Task<SearchCard> GetMyTypeFilter(CancellationToken ct);

        /// <summary>
        /// Uses the same route as GetMyTypeFilter, with the POST sending the same SearchCard type
        /// that the GET returns.
        /// </summary>
        [Post("/Member/MyTypeFilter")]
        Task<string> SetMyTypeFilter([Body] SearchCard searchCard);

        [Get("/Member/MyTypeFilterEnabled")]
        Task<bool> GetMyTypeFilterEnabled(CancellationToken ct);
        
        /// <summary>
        /// The bool is written into the path segment itself, so the route changes with the value
        /// and no body is sent.
        /// </summary>
        [Post("/Member/MyTypeFilterEnabled/{isEnabled}")]
        Task<string> SetMyTypeFilterEnabled(bool isEnabled);

        [Get("/Member/AccountSettings")]
        [Cache(0, true)]
        Task<AccountSettings> GetAccountSettings(CancellationToken ct);

        /// <summary>
        /// Both the setting key and the flag become path segments. Refit escapes the key, so a key
        /// containing a slash does not add a segment.
        /// </summary>
        [Post("/Member/AccountSetting/{key}/{isEnabled}")]
        Task<string> SetAccountSetting(string key, bool isEnabled);

        [Get("/Member/{id}/Wall?skip={skip}&take={take}")]
        [Cache(0, true)]
        Task<PostsView> GetMemberWall(int id, long skip, int take, CancellationToken ct);

        [Get("/Post/{id}/ViewOne")]
        [Cache(0, true)]
        Task<PostsView> GetPost(int id, CancellationToken ct);

        /// <summary>
        /// Declared as bool? so that a JSON null in the response body comes back as null.
        /// </summary>
        [Get("/Post/{id}/MutedState")]
        [Cache(0, true)]
        Task<bool?> GetPostMutedState(int id, CancellationToken ct);

        [Get("/Member/{id}/Details")]
        [Cache(0, true)]
        Task<MemberDetails> GetMember(int id, CancellationToken ct);

        [Get("/Member/EditProfile")]
        [Cache(0, true)]
        Task<MemberProfileEdit> GetMemberProfileEdit(CancellationToken ct);

        [Get("/Member/{memberId}/Photos/v2?skip={skip}&take={take}&isPrivate={isPrivate}")]
        [Cache(0, true)]
        Task<PhotosView> GetMemberPhotos(int memberId, long skip, int take, bool isPrivate, CancellationToken ct);

        [Get("/Photo/{id}/Details")]
        [Cache(0, true)]
        Task<PhotosView> GetPhoto(int id, CancellationToken ct);

        [Get("/Post/{postId}/Comments?skip={skip}&take={take}&reverse={reverse}")]
        [Cache(0, true)]
        Task<CommentsView> GetCommentsOnPost(int postId, long skip, int take, bool reverse, CancellationToken ct);

        [Get("/Photo/{photoId}/Comments?skip={skip}&take={take}&reverse={reverse}")]
        [Cache(0, true)]
        Task<CommentsView> GetCommentsOnPhoto(int photoId, long skip, int take, bool reverse, CancellationToken ct);

        [Get("/List/Notifications?skip={skip}&take={take}")]
        [Cache(0, true)]
        Task<PostsView> GetNotifications(long skip, int take, CancellationToken ct);

        [Get("/List/LikePost/{postId}?skip={skip}&take={take}")]
        [Cache(0, true)]
        Task<MembersView> GetMembersWhoLikePost(int postId, long skip, int take, CancellationToken ct);

        [Get("/List/LikePhoto/{photoId}?skip={skip}&take={take}")]
        [Cache(0, true)]
        Task<MembersView> GetMembersWhoLikePhoto(int photoId, long skip, int take, CancellationToken ct);

        [Get("/List/LikeComment/{commentId}?skip={skip}&take={take}")]
        [Cache(0, true)]
        Task<MembersView> GetMembersWhoLikeComment(int commentId, long skip, int take, CancellationToken ct);

        [Get("/List/Following/{username}?skip={skip}&take={take}")]
        [Cache(0, true)]
        Task<MembersView> GetMemberFollowings(string username, long skip, int take, CancellationToken ct);

        [Get("/List/Followers/{username}?skip={skip}&take={take}")]
        [Cache(0, true)]
        Task<MembersView> GetMemberFollowers(string username, long skip, int take, CancellationToken ct);

        [Get("/List/Unlocked?skip={skip}&take={take}")]
        [Cache(0, true)]
        Task<MembersView> GetMembersUnlocked(long skip, int take, CancellationToken ct);

        [Get("/List/Blocked?skip={skip}&take={take}")]
        [Cache(0, true)]
        Task<MembersView> GetMembersBlocked(long skip, int take, CancellationToken ct);

        [Get("/Message/List/Inbox?skip={skip}&take={take}&search={search}")]
        [Cache(0, true)]
        Task<MessagesView> GetMessages(long skip, int take, string search, CancellationToken ct);

        [Get("/Message/ViewOne/{messageId}")]
        [Cache(0, true)]
        Task<MessagesView> GetMessage(int messageId, CancellationToken ct);

        [Get("/Message/List/Unread?skip={skip}&take={take}")]
        [Cache(0, true)]
        Task<MessagesView> GetMessagesUnread(long skip, int take, CancellationToken ct);

        [Get("/Message/List/Online?skip={skip}&take={take}")]
        [Cache(0, true)]
        Task<MessagesView> GetMessagesOnline(long skip, int take, CancellationToken ct);

        [Get("/Message/{messageId}/Conversation?skip={skip}&take={take}&reverse={reverse}")]
        [Cache(0, true)]
        Task<ConversationView> GetConversation(int messageId, long skip, int take, bool reverse, CancellationToken ct);

        [Get("/Message/LastConversationWith/{memberId}?skip={skip}&take={take}&reverse={reverse}")]
        [Cache(0, true)]
        Task<ConversationView> GetLastConversationWith(int memberId, long skip, int take, bool reverse,
            CancellationToken ct);

        /// <summary>
        /// Despite the Get prefix, this is a POST with no body and no Cache attribute; the reply is
        /// deserialized into CommunityInfo.
        /// </summary>
        [Post("/Account/CommunityInfo")]
        Task<CommunityInfo> GetCommunityInfo();

        /// <summary>
        /// The response body is converted to an int, so a non-numeric reply raises a
        /// deserialization error rather than returning a value.
        /// </summary>
        [Post("/Account/SignIn/{version}")]
        Task<int> AccountSignIn(string version);

        [Post("/Account/SignOut")]
        Task<string> AccountSignOut();

        /// <summary>
        /// This is the only DELETE in the interface; its reply body is returned as raw text.
        /// </summary>
        [Delete("/Account/DeleteAccount")]
        Task<string> DeleteAccount();

        [Post("/Member/SetPushToken")]
        Task<string> SetPushToken([Body] PushTokenPayload payload);

        [Post("/Member/IsFeatureAllowed/{featureName}")]
        Task<bool> IsFeatureAllowed(string featureName);

        [Post("/Account/ChangePassword/v2")]
        Task<string> AccountChangePassword([Body] PasswordChangeRequest pw);

        /// <summary>
        /// A Task&lt;string&gt; return makes Refit hand back the raw response body without
        /// deserializing it. A non-success status code raises Refit's ApiException instead.
        /// </summary>
        [Post("/Post/{id}/Like")]
        Task<string> PostLike(int id);

        [Post("/Post/{id}/UnLike")]
        Task<string> PostUnlike(int id);

        [Post("/Post/{id}/Mute?minutes={minutes}")]
        Task<string> PostMute(int id, int minutes);

        [Post("/Post/{id}/UnMute")]
        Task<string> PostUnMute(int id);

        [Post("/Post/{id}/Delete")]
        Task<string> PostDelete(int id);

        [Post("/Post/{id}/HideSticky")]
        Task<string> PostHideSticky(int id);

        [Post("/Photo/{id}/Like")]
        Task<string> PhotoLike(int id);

        [Post("/Photo/{id}/UnLike")]
        Task<string> PhotoUnlike(int id);

        [Post("/Photo/{id}/Delete")]
        Task<string> PhotoDelete(int id);

        [Post("/Photo/{id}/SetAsProfile")]
        Task<string> PhotoSetAsProfile(int id);

        [Post("/Photo/{id}/SetAsPrivate")]
        Task<string> PhotoSetAsPrivate(int id);

        [Post("/Photo/{id}/RequestManualReview")]
        Task<string> PhotoRequestManualReview(int id);

        [Post("/Comment/{id}/Like")]
        Task<string> CommentLike(int id);

        [Post("/Comment/{id}/UnLike")]
        Task<string> CommentUnlike(int id);

        [Post("/Comment/{id}/Delete")]
        Task<string> CommentDelete(int id);

        [Post("/Member/Follow/add/{id}")]
        Task<string> MemberFollow(int id);

        [Post("/Member/Follow/remove/{id}")]
        Task<string> MemberUnfollow(int id);

        [Post("/Member/Block/add/{id}")]
        Task<string> MemberBlock(int id);

        [Post("/Member/Block/remove/{id}")]
        Task<string> MemberUnblock(int id);

        [Post("/Member/{id}/RemoveUnlock")]
        Task<string> RemoveUnlock(int id);

        [Post("/Member/ClearNotifications")]
        Task<string> ClearNotifications();

        /// <summary>
        /// Mixes a serialized LocationPayload body with a query flag; Refit binds each by attribute
        /// and name, not by parameter position.
        /// </summary>
        [Post("/Member/UpdateLocation/v2?updatePlaceName={updatePlaceName}")]
        Task<string> UpdateLocation([Body] LocationPayload location, bool updatePlaceName);

        [Post("/Post/{id}/AddComment/v2")]
        Task<string> AddCommentOnPost(int id, [Body] Comment comment);

        /// <summary>
        /// The [Body] argument comes first and the route value second. Refit matches onMemberId to
        /// its placeholder by name, so parameter order does not matter.
        /// </summary>
        [Post("/Post/New/{onMemberId}")]
        Task<string> NewPost([Body] Post post, int? onMemberId);

        /// <summary>
        /// Unlike NewPost, which returns raw text, this deserializes the reply into a Post;
        /// EditComment below also declares Post as its return type.
        /// </summary>
        [Post("/Post/{id}/Edit/v2")]
        Task<Post> EditPost(int id, [Body] Post post);

        [Post("/Comment/{id}/Edit")]
        Task<Post> EditComment(int id, [Body] Comment comment);

        [Post("/Member/EditProfile")]
        Task<MemberProfileEdit> EditMemberProfile([Body] MemberProfileEdit memberProfileEdit);

        /// <summary>
        /// The new username becomes a path segment escaped by Refit, so characters such as a slash
        /// or a space are percent-encoded.
        /// </summary>
        [Post("/Account/ChangeUserName/{newUserName}")]
        Task<string> ChangeUserName(string newUserName);

        [Post("/Post/{postId}/UnlockApproval/{verb}")]
        Task<string> PostUnlockApproval(int postId, string verb);

        [Post("/Photo/{id}/AddComment/v2")]
        Task<string> AddCommentOnPhoto(int id, [Body] Comment comment);

        [Post("/Photo/{id}/EditCaption/v2")]
        Task<string> EditCaptionOnPhoto(int id, [Body] Photo photo);

        [Post("/Photo/UnlockRequest/{memberId}")]
        Task<string> PhotoUnlockRequest(int memberId);

        [Post("/Message/{id}/AddReply/v2")]
        Task<string> AddItemOnMessage(int id, [Body] ConversationItem conversationItem);

        /// <summary>
        /// Starting a conversation returns an int parsed from the body, while replying to an
        /// existing one through AddItemOnMessage returns raw text.
        /// </summary>
        [Post("/Message/NewWithMember/{memberId}/v2")]
        Task<int> AddItemOnNewMessage(int memberId, [Body] ConversationItem conversationItem);

        [Post("/Message/{id}/Delete")]
        Task<string> MessageDelete(int id);

        [Post("/Message/{id}/MarkAsRead")]
        Task<string> MessageMarkAsRead(int id);

        [Post("/Message/{id}/MarkAsUnread")]
        Task<string> MessageMarkAsUnread(int id);

        /// <summary>
        /// Sent as multipart form data delimited by this boundary string, which must not occur in
        /// the photo bytes. AliasAs sets the file part's field name to myPhoto, the name the server
        /// receives.
        /// </summary>
        [Multipart("----MyGreatBoundary")]
        [Post("/Photo/Upload?isPrivate={isPrivate}&isPrimary={isPrimary}")]
        Task<string> PhotoUpload(bool isPrivate, bool isPrimary, [AliasAs("myPhoto")] StreamPart stream);

        /// <summary>
        /// Same boundary and part name as PhotoUpload, with the message id in the path instead of
        /// privacy flags.
        /// </summary>
        [Multipart("----MyGreatBoundary")]
        [Post("/Photo/UploadToMessage/{messageId}")]
        Task<string> PhotoUploadToMessage(int messageId, [AliasAs("myPhoto")] StreamPart stream);

        [Post("/Billing/ProcessPlayStorePurchase/v2")]
        Task<string> ProcessPlayStorePurchase([Body] GoogleSubscription googleSubscription);

        /// <summary>
        /// Unlike the Play Store call, which sends the app's own GoogleSubscription model, this
        /// serializes the billing plugin's InAppBillingPurchase object directly as the body.
        /// </summary>
        [Post("/Billing/ProcessApplePurchase")]
        Task<string> ProcessApplePurchase([Body] InAppBillingPurchase purchase);

    }
}
