/*
 * Tracks one server file that was downloaded into a local cache folder and sends the user's local
 * edits back to the server. RunFileWatcher watches the cached copy. Each write to it, or rename
 * onto its name, stamps EditTimeStamp and, for ReadWrite access, queues the item in the save list
 * window through UploadNotify. EditSaving then copies the file into a snapshot folder of its own
 * and asks NetworkFileChanged whether the server copy has moved on. It either uploads under
 * another name after asking the user (QuestSaveOther, UploadSaving) or uploads a new version in
 * place (UploadVersion), locking common-scope files around that upload. The result is kept in
 * _saveTag, FileChanged and UploadSaved, while the static LocalSetting holds the windows, the
 * upload cache dictionary and the paths all these methods share.
 */
using Newtonsoft.Json;
using Prism.Mvvm;
using TordaZa.Model.Common;
using TordaZa.Model.Parameters;
using TordaZa.Model.WebResult;
using TordaZa.Utils;
using TordaZa.View;
using TordaZa.View.WinView;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;

namespace TordaZa.ViewModel
{
    public class CacheFileInfoModel : BindableBase
    {
        /// <summary>
        /// Folder object that holds the file; NetworkFileChanged lists that folder and UploadSaving
        /// uploads into it, both together with PathData and ParentPathData.
        /// </summary>
        public string Dir_ObjectNum { get; set; }
        public string Dir_ObjectName { get; set; }

        /// <summary>
        /// Server id of the file: it picks the file out of folder listings, names the snapshot
        /// folder and file in EditSaving, and together with Target forms the UploadCacheListDic
        /// key.
        /// </summary>
        public string ObjectNum { get; set; }
        public string ObjectName { get; set; }
        /// <summary>
        /// Local name the watcher filters on; change and rename events for any other name are
        /// ignored.
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// Server folder of the file; its path_num and path_name go into every request below.
        /// </summary>
        public FilePath PathData { get; set; } = new FilePath();
        public FilePath ParentPathData { get; set; } = new FilePath();
        /// <summary>
        /// Scope sent with every request and used as the last folder of Upload_Path; the value
        /// common makes EditSaving lock the file around a version upload.
        /// </summary>
        public string Target { get; set; } = FileScopeEnum.home.ToString();
        /// <summary>
        /// Folder watched by RunFileWatcher; if it does not exist, no watcher is created.
        /// </summary>
        public String Downloaded_Path { get; set; } = "";
        /// <summary>
        /// Set by EditSaving and EditSaveAsOther to LocalFileCache/LocalFileUploadCacheDir/Target
        /// before each save.
        /// </summary>
        public String Upload_Path { get; set; } = "";
        public String Downloaded_Time { get; set; } = "";
        /// <summary>
        /// Server update time the local copy is based on; NetworkFileChanged compares it with the
        /// listing's update_time, and GetFileInfo moves it forward after a successful upload.
        /// </summary>
        public String Downloaded_UpdateTime { get; set; } = "";

        /// <summary>
        /// Holds an AccessEnum value as int; only ReadWrite lets a detected change queue an upload.
        /// </summary>
        public int Access { get; set; }
        public double Downloaded_Size { get; set; }
        public String LastWrite_Time { get; set; } = "";
        public double LastWrite_Size { get; set; }
        public FileSystemWatcher FileWatcher { get; set; }
        /// <summary>
        /// Set by the watcher handlers and cleared only when an upload of the latest edit succeeds
        /// or a cancelled save deletes the local copy.
        /// </summary>
        public bool FileChanged { get; set; }
        /// <summary>
        /// DateTime.Now ticks of the last detected change; EditSaving compares it with the value
        /// taken at snapshot time to find edits made while the upload ran.
        /// </summary>
        public String EditTimeStamp { get; set; } = "";

        /// <summary>
        /// Outcome of the last save attempt, reset to false at the start of each one.
        /// </summary>
        public bool UploadSaved { get; set; }

        /// <summary>
        /// Chunk size in bytes (50 KiB) used to stream the file body in UploadVersion.
        /// </summary>
        private readonly int _intReadBytes = 51200;

        /// <summary>
        /// Holds a SaveEnum value. The save methods write this field directly, which raises no
        /// property change, and then call RefressSaveListView to redraw the grid instead.
        /// </summary>
        private int _saveTag;

        public int SaveTag
        {
            get
            {
                return _saveTag;
            }
            set
            {
                _saveTag = value;
                RaisePropertyChanged("SaveTag");
            }
        }

        private String _saveTime;

        public String SaveTime
        {
            get
            {
                // A null value reads as an empty string, and that empty string is stored back.
                return _saveTime ?? (_saveTime = "");
            }
            set
            {
                _saveTime = value;
                RaisePropertyChanged("SaveTime");
            }
        }

        private String _saveMsg = "";

        public String SaveMsg
        {
            get
            {
                return _saveMsg;
            }
            set
            {
                SetProperty(ref _saveMsg, value);
            }
        }

        private bool _deleteSelection;

        public bool DeleteSelection
        {
            get
            {
                return _deleteSelection;
            }
            set
            {
                _deleteSelection = value;
                RaisePropertyChanged("DeleteSelection");
            }
        }

        public CacheFileInfoModel()
        {
        }

