/*
 * Maps a sync reply: file_list has one entry per object, with original, change, need_download and
 * db_id all kept as strings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TordaZa.Model.WebResult
{
    [JsonObject]
    public class FilesSyncResultModel : ResultAccessStatus
    {
        [JsonProperty("file_list")]
        public List<FilesSyncListContent> file_list { get; set; }
    }

    [JsonObject]
    public class FilesSyncListContent
    {
        [JsonProperty("object_num")]
        public string object_num { get; set; }
        [JsonProperty("original")]
        public string original { get; set; }
        [JsonProperty("change")]
        public string change { get; set; }
        /// <summary>
        /// need_download is a string, not a bool, so it must be compared as text.
        /// </summary>
        [JsonProperty("need_download")]
        public string need_download { get; set; }
        [JsonProperty("db_id")]
        public string db_id { get; set; }
    }

}
