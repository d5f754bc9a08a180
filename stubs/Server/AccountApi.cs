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

		public class PasswordChangeRequest
		{
			public string OldPassword { get; set; }
			public string NewPassword1 { get; set; }
			public string NewPassword2 { get; set; }
		}

		static void MapAccount(RouteGroupBuilder api)
		{
			api.MapPost("/Account/ChangePassword/v2", (HttpContext context, PasswordChangeRequest request) =>
			{
				var me = Me(context);
				lock (CommunityOf(context))
				{
					if (request.OldPassword != me.Password)
						return Refused("The current password is incorrect.");
					if (string.IsNullOrEmpty(request.NewPassword1))
						return Refused("The new password can't be empty.");
					if (request.NewPassword1 != request.NewPassword2)
						return Refused("The new passwords don't match.");
					me.Password = request.NewPassword1;
				}
				return Done();
			});

			api.MapPost("/Account/ChangeUserName/{newUserName}", (HttpContext context, string newUserName) =>
			{
				var c = CommunityOf(context);
				lock (c)
				{
					if (newUserName.Length > 20 || !char.IsLetter(newUserName[0]) || !newUserName.All(char.IsLetterOrDigit))
						return Refused("A user name starts with a letter and has up to 20 letters or digits, with no spaces or symbols.");
					if (c.Members.Any(m => m != Me(context) && m.UserName.Equals(newUserName, StringComparison.OrdinalIgnoreCase)))
						return Refused($"The user name {newUserName} is taken.");
					Me(context).UserName = newUserName;
				}
				return Done();
			});

			api.MapDelete("/Account/DeleteAccount", (HttpContext context) =>
			{
				lock (CommunityOf(context))
				{
					Me(context).Deleted = true;
					Me(context).IsOnline = false;
				}
				return Done();
			});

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
