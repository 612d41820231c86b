/*
 * Maps a mail address check: correct_mail and error_mail are string lists, left null when their
 * keys are absent.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TordaZa.Model.WebResult
{
    [JsonObject]
    public class MailCheckResultModel : ResultAccessStatus
    {
        [JsonProperty("correct_mail")]
        public List<string> correct_mail { get; set; }

        [JsonProperty("error_mail")]
        public List<string> error_mail { get; set; }
    }
}
