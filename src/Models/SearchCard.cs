/*
 * Holds search filter criteria that serialize as a JSON object using the lowercase member names as
 * they stand. The four range filters are int arrays of lower bound then upper bound, the other
 * arrays hold int values per category, and the bools and nearMe are on/off switches.
 */
using Humanizer;
using Newtonsoft.Json;
using OrbiterApp.Backend;
using OrbiterApp.Helpers;

namespace OrbiterApp.Models
{
	[JsonObject]
	public class SearchCard: BasePropertyNotify
	{
		public SearchCard() { }
		/// <summary>
		/// Passing true fills the four ranges with preset [lower, upper] pairs, e.g. age becomes
		/// [18, 75]. Passing false, or using the parameterless constructor, leaves every array
		/// null.
		/// </summary>
		public SearchCard(bool getBounds) {
			if (getBounds) {
				this.age = new[] { 18, 75 };
				this.bmi = new[] { 16, 70 };
				this.weight = new[] { 80, 600 };
				this.height = new[] { 153, 203 };
			}
		}

		public int[] age { get; set; }
		public int[] bmi { get; set; }
		public int[] weight { get; set; }
		public int[] height { get; set; }
		public string location { get; set; }
		public string username { get; set; }
		public int[] socialTags { get; set; }
		public int[] kinkTags10 { get; set; }
		public int[] kinkTags20 { get; set; }
		public int[] kinkTags100 { get; set; }
		public int[] kinkTags200 { get; set; }
		public int[] kinkTags300 { get; set; }
		public int[] kinkTags400 { get; set; }
		public int[] interests { get; set; }
		public int[] bodyTypes { get; set; }
		public int[] languages { get; set; }
		public int[] relationships { get; set; }
		public int[] ethnicities { get; set; }
		public int[] bodyHair { get; set; }
		public int[] facialHair { get; set; }
		public bool hasPhotos { get; set; }
		public bool hasPrivatePhotos { get; set; }
		public bool isOnline { get; set; }
		public bool isActive { get; set; }
		public bool isFollower { get; set; }
		public bool imFollowing { get; set; }
		public bool isNew { get; set; }
		public bool imTheirBodyType { get; set; }
		/// <summary>
		/// Nullable, so null stays distinct from an explicit false.
		/// </summary>
		public bool? nearMe { get; set; }
	}
}
