/*
 * Drives a window that queues local files and folders for upload to one target path and shows
 * their progress. Paths from the constructor or the file picker become UploadItemModel entries,
 * held both in the shared LocalSetting.UploadOrderedDict (keyed by path numbers, target and local
 * path) and in the view's UploadItemList bound to the grid. Upload work is left to
 * LocalSetting.UploadSequence, started on a background task and signalled through
 * LocalSetting.AutoResetEventUpload, while RefreshUI polls once per tick to reorder finished rows
 * and update the overall progress bar. Items created with tag 7 wait for the Upload button to
 * switch them to 0; any other waiting value starts as soon as the window loads.
 */
using MaterialDesignThemes.Wpf;
using TordaZa.Model.Parameters;
using TordaZa.Model.WebResult;
using TordaZa.Style.ControlEx;
using TordaZa.Utils;
using TordaZa.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Button = System.Windows.Controls.Button;

namespace TordaZa.View.WinView
{
    /// <summary>
    /// filesuploadwin.xaml 的交互逻辑
    /// </summary>
    public partial class FilesUploadWin : Window
    {
        /// <summary>
        /// View model behind DataContext; its UploadItemList is the grid's item source and its
        /// UploadProgress feeds the overall bar.
        /// </summary>
        private FilesUploadView _filesUploadView;
        /// <summary>
        /// Paths handed in by the constructor, expanded into queue items once, when the window
        /// loads.
        /// </summary>
        private List<string> _fileNames;
        /// <summary>
        /// Destination folder for the paths given to the constructor and the file picker; its
        /// path_num is also stamped on every item as Base_Path_Num.
        /// </summary>
        private PathViewModel _pathView;
        private string _target;
        /// <summary>
        /// Initial UploadTag for constructor items: 7 keeps them until the Upload button is
        /// pressed, any other value makes InitUpload start uploading at once.
        /// </summary>
        private int _waiting;
        private bool _overUpload;
        /// <summary>
        /// Guards RefreshUI so only one polling loop runs; clearing it from the UI thread also ends
        /// a running loop at its next pass.
        /// </summary>
        private bool _isRefreshingItem = false;
        /// <summary>
        /// Set before any close the code asks for itself, so Window_Closing does not block it as a
        /// close during an unfinished upload.
        /// </summary>
        private bool _closeUploadWin = false;
        /// <summary>
        /// Identifier shared by every item this window creates, built in the constructor from a new
        /// GUID plus the current tick count.
        /// </summary>
        private string _taskId = "";
        /// <summary>
        /// 进度条委托对象
        /// </summary>           
        private delegate void UpdateProgressBarDelegate(DependencyProperty dp, Object value);

        /// <summary>
        /// waiting defaults to 7, the upload-button mode, so items wait for Btn_Upload_Click;
        /// overUpload is copied onto every item this window creates.
        /// </summary>
        public FilesUploadWin(string[] fileNames, PathViewModel pathView, string target, int waiting = 7, bool overUpload = false)
        {
            InitializeComponent();
            // Built once per window, so items from the constructor and from later file picks all
            // share the same TaskId.
            _taskId = Guid.NewGuid().ToString() + "-" + DateTime.Now.Ticks.ToString();
            // ToList throws when fileNames is null, so callers must pass an array, which may be
            // empty.
            _fileNames = fileNames.ToList();
            _pathView = pathView;
            _target = target;
            _waiting = waiting;
            _overUpload = overUpload;
            _filesUploadView = new FilesUploadView();
            // Set before Loaded fires, so InitUpload can fill UploadItemList and the grid shows
            // each item as it is added.
            DataContext = _filesUploadView;
            // Owning the window to the main window keeps it above that window; Window_Closed
            // activates the main window again.
            Owner = LocalSetting.MainWind;
        }

        //首页加载
        private void FilesUploadWin_Loaded(object sender, RoutedEventArgs e)
        {
            // All queue setup waits for Loaded, so the named controls used by InitUpload already
            // exist.
            InitUpload();
        }

