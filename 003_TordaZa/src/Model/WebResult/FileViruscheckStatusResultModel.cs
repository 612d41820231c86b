/*
 * Maps virus check results: file lists one entry per object, pairing object_num with a
 * virus_result string.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TordaZa.Model.WebResult
{
    [JsonObject]
    public class FileViruscheckStatusResultModel : ResultAccessStatus
    {
        [JsonProperty("file")]
        public List<FileViruscheckStatus> file { get; set; }
    }

    [JsonObject]
    public class FileViruscheckStatus
    {
        [JsonProperty("object_num")]
        public string object_num { get; set; }

        /// <summary>
        /// virus_result is free text; no set of values is enforced here.
        /// </summary>
        [JsonProperty("virus_result")]
        public string virus_result { get; set; }
    }

}
