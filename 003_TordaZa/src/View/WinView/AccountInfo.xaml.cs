/*
 * Shows the signed-in user's account details in a window and lets the user change the password,
 * notification language and smart-device operation permissions. On load the account comes from a
 * local SQLite table when offline, or from the web API on a background task when online. An online
 * result is written back to SQLite, and SetPageValue maps each field onto controls. The confirm
 * button checks the two password boxes and stores the outcome in canUpdate. DoUpdate then builds
 * the edit request from the current control states, using the timestamps kept in userInfo from the
 * load.
 */
using System;
using System.Windows;
using System.Windows.Media;
using TordaZa.Model.Parameters;
using TordaZa.Model.WebResult;
using TordaZa.Utils;
using TordaZa.Utils.SQLite;
using static TordaZa.Utils.WebAPIHelper;
using TordaZa.ViewModel;
using System.Data;
using System.Threading.Tasks;

namespace TordaZa.View.WinView
{
    /// <summary>
    /// AccountInfo.xaml に対するインタラクション ロジック
    /// </summary>
    public partial class AccountInfo : Window
    {
        /// <summary>
        /// Set only inside the password branch of AccountInfoConfirm_Click and kept between clicks.
        /// When password change is not allowed it is never touched and stays at its initial true,
        /// so every click goes on to DoUpdate.
        /// </summary>
        private bool canUpdate = true;
        /// <summary>
        /// Holds the saved-message text after a successful update, so the caller can read it once
        /// the dialog closes. It stays empty after a failure or cancel.
        /// </summary>
        public string _dilogResult = "";

        /// <summary>
        /// Replaced by Window_Loaded. DoUpdate reads its user_updated_date and smart_updated_date,
        /// so it must hold the loaded account before a save. It is set to null when offline and no
        /// cached row exists.
        /// </summary>
        UserInfoResultModel userInfo = new UserInfoResultModel();

        /// <summary>
        /// 画面種類マ？？ハ？シ表示?
        ///”0“新規作?
        ///”1“既存修正
        /// </summary>
        public int ViewEnum { get; private set; }

        public AccountInfo()
        {
            this.InitializeComponent();
        }
        #region 初期??

        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The form is disabled while the account is fetched, so nothing can be edited
                // before the values arrive. The finally block turns it back on even after an
                // exception.
                grid_accountInfo.IsEnabled = false;
                if (LocalSetting.IsOffline)
                {
                    // The confirm button is disabled while offline, so the window is view-only and
                    // no update request can be sent.
                    AccountInfoConfirm.IsEnabled = false;
                    // Reads the cached account stored under OfflineKeyUser. Only the first row is
                    // used.
                    var table = SQLiteUtil.GetTbAccountInfo(LocalSetting.OfflineKeyUser);
                    if (table != null && table.Rows.Count > 0)
                    {
                        // Numeric columns are parsed with TryParse and fall back when parsing
                        // fails: user_level 0, disk limit 0, push language 1, device flag 0,
                        // timeout 0. For example, an empty user_push_lang cell gives 1, which
                        // SetPageValue shows as rad_JaSelect checked.
                        DataRow row = table.Rows[0];

                        //オフラインの場合、追?
                        userInfo = new UserInfoResultModel()
                        {
                            user_level = (int.TryParse(row["user_level"].ToString(), out var userLevel) ? userLevel : 0),
                            user_name = row["user_name"].ToString(),
                            user_furigana = row["user_furigana"].ToString(),
                            user_id = row["user_id"].ToString(),
                            mail_address = row["mail_address"].ToString(),
                            user_account_date = row["user_account_date"].ToString(),
                            user_disk_limit = (long.TryParse(row["user_disk_limit"].ToString(), out var diskLimit) ? diskLimit : 0),
                            google_account = row["google_account"].ToString(),
                            apple_account = row["apple_account"].ToString(),
                            apple_hide_account = row["apple_hide_account"].ToString(),
                            pass_effective_date = row["pass_effective_date"].ToString(),
                            user_push_lang = (int.TryParse(row["user_push_lang"].ToString(), out var pushLang) ? pushLang : 1),
                            smart_device_flag = (int.TryParse(row["smart_device_flag"].ToString(), out var smartDeviceFlag) ? smartDeviceFlag : 0),
                            user_updated_date = row["user_updated_date"].ToString(),
                            smart_updated_date = row["smart_updated_date"].ToString(),
                            password_policy = row["password_policy"].ToString(),
                            operation = new Operation()
                            {
                                delete = row["operation_delete"].ToString(),
                                rename = row["operation_rename"].ToString(),
                                move = row["operation_move"].ToString(),
                                copy = row["operation_copy"].ToString(),
                                mkdir = row["operation_mkdir"].ToString(),
                                upload = row["operation_upload"].ToString(),
                                link = row["operation_link"].ToString(),
                                timeout = (int.TryParse(row["operation_timeout"].ToString(), out var operationTimeout) ? operationTimeout : 0),
                                camera = row["operation_camera"].ToString(),
                                printer = row["operation_printer"].ToString()
                            }
                        };
                        // Marks the cached record as a success, so the shared branch below treats
                        // it like a good server reply and fills the page.
                        userInfo.access_status = new AccessStatus()
                        {
                            success = true//オフラインの場合、TBで取得了レコ?
                        };
                    }
                    else
                    {
                        // With no cached row, userInfo becomes null. In offline mode this shows no
                        // message, and the window stays open with empty fields and a disabled
                        // confirm button.
                        userInfo = null;
                    }
                }
                else
                {
                    // The API call runs on a thread-pool task so the UI thread is not blocked. The
                    // await resumes on the WPF UI context, so the control updates that follow run
                    // on the UI thread.
                    userInfo = await Task.Factory.StartNew(() => { return APIFunc.GetUserAccountInfo(); });
                }

