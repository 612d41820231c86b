/*
 * Edits an existing download link in a WPF dialog. InitWinData fills the controls from a server
 * reply, and the user then changes the title, message, expiry date, download count, password, lock
 * state and two address lists. The update button validates everything, packs it into
 * DownloadLinkEditParameters and sends it through APIFunc.EditDownloadLink. Recipient and
 * notification addresses are held as EmailBtn chips inside two WrapPanels: typed text goes to
 * APIFunc.MailCheck, and MailResultOperation turns accepted addresses into chips while leaving
 * rejected or repeated ones in the text box. The password area pairs each PasswordBox with a plain
 * TextBox mirror, rates strength from four character classes and can generate a password from a
 * cryptographic random source. InitWinData must run before an update, because it stores the limit
 * date and server timestamp that the edit request reuses.
 */
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json;
using Prism.Commands;
using TordaZa.Model;
using TordaZa.Model.Parameters;
using TordaZa.Model.WebResult;
using TordaZa.Style.ControlEx;
using TordaZa.Utils;
using TordaZa.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace TordaZa.View.WinView
{
    /// <summary>
    /// DownloadLinkEdit.xaml の相互作用ロジック
    /// </summary>
    public partial class DownloadLinkEdit : Window
    {
        /// <summary>
        /// Holds the message from a failed update or from a null reply, and stays empty on success
        /// or when the server sends no message. It is public, so it can still be read after
        /// DialogResult has closed the window.
        /// </summary>
        public string _dilogResult = "";
        /// <summary>
        /// Raw limit date text from the server. GetDownloadLinkEditParameters falls back to it when
        /// the date picker has no selection.
        /// </summary>
        private string _limitDate = "";
        /// <summary>
        /// Server timestamp taken from InitWinData and sent back unchanged as updated_utc_date in
        /// the edit request.
        /// </summary>
        private string _updated_utc_date = "";
        /// <summary>
        /// A single cryptographic generator shared by every instance of the window. NextIndex draws
        /// every generated password character from it.
        /// </summary>
        private static RandomNumberGenerator _random = RandomNumberGenerator.Create();
        /// <summary>
        /// Address book searched by MailAddress_TextChanged. When it is null, the null-conditional
        /// filter yields null and no suggestion popup opens.
        /// </summary>
        private DwAttribute _dw_attribute;
        /// <summary>
        /// Supplies download_link_num for the edit request, and file_name and url for the success
        /// dialog.
        /// </summary>
        private DownloadLinkListContent _downloadLinkListContent;
        /// <summary>
        /// The four character classes are used both to generate passwords and to score their
        /// strength. If construction failed they stay null, so ForLoop returns empty strings and
        /// AInB counts zero for them.
        /// </summary>
        private char[] _char09;
        private char[] _charaz;
        private char[] _charAZ;
        private char[] _chars;

        public DownloadLinkEdit(DownloadLinkListContent downloadLinkListContent, DwAttribute dw_attribute)
        {

            this.InitializeComponent();
            _dw_attribute = dw_attribute;
            _downloadLinkListContent = downloadLinkListContent;

            try
            {
                // To yields consecutive characters inclusive of both ends: '0' to '9' gives ten
                // digits and 'a' to 'z' gives 26 letters. The last set is a fixed list of
                // punctuation symbols.
                _char09 = To('0', '9').ToArray();
                _charaz = To('a', 'z').ToArray();
                _charAZ = To('A', 'Z').ToArray();
                _chars = "_-?<>@#$%^&*()[]}{/".ToArray();
            }
            catch (Exception errMsg)
            {
                // A failure here is only logged, so the window is still created with some
                // character arrays left null.
                LogUtil.Error(errMsg);
            }
        }

        /// <summary>
        /// Loads one link's details into the dialog and must be called before the update button is
        /// used. An exception is logged and leaves the controls partly filled. Address chips are
        /// appended without clearing the panels, so a second call adds them again.
        /// </summary>
        public void InitWinData(DownloadLinkInfoResultModel resultModel)
        {
            try
            {
                // Both values are kept for the edit request: the limit date as a fallback for an
                // empty picker, and the timestamp to be echoed back.
                _limitDate = resultModel.content.limit_date;
                _updated_utc_date = resultModel.content.updated_utc_date;

                //DatePickerの選択させたくない日付を設定する
                if (OperationCheck.Off.ToString().Equals(resultModel.content.limit_flag))
                {
                    // Reached when limit_flag equals the text of OperationCheck.Off. The editable
                    // grid and the update button are disabled and a label is shown, and the
                    // blackout ranges below are not added in this case.
                    grid_DownloadlinkEditGrid.IsEnabled = false;
                    lab_IsEditEnable.Visibility = Visibility.Visible;

                    btn_DownloadLinkEditUpdate.IsEnabled = false;
                }
                else
                {
                    // Blocks every date before today and every date from 1 January 2038 on. The
                    // parse checks later in this method, in GetDownloadLinkEditParameters and in
                    // PART_TextBox_LostFocus use the same bounds.
                    date_EffectiveTime.BlackoutDates.Add(new CalendarDateRange(DateTime.MinValue, DateTime.Now.Date.AddDays(-1)));
                    date_EffectiveTime.BlackoutDates.Add(new CalendarDateRange(new DateTime(2038, 1, 1), new DateTime(9999, 12, 31)));
                }
                
                lab_DownloadLinkFileName.Text = resultModel.content.file_name;
                lab_DownloadLinkFileURL.Text = resultModel.content.url;
                lab_DownloadLinkMaileSender.Text = resultModel.content.sender;
                // Both timestamps pass through CommonUtils.TimeConvertToLocal with the Tokyo
                // Standard Time zone id, as do the download history times below.
                lab_DownloadLinkCreateTime.Text = CommonUtils.TimeConvertToLocal(resultModel.content.created_date, "Tokyo Standard Time");
                lab_DownloadLinkEditTime.Text = CommonUtils.TimeConvertToLocal(resultModel.content.updated_date, "Tokyo Standard Time");

                //ダウンロードリンクロック制御
                if ("Off".Equals(resultModel.content.dw_link_lock))
                {
                    // Only the exact text "Off" selects unlocked. Any other value, including null,
                    // selects the lock option.
                    rad_LinkUnLock.IsChecked = true;
                }
                else
                {
                    rad_LinkLock.IsChecked = true;
                } 

                //タイトル
                txt_LinkCreateTitle.Text = resultModel.content.title;

                //メッセージ
                txt_Memo.Text = resultModel.content.message;

                //期限
                if (DateTime.TryParse(resultModel.content.limit_date, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime limitTime) && (limitTime.Date > DateTime.Now.Date.AddDays(-1) && limitTime.Date < new DateTime(2038, 1, 1)))
                {
                    // Reached only when the limit date parses with the invariant culture and lies
                    // from today up to 2037-12-31. For example, yesterday's date or 2040-01-01
                    // leaves the picker empty, and the update path fills it later.
                    date_EffectiveTime.SelectedDate = limitTime;
                }

                //残りDL回数
                txt_DownloadLinkCreateEffectiveTime.Text = resultModel.content.limit_count.ToString();

                //パスワード
                if (1 == resultModel.content.password_flag)
                {
                    // A password-protected link reopens with both password boxes emptied, so the
                    // stored password is never shown here.
                    rabt_PasswordUse.IsChecked = true;
                    txt_DownloadLinkEditPassWord.Password = "";
                    txt_DownloadLinkEditPassWordConfirm.Password = "";
                }
                else
                {
                    rabt_PasswordNotUse.IsChecked = true;
                }

                // sendmail_flag 0 means mail is sent, which is the same coding
                // GetDownloadLinkEditParameters writes back.
                if (resultModel.content.sendmail_flag == 0)
                {
                    rad_SendMail.IsChecked = true;
                    grid_SendMail.Visibility = Visibility.Visible;
                    // Each comma-separated address becomes a chip wired to DeleteEmail.
                    // String.Split on an empty mailto still returns one empty element, so that
                    // case adds a single chip with empty text.
                    foreach (var item in resultModel.content.mailto.Split(','))
                    {
                        EmailBtn email = new EmailBtn();
                        email._emailCommand.Email = item;
                        email.email.Text = item;
                        email._emailCommand.EmailCommand = new DelegateCommand<string>(DeleteEmail);
                        email.Margin = new Thickness(5);
                        wrap_SendMailAddressConfirm.Children.Add(email);
                    }

                    // A push flag of 1 selects push-on; any other value selects push-off.
                    if (1 == resultModel.content.send_push_flag)
                    {
                        rad_SendMailPushOn.IsChecked = true;
                    }
                    else
                    {
                        rad_SendMailPushOff.IsChecked = true;
                    }
                }
                else
                {
                    // Push-on is still selected when mail is off, so a push option is already set
                    // if mail is switched on later.
                    rad_NotSendMail.IsChecked = true;
                    rad_SendMailPushOn.IsChecked = true;
                    grid_SendMail.Visibility = Visibility.Hidden;
                }

                //通知
                if (OperationCheck.On.ToString().Equals(resultModel.content.notice))
                {
                    // Notification is on when notice equals the text of OperationCheck.On. Its
                    // chips are bound to DeleteNotifyEmail, so deleting one acts only on the
                    // notification panel.
                    rad_NotifyUseful.IsChecked = true;
                    grid_NotifyMail.Visibility = Visibility.Visible;
                    foreach (var item in resultModel.content.notify_mail_address.Split(','))
                    {
                        EmailBtn email = new EmailBtn();
                        email._emailCommand.Email = item;
                        email.email.Text = item;
                        email._emailCommand.EmailCommand = new DelegateCommand<string>(DeleteNotifyEmail);
                        email.Margin = new Thickness(5);
                        wrap_NotifyMailAddressConfirm.Children.Add(email);
                    }

                    if (1 == resultModel.content.notify_push_flag)
                    {
                        rad_NotifyPushOn.IsChecked = true;
                    }
                    else
                    {
                        rad_NotifyPushOff.IsChecked = true;
                    }
                }
                else
                {
                    rad_NotifyUseless.IsChecked = true;
                    rad_NotifyPushOn.IsChecked = true;
                    grid_NotifyMail.Visibility = Visibility.Hidden;
                }

                //ダウンロード履歴
                ObservableCollection<DownloadHistory> download_history_infos = new ObservableCollection<DownloadHistory>();
                if (resultModel.download_history_info.Count > 0)
                {
                    // Rows are numbered from 1 in the order the server returned them.
                    int i = 1;
                    foreach(DownloadLinkDownloadHistory download_history in resultModel.download_history_info)
                    {
                        DownloadHistory dhy = new DownloadHistory()
                        {
                            DownloadTime = CommonUtils.TimeConvertToLocal(download_history.download_time, "Tokyo Standard Time"),
                            DownloadGip = download_history.download_gip,
                            Num = i.ToString()
                        };
                        i++;
                        download_history_infos.Add(dhy);
                    }
                }
                else
                {
                    // With no history, one placeholder row shows the localized no-history text in
                    // its Num column and leaves time and address unset.
                    DownloadHistory dhy = new DownloadHistory()
                    {
                        Num = LocalSetting.GetLanguageResources("DownloadLink_NoDownloadHistory"),
                    };
                    download_history_infos.Add(dhy);
                }
                // A new collection replaces the DataContext on every call.
                this.DataContext = download_history_infos;
            }
            catch (Exception errMsg)
            {
                LogUtil.Error(errMsg);
            }
        }

        /// <summary>
        /// 标题check
        /// </summary>
        /// <returns></returns>
        private bool TitleCheck()
        {
            // Blank or whitespace-only titles fail. The tip and red border are shown on failure
            // and reset on success, so each call leaves the UI matching its result.
            bool checkResult = false;
            if (string.IsNullOrWhiteSpace(txt_LinkCreateTitle.Text))
            {
                txb_TitleTip.Visibility = Visibility.Visible;
                // "#dc3545" is the error border brush used throughout this window; "#FF707070"
                // restores the normal border.
                txt_LinkCreateTitle.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
            }
            else
            {
                checkResult = true;
                txb_TitleTip.Visibility = Visibility.Hidden;
                txt_LinkCreateTitle.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
            }
            return checkResult;
        }

        private bool SendMailCheck()
        {
            // Passes when mail is off, or when chips exist and the text box is empty, and fails
            // when there are neither chips nor text. Text still in the box is sent to the server
            // check, which turns accepted addresses into chips, so this validation also changes
            // the panel.
            bool checkResult = false;
            txb_SendMailAddressTip.Visibility = Visibility.Hidden;
            txb_SendMailAddressWrongTip.Visibility = Visibility.Hidden;
            if (rad_SendMail.IsChecked == true)
            {
                if (wrap_SendMailAddressConfirm.Children.Count == 0 && string.IsNullOrEmpty(txt_SendMailAddress.Text))
                {
                    txb_SendMailAddressTip.Visibility = Visibility.Visible;
                    txt_SendMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
                }
                else if (string.IsNullOrEmpty(txt_SendMailAddress.Text))
                {
                    checkResult = true;
                    txb_SendMailAddressTip.Visibility = Visibility.Hidden;
                    txt_SendMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
                }
                else
                {
                    // Type 1 selects the recipient controls in both MailCheck and
                    // MailResultOperation. The result is false when the reply lists any rejected
                    // address.
                    MailCheckResultModel checkResultModel = MailCheck(txt_SendMailAddress.Text, 1);
                    checkResult = MailResultOperation(1, checkResultModel);
                }
            }
            else
            {
                checkResult = true;
            }
            return checkResult;
        }

        private bool NotifyAddressCheck()
        {
            // Applies the same three cases as SendMailCheck to the notification panel and text
            // box, using type 2.
            bool checkResult = false;
            txb_NotifyMailAddressTip.Visibility = Visibility.Hidden;
            txb_NotifyAddressWrongTip.Visibility = Visibility.Hidden;
            if (rad_NotifyUseful.IsChecked == true)
            {
                if (wrap_NotifyMailAddressConfirm.Children.Count == 0 && string.IsNullOrEmpty(txt_NotifyMailAddress.Text))
                {
                    txb_NotifyMailAddressTip.Visibility = Visibility.Visible;
                    txt_NotifyMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
                }
                else if (string.IsNullOrEmpty(txt_NotifyMailAddress.Text))
                {
                    checkResult = true;
                    txb_NotifyMailAddressTip.Visibility = Visibility.Hidden;
                    txt_NotifyMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
                }
                else
                {
                    MailCheckResultModel checkResultModel = MailCheck(txt_NotifyMailAddress.Text, 2);
                    checkResult = MailResultOperation(2, checkResultModel);
                }
            }
            else
            {
                checkResult = true;
            }
            return checkResult;
        }

        /// <summary>
        /// 剩余可下载次数check
        /// </summary>
        /// <returns></returns>
        private bool DownloadEffectiveTimeCheck()
        {
            // An empty box passes and is later sent as limit_count 0. Non-empty text must satisfy
            // CommonUtils.IsInt and must not start or end with a space; both failures show the
            // same tip.
            bool checkResult = false;
            if (!string.IsNullOrEmpty(txt_DownloadLinkCreateEffectiveTime.Text))
            {
                if (!CommonUtils.IsInt(txt_DownloadLinkCreateEffectiveTime.Text))
                {
                    txb_LimitCountTip.Visibility = Visibility.Visible;
                    txt_DownloadLinkCreateEffectiveTime.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
                }
                else if (txt_DownloadLinkCreateEffectiveTime.Text.StartsWith(" ") || txt_DownloadLinkCreateEffectiveTime.Text.EndsWith(" "))
                {
                    txb_LimitCountTip.Visibility = Visibility.Visible;
                    txt_DownloadLinkCreateEffectiveTime.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
                }
                else
                {
                    checkResult = true;
                    txb_LimitCountTip.Visibility = Visibility.Hidden;
                    txt_DownloadLinkCreateEffectiveTime.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
                }
            }
            else
            {
                checkResult = true;
                txb_LimitCountTip.Visibility = Visibility.Hidden;
                txt_DownloadLinkCreateEffectiveTime.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
            }
            return checkResult;
        }

        /// <summary>
        /// 密码check
        /// </summary>
        /// <returns></returns>
        private bool PasswordCheck()
        {
            // Starts as passing and resets the tip and both borders, so an earlier error is
            // cleared before the new checks run.
            bool checkResult = true;
            txb_PasswordWrongTip.Visibility = Visibility.Hidden;
            txt_DownloadLinkEditPassWord.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
            txt_DownloadLinkEditPassWordConfirm.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
            if(rabt_PasswordUse.IsChecked == true)
            {
                // With password use on and both boxes blank, the check passes and the request
                // later carries an empty link_password. Otherwise the two entries must match
                // exactly, and the first may not start or end with a space; a mismatch is reported
                // before the space rule.
                if (!string.IsNullOrWhiteSpace(txt_DownloadLinkEditPassWord.Password) || !string.IsNullOrWhiteSpace(txt_DownloadLinkEditPassWordConfirm.Password))
                {
                    if (!txt_DownloadLinkEditPassWord.Password.Equals(txt_DownloadLinkEditPassWordConfirm.Password))
                    {
                        txb_PasswordWrongTip.Text = LocalSetting.GetLanguageResources("DownloadLink_PasswordTip");
                        txb_PasswordWrongTip.Visibility = Visibility.Visible;
                        txt_DownloadLinkEditPassWord.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
                        txt_DownloadLinkEditPassWordConfirm.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
                        checkResult = false;
                    }
                    else if (txt_DownloadLinkEditPassWord.Password.ToString().StartsWith(" ") || (txt_DownloadLinkEditPassWord.Password.ToString().EndsWith(" ")))
                    {
                        txb_PasswordWrongTip.Text = LocalSetting.GetLanguageResources("DownloadLink_PassWordWhiteSpace");
                        txb_PasswordWrongTip.Visibility = Visibility.Visible;
                        txt_DownloadLinkEditPassWord.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
                        txt_DownloadLinkEditPassWordConfirm.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
                        checkResult = false;
                    }
                }
            }
            return checkResult;
        }

        /// <summary>
        /// 获取编辑Download link的参数
        /// </summary>
        /// <returns></returns>
        private DownloadLinkEditParameters GetDownloadLinkEditParameters()
        {
            // Returns null only when an exception is thrown while building the request; the click
            // handler then does nothing further.
            DownloadLinkEditParameters downloadLinkEditParameters = null;
            try
            {
                // An empty picker is filled here so that SelectedDate.Value below has a value. It
                // takes the stored limit date if it lies from today through 2037, otherwise one
                // month from now. The picker itself is updated, so the success dialog shows the
                // same date.
                if (date_EffectiveTime.SelectedDate == null)
                {
                    if (DateTime.TryParse(_limitDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime limitTime) && (limitTime.Date > DateTime.Now.Date.AddDays(-1) && limitTime.Date < new DateTime(2038, 1, 1)))
                    {
                        date_EffectiveTime.SelectedDate = limitTime;
                    }
                    else
                    {
                        date_EffectiveTime.SelectedDate = DateTime.Now.AddMonths(1);
                    }
                }
                // Each chip's address is appended with a trailing comma, and the Substring calls
                // below cut at the last comma. For example, "a@x,b@x," becomes "a@x,b@x", and no
                // chips gives "".
                string strSendMail = "";
                string strNotifyMail = "";
                if (rad_SendMail.IsChecked == true)
                {
                    foreach (EmailBtn email in wrap_SendMailAddressConfirm.Children)
                    {
                        strSendMail += email.email.Text + ",";
                    }
                }
                if (rad_NotifyUseful.IsChecked == true)
                {
                    foreach (EmailBtn email in wrap_NotifyMailAddressConfirm.Children)
                    {
                        strNotifyMail += email.email.Text + ",";
                    }
                }
                // limit_count trims the text; empty becomes 0, and otherwise int.Parse runs.
                // int.Parse throws for values beyond the int range, so the variable stays null and
                // the method returns null. link_password comes from the first box only, and
                // dw_pass_invalid_flag is "On" exactly when password use is off.
                downloadLinkEditParameters = new DownloadLinkEditParameters()
                {
                    download_link_num = _downloadLinkListContent.download_link_num,
                    limit_date = date_EffectiveTime.SelectedDate.Value.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture),
                    limit_count = string.IsNullOrWhiteSpace(txt_DownloadLinkCreateEffectiveTime.Text.Trim()) ? 0 : int.Parse(txt_DownloadLinkCreateEffectiveTime.Text.Trim()),
                    link_password = rabt_PasswordUse.IsChecked == true ? txt_DownloadLinkEditPassWord.Password : "",
                    link_lock = rad_LinkUnLock.IsChecked == true ? "Off" : "On",
                    dw_pass_invalid_flag = rabt_PasswordNotUse.IsChecked == true ? "On" : "Off",
                    domain = "",
                    title = txt_LinkCreateTitle.Text,
                    message = txt_Memo.Text,
                    updated_utc_date = _updated_utc_date,
                };

                if (rad_SendMail.IsChecked == true)
                {
                    // Mail on is coded as sendmail_flag 0 with push 1 for on or 2 for off. Mail
                    // off is flag 1 with no addresses and push 2, so leftover chips are not sent.
                    downloadLinkEditParameters.sendmail_flag = 0;
                    downloadLinkEditParameters.mailto = string.IsNullOrEmpty(strSendMail)?"": strSendMail.Substring(0, strSendMail.LastIndexOf(','));
                    downloadLinkEditParameters.send_push_flag = rad_SendMailPushOn.IsChecked == true ? 1 : 2;
                }
                else
                {
                    downloadLinkEditParameters.sendmail_flag = 1;
                    downloadLinkEditParameters.mailto = "";
                    downloadLinkEditParameters.send_push_flag = 2;
                }

                if (rad_NotifyUseful.IsChecked == true)
                {
                    // Notification uses the text "On" or "Off", with the same push coding: 1 for
                    // on, 2 for off or unused.
                    downloadLinkEditParameters.notice = "On";
                    downloadLinkEditParameters.notify_mailto = string.IsNullOrEmpty(strNotifyMail) ? "" : strNotifyMail.Substring(0, strNotifyMail.LastIndexOf(','));
                    downloadLinkEditParameters.notify_push_flag = rad_NotifyPushOn.IsChecked == true ? 1 : 2;
                }
                else
                {
                    downloadLinkEditParameters.notice = "Off";
                    downloadLinkEditParameters.notify_mailto = "";
                    downloadLinkEditParameters.notify_push_flag = 2;
                }
            }
            catch (Exception errMsg)
            {
                LogUtil.Error(errMsg);
            }
            return downloadLinkEditParameters;
        }

        /// <summary>
        /// 更新Download Link events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void DownloadLinkEditUpdate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // grid_Main stays disabled for the whole operation and is re-enabled in finally,
                // which blocks a second click while the request runs.
                grid_Main.IsEnabled = false;
                // The && chain stops at the first failing check. Tips of later checks are
                // therefore not refreshed until the earlier checks pass.
                if (TitleCheck() && SendMailCheck() && NotifyAddressCheck() && DownloadEffectiveTimeCheck() && PasswordCheck())
                {
                    DownloadLinkEditParameters downloadLinkEditParameters = GetDownloadLinkEditParameters();
                    if (downloadLinkEditParameters != null)
                    {
                        // The web call runs on a thread-pool task so the UI thread keeps
                        // responding. Code after the await resumes on the UI thread, where the
                        // controls can be touched.
                        ResultAccessStatus resultModel = await Task.Factory.StartNew(() =>
                        {
                            return APIFunc.EditDownloadLink(downloadLinkEditParameters);
                        });
                        if (resultModel != null)
                        {
                            if (resultModel.access_status.success)
                            {
                                // The success dialog receives the picker date formatted
                                // yyyy-MM-dd, the count and password actually sent, the link's
                                // file name and url, and operType 1.
                                DownloadLinkCreateSuccess _successResult = new DownloadLinkCreateSuccess(
                                new CreateSuccesResult()
                                {
                                    fileName = _downloadLinkListContent.file_name,
                                    expireDate = date_EffectiveTime.SelectedDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                                    limitCount = downloadLinkEditParameters.limit_count.ToString(),
                                    password = downloadLinkEditParameters.link_password,
                                    url = _downloadLinkListContent.url,
                                    operType = 1
                                }
                                );
                                // Setting DialogResult to true closes this window. The success
                                // dialog then opens modally, owned by the main window rather than
                                // by this closed one.
                                _successResult.Owner = LocalSetting.MainWind;
                                this.DialogResult = true;
                                this.Close();
                                _successResult.ShowDialog();
                            }
                            else
                            {
                                // A password error keeps this window open and only shows a red
                                // toast for 3000 ms, so the user can correct the entry and retry.
                                if ((int)WebAPIHelper.DownloadLinkEditEnum.PasswordError == resultModel.access_status.code)
                                {
                                    ToastMessageShow(resultModel.access_status.message, true, 3000);
                                    return;
                                }
                                if (!string.IsNullOrWhiteSpace(resultModel.access_status.message))
                                {
                                    // Any other failure closes the window with DialogResult false
                                    // and leaves the server message, or empty text, in
                                    // _dilogResult.
                                    _dilogResult = resultModel.access_status.message;
                                }
                                else
                                {
                                    _dilogResult = "";
                                }
                                this.DialogResult = false;
                            }
                        }
                        else
                        {
                            // A null reply is treated as no connection and stores the
                            // Msg_NetworkUnConnected resource text.
                            _dilogResult = this.FindResource("Msg_NetworkUnConnected").ToString();
                            this.DialogResult = false;
                        }
                    }
                }
            }
            catch (Exception errMsg)
            {
                LogUtil.Error(errMsg);
            }
            finally
            {
                grid_Main.IsEnabled = true;
            }
        }
        private void DownloadLinkEditCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult, so a ShowDialog call on this window returns
            // false.
            this.Close();
        }

        /// <summary>
        /// 顯示Toast訊息框
        /// message:要顯示的訊息
        /// isErrorMsg:是否為錯誤訊息
        /// showTime:訊息要顯示的時間
        /// </summary>
        /// <param name="message"></param>
        /// <param name="showTime"></param>
        public async void ToastMessageShow(string message, bool isErrorMsg, int showTime = 3000)
        {
            try
            {
                // Hides any toast already showing, then colours it red with the alert icon for
                // errors, or green with the check icon otherwise.
                bd_Message.Visibility = Visibility.Collapsed;

                if (isErrorMsg)
                {
                    img_Alert.Visibility = Visibility.Visible;
                    img_Checked.Visibility = Visibility.Hidden;

                    bd_Message.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("Red"));
                }
                else
                {
                    img_Alert.Visibility = Visibility.Hidden;
                    img_Checked.Visibility = Visibility.Visible;

                    bd_Message.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("Green"));
                }

                // The tick count tags this showing, and after the delay the toast is hidden only
                // if the tag is unchanged. For example, with toasts at 0 s and 1 s, both 3000 ms,
                // the first delay ends at 3 s, finds the newer tag and leaves the toast visible
                // until 4 s.
                string tagShow = DateTime.Now.Ticks.ToString();
                bd_Message.Tag = tagShow;
                txb_Message.Text = message;
                bd_Message.Visibility = Visibility.Visible;

                await Task.Delay(showTime);

                if (bd_Message.Tag.ToString() == tagShow)
                {
                    bd_Message.Visibility = Visibility.Collapsed;
                }
            }
            catch
            {
                // Any failure simply hides the toast.
                bd_Message.Visibility = Visibility.Collapsed;
            }
        }

        private void StoryboardHiddenPopup_Completed(object sender, EventArgs e)
        {
            // Hides the toast when a storyboard completes, independently of the timed hide in
            // ToastMessageShow.
            bd_Message.Visibility = Visibility.Collapsed;
        }

        private void SendMailPushOn_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Shows the recipient address area, clears typed text and both tips, and restores
                // the normal border. Push-on is forced only when neither push option is checked.
                grid_SendMail.Visibility = Visibility.Visible;
                txt_SendMailAddress.Text = "";
                txb_SendMailAddressWrongTip.Visibility = Visibility.Hidden;
                txb_SendMailAddressTip.Visibility = Visibility.Hidden;
                if (!(rad_SendMailPushOn.IsChecked == true || rad_SendMailPushOff.IsChecked == true))
                {
                    rad_SendMailPushOn.IsChecked = true;
                }

                txt_SendMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
            }
            catch (Exception errMsg)
            {
                LogUtil.Error(errMsg);
            }
        }

        private void SendMailPushOff_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same reset as above, but it hides the recipient area. Existing chips stay in the
                // panel, and the request includes them only while rad_SendMail is checked.
                grid_SendMail.Visibility = Visibility.Hidden;
                txt_SendMailAddress.Text = "";
                txb_SendMailAddressWrongTip.Visibility = Visibility.Hidden;
                txb_SendMailAddressTip.Visibility = Visibility.Hidden;
                if (!(rad_SendMailPushOn.IsChecked == true || rad_SendMailPushOff.IsChecked == true))
                {
                    rad_SendMailPushOn.IsChecked = true;
                }

                txt_SendMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
            }
            catch (Exception errMsg)
            {
                LogUtil.Error(errMsg);
            }
        }
        private void NotifyUseful_Checked(object sender, RoutedEventArgs e)
        {
            try
            {

                // Shows the notification area, clears typed text and both tips, and selects
                // push-on if neither push option is set.
                grid_NotifyMail.Visibility = Visibility.Visible;
                txt_NotifyMailAddress.Text = "";
                txb_NotifyMailAddressTip.Visibility = Visibility.Hidden;
                txb_NotifyAddressWrongTip.Visibility = Visibility.Hidden;
                if (!(rad_NotifyPushOn.IsChecked == true || rad_NotifyPushOff.IsChecked == true))
                {
                    rad_NotifyPushOn.IsChecked = true;
                }
                txt_NotifyMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
            }
            catch (Exception errMsg)
            {
                LogUtil.Error(errMsg);
            }
        }
        private void NotifyUseless_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hides the notification area with the same reset. Existing chips are kept, and
                // the request includes them only while rad_NotifyUseful is checked.
                grid_NotifyMail.Visibility = Visibility.Hidden;
                txt_NotifyMailAddress.Text = "";
                txb_NotifyMailAddressTip.Visibility = Visibility.Hidden;
                txb_NotifyAddressWrongTip.Visibility = Visibility.Hidden;
                if (!(rad_NotifyPushOn.IsChecked == true || rad_NotifyPushOff.IsChecked == true))
                {
                    rad_NotifyPushOn.IsChecked = true;
                }
                txt_NotifyMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
            }
            catch (Exception errMsg)
            {
                LogUtil.Error(errMsg);
            }
        }

        //ユーザー追加を確定したら
        private void SendMailAddress_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Enter with non-blank text runs the server check at once. The boolean result is
                // not used, because MailResultOperation already updates the chips, text and tips.
                if (e.Key == Key.Return && !string.IsNullOrWhiteSpace(txt_SendMailAddress.Text))
                {
                    MailCheckResultModel mailCheckResult = MailCheck(txt_SendMailAddress.Text, 1);
                    MailResultOperation(1, mailCheckResult);
                }
            }
            catch (Exception errMsg)
            {
                LogUtil.Error(errMsg);
            }
        }

        private void NotifyMailAddressConfirm_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Same Enter handling for the notification box, using type 2.
                if (e.Key == Key.Return && !string.IsNullOrWhiteSpace(txt_NotifyMailAddress.Text))
                {
                    MailCheckResultModel mailCheckResult = MailCheck(txt_NotifyMailAddress.Text, 2);
                    MailResultOperation(2, mailCheckResult);
                }
            }
            catch (Exception errMsg)
            {
                LogUtil.Error(errMsg);
            }
        }

        private MailCheckResultModel MailCheck(string mailString, int type)
        {
            // Wraps the raw box text and the type into the request model, and the reply's
            // correct_mail and error_mail lists then drive MailResultOperation. On an exception,
            // the freshly constructed model is returned instead of null.
            MailCheckResultModel mailCheckResult = new MailCheckResultModel();
            try
            {
                MailCheckParameters mailParam = new MailCheckParameters()
                {
                    operation_original = type,
                    mail_address = mailString
                };
                MailCheckRequestModel mailCheck = new MailCheckRequestModel()
                {
                    parameters = mailParam
                };
                mailCheckResult = APIFunc.MailCheck(mailCheck);
            }
            catch (Exception errMsg)
            {
                LogUtil.Error(errMsg);
            }
            return mailCheckResult;
        }

        private bool MailResultOperation(int type, MailCheckResultModel result)
        {
            // Returns false only when the reply lists rejected addresses. A null reply changes
            // nothing and returns true. Type 1 works on the recipient controls and type 2 on the
            // notification ones; any other type returns true with nothing changed.
            bool flag = true;
            if (result != null)
            {
                if (1 == type)
                {
                    // The box is cleared first and refilled below only with addresses that still
                    // need attention.
                    txt_SendMailAddress.Text = "";
                    string correctMail = "";
                    if (result.correct_mail.Count != 0)
                    {
                        // With chips already present, addresses new to the panel become chips, and
                        // addresses already shown are collected into correctMail. Repeats of a new
                        // address inside the reply collapse in cSet.
                        if (wrap_SendMailAddressConfirm.Children.Count > 0)
                        {
                            HashSet<string> set = new HashSet<string>();
                            HashSet<string> cSet = new HashSet<string>();
                            foreach (EmailBtn emailBtn in wrap_SendMailAddressConfirm.Children)
                            {
                                set.Add(emailBtn.email.Text.ToString());
                            }
                            // For example, with an existing chip a@x and correct_mail [a@x, b@x,
                            // b@x], b@x becomes one chip and correctMail is "a@x,".
                            foreach(string address in result.correct_mail)
                            {
                                if (!set.Contains(address))
                                {
                                    cSet.Add(address);
                                }
                                else
                                {
                                    correctMail += address + ",";
                                }
                            }
                            foreach (string str in cSet)
                            {
                                EmailBtn email = new EmailBtn();
                                email._emailCommand.Email = str;
                                email.email.Text = str;
                                email._emailCommand.EmailCommand = new DelegateCommand<string>(DeleteEmail);
                                email.Margin = new Thickness(5);
                                wrap_SendMailAddressConfirm.Children.Add(email);
                            }
                        }
                        else
                        {
                            // With an empty panel, the first copy of each address becomes a chip
                            // and every later copy in the same reply is appended to correctMail.
                            // For example, [c@x, c@x] gives one chip and correctMail "c@x,".
                            HashSet<string> set = new HashSet<string>();
                            foreach (string str in result.correct_mail)
                            {
                                if (set.Contains(str))
                                {
                                    correctMail += str + ",";
                                    continue;
                                }
                                set.Add(str);
                                EmailBtn email = new EmailBtn();
                                email._emailCommand.Email = str;
                                email.email.Text = str;
                                email._emailCommand.EmailCommand = new DelegateCommand<string>(DeleteEmail);
                                email.Margin = new Thickness(5);
                                wrap_SendMailAddressConfirm.Children.Add(email);
                            }
                        }
                    }

                    // Rejected addresses are written back to the box followed by the duplicates,
                    // with the trailing comma removed and the caret placed at the end, and the
                    // method reports failure. For example, error_mail [bad] with correctMail
                    // "a@x," gives "bad,a@x".
                    if (result.error_mail.Count != 0)
                    {
                        string errorMail = "";
                        foreach (string str in result.error_mail)
                        {
                            errorMail += str + ",";
                        }
                        flag = false;
                        errorMail += correctMail;
                        txt_SendMailAddress.Text = errorMail.Substring(0, errorMail.LastIndexOf(','));
                        txt_SendMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
                        txb_SendMailAddressWrongTip.Visibility = Visibility.Visible;
                        txt_SendMailAddress.Select(txt_SendMailAddress.Text.Length, 0);
                    }
                    else
                    {
                        txt_SendMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
                        txb_SendMailAddressWrongTip.Visibility = Visibility.Hidden;
                    }

                    // Runs after the error branch, so whenever duplicates exist the box ends up
                    // holding only the duplicates, for example "a@x", with the red border. The
                    // return value keeps whatever the error branch set.
                    if (correctMail.Length > 0)
                    {
                        txt_SendMailAddress.Text = correctMail.Substring(0, correctMail.LastIndexOf(','));
                        txt_SendMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
                    }
                }
                else if (2 == type)
                {
                    // Notification version of the same steps; chips created here are bound to
                    // DeleteNotifyEmail.
                    txt_NotifyMailAddress.Text = "";
                    string correctMail = "";
                    if (result.correct_mail.Count != 0)
                    {
                        if (wrap_NotifyMailAddressConfirm.Children.Count > 0)
                        {
                            HashSet<string> set = new HashSet<string>();
                            HashSet<string> cSet = new HashSet<string>();
                            foreach (EmailBtn emailBtn in wrap_NotifyMailAddressConfirm.Children)
                            {
                                set.Add(emailBtn.email.Text.ToString());
                            }
                            foreach (string address in result.correct_mail)
                            {
                                if (!set.Contains(address))
                                {
                                    cSet.Add(address);
                                }
                                else
                                {
                                    correctMail += address + ",";
                                }
                            }
                            foreach (string str in cSet)
                            {
                                EmailBtn email = new EmailBtn();
                                email._emailCommand.Email = str;
                                email.email.Text = str;
                                email._emailCommand.EmailCommand = new DelegateCommand<string>(DeleteNotifyEmail);
                                email.Margin = new Thickness(5);
                                wrap_NotifyMailAddressConfirm.Children.Add(email);
                            }
                        }
                        else
                        {
                            HashSet<string> set = new HashSet<string>();
                            foreach (string str in result.correct_mail)
                            {
                                if (set.Contains(str))
                                {
                                    correctMail += str + ",";
                                    continue;
                                }
                                set.Add(str);
                                EmailBtn email = new EmailBtn();
                                email._emailCommand.Email = str;
                                email.email.Text = str;
                                email._emailCommand.EmailCommand = new DelegateCommand<string>(DeleteNotifyEmail);
                                email.Margin = new Thickness(5);
                                wrap_NotifyMailAddressConfirm.Children.Add(email);
                            }
                        }
                    }

                    // Rejected addresses plus duplicates are written back and the method reports
                    // failure, exactly as for type 1.
                    if (result.error_mail.Count != 0)
                    {
                        string errorMail = "";
                        foreach (string str in result.error_mail)
                        {
                            errorMail += str + ",";
                        }
                        flag = false;
                        errorMail += correctMail;
                        txt_NotifyMailAddress.Text = errorMail.Substring(0, errorMail.LastIndexOf(','));
                        txt_NotifyMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
                        txb_NotifyAddressWrongTip.Visibility = Visibility.Visible;
                        txt_NotifyMailAddress.Select(txt_NotifyMailAddress.Text.Length, 0);
                    }
                    else
                    {
                        // With no rejected addresses, any duplicates go back into the box and the
                        // wrong-address tip is hidden. Unlike type 1, the duplicates are not
                        // reapplied after the error branch.
                        if (correctMail.Length > 0)
                        {
                            txt_NotifyMailAddress.Text = correctMail.Substring(0, correctMail.LastIndexOf(','));
                            txt_NotifyMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
                        }
                        txt_NotifyMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
                        txb_NotifyAddressWrongTip.Visibility = Visibility.Hidden;
                    }
                }

            }

            return flag;
        }

        private void DeleteEmail(string email)
        {
            try
            {
                // Scans every chip and keeps the last one whose address matches, so only one chip
                // is removed per call even if the address appears twice. A child that is not an
                // EmailBtn makes the lookup throw, and the exception is logged.
                EmailBtn emailBtn = null;
                foreach (UIElement child in wrap_SendMailAddressConfirm.Children)
                {
                    EmailBtn control = child as EmailBtn;
                    if (control._emailCommand.Email.Equals(email))
                    {
                        emailBtn = control;
                    }
                }
                wrap_SendMailAddressConfirm.Children.Remove(emailBtn);
            }
            catch (Exception errMsg)
            {
                LogUtil.Error(errMsg);
            }
        }

        private void DeleteNotifyEmail(string email)
        {
            try
            {
                // Same last-match removal for the notification panel, reached from chips created
                // with DeleteNotifyEmail.
                EmailBtn emailBtn = null;
                foreach (UIElement child in wrap_NotifyMailAddressConfirm.Children)
                {
                    EmailBtn control = child as EmailBtn;
                    if (control._emailCommand.Email.Equals(email))
                    {
                        emailBtn = control;
                    }
                }
                wrap_NotifyMailAddressConfirm.Children.Remove(emailBtn);
            }
            catch (Exception errMsg)
            {
                LogUtil.Error(errMsg);
            }
        }
        private void MailAddress_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Shared by both address boxes, which are told apart by the control's Name; any
                // other sender does nothing.
                TextBox tBox = sender as TextBox;
                var key = tBox.Text;
                if (tBox.Name == "txt_SendMailAddress")
                {
                    if (string.IsNullOrEmpty(tBox.Text))
                    {
                        pop_MailList.IsOpen = false;
                    }
                    else
                    {
                        // Suggestions are address-book entries whose address, user name, company,
                        // phone or note contains the typed text, matched case-sensitively as
                        // string.Contains does. The popup opens only when at least one entry
                        // matches.
                        var sendMailData = _dw_attribute?.mail.Where(x => x.mail_address.Contains(key) || x.user_name.Contains(key) || x.company_name.Contains(key) || x.telphone.Contains(key) || x.note.Contains(key)).ToList();
                        if (sendMailData != null && sendMailData.Count > 0)
                        {
                            pop_MailList.IsOpen = true;
                        }
                        else
                        {
                            pop_MailList.IsOpen = false;
                        }
                        lv_MailList.ItemsSource = sendMailData;
                    }
                }
                else if (tBox.Name == "txt_NotifyMailAddress")
                {
                    // Empty text closes the notification popup and leaves its item list as it was.
                    if (string.IsNullOrEmpty(tBox.Text))
                    {
                        pop_NotifyMailList.IsOpen = false;
                    }
                    else
                    {
                        var NotifyMailDataSource = _dw_attribute?.mail.Where(x => x.mail_address.Contains(key) || x.user_name.Contains(key) || x.company_name.Contains(key) || x.telphone.Contains(key) || x.note.Contains(key)).ToList();
                        if (NotifyMailDataSource != null && NotifyMailDataSource.Count > 0)
                        {
                            pop_NotifyMailList.IsOpen = true;
                        }
                        else
                        {
                            pop_NotifyMailList.IsOpen = false;
                        }
                        lv_NotifyMailList.ItemsSource = NotifyMailDataSource;
                    }
                }

            }
            catch (Exception errMsg)
            {
                LogUtil.Error(errMsg);
            }
        }


        /// <summary>
        /// スクロール時にポップアップが追従していないので回避策。サブ画面でスクロールされても親画面のスクロールが消えるわけではないので、親画面のポップアップを消す
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Scroll_Content_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                // Both suggestion popups close on a vertical change of scroll_Content itself,
                // while horizontal changes and scrolls of nested viewers are ignored. A source
                // that is not a ScrollViewer makes the Name access throw, and the empty catch
                // swallows it.
                ScrollViewer scrvOriginal = e.OriginalSource as ScrollViewer;
                ScrollViewer scrvSource = e.Source as ScrollViewer;

                // スクロールした座標が違うときは、操作者がスクロールしたということ
                // 再スクロールの処理を呼ばないように、スクロールが起こった座標と
                // SourceのSCrollViwerが同じときのみ、処理を行う
                if (scrvOriginal.Name == "scroll_Content" && scrvSource.Name == "scroll_Content" && e.VerticalChange != 0)
                {
                    pop_MailList.IsOpen = false;
                    pop_NotifyMailList.IsOpen = false;
                    e.Handled = true;
                }
            }
            catch
            {
            }
        }

        private void Pop_MailList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handles clicks in the preview phase and hit-tests by hand to find the clicked row.
            // The early returns leave e.Handled false, so clicks on the scroll bar or on empty
            // space keep their normal effect. Only a completed row click or an exception marks the
            // event handled.
            try
            {
                // クリックされた座標を取得する
                Point p = e.GetPosition(lv_MailList);

                // クリックされた座標にあるビジュアル要素を探す
                HitTestResult result = VisualTreeHelper.HitTest(lv_MailList, p);

                // 見つけられなかったら、結果がnullで返る
                if (result == null)
                {
                    return;
                }

                // スクロールバーの上でクリックしていたら、無視する
                if (CommonUtils.FindVisualParent<ScrollBar>(result.VisualHit) != null)
                {
                    return;
                }

                // 行っぽいやつを探す
                ListViewItem row = CommonUtils.FindVisualParent<ListViewItem>(result.VisualHit);

                // 見つからなかったら、何もしない
                if (row == null)
                {
                    return;
                }

                // 行クリックの処理
                MailContent obj = row.DataContext as MailContent;

                // Picking a suggestion discards the typed filter text and any wrong-address state.
                txt_SendMailAddress.Text = "";
                txt_SendMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
                txb_SendMailAddressWrongTip.Visibility = Visibility.Hidden;

                // The clicked address becomes a chip only if no chip already shows the same text;
                // the popup closes either way.
                List<string> existMailList = new List<string>();
                foreach (EmailBtn emailBtn in wrap_SendMailAddressConfirm.Children)
                {
                    if (!existMailList.Contains(emailBtn.email.Text.ToString()))
                    {
                        existMailList.Add(emailBtn.email.Text.ToString());
                    }
                }

                if (!existMailList.Contains(obj.mail_address))
                {
                    EmailBtn email = new EmailBtn();
                    email._emailCommand.Email = obj.mail_address;
                    email.email.Text = obj.mail_address;
                    email._emailCommand.EmailCommand = new DelegateCommand<string>(DeleteEmail);
                    email.Margin = new Thickness(5);
                    wrap_SendMailAddressConfirm.Children.Add(email);
                }

                pop_MailList.IsOpen = false;

            }
            catch (Exception errMsg)
            {
                LogUtil.Error(errMsg);
            }
            e.Handled = true;
        }
        private void Pop_NotifyMailList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same row-click handling for the notification popup, adding chips bound to
            // DeleteNotifyEmail.
            try
            {
                // クリックされた座標を取得する
                Point p = e.GetPosition(lv_NotifyMailList);

                // クリックされた座標にあるビジュアル要素を探す
                HitTestResult result = VisualTreeHelper.HitTest(lv_NotifyMailList, p);

                // 見つけられなかったら、結果がnullで返る
                if (result == null)
                {
                    return;
                }

                // スクロールバーの上でクリックしていたら、無視する
                if (CommonUtils.FindVisualParent<ScrollBar>(result.VisualHit) != null)
                {
                    return;
                }

                // 行っぽいやつを探す
                ListViewItem row = CommonUtils.FindVisualParent<ListViewItem>(result.VisualHit);

                // 見つからなかったら、何もしない
                if (row == null)
                {
                    return;
                }

                // 行クリックの処理
                MailContent obj = row.DataContext as MailContent;

                txt_NotifyMailAddress.Text = "";
                txt_NotifyMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
                txb_NotifyAddressWrongTip.Visibility = Visibility.Hidden;

                List<string> existMailList = new List<string>();
                foreach (EmailBtn emailBtn in wrap_NotifyMailAddressConfirm.Children)
                {
                    if (!existMailList.Contains(emailBtn.email.Text.ToString()))
                    {
                        existMailList.Add(emailBtn.email.Text.ToString());
                    }
                }

                if (!existMailList.Contains(obj.mail_address))
                {
                    EmailBtn email = new EmailBtn();
                    email._emailCommand.Email = obj.mail_address;
                    email.email.Text = obj.mail_address;
                    email._emailCommand.EmailCommand = new DelegateCommand<string>(DeleteNotifyEmail);
                    email.Margin = new Thickness(5);
                    wrap_NotifyMailAddressConfirm.Children.Add(email);
                }

                pop_NotifyMailList.IsOpen = false;
            }
            catch (Exception errMsg)
            {
                LogUtil.Error(errMsg);
            }
            e.Handled = true;
        }

        private void Btn_MailList_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Serves both address sections: the button named btn_MailList targets the
                // recipient panel, and any other button targets the notification panel. The
                // matching text box and tip are reset first.
                List<string> existMailList = new List<string>();
                Button returnBtn = sender as Button;
                WrapPanel wrapPanel = null;
                if (returnBtn.Name == "btn_MailList")
                {
                    wrapPanel = wrap_SendMailAddressConfirm;
                    txt_SendMailAddress.Text = "";
                    txt_SendMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
                    txb_SendMailAddressWrongTip.Visibility = Visibility.Hidden;
                }
                else
                {
                    wrapPanel = wrap_NotifyMailAddressConfirm;
                    txt_NotifyMailAddress.Text = "";
                    txt_NotifyMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
                    txb_NotifyAddressWrongTip.Visibility = Visibility.Hidden;
                }
                foreach (EmailBtn emailBtn in wrapPanel.Children)
                {
                    if (!existMailList.Contains(emailBtn.email.Text.ToString()))
                    {
                        existMailList.Add(emailBtn.email.Text.ToString());
                    }
                }

                // The picker receives the addresses already shown and blocks until it is closed.
                // Afterwards, each selected address not already present becomes a chip with the
                // delete command of the chosen panel.
                EmailListWin _emailListWin = new EmailListWin(existMailList);
                _emailListWin.Owner = this;
                _emailListWin.ShowInTaskbar = true;
                _emailListWin.ShowDialog();
                if (_emailListWin.MailListSelected != null && _emailListWin.MailListSelected.Count > 0)
                {
                    foreach (string strMail in _emailListWin.MailListSelected)
                    {
                        if (!existMailList.Contains(strMail))
                        {
                            EmailBtn email = new EmailBtn();
                            email._emailCommand.Email = strMail;
                            email.email.Text = strMail;
                            if (returnBtn.Name == "btn_MailList")
                            {
                                email._emailCommand.EmailCommand = new DelegateCommand<string>(DeleteEmail);
                            }
                            else
                            {
                                email._emailCommand.EmailCommand = new DelegateCommand<string>(DeleteNotifyEmail);
                            }
                            email.Margin = new Thickness(5);
                            wrapPanel.Children.Add(email);
                        }
                    }
                }
            }
            catch (Exception errMsg)
            {
                LogUtil.Error(errMsg);
            }
        }

        private void Rabt_PasswordUse_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Shows both password rows. Entered passwords are kept when the rows are hidden
                // again, but GetDownloadLinkEditParameters sends an empty password while use is
                // off.
                lbl_Password.Visibility = Visibility.Visible;
                spl_Password.Visibility = Visibility.Visible;
                lbl_PasswordConfirm.Visibility = Visibility.Visible;
                spl_PassWordConfirm.Visibility = Visibility.Visible;
            }
            catch (Exception errMsg)
            {
                LogUtil.Error(errMsg);
            }
        }

        private void Rabt_PasswordNotUse_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hides the password rows without clearing their contents.
                lbl_Password.Visibility = Visibility.Hidden;
                spl_Password.Visibility = Visibility.Hidden;
                lbl_PasswordConfirm.Visibility = Visibility.Hidden;
                spl_PassWordConfirm.Visibility = Visibility.Hidden;
            }
            catch (Exception errMsg)
            {
                LogUtil.Error(errMsg);
            }
        }

        private void Btn_PasswordGeneration_Click(object sender, RoutedEventArgs e)
        {
            string pwd;
            try
            {
                // Always produces twelve characters in a fixed layout of three digits, three
                // lowercase, three uppercase and three symbols, each drawn independently. Writing
                // the PasswordBox raises PasswordChanged, which rates this layout as strong.
                pwd = ForLoop(3, _char09) + ForLoop(3, _charaz) + ForLoop(3, _charAZ) + ForLoop(3, _chars);
                txt_DownloadLinkEditPassWord.Password = pwd;
                // Both mirrors are set directly as well, so the generated text appears in
                // whichever control of each pair is visible.
                txt_PassWordShow.Text = pwd;
                txt_DownloadLinkEditPassWordConfirm.Password = pwd;
                txt_PassWordConfirmShow.Text = pwd;
            }
            catch (Exception errMsg)
            {
                LogUtil.Error(errMsg);
            }
        }

        /// <summary>
        /// パスワード生成ロジックをつくる
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public IEnumerable<char> To(char start, char end)
        {
            // Returns the inclusive range from start to end, for example 'a' to 'z' gives 26
            // characters. If start is greater than end, it returns the empty string, which acts as
            // an empty character sequence.
            try
            {
                if (start <= end)
                    return Enumerable.Range(start, end - start + 1).Select(i => (char)i);
            }
            catch (Exception errMsg)
            {
                LogUtil.Error(errMsg);
            }
            return "";
        }

        public string ForLoop(int num, char[] chars)
        {
            char[] code;
            int max;
            // Returns an empty string for a non-positive count or a null or empty set, so
            // NextIndex never receives max 0.
            if (num <= 0 || chars == null || chars.Length == 0)
            {
                return "";
            }
            code = new char[num];
            max = chars.Length;
            // The post-decrement fills the array from the end: num 3 writes code[2], then code[1],
            // then code[0].
            while (num-- > 0)
            {
                code[num] = chars[NextIndex(max)];
            }
            return new string(code);
        }

        private static int NextIndex(int max)
        {
            // Rejection sampling over 32-bit values removes modulo bias. For max 10, uint.MaxValue
            // % 10 is 5, so limit is 4294967290. Values at or above it are redrawn, and the
            // 4294967290 accepted values divide evenly into ten residues.
            byte[] buffer = new byte[4];
            uint limit = uint.MaxValue - (uint.MaxValue % (uint)max);
            uint value;
            do
            {
                _random.GetBytes(buffer);
                value = BitConverter.ToUInt32(buffer, 0);
            } while (value >= limit);
            return (int)(value % (uint)max);
        }


        //パスワードを変更したら
        private void Txt_DownloadLinkEditPassWord_PasswordChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txt_DownloadLinkEditPassWord.Password))
                {
                    // An empty password clears all three strength bars.
                    pb_PsdLow.Value = 0;
                    pb_PsdMiddle.Value = 0;
                    pb_PsdStrong.Value = 0;
                }
                else
                {
                    string pwd = txt_DownloadLinkEditPassWord.Password;
                    char[] pwdc = pwd.ToArray();
                    // Each AInB call adds 1 if the password uses that class at all, so result
                    // ranges from 0 to 4. Strong needs all four classes and at least 12
                    // characters; medium needs two classes and at least 8. For example, "abcd1234"
                    // is medium, "Ab1_Ab1_" is only medium because it is shorter than 12, and
                    // characters outside the four sets, spaces included, count for nothing.
                    int r0 = AInB(pwdc, _char09);//数字
                    int r1 = AInB(pwdc, _charaz);//小写字母
                    int r2 = AInB(pwdc, _charAZ);//大写字母
                    int r3 = AInB(pwdc, _chars);//特殊符号
                    int result = r0 + r1 + r2 + r3;
                    if (result >= 4 && pwd.Length >= 12)
                    {
                        //強
                        pb_PsdLow.Value = 1;
                        pb_PsdMiddle.Value = 1;
                        pb_PsdStrong.Value = 1;
                    }
                    else if (result >= 2 && pwd.Length >= 8)
                    {
                        //中
                        pb_PsdLow.Value = 1;
                        pb_PsdMiddle.Value = 1;
                        pb_PsdStrong.Value = 0;
                    }
                    else
                    {
                        //弱
                        pb_PsdLow.Value = 1;
                        pb_PsdMiddle.Value = 0;
                        pb_PsdStrong.Value = 0;
                    }
                    // Copies to the mirror only while the PasswordBox is visible, and
                    // Txt_PassWordShow_TextChanged copies back only while the mirror is visible.
                    // With one control of the pair shown at a time, each edit flows in one
                    // direction.
                    if (txt_DownloadLinkEditPassWord.Visibility == Visibility.Visible)
                    {
                        txt_PassWordShow.Text = pwd;
                    }
                }
            }
            catch (Exception errMsg)
            {
                LogUtil.Error(errMsg);
            }
        }

        private int AInB(char[] A, char[] B)
        {
            // Returns 1 at the first character of A found in B and 0 otherwise, so it counts
            // whether a class is present, not how often.
            if (A == null || B == null || A.Length == 0 || B.Length == 0)
            {
                return 0;
            }
            foreach (char a in A)
            {
                if (B.Contains(a))
                {
                    return 1;
                }
            }
            return 0;
        }

        //パスワード表示テキストボックスが変更したら
        private void Txt_PassWordShow_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Pushes the mirror's text into the PasswordBox only while the mirror is shown,
                // which in turn refreshes the strength bars.
                if (txt_PassWordShow.Visibility == Visibility.Visible)
                {
                    txt_DownloadLinkEditPassWord.Password = txt_PassWordShow.Text;
                }
            }
            catch (Exception errMsg)
            {
                LogUtil.Error(errMsg);
            }
        }

        //パスワード表示ボタンが押すと
        private void Btn_PasswordEye_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Toggles which control of the pair is visible and swaps the icon. Nothing is
                // copied here, because the change handlers already keep both controls in step.
                if (txt_DownloadLinkEditPassWord.Visibility == Visibility.Visible)
                {
                    PackIcon pi = new PackIcon();
                    pi.Kind = PackIconKind.EyeOff;
                    btn_PasswordEye.Content = pi;
                    txt_PassWordShow.Visibility = Visibility.Visible;
                    txt_DownloadLinkEditPassWord.Visibility = Visibility.Collapsed;
                }
                else
                {
                    PackIcon pi = new PackIcon();
                    pi.Kind = PackIconKind.Eye;
                    btn_PasswordEye.Content = pi;
                    txt_DownloadLinkEditPassWord.Visibility = Visibility.Visible;
                    txt_PassWordShow.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception errMsg)
            {
                LogUtil.Error(errMsg);
            }
        }

        //パスワード確認入力したら
        private void Txt_DownloadLinkEditPassWordConfirm_PasswordChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // The confirmation pair follows the same one-way copying rule, and has no strength
                // rating.
                if (txt_DownloadLinkEditPassWordConfirm.Visibility == Visibility.Visible)
                {
                    txt_PassWordConfirmShow.Text = txt_DownloadLinkEditPassWordConfirm.Password;
                }
            }
            catch (Exception errMsg)
            {
                LogUtil.Error(errMsg);
            }
        }

        //パスワード確認表示テキストボックスが変更したら
        private void Txt_PassWordConfirmShow_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (txt_PassWordConfirmShow.Visibility == Visibility.Visible)
                {
                    txt_DownloadLinkEditPassWordConfirm.Password = txt_PassWordConfirmShow.Text;
                }
            }
            catch (Exception errMsg)
            {
                LogUtil.Error(errMsg);
            }
        }

        //パスワード確認表示ボタンが押すと
        private void Btn_PasswordConfirmEye_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same visibility and icon toggle for the confirmation pair.
                if (txt_DownloadLinkEditPassWordConfirm.Visibility == Visibility.Visible)
                {
                    PackIcon pi = new PackIcon();
                    pi.Kind = PackIconKind.EyeOff;
                    btn_PasswordConfirmEye.Content = pi;
                    txt_PassWordConfirmShow.Visibility = Visibility.Visible;
                    txt_DownloadLinkEditPassWordConfirm.Visibility = Visibility.Collapsed;
                }
                else
                {
                    PackIcon pi = new PackIcon();
                    pi.Kind = PackIconKind.Eye;
                    btn_PasswordConfirmEye.Content = pi;
                    txt_DownloadLinkEditPassWordConfirm.Visibility = Visibility.Visible;
                    txt_PassWordConfirmShow.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception errMsg)
            {
                LogUtil.Error(errMsg);
            }
        }

        private void PART_TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Normalises text typed into the date picker's box. A date from today through
            // 2037-12-31 is selected, other non-empty text is replaced by one month from now, and
            // empty text clears the selection. Parsing uses the invariant culture, as the other
            // date checks do.
            TextBox dateTextBox = sender as TextBox;
            if (DateTime.TryParse(dateTextBox.Text.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime limitTime) && (limitTime.Date > DateTime.Now.Date.AddDays(-1) && limitTime.Date < new DateTime(2038, 1, 1)))
            {
                date_EffectiveTime.SelectedDate = limitTime;
            }
            else if (!string.IsNullOrEmpty(dateTextBox.Text.ToString()))
            {
                date_EffectiveTime.SelectedDate = DateTime.Now.AddMonths(1);
            }
            else
            {
                date_EffectiveTime.SelectedDate = null;
            }
        }

        private void Txt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // Accepts only input made entirely of ASCII digits, and anything else is blocked.
                // If that same rejected text already sits in the box, it is removed and the caret
                // moves to the end.
                Regex intStr = new Regex("^[0-9]+$");
                bool flag = intStr.IsMatch(e.Text);
                if (!flag)
                {
                    TextBox t = sender as TextBox;
                    if (t.Text.Contains(e.Text))
                    {
                        t.Text = t.Text.Replace(e.Text, "");
                        t.SelectionStart = t.Text.Length;
                    }
                    e.Handled = true;
                }
            }
            catch
            {

            }
        }

        private void Txt_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // A paste goes through only if it is text made entirely of digits. Non-text data, and
            // text such as "12a" or "1 2", cancels the paste.
            try
            {
                // 粘贴的格式为文本
                if (e.DataObject.GetDataPresent(typeof(String)))
                {
                    // 获取到文本数据
                    string str = (string)e.DataObject.GetData(typeof(String));

                    Regex intStr = new Regex("^[0-9]+$");
                    bool flag = intStr.IsMatch(str);
                    if (!flag)
                    {
                        e.CancelCommand();
                    }
                }
                else
                {
                    // 只允许复制文本，防止复制其它格式的数据
                    e.CancelCommand();
                }
            }
            catch
            {

            }
        }

        private void Txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                TextBox t = sender as TextBox;

                // Strips every space and moves the caret back one place, clamped to the text. For
                // example, "12 3" with the caret at 3 becomes "123" with the caret at 2. Setting
                // Text raises TextChanged again, but that second pass finds no space and stops.
                if (t.Text.Contains(" "))
                {
                    int sIndex = t.SelectionStart;
                    t.Text = t.Text.Replace(" ", "");
                    sIndex -= 1;
                    if (sIndex > t.Text.Length)
                    {
                        sIndex = t.Text.Length;
                    }
                    if (sIndex < 0)
                    {
                        sIndex = 0;
                    }
                    t.SelectionStart = sIndex;
                }
            }
            catch
            {

            }
        }

    }
}
