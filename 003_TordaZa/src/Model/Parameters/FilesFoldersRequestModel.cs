/*
 * Envelope putting FilesFoldersParameters under the JSON key parameters of the request body.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FilesFoldersRequestModel
    {
        [JsonProperty("parameters")]
        public FilesFoldersParameters parameters { get; set; }
    }
}
