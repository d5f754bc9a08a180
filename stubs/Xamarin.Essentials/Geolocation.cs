// Stand-in for Xamarin.Essentials (a device): its location (set for the run), geocoding from a small table of places, and granted permissions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
	public class Location
	{
		public Location(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public double? Accuracy { get; set; }
	}

	public class Placemark
	{
		public Location Location { get; set; }
		public string CountryCode { get; set; }
		public string CountryName { get; set; }
		public string AdminArea { get; set; }
		public string Locality { get; set; }
		public string SubLocality { get; set; }
	}

	public static class Geolocation
	{
		// Driver: where the device is; null when it has no location.
		public static Location DeviceLocation { get; set; }

		/// <summary>
		/// Returns a copy of the location the test set, or null; Xamarin.Essentials reads the
		/// platform's last known fix.
		/// </summary>
		public static Task<Location> GetLastKnownLocationAsync()
		{
			var here = DeviceLocation;
			return Task.FromResult(here == null ? null : new Location(here.Latitude, here.Longitude) { Accuracy = here.Accuracy });
		}
	}

	public static class Geocoding
	{
		// Locality, sub-locality, admin area, country code, country name, latitude, longitude.
		static readonly (string Locality, string SubLocality, string AdminArea, string CountryCode, string CountryName, double Latitude, double Longitude)[] places =
		{
			("London", "Westminster", "England", "GB", "United Kingdom", 51.50735, -0.12776),
			("Paris", "Le Marais", "Île-de-France", "FR", "France", 48.85661, 2.35222),
			("Berlin", "Mitte", "Berlin", "DE", "Germany", 52.52001, 13.40495),
			("New York", "Manhattan", "New York", "US", "United States", 40.71278, -74.00597),
			("San Francisco", "Mission District", "California", "US", "United States", 37.77493, -122.41942),
			("Toronto", "Downtown", "Ontario", "CA", "Canada", 43.65323, -79.38318),
			("Sydney", "The Rocks", "New South Wales", "AU", "Australia", -33.86882, 151.20929),
			("Tokyo", "Shibuya", "Tokyo", "JP", "Japan", 35.67620, 139.65031),
		};

		static Placemark ToPlacemark((string Locality, string SubLocality, string AdminArea, string CountryCode, string CountryName, double Latitude, double Longitude) p) =>
			new Placemark { Location = new Location(p.Latitude, p.Longitude), CountryCode = p.CountryCode, CountryName = p.CountryName, AdminArea = p.AdminArea, Locality = p.Locality, SubLocality = p.SubLocality };

		// Great-circle distance in kilometres.
		static double Distance(double lat1, double lon1, double lat2, double lon2)
		{
			double rad(double d) => d * Math.PI / 180;
			var a = Math.Pow(Math.Sin(rad(lat2 - lat1) / 2), 2) + Math.Cos(rad(lat1)) * Math.Cos(rad(lat2)) * Math.Pow(Math.Sin(rad(lon2 - lon1) / 2), 2);
			return 6371 * 2 * Math.Asin(Math.Sqrt(a));
		}

		// The nearest place of the table.
		public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(Location location) =>
			Task.FromResult<IEnumerable<Placemark>>(new[] { ToPlacemark(places.OrderBy(p => Distance(location.Latitude, location.Longitude, p.Latitude, p.Longitude)).First()) });

		// The places whose name (locality or sub-locality) holds the query, or is held in it ("Paris, France"); none for a blank query.
		public static Task<IEnumerable<Location>> GetLocationsAsync(string address)
		{
			// Only the eight-place table is searched, by place name; Xamarin.Essentials passes the
			// address to the platform's geocoder.
			bool matches(string name) => !string.IsNullOrWhiteSpace(address) &&
				(name.Contains(address.Trim(), StringComparison.OrdinalIgnoreCase) || address.Contains(name, StringComparison.OrdinalIgnoreCase));
			return Task.FromResult<IEnumerable<Location>>(places
				.Where(p => matches(p.Locality) || matches(p.SubLocality))
				.Select(p => new Location(p.Latitude, p.Longitude))
				.ToList());
		}
	}

	public enum PermissionStatus { Denied, Granted }

	public static class Permissions
	{
		public class LocationWhenInUse { }

		/// <summary>
		/// Granted for any permission here; Xamarin.Essentials asks the platform, which can give
		/// Denied.
		/// </summary>
		public static Task<PermissionStatus> CheckStatusAsync<TPermission>() => Task.FromResult(PermissionStatus.Granted);
	}

	public class FeatureNotSupportedException : NotSupportedException { }

	public class FeatureNotEnabledException : InvalidOperationException { }

	public class PermissionException : UnauthorizedAccessException { }
}
