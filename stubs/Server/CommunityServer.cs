// Stand-in for the community servers: every community's REST API under https://www.{Domain}/api
// (Basic authentication on each call), its SignalR hub at /signalr, the photos it serves, and the
// app's notices, all on 127.0.0.1:443.
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Server
{
	public static partial class CommunityServer
	{
		public const string NoticesHost = "notices.gardarex.example";

		public static State State { get; private set; } = State.Seed();
		public static WebApplication App { get; private set; }

		/// <summary>Back to the seeded state, as a fresh server starts.</summary>
		public static void Reset() => State = State.Seed();

		public static WebApplication Start()
		{
			if (App != null)
				return App;
			var names = State.Communities.Values.Select(c => "www." + c.Domain).Append(NoticesHost).ToArray();
			var certificate = Certificate.ForNames(names);
			var builder = WebApplication.CreateSlimBuilder();
			builder.Logging.SetMinimumLevel(LogLevel.Warning);
			builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, 443, l => l.UseHttps(certificate)));
			builder.Services.AddSignalR();
			var app = builder.Build();
			app.UseWebSockets();
			app.Use(Authenticate);

			app.MapGet("/notices/{code}.json", (string code) =>
				Results.Json(State.Notices.TryGetValue(code, out var notices) ? notices : new(), State.Json)).RequireHost(NoticesHost);
			app.MapHub<LiveHub>("/signalr");
			MapPhotoFiles(app);
			MapAccountPages(app);
			var api = app.MapGroup("/api");
			MapAccount(api);
			MapMessages(api);
			MapPhotos(api);
			MapMember(api);
			MapSettings(api);
			MapFeed(api);
			app.StartAsync().GetAwaiter().GetResult();
			return App = app;
		}

		/// <summary>
		/// Finds the community by the host name and the member by the Basic credentials; every call
		/// under /api and /signalr needs a member, except CommunityInfo.
		/// </summary>
		static async Task Authenticate(HttpContext context, Func<Task> next)
		{
			var community = State.ForHost(context.Request.Host.Host);
			context.Items[typeof(Community)] = community;
			var path = context.Request.Path.Value ?? "";
			var needsMember = path.StartsWith("/api/", StringComparison.OrdinalIgnoreCase) || path.StartsWith("/signalr", StringComparison.OrdinalIgnoreCase);
			if (community != null && needsMember)
			{
				var member = Credentials(context.Request.Headers.Authorization.ToString(), community);
				context.Items[typeof(Member)] = member;
				if (member == null && !path.Equals("/api/Account/CommunityInfo", StringComparison.OrdinalIgnoreCase))
				{
					context.Response.StatusCode = 401;
					await context.Response.WriteAsync("The user name or password is incorrect.");
					return;
				}
			}
			await next();
		}

		static Member Credentials(string header, Community community)
		{
			if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
				return null;
			string[] pair;
			try { pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())).Split(':', 2); }
			catch (FormatException) { return null; }
			lock (community)
				return community.Members.FirstOrDefault(m => !m.Deleted && pair.Length == 2
					&& m.UserName.Equals(pair[0], StringComparison.OrdinalIgnoreCase) && m.Password == pair[1]);
		}

		public static Community CommunityOf(HttpContext context) => (Community)context.Items[typeof(Community)];
		public static Member Me(HttpContext context) => (Member)context.Items[typeof(Member)];

		public static IResult Json(object value) => Results.Json(value, State.Json);
		public static IResult Done(string text = "OK") => Results.Text(text);
		public static IResult Refused(string message, int status = 400) => Results.Text(message, statusCode: status);
	}
}
