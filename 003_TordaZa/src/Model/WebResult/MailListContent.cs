/*
 * Carries one mail-list entry to and from JSON through Newtonsoft.Json, with each property bound
 * to a key of the same name.
 */
namespace TordaZa.Model.WebResult
{
    using Newtonsoft.Json;

    [JsonObject]
    public class MailListContent
    {
        [JsonProperty("mail_address")]
        public string mail_address { get; set; }

        [JsonProperty("user_name")]
        public string user_name { get; set; }

        [JsonProperty("company_name")]
        public string company_name { get; set; }

        [JsonProperty("telphone")]
        public string telphone { get; set; }

        [JsonProperty("note")]
        public string note { get; set; }

        /// <summary>
        /// Dates stay as raw strings, so no date format is checked or converted during
        /// deserialization.
        /// </summary>
        [JsonProperty("created_date")]
        public string created_date { get; set; }

        [JsonProperty("updated_date")]
        public string updated_date { get; set; }

        [JsonProperty("IsSelected")]
        public bool IsSelected { get; set; }

        /// <summary>
        /// Starts true, and Json.NET only overwrites it when the JSON carries this key, so entries
        /// without it come out enabled.
        /// </summary>
        [JsonProperty("IsEnabled")]
        public bool IsEnabled { get; set; } = true;
    }
}
