/*
 * Gives the version as an int version_num, the object as object_num, and an operation_origin
 * string, on top of CommonParameters.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    public class FileVersionRevertParameters : CommonParameters
    {
        [JsonProperty("version_num")]
        public int version_num { get; set; }
        [JsonProperty("object_num")]
        public string object_num { get; set; }

        [JsonProperty("operation_origin")]
        public string operation_origin { get; set; }
    }
}
