/*
 * Envelope putting FilesUploadParameters under the JSON key parameters of the request.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FilesUploadRequestModel
    {
        [JsonProperty("parameters")]
        public FilesUploadParameters parameters { get; set; }
    }
}
