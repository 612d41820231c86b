/*
 * Asks the user for a new name and restores the item under that name into the folder and scope
 * given by the caller. The constructor pre-fills the box with a suggested copy name and shows a
 * fixed extension label. btn_Confirm_Click trims the input, re-attaches that extension for files
 * and calls RecycleRestore. Errors are shown inside the window, which closes with DialogResult
 * true only on success.
 */
using TordaZa.Model;
using TordaZa.Model.Common;
using TordaZa.Model.WebResult;
using System;
using System.Windows;
using System.Windows.Controls;

namespace TordaZa.View.WinView
{
    /// <summary>
    /// FileRestoreRenameWin.xaml 的交互逻辑
    /// </summary>
    public partial class FileRestoreRenameWin : Window
    {
        private FileListContent _content = null;
        private string _target = null;
        private string _toFolderNum = null;
        public FileRestoreRenameWin(FileListContent content,string target,string toFolderNum)
        {
            InitializeComponent();
            _content = content;
            _toFolderNum = toFolderNum; 
            _target = target;

            // Example: name "report.pdf" with no only_name gives "report_" followed by the
            // Btn_Copy text; only_name, when set, is used as-is for the base.
            if (string.IsNullOrEmpty(content.only_name))
            {
                if (content.type.Equals("file"))
                {
                    // LastIndexOf strips only the last extension, so "a.tar.gz" keeps "a.tar"; a
                    // name with no dot is used whole.
                    int dotIndex = content.name.LastIndexOf('.');
                    this.txt_NewFileName.Text = (dotIndex >= 0 ? content.name.Substring(0, dotIndex) : content.name) + "_"+ FindResource("Btn_Copy").ToString();
                }
                else
                {
                    this.txt_NewFileName.Text = content.name + "_" + FindResource("Btn_Copy").ToString();

                }
            }
            else
            {
                this.txt_NewFileName.Text = content.only_name + "_" + FindResource("Btn_Copy").ToString();
            }
            // Files show "." plus the extension beside the box, and it is appended on confirm, so
            // the user edits only the base name. Folders and files without an extension get an empty suffix.
            this.lab_FileExtision.Content = content.type.Equals("file") && !string.IsNullOrEmpty(content.extension) ? "." + content.extension : "";
            this.txt_RenameWrongTip.Text = this.FindResource("Recycle_RenameTip").ToString();
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btn_Confirm_Click(object sender, RoutedEventArgs e)
        {
            // Blank or whitespace-only input stops here with a tip, and no request is sent.
            if (string.IsNullOrWhiteSpace(this.txt_NewFileName.Text))
            {
                this.lab_RenameTip.Visibility = Visibility.Visible;
                this.lab_RenameTip.Text = this.FindResource("Recycle_RenameNull").ToString();
                return;
            }
            ///去掉前后空格
            this.txt_NewFileName.Text = this.txt_NewFileName.Text.Trim();
            ///如果是文件，再加上后缀
            string newName = _content.type.Equals("file") ? this.txt_NewFileName.Text.Trim() + this.lab_FileExtision.Content?.ToString() : this.txt_NewFileName.Text.Trim();
            // newName is the trimmed base plus the label text for files, e.g. base "report" plus
            // ".pdf"; folders send only the trimmed text.
            ResultAccessStatus ras = APIFunc.RecycleRestore(_content, newName
                                                            , _toFolderNum, _target);
            // Unlike the folder window, errors keep this window open so the user can edit the name
            // and retry.
            if (ras == null)
            {
                this.lab_RenameTip.Visibility = Visibility.Visible;
                this.lab_RenameTip.Text = this.FindResource("Msg_NetworkUnConnected").ToString();
                return;
            }
            if (!ras.access_status.success)
            {
                this.lab_RenameTip.Visibility = Visibility.Visible;
                // Any literal backslash-n in the server message becomes a real line break for
                // display.
                this.lab_RenameTip.Text = ras.access_status.message.Replace("\\n", "\n");
            }
            else
            {
                this.DialogResult = true;
                this.Close();
            }
        }
    }
}
