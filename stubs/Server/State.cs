// Stand-in for the community server's database: each community's members, posts, comments,
// photos, messages and notifications, in memory, seeded from seed.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server
{
	public class State
	{
		public Dictionary<string, List<Notice>> Notices { get; set; } = new();
		public Dictionary<string, Community> Communities { get; set; } = new();

		public static readonly JsonSerializerOptions Json = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, PropertyNamingPolicy = null };

		public static State Seed()
		{
			using var reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("seed.json"));
			var state = JsonSerializer.Deserialize<State>(reader.ReadToEnd(), Json);
			using var switcher = JsonDocument.Parse(Assembly.GetExecutingAssembly().GetManifestResourceStream("Switcher.json"));
			foreach (var c in switcher.RootElement.GetProperty("Communities").EnumerateArray())
			{
				var name = c.GetProperty("Name").GetString();
				if (!state.Communities.TryGetValue(name, out var community))
					state.Communities[name] = community = new Community();
				community.Name = name;
				community.Domain = c.GetProperty("Domain").GetString();
				community.PremiumPlan = c.GetProperty("PremiumPlan").GetString();
				community.InAppProductIds = c.GetProperty("InAppProductIds").EnumerateArray().Select(p => p.GetString()).ToList();
				community.Settle();
			}
			return state;
		}

		public Community ForHost(string host) => Communities.Values.FirstOrDefault(c => host.Equals("www." + c.Domain, StringComparison.OrdinalIgnoreCase));
	}

	public class Notice
	{
		public long id { get; set; }
		public string target { get; set; }
		public string url { get; set; }
		public string text { get; set; }
		public string button { get; set; }
		public bool downtime { get; set; }
		public string versionMin { get; set; }
		public string versionMax { get; set; }
	}

	public class Community
	{
		public string Name { get; set; }
		public string Domain { get; set; }
		public string FacebookUrl { get; set; }
		public string InstagramUrl { get; set; }
		public string TwitterUrl { get; set; }
		public string MerchandiseUrl { get; set; }
		public string PremiumPlan { get; set; }
		public List<string> InAppProductIds { get; set; } = new();
		/// <summary>The store purchases billing has vended: purchase token to member id.</summary>
		public Dictionary<string, int> Purchases { get; set; } = new();
		/// <summary>The store orders verified as paid. The store answers unpaid: only a test's own call records one.</summary>
		readonly HashSet<string> paidOrders = new();
		public List<Member> Members { get; set; } = new();
		public List<Post> Posts { get; set; } = new();
		public List<Comment> Comments { get; set; } = new();
		public List<Photo> Photos { get; set; } = new();
		public List<Message> Messages { get; set; } = new();
		public List<Notification> Notifications { get; set; } = new();
		/// <summary>The mails the server sent, newest last.</summary>
		public List<Mail> Mails { get; set; } = new();
		/// <summary>The post searches made, one entry per search.</summary>
		public List<string> Searches { get; set; } = new();
		int lastId;

		public int NewId() => ++lastId;

		public void RecordPaidOrder(string orderId)
		{
			lock (this)
				paidOrders.Add(orderId);
		}

		public bool IsPaid(string orderId) => paidOrders.Contains(orderId);

		/// <summary>Seeded times are given in minutes before now; ids go on after the highest seeded one.</summary>
		public void Settle()
		{
			var now = DateTime.UtcNow;
			foreach (var m in Members) m.JoinDate = now.AddDays(-m.JoinedDaysAgo);
			foreach (var p in Posts) p.DateCreated = now.AddMinutes(-p.MinutesAgo);
			foreach (var c in Comments) c.DateCreated = now.AddMinutes(-c.MinutesAgo);
			foreach (var p in Photos) p.DatePosted = now.AddMinutes(-p.MinutesAgo);
			foreach (var i in Messages.SelectMany(m => m.Items)) i.DateCreated = now.AddMinutes(-i.MinutesAgo);
			lastId = new[] { 1000 }.Concat(Members.Select(m => m.Id)).Concat(Posts.Select(p => p.Id)).Concat(Comments.Select(c => c.Id))
				.Concat(Photos.Select(p => p.Id)).Concat(Messages.Select(m => m.Id)).Concat(Messages.SelectMany(m => m.Items).Select(i => i.Id)).Max();
		}

		public Member Member(int id) => Members.FirstOrDefault(m => m.Id == id && !m.Deleted);
	}

	/// <summary>A mail that gives a member their user name and new password.</summary>
	public record Mail(string To, string UserName, string Password);

	public class Member
	{
		public int Id { get; set; }
		public string UserName { get; set; }
		public string Password { get; set; }
		public string FirstName { get; set; }
		public string Gender { get; set; }
		public DateTime BirthDate { get; set; }
		public int JoinedDaysAgo { get; set; }
		public DateTime JoinDate { get; set; }
		public string Description { get; set; }
		public string PlaceName { get; set; }
		public string City { get; set; }
		public string StateAndCountry { get; set; }
		public double? Latitude { get; set; }
		public double? Longitude { get; set; }
		public bool IsOnline { get; set; }
		public DateTime? LastConnectionDate { get; set; }
		public bool IsAdmin { get; set; }
		public bool Deleted { get; set; }
		public string PlanName { get; set; }
		public DateTime? PremiumEndsOn { get; set; }
		public string PushType { get; set; }
		public string PushToken { get; set; }
		public int? ProfilePhotoId { get; set; }
		public HashSet<int> Following { get; set; } = new();
		public Dictionary<int, DateTime> Blocked { get; set; } = new();
		/// <summary>Members this member lets see their private photos.</summary>
		public HashSet<int> Unlocked { get; set; } = new();
		public Dictionary<string, bool> Settings { get; set; } = new();
		/// <summary>Who opened this member's profile, and when.</summary>
		public Dictionary<int, DateTime> Visitors { get; set; } = new();
		public HashSet<int> HiddenStickies { get; set; } = new();
		public Dictionary<int, DateTime> MutedPosts { get; set; } = new();
		public JsonObject Profile { get; set; }
		public JsonObject MyTypeFilter { get; set; }
		public bool MyTypeFilterEnabled { get; set; }
		public List<DateTime> FullSizeViews { get; set; } = new();

		public bool IsPremium => PremiumEndsOn > DateTime.UtcNow;
		public bool Setting(string key, bool defaultValue = true) => Settings.TryGetValue(key, out var value) ? value : defaultValue;
	}

	public class Post
	{
		public int Id { get; set; }
		public int MemberId { get; set; }
		/// <summary>The member on whose wall it was written, when not the author's own.</summary>
		public int? WallMemberId { get; set; }
		public string Text { get; set; }
		public int MinutesAgo { get; set; }
		public DateTime DateCreated { get; set; }
		public bool IsSticky { get; set; }
		public int? PhotoId { get; set; }
		public string YouTubeId { get; set; }
		public bool Edited { get; set; }
		public HashSet<int> Likes { get; set; } = new();
	}

	public class Comment
	{
		public int Id { get; set; }
		public int? PostId { get; set; }
		public int? PhotoId { get; set; }
		public int MemberId { get; set; }
		public string Text { get; set; }
		public int MinutesAgo { get; set; }
		public DateTime DateCreated { get; set; }
		public HashSet<int> Likes { get; set; } = new();
	}

	public class Photo
	{
		public int Id { get; set; }
		public Guid Guid { get; set; } = Guid.NewGuid();
		public int MemberId { get; set; }
		public bool IsPrivate { get; set; }
		public string Caption { get; set; }
		public int MinutesAgo { get; set; }
		public DateTime DatePosted { get; set; }
		public bool EligibleForReview { get; set; } = true;
		public string RatingText { get; set; }
		public HashSet<int> Likes { get; set; } = new();
		public byte[] Image { get; set; }
		/// <summary>The conversation a photo was sent in; such a photo is in no gallery.</summary>
		public int? MessageId { get; set; }
	}

	public class Message
	{
		public int Id { get; set; }
		public Guid Guid { get; set; } = Guid.NewGuid();
		public int[] Members { get; set; }
		public string Subject { get; set; }
		public List<MessageItem> Items { get; set; } = new();
		public HashSet<int> ReadBy { get; set; } = new();
		public HashSet<int> DeletedBy { get; set; } = new();

		public int Other(int memberId) => Members.First(m => m != memberId);
	}

	public class MessageItem
	{
		public int Id { get; set; }
		public int From { get; set; }
		public string Text { get; set; }
		public int MinutesAgo { get; set; }
		public DateTime DateCreated { get; set; }
		public int? PhotoId { get; set; }
	}

	public class Notification
	{
		public int Id { get; set; }
		public int OwnerId { get; set; }
		public int ActorId { get; set; }
		public string Text { get; set; }
		public DateTime DateCreated { get; set; }
		public int? PostId { get; set; }
		public int? PhotoId { get; set; }
		public string PostType { get; set; }
		public bool IsUnlockAccepted { get; set; }
	}
}
