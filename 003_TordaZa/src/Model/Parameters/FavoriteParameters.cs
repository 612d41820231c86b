/*
 * Favorite parameters on CommonParameters: a path given as a number array plus a name, and a list
 * of FavoriteFileList entries that each carry a scope.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FavoriteParameters : CommonParameters
    {
        [JsonProperty("path_num")]
        public string[] path_num { get; set; }

        [JsonProperty("path_name")]
        public string path_name { get; set; }

        [JsonProperty("file_list")]
        public List<FavoriteFileList> file_list { get; set; }
    }
}
