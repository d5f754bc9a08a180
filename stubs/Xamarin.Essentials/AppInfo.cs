// Stand-in for Xamarin.Essentials (a device): the app's version, read from the OrbiterApp assembly, and its settings page.
using System;
using System.Linq;
using System.Reflection;

namespace Xamarin.Essentials
{
	public static class AppInfo
	{
		static Version AppVersion =>
			(AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "OrbiterApp") ?? Assembly.Load("OrbiterApp")).GetName().Version;

		public static string VersionString => $"{AppVersion.Major}.{AppVersion.Minor}.{Math.Max(AppVersion.Build, 0)}";

		public static string BuildString => (AppVersion.Revision > 0 ? AppVersion.Revision : Math.Max(AppVersion.Build, 0)).ToString();

		// Driver: how many times the app opened its settings page.
		public static int SettingsUIShown { get; private set; }

		public static void ShowSettingsUI() => SettingsUIShown++;
	}
}
