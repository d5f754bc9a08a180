// Stand-in for the community server: members' profiles and people lists, member search and the
// "My Type" filter, follow and block, private photo access, and the notifications list.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Server
{
	public static partial class CommunityServer
	{
		/// <summary>Adds a notification for its owner, unless the actor is the owner, and tells the owner's live connections.</summary>
		public static void Notify(Community c, int ownerId, int actorId, string text, string postType = null, int? postId = null, int? photoId = null)
		{
			if (ownerId == actorId)
				return;
			c.Notifications.Add(new Notification { Id = c.NewId(), OwnerId = ownerId, ActorId = actorId, Text = text, DateCreated = DateTime.UtcNow, PostType = postType, PostId = postId, PhotoId = photoId });
			var count = c.Notifications.Count(n => n.OwnerId == ownerId);
			_ = LiveHub.Send(c, ownerId, "UpdateAlertsBadge", count);
			_ = LiveHub.Send(c, ownerId, "UpdateAlerts", count);
		}

		static void MapMember(RouteGroupBuilder api)
		{
			const double NearbyKm = 500;
			const string UnlockRequest = "NotifyUnlockRequest";
			var genders = new Dictionary<int, string> { { 1, "Man" }, { 2, "Woman" }, { 3, "Non-binary" } };
			// The profile keys (as the app's MemberProfileEdit names them) that a search card's lists match.
			var tags = new Dictionary<string, string>
			{
				{ "socialTags", "SocialTags" }, { "kinkTags20", "InterestedIn" }, { "kinkTags100", "WhatImInto" }, { "kinkTags200", "CommunityInterests" },
				{ "kinkTags300", "BodyPartsLiked" }, { "kinkTags400", "SexualInterests" }, { "interests", "LookingFor" }, { "bodyTypes", "BodyType" },
				{ "languages", "Languages" }, { "relationships", "Relationships" }, { "ethnicities", "Ethnicity" }, { "bodyHair", "BodyHair" }, { "facialHair", "FacialHair" },
			};

			static int Age(Member m)
			{
				var (today, age) = (DateTime.UtcNow.Date, DateTime.UtcNow.Year - m.BirthDate.Year);
				return m.BirthDate.Date > today.AddYears(-age) ? age - 1 : age;
			}
			static int[] Ints(JsonNode node) => node switch
			{
				JsonArray array => array.Where(n => n != null).Select(n => (int)n).ToArray(),
				JsonValue value when value.TryGetValue<int>(out var i) => new[] { i },
				_ => null,
			};
			static int? Int(JsonObject o, string key) => Ints(o?[key])?.FirstOrDefault();
			static bool Flag(JsonObject card, string key) => card[key] is JsonValue v && v.TryGetValue<bool>(out var b) && b;
			// A range applies to a member who has the value; one who lacks it fits only the client's default range.
			static bool InRange(JsonObject card, string key, int? value, int min, int max)
			{
				var range = Ints(card[key]);
				if (range?.Length != 2)
					return true;
				return value == null ? range[0] <= min && range[1] >= max : value >= range[0] && value <= range[1];
			}

			// The members a viewer may see in a list: not deleted, no block either way, and not themselves but in another's follow lists.
			static IEnumerable<Member> Visible(Community c, Member me, IEnumerable<Member> members, bool withSelf) =>
				members.Where(m => m != null && !m.Deleted && (withSelf || m.Id != me.Id) && !Blocked(c, me, m.Id));
			// A page of members by offset (no LastItemTicks: the app then pages by offset).
			static IResult Page(Community c, Member me, IEnumerable<Member> members, long skip, int take, bool? filtered = null, bool withSelf = false)
			{
				var list = Visible(c, me, members, withSelf).ToList();
				return Json(new { MembersBasic = list.Skip((int)skip).Take(take).Select(m => MemberShape(c, m, me)), ItemCount = list.Count, IsMyTypeFiltered = filtered });
			}
			IEnumerable<Member> ByDistance(Member me, IEnumerable<Member> members, double? lat = null, double? lng = null) =>
				members.OrderBy(m => Km(m, lat ?? me.Latitude, lng ?? me.Longitude) ?? double.MaxValue);

			bool Fits(Community c, Member me, Member m, JsonObject card)
			{
				var username = (string)card["username"];
				if (!string.IsNullOrEmpty(username) && !m.UserName.Contains(username, StringComparison.OrdinalIgnoreCase))
					return false;
				var location = ((string)card["location"])?.Split(',');
				double? lat = location?.Length == 2 ? double.Parse(location[0], CultureInfo.InvariantCulture) : Flag(card, "nearMe") ? me.Latitude : null;
				double? lng = location?.Length == 2 ? double.Parse(location[1], CultureInfo.InvariantCulture) : Flag(card, "nearMe") ? me.Longitude : null;
				if (lat != null && !(Km(m, lat, lng) <= NearbyKm))
					return false;
				var wanted = Ints(card["kinkTags10"]);
				if (wanted?.Length > 0 && !wanted.Any(g => genders.GetValueOrDefault(g) == m.Gender))
					return false;
				foreach (var (key, profileKey) in tags)
				{
					var codes = Ints(card[key]);
					if (codes?.Length > 0 && Ints(m.Profile?[profileKey])?.Intersect(codes).Any() != true)
						return false;
				}
				var weight = Int(m.Profile, "Weight");
				var pounds = (string)m.Profile?["WeightUnit"] == "kg" ? (int?)(weight / 0.45359237) : weight;
				var photos = c.Photos.Where(p => p.MemberId == m.Id).ToList();
				return InRange(card, "age", Age(m), 18, 75) && InRange(card, "height", Int(m.Profile, "HeightCm"), 153, 203) && InRange(card, "weight", pounds, 80, 600)
					&& (!Flag(card, "hasPhotos") || photos.Any(p => !p.IsPrivate)) && (!Flag(card, "hasPrivatePhotos") || photos.Any(p => p.IsPrivate))
					&& (!Flag(card, "isOnline") || m.IsOnline) && (!Flag(card, "isActive") || m.IsOnline || m.LastConnectionDate > DateTime.UtcNow.AddDays(-30))
					&& (!Flag(card, "isNew") || m.JoinDate > DateTime.UtcNow.AddDays(-30))
					&& (!Flag(card, "isFollower") || m.Following.Contains(me.Id)) && (!Flag(card, "imFollowing") || me.Following.Contains(m.Id));
			}
			// The "My Type" filter, when it is on, narrows the Online and Nearby lists.
			IEnumerable<Member> MyType(Community c, Member me, IEnumerable<Member> members) =>
				me.MyTypeFilterEnabled && me.MyTypeFilter != null ? members.Where(m => Fits(c, me, m, me.MyTypeFilter)) : members;


			api.MapGet("/Member/{id:int}/Details", (HttpContext context, int id) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
				{
					var m = c.Member(id);
					if (m == null || m.Blocked.ContainsKey(me.Id))
						return Refused("This member is not available.", 404);
					if (m.Id != me.Id && !me.Setting("AnonymousViewing", false))
						m.Visitors[me.Id] = DateTime.UtcNow;
					var photo = c.Photos.FirstOrDefault(p => p.Id == m.ProfilePhotoId);
					var km = m.Id == me.Id ? null : Km(m, me.Latitude, me.Longitude);
					return Json(Merged(new
					{
						m.Id, m.UserName, m.FirstName, m.IsOnline, IsAway = false, m.PlaceName,
						IsFollowing = me.Following.Contains(m.Id),
						IconUrl = photo == null ? null : PhotoUrl(c, photo, "icon"),
						PhotoUrl = photo == null ? null : PhotoUrl(c, photo, "full"),
						m.City, m.StateAndCountry,
						Distance = km == null ? null : $"{km:0} km",
						Age = Age(m).ToString(), m.Gender, m.Description, Bio = m.Description,
						JoinDate = When(m.JoinDate),
						LastVisitedYouDate = me.Visitors.TryGetValue(m.Id, out var visited) ? When(visited) : (DateTime?)null,
						LastConnectionDate = m.LastConnectionDate == null ? (DateTime?)null : When(m.LastConnectionDate.Value),
						PostsCount = c.Posts.Count(p => p.WallMemberId == m.Id || p.MemberId == m.Id && p.WallMemberId == null),
						FollowingCount = m.Following.Count(f => c.Member(f) != null),
						FollowersCount = c.Members.Count(f => !f.Deleted && f.Following.Contains(m.Id)),
						IsFollower = m.Following.Contains(me.Id),
						IsBlocked = me.Blocked.ContainsKey(m.Id),
						m.IsAdmin,
						IsAuthorizedViewer = me.Unlocked.Contains(m.Id),
						IsPrivateFolderUnlocked = m.Id == me.Id || m.Unlocked.Contains(me.Id),
						IsUnlockRequestPending = c.Notifications.Any(n => n.OwnerId == m.Id && n.ActorId == me.Id && n.PostType == UnlockRequest && !n.IsUnlockAccepted),
						PublicPhotosCount = c.Photos.Count(p => p.MemberId == m.Id && !p.IsPrivate),
						PrivatePhotosCount = c.Photos.Count(p => p.MemberId == m.Id && p.IsPrivate),
					}, ProfileTexts(m)));
				}
			});

			api.MapGet("/List/Online", (HttpContext context, long skip, int take) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
					return Page(c, me, MyType(c, me, c.Members.Where(m => m.IsOnline)).OrderByDescending(m => m.LastConnectionDate), skip, take, me.MyTypeFilterEnabled);
			});

			// A picked place (lat and lng) stands in for the member's stored location; Refit sends them empty when unset.
			api.MapGet("/List/Nearby/Recent", (HttpContext context, long skip, int take, string lat, string lng) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
				{
					var (atLat, atLng) = double.TryParse(lat, NumberStyles.Float, CultureInfo.InvariantCulture, out var la) && double.TryParse(lng, NumberStyles.Float, CultureInfo.InvariantCulture, out var ln)
						? (la, ln) : (me.Latitude, me.Longitude);
					return Page(c, me, ByDistance(me, MyType(c, me, c.Members.Where(m => Km(m, atLat, atLng) <= NearbyKm)), atLat, atLng), skip, take, me.MyTypeFilterEnabled);
				}
			});

			api.MapGet("/List/Following", (HttpContext context, long skip, int take) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
					return Page(c, me, ByDistance(me, c.Members.Where(m => me.Following.Contains(m.Id))), skip, take);
			});

			api.MapGet("/List/Followers", (HttpContext context, long skip, int take) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
					return Page(c, me, ByDistance(me, c.Members.Where(m => m.Following.Contains(me.Id))), skip, take);
			});

			api.MapGet("/List/Following/{username}", (HttpContext context, string username, long skip, int take) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
				{
					var of = c.Members.FirstOrDefault(m => !m.Deleted && m.UserName.Equals(username, StringComparison.OrdinalIgnoreCase));
					return of == null ? Refused("This member is not available.", 404) : Page(c, me, c.Members.Where(m => of.Following.Contains(m.Id)), skip, take, withSelf: true);
				}
			});

			api.MapGet("/List/Followers/{username}", (HttpContext context, string username, long skip, int take) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
				{
					var of = c.Members.FirstOrDefault(m => !m.Deleted && m.UserName.Equals(username, StringComparison.OrdinalIgnoreCase));
					return of == null ? Refused("This member is not available.", 404) : Page(c, me, c.Members.Where(m => m.Following.Contains(of.Id)), skip, take, withSelf: true);
				}
			});

			api.MapGet("/List/TodaysBirthdays", (HttpContext context, long skip, int take) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				var today = DateTime.UtcNow;
				lock (c)
					return Page(c, me, c.Members.Where(m => m.BirthDate.Month == today.Month && m.BirthDate.Day == today.Day && m.Setting("BirthdayList")), skip, take);
			});

			api.MapGet("/List/NewMembers", (HttpContext context, long skip, int take) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
					return Page(c, me, c.Members.Where(m => m.JoinDate > DateTime.UtcNow.AddDays(-30)).OrderByDescending(m => m.JoinDate), skip, take);
			});

			api.MapGet("/List/Visitors", (HttpContext context, long skip, int take) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
					return Page(c, me, me.Visitors.OrderByDescending(v => v.Value).Select(v => c.Member(v.Key)), skip, take);
			});

			api.MapGet("/List/Unlocked", (HttpContext context, long skip, int take) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
					return Page(c, me, me.Unlocked.Select(c.Member), skip, take);
			});

			api.MapGet("/List/Blocked", (HttpContext context, long skip, int take) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
				{
					var list = me.Blocked.OrderByDescending(b => b.Value).Select(b => c.Member(b.Key)).Where(m => m != null).ToList();
					return Json(new { MembersBasic = list.Skip((int)skip).Take(take).Select(m => MemberShape(c, m, me)), ItemCount = list.Count });
				}
			});

			api.MapPost("/List/MemberSearch", (HttpContext context, long skip, int take, JsonObject card) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
					return Page(c, me, ByDistance(me, c.Members.Where(m => Fits(c, me, m, card))), skip, take);
			});

			api.MapGet("/Member/SearchData", (HttpContext context) =>
			{
				Dictionary<int, string> Codes(params string[] labels) => labels.Select((l, i) => (l, i)).ToDictionary(p => p.i + 1, p => p.l);
				return Json(new
				{
					GendersEnum = genders,
					InterestedInEnum = Codes("Men", "Women", "Everyone"),
					RelationshipsEnum = Codes("Single", "Dating", "Married", "It's complicated"),
					HeightsEnum = Enumerable.Range(140, 71).ToDictionary(cm => cm, cm => $"{cm} cm ({(int)Math.Round(cm / 2.54) / 12}' {(int)Math.Round(cm / 2.54) % 12}\")"),
					SocialTagsEnum = Codes("Beginner", "Amateur", "Professional"),
					LanguagesEnum = Codes("English", "French", "German", "Spanish", "Japanese"),
					EthnicitiesEnum = Codes("Asian", "Black", "Latino", "Middle Eastern", "White", "Mixed"),
					LookingForEnum = Codes("Friends", "Observing partners", "Mentoring", "Chat"),
					WhatImIntoEnum = Codes("Planets", "Deep sky", "Astrophotography"),
					CommunityInterestsEnum = Codes("Star parties", "Meteor showers", "Eclipses"),
					SexualInterestsEnum = Codes("Telescopes", "Binoculars", "Naked eye"),
					BodyTypesEnum = Codes("Slim", "Average", "Athletic", "Large"),
					BodyPartsEnum = Codes("Eyes", "Smile", "Hands"),
					BodyHairEnum = Codes("None", "Some", "Lots"),
					FacialHairEnum = Codes("None", "Stubble", "Beard"),
					WeightUnit = "lb",
					UseGenderTags = true,
				});
			});

			api.MapGet("/Member/MyTypeFilter", (HttpContext context) =>
			{
				lock (CommunityOf(context))
					return Json(Me(context).MyTypeFilter?.DeepClone());
			});

			api.MapPost("/Member/MyTypeFilter", (HttpContext context, JsonObject card) =>
			{
				lock (CommunityOf(context))
					Me(context).MyTypeFilter = card;
				return Done();
			});

			api.MapGet("/Member/MyTypeFilterEnabled", (HttpContext context) =>
			{
				lock (CommunityOf(context))
					return Json(Me(context).MyTypeFilterEnabled);
			});

			api.MapPost("/Member/MyTypeFilterEnabled/{isEnabled}", (HttpContext context, bool isEnabled) =>
			{
				lock (CommunityOf(context))
					Me(context).MyTypeFilterEnabled = isEnabled;
				return Done();
			});

			IResult Follow(HttpContext context, int id, bool add)
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
				{
					var m = c.Member(id);
					if (m == null || m.Id == me.Id || Blocked(c, me, id))
						return Refused("You can't follow this member.");
					if (!add)
						me.Following.Remove(id);
					else if (me.Following.Add(id) && m.Setting("NotifyOnNewFollower"))
						Notify(c, id, me.Id, "started following you");
					return Done();
				}
			}
			api.MapPost("/Member/Follow/add/{id:int}", (HttpContext context, int id) => Follow(context, id, true));
			api.MapPost("/Member/Follow/remove/{id:int}", (HttpContext context, int id) => Follow(context, id, false));

			// A block hides each member from the other; it can be undone only 72 hours after it was made.
			IResult Block(HttpContext context, int id, bool add)
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
				{
					if (c.Member(id) == null || id == me.Id)
						return Refused("You can't block this member.");
					if (add)
						me.Blocked.TryAdd(id, DateTime.UtcNow);
					else if (me.Blocked.TryGetValue(id, out var since) && since > DateTime.UtcNow.AddHours(-72))
						return Refused("A block can't be undone for 72 hours after it was made.");
					else
						me.Blocked.Remove(id);
					return Done();
				}
			}
			api.MapPost("/Member/Block/add/{id:int}", (HttpContext context, int id) => Block(context, id, true));
			api.MapPost("/Member/Block/remove/{id:int}", (HttpContext context, int id) => Block(context, id, false));

			api.MapPost("/Photo/UnlockRequest/{memberId:int}", (HttpContext context, int memberId) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
				{
					var owner = c.Member(memberId);
					if (owner == null || owner.Id == me.Id || Blocked(c, me, memberId))
						return Refused("You can't ask this member for access.");
					if (!owner.Unlocked.Contains(me.Id) && !c.Notifications.Any(n => n.OwnerId == owner.Id && n.ActorId == me.Id && n.PostType == UnlockRequest && !n.IsUnlockAccepted))
						Notify(c, owner.Id, me.Id, "asked to see your private photos", UnlockRequest);
					return Done();
				}
			});

			api.MapPost("/Post/{id:int}/UnlockApproval/{verb}", (HttpContext context, int id, string verb) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
				{
					var n = c.Notifications.FirstOrDefault(n => n.Id == id && n.OwnerId == me.Id && n.PostType == UnlockRequest);
					if (n == null || verb != "ACCEPT")
						return Refused("This request is no longer available.", 404);
					n.IsUnlockAccepted = true;
					me.Unlocked.Add(n.ActorId);
					return Done();
				}
			});

			api.MapPost("/Member/{id:int}/RemoveUnlock", (HttpContext context, int id) =>
			{
				lock (CommunityOf(context))
					Me(context).Unlocked.Remove(id);
				return Done();
			});

			api.MapPost("/Member/ClearNotifications", (HttpContext context) =>
			{
				lock (CommunityOf(context))
					CommunityOf(context).Notifications.RemoveAll(n => n.OwnerId == Me(context).Id);
				return Done();
			});

			api.MapGet("/List/Notifications", (HttpContext context, long skip, int take) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
				{
					var mine = c.Notifications.Where(n => n.OwnerId == me.Id && c.Member(n.ActorId) != null && !Blocked(c, me, n.ActorId)).OrderByDescending(n => n.DateCreated).ToList();
					var (items, last) = OlderThan(mine, n => n.DateCreated, skip, take);
					return Json(new
					{
						PostItems = items.Select(n =>
						{
							var photo = c.Photos.FirstOrDefault(p => p.Id == n.PhotoId);
							return new
							{
								n.Id, n.Text, DateCreated = When(n.DateCreated), Member = MemberShape(c, c.Member(n.ActorId), me), IsNotification = true,
								n.PostId, n.PhotoId, PhotoIconUrl = photo == null ? null : PhotoUrl(c, photo, "icon"), n.PostType, n.IsUnlockAccepted,
							};
						}),
						ItemCount = mine.Count,
						LastItemTicks = last,
					});
				}
			});
		}
	}
}
