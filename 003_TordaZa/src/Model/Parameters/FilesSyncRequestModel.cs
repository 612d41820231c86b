/*
 * Sync request on CommonParameters that carries one FileSyncList per object. Each entry holds its
 * object_num, an original string, an update_time string and a db_id.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FilesSyncRequestModel : CommonParameters
    {
        [JsonProperty("file_sync_list")]
        public List<FileSyncList> file_sync_list { get; set; }
    }

    [JsonObject]
    public class FileSyncList
    {
        [JsonProperty("object_num")]
        public string object_num { get; set; }

        [JsonProperty("original")]
        public string original { get; set; }
        /// <summary>
        /// Kept as a string, so its format is whatever the caller writes and nothing here parses
        /// it.
        /// </summary>
        [JsonProperty("update_time")]
        public string update_time { get; set; }
        // 「旧仕様」で_gw_syncの際にもdb_idは利用されていないので
        // 「新仕様のgw共有対応」と「_upload/api/filelistの内容を呼ぶ際はパス番号でフォルダを特定しているので使っていない」はず
        [JsonProperty("db_id")]
        public string db_id { get; set; }
    }
}
