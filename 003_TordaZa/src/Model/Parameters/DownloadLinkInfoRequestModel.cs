/*
 * Request body naming one download link by download_link_num, plus a domain string, on top of the
 * inherited CommonParentParameters.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    // foldersのcurlサンプルにより付与されたdomain要素が不明
    [JsonObject]
    public class DownloadLinkInfoRequestModel : CommonParentParameters
    {
        // downloadlinklistのcurlサンプルにより付与されたdomain要素 に必要
        [JsonProperty("domain")]
        public string domain { get; set; }

        [JsonProperty("download_link_num")]
        public string download_link_num { get; set; }
    }
}
