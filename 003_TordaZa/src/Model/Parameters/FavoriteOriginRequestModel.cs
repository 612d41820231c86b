/*
 * Envelope that places FavoriteOriginParameters under the JSON key parameters of the request body.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FavoriteOriginRequestModel
    {
        [JsonProperty("parameters")]
        public FavoriteOriginParameters parameters { get; set; }
    }
}
