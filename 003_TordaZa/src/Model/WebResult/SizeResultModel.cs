using Newtonsoft.Json;

namespace TordaZa.Model.WebResult
{
    /// <summary>
    /// All five sizes are doubles, so whole and fractional JSON numbers both bind. Integers above
    /// 2^53 lose exactness. A missing key leaves 0.
    /// </summary>
    [JsonObject]
    public class SizeResultModel : ResultAccessStatus
    {
        /// <summary>
        /// ユーザーID の使用サイズ
        /// </summary>
        [JsonProperty("user_used_size")]
        public double user_used_size { get; set; }

        /// <summary>
        /// ユーザーID の割り当てサイズ
        /// </summary>
        [JsonProperty("user_size")]
        public double user_size { get; set; }

        /// <summary>
        /// ユーザーID の１日ダウンロード可能サイズ
        /// </summary>
        [JsonProperty("user_download_size")]
        public double user_download_size { get; set; }

        /// <summary>
        /// グループ会社ID の１日ダウンロード可能サイズの上限
        /// </summary>
        [JsonProperty("company_download_limit")]
        public double company_download_limit { get; set; }

        /// <summary>
        /// グループ会社ID の１日ダウンロード可能サイズ
        /// </summary>
        [JsonProperty("company_download_size")]
        public double company_download_size { get; set; }
    }
}
