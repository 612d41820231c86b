using Newtonsoft.Json;
using TordaZa.Model.WebResult;
using System.Collections.Generic;

namespace TordaZa.Model.Parameters
{
    /// <summary>
    /// The link settings are nested under "parameters". They mix public fields and properties, and
    /// both are written because each carries a JsonProperty name. Unset int flags and limit_count
    /// are sent as 0, and unset strings as null. file_list describes each target. Its size is the
    /// real byte size for type "file" and -1 for type "folder". Its scope currently takes only
    /// "all". dw_mail_subject and dw_mail_content set the mail sent to the link recipient. The
    /// sign-in fields come from CommonParameters at construction.
    /// </summary>
    [JsonObject]
    public class DownloadLinkNewRequestModel
    {
        /// <summary>
        /// ダウンロードリンク
        /// </summary>
        [JsonProperty("parameters")]
        public DownloadLinkNewParameters parameters { get; set; }
    }

    /// <summary>
    /// ダウンロードリンク
    /// </summary>
    [JsonObject]
    public class DownloadLinkNewParameters : CommonParameters
    {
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
        /// ダウンロードリンク先のメール件名 
        /// </summary>
        [JsonProperty("dw_mail_subject")]
        public string dw_mail_subject;

        /// <summary>
        /// ダウンロードリンク先のメール本文 
        /// </summary>
        [JsonProperty("dw_mail_content")]
        public string dw_mail_content;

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

        /// <summary>
        /// 対象ファイルの拡張子
        /// </summary>
        [JsonProperty("extension")]
        public string extension { get; set; }

        /// <summary>
        /// ファイルリスト
        /// </summary>
        [JsonProperty("file_list")]
        public List<DownloadLinkFileList> file_list { get; set; }
    }

    /// <summary>
    /// ファイルリスト
    /// </summary>
    [JsonObject]
    public class DownloadLinkFileList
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
        /// 対象ファイルの種類 folder - フォルダ file - ファイル
        /// </summary>
        [JsonProperty("type")]
        public string type { get; set; }

        /// <summary>
        /// 対象ファイルサイズ
        /// type: file の場合は実際のファイルサイズ、type: folder の場合は -1
        /// </summary>
        [JsonProperty("size")]
        public double size { get; set; }
        /// <summary>
        /// 対象ファイルのスコープ  all: 全部(ゴミ箱は除く) 現状はこの値のみ
        /// </summary>
        [JsonProperty("scope")]
        public string scope { get; set; }

        /// <summary>
        /// 対象ファイルの拡張子
        /// </summary>
        [JsonProperty("extension")]
        public string extension { get; set; }
    }
}
