using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    /// <summary>
    /// ダウンロードリンク削除のリクエスト
    /// </summary>
    [JsonObject]
    public class DownloadLinkDeleteRequestModel : CommonParentParameters
    {
        /// <summary>
        /// ダウンロードリンク削除対象のダウンロードリンクの番号 ※ダウンロードリンク情報一覧の取得で取得したdownload_link_numが値に入ります
        /// </summary>
        [JsonProperty("download_link_num")]
        public string download_link_num { get; set; }
    }
}
