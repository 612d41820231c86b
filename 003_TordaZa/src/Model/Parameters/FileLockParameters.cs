/*
 * Names one object by its parent path, given as a number array and a name, and by its own number
 * and name. The operation_type and operation_origin strings are added to CommonParameters.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FileLockParameters : CommonParameters
    {
        [JsonProperty("path_num")]
        public string[] path_num { get; set; }

        [JsonProperty("path_name")]
        public string path_name { get; set; }

        [JsonProperty("object_num")]
        public string object_num { get; set; }

        [JsonProperty("object_name")]
        public string object_name { get; set; }

        [JsonProperty("operation_type")]
        public string operation_type { get; set; }

        [JsonProperty("operation_origin")]
        public string operation_origin { get; set; }
    }
}
