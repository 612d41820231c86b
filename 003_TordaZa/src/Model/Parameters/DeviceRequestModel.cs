using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    /// <summary>
    /// 端末ドメイン情報登録リクエストモデル
    /// </summary>
    [JsonObject]
    public class DeviceRequestModel
    {
        /// <summary>
        /// The service expects the device fields nested under "parameters".
        /// </summary>
        [JsonProperty("parameters")]
        public DeviceRequestParameters parameters { get; set; }
    }

    /// <summary>
    /// This does not derive from CommonParameters, so nothing is filled from LocalSetting and there
    /// is no access_token. The caller sets every field, and unset strings serialize as null.
    /// </summary>
    [JsonObject]
    public class DeviceRequestParameters
    {
        /// <summary>
        /// WebAPIのAPI他接続時必要のAPIキー
        /// </summary>
        [JsonProperty("webapi_key")]
        public string webapi_key { get; set; }

        /// <summary>
        /// スマート認証:smart、ブラウザ認証:web
        /// </summary>
        [JsonProperty("access_system")]
        public string access_system { get; set; }

        /// <summary>
        /// ユーザー名
        /// </summary>
        [JsonProperty("user_id")]
        public string user_id { get; set; }

        /// <summary>
        /// パスワード
        /// </summary>
        [JsonProperty("password")]
        public string password { get; set; }

        /// <summary>
        /// デバイスに払い出されたUUID
        /// </summary>
        [JsonProperty("uuid")]
        public string uuid { get; set; }

        /// <summary>
        /// アプリのロケール ja - 日本語 en - 英語
        /// </summary>
        [JsonProperty("lang")]
        public string lang { get; set; }

        /// <summary>
        /// アプリバージョン
        /// </summary>
        [JsonProperty("version")]
        public string version { get; set; }

        /// <summary>
        /// SECURE SAMBAドメイン
        /// </summary>
        [JsonProperty("domain")]
        public string domain { get; set; }

        /// <summary>
        /// デバイス名称
        /// </summary>
        [JsonProperty("device_name")]
        public string device_name { get; set; }

        /// <summary>
        /// デバイスメール
        /// </summary>
        [JsonProperty("device_email")]
        public string device_email { get; set; }

        /// <summary>
        /// デバイスメモ
        /// </summary>
        [JsonProperty("device_notes")]
        public string device_notes { get; set; }
    }
}
