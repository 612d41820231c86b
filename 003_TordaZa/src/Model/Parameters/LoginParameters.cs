/*
 * Login fields sent as one JSON object: webapi_key, access_system, user_id, password, uuid, lang,
 * version and domain. It adds last_manual_login_date, an auth_login_flag bool and relay_state, and
 * is wrapped by LoginRequestModel.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class LoginParameters
    {
        [JsonProperty("webapi_key")]
        public string webapi_key { get; set; }

        [JsonProperty("access_system")]
        public string access_system { get; set; }

        [JsonProperty("user_id")]
        public string user_id { get; set; }

        [JsonProperty("password")]
        public string password { get; set; }

        [JsonProperty("uuid")]
        public string uuid { get; set; }

        [JsonProperty("lang")]
        public string lang { get; set; }

        [JsonProperty("version")]
        public string version { get; set; }

        [JsonProperty("domain")]
        public string domain { get; set; }

        /// <summary>
        /// The properties above match LoginFactorAuthParameters, and the fields from here on exist
        /// only in this class.
        /// </summary>
        [JsonProperty("last_manual_login_date")]
        public string last_manual_login_date { get; set; }

        /// <summary>
        /// A bool, so it is false unless a caller sets it.
        /// </summary>
        [JsonProperty("auth_login_flag")]
        public bool auth_login_flag { get; set; }

        [JsonProperty("relay_state")]
        public string relay_state { get; set; }
    }
}
