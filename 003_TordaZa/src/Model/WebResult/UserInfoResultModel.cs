using Newtonsoft.Json;

namespace TordaZa.Model.WebResult
{
    /// <summary>
    /// Every date here, including the password expiry, is kept as a raw string and is not parsed.
    /// user_disk_limit is a long, unlike the double sizes in SizeResultModel. user_level and
    /// user_push_lang are numeric codes. A missing key leaves 0, which reads as an office user and
    /// as Japanese push text. smart_device_flag uses 1 for running and 0 otherwise. operation binds
    /// to an Operation object and is null when absent.
    /// </summary>
    [JsonObject]
    public class UserInfoResultModel : ResultAccessStatus
    {
        /// <summary>
        /// ユーザーのレベル（0：オフィスユーザー、1：スマートユーザー、2：管理者）
        /// </summary>
        [JsonProperty("user_level")]
        public int user_level { get; set; }

        /// <summary>
        /// ユーザー名
        /// </summary>
        [JsonProperty("user_name")]
        public string user_name { get; set; }

        /// <summary>
        /// ユーザー名カタカナ
        /// </summary>
        [JsonProperty("user_furigana")]
        public string user_furigana { get; set; }

        /// <summary>
        /// ログインID
        /// </summary>
        [JsonProperty("user_id")]
        public string user_id { get; set; }

        /// <summary>
        /// メールアドレス
        /// </summary>
        [JsonProperty("mail_address")]
        public string mail_address { get; set; }

        /// <summary>
        /// アカウント作成日
        /// </summary>
        [JsonProperty("user_account_date")]
        public string user_account_date { get; set; }

        /// <summary>
        /// ユーザー別ディスク容量設定
        /// </summary>
        [JsonProperty("user_disk_limit")]
        public long user_disk_limit { get; set; }

        /// <summary>
        /// 個人用グーグルアカウントのメールアドレス
        /// </summary>
        [JsonProperty("google_account")]
        public string google_account { get; set; }

        /// <summary>
        /// 個人用アップルアカウントのメールアドレス
        /// </summary>
        [JsonProperty("apple_account")]
        public string apple_account { get; set; }

        /// <summary>
        /// 個人用アップル匿名メールアドレス
        /// </summary>
        [JsonProperty("apple_hide_account")]
        public string apple_hide_account { get; set; }

        /// <summary>
        /// パスワードの有効期限
        /// </summary>
        [JsonProperty("pass_effective_date")]
        public string pass_effective_date { get; set; }

        /// <Summary>
        /// プッシュ通信の表示
        /// 0：日本
        /// 1：英語
        /// </Summary>
        [JsonProperty("user_push_lang")]
        public int user_push_lang { get; set; }

        /// <summary>
        /// スマートデバイスアプリ稼働中
        /// 1：稼働中
        /// 0：未稼働
        /// </summary>
        [JsonProperty("smart_device_flag")]
        public int smart_device_flag { get; set; }
        
        /// <summary>
        /// ユーザーシステム更新日付
        /// </summary>
        [JsonProperty("user_updated_date")]
        public string user_updated_date { get; set; }

        /// <summary>
        /// スマートユーザー制限変更日付
        /// </summary>
        [JsonProperty("smart_updated_date")]
        public string smart_updated_date { get; set; }

        /// <summary>
        /// パスワードポリシー
        /// </summary>
        [JsonProperty("password_policy")]
        public string password_policy { get; set; }
        /// <summary>
        /// 操作情報
        /// </summary>
        [JsonProperty("operation")]
        public Operation operation { get; set; }
    }
}
