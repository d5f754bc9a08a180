/*
 * Extends the member record with the full profile shown on member pages: photo, location, personal
 * fields, relationship data, dates and counts. Raw fields come from JSON, and computed JsonIgnore
 * properties turn them into display text such as shortened counts, relative dates, bullet
 * separators and button labels. Only IsBlocked raises notifications among its setters, and
 * RequestAccessToggle changes the pending-request flag locally.
 */
using Humanizer;
using Newtonsoft.Json;
using OrbiterApp.Backend;
using OrbiterApp.Helpers;
using OrbiterApp.Pages;
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace OrbiterApp.Models
{
    [JsonObject]
    public class MemberDetails : Member
    {
        #region Properties

        public string ThumbnailUrl { get; set; }

        public string PhotoUrl { get; set; }

        public int PhotoCntrY { get; set; }

        public string City { get; set; }

        public string StateAndCountry { get; set; }

        public string Distance { get; set; }

        public string Client { get; set; }

        public string Age { get; set; }

        public string Gender { get; set; }

        public string InterestedIn { get; set; }

        public string Weight { get; set; }

        public string Height { get; set; }

        public string Languages { get; set; }

        public string Ethnicity { get; set; }

        public string TextField1 { get; set; }

        public string TextField1_Label { get; set; }

        public string TextField2 { get; set; }

        public string TextField2_Label { get; set; }

        public string TextField3 { get; set; }

        public string TextField3_Label { get; set; }

        public string SocialTags { get; set; }

        public string Relationship { get; set; }

        public string LookingFor { get; set; }

        public string Description { get; set; }

        public string Bio { get; set; }

        public string BodyTypesLiked { get; set; }

        public string BodyPartsLiked { get; set; }

        public string SexualInterests { get; set; }

        public string MutualKinks { get; set; }

        public DateTime? JoinDate { get; set; }

        public DateTime? LastVisitedYouDate { get; set; }

        public DateTime? LastConnectionDate { get; set; }

        public int PostsCount { get; set; }

        public int FollowingCount { get; set; }

        public int FollowersCount { get; set; }

        public bool IsFollower { get; set; }

        private bool _isBlocked;
        /// <summary>
        /// Also raises IsNotSelfOrAdminOrBlocked because that flag is computed from this one.
        /// </summary>
        public bool IsBlocked
        {
            get => _isBlocked;
            set
            {
                _isBlocked = value;
                OnPropertyChanged(nameof(IsBlocked));
                OnPropertyChanged(nameof(IsNotSelfOrAdminOrBlocked));
            }
        }

        public bool IsAdmin { get; set; }

        [JsonIgnore]
        public bool IsNotAdmin => !IsAdmin;

        /// <summary>
        /// Goes through IsNotSelf, which has no try/catch, so an exception from the self check
        /// reaches the binding.
        /// </summary>
        [JsonIgnore]
        public bool IsNotSelfOrAdminOrBlocked => IsNotSelf && IsNotAdmin && !IsBlocked;

        public bool IsAuthorizedViewer { get; set; }

        public bool IsPrivateFolderUnlocked { get; set; }

        public bool IsUnlockRequestPending { get; set; }

        public int PublicPhotosCount { get; set; }

        public int PrivatePhotosCount { get; set; }

        /// <summary>
        /// Humanizer shortens the count with one decimal and the result is uppercased: 1500 gives
        /// "1.5k", then "1.5K"; 999 stays "999".
        /// </summary>
        [JsonIgnore]
        public string FollowingCountSimplified => FollowingCount.ToMetric(decimals: 1).ToUpper();

        [JsonIgnore]
        public string FollowersCountSimplified => FollowersCount.ToMetric(decimals: 1).ToUpper();

        [JsonIgnore]
        public string PostsCountSimplified => PostsCount.ToMetric(decimals: 1).ToUpper();

        /// <summary>
        /// A fixed en-US culture keeps relative date text in English whatever the device language.
        /// </summary>
        private static CultureInfo cultureInfo = new CultureInfo("en-US");
        [JsonIgnore]
        public string JoinDateRel => JoinDate?.Humanize(culture: cultureInfo).ToFirstUpper();

        /// <summary>
        /// A missing date shows "Not yet" instead of null.
        /// </summary>
        [JsonIgnore]
        public string LastVisitedYouDateRel => LastVisitedYouDate?.Humanize(culture: cultureInfo).ToFirstUpper() ?? "Not yet";

        /// <summary>
        /// Null when there is no connection date; the text comes from the HumanizeToTiny helper.
        /// </summary>
        [JsonIgnore]
        public string LastConnectionDateRel => LastConnectionDate?.HumanizeToTiny(true);

        /// <summary>
        /// The separator exists only when its field has text, so an empty field leaves no stray
        /// bullet; the three properties after it follow the same rule.
        /// </summary>
        [JsonIgnore]
        public string RelationshipBullet => string.IsNullOrEmpty(Relationship) ? null : " • ";

        [JsonIgnore]
        public string HeightBullet => string.IsNullOrEmpty(Height) ? null : " • ";

        [JsonIgnore]
        public string WeightBullet => string.IsNullOrEmpty(Weight) ? null : " • ";

        [JsonIgnore]
        public string DistanceBullet => string.IsNullOrEmpty(Distance) ? null : " • ";

        [JsonIgnore]
        public bool SocialTagsIsDefined => !string.IsNullOrEmpty(SocialTags);

        [JsonIgnore]
        public bool HasBio => !string.IsNullOrEmpty(Bio);

        [JsonIgnore]
        public bool HasPrivatePhotos => PrivatePhotosCount > 0;

        /// <summary>
        /// Android always gets the short label; other platforms say "Yourself" for the signed-in
        /// member, else the capitalized UserName.
        /// </summary>
        [JsonIgnore]
        public string SeeMoreAboutButtonText => Device.RuntimePlatform == Device.Android ? "See More" : $"See More About {(IsSelf ? "Yourself" : UserName.ToFirstUpper())}";

        #endregion

        #region

        public async Task UINavigateToAboutAsync(Page page)
        {
            await page.Navigation.PushAsync(new MemberAboutPage(this) { Title = $"About {UserName}" });
        }

        /// <summary>
        /// Only flips the local flag and notifies; no backend call is made here.
        /// </summary>
        public void RequestAccessToggle()
        {
            IsUnlockRequestPending = !IsUnlockRequestPending;
            OnPropertyChanged(nameof(IsUnlockRequestPending));
        }

        #endregion
    }
}
