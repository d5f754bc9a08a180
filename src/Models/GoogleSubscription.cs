/*
 * Subscription purchase record. The lowercase property names are used as JSON keys as written, and
 * packageName has a fixed default.
 */
using Newtonsoft.Json;

namespace OrbiterApp.Models
{
    [JsonObject]
    public class GoogleSubscription
    {
        public string packageName { get; set; } = "com.examplelabs.app";
        public string purchaseToken { get; set; }
        public string productId { get; set; }
        public string orderId { get; set; }

        /// <summary>
        /// Omitted from the JSON when false.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool internalPaymentPending { get; set; }
    }
}