                // A null model and a model without access_status are both handled as a failed
                // load.
                if (userInfo != null && userInfo.access_status != null)
                {
                    if (userInfo.access_status.success)
                    {
                        SetPageValue(userInfo);
                        if (LocalSetting.IsOffline == false)
                        {
                            // Only results fetched from the server are written to the cache, so
                            // the offline path always shows the last account fetched online.
                            SQLiteUtil.SaveTbAccountInfo(LocalSetting.OfflineKeyUser, userInfo);
                        }
                    }
                    else
                    {
                        // On a server-side failure, the server's message is shown as an error
                        // toast if there is one. The window closes in either case.
                        if (!string.IsNullOrWhiteSpace(userInfo.access_status.message))
                        {
                            LocalSetting.ToastMessageShow(userInfo.access_status.message, true, 3000);
                            this.Close();
                        }
                        else
                        {
                            this.Close();
                        }
                    }
                }
                else
                {
                    // Offline with no cached row falls through here with no message and no close.
                    if (LocalSetting.IsOffline == false)//通信異常のEOC
                    {
                        LocalSetting.ToastMessageShow(this.FindResource("Msg_NetworkUnConnected").ToString(), true, 3000);
                        this.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and the window stays open with whatever fields were
                // already set.
                LogUtil.Error(ex);
            }
            finally
            {
                grid_accountInfo.IsEnabled = true;
            }
        }

