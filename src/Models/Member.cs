/*
 * A bindable member record, deserialized from JSON, whose setters and commands report changes
 * through OnPropertyChanged from BasePropertyNotify so bound views refresh. Flags marked
 * JsonIgnore are computed on each read and drive button visibility. Each UI…CommitAsync method
 * follows the same order: confirm with an alert where asked, flip the local flag first, call
 * Backend.Data.Update, broadcast a MessagingCenter message on success, and flip the flag back if
 * the call throws. The UINavigate methods push a new page onto the passed page's navigation stack.
 */
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using Newtonsoft.Json;
using OrbiterApp.Helpers;
using OrbiterApp.Pages;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace OrbiterApp.Models
{
    [JsonObject]
    public class Member : BasePropertyNotify
    {
        #region Properties

        public int Id { get; set; }

        private string _userName;
        public string UserName
        {
            get => _userName;
            set
            {
                _userName = value;
                OnPropertyChanged(nameof(UserName));
            }
        }

        private string _firstName;
        public string FirstName
        {
            get => _firstName;
            set
            {
                _firstName = value;
                OnPropertyChanged(nameof(FirstName));
            }
        }

        private string _iconUrl;
        public string IconUrl
        {
            get => _iconUrl;
            set
            {
                _iconUrl = value;
                OnPropertyChanged(nameof(IconUrl));
            }
        }

        public bool IsOnline { get; set; }

        public bool IsAway { get; set; }

        public string Status { get; set; }

        public string PlaceName { get; set; }

        public bool IsFollowing { get; set; }

        /// <summary>
        /// Compares Id with the signed-in member id from the App instance; if Application.Current
        /// is not an App, the as-cast gives null and the member access throws, and IsSelf and
        /// IsNotSelf let that exception reach the caller.
        /// </summary>
        [JsonIgnore]
        public bool IsSelf => Id == (Application.Current as App).AccountService.GetMemberId();

        [JsonIgnore]
        public bool IsNotSelf => !IsSelf;

        /// <summary>
        /// True only when the member is neither online nor away.
        /// </summary>
        [JsonIgnore]
        public bool IsOffline => !IsOnline && !IsAway;

        [JsonIgnore]
        public bool IsNotFollowing
        {
            get
            {
                // Any exception from IsSelf is swallowed and counted as not self, so the flag then
                // depends on IsFollowing alone.
                var isSelf = false;
                try
                {
                    isSelf = IsSelf;
                }
                catch
                {
                }
                return !IsFollowing && !isSelf;
            }
        }

        /// <summary>
        /// Ids of zero or below count as restricted; they get blurred icons, but only negative ids
        /// are sent to the paywall in UINavigateToProfileAsync.
        /// </summary>
        [JsonIgnore]
        public bool IsNotRestricted => Id > 0;

        [JsonIgnore]
        public bool PlaceIsDefined => !string.IsNullOrEmpty(PlaceName);

        [JsonIgnore]
        public bool PlaceIsNotDefined => !PlaceIsDefined;

        /// <summary>
        /// Client-side state only, never read from JSON, so it starts false and the revoke button
        /// starts visible.
        /// </summary>
        [JsonIgnore]
        public bool IsUnlockRevoked { get; set; }

        [JsonIgnore]
        public bool ShowRevokeButton => !IsUnlockRevoked;

        /// <summary>
        /// Also client-side only; its default of false keeps the unblock button visible until a
        /// toggle sets it.
        /// </summary>
        [JsonIgnore]
        public bool IsUnblocked { get; set; }

        [JsonIgnore]
        public bool ShowUnblockButton => !IsUnblocked;

        /// <summary>
        /// Restricted members get a blur of radius 10 and a crop with zoom 1.2 at offsets 0, 0, and
        /// others get null for no transformation; each read builds a new list.
        /// </summary>
        [JsonIgnore]
        public List<ITransformation> IconTransformations => IsNotRestricted ? null : new List<ITransformation>
        {
            new BlurredTransformation(10),
            new CropTransformation(1.2, 0, 0)
        };

        #endregion

        #region Commands

        /// <summary>
        /// A null argument flips the flag and a value sets it. IsNotFollowing is computed, so its
        /// change has to be raised here as well.
        /// </summary>
        public void FollowingToggle(bool? isFollowing = null)
        {
            IsFollowing = isFollowing ?? !IsFollowing;
            OnPropertyChanged(nameof(IsFollowing));
            OnPropertyChanged(nameof(IsNotFollowing));
        }

        public void UnlockRevokeToggle()
        {
            IsUnlockRevoked = !IsUnlockRevoked;
            OnPropertyChanged(nameof(IsUnlockRevoked));
            OnPropertyChanged(nameof(ShowRevokeButton));
        }

        public void UnblockToggle(bool? isUnblocked = null)
        {
            IsUnblocked = isUnblocked ?? !IsUnblocked;
            OnPropertyChanged(nameof(IsUnblocked));
            OnPropertyChanged(nameof(ShowUnblockButton));
        }

        /// <summary>
        /// Following needs no confirmation because answer starts as true when not following; only
        /// unfollowing asks. The flag flips before the request, so the lambda reads the new value:
        /// IsFollowing false becomes true, which calls MemberFollow.
        /// </summary>
        public async Task UIFollowingToggleCommitAsync(Page page)
        {
            bool answer = !IsFollowing;
            if (!answer)
            {
                answer = await page.DisplayAlert("Unfollow", $"Are you sure you want to unfollow {UserName}?", "Unfollow", "Cancel");
            }
            if (answer)
            {
                FollowingToggle();
                try
                {
                    await Backend.Data.Update(api => IsFollowing ? api.MemberFollow(Id) : api.MemberUnfollow(Id));
                    MessagingCenter.Send(this, "MemberFollowUnfollow");
                }
                catch (System.Exception e)
                {
                    // Only this command reports the failure to App Center Crashes before showing
                    // it and flipping the flag back.
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                    await page.DisplayAlert("Oops...", e.Message, "Dismiss");
                    FollowingToggle();
                }
            }
        }

        public async Task UIUnlockRevokeCommitAsync(Page page)
        {
            bool answer = await page.DisplayAlert("Revoke Private Photo Access", $"Are you sure you want to revoke the authorization given to {UserName}?", "Revoke", "Cancel");
            if (answer)
            {
                UnlockRevokeToggle();
                try
                {
                    // UnlockRevokeToggle ran first, so the revoke button is already hidden while
                    // this request runs; on failure the second toggle shows it again.
                    await Backend.Data.Update(api => api.RemoveUnlock(Id));
                    MessagingCenter.Send(this, "MePageUpdated");
                }
                catch (System.Exception e)
                {
                    await page.DisplayAlert("Oops...", e.Message, "Dismiss");
                    UnlockRevokeToggle();
                }
            }
        }

        public async Task UIBlockCommitAsync(Page page)
        {
            bool answer = await page.DisplayAlert("Block Member", $"Are you sure you want to block {UserName}? This can't be undone for the next 72 hours.", "Block", "Cancel");
            if (answer)
            {
                // Setting false marks the member as blocked, which shows the unblock button; on
                // failure UnblockToggle(true) restores the unblocked state.
                UnblockToggle(false);
                try
                {
                    await Backend.Data.Update(api => api.MemberBlock(Id));
                    MessagingCenter.Send(this, "MemberBlocked");
                    MessagingCenter.Send(this, "MePageUpdated");
                }
                catch (System.Exception e)
                {
                    await page.DisplayAlert("Oops...", e.Message, "Dismiss");
                    UnblockToggle(true);
                }
            }
            else
            {
                // On cancel the flag is set directly, so no change notifications are raised for
                // IsUnblocked or ShowUnblockButton.
                IsUnblocked = true;
            }
        }

        public async Task UIUnblockCommitAsync(Page page)
        {
            bool answer = await page.DisplayAlert("Unblock Member", $"Are you sure you want to unblock {UserName}?", "Unblock", "Cancel");
            if (answer)
            {
                // Flips rather than sets, so the toggle in the catch block reverses exactly this
                // change.
                UnblockToggle();
                try
                {
                    await Backend.Data.Update(api => api.MemberUnblock(Id));
                    MessagingCenter.Send(this, "MemberUnblocked");
                    MessagingCenter.Send(this, "MePageUpdated");
                }
                catch (System.Exception e)
                {
                    await page.DisplayAlert("Oops...", e.Message, "Dismiss");
                    UnblockToggle();
                }
            }
        }

        public async Task UIRemoveProfilePhoto(Page page)
        {
            bool answer = await page.DisplayAlert("Remove Profile Photo", "Are you sure you want to remove your profile photo? This will not remove the photo itself.", "Remove", "Cancel");
            if (answer)
            {
                // No local state changes here, so a failure only needs an alert.
                try
                {
                    await Backend.Data.Update(api => api.PhotoSetAsProfile(-1));
                    MessagingCenter.Send(this, "MePageUpdated");
                }
                catch (System.Exception e)
                {
                    await page.DisplayAlert("Oops...", e.Message, "Dismiss");
                }
            }
        }

        public async Task UINavigateToFollowersAsync(Page page)
        {
            // The new page gets the intent and this member's UserName; each of these navigation
            // helpers sets a fixed title.
            await page.Navigation.PushAsync(new ListOfMembersPage(ListOfMembersIntents.FollowedByMember, UserName) { Title = "Followers" });
        }

        public async Task UINavigateToFollowingsAsync(Page page)
        {
            await page.Navigation.PushAsync(new ListOfMembersPage(ListOfMembersIntents.FollowingMember, UserName) { Title = "Following" });
        }

        public async Task UINavigateToUnlockedAsync(Page page)
        {
            await page.Navigation.PushAsync(new ListOfMembersPage(ListOfMembersIntents.AuthorizedViewers, UserName) { Title = "Authorized Viewers" });
        }

        public async Task UINavigateToBlockedAsync(Page page)
        {
            await page.Navigation.PushAsync(new ListOfMembersPage(ListOfMembersIntents.BlockedMembers, UserName) { Title = "Blocked" });
        }

        public async Task UINavigateToProfileAsync(Page page)
        {
            // Negative ids open the paywall, which receives null as its second argument; every
            // other id, zero included, opens the member page.
            if (Id < 0)
            {
                await AccountService.PaywallRestriction(page, null);
            }
            else
            {
                await page.Navigation.PushAsync(new MemberPage(Id) { Title = UserName });
            }
        }

        public async Task UINavigateToWallAsync(Page page)
        {
            // Passes this instance rather than an id, so the pushed page works on the same object.
            await page.Navigation.PushAsync(new NewsfeedPage(this) { Title = "Posts" });
        }

        public async Task UINavigateToLastConversationAsync(Page page)
        {
            await page.Navigation.PushAsync(new ConversationPage(this, false) { Title = "Message" });
        }

        public async Task UINavigateToMessagesAsync(Page page)
        {
            await page.Navigation.PushAsync(new MessagesPage(UserName) { Title = "Messages" });
        }

        #endregion
    }
}
