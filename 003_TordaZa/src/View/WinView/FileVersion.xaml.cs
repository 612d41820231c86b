/*
 * Shows the version history of one file in a dialog, and lets the user download an older version
 * or revert the file to it. The creator first calls GetFileVersionList, which queries the server
 * with the target, the object number and the origin, and then passes the result to PageInit, which
 * binds the rows as the DataContext. The download button builds a queue entry, puts it in the
 * shared LocalSetting.DownloadOrderedDict and wakes the background download loop. The revert
 * button asks for confirmation, calls the revert API and leaves a message in _dilogResult for the
 * caller.
 */
using TordaZa.ViewModel;
using TordaZa.Utils;
using TordaZa.Model.WebResult;
using TordaZa.View.WinView;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using MaterialDesignThemes.Wpf;

namespace TordaZa.View.WinView
{
    /// <summary>
    /// FileVersion.xaml 的交互逻辑
    /// </summary>
    public partial class FileVersion : Window
    {
        /// <summary>
        /// Target identifier. It is sent with every version, download and revert request this
        /// window makes.
        /// </summary>
        public string _target;
        /// <summary>
        /// 来源操作 @TordaZa.ViewModel.FileScopeEnum
        /// </summary>
        public string _operationOrigin;
        public PathViewModel _pathViewModel;
        public Model.Common.FileListContent _fileListContent;
        /// <summary>
        /// Message for the caller once the dialog ends: the saved text, the server's error message
        /// or the network error text. It stays empty when nothing was reverted.
        /// </summary>
        public string _dilogResult;
        /// <summary>
        /// Set to true as soon as the user confirms a revert, before the API call, so it stays true
        /// even when the revert fails.
        /// </summary>
        public bool _isRevertOperation = false;

        public FileVersion(PathViewModel pathViewModel, Model.Common.FileListContent fileListContent, string target, string operation_origin = "")
        {
            InitializeComponent();
            this._target = target;
            this._pathViewModel = pathViewModel;
            this._fileListContent = fileListContent;
            this._operationOrigin = operation_origin;
            this._dilogResult = "";

        }

