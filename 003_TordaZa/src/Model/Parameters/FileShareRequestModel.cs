/*
 * Envelope putting FileShareParameters under the JSON key parameters of the request.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FileShareRequestModel
    {
        [JsonProperty("parameters")]
        public FileShareParameters parameters { get; set; }
    }
}
