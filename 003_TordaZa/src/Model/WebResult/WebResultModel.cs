/*
 * Envelope and status types for WebAPI responses. A response wraps its payload under the "result"
 * key, result models derive from ResultAccessStatus to carry access_status with code, message and
 * description, and ResultAccessErrors adds a list of errors per item.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TordaZa.Model.WebResult
{
    /// <summary>
    /// WebAPIの返却値クラス
    /// </summary>
    [JsonObject]
    public class WebResultModel
    {
        /// <summary>
        /// Typed as object, so Newtonsoft leaves the payload as a generic JSON value that callers
        /// must convert to a concrete model.
        /// </summary>
        [JsonProperty("result")]
        public object result { get; set; }
    }

    /// <summary>
    /// 実行結果のステータスクラス
    /// </summary>
    [JsonObject]
    public class JsonResultStatus
    {
        [JsonProperty("result")]
        public ResultAccessStatus result { get; set; }
    }

    [JsonObject]
    public class ResultAccessStatus
    {
        [JsonProperty("access_status")]
        public AccessStatus access_status { get; set; }
    }

    [JsonObject]
    public class AccessStatus
    {
        /// <summary>
        /// Nullable, so a missing or null code stays null instead of reading as 0.
        /// </summary>
        [JsonProperty("code")]
        public decimal? code { get; set; }
        [JsonProperty("message")]
        public string message { get; set; }
        [JsonProperty("description")]
        public string description { get; set; }
        /// <summary>
        /// success has no JsonProperty name and is false until something sets it.
        /// </summary>
        public bool success { get; set; }
    }

    [JsonObject]
    public class ResultAccessErrors : ResultAccessStatus
    {
        /// <summary>
        /// Each entry pairs the name of the failing item with its error message.
        /// </summary>
        [JsonProperty("errors")]
        public List<Errors> errors { get; set; }
    }

    /// <summary>
    /// エラーの内容
    /// </summary>
    [JsonObject]
    public class Errors
    {
        /// <summary>
        /// エラーが発生した項目名
        /// </summary>
        [JsonProperty("item_name")]
        public string item_name { get; set; }
        /// <summary>
        /// エラーメッセージ
        /// </summary>
        [JsonProperty("error_msg")]
        public string error_msg { get; set; }
    }
}
