/*
 * Holds the client's process-wide state as static members, along with the helpers that act on it:
 * configuration values, folder paths, the main window reference, dictionaries of cached,
 * downloading and uploading files, and two queues that background loops work through. Opening a
 * file goes through OpenFile, which refreshes the item's details from the server and reuses a
 * cached local copy when its recorded update time and size still match. Otherwise OpenFile falls
 * through to DownloadCacheFile, which fetches, registers and opens a new copy. Queued downloads
 * enter DownloadOrderedDict through DownloadFile, and DownloadSequence drains it one item at a
 * time, parking on AutoResetEventDownload and spinning while IsWaitingDownload is set; uploads
 * follow the same pattern in UploadSequence. Worker-thread code reaches the window through
 * MainWind.Dispatcher.Invoke, and the upgrade path logs, launches an updater or installer, then
 * shuts the application down.
 */
using Newtonsoft.Json.Linq;
using TordaZa.Model;
using TordaZa.Model.Common;
using TordaZa.Model.Parameters;
using TordaZa.Model.WebResult;
using TordaZa.Utils;
using TordaZa.Utils.SQLite;
using TordaZa.View;
using TordaZa.View.Login;
using TordaZa.View.WinView;
using TordaZa.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace TordaZa
{
    /// <summary>
    /// Every member is static, so one copy of this state is shared by all windows and worker
    /// threads in the process. The dictionaries are plain Dictionary objects, and in the shown code
    /// only DownloadOrderedDict is accessed under a lock.
    /// </summary>
    public class LocalSetting
    {
        #region 常量定义
        public static int AppBinary { get; set; } = 64;
        public static string AppVersion { get; set; } = "1.1.2";
        public static string UrlExtension { get; set; } = "fileportal";
        /// <summary>
        /// A format string whose {0} receives an endpoint name through string.Format, as WriteLog
        /// and AppUpdate do with "upgrade-info".
        /// </summary>
        public static string BaseUrl { get; set; } = "https://prod-api.fileportal.example/api/v1/{0}";
        public static string WebApiKey { get; set; } = "YOUR_WEBAPI_KEY";
        public static string Domain { get; set; } = "";

        /// <summary>
        /// Rebuilt on each read, so it follows later assignments to Domain, such as the one
        /// AppUpdate makes from the stored user row. Domain and UrlExtension become the leading
        /// host labels after the https scheme.
        /// </summary>
        public static string DomainUrl
        {
            get { return "https://" + Domain + "." + UrlExtension + ".example"; }
        }
        /// <summary>
        /// Like Domain, UserId is filled in AppUpdate from the first row of the local user table
        /// and then passed to the upgrade log and to the updater's arguments.
        /// </summary>
        public static string UserId { get; set; } = "";

        /// <summary>
        /// The main window used by the UI helpers below. It starts null, and the helpers that test
        /// it skip their work until it is assigned.
        /// </summary>
        public static MainWindow MainWind { get; set; }

        /// <summary>
        /// Static initializers run in textual order, so WebApiKey and AppVersion already hold their
        /// values here. AppLanguage has no initializer and is still null at this point, so lang
        /// takes the ja value. These values are stored in the object once; assigning AppLanguage or
        /// AppVersion later does not change what CommonInfo holds.
        /// </summary>
        public static CommonParameters CommonInfo { get; set; } = new CommonParameters
        {
            webapi_key = WebApiKey,
            access_system = "pc",
            lang = string.IsNullOrEmpty(AppLanguage) ? LanguageEnum.ja.ToString() : AppLanguage,
            version = AppVersion

        };

        public static bool IsOffline { get; set; } = false;
        /// <summary>
        /// Starts as an empty model and is replaced by GetProxyInfo only when the proxy table has a
        /// row.
        /// </summary>
        public static ProxyInfoModel ProxyInfo { get; set; } = new ProxyInfoModel();
        public static string ProxyHttpUrl { get; set; } = "http://www.bing.com/";
        public static CacheFilesEditUploadView CacheFilesEditUploadView { get; set; } = new CacheFilesEditUploadView() { };
        public static string Title { get; set; } = "TordaZaExplorer";
        public static bool IsUpgradeCanceled { get; set; } = false;
        public static UpgradeControlWin UpgradeWind { get; set; }
        public static string UpgradeVersion { get; set; } = "";
        public static bool IsLogOut { get; set; } = false;
        public static bool IsShowToast { get; set; } = true;

        /// <summary>
        /// Returns Message on every read. MessageBoxShow(Exception) compares it with Exception to
        /// choose between the full exception text and only its message.
        /// </summary>
        public static LogKindEnum LogKind
        {
            get
            {
                return LogKindEnum.Message;
            }
        }
        public static bool IsShowSaveList { get; set; } = false;
        public static string AppLanguage { get; set; }
        public static string DataRootDir { get; set; } = "TordaZaExplorer";
        /// <summary>
        /// LocalPath and the folders derived from it below are computed once from DataRootDir when
        /// the type initializes; later changes to DataRootDir do not move them. With the default
        /// root, FileCache, Command, UpgradeCache and Offline all sit under the machine-wide
        /// application data folder.
        /// </summary>
        public static string LocalPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), DataRootDir);
        public static string LocalFileCache { get; set; } = Path.Combine(LocalPath, "FileCache");
        public static string CommandPath { get; set; } = Path.Combine(LocalPath, "Command");
        public static string LocalUpgradeCache { get; set; } = Path.Combine(LocalPath, "UpgradeCache");
        /// <summary>
        /// These three are bare folder names. DownloadCacheFile and DownloadFile combine them with
        /// LocalFileCache, a target and an object number to form per-object paths.
        /// </summary>
        public static string LocalFileCacheDir { get; set; } = "Cache";
        public static string LocalFileUploadCacheDir { get; set; } = "UploadCache";
        public static string DownloadTempDir { get; set; } = "DownloadTemp";
        public static string OfflinePath { get; set; } = Path.Combine(LocalPath, "Offline");
        /// <summary>
        /// Becomes a folder level in GetOfflineFullPath and the key_user of new offline records.
        /// With the default of -1, offline files land in a folder named -1 under OfflinePath.
        /// </summary>
        public static int OfflineKeyUser { get; set; } = -1;
        public static bool IsSyncOffline { get; set; } = false;
        /// <summary>
        /// The relative part contains a backslash, so the database file sits in a Database
        /// subfolder of LocalPath.
        /// </summary>
        public static string SQLitePathName { get; set; } = Path.Combine(LocalPath, @"Database\TordaZa.db3");
        public static string SQLitePassword { get { return "YOUR_SQLITE_PASSWORD"; } }
        public static string FileViewType { get; set; } = ViewTypeEnum.list.ToString();
        public static int PageNum { get; set; } = 80;
        public static LoginResultModel LoginUserInfo { get; set; }
        public static Dictionary<string, BitmapImage> FileIconBitmapImage { get; set; } = new Dictionary<string, BitmapImage>();
        /// <summary>
        /// DownloadCacheListDic and CacheFileListDic share the key form object_num|target, built in
        /// OpenFile and DownloadCacheFile. An entry in the first marks a download in flight; an
        /// entry in the second records a finished cached copy together with its file watcher.
        /// </summary>
        public static Dictionary<string, DownloadItemModel> DownloadCacheListDic { get; set; } = new Dictionary<string, DownloadItemModel>();
        public static Dictionary<string, CacheFileInfoModel> CacheFileListDic { get; set; } = new Dictionary<string, CacheFileInfoModel>();
        public static Dictionary<string, UploadItemModel> UploadCacheListDic { get; set; } = new Dictionary<string, UploadItemModel>();
        /// <summary>
        /// Maps a cached file's full path to the process DownloadCacheFile started for it; opening
        /// the same path again replaces the entry.
        /// </summary>
        public static Dictionary<string, Process> ProcessOpenFileDic { get; set; } = new Dictionary<string, Process>();
        /// <summary>
        /// Doubles as the running flag of the DownloadSequence loop. DownloadFile starts a new loop
        /// only while it is false, and the loop ends when an exception sets it back to false.
        /// </summary>
        public static bool IsBatchDownload { get; set; } = false;
        /// <summary>
        /// A public field rather than a property. While it is true, DownloadSequence spins in 200
        /// ms sleeps after each StartDownload; ClearCache and DownloadFile raise it around their
        /// changes to download state.
        /// </summary>
        public static bool IsWaitingDownload = false;
        /// <summary>
        /// Created signaled, so the first WaitOne in DownloadSequence returns at once. DownloadFile
        /// calls Set after queuing to wake a parked loop, and each wait consumes one signal.
        /// </summary>
        public static AutoResetEvent AutoResetEventDownload { get; set; } = new AutoResetEvent(true);
        /// <summary>
        /// An insertion-ordered queue of DownloadItemModel values keyed by
        /// object_num|target|version|folder. Index 0 is the next item DownloadSequence handles, and
        /// re-queuing an existing key moves it to the end.
        /// </summary>
        public static OrderedDictionary DownloadOrderedDict { get; set; } = new OrderedDictionary();

        /// <summary>
        /// Upload counterparts of the download flag, event and queue, read and written by
        /// UploadSequence in the same way.
        /// </summary>
        public static bool IsBatchUpload { get; set; } = false;
        public static bool IsWaitingUpload = false;
        public static AutoResetEvent AutoResetEventUpload { get; set; } = new AutoResetEvent(true);
        public static OrderedDictionary UploadOrderedDict { get; set; } = new OrderedDictionary();

        public static string NewFileObj { get { return "-1"; } }
        public static string RootObjectNum { get { return "0"; } }
        #endregion

     

        #region 自定义MessageBoxShow 2021-3-3

        /// <summary>
        /// 自定义MessageBox
        /// </summary>
        /// <param name="owner">父窗口</param>
        /// <param name="message">显示消息</param>
        /// <param name="title">标题</param>
        /// <param name="messageBoxButton">MessageBox按钮类型</param>
        /// <param name="yesText">YesButton文本</param>
        /// <param name="noTest">NoButton文本</param>
        /// <returns>是否选择Yes</returns>
        public static bool MessageBoxCustomShow(Window owner, string message, string title, MessageBoxButtonEnum messageBoxButton, string yesText, string noTest)
        {
            // A window closed without a result gives a null that the bool cast cannot unbox. That
            // exception is logged and false is returned, so true means only an explicit Yes.
            bool result = false;
            try
            {
                MessageBoxCustomWin win = new MessageBoxCustomWin(owner, message, title, messageBoxButton, yesText, noTest);
                // ShowDialog blocks this thread until the window closes.
                result = (bool)win.ShowDialog();

                // Once the modal window closes, the main window is activated again, whichever
                // window was passed as owner.
                if (MainWind != null) MainWind.Activate();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return result;
        }
        /// <summary>
        /// 自定义MessageBox
        /// </summary>
        /// <param name="owner">父窗口</param>
        /// <param name="message">显示消息</param>
        /// <param name="title">标题</param>
        /// <param name="messageBoxButton">MessageBox按钮类型</param>
        /// <param name="yesText">YesButton文本</param>
        /// <param name="noTest">NoButton文本</param>
        /// <returns>0:取消 1：一个按钮 2：第一个按钮 3：第二个按钮</returns>
        public static int MessageBoxCustomTypeShow(Window owner, string message, string title, MessageBoxButtonEnum messageBoxButton, string yesText, string noTest)
        {
            // Unlike MessageBoxCustomShow, the answer comes from the window's ResultType rather
            // than DialogResult, so the choices described above can be told apart. The value stays
            // 0 if constructing or showing the window throws.
            int result = 0;
            try
            {
                // The prompt also appears in the taskbar, giving it its own entry there while it
                // is open.
                MessageBoxCustomWin win = new MessageBoxCustomWin(owner, message, title, messageBoxButton, yesText, noTest)
                {
                    ShowInTaskbar = true
                };
                win.ShowDialog();
                result = win.ResultType;

                if (MainWind != null) MainWind.Activate();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// Always owned by the main window with default title and button text; LogKind decides how
        /// much of the exception is shown.
        /// </summary>
        public static void MessageBoxShow(Exception ex)
        {
            if (LogKind == LogKindEnum.Exception)
            {
                MessageBoxCustomShow(MainWind, ex.ToString(), "", MessageBoxButtonEnum.OK, "", "");
            }
            else
            {
                MessageBoxCustomShow(MainWind, ex.Message.ToString(), "", MessageBoxButtonEnum.OK, "", "");
            }
        }

        /// <summary>
        /// Shows a plain OK message owned by the main window, with default title and button text.
        /// </summary>
        public static void MessageBoxShow(string msg)
        {
            MessageBoxCustomShow(MainWind, msg, "", MessageBoxButtonEnum.OK, "", "");
        }

        /// <summary>
        /// Toast提示信息
        /// </summary>
        /// <param name="message">信息</param>
        /// <param name="showTime">显示时间</param>
        public static void ToastMessageShow(string message, bool isErrorMsg = false, int showTime = 3000)
        {
            try
            {
                // A toast is dropped without notice when IsShowToast is off, when the text is null
                // or empty, or while no main window exists.
                if (IsShowToast && !string.IsNullOrEmpty(message) && MainWind != null)
                {
                    // Resource strings can hold the two-character sequence backslash-n; each one
                    // becomes a real line break, so the toast shows the text on separate lines.
                    message = message.Replace("\\n", "\n");
                    MainWind.ToastMessageShow(message, isErrorMsg, showTime);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }


        /// <summary>
        /// Shows the cover panels over the content area and the folder tree and disables the
        /// language selector; CloseContentCover reverses all three. OpenFile and DownloadCacheFile
        /// call the two as a pair, with the close in finally.
        /// </summary>
        public static void ShowContentCover()
        {
            try
            {
                if (MainWind != null)
                {
                    MainWind.dpl_ContentCover.Visibility = Visibility.Visible;
                    MainWind.dpl_TreeCover.Visibility = Visibility.Visible;
                    MainWind.cmb_Lang.IsEnabled = false;
                }
            }
            catch { }
        }

        public static void CloseContentCover()
        {
            try
            {
                if (MainWind != null)
                {
                    MainWind.dpl_ContentCover.Visibility = Visibility.Collapsed;
                    MainWind.dpl_TreeCover.Visibility = Visibility.Collapsed;
                    MainWind.cmb_Lang.IsEnabled = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Hides the waiting and progress indicators together, without the tag checks that
        /// CloseWaiting and CloseProgressWaiting apply.
        /// </summary>
        public static void CloseMainStatus()
        {
            try
            {
                if (MainWind != null)
                {
                    MainWind.CloseWait();
                    MainWind.CloseProgress();
                }
            }
            catch { }
        }

        /// <summary>
        /// The tag is stored on the waiting panel so that only a matching CloseWaiting call hides
        /// it. Callers pass a per-call token, such as the tick count used by OpenFile.
        /// </summary>
        public static void ShowWaiting(string tagShow)
        {
            try
            {
                if (MainWind != null)
                {
                    MainWind.ShowWait();
                    MainWind.spk_Waiting.Tag = tagShow;
                }
            }
            catch { }
        }

        public static void CloseWaiting(string tagShow)
        {
            try
            {
                if (MainWind != null)
                {
                    // An empty argument, or a panel with no stored tag, closes the indicator
                    // unconditionally; otherwise it closes only when the stored tag equals this
                    // one. For example, if OpenFile shows with tag A and another operation then
                    // shows with tag B, OpenFile's close with A leaves the indicator visible for
                    // B.
                    if (string.IsNullOrEmpty(tagShow))
                    {
                        MainWind.CloseWait();
                    }
                    else if (MainWind.spk_Waiting.Tag == null)
                    {
                        MainWind.CloseWait();
                    }
                    else if (MainWind.spk_Waiting.Tag.ToString() == tagShow)
                    {
                        MainWind.CloseWait();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Uses the same tag scheme as ShowWaiting, stored in the upload progress panel's Tag.
        /// </summary>
        public static void ShowProgressWaiting(string tagShow)
        {
            try
            {
                if (MainWind != null)
                {
                    MainWind.ShowProgress();
                    MainWind.dpl_EditSaveUploading.Tag = tagShow;
                }
            }
            catch { }
        }

        public static void CloseProgressWaiting(string tagShow)
        {
            try
            {
                if (MainWind != null)
                {
                    // Closes on an empty argument, a null stored tag or an empty stored tag, and
                    // otherwise only when the stored tag equals the argument.
                    if (string.IsNullOrEmpty(tagShow))
                    {
                        MainWind.CloseProgress();
                    }
                    else if (MainWind.dpl_EditSaveUploading.Tag == null)
                    {
                        MainWind.CloseProgress();
                    }
                    else if (string.IsNullOrEmpty(MainWind.dpl_EditSaveUploading.Tag.ToString()))
                    {
                        MainWind.CloseProgress();
                    }
                    else if (MainWind.dpl_EditSaveUploading.Tag.ToString() == tagShow)
                    {
                        MainWind.CloseProgress();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// 清理缓存
        /// </summary>
        public static void ClearCache()
        {
            try
            {
                // Raising both waiting flags makes the download and upload loops spin after their
                // current item while the dictionaries are emptied. The finally block lowers the
                // flags again even if clearing throws.
                IsWaitingDownload = true;
                IsWaitingUpload = true;

                if (DownloadCacheListDic != null && DownloadCacheListDic.Count > 0)
                {
                    // The values are copied to a list before the loop. Entries marked as
                    // downloading get IsDownloading false, and then the dictionary is emptied. The
                    // ordered download and upload queues are left as they are.
                    foreach (var downloadItem in DownloadCacheListDic.Values.ToList())
                    {
                        if (downloadItem.IsDownloading || downloadItem.DownloadTag == DownloadEnum.Downloading)
                        {
                            downloadItem.IsDownloading = false;
                        }
                    }
                    DownloadCacheListDic.Clear();
                }

                if (UploadCacheListDic != null && UploadCacheListDic.Count > 0)
                {
                    // The same pass for uploads; null entries are skipped.
                    foreach (var uploadItem in UploadCacheListDic.Values.ToList())
                    {
                        if (uploadItem != null && uploadItem.IsUploading)
                        {
                            uploadItem.IsUploading = false;
                        }
                    }
                    UploadCacheListDic.Clear();
                }

                if (CacheFileListDic != null && CacheFileListDic.Count > 0)
                {
                    // Each cached file's watcher is switched off and disposed before the entries
                    // are dropped, so watchers for files that are no longer tracked raise no
                    // further events.
                    foreach (var fileCache in CacheFileListDic.Values)
                    {
                        if (fileCache != null && fileCache.FileWatcher != null)
                        {
                            fileCache.FileWatcher.EnableRaisingEvents = false;
                            fileCache.FileWatcher.Dispose();
                        }
                    }
                    CacheFileListDic.Clear();
                }
            }
            catch { }
            finally
            {
                IsWaitingDownload = false;
                IsWaitingUpload = false;
            }
        }

        /// <summary>
        /// 重新加载主体数据
        /// </summary>
        public static void RefreshMainWinData()
        {
            try
            {
                // Invoke runs the refresh on the UI thread and waits for it, so worker threads can
                // call this. A null MainWind throws here, and the exception is only logged.
                MainWind.Dispatcher.Invoke(() => { MainWind.RefreshContentData(); });
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        #endregion
        /// <summary>
        /// 获入语言
        /// </summary>
        /// <param name="resourcesName">资源名称</param>
        /// <returns></returns>
        public static string GetLanguageResources(string resourcesName)
        {
            try
            {
                // A key missing from the application resources yields null, and calling ToString
                // on it throws. The catch logs that and the method returns an empty string, so
                // callers get "" instead of an exception.
                return Application.Current.Resources[resourcesName].ToString();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return "";
        }

        public static FileListContent CopyFileListContent(FileListContent fileListContent)
        {
            try
            {
                // Builds a new FileListContent carrying the same values for the listed properties.
                // A null argument throws inside the try, and null is returned.
                return new FileListContent
                {
                    name = fileListContent.name,
                    object_num = fileListContent.object_num,
                    type = fileListContent.type,
                    update_time = fileListContent.update_time,
                    size = fileListContent.size,
                    access = fileListContent.access,
                    extension = fileListContent.extension,
                    favorite_num = fileListContent.favorite_num,
                    picture_thumbnail = fileListContent.picture_thumbnail,
                    object_tag = fileListContent.object_tag,
                    virus_result = fileListContent.virus_result,
                    lock_status = fileListContent.lock_status,
                    scope = fileListContent.scope,
                    delete_flag = fileListContent.delete_flag,
                    delete_time = fileListContent.delete_time,
                    parent_object_num = fileListContent.parent_object_num,
                    video_preview_flag = fileListContent.video_preview_flag,
                    only_name = fileListContent.only_name,
                    from_user_num = fileListContent.from_user_num,
                    from_user_name = fileListContent.from_user_name,
                    share_flag = fileListContent.share_flag,
                    dw_lock = fileListContent.dw_lock,
                    fileLocation = fileListContent.fileLocation,
                    EditNameTag = fileListContent.EditNameTag,
                    EditFileName = fileListContent.EditFileName,
                    SizeShow = fileListContent.SizeShow
                };
            }
            catch
            {
                return null;
            }
        }

        public static void RunOpenFile(string fileName)
        {
            try
            {
                // Calling Process.Start with only a path hands the file to the shell, which opens
                // it with the program associated with its extension. Any failure, such as a
                // missing association, is ignored without logging.
                Process.Start(fileName);
            }
            catch { }
        }

        /// <summary>
        /// 获取本地目录路径
        /// </summary>
        /// <param name="local_path_name"></param>
        /// <param name="local_name"></param>
        /// <returns></returns>
        public static string GetOfflineFullPath(string local_path_name, string local_name)
        {
            string fullPath = "";
            try
            {
                // The result is OfflinePath, then OfflineKeyUser, then each folder of the
                // slash-separated server path, then the file name. With OfflineKeyUser 5,
                // local_path_name "/Docs/2020/" and local_name "a.txt", it becomes
                // OfflinePath\5\Docs\2020\a.txt. An empty or "/" path gives OfflinePath\5\a.txt.
                // Any exception is logged and "" is returned.
                if (string.IsNullOrEmpty(local_path_name) || local_path_name == "/")
                {
                    fullPath = Path.Combine(OfflinePath, OfflineKeyUser.ToString(), local_name);
                }
                else
                {
                    string pathName = Path.Combine(OfflinePath, OfflineKeyUser.ToString());
                    // Empty parts from leading, trailing or doubled slashes are dropped, so
                    // "/a//b/" yields just a and b.
                    List<string> pathNameList = local_path_name.Split('/').Where(x => !string.IsNullOrEmpty(x)).ToList();
                    if (pathNameList != null && pathNameList.Count > 0)
                    {
                        foreach (var path in pathNameList)
                        {
                            pathName = Path.Combine(pathName, path);
                        }
                    }
                    fullPath = Path.Combine(pathName, local_name);
                }
                return fullPath;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return "";
        }

        /// <summary>
        /// 获取offline对象实体
        /// </summary>
        /// <param name="key_file">文件Key</param>
        /// <param name="parent_key">父Key</param>
        /// <returns></returns>
        public static OfflineFileInfoModel GetNewOfflineFileInfoModel(int key_file, int parent_key)
        {
            // A new record describes a folder with read-write access and no pending change, owned
            // by the OfflineKeyUser of the moment. Every text field starts empty rather than null
            // and size starts at zero, leaving callers to fill in the rest.
            OfflineFileInfoModel offlineFileInfoModel = new OfflineFileInfoModel
            {
                key_file = key_file,
                key_user = LocalSetting.OfflineKeyUser,
                parent_key = parent_key,
                local_name = "",
                local_path_num = "",
                local_path_name = "",
                local_update_time = "",
                download_time = "",
                name = "",
                object_num = "",
                path_num = "",
                path_name = "",
                type = FileTypeEnum.dir.ToString(),
                size = 0,
                SizeShow = "",
                update_time = "",
                access = ((int)AccessEnum.ReadWrite).ToString(),
                extension = "",
                picture_thumbnail = "",
                scope = "",
                parent_object_num = "",
                video_preview_flag = "",
                from_user_num = "",
                from_user_name = "",
                share_flag = "",
                EditNameTag = 0,
                EditFileName = "",
                FileLocation = "",
                change_status = ((int)OfflineChangeStatusEnum.None).ToString()
            };
            return offlineFileInfoModel;
        }
        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="message"></param>
        /// <param name="isUpgradeInfo">是否发送升级日志到Web</param>
        public static void WriteLog(string message, bool isUpgradeInfo = false, string domain = "", string userId = "")
        {
            try
            {
                // The timestamp uses the invariant culture and includes milliseconds, so lines
                // read the same whatever the system locale.
                message = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", DateTimeFormatInfo.InvariantInfo) + "  " + message;

                //发送升级日志
                if (isUpgradeInfo)
                {
                    // The remote copy is sent first and synchronously, so a slow server can delay
                    // the local write by up to the 10-second request timeout. It sends the static
                    // Domain and UserId values.
                    string upgradeInfoUrl = string.Format(BaseUrl, "upgrade-info");
                    UpgradeInfoLog(message, upgradeInfoUrl, LocalSetting.Domain, LocalSetting.UserId);
                }

                // This folder comes straight from the machine-wide application data folder and a
                // fixed name rather than from LocalPath, so it does not follow changes to
                // DataRootDir. If the folder does not exist, opening the stream throws and the
                // line is lost without notice.
                string basePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TordaZaExplorer");

                // Append mode creates the file if needed and writes at its end.
                // FileShare.ReadWrite lets other handles keep the file open for reading or writing
                // while this line is added.
                using (FileStream fs = new FileStream(Path.Combine(basePath, "UpdateLog.txt"), FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    StreamWriter fileWriter = new StreamWriter(fs);
                    fileWriter.WriteLine(message);
                    fileWriter.Close();
                    fileWriter.Dispose();
                }
            }
            catch { }
        }

        public static void UpgradeInfoLog(string msg, string upgradeInfoUrl, string domain = "", string userId = "")
        {
            try
            {
                // Posts one JSON body whose parameters carry the subdomain, the user id, the uuid
                // from CommonInfo and the message. The request times out after 10 seconds and goes
                // through the proxy returned by APIFunc.GetProxy.
                HttpWebRequest webRequest = WebRequest.Create(upgradeInfoUrl) as HttpWebRequest;
                webRequest.Method = "POST";
                webRequest.ContentType = "application/json";
                webRequest.UserAgent = "Mozilla/5.0 (compatible; MSIE 10.0; Windows NT 6.2; WOW64; Trident/6.0)";
                webRequest.Accept = "text/html, application/xhtml+xml, */*";
                webRequest.Timeout = 10000;
                webRequest.Proxy = APIFunc.GetProxy();

                UpgradeInfoModel postData = new UpgradeInfoModel
                {
                    parameters =
                        new UpgradeInfoParameters
                        {
                            company_subdomain = domain,
                            user_id = userId,
                            uuid = LocalSetting.CommonInfo.uuid,
                            msg_info = msg
                        }
                };

                string postDataText = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(postData);
                // The JSON is encoded as UTF-8, and ContentLength is set to the byte count, not
                // the character count. HttpWebRequest requires it to be set before
                // GetRequestStream opens the body.
                byte[] byteBuff = Encoding.GetEncoding("UTF-8").GetBytes(postDataText);
                webRequest.ContentLength = byteBuff.Length;
                //向流中写数据
                using (Stream newStream = webRequest.GetRequestStream())
                {
                    newStream.Write(byteBuff, 0, byteBuff.Length);
                    newStream.Close();
                }

                //读取返回值
                using (HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse())
                using (StreamReader streamReader = new StreamReader(response.GetResponseStream()))
                {
                    // The response body is read only to complete the exchange and release the
                    // connection; its content is ignored. Any failure in the request is only
                    // logged.
                    string result = streamReader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// APP升级
        /// </summary>
        /// <param name="downloadUrl"></param>
        /// <param name="upgradeType">升级类型：直接覆盖（replace）；卸载旧版，安装新版（upgrade）</param>
        public static void AppUpdate(string downloadUrl, string upgradeType)
        {
            try
            {
                try
                {
                    // The stored user's domain and id are loaded first so that the log lines and
                    // updater arguments below carry them. If the table read fails, both keep their
                    // previous values.
                    DataTable dtUser = SQLiteUtil.GetTbUser();

                    if (dtUser != null && dtUser.Rows.Count > 0)
                    {
                        Domain = dtUser.Rows[0]["domain"].ToString();
                        UserId = dtUser.Rows[0]["user_id"].ToString();
                    }
                }
                catch
                {

                }

                // An upgradeType of "replace" runs the separate updater over the current install;
                // any other value, including null, takes the uninstall-and-install branch below.
                if (ViewModel.UpgradeTypeEnum.replace.ToString() == upgradeType)
                {
                    //调用升级程序覆盖升级
                    try
                    {
                        AppUpdateWin win = new AppUpdateWin(downloadUrl);
                        win.ShowDialog();
                        // The updater is launched only when the dialog ends with DialogResult
                        // true. A cancel or an exception skips the launch, but execution still
                        // reaches the shutdown at the end.
                        if (true == win.DialogResult)
                        {
                            // The updater is looked for next to the running executable, and the
                            // files to apply come from the UpgradeCache subfolder named after the
                            // running version.
                            var currentPath = Assembly.GetEntryAssembly().Location;
                            var exeName = Path.Combine(Path.GetDirectoryName(currentPath), "TordaZaUpdate.exe");
                            var sourcePath = Path.Combine(LocalUpgradeCache, LocalSetting.AppVersion);
                            Process cmd = new Process();
                            cmd.StartInfo.FileName = exeName;
                            cmd.StartInfo.UseShellExecute = true;
                            // Builds four quoted arguments: "source|target" as one, then the
                            // upgrade-info address, the domain and the user id. Double quotes are
                            // stripped from the last two so a value cannot end its argument early.
                            // For example, Domain acme and UserId u1 give "acme" "u1" as the final
                            // pair.
                            cmd.StartInfo.Arguments = "\"" + sourcePath + "|" + currentPath + "\"" + " \"" + string.Format(BaseUrl, "upgrade-info") + "\"" + " \"" + (Domain ?? "").Replace("\"", "") + "\"" + " \"" + (UserId ?? "").Replace("\"", "") + "\"";
                            // The runas verb asks Windows for elevation, which works only through
                            // the shell; that is why UseShellExecute is true above.
                            cmd.StartInfo.Verb = "runas";
                            WriteLog("APP is going to start " + exeName + "  #" + sourcePath + "|" + currentPath + "#", true);
                            LogUtil.Info("APP is going to update");
                            cmd.Start();
                            // Waits briefly after starting the updater, before the shutdown below
                            // ends this process.
                            System.Threading.Thread.Sleep(200);
                        }
                    }
                    catch (Exception ex)
                    {
                        WriteLog(ex.Message + " --update", true);
                        LogUtil.Error(ex);
                    }
                }
                else
                {
                    //调用APP，卸载旧版，安装新版
                    try
                    {
                        AppUpgradeWin win = new AppUpgradeWin(downloadUrl);
                        win.ShowDialog();
                        if (true == win.DialogResult)
                        {
                            LogUtil.Info("APP is going to upgrade", true);
                            // Once the upgrade dialog confirms, the installer package in
                            // LocalUpgradeCache is opened through the shell, which hands it to
                            // Windows Installer.
                            Process.Start(Path.Combine(LocalUpgradeCache, "TordaZaExplorer.msi"));
                        }
                    }
                    catch (Exception ex)
                    {
                        WriteLog(ex.Message + " --upgrade", true);
                        LogUtil.Error(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message, true);
                LogUtil.Error(ex);
            }
            // Shutdown runs on every path, whether the dialog was confirmed, cancelled or threw,
            // so a call to AppUpdate ends the application.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// 获取Proxy设置数据
        /// </summary>
        public static void GetProxyInfo()
        {
            try
            {
                // Only the first row of the proxy table is read. With no rows, ProxyInfo keeps its
                // earlier value; read errors are logged.
                var dtProxy = SQLiteUtil.GetTbProxy();
                if (dtProxy != null && dtProxy.Rows.Count > 0)
                {
                    ProxyInfo = new ViewModel.ProxyInfoModel()
                    {
                        Proxy_Mode = dtProxy.Rows[0]["proxy_mode"].ToString(),
                        Proxy_Auth = dtProxy.Rows[0]["proxy_auth"].ToString(),
                        Proxy_Ip = dtProxy.Rows[0]["proxy_ip"].ToString(),
                        Proxy_Port = dtProxy.Rows[0]["proxy_port"].ToString(),
                        Proxy_UserId = dtProxy.Rows[0]["user_id"].ToString(),
                        Proxy_Psd = dtProxy.Rows[0]["password"].ToString()
                    };
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 是否缓存磁盘空间足够
        /// </summary>
        /// <param name="fileSize">文件大小</param>
        /// <returns></returns>
        public static bool ISCacheDiskSpaceSufficient(long fileSize)
        {
            // The drive is the text before the first colon, so a cache path on drive C gives "C".
            // A free space of -1 counts as sufficient; otherwise free space must exceed the file
            // size plus 4096, so a 10,000-byte file needs more than 14,096 free. A path without a
            // colon makes Substring throw, and nothing here catches it.
            long freeSpace = CommonUtils.GetHardDiskFreeSpace(LocalFileCache.Substring(0, LocalFileCache.IndexOf(":")));
            if (freeSpace == -1 || freeSpace > fileSize + 4096)
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// 是否磁盘空间足够
        /// </summary>
        /// <param name="fileSize">文件大小</param>
        /// <returns></returns>
        public static bool ISDiskSpaceSufficient(long fileSize, string diskPath)
        {
            // A blank path skips the check and reports enough space. Otherwise diskPath is checked
            // by the same drive-letter and margin rule as ISCacheDiskSpaceSufficient.
            if (string.IsNullOrWhiteSpace(diskPath))
            {
                return true;
            }
            long freeSpace = CommonUtils.GetHardDiskFreeSpace(diskPath.Substring(0, diskPath.IndexOf(":")));
            if (freeSpace == -1 || freeSpace > fileSize + 4096)
            {
                return true;
            }
            return false;

        }

        public async static void OpenFile(FileListContent fileListContent, PathViewModel pathView, string target, string operationOrigin, string fromUserNum, bool isSearchFile, string openMode)
        {
            // async void, so callers cannot await this method or observe its exceptions; the catch
            // below logs them. The tick count serves as this call's waiting tag. A return inside
            // the try still runs finally, and only a call that passes every check reaches
            // DownloadCacheFile at the end.
            string tagShow = System.DateTime.Now.Ticks.ToString();
            try
            {
                ShowContentCover();
                ShowWaiting(tagShow);

                #region 普通签入
                //获取资源信息,文件或文件夹的最新信息
                var fileInfoRequest = new FileInfoRequestModel
                {
                    target = target,
                    path_num = isSearchFile ? new string[0] : pathView.PathData?.path_num ?? new string[0],
                    path_name = isSearchFile ? "" : pathView.PathData?.path_name ?? "",
                    object_num = fileListContent.object_num,
                    object_name = fileListContent.name,
                    operation_origin = operationOrigin
                };

                // The request omits the folder context for search results; otherwise it sends the
                // current path, falling back to empty values when PathData is null. The blocking
                // API call runs on a worker task. Execution resumes on the caller's
                // synchronization context, which is the UI thread when OpenFile is called from it.
                var fileInfoResult = await Task.Factory.StartNew(() => APIFunc.GetFileInfo(fileInfoRequest));
                if (fileInfoResult != null)
                {
                    //200状态
                    if (fileInfoResult.access_status.success)
                    {
                        if (fileInfoResult.file_attribute != null)
                        {
                            try
                            {
                                // The server's full path supplies the current name, and size,
                                // update time and access are replaced by the server's values. The
                                // cache comparison below depends on these fresh values.
                                fileListContent.name = Path.GetFileName(fileInfoResult.file_attribute.full_path);
                                fileListContent.size = fileInfoResult.file_attribute.size;
                                fileListContent.update_time = fileInfoResult.file_attribute.updated_date;
                                fileListContent.access = fileInfoResult.file_attribute.access;
                                fileListContent.delete_flag = fileListContent.delete_flag;

                                // When the view already has both a path and a parent path,
                                // pathView is left as is. Search opens, or views missing either
                                // path, are rebuilt from the path the server reports.
                                if (!isSearchFile && null != pathView.PathData?.path_num && null != pathView.ParentPathData?.path_num)
                                {
                                }
                                else
                                {
                                    // This branch dereferences PathData and ParentPathData. If
                                    // either is null, the inner catch logs it and opening
                                    // continues with the details already set above.
                                    pathView.PathData.path_num = fileInfoResult.file_attribute.path_num;
                                    pathView.PathData.path_name = fileInfoResult.file_attribute.path_name;

                                    //对象列表
                                    if (fileInfoResult.file_attribute.path_num != null && fileInfoResult.file_attribute.path_num.Count() > 0)
                                    {
                                        // The last object number is the containing folder and the
                                        // others are its ancestors. A path_num of 10, 22, 35 sets
                                        // ObjectNum to 35 and the parent path to 10, 22. A null or
                                        // empty list leaves an empty parent path.
                                        List<string> pathNum = fileInfoResult.file_attribute.path_num.ToList();
                                        if (pathNum.Count > 0)
                                        {
                                            pathView.ObjectNum = pathNum[pathNum.Count - 1];
                                            pathNum.RemoveAt(pathNum.Count - 1);
                                        }
                                        pathView.ParentPathData.path_num = pathNum.ToArray();
                                    }
                                    else
                                    {
                                        pathView.ParentPathData.path_num = new string[] { };
                                    }
                                    var pathName = fileInfoResult.file_attribute?.path_name;
                                    if (!string.IsNullOrEmpty(pathName) && pathName.Length > 1)
                                    {
                                        // Names are split the same way: "/A/B/C" sets ObjectName
                                        // to C and the parent path name to "/A/B/". An empty name,
                                        // or one of a single character such as "/", clears the
                                        // parent path name.
                                        List<string> pathNameList = pathName.Split('/').Where(x => !string.IsNullOrEmpty(x)).ToList();
                                        if (pathNameList.Count > 0)
                                        {
                                            pathView.ObjectName = pathNameList[pathNameList.Count - 1];
                                            pathNameList.RemoveAt(pathNameList.Count - 1);
                                            pathView.ParentPathData.path_name = "/";
                                            foreach (var pn in pathNameList)
                                            {
                                                pathView.ParentPathData.path_name += pn + "/";
                                            }
                                        }
                                        else
                                        {
                                            pathView.ParentPathData.path_name = "";
                                        }
                                    }
                                    else
                                    {
                                        pathView.ParentPathData.path_name = "";
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LogUtil.Error(ex);
                            }
                        }
                    }
                    else//资源已经不存在
                    {
                        // The server's message is shown as an error toast, and the method stops
                        // without downloading anything.
                        MainWind.Dispatcher.Invoke(() =>
                        {
                            ToastMessageShow(fileInfoResult.access_status.message, true);
                        });
                        return;
                    }
                }
                else
                {
                    //提示网络有问题
                    string msg = GetLanguageResources("Msg_NetworkUnConnected");
                    // A null result is treated as a connection problem: a localized toast is shown
                    // and the method stops.
                    MainWind.Dispatcher.Invoke(() =>
                    {
                        ToastMessageShow(msg, true);
                    });
                    return;
                }
                #endregion

                #region 缓存判断
                // Uses the same key form as DownloadCacheFile, so opening the item again while its
                // download runs returns here without starting another.
                var cacheFileName = fileListContent.object_num + "|" + target;
                if (DownloadCacheListDic.ContainsKey(cacheFileName) && DownloadCacheListDic[cacheFileName].DownloadTag == DownloadEnum.Downloading)
                {
                    return;
                }
                if (CacheFileListDic.ContainsKey(cacheFileName) && CacheFileListDic[cacheFileName] != null)
                {
                    // The cached copy is located from the recorded download folder and the
                    // timestamped file name it received when it was downloaded.
                    string cacheFile = Path.Combine(CacheFileListDic[cacheFileName].Downloaded_Path, CacheFileListDic[cacheFileName].FileName);

                    // Reuse requires the server's update time and size to equal the values
                    // recorded at download. If either differs, or the file is gone, the code goes
                    // on to a new download, unless local edits must be saved first.
                    if (File.Exists(cacheFile))
                    {
                        //文件最近更新时间与 缓存记录中的时间一致
                        if (CacheFileListDic[cacheFileName].Downloaded_UpdateTime == fileListContent.update_time && CacheFileListDic[cacheFileName].Downloaded_Size == fileListContent.size)
                        {
                            //获取相关权限，如果是共享文件则都设置为只读
                            int access = TordaZa.ViewModel.FileScopeEnum.share.ToString().Equals(operationOrigin)
                                        && !string.IsNullOrEmpty(fromUserNum)
                                        || ((int)LockStatusEnum.Lock).ToString().Equals(fileListContent.lock_status)
                                        || 1 == fileListContent.dw_lock
                                        ? (int)AccessEnum.ReadOnly
                                        : fileListContent.access;

                            // && binds tighter than ||, so the copy is read-only when it came from
                            // another user's share, is locked, or has dw_lock 1; otherwise the
                            // server's access value applies. The value is recomputed on every
                            // open, so a lock added since the download now makes the cached file
                            // read-only.
                            CacheFileListDic[cacheFileName].Access = access;

                            // The attribute set is tested by its text form, which contains
                            // ReadOnly whenever that flag is among the set flags. The helper is
                            // called only when the flag needs to change.
                            if ((int)AccessEnum.ReadOnly == CacheFileListDic[cacheFileName].Access)
                            {
                                //设置为只读
                                if (File.GetAttributes(cacheFile).ToString().IndexOf("ReadOnly") == -1)
                                {
                                    CommonUtils.SetFileReadOnly(cacheFile);
                                }
                            }
                            else
                            {
                                //取消只读
                                if (File.GetAttributes(cacheFile).ToString().IndexOf("ReadOnly") != -1)
                                {
                                    CommonUtils.SetFileUnReadOnly(cacheFile);
                                }
                            }

                            // "OpenWith" mode, or an item without an extension, brings up the
                            // Windows open-with chooser instead of the default program.
                            if ("OpenWith".Equals(openMode) || string.IsNullOrWhiteSpace(fileListContent.extension))
                            {
                                await Task.Factory.StartNew(() => { CommonUtils.DoOpenFileWith(cacheFile); });
                            }
                            else
                            {
                                await Task.Factory.StartNew(() => { RunOpenFile(cacheFile); });
                            }

                            //更新缓存文件的父对象列表
                            if (!isSearchFile)
                            {
                                // A search open carries no folder context, so in that case the
                                // stored location from an earlier browse is kept.
                                CacheFileListDic[cacheFileName].ParentPathData = pathView.ParentPathData;
                                CacheFileListDic[cacheFileName].PathData = pathView.PathData;
                                CacheFileListDic[cacheFileName].Dir_ObjectNum = pathView.ObjectNum;
                                CacheFileListDic[cacheFileName].Dir_ObjectName = pathView.ObjectName;
                                CacheFileListDic[cacheFileName].Target = target;
                            }
                            // The watcher is started again if it was never created or has stopped
                            // raising events.
                            if (CacheFileListDic[cacheFileName].FileWatcher == null || !CacheFileListDic[cacheFileName].FileWatcher.EnableRaisingEvents)
                            {
                                CacheFileListDic[cacheFileName].RunFileWatcher();
                            }
                            return;
                        }
                        else
                        {
                            //本地修改之后保存，可编辑则另存为新文件并上传
                            if (CacheFileListDic[cacheFileName].FileChanged && (int)AccessEnum.ReadWrite == CacheFileListDic[cacheFileName].Access)
                            {
                                // A changed copy with write access goes to EditSaveAsOther, which
                                // is awaited, and the open ends there without a download. A
                                // changed read-only copy, or an unchanged but outdated one, goes
                                // on to a fresh download.
                                await Task.Factory.StartNew(() => { return CacheFileListDic[cacheFileName].EditSaveAsOther(cacheFile); });
                                return;
                            }
                        }
                    }
                }

                // Checks free space against the size reported by the server. When there is not
                // enough space, a toast is shown and the method stops before any download.
                if (!LocalSetting.ISCacheDiskSpaceSufficient((long)fileListContent.size))
                {
                    MainWind.Dispatcher.Invoke(() =>
                    {
                        ToastMessageShow(GetLanguageResources("Msg_DiskSpace"), true);
                    });
                    return;
                }
                #endregion
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                CloseWaiting(tagShow);
                CloseContentCover();
            }

            // Reached only when no earlier return was taken, after the cover and waiting indicator
            // have been closed; DownloadCacheFile shows its own.
            DownloadCacheFile(fileListContent, pathView, target, operationOrigin, fromUserNum, isSearchFile, openMode);
        }
        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="target">标识目标对象：记录编辑（record）；专辑（album）；文件（file）</param>
        /// <param name="fileListContent">文件信息</param>
        public async static void DownloadCacheFile(FileListContent fileListContent, PathViewModel pathView, string target, string operationOrigin, string fromUserNum, bool isSearchFile, string openMode)
        {
            // Also async void, with its own waiting tag and the same cover and indicator pairing
            // as OpenFile.
            string tagShow = System.DateTime.Now.Ticks.ToString();
            try
            {
                ShowContentCover();
                ShowWaiting(tagShow);

                // The local extension comes from the item's name, except that items whose
                // extension field is mp4, avi, wmv or mov are saved with .mp4.
                string ext = Path.GetExtension(fileListContent.name);
                var fe = string.IsNullOrEmpty(fileListContent.extension) ? "" : fileListContent.extension.ToLower();
                if ("mp4".Equals(fe) || "avi".Equals(fe) || "wmv".Equals(fe) || "mov".Equals(fe))
                {
                    ext = ".mp4";
                }
                // The base name is cut to 100 characters and a tick count is appended, so every
                // download gets a new file name. For example, "report.pdf" becomes report_
                // followed by the ticks and .pdf.
                string cutFileName = Path.GetFileNameWithoutExtension(fileListContent.name);
                if (cutFileName.Length > 100)
                {
                    cutFileName = cutFileName.Substring(0, 100);
                }
                string newFileName = cutFileName + "_" + System.DateTime.Now.Ticks.ToString() + ext;

                // Unlike OpenFile, this reads pathView.PathData without a null check, so a missing
                // path throws and is logged by the outer catch.
                var fileGetRequest = new FilesGetRequestModel
                {
                    target = target,
                    path_num = pathView.PathData.path_num,
                    path_name = pathView.PathData.path_name,
                    file_list = new List<FileListGet>
                    {
                        new FileListGet
                        {
                            object_num=fileListContent.object_num,
                            object_name=fileListContent.name,
                            type=fileListContent.type,
                            size=fileListContent.size,
                            from_user_num=fromUserNum
                        }
                    }
                };

                // operation_origin is sent only when one was given. The item built next puts each
                // object in its own folder: LocalFileCache, then Cache, then the target, then the
                // object number.
                if (!string.IsNullOrEmpty(operationOrigin))
                {
                    fileGetRequest.operation_origin = operationOrigin;
                }
                //实例化文件下载对象
                DownloadItemModel downloadItem = new DownloadItemModel
                {
                    FilesGetRequest = fileGetRequest,
                    ObjectNum = fileListContent.object_num,
                    Version = ((int)CacheFileVersionEnum.current).ToString(),
                    DownloadType = (int)DownloadTypeEnum.Open,
                    FileDownloadPath = Path.Combine(LocalFileCache, LocalFileCacheDir, target, fileListContent.object_num),
                    FileName = newFileName,
                    FileName_Show = fileListContent.name,
                    Extension = fileListContent.extension,
                    TotalBytes = (long)fileListContent.size,
                    PictureThumbnail = fileListContent.picture_thumbnail,
                    IsDownloading = false,
                    DownloadTag = DownloadEnum.Waiting,
                    IsWriting = false
                };

                // Registering under the object_num|target key is what lets OpenFile recognize this
                // download as in progress.
                var objectNumKey = fileListContent.object_num + "|" + target;
                DownloadCacheListDic[objectNumKey] = downloadItem;

                // The previous copy's watcher is switched off and disposed before a new copy
                // replaces its entry, so changes to the old file are no longer reported.
                if (CacheFileListDic.ContainsKey(objectNumKey) && CacheFileListDic[objectNumKey].FileWatcher != null)
                {
                    CacheFileListDic[objectNumKey].FileWatcher.EnableRaisingEvents = false;
                    CacheFileListDic[objectNumKey].FileWatcher.Dispose();
                }

                // The item appears in the download list before it starts.
                RefrsehMainWindDownloadUI(downloadItem);

                //先下载
                await Task.Factory.StartNew(() =>
                {
                    // StartDownload runs synchronously on this worker task, and its outcome is
                    // read from DownloadTag afterwards.
                    downloadItem.IsDownloading = true;
                    downloadItem.DownloadTag = DownloadEnum.Downloading;
                    downloadItem.StartDownload();

                    #region 
                    if (downloadItem.DownloadTag == DownloadEnum.Downloaded)
                    {
                        string fileName = Path.Combine(downloadItem.FileDownloadPath, downloadItem.FileName);

                        FileInfo fi = new FileInfo(fileName);

                        // The record keeps the server's update time and size for OpenFile's reuse
                        // test, plus the new file's creation time, last-write time and length as
                        // recorded right after the download. Upload_Path points to the matching
                        // object folder under UploadCache.
                        CacheFileListDic[objectNumKey] = new CacheFileInfoModel
                        {
                            ParentPathData = pathView.ParentPathData,
                            PathData = pathView.PathData,
                            Dir_ObjectNum = pathView.ObjectNum,
                            Dir_ObjectName = pathView.ObjectName,

                            FileName = downloadItem.FileName,
                            ObjectName = fileListContent.name,
                            ObjectNum = fileListContent.object_num,
                            //获取相关权限，如果是共享文件则都设置为只读
                            Access = FileScopeEnum.share.ToString().Equals(operationOrigin)
                                        && !string.IsNullOrEmpty(fromUserNum)
                                        || ((int)LockStatusEnum.Lock).ToString().Equals(fileListContent.lock_status)
                                        || 1 == fileListContent.dw_lock
                                        ? (int)AccessEnum.ReadOnly
                                        : fileListContent.access,

                            Downloaded_Path = downloadItem.FileDownloadPath,
                            Upload_Path = Path.Combine(LocalFileCache, LocalFileUploadCacheDir, target, downloadItem.ObjectNum),
                            Downloaded_Time = fi.CreationTime.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            Downloaded_UpdateTime = fileListContent.update_time,
                            Downloaded_Size = fileListContent.size,
                            LastWrite_Time = fi.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            LastWrite_Size = fi.Length,
                            Target = target
                        };

                        // Read-only access is applied as a file attribute on the new copy.
                        if ((int)AccessEnum.ReadOnly == CacheFileListDic[objectNumKey].Access)
                        {
                            CommonUtils.SetFileReadOnly(fileName);
                        }

                        if ("OpenWith".Equals(openMode) || string.IsNullOrWhiteSpace(fileListContent.extension))
                        {
                            // The file is opened on a separate task that is not awaited, so the
                            // watcher below starts without waiting for the program to launch.
                            Task.Factory.StartNew(() =>
                            {
                                //调用Windows打开方式
                                CommonUtils.DoOpenFileWith(fileName);
                            });
                        }
                        else
                        {
                            Task.Factory.StartNew(() =>
                            {
                                try
                                {
                                    // The started process is stored under the file's full path.
                                    // Process.Start returns null when no new process is started,
                                    // and in that case null is stored.
                                    Process opdf = Process.Start(fileName);
                                    ProcessOpenFileDic[fileName] = opdf;
                                }
                                catch { }
                            });
                        }

                        CacheFileListDic[objectNumKey].RunFileWatcher();
                    }
                    else if (downloadItem.DownloadTag == DownloadEnum.Failed)
                    {
                        // The item's own message is preferred, with a generic localized error as
                        // the fallback.
                        string errorMsg = !string.IsNullOrEmpty(downloadItem.DownloadMsg) ? downloadItem.DownloadMsg : GetLanguageResources("Msg_Error");
                        MainWind.Dispatcher.Invoke(() =>
                        {
                            ToastMessageShow(errorMsg, true);
                        });
                    }
                    #endregion
                });
                //缓存中删除
                DownloadCacheListDic.Remove(objectNumKey);
                // With the in-flight entry gone, OpenFile no longer stops early on this key. The
                // download list is redrawn on the UI thread, and any error there is ignored.
                MainWind.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        MainWind.lv_Download.Items.Refresh();
                    }
                    catch { }
                });
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                CloseWaiting(tagShow);
                CloseContentCover();
            }
        }

        /// <summary>
        /// 运行离线文件监听
        /// </summary>
        public static void RunOfflineFileWatcher()
        {
            try
            {
                // Checks and starts the main window's offline folder watcher on the UI thread, and
                // only when it is missing or not raising events.
                MainWind.Dispatcher.Invoke(() =>
                {
                    if (MainWind._offlineFileSystemWatcher == null || !MainWind._offlineFileSystemWatcher.EnableRaisingEvents)
                    {
                        MainWind.RunFileWatcher();//开启离线文件夹监听
                    }
                });
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        public static bool DownloadFile(FileListContent fileListContent, string fileNameShow, FilePath filePath, string target, string fileDownloadPath, string operationOrigin = "", string fromUserNum = "", OfflineFileInfoModel offlineFileInfo = null, FilesBackupRequestModel filesBackupRequest = null)
        {
            // Queues a download for DownloadSequence and returns at once. True means the item was
            // queued or was already waiting; false means building the item threw. fileDownloadPath
            // must not be null, since EndsWith on null throws and the method returns false.
            try
            {
                // Offline downloads first make sure the offline folder watcher is running.
                if (offlineFileInfo != null)
                {
                    RunOfflineFileWatcher();
                }

                // One trailing slash is removed, so "D:/Files/" and "D:/Files" produce the same
                // key.
                if (fileDownloadPath.EndsWith(@"/"))
                {
                    fileDownloadPath = fileDownloadPath.Substring(0, fileDownloadPath.Length - 1);
                }

                // The third segment is the literal "0". DownloadSequence rebuilds the key with
                // downloadItem.Version in that slot, so its removal by key finds this entry only
                // when Version gives the same text. Because the folder is part of the key, one
                // file can be queued once per destination.
                string objectNumKey = fileListContent.object_num + "|" + target + "|" + "0" + "|" + fileDownloadPath;
                if (DownloadOrderedDict.Contains(objectNumKey))
                {
                    var downloadItemOld = (DownloadItemModel)DownloadOrderedDict[objectNumKey];
                    // An entry that is still downloading or waiting is left alone and the call
                    // reports success. A finished, failed or cancelled entry is replaced below.
                    if (downloadItemOld.IsDownloading || downloadItemOld.DownloadTag == DownloadEnum.Waiting)
                    {
                        return true;
                    }
                }

                var fileGetRequest = new FilesGetRequestModel
                {
                    target = target,
                    path_num = filePath.path_num,
                    path_name = filePath.path_name,
                    file_list = new List<FileListGet>
                    {
                        new FileListGet
                        {
                            object_num=fileListContent.object_num,
                            object_name=fileListContent.name,
                            type=fileListContent.type,
                            size=fileListContent.size,
                            from_user_num=fromUserNum
                        }
                    }
                };
                // A file of a backup keeps the backup's region, user and generation: the path and
                // file built above go into that request, and it is the one sent.
                if (filesBackupRequest != null)
                {
                    filesBackupRequest.target = fileGetRequest.target;
                    filesBackupRequest.path_num = fileGetRequest.path_num;
                    filesBackupRequest.path_name = fileGetRequest.path_name;
                    filesBackupRequest.file_list = fileGetRequest.file_list;
                    fileGetRequest = filesBackupRequest;
                }

                // The item that follows is marked as an offline download when an offline record is
                // given, and a blank folder falls back to the shared Cache folder.
                if (!string.IsNullOrEmpty(operationOrigin))
                {
                    fileGetRequest.operation_origin = operationOrigin;
                }
                //实例化文件下载对象
                DownloadItemModel downloadItem = new DownloadItemModel
                {
                    FilesGetRequest = fileGetRequest,
                    OfflineFileInfo = offlineFileInfo,
                    ObjectNum = fileListContent.object_num,
                    Version = ((int)CacheFileVersionEnum.current).ToString(),
                    DownloadType = offlineFileInfo == null ? (int)DownloadTypeEnum.Download : (int)DownloadTypeEnum.Offline,
                    FileDownloadPath = string.IsNullOrWhiteSpace(fileDownloadPath) ? Path.Combine(LocalFileCache, LocalFileCacheDir) : fileDownloadPath,
                    FileName = fileNameShow,
                    FileName_Show = fileNameShow,
                    Extension = fileListContent.extension,
                    TotalBytes = (long)fileListContent.size,
                    PictureThumbnail = fileListContent.picture_thumbnail,
                    IsDownloading = false,
                    DownloadTag = DownloadEnum.Waiting,
                    IsWriting = false
                };
                // The flag is raised while the queue changes and lowered before Set. That keeps
                // DownloadSequence's spin loop waiting until the new entry is in place.
                LocalSetting.IsWaitingDownload = true;

                //修改 更新之前先取消下载
                lock (DownloadOrderedDict)
                {
                    // Removing and then adding moves a replaced key to the end of the queue; the
                    // old item is first given IsDownloading false.
                    if (DownloadOrderedDict.Contains(objectNumKey))
                    {
                        ((DownloadItemModel)DownloadOrderedDict[objectNumKey]).IsDownloading = false;
                        DownloadOrderedDict.Remove(objectNumKey);
                    }
                    DownloadOrderedDict.Add(objectNumKey, downloadItem);
                }
                LocalSetting.IsWaitingDownload = false;
                // Set wakes DownloadSequence if it is parked on the event. If it is not, the
                // signal stays set and its next WaitOne returns at once.
                LocalSetting.AutoResetEventDownload.Set();

                #region
                // A loop is started only while none is flagged as running. The flag is raised here
                // before the task starts, and DownloadSequence raises it again itself.
                if (!LocalSetting.IsBatchDownload)
                {
                    LocalSetting.IsBatchDownload = true;
                    Task.Factory.StartNew(() => { DownloadSequence(); });
                }
                RefrsehMainWindDownloadUI(downloadItem);
                #endregion
                return true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 刷新界面显示
        /// </summary>
        /// <param name="downloadItem"></param>
        public static void RefrsehMainWindDownloadUI(DownloadItemModel downloadItem)
        {
            try
            {
                // Runs on the UI thread. When the download panel is open and the item is new, it
                // is inserted at the count of items whose DownloadSort is not InProgress: with
                // five items, two of them InProgress, it goes to index 3. The list is then
                // refreshed and its first row selected. When the panel is closed, it is only
                // expanded and the item is not inserted here.
                MainWind.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        if (MainWind.expander_Download.IsExpanded)
                        {
                            if (!MainWind.FilesDownloadItem.DownloadItemList.Contains(downloadItem))
                            {
                                int downloadCount = MainWind.FilesDownloadItem.DownloadItemList.Count;
                                int downloadNum_Download = 0;
                                for (int i = 0; i < downloadCount; i++)
                                {
                                    if (MainWind.FilesDownloadItem.DownloadItemList[i].DownloadSort != (int)DownloadSortEnum.InProgress)//下载中排序
                                    {
                                        downloadNum_Download += 1;
                                    }
                                }
                                if (downloadNum_Download > MainWind.FilesDownloadItem.DownloadItemList.Count)
                                {
                                    downloadNum_Download = MainWind.FilesDownloadItem.DownloadItemList.Count;
                                }
                                MainWind.FilesDownloadItem.DownloadItemList.Insert(downloadNum_Download, downloadItem);
                                MainWind.lv_Download.Items.Refresh();

                                MainWind.lv_Download.SelectedIndex = 0;
                            }
                            MainWind.ItemsRefresh();
                        }
                        else
                        {
                            MainWind.expander_Download.IsExpanded = true;
                        }
                    }
                    catch { }
                });
            }
            catch { }

        }

        /// <summary>
        /// 下载任务序列
        /// </summary>
        public static void DownloadSequence()
        {
            // The worker loop for DownloadOrderedDict, run on a background task that DownloadFile
            // starts. It exits only when an exception clears IsBatchDownload; after that, the next
            // DownloadFile call starts a new loop.
            LocalSetting.IsBatchDownload = true;
            while (LocalSetting.IsBatchDownload)
            {
                try
                {
                    // Without a network connection, the loop parks on the event until it is
                    // signaled, and it then reads the queue without checking the connection again.
                    if (!CommonUtils.IsNetworkConnected())
                    {
                        IsWaitingDownload = true;
                        AutoResetEventDownload.WaitOne();
                    }
                    if (DownloadOrderedDict != null && DownloadOrderedDict.Count > 0)
                    {
                        IsWaitingDownload = false;
                        DownloadItemModel downloadItem;
                        // The head entry is read under the lock. Finished, cancelled and failed
                        // entries are dropped there, and the loop moves on, leaving the lock as
                        // control exits the block.
                        lock (DownloadOrderedDict)
                        {
                            downloadItem = DownloadOrderedDict[0] as DownloadItemModel;

                            if (DownloadEnum.Downloaded == downloadItem.DownloadTag || DownloadEnum.Cancelled == downloadItem.DownloadTag || DownloadEnum.Failed == downloadItem.DownloadTag)
                            {
                                DownloadOrderedDict.RemoveAt(0);
                                continue;
                            }
                        }

                        // StartDownload blocks this thread until the transfer ends. The spin that
                        // follows waits out any queue change or cache clear that is in progress.
                        downloadItem.IsDownloading = true;
                        downloadItem.IsWriting = false;
                        downloadItem.StartDownload();

                        while (IsWaitingDownload)
                        {
                            Thread.Sleep(200);
                        }

                        //添加失败提醒
                        if (DownloadEnum.Failed == downloadItem.DownloadTag)
                        {
                            string errorMsg = !string.IsNullOrEmpty(downloadItem.DownloadMsg) ? downloadItem.DownloadMsg : GetLanguageResources("Msg_Error");
                            MainWind.Dispatcher.Invoke(() =>
                            {
                                ToastMessageShow(errorMsg, true);
                            });
                        }

                        // Rebuilds the key in DownloadFile's form from the item's own fields. If
                        // the key is absent because the entry was replaced or removed meanwhile,
                        // nothing is removed here; a head entry in a finished state is dropped on
                        // the next pass.
                        string objectNumKey = downloadItem.ObjectNum + "|" + downloadItem.FilesGetRequest.target + "|" + downloadItem.Version + "|" + downloadItem.FileDownloadPath;

                        if (DownloadOrderedDict != null && DownloadOrderedDict.Count > 0 && DownloadOrderedDict.Contains(objectNumKey))
                        {
                            // When more items are waiting, a one-second pause comes before the
                            // removal and the next download.
                            if (DownloadOrderedDict.Count > 1)
                            {
                                Thread.Sleep(1000);
                            }
                            lock (DownloadOrderedDict)
                            {
                                DownloadOrderedDict.Remove(objectNumKey);
                            }
                            //数值为0KB/0KB 不会刷新需强制刷新
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                if (MainWind.expander_Download.IsExpanded && downloadItem.TotalBytes == 0)
                                {
                                    MainWind.lv_Download.Items.Refresh();
                                }
                            });
                        }
                    }
                    else
                    {
                        // An empty queue redraws the download list once, then parks until the
                        // event is signaled again.
                        IsWaitingDownload = true;
                        MainWind.Dispatcher.Invoke(() =>
                        {
                            MainWind.lv_Download.Items.Refresh();
                        });
                        AutoResetEventDownload.WaitOne();
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is logged and ends the loop by clearing IsBatchDownload.
                    LogUtil.Error(ex);
                    LocalSetting.IsBatchDownload = false;
                }
            }
        }

        /// <summary>
        /// 上传任务序列
        /// </summary>
        public static void UploadSequence()
        {
            // The same loop for UploadOrderedDict, with no lock around queue access. Its running
            // flag is IsBatchUpload, and failures are shown in a message box rather than only
            // logged.
            LocalSetting.IsBatchUpload = true;
            while (LocalSetting.IsBatchUpload)
            {
                try
                {
                    if (!CommonUtils.IsNetworkConnected())
                    {
                        IsWaitingUpload = true;
                        AutoResetEventUpload.WaitOne();
                    }
                    if (UploadOrderedDict != null && UploadOrderedDict.Count > 0)
                    {
                        IsWaitingUpload = false;
                        UploadItemModel uploadItem = UploadOrderedDict[0] as UploadItemModel;

                        // An item that is already uploading holds the head of the queue. The loop
                        // parks until AutoResetEventUpload is signaled and then checks again.
                        if (uploadItem.UploadTag == (int)UploadEnum.Uploading)//上传中状态,暂时不做处理再重新判断
                        {
                            IsWaitingUpload = true;
                            AutoResetEventUpload.WaitOne();
                            continue; 
                        }
                        // Uploaded, cancelled and failed entries are removed from the head, and
                        // the loop moves on.
                        if (uploadItem.UploadTag == (int)UploadEnum.Uploaded || uploadItem.UploadTag == (int)UploadEnum.Cancelled || uploadItem.UploadTag == (int)UploadEnum.Failed)
                        {
                            UploadOrderedDict.RemoveAt(0);
                            continue;
                        }

                        uploadItem.IsUploading = true;
                        // StartUpload blocks this thread; the spin that follows waits while
                        // IsWaitingUpload is raised, for example during ClearCache.
                        uploadItem.StartUpload();

                        while (IsWaitingUpload)
                        {
                            Thread.Sleep(200);
                        }

                        // The removal key joins the target folder's path numbers with commas, then
                        // the target, then the upload path name. It matches only an entry queued
                        // under that same form.
                        string uploadKey = string.Join(",", uploadItem.FilesUploadPathView.PathData.path_num) + "|" + uploadItem.FilesAddParam.target + "|" + uploadItem.FileUploadPathName;

                        if (UploadOrderedDict != null && UploadOrderedDict.Count > 0 && UploadOrderedDict.Contains(uploadKey))
                        {
                            UploadOrderedDict.Remove(uploadKey);
                        }
                    }
                    else
                    {
                        IsWaitingUpload = true;
                        AutoResetEventUpload.WaitOne();
                    }
                }
                catch (Exception ex)
                {
                    // The message box is opened from this worker thread, and then the loop ends.
                    // It runs again only when UploadSequence is called again.
                    LocalSetting.MessageBoxShow(ex);
                    LocalSetting.IsBatchUpload = false;
                }
            }
        }
    }
}
