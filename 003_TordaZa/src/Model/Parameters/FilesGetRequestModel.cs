/*
 * Request for fetching files on CommonParameters: a path as a number array and a name, a list of
 * FileListGet items, and the strings operation_user_num and operation_origin. FileGet holds the
 * fields each item shares, and FileListGet adds version fields, so one item names both an object
 * and a version of it.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FilesGetRequestModel : CommonParameters
    {
        [JsonProperty("path_num")]
        public string[] path_num { get; set; }

        [JsonProperty("path_name")]
        public string path_name { get; set; }

        [JsonProperty("file_list")]
        public List<FileListGet> file_list { get; set; }

        [JsonProperty("operation_user_num")]
        public string operation_user_num { get; set; }

        [JsonProperty("operation_origin")]
        public string operation_origin { get; set; }
    }

    [JsonObject]
    public class FileGet
    {
        [JsonProperty("object_num")]
        public string object_num { get; set; }
        [JsonProperty("object_name")]
        public string object_name { get; set; }
        [JsonProperty("type")]
        public string type { get; set; }

        /// <summary>
        /// A double here, not a long as in FileListAdd and FileListAddCallback.
        /// </summary>
        [JsonProperty("size")]
        public double size { get; set; }

        [JsonProperty("from_user_num")]
        public string from_user_num { get; set; }
    }

    [JsonObject]
    public class FileListGet : FileGet
    {
        /// <summary>
        /// A string here, while FileVersionRevertParameters.version_num is an int.
        /// </summary>
        [JsonProperty("version_num")]
        public string version_num { get; set; }
        [JsonProperty("version")]
        public string version { get; set; }
        [JsonProperty("version_uuid")]
        public string version_uuid { get; set; }
    }
}
