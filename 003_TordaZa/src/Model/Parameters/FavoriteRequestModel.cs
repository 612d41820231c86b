/*
 * Envelope putting FavoriteParameters under the JSON key parameters of the request.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FavoriteRequestModel
    {
        [JsonProperty("parameters")]
        public FavoriteParameters parameters { get; set; }
    }
}
