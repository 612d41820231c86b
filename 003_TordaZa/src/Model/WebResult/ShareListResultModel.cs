/*
 * Maps a shared-file list: filelist carries the records, total and page counters, a list of
 * ShareListContent rows and a userdata object.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TordaZa.Model.WebResult
{
    [JsonObject]
    public class ShareListResultModel : ResultAccessStatus
    {
        [JsonProperty("filelist")]
        public ShareList filelist { get; set; }

    }

    public class ShareList
    {
        [JsonProperty("records")]
        public int records { get; set; }

        [JsonProperty("total")]
        public int total { get; set; }

        [JsonProperty("page")]
        public int page { get; set; }

        [JsonProperty("content")]
        public List<ShareListContent> content { get; set; }

        /// <summary>
        /// userdata stays null when the reply has no such key.
        /// </summary>
        [JsonProperty("userdata")]
        public UserData userdata { get; set; }
    }
}
