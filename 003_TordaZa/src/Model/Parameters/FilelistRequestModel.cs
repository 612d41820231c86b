/*
 * Listing request on CommonParameters that combines a path and an object, each given as number and
 * name, and a branch string. It also holds a second path pair in show_path_num and show_path_name,
 * and the paging and sort fields rows, page, sidx and sord.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FilelistRequestModel : CommonParameters
    {
        [JsonProperty("path_num")]
        public string[] path_num { get; set; }

        [JsonProperty("path_name")]
        public string path_name { get; set; }

        [JsonProperty("object_num")]
        public string object_num { get; set; }

        [JsonProperty("object_name")]
        public string object_name { get; set; }

        [JsonProperty("branch")]
        public string branch { get; set; }

        /// <summary>
        /// Initialised to false, so the flag stays off unless a caller sets it.
        /// </summary>
        [JsonProperty("need_thumbnail")]
        public bool need_thumbnail { get; set; } = false;

        [JsonProperty("show_path_num")]
        public string[] show_path_num { get; set; }

        [JsonProperty("show_path_name")]
        public string show_path_name { get; set; }

        /// <summary>
        /// rows and page are ints with no initializer, so both are 0 unless set.
        /// </summary>
        [JsonProperty("rows")]
        public int rows { get; set; }

        [JsonProperty("page")]
        public int page { get; set; }

        [JsonProperty("sidx")]
        public string sidx { get; set; }

        [JsonProperty("sord")]
        public string sord { get; set; }
    }
}