        /// <summary>
        /// 初始化上传
        /// </summary>
        private void InitUpload()
        {
            // Raised around every change this window makes to the shared dictionary; the finally
            // block lowers it again even if an exception escapes.
            LocalSetting.IsWaitingUpload = true;
            try
            {
                // Calls the mail check with an empty address and type 0; its result is not used
                // here.
                this.UpgradeCheck("", 0);

                // Entries left in the shared dictionary by an earlier window are shown again, so
                // the grid reflects the whole queue and not just this window's files.
                if (LocalSetting.UploadOrderedDict != null && LocalSetting.UploadOrderedDict.Count > 0)
                {
                    // Copying Values into a list first keeps the loop independent of the
                    // dictionary while items are added to the view.
                    var uploadItemSource = (from UploadItemModel m in LocalSetting.UploadOrderedDict.Values select m).ToList();
                    foreach (var uploadItem in uploadItemSource)
                    {
                        // Items left in tag 4 by an earlier window are reset to 0, the same change
                        // the row Confirm button makes.
                        if (uploadItem.UploadTag == 4)
                        {
                            uploadItem.UploadTag = 0;
                        }
                        _filesUploadView.UploadItemList.Add(uploadItem);
                    }
                }
                else
                {
                    // A null or empty dictionary is replaced, so CreateAndUploadFile can always
                    // call Contains and Add on it.
                    LocalSetting.UploadOrderedDict = new System.Collections.Specialized.OrderedDictionary();
                }
                if (_fileNames != null && _fileNames.Count > 0)
                {
                    // Runs after the old entries are loaded, so new items get UploadSort values
                    // after theirs and duplicate keys are skipped.
                    CreateAndUploadFile(_fileNames, _pathView, _waiting, _overUpload);
                }
                LocalSetting.IsWaitingUpload = false;
                //判断文件是通过上传按钮（waiting=7）还是拖拽（waiting!=7）进行，交由不同线程进行上传，
                //传站点文件上传处理（waiting=0）过来的文件直接上传
                if (_waiting != 7)
                {
                    // Disabling file selection also tells Window_Closing an upload has begun, so
                    // closing is blocked until progress reaches 100.
                    wpl_FileSelect.IsEnabled = false;
                    btn_Upload.IsEnabled = false;
                    // Signals the shared event, then starts UploadSequence on a pool thread only
                    // when LocalSetting.IsBatchUpload is false.
                    LocalSetting.AutoResetEventUpload.Set();
                    if (!LocalSetting.IsBatchUpload)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            LocalSetting.UploadSequence();
                        });
                    }
                    //刷新UI
                    this.RefreshUI();
                }
            }
            catch (Exception ex)
            {
                LocalSetting.MessageBoxShow(ex);
            }
            finally
            {
                // Lowered again here so an exception thrown before the earlier reset cannot leave
                // the flag raised.
                LocalSetting.IsWaitingUpload = false;
            }
        }

        /// <summary>
        /// 版本检查
        /// </summary>
        /// <param name="mailString">省略/指定</param>
        /// <param name="type">省略/超过上传限制</param>
        private MailCheckResultModel UpgradeCheck(string mailString, int type)
        {
            // Stays null when the call throws; the exception is only logged, so callers never see
            // it.
            MailCheckResultModel result = null;
            try
            {
                // type goes into operation_original and mailString into mail_address of the
                // request.
                result = APIFunc.MailCheck(new TordaZa.Model.Parameters.MailCheckRequestModel()
                {
                    parameters = new TordaZa.Model.Parameters.MailCheckParameters()
                    {
                        operation_original = type,
                        mail_address = mailString
                    }
                });
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// 刷新UI
        /// </summary>
        private void RefreshUI()
        {
            // Returns at once while a loop is running, so Btn_Upload_Click and InitUpload can both
            // call this without starting two pollers.
            if (_isRefreshingItem)
            {
                return;
            }
            _isRefreshingItem = true;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // perTag counts back-to-back ticks at 100 percent, uploadError sticks once any
                    // head row had a message, uploadSort numbers rows moved to the end, and
                    // waitTime is the pause after each tick.
                    int perTag = 0;
                    bool uploadError = false;
                    int uploadSort = 1;
                    var waitTime = 1000;
                    // The loop runs on a pool thread and ends when the grid is empty or when
                    // _isRefreshingItem is cleared by this loop, Btn_DeleteAll_Click,
                    // Btn_DeleteSelectedFile_Click or Btn_Cancle_Click.
                    while (dg_Upload.Items.Count > 0 && _isRefreshingItem)
                    {
                        waitTime = 1000;
                        // Every read and change of the bound list and the progress controls is
                        // marshalled to the UI thread; Invoke blocks this loop until the tick
                        // finishes.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            try
                            {
                                // Only the head row is looked at each tick; an empty list throws
                                // inside the inner try and the tick is skipped.
                                var uploadItem = _filesUploadView.UploadItemList[0];
                                if (!string.IsNullOrEmpty(uploadItem.UploadMsg))
                                {
                                    uploadError = true;
                                }
                                if (!uploadItem.IsUploading)
                                {
                                    // Rows tagged 2, 3 or 6 and not uploading are treated as
                                    // finished and moved to the end of the grid in two ticks.
                                    if (2 == uploadItem.UploadTag || 3 == uploadItem.UploadTag || 6 == uploadItem.UploadTag)
                                    {
                                        //__UploadSort最大值5000-300 否做特殊处理：本部分到队列最后
                                        if (5000 == uploadItem.UploadSort)
                                        {
                                            // Second tick for a finished row, which the first tick
                                            // marked with 5000: it gets 5000 plus a running count
                                            // and goes to the end. Example: rows A, B, C with A
                                            // finished get A at 5001 and the order B, C, A.
                                            perTag = 0;
                                            uploadItem.UploadSort = 5000 + uploadSort;
                                            _filesUploadView.UploadItemList.Remove(uploadItem);
                                            _filesUploadView.UploadItemList.Add(uploadItem);
                                            // The 300 ms pause comes back only when the running
                                            // count equals the row count, meaning every row has
                                            // gone round once; otherwise the next tick follows at
                                            // once.
                                            if (uploadSort == _filesUploadView.UploadItemList.Count)
                                            {
                                                waitTime = 300;
                                            }
                                            else
                                            {
                                                waitTime = 0;
                                            }
                                            uploadSort++;
                                        }
                                        else
                                        {
                                            //之前的处理过的任务__UploadSort不会被重新修改
                                            if (uploadItem.UploadSort < 5000)
                                            {
                                                // First tick for a newly finished row: marking it
                                                // 5000 and keeping it at the head lets the next tick
                                                // move it to the end. Rows already above 5000 are
                                                // left in place.
                                                perTag = 0;
                                                uploadItem.UploadSort = 5000;
                                                _filesUploadView.UploadItemList.Remove(uploadItem);
                                                _filesUploadView.UploadItemList.Insert(0, uploadItem);
                                                waitTime = 300;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // For any other tag the head row is put back at index 0,
                                        // so the order does not change and only the progress below
                                        // updates.
                                        _filesUploadView.UploadItemList.Remove(uploadItem);
                                        _filesUploadView.UploadItemList.Insert(0, uploadItem);
                                    }
                                }
                                else
                                {
                                    // A row still uploading stays at the head, so the grid keeps
                                    // showing the current transfer at the top.
                                    _filesUploadView.UploadItemList.Remove(uploadItem);
                                    _filesUploadView.UploadItemList.Insert(0, uploadItem);
                                }
                                var pvalue = _filesUploadView.UploadProgress;
                                // An empty shared dictionary counts as 100 percent, so deleting
                                // every entry also lets the window finish.
                                if (LocalSetting.UploadOrderedDict.Count == 0)
                                {
                                    pvalue = 100;
                                }
                                pbar_UploadAll.Value = pvalue;
                                this.txb_UploadAllPercent.Text = pvalue.ToString() + "%";

                                // The window only finishes after two back-to-back ticks at 100
                                // with no row moved between them, since each move sets perTag back
                                // to 0.
                                if (pvalue == 100)
                                {
                                    if (perTag >= 1)
                                    {
                                        // The return leaves only this tick's delegate; clearing
                                        // the flag is what ends the outer loop, and the window
                                        // closes itself only when no head row showed an upload
                                        // message.
                                        _isRefreshingItem = false;
                                        if (!uploadError)
                                        {
                                            _closeUploadWin = true;
                                            this.Close();
                                        }
                                        return;
                                    }
                                    perTag = 1;
                                }
                            }
                            catch
                            {
                            }
                        }));
                        // waitTime is 1000 ms by default, 300 after a row was marked or a full
                        // round ended, and 0 to move the next finished row at once.
                        if (waitTime > 0)
                        {
                            Thread.Sleep(waitTime);
                        }
                    }
                    return;
                }
                catch
                {
                    return;
                }
                finally
                {
                    // Cleared on every exit, including exceptions, so a later RefreshUI call can
                    // start a new loop.
                    _isRefreshingItem = false;
                }
            });
        }

        /// <summary>
        /// 根据路径创建文件，目录
        /// </summary>
        /// <param name="fileNames">文件路径</param>
        /// <param name="pathView">当前站点信息</param>
        /// <param name="waiting">默认值7（上传按钮），其他（拖拽或站点文件上传）</param>
        /// <param name="overUpload">是否超过上传限制,默认false</param>
        private void CreateAndUploadFile(List<string> fileNames, PathViewModel pathView, int waiting = 7, bool overUpload = false)
        {
            // Without a destination path number there is nowhere to add items, so the call does
            // nothing.
            if (pathView == null || pathView.PathData == null || pathView.PathData.path_num == null || pathView.PathData.path_num.Length == 0)
            {
                return;
            }
            // Working copy of the destination built from new FilePath objects; path_num still
            // refers to the caller's array, and ParentPathData must be non-null on the caller's
            // view.
            var tempLastItem = new PathViewModel()
            {
                PathData = new TordaZa.Model.Common.FilePath()
                {
                    path_num = pathView.PathData.path_num,
                    path_name = pathView.PathData.path_name,
                },
                ParentPathData = new TordaZa.Model.Common.FilePath()
                {
                    path_num = pathView.ParentPathData.path_num,
                    path_name = pathView.ParentPathData.path_name
                },
                ObjectNum = pathView.ObjectNum,
                ObjectName = pathView.ObjectName,
                Access = pathView.Access
            };
            //index统计文件次数
            var index = 0;
            foreach (var fname in fileNames)
            {
                index++;
                // Each path is checked as a file first, then as a folder; a path that is neither
                // is skipped without an error.
                if (File.Exists(fname))
                {
                    //拖拽的是文件
                    var fileInfo = new FileInfo(fname);
                    var ext = fileInfo.Extension;
                    // FileInfo.Extension includes the dot, so ".txt" becomes "txt"; a file with no
                    // extension gives an empty string.
                    if (ext.StartsWith("."))
                    {
                        ext = ext.Substring(1);
                    }
                    // One add-request per file, listing just this file's name, extension and byte
                    // size under the destination path.
                    var filesAddParam = new FilesAddParameters()
                    {
                        target = _target,
                        path_num = tempLastItem.PathData.path_num,
                        path_name = tempLastItem.PathData.path_name,
                        upload_filelist = new List<FileListAdd>() { new FileListAdd() { name = fileInfo.Name, extension = ext, size = fileInfo.Length } }
                    };
                    // UploadTag starts at the waiting value, so picked files are held at 7 while
                    // other modes start at their own tag.
                    var uploaddItem = new UploadItemModel()
                    {
                        UploadTag = waiting,
                        OverUpload = overUpload,
                        FilesAddParam = filesAddParam,
                        FilesUploadPathView = tempLastItem,
                        Dir_Object_Num = tempLastItem.ObjectNum,
                        FileUploadPathName = fname,
                        TotalBytes = fileInfo.Length,
                        IsUploading = false,
                        FileName = fileInfo.Name,
                        Size = CommonUtils.FileSizeConvert(fileInfo.Length),
                        UpdatedTime = fileInfo.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                        FileType = FileTypeEnum.file.ToString(),
                        TaskId = _taskId,
                        Base_Path_Num = _pathView?.PathData?.path_num //上传文件的父路径
                    };
                    // The key joins the destination path numbers, the target and the full local
                    // path, e.g. "10,20|t|C:\a.txt"; Btn_DeleteSelectedFile_Click rebuilds the
                    // same key to find the entry.
                    var keyStr = String.Join(",", tempLastItem.PathData.path_num) + "|" + _target + "|" + fname;
                    // A file already queued for the same destination and target is ignored, so
                    // picking or dropping it twice adds one row only.
                    if (!LocalSetting.UploadOrderedDict.Contains(keyStr))
                    {
                        // UploadSort is one above the current count, giving queue order; e.g. with
                        // 3 entries the new item gets 4.
                        uploaddItem.UploadSort = LocalSetting.UploadOrderedDict.Count + 1;
                        LocalSetting.UploadOrderedDict.Add(keyStr, uploaddItem);
                        _filesUploadView.UploadItemList.Add(uploaddItem);
                    }
                }
                else if (Directory.Exists(fname))
                {
                    //拖拽的是目录
                    var currentDir = new DirectoryInfo(fname);
                    // Only direct children are listed here; deeper levels come from the recursive
                    // call below.
                    var childFiles = currentDir.GetFiles();
                    var childDirs = currentDir.GetDirectories();
                    //子目录
                    var childFNames = new List<string>();
                    foreach (var childFile in childFiles)
                    {
                        childFNames.Add(childFile.FullName);
                    }
                    foreach (var childDir in childDirs)
                    {
                        childFNames.Add(childDir.FullName);
                    }
                    // A new folder has no server number yet, so "-1" is appended as a placeholder
                    // level. Example: ["10","20"] and "/docs/" with folder "pics" become
                    // ["10","20","-1"] and "/docs/pics/".
                    var childNum = tempLastItem.PathData.path_num.ToList();
                    childNum.Add("-1");
                    //子目录路径
                    var childPathView = new PathViewModel()
                    {
                        ParentPathData = new TordaZa.Model.Common.FilePath()
                        {
                            path_num = tempLastItem.PathData.path_num,
                            path_name = tempLastItem.PathData.path_name
                        },
                        PathData = new TordaZa.Model.Common.FilePath()
                        {
                            path_num = childNum.ToArray(),
                            path_name = tempLastItem.PathData.path_name + currentDir.Name + "/"
                        },
                        ObjectNum = "-1",
                        ObjectName = currentDir.Name
                    };
                    //创建子目录
                    var filesAddParam = new FilesAddParameters()
                    {
                        target = _target,
                        path_num = childPathView.PathData.path_num,
                        path_name = childPathView.PathData.path_name,
                        upload_filelist = new List<FileListAdd>()
                    };
                    // A folder item carries an empty file list and zero bytes, so it stands for
                    // creating the folder rather than sending content.
                    var uploaddItem = new UploadItemModel()
                    {
                        UploadTag = waiting,
                        OverUpload = overUpload,
                        FilesAddParam = filesAddParam,
                        FilesUploadPathView = childPathView,
                        Dir_Object_Num = tempLastItem.ObjectNum,
                        FileUploadPathName = fname,
                        TotalBytes = 0,
                        IsUploading = false,
                        FileName = currentDir.Name,
                        Size = "",
                        UpdatedTime = "",
                        FileType = FileTypeEnum.dir.ToString(),
                        TaskId = _taskId,
                        Base_Path_Num = _pathView?.PathData?.path_num //上传文件的父路径
                    };
                    //加入队列
                    var keyStr = String.Join(",", childPathView.PathData.path_num) + "|" + _target + "|" + fname;
                    // The folder's key uses the extended path numbers, so it cannot clash with a
                    // file of the same local path in the parent.
                    if (!LocalSetting.UploadOrderedDict.Contains(keyStr))
                    {
                        uploaddItem.UploadSort = LocalSetting.UploadOrderedDict.Count + 1;
                        LocalSetting.UploadOrderedDict.Add(keyStr, uploaddItem);
                        _filesUploadView.UploadItemList.Add(uploaddItem);
                    }
                    // Recursing after the folder item is added gives the folder a lower UploadSort
                    // than everything inside it.
                    this.CreateAndUploadFile(childFNames, childPathView, waiting, overUpload);
                }
            }
        }


        //文件选择
        private void Btn_FileSelection_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The file picker is the WinForms dialog; the call runs on the UI thread and
                // blocks until the user chooses or cancels.
                System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.Multiselect = true;//该值确定是否可以选择多个文件
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var fileNames = dialog.FileNames;
                    // The default waiting value of 7 is used here, so picked files wait for the
                    // Upload button even when the window started in auto mode.
                    if (fileNames != null && fileNames.Length > 0)
                    {
                        //创建处理文件
                        CreateAndUploadFile(fileNames.ToList(), _pathView);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        //删除全部任务
        private void Btn_DeleteAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LocalSetting.IsWaitingUpload = true;
                if (LocalSetting.UploadOrderedDict != null && LocalSetting.UploadOrderedDict.Count > 0)
                {
                    //只修改一个值，让UploadSequence执行删除逻辑，否则出现错误
                    var tempItem = LocalSetting.UploadOrderedDict[0] as UploadItemModel;
                    // Changed before Clear, because the item object stays alive after the
                    // dictionary drops it.
                    tempItem.IsUploading = false;
                    tempItem.UploadTag = 6;
                    // Clearing the shared dictionary also drops entries shown from earlier
                    // windows, not only this window's items.
                    LocalSetting.UploadOrderedDict.Clear();
                }
                // The bound list is cleared as well, so the grid and the dictionary stay in step.
                _filesUploadView.UploadItemList.Clear();
                // Ends a running RefreshUI loop at its next check.
                _isRefreshingItem = false;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                LocalSetting.IsWaitingUpload = false;
            }
        }

        //删除选中任务
        private void Btn_DeleteSelectedFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LocalSetting.IsWaitingUpload = true;
                // Walks the bound list by index so rows can be removed while scanning.
                for (int i = 0; i < _filesUploadView.UploadItemList.Count; i++)
                {
                    if (_filesUploadView.UploadItemList[i].DeleteSelection)
                    {
                        var uploaddItem = _filesUploadView.UploadItemList[i];
                        // Rebuilt exactly as in CreateAndUploadFile, from the item's own
                        // destination path numbers, target and local path, so files and folders
                        // are both found.
                        var keyStr = String.Join(",", uploaddItem.FilesUploadPathView.PathData.path_num) + "|" + uploaddItem.FilesAddParam.target + "|" + uploaddItem.FileUploadPathName;
                        if (LocalSetting.UploadOrderedDict.Contains(keyStr))
                        {
                            ((UploadItemModel)LocalSetting.UploadOrderedDict[keyStr]).IsUploading = false;
                            LocalSetting.UploadOrderedDict.Remove(keyStr);
                        }
                        // Stepping i back after RemoveAt rechecks the row that shifted into this
                        // index; without it every row after a removed one would be skipped.
                        _filesUploadView.UploadItemList.RemoveAt(i);
                        i--;
                    }
                }
                // With no rows left the RefreshUI loop is told to stop.
                if (_filesUploadView.UploadItemList.Count == 0)
                {
                    _isRefreshingItem = false;
                }
                GC.Collect();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                LocalSetting.IsWaitingUpload = false;
                // The shared event is set after every deletion, even a failed one, so code waiting
                // on it is woken.
                LocalSetting.AutoResetEventUpload.Set();
            }
        }

        //状态确认按钮
        private void Btn_Confirm_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ((Button)sender).IsEnabled = false;
                // The clicked button sits inside a grid row; the row's DataContext is the item it
                // belongs to.
                var dataRow = CommonUtils.FindVisualParent<DataGridRow>(sender as Button);
                if (dataRow != null)
                {
                    var uploaddItem = dataRow.DataContext as UploadItemModel;
                    //匹配4状态变为0
                    if (uploaddItem != null && uploaddItem.UploadTag == 4)
                    {
                        // Only tag 4 is accepted, so pressing the button on a row in any other
                        // state changes nothing, and the button is disabled first so a second
                        // press cannot follow.
                        uploaddItem.UploadTag = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        //状态取消按钮
        private void Btn_Cancel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ((Button)sender).IsEnabled = false;
                var dataRow = CommonUtils.FindVisualParent<DataGridRow>(sender as Button);
                if (dataRow != null)
                {
                    var uploaddItem = dataRow.DataContext as UploadItemModel;
                    //匹配4状态变为取消
                    if (uploaddItem != null && uploaddItem.UploadTag == 4)
                    {
                        // Tag 6 is one of the finished tags RefreshUI moves to the end of the
                        // grid.
                        uploaddItem.UploadTag = 6;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        //上传
        private void Btn_Upload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The whole upload area is disabled while the queue is switched over and enabled
                // again in finally, whatever happens.
                grid_Upload.IsEnabled = false;
                CommonUtils.DoEvents();
                if (LocalSetting.UploadOrderedDict != null && LocalSetting.UploadOrderedDict.Count > 0)
                {
                    //禁用
                    wpl_FileSelect.IsEnabled = false;
                    btn_Upload.IsEnabled = false;
                    LocalSetting.IsWaitingUpload = true;
                    this.UpgradeCheck("", 0);
                    // Every entry in the shared dictionary still tagged 7 is released to 0,
                    // including entries added by earlier windows.
                    foreach (UploadItemModel uploadItem in LocalSetting.UploadOrderedDict.Values)
                    {
                        if (uploadItem.UploadTag == 7)
                        {
                            uploadItem.UploadTag = 0;
                        }
                    }
                    LocalSetting.IsWaitingUpload = false;
                    // The same start sequence as InitUpload's auto mode: signal the event, then
                    // start UploadSequence unless batch upload is set.
                    LocalSetting.AutoResetEventUpload.Set();
                    if (!LocalSetting.IsBatchUpload)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            LocalSetting.UploadSequence();
                        });
                    }
                    //刷新UI
                    this.RefreshUI();
                }
            }
            catch (Exception ex)
            {
                LocalSetting.MessageBoxShow(ex);
            }
            finally
            {
                // Only the grid comes back; file selection and the Upload button stay disabled,
                // which keeps Window_Closing blocking until the upload finishes.
                grid_Upload.IsEnabled = true;
            }
        }

        //取消
        private void Btn_Cancle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                grid_Upload.IsEnabled = false;
                CommonUtils.DoEvents();
                // Stops the polling loop before the queue is cleared, so it cannot close the
                // window a second time.
                _isRefreshingItem = false;
                this.Btn_DeleteAll_Click(null, null);
                // Set so Window_Closing lets this close through without the warning.
                _closeUploadWin = true;
                this.Close();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                wpl_FileSelect.IsEnabled = true;
                grid_Upload.IsEnabled = true;
            }
        }

        //关闭中
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Closing is blocked only while an upload is running: not a close asked for by the
                // code, file selection disabled, progress below 100, and rows in both the grid and
                // the dictionary.
                if (!_closeUploadWin && !wpl_FileSelect.IsEnabled && _filesUploadView.UploadProgress != 100
                    && _filesUploadView.UploadItemList.Count > 0 && LocalSetting.UploadOrderedDict.Count > 0)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // The message text comes from the window's resources under
                        // Upload_CloseCancel and shows as an error toast for 3 seconds.
                        ToastMessageShow(this.FindResource("Upload_CloseCancel")?.ToString(), true, 3000);
                    }));
                    e.Cancel = true;
                }
                else
                {
                    // Any close that is allowed removes every queued entry from the shared
                    // dictionary, including one started by RefreshUI after a finished upload.
                    this.Btn_DeleteAll_Click(null, null);
                }
            }
            catch
            {
            }
        }

        //关闭
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        // Runs after closing, so a window opened later builds its grid again from
                        // the shared dictionary.
                        _filesUploadView.UploadItemList.Clear();
                        if (LocalSetting.MainWind != null)
                        {
                            LocalSetting.MainWind.Activate();
                        }
                    }
                    catch
                    {
                    }
                }));
            }
            catch
            {
            }
        }

        /// <summary>
        /// 操作提示-错误红色  成功绿色
        /// </summary>
        /// <param name="message"></param>
        /// <param name="isErrorMsg"></param>
        /// <param name="showTime"></param>
        public async void ToastMessageShow(string message, bool isErrorMsg, int showTime = 3000)
        {
            try
            {
                // Hidden first, then recoloured and shown again, so a toast shown while another is
                // visible replaces it.
                bd_Message.Visibility = Visibility.Hidden;

                if (isErrorMsg)
                {
                    img_Alert.Visibility = Visibility.Visible;
                    img_Checked.Visibility = Visibility.Collapsed;
                    bd_Message.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("Red"));
                }
                else
                {
                    img_Alert.Visibility = Visibility.Collapsed;
                    img_Checked.Visibility = Visibility.Visible;
                    bd_Message.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("Green"));
                }

                // Each call stamps the border with its own tick count; after the delay only the
                // call whose stamp is still there hides the toast, so an older timer cannot hide a
                // newer message.
                string tagShow = DateTime.Now.Ticks.ToString();
                bd_Message.Tag = tagShow;
                txb_Message.Text = message;
                bd_Message.Visibility = Visibility.Visible;
                await Task.Delay(showTime);
                // If the window has closed or the tag was changed, any exception here also ends in
                // hiding the border.
                if (bd_Message.Tag.ToString() == tagShow)
                {
                    bd_Message.Visibility = Visibility.Hidden;
                }
            }
            catch
            {
                bd_Message.Visibility = Visibility.Hidden;
            }
        }

        private void StoryboardHiddenPopup_Completed(object sender, EventArgs e)
        {
            // Hides the message border when the hide storyboard finishes, so the toast is not left
            // visible.
            bd_Message.Visibility = Visibility.Hidden;
        }
    }
}