        /// <summary>
        /// Needs Downloaded_Path and FileName set first; each call creates a new watcher and
        /// replaces the one in FileWatcher.
        /// </summary>
        public void RunFileWatcher()
        {
            try
            {
                if (!Directory.Exists(Downloaded_Path))
                {
                    return;
                }
                // LastWrite reports content writes; FileName also reports renames, which
                // OnFileRenamed handles when the new name is the watched one.
                FileWatcher = new FileSystemWatcher()
                {
                    Path = Downloaded_Path,
                    NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName
                };
                FileWatcher.Filter = FileName;

                FileWatcher.IncludeSubdirectories = false;
                FileWatcher.Changed += OnFileChanged;
                FileWatcher.Renamed += OnFileRenamed;

                // Events start only once this is set and arrive on thread pool threads, which is
                // why the UI work that follows goes through Dispatcher.Invoke.
                FileWatcher.EnableRaisingEvents = true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// One save can raise several Changed events; UploadNotify does not re-queue an item that
        /// is already Waiting or Saving.
        /// </summary>
        public void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            try
            {
                if (e.Name != FileName)
                {
                    return;
                }
                // The file can be gone by the time the event is handled; then nothing is recorded.
                if (File.Exists(e.FullPath))
                {
                    FileInfo fileInfo = new FileInfo(e.FullPath);
                    // The invariant format keeps this text the same under any UI culture.
                    LastWrite_Time = fileInfo.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
                    LastWrite_Size = fileInfo.Length;
                    FileChanged = true;
                    // A fresh stamp on every event lets a running upload notice that the file
                    // changed after its snapshot was taken.
                    EditTimeStamp = DateTime.Now.Ticks.ToString();
                    // Files without ReadWrite access still record the change but are never queued
                    // for upload.
                    if ((int)AccessEnum.ReadWrite == Access)
                    {
                        UploadNotify(e.FullPath);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// e.Name is the new name, so this reacts to a file renamed onto FileName and records it
        /// exactly as OnFileChanged does.
        /// </summary>
        private void OnFileRenamed(object sender, RenamedEventArgs e)
        {
            try
            {
                if (e.Name != FileName)
                {
                    return;
                }
                if (File.Exists(e.FullPath))
                {
                    FileInfo fileInfo = new FileInfo(e.FullPath);
                    LastWrite_Time = fileInfo.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
                    LastWrite_Size = fileInfo.Length;
                    FileChanged = true;
                    EditTimeStamp = DateTime.Now.Ticks.ToString();
                    if ((int)AccessEnum.ReadWrite == Access)
                    {
                        UploadNotify(e.FullPath);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Marks this item PreWaiting in the save list, then makes sure the list window and the
        /// main window's save list button are shown.
        /// </summary>
        private void UploadNotify(string fullPath)
        {
            try
            {
                LocalSetting.IsShowSaveList = true;
                // An item already Waiting or Saving is not queued again; a running EditSaving
                // re-queues it itself if the stamp moved during the upload.
                if ((int)SaveEnum.Waiting == _saveTag || (int)SaveEnum.Saving == _saveTag)
                {
                    return;
                }
                _saveTag = (int)SaveEnum.PreWaiting;
                _saveTime = CommonUtils.GetNowString("yyyy-MM-dd HH:mm:ss");
                RefressSaveListView();
                OpenSaveListView();
                // btn_SaveList belongs to the main window, so it must be changed on that window's
                // dispatcher thread.
                LocalSetting.MainWind.Dispatcher.Invoke(new Action(delegate
                {
                    LocalSetting.MainWind.btn_SaveList.Visibility = Visibility.Visible;
                }));
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Adds this item to the open save list window, or opens that window when none is showing.
        /// </summary>
        private void OpenSaveListView()
        {
            try
            {
                // The list is changed on the UI thread; an item already present is not added
                // twice, and new items go to the top.
                if (LocalSetting.CacheFilesEditUploadView.IsShow)
                {
                    LocalSetting.MainWind.Dispatcher.Invoke(new Action(delegate
                    {
                        try
                        {
                            if (!LocalSetting.CacheFilesEditUploadView.FilesEditUploadWind._saveListView._saveItemList.Contains(
                                    this))
                            {
                                LocalSetting.CacheFilesEditUploadView.FilesEditUploadWind._saveListView._saveItemList
                                    .Insert(0, this);
                            }
                        }
                        catch
                        {
                            // Failures while adding are swallowed, and the item then does not
                            // appear in the list.
                            return;
                        }

                    }));
                    return;
                }

                // IsShow is set before the window exists, so calls arriving in the meantime take
                // the branch above instead of opening a second window.
                LocalSetting.CacheFilesEditUploadView.IsShow = true;
                // ShowDialog blocks until the window closes; invoking it from a pool task keeps
                // that wait off the calling thread while the dialog itself runs on the UI thread.
                Task.Factory.StartNew(new Action(delegate
                {
                    try
                    {
                        LocalSetting.MainWind.Dispatcher.Invoke(new Action(delegate
                        {
                            try
                            {
                                // The content cover is always closed and IsShow reset in the
                                // finally, even if creating or showing the window fails.
                                LocalSetting.ShowContentCover();
                                LocalSetting.CacheFilesEditUploadView.FilesEditUploadWind = new FilesEditUploadWin();
                                LocalSetting.CacheFilesEditUploadView.FilesEditUploadWind.ShowDialog();
                                LocalSetting.CacheFilesEditUploadView.IsShow = false;
                                // ShowDialog has returned, meaning the window was closed, so the
                                // main window is brought back to the front.
                                LocalSetting.MainWind.Activate();
                            }
                            catch (Exception ex)
                            {
                                LogUtil.Error(ex);
                            }
                            finally
                            {
                                LocalSetting.CacheFilesEditUploadView.IsShow = false;
                                LocalSetting.CloseContentCover();
                            }
                        }));
                    }
                    catch
                    {
                        LocalSetting.CacheFilesEditUploadView.IsShow = false;
                    }


                }));
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Redraws the save list grid so it picks up the directly written _saveTag and _saveTime;
        /// does nothing when the window is not showing.
        /// </summary>
        private void RefressSaveListView()
        {
            try
            {
                if (LocalSetting.CacheFilesEditUploadView.IsShow)
                {

                    LocalSetting.CacheFilesEditUploadView.FilesEditUploadWind.Dispatcher.Invoke(new Action(
                        delegate
                        {
                            LocalSetting.CacheFilesEditUploadView.FilesEditUploadWind.dg_EditUpload.Items.Refresh();

                        }));
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Uploads the edited file at fullPath. Being async void, it returns to its caller at the
        /// first await, and its result can be seen only through SaveTag, UploadSaved and
        /// FileChanged.
        /// </summary>
        public async void EditSaving(String fullPath)
        {
            UploadSaved = false;
            string cacheTimeStamp = "";
            try
            {
                // All file and network work runs on a pool thread; dialogs and toasts inside it
                // are marshalled back with Dispatcher.Invoke.
                await Task.Factory.StartNew(
               new Action(delegate
               {
                   Upload_Path = Path.Combine(LocalSetting.LocalFileCache, LocalSetting.LocalFileUploadCacheDir, Target);
                   // Each save gets its own folder named from ObjectNum and the current ticks; for
                   // ObjectNum 42 and ObjectName plan.xlsx the snapshot is
                   // Upload_Path/42_ticks/42.xlsx.
                   String filevisionDir = Path.Combine(Upload_Path, ObjectNum + "_" + DateTime.Now.Ticks.ToString());
                   string extensionName = Path.GetExtension(ObjectName);
                   String saveFilePathName = Path.Combine(filevisionDir, ObjectNum + extensionName);
                   // Uploading a copy lets the user keep editing the cached file; this folder is
                   // removed again in the finally below.
                   CommonUtils.CreateDirectory(filevisionDir);
                   try
                   {
                       string backupName;
                       // A changed or missing server copy means the edit is not simply written
                       // over it; the user is asked whether to upload it under backupName.
                       if (NetworkFileChanged(ObjectName, out backupName))
                       {
                           Boolean tryAgain = true;
                           while (tryAgain)
                           {
                               try
                               {
                                   // The dialog runs on the UI thread while this pool thread waits
                                   // for the answer.
                                   int result = QuestSaveOther(backupName);
                                   if (result == (int)MessageBoxResultType.OK)
                                   {
                                       if (!CommonUtils.CopyFile(fullPath, saveFilePathName, true))
                                       {
                                           // Leaving the delegate here still runs the finally,
                                           // which marks the item Failed.
                                           return;
                                       }

                                       // The stamp is read after the copy, so it identifies the
                                       // edit that the snapshot contains.
                                       cacheTimeStamp = EditTimeStamp;
                                       _saveTag = (int)SaveEnum.Saving;
                                       RefressSaveListView();
                                       UploadSaved = UploadSaving(ObjectName, saveFilePathName, backupName);
                                       tryAgain = false;
                                       break;
                                   }
                                   // Cancel on a conflict deletes the local edit and stops
                                   // watching it; cancel on a file missing from the server only
                                   // marks the item Cancelled and keeps the file.
                                   if (result == (int)MessageBoxResultType.Cancel)
                                   {
                                       if (ObjectName != backupName)
                                       {
                                           if (CommonUtils.DeleteFile(fullPath))
                                           {
                                               FileChanged = false;
                                               FileWatcher.EnableRaisingEvents = false;
                                               _saveTag = (int)SaveEnum.Cancelled;
                                           }
                                           else
                                           {
                                               LocalSetting.MainWind.Dispatcher.Invoke(new Action(delegate
                                               {
                                                   new MessageBoxCustomWin(null, LocalSetting.GetLanguageResources("Msg_DeletionFailed").Replace("\\n", "\n"), "",
                                                           MessageBoxButtonEnum.OK, "", "")
                                                   { ShowInTaskbar = true }.ShowDialog();
                                               }));
                                               // A failed delete shows a message and then asks the
                                               // user again.
                                               continue;
                                           }
                                       }
                                       else
                                       {
                                           _saveTag = (int)SaveEnum.Cancelled;
                                       }
                                   }
                                   else
                                   {
                                       // Any other answer is treated as a cancel.
                                       _saveTag = (int)SaveEnum.Cancelled;
                                   }
                               }
                               catch
                               {
                                   // An exception ends the loop; the finally then records the item
                                   // as Failed unless it was already Cancelled.
                                   tryAgain = false;
                               }
                               // Only the continue above repeats the loop; every other path ends
                               // after one pass.
                               tryAgain = false;
                           }
                       }
                       else if (CommonUtils.CopyFile(fullPath, saveFilePathName, true))
                       {
                           // The server copy is unchanged, so the snapshot is sent as a new
                           // version of the same object.
                           cacheTimeStamp = EditTimeStamp;
                           _saveTag = (int)SaveEnum.Saving;
                           RefressSaveListView();

                           var IsCanUpload = true;
                           // Common-scope files are locked before the upload; a refused lock skips
                           // the upload and shows the server's message, or -1 when none came back.
                           if (FileScopeEnum.common.ToString().Equals(Target))
                           {
                               var strlockResult = FileLock("lock");
                               if (!"true".Equals(strlockResult))
                               {
                                   var strToastMessage = !string.IsNullOrEmpty(strlockResult) ? strlockResult : "-1";
                                   ToastMsgShow(strToastMessage);
                                   IsCanUpload = false;
                               }
                           }

                           if (IsCanUpload)
                           {
                               // UploadVersion streams the snapshot with a PUT and deletes its
                               // folder afterwards.
                               UploadSaved = UploadVersion(saveFilePathName);
                               if (FileScopeEnum.common.ToString().Equals(Target))
                               {
                                   // The unlock runs whether or not the upload succeeded, and its
                                   // result is ignored.
                                   FileLock("unlock");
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
                       // FileChanged is cleared only if no newer edit was recorded since the
                       // snapshot; otherwise the file still holds unsent changes.
                       if (UploadSaved && cacheTimeStamp.Equals(EditTimeStamp))
                       {
                           FileChanged = false;
                       }

                       // Saved on success; otherwise Failed, except that Cancelled is kept when
                       // the user chose it.
                       if (UploadSaved)
                       {
                           _saveTag = (int)SaveEnum.Saved;
                       }
                       else
                       {
                           if (SaveTag != (int)SaveEnum.Cancelled)
                           {
                               _saveTag = (int)SaveEnum.Failed;
                           }
                       }

                       //界面刷新以显示状态
                       RefressSaveListView();

                       // Removes the snapshot folder on the paths where no upload helper has
                       // already deleted it.
                       CommonUtils.DeleteDirectory(filevisionDir);
                   }


               }));
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                // A stamp different from the snapshot's means the file changed during the save, so
                // the item is queued again; cacheTimeStamp stays empty when no snapshot was taken,
                // so a failed copy after a recorded edit also re-queues it.
                if (SaveTag != (int)SaveEnum.Cancelled && !cacheTimeStamp.Equals(EditTimeStamp))
                {
                    UploadNotify(fullPath);
                }
            }

        }

        /// <summary>
        /// Synchronous form of EditSaving that acts only when the server copy changed. It returns
        /// true once a copy was taken and its upload attempted, even if the upload failed. The
        /// local edit is deleted only after the upload succeeded.
        /// </summary>
        public bool EditSaveAsOther(String fullPath)
        {
            UploadSaved = false;
            String cacheTimeStamp = "";
            // Paths are built as in EditSaving, but the folder is only created once the user
            // agrees to upload.
            Upload_Path = Path.Combine(LocalSetting.LocalFileCache, LocalSetting.LocalFileUploadCacheDir, Target);
            String filevisionDir = Path.Combine(Upload_Path, ObjectNum + "_" + DateTime.Now.Ticks.ToString());
            try
            {
                string backupName;
                if (NetworkFileChanged(ObjectName, out backupName))
                {
                    Boolean tryAgain = true;
                    while (tryAgain)
                    {
                        try
                        {
                            int result = QuestSaveOther(backupName);
                            if (result == (int)MessageBoxResultType.OK)
                            {
                                String extensionName = Path.GetExtension(ObjectName);
                                String saveFilePathName = Path.Combine(filevisionDir, ObjectNum + extensionName);
                                CommonUtils.CreateDirectory(filevisionDir);
                                if (CommonUtils.CopyFile(fullPath, saveFilePathName, true))
                                {
                                    cacheTimeStamp = EditTimeStamp;
                                    _saveTag = (int)SaveEnum.Saving;
                                    // Unlike EditSaving, this opens or fills the save list window
                                    // rather than only refreshing it.
                                    OpenSaveListView();
                                    UploadSaved = UploadSaving(ObjectName, saveFilePathName, backupName);
                                    if (UploadSaved)
                                    {
                                        CommonUtils.DeleteFile(fullPath);
                                    }
                                    tryAgain = false;
                                    // The return still runs the finally, which sets the status and
                                    // removes the snapshot folder.
                                    return true;
                                }

                            }
                            else if (result == (int)MessageBoxResultType.Cancel)
                            {
                                // Same cancel handling as EditSaving: delete the local edit on a
                                // conflict and ask again after a failed delete, or just mark
                                // Cancelled when the server file is missing.
                                if (ObjectName != backupName)
                                {
                                    if (CommonUtils.DeleteFile(fullPath))
                                    {
                                        FileChanged = false;
                                        FileWatcher.EnableRaisingEvents = false;
                                        _saveTag = (int)SaveEnum.Cancelled;
                                    }
                                    else
                                    {
                                        LocalSetting.MainWind.Dispatcher.Invoke(new Action(delegate
                                        {
                                            new MessageBoxCustomWin(null, LocalSetting.GetLanguageResources("Msg_DeletionFailed").Replace("\\n", "\n"), "",
                                                    MessageBoxButtonEnum.OK, "", "")
                                            { ShowInTaskbar = true }.ShowDialog();
                                        }));
                                        continue;
                                    }
                                }
                                else
                                {
                                    _saveTag = (int)SaveEnum.Cancelled;
                                }
                            }
                            else
                            {
                                _saveTag = (int)SaveEnum.Cancelled;
                            }
                        }
                        catch
                        {
                            tryAgain = false;
                        }
                        tryAgain = false;
                    }
                }

                // Reached when the server copy is unchanged, when the copy fails, or after a
                // cancel.
                return false;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return false;
            }
            finally
            {
                if (UploadSaved && cacheTimeStamp.Equals(EditTimeStamp))
                {
                    FileChanged = false;
                }

                if (UploadSaved)
                {
                    _saveTag = (int)SaveEnum.Saved;
                }
                else
                {
                    if (SaveTag != (int)SaveEnum.Cancelled)
                    {
                        _saveTag = (int)SaveEnum.Failed;
                    }
                }

                //界面刷新以显示状态
                RefressSaveListView();

                CommonUtils.DeleteDirectory(filevisionDir);
            }


        }

        /// <summary>
        /// 判断服务器是否有修改
        /// </summary>
        private bool NetworkFileChanged(String fileName, out string backupName)
        {
            backupName = "";
            try
            {

                // Lists the parent folder; a failed, empty or unreadable listing returns false, so
                // the caller then uploads the edit as a plain new version.
                var filelistResult = APIFunc.GetFilelist(
                    new PathViewModel() { ParentPathData = ParentPathData, PathData = PathData, ObjectNum = this.Dir_ObjectNum, ObjectName = this.Dir_ObjectName },
                    this.Target, default(FileListPageCondition));
                if (filelistResult != null && filelistResult.access_status != null && filelistResult.access_status.success && filelistResult.filelist.content != null
                    && filelistResult.filelist.content.Count > 0)
                {
                    // The file is matched by ObjectNum rather than by name, so it is still found
                    // after a rename on the server.
                    var serverMatches = filelistResult.filelist.content.Where(x => x.object_num == ObjectNum).ToList();
                    if (serverMatches != null && serverMatches.Count > 0)
                    {
                        // Equal update times mean the server still holds the version that was
                        // downloaded, so false is returned.
                        if (Downloaded_UpdateTime != serverMatches[0].update_time)
                        {
                            var fileNamePrefix = Path.GetFileNameWithoutExtension(fileName);
                            var extendExtension = Path.GetExtension(fileName);

                            var count = filelistResult.filelist.content.Count;
                            // Picks the first name prefix(n)extension, with n running from 1 up to
                            // the listing count, that no folder entry uses; for plan.xlsx with
                            // plan(1).xlsx present the result is plan(2).xlsx.
                            for (int i = 0; i < count; i++)
                            {
                                var fileNameTemp = fileNamePrefix + string.Format("({0})", i + 1) + extendExtension;
                                var sameNameList = filelistResult.filelist.content.Where(x => x.name == fileNameTemp).ToList();
                                if (sameNameList == null || sameNameList.Count == 0)
                                {
                                    backupName = fileNameTemp;
                                    return true;
                                }
                            }
                            // Fallback for when every candidate up to the listing count is taken.
                            backupName = fileNamePrefix + string.Format("({0})", count) + extendExtension;
                            return true;
                        }
                    }
                    else
                    {
                        // The file no longer appears on the server, so it is offered for upload
                        // under its own name; callers recognise this case by backupName being
                        // equal to ObjectName.
                        backupName = fileName;
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return false;
        }

        /// <summary>
        /// Shows the save question on the UI thread and blocks the caller until it is answered;
        /// returns the dialog's ResultType, or 0 if showing it throws.
        /// </summary>
        private int QuestSaveOther(string backupName)
        {
            int saveAsOther = 0;
            try
            {
                LocalSetting.MainWind.Dispatcher.Invoke(new Action(delegate
                {
                    string message = "";
                    string buttonLeftString = "";
                    string buttonRightString = "";
                    // backupName equal to ObjectName means the file is missing on the server, so
                    // the text offers saving it as new with Yes and No; otherwise it offers saving
                    // under the other name or cancelling.
                    if (backupName.Equals(ObjectName))
                    {
                        // The resource strings hold a literal backslash-n, which is turned here
                        // into real line breaks.
                        message = ObjectName + "\n" + LocalSetting.GetLanguageResources("Msg_SaveAsNew").Replace("\\n", "\n");
                        buttonLeftString = LocalSetting.GetLanguageResources("Btn_Msg_Yes");
                        buttonRightString = LocalSetting.GetLanguageResources("Btn_Msg_No");
                    }
                    else
                    {
                        message = ObjectName + "\n" + LocalSetting.GetLanguageResources("Msg_SaveAsOther").Replace("\\n", "\n");
                        buttonLeftString = LocalSetting.GetLanguageResources("Btn_SaveAsOther");
                        buttonRightString = LocalSetting.GetLanguageResources("Btn_SaveCancel");
                    }

                    Window parentWind;
                    // The dialog is owned by the save list window when that window is open, so it
                    // appears above it.
                    if (LocalSetting.CacheFilesEditUploadView.IsShow
                        && LocalSetting.CacheFilesEditUploadView.FilesEditUploadWind != null)
                    {
                        parentWind = LocalSetting.CacheFilesEditUploadView.FilesEditUploadWind;
                    }
                    else
                    {
                        parentWind = LocalSetting.MainWind;
                    }

                    var saveAsMessageBox = new MessageBoxCustomWin(parentWind, message, "",
                        MessageBoxButtonEnum.None, buttonLeftString, buttonRightString)
                    {
                        ShowInTaskbar = true
                    };
                    saveAsMessageBox.ShowDialog();
                    saveAsOther = saveAsMessageBox.ResultType;
                }));
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return saveAsOther;
        }

        /// <summary>
        /// Returns the string true on success, the server's message on a refusal, and an empty
        /// string when no status came back or the call threw; callers compare against the string
        /// true.
        /// </summary>
        private String FileLock(string operationType)
        {
            try
            {
                var result = APIFunc.FileLock(new FileLockParameters()
                {
                    target = this.Target,
                    object_num = ObjectNum,
                    object_name = ObjectName,
                    path_num = PathData.path_num,
                    path_name = PathData.path_name,
                    operation_type = operationType
                },
                    this.Target);
                if (result != null && result.access_status != null)
                {
                    if (result.access_status.success)
                    {
                        return "true";
                    }

                    return result.access_status.message;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return "";
        }

        /// <summary>
        /// Uses the same result convention as FileLock, for a version request on this file.
        /// </summary>
        private String FileVersion()
        {
            try
            {
                var result = APIFunc.FileVersion(new VersionParameters()
                {
                    target = this.Target,
                    path_num = PathData.path_num,
                    path_name = PathData.path_name,
                    object_num = this.ObjectNum,
                    object_name = ObjectName
                }, this.Target);
                if (result != null && result.access_status != null)
                {
                    if (result.access_status.success)
                    {
                        return "true";
                    }

                    return result.access_status.message;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return "";
        }

        /// <summary>
        /// Uploads the snapshot as a new file named backupName (or objectName when backupName is
        /// empty) through an UploadItemModel registered in UploadCacheListDic, and reports whether
        /// its UploadTag ended at 2.
        /// </summary>
        private bool UploadSaving(String objectName, String uploadFilePathName, String backupName)
        {
            String strToastMessage = "";
            try
            {

                // One cache entry per object and scope, for example 42|home.
                var itemModelKey = ObjectNum + "|" + Target;
                if (LocalSetting.UploadCacheListDic != null && LocalSetting.UploadCacheListDic.Count > 0)
                {
                    if (LocalSetting.UploadCacheListDic.ContainsKey(itemModelKey))
                    {
                        var uploadModelHash = LocalSetting.UploadCacheListDic[itemModelKey];
                        // An entry for the same snapshot path still marked IsUploading has that
                        // flag cleared; this thread then waits up to 30 polls of 500 ms, 15
                        // seconds in all, while its UploadTag is 1, before removing the entry.
                        if (uploadModelHash != null && uploadModelHash.FileUploadPathName == uploadFilePathName && uploadModelHash.IsUploading)
                        {
                            uploadModelHash.IsUploading = false;
                            for (int i = 0; uploadModelHash.UploadTag == 1 && i < 30; i++)
                            {
                                Thread.Sleep(500);
                            }
                            LocalSetting.UploadCacheListDic.Remove(itemModelKey);
                        }
                    }
                }

                if (File.Exists(uploadFilePathName))
                {
                    var fileInfo = new FileInfo(uploadFilePathName);
                    var extensionStr = fileInfo.Extension;
                    // FileInfo.Extension includes the dot and the request takes it without, so
                    // .xlsx becomes xlsx.
                    if (extensionStr.StartsWith("."))
                    {
                        extensionStr = extensionStr.Substring(1);
                    }

                    PathViewModel filesUploadPathView = new PathViewModel()
                    {
                        ParentPathData = this.ParentPathData,
                        PathData = this.PathData,
                        ObjectNum = Dir_ObjectNum,
                        ObjectName = Dir_ObjectName,
                        Access = Access
                    };

                    var param = new FilesAddParameters()
                    {
                        version = "",
                        target = this.Target,
                        path_num = this.PathData.path_num,
                        path_name = this.PathData.path_name,
                        upload_filelist = new List<FileListAdd>()
                        {
                            new FileListAdd()
                            {
                                name = string.IsNullOrEmpty(backupName)?objectName:backupName,
                                extension=extensionStr,
                                size=fileInfo.Length,
                                overwrite_flag=1
                            }
                        }
                    };

                    UploadItemModel uploadItemModel = new UploadItemModel()
                    {
                        UploadTag = 0,
                        OverUpload = true,
                        FilesAddParam = param,
                        Dir_Object_Num = this.Dir_ObjectNum,
                        FilesUploadPathView = filesUploadPathView,
                        FileUploadPathName = uploadFilePathName,
                        TotalBytes = fileInfo.Length,
                        IsUploading = false
                    };
                    uploadItemModel.FileName = string.IsNullOrEmpty(backupName) ? objectName : backupName;
                    uploadItemModel.Size = CommonUtils.FileSizeConvert(fileInfo.Length);
                    uploadItemModel.UpdatedTime = fileInfo.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
                    uploadItemModel.FileType = "file";
                    uploadItemModel.TaskId = Guid.NewGuid().ToString() + "-" + DateTime.Now.Ticks.ToString();
                    uploadItemModel.Base_Path_Num = PathData?.path_num;

                    // The entry is stored before StartUpload, so a later save for the same key can
                    // find it in the check above.
                    LocalSetting.UploadCacheListDic[itemModelKey] = uploadItemModel;
                    uploadItemModel.IsUploading = true;
                    uploadItemModel.StartUpload();
                    // UploadTag is read as soon as StartUpload returns; 2 counts as success, 6 as
                    // a failure without a toast, and any other value shows UploadMsg or -1.
                    if (uploadItemModel.UploadTag == 2)
                    {
                        if (string.IsNullOrEmpty(backupName))
                        {
                            // Only an upload under the original name refreshes the download
                            // baseline, so the next NetworkFileChanged compares against the
                            // uploaded version.
                            GetFileInfo();
                        }
                        return true;
                    }
                    else if (uploadItemModel.UploadTag != 6)
                    {
                        strToastMessage = !string.IsNullOrEmpty(uploadItemModel.UploadMsg) ? uploadItemModel.UploadMsg : "-1";
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                strToastMessage = "-1";
                LogUtil.Error(ex);
                return false;
            }
            finally
            {
                try
                {
                    // The toast and the removal of the snapshot folder run on every exit, and
                    // failures inside them are ignored.
                    if (!string.IsNullOrEmpty(strToastMessage))
                    {
                        ToastMsgShow(strToastMessage);
                    }
                    var fileInfo = new FileInfo(uploadFilePathName);
                    CommonUtils.DeleteDirectory(fileInfo.Directory.FullName);
                }
                catch
                {
                    //ignore
                }
            }
        }

        /// <summary>
        /// Reloads this object's size and update time from the server as the new baseline for
        /// NetworkFileChanged; when the request fails it returns false and leaves both unchanged.
        /// </summary>
        private bool GetFileInfo()
        {
            try
            {
                var filelistResult = APIFunc.GetFileInfo(new FileInfoRequestModel()
                {
                    target = this.Target,
                    path_num = this.PathData.path_num,
                    path_name = this.PathData.path_name,
                    object_num = ObjectNum,
                    object_name = ObjectName,
                    operation_origin = "",
                    version = ""
                }, true);
                if (filelistResult != null && filelistResult.file_attribute != null && filelistResult.access_status.success)
                {
                    Downloaded_Size = filelistResult.file_attribute.size;
                    Downloaded_UpdateTime = filelistResult.file_attribute.updated_date;
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return false;
        }

        /// <summary>
        /// Sends the snapshot as a new version of the same object with an HTTP PUT, returning true
        /// only when the server's JSON status code equals the success code.
        /// </summary>
        private bool UploadVersion(String uploadFilePathName)
        {
            string msgToast = "";
            try
            {
                FileInfo fileInfoTemp = new FileInfo(uploadFilePathName);
                var versionParam = new VersionParameters()
                {
                    target = this.Target,
                    path_num = this.PathData.path_num,
                    path_name = this.PathData.path_name,
                    object_num = ObjectNum,
                    object_name = ObjectName,
                    size = fileInfoTemp.Length,
                    version = ""
                };

                var argPairs = "";
                // Each public instance property of VersionParameters becomes a query pair, its
                // value turned into text by JsonUtil and URL-encoded; a null result is sent as an
                // empty value.
                foreach (var property in versionParam.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    string value = JsonUtil.Object2JsonString((property.GetValue(versionParam, null))) ?? "";
                    argPairs += (argPairs == "" ? "" : "&") + property.Name + "=" + HttpUtility.UrlEncode(value);
                }

                // HttpUtility.UrlEncode writes a space as + and a literal + as %2b, so this swap
                // only changes spaces, which become %20.
                argPairs = argPairs.Replace("+", "%20");
                // LocalSetting.BaseUrl is a format string whose {0} receives the path and the
                // query.
                var strUrl = string.Format(LocalSetting.BaseUrl, "version?" + argPairs);

                // FileShare.ReadWrite lets the snapshot be read even while another handle has it
                // open for writing.
                using (var oFileStream = File.Open(uploadFilePathName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    var objRequest = (HttpWebRequest)WebRequest.Create(strUrl);
                    objRequest.Proxy = APIFunc.GetProxy();
                    // The whole request may take up to 2 hours (7,200,000 ms), while each write to
                    // the request stream gets its own 5-minute limit below.
                    objRequest.Timeout = 2 * 60 * 60 * 1000;
                    objRequest.Method = "PUT";
                    objRequest.ProtocolVersion = HttpVersion.Version11;
                    // 创建表单类型内容头
                    string mimeType = MimeMapping.GetMimeMapping(ObjectName);
                    if (string.IsNullOrWhiteSpace(mimeType))
                    {
                        mimeType = "multipart/form-data";
                    }
                    // The type comes from ObjectName's extension and falls back to
                    // multipart/form-data; the body is the raw file bytes, and the boundary is the
                    // current tick count.
                    objRequest.ContentType = mimeType + "; boundary=" + Environment.TickCount.ToString();
                    objRequest.ContentLength = oFileStream.Length;
                    // With buffering off and ContentLength set, the body is streamed in
                    // _intReadBytes chunks instead of being held in memory.
                    objRequest.AllowWriteStreamBuffering = false;
                    objRequest.AllowAutoRedirect = true;
                    objRequest.UserAgent = "Mozilla/5.0 (compatible; MSIE 10.0; Windows NT 6.2; WOW64; Trident/6.0)";
                    objRequest.Accept = "text/html, application/xhtml+xml, */*";

                    using (var reqStream = objRequest.GetRequestStream())
                    {
                        reqStream.WriteTimeout = 5 * 60 * 1000;
                        byte[] buffer = new byte[_intReadBytes];
                        int size;
                        long totalReaded = 0;
                        // Copies the file in chunks of up to 51,200 bytes, flushing after each
                        // one, until Read returns 0.
                        while ((size = oFileStream.Read(buffer, 0, _intReadBytes)) > 0)
                        {
                            reqStream.Write(buffer, 0, size);
                            totalReaded += size;
                            oFileStream.Position = totalReaded;
                            reqStream.Flush();
                        }
                    }

                    string responseResult = "";
                    HttpWebResponse response;
                    try
                    {
                        response = (HttpWebResponse)objRequest.GetResponse();
                    }
                    catch (WebException ex)
                    {
                        // A timeout fails with the exception text as the toast; other web errors
                        // still carry a response whose body can hold the server's status, so it is
                        // read like a normal one.
                        if (ex.Status == WebExceptionStatus.Timeout)
                        {
                            msgToast = ex.Message;
                            return false;
                        }
                        response = (HttpWebResponse)ex.Response;
                    }
                    // A null response, an empty body, or a body without a status code all end in
                    // the -1 toast below.
                    if (response != null)
                    {
                        var stream = response.GetResponseStream();
                        if (stream != null)
                        {
                            using (var reader = new StreamReader(stream))
                            {
                                responseResult = reader.ReadToEnd();
                            }
                        }
                        response.Close();
                        if (!string.IsNullOrEmpty(responseResult))
                        {
                            JsonResultStatus jsonResult =
                                (JsonResultStatus)JsonUtil.Json2Object(responseResult, typeof(JsonResultStatus));
                            if (jsonResult != null)
                            {
                                if (jsonResult.result != null)
                                {
                                    if (jsonResult.result.access_status.code != null)
                                    {
                                        var code = jsonResult.result.access_status.code.ToString();
                                        // The code is compared as text with the success value; on
                                        // success the baseline is refreshed so the next
                                        // NetworkFileChanged sees this version.
                                        if (code == ((int)WebAPIHelper.ResultCodeEnum.success).ToString())
                                        {
                                            GetFileInfo();
                                            return true;
                                        }
                                        else
                                        {
                                            msgToast = jsonResult.result.access_status.message;
                                            return false;
                                        }

                                    }
                                }
                            }
                        }
                    }
                    msgToast = "-1";
                }
            }
            catch (Exception ex)
            {
                msgToast = "-1";
                LogUtil.Error(ex);
            }
            finally
            {
                try
                {
                    // As in UploadSaving, the toast and the removal of the snapshot folder run on
                    // every path, including the early returns above.
                    if (!string.IsNullOrEmpty(msgToast))
                    {
                        ToastMsgShow(msgToast);
                    }
                    var fileInfo = new FileInfo(uploadFilePathName);
                    CommonUtils.DeleteDirectory(fileInfo.Directory.FullName);
                }
                catch
                {
                    //ignore
                }
            }
            // Reached after the -1 fallback or a caught exception.
            return false;
        }

        /// <summary>
        /// -1 is the generic failure marker: with no network it is replaced by the
        /// network-unconnected text, otherwise it is passed on unchanged.
        /// </summary>
        public void ToastMsgShow(string message, bool isErrorMsg = true)
        {
            try
            {
                if ("-1".Equals(message) && !CommonUtils.IsNetworkConnected())
                {
                    message = LocalSetting.GetLanguageResources("Msg_NetworkUnConnected");
                }

                // The toast goes to the save list window while it is open and to the main window
                // otherwise, each on its own dispatcher thread.
                if (LocalSetting.CacheFilesEditUploadView.IsShow)
                {
                    LocalSetting.CacheFilesEditUploadView.FilesEditUploadWind.Dispatcher.Invoke(new Action(delegate
                    {
                        LocalSetting.CacheFilesEditUploadView.FilesEditUploadWind.ToastMessageShow(message, isErrorMsg, 3000);
                    }));
                }
                else
                {
                    LocalSetting.MainWind.Dispatcher.Invoke(new Action(delegate
                    {
                        LocalSetting.ToastMessageShow(message, isErrorMsg, 3000);
                    }));
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
    }

}
