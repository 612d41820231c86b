/*
 * Drives the sign-in window. It restores saved credentials from the local SQLite store, validates
 * the three input fields, and signs the user in. When the network is up it calls the web API; when
 * it is not, it checks locally cached user rows. Online result codes lead to the success,
 * device-approval, maintenance or error paths, and success can be followed by a two-factor dialog.
 * A separate cooperation path opens a browser link and waits on a local HttpListener for a
 * redirect that carries the user id and relay state. Each successful path fills LocalSetting,
 * stores the domain and save-login choice, opens MainWindow and closes this window.
 */
using TordaZa.Model.Parameters;
using TordaZa.Model.WebResult;
using TordaZa.Utils;
using TordaZa.Utils.SQLite;
using TordaZa.View.WinView;
using TordaZa.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static TordaZa.Utils.WebAPIHelper;

namespace TordaZa.View.Login
{
    /// <summary>
    /// Interaction logic for LoginWin.xaml
    /// </summary>
    public partial class LoginWin : Window
    {
        /// <summary>
        /// Login-type argument from the caller. It is either a plain LoginTypeEnum number, such as
        /// the auto-login value, or "type|payload", where a maintenance type is followed by a
        /// Base64 message. Window_Loaded reads it to decide between the maintenance notice and
        /// auto-login.
        /// </summary>
        public string _loginType = "";
        /// <summary>
        /// Save-login flag, held as the string form of TrueEnum's int value. GetUserLogin reads it
        /// from config, each successful login rewrites it, and it must equal the True string before
        /// an auto-login runs.
        /// </summary>
        private string _saveLoginInfo = "";
        /// <summary>
        /// Listener for the cooperation redirect. Only one is held, because StartHttpListener stops
        /// the previous one before replacing it. It is stopped on timeout, or after the reply to
        /// the browser is written.
        /// </summary>
        private HttpListener _redirectListener;


