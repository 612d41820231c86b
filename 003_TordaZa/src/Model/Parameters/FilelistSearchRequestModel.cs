/*
 * Search fields on CommonParameters: keyword and extension strings and an int row.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FilelistSearchRequestModel : CommonParameters
    {
        [JsonProperty("keyword")]
        public string keyword { get; set; }

        [JsonProperty("extension")]
        public string extension { get; set; }

        /// <summary>
        /// Typed as object, so Newtonsoft.Json writes whatever value is assigned, or null if none
        /// is.
        /// </summary>
        [JsonProperty("cursor")]
        public object cursor { get; set; }

        [JsonProperty("row")]
        public int row { get; set; }
    }
}
