/*
 * Source and destination parameters: path_num and path_name give the source path, to_path_num and
 * to_path_name the destination, and file_list the CommonFileInfo items involved.
 */
using Newtonsoft.Json;
using TordaZa.Model.Common;
using System.Collections.Generic;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FilesFoldersPathParameters : CommonParameters
    {
        [JsonProperty("path_num")]
        public string[] path_num { get; set; }

        [JsonProperty("path_name")]
        public string path_name { get; set; }

        [JsonProperty("to_path_num")]
        public string[] to_path_num { get; set; }

        [JsonProperty("to_path_name")]
        public string to_path_name { get; set; }

        [JsonProperty("file_list")]
        public List<CommonFileInfo> file_list { get; set; }
    }
}