        /// <summary>
        /// Returns null when building or sending the request throws, and PageInit treats null as a
        /// failed result.
        /// </summary>
        public Model.WebResult.FileVersionResultModel GetFileVersionList()
        {
            Model.WebResult.FileVersionResultModel fileVersionResult = null;
            try
            {
                Model.Parameters.FileVersionRequestModel fileVersionRequestModel = new Model.Parameters.FileVersionRequestModel()
                {
                    target = this._target,
                    object_num = this._fileListContent.object_num,
                    operation_origin = _operationOrigin
                };
                // A path number is sent only for requests from the favorite origin, and only when
                // a path view model exists. A null PathData sends a null path_num.
                if (FileScopeEnum.favorite.ToString().Equals(this._operationOrigin) && this._pathViewModel != null)
                {
                    fileVersionRequestModel.path_num = _pathViewModel.PathData?.path_num;
                }

                fileVersionResult = APIFunc.GetFileVersion(fileVersionRequestModel);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return fileVersionResult;
        }

        /// <summary>
        /// Leaves the DataContext unchanged when the result is null, has no access status or
        /// reports failure. An empty list only shows the no-history label.
        /// </summary>
        public void PageInit(Model.WebResult.FileVersionResultModel fileVersionResult)
        {
            System.Collections.ObjectModel.ObservableCollection<VersionContent> fileVersionContent = new System.Collections.ObjectModel.ObservableCollection<VersionContent>();
            try
            {
                if (fileVersionResult != null && fileVersionResult.access_status != null && fileVersionResult.access_status.success)
                {
                    if (fileVersionResult.versionlist == null || fileVersionResult.versionlist.count == 0)
                    {
                        lab_NoVersionHistory.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        foreach (Model.WebResult.VersionContent item in fileVersionResult.versionlist.content)
                        {
                            // lock_status is a string, so it is compared with the lock enum's
                            // integer value written as text. Every item of a locked or read-only
                            // file gets canRevert "1", and other items keep the value the server
                            // returned.
                            if (((int)LockStatusEnum.Lock).ToString().Equals(this._fileListContent.lock_status) || this._fileListContent.access == (int)AccessEnum.ReadOnly)
                            {
                                item.canRevert = "1";
                            }
                            // Passes the timestamp with the "Tokyo Standard Time" zone id to
                            // CommonUtils.TimeConvertToLocal and stores the result back on the
                            // item before it is shown.
                            item.created_date = CommonUtils.TimeConvertToLocal(item.created_date, "Tokyo Standard Time");
                            fileVersionContent.Add(item);
                        }
                        this.DataContext = fileVersionContent;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        private void OldVersionDownload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.FileVersionGrid.SelectedItem != null)
                {
                    VersionContent versionContent = this.FileVersionGrid.SelectedItem as VersionContent;
                    if (versionContent != null)
                    {
                        // Uses the Windows Forms save dialog. The suggested name carries the
                        // version number, and choosing an existing file raises no overwrite
                        // warning.
                        System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                        saveFileDialog.FileName = GetDownloadFileName(versionContent.object_name, versionContent.version.ToString() ?? "");
                        saveFileDialog.Title = LocalSetting.Title;
                        saveFileDialog.FilterIndex = 1;
                        saveFileDialog.RestoreDirectory = true;
                        saveFileDialog.Filter = "";
                        saveFileDialog.OverwritePrompt = false;         //Specifies whether the Save As dialog box displays a warning if the user specifies a file name that already exists. (Default Value is true)
                        saveFileDialog.ValidateNames = false;           //Specifies whether the dialog box accepts only valid Win32 file names. (Default Value is true)
                        saveFileDialog.CheckFileExists = false;         //Specifies whether the dialog box displays a warning if the user specifies a file name that does not exist. (Default Value is false)
                        saveFileDialog.CheckPathExists = true;          //Specifies whether the dialog box displays a warning if the user specifies a path that does not exist. (Default Value is true)

                        try
                        {
                            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                FileInfo file = new FileInfo(saveFileDialog.FileName);
                                string savePath = file.DirectoryName;
                                // Checks free space for the version's byte size on the chosen
                                // file's drive before anything is queued, and stops with a toast
                                // if the space is short.
                                if (!LocalSetting.ISDiskSpaceSufficient((long)versionContent.object_size, file.FullName))
                                {
                                    LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_DiskSpace"), true, 3000);
                                    return;
                                }
                                // The download entry takes its number, name and size from the
                                // selected version, but its extension and thumbnail from the file
                                // the window was opened for.
                                Model.Common.FileListContent fileListContent = new Model.Common.FileListContent()
                                {
                                    object_num = versionContent.object_num,
                                    name = versionContent.object_name,
                                    type = FileTypeEnum.file.ToString(),
                                    size = versionContent.object_size,
                                    extension = this._fileListContent.extension,
                                    picture_thumbnail = this._fileListContent.picture_thumbnail
                                };
                                DownloadFile(fileListContent, file.Name, versionContent, savePath, this._operationOrigin, "");
                            }
                        }
                        catch (Exception ex)
                        {
                            // Dialog and queueing errors are shown to the user as a toast, while
                            // errors outside this block are only logged.
                            LocalSetting.ToastMessageShow(ex.Message, true, 4000);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Puts the version before the extension, so "report.pdf" with version "3" gives
        /// "report_3.pdf". If the Path calls throw, the plain object name is returned.
        /// </summary>
        private string GetDownloadFileName(string objectName, string version)
        {
            try
            {
                return Path.GetFileNameWithoutExtension(objectName) + "_" + version + Path.GetExtension(objectName);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return objectName;
        }

        private void OldVersionRevert_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                VersionContent versionContent = this.FileVersionGrid.SelectedItem as VersionContent;
                if (versionContent != null)
                {
                    // Reuses the confirmation window with the "versionRevert" mode, and only an
                    // explicit true result goes on to the revert.
                    DeleteWin deleteWin = new DeleteWin("versionRevert");
                    deleteWin.ShowDialog();
                    if (true == deleteWin.DialogResult)
                    {
                        _isRevertOperation = true;
                        Model.WebResult.ResultAccessStatus accessStatus = APIFunc.FileVersionRevert(versionContent, this._target, this._operationOrigin);
                        if (accessStatus != null)
                        {
                            if (accessStatus.access_status.success)
                            {
                                // Setting DialogResult on a window opened with ShowDialog also
                                // closes it and hands the value back to the caller.
                                this.DialogResult = true;
                                Model.WebResult.FileVersionResultModel fileVersionResult = GetFileVersionList();
                                PageInit(fileVersionResult);
                                this._dilogResult = this.FindResource("Msg_Saved").ToString();
                                this.Close();
                            }
                            else
                            {
                                // On a server failure the server's message goes to the caller
                                // through _dilogResult. A null status from the API is reported as
                                // a network error.
                                this._dilogResult = accessStatus.access_status.message.ToString();
                                this.DialogResult = false;
                            }
                        }
                        else
                        {
                            this._dilogResult = this.FindResource("Msg_NetworkUnConnected").ToString();
                            this.DialogResult = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        private bool DownloadFile(Model.Common.FileListContent fileListContent, string fileNameShow, VersionContent versionContent, string fileDownloadPath, string operationOrigin, string fromUserNum)
        {
            try
            {
                // Only a trailing forward slash is stripped, so "C:/Docs/" and "C:/Docs" make the
                // same queue key.
                if (fileDownloadPath.EndsWith("/"))
                {
                    fileDownloadPath = fileDownloadPath.Substring(0, fileDownloadPath.Length - 1);
                }

                // The key joins object, target, version and folder. For example, object 42, target
                // "t", version 3 and folder "C:\Docs" give "42|t|3|C:\Docs", so the same version
                // saved to another folder is a separate entry.
                string downloadItemKey = fileListContent.object_num + "|" + this._target + "|" + versionContent.version + "|" + fileDownloadPath;
                if (LocalSetting.DownloadOrderedDict.Contains(downloadItemKey))
                {
                    DownloadItemModel downloadItemModel = (DownloadItemModel)LocalSetting.DownloadOrderedDict[downloadItemKey];
                    // An identical entry that is still running or waiting is not queued a second
                    // time, and the method still reports success.
                    if ((downloadItemModel.IsDownloading) || (downloadItemModel.DownloadTag == DownloadEnum.Waiting))
                    {
                        return true;
                    }
                }

                Model.Parameters.FilesGetRequestModel filesGetRequest = new Model.Parameters.FilesGetRequestModel
                {
                    target = this._target,
                    path_num = this._pathViewModel.PathData?.path_num,
                    path_name = this._pathViewModel.PathData?.path_name,
                    file_list = new List<Model.Parameters.FileListGet>
                    {
                        new Model.Parameters.FileListGet
                        {
                            object_num = fileListContent.object_num,
                            object_name = fileListContent.name,
                            type = fileListContent.type,
                            size = fileListContent.size,
                            version = versionContent.version.ToString() ?? "",
                            version_num = versionContent.version_num.ToString(),
                            version_uuid = versionContent.object_uuid,
                            from_user_num = fromUserNum
                        }
                    }
                };
                if (!string.IsNullOrEmpty(operationOrigin))
                {
                    filesGetRequest.operation_origin = operationOrigin;
                }

                DownloadItemModel downloadItem = new DownloadItemModel
                {
                    FilesGetRequest = filesGetRequest,
                    ObjectNum = fileListContent.object_num,
                    Version = versionContent.version.ToString() ?? "",
                    DownloadType = (int)DownloadTypeEnum.Download,
                    FileDownloadPath = string.IsNullOrWhiteSpace(fileDownloadPath) ? Path.Combine(LocalSetting.LocalFileCache, LocalSetting.LocalFileCacheDir) : fileDownloadPath,
                    FileName = fileNameShow,
                    FileName_Show = fileNameShow,
                    Extension = fileListContent.extension,
                    TotalBytes = (long)fileListContent.size,
                    PictureThumbnail = fileListContent.picture_thumbnail,
                    IsDownloading = false,
                    DownloadTag = DownloadEnum.Waiting,
                    IsWriting = false,
                };

                // The dictionary is locked while the old entry is replaced, because the download
                // loop reads it from another thread. A finished or failed entry with the same key
                // is marked as not downloading, removed and added again, so the new entry goes to
                // the end of the order.
                LocalSetting.IsWaitingDownload = true;
                lock (LocalSetting.DownloadOrderedDict)
                {
                    if (LocalSetting.DownloadOrderedDict.Contains(downloadItemKey))
                    {
                        ((DownloadItemModel)LocalSetting.DownloadOrderedDict[downloadItemKey]).IsDownloading = false;
                        LocalSetting.DownloadOrderedDict.Remove(downloadItemKey);
                    }
                    LocalSetting.DownloadOrderedDict.Add(downloadItemKey, downloadItem);
                }
                LocalSetting.IsWaitingDownload = false;
                // Releases one thread waiting on the auto-reset event, so an idle download loop
                // picks up the new entry.
                LocalSetting.AutoResetEventDownload.Set();
                if (!LocalSetting.IsBatchDownload)
                {
                    // The flag is set before the task starts, so later calls do not start a second
                    // DownloadSequence loop while one is running.
                    LocalSetting.IsBatchDownload = true;
                    Task.Factory.StartNew(() =>
                    {
                        LocalSetting.DownloadSequence();
                    });
                }

                try
                {
                    // Runs on the main window's UI thread. If the download panel is open, the item
                    // is inserted at the top of its list and selected. Otherwise the panel is only
                    // expanded.
                    LocalSetting.MainWind.Dispatcher.Invoke((Action)(() =>
                    {
                        if (LocalSetting.MainWind.expander_Download.IsExpanded)
                        {
                            LocalSetting.MainWind.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                LocalSetting.MainWind.FilesDownloadItem.DownloadItemList.Insert(0, downloadItem);
                                LocalSetting.MainWind.lv_Download.Items.Refresh();
                                LocalSetting.MainWind.lv_Download.SelectedIndex = 0;
                            }));
                            LocalSetting.MainWind.ItemsRefresh();
                        }
                        else
                        {
                            LocalSetting.MainWind.expander_Download.IsExpanded = true;
                        }
                    }));
                }
                catch { }
                // Errors while updating the main window are ignored, so the result reflects only
                // whether the item was queued.
                return true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return false;
            }
        }
    }
}
