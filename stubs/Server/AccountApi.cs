// Stand-in for the community server: sign-in, sign-out, community info, push tokens, and the web
// pages that create an account and give a lost password anew.
using System;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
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

		/// <summary>Why the member may not take that user name, or null when they may.</summary>
		static string UserNameRefusal(Community c, Member me, string userName)
		{
			if (string.IsNullOrEmpty(userName) || userName.Length > 20 || !char.IsLetter(userName[0]) || !userName.All(char.IsLetterOrDigit))
				return "A user name starts with a letter and has up to 20 letters or digits, with no spaces or symbols.";
			return c.Members.Any(m => m != me && m.UserName.Equals(userName, StringComparison.OrdinalIgnoreCase)) ? $"The user name {userName} is taken." : null;
		}

		/// <summary>A plain web page with one form, posted back to its own address; a refusal shows above the form.</summary>
		static IResult Form(string title, string message, params (string Name, string Label, string Type)[] fields) => Results.Content(
			$"<!DOCTYPE html><html><head><title>{title}</title></head><body><h1>{title}</h1>"
			+ (message == null ? "" : $"<p>{WebUtility.HtmlEncode(message)}</p>") + "<form method=\"post\">"
			+ string.Concat(fields.Select(f => $"<p><label>{f.Label} <input name=\"{f.Name}\" type=\"{f.Type}\"></label></p>"))
			+ "<p><button type=\"submit\">Send</button></p></form></body></html>", "text/html");

		static IResult RegisterForm(string message = null) =>
			Form("Create an Account", message, ("UserName", "User name", "text"), ("Password", "Password", "password"), ("Email", "Email", "email"));

		static IResult LostPasswordForm(string message = null) => Form("Lost Password", message, ("UserNameOrEmail", "User name or email", "text"));

		/// <summary>The account pages the app opens in a web view; each success leads to /Account/LogOn.</summary>
		static void MapAccountPages(WebApplication app)
		{
			app.MapGet("/Account/Register", () => RegisterForm());
			app.MapPost("/Account/Register", async (HttpContext context) =>
			{
				var form = await context.Request.ReadFormAsync();
				string userName = form["UserName"], password = form["Password"], email = form["Email"].ToString().Trim();
				var c = CommunityOf(context);
				lock (c)
				{
					var refusal = UserNameRefusal(c, null, userName) ?? (string.IsNullOrEmpty(password) ? "The password can't be empty."
						: !MailAddress.TryCreate(email, out _) ? "Please enter a valid email address." : null);
					if (refusal != null)
						return RegisterForm(refusal);
					c.Members.Add(new Member { Id = c.NewId(), UserName = userName, Password = password, JoinDate = DateTime.UtcNow, Profile = new JsonObject { ["Email"] = email } });
				}
				return Results.Redirect("/Account/LogOn");
			});

			app.MapGet("/Account/LostPassword", () => LostPasswordForm());
			app.MapPost("/Account/LostPassword", async (HttpContext context) =>
			{
				var name = (await context.Request.ReadFormAsync())["UserNameOrEmail"].ToString().Trim();
				var c = CommunityOf(context);
				lock (c)
				{
					var m = c.Members.FirstOrDefault(m => !m.Deleted && name.Length > 0
						&& (m.UserName.Equals(name, StringComparison.OrdinalIgnoreCase) || name.Equals((string)m.Profile?["Email"], StringComparison.OrdinalIgnoreCase)));
					if (m == null)
						return LostPasswordForm("No member has that user name or email.");
					m.Password = Convert.ToHexString(RandomNumberGenerator.GetBytes(6)).ToLowerInvariant();
					c.Mails.Add(new Mail((string)m.Profile?["Email"], m.UserName, m.Password));
				}
				return Results.Redirect("/Account/LogOn");
			});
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
					if (UserNameRefusal(c, Me(context), newUserName) is string refusal)
						return Refused(refusal);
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
					return Json(CommunityInfoShape(c));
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
