using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    /// <summary>
    /// バックアップファイルダウンロード リクエストモデル
    /// </summary>
    [JsonObject]
    public class BakupFilesRequestModel
    {
        /// <summary>
        /// The service expects the fields nested under "parameters", so the sign-in fields from
        /// CommonParameters go inside that object rather than at the top level. Creating
        /// BakupFilesParameters runs the CommonParameters constructor, which copies values from
        /// LocalSetting. size here is a double, while DownloadCallbackParameters sends long byte
        /// counts.
        /// </summary>
        [JsonProperty("parameters")]
        public BakupFilesParameters parameters { get; set; }
    }

    /// <summary>
    /// バックアップファイルダウンロード リクエストモデル
    /// </summary>
    [JsonObject]
    public class BakupFilesParameters : CommonParameters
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
        /// 対象ファイルのファイル番号(ファイルのみ)
        /// </summary>
        [JsonProperty("object_num")]
        public string object_num { get; set; }

        /// <summary>
        /// 対象ファイル名(ファイルのみ)
        /// </summary>
        [JsonProperty("object_name")]
        public string object_name { get; set; }

        /// <summary>
        /// 対象ファイルのサイズ(ファイルのみ)
        /// </summary>
        [JsonProperty("size")]
        public double size { get; set; }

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
    }
}
