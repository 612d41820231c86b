/*
 * Adds to CommonParameters a file_list of DeleteFileList entries, each a FilePath that carries its
 * own files list.
 */
using Newtonsoft.Json;
using TordaZa.Model.Common;
using System.Collections.Generic;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FilesFoldersParameters : CommonParameters
    {
        [JsonProperty("file_list")]
        public List<DeleteFileList> file_list { get; set; }
    }
}
