/*
 * Reads unread counts for link shares and for push notifications, together with the inherited
 * access_status.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.WebResult
{
    [JsonObject]
    public class UnReadCountResultModel : ResultAccessStatus
    {
        /// <summary>
        /// リンク共有の未読数
        /// </summary>
        [JsonProperty("share")]
        public int share { get; set; }

        /// <summary>
        /// プッシュ通信の未読数
        /// </summary>
        [JsonProperty("push")]
        public int push { get; set; }
    }

    /// <summary>
    /// UserData is a separate type with one unread_count; the response above does not nest it.
    /// </summary>
    public class UserData
    {
        /// <summary>
        /// 未読数
        /// </summary>
        [JsonProperty("unread_count")]
        public int unread_count { get; set; }
    }
}
