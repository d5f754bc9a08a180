using System;
namespace OrbiterApp.Backend
{
    /// <summary>
    /// This attribute is meant to be used with methods of <see cref="IOrbiterApi"/> only.
    /// It controls the caching behaviour of the decorated method.
    /// </summary>
    public class CacheAttribute : System.Attribute
    {
        /// <summary>
        /// How many seconds cached data lasts.
        /// </summary>
        public int Seconds
        {
            get; private set;
        }

        public bool OfflineMode
        {
            get; private set;
        }

        /// <summary>
        /// Offline mode is on unless turned off.
        /// </summary>
        public CacheAttribute(int seconds, bool offlineMode = true)
        {
            Seconds = seconds;
            OfflineMode = offlineMode;
        }
    }
}
