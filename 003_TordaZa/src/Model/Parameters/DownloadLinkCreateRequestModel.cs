using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    /// <summary>
    /// The link settings are nested under "parameters". Most settings are public fields rather than
    /// properties, and Newtonsoft still writes them because each has a JsonProperty name. The flags
    /// use 1 for checked and 0 for unchecked. Because limit_count and the flags are ints, an unset
    /// value is sent as 0 rather than null or a space. The maximum of 99 is not checked in this
    /// class. Sign-in fields come from the CommonParameters constructor.
    /// </summary>
    [JsonObject]
    public class DownloadLinkCreateRequestModel
    {
        /// <summary>
        /// ダウンロードリンク
        /// </summary>
        [JsonProperty("parameters")]
        public DownloadLinkCreateParameters parameters { get; set; }
    }

    /// <summary>
    /// ダウンロードリンク
    /// </summary>
    public class DownloadLinkCreateParameters : CommonParameters
    {
        /// <summary>
        /// ドメイン
        /// </summary>
        [JsonProperty("domain")]
        public string domain;

        /// <summary>
        /// メール送信のチェック  1：メール送信のチェックが入る 0：メール送信のチェックが入らない
        /// </summary>
        [JsonProperty("sendmail_flag")]
        public int sendmail_flag;

        /// <summary>
        /// メール送信の送信先 パラメータの値がnullまたはスペース、sendmail_flag：0の場合空白で出ます
        /// </summary>
        [JsonProperty("mailto")]
        public string mailto;

        /// <summary>
        /// push送信のチェック  1：push通知のチェックが入る 0：push通知のチェックが入らない
        /// </summary>
        [JsonProperty("send_push_flag")]
        public int send_push_flag;

        /// <summary>
        /// タイトル またはnullまたはスペース、 send_push_flag：0の場合空白で出ます
        /// </summary>
        [JsonProperty("title")]
        public string title;

        /// <summary>
        /// メッセージ
        /// </summary>
        [JsonProperty("message")]
        public string message;

        /// <summary>
        /// 注意事項
        /// </summary>
        [JsonProperty("notice")]
        public string notice;

        /// <summary>
        /// リンク共有終了通知の送信先 パラメータの値がnullまたはスペース
        /// </summary>
        [JsonProperty("notify_mailto")]
        public string notify_mailto;

        /// <summary>
        /// リンク共有終了通知push送信のチェック 1：push通知のチェックが入る 0：push通知のチェックが入らない
        /// </summary>
        [JsonProperty("notify_push_flag")]
        public int notify_push_flag;

        /// <summary>
        /// ダウンロードリンク有効期限 日付 パラメータの値がnullまたはスペース
        /// </summary>
        [JsonProperty("limit_date")]
        public string limit_date;

        /// <summary>
        /// ダウンロードリンク回数制限 回数(Max 99) パラメータの値がnullまたはスペース
        /// </summary>
        [JsonProperty("limit_count")]
        public int limit_count;

        /// <summary>
        /// ランダムで生成されるリンクパスワード パラメータの値がnullまたはスペース
        /// </summary>
        [JsonProperty("link_password")]
        public string link_password;

        /// <summary>
        /// 操作側の最初のパス SP1/Sambaroom/secure_room/$home/secure_room/
        /// </summary>
        [JsonProperty("operation_origin")]
        public string operation_origin;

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
        /// 対象フォルダのフォルダ番号もしくは対象ファイルのファイル番号
        /// </summary>
        [JsonProperty("object_num")]
        public string object_num { get; set; }

        /// <summary>
        /// 対象フォルダのフォルダ名もしくは対象ファイルのファイル名
        /// </summary>
        [JsonProperty("object_name")]
        public string object_name { get; set; }
    }
}
