/*
 * Maps a folder reply: the base status plus an info object of type FilePathInfo, bound to the key
 * info.
 */
using Newtonsoft.Json;
using TordaZa.Model.Common;

namespace TordaZa.Model.WebResult
{
    /// <summary>
    /// result/Json
    /// </summary>
    [JsonObject]
    public class FoldersResultModel : ResultAccessStatus
    {
        [JsonProperty("info")]
        public FilePathInfo info { get; set; }
    }
}
