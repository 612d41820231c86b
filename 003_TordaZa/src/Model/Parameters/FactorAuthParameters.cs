/*
 * Two shapes for second-factor authentication. FactorAuthParameters extends CommonParameters with
 * an auth code and a domain, while LoginFactorAuthParameters stands alone and carries the full
 * login fields.
 */
namespace TordaZa.Model.Parameters
{
    /// <summary>
    /// No JsonProperty attributes appear here, so Newtonsoft.Json writes each property under its C#
    /// name.
    /// </summary>
    public class FactorAuthParameters : CommonParameters
    {
        // 認証コード
        public string auth_code { get; set; }
        // DB選択情報
        public string domain { get; set; }
    }

    public class LoginFactorAuthParameters
    {
        // WebAPIキー
        public string webapi_key { get; set; }
        // アクセスシステム
        public string access_system { get; set; }
        // ユーザID
        public string user_id { get; set; }
        // パスワード
        public string password { get; set; }
        // uuid
        public string uuid { get; set; }
        // 言語
        public string lang { get; set; }
        // バージョン
        public string version { get; set; }
        // ＤＢ
        public string domain { get; set; }
    }
}
