/*
 * Holds the JSON reply of an app version check: Newtonsoft.Json fills each property from the JSON
 * key of the same name, on top of the fields inherited from ResultAccessStatus.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.WebResult
{
    /// <summary>
    /// Result object for APP version check web api
    /// </summary>
    [JsonObject]
    public class AppVersionCheckResultModel : ResultAccessStatus
    {
        [JsonProperty("status")]
        public bool status { get; set; }

        [JsonProperty("download_url")]
        public string download_url { get; set; }

        /// <summary>
        /// Kept as a raw string; no parsing or check of allowed values happens here.
        /// </summary>
        [JsonProperty("upgrade_type")]
        public string upgrade_type { get; set; }

        [JsonProperty("latest_version")]
        public string latest_version { get; set; }
    }
}
