/*
 * Shows the attributes of one file or folder in a window. The constructor stores the path view
 * model, the target scope and the favorite flag. DoGetFileInfo uses these fields to build a
 * request and calls either the folder API or the file API, depending on the stored type. setData
 * then fills the labels and text boxes from the returned result. Because setData also reads the
 * stored type and target, it depends on the same constructor state as DoGetFileInfo.
 */
using TordaZa.Model.Parameters;
using TordaZa.Model.WebResult;
using TordaZa.Utils;
using TordaZa.ViewModel;
using System;
using System.Windows;
using MaterialDesignThemes.Wpf;

namespace TordaZa.View.WinView
{
    /// <summary>
    /// FileInfoWin.xaml の相互作用ロジック
    /// </summary>
    public partial class FileInfoWin : Window
    {
        /// <summary>
        /// This default instance is replaced by the constructor argument, so every later read of
        /// Type, ParentPathData or ObjectName sees the caller's view model.
        /// </summary>
        private PathViewModel _pathView = new PathViewModel();
        private string _target = "";
        /// <summary>
        /// Only the value 1 marks the request as coming from favorites; any other number sends an
        /// empty operation_origin.
        /// </summary>
        private int _favoriteNum = 0;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pathView"></param>
        /// <param name="targetValue"></param>
        /// <param name="favoriteNum"></param>
        public FileInfoWin(PathViewModel pathView, string targetValue, int favoriteNum)
        {
            InitializeComponent();
            _pathView = pathView;
            _target = targetValue;
            _favoriteNum = favoriteNum;
        }

        /// <summary>
        /// データを準備する
        /// </summary>
        /// <param name="fileInfoResult"></param>
        /// <param name="fileType"></param>
        public void setData(FileInfoResultModel fileInfoResult, string fileType)
        {
            // A null result or a missing file_attribute leaves every control in its XAML state.
            if(null == fileInfoResult?.file_attribute)
            {
                return;
            }
            // 名前設定
            string text = fileInfoResult.file_attribute.name;
            // For example, name "report" with extension "pdf" shows "report.pdf", while an empty
            // extension shows the name alone with no trailing dot.
            if (!string.IsNullOrEmpty(fileInfoResult.file_attribute.extension))
            {
                text = text + "." + fileInfoResult.file_attribute.extension;
            }
            txt_FileName.Text = text;

            // パス設定
            txt_FilePath.Text = fileInfoResult.file_attribute.full_path;

            // The title and size rows follow the stored view model's type, not the fileType
            // argument, which only governs the expiry rows below.
            if (FileTypeEnum.dir.ToString() == _pathView.Type)
            {
                lab_Title.Content = LocalSetting.GetLanguageResources("FolderInfo");
                lab_FileName.Content = LocalSetting.GetLanguageResources("Folder_Name_Title");
                // Hidden keeps the rows' layout space, unlike Collapsed, so the controls below do
                // not shift for folders.
                lab_FileSize.Visibility = Visibility.Hidden;
                txt_FileSize.Visibility = Visibility.Hidden;
            }
            else
            {
                lab_Title.Content = LocalSetting.GetLanguageResources("FileInfo");
                lab_FileName.Content = LocalSetting.GetLanguageResources("File_Name_Title");

                // ファイルサイズ
                txt_FileSize.Text = CommonUtils.FileSizeConvert(fileInfoResult.file_attribute.size);
                lab_FileSize.Visibility = Visibility.Visible;
                txt_FileSize.Visibility = Visibility.Visible;
            }
            // 作成日時
            lab_FileCreateTime.Content = CommonUtils.TimeConvertToLocal(fileInfoResult.file_attribute.created_date, "Tokyo Standard Time");
            // 更新日時
            lab_FileUpdateTime.Content = CommonUtils.TimeConvertToLocal(fileInfoResult.file_attribute.updated_date, "Tokyo Standard Time");
            // 削除日時
            lab_FileDeleteTime.Content = CommonUtils.TimeConvertToLocal(fileInfoResult.file_attribute.delete_date, "Tokyo Standard Time");

            // The tag controls are only ever made visible here, so a blank or whitespace tag
            // leaves them as the XAML defines them.
            if(!string.IsNullOrWhiteSpace(fileInfoResult.file_attribute.tag))
            {
                lab_FileTagTitle.Visibility = Visibility.Visible;
                lab_FileTag.Text = fileInfoResult.file_attribute.tag;
                lab_FileTag.Visibility = Visibility.Visible;
            }

            // The access value is compared as an int, so any value other than ReadOnly, including
            // unknown ones, is shown as read-write.
            if ((int)AccessEnum.ReadOnly == fileInfoResult.file_attribute.access)
            {
                // In WPF, FindResource throws if the key is absent from the window's or
                // application's resources.
                string accessText = this.FindResource("Msg_ReadOnly").ToString();
                lab_FilePermission.Content = accessText;
            }
            else
            {
                string accessText = this.FindResource("Msg_ReadWrite").ToString();
                lab_FilePermission.Content = accessText;
            }

            if (FileTypeEnum.dir.ToString() == fileType)
            {
                // Folders show expiry when a date exists or the target is the common scope; in the
                // latter case the label may show an empty date.
                if (!string.IsNullOrEmpty(fileInfoResult.file_attribute.expire_date) || FileScopeEnum.common.ToString() == _target)
                {
                    lab_Expired_Title.Visibility = Visibility.Visible;
                    lab_ExpiredTime.Visibility = Visibility.Visible;
                    lab_ExpiredTime.Content = fileInfoResult.file_attribute.expire_date;
                }
            }
        }

        /// <summary>
        /// ファイル情報を取得する
        /// </summary>
        public FileInfoResultModel DoGetFileInfo()
        {
            // The result stays null when building the request or calling the API throws.
            FileInfoResultModel result  = null;
            try
            {
                // ParentPathData is dereferenced inside the try block, so a null parent is logged
                // and yields a null result.
                FileInfoRequestModel fileInfoRequest = new FileInfoRequestModel()
                {
                    target = _target,
                    path_num = _pathView.ParentPathData.path_num,
                    path_name = _pathView.ParentPathData.path_name,
                    object_name = _pathView.ObjectName,
                    object_num = _pathView.ObjectNum,
                    operation_origin = 1==_favoriteNum ?FileScopeEnum.favorite.ToString():""
                };
                // This uses the same type test as setData, so the API chosen and the labels shown
                // stay consistent.
                if (FileTypeEnum.dir.ToString() == _pathView.Type)
                {
                    result = APIFunc.GetFolderInfo(fileInfoRequest, true);
                }
                else
                {
                    result = APIFunc.GetFileInfo(fileInfoRequest, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so callers must treat a null return as
                // failure before passing it to setData.
                LogUtil.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// [閉じる]ボタンクリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileInfoClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
