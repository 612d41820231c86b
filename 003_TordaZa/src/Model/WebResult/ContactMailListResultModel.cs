/*
 * Maps the contact mail-list reply. The reply is the base status plus mail_list, which holds the
 * records, total and page counters and a list of entries, with each key tied to its property by
 * JsonProperty.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TordaZa.Model.WebResult
{
    [JsonObject]
    public class ContactMailListResultModel : ResultAccessStatus
    {
        [JsonProperty("mail_list")]
        public MailList mail_list { get; set; }
    }

    /// <summary>
    /// メール配信先リスト
    /// </summary>
    [JsonObject]
    public class MailList
    {
        [JsonProperty("records")]
        public int records { get; set; }

        [JsonProperty("total")]
        public int total { get; set; }

        [JsonProperty("page")]
        public int page { get; set; }

        [JsonProperty("content")]
        public List<MailListContent> content { get; set; }
    }
}
