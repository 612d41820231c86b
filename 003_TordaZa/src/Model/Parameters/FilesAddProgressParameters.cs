/*
 * Names one upload by object_num and upload_id on top of CommonParameters, and is wrapped by
 * FilesAddProgressRequestModel.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    public class FilesAddProgressParameters : CommonParameters
    {
        [JsonProperty("object_num")]
        public string object_num { get; set; }
        [JsonProperty("upload_id")]
        public string upload_id { get; set; }
    }
}
