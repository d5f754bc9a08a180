/*
 * Data for choosing a community: "what's new" entries, the communities themselves and categories
 * that group them. A category stores community names as they appear in JSON and turns them into
 * Community objects through the running App's AccountService. A community derives its embedded
 * image resource paths from its Name and its ad unit from the current platform.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using OrbiterApp.Backend;
using Xamarin.Forms;

namespace OrbiterApp.Models
{
	public class Switcher
	{
		public List<WhatsNewItem> WhatsNew { get; set; }
		public List<Community> Communities { get; set; }
		public List<Category> Categories { get; set; }

		public class WhatsNewItem : Section
		{
			/// <summary>
			/// Defaults to "All" when the JSON omits Platform.
			/// </summary>
			public string Platform { get; set; } = "All";
			public bool IsCurrent { get; set; }
		}

		public class Community
		{
			public string Code { get; set; }
			public string Name { get; set; }
			public bool IsPreLaunch { get; set; }
			public bool HasLaunched => !IsPreLaunch;
			public string Domain { get; set; }
			public string PremiumPlan { get; set; }
			public List<string> InAppProductIds { get; set; }
			public string AdUnitIos { get; set; }
			public string AdUnitAndroid { get; set; }
			public string ColorPrimary { get; set; }
			public string ColorOverPrimary { get; set; }
			public string ColorAccent { get; set; }
			public string Caption { get; set; }
			public string Description { get; set; }
			public List<Section> CoverSections { get; set; }

			public string LogoResource { get { return $"resource://OrbiterApp.Resources.logo-{Name.ToLower()}-24h@3x.png"; } }
			public string BannerMediumResource { get { return $"resource://OrbiterApp.Resources.banner-medium-{Name.ToLower()}-220x140@3x.png"; } }
			public string BannerHeroResource { get { return $"resource://OrbiterApp.Resources.banner-hero-{Name.ToLower()}-416x234@3x.png"; } }

			public string AdUnit {
				// Returns the iOS unit on iOS and the Android unit on every other platform.
				get { return Device.RuntimePlatform == Device.iOS ? AdUnitIos : AdUnitAndroid; }
			}
		}

		public class Category
		{
			public string Name { get; set; }
			[JsonProperty("Communities")]
			public List<string> CommunityNames { get; set; }
			/// <summary>
			/// Both members would otherwise share the JSON name "Communities"; this one is left out
			/// of serialization.
			/// </summary>
			[JsonIgnore]
			public List<Community> Communities {
				// Builds a new list on every read by passing each name to
				// AccountService.GetCommunity. It requires App.Current to be an App.
				get { return CommunityNames.Select((App.Current as App).AccountService.GetCommunity).ToList(); }
			}
		}

		public class Section
		{
			public string Heading { get; set; }
			public string Content { get; set; }
		}
	}
}
