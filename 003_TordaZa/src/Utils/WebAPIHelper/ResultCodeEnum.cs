namespace TordaZa.Utils
{
    public partial class WebAPIHelper
    {
        /// <summary>
        /// enum ResultCodeEnum
        /// </summary>
        public enum ResultCodeEnum
        {
            /// <summary>
            /// 通信エラー
            /// </summary>
            server_error = 0,
            /// <summary>
            /// タイムアウト
            /// </summary>
            out_time = 19000,
            /// <summary>
            /// 成功
            /// </summary>
            success = 20000,

            /// <summary>
            /// アカウント不備
            /// </summary>
            error_acceess_denied = 40010,

            /// <summary>
            /// 二段階認証環境エラー
            /// </summary>
            error_parameter_missed = 40030,

            /// <summary>
            /// 二段階認証無効環境エラー
            /// </summary>
            error_parameter_error = 40031,

            /// <summary>
            /// 自動ログイン失敗エラー
            /// </summary>
            error_environment_status_error = 40032,
            /// <summary>
            /// 後でログイン失敗エラー
            /// </summary>
            error_auto_login_failed = 40231,
            /// <summary>
            /// デバイス認証遷移
            /// </summary>
            device_request = 40222,
            /// <summary>
            /// デバイス要求不許可
            /// </summary>
            device_request_denied = 40226,
            /// <summary>
            /// 同名のファイルが既にある (restore)
            /// </summary>
            errorconflict = 42204,
            /// <summary>
            /// 元のフォルダがない (restore)
            /// </summary>
            errornotfind = 42210,
            /// <summary>
            /// メンテナンス中エラー
            /// </summary>
            maintenance = 48501,
            /// <summary>
            /// 通信エラー
            /// </summary>
            error_server_error = 50000,

        }

        /// <summary>
        /// enum ResultLogoutCodeEnum
        /// </summary>
        public enum ResultLogoutCodeEnum
        {
            /// <summary>
            ///　アカウント無効
            /// </summary>
            AccountInvalid = 40103,

            /// <summary>
            /// アカウントロック
            /// </summary>
            AccountLocked = 40204,

            /// <summary>
            ///アクセス権限変更
            /// </summary>
            AccessChanged = 43202,

            /// <summary>
            /// パスワード変更
            /// </summary>
            PasswordChanged = 43203,

            /// <summary>
            /// アクセスタイムアウト
            /// </summary>
            AccessTimeOut = 40020,

            /// <summary>
            /// アカウント有効期限切れ
            /// </summary>
            AccountExpired = 40206,

            /// <summary>
            /// アカウント削除
            /// </summary>
            AccouneDeleted = 40038,

            /// <summary>
            /// ユーザーアカウント無効
            /// </summary>
            UserAccountInvalid = 40203,

            /// <summary>
            /// 環境停止
            /// </summary>
            EnivromentStop = 40032,

            /// <summary>
            /// プラン変更
            /// </summary>
            PlanChanged = 40039,

            /// <summary>
            /// IP認証許可されていない
            /// </summary>
            IPDenied = 40117,

            /// <summary>
            /// デバイス要求
            /// </summary>
            DeviceRequest = 40222,

            /// <summary>
            /// デバイス要求-管理者確認待ち
            /// </summary>
            DeviceRequestWaiting = 40224,

            /// <summary>
            /// デバイス要求-管理者拒否
            /// </summary>
            DeviceRequestDenied = 40226,

            /// <summary>
            /// デバイス要求-申請中上限ロック
            /// </summary>
            DeviceRequestLocked = 41301,

            /// <summary>
            /// アプリケーションの更新
            /// </summary>
            AppUpdate = 40040,

            /// <summary>
            /// メンテナンス、移行作業、緊急メンテナンス
            /// </summary>
            Maintenance = 48501,
        }

        /// <summary>
        /// enum AccountUpdateCodeEnum
        /// </summary>
        public enum AccountUpdateCodeEnum
        {
            //*旧アプリケーション・パスワードのエラー             
            //*新しいパスワードの値が空白の場合                  
            //*新しいパスワードが６文字以上、３２文字以下でない場合
            //*新しいパスワードに「0-9」と「a-z」と「A-Z」以外の文字が含まれている場合
            //*新しいパスワードと付与されたUserIDが同じな値だった場合  
            //　その為失敗を表示する
            SameToOldPassword = 41107,

            //*確認用パスワードの値が空白の場合はコード返し     
            //*新しいパスワードと確認用パスワードの値が違う場合  
            PasswordNotMatch = 41108,

            /// <summary>
            ///　新しいパスワードが空だった場合  
            /// </summary>
            PasswordNull = 41110,

            /// <summary>
            ///　確認用パスワードが空だった場合  
            /// </summary>
            PasswordConfirmNull = 41111,

            /// <summary>
            /// パスワードの桁数制限
            /// </summary>
            PasswordNumWrong = 41102,

            /// <summary>
            /// 古いパスワードUnicode一致
            /// </summary>
            PasswordNotRight = 41104,

            /// <summary>
            /// 特殊文字
            /// </summary>
            PasswordInvalidCharacter = 41109,

            /// <summary>
            /// パスワードの同一文字の出現
            /// </summary>
            PasswordHaveSameContent = 41103,

            /// <summary>
            /// パスワードの中にユーザーIDの出現
            /// </summary>
            PasswordHaveUserId = 41105,
        }
        /// <summary>
        /// enum EmailInfoEnum
        /// </summary>
        public enum EmailInfoEnum
        {
            /// <summary>
            /// 誤ったメールアドレス
            /// </summary>
            MailAddressIncorrect = 48001,
            /// <summary>
            /// 誤ったパラメータ
            /// </summary>
            ParameterError = 48002,
            /// <summary>
            /// データベースに登録済みのメールアドレス
            /// </summary>
            MailAddressExists = 48003
        }

        /// <summary>
        /// enum EmailParametersEnum
        /// </summary>
        public enum EmailParametersEnum
        {
            /// <summary>
            /// 新しいメールアドレス
            /// </summary>
            mailAddress,

            /// <summary>
            /// 古いのメールアドレス
            /// </summary>
            oldMailAddress,

            /// <summary>
            /// name
            /// </summary>
            emailName,
            /// <summary>
            /// company
            /// </summary>
            emailCompanyName,
            /// <summary>
            /// telephone
            /// </summary>
            emailPhone,
            /// <summary>
            /// memo
            /// </summary>
            emailNote,
        }

        /// <summary>
        /// enum FileNotExistEnum
        /// </summary>
        public enum FileNotExistEnum
        {
            /// <summary>
            ///　ファイルは不存在
            /// </summary>
            FileNotExist = 42701,
            /// <summary>
            ///　ドキュメントやフォルダが削除された
            /// </summary>
            PathNotExist = 40503,
            /// <summary>
            ///　アクセス不存在
            /// </summary>
            FileNoPermission = 42702,
        }
        /// <summary>
        /// enum PathNotExistEnum
        /// </summary>
        public enum PathNotExistEnum
        {
            /// <summary>
            /// ファイル削除
            /// </summary>
            FileDelete = 40503,
            /// <summary>
            /// パス通過検証エラー
            /// </summary>
            NotAccess = 40504,
            /// <summary>
            /// 共有解除済み
            /// </summary>
            UnShare = 42803,
            /// <summary>
            /// お気に入り削除済み
            /// </summary>
            UnFavorite = 42104,
            /// <summary>
            /// パス存在検証エラー
            /// </summary>
            ShortcutNoPath = 43322,
        }
        /// <summary>
        /// enum DownloadLinkEditEnum
        /// </summary>
        public enum DownloadLinkEditEnum
        {
            /// <summary>
            /// 誤ったダウンロードのパスワード
            /// </summary>
            PasswordError = 42052
        }

        /// <summary>
        /// This enum holds only the code for a sent sign-in verification code, and 46004 appears
        /// nowhere else in this file. Other codes here are repeated across enums: 40032, 40222, 40226
        /// and 48501 appear in both ResultCodeEnum and ResultLogoutCodeEnum, and 40503 appears in both
        /// FileNotExistEnum and PathNotExistEnum. Which member a raw server code maps to depends on the
        /// enum it is cast to. Editing one copy does not change the other. ResultCodeEnum's default
        /// value of 0 is server_error, so an unset result reads as a communication error.
        /// </summary>
        public enum LoginAuthEnum
        {
            /// <summary>
            ///　認証コード送りました
            /// </summary>
            CodeSent = 46004,
        }

        /// <summary>
        /// enum FileDeleteStatusEnum: delete_flag of a file list entry
        /// </summary>
        public enum FileDeleteStatusEnum
        {
            Deleted = 1
        }
    }
}
