/*
 * Tracks the device location and pushes it, with an optional place name and country code, to the
 * backend profile. BackgroundUpdateAsync throttles both device lookups and backend pushes to once
 * every ten minutes, and keeps a separate push time for each community name. The static
 * LastLocation and LastCustomPlacemark hold the latest fix and placemark, and PushLocationAsync
 * reads them when it builds its payload. GetLocationAsync uses only the last known location, and
 * it shows error or settings dialogs unless it is called silently.
 */
using Acr.UserDialogs;
using OrbiterApp.Backend;
using OrbiterApp.Models;
using static OrbiterApp.Models.Switcher;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace OrbiterApp.Helpers
{
    public static class LocationService
    {
        public static CustomPlacemark LastCustomPlacemark { get; set; }

        public static Location LastLocation { get; set; }

        /// <summary>
        /// Holds the time of the last successful push for each community name.
        /// </summary>
        private static Dictionary<string, DateTime> LastBackendUpdate { get; set; } = new Dictionary<string, DateTime>();

        /// <summary>
        /// Starts at DateTime's minimum, so the first background call always polls the device.
        /// </summary>
        private static DateTime LastLocationPolling = new DateTime();
        
        public static async Task BackgroundUpdateAsync(Community community)
        {
            if (community == null) return;

            // Update every 10 minutes
            if (DateTime.UtcNow.Subtract(LastLocationPolling).TotalMinutes > 10)
            {
                // Actually update location
                LastCustomPlacemark = await GetCurrentPlaceNameAsync(true);
                // The poll time is updated even when no placemark is found.
                LastLocationPolling = DateTime.UtcNow;
            }

            // A new community starts at the minimum time, so its first push happens at once.
            if (!LastBackendUpdate.ContainsKey(community.Name))
                LastBackendUpdate.Add(community.Name, default);

            // Update every 10 minutes
            if (DateTime.UtcNow.Subtract(LastBackendUpdate[community.Name]).TotalMinutes > 10)
            {
                try
                {
                    await PushLocationAsync(Helpers.Configuration.LocationUpdatePlaceName);
                    // A failed push leaves the old time in place, so the next call retries it.
                    LastBackendUpdate[community.Name] = DateTime.UtcNow;
                }
                catch { }
            }
        }

        public static async Task UpdateProfileLocationAndPlace(CustomPlacemark customPlacemark = null)
        {
            try
            {
                using (UserDialogs.Instance.Loading("Updating..."))
                {
                    await PushLocationAsync(true, customPlacemark);
                    // The short delay keeps the loading dialog on screen after the push finishes.
                    await Task.Delay(500);
                }
            }
            catch (Exception ex)
            {
                await UserDialogs.Instance.AlertAsync(ex.Message, "Can't update location");
            }
        }

        private static async Task PushLocationAsync(bool updatePlaceName, CustomPlacemark customPlacemark = null)
        {
            if (LastLocation == null)
            {
                // Without a known location and no placemark with a location, nothing is sent.
                if (customPlacemark?.Placemark?.Location == null) return;
                if (customPlacemark?.Placemark?.Location != null)
                {
                    // The placemark's location becomes the remembered fix, and its accuracy is set
                    // to 10000 to mark it as coarse.
                    LastLocation = customPlacemark.Placemark.Location;
                    LastLocation.Accuracy = 10000;
                }
            }

            var payload = new LocationPayload
            {
                Latitude = LastLocation.Latitude,
                Longitude = LastLocation.Longitude,
                Accuracy = LastLocation.Accuracy,
                PlaceName = customPlacemark?.PlaceName ?? LastCustomPlacemark?.PlaceName,
                CountryCode = customPlacemark?.Placemark?.CountryCode ?? LastCustomPlacemark?.Placemark?.CountryCode
            };
            // The payload prefers the placemark passed in, and falls back to the last stored
            // placemark for the name and country.
            await Data.Update(api => api.UpdateLocation(payload, updatePlaceName));
            // Notifies "MePageUpdated" subscribers so the profile page can refresh.
            MessagingCenter.Send(new Member(), "MePageUpdated");
        }

        public static async Task<Location> GetLocationAsync(bool silent = false)
        {
            Location location = null;

            if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS a denied permission returns null without asking the user again.
                if (await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>() == PermissionStatus.Denied)
                    return null;
            }

            try
            {
                location = await Geolocation.GetLastKnownLocationAsync();

                // Always set last known location so the app can always working with location history, usable even when we don't have permission
                if (location != null) LastLocation = location;
            }
            catch(FeatureNotSupportedException)
            {
                if (!silent)
                    await UserDialogs.Instance.AlertAsync("Location services not supported on this device.", "Location Unavailable");
            }
            catch (FeatureNotEnabledException)
            {
                if (!silent)
                    await UserDialogs.Instance.AlertAsync("Location services not enabled on this device.", "Location Unavailable");
            }
            catch (PermissionException)
            {
                if (!silent)
                {
                    var openSettings = await UserDialogs.Instance.ConfirmAsync("For a better app experience, turn on location services in settings. We use location data to show you who's nearby.", "Location Unavailable", "Settings");
                    // The OS settings page opens only when the user confirms.
                    if (openSettings) AppInfo.ShowSettingsUI();
                }
            }
            catch (Exception ex)
            {
                if (!silent)
                    await UserDialogs.Instance.AlertAsync("Location services error. " + ex.Message, "Location Unavailable");
            }

            // Null is returned after any failure or when no fix is cached.
            return location;
        }

        public static async Task<IEnumerable<Placemark>> GetPlacemarksAsync(Location location, bool silent = false)
        {
            // With no location given, one is looked up, and silent decides whether dialogs appear.
            if (location == null)
                location = await GetLocationAsync(silent);

            try
            {
                return await Geocoding.GetPlacemarksAsync(location);
            }
            catch (FeatureNotSupportedException)
            { // Not supported on device
            }
            catch (Exception)
            {

            }
            // Any geocoding failure gives an empty list rather than an exception.
            return new List<Placemark>();
        }

        public static async Task<CustomPlacemark> GetCurrentPlaceNameAsync(bool silent = false)
        {
            // Only the first placemark is used, and null comes back when there is none.
            var placemark = (await GetPlacemarksAsync(await GetLocationAsync(silent), silent)).FirstOrDefault();
            if (placemark == null) return null;
            return new CustomPlacemark(placemark);
        }

        public static async Task<IEnumerable<CustomPlacemark>> GetCurrentPlacesAsync()
        {
            // The location lookup may show dialogs, but geocoding runs silently; entries without a
            // locality are dropped, and only the first one for each place name is kept.
            var result = (await GetPlacemarksAsync(await GetLocationAsync(), true))
                                        .Where(p => p.Locality != null)
                                        .Select(p => new CustomPlacemark(p))
                                        .GroupBy(g => g.PlaceName)
                                        .Select(g => g.First());

            return result.ToList();
        }
    }
}
