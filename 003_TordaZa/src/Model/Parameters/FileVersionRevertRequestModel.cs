/*
 * Envelope putting FileVersionRevertParameters under the JSON key parameters of the request body.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FileVersionRevertRequestModel
    {
        [JsonProperty("parameters")]
        public FileVersionRevertParameters parameters { get; set; }
    }
}
