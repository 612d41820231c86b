/*
 * Adds a JSON "files" list of CommonFileInfo entries to the fields inherited from FilePath, and
 * serves as one entry of FilesFoldersParameters.file_list.
 */
using Newtonsoft.Json;
using TordaZa.Model.Common;
using System.Collections.Generic;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class DeleteFileList : FilePath
    {
        [JsonProperty("files")]
        public List<CommonFileInfo> files { get; set; }
    }
}
