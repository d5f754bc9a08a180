// Stand-in for the Microsoft.AppCenter packages (AppCenter, Analytics, Crashes): each call is recorded.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
	public static class AppCenter
	{
		// Driver: the app secret and services of each Start call.
		public static readonly List<(string AppSecret, Type[] Services)> Starts = new List<(string AppSecret, Type[] Services)>();

		public static void Start(string appSecret, params Type[] services) => Starts.Add((appSecret, services));
	}
}

namespace Microsoft.AppCenter.Analytics
{
	public static class Analytics
	{
		// Driver: each tracked event with its properties.
		public static readonly List<(string Name, IDictionary<string, string> Properties)> Events = new List<(string Name, IDictionary<string, string> Properties)>();

		public static void TrackEvent(string name, IDictionary<string, string> properties = null) => Events.Add((name, properties));
	}
}

namespace Microsoft.AppCenter.Crashes
{
	public static class Crashes
	{
		// Driver: each tracked error with its properties.
		public static readonly List<(Exception Exception, IDictionary<string, string> Properties)> Errors = new List<(Exception Exception, IDictionary<string, string> Properties)>();

		public static void TrackError(Exception exception, IDictionary<string, string> properties = null) => Errors.Add((exception, properties));
	}
}
