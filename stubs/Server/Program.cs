// Starts the community server stand-in: `dotnet run --project stubs/Server` (after stubs/Server/hosts.sh).
using System;
using Microsoft.Extensions.Hosting;

namespace Server
{
	public static class Program
	{
		public static void Main()
		{
			var app = CommunityServer.Start();
			Console.WriteLine("The community server stand-in answers on https://127.0.0.1:443; Ctrl+C stops it.");
			app.WaitForShutdown();
		}
	}
}
