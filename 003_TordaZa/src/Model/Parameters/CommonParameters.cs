/*
 * Holds the credential, locale and version fields that request parameter types get by deriving
 * from this class, and prefills them from LocalSetting in the constructor. A derived request
 * created with new therefore already carries these values, and callers only set their own fields
 * or overwrite these afterwards. Each property maps to the snake_case JSON key in its JsonProperty
 * attribute.
 */
using Newtonsoft.Json;
using TordaZa.ViewModel;

namespace TordaZa.Model.Parameters
{
    /// <summary>
    /// The target property is declared and serialized but never assigned by the constructor, so it
    /// stays null unless a caller sets it.
    /// </summary>
    [JsonObject]
    public class CommonParameters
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
        /// ユーザーの認証トークン
        /// </summary>
        [JsonProperty("access_token")]
        public string access_token { get; set; }

        /// <summary>
        /// デバイスの DB 識別名
        /// </summary>
        [JsonProperty("target")]
        public string target { get; set; }

        /// <summary>
        /// アプリバージョン
        /// </summary>
        [JsonProperty("version")]
        public string version { get; set; }

        public CommonParameters()
        {
            // When CommonInfo is null nothing is copied, so every field, including lang and
            // version, stays null.
            if (LocalSetting.CommonInfo != null)
            {
                // Null settings become empty strings, so the request carries "" for these keys
                // rather than null.
                this.webapi_key = LocalSetting.CommonInfo.webapi_key == null ? "" : LocalSetting.CommonInfo.webapi_key;
                this.access_system = LocalSetting.CommonInfo.access_system == null ? "" : LocalSetting.CommonInfo.access_system;
                this.user_id = LocalSetting.CommonInfo.user_id == null ? "" : LocalSetting.CommonInfo.user_id;
                this.password = LocalSetting.CommonInfo.password == null ? "" : LocalSetting.CommonInfo.password;
                this.uuid = LocalSetting.CommonInfo.uuid == null ? "" : LocalSetting.CommonInfo.uuid;
                // lang falls back to the name of LanguageEnum.ja, which is "ja", when no app
                // language is set.
                this.lang = LocalSetting.AppLanguage == null ? LanguageEnum.ja.ToString() : LocalSetting.AppLanguage;
                this.access_token = LocalSetting.CommonInfo.access_token == null ? "" : LocalSetting.CommonInfo.access_token;
                // version is blanked to "" while IsUpgradeCanceled is true; otherwise AppVersion
                // is copied as is, with no null check, unlike the fields above.
                this.version = LocalSetting.IsUpgradeCanceled ? "" : LocalSetting.AppVersion;
            }
        }
    }
}
