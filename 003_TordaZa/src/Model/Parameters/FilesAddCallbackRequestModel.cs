/*
 * Envelope putting FilesAddCallbackParameters under the JSON key parameters of the request.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FilesAddCallbackRequestModel
    {
        [JsonProperty("parameters")]
        public FilesAddCallbackParameters parameters { get; set; }
    }
}
