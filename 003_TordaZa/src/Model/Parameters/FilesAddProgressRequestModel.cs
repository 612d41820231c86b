/*
 * Envelope putting FilesAddProgressParameters under the JSON key parameters of the request.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FilesAddProgressRequestModel
    {
        [JsonProperty("parameters")]
        public FilesAddProgressParameters parameters { get; set; }
    }
}
