using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    /// <summary>
    /// ShortcutRequestModel
    /// </summary>
    [JsonObject]
    public class ShortcutRequestModel
    {
        /// <summary>
        /// parameters
        /// </summary>
        [JsonProperty("parameters")]
        public ShortcutParameters parameters { get; set; }
    }

    /// <summary>
    /// ShortcutParameters
    /// </summary>
    [JsonObject]
    public class ShortcutParameters : CommonParameters
    {
        /// <summary>
        /// path_num
        /// </summary>
        [JsonProperty("path_num")]
        public string[] path_num { get; set; }

        /// <summary>
        /// path_name
        /// </summary>
        [JsonProperty("path_name")]
        public string path_name { get; set; }

        /// <summary>
        /// object_num
        /// </summary>
        [JsonProperty("object_num")]
        public string object_num { get; set; }

        /// <summary>
        /// object_name
        /// </summary>
        [JsonProperty("object_name")]
        public string object_name { get; set; }
    }

    /// <summary>
    /// TagRequestModel
    /// </summary>
    [JsonObject]
    public class TagRequestModel
    {
        /// <summary>
        /// parameters
        /// </summary>
        [JsonProperty("parameters")]
        public TagParameters parameters { get; set; }
    }

    /// <summary>
    /// TagParameters
    /// </summary>
    [JsonObject]
    public class TagParameters : CommonParameters
    {
        /// <summary>
        /// path_num
        /// </summary>
        [JsonProperty("path_num")]
        public string[] path_num { get; set; }

        /// <summary>
        /// path_name
        /// </summary>
        [JsonProperty("path_name")]
        public string path_name { get; set; }

        /// <summary>
        /// new_tag_name
        /// </summary>
        [JsonProperty("new_tag_name")]
        public string new_tag_name { get; set; }

        /// <summary>
        /// delete_flag
        /// </summary>
        [JsonProperty("delete_flag")]
        public bool delete_flag { get; set; }

        /// <summary>
        /// file_list
        /// </summary>
        [JsonProperty("file_list")]
        public object[] file_list { get; set; } = null;

        /// <summary>
        /// operation_origin
        /// </summary>
        [JsonProperty("operation_origin")]
        public string operation_origin { get; set; }
    }
    /// <summary>
    /// FileList
    /// </summary>
    [JsonObject]
    public class FileList
    {
        /// <summary>
        /// object_num
        /// </summary>
        [JsonProperty("object_num")]
        public string object_num { get; set; } = null;

        /// <summary>
        /// object_name
        /// </summary>
        [JsonProperty("object_name")]
        public string object_name { get; set; } = null;

        /// <summary>
        /// type
        /// </summary>
        [JsonProperty("type")]
        public string type { get; set; } = null;
    }
}
