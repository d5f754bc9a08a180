/*
 * Wraps a Xamarin.Essentials Placemark to produce readable place names and a coordinate string.
 * Each name property interpolates address parts, where a null part becomes an empty string. It
 * then passes the result through CleanupCommas to remove the commas those empty parts leave.
 */
using System;
using Xamarin.Essentials;

namespace OrbiterApp.Models
{
    public class CustomPlacemark
    {
        public CustomPlacemark(Placemark placemark, bool detailedPlaceName = false)
        {
            Placemark = placemark;
            DetailedPlaceName = detailedPlaceName;
        }

        public Placemark Placemark { get; set; }

        private bool DetailedPlaceName { get; }

        public string PlaceName
        {
            get
            {
                var placeName =
                    DetailedPlaceName ?
                        $"{Placemark.SubLocality}, {Placemark.Locality}, {Placemark.AdminArea}, {Placemark.CountryName}"
                    :
                        $"{Placemark.Locality}, {Placemark.AdminArea}, {Placemark.CountryName}";

                return CleanupCommas(placeName);
            }
        }

        public string PlaceNameWithSubLocality
        {
            get
            {
                var placeName = $"{Placemark.SubLocality}, {Placemark.Locality}, {Placemark.AdminArea}, {Placemark.CountryName}";
                return CleanupCommas(placeName);
            }
        }

        public string LocationLatLng
        {
            get
            {
                var latitude = Placemark?.Location?.Latitude;
                var longitude = Placemark?.Location?.Longitude;
                // Returns null if the placemark, its location or either coordinate is missing.
                // Invariant formatting keeps a dot as the decimal separator, so the comma only
                // separates the two values, as in "51.5074,-0.1278".
                return latitude == null || longitude == null ? null : FormattableString.Invariant($"{latitude:F4},{longitude:F4}");
            }
        }

        /// <summary>
        /// Example: an empty SubLocality and Locality give ", , State, Country". This becomes ",
        /// State, Country" and then "State, Country".
        /// </summary>
        public string CleanupCommas(string s)
        {
            s = s.Replace(", , ", ", ");
            if (s.StartsWith(", ", StringComparison.Ordinal))
                s = s.Substring(2, s.Length - 2);
            if (s.EndsWith(", ", StringComparison.Ordinal))
                s = s.Substring(0, s.Length - 2);
            return s;
        }
    }
}
