using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    /// <summary>
    /// バックアップ世代一覧リスト取得 リクエストクラス
    /// </summary>
    [JsonObject]
    public class BackupGenerationListRequestModel : CommonParameters
    {
        /// <summary>
        /// バックアップ地域
        /// </summary>
        [JsonProperty("backup_region")]
        public string backup_region { get; set; }

        /// <summary>
        /// バックアップ世代番号
        /// </summary>
        [JsonProperty("generation_num")]
        public string generation_num { get; set; }

        /// <summary>
        /// バックアップブランチ名
        /// </summary>
        [JsonProperty("branch")]
        public string branch { get; set; }

        /// <summary>
        /// 一覧ページの行数
        /// </summary>
        [JsonProperty("rows")]
        public int rows { get; set; }

        /// <summary>
        /// 一覧ページのページ数
        /// </summary>
        [JsonProperty("page")]
        public int page { get; set; }

        /// <summary>
        /// ソート可能のカラム ※GreenGrid 使用時のみ
        /// </summary>
        [JsonProperty("sidx")]
        public string sidx { get; set; }

        /// <summary>
        /// ソート順：asc 昇順または desc 降順 ※GreenGrid 使用時のみ
        /// </summary>
        [JsonProperty("sord")]
        public string sord { get; set; }
    }
}
