// Stand-in for the community server: the JSON shapes the app reads (its models' property names),
// as one viewer sees them, and the paging the app's lists use.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
	public static partial class CommunityServer
	{
		/// <summary>A PNG of one blank pixel, served for a seeded photo that has no image.</summary>
		static readonly byte[] BlankImage = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

		/// <summary>Dates go out without a zone, so the app reads the same ticks the cursors use.</summary>
		public static DateTime When(DateTime utc) => DateTime.SpecifyKind(utc, DateTimeKind.Unspecified);

		public static string PhotoUrl(Community c, Photo photo, string size) => $"https://www.{c.Domain}/photos/{photo.Id}-{size}.jpg";

		static void MapPhotoFiles(WebApplication app) =>
			app.MapGet("/photos/{id:int}-{size}.jpg", (HttpContext context, int id) =>
			{
				var photo = CommunityOf(context)?.Photos.FirstOrDefault(p => p.Id == id);
				return photo == null ? Results.NotFound() : Results.Bytes(photo.Image ?? BlankImage, photo.Image == null ? "image/png" : "image/jpeg");
			});

		public static object MemberShape(Community c, Member m, Member viewer)
		{
			if (m == null)
				return null;
			var icon = c.Photos.FirstOrDefault(p => p.Id == m.ProfilePhotoId);
			return new
			{
				m.Id,
				m.UserName,
				m.FirstName,
				IconUrl = icon == null ? null : PhotoUrl(c, icon, "icon"),
				m.IsOnline,
				IsAway = false,
				Status = m.IsOnline ? "Online" : "Offline",
				m.PlaceName,
				IsFollowing = viewer.Following.Contains(m.Id),
			};
		}

		public static object PostShape(Community c, Post p, Member viewer)
		{
			var photo = c.Photos.FirstOrDefault(ph => ph.Id == p.PhotoId);
			return new
			{
				p.Id,
				Text = p.Edited ? p.Text + " (Edited)" : p.Text,
				DateCreated = When(p.DateCreated),
				Member = MemberShape(c, c.Member(p.MemberId), viewer),
				TargetMember = p.WallMemberId == null ? null : MemberShape(c, c.Member(p.WallMemberId.Value), viewer),
				// A photo post's likes and comments are its photo's.
				LikesCount = (photo?.Likes ?? p.Likes).Count,
				CommentsCount = c.Comments.Count(cm => photo == null ? cm.PostId == p.Id : cm.PhotoId == photo.Id),
				IsNotification = false,
				p.IsSticky,
				IsAuthor = p.MemberId == viewer.Id,
				IsLiked = (photo?.Likes ?? p.Likes).Contains(viewer.Id),
				p.PhotoId,
				PhotoUrl = photo == null ? null : PhotoUrl(c, photo, "full"),
				PhotoIconUrl = photo == null ? null : PhotoUrl(c, photo, "icon"),
				CanEdit = p.MemberId == viewer.Id,
				p.YouTubeId,
				PhotoRatingText = photo?.RatingText,
				// Past the daily quota another member's photo post shows shrunk, with the limit's banner.
				OverQuota = photo != null && PastQuota(photo, viewer) ? 1 : 0,
			};
		}

		/// <summary>Whether the viewer, past the daily quota, may not see this other member's photo full size.</summary>
		static bool PastQuota(Photo p, Member viewer) => p.MemberId != viewer.Id && FullSizeQuotaReached(viewer);

		public static object CommunityInfoShape(Community c) => new
		{
			MembersTotal = c.Members.Count(m => !m.Deleted),
			MembersOnline = c.Members.Count(m => !m.Deleted && m.IsOnline),
			c.FacebookUrl,
			c.InstagramUrl,
			c.TwitterUrl,
			c.MerchandiseUrl,
		};

		public static object PhotoShape(Community c, Photo p, Member viewer) => new
		{
			p.Id,
			DatePosted = When(p.DatePosted),
			IsProfilePhoto = c.Member(p.MemberId)?.ProfilePhotoId == p.Id,
			IconUrl = PhotoUrl(c, p, "icon"),
			// Past the daily quota another member's photo comes without its full size.
			FullSizeUrl = PastQuota(p, viewer) ? null : PhotoUrl(c, p, "full"),
			CommentsCount = c.Comments.Count(cm => cm.PhotoId == p.Id),
			LikesCount = p.Likes.Count,
			LikedByViewer = p.Likes.Contains(viewer.Id),
			p.Caption,
			Member = MemberShape(c, c.Member(p.MemberId), viewer),
			IsOwner = p.MemberId == viewer.Id,
			IsPublic = !p.IsPrivate,
			FullSizeQuotaExceeded = PastQuota(p, viewer),
			p.Guid,
			p.EligibleForReview,
			p.RatingText,
		};

		public static object CommentShape(Community c, Comment cm, Member viewer) => new
		{
			cm.Id,
			cm.Text,
			DateCreated = When(cm.DateCreated),
			Member = MemberShape(c, c.Member(cm.MemberId), viewer),
			LikesCount = cm.Likes.Count,
			IsAuthor = cm.MemberId == viewer.Id,
			IsLiked = cm.Likes.Contains(viewer.Id),
		};

		/// <summary>
		/// A page of a newest-first list by a time cursor: with skip > 0 only items older than those
		/// ticks; LastItemTicks is the ticks of the page's last (oldest) item.
		/// </summary>
		public static (List<T> Items, long? LastItemTicks) OlderThan<T>(IEnumerable<T> newestFirst, Func<T, DateTime> when, long skip, int take)
		{
			var items = newestFirst.Where(i => skip <= 0 || when(i).Ticks < skip).Take(take).ToList();
			return (items, items.Count == 0 ? null : when(items.Last()).Ticks);
		}

		/// <summary>How far the member is from a place, in km along the earth's surface; null when either is unknown.</summary>
		public static double? Km(Member m, double? lat, double? lng)
		{
			if (m.Latitude == null || m.Longitude == null || lat == null || lng == null)
				return null;
			double rad(double d) => d * Math.PI / 180;
			var a = Math.Pow(Math.Sin(rad(lat.Value - m.Latitude.Value) / 2), 2)
				+ Math.Cos(rad(m.Latitude.Value)) * Math.Cos(rad(lat.Value)) * Math.Pow(Math.Sin(rad(lng.Value - m.Longitude.Value) / 2), 2);
			return 6371 * 2 * Math.Asin(Math.Sqrt(a));
		}

		/// <summary>Whether either member blocked the other: then neither sees the other.</summary>
		public static bool Blocked(Community c, Member viewer, int otherId) =>
			viewer.Blocked.ContainsKey(otherId) || c.Member(otherId)?.Blocked.ContainsKey(viewer.Id) == true;
	}
}
