using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    /// <summary>
    /// バックアップファイルフォルダ一覧取得 リクエストクラス
    /// </summary>
    [JsonObject]
    public class BackupFileListRequestModel : CommonParameters
    {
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
        /// 対象パスにある現在のフォルダ番号(フォルダのみ)
        /// </summary>
        [JsonProperty("object_num")]
        public string object_num { get; set; }

        /// <summary>
        /// 対象パスにある現在のフォルダ名(フォルダのみ)
        /// </summary>
        [JsonProperty("object_name")]
        public string object_name { get; set; }

        /// <summary>
        /// バックアップブランチ名
        /// </summary>
        [JsonProperty("branch")]
        public string branch { get; set; }

        /// <summary>
        /// ファイルのサムネイルを取得するか否か
        /// </summary>
        [JsonProperty("need_thumbnail")]
        public bool need_thumbnail { get; set; }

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

        /// <summary>
        /// バックアップ地域
        /// </summary>
        [JsonProperty("backup_region")]
        public string backup_region { get; set; }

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
