/*
 * Response model that adds an info object of type FilePathInfo to the inherited access_status.
 */
using Newtonsoft.Json;
using TordaZa.Model.Common;

namespace TordaZa.Model.WebResult
{
    [JsonObject]
    public class ShortcutResultModel : ResultAccessStatus
    {
        /// <summary>
        /// ファイルのフルパス
        /// </summary>
        [JsonProperty("info")]
        public FilePathInfo info { get; set; }
    }
}
