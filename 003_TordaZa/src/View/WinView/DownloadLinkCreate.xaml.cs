using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Mvvm;
using TordaZa.Model.Parameters;
using TordaZa.Model.WebResult;
using TordaZa.Style.ControlEx;
using TordaZa.Utils;
using TordaZa.ViewModel;

namespace TordaZa.View.WinView
{
    /// <summary>
    /// DownloadLinkCreate.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadLinkCreate : Window
    {
        //url发布成功之后，返回的信息
        public CreateSuccesResult CreateSucces = new CreateSuccesResult();
        /// <summary>
        /// Source of the dialog's defaults: zip file name, title, the creator's mail address, mail
        /// subject and template parts, the link URL shown in the preview, and the address book
        /// searched in MailAddress_TextChanged. Every read of it goes through ?., so when it is
        /// null those values come out null instead of throwing at that read.
        /// </summary>
        private DwAttribute _dw_attribute;

        /// <summary>
        /// Files the link covers. More than one switches the dialog to a user-named zip with
        /// extension "zip". With exactly one, its object_name is shown and its extension is sent;
        /// that path indexes [0], so at least one entry is expected.
        /// </summary>
        private List<DownloadLinkFileList> _fileLists = new List<DownloadLinkFileList>();
        /// <summary>
        /// Only ParentPathData.path_num and path_name are read from this, when the request is
        /// built.
        /// </summary>
        private PathViewModel _pathView = new PathViewModel();
        /// <summary>
        /// Passed unchanged into the request as target; _operationOrigin likewise becomes
        /// operation_origin.
        /// </summary>
        private string _targetValue = "";
        private string _operationOrigin = "";

        /// <summary>
        /// Message for the caller when the dialog ends with DialogResult false: the server's
        /// message, the network resource text, or empty when the server message is blank.
        /// </summary>
        public string _dilogResult = "";
        /// <summary>
        /// Subject and body from the template editor, set only when that editor is accepted. The
        /// body is stored with "&lt;br/&gt;" in place of line breaks; _isMailEdited tells whether
        /// these replace the defaults from _dw_attribute.
        /// </summary>
        private string _mailTitle = "";
        private string _mailContent = "";
        private bool _isMailEdited = false;
        /// <summary>
        /// Character sets shared by password generation and the strength meter; built in the
        /// constructor so they exist before Window_Loaded generates the first password.
        /// </summary>
        private char[] _char09;
        private char[] _charaz;
        private char[] _charAZ;
        private char[] _chars;

        /// <summary>
        /// One static generator shared by every instance; NextIndex draws all random bytes from it.
        /// </summary>
        private static readonly RandomNumberGenerator _random = RandomNumberGenerator.Create();
        public DownloadLinkCreate(List<DownloadLinkFileList> fileLists, PathViewModel pathView,
            string targetValue, string operationOrigin,DwAttribute dw_attribute)
        {
            // Arguments are stored first; the controls are filled in later, partly here and partly
            // in Window_Loaded.
            _fileLists = fileLists;
            _pathView = pathView;
            _targetValue = targetValue;
            _operationOrigin = operationOrigin;
            _dw_attribute = dw_attribute;
            InitializeComponent();
            try
            {
                // To('0','9') yields the ten digits, and each letter range yields 26 characters,
                // since To includes both ends.
                _char09 = To('0', '9').ToArray();
                _charaz = To('a', 'z').ToArray();
                _charAZ = To('A', 'Z').ToArray();
                // Nineteen symbols; AInB also uses this set to count the symbol category for the
                // strength meter.
                _chars = "_-?<>@#$%^&*()[]}{/".ToArray();
                // Setting IsChecked raises each radio button's Checked event, so the sections tied
                // to them get their starting state here: password on, link mail not sent,
                // notification off, push on for both.
                rabt_PasswordUse.IsChecked = true;
                rad_NotSendMail.IsChecked = true;
                rad_SendMailPushOn.IsChecked = true;
                rad_NotifyUseless.IsChecked = true;
                rad_NotifyPushOn.IsChecked = true;
                // Starts the count at "0", which DownloadEffectiveTimeCheck accepts and the
                // request sends as limit_count 0.
                txt_DownloadLinkCreateEffectiveTime.Text = "0";
                // Default expiry is one month from now; GetDownloadLinkNewParameters and the
                // preview fall back to the same value when the picker is empty.
                dat_LimitDate.SelectedDate = DateTime.Now.AddMonths(1);
                // default(DateTime) is 0001-01-01, so this range blocks every day up to yesterday
                // and today stays the earliest pickable date.
                dat_LimitDate.BlackoutDates.Add(new CalendarDateRange(default(DateTime), DateTime.Now.Date.AddDays(-1)));
                // Blocks 2038-01-01 and later; PART_TextBox_LostFocus applies the same upper bound
                // to dates typed by hand.
                dat_LimitDate.BlackoutDates.Add(new CalendarDateRange(new DateTime(2038, 1, 1), new DateTime(9999, 12, 31)));
            }
            catch (Exception exception)
            {
                TordaZa.Utils.LogUtil.Error(exception);
            }
        }

        /// <summary>
        /// 加载界面 初始化界面内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // With several files the user names the zip, prefilled from
                // _dw_attribute.filename; ".zip" is appended only when the request is built.
                if (_fileLists != null)
                {
                    //判断文件列表，如显示zip文件名设定框
                    if (_fileLists.Count > 1)
                    {
                        txb_FileName.Visibility = Visibility.Collapsed;
                        spl_ZipFileName.Visibility = Visibility.Visible;
                        txt_ZipFileName.Text = _dw_attribute?.filename;
                        txb_FileNameTip.Visibility= Visibility.Collapsed;
                    }
                    else
                    {
                        // A single file shows its own object_name in place of the editable zip
                        // name.
                        spl_ZipFileName.Visibility = Visibility.Collapsed;
                        txb_FileName.Visibility = Visibility.Visible;
                        txb_FileName.Text = this._fileLists[0].object_name;
                    }
                }
                txt_LinkCreateTitle.Text = _dw_attribute?.title;
                // Called with null arguments to fill both password boxes at start, because
                // password use begins checked and PasswordCheck rejects two empty boxes.
                Btn_PasswordGeneration_Click(null,null);
                // A non-blank creator address is preloaded as a notification chip wired to
                // DeleteNotifyEmail; the panel is cleared first so only this one chip is present.
                if (!string.IsNullOrWhiteSpace(_dw_attribute?.mail_address))
                {
                    wrap_NotifyMailAddressConfirm.Children.Clear();
                    EmailBtn emailBtn = new EmailBtn();
                    emailBtn._emailCommand.Email = _dw_attribute?.mail_address;
                    emailBtn.email.Text = _dw_attribute?.mail_address;
                    emailBtn._emailCommand.EmailCommand=new DelegateCommand<string>(DeleteNotifyEmail);
                    emailBtn.Margin = new Thickness(5);
                    wrap_NotifyMailAddressConfirm.Children.Add(emailBtn);
                }
            }
            catch (Exception exception)
            {
                TordaZa.Utils.LogUtil.Error(exception);
            }
        }

        /// <summary>
        /// 标题名称及FileName填写校验
        /// </summary>
        /// <returns></returns>
        private bool TitleCheck()
        {
            // Zip-name rules apply only while the zip panel is visible, i.e. with several files. A
            // zip-name failure returns at once, so the title is not examined and its tip keeps its
            // earlier state.
            bool Res = true;
            // Title不可是空文字
            //不能以.开头和结束
            if (spl_ZipFileName.Visibility == Visibility.Visible)
            {
                string _zipFileName = this.txt_ZipFileName.Text.Trim();
                if (string.IsNullOrWhiteSpace(this.txt_ZipFileName.Text))
                {
                    Res = false;
                    txb_FileNameTip.Text = LocalSetting.GetLanguageResources("DownloadLink_FileNameTip");
                    txb_FileNameTip.Visibility = Visibility.Visible;
                    txt_ZipFileName.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
                    return Res;
                }
                else
                {
                    // Uses the trimmed name, so "data." and " .data" both fail; the check is on
                    // the ends only, so "my.data" passes.
                    if (_zipFileName.StartsWith(".") || _zipFileName.EndsWith("."))
                    {
                        Res = false;
                        txb_FileNameTip.Text = LocalSetting.GetLanguageResources("DownloadLink_FileName_DotTip");
                        txb_FileNameTip.Visibility = Visibility.Visible;
                        txt_ZipFileName.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
                        return Res;
                    }
                }

                // Valid zip name: hide the tip and restore the normal border before moving on to
                // the title.
                txb_FileNameTip.Visibility = Visibility.Collapsed;
                txt_ZipFileName.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
            }

            // A title of only spaces counts as empty.
            if (string.IsNullOrWhiteSpace(txt_LinkCreateTitle.Text))
            {
                Res = false;
                txb_TitleTip.Visibility = Visibility.Visible;
                txt_LinkCreateTitle.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
            }
            else
            {
                txb_TitleTip.Visibility = Visibility.Collapsed;
                txt_LinkCreateTitle.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
            }

            return Res;
        }
        /// <summary>
        /// 邮件发送地址校验
        /// </summary>
        /// <returns></returns>
        private bool SendMailCheck()
        {
            // Res starts false and all three tips are hidden; only the branches that set Res to
            // true pass. With link mail off the method passes without looking at addresses.
            bool Res = false;
            txb_SendMailAddressTip.Visibility = Visibility.Collapsed;
            txb_SendMailAddressWrongTip.Visibility = Visibility.Collapsed;
            txb_MailTemplateTip.Visibility = Visibility.Collapsed;
            if (rad_SendMail.IsChecked == true)
            {
                // Template text is validated only after the editor was accepted; otherwise the
                // request takes _dw_attribute's subject and content2nd as given.
                if (_isMailEdited)
                {
                    if (string.IsNullOrWhiteSpace(_mailTitle))
                    {
                        txb_MailTemplateTip.Text = LocalSetting.GetLanguageResources("DownloadLink_Mail_Template_Title_Tip");
                        txb_MailTemplateTip.Visibility = Visibility.Visible;
                        return Res;
                    }

                    // Lengths are UTF-16 character counts: 100 for the subject, 1000 for the
                    // stored body including its "<br/>" markers.
                    if (_mailTitle.Length > 100)
                    {
                        txb_MailTemplateTip.Text = LocalSetting.GetLanguageResources("DownloadLink_Mail_Template_Title_Length_Tip");
                        txb_MailTemplateTip.Visibility = Visibility.Visible;
                        return Res;
                    }

                    // \p{Cs} matches UTF-16 surrogate code units. Characters outside the Basic
                    // Multilingual Plane, most emoji among them, are stored as two of them, so
                    // removing them shortens the string; a subject with one such emoji loses 2
                    // characters and is rejected.
                    if (Regex.Replace(_mailTitle, @"\p{Cs}", "").Length < _mailTitle.Length)
                    {
                        txb_MailTemplateTip.Text = LocalSetting.GetLanguageResources("DownloadLink_Mail_Template_Title_Emoji_Tip");
                        txb_MailTemplateTip.Visibility = Visibility.Visible;
                        return Res;
                    }
                    
                    // The stored body uses "<br/>" for line breaks, so "<br/><br/>" or a lone
                    // newline counts as empty.
                    if (string.IsNullOrWhiteSpace(_mailContent.Replace("<br/>", "").Replace("\n","")))
                    {
                        txb_MailTemplateTip.Text = LocalSetting.GetLanguageResources("DownloadLink_Mail_Template_Content_Tip");
                        txb_MailTemplateTip.Visibility = Visibility.Visible;
                        return Res;
                    }

                    if (_mailContent.Length > 1000)
                    {
                        txb_MailTemplateTip.Text = LocalSetting.GetLanguageResources("DownloadLink_Mail_Template_Content_Length_Tip");
                        txb_MailTemplateTip.Visibility = Visibility.Visible;
                        return Res;
                    }

                    if (Regex.Replace(_mailContent, @"\p{Cs}", "").Length < _mailContent.Length)
                    {
                        txb_MailTemplateTip.Text = LocalSetting.GetLanguageResources("DownloadLink_Mail_Template_Content_Emoji_Tip");
                        txb_MailTemplateTip.Visibility = Visibility.Visible;
                        return Res;
                    }
                    txb_MailTemplateTip.Visibility = Visibility.Collapsed;
                }
                // No chips and an empty box fail. Chips with an empty box pass. Any text in the
                // box goes to the server, and MailResultOperation both turns the valid entries
                // into chips and gives the result.
                if (wrap_SendMailAddressConfirm.Children.Count == 0 && string.IsNullOrEmpty(txt_SendMailAddress.Text))
                {
                    txb_SendMailAddressTip.Visibility = Visibility.Visible;
                    txt_SendMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
                }
                else if(string.IsNullOrEmpty(txt_SendMailAddress.Text))
                {
                    Res = true;
                    txb_SendMailAddressTip.Visibility = Visibility.Collapsed;
                    txt_SendMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
                }
                else
                {
                    // type 1 selects the recipient panel and text box in MailResultOperation.
                    var mailResult=MailCheck(txt_SendMailAddress.Text,1);
                    Res=MailResultOperation(1,mailResult);
                }
            }
            else
            {
                Res = true;
            }
            return Res;
        }
        /// <summary>
        /// 通知邮件地址校验
        /// </summary>
        /// <returns></returns>
        private bool NotifyAddressCheck()
        {
            // Same three-way rule as the recipient check, using type 2; passes at once when
            // notification is off.
            bool Res = false;
            txb_NotifyMailAddressTip.Visibility = Visibility.Collapsed;
            txb_NotifyAddressWrongTip.Visibility = Visibility.Collapsed;
            if (rad_NotifyUseful.IsChecked == true)
            {
                if (wrap_NotifyMailAddressConfirm.Children.Count == 0 && string.IsNullOrEmpty(txt_NotifyMailAddress.Text))
                {
                    txb_NotifyMailAddressTip.Visibility = Visibility.Visible;
                    txt_NotifyMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
                }
                else if (string.IsNullOrEmpty(txt_NotifyMailAddress.Text))
                {
                    Res = true;
                    txb_NotifyMailAddressTip.Visibility = Visibility.Collapsed;
                    txt_NotifyMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
                }
                else
                {
                    var mailResult = MailCheck(txt_NotifyMailAddress.Text,2);
                    Res = MailResultOperation(2, mailResult);
                }
            }
            else
            {
                Res = true;
            }
            return Res;
        }
        /// <summary>
        ///  URL有效进度校验
        /// </summary>
        /// <returns></returns>
        private bool DownloadEffectiveTimeCheck()
        {
            // An empty box is valid and is sent later as limit_count 0.
            bool Res = false;
            if (!string.IsNullOrEmpty(txt_DownloadLinkCreateEffectiveTime.Text))
            {
                // CommonUtils.IsInt decides what counts as a number here; anything it rejects
                // shows the count tip.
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
                    Res = true;
                    txb_LimitCountTip.Visibility = Visibility.Collapsed;
                    txt_DownloadLinkCreateEffectiveTime.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
                }
            }
            else
            {
                Res = true;
                txb_LimitCountTip.Visibility = Visibility.Collapsed;
                txt_DownloadLinkCreateEffectiveTime.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
            }
            return Res;
        }
        /// <summary>
        /// 密码设定校验
        /// </summary>
        /// <returns></returns>
        private bool PasswordCheck()
        {
            // Res starts true and the tip and borders are reset, so with password use off the
            // check passes and the hidden boxes are ignored.
            bool Res = true;
            txb_PasswordWrongTip.Visibility = Visibility.Collapsed;
            txt_DownloadLinkCreatePassWord.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
            txt_DownloadLinkCreatePassWordConfirm.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
            if (rabt_PasswordUse.IsChecked == true)
            {
                // Fails only when both boxes are blank; if just one is blank, the next branch
                // reports a mismatch, e.g. "abc" against "".
                if (string.IsNullOrWhiteSpace(txt_DownloadLinkCreatePassWord.Password) && string.IsNullOrWhiteSpace(txt_DownloadLinkCreatePassWordConfirm.Password))
                {
                    txb_PasswordWrongTip.Text = LocalSetting.GetLanguageResources("DownloadLink_PasswordNotEmpty");
                    txb_PasswordWrongTip.Visibility = Visibility.Visible;
                    txt_DownloadLinkCreatePassWord.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
                    txt_DownloadLinkCreatePassWordConfirm.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
                    Res = false;
                }
                else if (!txt_DownloadLinkCreatePassWord.Password.Equals(txt_DownloadLinkCreatePassWordConfirm.Password))
                {
                    txb_PasswordWrongTip.Text = LocalSetting.GetLanguageResources("DownloadLink_PasswordTip");
                    txb_PasswordWrongTip.Visibility = Visibility.Visible;
                    txt_DownloadLinkCreatePassWord.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
                    txt_DownloadLinkCreatePassWordConfirm.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
                    Res = false;
                }
                else if (txt_DownloadLinkCreatePassWord.Password.ToString().StartsWith(" ") || txt_DownloadLinkCreatePassWord.Password.ToString().EndsWith(" "))
                {
                    txb_PasswordWrongTip.Text = LocalSetting.GetLanguageResources("DownloadLink_PassWordWhiteSpace");
                    txb_PasswordWrongTip.Visibility = Visibility.Visible;
                    txt_DownloadLinkCreatePassWord.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
                    txt_DownloadLinkCreatePassWordConfirm.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
                    Res = false;
                }
                else
                {
                    Res = true;
                }
            }
            return Res;
        }
        /// <summary>
        /// 获取URL申请需要的参数
        /// </summary>
        /// <returns></returns>
        private DownloadLinkNewParameters GetDownloadLinkNewParameters()
        {
            // Returns null when any step throws; the confirm handler then stops without calling
            // the server.
            DownloadLinkNewParameters Res = null;
            try
            {
                // An empty picker is filled with one month ahead, so the success handler can read
                // SelectedDate.Value afterwards.
                if (!dat_LimitDate.SelectedDate.HasValue)
                {
                    dat_LimitDate.SelectedDate = DateTime.Now.AddMonths(1);
                }
                string str1 = "";
                string str2 = "";
                // Chip addresses are read only when the option is on, each followed by a comma,
                // e.g. chips a and b give "a,b,".
                if (this.rad_SendMail.IsChecked == true)
                {
                    foreach(EmailBtn emailBtn in this.wrap_SendMailAddressConfirm.Children)
                    {
                        str1 = str1 + emailBtn.email.Text+",";
                    }
                }
                if (this.rad_NotifyUseful.IsChecked == true)
                {
                    foreach (EmailBtn emailBtn in this.wrap_NotifyMailAddressConfirm.Children)
                    {
                        str2 = str2 + emailBtn.email.Text+",";
                    }
                }
                // Several files get the typed zip name plus ".zip"; a single file uses its shown
                // name.
                var object_name = "";
                if (spl_ZipFileName.Visibility == Visibility.Visible)
                {
                    object_name = this.txt_ZipFileName.Text.ToString()+ ".zip";
                }
                else
                {
                    object_name = this.txb_FileName.Text.ToString();
                }
                // limit_count is 0 for a blank box, otherwise int.Parse of the trimmed text that
                // DownloadEffectiveTimeCheck accepted. link_password comes from the confirm box,
                // which PasswordCheck required to equal the first. The mail subject and body are
                // empty when link mail is off.
                Res = new DownloadLinkNewParameters()
                {
                    target = _targetValue,
                    path_num = this._pathView.ParentPathData.path_num,
                    path_name = this._pathView.ParentPathData.path_name,
                    object_name = object_name,
                    object_num = "",
                    title = this.txt_LinkCreateTitle.Text,
                    message = this.txt_Memo.Text,
                    limit_date = !dat_LimitDate.SelectedDate.HasValue ?
                    DateTime.Now.AddMonths(1).ToString("yyyy/MM/dd", DateTimeFormatInfo.InvariantInfo) : dat_LimitDate.SelectedDate.Value.ToString("yyyy/MM/dd", DateTimeFormatInfo.InvariantInfo),
                    limit_count =string.IsNullOrWhiteSpace(txt_DownloadLinkCreateEffectiveTime.Text.Trim())?0: int.Parse(txt_DownloadLinkCreateEffectiveTime.Text.Trim()),
                    link_password = rabt_PasswordUse.IsChecked == true ? this.txt_DownloadLinkCreatePassWordConfirm.Password.ToString() : "",
                    operation_origin = _operationOrigin,
                    file_list = _fileLists,
                    dw_mail_subject = rad_SendMail.IsChecked == true ? (_isMailEdited ? _mailTitle : _dw_attribute?.subject) : "",
                    dw_mail_content = rad_SendMail.IsChecked == true ? (_isMailEdited ? _mailContent : _dw_attribute?.content2nd) : ""
                };
                // With link mail on, sendmail_flag is 0 and push is 1 for on or 2 for off; with it
                // off, sendmail_flag is 1 and push is 2.
                if (rad_SendMail.IsChecked == true)
                {
                    Res.sendmail_flag = 0;
                    // Cuts the trailing comma: "a,b," becomes "a,b". An empty string stays empty,
                    // because LastIndexOf would give -1 there.
                    Res.mailto = string.IsNullOrEmpty(str1) ? "" : str1.Substring(0, str1.LastIndexOf(','));
                    Res.send_push_flag=rad_SendMailPushOn.IsChecked==true?1:2;
                }
                else
                {
                    Res.sendmail_flag = 1;
                    Res.mailto = "";
                    Res.send_push_flag = 2;
                }
                // notice carries "On" or "Off" rather than a number; the notify push flag uses the
                // same 1/2 coding.
                if (rad_NotifyUseful.IsChecked == true)
                {
                    Res.notice = "On";
                    Res.notify_mailto = string.IsNullOrEmpty(str2) ? "" : str2.Substring(0, str2.LastIndexOf(','));
                    Res.notify_push_flag= rad_NotifyPushOn.IsChecked == true ? 1 : 2;
                }
                else
                {
                    Res.notice = "Off";
                    Res.notify_mailto ="";
                    Res.notify_push_flag =2;
                }
                // Kept in step with object_name: several files become a zip, one file keeps its
                // own extension.
                if (_fileLists.Count > 1)
                {
                    Res.extension = "zip";
                }
                else
                {
                    Res.extension = _fileLists[0].extension;
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed; the method returns the null result.
                TordaZa.Utils.LogUtil.Error(e);
            }
            return Res;
        }
        /// <summary>
        /// URLリンク作成ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void DownloadLinkConfirm_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Disabling grid_Main blocks a second click while the request runs. The finally
                // block re-enables it on every exit, including the early return for null
                // parameters.
                this.grid_Main.IsEnabled = false;
                // The validators short-circuit left to right, so after one fails the later ones
                // neither run nor reset their tips. An empty zip name, for example, returns false
                // before SendMailCheck is reached.
                if (this.TitleCheck()&&this.SendMailCheck() && this.NotifyAddressCheck() && this.DownloadEffectiveTimeCheck() && this.PasswordCheck())
                {
                    DownloadLinkNewParameters downloadLinkNewParameters = this.GetDownloadLinkNewParameters();
                    if (downloadLinkNewParameters == null)
                    {
                        return;
                    }

                    // The API call runs on a thread-pool thread so the window stays responsive;
                    // the await resumes on the UI thread, where the controls below are read.
                    var fileDownloadResult = await Task.Factory.StartNew<DownloadLinkCreateResultModel>(
                                                    () =>
                                                    {
                                                        return APIFunc.CreateNewDownloadLink(downloadLinkNewParameters);
                                                    });
                    // A null result is reported as a lost connection through the
                    // Msg_NetworkUnConnected resource.
                    if (fileDownloadResult != null)
                    {
                        if (fileDownloadResult.access_status.success)
                        {
                            // The fields the caller shows after success are copied from the
                            // request that was sent, plus the URL the server returned.
                            CreateSucces.fileName = downloadLinkNewParameters.object_name;
                            // SelectedDate is set here because GetDownloadLinkNewParameters filled
                            // it if empty. Here the format is yyyy-MM-dd, while the request used
                            // yyyy/MM/dd.
                            CreateSucces.expireDate = dat_LimitDate.SelectedDate.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);
                            CreateSucces.limitCount = downloadLinkNewParameters.limit_count.ToString();
                            CreateSucces.password = downloadLinkNewParameters.link_password;
                            CreateSucces.url = fileDownloadResult.content.url;
                            // Setting DialogResult closes a window opened with ShowDialog. A
                            // failed request also ends the dialog (DialogResult = false below), and
                            // the caller reads _dilogResult for the message.
                            this.DialogResult = true;
                            this.Close();
                        }
                        else
                        {
                            // A blank server message leaves _dilogResult empty; a non-blank one is
                            // passed to the caller unchanged.
                            if (string.IsNullOrWhiteSpace(fileDownloadResult.access_status.message))
                            {
                                _dilogResult = "";
                            }
                            else
                            {
                                _dilogResult = fileDownloadResult.access_status.message;
                            }
                            this.DialogResult = false;
                        }
                    }
                    else
                    {
                        _dilogResult = this.FindResource("Msg_NetworkUnConnected").ToString();
                        this.DialogResult = false;
                    }
                }
                return;
            }
            catch (Exception exception)
            {
                TordaZa.Utils.LogUtil.Error(exception);
                return;
            }
            finally
            {
                // Runs after every return above, including the validation failures, so the form
                // becomes editable again.
                this.grid_Main.IsEnabled = true;
            }
        }
        /// <summary>
        /// キャンセルボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownloadLinkCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closes without setting DialogResult; CreateSucces and _dilogResult keep whatever
                // they held.
                this.Close();
            }
            catch (Exception ex)
            {
                TordaZa.Utils.LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// 送信
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendMailPushOn_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Shows the recipient section and clears any half-typed address with its tips;
                // existing chips stay in the panel.
                this.grid_SendMail.Visibility = Visibility.Visible;
                this.txt_SendMailAddress.Text = "";
                txb_SendMailAddressWrongTip.Visibility = Visibility.Collapsed;
                txb_SendMailAddressTip.Visibility = Visibility.Collapsed;
                // When neither push option is selected, push defaults to on.
                if (!(this.rad_SendMailPushOn.IsChecked == true || this.rad_SendMailPushOff.IsChecked == true))
                {
                    this.rad_SendMailPushOn.IsChecked = true;
                }
                this.txt_SendMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
            }
            catch (Exception ex)
            {
                TordaZa.Utils.LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// 非送信
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendMailPushOff_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hides the recipient section. Chips remain, but the request and SendMailCheck
                // read them only while rad_SendMail is checked.
                this.grid_SendMail.Visibility = Visibility.Collapsed;
                this.txt_SendMailAddress.Text = "";
                txb_SendMailAddressWrongTip.Visibility = Visibility.Collapsed;
                txb_SendMailAddressTip.Visibility = Visibility.Collapsed;
                if (!(this.rad_SendMailPushOn.IsChecked == true || this.rad_SendMailPushOff.IsChecked == true))
                {
                    this.rad_SendMailPushOn.IsChecked = true;
                }
                this.txt_SendMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
            }
            catch (Exception ex)
            {
                TordaZa.Utils.LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// 期限内ダウンロードするごとに通知を受け取る【はい】
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NotifyUseful_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same as the recipient section, for notification: show the section, clear the
                // typed text and tips, keep the chips.
                this.grid_NotifyMail.Visibility = Visibility.Visible;
                this.txt_NotifyMailAddress.Text = "";
                txb_NotifyMailAddressTip.Visibility = Visibility.Collapsed;
                txb_NotifyAddressWrongTip.Visibility = Visibility.Collapsed;
                if (!(this.rad_NotifyPushOn.IsChecked == true || this.rad_NotifyPushOff.IsChecked == true))
                {
                    this.rad_NotifyPushOn.IsChecked = true;
                }
                this.txt_NotifyMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
            }
            catch (Exception ex)
            {
                TordaZa.Utils.LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// 期限内ダウンロードするごとに通知を受け取る【いいえ】
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NotifyUseless_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hides the notification section; its chips are ignored while rad_NotifyUseful is
                // unchecked.
                this.grid_NotifyMail.Visibility = Visibility.Collapsed;
                this.txt_NotifyMailAddress.Text = "";
                txb_NotifyMailAddressTip.Visibility = Visibility.Collapsed;
                txb_NotifyAddressWrongTip.Visibility = Visibility.Collapsed;
                if (!(this.rad_NotifyPushOn.IsChecked == true || this.rad_NotifyPushOff.IsChecked == true))
                {
                    this.rad_NotifyPushOn.IsChecked = true;
                }
                this.txt_NotifyMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
            }
            catch (Exception ex)
            {
                TordaZa.Utils.LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// 送信先メールアドレス入力欄でEnterキー押下時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendMailAddress_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Enter on non-blank text runs the same server check and chip conversion as
                // confirming; text of only spaces is ignored.
                if (e.Key == Key.Return && !string.IsNullOrWhiteSpace(this.txt_SendMailAddress.Text))
                {
                    var mailResult = MailCheck(this.txt_SendMailAddress.Text, 1);
                    this.MailResultOperation(1, mailResult);
                }
            }
            catch (Exception ex)
            {
                TordaZa.Utils.LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// 通知先メールアドレス入力欄でEnterキー押下時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NotifyMailAddressConfirm_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Same Enter handling for the notification box, with type 2.
                if (e.Key == Key.Return && !string.IsNullOrWhiteSpace(this.txt_NotifyMailAddress.Text))
                {
                    var mailResult = MailCheck(this.txt_NotifyMailAddress.Text,2);
                    this.MailResultOperation(2, mailResult);
                }
            }
            catch (Exception ex)
            {
                TordaZa.Utils.LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// メールアドレスのチェック
        /// </summary>
        /// <param name="mailString"></param>
        private MailCheckResultModel MailCheck(string mailString,int type)
        {
            // Starts from a new default model, so an exception from APIFunc.MailCheck is logged
            // and that model is returned. type is sent as operation_original: 1 for recipients, 2
            // for notification.
            MailCheckResultModel recipients = new MailCheckResultModel();
            try
            {
                recipients = APIFunc.MailCheck(new MailCheckRequestModel()
                {
                    parameters = new MailCheckParameters()
                    {
                        operation_original = type,
                        mail_address = mailString
                    }
                });
            }
            catch (Exception ex)
            {
                TordaZa.Utils.LogUtil.Error(ex);
            }
            return recipients;
        }
        /// <summary>
        /// メールアドレスチェック結果の反映
        /// </summary>
        /// <param name="result"></param>
        private bool MailResultOperation(int type,MailCheckResultModel result)
        {
            // Splits the server verdict. correct_mail entries become chips in the panel chosen by
            // type (1 recipients, 2 notification); error_mail entries and duplicates are put back
            // in the text box in red. res turns false only when error_mail has entries, and a null
            // result returns true without touching the form.
            bool res = true;
            if (result != null)
            {
                if (1 == type)
                {
                    var resultMail = "";
                    // The box is cleared first; after this method it holds only what the server
                    // rejected or what was a duplicate.
                    this.txt_SendMailAddress.Text = "";
                    var finalStr = "";
                    if (result.correct_mail.Count != 0)
                    {
                        // With chips already present, addresses matching a chip go to finalStr.
                        // New ones pass through a HashSet, so a repeat within the result makes one
                        // chip: chips {a} and result [a, b, b] add one chip b, and finalStr is
                        // "a,".
                        if (this.wrap_SendMailAddressConfirm.Children.Count > 0)
                        {
                            HashSet<string> str1 = new HashSet<string>();
                            HashSet<string> str2 = new HashSet<string>();
                            foreach (EmailBtn emailBtn in wrap_SendMailAddressConfirm.Children)
                            {
                                str1.Add(emailBtn.email.Text.ToString());
                            }
                            foreach (string str3 in result.correct_mail)
                            {
                                if (!str1.Contains(str3))
                                {
                                    str2.Add(str3);
                                }
                                else
                                {
                                    finalStr = finalStr + str3 + ",";
                                }
                            }
                            // Each new chip gets DeleteEmail as its remove command, tying it to
                            // the recipient panel.
                            foreach (string email in str2)
                            {
                                EmailBtn emailBtn = new EmailBtn();
                                emailBtn._emailCommand.Email = email;
                                emailBtn.email.Text = email;
                                emailBtn._emailCommand.EmailCommand = new DelegateCommand<string>(DeleteEmail);
                                emailBtn.Margin = new Thickness(5);
                                this.wrap_SendMailAddressConfirm.Children.Add(emailBtn);
                            }
                        }
                        else
                        {
                            // With an empty panel, a repeat within the result goes to finalStr:
                            // [a, a] adds one chip a, and finalStr is "a,".
                            HashSet<string> str1 = new HashSet<string>();
                            foreach (string str3 in result.correct_mail)
                            {
                                if (str1.Contains(str3))
                                {
                                    finalStr = finalStr + str3 + ",";
                                    continue;
                                }
                                str1.Add(str3);
                                EmailBtn emailBtn = new EmailBtn();
                                emailBtn._emailCommand.Email = str3;
                                emailBtn.email.Text = str3;
                                emailBtn._emailCommand.EmailCommand = new DelegateCommand<string>(DeleteEmail);
                                emailBtn.Margin = new Thickness(5);
                                this.wrap_SendMailAddressConfirm.Children.Add(emailBtn);
                            }
                        }
                    }

                    // Invalid addresses come first, then duplicates, joined by commas with the
                    // last comma cut: "x,y," becomes "x,y". The caret is placed at the end for
                    // editing.
                    if (result.error_mail.Count != 0)
                    {
                        foreach (string str1 in result.error_mail)
                        {
                            resultMail = resultMail + str1 + ",";
                        }

                        res = false;
                        resultMail += finalStr;
                        this.txt_SendMailAddress.Text = resultMail.Substring(0, resultMail.LastIndexOf(','));
                        this.txt_SendMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
                        txb_SendMailAddressWrongTip.Visibility = Visibility.Visible;
                        txt_SendMailAddress.Select(txt_SendMailAddress.Text.Length, 0);
                    }
                    else
                    {
                        this.txt_SendMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
                        this.txb_SendMailAddressWrongTip.Visibility = Visibility.Collapsed;
                    }
                    // Runs after the error branch. When duplicates exist, the box is replaced by
                    // just them in red; res is not changed here, so duplicates alone still count
                    // as a pass.
                    if (finalStr.Length > 0)
                    {
                        this.txt_SendMailAddress.Text = finalStr.Substring(0, finalStr.LastIndexOf(','));
                        this.txt_SendMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
                    }
                }
                else if(2==type)
                {
                    var resultMail = "";
                    this.txt_NotifyMailAddress.Text = "";
                    var finalStr = "";
                    if (result.correct_mail.Count != 0)
                    {
                        // Same existing-chip logic as for recipients, with DeleteNotifyEmail as
                        // the remove command.
                        if (wrap_NotifyMailAddressConfirm.Children.Count > 0)
                        {
                            HashSet<string> str1 = new HashSet<string>();
                            HashSet<string> str2 = new HashSet<string>();
                            foreach (EmailBtn emailBtn in wrap_NotifyMailAddressConfirm.Children)
                            {
                                str1.Add(emailBtn.email.Text.ToString());
                            }
                            foreach (string str3 in result.correct_mail)
                            {
                                if (!str1.Contains(str3))
                                {
                                    str2.Add(str3);
                                }
                                else
                                {
                                    finalStr = finalStr + str3 + ",";
                                }
                            }
                            foreach (string email in str2)
                            {
                                EmailBtn emailBtn = new EmailBtn();
                                emailBtn._emailCommand.Email = email;
                                emailBtn.email.Text = email;
                                emailBtn._emailCommand.EmailCommand = new DelegateCommand<string>(DeleteNotifyEmail);
                                emailBtn.Margin = new Thickness(5);
                                this.wrap_NotifyMailAddressConfirm.Children.Add(emailBtn);
                            }
                        }
                        // Tested after the block above, which runs only on a non-empty panel and
                        // leaves it non-empty, so this path runs only when the panel started
                        // empty.
                        if (wrap_NotifyMailAddressConfirm.Children.Count==0)
                        {
                            HashSet<string> str1 = new HashSet<string>();
                            foreach (string str3 in result.correct_mail)
                            {
                                if (str1.Contains(str3))
                                {
                                    finalStr = finalStr + str3 + ",";
                                    continue;
                                }
                                str1.Add(str3);
                                EmailBtn emailBtn = new EmailBtn();
                                emailBtn._emailCommand.Email = str3;
                                emailBtn.email.Text = str3;
                                emailBtn._emailCommand.EmailCommand = new DelegateCommand<string>(DeleteNotifyEmail);
                                emailBtn.Margin = new Thickness(5);
                                this.wrap_NotifyMailAddressConfirm.Children.Add(emailBtn);
                            }
                        }
                    }
                    // Invalid notification addresses plus any duplicates go back into the box, the
                    // last comma is cut, and res becomes false.
                    if (result.error_mail.Count != 0)
                    {
                        foreach (string str1 in result.error_mail)
                        {
                            resultMail = resultMail + str1 + ",";
                        }

                        res = false;
                        resultMail += finalStr;
                        this.txt_NotifyMailAddress.Text = resultMail.Substring(0, resultMail.LastIndexOf(','));
                        this.txt_NotifyMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
                        txb_NotifyAddressWrongTip.Visibility = Visibility.Visible;
                        txt_NotifyMailAddress.Select(txt_NotifyMailAddress.Text.Length, 0);
                    }
                    else
                    {
                        // With no invalid addresses, any duplicates are shown in red while res
                        // stays true; the error branch already appended them otherwise.
                        if (finalStr.Length > 0)
                        {
                            this.txt_NotifyMailAddress.Text = finalStr.Substring(0, finalStr.LastIndexOf(','));
                            this.txt_NotifyMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc3545"));
                        }
                        else 
                        {
                            this.txt_NotifyMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
                        }
                        this.txb_NotifyAddressWrongTip.Visibility = Visibility.Collapsed;
                    }
                }
            }
            return res;
        }
        /// <summary>
        /// 送信邮件信封删除
        /// </summary>
        /// <param name="email"></param>
        private void DeleteEmail(string email)
        {
            try
            {
                // Scans every chip for one whose stored address equals the command argument; with
                // repeated matches, the last one found is the one removed.
                EmailBtn matchedBtn = null;
                foreach (UIElement child in this.wrap_SendMailAddressConfirm.Children)
                {
                    EmailBtn emailBtn = child as EmailBtn;
                    if (emailBtn._emailCommand.Email.Equals(email))
                    {
                        matchedBtn = emailBtn;
                    }
                }
                // Removes at most one chip per call.
                this.wrap_SendMailAddressConfirm.Children.Remove(matchedBtn);
            }
            catch (Exception ex)
            {
                TordaZa.Utils.LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// 通知邮件信封删除
        /// </summary>
        /// <param name="email"></param>
        private void DeleteNotifyEmail(string email)
        {
            try
            {
                // Same lookup and removal, on the notification panel.
                EmailBtn matchedBtn = null;
                foreach (UIElement child in this.wrap_NotifyMailAddressConfirm.Children)
                {
                    EmailBtn emailBtn = child as EmailBtn;
                    if (emailBtn._emailCommand.Email.Equals(email))
                    {
                        matchedBtn = emailBtn;
                    }
                }
                this.wrap_NotifyMailAddressConfirm.Children.Remove(matchedBtn);
            }
            catch (Exception ex)
            {
                TordaZa.Utils.LogUtil.Error(ex);
            }
        }

        private void Btn_MailTemplatePreview_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The template window is filled in its own try block, so a failure while filling
                // is swallowed and the window still opens with whatever was already set.
                DownloadLinkMailTemplateWin downloadLinkMailTemplateWin = new DownloadLinkMailTemplateWin();
                try
                {
                    // An accepted earlier edit takes priority over the defaults from
                    // _dw_attribute.
                    if (_isMailEdited)
                    {
                        downloadLinkMailTemplateWin.txt_Title.Text = _mailTitle;
                        // Stored bodies use "<br/>"; they are turned back into newlines for
                        // editing.
                        downloadLinkMailTemplateWin.txt_Content2nd.Text = _mailContent.Replace("<br/>", "\n");
                    }
                    else
                    {
                        downloadLinkMailTemplateWin.txt_Title.Text = _dw_attribute?.subject;
                        downloadLinkMailTemplateWin.txt_Content2nd.Text = _dw_attribute?.content2nd.Replace("<br/>", "\n");
                    }

                    //替换换行符
                    var content1st = _dw_attribute?.content1st;
                    // content1st sits above the editable part. A trailing "<br/><br/>" loses its
                    // last 5 characters, one "<br/>": "Hi<br/><br/>" becomes "Hi<br/>", then
                    // "Hi\n".
                    if (!string.IsNullOrWhiteSpace(content1st))
                    {
                        if (content1st.EndsWith("<br/><br/>"))
                        {
                            content1st = content1st.Substring(0, content1st.Length - 5);
                        }
                    }

                    downloadLinkMailTemplateWin.txb_Content1st.Text = content1st.Replace("<br/>", "\n");
                    //替换换行符
                    var content3rd = _dw_attribute?.content3rd;
                    if (!string.IsNullOrWhiteSpace(content3rd))
                    {
                        // Mirror step for content3rd, below the editable part: a leading
                        // "<br/><br/>Bye" becomes "<br/>Bye", then "\nBye".
                        if (content3rd.StartsWith("<br/><br/>"))
                        {
                            content3rd = content3rd.Substring(5);
                        }
                    }
                    downloadLinkMailTemplateWin.txb_Content3rd.Text = content3rd.Replace("<br/>", "\n");
                    downloadLinkMailTemplateWin.CreatorEmail = _dw_attribute?.mail_address;
                    downloadLinkMailTemplateWin.DownloadLinkURL = _dw_attribute?.downloadlink_url;
                    // The preview shows the picked date as yyyy-MM-dd, or one month ahead when the
                    // picker is empty, plus the raw count text.
                    downloadLinkMailTemplateWin.LimitDate = dat_LimitDate.SelectedDate.HasValue ?
                        dat_LimitDate.SelectedDate.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.AddMonths(1).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);
                    downloadLinkMailTemplateWin.LimitCount = this.txt_DownloadLinkCreateEffectiveTime.Text;
                    // Owner makes the preview modal over this dialog.
                    downloadLinkMailTemplateWin.Owner = this;
                }
                catch
                {
                }
                // Only an accepted editor changes the stored template; from then on SendMailCheck
                // validates it and the request sends it.
                if (downloadLinkMailTemplateWin.ShowDialog() == true)
                {
                    _isMailEdited = true;
                    _mailTitle = downloadLinkMailTemplateWin.txt_Title.Text;
                    // "\r\n" is replaced before "\n"; in the other order, "a\r\nb" would become
                    // "a\r<br/>b".
                    _mailContent = downloadLinkMailTemplateWin.txt_Content2nd.Text.Replace("\r\n","<br/>").Replace("\n", "<br/>");
                }
            }
            catch (Exception exc)
            {
                TordaZa.Utils.LogUtil.Error(exc);
            }
        }

        private void MailAddress_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                TextBox textBox = sender as TextBox;
                var key = textBox.Text;
                // The sender's name picks which popup and list to drive, so one handler serves
                // both address boxes.
                if (textBox.Name == "txt_SendMailAddress")
                {
                    if (string.IsNullOrEmpty(textBox.Text))
                    {
                        pop_MailList.IsOpen = false;
                    }
                    else
                    {
                        // Case-sensitive substring match over five address-book fields: typing
                        // "ab" keeps an entry whose note holds "lab". A null _dw_attribute makes
                        // the whole chain null.
                        List<MailContent> tmlMailContents =
                            this._dw_attribute?.mail.Where(x =>
                                x.mail_address.Contains(key) ||
                                x.user_name.Contains(key) ||
                                x.company_name.Contains(key) ||
                                x.telphone.Contains(key) ||
                                x.note.Contains(key)).ToList();
                        // The popup opens only when something matched; a null list closes it.
                        if (tmlMailContents != null && tmlMailContents.Count > 0)
                        {
                            pop_MailList.IsOpen = true;
                        }
                        else
                        {
                            pop_MailList.IsOpen = false;
                        }
                        // The list is refreshed even when the popup closes, so it never shows
                        // matches for older text.
                        this.lv_MailList.ItemsSource = tmlMailContents;
                    }
                }
                else if (textBox.Name == "txt_NotifyMailAddress")
                {
                    if (string.IsNullOrEmpty(textBox.Text))
                    {
                        pop_NotifyMailList.IsOpen = false;
                    }
                    else
                    {
                        List<MailContent> tmlMailContents =
                                                this._dw_attribute?.mail.Where(x =>
                                                    x.mail_address.Contains(key) ||
                                                    x.user_name.Contains(key) ||
                                                    x.company_name.Contains(key) ||
                                                    x.telphone.Contains(key) ||
                                                    x.note.Contains(key)).ToList();
                        if (tmlMailContents != null && tmlMailContents.Count > 0)
                        {
                            pop_NotifyMailList.IsOpen = true;
                        }
                        else
                        {
                            pop_NotifyMailList.IsOpen = false;
                        }
                        this.lv_NotifyMailList.ItemsSource = tmlMailContents;
                    }
                }
            }
            catch (Exception exc)
            {
                TordaZa.Utils.LogUtil.Error(exc);
            }
        }

        private void Scroll_Content_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                ScrollViewer scrollViewer1 = e.OriginalSource as ScrollViewer;
                ScrollViewer scrollViewer2 = e.Source as ScrollViewer;
                // ScrollChanged bubbles from nested ScrollViewers, so both sources must be
                // scroll_Content itself. Only a real vertical move closes the popups; changes with
                // VerticalChange 0 are ignored.
                if (scrollViewer1.Name == "scroll_Content" && scrollViewer2.Name == "scroll_Content" && e.VerticalChange != 0.0)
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
            try
            {
                System.Windows.Point point = e.GetPosition(this.lv_MailList);
                HitTestResult hitTestResult = VisualTreeHelper.HitTest(this.lv_MailList, point);
                // Hit-testing the list finds what was pressed, because this preview handler runs
                // before the ListView processes the click.
                if (hitTestResult == null)
                    return;
                // Presses on the list's scrollbar are left alone, and so are presses that miss any
                // item. These return before e.Handled is set, so the list still scrolls normally.
                if (CommonUtils.FindVisualParent<ScrollBar>(hitTestResult.VisualHit) != null)
                    return;
                ListViewItem listViewItem = CommonUtils.FindVisualParent<ListViewItem>(hitTestResult.VisualHit);
                if (listViewItem == null)
                    return;
                // The item's DataContext is the address-book entry that the list was bound to in
                // MailAddress_TextChanged.
                MailContent m = listViewItem.DataContext as MailContent;
                // Picking an entry replaces the typed search text and clears any error styling in
                // the box.
                this.txt_SendMailAddress.Text = "";
                this.txt_SendMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
                this.txb_SendMailAddressWrongTip.Visibility = Visibility.Collapsed;
                List<string> str = new List<string>();
                foreach (EmailBtn emailBtn in wrap_SendMailAddressConfirm.Children)
                {
                    if (!str.Contains(emailBtn.email.Text.ToString()))
                    {
                        str.Add(emailBtn.email.Text.ToString());
                    }
                }

                // A chip is added only if no chip already carries the address; either way the
                // popup closes.
                if (!str.Contains(m.mail_address))
                {
                    EmailBtn emailBtn = new EmailBtn();
                    emailBtn._emailCommand.Email = m.mail_address;
                    emailBtn.email.Text = m.mail_address;
                    emailBtn._emailCommand.EmailCommand = new DelegateCommand<string>(DeleteEmail);
                    emailBtn.Margin = new Thickness(5);
                    this.wrap_SendMailAddressConfirm.Children.Add(emailBtn);
                }
                this.pop_MailList.IsOpen = false;
            }
            catch (Exception ex)
            {
                TordaZa.Utils.LogUtil.Error(ex);
            }
            // Reached after a pick or a logged exception; marking the event handled stops the
            // press from continuing to the list.
            e.Handled = true;
        }

        private void Pop_NotifyMailList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Same picking logic for the notification list, with DeleteNotifyEmail as the
                // remove command.
                System.Windows.Point point = e.GetPosition(this.lv_NotifyMailList);
                HitTestResult hitTestResult = VisualTreeHelper.HitTest(this.lv_NotifyMailList, point);
                if (hitTestResult == null)
                    return;
                if (CommonUtils.FindVisualParent<ScrollBar>(hitTestResult.VisualHit) != null)
                    return;
                ListViewItem listViewItem = CommonUtils.FindVisualParent<ListViewItem>(hitTestResult.VisualHit);
                if (listViewItem == null)
                    return;
                MailContent m = listViewItem.DataContext as MailContent;
                this.txt_NotifyMailAddress.Text = "";
                this.txt_NotifyMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
                this.txb_NotifyAddressWrongTip.Visibility = Visibility.Collapsed;
                List<string> str = new List<string>();
                foreach (EmailBtn emailBtn in wrap_NotifyMailAddressConfirm.Children)
                {
                    if (!str.Contains(emailBtn.email.Text.ToString()))
                    {
                        str.Add(emailBtn.email.Text.ToString());
                    }
                }

                if (!str.Contains(m.mail_address))
                {
                    EmailBtn emailBtn = new EmailBtn();
                    emailBtn._emailCommand.Email = m.mail_address;
                    emailBtn.email.Text = m.mail_address;
                    emailBtn._emailCommand.EmailCommand = new DelegateCommand<string>(DeleteNotifyEmail);
                    emailBtn.Margin = new Thickness(5);
                    this.wrap_NotifyMailAddressConfirm.Children.Add(emailBtn);
                }
                this.pop_NotifyMailList.IsOpen = false;
            }
            catch (Exception ex)
            {
                TordaZa.Utils.LogUtil.Error(ex);
            }
            e.Handled = true;
        }

        private void Btn_MailList_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<string> mails = new List<string>();
                Button button = sender as Button;
                WrapPanel wrapPanel=new WrapPanel();
                // Only the button named btn_MailList targets the recipient panel; any other sender
                // targets the notification panel.
                if (button.Name == "btn_MailList")
                {
                    wrapPanel = wrap_SendMailAddressConfirm;
                    txt_SendMailAddress.Text = "";
                    this.txt_SendMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
                    txb_SendMailAddressWrongTip.Visibility = Visibility.Collapsed;
                }
                else
                {
                    wrapPanel =wrap_NotifyMailAddressConfirm;
                    txt_NotifyMailAddress.Text = "";
                    this.txt_NotifyMailAddress.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF707070"));
                    txb_NotifyAddressWrongTip.Visibility = Visibility.Collapsed;
                }
                // Current chip addresses without repeats; EmailListWin receives them, and they are
                // used to skip selections already present.
                foreach (EmailBtn emailBtn in wrapPanel.Children)
                {
                    if (!mails.Contains(emailBtn.email.Text.ToString()))
                    {
                        mails.Add(emailBtn.email.Text.ToString());
                    }
                }
                // Shown modally, so MailListSelected is read only after the window closes.
                var EmailListWin = new EmailListWin(mails);
                EmailListWin.Owner = this;
                EmailListWin.ShowInTaskbar = true;
                EmailListWin.ShowDialog();
                // Each selected address not yet a chip becomes one, wired to the remove command
                // for the chosen panel.
                if (EmailListWin.MailListSelected != null && EmailListWin.MailListSelected.Count > 0)
                {
                    foreach (var key in EmailListWin.MailListSelected)
                    {
                        if (!mails.Contains(key))
                        {
                            EmailBtn emailBtn = new EmailBtn();
                            emailBtn._emailCommand.Email = key;
                            emailBtn.email.Text = key;
                            if (button.Name == "btn_MailList")
                            {
                                emailBtn._emailCommand.EmailCommand = new DelegateCommand<string>(DeleteEmail);
                            }
                            else
                            {
                                emailBtn._emailCommand.EmailCommand = new DelegateCommand<string>(DeleteNotifyEmail);
                            }

                            emailBtn.Margin = new Thickness(5);
                            wrapPanel.Children.Add(emailBtn);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TordaZa.Utils.LogUtil.Error(ex);
            }
        }

        private void Rabt_PasswordUse_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Shows the password rows; their contents are kept, so toggling back restores the
                // last password.
                lbl_Password.Visibility = Visibility.Visible;
                spl_Password.Visibility = Visibility.Visible;
                lbl_PasswordConfirm.Visibility = Visibility.Visible;
                spl_PassWordConfirm.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                TordaZa.Utils.LogUtil.Error(ex);
            }
        }

        private void Rabt_PasswordNotUse_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hides the rows; PasswordCheck then passes and the request sends an empty
                // link_password.
                lbl_Password.Visibility = Visibility.Collapsed;
                spl_Password.Visibility = Visibility.Collapsed;
                lbl_PasswordConfirm.Visibility = Visibility.Collapsed;
                spl_PassWordConfirm.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                TordaZa.Utils.LogUtil.Error(ex);
            }
        }

        private void Btn_PasswordGeneration_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Three characters from each set give 12 characters, grouped digits, lowercase,
                // uppercase, symbols. That covers all four categories at length 12, the strongest
                // meter level.
                string psd = ForLoop(3, _char09) + ForLoop(3, _charaz) + ForLoop(3, _charAZ) + ForLoop(3, _chars);
                // Both PasswordBoxes and both plain-text mirrors are set directly, so the two
                // pairs match whichever box is visible.
                txt_DownloadLinkCreatePassWord.Password = psd;
                txt_PassWordShow.Text = psd;
                txt_DownloadLinkCreatePassWordConfirm.Password = psd;
                txt_PassWordConfirmShow.Text = psd;
            }
            catch (Exception ex)
            {
                TordaZa.Utils.LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// start～endの文字の列挙
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public IEnumerable<char> To(char start, char end)
        {
            try
            {
                // Range starts at the code of start and counts end - start + 1 values, e.g. '0' to
                // '9' gives 10 characters.
                if (start <= end)
                    return Enumerable.Range(Convert.ToInt32(start), end - start + 1).Select(i => (char)i);
            }
            catch (Exception ex)
            {
                TordaZa.Utils.LogUtil.Error(ex);
            }
            // When start is after end, or on an exception, no characters are returned; a string is
            // itself an IEnumerable<char>.
            return "";
        }

        public string ForLoop(int num, char[] chars)
        {
            // A non-positive count or an empty set gives an empty string and no random draw.
            if (num <= 0 || chars == null || chars.Length == 0)
            {
                return "";
            }
            char[] result = new char[num];
            int length = chars.Length;
            // Fills positions from the last back to the first: with num 3, indices 2, 1, 0.
            while (num-- > 0)
            {
                result[num] = chars[NextIndex(length)];
            }
            return new string(result);
        }

        private static int NextIndex(int maxValue)
        {
            byte[] buffer = new byte[4];
            // limit is the largest multiple of maxValue that fits, so values at or above it are
            // drawn again and every remainder is equally likely. For maxValue 10: uint.MaxValue %
            // 10 is 5, limit is 4294967290, and the six values from there up are redrawn. maxValue
            // must be positive; ForLoop ensures it.
            uint limit = uint.MaxValue - (uint.MaxValue % (uint)maxValue);
            uint value;
            do
            {
                _random.GetBytes(buffer);
                value = BitConverter.ToUInt32(buffer, 0);
            } while (value >= limit);
            return (int)(value % (uint)maxValue);
        }
        /// <summary>
        /// password变更时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_DownloadLinkCreatePassWord_PasswordChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty password clears all three meter bars and skips the mirror update.
                if (string.IsNullOrEmpty(txt_DownloadLinkCreatePassWord.Password))
                {
                    this.pb_PsdLow.Value = 0;
                    this.pb_PsdMiddle.Value = 0;
                    this.pb_PsdStrong.Value = 0;
                    return;
                }

                string txt_PassWord = txt_DownloadLinkCreatePassWord.Password;
                // AInB gives 1 or 0 per set, so num counts the categories present, from 0 to 4.
                char[] A = txt_PassWord.ToArray();
                // 满足大小写字母、数字、 _ - ? < > @ # $ % ^ & * ( ) [ ] } { /个数
                int num09 = AInB(A, _char09);
                int numaz = AInB(A, _charaz);
                int numAZ = AInB(A, _charAZ);
                int nums = AInB(A, _chars);
                int num = num09 + numaz + numAZ + nums;
                // Strong needs all four categories and 12 characters; middle needs two and 8.
                // "abcd1234" has two categories at length 8, so it is middle; "Abc1234!" at length
                // 8 is also middle.
                if (num >= 4 && txt_PassWord.Length >= 12)
                {
                    //强
                    this.pb_PsdLow.Value = 1;
                    this.pb_PsdMiddle.Value = 1;
                    this.pb_PsdStrong.Value = 1;
                }
                else if (num >= 2 && txt_PassWord.Length >= 8)
                {
                    //中
                    this.pb_PsdLow.Value = 1;
                    this.pb_PsdMiddle.Value = 1;
                    this.pb_PsdStrong.Value = 0;
                }
                else
                {
                    //弱
                    this.pb_PsdLow.Value = 1;
                    this.pb_PsdMiddle.Value = 0;
                    this.pb_PsdStrong.Value = 0;
                }
                // Copies to the plain-text box only while the PasswordBox is visible. When the
                // text box is visible it was the source, so copying back is skipped and the two
                // handlers do not echo each other.
                if (txt_DownloadLinkCreatePassWord.Visibility == Visibility.Visible)
                {
                    this.txt_PassWordShow.Text = txt_PassWord;
                }
            }
            catch (Exception ex)
            {
                TordaZa.Utils.LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// A中是否含有B的元素（有则1，无则0）
        /// </summary>
        /// <param name="A"></param>
        /// <param name="B"></param>
        /// <returns></returns>
        private int AInB(char[] A, char[] B)
        {
            // Null or empty input on either side counts as no match.
            if (A == null || B == null || A.Length == 0 || B.Length == 0)
            {
                return 0;
            }
            foreach (var item in A)
            {
                if (B.Contains(item))
                {
                    return 1;
                }
            }
            return 0;
        }
        /// <summary>
        /// mima变更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_PassWordShow_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Writes into the PasswordBox only while the plain-text box is the visible one;
                // the reverse handler then skips its copy because the PasswordBox is hidden.
                if (txt_PassWordShow.Visibility == Visibility.Visible)
                {
                    this.txt_DownloadLinkCreatePassWord.Password = this.txt_PassWordShow.Text;
                }
            }
            catch (Exception ex)
            {
                TordaZa.Utils.LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// 展示与隐藏密码文本
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_PasswordEye_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // Swaps which of the pair is visible and the eye icon. Hidden keeps layout space,
                // so the box that appears takes the same place.
                if (txt_DownloadLinkCreatePassWord.Visibility == Visibility.Visible)
                {
                    PackIcon packIcon = new PackIcon();
                    packIcon.Kind = PackIconKind.EyeOff;
                    btn_PasswordEye.Content = packIcon;
                    this.txt_PassWordShow.Visibility = Visibility.Visible;
                    this.txt_DownloadLinkCreatePassWord.Visibility = Visibility.Hidden;
                }
                else
                {
                    PackIcon packIcon = new PackIcon();
                    packIcon.Kind = PackIconKind.Eye;
                    btn_PasswordEye.Content = packIcon;
                    this.txt_DownloadLinkCreatePassWord.Visibility = Visibility.Visible;
                    this.txt_PassWordShow.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                TordaZa.Utils.LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// password变更时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_DownloadLinkCreatePassWordConfirm_PasswordChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same visibility rule as the first pair, for the confirm box.
                if (txt_DownloadLinkCreatePassWordConfirm.Visibility == Visibility.Visible)
                {
                    this.txt_PassWordConfirmShow.Text = txt_DownloadLinkCreatePassWordConfirm.Password;
                }
            }
            catch (Exception ex)
            {
                TordaZa.Utils.LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// mima变更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_PassWordConfirmShow_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Confirm-side counterpart of the plain-text to password copy.
                if (txt_PassWordConfirmShow.Visibility == Visibility.Visible)
                {
                    this.txt_DownloadLinkCreatePassWordConfirm.Password = this.txt_PassWordConfirmShow.Text;
                }
            }
            catch (Exception ex)
            {
                TordaZa.Utils.LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// 展示与隐藏密码文本
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_PasswordConfirmEye_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same visibility swap for the confirm pair.
                if (txt_DownloadLinkCreatePassWordConfirm.Visibility == Visibility.Visible)
                {
                    PackIcon packIcon = new PackIcon();
                    packIcon.Kind = PackIconKind.EyeOff;
                    btn_PasswordConfirmEye.Content = packIcon;
                    this.txt_PassWordConfirmShow.Visibility = Visibility.Visible;
                    this.txt_DownloadLinkCreatePassWordConfirm.Visibility = Visibility.Hidden;
                }
                else
                {
                    PackIcon packIcon = new PackIcon();
                    packIcon.Kind = PackIconKind.Eye;
                    btn_PasswordConfirmEye.Content = packIcon;
                    this.txt_DownloadLinkCreatePassWordConfirm.Visibility = Visibility.Visible;
                    this.txt_PassWordConfirmShow.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                TordaZa.Utils.LogUtil.Error(ex);
            }
        }

        private void PART_TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            DateTime dateValue;
            // Parses typed text with the invariant culture when the picker's text box loses focus.
            if (DateTime.TryParse(tb.Text.ToString(), DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out dateValue))
            {
                // Accepts today up to 2037-12-31, matching the blackout ranges set in the
                // constructor.
                if (dateValue.Date > DateTime.Now.AddDays(-1).Date && dateValue.Date < new DateTime(2038, 1, 1))
                {
                    dat_LimitDate.SelectedDate = dateValue;
                }
                else
                {
                    // An out-of-range or unparsable non-empty entry resets to one month ahead; an
                    // empty box clears the selection, which the request later fills the same way.
                    if (!string.IsNullOrEmpty(tb.Text.ToString()))
                    {
                        dat_LimitDate.SelectedDate = DateTime.Now.AddMonths(1);
                    }
                    else
                    {
                        dat_LimitDate.SelectedDate = null;
                    }
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(tb.Text.ToString()))
                {
                    dat_LimitDate.SelectedDate = DateTime.Now.AddMonths(1);
                }
                else
                {
                    dat_LimitDate.SelectedDate = null;
                }
            }
        }

        /// <summary>
        /// 数值限制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // Only digits may be typed; other input is marked handled so it never reaches the
                // box.
                Regex re = new Regex("^[0-9]+$");
                if (!re.IsMatch(e.Text))
                {
                    TextBox tb = sender as TextBox;
                    // If the rejected text is already in the box, every occurrence is removed and
                    // the caret moves to the end.
                    if (tb.Text.Contains(e.Text))
                    {
                        tb.Text = tb.Text.Replace(e.Text, "");
                        tb.SelectionStart = tb.Text.Length;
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
            try
            {
                // Pastes of digit-only strings pass; " 12" or "1a" are cancelled, as is any paste
                // that carries no string.
                if (e.DataObject.GetDataPresent(typeof(string)))
                {
                    string text = (string)e.DataObject.GetData(typeof(string));
                    Regex re = new Regex("^[0-9]+$");
                    if (!re.IsMatch(text))
                    {
                        e.CancelCommand();
                    }
                }
                else
                {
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
                TextBox textBox = sender as TextBox;
                // Setting Text here raises TextChanged again, and that second pass finds no spaces
                // and stops.
                if (textBox.Text.Contains(" "))
                {
                    int num = textBox.SelectionStart;
                    textBox.Text = textBox.Text.Replace(" ", "");
                    // Steps the caret back by one and keeps it within the text: typing a space
                    // after "12" in "123" leaves "123" with the caret at 2.
                    num--;
                    if (num > textBox.Text.Length)
                        num = textBox.Text.Length;
                    if (num < 0)
                        num = 0;
                    textBox.SelectionStart = num;
                }
            }
            catch
            {
            }
        }
    }
}
