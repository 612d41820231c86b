/*
 * Maps one mail contact with an address, a user name, a company, a phone number and a note, each a
 * string bound to its JSON key. The JSON key for the phone is telphone, so changing that attribute
 * text breaks the mapping.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.WebResult
{
    #region Sub class
    /// <summary>
    /// Mail content
    /// </summary>
    [JsonObject]
    public class MailContent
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
    }
    #endregion Sub class
}
