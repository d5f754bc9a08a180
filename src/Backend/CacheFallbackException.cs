using System;

namespace OrbiterApp.Backend
{
    /// <summary>
    /// When returned from an api method that is decorated by the <see cref="CacheAttribute"/>, 
    /// it indicates that there was an error while trying to complete the request (like running offline)
    /// and that the api returns cached data instead.
    /// </summary>
    public class CacheFallbackException : Exception
    {
        /// <summary>
        /// Holds the cached result to use in place of the failed request.
        /// </summary>
        public object CachePayload { get; set; }

        const string message = "Warning: an error is preventing the network request to complete. Using cached data instead.";

        /// <summary>
        /// Keeps the original network failure as the inner exception.
        /// </summary>
        public CacheFallbackException(Exception innerException, object cachePayload) : base(message, innerException)
        {
            CachePayload = cachePayload;
        }

        public CacheFallbackException(object cachePayload) : base(message)
        {
            CachePayload = cachePayload;
        }
    }
}
