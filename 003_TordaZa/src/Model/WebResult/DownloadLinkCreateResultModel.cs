using Newtonsoft.Json;

namespace TordaZa.Model.WebResult
{
    /// <summary>
    /// Result content for download link create web api
    /// </summary>
    [JsonObject]
    public class DownloadLinkCreateResultModel : ResultAccessStatus
    {
        /// <summary>
        /// Null when the reply has no "content" key, so check it before reading id or url.
        /// </summary>
        [JsonProperty("content")]
        public DownloadLinkResultContent content { get; set; }

    }

    public class DownloadLinkResultContent
    {
        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("url")]
        public string url { get; set; }
    }
}
