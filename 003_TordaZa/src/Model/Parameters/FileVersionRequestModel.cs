/*
 * Version query fields for one object: its number, its path number array and an operation_origin
 * string, added to CommonParameters.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FileVersionRequestModel : CommonParameters
    {
        [JsonProperty("object_num")]
        public string object_num { get; set; }

        [JsonProperty("operation_origin")]
        public string operation_origin { get; set; }

        [JsonProperty("path_num")]
        public string[] path_num { get; set; }
    }
}
