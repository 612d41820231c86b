/*
 * Models the JSON reply that lists backup generations. The entries under filelist.content stay as
 * untyped JObject items, and the four small content classes describe shapes such an entry can be
 * turned into with JObject.ToObject; nothing in this code links an entry to one of them.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace TordaZa.Model.WebResult
{

    /// <summary>
    /// Result object for backup generation list web api
    /// </summary>
    [JsonObject]
    public class BackupGenerationListResultModel : ResultAccessStatus
    {
        [JsonProperty("filelist")]
        public GenerationList filelist { get; set; }

    }


    [JsonObject]
    public class GenerationList
    {
        /// <summary>
        /// A list of JObject keeps each entry's keys as they arrive, so entries with different
        /// fields can share one list.
        /// </summary>
        [JsonProperty("content")]
        public List<JObject> content { get; set; }

    }

    [JsonObject]
    public class BackupRegionContent
    {
        [JsonProperty("backup_region")]
        public string backup_region { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }

    }

    [JsonObject]
    public class GenerationContent
    {
        /// <summary>
        /// The generation number arrives as a string, not an integer, so sorting it as text puts
        /// "10" before "9" unless it is parsed first.
        /// </summary>
        [JsonProperty("generation_num")]
        public string generation_num { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }

    }

    [JsonObject]
    public class BranchContent
    {
        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("mark")]
        public string mark { get; set; }

    }

    [JsonObject]
    public class UserContent
    {
        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("user_num")]
        public string user_num { get; set; }

    }
}
