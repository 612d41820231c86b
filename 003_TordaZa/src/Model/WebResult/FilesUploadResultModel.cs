/*
 * Maps the upload reply: upload_filelist carries a count and one entry per file with its number,
 * its name, a single signed URL and an existence flag.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TordaZa.Model.WebResult
{
    [JsonObject]
    public class FilesUploadResultModel : ResultAccessStatus
    {
        [JsonProperty("upload_filelist")]
        public FileListUploadResult upload_filelist { get; set; }
    }
    [JsonObject]
    public class FileListUploadResult
    {
        [JsonProperty("count")]
        public int count { get; set; }
        [JsonProperty("content")]
        public List<FileListUploadContent> content { get; set; }
    }

    [JsonObject]
    public class FileListUploadContent
    {
        [JsonProperty("object_num")]
        public string object_num { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }
        [JsonProperty("file_sign_url")]
        public string file_sign_url { get; set; }
        /// <summary>
        /// file_exist_flag is an int, so a missing key reads as 0, the same as an explicit 0.
        /// </summary>
        [JsonProperty("file_exist_flag")]
        public int file_exist_flag { get; set; }
    }
}
