// The start of the app on the stand-in phone: `dotnet run --project stubs/Host`.
using System;
using System.Threading;

namespace Host
{
	public static class Program
	{
		public static void Main()
		{
			Phone.PageShown += page => Console.WriteLine($"Shown: {page.GetType().Name} \"{page.Title}\"");
			Phone.Start();
			Console.WriteLine("The app is running; Ctrl+C stops it.");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
