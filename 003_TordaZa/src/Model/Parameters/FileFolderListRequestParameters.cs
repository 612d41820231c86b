/*
 * Names a folder by folder_num and adds an int return_access_type and a scope string to
 * CommonParameters. The class lacks JsonObject, which Newtonsoft.Json does not need for these
 * attributed properties.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    public class FileFolderListRequestParameters : CommonParameters
    {
        // パス番号
        [JsonProperty("folder_num")]
        public string folder_num { get; set; }
        // 名称返却フラグ
        [JsonProperty("return_access_type")]
        public int return_access_type { get; set; }
        // gw対応共有スコープ
        [JsonProperty("scope")]
        public string scope { get; set; }
    }
}
