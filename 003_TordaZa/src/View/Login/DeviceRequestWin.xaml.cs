/*
 * Collects a device registration request and sends it. The constructor fills a parameter object
 * from the caller's credentials and the shared local settings. The load handler fills in the model
 * name. The send button adds the model name, mail address and remarks, then calls the device
 * request API on a worker thread. A successful response closes the window with DialogResult true,
 * while a failed one shows the server message and leaves the window open for another try.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using TordaZa.Model.Parameters;
using TordaZa.Utils;

namespace TordaZa.View.Login
{
    /// <summary>
    ///  端末申請画面
    /// </summary>
    public partial class DeviceRequestWin
    {
        // 申請時のパラメータ
        private readonly DeviceRequestParameters _deviceRequestParameters;

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        /// <param name="userId">認証後ID</param>
        /// <param name="password">パスワード</param>
        /// <param name="domainUrl">ドメインURL</param>
        public DeviceRequestWin(string userId, string password, string domainUrl)
        {
            InitializeComponent();

            // Fields that do not depend on user input are set once here. Btn_Execute_Click writes
            // the device fields onto this same object on every send, so each new attempt
            // overwrites the values of the previous one.
            _deviceRequestParameters = new DeviceRequestParameters
            {
                webapi_key = LocalSetting.CommonInfo.webapi_key,
                access_system = LocalSetting.CommonInfo.access_system,
                user_id = userId,
                password = password,
                uuid = LocalSetting.CommonInfo.uuid,
                lang = LocalSetting.AppLanguage,
                domain = domainUrl
            };
        }

        /// <summary>
        /// 端末申請画面Load事件
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgsオブジェクト</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // 端末モデルの初期化
                txt_ModelName.Text = CommonUtils.GetTerminalVersion() + " (" + CommonUtils.GetOSAndServicePack() + ")";
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                // If either version lookup throws, the model name falls back to a fixed label so
                // the field still holds a value before sending.
                txt_ModelName.Text = @"Windows";
            }
        }

        /// <summary>
        /// 送信ボタンClick事件
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgsオブジェクト</param>
        private async void Btn_Execute_Click(object sender, RoutedEventArgs e)
        {
            // The whole grid is disabled while the request runs, so a second click cannot start a
            // parallel call. The finally block re-enables it on every exit path, including the
            // early return for an empty address.
            try
            {
                // クリックボタンは無効にセットする
                grid_Request.IsEnabled = false;

                // The tips information for the request is cleared.
                txb_RequestTips.Text = "";
                // メールアドレスの入力チェック
                if (string.IsNullOrWhiteSpace(txt_MailAddress.Text.Trim()))
                {
                    // メールアドレスのチップス情報は表示する
                    txb_MailAddressTips.Visibility = Visibility.Visible;
                    return;
                }

                // メールアドレスのチップス情報は非表示にする
                txb_MailAddressTips.Visibility = Visibility.Hidden;

                // 端末申請のパラメータを設定する
                _deviceRequestParameters.device_name = txt_ModelName.Text.Trim();
                // Only the model name and mail address are trimmed; the remark text is sent
                // exactly as typed.
                _deviceRequestParameters.device_email = txt_MailAddress.Text.Trim();
                _deviceRequestParameters.device_notes = txt_Remark.Text;

                // 端末申請のAPIを呼ぶ
                var deviceRequestTask = Task.Factory.StartNew(() =>
                {
                    // 端末申請TASKのリターン
                    return APIFunc.DeviceRequest(_deviceRequestParameters);
                });
                // The API call runs on a thread-pool task so the UI thread stays responsive, and
                // the await resumes on the UI thread, which lets the code below touch controls
                // directly.
                var deviceRequestResult = await deviceRequestTask;
                // A null result or missing status counts as neither success nor failure: no
                // message is shown and the window stays open.
                if (deviceRequestResult != null && deviceRequestResult.access_status != null)
                {
                    if (deviceRequestResult.access_status.success)
                    {
                        // ログイン状態は成功を設定する
                        DialogResult = true;
                        Close();
                    }
                    else
                    {
                        // APIエラーメッセージを表示する
                        txb_RequestTips.Text = deviceRequestResult.access_status.message;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the API call are only logged, so the user sees no message, and
                // the finally block re-enables the grid for a retry.
                LogUtil.Error(ex);
            }
            finally
            {
                grid_Request.IsEnabled = true;
            }
        }
    }
}
