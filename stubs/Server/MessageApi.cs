// Stand-in for the community server: the inbox, conversations, replies and photos sent in them, with
// the live events (UpdateConvo, UpdateMessagesBadge) a member gets when a message reaches them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Server
{
	public static partial class CommunityServer
	{
		static DateTime LastUpdate(Message m) => m.Items.Max(i => i.DateCreated);

		/// <summary>The member's conversations, newest first: not deleted by them, with someone they see.</summary>
		static IEnumerable<Message> Inbox(Community c, Member me) => c.Messages
			.Where(m => m.Members.Contains(me.Id) && !m.DeletedBy.Contains(me.Id) && m.Items.Count > 0
				&& c.Member(m.Other(me.Id)) != null && !Blocked(c, me, m.Other(me.Id)))
			.OrderByDescending(LastUpdate);

		/// <summary>How many conversations the member has not read: the Messages tab badge.</summary>
		public static int UnreadMessages(Community c, Member me)
		{
			lock (c)
				return Inbox(c, me).Count(m => !m.ReadBy.Contains(me.Id));
		}

		static Message Conversation(Community c, Member me, int id) =>
			c.Messages.FirstOrDefault(m => m.Id == id && m.Members.Contains(me.Id) && !m.DeletedBy.Contains(me.Id));

		static object MessageShape(Community c, Message m, Member viewer)
		{
			var items = m.Items.OrderBy(i => i.DateCreated).ToList();
			var lastText = items.Last().Text ?? "Photo";
			return new
			{
				m.Id,
				m.Guid,
				DateCreated = When(items[0].DateCreated),
				m.Subject,
				Text = lastText,
				Member = MemberShape(c, c.Member(m.Other(viewer.Id)), viewer),
				IsRead = m.ReadBy.Contains(viewer.Id),
				IsDeleted = m.DeletedBy.Contains(viewer.Id),
				IsFlirt = false,
				LastUpdate = When(items.Last().DateCreated),
				LastText = lastText,
				HasReplies = items.Count > 1,
			};
		}

		static object ItemShape(Community c, MessageItem i, Member viewer)
		{
			var photo = c.Photos.FirstOrDefault(p => p.Id == i.PhotoId);
			return new
			{
				i.Id,
				DateCreated = When(i.DateCreated),
				i.Text,
				IsFromMe = i.From == viewer.Id,
				PhotoThumbnailUrl = photo == null ? null : PhotoUrl(c, photo, "icon"),
				PhotoFullSizeUrl = photo == null ? null : PhotoUrl(c, photo, "full"),
			};
		}

		/// <summary>
		/// A page of the conversation in ascending order: with reverse the newest items older than
		/// skip (any when 0), otherwise the oldest items newer than skip. Reading it marks it read.
		/// </summary>
		static object ConversationView(Community c, Message m, Member me, long skip, int take, bool reverse)
		{
			var items = m.Items.OrderBy(i => i.DateCreated).ToList();
			var page = reverse
				? items.Where(i => skip <= 0 || i.DateCreated.Ticks < skip).TakeLast(take).ToList()
				: items.Where(i => i.DateCreated.Ticks > skip).Take(take).ToList();
			if (m.ReadBy.Add(me.Id))
				Notify(c, me.Id, "UpdateMessagesBadge");
			return new
			{
				ConversationItems = page.Select(i => ItemShape(c, i, me)),
				ItemCount = items.Count,
				FirstItemTicks = page.FirstOrDefault()?.DateCreated.Ticks,
				LastItemTicks = page.LastOrDefault()?.DateCreated.Ticks,
				MessageId = m.Id,
			};
		}

		/// <summary>Sends a live event to a member after the state is settled; the badge carries their unread count.</summary>
		static void Notify(Community c, int memberId, string name, object value = null) => Task.Run(() =>
			LiveHub.Send(c, memberId, name, name == "UpdateMessagesBadge" ? UnreadMessages(c, c.Member(memberId)) : value));

		/// <summary>Adds a text or a photo from me; the conversation is unread and back in the other member's inbox.</summary>
		static IResult AddItem(Community c, Message m, Member me, string text, int? photoId = null)
		{
			var other = m.Other(me.Id);
			if (Blocked(c, me, other))
				return Refused("You can't send messages to this member.", 403);
			var now = DateTime.UtcNow;
			var last = m.Items.Count == 0 ? DateTime.MinValue : LastUpdate(m);
			m.Items.Add(new MessageItem { Id = c.NewId(), From = me.Id, Text = text, PhotoId = photoId, DateCreated = now > last ? now : last.AddTicks(1) });
			m.ReadBy.Clear();
			m.ReadBy.Add(me.Id);
			m.DeletedBy.Clear();
			Notify(c, other, "UpdateConvo", m.Id);
			Notify(c, other, "UpdateMessagesBadge");
			return null;
		}

		/// <summary>Text goes out as the HTML the app shows: markup escaped, line breaks as &lt;br/&gt;.</summary>
		static string Html(string text) => text.Trim().Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\n", "<br/>");

		static void MapMessages(RouteGroupBuilder api)
		{
			api.MapGet("/Message/List/{box}", (HttpContext context, string box, long skip, int take, string search = null) =>
			{
				var c = CommunityOf(context);
				var me = Me(context);
				lock (c)
				{
					var list = Inbox(c, me);
					if (box.Equals("Unread", StringComparison.OrdinalIgnoreCase))
						list = list.Where(m => !m.ReadBy.Contains(me.Id));
					else if (box.Equals("Online", StringComparison.OrdinalIgnoreCase))
						list = list.Where(m => c.Member(m.Other(me.Id)).IsOnline);
					else if (!box.Equals("Inbox", StringComparison.OrdinalIgnoreCase))
						return Results.NotFound();
					if (!string.IsNullOrWhiteSpace(search))
						list = list.Where(m => c.Member(m.Other(me.Id)).UserName.Contains(search.Trim(), StringComparison.OrdinalIgnoreCase));
					var all = list.ToList();
					var (page, last) = OlderThan(all, LastUpdate, skip, take);
					return Json(new { MessageList = page.Select(m => MessageShape(c, m, me)), ItemCount = all.Count, LastItemTicks = last });
				}
			});

			api.MapGet("/Message/ViewOne/{id:int}", (HttpContext context, int id) =>
			{
				var c = CommunityOf(context);
				var me = Me(context);
				lock (c)
				{
					var m = Inbox(c, me).FirstOrDefault(m => m.Id == id);
					return m == null ? Refused("This conversation no longer exists.", 404) : Json(new { MessageList = new[] { MessageShape(c, m, me) }, ItemCount = 1 });
				}
			});

			api.MapGet("/Message/{id:int}/Conversation", (HttpContext context, int id, long skip, int take, bool reverse) =>
			{
				var c = CommunityOf(context);
				var me = Me(context);
				lock (c)
				{
					var m = Conversation(c, me, id);
					return m == null ? Refused("This conversation no longer exists.", 404) : Json(ConversationView(c, m, me, skip, take, reverse));
				}
			});

			api.MapGet("/Message/LastConversationWith/{memberId:int}", (HttpContext context, int memberId, long skip, int take, bool reverse) =>
			{
				var c = CommunityOf(context);
				var me = Me(context);
				lock (c)
				{
					if (c.Member(memberId) == null)
						return Refused("This member doesn't exist.", 404);
					var m = c.Messages.Where(m => m.Members.Contains(me.Id) && m.Members.Contains(memberId) && m.Items.Count > 0 && !m.DeletedBy.Contains(me.Id))
						.OrderByDescending(LastUpdate).FirstOrDefault();
					return Json(m != null ? ConversationView(c, m, me, skip, take, reverse) : new { ConversationItems = new object[0], ItemCount = 0, MessageId = 0 });
				}
			});

			api.MapPost("/Message/{id:int}/AddReply/v2", (HttpContext context, int id, TextPayload item) =>
			{
				var c = CommunityOf(context);
				var me = Me(context);
				if (string.IsNullOrWhiteSpace(item?.Text))
					return Refused("Please write a message.");
				lock (c)
				{
					var m = Conversation(c, me, id);
					return m == null ? Refused("This conversation no longer exists.", 404) : AddItem(c, m, me, Html(item.Text)) ?? Done();
				}
			});

			api.MapPost("/Message/NewWithMember/{memberId:int}/v2", (HttpContext context, int memberId, TextPayload item) =>
			{
				var c = CommunityOf(context);
				var me = Me(context);
				if (string.IsNullOrWhiteSpace(item?.Text))
					return Refused("Please write a message.");
				lock (c)
				{
					if (c.Member(memberId) == null || memberId == me.Id)
						return Refused("This member can't be messaged.", 404);
					var m = new Message { Id = c.NewId(), Members = new[] { me.Id, memberId }, Subject = item.Text.Trim() };
					var refused = AddItem(c, m, me, Html(item.Text));
					if (refused != null)
						return refused;
					c.Messages.Add(m);
					return Json(m.Id);
				}
			});

			api.MapPost("/Photo/UploadToMessage/{id:int}", async (HttpContext context, int id) =>
			{
				var c = CommunityOf(context);
				var me = Me(context);
				var file = context.Request.HasFormContentType ? (await context.Request.ReadFormAsync()).Files["myPhoto"] : null;
				if (file == null || file.Length == 0)
					return Refused("Please choose a photo.");
				using var bytes = new MemoryStream();
				await file.CopyToAsync(bytes);
				lock (c)
				{
					var m = Conversation(c, me, id);
					if (m == null)
						return Refused("This conversation no longer exists.", 404);
					var other = c.Member(m.Other(me.Id));
					if (other?.Setting("InboundMessagePhotos") != true)
						return Refused($"{other?.UserName ?? "This member"} doesn't accept photos in messages.", 403);
					var photo = new Photo { Id = c.NewId(), MemberId = me.Id, IsPrivate = true, DatePosted = DateTime.UtcNow, EligibleForReview = false, Image = bytes.ToArray(), MessageId = m.Id };
					var refused = AddItem(c, m, me, null, photo.Id);
					if (refused == null)
						c.Photos.Add(photo);
					return refused ?? Done();
				}
			});

			foreach (var action in new[] { "Delete", "MarkAsRead", "MarkAsUnread" })
				api.MapPost("/Message/{id:int}/" + action, (HttpContext context, int id) =>
				{
					var c = CommunityOf(context);
					var me = Me(context);
					lock (c)
					{
						var m = Conversation(c, me, id);
						if (m == null)
							return Refused("This conversation no longer exists.", 404);
						if (action == "Delete")
							m.DeletedBy.Add(me.Id);
						else if (action == "MarkAsRead")
							m.ReadBy.Add(me.Id);
						else
							m.ReadBy.Remove(me.Id);
						Notify(c, me.Id, "UpdateMessagesBadge");
						return Done();
					}
				});
		}
	}
}
