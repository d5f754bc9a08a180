/*
 * Implements the IOrbiterApi interface as a thin HTTP client in which every method works the same
 * way. It packs its parameters into an object array in declaration order, then asks the injected
 * IRequestBuilder for a request function keyed by the method's name and exact parameter types. It
 * runs that function with the shared HttpClient and casts the result to the method's Task type.
 * The code does no request shaping or response parsing of its own; the builder's function alone
 * decides what is sent and what comes back. Each interface member appears twice, as a public
 * method and as an explicit interface implementation with an identical body, and calls made
 * through the interface reach the explicit one. The Preserve marker on both types is the
 * PreserveAttribute declared at the bottom, whose two flags the shown uses leave false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;
using System.Threading;
using System.Web;
using OrbiterApp.Models;
using Plugin.InAppBilling;
using OrbiterAppRefitInternalGenerated;

#pragma warning disable
namespace Refit.Implementation
{
    /// <summary>
    /// Static holder whose only member is the nested client class. DebuggerNonUserCode makes
    /// debuggers step over its code, ExcludeFromCodeCoverage keeps it out of coverage figures, and
    /// EditorBrowsable(Never) hides it from editor completion lists. Preserve resolves to the
    /// attribute in OrbiterAppRefitInternalGenerated through the using directive above.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [DebuggerNonUserCode]
    [Preserve]
    [Obfuscation(Exclude = true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    static class GeneratedOrbiterApp
    {
        /// <summary>
        /// Declared without an access modifier inside a class, so it is private. Code outside
        /// GeneratedOrbiterApp cannot name it and sees instances only as IOrbiterApi. It holds no
        /// mutable state: the builder and client are fixed at construction, and each call builds
        /// its own arrays.
        /// </summary>
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [Preserve]
        [Obfuscation(Exclude = true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        class OrbiterAppBackendIOrbiterApi : global::OrbiterApp.Backend.IOrbiterApi
        {
            /// <summary>
            /// The single source of request behaviour: every method hands it a method name and
            /// parameter-type list and runs the function it returns. Being readonly, it cannot be
            /// swapped after construction, so all calls on one instance use the same builder.
            /// </summary>
            readonly IRequestBuilder requestBuilder;
            /// <summary>
            /// Shared by every call on this instance and passed as the first argument to each
            /// request function. The property has no setter, so the same HttpClient serves the
            /// object's whole lifetime.
            /// </summary>
            public HttpClient Client { get; }
            /// <summary>
            /// Stores both dependencies exactly as given, with no checks. A null requestBuilder
            /// makes every later method throw NullReferenceException at call time, before any
            /// request function exists. What a null client does depends on the builder's function,
            /// which receives it unchanged.
            /// </summary>
            public OrbiterAppBackendIOrbiterApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                // Assigned before any method can run. Each method reads Client when it invokes its
                // request function, not here.
                Client = client;
                // The explicit this is needed because the parameter has the same name as the
                // field; without it the assignment would write the parameter to itself and leave
                // the field null.
                this.requestBuilder = requestBuilder;
            }
            /// <summary>
            /// Shows the pattern all methods follow: box the parameters in order, look up the
            /// function by name plus the exact type list, invoke it with Client, and cast. With
            /// withPhotos = true the array is {true, ct} and the lookup key is ("GetMemberAccount",
            /// [bool, CancellationToken]). Reordering either array without the other would hand the
            /// function a value in the wrong slot.
            /// </summary>
            public Task<global::OrbiterApp.Models.MemberAccount> GetMemberAccount(bool withPhotos, CancellationToken ct)
            {
                // The boxed bool and CancellationToken are positional, and the request function
                // reads them by index. This array must therefore list the parameters in the same
                // order as the Type array on the next line.
                var arguments = new object[] { withPhotos, ct };
                // The cast runs as soon as the function returns, before any network work
                // completes. A function whose result is not exactly Task<MemberAccount> throws
                // InvalidCastException here, at call time, rather than through the returned task.
                return ((Task<global::OrbiterApp.Models.MemberAccount>)requestBuilder.BuildRestResultFuncForMethod("GetMemberAccount", new Type[] { typeof(bool), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// skip is long and take is int, and the Type array records them that way.
            /// GetNewsfeedGlobal(40, 20, ct) boxes 40 as Int64 and 20 as Int32, giving {40L, 20,
            /// ct} matched against [long, int, CancellationToken].
            /// </summary>
            public Task<global::OrbiterApp.Models.PostsView> GetNewsfeedGlobal(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.PostsView>)requestBuilder.BuildRestResultFuncForMethod("GetNewsfeedGlobal", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Differs from GetNewsfeedGlobal only in the name string passed to the builder. That
            /// string alone selects which interface method's request definition is used, so a
            /// misspelling would resolve to a different method or to none.
            /// </summary>
            public Task<global::OrbiterApp.Models.PostsView> GetNewsfeedLocal(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.PostsView>)requestBuilder.BuildRestResultFuncForMethod("GetNewsfeedLocal", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Same three-value layout as the other newsfeed readers. The token travels as the last
            /// array element and reaches the request function like any other argument, so
            /// cancelling ct is the caller's only way to stop this request from here.
            /// </summary>
            public Task<global::OrbiterApp.Models.PostsView> GetNewsfeedNetwork(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.PostsView>)requestBuilder.BuildRestResultFuncForMethod("GetNewsfeedNetwork", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// query comes first, ahead of the paging pair. A null query is boxed as null, yet the
            /// lookup is unaffected because the Type array records typeof(string) whatever the
            /// runtime value. For example, (null, 0, 10, ct) gives {null, 0L, 10, ct}.
            /// </summary>
            public Task<global::OrbiterApp.Models.PostsView> GetNewsfeedSearch(string query, long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { query, skip, take, ct };
                return ((Task<global::OrbiterApp.Models.PostsView>)requestBuilder.BuildRestResultFuncForMethod("GetNewsfeedSearch", new Type[] { typeof(string), typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Only the token is passed, so the array has one element. The cast targets Task of
            /// Dictionary&lt;string, List&lt;string&gt;&gt; exactly, so the request function must
            /// produce that closed generic type. A task of any other dictionary type fails the cast
            /// at call time.
            /// </summary>
            public Task<global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.List<string>>> GetSearchedTerms(CancellationToken ct)
            {
                var arguments = new object[] { ct };
                return ((Task<global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.List<string>>>)requestBuilder.BuildRestResultFuncForMethod("GetSearchedTerms", new Type[] { typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// First of four photo readers that share the (long, int, CancellationToken) signature
            /// and cast to Task&lt;PhotosView&gt;. They differ only in the name string handed to
            /// the builder.
            /// </summary>
            public Task<global::OrbiterApp.Models.PhotosView> GetPhotos(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.PhotosView>)requestBuilder.BuildRestResultFuncForMethod("GetPhotos", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Same argument layout as GetPhotos. Only the name string "GetPhotosFollowings"
            /// decides which request definition runs.
            /// </summary>
            public Task<global::OrbiterApp.Models.PhotosView> GetPhotosFollowings(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.PhotosView>)requestBuilder.BuildRestResultFuncForMethod("GetPhotosFollowings", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Both the argument array and the Type array are built afresh on every call, so each
            /// invocation allocates two small arrays whatever the builder does with them.
            /// </summary>
            public Task<global::OrbiterApp.Models.PhotosView> GetPhotosPrivate(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.PhotosView>)requestBuilder.BuildRestResultFuncForMethod("GetPhotosPrivate", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Last of the paged photo readers. For (0, 50, ct) the array is {0L, 50, ct}, with the
            /// long skip in slot zero.
            /// </summary>
            public Task<global::OrbiterApp.Models.PhotosView> GetPhotosLiked(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.PhotosView>)requestBuilder.BuildRestResultFuncForMethod("GetPhotosLiked", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// First of the member listings that cast to Task&lt;MembersView&gt;. Taking (0, 30,
            /// ct) yields {0L, 30, ct} against [long, int, CancellationToken].
            /// </summary>
            public Task<global::OrbiterApp.Models.MembersView> GetMembersOnline(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetMembersOnline", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// lat and lng are double?, so a missing coordinate boxes to a plain null while the
            /// Type array still says typeof(double?). For (0, 20, 51.5, null, ct) the array is {0L,
            /// 20, 51.5, null, ct}. The request function, not this method, decides what a null
            /// coordinate does to the request.
            /// </summary>
            public Task<global::OrbiterApp.Models.MembersView> GetMembersNearby(long skip, int take, double? lat, double? lng, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, lat, lng, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetMembersNearby", new Type[] { typeof(long), typeof(int), typeof(double?), typeof(double?), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Same signature as GetMembersOnline; only the name string differs, so both rely on
            /// the builder resolving distinct names to distinct definitions.
            /// </summary>
            public Task<global::OrbiterApp.Models.MembersView> GetMembersNetwork(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetMembersNetwork", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Paged member listing with the usual {skip, take, ct} array. The long/int split
            /// between skip and take must match the interface's parameter types for the lookup to
            /// find this method.
            /// </summary>
            public Task<global::OrbiterApp.Models.MembersView> GetVisitors(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetVisitors", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Unlike GetMemberFollowers further down, this takes no username, so its array has
            /// three elements rather than four.
            /// </summary>
            public Task<global::OrbiterApp.Models.MembersView> GetFollowers(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetFollowers", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Another paged member listing. Its name string and parameter list together form the
            /// lookup key, so an overload with the same name but different types would be a
            /// separate entry.
            /// </summary>
            public Task<global::OrbiterApp.Models.MembersView> GetTodaysBirthdays(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetTodaysBirthdays", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Same shape as the other paged member listings, returning Task&lt;MembersView&gt;.
            /// </summary>
            public Task<global::OrbiterApp.Models.MembersView> GetNewMembers(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetNewMembers", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Takes only a token and returns Task&lt;MemberProfileSearch&gt;, so its array holds a
            /// single element.
            /// </summary>
            public Task<global::OrbiterApp.Models.MemberProfileSearch> GetMemberSearchData(CancellationToken ct)
            {
                var arguments = new object[] { ct };
                return ((Task<global::OrbiterApp.Models.MemberProfileSearch>)requestBuilder.BuildRestResultFuncForMethod("GetMemberSearchData", new Type[] { typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// searchCard sits third, after the paging pair, and goes into the array as the
            /// reference the caller supplied. This method makes no copy, so the request function
            /// sees the object in whatever state it is in when that function reads it.
            /// </summary>
            public Task<global::OrbiterApp.Models.MembersView> GetMembersFromSearch(long skip, int take, global::OrbiterApp.Models.SearchCard searchCard, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, searchCard, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetMembersFromSearch", new Type[] { typeof(long), typeof(int), typeof(global::OrbiterApp.Models.SearchCard), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Returns the same SearchCard type that GetMembersFromSearch takes and SetMyTypeFilter
            /// sends, so values can round-trip between these three methods without conversion.
            /// </summary>
            public Task<global::OrbiterApp.Models.SearchCard> GetMyTypeFilter(CancellationToken ct)
            {
                var arguments = new object[] { ct };
                return ((Task<global::OrbiterApp.Models.SearchCard>)requestBuilder.BuildRestResultFuncForMethod("GetMyTypeFilter", new Type[] { typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Has no CancellationToken parameter, so the caller cannot cancel this request through
            /// this method. The array holds only the searchCard reference.
            /// </summary>
            public Task<string> SetMyTypeFilter(global::OrbiterApp.Models.SearchCard searchCard)
            {
                var arguments = new object[] { searchCard };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("SetMyTypeFilter", new Type[] { typeof(global::OrbiterApp.Models.SearchCard) } )(Client, arguments));
            }

            /// <summary>
            /// Casts to Task&lt;bool&gt;. A function producing Task&lt;bool?&gt; or
            /// Task&lt;string&gt; would fail the cast, because Task&lt;T&gt; types with different T
            /// are not convertible to one another.
            /// </summary>
            public Task<bool> GetMyTypeFilterEnabled(CancellationToken ct)
            {
                var arguments = new object[] { ct };
                return ((Task<bool>)requestBuilder.BuildRestResultFuncForMethod("GetMyTypeFilterEnabled", new Type[] { typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// A bool argument with no token. isEnabled = false is boxed just like true, so the
            /// array is never empty here.
            /// </summary>
            public Task<string> SetMyTypeFilterEnabled(bool isEnabled)
            {
                var arguments = new object[] { isEnabled };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("SetMyTypeFilterEnabled", new Type[] { typeof(bool) } )(Client, arguments));
            }

            /// <summary>
            /// Token-only reader returning Task&lt;AccountSettings&gt;.
            /// </summary>
            public Task<global::OrbiterApp.Models.AccountSettings> GetAccountSettings(CancellationToken ct)
            {
                var arguments = new object[] { ct };
                return ((Task<global::OrbiterApp.Models.AccountSettings>)requestBuilder.BuildRestResultFuncForMethod("GetAccountSettings", new Type[] { typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// key and isEnabled are positional. Swapping them in one array but not the other would
            /// pair a string value with typeof(bool). A call ("x", true) produces {"x", true}
            /// against [string, bool].
            /// </summary>
            public Task<string> SetAccountSetting(string key, bool isEnabled)
            {
                var arguments = new object[] { key, isEnabled };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("SetAccountSetting", new Type[] { typeof(string), typeof(bool) } )(Client, arguments));
            }

            /// <summary>
            /// id is int while skip is long, so the Type array starts [int, long, int, ...]. This
            /// method does no type checking of its own; it only keeps the two arrays in step.
            /// </summary>
            public Task<global::OrbiterApp.Models.PostsView> GetMemberWall(int id, long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { id, skip, take, ct };
                return ((Task<global::OrbiterApp.Models.PostsView>)requestBuilder.BuildRestResultFuncForMethod("GetMemberWall", new Type[] { typeof(int), typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Returns Task&lt;PostsView&gt; for a single id, the same view type the newsfeed
            /// readers return.
            /// </summary>
            public Task<global::OrbiterApp.Models.PostsView> GetPost(int id, CancellationToken ct)
            {
                var arguments = new object[] { id, ct };
                return ((Task<global::OrbiterApp.Models.PostsView>)requestBuilder.BuildRestResultFuncForMethod("GetPost", new Type[] { typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Casts to Task&lt;bool?&gt;, so the request function must produce that nullable form;
            /// a Task&lt;bool&gt; would fail the cast at call time. A completed result of null is a
            /// distinct third value from true and false.
            /// </summary>
            public Task<bool?> GetPostMutedState(int id, CancellationToken ct)
            {
                var arguments = new object[] { id, ct };
                return ((Task<bool?>)requestBuilder.BuildRestResultFuncForMethod("GetPostMutedState", new Type[] { typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Returns Task&lt;MemberDetails&gt;; the array is {id, ct}.
            /// </summary>
            public Task<global::OrbiterApp.Models.MemberDetails> GetMember(int id, CancellationToken ct)
            {
                var arguments = new object[] { id, ct };
                return ((Task<global::OrbiterApp.Models.MemberDetails>)requestBuilder.BuildRestResultFuncForMethod("GetMember", new Type[] { typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Fetches the MemberProfileEdit type that EditMemberProfile later sends and also
            /// returns.
            /// </summary>
            public Task<global::OrbiterApp.Models.MemberProfileEdit> GetMemberProfileEdit(CancellationToken ct)
            {
                var arguments = new object[] { ct };
                return ((Task<global::OrbiterApp.Models.MemberProfileEdit>)requestBuilder.BuildRestResultFuncForMethod("GetMemberProfileEdit", new Type[] { typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Five parameters, with isPrivate fourth. For (7, 0, 24, true, ct) the array is {7,
            /// 0L, 24, true, ct}, matched against [int, long, int, bool, CancellationToken].
            /// </summary>
            public Task<global::OrbiterApp.Models.PhotosView> GetMemberPhotos(int memberId, long skip, int take, bool isPrivate, CancellationToken ct)
            {
                var arguments = new object[] { memberId, skip, take, isPrivate, ct };
                return ((Task<global::OrbiterApp.Models.PhotosView>)requestBuilder.BuildRestResultFuncForMethod("GetMemberPhotos", new Type[] { typeof(int), typeof(long), typeof(int), typeof(bool), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Single-id reader that casts to Task&lt;PhotosView&gt;, the same type the paged photo
            /// readers return.
            /// </summary>
            public Task<global::OrbiterApp.Models.PhotosView> GetPhoto(int id, CancellationToken ct)
            {
                var arguments = new object[] { id, ct };
                return ((Task<global::OrbiterApp.Models.PhotosView>)requestBuilder.BuildRestResultFuncForMethod("GetPhoto", new Type[] { typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// reverse is the fourth element, after the paging pair. For (3, 0, 10, false, ct) the
            /// array is {3, 0L, 10, false, ct}.
            /// </summary>
            public Task<global::OrbiterApp.Models.CommentsView> GetCommentsOnPost(int postId, long skip, int take, bool reverse, CancellationToken ct)
            {
                var arguments = new object[] { postId, skip, take, reverse, ct };
                return ((Task<global::OrbiterApp.Models.CommentsView>)requestBuilder.BuildRestResultFuncForMethod("GetCommentsOnPost", new Type[] { typeof(int), typeof(long), typeof(int), typeof(bool), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Same five-value layout as GetCommentsOnPost. Only the name string and the meaning
            /// the builder gives photoId differ.
            /// </summary>
            public Task<global::OrbiterApp.Models.CommentsView> GetCommentsOnPhoto(int photoId, long skip, int take, bool reverse, CancellationToken ct)
            {
                var arguments = new object[] { photoId, skip, take, reverse, ct };
                return ((Task<global::OrbiterApp.Models.CommentsView>)requestBuilder.BuildRestResultFuncForMethod("GetCommentsOnPhoto", new Type[] { typeof(int), typeof(long), typeof(int), typeof(bool), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Casts to Task&lt;PostsView&gt;, the same type as the newsfeed readers, although the
            /// name string selects a different request definition.
            /// </summary>
            public Task<global::OrbiterApp.Models.PostsView> GetNotifications(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.PostsView>)requestBuilder.BuildRestResultFuncForMethod("GetNotifications", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// The post id comes first, then the paging pair. The array for (5, 0, 20, ct) is {5,
            /// 0L, 20, ct}.
            /// </summary>
            public Task<global::OrbiterApp.Models.MembersView> GetMembersWhoLikePost(int postId, long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { postId, skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetMembersWhoLikePost", new Type[] { typeof(int), typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Same shape as GetMembersWhoLikePost, keyed by "GetMembersWhoLikePhoto".
            /// </summary>
            public Task<global::OrbiterApp.Models.MembersView> GetMembersWhoLikePhoto(int photoId, long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { photoId, skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetMembersWhoLikePhoto", new Type[] { typeof(int), typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Same shape again, with commentId in the first slot.
            /// </summary>
            public Task<global::OrbiterApp.Models.MembersView> GetMembersWhoLikeComment(int commentId, long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { commentId, skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetMembersWhoLikeComment", new Type[] { typeof(int), typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// username is a string in the first slot. A null username still matches the lookup,
            /// since the Type array records typeof(string), and is passed on as null.
            /// </summary>
            public Task<global::OrbiterApp.Models.MembersView> GetMemberFollowings(string username, long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { username, skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetMemberFollowings", new Type[] { typeof(string), typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Same layout as GetMemberFollowings; only the name string differs.
            /// </summary>
            public Task<global::OrbiterApp.Models.MembersView> GetMemberFollowers(string username, long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { username, skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetMemberFollowers", new Type[] { typeof(string), typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Paged listing returning Task&lt;MembersView&gt;, with the standard {skip, take, ct}
            /// array.
            /// </summary>
            public Task<global::OrbiterApp.Models.MembersView> GetMembersUnlocked(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetMembersUnlocked", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Same layout as GetMembersUnlocked.
            /// </summary>
            public Task<global::OrbiterApp.Models.MembersView> GetMembersBlocked(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetMembersBlocked", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// search comes after the paging pair here, whereas GetNewsfeedSearch puts query first.
            /// Positions follow each method's own parameter list, so code calling both must not
            /// assume a shared order.
            /// </summary>
            public Task<global::OrbiterApp.Models.MessagesView> GetMessages(long skip, int take, string search, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, search, ct };
                return ((Task<global::OrbiterApp.Models.MessagesView>)requestBuilder.BuildRestResultFuncForMethod("GetMessages", new Type[] { typeof(long), typeof(int), typeof(string), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Single-id reader returning Task&lt;MessagesView&gt;, the same view type as the paged
            /// message readers.
            /// </summary>
            public Task<global::OrbiterApp.Models.MessagesView> GetMessage(int messageId, CancellationToken ct)
            {
                var arguments = new object[] { messageId, ct };
                return ((Task<global::OrbiterApp.Models.MessagesView>)requestBuilder.BuildRestResultFuncForMethod("GetMessage", new Type[] { typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Paged message reader with no search term, so the array has three elements.
            /// </summary>
            public Task<global::OrbiterApp.Models.MessagesView> GetMessagesUnread(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MessagesView>)requestBuilder.BuildRestResultFuncForMethod("GetMessagesUnread", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Same layout as GetMessagesUnread.
            /// </summary>
            public Task<global::OrbiterApp.Models.MessagesView> GetMessagesOnline(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MessagesView>)requestBuilder.BuildRestResultFuncForMethod("GetMessagesOnline", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// messageId, then the paging pair, then reverse, then the token. For (9, 0, 30, true,
            /// ct) the array is {9, 0L, 30, true, ct}.
            /// </summary>
            public Task<global::OrbiterApp.Models.ConversationView> GetConversation(int messageId, long skip, int take, bool reverse, CancellationToken ct)
            {
                var arguments = new object[] { messageId, skip, take, reverse, ct };
                return ((Task<global::OrbiterApp.Models.ConversationView>)requestBuilder.BuildRestResultFuncForMethod("GetConversation", new Type[] { typeof(int), typeof(long), typeof(int), typeof(bool), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Same five-value layout as GetConversation, but keyed by "GetLastConversationWith"
            /// with a memberId first.
            /// </summary>
            public Task<global::OrbiterApp.Models.ConversationView> GetLastConversationWith(int memberId, long skip, int take, bool reverse, CancellationToken ct)
            {
                var arguments = new object[] { memberId, skip, take, reverse, ct };
                return ((Task<global::OrbiterApp.Models.ConversationView>)requestBuilder.BuildRestResultFuncForMethod("GetLastConversationWith", new Type[] { typeof(int), typeof(long), typeof(int), typeof(bool), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Takes no parameters, so both arrays are empty and the key is the name with an empty
            /// type list. There is no token, so the caller cannot cancel this request.
            /// </summary>
            public Task<global::OrbiterApp.Models.CommunityInfo> GetCommunityInfo()
            {
                var arguments = new object[] { };
                return ((Task<global::OrbiterApp.Models.CommunityInfo>)requestBuilder.BuildRestResultFuncForMethod("GetCommunityInfo", new Type[] { } )(Client, arguments));
            }

            /// <summary>
            /// Casts to Task&lt;int&gt;, so the request function must yield that exact type. The
            /// version string is the only argument.
            /// </summary>
            public Task<int> AccountSignIn(string version)
            {
                var arguments = new object[] { version };
                return ((Task<int>)requestBuilder.BuildRestResultFuncForMethod("AccountSignIn", new Type[] { typeof(string) } )(Client, arguments));
            }

            /// <summary>
            /// Parameterless like GetCommunityInfo: empty arrays and no way to cancel.
            /// </summary>
            public Task<string> AccountSignOut()
            {
                var arguments = new object[] { };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("AccountSignOut", new Type[] { } )(Client, arguments));
            }

            /// <summary>
            /// Also parameterless and cast to Task&lt;string&gt;.
            /// </summary>
            public Task<string> DeleteAccount()
            {
                var arguments = new object[] { };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("DeleteAccount", new Type[] { } )(Client, arguments));
            }

            /// <summary>
            /// The PushTokenPayload goes into the array by reference, without inspection.
            /// </summary>
            public Task<string> SetPushToken(global::OrbiterApp.Models.PushTokenPayload payload)
            {
                var arguments = new object[] { payload };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("SetPushToken", new Type[] { typeof(global::OrbiterApp.Models.PushTokenPayload) } )(Client, arguments));
            }

            /// <summary>
            /// Returns Task&lt;bool&gt;. A null featureName still matches the [string] key and is
            /// passed on as null.
            /// </summary>
            public Task<bool> IsFeatureAllowed(string featureName)
            {
                var arguments = new object[] { featureName };
                return ((Task<bool>)requestBuilder.BuildRestResultFuncForMethod("IsFeatureAllowed", new Type[] { typeof(string) } )(Client, arguments));
            }

            /// <summary>
            /// The PasswordChangeRequest object is placed in the array as is; this method neither
            /// reads nor clears it.
            /// </summary>
            public Task<string> AccountChangePassword(global::OrbiterApp.Models.PasswordChangeRequest pw)
            {
                var arguments = new object[] { pw };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("AccountChangePassword", new Type[] { typeof(global::OrbiterApp.Models.PasswordChangeRequest) } )(Client, arguments));
            }

            /// <summary>
            /// Each single-id action method from here on passes one boxed int and casts to
            /// Task&lt;string&gt;. PostLike(12) gives the array {12} and the key ("PostLike",
            /// [int]).
            /// </summary>
            public Task<string> PostLike(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PostLike", new Type[] { typeof(int) } )(Client, arguments));
            }

            /// <summary>
            /// Same single-int layout as PostLike, keyed by "PostUnlike".
            /// </summary>
            public Task<string> PostUnlike(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PostUnlike", new Type[] { typeof(int) } )(Client, arguments));
            }

            /// <summary>
            /// Two ints in a fixed order: PostMute(4, 60) gives {4, 60}. Because both types are
            /// int, swapping the two values would still match the lookup and go unnoticed here.
            /// </summary>
            public Task<string> PostMute(int id, int minutes)
            {
                var arguments = new object[] { id, minutes };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PostMute", new Type[] { typeof(int), typeof(int) } )(Client, arguments));
            }

            /// <summary>
            /// Single-int action keyed by "PostUnMute". The capital M is part of the key and must
            /// match the interface method's name exactly.
            /// </summary>
            public Task<string> PostUnMute(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PostUnMute", new Type[] { typeof(int) } )(Client, arguments));
            }

            /// <summary>
            /// Single-int action returning Task&lt;string&gt;.
            /// </summary>
            public Task<string> PostDelete(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PostDelete", new Type[] { typeof(int) } )(Client, arguments));
            }

            /// <summary>
            /// Single-int action keyed by "PostHideSticky".
            /// </summary>
            public Task<string> PostHideSticky(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PostHideSticky", new Type[] { typeof(int) } )(Client, arguments));
            }

            /// <summary>
            /// Photo counterpart of PostLike, with the same {id} array and [int] key.
            /// </summary>
            public Task<string> PhotoLike(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PhotoLike", new Type[] { typeof(int) } )(Client, arguments));
            }

            /// <summary>
            /// Single-int action keyed by "PhotoUnlike".
            /// </summary>
            public Task<string> PhotoUnlike(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PhotoUnlike", new Type[] { typeof(int) } )(Client, arguments));
            }

            /// <summary>
            /// Single-int action keyed by "PhotoDelete".
            /// </summary>
            public Task<string> PhotoDelete(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PhotoDelete", new Type[] { typeof(int) } )(Client, arguments));
            }

            /// <summary>
            /// Single-int action keyed by "PhotoSetAsProfile".
            /// </summary>
            public Task<string> PhotoSetAsProfile(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PhotoSetAsProfile", new Type[] { typeof(int) } )(Client, arguments));
            }

            /// <summary>
            /// Single-int action keyed by "PhotoSetAsPrivate".
            /// </summary>
            public Task<string> PhotoSetAsPrivate(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PhotoSetAsPrivate", new Type[] { typeof(int) } )(Client, arguments));
            }

            /// <summary>
            /// Single-int action keyed by "PhotoRequestManualReview".
            /// </summary>
            public Task<string> PhotoRequestManualReview(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PhotoRequestManualReview", new Type[] { typeof(int) } )(Client, arguments));
            }

            /// <summary>
            /// Comment counterpart of PostLike and PhotoLike, with the same single-int layout.
            /// </summary>
            public Task<string> CommentLike(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("CommentLike", new Type[] { typeof(int) } )(Client, arguments));
            }

            /// <summary>
            /// Single-int action keyed by "CommentUnlike".
            /// </summary>
            public Task<string> CommentUnlike(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("CommentUnlike", new Type[] { typeof(int) } )(Client, arguments));
            }

            /// <summary>
            /// Single-int action keyed by "CommentDelete".
            /// </summary>
            public Task<string> CommentDelete(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("CommentDelete", new Type[] { typeof(int) } )(Client, arguments));
            }

            /// <summary>
            /// Member actions follow the same {id} pattern; the id is boxed as Int32 to match
            /// typeof(int).
            /// </summary>
            public Task<string> MemberFollow(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("MemberFollow", new Type[] { typeof(int) } )(Client, arguments));
            }

            /// <summary>
            /// Single-int action keyed by "MemberUnfollow".
            /// </summary>
            public Task<string> MemberUnfollow(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("MemberUnfollow", new Type[] { typeof(int) } )(Client, arguments));
            }

            /// <summary>
            /// Single-int action keyed by "MemberBlock".
            /// </summary>
            public Task<string> MemberBlock(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("MemberBlock", new Type[] { typeof(int) } )(Client, arguments));
            }

            /// <summary>
            /// Single-int action keyed by "MemberUnblock".
            /// </summary>
            public Task<string> MemberUnblock(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("MemberUnblock", new Type[] { typeof(int) } )(Client, arguments));
            }

            /// <summary>
            /// Single-int action keyed by "RemoveUnlock".
            /// </summary>
            public Task<string> RemoveUnlock(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("RemoveUnlock", new Type[] { typeof(int) } )(Client, arguments));
            }

            /// <summary>
            /// Parameterless action with empty arrays and no token.
            /// </summary>
            public Task<string> ClearNotifications()
            {
                var arguments = new object[] { };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("ClearNotifications", new Type[] { } )(Client, arguments));
            }

            /// <summary>
            /// The LocationPayload reference comes first and the bool second. For (loc, false) the
            /// array is {loc, false} against [LocationPayload, bool].
            /// </summary>
            public Task<string> UpdateLocation(global::OrbiterApp.Models.LocationPayload location, bool updatePlaceName)
            {
                var arguments = new object[] { location, updatePlaceName };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("UpdateLocation", new Type[] { typeof(global::OrbiterApp.Models.LocationPayload), typeof(bool) } )(Client, arguments));
            }

            /// <summary>
            /// The id precedes the Comment object, and the Type array lists [int, Comment] in the
            /// same order.
            /// </summary>
            public Task<string> AddCommentOnPost(int id, global::OrbiterApp.Models.Comment comment)
            {
                var arguments = new object[] { id, comment };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("AddCommentOnPost", new Type[] { typeof(int), typeof(global::OrbiterApp.Models.Comment) } )(Client, arguments));
            }

            /// <summary>
            /// onMemberId is int?, so a post with no target member passes null in the second slot.
            /// NewPost(p, null) gives {p, null}, while the key still records typeof(int?).
            /// </summary>
            public Task<string> NewPost(global::OrbiterApp.Models.Post post, int? onMemberId)
            {
                var arguments = new object[] { post, onMemberId };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("NewPost", new Type[] { typeof(global::OrbiterApp.Models.Post), typeof(int?) } )(Client, arguments));
            }

            /// <summary>
            /// Casts to Task&lt;Post&gt;, not Task&lt;string&gt; like most write methods, so the
            /// request function must yield a Post-typed task.
            /// </summary>
            public Task<global::OrbiterApp.Models.Post> EditPost(int id, global::OrbiterApp.Models.Post post)
            {
                var arguments = new object[] { id, post };
                return ((Task<global::OrbiterApp.Models.Post>)requestBuilder.BuildRestResultFuncForMethod("EditPost", new Type[] { typeof(int), typeof(global::OrbiterApp.Models.Post) } )(Client, arguments));
            }

            /// <summary>
            /// Takes a Comment but casts the result to Task&lt;Post&gt;. The request function must
            /// therefore produce Task&lt;Post&gt; for this name, or the cast throws at call time.
            /// </summary>
            public Task<global::OrbiterApp.Models.Post> EditComment(int id, global::OrbiterApp.Models.Comment comment)
            {
                var arguments = new object[] { id, comment };
                return ((Task<global::OrbiterApp.Models.Post>)requestBuilder.BuildRestResultFuncForMethod("EditComment", new Type[] { typeof(int), typeof(global::OrbiterApp.Models.Comment) } )(Client, arguments));
            }

            /// <summary>
            /// Sends and returns the same MemberProfileEdit type. The argument and the result are
            /// separate references; this method does not link them.
            /// </summary>
            public Task<global::OrbiterApp.Models.MemberProfileEdit> EditMemberProfile(global::OrbiterApp.Models.MemberProfileEdit memberProfileEdit)
            {
                var arguments = new object[] { memberProfileEdit };
                return ((Task<global::OrbiterApp.Models.MemberProfileEdit>)requestBuilder.BuildRestResultFuncForMethod("EditMemberProfile", new Type[] { typeof(global::OrbiterApp.Models.MemberProfileEdit) } )(Client, arguments));
            }

            /// <summary>
            /// Single string argument; a null newUserName still matches the [string] key.
            /// </summary>
            public Task<string> ChangeUserName(string newUserName)
            {
                var arguments = new object[] { newUserName };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("ChangeUserName", new Type[] { typeof(string) } )(Client, arguments));
            }

            /// <summary>
            /// postId then verb, matched against [int, string]. The verb is passed through
            /// unchecked.
            /// </summary>
            public Task<string> PostUnlockApproval(int postId, string verb)
            {
                var arguments = new object[] { postId, verb };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PostUnlockApproval", new Type[] { typeof(int), typeof(string) } )(Client, arguments));
            }

            /// <summary>
            /// Photo counterpart of AddCommentOnPost, with the same [int, Comment] layout.
            /// </summary>
            public Task<string> AddCommentOnPhoto(int id, global::OrbiterApp.Models.Comment comment)
            {
                var arguments = new object[] { id, comment };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("AddCommentOnPhoto", new Type[] { typeof(int), typeof(global::OrbiterApp.Models.Comment) } )(Client, arguments));
            }

            /// <summary>
            /// Takes the id and a Photo object; the Type array is [int, Photo].
            /// </summary>
            public Task<string> EditCaptionOnPhoto(int id, global::OrbiterApp.Models.Photo photo)
            {
                var arguments = new object[] { id, photo };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("EditCaptionOnPhoto", new Type[] { typeof(int), typeof(global::OrbiterApp.Models.Photo) } )(Client, arguments));
            }

            /// <summary>
            /// The single int here is a member id rather than a photo id, but the layout matches
            /// the other single-int actions.
            /// </summary>
            public Task<string> PhotoUnlockRequest(int memberId)
            {
                var arguments = new object[] { memberId };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PhotoUnlockRequest", new Type[] { typeof(int) } )(Client, arguments));
            }

            /// <summary>
            /// The message id, then the ConversationItem, matched against [int, ConversationItem].
            /// </summary>
            public Task<string> AddItemOnMessage(int id, global::OrbiterApp.Models.ConversationItem conversationItem)
            {
                var arguments = new object[] { id, conversationItem };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("AddItemOnMessage", new Type[] { typeof(int), typeof(global::OrbiterApp.Models.ConversationItem) } )(Client, arguments));
            }

            /// <summary>
            /// Same arguments as AddItemOnMessage but casts to Task&lt;int&gt;, so the request
            /// function for this name must produce an int-typed task.
            /// </summary>
            public Task<int> AddItemOnNewMessage(int memberId, global::OrbiterApp.Models.ConversationItem conversationItem)
            {
                var arguments = new object[] { memberId, conversationItem };
                return ((Task<int>)requestBuilder.BuildRestResultFuncForMethod("AddItemOnNewMessage", new Type[] { typeof(int), typeof(global::OrbiterApp.Models.ConversationItem) } )(Client, arguments));
            }

            /// <summary>
            /// Single-int action keyed by "MessageDelete".
            /// </summary>
            public Task<string> MessageDelete(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("MessageDelete", new Type[] { typeof(int) } )(Client, arguments));
            }

            /// <summary>
            /// Single-int action keyed by "MessageMarkAsRead".
            /// </summary>
            public Task<string> MessageMarkAsRead(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("MessageMarkAsRead", new Type[] { typeof(int) } )(Client, arguments));
            }

            /// <summary>
            /// Single-int action keyed by "MessageMarkAsUnread".
            /// </summary>
            public Task<string> MessageMarkAsUnread(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("MessageMarkAsUnread", new Type[] { typeof(int) } )(Client, arguments));
            }

            /// <summary>
            /// Two bools, then a StreamPart, the Refit type for a stream-backed request part. This
            /// method neither opens nor disposes the stream; it only places the StreamPart
            /// reference in the third slot.
            /// </summary>
            public Task<string> PhotoUpload(bool isPrivate, bool isPrimary, StreamPart stream)
            {
                var arguments = new object[] { isPrivate, isPrimary, stream };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PhotoUpload", new Type[] { typeof(bool), typeof(bool), typeof(StreamPart) } )(Client, arguments));
            }

            /// <summary>
            /// The message id, then the StreamPart, matched against [int, StreamPart].
            /// </summary>
            public Task<string> PhotoUploadToMessage(int messageId, StreamPart stream)
            {
                var arguments = new object[] { messageId, stream };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PhotoUploadToMessage", new Type[] { typeof(int), typeof(StreamPart) } )(Client, arguments));
            }

            /// <summary>
            /// The GoogleSubscription object is passed by reference as the sole argument.
            /// </summary>
            public Task<string> ProcessPlayStorePurchase(global::OrbiterApp.Models.GoogleSubscription googleSubscription)
            {
                var arguments = new object[] { googleSubscription };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("ProcessPlayStorePurchase", new Type[] { typeof(global::OrbiterApp.Models.GoogleSubscription) } )(Client, arguments));
            }

            /// <summary>
            /// Takes Plugin.InAppBilling's InAppBillingPurchase type directly. Its full type name
            /// is part of the lookup key through the Type array.
            /// </summary>
            public Task<string> ProcessApplePurchase(global::Plugin.InAppBilling.InAppBillingPurchase purchase)
            {
                var arguments = new object[] { purchase };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("ProcessApplePurchase", new Type[] { typeof(global::Plugin.InAppBilling.InAppBillingPurchase) } )(Client, arguments));
            }

            /// <summary>
            /// Calls through IOrbiterApi land here rather than on the public GetMemberAccount,
            /// because an explicit implementation takes precedence in the interface mapping. The
            /// body must stay identical to the public one, or callers holding the interface and
            /// callers holding the class would get different requests.
            /// </summary>
            Task<global::OrbiterApp.Models.MemberAccount> global::OrbiterApp.Backend.IOrbiterApi.GetMemberAccount(bool withPhotos, CancellationToken ct)
            {
                // Builds the same {withPhotos, ct} array as the public method; both routes reach
                // the request function with identical arguments.
                var arguments = new object[] { withPhotos, ct };
                // Looks up the same name and type list as the public copy, so both routes run the
                // same request definition.
                return ((Task<global::OrbiterApp.Models.MemberAccount>)requestBuilder.BuildRestResultFuncForMethod("GetMemberAccount", new Type[] { typeof(bool), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Interface route for GetNewsfeedGlobal. Name, argument order and types must match the
            /// public copy: (40, 20, ct) gives {40L, 20, ct} on both routes.
            /// </summary>
            Task<global::OrbiterApp.Models.PostsView> global::OrbiterApp.Backend.IOrbiterApi.GetNewsfeedGlobal(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.PostsView>)requestBuilder.BuildRestResultFuncForMethod("GetNewsfeedGlobal", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Interface route for GetNewsfeedLocal; a change made only to the public copy above
            /// would not reach interface callers.
            /// </summary>
            Task<global::OrbiterApp.Models.PostsView> global::OrbiterApp.Backend.IOrbiterApi.GetNewsfeedLocal(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.PostsView>)requestBuilder.BuildRestResultFuncForMethod("GetNewsfeedLocal", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.PostsView> global::OrbiterApp.Backend.IOrbiterApi.GetNewsfeedNetwork(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.PostsView>)requestBuilder.BuildRestResultFuncForMethod("GetNewsfeedNetwork", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Interface route for GetNewsfeedSearch, keeping query ahead of the paging pair as the
            /// public copy does.
            /// </summary>
            Task<global::OrbiterApp.Models.PostsView> global::OrbiterApp.Backend.IOrbiterApi.GetNewsfeedSearch(string query, long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { query, skip, take, ct };
                return ((Task<global::OrbiterApp.Models.PostsView>)requestBuilder.BuildRestResultFuncForMethod("GetNewsfeedSearch", new Type[] { typeof(string), typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Interface route for GetSearchedTerms. The cast target must stay exactly
            /// Dictionary&lt;string, List&lt;string&gt;&gt; here as well.
            /// </summary>
            Task<global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.List<string>>> global::OrbiterApp.Backend.IOrbiterApi.GetSearchedTerms(CancellationToken ct)
            {
                var arguments = new object[] { ct };
                return ((Task<global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.List<string>>>)requestBuilder.BuildRestResultFuncForMethod("GetSearchedTerms", new Type[] { typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Interface route for GetPhotos, with the same [long, int, CancellationToken] key.
            /// </summary>
            Task<global::OrbiterApp.Models.PhotosView> global::OrbiterApp.Backend.IOrbiterApi.GetPhotos(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.PhotosView>)requestBuilder.BuildRestResultFuncForMethod("GetPhotos", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.PhotosView> global::OrbiterApp.Backend.IOrbiterApi.GetPhotosFollowings(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.PhotosView>)requestBuilder.BuildRestResultFuncForMethod("GetPhotosFollowings", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.PhotosView> global::OrbiterApp.Backend.IOrbiterApi.GetPhotosPrivate(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.PhotosView>)requestBuilder.BuildRestResultFuncForMethod("GetPhotosPrivate", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.PhotosView> global::OrbiterApp.Backend.IOrbiterApi.GetPhotosLiked(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.PhotosView>)requestBuilder.BuildRestResultFuncForMethod("GetPhotosLiked", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.MembersView> global::OrbiterApp.Backend.IOrbiterApi.GetMembersOnline(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetMembersOnline", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Interface route for GetMembersNearby. Null coordinates box to null here too, while
            /// the key keeps typeof(double?) for both.
            /// </summary>
            Task<global::OrbiterApp.Models.MembersView> global::OrbiterApp.Backend.IOrbiterApi.GetMembersNearby(long skip, int take, double? lat, double? lng, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, lat, lng, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetMembersNearby", new Type[] { typeof(long), typeof(int), typeof(double?), typeof(double?), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.MembersView> global::OrbiterApp.Backend.IOrbiterApi.GetMembersNetwork(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetMembersNetwork", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.MembersView> global::OrbiterApp.Backend.IOrbiterApi.GetVisitors(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetVisitors", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.MembersView> global::OrbiterApp.Backend.IOrbiterApi.GetFollowers(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetFollowers", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.MembersView> global::OrbiterApp.Backend.IOrbiterApi.GetTodaysBirthdays(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetTodaysBirthdays", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.MembersView> global::OrbiterApp.Backend.IOrbiterApi.GetNewMembers(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetNewMembers", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.MemberProfileSearch> global::OrbiterApp.Backend.IOrbiterApi.GetMemberSearchData(CancellationToken ct)
            {
                var arguments = new object[] { ct };
                return ((Task<global::OrbiterApp.Models.MemberProfileSearch>)requestBuilder.BuildRestResultFuncForMethod("GetMemberSearchData", new Type[] { typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Interface route for GetMembersFromSearch, passing the caller's SearchCard reference
            /// third without copying it.
            /// </summary>
            Task<global::OrbiterApp.Models.MembersView> global::OrbiterApp.Backend.IOrbiterApi.GetMembersFromSearch(long skip, int take, global::OrbiterApp.Models.SearchCard searchCard, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, searchCard, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetMembersFromSearch", new Type[] { typeof(long), typeof(int), typeof(global::OrbiterApp.Models.SearchCard), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.SearchCard> global::OrbiterApp.Backend.IOrbiterApi.GetMyTypeFilter(CancellationToken ct)
            {
                var arguments = new object[] { ct };
                return ((Task<global::OrbiterApp.Models.SearchCard>)requestBuilder.BuildRestResultFuncForMethod("GetMyTypeFilter", new Type[] { typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Interface route for SetMyTypeFilter, which like its public copy has no token.
            /// </summary>
            Task<string> global::OrbiterApp.Backend.IOrbiterApi.SetMyTypeFilter(global::OrbiterApp.Models.SearchCard searchCard)
            {
                var arguments = new object[] { searchCard };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("SetMyTypeFilter", new Type[] { typeof(global::OrbiterApp.Models.SearchCard) } )(Client, arguments));
            }

            Task<bool> global::OrbiterApp.Backend.IOrbiterApi.GetMyTypeFilterEnabled(CancellationToken ct)
            {
                var arguments = new object[] { ct };
                return ((Task<bool>)requestBuilder.BuildRestResultFuncForMethod("GetMyTypeFilterEnabled", new Type[] { typeof(CancellationToken) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.SetMyTypeFilterEnabled(bool isEnabled)
            {
                var arguments = new object[] { isEnabled };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("SetMyTypeFilterEnabled", new Type[] { typeof(bool) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.AccountSettings> global::OrbiterApp.Backend.IOrbiterApi.GetAccountSettings(CancellationToken ct)
            {
                var arguments = new object[] { ct };
                return ((Task<global::OrbiterApp.Models.AccountSettings>)requestBuilder.BuildRestResultFuncForMethod("GetAccountSettings", new Type[] { typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Interface route for SetAccountSetting; key must stay first and isEnabled second to
            /// match [string, bool].
            /// </summary>
            Task<string> global::OrbiterApp.Backend.IOrbiterApi.SetAccountSetting(string key, bool isEnabled)
            {
                var arguments = new object[] { key, isEnabled };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("SetAccountSetting", new Type[] { typeof(string), typeof(bool) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.PostsView> global::OrbiterApp.Backend.IOrbiterApi.GetMemberWall(int id, long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { id, skip, take, ct };
                return ((Task<global::OrbiterApp.Models.PostsView>)requestBuilder.BuildRestResultFuncForMethod("GetMemberWall", new Type[] { typeof(int), typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.PostsView> global::OrbiterApp.Backend.IOrbiterApi.GetPost(int id, CancellationToken ct)
            {
                var arguments = new object[] { id, ct };
                return ((Task<global::OrbiterApp.Models.PostsView>)requestBuilder.BuildRestResultFuncForMethod("GetPost", new Type[] { typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Interface route for GetPostMutedState. The cast must remain Task&lt;bool?&gt; here
            /// too, since a Task&lt;bool&gt; result would fail it.
            /// </summary>
            Task<bool?> global::OrbiterApp.Backend.IOrbiterApi.GetPostMutedState(int id, CancellationToken ct)
            {
                var arguments = new object[] { id, ct };
                return ((Task<bool?>)requestBuilder.BuildRestResultFuncForMethod("GetPostMutedState", new Type[] { typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.MemberDetails> global::OrbiterApp.Backend.IOrbiterApi.GetMember(int id, CancellationToken ct)
            {
                var arguments = new object[] { id, ct };
                return ((Task<global::OrbiterApp.Models.MemberDetails>)requestBuilder.BuildRestResultFuncForMethod("GetMember", new Type[] { typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.MemberProfileEdit> global::OrbiterApp.Backend.IOrbiterApi.GetMemberProfileEdit(CancellationToken ct)
            {
                var arguments = new object[] { ct };
                return ((Task<global::OrbiterApp.Models.MemberProfileEdit>)requestBuilder.BuildRestResultFuncForMethod("GetMemberProfileEdit", new Type[] { typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Interface route for GetMemberPhotos, with isPrivate fourth as in the public copy.
            /// </summary>
            Task<global::OrbiterApp.Models.PhotosView> global::OrbiterApp.Backend.IOrbiterApi.GetMemberPhotos(int memberId, long skip, int take, bool isPrivate, CancellationToken ct)
            {
                var arguments = new object[] { memberId, skip, take, isPrivate, ct };
                return ((Task<global::OrbiterApp.Models.PhotosView>)requestBuilder.BuildRestResultFuncForMethod("GetMemberPhotos", new Type[] { typeof(int), typeof(long), typeof(int), typeof(bool), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.PhotosView> global::OrbiterApp.Backend.IOrbiterApi.GetPhoto(int id, CancellationToken ct)
            {
                var arguments = new object[] { id, ct };
                return ((Task<global::OrbiterApp.Models.PhotosView>)requestBuilder.BuildRestResultFuncForMethod("GetPhoto", new Type[] { typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Interface route for GetCommentsOnPost; reverse stays fourth, after the paging pair.
            /// </summary>
            Task<global::OrbiterApp.Models.CommentsView> global::OrbiterApp.Backend.IOrbiterApi.GetCommentsOnPost(int postId, long skip, int take, bool reverse, CancellationToken ct)
            {
                var arguments = new object[] { postId, skip, take, reverse, ct };
                return ((Task<global::OrbiterApp.Models.CommentsView>)requestBuilder.BuildRestResultFuncForMethod("GetCommentsOnPost", new Type[] { typeof(int), typeof(long), typeof(int), typeof(bool), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.CommentsView> global::OrbiterApp.Backend.IOrbiterApi.GetCommentsOnPhoto(int photoId, long skip, int take, bool reverse, CancellationToken ct)
            {
                var arguments = new object[] { photoId, skip, take, reverse, ct };
                return ((Task<global::OrbiterApp.Models.CommentsView>)requestBuilder.BuildRestResultFuncForMethod("GetCommentsOnPhoto", new Type[] { typeof(int), typeof(long), typeof(int), typeof(bool), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.PostsView> global::OrbiterApp.Backend.IOrbiterApi.GetNotifications(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.PostsView>)requestBuilder.BuildRestResultFuncForMethod("GetNotifications", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.MembersView> global::OrbiterApp.Backend.IOrbiterApi.GetMembersWhoLikePost(int postId, long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { postId, skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetMembersWhoLikePost", new Type[] { typeof(int), typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.MembersView> global::OrbiterApp.Backend.IOrbiterApi.GetMembersWhoLikePhoto(int photoId, long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { photoId, skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetMembersWhoLikePhoto", new Type[] { typeof(int), typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.MembersView> global::OrbiterApp.Backend.IOrbiterApi.GetMembersWhoLikeComment(int commentId, long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { commentId, skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetMembersWhoLikeComment", new Type[] { typeof(int), typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.MembersView> global::OrbiterApp.Backend.IOrbiterApi.GetMemberFollowings(string username, long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { username, skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetMemberFollowings", new Type[] { typeof(string), typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.MembersView> global::OrbiterApp.Backend.IOrbiterApi.GetMemberFollowers(string username, long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { username, skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetMemberFollowers", new Type[] { typeof(string), typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.MembersView> global::OrbiterApp.Backend.IOrbiterApi.GetMembersUnlocked(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetMembersUnlocked", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.MembersView> global::OrbiterApp.Backend.IOrbiterApi.GetMembersBlocked(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MembersView>)requestBuilder.BuildRestResultFuncForMethod("GetMembersBlocked", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Interface route for GetMessages, with search after the paging pair rather than
            /// first.
            /// </summary>
            Task<global::OrbiterApp.Models.MessagesView> global::OrbiterApp.Backend.IOrbiterApi.GetMessages(long skip, int take, string search, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, search, ct };
                return ((Task<global::OrbiterApp.Models.MessagesView>)requestBuilder.BuildRestResultFuncForMethod("GetMessages", new Type[] { typeof(long), typeof(int), typeof(string), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.MessagesView> global::OrbiterApp.Backend.IOrbiterApi.GetMessage(int messageId, CancellationToken ct)
            {
                var arguments = new object[] { messageId, ct };
                return ((Task<global::OrbiterApp.Models.MessagesView>)requestBuilder.BuildRestResultFuncForMethod("GetMessage", new Type[] { typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.MessagesView> global::OrbiterApp.Backend.IOrbiterApi.GetMessagesUnread(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MessagesView>)requestBuilder.BuildRestResultFuncForMethod("GetMessagesUnread", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.MessagesView> global::OrbiterApp.Backend.IOrbiterApi.GetMessagesOnline(long skip, int take, CancellationToken ct)
            {
                var arguments = new object[] { skip, take, ct };
                return ((Task<global::OrbiterApp.Models.MessagesView>)requestBuilder.BuildRestResultFuncForMethod("GetMessagesOnline", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Interface route for GetConversation, with the same five-value layout.
            /// </summary>
            Task<global::OrbiterApp.Models.ConversationView> global::OrbiterApp.Backend.IOrbiterApi.GetConversation(int messageId, long skip, int take, bool reverse, CancellationToken ct)
            {
                var arguments = new object[] { messageId, skip, take, reverse, ct };
                return ((Task<global::OrbiterApp.Models.ConversationView>)requestBuilder.BuildRestResultFuncForMethod("GetConversation", new Type[] { typeof(int), typeof(long), typeof(int), typeof(bool), typeof(CancellationToken) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.ConversationView> global::OrbiterApp.Backend.IOrbiterApi.GetLastConversationWith(int memberId, long skip, int take, bool reverse, CancellationToken ct)
            {
                var arguments = new object[] { memberId, skip, take, reverse, ct };
                return ((Task<global::OrbiterApp.Models.ConversationView>)requestBuilder.BuildRestResultFuncForMethod("GetLastConversationWith", new Type[] { typeof(int), typeof(long), typeof(int), typeof(bool), typeof(CancellationToken) } )(Client, arguments));
            }

            /// <summary>
            /// Interface route for GetCommunityInfo. It keeps the empty arrays, so the lookup
            /// relies on the name and an empty type list.
            /// </summary>
            Task<global::OrbiterApp.Models.CommunityInfo> global::OrbiterApp.Backend.IOrbiterApi.GetCommunityInfo()
            {
                var arguments = new object[] { };
                return ((Task<global::OrbiterApp.Models.CommunityInfo>)requestBuilder.BuildRestResultFuncForMethod("GetCommunityInfo", new Type[] { } )(Client, arguments));
            }

            /// <summary>
            /// Interface route for AccountSignIn, cast to Task&lt;int&gt; like the public copy.
            /// </summary>
            Task<int> global::OrbiterApp.Backend.IOrbiterApi.AccountSignIn(string version)
            {
                var arguments = new object[] { version };
                return ((Task<int>)requestBuilder.BuildRestResultFuncForMethod("AccountSignIn", new Type[] { typeof(string) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.AccountSignOut()
            {
                var arguments = new object[] { };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("AccountSignOut", new Type[] { } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.DeleteAccount()
            {
                var arguments = new object[] { };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("DeleteAccount", new Type[] { } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.SetPushToken(global::OrbiterApp.Models.PushTokenPayload payload)
            {
                var arguments = new object[] { payload };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("SetPushToken", new Type[] { typeof(global::OrbiterApp.Models.PushTokenPayload) } )(Client, arguments));
            }

            Task<bool> global::OrbiterApp.Backend.IOrbiterApi.IsFeatureAllowed(string featureName)
            {
                var arguments = new object[] { featureName };
                return ((Task<bool>)requestBuilder.BuildRestResultFuncForMethod("IsFeatureAllowed", new Type[] { typeof(string) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.AccountChangePassword(global::OrbiterApp.Models.PasswordChangeRequest pw)
            {
                var arguments = new object[] { pw };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("AccountChangePassword", new Type[] { typeof(global::OrbiterApp.Models.PasswordChangeRequest) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.PostLike(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PostLike", new Type[] { typeof(int) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.PostUnlike(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PostUnlike", new Type[] { typeof(int) } )(Client, arguments));
            }

            /// <summary>
            /// Interface route for PostMute. The id must stay ahead of minutes; both are int, so a
            /// swap would not change the lookup.
            /// </summary>
            Task<string> global::OrbiterApp.Backend.IOrbiterApi.PostMute(int id, int minutes)
            {
                var arguments = new object[] { id, minutes };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PostMute", new Type[] { typeof(int), typeof(int) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.PostUnMute(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PostUnMute", new Type[] { typeof(int) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.PostDelete(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PostDelete", new Type[] { typeof(int) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.PostHideSticky(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PostHideSticky", new Type[] { typeof(int) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.PhotoLike(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PhotoLike", new Type[] { typeof(int) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.PhotoUnlike(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PhotoUnlike", new Type[] { typeof(int) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.PhotoDelete(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PhotoDelete", new Type[] { typeof(int) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.PhotoSetAsProfile(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PhotoSetAsProfile", new Type[] { typeof(int) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.PhotoSetAsPrivate(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PhotoSetAsPrivate", new Type[] { typeof(int) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.PhotoRequestManualReview(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PhotoRequestManualReview", new Type[] { typeof(int) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.CommentLike(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("CommentLike", new Type[] { typeof(int) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.CommentUnlike(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("CommentUnlike", new Type[] { typeof(int) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.CommentDelete(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("CommentDelete", new Type[] { typeof(int) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.MemberFollow(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("MemberFollow", new Type[] { typeof(int) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.MemberUnfollow(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("MemberUnfollow", new Type[] { typeof(int) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.MemberBlock(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("MemberBlock", new Type[] { typeof(int) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.MemberUnblock(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("MemberUnblock", new Type[] { typeof(int) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.RemoveUnlock(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("RemoveUnlock", new Type[] { typeof(int) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.ClearNotifications()
            {
                var arguments = new object[] { };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("ClearNotifications", new Type[] { } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.UpdateLocation(global::OrbiterApp.Models.LocationPayload location, bool updatePlaceName)
            {
                var arguments = new object[] { location, updatePlaceName };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("UpdateLocation", new Type[] { typeof(global::OrbiterApp.Models.LocationPayload), typeof(bool) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.AddCommentOnPost(int id, global::OrbiterApp.Models.Comment comment)
            {
                var arguments = new object[] { id, comment };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("AddCommentOnPost", new Type[] { typeof(int), typeof(global::OrbiterApp.Models.Comment) } )(Client, arguments));
            }

            /// <summary>
            /// Interface route for NewPost, where a null onMemberId travels as null in the second
            /// slot.
            /// </summary>
            Task<string> global::OrbiterApp.Backend.IOrbiterApi.NewPost(global::OrbiterApp.Models.Post post, int? onMemberId)
            {
                var arguments = new object[] { post, onMemberId };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("NewPost", new Type[] { typeof(global::OrbiterApp.Models.Post), typeof(int?) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.Post> global::OrbiterApp.Backend.IOrbiterApi.EditPost(int id, global::OrbiterApp.Models.Post post)
            {
                var arguments = new object[] { id, post };
                return ((Task<global::OrbiterApp.Models.Post>)requestBuilder.BuildRestResultFuncForMethod("EditPost", new Type[] { typeof(int), typeof(global::OrbiterApp.Models.Post) } )(Client, arguments));
            }

            /// <summary>
            /// Interface route for EditComment, cast to Task&lt;Post&gt; as in the public copy.
            /// </summary>
            Task<global::OrbiterApp.Models.Post> global::OrbiterApp.Backend.IOrbiterApi.EditComment(int id, global::OrbiterApp.Models.Comment comment)
            {
                var arguments = new object[] { id, comment };
                return ((Task<global::OrbiterApp.Models.Post>)requestBuilder.BuildRestResultFuncForMethod("EditComment", new Type[] { typeof(int), typeof(global::OrbiterApp.Models.Comment) } )(Client, arguments));
            }

            Task<global::OrbiterApp.Models.MemberProfileEdit> global::OrbiterApp.Backend.IOrbiterApi.EditMemberProfile(global::OrbiterApp.Models.MemberProfileEdit memberProfileEdit)
            {
                var arguments = new object[] { memberProfileEdit };
                return ((Task<global::OrbiterApp.Models.MemberProfileEdit>)requestBuilder.BuildRestResultFuncForMethod("EditMemberProfile", new Type[] { typeof(global::OrbiterApp.Models.MemberProfileEdit) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.ChangeUserName(string newUserName)
            {
                var arguments = new object[] { newUserName };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("ChangeUserName", new Type[] { typeof(string) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.PostUnlockApproval(int postId, string verb)
            {
                var arguments = new object[] { postId, verb };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PostUnlockApproval", new Type[] { typeof(int), typeof(string) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.AddCommentOnPhoto(int id, global::OrbiterApp.Models.Comment comment)
            {
                var arguments = new object[] { id, comment };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("AddCommentOnPhoto", new Type[] { typeof(int), typeof(global::OrbiterApp.Models.Comment) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.EditCaptionOnPhoto(int id, global::OrbiterApp.Models.Photo photo)
            {
                var arguments = new object[] { id, photo };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("EditCaptionOnPhoto", new Type[] { typeof(int), typeof(global::OrbiterApp.Models.Photo) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.PhotoUnlockRequest(int memberId)
            {
                var arguments = new object[] { memberId };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PhotoUnlockRequest", new Type[] { typeof(int) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.AddItemOnMessage(int id, global::OrbiterApp.Models.ConversationItem conversationItem)
            {
                var arguments = new object[] { id, conversationItem };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("AddItemOnMessage", new Type[] { typeof(int), typeof(global::OrbiterApp.Models.ConversationItem) } )(Client, arguments));
            }

            /// <summary>
            /// Interface route for AddItemOnNewMessage, which keeps its Task&lt;int&gt; cast.
            /// </summary>
            Task<int> global::OrbiterApp.Backend.IOrbiterApi.AddItemOnNewMessage(int memberId, global::OrbiterApp.Models.ConversationItem conversationItem)
            {
                var arguments = new object[] { memberId, conversationItem };
                return ((Task<int>)requestBuilder.BuildRestResultFuncForMethod("AddItemOnNewMessage", new Type[] { typeof(int), typeof(global::OrbiterApp.Models.ConversationItem) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.MessageDelete(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("MessageDelete", new Type[] { typeof(int) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.MessageMarkAsRead(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("MessageMarkAsRead", new Type[] { typeof(int) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.MessageMarkAsUnread(int id)
            {
                var arguments = new object[] { id };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("MessageMarkAsUnread", new Type[] { typeof(int) } )(Client, arguments));
            }

            /// <summary>
            /// Interface route for PhotoUpload, passing the StreamPart reference third without
            /// touching the stream.
            /// </summary>
            Task<string> global::OrbiterApp.Backend.IOrbiterApi.PhotoUpload(bool isPrivate, bool isPrimary, StreamPart stream)
            {
                var arguments = new object[] { isPrivate, isPrimary, stream };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PhotoUpload", new Type[] { typeof(bool), typeof(bool), typeof(StreamPart) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.PhotoUploadToMessage(int messageId, StreamPart stream)
            {
                var arguments = new object[] { messageId, stream };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PhotoUploadToMessage", new Type[] { typeof(int), typeof(StreamPart) } )(Client, arguments));
            }

            Task<string> global::OrbiterApp.Backend.IOrbiterApi.ProcessPlayStorePurchase(global::OrbiterApp.Models.GoogleSubscription googleSubscription)
            {
                var arguments = new object[] { googleSubscription };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("ProcessPlayStorePurchase", new Type[] { typeof(global::OrbiterApp.Models.GoogleSubscription) } )(Client, arguments));
            }

            /// <summary>
            /// Interface route for ProcessApplePurchase; the InAppBillingPurchase type in the key
            /// must match the interface parameter.
            /// </summary>
            Task<string> global::OrbiterApp.Backend.IOrbiterApi.ProcessApplePurchase(global::Plugin.InAppBilling.InAppBillingPurchase purchase)
            {
                var arguments = new object[] { purchase };
                return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("ProcessApplePurchase", new Type[] { typeof(global::Plugin.InAppBilling.InAppBillingPurchase) } )(Client, arguments));
            }
        }
    }
}
namespace OrbiterAppRefitInternalGenerated
{
    /// <summary>
    /// Lets the Preserve marker be placed on almost any kind of declaration, including the classes
    /// and methods above. The type is sealed, so no subclass can change what it carries. It serves
    /// as the PreserveAttribute that tools looking for an attribute of that name can find, for
    /// instance a linker that keeps the marked members.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    sealed class PreserveAttribute : Attribute
    {
        /// <summary>
        /// A public field rather than a property, so it can be set as a named argument, as in
        /// [Preserve(AllMembers = true)]. The uses in this document set no arguments, so it stays
        /// false.
        /// </summary>
        public bool AllMembers;
        /// <summary>
        /// Settable in the same way as AllMembers and likewise false for every use shown here.
        /// </summary>
        public bool Conditional;
    }
}
#pragma warning restore
