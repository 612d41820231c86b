/*
 * Maps the reply to adding files for upload. upload_filelist gives a count and one entry per file,
 * with its number, name, signed URLs, existence flag and part settings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TordaZa.Model.WebResult
{
    [JsonObject]
    public class FilesAddResultModel : ResultAccessStatus
    {
        [JsonProperty("upload_filelist")]
        public FileListAddResult upload_filelist { get; set; }
    }

    [JsonObject]
    public class FileListAddResult
    {
        [JsonProperty("count")]
        public int count { get; set; }
        [JsonProperty("content")]
        public List<FileListAddContent> content { get; set; }
    }

    [JsonObject]
    public class FileListAddContent
    {
        [JsonProperty("object_num")]
        public string object_num { get; set; }
        [JsonProperty("name")]
        public string name { get; set; }
        /// <summary>
        /// An array here, while FilesUploadResultModel holds a single file_sign_url string.
        /// </summary>
        [JsonProperty("file_sign_url")]
        public string[] file_sign_url { get; set; }
        [JsonProperty("file_exist_flag")]
        public int file_exist_flag { get; set; }
        [JsonProperty("per_part_size")]
        public int per_part_size { get; set; }
        [JsonProperty("upload_id")]
        public string upload_id { get; set; }

        /// <summary>
        /// part_finish_flag is a bool, so a missing key reads as false.
        /// </summary>
        [JsonProperty("part_finish_flag")]
        public bool part_finish_flag { get; set; }
    }
}
