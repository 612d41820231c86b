using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    /// <summary>
    /// バックアップファイルフォルダ一覧検索 リクエストモデル
    /// </summary>
    [JsonObject]
    public class BackupFileListSearchRequestModel : CommonParameters
    {
        /// <summary>
        /// 検索ファイル名キーワード(部分一致・or 甘アイマイ検索)
        /// </summary>
        [JsonProperty("keyword")]
        public string keyword { get; set; }

        /// <summary>
        /// 検索ファイル拡張子キーワード (部分一致ではなく完全に一致)
        /// </summary>
        [JsonProperty("extension")]
        public string extension { get; set; }

        /// <summary>
        /// 検索対象範囲
        /// current - 現パスのみ
        /// folder - 現パスおよびサブフォルダ
        /// all - 全部(ゴミ箱は除く)
        /// ※OfficeOptionEnumにスコープの記述あり
        /// </summary>
        [JsonProperty("scope")]
        public string scope { get; set; }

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
        /// 対象フォルダまでのフォルダ番号(配列)(フォルダのみ)
        /// </summary>
        [JsonProperty("path_num")]
        public string[] path_num { get; set; }

        /// <summary>
        /// 対象フォルダまでのフォルダ名(配列)(フォルダのみ)
        /// </summary>
        [JsonProperty("path_name")]
        public string path_name { get; set; }

        /// <summary>
        /// バックアップブランチ名
        /// </summary>
        [JsonProperty("branch")]
        public string branch { get; set; }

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
        /// バックアップユーザー番号
        /// </summary>
        [JsonProperty("backup_user_num")]
        public string backup_user_num { get; set; }
    }
}
