/*
 * Envelope putting FileLockParameters under the JSON key parameters of the request.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FileLockRequestModel
    {
        [JsonProperty("parameters")]
        public FileLockParameters parameters { get; set; }
    }
}