        /// <summary>
        /// 画面表示?
        /// </summary>
        /// <param name="userInfo"></param>
        private void SetPageValue(UserInfoResultModel userInfo)
        {
            try
            {
                // The user level checks one role radio. CustomUser also hides the capacity limit.
                // SuperUser reveals its own radio and enables the device radios and both operation
                // grids. A level matching none of the four checks no radio.
                if ((int)UserLevelEnum.Manager == userInfo.user_level)
                {
                    rad_Manager.IsChecked = true;
                }
                else if ((int)UserLevelEnum.User == userInfo.user_level)
                {
                    rad_User.IsChecked = true;
                }
                else if ((int)UserLevelEnum.CustomUser == userInfo.user_level)
                {
                    rad_CustomUser.IsChecked = true;
                    txt_CpacityLimitsTitle.Visibility = Visibility.Hidden;
                    txt_CpacityLimits.Visibility = Visibility.Hidden;
                }
                else if ((int)UserLevelEnum.SuperUser == userInfo.user_level)
                {
                    rad_SuperUser.Visibility = Visibility.Visible;
                    rad_SuperUser.IsChecked = true;
                    rad_DeviceNotUse.IsEnabled = true;
                    rad_DeviceUse.IsEnabled = true;
                    grid_OperationGridOne.IsEnabled = true;
                    grid_OperationGridTwo.IsEnabled = true;
                }

                // When LoginUserInfo.ad_ldap_evn_flag is true and the user is not SuperUser, every
                // password row is hidden, including the expiration date.
                if (LocalSetting.LoginUserInfo.ad_ldap_evn_flag && ((int)UserLevelEnum.SuperUser != userInfo.user_level))
                {
                    txt_PasswordConfirmTitle.Visibility = Visibility.Hidden;
                    txt_PasswordTitle.Visibility = Visibility.Hidden;
                    sta_Password.Visibility = Visibility.Hidden;
                    sta_PasswordConfirm.Visibility = Visibility.Hidden;
                    txt_PasswordExpirationDateTitle.Visibility = Visibility.Hidden;
                    txt_PasswordExpirationDate.Visibility = Visibility.Hidden;
                }

                // Only 1 selects rad_JaSelect, and any other value selects rad_EnSelect. DoUpdate
                // maps these back to 1 or 2, so a stored 0 would be sent back as 2.
                if (1 == userInfo.user_push_lang)
                {
                    rad_JaSelect.IsChecked = true;
                }
                else
                {
                    rad_EnSelect.IsChecked = true;
                }

                txt_UserName.Text = userInfo.user_name;
                txt_PhoneticValue.Text = userInfo.user_furigana;
                txt_UserID.Text = userInfo.user_id;
                txt_UserAddress.Text = userInfo.mail_address;
                // The mail address fills both the address box and its confirm box.
                txt_UserAddressConfirm.Text = userInfo.mail_address;

                // When password change is not allowed, both boxes are disabled and greyed, and
                // AccountInfoConfirm_Click skips its password checks.
                if (!LocalSetting.LoginUserInfo.allow_password_modify)
                {
                    txt_PassWord.IsEnabled = false;
                    txt_PassWordConfirm.IsEnabled = false;
                    txt_PassWord.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e9ecef"));
                    txt_PassWordConfirm.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e9ecef"));
                }
                if (!string.IsNullOrWhiteSpace(userInfo.user_account_date))
                {
                    // The date text goes through Convert.ToDateTime in the current culture and is
                    // shown as year-month-day. Text it cannot parse throws into the catch below,
                    // and the fields after this line are not set.
                    txt_AccountTime.Text = Convert.ToDateTime(userInfo.user_account_date).ToString("yyyy-MM-dd");
                }
                // The disk limit is shown as the raw number with no unit conversion.
                txt_CpacityLimits.Text = Convert.ToString(userInfo.user_disk_limit);
                if (!string.IsNullOrEmpty(userInfo.google_account))
                {
                    che_GoogleCheck.IsChecked = true;
                    txt_GoogleEmail.Text = userInfo.google_account;
                    txt_GoogleEmail.Visibility = Visibility.Visible;
                }
                // The Apple section appears when either the shared or the private address is
                // present. Both boxes and both labels become visible, even if one of the two
                // addresses is empty.
                if (!string.IsNullOrEmpty(userInfo.apple_account) || !string.IsNullOrEmpty(userInfo.apple_hide_account))
                {
                    che_AppleCheck.IsChecked = true;
                    txt_AppleEmail.Text = userInfo.apple_account;
                    txt_AppleEmail.Visibility = Visibility.Visible;
                    txb_AppleSharedEmail.Visibility = Visibility.Visible;

                    txt_AppleHideEmail.Text = userInfo.apple_hide_account;
                    txt_AppleHideEmail.Visibility = Visibility.Visible;
                    txb_ApplePrivateEmail.Visibility = Visibility.Visible;
                }
                if (!string.IsNullOrEmpty(userInfo.pass_effective_date))
                {
                    txt_PasswordExpirationDate.Text = string.Format("{0:yyyy-MM-dd}", userInfo.pass_effective_date);
                }
                else
                {
                    // An empty expiration date shows the resource text instead of a date.
                    txt_PasswordExpirationDate.Text = this.FindResource("Msg_PasswordNoEffectiveDate").ToString();
                }
                // A flag of 1 shows the operation grids. Any other value checks rad_DeviceNotUse,
                // whose Checked handler hides them.
                if (1 == userInfo.smart_device_flag)
                {
                    rad_DeviceUse.IsChecked = true;
                    grid_OperationGridOne.Visibility = Visibility.Visible;
                    grid_OperationGridTwo.Visibility = Visibility.Visible;
                }
                else
                {
                    rad_DeviceNotUse.IsChecked = true;
                }
                // A box is checked only when the stored string equals the enum name returned by
                // OperationCheck.On.ToString(). String.Equals is ordinal and case-sensitive, so
                // any other spelling leaves the box unchecked.
                if (OperationCheck.On.ToString().Equals(userInfo.operation.delete))
                {
                    che_Delete.IsChecked = true;
                }
                if (OperationCheck.On.ToString().Equals(userInfo.operation.rename))
                {
                    che_Rename.IsChecked = true;
                }
                if (OperationCheck.On.ToString().Equals(userInfo.operation.move))
                {
                    che_Move.IsChecked = true;
                }
                if (OperationCheck.On.ToString().Equals(userInfo.operation.copy))
                {
                    che_Copy.IsChecked = true;
                }
                if (OperationCheck.On.ToString().Equals(userInfo.operation.upload))
                {
                    che_Upload.IsChecked = true;
                }
                if (OperationCheck.On.ToString().Equals(userInfo.operation.mkdir))
                {
                    che_Mkdir.IsChecked = true;
                }
                if (OperationCheck.On.ToString().Equals(userInfo.operation.link))
                {
                    che_Link.IsChecked = true;
                }
                if (OperationCheck.On.ToString().Equals(userInfo.operation.camera))
                {
                    che_Camera.IsChecked = true;
                }
                if (OperationCheck.On.ToString().Equals(userInfo.operation.printer))
                {
                    che_Print.IsChecked = true;
                }
                // The timeout picks combo index 0 to 4, in the order Zero, Thirty, Sixty, Ninety,
                // HundredTwenty. An unmatched value leaves the selection as it was. DoUpdate reads
                // the chosen item's text back as the timeout.
                if ((int)OperationTimeout.Zero == userInfo.operation.timeout)
                {
                    com_TimeLimit.SelectedIndex = 0;
                }
                else if ((int)OperationTimeout.Thirty == userInfo.operation.timeout)
                {
                    com_TimeLimit.SelectedIndex = 1;
                }
                else if ((int)OperationTimeout.Sixty == userInfo.operation.timeout)
                {
                    com_TimeLimit.SelectedIndex = 2;
                }
                else if ((int)OperationTimeout.Ninety == userInfo.operation.timeout)
                {
                    com_TimeLimit.SelectedIndex = 3;
                }
                else if ((int)OperationTimeout.HundredTwenty == userInfo.operation.timeout)
                {
                    com_TimeLimit.SelectedIndex = 4;
                }
                // The server's password policy text is shown as the input hint for both password
                // boxes.
                txb_InputTips.Text = userInfo.password_policy;
                txb_InputTipsConfirm.Text = userInfo.password_policy;
            }
            catch (Exception ex)
            {
                // Logged only. Controls set before the exception keep their values.
                LogUtil.Error(ex);
            }
        }
        #endregion

