using Newtonsoft.Json;
using TordaZa.ViewModel;

namespace TordaZa.Model.Parameters
{
    /// <summary>
    /// APPバージョンチェックのためのリクエスト情報保持クラス
    /// </summary>
    [JsonObject]
    public class AppVersionCheckRequestModel : CommonParameters
    {
        /// <summary>
        /// 端末のOSのバージョン：Windowsのみ指定
        /// </summary>
        [JsonProperty("os_bit")]
        public int os_bit { get; set; }
    }
}
