/*
 * Extends FilesGetRequestModel with an int region and the strings backup_user_num and
 * generation_num, and keeps its path, file list and origin fields.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FilesBackupRequestModel : FilesGetRequestModel
    {
        [JsonProperty("region")]
        public int region { get; set; }
        [JsonProperty("backup_user_num")]
        public string backup_user_num { get; set; }
        [JsonProperty("generation_num")]
        public string generation_num { get; set; }
    }
}
