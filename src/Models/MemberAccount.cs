/*
 * Extends the member record with account-level data: photo and follow counts, premium plan
 * details, both photo lists and community info, plus header text built from the counts.
 */
using Newtonsoft.Json;
using OrbiterApp.Backend;
using System;
using System.Collections.Generic;

namespace OrbiterApp.Models
{
    [JsonObject]
    public class MemberAccount : Member
    {
        #region Properties

        public int PublicPhotosCount { get; set; }

        public int PrivatePhotosCount { get; set; }

        public int FollowingCount { get; set; }

        public int FollowersCount { get; set; }

        private int? _unlockedCount;
        /// <summary>
        /// Nullable, so a missing value can differ from zero; only this setter and CommunityInfo's
        /// raise change notifications in this class.
        /// </summary>
        public int? UnlockedCount
        {
            get => _unlockedCount;
            set
            {
                _unlockedCount = value;
                OnPropertyChanged(nameof(UnlockedCount));
            }
        }

        public int? BlockedCount { get; set; }

        public string PlanName { get; set; }

        public bool IsPremium { get; set; }

        [JsonIgnore]
        public bool IsNotPremium => !IsPremium;

        public DateTime PremiumEndsOn { get; set; }

        /// <summary>
        /// The count shows only when positive: 0 gives "Public Photos", 3 gives "Public Photos
        /// (3)".
        /// </summary>
        [JsonIgnore]
        public string PublicPhotosHeader => PublicPhotosCount > 0 ? $"Public Photos ({PublicPhotosCount})" : "Public Photos";

        [JsonIgnore]
        public string PrivatePhotosHeader => PrivatePhotosCount > 0 ? $"Private Photos ({PrivatePhotosCount})" : "Private Photos";

        /// <summary>
        /// Converts to local time and formats with the "f" pattern, a long date with short time in
        /// the current culture; a value whose Kind is Unspecified is treated as UTC by ToLocalTime.
        /// </summary>
        [JsonIgnore]
        public string PremiumEndsOnLocalFormatted => PremiumEndsOn.ToLocalTime().ToString("f");

        public List<Photo> PublicPhotos { get; set; }

        public List<Photo> PrivatePhotos { get; set; }

        public bool HasProfilePhoto { get; set; }

        private CommunityInfo communityInfo;
        public CommunityInfo CommunityInfo
        {
            get => communityInfo;
            set
            {
                communityInfo = value;
                OnPropertyChanged(nameof(CommunityInfo));
            }
        }

        #endregion
    }
}
