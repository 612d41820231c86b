/*
 * Maps a paged list of download links. dwlinklist carries the records, total and page counters and
 * one content row per link. DownloadLinkList and DownloadLinkListContent lack JsonObject, but
 * Newtonsoft still maps their public properties, so their JsonProperty bindings work as in the
 * attributed types.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TordaZa.Model.WebResult
{
    [JsonObject]
    public class DownloadLinkListResultModel : ResultAccessStatus
    {
        [JsonProperty("dwlinklist")]
        public DownloadLinkList dwlinklist { get; set; }
    }
    
    public class DownloadLinkList
    {
        [JsonProperty("records")]
        public int records { get; set; }

        [JsonProperty("total")]
        public int total { get; set; }

        [JsonProperty("page")]
        public int page { get; set; }

        [JsonProperty("content")]
        public List<DownloadLinkListContent> content { get; set; }
    }

    public class DownloadLinkListContent
    {
        [JsonProperty("user_name")]
        public string user_name { get; set; }

        [JsonProperty("title")]
        public string title { get; set; }

        [JsonProperty("file_name")]
        public string file_name { get; set; }

        /// <summary>
        /// download_link_num is a string, not a number, so it sorts and compares as text.
        /// </summary>
        [JsonProperty("download_link_num")]
        public string download_link_num { get; set; }

        [JsonProperty("url")]
        public string url { get; set; }

        [JsonProperty("limit_date")]
        public string limit_date { get; set; }

        [JsonProperty("created_date")]
        public string created_date { get; set; }

        /// <summary>
        /// handle_flag and dw_file_expire_flag read 0 when their keys are missing.
        /// </summary>
        [JsonProperty("handle_flag")]
        public int handle_flag { get; set; }

        [JsonProperty("dw_file_expire_flag")]
        public int dw_file_expire_flag { get; set; }
    }
}
