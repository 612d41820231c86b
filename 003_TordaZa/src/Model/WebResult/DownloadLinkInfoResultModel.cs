/*
 * Maps the reply for one download link. content carries the link's settings and file details, and
 * download_history_info lists past downloads, each with a time and an address. Each property is
 * bound to its JSON key by JsonProperty. A key absent from the reply leaves a string null and a
 * number 0, so a missing flag reads the same as a flag set to 0.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TordaZa.Model.WebResult
{
    [JsonObject]
    public class DownloadLinkInfoResultModel : ResultAccessStatus
    {
        [JsonProperty("content")]
        public DownloadLinkContent content { get; set; }

        /// <summary>
        /// Null when the key is absent; an empty JSON array gives an empty list instead.
        /// </summary>
        [JsonProperty("download_history_info")]
        public List<DownloadLinkDownloadHistory> download_history_info { get; set; }
    }

    [JsonObject]
    public class DownloadLinkContent
    {
        [JsonProperty("dw_uuid")]
        public string dw_uuid { get; set; }

        [JsonProperty("sender")]
        public string sender { get; set; }

        [JsonProperty("mailto")]
        public string mailto { get; set; }

        /// <summary>
        /// Most flags here are declared int, but dw_link_lock and limit_flag are strings, so those
        /// two must be compared as text, not as numbers.
        /// </summary>
        [JsonProperty("send_push_flag")]
        public int send_push_flag { get; set; }

        [JsonProperty("title")]
        public string title { get; set; }

        [JsonProperty("message")]
        public string message { get; set; }

        [JsonProperty("notice")]
        public string notice { get; set; }

        [JsonProperty("notify_mailto")]
        public string notify_mailto { get; set; }

        [JsonProperty("notify_mail_address")]
        public string notify_mail_address { get; set; }

        [JsonProperty("notify_push_flag")]
        public int notify_push_flag { get; set; }

        /// <summary>
        /// Dates are kept as the strings the JSON carries; nothing in this type parses or checks
        /// them.
        /// </summary>
        [JsonProperty("limit_date")]
        public string limit_date { get; set; }

        [JsonProperty("limit_count")]
        public int limit_count { get; set; }

        [JsonProperty("dw_link_lock")]
        public string dw_link_lock { get; set; }

        [JsonProperty("file_name")]
        public string file_name { get; set; }

        [JsonProperty("url")]
        public string url { get; set; }

        [JsonProperty("dw_times")]
        public int dw_times { get; set; }

        [JsonProperty("limit_flag")]
        public string limit_flag { get; set; }

        [JsonProperty("created_date")]
        public string created_date { get; set; }

        [JsonProperty("updated_date")]
        public string updated_date { get; set; }

        [JsonProperty("sendmail_flag")]
        public int sendmail_flag { get; set; }

        /// <summary>
        /// file_size is a string here, while FileAttribute.size is a double, so it must be parsed
        /// before it can be used in arithmetic.
        /// </summary>
        [JsonProperty("file_size")]
        public string file_size { get; set; }

        [JsonProperty("password_flag")]
        public int password_flag { get; set; }

        [JsonProperty("validate_key")]
        public string validate_key { get; set; }

        [JsonProperty("updated_utc_date")]
        public string updated_utc_date { get; set; }
    }

    [JsonObject]
    public class DownloadLinkDownloadHistory
    {
        [JsonProperty("download_time")]
        public string download_time { get; set; }

        [JsonProperty("download_gip")]
        public string download_gip { get; set; }
    }
}
