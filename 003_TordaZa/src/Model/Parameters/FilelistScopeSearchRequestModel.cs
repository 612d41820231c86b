/*
 * FilelistSearchRequestModel with an added scope string, and every search field is inherited
 * unchanged.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FilelistScopeSearchRequestModel : FilelistSearchRequestModel
    {
        // gw対応共有スコープ
        [JsonProperty("scope")]
        public string scope { get; set; }
    }
}