        /// <summary>
        /// 画面閉?
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AccountInfoCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult, so in WPF a ShowDialog caller gets false.
            this.Close();
        }

        /// <summary>
        /// アカウント編集?？保？
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AccountInfoConfirm_Click(object sender, RoutedEventArgs e)
        {
            // Both tips are hidden first, so only messages from this click are shown.
            this.lab_PasswordConfirmTip.Visibility = Visibility.Hidden;
            this.lab_PasswordTip.Visibility = Visibility.Hidden;
            // Checks run only when password change is allowed. password holds the first box and
            // passwordConfirm holds the confirm box. Both empty means no change. One empty, a
            // mismatch, or leading or trailing spaces blocks the save.
            if (LocalSetting.LoginUserInfo.allow_password_modify)
            {
                var password = txt_PassWord.Password;
                var passwordConfirm = txt_PassWordConfirm.Password;
                //チ??? パス?ド??？場?
                if (!string.IsNullOrEmpty(txt_PassWord.Password) && string.IsNullOrEmpty(txt_PassWordConfirm.Password))
                {
                    // The first box is filled and the confirm box is empty. The save is blocked
                    // and only the confirm tip is shown.
                    canUpdate = false;
                    lab_PasswordTip.Visibility = Visibility.Hidden;
                    this.lab_PasswordConfirmTip.Visibility = Visibility.Visible;
                    this.lab_PasswordConfirmTip.Text = this.FindResource("Msg_PasswordConfirmNull").ToString();
                }
                //??認パス?ド??？場?
                else if (string.IsNullOrEmpty(txt_PassWord.Password) && !string.IsNullOrEmpty(txt_PassWordConfirm.Password))
                {
                    // The confirm box is filled and the first box is empty. The save is blocked
                    // and only the first tip is shown.
                    canUpdate = false;
                    this.lab_PasswordConfirmTip.Visibility = Visibility.Hidden;
                    lab_PasswordTip.Visibility = Visibility.Visible;
                    this.lab_PasswordTip.Text = this.FindResource("Msg_PasswordNull").ToString();
                }
                //チ??? パス?ド??認パス?ド???ス??場?
                else if (!string.IsNullOrEmpty(txt_PassWord.Password) && !string.IsNullOrEmpty(txt_PassWordConfirm.Password))
                {
                    //チ??? パス?ド??認パス?ド???ス不ー致??場?
                    if (password != passwordConfirm)
                    {
                        // The boxes differ, so only the mismatch message under the confirm box is
                        // shown.
                        canUpdate = false;
                        this.lab_PasswordTip.Visibility = Visibility.Hidden;
                        this.lab_PasswordTip.Text = "";
                        this.lab_PasswordConfirmTip.Visibility = Visibility.Visible;
                        this.lab_PasswordConfirmTip.Text = this.FindResource("Msg_PasswordNotMatch").ToString();
                    }
                    else if (password != password.Trim())
                    {
                        // The boxes match but have outer spaces, for example " abc " against "abc"
                        // after Trim. Both tips show the same whitespace message.
                        canUpdate = false;
                        this.lab_PasswordTip.Visibility = Visibility.Visible;
                        this.lab_PasswordTip.Text = this.FindResource("DownloadLink_PassWordWhiteSpace").ToString();
                        this.lab_PasswordConfirmTip.Visibility = Visibility.Visible;
                        this.lab_PasswordConfirmTip.Text = this.FindResource("DownloadLink_PassWordWhiteSpace").ToString();
                    }
                    else
                    {
                        // Matching input with no outer spaces sets canUpdate back to true, which
                        // clears a block left by an earlier click.
                        canUpdate = true;
                        this.lab_PasswordConfirmTip.Visibility = Visibility.Hidden;
                        this.lab_PasswordTip.Visibility = Visibility.Hidden;
                    }
                }
                //??空?場?(？ージエフェクト)
                else
                {
                    // Both boxes are empty, so the password is left unchanged and the save may go
                    // ahead.
                    canUpdate = true;
                    this.lab_PasswordConfirmTip.Visibility = Visibility.Hidden;
                    this.lab_PasswordTip.Visibility = Visibility.Hidden;
                }
            }
            if (canUpdate)
            {
                //下位サーバ共有設定する場合、登録パス?ド??？場?空白削除しなっ?
                var commonNewPassword = txt_PassWord.Password.Trim();
                // Runs synchronously on the UI thread. It returns null when building or sending
                // the request throws.
                var result = DoUpdate();
                if (result != null)
                {
                    if (result.access_status.success)
                    {
                        // In WPF, setting DialogResult on a window opened with ShowDialog closes
                        // it with that result.
                        this.DialogResult = true;
                        // Local copies change only when a new password was typed. It is stored in
                        // CommonInfo and in the SQLite user table, so the cached login uses it.
                        if (!string.IsNullOrEmpty(commonNewPassword))
                        {
                            LocalSetting.CommonInfo.password = commonNewPassword;
                            SQLiteUtil.UpateTbUser(LocalSetting.OfflineKeyUser, LocalSetting.CommonInfo.user_id, commonNewPassword, LocalSetting.Domain, LocalSetting.LoginUserInfo, "-1");
                        }
                        _dilogResult = this.FindResource("Msg_Saved").ToString();
                        LocalSetting.ToastMessageShow(_dilogResult, false, 3000);
                    }
                    else
                    {
                        //パス?ド??検証エラ??
                        if (typeof(AccountUpdateCodeEnum).GetEnumName((int)result.access_status.code.Value) != null)
                        {
                            // A code that names a defined AccountUpdateCodeEnum member is shown
                            // under the password box, and the window stays open for correction.
                            // GetEnumName returns null for undefined values.
                            lab_PasswordTip.Visibility = Visibility.Visible;
                            lab_PasswordTip.Text = result.access_status.message;
                        }
                        //その他?エラ??
                        else
                        {
                            // Any other error shows a toast and sets DialogResult to false, which
                            // closes a dialog.
                            LocalSetting.ToastMessageShow(result.access_status.message, true, 3000);
                            this.DialogResult = false;
                        }
                    }
                }
                else
                {
                    // A null result means DoUpdate caught an exception. It is reported as a
                    // network failure.
                    LocalSetting.ToastMessageShow(this.FindResource("Msg_NetworkUnConnected").ToString(), true, 3000);
                    this.DialogResult = false;
                }
            }
        }

