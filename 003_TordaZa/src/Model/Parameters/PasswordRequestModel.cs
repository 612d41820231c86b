/*
 * Envelope placing PasswordParameters under the JSON key parameters of the request body.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class PasswordRequestModel
    {
        [JsonProperty("parameters")]
        public PasswordParameters parameters { get; set; }
    }
}
