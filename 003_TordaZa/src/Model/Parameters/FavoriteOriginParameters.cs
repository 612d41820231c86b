/*
 * FavoriteParameters extended by one operation_origin string and wrapped by
 * FavoriteOriginRequestModel.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FavoriteOriginParameters : FavoriteParameters
    {
        [JsonProperty("operation_origin")]
        public string operation_origin { get; set; }
    }
}
