using Newtonsoft.Json;

namespace OrbiterApp.Models
{
    /// <summary>
    /// Server notice shown only to app versions within VersionMin..VersionMax.
    /// </summary>
    [JsonObject]
    public class Notice
    {
        [JsonProperty("id")]
        public long Id { get; set; }
        [JsonProperty("target")]
        public string Target { get; set; }
        [JsonProperty("url")]
        public string Url { get; set; }
        [JsonProperty("text")]
        public string Text { get; set; }
        [JsonProperty("button")]
        public string Button { get; set; }
        [JsonProperty("downtime")]
        public bool Downtime { get; set; }
        /// <summary>
        /// Kept as strings; defaults "1.0.0" and "999.0.0" apply when the JSON leaves out the
        /// field, covering all versions.
        /// </summary>
        [JsonProperty("versionMin")]
        public string VersionMin { get; set; } = "1.0.0";
        [JsonProperty("versionMax")]
        public string VersionMax { get; set; } = "999.0.0";
    }
}
