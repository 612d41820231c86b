/*
 * Describes files to add under one path, given by path_num and path_name. Each FileListAdd entry
 * gives a name, extension, long size, int overwrite_flag, max_threads, upload_id and batches_num.
 * FilesAddRequestModel wraps these parameters.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FilesAddParameters : CommonParameters
    {
        [JsonProperty("path_num")]
        public string[] path_num { get; set; }

        [JsonProperty("path_name")]
        public string path_name { get; set; }

        [JsonProperty("upload_filelist")]
        public List<FileListAdd> upload_filelist { get; set; }
    }

    [JsonObject]
    public class FileListAdd
    {
        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("extension")]
        public string extension { get; set; }

        /// <summary>
        /// A long here, unlike FileListUpload.size and FileGet.size, which are doubles.
        /// </summary>
        [JsonProperty("size")]
        public long size { get; set; }


        /// <summary>
        /// The int fields below have no initializer, so overwrite_flag, max_threads and batches_num
        /// are 0 unless set.
        /// </summary>
        [JsonProperty("overwrite_flag")]
        public int overwrite_flag { get; set; }

        [JsonProperty("max_threads")]
        public int max_threads { get; set; }

        [JsonProperty("upload_id")]
        public string upload_id { get; set; }
        [JsonProperty("batches_num")]
        public int batches_num { get; set; }
    }
}
