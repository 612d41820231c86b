/*
 * Envelope putting FilesFoldersPathParameters under the JSON key parameters of the request body.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FilesFoldersPathRequestModel
    {
        [JsonProperty("parameters")]
        public FilesFoldersPathParameters parameters { get; set; }
    }
}
