/*
 * Maps a folder listing. The reply is the base status, a path, a paged filelist of FileListContent
 * rows with count, page, total and scope, and a parent access value.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using TordaZa.Model.Common;

namespace TordaZa.Model.WebResult
{
    /// <summary>
    /// result/Json
    /// </summary>
    [JsonObject]
    public class FilelistResultModel : ResultAccessStatus
    {
        /// <summary>
        /// path
        /// </summary>
        [JsonProperty("path")]
        public FilePath path { get; set; }

        /// <summary>
        /// files list
        /// </summary>
        [JsonProperty("filelist")]
        public FileListInfo filelist { get; set; }
        /// <summary>
        /// Without JsonProperty, parent binds to a JSON key matching its name. When that key is
        /// absent it stays null, so reading parent.access needs a null check.
        /// </summary>
        public ParentAccess parent { get; set; }
    }

    /// <summary>
    /// files list
    /// </summary>
    [JsonObject]
    public class FileListInfo
    {
        [JsonProperty("count")]
        public int count { get; set; }
        [JsonProperty("page")]
        public int page { get; set; }
        [JsonProperty("total")]
        public int total { get; set; }
        [JsonProperty("content")]
        public List<FileListContent> content { get; set; }
        [JsonProperty("scope")]
        public string scope { get; set; }
    }
    [JsonObject]
    public class ParentAccess
    {   
        [JsonProperty("access")]
        public int access { get; set; }
    }
}
