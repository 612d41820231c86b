/*
 * Adds an account lock state and an access token to the base status; both bind to JSON keys by
 * property name.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.WebResult
{
    public class FactorAuthResultModel : ResultAccessStatus
    {
        public bool account_lock_status { get; set; }
        public string access_token { get; set; }
    }
}
