/*
 * Lists offline files whose local or server copy has changed, and lets the user push a local edit
 * up to the server or pull the server copy down, one row at a time. Rows are read from SQLite into
 * _syncItemList when the window loads. The Upload and Update buttons mark a row Waiting and hand
 * it to SyncUpload or SyncUpdate, which run on a worker thread and report only through the row's
 * SyncTag, SyncMsg and SyncTime. SyncUpload chains GetFileAttribute, an optional confirmation,
 * FileLock for common-scope files, UploadVersion and a second GetFileAttribute, then writes the
 * refreshed server fields back to SQLite. The helpers return "true" on success and otherwise a
 * message, with "false" meaning no specific message; closing is refused while any row is Waiting
 * or Syncing.
 */
using MaterialDesignThemes.Wpf;
using TordaZa.Model.Parameters;
using TordaZa.Model.WebResult;
using TordaZa.Style.ControlEx;
using TordaZa.Utils;
using TordaZa.Utils.SQLite;
using TordaZa.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TordaZa.View.WinView
{
    /// <summary>
    /// FilesOfflineUploadWin.xaml 的交互逻辑
    /// </summary>
    public partial class FilesOfflineUploadWin : Window
    {
        /// <summary>
        /// Guard and stop signal for the ItemsRefresh loop: set true when the loop starts, and
        /// cleared by Window_Closed to end it or by the loop's own finally block once it exits.
        /// </summary>
        public bool _isRefreshingItem = false;
        /// <summary>
        /// Rows shown in dg_EditUpload; filled once when the window loads, then changed in place by
        /// the sync methods, which set item properties rather than adding or removing entries.
        /// </summary>
        public ObservableCollection<FilesOfflineChangedModel> _syncItemList = new ObservableCollection<FilesOfflineChangedModel>();

        public FilesOfflineUploadWin()
        {
            InitializeComponent();
            // Making the main window the owner keeps this window above it and lets WPF minimize
            // and close it together with the main window.
            Owner = LocalSetting.MainWind;
        }

        private void FilesOfflineUploadWin_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reads the change records of the current offline user, with "-1" as the second
                // argument. Every column is read as text and then parsed; a non-numeric key_file,
                // key_user, parent_key, local_size or size makes int.Parse or long.Parse throw,
                // which jumps straight to the catch below.
                System.Data.DataTable dt = SQLiteUtil.GetTbOfflineFileChanged(LocalSetting.OfflineKeyUser, "-1");
                if (dt != null && dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        var model = new FilesOfflineChangedModel();
                        model.key_file = int.Parse(dt.Rows[i]["key_file"].ToString());
                        model.key_user = int.Parse(dt.Rows[i]["key_user"].ToString());
                        model.parent_key = int.Parse(dt.Rows[i]["parent_key"].ToString());
                        model.local_name = dt.Rows[i]["local_name"].ToString();
                        model.local_path_num = dt.Rows[i]["local_path_num"].ToString();
                        model.local_path_name = dt.Rows[i]["local_path_name"].ToString();
                        model.local_update_time = dt.Rows[i]["local_update_time"].ToString();
                        model.local_size = long.Parse(dt.Rows[i]["local_size"].ToString());
                        model.download_time = dt.Rows[i]["download_time"].ToString();
                        model.object_num = dt.Rows[i]["object_num"].ToString();
                        model.name = dt.Rows[i]["name"].ToString();
                        model.path_num = dt.Rows[i]["path_num"].ToString();
                        model.path_name = dt.Rows[i]["path_name"].ToString();
                        model.type = dt.Rows[i]["type"].ToString();
                        model.size = long.Parse(dt.Rows[i]["size"].ToString());
                        model.update_time = dt.Rows[i]["update_time"].ToString();
                        model.access = dt.Rows[i]["access"].ToString();
                        model.extension = dt.Rows[i]["extension"].ToString();
                        model.picture_thumbnail = dt.Rows[i]["picture_thumbnail"].ToString();
                        model.scope = dt.Rows[i]["scope"].ToString();
                        model.parent_object_num = dt.Rows[i]["parent_object_num"].ToString();
                        model.delete_time = dt.Rows[i]["delete_time"].ToString();
                        model.video_preview_flag = dt.Rows[i]["video_preview_flag"].ToString();
                        model.from_user_name = dt.Rows[i]["from_user_name"].ToString();
                        model.from_user_num = dt.Rows[i]["from_user_num"].ToString();
                        model.share_flag = dt.Rows[i]["share_flag"].ToString();
                        model.change_status = dt.Rows[i]["change_status"].ToString();

                        model.EditNameTag = 0;
                        model.EditFileName = "";
                        // The first SyncTag comes from change_status, which holds the decimal text
                        // of an OfflineChangeStatusEnum value, so each enum value is converted to
                        // a string before comparing. A server-side status (no access, changed or
                        // deleted) gives 1; any other status, including an empty or unknown one,
                        // gives 0.
                        if (((int)OfflineChangeStatusEnum.ServerNoAccess).ToString() == model.change_status ||
                            ((int)OfflineChangeStatusEnum.ServerChanged).ToString() == model.change_status ||
                            ((int)OfflineChangeStatusEnum.ServerDeleted).ToString() == model.change_status)
                        {
                            model.SyncTag = 1;
                        }
                        else
                        {
                            model.SyncTag = 0;
                        }
                        // At first the time column shows the record's local_update_time converted
                        // to local time; the click handlers later replace it with the current
                        // time.
                        model.SyncTime = CommonUtils.TimeConvertToLocal(model.local_update_time);
                        _syncItemList.Add(model);
                    }
                }
                // The collection is bound even when no rows were read, so the grid shows an empty
                // list rather than having no source.
                dg_EditUpload.ItemsSource = _syncItemList;
            }
            catch (Exception ex)
            {
                // A failure is only logged; rows added before it stay in the collection, but the
                // assignment above is skipped, so the grid stays unbound.
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 刷新项目
        /// </summary>
        public void ItemsRefresh()
        {
            // Returns at once while a loop is already running, so repeated calls never start a
            // second loop.
            if (_isRefreshingItem)
            {
                return;
            }
            _isRefreshingItem = true;
            try
            {
                // The loop runs on a worker thread and sends each refresh to the UI thread with
                // Dispatcher.Invoke, because grid items may only be touched by the thread that
                // owns them. It checks _isRefreshingItem once a second, so it stops within about a
                // second after the flag is cleared.
                var task = Task.Factory.StartNew(() =>
                {
                    try
                    {
                        while (_isRefreshingItem)
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                try
                                {
                                    // Refresh re-reads every bound item and picks up the state
                                    // written by the worker threads; errors are swallowed so that
                                    // one failed refresh does not end the loop.
                                    dg_EditUpload.Items.Refresh();
                                }
                                catch
                                {
                                }
                            }));
                            Thread.Sleep(1000);
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Clearing the flag here lets a later ItemsRefresh call start a new loop,
                        // however this one ended.
                        _isRefreshingItem = false;
                    }
                });
            }
            catch
            {
                // Reached only if starting the task throws; clearing the flag lets a later call
                // try again.
                _isRefreshingItem = false;
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Update_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button is disabled before anything else, and DoEvents then lets the disabled
                // state render before the lookup and the state change below.
                var btn = sender as Button;
                btn.IsEnabled = false;
                //处理界面待刷新事件
                CommonUtils.DoEvents();

                // The button sits inside a row template, so the row, and through its DataContext
                // the record, is found by walking up the visual tree; a button outside any
                // DataGridRow does nothing more.
                var drow = CommonUtils.FindVisualParent<DataGridRow>(btn);
                if (drow != null)
                {
                    var item = drow.DataContext as FilesOfflineChangedModel;
                    // A row that is already Waiting or Syncing is ignored, so one record never has
                    // two transfers running. Status and time are set before SyncUpdate is called,
                    // because SyncUpdate returns here at its first await while the download goes
                    // on in the background.
                    if (item != null && (int)SyncEnum.Waiting != item.SyncTag && (int)SyncEnum.Syncing != item.SyncTag)
                    {
                        item.SyncTag = (int)SyncEnum.Waiting;
                        item.SyncMsg = LocalSetting.GetLanguageResources("Offline_Sync_Waiting");
                        item.SyncTime = CommonUtils.GetNowString("yyyy-MM-dd HH:mm:ss");
                        //开始同步
                        SyncUpdate(item);
                        // Redraws the grid so the Waiting message and the new time show at once.
                        dg_EditUpload.Items.Refresh();
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        
        /// <summary>
        /// 同步
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Upload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Disabled first, as in the update handler, so a fast second click cannot pass the
                // state check below before the row is marked Waiting.
                var btn = sender as Button;
                btn.IsEnabled = false;
                //处理界面待刷新事件
                CommonUtils.DoEvents();

                var drow = CommonUtils.FindVisualParent<DataGridRow>(btn);
                if (drow != null)
                {
                    var item = drow.DataContext as FilesOfflineChangedModel;
                    // Same guard as the update handler: only rows that are neither Waiting nor
                    // Syncing are started, and the Waiting state is set before SyncUpload moves
                    // the work to a worker thread.
                    if (item != null && (int)SyncEnum.Waiting != item.SyncTag && (int)SyncEnum.Syncing != item.SyncTag)
                    {
                        item.SyncTag = (int)SyncEnum.Waiting;
                        item.SyncMsg = LocalSetting.GetLanguageResources("Offline_Sync_Waiting");
                        item.SyncTime = CommonUtils.GetNowString("yyyy-MM-dd HH:mm:ss");
                        //开始同步
                        SyncUpload(item);
                        // SyncUpload returns at its first await, so this refresh shows the Waiting
                        // state while the upload is still running.
                        dg_EditUpload.Items.Refresh();
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 保存文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Confirm_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var btn = sender as Button;
                btn.IsEnabled = false;
                //处理界面待刷新事件
                CommonUtils.DoEvents();

                var drow = CommonUtils.FindVisualParent<DataGridRow>(btn);
                if (drow != null)
                {
                    // Acts only when the row's DataContext is a CacheFileInfoModel in the Failed
                    // save state; for any other type or state the handler only disables the
                    // button.
                    var model = drow.DataContext as CacheFileInfoModel;
                    if (model != null && (int)SaveEnum.Failed == model.SaveTag)
                    {
                        //保存状态设置为保存中
                        model.SaveTag = (int)SaveEnum.Waiting;
                        // The save state goes to Waiting before EditSaving receives the full path
                        // built from Downloaded_Path and FileName, and the row's delete selection
                        // is cleared afterwards.
                        model.EditSaving(Path.Combine(model.Downloaded_Path, model.FileName));
                        model.DeleteSelection = false;
                        dg_EditUpload.Items.Refresh();
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 取消文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_CancelRe_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var btn = sender as Button;
                btn.IsEnabled = false;
                //处理界面待刷新事件
                CommonUtils.DoEvents();

                var drow = CommonUtils.FindVisualParent<DataGridRow>(btn);
                if (drow != null)
                {
                    var model = drow.DataContext as CacheFileInfoModel;
                    // Only a row in the Failed save state can be cancelled; it moves to Cancelled
                    // and its delete selection is cleared, with no file work.
                    if (model != null && (int)SaveEnum.Failed == model.SaveTag)
                    {
                        //保存状态设置为已取消
                        model.SaveTag = (int)SaveEnum.Cancelled;
                        model.DeleteSelection = false;
                        dg_EditUpload.Items.Refresh();
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 保存全部
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_SaveAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button is disabled for the duration and turned on again in finally, so it
                // comes back even if the refresh throws.
                btn_SaveAll.IsEnabled = false;
                //处理界面待刷新事件
                CommonUtils.DoEvents();

                dg_EditUpload.Items.Refresh();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                btn_SaveAll.IsEnabled = true;
            }
        }

        /// <summary>
        /// 全部取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_CancelAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Disabled while the grid redraws and turned on again in finally, whether or not
                // the refresh succeeds.
                btn_CancelAll.IsEnabled = false;
                //处理界面待刷新事件
                CommonUtils.DoEvents();

                dg_EditUpload.Items.Refresh();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                btn_CancelAll.IsEnabled = true;
            }
        }

        /// <summary>
        /// 获取本地文件全路径
        /// </summary>
        /// <param name="local_path_name"></param>
        /// <param name="local_name"></param>
        /// <returns></returns>
        private string GetLocalFullPath(string local_path_name, string local_name)
        {
            try
            {
                // Offline copies sit under OfflinePath in a folder named after the offline user
                // key, and each segment of local_path_name becomes one nested folder. For example,
                // "/a/b/" with "x.txt" splits into ["a","b"] once the empty pieces are dropped,
                // which gives OfflinePath\<user>\a\b\x.txt; an empty path or "/" puts the file
                // directly in the user folder.
                string trueLocalFileDir = Path.Combine(LocalSetting.OfflinePath, LocalSetting.OfflineKeyUser.ToString());
                string trueLocalFilePath;
                if (string.IsNullOrEmpty(local_path_name) || "/" == local_path_name)
                {
                    trueLocalFilePath = Path.Combine(trueLocalFileDir, local_name);
                }
                else
                {
                    var tmpLocalFileDir = trueLocalFileDir;
                    var pathNums = local_path_name.Split(new char[] { '/' }).Where(x => !string.IsNullOrEmpty(x)).ToList();
                    if (pathNums != null && pathNums.Count > 0)
                    {
                        foreach (var pathItem in pathNums)
                        {
                            tmpLocalFileDir = Path.Combine(tmpLocalFileDir, pathItem);
                        }
                    }
                    // An empty local_name leaves the folder path as it is, because Path.Combine
                    // ignores an empty second argument; SyncUpdate relies on this to get the
                    // download folder.
                    trueLocalFilePath = Path.Combine(tmpLocalFileDir, local_name);
                }
                return trueLocalFilePath;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            // Reached only after an exception has been logged; an empty path is reported as
            // missing by File.Exists.
            return "";
        }

        /// <summary>
        /// 执行上传
        /// </summary>
        /// <returns></returns>
        public async void SyncUpload(FilesOfflineChangedModel filesOfflineChanged)
        {
            try
            {
                await Task.Factory.StartNew(() =>
                {
                    // Each run gets its own temporary folder,
                    // LocalFileCache\LocalFileUploadCacheDir\<scope>\<object_num>_<ticks>. The
                    // copy is named object_num plus the extension of the local file: object_num
                    // "A1" with local_name "report.docx" gives A1.docx.
                    string tmpUploadDir = Path.Combine(Path.Combine(LocalSetting.LocalFileCache, LocalSetting.LocalFileUploadCacheDir, filesOfflineChanged.scope), filesOfflineChanged.object_num + "_" + DateTime.Now.Ticks);
                    string name_extension = Path.GetExtension(filesOfflineChanged.local_name);
                    string tmpUploadFileName = Path.Combine(tmpUploadDir, filesOfflineChanged.object_num + name_extension);
                    //创建目录
                    CommonUtils.CreateDirectory(tmpUploadDir);
                    try
                    {
                        //本地全路径
                        string localFileFullPath = GetLocalFullPath(filesOfflineChanged.local_path_name, filesOfflineChanged.local_name);
                        if (!File.Exists(localFileFullPath))
                        {
                            //本地不存在
                            filesOfflineChanged.SyncMsg = LocalSetting.GetLanguageResources("Offline_LocalNotExisted");
                            filesOfflineChanged.SyncTag = (int)SyncEnum.Failed;
                            return;
                        }

                        //服务端文件属性
                        string resGetAttribute = GetFileAttribute(filesOfflineChanged, new string[0], "", "");
                        if ("true" != resGetAttribute)
                        {
                            if ("false" == resGetAttribute)
                            {
                                resGetAttribute = LocalSetting.GetLanguageResources("Msg_Error");
                            }
                            filesOfflineChanged.SyncMsg = resGetAttribute;
                            filesOfflineChanged.SyncTag = (int)SyncEnum.Failed;
                            return;
                        }

                        // The null-conditional access would make this comparison false without an
                        // attribute, but GetFileAttribute returns "true" only after storing a
                        // non-null one.
                        if ((int)WebAPIHelper.FileDeleteStatusEnum.Deleted == filesOfflineChanged.FileAttributeServer?.delete_flag)
                        {
                            filesOfflineChanged.SyncMsg = LocalSetting.GetLanguageResources("Offline_ServerDeleted");
                            filesOfflineChanged.SyncTag = (int)SyncEnum.Failed;
                            return;
                        }
                        // When the server's updated_date differs from the update_time recorded for
                        // this copy, the user is asked whether to upload anyway. Declining sets
                        // SyncTag to 1 and leaves SyncMsg as it was.
                        if (filesOfflineChanged.FileAttributeServer.updated_date != filesOfflineChanged.update_time)
                        {
                            //服务器已修改
                            if (!QuestUpload(LocalSetting.GetLanguageResources("Offline_ChangedToUploadTip")))
                            {
                                filesOfflineChanged.SyncTag = 1;
                                return;
                            }
                        }

                        //文件拷贝至上传目录
                        if (CommonUtils.CopyFile(localFileFullPath, tmpUploadFileName, true))
                        {
                            //开始上传
                            filesOfflineChanged.SyncMsg = LocalSetting.GetLanguageResources("Offline_Uploading");
                            // Reached only when CopyFile succeeded; the upload reads the copy in
                            // the temporary folder, not the offline file. When the copy fails,
                            // nothing below runs and the row keeps the Waiting state set by the
                            // click handler.
                            filesOfflineChanged.SyncTag = (int)SyncEnum.Syncing;
                            bool isUplod = true;
                            // Only files in the common scope are locked on the server before
                            // upload; a failed lock ends the run before anything is sent, so that
                            // path needs no unlock.
                            if (FileScopeEnum.common.ToString().Equals(filesOfflineChanged.scope))
                            {
                                //加锁
                                resGetAttribute = FileLock("lock", filesOfflineChanged);
                                if (!"true".Equals(resGetAttribute))
                                {
                                    if ("false" == resGetAttribute)
                                    {
                                        resGetAttribute = LocalSetting.GetLanguageResources("Msg_Error");
                                    }
                                    filesOfflineChanged.SyncMsg = resGetAttribute;
                                    filesOfflineChanged.SyncTag = (int)SyncEnum.Failed;
                                    return;
                                }
                            }

                            if (isUplod)
                            {
                                // Any result other than "true" is shown as the row's message.
                                resGetAttribute = UploadVersion(tmpUploadFileName, filesOfflineChanged);
                                if (!"true".Equals(resGetAttribute))
                                {
                                    filesOfflineChanged.SyncMsg = resGetAttribute;
                                    filesOfflineChanged.SyncTag = (int)SyncEnum.Failed;
                                }
                                else
                                {
                                    //上传成功
                                    string name = Path.GetFileName(filesOfflineChanged.FileAttributeServer.full_path);
                                    // The locked attribute is saved because the lookup below
                                    // overwrites FileAttributeServer, and sets it to null on
                                    // failure, while FileLock reads the name and path from
                                    // FileAttributeServer.
                                    var lockedAttribute = filesOfflineChanged.FileAttributeServer;
                                    //根据object_num重写获取文件属性
                                    resGetAttribute = GetFileAttribute(filesOfflineChanged, filesOfflineChanged.FileAttributeServer.path_num, filesOfflineChanged.FileAttributeServer.path_name, name, "");
                                    // The second lookup goes by the path and name taken from the
                                    // locked attribute and passes an empty version, which is not
                                    // "-1", so the request's version is set to an empty string. On
                                    // failure the saved attribute is put back just long enough to
                                    // unlock, then cleared.
                                    if ("true" != resGetAttribute)
                                    {
                                        if (FileScopeEnum.common.ToString().Equals(filesOfflineChanged.scope))
                                        {
                                            //解锁
                                            filesOfflineChanged.FileAttributeServer = lockedAttribute;
                                            FileLock("unlock", filesOfflineChanged);
                                            filesOfflineChanged.FileAttributeServer = null;
                                        }
                                        if ("false" == resGetAttribute)
                                        {
                                            resGetAttribute = LocalSetting.GetLanguageResources("Msg_Error");
                                        }
                                        filesOfflineChanged.SyncMsg = resGetAttribute;
                                        filesOfflineChanged.SyncTag = (int)SyncEnum.Failed;
                                        return;
                                    }

                                    // path_num comes back as an array and is stored joined with
                                    // commas, so ["12","34"] becomes "12,34". Both update_time and
                                    // local_update_time take the server's new updated_date, so the
                                    // comparison above matches on the next upload and no
                                    // confirmation is asked.
                                    filesOfflineChanged.path_num = string.Join(",", filesOfflineChanged.FileAttributeServer.path_num);
                                    filesOfflineChanged.path_name = filesOfflineChanged.FileAttributeServer.path_name;
                                    filesOfflineChanged.local_update_time = filesOfflineChanged.FileAttributeServer.updated_date;
                                    filesOfflineChanged.update_time = filesOfflineChanged.FileAttributeServer.updated_date;
                                    filesOfflineChanged.size = (long)filesOfflineChanged.FileAttributeServer.size;
                                    filesOfflineChanged.access = filesOfflineChanged.FileAttributeServer.access.ToString() ?? "";
                                    filesOfflineChanged.name = name;
                                    // Resetting change_status to None and saving the record clears
                                    // the pending change in SQLite; the row stays in the grid,
                                    // showing Synced.
                                    filesOfflineChanged.change_status = ((int)OfflineChangeStatusEnum.None).ToString();

                                    SQLiteUtil.UpdateTbOfflineFile(filesOfflineChanged);

                                    filesOfflineChanged.SyncMsg = LocalSetting.GetLanguageResources("Offline_Uploaded");
                                    filesOfflineChanged.SyncTag = (int)SyncEnum.Synced;
                                }

                                // Runs after both a failed and a successful upload; after success
                                // FileAttributeServer holds the re-read attribute, otherwise the
                                // one used for locking.
                                if (FileScopeEnum.common.ToString().Equals(filesOfflineChanged.scope))
                                {
                                    //解锁
                                    FileLock("unlock", filesOfflineChanged);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are only logged; SyncTag and SyncMsg keep whatever the last
                        // completed step set.
                        LogUtil.Error(ex);
                    }
                    finally
                    {
                        //清理临时文件
                        CommonUtils.DeleteDirectory(tmpUploadDir, true);
                    }
                });
            }
            catch (Exception ex)
            {
                // The worker catches its own exceptions, so this catch covers starting or awaiting
                // the task; as an async void method it passes nothing back to its caller.
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 获取服务端文件属性
        /// </summary>
        /// <param name="selectItem"></param>
        /// <param name="pathNum"></param>
        /// <param name="pathName"></param>
        /// <param name="objectName"></param>
        /// <returns>true或错误信息</returns>
        private string GetFileAttribute(FilesOfflineChangedModel filesOfflineChanged, string[] pathNum, string pathName, string objectName, string version = "-1")
        {
            try
            {
                // Shared files are looked up in the home target with operation_origin "share";
                // every other scope is used as the target directly, with an empty origin.
                FileInfoRequestModel fileInfoRequest = new FileInfoRequestModel
                {
                    target = FileScopeEnum.share.ToString() == filesOfflineChanged.scope ? FileScopeEnum.home.ToString() : filesOfflineChanged.scope,
                    path_num = pathNum,
                    path_name = pathName,
                    object_num = filesOfflineChanged.object_num,
                    object_name = objectName,
                    operation_origin = FileScopeEnum.share.ToString() == (filesOfflineChanged.scope) ? filesOfflineChanged.scope : ""
                };
                //如果不是当前版本
                if (!"-1".Equals(version))
                {
                    // Only a version other than "-1" is sent, so the default leaves the request's
                    // version unset.
                    fileInfoRequest.version = version;
                }
                //获取服务端文件信息(不做缓存处理)
                var fileInfoResult = APIFunc.GetFileInfo(fileInfoRequest, true);
                // A success with an attribute stores the attribute and returns "true", and a
                // refused request clears FileAttributeServer and returns the server's message. A
                // null result, or a success without an attribute, falls through to the network
                // check.
                if (fileInfoResult != null)
                {
                    if (fileInfoResult.access_status.success)
                    {
                        if (fileInfoResult.file_attribute != null)
                        {
                            filesOfflineChanged.FileAttributeServer = fileInfoResult.file_attribute;
                            return "true";
                        }
                    }
                    else
                    {
                        filesOfflineChanged.FileAttributeServer = null;
                        return fileInfoResult.access_status.message;
                    }
                }
                // With no network the caller gets a readable message; this return does not touch
                // FileAttributeServer, which keeps any earlier value.
                if (!CommonUtils.IsNetworkConnected())
                {
                    return LocalSetting.GetLanguageResources("Msg_NetworkUnConnected");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            // Every other case, exceptions included, clears FileAttributeServer and returns
            // "false", which the caller replaces with a generic error.
            filesOfflineChanged.FileAttributeServer = null;
            return "false";
        }

        /// <summary>
        /// 询问上传
        /// </summary>
        /// <param name="msg">确认窗口提示语</param>
        /// <returns></returns>
        private bool QuestUpload(string msg)
        {
            // The dialog is a WPF window, so it has to be created on the UI thread;
            // Dispatcher.Invoke runs it there and blocks the calling worker thread until the user
            // answers.
            bool dialogResult = false;
            try
            {
                this.Dispatcher.Invoke(new Func<bool>(() =>
                {
                    try
                    {
                        var win = new MessageBoxCustomWin(this, msg, "", MessageBoxButtonEnum.None, LocalSetting.GetLanguageResources("Btn_Msg_Yes"), LocalSetting.GetLanguageResources("Btn_Msg_No"));
                        // ShowDialog returns a nullable bool; a null result makes the cast throw,
                        // which is logged and leaves the answer false, so anything but an explicit
                        // true counts as no.
                        dialogResult = (bool)win.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Error(ex);
                    }
                    return dialogResult;
                }));
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            // The lambda captures dialogResult and sets it on the UI thread, so it holds the
            // answer once Invoke has returned.
            return dialogResult;
        }

        /// <summary>
        /// 文件加锁/解锁
        /// </summary>
        /// <param name="operationType">加锁lock    解锁unlock</param>
        /// <param name="filesOfflineChanged"></param>
        /// <returns></returns>
        private string FileLock(string operationType, FilesOfflineChangedModel filesOfflineChanged)
        {
            // The name, path_num and path_name come from FileAttributeServer, so the caller must
            // have stored a server attribute; with none, the property access throws, the exception
            // is logged and the method returns "false".
            try
            {
                //文件操作加锁/解锁
                var fileLockResult = APIFunc.FileLock(new FileLockParameters()
                {
                    target = filesOfflineChanged.scope,
                    object_num = filesOfflineChanged.object_num,
                    object_name = Path.GetFileName(filesOfflineChanged.FileAttributeServer.full_path),
                    path_num = filesOfflineChanged.FileAttributeServer.path_num,
                    path_name = filesOfflineChanged.FileAttributeServer.path_name,
                    operation_type = operationType
                }, filesOfflineChanged.scope);
                //成功处理
                if (fileLockResult != null && fileLockResult.access_status != null)
                {
                    // A response with an access status gives "true" or the server's message; a
                    // missing response or status leads to the network check and, with a network
                    // present, to "false".
                    if (fileLockResult.access_status.success)
                    {
                        return "true";
                    }
                    else
                    {
                        return fileLockResult.access_status.message;
                    }
                }
                else
                {
                    if (!CommonUtils.IsNetworkConnected())
                    {
                        return LocalSetting.GetLanguageResources("Msg_NetworkUnConnected");
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return "false";
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="uploadFilePathName"></param>
        /// <param name="filesOfflineChanged"></param>
        /// <returns></returns>
        private string UploadVersion(string uploadFilePathName, FilesOfflineChangedModel filesOfflineChanged)
        {
            // Starts as "false" so that any path that never sets a result reaches the fallback
            // text in finally.
            string result_json = "false";
            try
            {
                // The length of the temporary copy at this moment is sent as the size parameter.
                var fi = new FileInfo(uploadFilePathName);
                //传输文件
                var versionParameters = new VersionParameters
                {
                    target = filesOfflineChanged.scope,
                    object_num = filesOfflineChanged.object_num,
                    object_name = Path.GetFileName(filesOfflineChanged.FileAttributeServer.full_path),
                    path_num = filesOfflineChanged.FileAttributeServer.path_num,
                    path_name = filesOfflineChanged.FileAttributeServer.path_name,
                    size = fi.Length,
                    version = ""
                };

                //拼接param
                string param = "";
                // Each public instance property of the parameters object becomes one query pair:
                // its value is serialized to JSON, URL-encoded and joined with "&". An object_name
                // of a b.txt becomes a quoted JSON string and encodes to %22a+b.txt%22; the
                // Replace below makes it %22a%20b.txt%22, and a literal plus is already %2B, so
                // only plus signs that stand for spaces change.
                foreach (var p in versionParameters.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    string value = JsonUtil.Object2JsonString(p.GetValue(versionParameters, null)) ?? "";
                    param += (param == "" ? "" : "&") + p.Name + "=" + System.Web.HttpUtility.UrlEncode(value);
                }
                param = param.Replace("+", "%20");

                // BaseUrl is a format string whose placeholder receives the version endpoint and
                // the query.
                string _url_gettoken = string.Format(LocalSetting.BaseUrl, "version?" + param);

                //定义正文
                string TextContent = "";
                // FileShare.ReadWrite lets the file open even if another handle already has it
                // open for writing.
                using (FileStream fs = new FileStream(uploadFilePathName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    var request_gettoken = (HttpWebRequest)HttpWebRequest.Create(_url_gettoken);
                    request_gettoken.Proxy = APIFunc.GetProxy();
                    // The whole request may take up to two hours (7,200,000 ms), and each write to
                    // the request stream up to five minutes (300,000 ms).
                    request_gettoken.Timeout = 7200000;
                    request_gettoken.Method = "PUT";
                    request_gettoken.ProtocolVersion = HttpVersion.Version11;
                    // The boundary is taken from Environment.TickCount, while the body itself is
                    // the raw file bytes. ContentLength is the file length and write buffering is
                    // off, so bytes go to the network as they are written instead of being held in
                    // memory first.
                    request_gettoken.ContentType = "multipart/form-data; boundary=" + Environment.TickCount;
                    request_gettoken.ContentLength = fs.Length;
                    request_gettoken.AllowWriteStreamBuffering = false;
                    request_gettoken.AllowAutoRedirect = true;
                    request_gettoken.UserAgent = "Mozilla/5.0 (compatible; MSIE 10.0; Windows NT 6.2; WOW64; Trident/6.0)";
                    request_gettoken.Accept = "text/html, application/xhtml+xml, */*";
                    using (var stream = request_gettoken.GetRequestStream())
                    {
                        stream.WriteTimeout = 300000;
                        // Sends the file in chunks of 51,200 bytes, flushing after each.
                        // totalReadLength counts the bytes sent, and setting fs.Position to it
                        // keeps the read position at the end of the last chunk.
                        int UploadBufferSize = 50 * 1024;
                        var bufferFile = new byte[UploadBufferSize];
                        int Completelength = 0;
                        long totalReadLength = 0;
                        while ((Completelength = fs.Read(bufferFile, 0, UploadBufferSize)) > 0)
                        {
                            stream.Write(bufferFile, 0, Completelength);
                            totalReadLength += Completelength;
                            fs.Position = totalReadLength;
                            stream.Flush();
                        }
                    }

                    string responseText = "";
                    HttpWebResponse response;
                    try
                    {
                        // Error status codes arrive as a WebException. A timeout returns its
                        // message directly; otherwise the error response's body is read the same
                        // way as a normal one.
                        response = (HttpWebResponse)request_gettoken.GetResponse();
                    }
                    catch (WebException ex)
                    {
                        if (ex.Status == WebExceptionStatus.Timeout)
                        {
                            result_json = ex.Message;
                            return result_json;
                        }
                        response = (HttpWebResponse)ex.Response;
                    }
                    // ex.Response is null for failures that produce no response, such as a refused
                    // connection; then nothing is parsed and the result stays "false".
                    if (response != null)
                    {
                        using (var stream1 = response.GetResponseStream())
                        {
                            if (stream1 != null)
                            {
                                using (var sr = new StreamReader(stream1))
                                {
                                    responseText = sr.ReadToEnd();
                                }
                            }
                        }
                        // The response is closed as soon as its body is read, before the body is
                        // parsed.
                        response.Close();

                        if (!string.IsNullOrEmpty(responseText))
                        {
                            // The outcome is read from the JSON body alone; a body that does not
                            // parse or has no status code leaves the result "false".
                            var jsonResults = (JsonResultStatus)JsonUtil.Json2Object(responseText, typeof(JsonResultStatus));
                            if (jsonResults != null && jsonResults.result != null)
                            {
                                if (jsonResults.result.access_status.code != null)
                                {
                                    // Success is judged by the JSON status code matching the
                                    // numeric value of ResultCodeEnum.success, not by the
                                    // HTTP status.
                                    if ("" + (int)WebAPIHelper.ResultCodeEnum.success == jsonResults.result.access_status.code.ToString())
                                    {
                                        result_json = "true";
                                        return result_json;
                                    }
                                    else
                                    {
                                        result_json = jsonResults.result.access_status.message;
                                        return result_json;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                // The value of an early return is fixed before finally runs, so the fallback text
                // below changes only the result of the last line, which is reached after an
                // exception or an unusable response.
                try
                {
                    //返回结果
                    if (string.IsNullOrEmpty(result_json) || "false" == result_json)
                    {
                        if (!CommonUtils.IsNetworkConnected())
                        {
                            result_json = LocalSetting.GetLanguageResources("Msg_NetworkUnConnected");
                        }
                        else
                        {
                            result_json = LocalSetting.GetLanguageResources("Offline_Upload_Failed");
                        }
                    }

                    //清空上传临时目录
                    var fi = new FileInfo(uploadFilePathName);
                    // Deletes the whole folder that holds the upload file, which is the temporary
                    // folder SyncUpload created.
                    CommonUtils.DeleteDirectory(fi.Directory.FullName, true);
                }
                catch { }
            }
            return result_json;
        }

        /// <summary>
        /// 执行下载
        /// </summary>
        /// <returns></returns>
        public async void SyncUpdate(FilesOfflineChangedModel filesOfflineChanged)
        {
            // The request names the one file by object_num, with empty path parts; as in
            // GetFileAttribute, shared files are fetched through the home target with
            // operation_origin "share".
            try
            {
                //原始文件Get参数
                FilesGetRequestModel filesGetRequest = new FilesGetRequestModel
                {
                    target = FileScopeEnum.share.ToString() == filesOfflineChanged.scope ? FileScopeEnum.home.ToString() : filesOfflineChanged.scope,
                    path_num = new string[0],
                    path_name = "",
                    file_list = new List<FileListGet>
                    {
                        new FileListGet
                        {
                            object_num = filesOfflineChanged.object_num,
                            object_name = filesOfflineChanged.name,
                            type = filesOfflineChanged.type,
                            size = filesOfflineChanged.size,
                            from_user_num = filesOfflineChanged.from_user_num
                        }
                    }
                };
                if (FileScopeEnum.share.ToString() == filesOfflineChanged.scope)
                {
                    filesGetRequest.operation_origin = FileScopeEnum.share.ToString();
                }

                // The download writes local_name into the folder of the offline copy, which
                // GetLocalFullPath returns when given an empty name, so the existing offline file
                // is the destination; TotalBytes is the recorded server size.
                var downloadItem = new DownloadItemModel
                {
                    FilesGetRequest = filesGetRequest,
                    OfflineFileInfo = filesOfflineChanged,
                    ObjectNum = filesOfflineChanged.object_num,
                    Version = ((int)CacheFileVersionEnum.current).ToString(),
                    DownloadType = (int)DownloadTypeEnum.Offline,
                    FileDownloadPath = GetLocalFullPath(filesOfflineChanged.local_path_name, ""),
                    FileName = filesOfflineChanged.local_name,
                    FileName_Show = filesOfflineChanged.local_name,
                    Extension = filesOfflineChanged.extension,
                    TotalBytes = filesOfflineChanged.size,
                    PictureThumbnail = filesOfflineChanged.picture_thumbnail,
                    IsDownloading = false,
                    DownloadTag = DownloadEnum.Waiting,
                    IsWriting = false,
                };
                // OfflineFileInfo is the same object as filesOfflineChanged, so this also clears
                // the record's name; the request built above still holds the earlier name string.
                downloadItem.OfflineFileInfo.name = "";

                // The whole download runs on a worker thread; this method returns to the click
                // handler at this await.
                await Task.Factory.StartNew(() =>
                {
                    downloadItem.IsDownloading = true;
                    downloadItem.DownloadTag = DownloadEnum.Downloading;
                    filesOfflineChanged.SyncMsg = LocalSetting.GetLanguageResources("Offline_Updating");
                    filesOfflineChanged.SyncTag = (int)SyncEnum.Syncing;
                    downloadItem.StartDownload();

                    // The result is read from DownloadTag once StartDownload returns: Downloaded
                    // means success, and anything else fails the row with DownloadMsg, or with a
                    // generic error when that message is empty.
                    if (downloadItem.DownloadTag == DownloadEnum.Downloaded)
                    {
                        filesOfflineChanged.SyncMsg = LocalSetting.GetLanguageResources("Offline_Updated");
                        filesOfflineChanged.SyncTag = (int)SyncEnum.Synced;
                    }
                    else
                    {
                        filesOfflineChanged.SyncMsg = string.IsNullOrEmpty(downloadItem.DownloadMsg) ? LocalSetting.GetLanguageResources("Msg_Error") : downloadItem.DownloadMsg;
                        filesOfflineChanged.SyncTag = (int)SyncEnum.Failed;
                    }
                });
            }
            catch (Exception ex)
            {
                // Catches exceptions from building the request or from the awaited task; none
                // reach the caller of this async void method.
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 窗体关闭中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // While any row is still Waiting or Syncing, a message is shown and the close is
                // cancelled, because worker threads still write to those rows and SyncUpload's
                // confirmation dialog uses this window as its owner.
                if (_syncItemList.Where(x => (int)SyncEnum.Waiting == x.SyncTag || (int)SyncEnum.Syncing == x.SyncTag).Count() > 0)
                {
                    string msg = LocalSetting.GetLanguageResources("Offline_CancelSyncMsg");
                    LocalSetting.MessageBoxCustomShow(this, msg, "", MessageBoxButtonEnum.OK, "", "");
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 窗口关闭操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // Clearing the flag ends any ItemsRefresh loop at its next check, within about a
                // second.
                _isRefreshingItem = false;
            }
            catch { }
        }

        #region 消息条函数
        /// <summary>
        /// 消息条显示信息
        /// </summary>
        /// <param name="message">消息内容</param>
        /// <param name="isErrorMsg">是否错误信息</param>
        /// <param name="showTime">显示时间（毫秒）</param>
        public async void ToastMessageShow(string message, bool isErrorMsg, int showTime = 3000)
        {
            try
            {
                // The bar is hidden while its colour, icon and text change, then shown again.
                bd_Message.Visibility = Visibility.Hidden;
                if (isErrorMsg)
                {
                    img_Alert.Visibility = Visibility.Visible;
                    img_Checked.Visibility = Visibility.Collapsed;
                    bd_Message.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("Red")));
                }
                else
                {
                    img_Alert.Visibility = Visibility.Collapsed;
                    img_Checked.Visibility = Visibility.Visible;
                    bd_Message.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("Green")));
                }
                // Each call stamps the bar's Tag with the current tick count, and after the delay
                // it hides the bar only if the Tag still holds its own stamp. With a 3000 ms
                // message at t=0 and another at t=1000 ms, the first call finds the second stamp
                // at t=3000 and leaves the bar up, and the second call hides it at t=4000.
                string tagShow = DateTime.Now.Ticks.ToString();
                bd_Message.Tag = tagShow;
                txb_Message.Text = message;
                bd_Message.Visibility = Visibility.Visible;
                await System.Threading.Tasks.Task.Delay(showTime);
                if (bd_Message.Tag.ToString() == tagShow)
                {
                    bd_Message.Visibility = Visibility.Collapsed;
                    txb_Message.Text = "";
                }
            }
            catch
            {
                // Any failure hides the bar rather than leaving an old message on screen.
                bd_Message.Visibility = Visibility.Collapsed;
            }
        }
        #endregion

        /// <summary>
        /// Adds per-row sync state to the offline file record. SyncTag, SyncTime and SyncMsg raise
        /// PropertyChanged when set, so bound cells can update; FileAttributeServer raises nothing
        /// and only carries the server attribute between GetFileAttribute, FileLock and
        /// UploadVersion.
        /// </summary>
        public class FilesOfflineChangedModel : OfflineFileInfoModel
        {
            /// <summary>
            /// Holds SyncEnum values as ints; the loader and the declined-upload path also store
            /// the literals 0 and 1.
            /// </summary>
            private int _syncTag;
            private string _syncTime;
            private string _syncMsg = "";

            /// <summary>
            /// 同步状态标识
            /// </summary>
            public int SyncTag
            {
                set
                {
                    this._syncTag = value;
                    // The notification is raised on whichever thread sets the value, which for the
                    // sync methods is a worker thread.
                    this.RaisePropertyChanged("SyncTag");
                }
                get { return this._syncTag; }
            }
            /// <summary>
            /// 同步时间
            /// </summary>
            public string SyncTime
            {
                set
                {
                    this._syncTime = value;
                    this.RaisePropertyChanged("SyncTime");
                }
                get
                {
                    // A null time is replaced by an empty string on first read, so bindings never
                    // receive null.
                    return this._syncTime ?? (this._syncTime = "");
                }
            }
            /// <summary>
            /// 同步信息
            /// </summary>
            public string SyncMsg
            {
                set
                {
                    this._syncMsg = value;
                    this.RaisePropertyChanged("SyncMsg");
                }
                get
                {
                    return _syncMsg;
                }
            }
            /// <summary>
            /// 服务端文件属性
            /// </summary>
            public FileAttribute FileAttributeServer { get; set; }
        }
    }
}
