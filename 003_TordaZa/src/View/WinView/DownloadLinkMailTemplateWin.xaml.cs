#pragma warning disable 1591

namespace TordaZa.View.WinView
{
    using TordaZa.Style.ControlEx;
    using TordaZa.Utils;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    
    
    /// <summary>
    /// DownloadLinkMailTemplateWin
    /// </summary>
    public class DownloadLinkMailTemplateWin : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {
        
        #line 24 "..\..\..\..\..\view\WinView\DownloadLinkMailTemplateWin.xaml"
        internal System.Windows.Controls.Grid grid_Main;
        
        #line default
        #line hidden
        
        
        #line 31 "..\..\..\..\..\view\WinView\DownloadLinkMailTemplateWin.xaml"
        internal System.Windows.Controls.TextBlock txb_Note;
        
        #line default
        #line hidden
        
        
        #line 34 "..\..\..\..\..\view\WinView\DownloadLinkMailTemplateWin.xaml"
        internal TordaZa.Style.ControlEx.ButtonExt btn_MailTemplatePreview;
        
        #line default
        #line hidden
        
        
        #line 35 "..\..\..\..\..\view\WinView\DownloadLinkMailTemplateWin.xaml"
        internal TordaZa.Style.ControlEx.TextBoxExt txt_Title;
        
        #line default
        #line hidden
        
        
        #line 36 "..\..\..\..\..\view\WinView\DownloadLinkMailTemplateWin.xaml"
        internal System.Windows.Controls.TextBlock txb_TitleTip;
        
        #line default
        #line hidden
        
        
        #line 41 "..\..\..\..\..\view\WinView\DownloadLinkMailTemplateWin.xaml"
        internal System.Windows.Controls.TextBlock txb_Content1st;
        
        #line default
        #line hidden
        
        
        #line 44 "..\..\..\..\..\view\WinView\DownloadLinkMailTemplateWin.xaml"
        internal TordaZa.Style.ControlEx.TextBoxExt txt_Content2nd;
        
        #line default
        #line hidden
        
        
        #line 47 "..\..\..\..\..\view\WinView\DownloadLinkMailTemplateWin.xaml"
        internal System.Windows.Controls.TextBlock txb_Content3rd;
        
        #line default
        #line hidden
        
        
        #line 50 "..\..\..\..\..\view\WinView\DownloadLinkMailTemplateWin.xaml"
        internal System.Windows.Controls.TextBlock txb_Content2ndTip;
        
        #line default
        #line hidden
        
        
        #line 60 "..\..\..\..\..\view\WinView\DownloadLinkMailTemplateWin.xaml"
        internal TordaZa.Style.ControlEx.ButtonExt btn_Cancel;
        
        #line default
        #line hidden
        
        
        #line 63 "..\..\..\..\..\view\WinView\DownloadLinkMailTemplateWin.xaml"
        internal TordaZa.Style.ControlEx.ButtonExt btn_Close;
        
        #line default
        #line hidden
        private bool _contentLoaded;
        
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

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/TordaZa;component/view/winview/downloadlinkmailtemplatewin.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\view\WinView\DownloadLinkMailTemplateWin.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler)
        {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
            case 1:
                this.grid_Main = ((System.Windows.Controls.Grid)(target));
                return;
            case 2:
                this.txb_Note = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 3:
                this.btn_MailTemplatePreview = ((TordaZa.Style.ControlEx.ButtonExt)(target));
                return;
            case 4:
                this.txt_Title = ((TordaZa.Style.ControlEx.TextBoxExt)(target));
                return;
            case 5:
                this.txb_TitleTip = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 6:
                this.txb_Content1st = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 7:
                this.txt_Content2nd = ((TordaZa.Style.ControlEx.TextBoxExt)(target));
                return;
            case 8:
                this.txb_Content3rd = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 9:
                this.txb_Content2ndTip = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 10:
                this.btn_Cancel = ((TordaZa.Style.ControlEx.ButtonExt)(target));
                return;
            case 11:
                this.btn_Close = ((TordaZa.Style.ControlEx.ButtonExt)(target));
                return;
            }
            this._contentLoaded = true;
        }
    }
}
