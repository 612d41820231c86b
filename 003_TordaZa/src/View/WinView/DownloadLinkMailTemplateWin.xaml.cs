namespace TordaZa.View.WinView
{
    using TordaZa.Style.ControlEx;
    using TordaZa.Utils;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    
    
    /// <summary>
    /// DownloadLinkMailTemplateWin
    /// </summary>
    public partial class DownloadLinkMailTemplateWin : System.Windows.Window
    {
        
        public string Mail_Tile = "";
        
        public string Mail_Content = "";
        
        public string CreatorEmail = "";
        
        public string DownloadLinkURL = "";
        
        public string LimitDate = "";
        
        public string LimitCount = "";
        
        public DownloadLinkMailTemplateWin()
        {
            this.InitializeComponent();
        }

        private void Btn_MailTemplatePreview_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DownloadLinkMailPreviewWin win = new DownloadLinkMailPreviewWin();
                win.Owner = this;
                string content3rd = this.txb_Content3rd.Text.ToString().Replace("{{creatorEmail}}", this.CreatorEmail).Replace("{{downloadLinkURL}}", this.DownloadLinkURL).Replace("{{limitDate}}", this.LimitDate).Replace("{{limitCount}}", this.LimitCount);
                win.txt_Content.Text = this.txb_Content1st.Text.ToString() + "\n" + this.txt_Content2nd.Text.ToString() + "\n" + content3rd;
                
                win.ShowDialog();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Mail_Tile = "";
                this.Mail_Content = "";
                this.DialogResult = false;
                this.Close();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        private void Btn_Close_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool blnOK = true;
                this.txb_TitleTip.Visibility = Visibility.Collapsed;
                this.txb_Content2ndTip.Visibility = Visibility.Collapsed;
                string title = this.txt_Title.Text.ToString();
                string content2nd = this.txt_Content2nd.Text.ToString();
                if (string.IsNullOrWhiteSpace(title))
                {
                    this.txb_TitleTip.Text = LocalSetting.GetLanguageResources("DownloadLink_Mail_Template_Title_Tip");
                    this.txb_TitleTip.Visibility = Visibility.Visible;
                    blnOK = false;
                }
                else if (title.Length > 100)
                {
                    this.txb_TitleTip.Text = LocalSetting.GetLanguageResources("DownloadLink_Mail_Template_Title_Length_Tip");
                    this.txb_TitleTip.Visibility = Visibility.Visible;
                    blnOK = false;
                }
                else if (System.Text.RegularExpressions.Regex.Replace(title, @"\p{Cs}", string.Empty).Length < title.Length)
                {
                    this.txb_TitleTip.Text = LocalSetting.GetLanguageResources("DownloadLink_Mail_Template_Title_Emoji_Tip");
                    this.txb_TitleTip.Visibility = Visibility.Visible;
                    blnOK = false;
                }

                if (string.IsNullOrWhiteSpace(content2nd.Replace("<br/>", "").Replace("\n", "")))
                {
                    this.txb_Content2ndTip.Text = LocalSetting.GetLanguageResources("DownloadLink_Mail_Template_Content_Tip");
                    this.txb_Content2ndTip.Visibility = Visibility.Visible;
                    blnOK = false;
                }
                else if (content2nd.Length > 1000)
                {
                    this.txb_Content2ndTip.Text = LocalSetting.GetLanguageResources("DownloadLink_Mail_Template_Content_Length_Tip");
                    this.txb_Content2ndTip.Visibility = Visibility.Visible;
                    blnOK = false;
                }
                else if (System.Text.RegularExpressions.Regex.Replace(content2nd, @"\p{Cs}", string.Empty).Length < content2nd.Length)
                {
                    this.txb_Content2ndTip.Text = LocalSetting.GetLanguageResources("DownloadLink_Mail_Template_Content_Emoji_Tip");
                    this.txb_Content2ndTip.Visibility = Visibility.Visible;
                    blnOK = false;
                }

                if (!blnOK)
                {
                    return;
                }

                this.Mail_Tile = this.txt_Title.Text.ToString();
                this.Mail_Content = this.txt_Content2nd.Text.ToString();
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
    }
}
