/*
 * Parameters for renaming: a type, the parent path as a number array and a name, and the target
 * object's number and current name. new_name holds the replacement and operation_origin the origin
 * string.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FilesFoldersNameParameters : CommonParameters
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

        [JsonProperty("new_name")]
        public string new_name { get; set; }

        [JsonProperty("operation_origin")]
        public string operation_origin { get; set; }
    }
}
