/*
 * Maps one file's attributes. The reply is the base status plus file_attribute, whose properties
 * each bind to a JSON key and keep dates and paths as raw strings.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.WebResult
{
    [JsonObject]
    public class FileInfoResultModel : ResultAccessStatus
    {
        [JsonProperty("file_attribute")]
        public FileAttribute file_attribute { get; set; }
    }

    public class FileAttribute
    {
        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("extension")]
        public string extension { get; set; }

        /// <summary>
        /// size is a double, so fractional values and counts beyond the int range fit.
        /// </summary>
        [JsonProperty("size")]
        public double size { get; set; }

        [JsonProperty("full_path")]
        public string full_path { get; set; }

        [JsonProperty("tag")]
        public string tag { get; set; }

        [JsonProperty("delete_flag")]
        public int delete_flag { get; set; }

        [JsonProperty("delete_date")]
        public string delete_date { get; set; }

        [JsonProperty("created_date")]
        public string created_date { get; set; }

        [JsonProperty("updated_date")]
        public string updated_date { get; set; }

        [JsonProperty("access")]
        public int access { get; set; }

        /// <summary>
        /// path_num is an array while path_name is a single string; this type does not tie the two
        /// together.
        /// </summary>
        [JsonProperty("path_num")]
        public string[] path_num { get; set; }

        [JsonProperty("path_name")]
        public string path_name { get; set; }

        [JsonProperty("expire_date")]
        public string expire_date { get; set; }
    }
}