        //保？求??
        private ResultAccessStatus DoUpdate()
        {
            // ComboBoxItem.ToString gives the type name, a colon and its content. Removing that
            // prefix leaves the content, for example "30", which int.Parse below turns into 30.
            // The text "--" maps to 0.
            string timeout = this.com_TimeLimit.SelectedValue.ToString().Replace("System.Windows.Controls.ComboBoxItem: ", "");

            ResultAccessStatus ret = null;
            try
            {
                // Each checkbox becomes 1 or 0, and IsChecked == true treats an indeterminate null
                // as 0. The passwords are sent as typed, untrimmed. The two update timestamps are
                // copied from the userInfo loaded at start.
                var param = new UserInfoEditRequestModel()
                {
                    parameters = new UserInfoEditParameters()
                    {
                        new_password = String.IsNullOrEmpty(txt_PassWord.Password) ? "" : txt_PassWord.Password,
                        password_confirm = String.IsNullOrEmpty(txt_PassWordConfirm.Password) ? "" : txt_PassWordConfirm.Password,
                        user_push_lang = rad_JaSelect.IsChecked == true ? 1 : 2,
                        smart_device_flag = rad_DeviceUse.IsChecked == true ? 1 : 0,
                        file_del = che_Delete.IsChecked == true ? 1 : 0,
                        file_name_modify = che_Rename.IsChecked == true ? 1 : 0,
                        file_move = che_Move.IsChecked == true ? 1 : 0,
                        file_copy = che_Copy.IsChecked == true ? 1 : 0,
                        file_upload = che_Upload.IsChecked == true ? 1 : 0,
                        folder_create = che_Mkdir.IsChecked == true ? 1 : 0,
                        cooperate = che_Link.IsChecked == true ? 1 : 0,
                        timeout = "--".Equals(timeout) ? 0 : int.Parse(timeout),
                        file_camera = che_Camera.IsChecked == true ? 1 : 0,
                        file_print = che_Print.IsChecked == true ? 1 : 0,
                        user_updated_date = userInfo.user_updated_date,
                        smart_updated_date = userInfo.smart_updated_date
                    }
                };
                // Returns the server's access status. If anything above throws, the error is
                // logged and ret stays null.
                ret = APIFunc.AccountInfoUpdate(param);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }

            return ret;
        }

