/*
 * Query body for listing download links that adds domain, key_word, the ints rows and page, and
 * the strings sidx and sord to CommonParentParameters.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class DownloadLinkListRequestModel : CommonParentParameters
    {
        // foldersのcurlサンプルにより付与されたdomain要素が不明
        // いくつかのAPIでサンプルに付与されるため仕様に入れておく
        [JsonProperty("domain")]
        public string domain { get; set; }

        [JsonProperty("key_word")]
        public string key_word { get; set; }

        /// <summary>
        /// rows and page are ints with no initializer, so both are 0 unless a caller sets them.
        /// </summary>
        [JsonProperty("rows")]
        public int rows { get; set; }

        [JsonProperty("page")]
        public int page { get; set; }

        [JsonProperty("sidx")]
        public string sidx { get; set; }

        [JsonProperty("sord")]
        public string sord { get; set; }
    }
}
