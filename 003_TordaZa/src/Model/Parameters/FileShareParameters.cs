/*
 * Share parameters that give an object by its path and by its own number and name, and name the
 * recipient through share_to_user_num. They also carry type and operation_origin strings and an
 * int push flag.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    public class FileShareParameters : CommonParameters
    {
        [JsonProperty("type")]
        public string type { get; set; }

        [JsonProperty("path_num")]
        public string[] path_num { get; set; }

        [JsonProperty("path_name")]
        public string path_name { get; set; }

        [JsonProperty("object_num")]
        public string object_num { get; set; }

        [JsonProperty("object_name")]
        public string object_name { get; set; }

        [JsonProperty("share_to_user_num")]
        public string share_to_user_num { get; set; }

        [JsonProperty("operation_origin")]
        public string operation_origin { get; set; }

        /// <summary>
        /// An int with no initializer, so it is 0 unless a caller sets it.
        /// </summary>
        [JsonProperty("share_push_flag")]
        public int share_push_flag { get; set; }
    }
}
