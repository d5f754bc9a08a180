// Stand-in for Xamarin.Essentials (a device): the device folder that holds all of this device's files.
using System;
using System.IO;

namespace Xamarin.Essentials
{
	public static class FileSystem
	{
		/// <summary>ORBITER_DEVICE_DIR points it elsewhere; each test uses a fresh one.</summary>
		public static string AppDataDirectory
		{
			get
			{
				var dir = Environment.GetEnvironmentVariable("ORBITER_DEVICE_DIR")
					?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "OrbiterApp", "device");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
	}
}
