/*
 * Maps the reply for fetching a file. It holds the base status plus signed URLs, an object number
 * and name, an original value, an update time and a callback token, all strings bound by
 * JsonProperty.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.WebResult
{
    [JsonObject]
    public class FilesGetResultModel : ResultAccessStatus
    {
        [JsonProperty("file_sign_url")]
        public string file_sign_url { get; set; }
        [JsonProperty("object_num")]
        public string object_num { get; set; }
        [JsonProperty("object_name")]
        public string object_name { get; set; }
        [JsonProperty("original")]
        public string original { get; set; }
        [JsonProperty("update_time")]
        public string update_time { get; set; }

        [JsonProperty("transcoder_sign_url")]
        public string transcoder_sign_url { get; set; }
        [JsonProperty("callback_token")]
        public string callback_token { get; set; }
    }
}
