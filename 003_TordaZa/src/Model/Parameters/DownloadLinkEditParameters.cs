/*
 * Holds the editable settings of one download link for Newtonsoft.Json on top of
 * CommonParentParameters, and the link is picked by download_link_num. Each JsonProperty key
 * repeats the C# property name, so the wire key stays fixed even if a property is renamed.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class DownloadLinkEditParameters : CommonParentParameters
    {
        [JsonProperty("download_link_num")]
        public string download_link_num { get; set; }

        [JsonProperty("message")]
        public string message { get; set; }

        [JsonProperty("notice")]
        public string notice { get; set; }

        [JsonProperty("limit_date")]
        public string limit_date { get; set; }

        /// <summary>
        /// An int, so an unset limit is 0 and cannot be told apart from an explicit 0, while
        /// limit_date is a string and stays null until set.
        /// </summary>
        [JsonProperty("limit_count")]
        public int limit_count { get; set; }

        [JsonProperty("link_password")]
        public string link_password { get; set; }

        [JsonProperty("link_lock")]
        public string link_lock { get; set; }

        [JsonProperty("dw_pass_invalid_flag")]
        public string dw_pass_invalid_flag { get; set; }

        [JsonProperty("notify_mailto")]
        public string notify_mailto { get; set; }

        [JsonProperty("mailto")]
        public string mailto { get; set; }

        [JsonProperty("sendmail_flag")]
        public int sendmail_flag { get; set; }

        [JsonProperty("domain")]
        public string domain { get; set; }

        [JsonProperty("title")]
        public string title { get; set; }

        /// <summary>
        /// Starts at 0 explicitly, which equals the int default, so removing the initializer
        /// changes nothing, and the same holds for notify_push_flag.
        /// </summary>
        [JsonProperty("send_push_flag")]
        public int send_push_flag { get; set; } = 0;

        [JsonProperty("notify_push_flag")]
        public int notify_push_flag { get; set; } = 0;

        [JsonProperty("updated_utc_date")]
        public string updated_utc_date { get; set; }
    }
}
