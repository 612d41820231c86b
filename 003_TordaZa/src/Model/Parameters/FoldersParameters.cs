/*
 * Folder parameters on CommonParameters: the parent path as a number array and a name, a folder
 * name, and a bool upload_create_flag that is false unless set.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FoldersParameters : CommonParameters
    {
        [JsonProperty("path_num")]
        public string[] path_num { get; set; }

        [JsonProperty("path_name")]
        public string path_name { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("upload_create_flag")]
        public bool upload_create_flag { get; set; }
    }
}
