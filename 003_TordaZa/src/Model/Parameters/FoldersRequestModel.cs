/*
 * Envelope putting FoldersParameters under the JSON key parameters of the request.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FoldersRequestModel
    {
        [JsonProperty("parameters")]
        public FoldersParameters parameters { get; set; }
    }
}
