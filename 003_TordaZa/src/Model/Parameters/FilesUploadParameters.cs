/*
 * Upload parameters listing files under one path. FilesUploadParameters holds the path number
 * array and name plus FileListUpload entries, each with a name, extension, size, object number and
 * name, and an int success flag.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FilesUploadParameters : CommonParameters
    {
        [JsonProperty("path_num")]
        public string[] path_num { get; set; }

        [JsonProperty("path_name")]
        public string path_name { get; set; }

        [JsonProperty("upload_filelist")]
        public List<FileListUpload> upload_filelist { get; set; }
    }

    [JsonObject]
    public class FileListUpload
    {
        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("extension")]
        public string extension { get; set; }

        /// <summary>
        /// A double here, unlike the long size of FileListAdd and FileListAddCallback.
        /// </summary>
        [JsonProperty("size")]
        public double size { get; set; }

        [JsonProperty("object_num")]
        public string object_num { get; set; }

        [JsonProperty("object_name")]
        public string object_name { get; set; }

        [JsonProperty("upload_success_flag")]
        public int upload_success_flag { get; set; }
    }
}
