namespace TordaZa.View.WinView
{
    using TordaZa.Model.Parameters;
    using TordaZa.Model.WebResult;
    using TordaZa.Style.ControlEx;
    using TordaZa.Utils;
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    
    
    /// <summary>
    /// EmailInfoWin
    /// </summary>
    public partial class EmailInfoWin : System.Windows.Window
    {
        /// <summary>
        /// 返回结果
        /// </summary>
        public bool BlnResult;
        public MailListContent MailContent;
        public int OperType;
        
        /// <summary>
        /// 初始化页面
        /// </summary>
        public EmailInfoWin(MailListContent mailListContent, int operType)
        {
            this.InitializeComponent();
            this.MailContent = mailListContent;
            this.OperType = operType;

            // 初始化数据
            if (this.OperType == 2)
            {
                this.txb_SubTitle.Text = LocalSetting.GetLanguageResources("Btn_Edit");
                this.txt_MailAdress.Text = mailListContent.mail_address;
                this.txt_Name.Text = mailListContent.user_name;
                this.txt_CompanyName.Text = mailListContent.company_name;
                this.txt_PhoneNumber.Text = mailListContent.telphone;
                this.txt_Memo.Text = mailListContent.note;
            }
            else
            {
                this.txb_SubTitle.Text = LocalSetting.GetLanguageResources("Btn_Add");
            }
        }
        
        /// <summary>
        /// 返回操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.BlnResult = false;
                this.Close();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 登记按钮按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Btn_signin_Click(object sender, RoutedEventArgs e)
        {
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                // 清理提示文言
                this.ClearTip();

                // 检查邮箱地址是否为空
                if (string.IsNullOrWhiteSpace(this.txt_MailAdress.Text))
                {
                    this.txb_MailAdressTip.Text = LocalSetting.GetLanguageResources("Email_AddressTip");
                    this.txb_MailAdressTip.Visibility = Visibility.Visible;
                    return;
                }
                else
                {
                    this.txb_MailAdressTip.Visibility = Visibility.Collapsed;
                }

                // 界面控件禁止操作
                this.grid_Content.IsEnabled = false;

                ResultAccessErrors result = null;
                if (this.OperType == 1)
                {
                    ContactMailParameters param = new ContactMailParameters()
                    {
                        mail_address = this.txt_MailAdress.Text,
                        user_name = this.txt_Name.Text,
                        company_name = this.txt_CompanyName.Text,
                        telphone = this.txt_PhoneNumber.Text,
                        note = this.txt_Memo.Text
                    };
                    result = await Task.Factory.StartNew(() => { return APIFunc.AddContactMail(param); });
                }
                else
                {
                    ContactMailEditParameters param = new ContactMailEditParameters()
                    {
                        new_mail_address = this.txt_MailAdress.Text,
                        old_mail_address = this.MailContent?.mail_address,
                        user_name = this.txt_Name.Text,
                        company_name = this.txt_CompanyName.Text,
                        telphone = this.txt_PhoneNumber.Text,
                        note = this.txt_Memo.Text
                    };
                    result = await Task.Factory.StartNew(() => { return APIFunc.EditContactMail(param); });
                }

                if (result != null)
                {
                    if (result.access_status.success)
                    {
                        this.BlnResult = true;
                        this.Close();
                    }
                    else if ((int)WebAPIHelper.EmailInfoEnum.MailAddressIncorrect == result.access_status.code || (int)WebAPIHelper.EmailInfoEnum.MailAddressExists == result.access_status.code)
                    {
                        this.txb_MailAdressTip.Text = result.access_status.message;
                        this.txb_MailAdressTip.Visibility = Visibility.Visible;
                        return;
                    }
                    else if (result.errors != null && result.errors.Count > 0)
                    {
                        foreach (Errors item in result.errors)
                        {
                            this.ShowTip(item);
                        }
                        return;
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(result.access_status.message))
                        {
                            LocalSetting.ToastMessageShow(result.access_status.message, true, 3000);
                        }
                        return;
                    }
                }
                else
                {
                    LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_NetworkUnConnected"), true, 3000);
                }
                return;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                // 界面控件操作
                this.grid_Content.IsEnabled = true;
                LocalSetting.CloseWaiting(tagShow);
            }
        }

        /// <summary>
        /// 清理提示问题
        /// </summary>
        private void ClearTip()
        {
            try
            {
                this.txb_MailAdressTip.Text = "";
                this.txb_NameTip.Text = "";
                this.txb_CompanyNameTip.Text = "";
                this.txb_PhoneNumberTip.Text = "";
                this.txb_MemoTip.Text = "";

                this.txb_MailAdressTip.Visibility = Visibility.Collapsed;
                this.txb_NameTip.Visibility = Visibility.Collapsed;
                this.txb_CompanyNameTip.Visibility = Visibility.Collapsed;
                this.txb_PhoneNumberTip.Visibility = Visibility.Collapsed;
                this.txb_MemoTip.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 显示传回异常
        /// </summary>
        /// <param name="errors"></param>
        private void ShowTip(Errors errors)
        {
            try
            {
                if ("mail_address" == errors.item_name || "new_mail_address" == errors.item_name)
                {
                    this.txb_MailAdressTip.Text = errors.error_msg;
                    this.txb_MailAdressTip.Visibility = Visibility.Visible;
                }
                else if ("user_name" == errors.item_name)
                {
                    this.txb_NameTip.Text = errors.error_msg;
                    this.txb_NameTip.Visibility = Visibility.Visible;
                }
                else if ("company_name" == errors.item_name)
                {
                    this.txb_CompanyNameTip.Text = errors.error_msg;
                    this.txb_CompanyNameTip.Visibility = Visibility.Visible;
                }
                else if ("telphone" == errors.item_name)
                {
                    this.txb_PhoneNumberTip.Text = errors.error_msg;
                    this.txb_PhoneNumberTip.Visibility = Visibility.Visible;
                }
                else if ("note" == errors.item_name)
                {
                    this.txb_MemoTip.Text = errors.error_msg;
                    this.txb_MemoTip.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
    }
}
