/*
 * Maps search results: a list of FileListContent rows plus a cursor.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using TordaZa.Model.Common;

namespace TordaZa.Model.WebResult
{
    [JsonObject]
    public class FilelistSearchResultModel : ResultAccessStatus
    {
        [JsonProperty("filelist")]
        public FileListSearch filelist { get; set; }
    }

    [JsonObject]
    public class FileListSearch
    {
        /// <summary>
        /// Typed object, so Newtonsoft fills it with a JObject, a primitive or null, depending on
        /// the JSON it meets.
        /// </summary>
        [JsonProperty("cursor")]
        public object  cursor { get; set; }

        [JsonProperty("content")]
        public List<FileListContent> content { get; set; }
   
    }
}