        /// <summary>
        /// スマ??機能を?用する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceNotUse_Checked(object sender, RoutedEventArgs e)
        {
            // Only the grids are hidden. Their checkboxes keep their states, and DoUpdate still
            // sends them.
            grid_OperationGridOne.Visibility = Visibility.Hidden;
            grid_OperationGridTwo.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// スマ??機能を使用する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceUse_Checked(object sender, RoutedEventArgs e)
        {
            // Shows both operation grids again, with the checkbox states left as they were.
            grid_OperationGridOne.Visibility = Visibility.Visible;
            grid_OperationGridTwo.Visibility = Visibility.Visible;
        }


        #region 画面項目操?
        private void txt_PassWord_GotFocus(object sender, RoutedEventArgs e)
        {
            // The password hint popup is shown while the box has focus and hidden on LostFocus
            // below. The confirm box uses its own popup in the same way.
            grid_PopInputPassword.Visibility = Visibility.Visible;
        }
        private void txt_PassWord_LostFocus(object sender, RoutedEventArgs e)
        {
            grid_PopInputPassword.Visibility = Visibility.Hidden;
        }
        private void txt_PassWordConfirm_GotFocus(object sender, RoutedEventArgs e)
        {
            grid_PopInputPasswordConfirm.Visibility = Visibility.Visible;
        }
        private void txt_PassWordConfirm_LostFocus(object sender, RoutedEventArgs e)
        {
            grid_PopInputPasswordConfirm.Visibility = Visibility.Hidden;
        }

        #endregion
    }
}
