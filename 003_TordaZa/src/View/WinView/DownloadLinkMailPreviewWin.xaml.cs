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
    /// DownloadLinkMailPreviewWin
    /// </summary>
    public class DownloadLinkMailPreviewWin : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {
        
        #line 21 "..\..\..\..\..\view\WinView\DownloadLinkMailPreviewWin.xaml"
        internal System.Windows.Controls.Grid grid_Main;
        
        #line default
        #line hidden
        
        
        #line 22 "..\..\..\..\..\view\WinView\DownloadLinkMailPreviewWin.xaml"
        internal System.Windows.Controls.TextBox txt_Content;
        
        #line default
        #line hidden
        
        
        #line 23 "..\..\..\..\..\view\WinView\DownloadLinkMailPreviewWin.xaml"
        internal TordaZa.Style.ControlEx.ButtonExt btn_OK;
        
        #line default
        #line hidden
        private bool _contentLoaded;
        
        public DownloadLinkMailPreviewWin()
        {
            this.InitializeComponent();
        }

        private void Btn_OK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch
            {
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
            System.Uri resourceLocater = new System.Uri("/TordaZa;component/view/winview/downloadlinkmailpreviewwin.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\view\WinView\DownloadLinkMailPreviewWin.xaml"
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
                this.txt_Content = ((System.Windows.Controls.TextBox)(target));
                return;
            case 3:
                this.btn_OK = ((TordaZa.Style.ControlEx.ButtonExt)(target));
                return;
            }
            this._contentLoaded = true;
        }
    }
}
