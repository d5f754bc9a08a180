/*
 * Coordinates, optional accuracy, place name and country code for a location.
 */
namespace OrbiterApp.Models
{
    public class LocationPayload
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Accuracy { get; set; }
        public string PlaceName { get; set; }
        public string CountryCode { get; set; }
    }
}
