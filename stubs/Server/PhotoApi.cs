// Stand-in for the community server's photos: the galleries, a photo's details, upload, the profile
// photo, caption, privacy, rating review and delete, the own account with its photos, and the daily
// full-size quota and the Premium-only older photos of non-premium members.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Server
{
	public static partial class CommunityServer
	{
		/// <summary>Full-size photos of other members a member without Premium may view a day.</summary>
		public const int FullSizePhotosPerDay = 10;
		/// <summary>Latest photos older than this many days are Premium-only: others see them restricted.</summary>
		public const int FreePhotoDays = 30;

		public class CaptionPayload
		{
			public string Caption { get; set; }
		}

		public static bool FullSizeQuotaReached(Member viewer) =>
			!viewer.IsPremium && viewer.FullSizeViews.Count(v => v.Date == DateTime.UtcNow.Date) >= FullSizePhotosPerDay;

		/// <summary>Whether the viewer may see the photo: not blocked, and a private one only its owner or whom the owner unlocked it to.</summary>
		static bool CanSee(Community c, Member viewer, Photo p) => c.Member(p.MemberId) is Member owner && !Blocked(c, viewer, owner.Id)
			&& (!p.IsPrivate || owner.Id == viewer.Id || owner.Unlocked.Contains(viewer.Id));

		/// <summary>A page of photos, newest first; latest photos past the free days go to non-premium viewers restricted (negative id, no full size).</summary>
		static IResult PhotoPage(HttpContext context, Func<Photo, bool> fits, long skip, int take, bool latest = true)
		{
			var c = CommunityOf(context);
			var me = Me(context);
			lock (c)
			{
				var photos = c.Photos.Where(p => p.MessageId == null && fits(p) && CanSee(c, me, p)).OrderByDescending(p => p.DatePosted).ToList();
				var (items, last) = OlderThan(photos, p => p.DatePosted, skip, take);
				var freeSince = DateTime.UtcNow.AddDays(-FreePhotoDays);
				return Json(new
				{
					PhotosItems = items.Select(p => latest && !me.IsPremium && p.MemberId != me.Id && p.DatePosted < freeSince
						? new { Id = -p.Id, DatePosted = When(p.DatePosted), IconUrl = PhotoUrl(c, p, "icon"), Member = MemberShape(c, c.Member(p.MemberId), me), IsPublic = !p.IsPrivate }
						: PhotoShape(c, p, me)).ToList(),
					ItemCount = photos.Count,
					LastItemTicks = last,
				});
			}
		}

		/// <summary>A change to one of the member's own photos, made under the community's lock.</summary>
		static IResult OwnPhoto(HttpContext context, int id, Func<Member, Photo, IResult> change)
		{
			var c = CommunityOf(context);
			var me = Me(context);
			lock (c)
			{
				var photo = c.Photos.FirstOrDefault(p => p.Id == id);
				if (photo == null)
					return Refused("This photo is no longer available.", 404);
				return photo.MemberId != me.Id ? Refused("Only the photo's owner can change it.", 403) : change(me, photo);
			}
		}

		static void MapPhotos(RouteGroupBuilder api)
		{
			api.MapGet("/List/LatestPhotos", (HttpContext context, long skip, int take) => PhotoPage(context, p => !p.IsPrivate, skip, take));
			api.MapGet("/List/LatestPhotos/followings", (HttpContext context, long skip, int take) =>
				PhotoPage(context, p => !p.IsPrivate && Me(context).Following.Contains(p.MemberId), skip, take));
			api.MapGet("/List/LatestPhotos/private", (HttpContext context, long skip, int take) =>
				PhotoPage(context, p => p.IsPrivate && p.MemberId != Me(context).Id, skip, take));
			api.MapGet("/List/LikedPhotos", (HttpContext context, long skip, int take) => PhotoPage(context, p => p.Likes.Contains(Me(context).Id), skip, take));
			api.MapGet("/Member/{memberId:int}/Photos/v2", (HttpContext context, int memberId, long skip, int take, bool isPrivate) =>
			{
				lock (CommunityOf(context))
					return CommunityOf(context).Member(memberId) == null ? Refused("This member is no longer available.", 404)
						: PhotoPage(context, p => p.MemberId == memberId && p.IsPrivate == isPrivate, skip, take, latest: false);
			});

			api.MapGet("/Photo/{id:int}/Details", (HttpContext context, int id) =>
			{
				var c = CommunityOf(context);
				var me = Me(context);
				lock (c)
				{
					var photo = c.Photos.FirstOrDefault(p => p.Id == id);
					return photo == null || !CanSee(c, me, photo) ? Refused("This photo is no longer available.", 404)
						: Json(new { PhotosItems = new[] { PhotoShape(c, photo, me) }, ItemCount = 1 });
				}
			});

			api.MapPost("/Member/IsFeatureAllowed/ViewFullsizePhoto", (HttpContext context) =>
			{
				var me = Me(context);
				lock (CommunityOf(context))
				{
					if (FullSizeQuotaReached(me))
						return Json(false);
					if (!me.IsPremium)
						me.FullSizeViews.Add(DateTime.UtcNow);
					return Json(true);
				}
			});

			api.MapPost("/Photo/Upload", async (HttpContext context, bool isPrivate, bool isPrimary) =>
			{
				var file = context.Request.HasFormContentType ? (await context.Request.ReadFormAsync()).Files["myPhoto"] : null;
				if (file == null || file.Length == 0)
					return Refused("No photo was received, please try again.");
				using var bytes = new MemoryStream();
				await file.CopyToAsync(bytes);
				var c = CommunityOf(context);
				var me = Me(context);
				lock (c)
				{
					var photo = new Photo { Id = c.NewId(), MemberId = me.Id, IsPrivate = isPrivate, DatePosted = DateTime.UtcNow, Image = bytes.ToArray() };
					c.Photos.Add(photo);
					if (!isPrivate && (isPrimary || me.ProfilePhotoId == null))
						me.ProfilePhotoId = photo.Id;
					// A public photo is posted to its owner's timeline too.
					if (!isPrivate)
						c.Posts.Add(new Post { Id = c.NewId(), MemberId = me.Id, PhotoId = photo.Id, DateCreated = photo.DatePosted });
				}
				return Done();
			});

			api.MapPost("/Photo/{id:int}/SetAsProfile", (HttpContext context, int id) =>
			{
				if (id == -1)
				{
					lock (CommunityOf(context))
						Me(context).ProfilePhotoId = null;
					return Done();
				}
				return OwnPhoto(context, id, (me, photo) =>
				{
					if (photo.IsPrivate)
						return Refused("A private photo can't be your profile photo.");
					me.ProfilePhotoId = photo.Id;
					return Done();
				});
			});

			api.MapPost("/Photo/{id:int}/SetAsPrivate", (HttpContext context, int id) => OwnPhoto(context, id, (me, photo) =>
			{
				photo.IsPrivate = true;
				if (me.ProfilePhotoId == photo.Id)
					me.ProfilePhotoId = null;
				return Done();
			}));

			api.MapPost("/Photo/{id:int}/RequestManualReview", (HttpContext context, int id) => OwnPhoto(context, id, (me, photo) =>
			{
				if (!photo.EligibleForReview)
					return Refused("Each photo can only be reviewed once.");
				photo.EligibleForReview = false;
				return Done();
			}));

			api.MapPost("/Photo/{id:int}/EditCaption/v2", (HttpContext context, int id, CaptionPayload body) => OwnPhoto(context, id, (me, photo) =>
			{
				photo.Caption = body.Caption;
				return Done();
			}));

			api.MapPost("/Photo/{id:int}/Delete", (HttpContext context, int id) => OwnPhoto(context, id, (me, photo) =>
			{
				var c = CommunityOf(context);
				c.Photos.Remove(photo);
				c.Comments.RemoveAll(cm => cm.PhotoId == photo.Id);
				if (me.ProfilePhotoId == photo.Id)
					me.ProfilePhotoId = null;
				return Done();
			}));

			api.MapGet("/Member/Account", (HttpContext context, bool withPhotos) =>
			{
				var c = CommunityOf(context);
				var me = Me(context);
				lock (c)
				{
					var mine = c.Photos.Where(p => p.MemberId == me.Id && p.MessageId == null).OrderByDescending(p => p.DatePosted).ToList();
					var icon = mine.FirstOrDefault(p => p.Id == me.ProfilePhotoId);
					List<object> Photos(bool isPrivate) => withPhotos ? mine.Where(p => p.IsPrivate == isPrivate).Select(p => PhotoShape(c, p, me)).ToList() : new();
					return Json(new
					{
						me.Id,
						me.UserName,
						me.FirstName,
						IconUrl = icon == null ? null : PhotoUrl(c, icon, "icon"),
						me.IsOnline,
						me.PlaceName,
						HasProfilePhoto = icon != null,
						PublicPhotosCount = mine.Count(p => !p.IsPrivate),
						PrivatePhotosCount = mine.Count(p => p.IsPrivate),
						FollowingCount = me.Following.Count(id => c.Member(id) != null),
						FollowersCount = c.Members.Count(m => !m.Deleted && m.Following.Contains(me.Id)),
						UnlockedCount = me.Unlocked.Count,
						BlockedCount = me.Blocked.Count,
						PlanName = me.IsPremium ? me.PlanName ?? "Premium" : "Free",
						me.IsPremium,
						PremiumEndsOn = When(me.PremiumEndsOn ?? DateTime.MinValue),
						PublicPhotos = Photos(false),
						PrivatePhotos = Photos(true),
						CommunityInfo = CommunityInfoShape(c),
					});
				}
			});
		}
	}
}
