/*
 * Carries a target path as a number array and a name, a task_id, a base_path_num array and a list
 * of FileListAddCallback entries. Each entry holds one file's number, name, int success flag,
 * size, extension and upload_id, and FilesAddCallbackRequestModel wraps the whole under
 * parameters.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FilesAddCallbackParameters : CommonParameters
    {
        [JsonProperty("path_num")]
        public string[] path_num { get; set; }

        [JsonProperty("path_name")]
        public string path_name { get; set; }

        [JsonProperty("task_id")]
        public string task_id { get; set; }

        [JsonProperty("upload_filelist")]
        public List<FileListAddCallback> upload_filelist { get; set; }

        [JsonProperty("base_path_num")]
        public string[] base_path_num { get; set; }
    }

    [JsonObject]
    public class FileListAddCallback
    {
        [JsonProperty("object_num")]
        public string object_num { get; set; }

        [JsonProperty("object_name")]
        public string object_name { get; set; }

        [JsonProperty("upload_success_flag")]
        public int upload_success_flag { get; set; }

        /// <summary>
        /// A long, so values beyond int range fit, whereas FileListUpload uses a double for the
        /// same size key.
        /// </summary>
        [JsonProperty("size")]
        public long size { get; set; }

        [JsonProperty("extension")]
        public string extension { get; set; }

        [JsonProperty("upload_id")]
        public string upload_id { get; set; }
    }
}
