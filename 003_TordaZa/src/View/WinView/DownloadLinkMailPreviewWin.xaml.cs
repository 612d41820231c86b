namespace TordaZa.View.WinView
{
    using TordaZa.Style.ControlEx;
    using TordaZa.Utils;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    
    
    /// <summary>
    /// DownloadLinkMailPreviewWin
    /// </summary>
    public partial class DownloadLinkMailPreviewWin : System.Windows.Window
    {
        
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
    }
}
