/*
 * Reads a terms response: update_date and a nested terms object with English and Japanese text,
 * alongside the access_status inherited from ResultAccessStatus.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.WebResult
{
    [JsonObject]
    public class TermsResultModel : ResultAccessStatus
    {
        /// <summary>
        /// 更新日付
        /// </summary>
        [JsonProperty("update_date")]
        public string update_date { get; set; }

        /// <summary>
        /// 利用規約
        /// </summary>
        [JsonProperty("terms")]
        public Terms terms { get; set; }
    }

    /// <summary>
    /// The Japanese text maps from the JSON key "jspan", so that attribute string decides which key
    /// fills it.
    /// </summary>
    public class Terms
    {
        /// <summary>
        /// 英語版
        /// </summary>
        [JsonProperty("english")]
        public string english { get; set; }

        /// <summary>
        /// 日本語版
        /// </summary>
        [JsonProperty("jspan")]
        public string jspan { get; set; }
    }
}
