/*
 * Adds local_timezone to the credential fields that CommonParentParameters prefills from
 * LocalSetting.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    public class DownloadLinkPrepareRequestModel : CommonParentParameters
    {
        /// <summary>
        /// 有効期限の設定でタイムゾーンが使われる時のタイムゾーン(JSTの場合は+0900)
        /// </summary>
        [JsonProperty("local_timezone")]
        public string local_timezone { get; set; }
    }
}
