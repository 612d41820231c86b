using Newtonsoft.Json;
using TordaZa.Model.Base;
using System.Collections.Generic;

namespace TordaZa.Model.WebResult
{
    /// <summary>
    /// The JSON key is the lower-case "userlist" while the property is userList. The attribute is
    /// what binds them. The access status comes from ResultAccessStatus.
    /// </summary>
    [JsonObject]
    public class ShareUserListResultModel : ResultAccessStatus
    {
        /// <summary>
        /// ユーザーリスト
        /// </summary>
        [JsonProperty("userlist")]
        public UserList userList { get; set; }

        /// <summary>
        /// ファイルのフルパス
        /// </summary>
        [JsonProperty("file_path")]
        public string file_path { get; set; }

        /// <summary>
        /// push送信のチェック
        ///1：push通知のチェックが入る
        /// 
        /// 0：push通知のチェックが入らない
        /// </summary>
        [JsonProperty("share_push_flag")]
        public int share_push_flag { get; set; }
    }

    /// <summary>
    /// ユーザーリスト
    /// </summary>
    public class UserList
    {
        /// <summary>
        /// リストデータ件数
        /// </summary>
        [JsonProperty("count")]
        public int count { get; set; }

        /// <summary>
        /// コンテンツMODEL
        /// </summary>
        [JsonProperty("content")]
        public List<ContentList> content { get; set; }
    }

    /// <summary>
    /// None of these setters raise change notifications. share_flag here is a bool, while
    /// ShareListContent declares a share_flag of type int under the same JSON name.
    /// </summary>
    public class ContentList : INotifyBaseModel
    {
        /// <summary>
        /// ユーザー番号
        /// </summary>
        [JsonProperty("user_num")]
        public int user_num { get; set; }

        /// <summary>
        /// グループウェアのユーザーID
        /// </summary>
        [JsonProperty("user_id")]
        public string user_id { get; set; }

        /// <summary>
        /// ユーザー名
        /// </summary>
        [JsonProperty("user_name")]
        public string user_name { get; set; }

        /// <summary>
        /// メールアドレス
        /// </summary>
        [JsonProperty("mail_address")]
        public string mail_address { get; set; }

        /// <summary>
        /// 共有の実行権限
        /// ティック状態はtrue未ティック状態はfalse
        /// </summary>
        [JsonProperty("share_flag")]
        public bool share_flag { get; set; }
    }
}
