// Stand-in for the community server: one's own profile and its choice lists, the account settings,
// the member's location, and Play Store billing that makes a member premium until a date.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Server
{
	public static partial class CommunityServer
	{
		public class LocationPayload
		{
			public double Latitude { get; set; }
			public double Longitude { get; set; }
			public double? Accuracy { get; set; }
			public string PlaceName { get; set; }
			public string CountryCode { get; set; }
		}

		public class GoogleSubscription
		{
			public string packageName { get; set; }
			public string purchaseToken { get; set; }
			public string productId { get; set; }
			public string orderId { get; set; }
		}

		/// <summary>The account settings (Member.Settings) and their value while a member has not set them.</summary>
		public static readonly Dictionary<string, bool> SettingDefaults = new()
		{
			["BirthdayList"] = true, ["AnonymousViewing"] = false, ["InboundMessagePhotos"] = true, ["EmailNotifications"] = true,
			["PhotosInNewsfeed"] = true, ["NotifyOnNewMessage"] = true, ["NotifyOnNewFollower"] = true,
			["NotifyOnNewPhotoComment"] = true, ["NotifyOnNewPostComment"] = true, ["NotifyOnNewWallPost"] = true,
		};

		/// <summary>A member's setting, its default while unset.</summary>
		public static bool SettingOf(Member m, string key) => m.Setting(key, SettingDefaults[key]);

		static Dictionary<int, string> Labels(params string[] labels) => labels.Select((label, i) => (label, i)).ToDictionary(p => p.i + 1, p => p.label);

		/// <summary>The profile's choice lists, code to label (heights are coded in cm).</summary>
		public static readonly Dictionary<string, Dictionary<int, string>> ProfileChoices = new()
		{
			["GendersEnum"] = Labels("Woman", "Man", "Non-binary"),
			["InterestedInEnum"] = Labels("Women", "Men", "Non-binary people"),
			["RelationshipsEnum"] = Labels("Single", "In a relationship", "Married", "It's complicated"),
			["HeightsEnum"] = Enumerable.Range(0, 15).Select(i => 140 + 5 * i).ToDictionary(cm => cm, cm => $"{cm} cm ({(int)(cm / 2.54) / 12}' {(int)(cm / 2.54) % 12}\")"),
			["SocialTagsEnum"] = Labels("Beginner", "Hobbyist", "Expert", "Teacher", "Photographer"),
			["LanguagesEnum"] = Labels("English", "French", "German", "Spanish", "Japanese"),
			["EthnicitiesEnum"] = Labels("Asian", "Black", "Hispanic", "Middle Eastern", "White", "Mixed", "Other"),
			["LookingForEnum"] = Labels("Friends", "Activity partners", "Chat", "Dates"),
			["WhatImIntoEnum"] = Labels("Romance", "Cuddling", "Role play"),
			["CommunityInterestsEnum"] = Labels("Meetups", "Workshops", "Trips"),
			["SexualInterestsEnum"] = Labels("Flirting", "Dating", "Long-term"),
			["BodyTypesEnum"] = Labels("Slim", "Average", "Athletic", "Muscular", "Large"),
			["BodyPartsEnum"] = Labels("Eyes", "Smile", "Hair", "Hands"),
			["BodyHairEnum"] = Labels("Smooth", "Some", "Hairy"),
			["FacialHairEnum"] = Labels("Clean-shaven", "Stubble", "Beard", "Moustache"),
		};

		/// <summary>The profile's choice fields, the list each takes its codes from, and whether it takes several.</summary>
		static readonly (string Field, string Choices, bool Many)[] ChoiceFields =
		{
			("Genders", "GendersEnum", true), ("InterestedIn", "InterestedInEnum", true), ("Relationship", "RelationshipsEnum", false),
			("Relationships", "RelationshipsEnum", true), ("HeightCm", "HeightsEnum", false), ("SocialTags", "SocialTagsEnum", true),
			("Languages", "LanguagesEnum", true), ("Ethnicity", "EthnicitiesEnum", false), ("LookingFor", "LookingForEnum", true),
			("WhatImInto", "WhatImIntoEnum", true), ("CommunityInterests", "CommunityInterestsEnum", true),
			("SexualInterests", "SexualInterestsEnum", true), ("BodyTypesLiked", "BodyTypesEnum", true), ("BodyPartsLiked", "BodyPartsEnum", true),
			("BodyType", "BodyTypesEnum", false), ("BodyHair", "BodyHairEnum", false), ("FacialHair", "FacialHairEnum", false),
		};

		static readonly string[] TextFieldLabels = { "Favourite Spot", "My Gear", "Fun Fact" };

		/// <summary>Text limits of the profile, as the app's editor has them.</summary>
		static readonly (string Field, int Max)[] TextLimits = { ("Email", 50), ("FirstName", 30), ("Description", 4000), ("TextField1", 500), ("TextField2", 500), ("TextField3", 500) };

		/// <summary>A stored profile value (Member.Profile); a seeded member's gender comes from Member.Gender.</summary>
		static JsonNode Stored(Member m, string field) => m.Profile?[field]?.DeepClone()
			?? (field == "Genders" && ProfileChoices["GendersEnum"].FirstOrDefault(g => g.Value == m.Gender) is { Key: > 0 } gender ? new JsonArray(gender.Key) : null);

		/// <summary>A choice field as its labels joined, or a text field's text; null while unset.</summary>
		public static string ProfileText(Member m, string field)
		{
			var node = Stored(m, field);
			var choice = ChoiceFields.FirstOrDefault(f => f.Field == field);
			if (node == null || choice.Field == null)
				return node?.ToString();
			var labels = (node is JsonArray many ? many.Select(k => (int)k) : new[] { (int)node }).Select(k => ProfileChoices[choice.Choices][k]).ToList();
			return labels.Count == 0 ? null : string.Join(", ", labels);
		}

		/// <summary>The profile as MemberDetails shows it to others (for /Member/{id}/Details).</summary>
		public static Dictionary<string, string> ProfileTexts(Member m)
		{
			var texts = new[] { "InterestedIn", "Languages", "Ethnicity", "SocialTags", "LookingFor", "SexualInterests", "BodyTypesLiked", "BodyPartsLiked", "TextField1", "TextField2", "TextField3" }
				.ToDictionary(f => f, f => ProfileText(m, f));
			texts["Gender"] = m.Gender;
			texts["Relationship"] = ProfileText(m, "Relationship");
			texts["Height"] = ProfileText(m, "HeightCm");
			texts["Weight"] = m.Profile?["Weight"] == null ? null : $"{m.Profile["Weight"]} {m.Profile["WeightUnit"]}";
			for (var i = 0; i < 3; i++)
				texts[$"TextField{i + 1}_Label"] = TextFieldLabels[i];
			return texts;
		}

		public static int Age(DateTime birthDate)
		{
			var today = DateTime.UtcNow.Date;
			var age = today.Year - birthDate.Year;
			return birthDate.Date > today.AddYears(-age) ? age - 1 : age;
		}

		/// <summary>The JSON objects of the parts in one, later keys winning.</summary>
		static JsonObject Merged(params object[] parts)
		{
			var all = new JsonObject();
			foreach (var part in parts)
				foreach (var (key, value) in JsonSerializer.SerializeToNode(part, State.Json).AsObject())
					all[key] = value?.DeepClone();
			return all;
		}

		/// <summary>MemberProfileEdit: the choice lists, the values and the community's profile features.</summary>
		static JsonObject ProfileShape(Community c, Member m)
		{
			var shape = Merged(MemberShape(c, m, m), new
			{
				Email = (string)m.Profile?["Email"], BirthDate = When(m.BirthDate), m.Description,
				Weight = (int?)m.Profile?["Weight"], WeightGoal = (int?)m.Profile?["WeightGoal"], WeightUnit = (string)m.Profile?["WeightUnit"] ?? "lb",
				TextField1 = (string)m.Profile?["TextField1"], TextField2 = (string)m.Profile?["TextField2"], TextField3 = (string)m.Profile?["TextField3"],
				TextField1_Label = TextFieldLabels[0], TextField2_Label = TextFieldLabels[1], TextField3_Label = TextFieldLabels[2],
				UseGenderTags = true, UseSexualityTags = true, UseRelationshipMulti = false, WeightHistoryFeatures = true,
				UseBodyFacialHair = false, Use100LevelKinkTags = false, Use200LevelKinkTags = false,
			}, ProfileChoices);
			foreach (var f in ChoiceFields)
				shape[f.Field] = Stored(m, f.Field) ?? (f.Many ? new JsonArray() : null);
			return shape;
		}

		/// <summary>The codes a body gives for a choice field, only those of its list.</summary>
		static IEnumerable<int> Codes(JsonNode node, string choices) =>
			(node is JsonArray many ? many.Select(k => (int)k) : node is JsonValue one ? new[] { (int)one } : Enumerable.Empty<int>())
				.Where(ProfileChoices[choices].ContainsKey).Distinct();

		static void MapSettings(RouteGroupBuilder api)
		{
			api.MapGet("/Member/EditProfile", (HttpContext context) =>
			{
				lock (CommunityOf(context))
					return Json(ProfileShape(CommunityOf(context), Me(context)));
			});

			api.MapPost("/Member/EditProfile", (HttpContext context, JsonObject body) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				var birthDate = DateTimeOffset.TryParse((string)body["BirthDate"], out var birth) ? birth.Date : DateTime.MinValue;
				if (birthDate > DateTime.UtcNow.Date.AddYears(-18))
					return Refused("You must be 18 or older to be a member.");
				foreach (var (field, max) in TextLimits)
					if (((string)body[field])?.Length > max)
						return Refused($"The {field} is too long: at most {max} characters.");
				var email = ((string)body["Email"])?.Trim();
				if (!string.IsNullOrEmpty(email) && !MailAddress.TryCreate(email, out _))
					return Refused("Please enter a valid email address.");
				var weight = (int?)body["Weight"];
				var weightGoal = (int?)body["WeightGoal"];
				if (weight <= 0 || weightGoal <= 0)
					return Refused("Please enter a weight above zero.");

				var profile = new JsonObject
				{
					["Email"] = email, ["Weight"] = weight, ["WeightGoal"] = weightGoal, ["WeightUnit"] = (string)body["WeightUnit"] == "kg" ? "kg" : "lb",
					["TextField1"] = (string)body["TextField1"], ["TextField2"] = (string)body["TextField2"], ["TextField3"] = (string)body["TextField3"],
				};
				foreach (var f in ChoiceFields)
				{
					var codes = Codes(body[f.Field], f.Choices).ToList();
					profile[f.Field] = f.Many ? new JsonArray(codes.Select(k => (JsonNode)k).ToArray()) : codes.Count == 0 ? null : codes[0];
				}
				lock (c)
				{
					me.FirstName = ((string)body["FirstName"])?.Trim();
					me.Description = (string)body["Description"];
					me.BirthDate = birthDate;
					me.Profile = profile;
					me.Gender = ProfileText(me, "Genders");
					return Json(ProfileShape(c, me));
				}
			});

			api.MapGet("/Member/AccountSettings", (HttpContext context) =>
			{
				lock (CommunityOf(context))
					return Json(SettingDefaults.Keys.ToDictionary(key => key, key => SettingOf(Me(context), key)));
			});

			api.MapPost("/Member/AccountSetting/{key}/{isEnabled}", (HttpContext context, string key, bool isEnabled) =>
			{
				key = SettingDefaults.Keys.FirstOrDefault(k => k.Equals(key, StringComparison.OrdinalIgnoreCase));
				if (key == null)
					return Refused("There is no such setting.", 404);
				lock (CommunityOf(context))
					Me(context).Settings[key] = isEnabled;
				return Done();
			});

			// The device's coordinates always; the place name (and so City, StateAndCountry) when asked.
			api.MapPost("/Member/UpdateLocation/v2", (HttpContext context, LocationPayload location, bool updatePlaceName) =>
			{
				if (Math.Abs(location.Latitude) > 90 || Math.Abs(location.Longitude) > 180)
					return Refused("The location is not valid.");
				var me = Me(context);
				lock (CommunityOf(context))
				{
					(me.Latitude, me.Longitude) = (location.Latitude, location.Longitude);
					if (updatePlaceName && !string.IsNullOrWhiteSpace(location.PlaceName))
					{
						var parts = location.PlaceName.Split(", ", 2);
						(me.PlaceName, me.City, me.StateAndCountry) = (location.PlaceName, parts[0], parts.Length > 1 ? parts[1] : null);
					}
				}
				return Done();
			});

			// A store receipt of one of the community's products, whose order the store verifies as paid,
			// makes the member premium for the months its id names, from now or from the end of the plan
			// running; each receipt once.
			api.MapPost("/Billing/ProcessPlayStorePurchase/v2", (HttpContext context, GoogleSubscription receipt) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				var product = c.InAppProductIds.FirstOrDefault(p => p.Equals(receipt.productId, StringComparison.OrdinalIgnoreCase));
				lock (c)
				{
					if (product == null || string.IsNullOrEmpty(receipt.purchaseToken) || !c.IsPaid(receipt.orderId))
						return Refused("The purchase could not be verified.");
					if (c.Purchases.TryGetValue(receipt.purchaseToken, out var owner))
						return owner == me.Id ? Done() : Refused("This purchase belongs to another account.", 409);
					c.Purchases[receipt.purchaseToken] = me.Id;
					var months = int.TryParse(Regex.Match(product, @"\d+").Value, out var n) && n > 0 ? n : 1;
					me.PremiumEndsOn = (me.IsPremium ? me.PremiumEndsOn.Value : DateTime.UtcNow).AddMonths(months);
					me.PlanName = c.PremiumPlan;
				}
				return Done();
			});
		}
	}
}
