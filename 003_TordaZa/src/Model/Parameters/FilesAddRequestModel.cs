/*
 * Envelope putting FilesAddParameters under the JSON key parameters of the request.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FilesAddRequestModel
    {
        [JsonProperty("parameters")]
        public FilesAddParameters parameters { get; set; }
    }
}
