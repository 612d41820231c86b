/*
 * Envelope putting LoginParameters under the JSON key parameters of the request.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class LoginRequestModel
    {
        [JsonProperty("parameters")]
        public LoginParameters parameters { get; set; }
    }
}
