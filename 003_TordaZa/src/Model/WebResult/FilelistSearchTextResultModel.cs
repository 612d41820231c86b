/*
 * Maps text search results like FilelistSearchResultModel, but with a typed Cursor holding an id
 * and an update_date.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using TordaZa.Model.Common;

namespace TordaZa.Model.WebResult
{
    [JsonObject]
    public class FilelistSearchTextResultModel : ResultAccessStatus
    {
        [JsonProperty("filelist")]
        public FileListSearchText filelist { get; set; }
    }

    [JsonObject]
    public class FileListSearchText
    {
        [JsonProperty("cursor")]
        public Cursor cursor { get; set; }

        [JsonProperty("content")]
        public List<FileListContent> content { get; set; }

    }

    [JsonObject]
    public class Cursor
    {
        /// <summary>
        /// id is an int, so a cursor without an id key leaves it at 0.
        /// </summary>
        [JsonProperty("id")]
        public int id { get; set; }

        /// <summary>
        /// update_date stays a raw string; it is not parsed.
        /// </summary>
        [JsonProperty("update_date")]
        public string update_date { get; set; }

    }
}
