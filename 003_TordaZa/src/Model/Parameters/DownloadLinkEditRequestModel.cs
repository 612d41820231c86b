using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    /// <summary>
    /// ダウンロードリンク
    /// </summary>
    [JsonObject]
    public class DownloadLinkEditRequestModel
    {
        /// <summary>
        /// ダウンロードリンク
        /// </summary>
        [JsonProperty("parameters")]
        public DownloadLinkEditParameters parameters { get; set; }
    }
}
