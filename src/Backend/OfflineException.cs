using System;

namespace OrbiterApp.Backend
{
    /// <summary>
    /// No connection to the server could be made.
    /// </summary>
    public class OfflineException : Exception
    {
        public OfflineException(Exception innerException)
            : base("Please check your internet connection and try again.", innerException)
        {
        }
    }
}
