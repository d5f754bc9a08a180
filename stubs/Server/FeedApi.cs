// Stand-in for the community server: the newsfeeds, post search and searched terms, walls, posts,
// comments and likes (the photo likes and comments included).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Server
{
	public static partial class CommunityServer
	{
		public class TextPayload
		{
			public string Text { get; set; }
		}

		/// <summary>How far a post's author may be from the viewer for the post to be in the Local feed.</summary>
		const double LocalKm = 100;

		static readonly Regex Hashtag = new Regex(@"#[A-Za-z]\w{3,}");
		static readonly Regex YouTube = new Regex(@"(?:youtube\.com/watch\?v=|youtu\.be/)([\w-]{11})");

		/// <summary>The posts the viewer may see, newest first: none by or from blocked members, no hidden announcements, no photo post of a photo made private or deleted.</summary>
		static IEnumerable<Post> Visible(Community c, Member viewer) => c.Posts
			.Where(p => c.Member(p.MemberId) != null && !Blocked(c, viewer, p.MemberId) && !viewer.HiddenStickies.Contains(p.Id)
				&& (p.PhotoId == null || c.Photos.Any(ph => ph.Id == p.PhotoId && !ph.IsPrivate)))
			.OrderByDescending(p => p.DateCreated);

		static IResult Posts(Community c, Member viewer, IEnumerable<Post> posts, long skip, int take)
		{
			// An empty page leaves the cursor where it was: without one the app would start again from the newest.
			var (items, last) = OlderThan(posts, p => p.DateCreated, skip, take);
			return Json(new { PostItems = items.Select(p => PostShape(c, p, viewer)), LastItemTicks = last ?? skip, viewer.IsPremium });
		}

		/// <summary>Whether every word of the query is in the post's text.</summary>
		static bool Matches(Post p, string query) =>
			query.Split(' ', StringSplitOptions.RemoveEmptyEntries).All(w => p.Text?.Contains(w, StringComparison.OrdinalIgnoreCase) == true);

		static IEnumerable<string> Popular(IEnumerable<string> terms) =>
			terms.GroupBy(t => t.ToLowerInvariant()).OrderByDescending(g => g.Count()).ThenBy(g => g.Key).Take(10).Select(g => g.First());

		static IResult Members(Community c, Member viewer, IEnumerable<int> ids, int skip, int take)
		{
			var members = ids.Select(c.Member).Where(m => m != null && !Blocked(c, viewer, m.Id)).ToList();
			return Json(new { MembersBasic = members.Skip(skip).Take(take).Select(m => MemberShape(c, m, viewer)), ItemCount = members.Count });
		}

		/// <summary>
		/// A page of comments, ascending: reverse gives the newest ones older than skip (the first
		/// page when skip is 0), forward the oldest ones newer than skip.
		/// </summary>
		static IResult Comments(Community c, Member viewer, List<Comment> all, long skip, int take, bool reverse)
		{
			var ordered = all.Where(cm => !Blocked(c, viewer, cm.MemberId)).OrderBy(cm => cm.DateCreated).ToList();
			var page = reverse
				? ordered.Where(cm => skip <= 0 || cm.DateCreated.Ticks < skip).TakeLast(take).ToList()
				: ordered.Where(cm => cm.DateCreated.Ticks > skip).Take(take).ToList();
			return Json(new
			{
				CommentItems = page.Select(cm => CommentShape(c, cm, viewer)),
				ItemCount = ordered.Count,
				FirstItemTicks = page.FirstOrDefault()?.DateCreated.Ticks,
				LastItemTicks = page.LastOrDefault()?.DateCreated.Ticks,
			});
		}

		static IResult AddComment(Community c, Member me, TextPayload payload, int? postId, int? photoId)
		{
			if (string.IsNullOrWhiteSpace(payload?.Text))
				return Refused("The comment is empty.");
			c.Comments.Add(new Comment { Id = c.NewId(), PostId = postId, PhotoId = photoId, MemberId = me.Id, Text = payload.Text.Trim(), DateCreated = DateTime.UtcNow });
			if (c.Posts.FirstOrDefault(p => p.Id == postId) is Post post)
				Notify(c, post.MemberId, me.Id, "commented on your post", postId: post.Id);
			else if (c.Photos.FirstOrDefault(p => p.Id == photoId) is Photo photo)
				Notify(c, photo.MemberId, me.Id, "commented on your photo", photoId: photo.Id);
			return Done();
		}

		static IResult Toggle(HashSet<int> likes, int memberId, bool like)
		{
			if (likes == null)
				return Refused("This item no longer exists.", 404);
			if (like) likes.Add(memberId); else likes.Remove(memberId);
			return Done();
		}

		static void MapFeed(RouteGroupBuilder api)
		{
			api.MapGet("/List/Newsfeed/Global", (HttpContext context, long skip, int take) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
					return Posts(c, me, Visible(c, me).Where(p => p.PhotoId == null || me.Setting("PhotosInNewsfeed")), skip, take);
			});

			api.MapGet("/List/Newsfeed/Local", (HttpContext context, long skip, int take) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
					return Posts(c, me, Visible(c, me).Where(p => Km(c.Member(p.MemberId), me.Latitude, me.Longitude) <= LocalKm), skip, take);
			});

			api.MapGet("/List/Newsfeed/Network", (HttpContext context, long skip, int take) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
					return Posts(c, me, Visible(c, me).Where(p => me.Following.Contains(p.MemberId)), skip, take);
			});

			api.MapGet("/List/Newsfeed/Search", (HttpContext context, string query, long skip, int take) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				query = query?.Trim() ?? "";
				lock (c)
				{
					if (skip <= 0 && query.Length > 0)
						c.Searches.Add(query);
					return Posts(c, me, Visible(c, me).Where(p => query.Length > 0 && Matches(p, query)), skip, take);
				}
			});

			api.MapGet("/List/SearchedTerms", (HttpContext context) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
					return Json(new Dictionary<string, IEnumerable<string>>
					{
						["popular-hashtags"] = Popular(Visible(c, me).SelectMany(p => Hashtag.Matches(p.Text ?? "").Select(m => m.Value))).ToList(),
						["popular-searches"] = Popular(c.Searches).ToList(),
					});
			});

			api.MapGet("/Member/{id:int}/Wall", (HttpContext context, int id, long skip, int take) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
					return Posts(c, me, Visible(c, me).Where(p => (p.WallMemberId ?? p.MemberId) == id), skip, take);
			});

			api.MapGet("/Post/{id:int}/ViewOne", (HttpContext context, int id) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
				{
					var post = Visible(c, me).FirstOrDefault(p => p.Id == id);
					return post == null ? Refused("This post no longer exists.", 404) : Json(new { PostItems = new[] { PostShape(c, post, me) } });
				}
			});

			// A post's author and its commenters are notified about it, so they may mute it; for anyone else there is nothing to mute (null).
			api.MapGet("/Post/{id:int}/MutedState", (HttpContext context, int id) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
				{
					var post = c.Posts.FirstOrDefault(p => p.Id == id);
					if (post == null || (post.MemberId != me.Id && !c.Comments.Any(cm => cm.PostId == id && cm.MemberId == me.Id)))
						return Json(null);
					return Json(me.MutedPosts.TryGetValue(id, out var until) && until > DateTime.UtcNow);
				}
			});

			api.MapPost("/Post/New/{onMemberId:int?}", (HttpContext context, int? onMemberId, TextPayload payload) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				if (string.IsNullOrWhiteSpace(payload?.Text))
					return Refused("The post is empty.");
				lock (c)
				{
					if (onMemberId != null && (c.Member(onMemberId.Value) == null || Blocked(c, me, onMemberId.Value)))
						return Refused("This member can't be found.", 404);
					var post = new Post
					{
						Id = c.NewId(),
						MemberId = me.Id,
						WallMemberId = onMemberId == me.Id ? null : onMemberId,
						Text = payload.Text.Trim(),
						DateCreated = DateTime.UtcNow,
						YouTubeId = YouTube.Match(payload.Text) is { Success: true } m ? m.Groups[1].Value : null,
					};
					c.Posts.Add(post);
					if (post.WallMemberId != null)
						Notify(c, post.WallMemberId.Value, me.Id, "posted on your wall", postId: post.Id);
				}
				return Done();
			});

			api.MapPost("/Post/{id:int}/Edit/v2", (HttpContext context, int id, TextPayload payload) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
				{
					var post = c.Posts.FirstOrDefault(p => p.Id == id);
					if (post == null || post.MemberId != me.Id)
						return Refused("Only the author can edit this post.", 403);
					if (string.IsNullOrWhiteSpace(payload?.Text))
						return Refused("The post is empty.");
					post.Text = payload.Text.Trim();
					post.Edited = true;
					post.YouTubeId = YouTube.Match(post.Text) is { Success: true } m ? m.Groups[1].Value : post.YouTubeId;
					return Json(PostShape(c, post, me));
				}
			});

			// The notifications list is made of posts too: its items are deleted by this call as well.
			api.MapPost("/Post/{id:int}/Delete", (HttpContext context, int id) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
				{
					if (c.Notifications.RemoveAll(n => n.Id == id && n.OwnerId == me.Id) > 0)
						return Done();
					var post = c.Posts.FirstOrDefault(p => p.Id == id);
					if (post == null || (post.MemberId != me.Id && !me.IsAdmin))
						return Refused("Only the author can delete this post.", 403);
					c.Posts.Remove(post);
					c.Comments.RemoveAll(cm => cm.PostId == id);
					return Done();
				}
			});

			api.MapPost("/Post/{id:int}/HideSticky", (HttpContext context, int id) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
				{
					if (c.Posts.FirstOrDefault(p => p.Id == id)?.IsSticky != true)
						return Refused("This is not an announcement.");
					me.HiddenStickies.Add(id);
					return Done();
				}
			});

			api.MapPost("/Post/{id:int}/Mute", (HttpContext context, int id, int minutes) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
					me.MutedPosts[id] = minutes < 0 ? DateTime.MaxValue : DateTime.UtcNow.AddMinutes(minutes);
				return Done();
			});

			api.MapPost("/Post/{id:int}/UnMute", (HttpContext context, int id) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
					me.MutedPosts.Remove(id);
				return Done();
			});

			foreach (var (verb, like) in new[] { ("Like", true), ("UnLike", false) })
			{
				api.MapPost("/Post/{id:int}/" + verb, (HttpContext context, int id) =>
				{
					var (c, me) = (CommunityOf(context), Me(context));
					lock (c)
					{
						var post = Visible(c, me).FirstOrDefault(p => p.Id == id);
						if (like && post != null && !post.Likes.Contains(me.Id))
							Notify(c, post.MemberId, me.Id, "likes your post", postId: post.Id);
						return Toggle(post?.Likes, me.Id, like);
					}
				});
				api.MapPost("/Photo/{id:int}/" + verb, (HttpContext context, int id) =>
				{
					var (c, me) = (CommunityOf(context), Me(context));
					lock (c)
						return Toggle(c.Photos.FirstOrDefault(p => p.Id == id && !Blocked(c, me, p.MemberId))?.Likes, me.Id, like);
				});
				api.MapPost("/Comment/{id:int}/" + verb, (HttpContext context, int id) =>
				{
					var (c, me) = (CommunityOf(context), Me(context));
					lock (c)
						return Toggle(c.Comments.FirstOrDefault(cm => cm.Id == id)?.Likes, me.Id, like);
				});
			}

			api.MapGet("/List/LikePost/{id:int}", (HttpContext context, int id, int skip, int take) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
					return Members(c, me, c.Posts.FirstOrDefault(p => p.Id == id)?.Likes ?? new(), skip, take);
			});

			api.MapGet("/List/LikePhoto/{id:int}", (HttpContext context, int id, int skip, int take) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
					return Members(c, me, c.Photos.FirstOrDefault(p => p.Id == id)?.Likes ?? new(), skip, take);
			});

			api.MapGet("/List/LikeComment/{id:int}", (HttpContext context, int id, int skip, int take) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
					return Members(c, me, c.Comments.FirstOrDefault(cm => cm.Id == id)?.Likes ?? new(), skip, take);
			});

			api.MapGet("/Post/{id:int}/Comments", (HttpContext context, int id, long skip, int take, bool reverse) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
					return Comments(c, me, c.Comments.Where(cm => cm.PostId == id).ToList(), skip, take, reverse);
			});

			api.MapGet("/Photo/{id:int}/Comments", (HttpContext context, int id, long skip, int take, bool reverse) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
					return Comments(c, me, c.Comments.Where(cm => cm.PhotoId == id).ToList(), skip, take, reverse);
			});

			api.MapPost("/Post/{id:int}/AddComment/v2", (HttpContext context, int id, TextPayload payload) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
					return Visible(c, me).Any(p => p.Id == id) ? AddComment(c, me, payload, id, null) : Refused("This post no longer exists.", 404);
			});

			api.MapPost("/Photo/{id:int}/AddComment/v2", (HttpContext context, int id, TextPayload payload) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
					return c.Photos.Any(p => p.Id == id && !Blocked(c, me, p.MemberId)) ? AddComment(c, me, payload, null, id) : Refused("This photo no longer exists.", 404);
			});

			api.MapPost("/Comment/{id:int}/Edit", (HttpContext context, int id, TextPayload payload) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
				{
					var comment = c.Comments.FirstOrDefault(cm => cm.Id == id);
					if (comment == null || comment.MemberId != me.Id)
						return Refused("Only the author can edit this comment.", 403);
					if (string.IsNullOrWhiteSpace(payload?.Text))
						return Refused("The comment is empty.");
					comment.Text = payload.Text.Trim();
					return Json(CommentShape(c, comment, me));
				}
			});

			// The comment's author, or the owner of the post or photo it is on, may delete it.
			api.MapPost("/Comment/{id:int}/Delete", (HttpContext context, int id) =>
			{
				var (c, me) = (CommunityOf(context), Me(context));
				lock (c)
				{
					var comment = c.Comments.FirstOrDefault(cm => cm.Id == id);
					var owner = comment?.PostId != null ? c.Posts.FirstOrDefault(p => p.Id == comment.PostId)?.MemberId : c.Photos.FirstOrDefault(p => p.Id == comment?.PhotoId)?.MemberId;
					if (comment == null || (comment.MemberId != me.Id && owner != me.Id && !me.IsAdmin))
						return Refused("Only the author or the owner of the post can delete this comment.", 403);
					c.Comments.Remove(comment);
					return Done();
				}
			});
		}
	}
}
