/*
 * Maps a file's version history. versionlist gives a count and one VersionContent per version,
 * each bound by JsonProperty to its key. The last two members of VersionContent carry no
 * JsonProperty, so Newtonsoft binds them by their own names.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TordaZa.Model.WebResult
{
    /// <summary>
    /// result/Json
    /// </summary>
    [JsonObject]
    public class FileVersionResultModel : ResultAccessStatus
    {
        [JsonProperty("versionlist")]
        public VersionList versionlist { get; set; }
    }

    public class VersionList
    {
        /// <summary>
        /// count is taken from the JSON as it stands and is never checked against the length of
        /// content.
        /// </summary>
        [JsonProperty("count")]
        public int count { get; set; }

        [JsonProperty("content")]
        public List<VersionContent> content { get; set; }
    }

    public class VersionContent
    {
        [JsonProperty("version_num")]
        public int version_num { get; set; }

        [JsonProperty("version")]
        public int version { get; set; }

        [JsonProperty("object_num")]
        public string object_num { get; set; }

        [JsonProperty("object_name")]
        public string object_name { get; set; }

        [JsonProperty("object_uuid")]
        public string object_uuid { get; set; }

        [JsonProperty("object_size")]
        public double object_size { get; set; }

        [JsonProperty("created_date")]
        public string created_date { get; set; }

        [JsonProperty("user_id")]
        public string user_id { get; set; }
        
        /// <summary>
        /// size is a string, unlike the double object_size above, so the two are not
        /// interchangeable.
        /// </summary>
        public string size { get; set; }
        public string canRevert { get; set; }
    }
}
