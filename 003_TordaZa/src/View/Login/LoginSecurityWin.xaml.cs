/*
 * Handles the second authentication step: the user enters the code that was sent, and the window
 * checks it with the factor authentication API or asks for a new code. On success the returned
 * access token is written to both shared setting objects, and the app version is saved in the
 * SQLite config table under the security version key. BlnAuthenticated is then set and the window
 * closes with DialogResult true. On failure the server message is shown, and when the account is
 * locked both buttons stay disabled. Both handlers disable the grid during their call and
 * re-enable it in finally.
 */
using TordaZa.Model.Parameters;
using TordaZa.Utils;
using TordaZa.Utils.SQLite;
using TordaZa.ViewModel;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace TordaZa.View.Login
{
    /// <summary>
    /// 認証デバイスの情報を送る画面。
    /// </summary>
    public partial class LoginSecurityWin
    {
        /// <summary>
        /// If factor authは認証したならTRUE、認証していないならFALSEを設定する
        /// </summary>
        public bool BlnAuthenticated;

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        /// <param name="authMsg">2要素認証のメールアドレス</param>
        public LoginSecurityWin(string authMsg)
        {
            InitializeComponent();
            Title = "セキュアSAMBA";
            // 二要素認証のメール表示
            txb_AuthTitle.Text = authMsg;
        }

        /// <summary>
        /// 認証ボタンClick事件
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgsオブジェクト</param>
        private async void Btn_Authenticate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Disabling the grid blocks both buttons and the code field during a call. The
                // finally block re-enables it on every path, including the early return for an
                // empty code.
                grid_Security.IsEnabled = false;

                // ログインのエラー文言を非表示する
                txb_Tips.Text = "";
                // Authentication codeの入力チェック
                if (string.IsNullOrWhiteSpace(txt_AuthCode.Text.Trim()))
                {
                    // Authentication code auth_codeが空のメッセージを表示する
                    txb_Tips.Text = LocalSetting.GetLanguageResources("Login2_AuthCode_Input");
                    return;
                }

                // The trimmed code is copied into a local before the task starts because the
                // worker thread must not read a WPF text box.
                string authCode = txt_AuthCode.Text.Trim();

                // 二要素認証APIを呼ぶ
                var factorAuthTask = Task.Factory.StartNew(() =>
                {
                    // 二要素認証TASKのリターン
                    return APIFunc.FactorAuth(authCode, LocalSetting.DomainUrl);
                });
                // This resumes on the UI thread, so the text and buttons below can be set
                // directly.
                var factorAuthResult = await factorAuthTask;
                if (factorAuthResult != null && factorAuthResult.access_status != null)
                {
                    if (factorAuthResult.access_status.success)
                    {
                        // LocalSettingにaccess_tokenを保存する
                        LocalSetting.CommonInfo.access_token = factorAuthResult.access_token;
                        // The common settings and the logged-in user info both receive the same
                        // token, keeping the two in step.
                        LocalSetting.LoginUserInfo.access_token = factorAuthResult.access_token;
                        // The current app version is recorded under the security version key, and
                        // this only happens after a successful code check.
                        SQLiteUtil.SaveTbConfig(ViewTbConfig.SecurityVersionConfig, LocalSetting.AppVersion);
                        // 認証状態を可になる
                        BlnAuthenticated = true;
                        // ログイン結果を可に設定し、ウィンドウをクローズする
                        // If factor auth が成功
                        DialogResult = true;
                        Close();
                    }
                    else
                    {
                        // The flag is reset on every failure, so it reflects the result of the
                        // latest attempt.
                        BlnAuthenticated = false;
                        // The lock branch is taken when the lock flag is set or when the status
                        // code equals AccountLocked. Both branches show the same server message.
                        if (factorAuthResult.account_lock_status || (int)WebAPIHelper.ResultLogoutCodeEnum.AccountLocked == factorAuthResult.access_status.code)
                        {
                            // 2要素認証でロック時、ステータスエラーと合わせて端末ロックのエラーを表示する
                            txb_Tips.Text = factorAuthResult.access_status.message;
                            // 認証ボタンと再送ボタンを無効にする
                            Dispatcher.Invoke(new Action(delegate
                            {
                                // Once locked, these two buttons stay disabled, because the
                                // finally block re-enables only the grid, not the buttons inside
                                // it. No further attempts can be made from this window.
                                btn_Authenticate.IsEnabled = false;
                                btn_Resend.IsEnabled = false;
                            }));
                        }
                        else
                        {
                            // REST API失敗prompt
                            txb_Tips.Text = factorAuthResult.access_status.message;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                grid_Security.IsEnabled = true;
            }
        }

        /// <summary>
        /// 再送ボタンClick事件
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgsオブジェクト</param>
        private async void Btn_Resend_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The grid is disabled during the resend call and re-enabled in finally.
                grid_Security.IsEnabled = false;
                // ログインのエラー文言を非表示する
                txb_Tips.Text = "";
                // The request is rebuilt from the user id, password and other values kept in the
                // common settings, with an empty version, to ask the server for a new code.
                LoginFactorAuthParameters loginFactorAuth = new LoginFactorAuthParameters
                {
                    webapi_key = LocalSetting.CommonInfo.webapi_key,
                    access_system = LocalSetting.CommonInfo.access_system,
                    user_id = LocalSetting.CommonInfo.user_id,
                    password = LocalSetting.CommonInfo.password,
                    uuid = LocalSetting.CommonInfo.uuid,
                    lang = LocalSetting.AppLanguage,
                    domain = LocalSetting.DomainUrl,
                    version = ""
                };
                var resendFactorAuthTask = Task.Factory.StartNew(() =>
                {
                    // The call runs on a thread-pool task, and the await below resumes on the UI
                    // thread.
                    return APIFunc.GetFactorAuth(loginFactorAuth);
                });
                var resendFactorAuthResult = await resendFactorAuthTask;
                if (resendFactorAuthResult != null)
                {
                    // On success the old code is cleared so the user types the new one, and the
                    // server message is shown as confirmation.
                    if (resendFactorAuthResult.access_status.success)
                    {
                        // 二要素認証コードクリア
                        Dispatcher.Invoke(new Action(delegate { txt_AuthCode.Text = ""; }));
                        // Success Message display
                        txb_Tips.Text = resendFactorAuthResult.access_status.message;
                    }
                    else
                    {
                        // A failure whose code equals CodeSent also clears the entered code.
                        // The server message is shown for every failure.
                        if ((int)WebAPIHelper.LoginAuthEnum.CodeSent == resendFactorAuthResult.access_status.code)
                        {
                            // 二要素認証コードクリア
                            Dispatcher.Invoke(new Action(delegate { txt_AuthCode.Text = ""; }));
                        }

                        // API失敗Message display
                        txb_Tips.Text = resendFactorAuthResult.access_status.message;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, and the tips text stays as it was cleared above.
                LogUtil.Error(ex);
            }
            finally
            {
                // The grid is re-enabled on every exit, but buttons disabled by a lock are left as
                // they are.
                grid_Security.IsEnabled = true;
            }
        }
    }
}
