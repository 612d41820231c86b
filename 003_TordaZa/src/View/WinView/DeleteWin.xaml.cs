/*
 * Shows a confirmation dialog whose title, message and confirm-button text come from string
 * resources, chosen by a type key passed to the constructor. The restore and version-revert keys
 * also give the confirm button a fixed background colour. The caller reads the choice from
 * ShowDialog: Confirm sets DialogResult true and Cancel sets it false.
 */
using TordaZa.Utils;
using System;
using System.Windows;
using System.Windows.Media;

namespace TordaZa.View.WinView
{  
    public partial class DeleteWin : Window
    {
        /// <summary>
        /// An unknown key keeps the texts defined in the window's markup. FindResource throws when
        /// a key is missing; the catch logs it, and any label set before that point keeps its new
        /// text.
        /// </summary>
        public DeleteWin(string type)
        {
            InitializeComponent();
            try
            {
                switch (type)
                {
                    // Most keys share the Msg_Delete title and button text; only the share,
                    // restore and revert keys use other resources.
                    case "myFolder":
                        DeleteWinTitle.Content = this.FindResource("Msg_Delete").ToString();
                        DeleteWinContent.Content = this.FindResource("Msg_DeleteFile").ToString();
                        DeleteWin_ButtonText.Text= this.FindResource("Msg_Delete").ToString();
                        break;
                    case "downloadLink":
                        DeleteWinTitle.Content = this.FindResource("Msg_Delete").ToString();
                        DeleteWinContent.Content = this.FindResource("Msg_DeleteDownloadLink").ToString();
                        DeleteWin_ButtonText.Text= this.FindResource("Msg_Delete").ToString();
                        break;
                    case "share":
                        DeleteWinTitle.Content = this.FindResource("FileShare_Delete").ToString();
                        DeleteWinContent.Content = this.FindResource("Msg_DeleteShare").ToString();
                        DeleteWin_ButtonText.Text= this.FindResource("Btn_Msg_OK").ToString();
                        break;
                    case "recycleDelete":
                        DeleteWinTitle.Content = this.FindResource("Msg_Delete").ToString();
                        DeleteWinContent.Content = this.FindResource("Msg_RecycleDelete").ToString();
                        DeleteWin_ButtonText.Text= this.FindResource("Msg_Delete").ToString();
                        break;
                    case "recycleCleanUp":
                        DeleteWinTitle.Content = this.FindResource("Msg_Delete").ToString();
                        DeleteWinContent.Content = this.FindResource("Msg_RecycleCleanUp").ToString();
                        DeleteWin_ButtonText.Text= this.FindResource("Msg_Delete").ToString();
                        break;
                    case "recycleRestore":
                        DeleteWinTitle.Content = this.FindResource("Msg_RestoreTitle").ToString();
                        DeleteWinContent.Content = this.FindResource("Msg_RecycleRestore").ToString();
                        DeleteWin_ButtonText.Text= this.FindResource("Msg_Restore").ToString();
                        // A fixed hex colour is parsed into a new brush that replaces the confirm
                        // button's default background.
                        DeleteWinConfirm.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2b61a0"));
                        break;
                    case "fileRestore":
                        DeleteWinTitle.Content = this.FindResource("Msg_RestoreTitle").ToString();
                        DeleteWinContent.Content = this.FindResource("Msg_FileRestore").ToString();
                        DeleteWin_ButtonText.Text= this.FindResource("Msg_Restore").ToString();
                        DeleteWinConfirm.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2b61a0"));
                        break;
                    case "versionRevert":
                        DeleteWinTitle.Content = this.FindResource("Msg_VersionRevertTitle").ToString();
                        DeleteWinContent.Content = this.FindResource("Msg_VersionRevertTip").ToString();
                        DeleteWin_ButtonText.Text = this.FindResource("Msg_BtnConfirm").ToString();
                        DeleteWinConfirm.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2b61a0"));
                        break;
                    case "MailDelete":
                        DeleteWinTitle.Content = this.FindResource("Msg_Delete").ToString();
                        DeleteWinContent.Content = this.FindResource("Msg_DeleteItem").ToString();
                        DeleteWin_ButtonText.Text = this.FindResource("Msg_Delete").ToString();
                        break;
                    default: break;
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
        }

        private void DeleteWinCancel_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult can be set only on a window opened with ShowDialog, and setting it
            // already closes the window.
            this.DialogResult = false;
            this.Close();
        }

        private void DeleteWinConfirm_Click(object sender, RoutedEventArgs e)
        {
            // True reaches the caller as ShowDialog's return value, confirming the delete, restore
            // or revert.
            this.DialogResult = true;
            this.Close();
        }
    }
}
