/*
 * Maps the result of opening a file: the base status plus a signed URL, stream text, an encoding
 * name and a callback token, all strings bound to their JSON keys.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.WebResult
{
    [JsonObject]
    public class FileOpenResultModel : ResultAccessStatus
    {
        [JsonProperty("file_sign_url")]
        public string file_sign_url { get; set; }

        [JsonProperty("file_stream")]
        public string file_stream { get; set; }

        [JsonProperty("file_encode")]
        public string file_encode { get; set; }

        [JsonProperty("callback_token")]
        public string callback_token { get; set; }

    }
}
