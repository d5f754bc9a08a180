// Stand-in for the community server: sign-in, sign-out, community info and push tokens.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Server
{
	public static partial class CommunityServer
	{
		public class PushTokenPayload
		{
			public string PushType { get; set; }
			public string Token { get; set; }
		}

		static void MapAccount(RouteGroupBuilder api)
		{
			api.MapPost("/Account/CommunityInfo", (HttpContext context) =>
			{
				var c = CommunityOf(context);
				lock (c)
					return Json(new
					{
						MembersTotal = c.Members.Count(m => !m.Deleted),
						MembersOnline = c.Members.Count(m => !m.Deleted && m.IsOnline),
						c.FacebookUrl,
						c.InstagramUrl,
						c.TwitterUrl,
						c.MerchandiseUrl,
					});
			});

			api.MapPost("/Account/SignIn/{version}", (HttpContext context, string version) =>
			{
				var me = Me(context);
				lock (CommunityOf(context))
				{
					me.IsOnline = true;
					me.LastConnectionDate = DateTime.UtcNow;
				}
				return Json(me.Id);
			});

			api.MapPost("/Account/SignOut", (HttpContext context) =>
			{
				lock (CommunityOf(context))
					Me(context).IsOnline = false;
				return Done();
			});

			api.MapPost("/Member/SetPushToken", (HttpContext context, PushTokenPayload payload) =>
			{
				var me = Me(context);
				lock (CommunityOf(context))
				{
					me.PushType = payload.PushType;
					me.PushToken = payload.Token;
				}
				return Done();
			});
		}
	}
}
