/*
 * Models the JSON reply that prepares a download link: besides the ResultAccessStatus fields it
 * carries one dw_attribute object, whose string fields and list of MailContent entries
 * Newtonsoft.Json fills from same-named keys.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TordaZa.Model.WebResult
{

    /// <summary>
    /// Download attribute for download link
    /// </summary>
    [JsonObject]
    public class DownloadLinkPrepareResultModel : ResultAccessStatus
    {
        [JsonProperty("dw_attribute")]
        public DwAttribute dw_attribute { get; set; }
    }


    [JsonObject]
    public class DwAttribute
    {
        [JsonProperty("filename")]
        public string filename { get; set; }

        [JsonProperty("title")]
        public string title { get; set; }

        [JsonProperty("subject")]
        public string subject { get; set; }

        /// <summary>
        /// The three content parts come as separate keys, content1st, content2nd and content3rd,
        /// not as a list.
        /// </summary>
        [JsonProperty("content1st")]
        public string content1st { get; set; }

        [JsonProperty("content2nd")]
        public string content2nd { get; set; }

        [JsonProperty("content3rd")]
        public string content3rd { get; set; }

        [JsonProperty("downloadlink_url")]
        public string downloadlink_url { get; set; }

        [JsonProperty("user_name")]
        public string user_name { get; set; }

        [JsonProperty("mail_address")]
        public string mail_address { get; set; }

        /// <summary>
        /// A reply without the mail key leaves this null, since the property has no initializer.
        /// </summary>
        [JsonProperty("mail")]
        public List<MailContent> mail { get; set; }

    }
}
