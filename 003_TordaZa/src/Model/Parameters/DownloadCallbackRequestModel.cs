using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    /// <summary>
    /// ダウンロード通知 リクエスト
    /// </summary>
    [JsonObject]
    public class DownloadCallbackRequestModel
    {
        /// <summary>
        /// Sizes are long byte counts. With callback_code "callback", file_download_size is the
        /// size downloaded. With "cancel", it is the size reached so far. For example, a 1000-byte
        /// file canceled at 400 sends file_size 1000 and file_download_size 400.
        /// </summary>
        [JsonProperty("parameters")]
        public DownloadCallbackParameters parameters { get; set; }
    }

    /// <summary>
    /// ダウンロード通知 リクエスト
    /// </summary>
    [JsonObject]
    public class DownloadCallbackParameters : CommonParameters
    {
        /// <summary>
        /// 対象フォルダのフォルダ番号もしくは対象ファイルのファイル番号
        /// </summary>
        [JsonProperty("object_num")]
        public string object_num { get; set; }

        /// <summary>
        /// 対象フォルダのフォルダ名もしくは対象ファイルのファイル名
        /// </summary>
        [JsonProperty("object_name")]
        public string object_name { get; set; }

        /// <summary>
        /// ダウンロード完了時 callback_code に callback を、iOS 端末側でキャンセル時 callback_code に cancel
        /// </summary>
        [JsonProperty("callback_code")]
        public string callback_code { get; set; }

        /// <summary>
        /// object_num が示す対象フォルダのサイズもしくは対象ファイルのサイズ(Bytes 単位)
        /// </summary>
        [JsonProperty("file_size")]
        public long file_size { get; set; }

        /// <summary>
        /// callback_code が callback の時のダウンロードしたサイズ、cancel はダウンロード済みのサイズ(Bytes 単位)
        /// </summary>
        [JsonProperty("file_download_size")]
        public long file_download_size { get; set; }
    }
}
