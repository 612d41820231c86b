/*
 * Envelope putting FilesFoldersNameParameters under the JSON key parameters of the request.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FilesFoldersNameRequestModel
    {
        [JsonProperty("parameters")]
        public FilesFoldersNameParameters parameters { get; set; }
    }
}
