// Stand-in for the community server's live events: a SignalR hub each signed-in member connects
// to; Send pushes an event to every connection of one member.
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;

namespace Server
{
	public class LiveHub : Hub
	{
		static string Group(Community community, int memberId) => $"{community.Name}:{memberId}";

		public override async Task OnConnectedAsync()
		{
			var http = Context.GetHttpContext();
			await Groups.AddToGroupAsync(Context.ConnectionId, Group(CommunityServer.CommunityOf(http), CommunityServer.Me(http).Id));
			await Clients.Caller.SendAsync("UpdateMessagesBadge", CommunityServer.UnreadMessages(CommunityServer.CommunityOf(http), CommunityServer.Me(http)));
			await base.OnConnectedAsync();
		}

		/// <summary>Sends UpdateMessagesBadge, UpdateAlertsBadge, UpdateAlerts or UpdateConvo to a member.</summary>
		public static Task Send(Community community, int memberId, string name, object value) =>
			((IHubContext<LiveHub>)CommunityServer.App.Services.GetService(typeof(IHubContext<LiveHub>)))
				.Clients.Group(Group(community, memberId)).SendAsync(name, value);
	}
}