        /// <summary>
        /// Prefills the fields, focuses the first empty one and resets the file view type. The
        /// upgrade button shows only when the network is up and an earlier upgrade offer was
        /// declined. Auto-login and the maintenance notice wait for Window_Loaded.
        /// </summary>
        public LoginWin(string loginType)
        {
            InitializeComponent();
            _loginType = loginType;
            // Shows the fixed suffix that follows the typed domain. For example, with UrlExtension
            // "abc" the label reads ".abc.com".
            txb_DomainName.Text = "." + LocalSetting.UrlExtension + ".com";
            // Must run before the focus choice below, because focus depends on which fields this
            // fills.
            GetUserLogin();
            if (string.IsNullOrWhiteSpace(txt_Domain.Text))
            {
                txt_Domain.Focus();
            }
            else if(string.IsNullOrWhiteSpace(txt_LoginUser.Text))
            {
                txt_LoginUser.Focus();
            }
            else
            {
                txt_Password.Focus();
            }
            // Resets to the default list view; after login GetUserConfig may replace it with the
            // user's stored choice.
            LocalSetting.FileViewType = ViewTypeEnum.list.ToString();
            if (CommonUtils.IsNetworkConnected() && LocalSetting.IsUpgradeCanceled)
            {
                btn_Upgrade.Visibility = Visibility.Visible;
            }
            else
            {
                btn_Upgrade.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Restores the save-login checkbox. When saving is on it also fills the domain, user name
        /// and password from the first cached user row. With no config row nothing is filled. With
        /// saving off, or no cached user row, only the domain from LocalSetting is filled. Errors
        /// are logged and the fields stay as they are.
        /// </summary>
        private void GetUserLogin()
        {
            try
            {
                DataTable dtLastOnceUser = SQLiteUtil.GetTbConfig(ViewTbConfig.SaveLoginInfoConfig);
                if (dtLastOnceUser != null && dtLastOnceUser.Rows.Count > 0)
                {
                    _saveLoginInfo = dtLastOnceUser.Rows[0]["config_value"].ToString();
                    // The flag is compared as text, so only the exact string of TrueEnum.True's
                    // number counts as on.
                    if (((int)TrueEnum.True).ToString() == _saveLoginInfo)
                    {
                        ckb_SaveFlag.IsChecked = true;
                        DataTable dtOnceUser = SQLiteUtil.GetTbUser("", "", "", -1);
                        if (dtOnceUser != null && dtOnceUser.Rows.Count > 0)
                        {
                            txt_Domain.Text = dtOnceUser.Rows[0]["domain"].ToString();
                            // Prefers the display name stored at the last login and falls back to
                            // the stored user id when that name is blank.
                            if (string.IsNullOrWhiteSpace(dtOnceUser.Rows[0]["login_name_show"].ToString()))
                            {
                                txt_LoginUser.Text = dtOnceUser.Rows[0]["user_id"].ToString();
                            }
                            else
                            {
                                txt_LoginUser.Text = dtOnceUser.Rows[0]["login_name_show"].ToString();
                            }
                            // The stored password goes into the box so that Window_Loaded finds
                            // all three fields filled and can auto-login.
                            txt_Password.Password = dtOnceUser.Rows[0]["password"].ToString();
                        }
                        else
                        {
                            txt_Domain.Text = LocalSetting.Domain;
                        }
                    }
                    else
                    {
                        ckb_SaveFlag.IsChecked = false;
                        txt_Domain.Text = LocalSetting.Domain;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Runs after the window is shown. A login type containing '|' only triggers the
        /// maintenance notice, never auto-login. Otherwise auto-login runs only when all three
        /// fields are filled, the type is the auto-login value and the saved flag is True, so a
        /// restored password is needed.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Activate();
                if (!string.IsNullOrEmpty(_loginType) && _loginType.Contains("|"))
                {
                    // Contains('|') guarantees at least two parts. The first is the type number
                    // and the second the Base64-encoded maintenance message.
                    string[] types = _loginType.Split('|');
                    if (((int)LoginTypeEnum.Maintenance).ToString() == types[0])
                    {
                        ShowMaintenance(CommonUtils.Base64Decode(types[1], null));
                    }
                }
                else if (!string.IsNullOrEmpty(txt_Domain.Text.Trim()) && !string.IsNullOrEmpty(txt_LoginUser.Text.Trim()) && !string.IsNullOrEmpty(txt_Password.Password))
                {
                    if (((int)LoginTypeEnum.AutoLogin).ToString() == _loginType)
                    {
                        //　自動ログイン
                        if (((int)TrueEnum.True).ToString() == _saveLoginInfo)
                        {
                            Login(true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// Formats a maintenance notice and shows it in a modal box. Lines wrapped in '#?' markers
        /// hold a time range in Tokyo Standard Time and are rewritten in local time; other lines
        /// pass through unchanged. Blank input shows nothing. If anything throws, the raw text goes
        /// into the tips label instead.
        /// </summary>
        private void ShowMaintenance(string maintenanceMsg)
        {
            try
            {
                if (string.IsNullOrEmpty(maintenanceMsg))
                {
                    return;
                }
                // Turns the two-character text backslash-n into a real newline, so messages that
                // arrive with escaped breaks still split into rows.
                maintenanceMsg = maintenanceMsg.Replace("\\n", "\n");
                // Splitting on each character of Environment.NewLine treats '\r' and '\n'
                // separately, so a CRLF yields an empty row between lines; the empty check below
                // drops those rows.
                var maintenanceMsgArray = maintenanceMsg.Split(Environment.NewLine.ToCharArray());
                string maintenanceMsgShow = "";
                foreach (var msgRow in maintenanceMsgArray)
                {
                    if (string.IsNullOrEmpty(msgRow))
                    {
                        continue;
                    }
                    // A row such as "#?S～E#?" holds a start S and an optional end E separated by
                    // the full-width tilde. The result reads "start～end", with the start as
                    // "yyyy-MM-dd HH:mm" and the end as "HH:mm". With no end part, et stays empty
                    // and the row ends with the tilde.
                    if (msgRow.StartsWith("#?") && msgRow.EndsWith("#?"))
                    {
                        var timeArray = msgRow.Replace("#?", "").Split('～');
                        string st = CommonUtils.TimeConvertToLocal(timeArray[0], "Tokyo Standard Time");
                        string et = "";
                        if (timeArray.Length > 1)
                        {
                            et = CommonUtils.TimeConvertToLocal(timeArray[1], "Tokyo Standard Time");
                        }
                        // If a converted value does not parse as a DateTime, the converted string
                        // is shown as it is.
                        if (DateTime.TryParse(st, out DateTime date1))
                        {
                            st = date1.ToString("yyyy-MM-dd HH:mm");
                        }
                        if (DateTime.TryParse(et, out DateTime date2))
                        {
                            et = date2.ToString("HH:mm");
                        }
                        maintenanceMsgShow += st + "～" + et + "\n";
                    }
                    else
                    {
                        maintenanceMsgShow += msgRow + "\n";
                    }
                }
                // Shows the text centered with a minimum width of 350. ShowDialog blocks until the
                // user closes the box, so when Dologin reaches this through Dispatcher.Invoke its
                // worker thread waits too.
                MessageBoxCustomWin messageBoxCustomWin = new MessageBoxCustomWin(this, maintenanceMsgShow, LocalSetting.GetLanguageResources("Maintenance_Title"), MessageBoxButtonEnum.OK)
                {
                    MinWidth = 350,
                    txt_content = { TextAlignment = TextAlignment.Center }
                };
                messageBoxCustomWin.ShowDialog();
            }
            catch (Exception ex)
            {
                txb_Tips.Text = maintenanceMsg;
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Enter moves focus to the user box and places the caret after any existing text. Setting
        /// Handled keeps the key from going further.
        /// </summary>
        private void Txt_Domain_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                txt_LoginUser.Focus();
                if (txt_LoginUser.Text.Length > 0)
                {
                    txt_LoginUser.SelectionStart = txt_LoginUser.Text.Length;
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enter moves focus on to the password box.
        /// </summary>
        private void Txt_LoginUser_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                txt_Password.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enter in the password box starts a manual login, the same as pressing the login button.
        /// </summary>
        private void Txt_Password_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Login(false);
            }
        }

        /// <summary>
        /// リソースファイルから単語を取得
        /// </summary>
        /// <param name="msgTitle"></param>
        /// <returns></returns>
        private string GetResourceMsg(string msgTitle)
        {
            try
            {
                // FindResource throws when the key is missing, and the catch turns that into an
                // empty tip.
                return FindResource(msgTitle).ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// The button always starts a manual login, so the auto-login version check and last-login
        /// date are skipped.
        /// </summary>
        private void Btn_Login_Click(object sender, RoutedEventArgs e)
        {
            Login(false);
        }

        /// <summary>
        /// Checks that domain, user and password are not blank, and swaps each field's outline. On
        /// failure the outer border gets thickness 1 and the box's own border 0; on success it is
        /// the reverse. Only the first failing field's tip is shown, because each tip is written
        /// only while the label is still empty. On failure it returns false and moves focus to the
        /// domain box if that is blank, otherwise to the user box, even when only the password is
        /// missing.
        /// </summary>
        private bool ValidateInput()
        {
            txb_Tips.Text = "";
            bool operateFlag = false;
            if (string.IsNullOrWhiteSpace(txt_Domain.Text))
            {
                bd_Domain.BorderThickness = new Thickness(1);
                txt_Domain.BorderThickness = new Thickness(0);
                operateFlag = true;
                if (string.IsNullOrEmpty(txb_Tips.Text))
                {
                    txb_Tips.Text = GetResourceMsg("Login_DomainTip");
                }
            }
            else
            {
                bd_Domain.BorderThickness = new Thickness(0);
                txt_Domain.BorderThickness = new Thickness(1);
            }
            if (string.IsNullOrWhiteSpace(txt_LoginUser.Text))
            {
                bd_LoginUser.BorderThickness = new Thickness(1);
                txt_LoginUser.BorderThickness = new Thickness(0);
                operateFlag = true;
                if (string.IsNullOrEmpty(txb_Tips.Text))
                {
                    txb_Tips.Text = GetResourceMsg("Login_UserIDTip");
                }
            }
            else
            {
                bd_LoginUser.BorderThickness = new Thickness(0);
                txt_LoginUser.BorderThickness = new Thickness(1);
            }
            if (string.IsNullOrWhiteSpace(txt_Password.Password))
            {
                bd_Password.BorderThickness = new Thickness(1);
                txt_Password.BorderThickness = new Thickness(0);
                operateFlag = true;
                if (string.IsNullOrEmpty(txb_Tips.Text))
                {
                    txb_Tips.Text = GetResourceMsg("Login_PasswordTip");
                }
            }
            else
            {
                bd_Password.BorderThickness = new Thickness(0);
                txt_Password.BorderThickness = new Thickness(1);
            }
            if (operateFlag)
            {
                if (string.IsNullOrWhiteSpace(txt_Domain.Text))
                {
                    txt_Domain.Focus();
                }
                else
                {
                    txt_LoginUser.Focus();
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// ログイン処理
        /// </summary>
        private async void Login(bool autoLogin)
        {
            // Validates, locks the form, then logs in offline when there is no network and online
            // otherwise. On success it marks the session as logged in, loads the user's view
            // settings, opens MainWindow and closes this window. The finally block always unlocks
            // the form and focuses the password, including after the early returns. Exceptions are
            // shown to the user in a message box.
            try
            {
                if (!ValidateInput())
                {
                    return;
                }
                // Locks the form and shows the busy panel; the finally block undoes both whichever
                // path is taken.
                grid_Login.IsEnabled = false;
                btn_Setting.IsEnabled = false;
                spk_Login.Visibility = Visibility.Visible;
                string userId = txt_LoginUser.Text.ToString().Trim();
                string password = txt_Password.Password.ToString().Trim();
                // Stored before the login call, because LoginSuccess and DoLoginOffline's config
                // writes read LocalSetting.Domain.
                LocalSetting.Domain = txt_Domain.Text.ToString().Trim();

                bool loginFlag;
                if (!CommonUtils.IsNetworkConnected())
                {
                    // The worker thread at once hands the call back to the UI thread through
                    // Dispatcher.Invoke, so DoLoginOffline really runs on the UI thread. It needs
                    // that thread to show its confirmation dialog and read the checkbox.
                    loginFlag = await Task<bool>.Factory.StartNew(() =>
                    {
                        return this.Dispatcher.Invoke(() =>
                        {
                            return DoLoginOffline(userId, password, LocalSetting.Domain);
                        });
                    });
                    // Offline mode is set only after an offline login succeeds; the online branch
                    // clears it before its attempt.
                    if (loginFlag)
                        LocalSetting.IsOffline = true;
                }
                else
                {
                    LocalSetting.IsOffline = false;
                    string lastManualLoginDate = "";
                    // The auth-login flag asks the server for an automatic login. It stays true
                    // only for an auto-login whose stored security version equals this app's
                    // version. An empty version table clears it, but a null table leaves it set.
                    bool authLoginFlag = autoLogin;
                    if (autoLogin)
                    {
                        // 最終ログイン日を取得
                        DataTable dtUser = SQLiteUtil.GetTbUser(userId, LocalSetting.Domain, "", -1);
                        if (dtUser != null && dtUser.Rows.Count > 0)
                        {
                            lastManualLoginDate = dtUser.Rows[0]["last_manual_login_date"].ToString();
                        }
                        // Version取得
                        DataTable dtVersion = SQLiteUtil.GetTbConfig(ViewTbConfig.SecurityVersionConfig);
                        if (dtVersion != null)
                        {
                            if (dtVersion.Rows.Count > 0)
                            {
                                if (LocalSetting.AppVersion != dtVersion.Rows[0]["config_value"].ToString())
                                {
                                    authLoginFlag = false;
                                }
                            }
                            else
                            {
                                authLoginFlag = false;
                            }
                        }
                    }
                    else
                    {
                        authLoginFlag = false;
                    }

                    // Dologin runs on a pool thread and reaches the UI only through
                    // Dispatcher.Invoke. When it returns false it has already written a tip or
                    // shown a dialog.
                    loginFlag = await Task<bool>.Factory.StartNew(() =>
                    {
                        return Dologin(userId, password, lastManualLoginDate, authLoginFlag, "");
                    });
                    // オンラインでログインに成功して2段階認証が必要な場合
                    if (loginFlag && (LocalSetting.LoginUserInfo.login_auth_flag == 1))
                    {
                        LoginSecurityWin loginSecurity = new LoginSecurityWin(LocalSetting.LoginUserInfo.login_auth_msg)
                        {
                            Owner = this
                        };
                        loginSecurity.ShowDialog();
                        if (!loginSecurity.BlnAuthenticated)
                        {
                            return;
                        }
                    }
                }
                if (loginFlag)
                {
                    LocalSetting.IsLogOut = false;
                    // Must follow the login, because GetUserConfig reads rows by
                    // LocalSetting.OfflineKeyUser, which both login paths assign.
                    GetUserConfig();
                    MainWindow mainWindow = new MainWindow();
                    mainWindow.Show();
                    Close();
                }
                return;
            }
            catch (Exception ex)
            {
                // Failures in the steps above are shown to the user rather than only logged.
                LocalSetting.MessageBoxShow(ex);
            }
            finally
            {
                grid_Login.IsEnabled = true;
                btn_Setting.IsEnabled = true;
                spk_Login.Visibility = Visibility.Hidden;
                txt_Password.Focus();
            }
        }

        /// <summary>
        /// Loads the user's stored config rows into a dictionary, keeping the first value when a
        /// key repeats. It then applies FileViewType, falling back to the list view when that key
        /// is absent. With no rows the constructor's value stays. Errors are logged.
        /// </summary>
        private void GetUserConfig()
        {
            try
            {
                DataTable dtUserConfig = SQLiteUtil.GetTbUserConfig(LocalSetting.OfflineKeyUser, "");
                if (dtUserConfig != null && dtUserConfig.Rows.Count > 0)
                {
                    Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
                    for (int i = 0; i < dtUserConfig.Rows.Count; i++)
                    {
                        if (!keyValuePairs.ContainsKey(dtUserConfig.Rows[i]["config_key"].ToString()))
                        {
                            keyValuePairs.Add(dtUserConfig.Rows[i]["config_key"].ToString(), dtUserConfig.Rows[i]["config_value"].ToString());
                        }
                    }
                    LocalSetting.FileViewType = keyValuePairs.ContainsKey("FileViewType") ? keyValuePairs["FileViewType"] : ViewTypeEnum.list.ToString();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// オフライン時のログイン処理
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="password"></param>
        /// <param name="domain"></param>
        /// <returns></returns>
        private bool DoLoginOffline(string userId, string password, string domain)
        {
            // Two lookups give two different tips. If no row is cached for this user and domain,
            // the no-user tip is shown. If a row exists but the password does not match, the
            // not-match tip is shown. A match first asks for confirmation, and Cancel returns
            // false before any setting changes.
            try
            {
                DataTable dtUser = SQLiteUtil.GetTbUser(userId, domain, "", -1);
                if (dtUser != null && dtUser.Rows.Count > 0)
                {
                    DataTable dtOfflineUser = SQLiteUtil.LoginOffline(userId, password, domain);
                    if (dtOfflineUser != null && dtOfflineUser.Rows.Count > 0)
                    {
                        MessageBoxCustomWin messageBoxCustom = new MessageBoxCustomWin(this, LocalSetting.GetLanguageResources("Offline_LoginTip"), "", MessageBoxButtonEnum.OKCancel);
                        // ShowDialog returns a nullable bool. Only an explicit false counts as
                        // refusal, so a null result carries on with the login.
                        if (messageBoxCustom.ShowDialog() == false)
                        {
                            return false;
                        }
                        LocalSetting.Domain = domain;
                        LocalSetting.CommonInfo.user_id = userId;
                        LocalSetting.CommonInfo.password = password;
                        // key_user must be an integer text. A non-numeric value throws here, and
                        // the outer catch logs it and returns false.
                        LocalSetting.OfflineKeyUser = int.Parse(dtOfflineUser.Rows[0]["key_user"].ToString());
                        SQLiteUtil.UpateTbUserLoginTime(LocalSetting.OfflineKeyUser, "", userId);
                        // A level that does not parse leaves user_level at 0. Each flag column is
                        // true only when its text is exactly "1".
                        int.TryParse(dtOfflineUser.Rows[0]["user_level"].ToString(), out int user_level);
                        LocalSetting.LoginUserInfo = new LoginResultModel()
                        {
                            user_num = dtOfflineUser.Rows[0]["user_num"].ToString(),
                            user_name = dtOfflineUser.Rows[0]["user_name"].ToString(),
                            company_name = dtOfflineUser.Rows[0]["company_name"].ToString(),
                            user_level = user_level,
                            ai_search_flag = dtOfflineUser.Rows[0]["ai_search_flag"].ToString()=="1",
                            full_search_flag = dtOfflineUser.Rows[0]["full_search_flag"].ToString()=="1",
                            version_flag = dtOfflineUser.Rows[0]["version_flag"].ToString()=="1",
                            ad_ldap_evn_flag = dtOfflineUser.Rows[0]["ad_ldap_evn_flag"].ToString()=="1",
                            last_manual_login_date = dtOfflineUser.Rows[0]["last_manual_login_date"].ToString(),
                            user_id = dtOfflineUser.Rows[0]["user_id"].ToString(),
                            user_mail_address = dtOfflineUser.Rows[0]["user_mail_address"].ToString(),
                            login_name_show = userId
                        };
                        // A blank cached user_id falls back to the typed id, so CommonInfo always
                        // gets a value.
                        if (string.IsNullOrWhiteSpace(LocalSetting.LoginUserInfo.user_id))
                        {
                            LocalSetting.LoginUserInfo.user_id = userId;
                        }
                        LocalSetting.CommonInfo.user_id = LocalSetting.LoginUserInfo.user_id;
                        // Upserts the Domain config row: it is updated only when the stored value
                        // differs, and inserted when it is missing.
                        DataTable dtDomain = SQLiteUtil.GetTbConfig("Domain");
                        if (dtDomain != null && dtDomain.Rows.Count > 0)
                        {
                            if (LocalSetting.Domain != dtDomain.Rows[0]["config_value"].ToString())
                            {
                                SQLiteUtil.UpateTbConfig("Domain", LocalSetting.Domain);
                            }
                        }
                        else
                        {
                            SQLiteUtil.InsertTbConfig("Domain", LocalSetting.Domain);
                        }
                        // Stores the checkbox state as the save-login flag. Errors writing it are
                        // ignored, so they do not turn a successful login into a failure.
                        this.Dispatcher.Invoke(() =>
                        {
                            try
                            {
                                if (ckb_SaveFlag.IsChecked == true)
                                {
                                    _saveLoginInfo = ((int)TrueEnum.True).ToString();
                                }
                                else
                                {
                                    _saveLoginInfo = ((int)TrueEnum.False).ToString();
                                }
                                SQLiteUtil.SaveTbConfig(ViewTbConfig.SaveLoginInfoConfig, _saveLoginInfo);
                            }
                            catch
                            {

                            }
                        });
                        return true;
                    }
                    else
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            txb_Tips.Text = LocalSetting.GetLanguageResources("Offline_LoginNotMatch");
                        });
                        return false;
                    }
                }
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        txb_Tips.Text = LocalSetting.GetLanguageResources("Offline_LoginNoUser");
                    });
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including in the dialog or the database calls, counts as a failed
                // login.
                LogUtil.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// オンライン時のログイン処理
        /// </summary>
        /// <returns></returns>
        private bool Dologin(string userId, string password, string lastManualLoginDate, bool authLoginFlag, string relayState)
        {
            // Sends the login request and maps the numeric result code to a ResultCodeEnum name.
            // Only "success" returns true, after LoginSuccess has stored the session. The device
            // cases open the device-approval flow, auto-login failure clears the password, and
            // maintenance shows the notice. Any other code shows the server message. A null result
            // or missing status is treated as a lost network connection.
            try
            {
                LoginRequestModel requestModel = new LoginRequestModel()
                {
                    parameters = new LoginParameters()
                    {
                        webapi_key = LocalSetting.CommonInfo.webapi_key,
                        access_system = LocalSetting.CommonInfo.access_system,
                        user_id = userId,
                        password = password,
                        uuid = LocalSetting.CommonInfo.uuid,
                        lang = LocalSetting.AppLanguage,
                        domain = LocalSetting.DomainUrl,
                        last_manual_login_date = lastManualLoginDate,
                        auth_login_flag = authLoginFlag
                    }
                };
                // relay_state is added only for cooperation logins, which pass the value echoed
                // back by the redirect.
                if (!string.IsNullOrEmpty(relayState))
                {
                    requestModel.parameters.relay_state = relayState;
                }
                LoginResultModel result = APIFunc.Login(requestModel);
                if (result != null && result.access_status != null)
                {
                    // Enum.GetName returns null for a code with no matching member, and that falls
                    // through to the default case.
                    switch (Enum.GetName(typeof(ResultCodeEnum), (int)result.access_status.code.Value))
                    {
                        case "success":
                            LoginSuccess(userId, password, result, relayState);
                            return true;
                        case "device_request":
                            this.Dispatcher.Invoke(() =>
                            {
                                DeviceRequest(userId, password, LocalSetting.DomainUrl);
                            });
                            return false;
                        case "device_request_denied":
                            this.Dispatcher.Invoke(() =>
                            {
                                // The denied dialog offers to request approval again;
                                // DeviceRequest runs only when the dialog returns true.
                                bool showFlag = LocalSetting.MessageBoxCustomShow(this,LocalSetting.GetLanguageResources("DeviceRequest_DeniedMsg"), "", MessageBoxButtonEnum.None, LocalSetting.GetLanguageResources("Btn_Msg_OK"), LocalSetting.GetLanguageResources("Btn_Msg_Cancel"));
                                if (showFlag)
                                {
                                    DeviceRequest(userId, password, LocalSetting.DomainUrl);
                                }
                            });
                            return false;
                        case "error_auto_login_failed":
                            this.Dispatcher.Invoke(() =>
                            {
                                // The saved password was rejected, so it is cleared and the server
                                // message shown in its place.
                                txt_Password.Password = "";
                                txb_Tips.Text = result.access_status.message;
                            });
                            return false;
                        case "maintenance":
                            this.Dispatcher.Invoke(() =>
                            {
                                ShowMaintenance(result.access_status.message);
                            });
                            return false;
                        default:
                            this.Dispatcher.Invoke(() =>
                            {
                                txb_Tips.Text = result.access_status.message;
                            });
                            return false;
                    }
                }
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        txb_Tips.Text = FindResource("Msg_NetworkUnConnected").ToString();
                    });
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// ログイン成功时
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="password"></param>
        /// <param name="loginResult"></param>
        private void LoginSuccess(string userId, string password, LoginResultModel loginResult, string relayState)
        {
            // Runs on Dologin's worker thread. A blank server user_id is replaced by the typed id
            // before it goes into CommonInfo, while login_name_show keeps the typed name.
            if (string.IsNullOrWhiteSpace(loginResult.user_id))
            {
                loginResult.user_id = userId;
            }
            LocalSetting.CommonInfo.user_id = loginResult.user_id;
            LocalSetting.CommonInfo.password = password;
            LocalSetting.CommonInfo.access_token = loginResult.access_token;
            loginResult.login_name_show = userId;
            LocalSetting.LoginUserInfo = loginResult;
            // A blank typed id happens on the cooperation path, where nothing is typed. In that
            // case the server's user_id becomes the cache key and the password is stored blank.
            if (string.IsNullOrWhiteSpace(userId))
            {
                userId = loginResult.user_id;
                password = "";
            }
            // Saves the user row, then reads it back with the same id, domain and password to get
            // its key_user for OfflineKeyUser. If no row comes back, the previous key stays.
            SQLiteUtil.SaveTbUser(userId, password, LocalSetting.Domain, loginResult);
            DataTable dtUser = SQLiteUtil.GetTbUser(userId, LocalSetting.Domain, password, -1);
            if (dtUser != null && dtUser.Rows.Count > 0)
            {
                LocalSetting.OfflineKeyUser = int.Parse(dtUser.Rows[0]["key_user"].ToString());
            }
            DataTable dtDomain = SQLiteUtil.GetTbConfig("Domain");
            if (dtDomain != null && dtDomain.Rows.Count > 0)
            {
                if (LocalSetting.Domain != dtDomain.Rows[0]["config_value"].ToString())
                {
                    SQLiteUtil.UpateTbConfig("Domain", LocalSetting.Domain);
                }
            }
            else
            {
                SQLiteUtil.InsertTbConfig("Domain", LocalSetting.Domain);
            }
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    // A cooperation login, marked by a non-empty relayState, always stores False,
                    // so nothing is restored next time even if the box was checked.
                    if (ckb_SaveFlag.IsChecked == true && string.IsNullOrWhiteSpace(relayState))
                    {
                        _saveLoginInfo = ((int)TrueEnum.True).ToString();
                    }
                    else
                    {
                        _saveLoginInfo = ((int)TrueEnum.False).ToString();
                    }
                    SQLiteUtil.SaveTbConfig(ViewTbConfig.SaveLoginInfoConfig, _saveLoginInfo);
                }
                catch
                {

                }
            });
        }

        /// <summary>
        /// 端末認証
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="password"></param>
        /// <param name="domainUrl"></param>
        private void DeviceRequest(string userId, string password, string domainUrl)
        {
            // Opens the device-approval window. When it returns true, the user is told to wait for
            // approval. Errors are ignored, and the login window stays open either way.
            try
            {
                DeviceRequestWin deviceRequestWin = new DeviceRequestWin(userId, password, domainUrl);
                if (deviceRequestWin.ShowDialog() == true)
                {
                    LocalSetting.MessageBoxCustomShow(this, LocalSetting.GetLanguageResources("DeviceRequest_WaitMsg"), "", MessageBoxButtonEnum.OK, "", "");
                }
            }
            catch
            {

            }
        }
     
        private void Btn_Setting_Click(object sender, RoutedEventArgs e)
        {
            // Opens the proxy settings window modally, owned by this window.
            ProxyWin proxyWin = new ProxyWin()
            {
                Owner = this
            };
            proxyWin.ShowDialog();
        }

        private async void Btn_Upgrade_Click(object sender, RoutedEventArgs e)
        {
            // Asks the API for the latest version on a worker thread while the form is locked.
            // When a download URL comes back, the user chooses between updating now and later.
            // Updating now hides this window and starts the update. Later marks the upgrade as
            // canceled and records the offered version. A failed status shows its message, and no
            // result shows the no-network tip.
            try
            {
                grid_Login.IsEnabled = false;
                btn_Setting.IsEnabled = false;
                spk_Login.Visibility = Visibility.Visible;

                // 更新情報取得
                AppVersionCheckResultModel resultModel = await Task<AppVersionCheckResultModel>.Factory.StartNew(() =>
                {
                    return APIFunc.AppVersionCheck();
                });
                if (resultModel != null && resultModel.access_status != null)
                {
                    if (resultModel.access_status.success)
                    {
                        if (!string.IsNullOrWhiteSpace(resultModel.download_url))
                        {
                            string strContent = LocalSetting.GetLanguageResources("Msg_UpdateTip").Replace("\\n", "\n");
                            var upgradeControlWin = new UpgradeControlWin(null, strContent, LocalSetting.GetLanguageResources("Win_Title"), MessageBoxButtonEnum.None, LocalSetting.GetLanguageResources("Btn_Msg_UpdateNow"), LocalSetting.GetLanguageResources("Btn_Msg_UpdateNextTime"))
                            {
                                // バージョン情報
                                UpgradeVersion = resultModel.latest_version,
                                UpgradeCancel = true,
                                MinWidth = 400,
                                ShowInTaskbar = true
                            };
                            if (upgradeControlWin.ShowDialog() == true)
                            {
                                Hide();
                                LocalSetting.AppUpdate(resultModel.download_url, resultModel.upgrade_type);
                            }
                            else
                            {
                                // The declined version is written only when it differs from the
                                // stored one, so declining the same version again writes nothing.
                                LocalSetting.IsUpgradeCanceled = true;
                                // 当前提示过的升级版本
                                string currentVersion = "";
                                DataTable dtVersion = SQLiteUtil.GetTbConfig(ViewTbConfig.CancelUpgradeVersionConfig);
                                if (dtVersion != null && dtVersion.Rows.Count > 0)
                                {
                                    currentVersion = dtVersion.Rows[0]["config_value"].ToString();
                                }
                                if (string.IsNullOrEmpty(currentVersion) || currentVersion != resultModel.latest_version)
                                {
                                    SQLiteUtil.SaveTbConfig(ViewTbConfig.CancelUpgradeVersionConfig, resultModel.latest_version);
                                }
                            }
                        }
                    }
                    else
                    {
                        // After the await this code is already on the UI thread, so Invoke just
                        // runs the lambda inline.
                        this.Dispatcher.Invoke(() =>
                        {
                            txb_Tips.Text = resultModel.access_status.message;
                        });
                        return;
                    }
                }
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        txb_Tips.Text = FindResource("Msg_NetworkUnConnected").ToString();
                    });
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                grid_Login.IsEnabled = true;
                btn_Setting.IsEnabled = true;
                spk_Login.Visibility = Visibility.Hidden;
            }
        }

        private async void Btn_CooperationLogin_Click(object sender, RoutedEventArgs e)
        {
            // Signs in through an external service. Only the domain is required; the user,
            // password and save flag are cleared, and the attempt stops when there is no network.
            // LoginCooperationWin supplies the redirect URI, link and relay state. For the one
            // cooperation type handled, a local listener waits up to five minutes for the browser
            // callback. The callback's code, relay state and user id then drive an online login
            // with an empty password. Any other type leaves loginFlag false, so the window just
            // unlocks.
            try
            {
                txb_Tips.Text = "";
                if (string.IsNullOrWhiteSpace(txt_Domain.Text))
                {
                    bd_Domain.BorderThickness = new Thickness(1);
                    txt_Domain.BorderThickness = new Thickness(0);
                    txb_Tips.Text = GetResourceMsg("Login_DomainTip");
                    return;
                }
                bd_Domain.BorderThickness = new Thickness(0);
                txt_Domain.BorderThickness = new Thickness(1);
                grid_Login.IsEnabled = false;
                btn_Setting.IsEnabled = false;
                spk_Login.Visibility = Visibility.Visible;
                txt_LoginUser.Text = "";
                bd_LoginUser.BorderThickness = new Thickness(0);
                txt_LoginUser.BorderThickness = new Thickness(1);
                txt_Password.Password = "";
                bd_Password.BorderThickness = new Thickness(0);
                txt_Password.BorderThickness = new Thickness(1);
                // Unchecked so this login keeps no credentials; LoginSuccess also stores False
                // whenever a relay state is present.
                ckb_SaveFlag.IsChecked = false;
                LocalSetting.Domain = txt_Domain.Text.ToString().Trim();

                bool loginFlag = false;
                if (!CommonUtils.IsNetworkConnected())
                {
                    // Returning here still runs the finally block, which unlocks the form locked
                    // above.
                    txb_Tips.Text = GetResourceMsg("Msg_NetworkUnConnected").ToString();
                    return;
                }
                //　提携サービスのログイン
                LoginCooperationWin loginCooperation = new LoginCooperationWin
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                loginCooperation.ShowDialog();
                string redirectURI = loginCooperation.RedirectURI;
                // A closed or cancelled dialog leaves the redirect URI blank, which ends the
                // attempt.
                if (string.IsNullOrWhiteSpace(redirectURI))
                {
                    return;
                }
                if (LoginCooperationEnum.HenngeOne == loginCooperation.LoginCooperationType)
                {
                    LocalSetting.IsOffline = false;
                    string linkUrl = loginCooperation.LinkUrl;
                    string relayState = loginCooperation.RelayState;
                    if (string.IsNullOrEmpty(linkUrl))
                    {
                        return;
                    }
                    // The listener has to be running before the browser opens the link, so the
                    // redirect has something to reach.
                    bool startFlag = StartHttpListener(redirectURI);
                    if (!startFlag)
                    {
                        return;
                    }
                    // Opens the link through the system shell; the user completes sign-in in the
                    // browser, which then calls the redirect URI.
                    Process.Start(linkUrl);
                    string userId = "";
                    CancellationTokenSource cts = new CancellationTokenSource();
                    var redirectTask = _redirectListener.GetContextAsync();
                    // Wait(300000, token) blocks a pool thread for at most 300000 ms, which is
                    // five minutes. It returns true only if a request arrived in that time, and
                    // the UI stays responsive while it waits.
                    bool result = await Task.Factory.StartNew(() =>
                    {
                        return redirectTask.Wait(300000, cts.Token);
                    });
                    if (result)
                    {
                        //ブラウザへの返答
                        HttpListenerContext connectContext = await redirectTask;
                        // Brings this window back to the front after the browser has had focus.
                        this.Activate();
                        try
                        {
                            var response = connectContext.Response;
                            response.Headers.Add("Access-Control-Allow-Origin", "*");
                            response.ContentEncoding = Encoding.UTF8;
                            response.ContentType = "text/html; charset=UTF-8";
                            // The reply body is JSON whose redirect_uri is the link cut before its
                            // first "login". For example, a link "A/login?x" gives "A/". A link
                            // without "login" makes Substring throw, and the surrounding catch
                            // ignores it.
                            string hengeOneIdPWAFormStartTag = linkUrl.Substring(0, linkUrl.IndexOf("login"));
                            string resultString = "{\"redirect_uri\":\"" + hengeOneIdPWAFormStartTag + "\"}";
                            var buffer = Encoding.UTF8.GetBytes(resultString);
                            response.ContentLength64 = buffer.Length;
                            var responseOutput = response.OutputStream;
                            // When the write completes, this waits one second, then closes the
                            // stream and stops and closes the listener, ignoring errors. The
                            // continuation is not awaited, so the query parsing below runs at
                            // once.
                            responseOutput.WriteAsync(buffer, 0, buffer.Length).ContinueWith((task) =>
                            {
                                try
                                {
                                    System.Threading.Thread.Sleep(1000);
                                    responseOutput.Close();
                                    this._redirectListener.Stop();
                                    this._redirectListener.Close();
                                }
                                catch
                                {

                                }
                            });
                        }
                        catch
                        {

                        }
                        //クエリを分解して必要な情報を抜き出す
                        NameValueCollection parameters = HttpUtility.ParseQueryString(connectContext.Request.Url.Query, Encoding.UTF8);
                        // Both code and relay_state must be present. code must equal the success
                        // member's numeric value as text; a non-success code shows the returned
                        // msg when there is one and the generic error tip otherwise.
                        if (string.IsNullOrWhiteSpace(parameters["code"]) || string.IsNullOrWhiteSpace(parameters["relay_state"]))
                        {
                            txb_Tips.Text = GetResourceMsg("Cooperation_Error").ToString();
                            return;
                        }
                        if (((int)ResultCodeEnum.success).ToString() != parameters["code"])
                        {
                            if (!string.IsNullOrWhiteSpace(parameters["msg"]))
                            {
                                txb_Tips.Text = parameters["msg"];
                                return;
                            }
                            else
                            {
                                txb_Tips.Text = GetResourceMsg("Cooperation_Error").ToString();
                                return;
                            }
                        }
                        // A relay state different from the one LoginCooperationWin issued ends the
                        // attempt without any message.
                        if (relayState != parameters["relay_state"])
                        {
                            return;
                        }
                        // user_id may be absent from the query; LoginSuccess then keys the cached
                        // user on the server's id.
                        userId = parameters["user_id"];
                    }
                    else
                    {
                        // On timeout no reply was written, so the wait is cancelled and the
                        // listener is stopped here instead.
                        txb_Tips.Text = GetResourceMsg("Cooperation_Expired").ToString();
                        cts.Cancel();
                        StopHttpListener();
                        return;
                    }
                    loginFlag = await Task<bool>.Factory.StartNew(() =>
                    {
                        // Logs in with the redirect's user id, an empty password and the relay
                        // state, and without the auto-login flag.
                        return Dologin(userId, "", "", false, relayState);
                    });
                    // オンラインでログインに成功して2段階認証が必要な場合
                    if (loginFlag && (LocalSetting.LoginUserInfo.login_auth_flag == 1))
                    {
                        LoginSecurityWin loginSecurity = new LoginSecurityWin(LocalSetting.LoginUserInfo.login_auth_msg)
                        {
                            Owner = this
                        };
                        loginSecurity.ShowDialog();
                        if (!loginSecurity.BlnAuthenticated)
                        {
                            return;
                        }
                    }
                }
                if (loginFlag)
                {
                    // IsOffline is set again after success, although it was already cleared before
                    // the wait.
                    LocalSetting.IsOffline = false;
                    LocalSetting.IsLogOut = false;
                    GetUserConfig();
                    MainWindow mainWindow = new MainWindow();
                    mainWindow.Show();
                    Close();
                }
            }
            catch (Exception ex)
            {
                LocalSetting.MessageBoxShow(ex);
            }
            finally
            {
                grid_Login.IsEnabled = true;
                btn_Setting.IsEnabled = true;
                spk_Login.Visibility = Visibility.Hidden;
                txt_Password.Focus();
            }
        }

        /// <summary>
        /// Replaces any running listener with a new one for the given prefix and starts it.
        /// HttpListener requires the prefix to end with '/'. Start can fail when the address cannot
        /// be bound. Any such error is logged and false is returned.
        /// </summary>
        public bool StartHttpListener(string redirectURI)
        {
            try
            {
                StopHttpListener();
                _redirectListener = new HttpListener();
                _redirectListener.Prefixes.Add(redirectURI);
                _redirectListener.Start();
                return true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return false;
        }

        public void StopHttpListener()
        {
            // Stops and closes the current listener if there is one, ignoring errors such as the
            // listener having already been closed by the reply continuation.
            try
            {
                if (_redirectListener != null)
                {
                    _redirectListener.Stop();
                    _redirectListener.Close();
                }
            }
            catch
            {

            }
        }
    }
}
