// Stand-in for Xamarin.Essentials (a device): a physical Android phone and its display.
using System;

namespace Xamarin.Essentials
{
	public enum DeviceType { Physical, Virtual }

	public readonly struct DevicePlatform
	{
		readonly string name;

		DevicePlatform(string name) => this.name = name;

		public static DevicePlatform Android { get; } = new DevicePlatform("Android");

		public override string ToString() => name;
	}

	/// <summary>
	/// Every value here is fixed; Xamarin.Essentials reports the actual device's type, platform,
	/// maker, model and version.
	/// </summary>
	public static class DeviceInfo
	{
		public static DeviceType DeviceType => DeviceType.Physical;
		public static DevicePlatform Platform => DevicePlatform.Android;
		public static string Manufacturer => "Google";
		public static string Model => "Pixel 7";
		public static Version Version => new Version(14, 0);
	}

	public readonly struct DisplayInfo
	{
		internal DisplayInfo(double width, double density)
		{
			Width = width;
			Density = density;
		}

		public double Width { get; }
		public double Density { get; }
	}

	public static class DeviceDisplay
	{
		// 1080 x 2400 pixels at 2.625 pixels per point, in portrait.
		public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2.625);
	}
}
