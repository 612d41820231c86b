/*
 * A CommonFileInfo entry extended with a scope string, used as an element of
 * FavoriteParameters.file_list.
 */
using Newtonsoft.Json;
using TordaZa.Model.Common;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FavoriteFileList : CommonFileInfo
    {
        // gw対応共有スコープ
        [JsonProperty("scope")]
        public string scope { get; set; }
    }
}
