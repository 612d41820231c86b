/*
 * Envelope putting FileFolderListRequestParameters under the JSON key parameters of the request
 * body.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FileFolderListRequestModel
    {
        [JsonProperty("parameters")]
        public FileFolderListRequestParameters parameters { get; set; }
    }
}
