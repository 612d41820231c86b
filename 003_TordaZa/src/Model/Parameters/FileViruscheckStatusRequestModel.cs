/*
 * Adds to CommonParameters the number of the object whose virus-check status is asked for.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    [JsonObject]
    public class FileViruscheckStatusRequestModel : CommonParameters
    {
        [JsonProperty("object_num")]
        public string object_num { get; set; }
    }
}
