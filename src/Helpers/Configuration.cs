/*
 * Stores user preferences in the application's Properties dictionary and reads platform-specific
 * values from the app resources. Each preference property passes its own name, through
 * CallerMemberName, as the dictionary key to a typed getter and setter, and the getter supplies a
 * default when the key is missing. Writes only change the in-memory dictionary until SaveChanges
 * asks the application to persist it.
 */
using OrbiterApp.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace OrbiterApp.Helpers
{
    public static class Configuration
    {
        public static int PeopleGridSize
        {
            // With CallerMemberName the key here is "PeopleGridSize", and 4 is returned until a
            // value is stored.
            get { return GetLocalSetting(4); }
            set { SetLocalSetting(value); }
        }

        public static string PeopleDefaultView
        {
            get
            {
                var pdv = GetLocalSetting<string>("Online");
                // A stored "Global" is reported as "Online", so callers never get "Global" back
                // from this setting.
                if (pdv == "Global") pdv = "Online";
                return pdv;
            }
            set { SetLocalSetting(value); }
        }

        public static string NewsfeedDefaultView
        {
            get { return GetLocalSetting<string>("Global"); }
            set { SetLocalSetting(value); }
        }

        public static bool LocationUpdatePlaceName
        {
            get { return GetLocalSetting(true); }
            set { SetLocalSetting(value); }
        }

        public static bool ShowTimeAgoInConversations
        {
            get { return GetLocalSetting(false); }
            set { SetLocalSetting(value); }
        }

        public static bool ShowTipPhotoTapAndHold
        {
            get { return GetLocalSetting(true); }
            set { SetLocalSetting(value); }
        }

        public static double ResTextSizeBody => GetResource("TextSizeBody", 15.0);

        public static bool DarkModeEnabled
        {
            // A non-null answer from the OS theming provider wins, and the stored flag, which
            // defaults to false, is used only when the OS gives null.
            get { return DependencyService.Get<IThemingProvider>().IsOsDarkModeEnabled() ?? GetLocalSetting<bool>(); }
            set { SetLocalSetting(value); }
        }

        /// <summary>
        /// Each platform has its own resource key, and an empty string comes back when that key is
        /// missing.
        /// </summary>
        public static string AppId => Device.RuntimePlatform == Device.iOS ? GetResource("AppId_iOS", string.Empty) : GetResource("AppId_Android", string.Empty);

        public static int AppReviewStartupCount
        {
            get { return GetLocalSetting(0); }
            set { SetLocalSetting(value); }
        }

        /// <summary>
        /// The list is kept as one comma-joined string, so ["a","b"] is stored as "a,b".
        /// </summary>
        public static List<string> ViewedNotices
        {
            get
            {
                var _items = GetLocalSetting<string>("");
                if (string.IsNullOrEmpty(_items)) return new List<string>();
                return _items.Split(',').ToList();
            }
            set
            {
                // Null and empty lists are both stored as "", which reads back as an empty list.
                if (value == null || !value.Any())
                {
                    SetLocalSetting("");
                    return;
                }

                SetLocalSetting(string.Join(",", value));
            }
        }

        public static string ViewedWhatsNewVersion
        {
            get { return GetLocalSetting<string>(); }
            set { SetLocalSetting(value); }
        }

        public static void SaveChanges()
        {
            // The save is started but not awaited, so this returns before the properties are
            // written.
            _ = OrbiterApp.App.Current.SavePropertiesAsync();
        }

        public static T GetResource<T>(string key, T defaultValue = default)
        {
            object value = defaultValue;
            try
            {
                // Resources are expected to be OnPlatform<T>, and the entry whose first platform
                // name matches the running platform is taken; no match leaves null.
                var valueOnPlatform = (OnPlatform<T>)OrbiterApp.App.Current.Resources[key];
                value = valueOnPlatform.Platforms.FirstOrDefault(p => p.Platform.FirstOrDefault() == Device.RuntimePlatform)?.Value;
            }
            catch (KeyNotFoundException)
            { }
            catch (System.InvalidCastException)
            {
                // A resource that is not OnPlatform<T> is used as it stands.
                value = OrbiterApp.App.Current.Resources[key];
            }
            try
            {
                // A failed conversion gives default(T) rather than defaultValue.
                return (T)System.Convert.ChangeType(value, typeof(T));
            }
            catch (System.InvalidCastException)
            {
                return default(T);
            }
        }

        /// <summary>
        /// The key is the calling property's name, so this must be called from the property getter
        /// it serves.
        /// </summary>
        private static T GetLocalSetting<T>(T defaultValue = default, [CallerMemberName] string key = null)
        {
            object value;
            try
            {
                value = OrbiterApp.App.Current.Properties[key];
            }
            catch (KeyNotFoundException)
            {
                return defaultValue;
            }

            T newValue;
            try
            {
                newValue = (T)System.Convert.ChangeType(value, typeof(T));
            }
            catch (System.FormatException)
            {
                // A stored value that cannot be parsed as T falls back to the default.
                newValue = defaultValue;
            }

            return newValue;
        }

        private static void SetLocalSetting(object newValue, [CallerMemberName] string key = null)
        {
            // With no caller name there is no key, and nothing is written.
            if (key == null) return;
            OrbiterApp.App.Current.Properties[key] = newValue;
        }
    }
}
