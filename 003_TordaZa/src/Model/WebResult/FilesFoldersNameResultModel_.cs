/*
 * Maps a name lookup: fileinfo holds a name, an extension and an update time, all strings bound to
 * their JSON keys.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.WebResult
{
    [JsonObject]
    public class FilesFoldersNameResultModel : ResultAccessStatus
    {
        [JsonProperty("fileinfo")]
        public FileNameInfo fileinfo { get; set; }
    }

    [JsonObject]
    public class FileNameInfo
    {
        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("extension")]
        public string extension { get; set; }

        [JsonProperty("update_time")]
        public string update_time { get; set; }

    }


}
