/*
 * Holds the state of one queued upload for a WPF list and drives it against the server API.
 * StartUpload is the worker entry point: it runs only after IsUploading has been set to true,
 * creates a folder for directory items, and for files asks FilesAdd for batches of signed URLs,
 * PUTs the file's slices in parallel through UploadFileSlice, and then reports the result with
 * FilesAddCallback. The IsUploading flag is both a display value and the stop signal that every
 * worker loop reads, so setting it to false from any thread winds the whole upload down. UploadTag
 * carries the state seen by the view, including code 7, which is set from outside while the item
 * waits on an existing file. UploadBytes grows as slices are written; the speed text comes from
 * the difference between timer ticks.
 */
using Prism.Mvvm;
using TordaZa.Model.Parameters;
using TordaZa.Model.WebResult;
using TordaZa.Utils;
using TordaZa.View;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Timers;
using System.Windows;
using TordaZa.Model.Common;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace TordaZa.ViewModel
{
    /// <summary>
    /// 文件上传对象
    /// </summary>
    public class UploadItemModel : BindableBase
    {
        /// <summary>
        /// One-second repeating timer whose Elapsed handler is SpeedTimer_Tick; it is built by
        /// InitSpeedTimer and torn down by StopSpeedTimer.
        /// </summary>
        public System.Timers.Timer SpeedTimer;
        /// <summary>
        /// Static, so a single lock is shared by every instance and speed samples of all items are
        /// taken one at a time.
        /// </summary>
        private static object syncObject = new object();

        #region
        /// <summary>
        /// 文件上传参数
        /// </summary>
        public FilesAddParameters FilesAddParam
        { get; set; }
        /// <summary>
        /// 文件上传返回值
        /// </summary>
        public FileListAddContent FilesAddContent
        { get; set; }
        /// <summary>
        /// 目标文件显示位置
        /// </summary>
        public PathViewModel FilesUploadPathView
        { get; set; }
        /// <summary>
        /// Compared with LocalSetting.NewFileObj in CreateFolder; when it matches, it is replaced
        /// by the object_num of the folder the server creates.
        /// </summary>
        public string Dir_Object_Num
        { get; set; }
        /// <summary>
        /// 目录Path 用于缓存保存
        /// </summary>
        public string[] Base_Path_Num
        { get; set; }
        /// <summary>
        /// 文件类型
        /// </summary>
        public string FileType
        { get; set; } = "";

        /// <summary>
        /// 已上传大小
        /// </summary>
        private long _uploadBytes = 0;

        /// <summary>
        /// 已上传大小
        /// </summary>
        public long UploadBytes
        {
            get { return _uploadBytes; }
            // Both setters also raise Progress, because Progress has no backing field and is
            // computed from these two values on each read.
            set
            {
                SetProperty(ref _uploadBytes, value);
                RaisePropertyChanged("Progress");
            }
        }

        /// <summary>
        /// 总大小
        /// </summary>
        private long _totalBytes = 0;

        /// <summary>
        /// 总大小
        /// </summary>
        public long TotalBytes
        {
            get { return _totalBytes; }
            set
            {
                SetProperty(ref _totalBytes, value);
                RaisePropertyChanged("Progress");
            }
        }

        /// <summary>
        /// 进度比率
        /// </summary>
        public double Progress
        {
            get
            {
                if (TotalBytes != 0)
                {
                    // The integer division truncates to a whole percent before scaling to a
                    // fraction, e.g. 1 of 3 bytes gives 100/3 = 33, then 0.33; TotalBytes of zero
                    // yields 0 instead of a division by zero.
                    return Math.Round(UploadBytes * 100 / TotalBytes / 100.00, 2);
                }
                else
                {
                    return 0;
                }
            }
            // The setter discards the value and only raises the change event so bound views read
            // the computed value again.
            set
            {
                RaisePropertyChanged("Progress");
            }
        }

        /// <summary>
        /// 上传状态
        /// </summary>
        private bool _isUploading;

        /// <summary>
        /// 上传状态
        /// </summary>
        public bool IsUploading
        {
            get { return _isUploading; }
            set 
            {
                // Assigns and notifies even when the value is unchanged; worker loops read the
                // field directly, so clearing it stops running slices.
                _isUploading = value;
                RaisePropertyChanged("IsUploading"); 
            }
        }

        /// <summary>
        /// 是否正在写入
        /// </summary>
        public bool IsWriting
        { get; set; } = false;

        /// <summary>
        /// 上传速度
        /// </summary>
        private string _speed;

        /// <summary>
        /// 上传速度
        /// </summary>
        public string Speed
        {
            get { return _speed; }
            set 
            {
                _speed = value;
                RaisePropertyChanged("Speed");
            }
        }

        /// <summary>
        /// 上传标志 0-等待,1-正在上传,2-上传完成,3-上传异常,4-文件存在,5-取消,6-上传失败 7-自动覆盖
        /// </summary>
        private int _uploadTag=0;

        /// <summary>
        /// 文件存在是否覆盖
        /// </summary>
	    private bool _overUpload = false;

        /// <summary>
        /// 缓存文件时间戳
        /// </summary>
        private string _cacheTimeStamp = "";

        /// <summary>
        /// 上传标志 0-等待,1-正在上传,2-上传完成,3-上传异常,4-文件存在,5-取消,6-上传失败
        /// </summary>
        public int UploadTag
        {
            get { return _uploadTag; }
            set 
            {
                // Besides the listed codes, StartUpload also treats 7 as a request to overwrite an
                // existing file.
                _uploadTag = value;
                RaisePropertyChanged("UploadTag");
            }
        }

        /// <summary>
        /// 文件存在是否覆盖
        /// </summary>
	    public bool OverUpload
        {
            // Once true, the existing-file check on the first batch is skipped; StartUpload sets
            // it before restarting itself for an overwrite.
            get { return _overUpload; }
            set { _overUpload = value; }
        }

        /// <summary>
        /// 缓存文件时间戳
        /// </summary>
        public string CacheTimeStamp
        {
            get { return _cacheTimeStamp; }
            set { _cacheTimeStamp = value; }
        }

        private string _fileUploadPathName;

        /// <summary>
        /// 上传文件本地Path
        /// </summary>
        public string FileUploadPathName
        {
            // The getter turns a null backing field into an empty string, so readers never receive
            // null.
            get { return _fileUploadPathName??(_fileUploadPathName=""); }
            set 
            {
                _fileUploadPathName = value;
                RaisePropertyChanged("FileUploadPathName");
            }
        }

        private string _fileName;

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName
        {
            get { return _fileName ?? (_fileName = ""); }
            set 
            {
                _fileName = value;
                RaisePropertyChanged("FileName");
            }
        }

        /// <summary>
        /// 文件大小
        /// </summary>
        private string _size;

        /// <summary>
        /// 文件大小
        /// </summary>
        public string Size
        {
            get { return _size ?? (_size = ""); }
            set 
            {
                _size = value;
                RaisePropertyChanged("Size");
            }
        }

        /// <summary>
        /// 更新时间
        /// </summary>
        private string _updatedTime;

        /// <summary>
        /// 更新时间
        /// </summary>
        public string UpdatedTime
        {
            get { return _updatedTime ?? (_updatedTime = ""); }
            set 
            {
                _updatedTime = value;
                RaisePropertyChanged("UpdatedTime");
            }
        }

        /// <summary>
        /// 是否选择删除
        /// </summary>
        private bool _deleteSelection;

        /// <summary>
        /// 是否选择删除
        /// </summary>
        public bool DeleteSelection
        {
            get { return _deleteSelection; }
            set 
            {
                _deleteSelection = value;
                RaisePropertyChanged("DeleteSelection");
            }
        }

        private string _uploadMsg = "";

        /// <summary>
        /// 上传信息
        /// </summary>
        public string UploadMsg
        {
            get { return _uploadMsg; }
            set { SetProperty(ref _uploadMsg, value); }
        }

        /// <summary>
        /// 排序
        /// </summary>
        private long _uploadSort;

        /// <summary>
        /// 排序
        /// </summary>
        public long UploadSort
        {
            get { return _uploadSort; }
            set { SetProperty(ref _uploadSort, value); }
        }

        /// <summary>
        /// 任务Id
        /// </summary>
        private string _taskId;

        /// <summary>
        /// 任务Id
        /// </summary>
        public string TaskId
        {
            get { return _taskId; }
            set { _taskId = value; }
        }

        #endregion


        /// <summary>
        /// Read buffer size of 64 KB used by UploadFileSlice for each write to the request stream.
        /// </summary>
        private readonly int _intReadBytes = 1024*64;

        /// <summary>
        /// 已上传字节
        /// </summary>
        public long _uploadedBytesTemp = 0;

        /// <summary>
        /// Created anew at every StartUpload; cancelling it stops slice tasks that have not yet
        /// started, and a failure in any slice triggers it.
        /// </summary>
        private CancellationTokenSource _cts_su;

        /// <summary>
        /// Sent to the server as max_threads and used to group slices into batches of four, e.g. 9
        /// slices make 3 batches.
        /// </summary>
        private const int _task_su_count = 4;

        /*************************** Method **********************************/

        public UploadItemModel()
        {

        }

        /// <summary>
        /// 上传速度
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        public void SpeedTimer_Tick(object source, ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread; it writes the backing field directly, so no change
            // notification is raised from here.
            try
            {
                // While the item waits (tag 0) or is not uploading, the speed reads "0" and the
                // byte snapshot is left unchanged.
                if (!_isUploading || _uploadTag==0)
                {
                    _speed = "0";
                    return;
                }

                lock (syncObject)
                {
                    // Bytes added since the previous tick; with a one-second interval this is
                    // bytes per second, e.g. 3,145,728 bytes become the converted size followed by
                    // "/s".
                    long tempByte = _uploadBytes - _uploadedBytesTemp;
                    _speed = CommonUtils.FileSizeConvert(tempByte) + "/s";
                    _uploadedBytesTemp = _uploadBytes;
                }

            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 初始化速度计时器
        /// </summary>
        private void InitSpeedTimer()
        {
            try
            {
                // Interval in milliseconds; AutoReset keeps it firing every second until it is
                // stopped.
                SpeedTimer = new System.Timers.Timer(1 * 1000);
                SpeedTimer.Elapsed += new System.Timers.ElapsedEventHandler(SpeedTimer_Tick);
                SpeedTimer.AutoReset = true;
            }
            catch { }
        }

        /// <summary>
        /// 停止速度计时器
        /// </summary>
        private void StopSpeedTimer()
        {
            try
            {
                // Any failure, such as the timer never having been created, is swallowed, and in
                // that case the speed is left unchanged.
                SpeedTimer.Stop();
                SpeedTimer.Dispose();
                _speed = "0";
            }
            catch { }
        }

        /// <summary>
        /// 获取上传信息
        /// </summary>
        /// <returns></returns>
        public bool GetUploadUrl()
        {
            try
            {
                // Sends the current FilesAddParam and keeps only the first content entry; a null
                // or empty result, or an exception, gives false.
                FilesAddResultModel model = APIFunc.FilesAdd(FilesAddParam);
                if (model != null && model.upload_filelist != null
                    && model.upload_filelist.content != null && model.upload_filelist.content.Count > 0)
                {
                    FilesAddContent = model.upload_filelist.content[0];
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
        /// 创建文件夹
        /// </summary>
        /// <param name="pathView"></param>
        /// <returns></returns>
        private bool CreateFolder(PathViewModel pathView)
        {
            try
            {
                // Only a path whose ObjectNum equals LocalSetting.NewFileObj is created on the
                // server; a null path or any other path counts as already present and returns
                // true.
                if (pathView != null && LocalSetting.NewFileObj.Equals(pathView.ObjectNum))
                {
                    // Creates the folder under the parent path with the target and version of this
                    // item's parameters, marked as an upload-triggered create.
                    FoldersResultModel model = APIFunc.CreateFolder(pathView.ParentPathData, pathView.ObjectName, FilesAddParam.target,
                         FilesAddParam.version, (int)FolderCreateTypeEnum.Upload);
                    if (model != null && model.access_status != null)
                    {//成功
                        if (model.access_status.success)
                        {
                            // Builds the new folder's full path from the parent path numbers plus
                            // its object number, e.g. ["a","b"] and "c" give ["a","b","c"].
                            List<string> list = model.info.path_num.ToList();
                            list.Add(model.info.object_num);
                            // Walks the shared upload queue so queued items that pointed at the
                            // folder before it existed get its real path numbers and name, e.g.
                            // "/x/" plus "new" gives "/x/new/".
                            for (int i = 0; i < LocalSetting.UploadOrderedDict.Count; i++)
                            {
                                UploadItemModel item = LocalSetting.UploadOrderedDict[i] as UploadItemModel;
                                // Items are retargeted only when both path numbers and path name
                                // match the folder's old path and their Dir_Object_Num is still
                                // NewFileObj.
                                if (item.FilesAddParam.path_num.SequenceEqual(pathView.PathData.path_num)
                                    && item.FilesAddParam.path_name == pathView.PathData.path_name
                                    && LocalSetting.NewFileObj == item.Dir_Object_Num)
                                {
                                    item.FilesAddParam.path_num = list.ToArray();
                                    item.FilesAddParam.path_name = model.info.path_name + model.info.object_name + "/";
                                    item.Dir_Object_Num = model.info.object_num;
                                }

                                // Items whose displayed parent path matches are rewritten too, so
                                // nested entries shown under the new folder point at it.
                                FilePath pathData = item.FilesUploadPathView?.ParentPathData;

                                if (pathData != null && pathData.path_num != null && pathData.path_name != null
                                    && pathData.path_num.SequenceEqual(pathView.PathData.path_num)
                                    && pathData.path_name == pathView.PathData.path_name)
                                {
                                    item.FilesUploadPathView.ParentPathData.path_num = list.ToArray();
                                    item.FilesUploadPathView.ParentPathData.path_name = model.info.path_name + model.info.object_name + "/";
                                }
                            }
                            return true;
                        }
                        else
                        {
                            // A refused create keeps the server message for display and falls
                            // through to return false.
                            _uploadMsg = model.access_status.message;
                        }
                    }
                        

                }
                else
                {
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
        /// 开始上传
        /// </summary>
        public void StartUpload()
        {
            // Callers must set IsUploading to true first; otherwise the call returns without
            // touching the tag.
            if (!_isUploading)
            {
                return;
            }

            try
            {
                _uploadTag = 1;
                // Version is reset before each run, including the overwrite restart.
                FilesAddParam.version = "";
                /*******************Dir*********************/
                if (FileTypeEnum.dir.ToString() == FileType)
                {
                    // Directory items only create the folder; on failure the early return leaves
                    // tag 1, which the finally block turns into 3.
                    if(!CreateFolder(FilesUploadPathView))
                    {
                        return;
                    }
                    _uploadTag = 2;
                    return;
                }
                /*******************File********************/

                FileInfo fileInfo = new FileInfo(_fileUploadPathName);
                // Throws if the local file is missing; the catch logs it and finally marks the
                // item as failed (3).
                long fileSize = fileInfo.Length;

                // A blank upload_id asks the server to begin a new upload; it is filled from the
                // first batch's reply.
                FilesAddParam.upload_filelist[0].upload_id = "";
                FilesAddParam.upload_filelist[0].size = fileSize;
                FilesAddParam.upload_filelist[0].max_threads = _task_su_count;

                int contentCount = 1;
                int loopSliceCount = 1; 

                int batches_num = 1;
                bool flag = true;
                int sufIndex = 0;
                // Counters: batches_num is the 1-based batch sent to the server, sufIndex the next
                // global slice index; contentCount and loopSliceCount are set once the part size
                // is known.
                _cts_su = new CancellationTokenSource();

                // Each pass fetches one batch of signed URLs and uploads them before moving on to
                // the next batch.
                while (flag && _isUploading)
                {
                    FilesAddParam.upload_filelist[0].batches_num = batches_num;

                    FilesAddResultModel fileResult = APIFunc.FilesAdd(FilesAddParam);

                    // A null reply or a reply without status repeats the same batch request
                    // immediately, with no delay or retry limit.
                    if (fileResult == null || fileResult.access_status == null)
                    {
                        continue;
                    }
                    else
                    {
                        // A refusal stores the server message and returns; finally then marks the
                        // item as failed (3).
                        if (!fileResult.access_status.success)
                        {
                            _uploadMsg = fileResult.access_status.message;
                            flag = false;
                            return;
                        }


                        if (fileResult.upload_filelist == null || fileResult.upload_filelist.content == null || fileResult.upload_filelist.content.Count == 0)
                        {
                            continue;
                        }
                        else
                        {
                            FilesAddContent = fileResult.upload_filelist.content[0];

                            // The first batch's reply decides whether the file exists, gives the
                            // upload id and part size, and starts the progress reporter.
                            if (batches_num == 1)
                            {//初始化上传状态
                                // Without overwrite permission, an existing file parks the item at
                                // tag 4, polling once a second until outside code changes the tag
                                // or stops the upload.
                                if (!_overUpload && FilesAddContent.file_exist_flag == 1)
                                {//文件存在
                                    _uploadTag = 4;

                                    while (_isUploading && _uploadTag == 4)
                                    {
                                        Thread.Sleep(1000);
                                    }

                                    // Tag 7 or 0 means overwrite: the flag is set and finally
                                    // restarts StartUpload with OverUpload true, as long as
                                    // IsUploading is still true.
                                    if (_uploadTag == 7 || _uploadTag == 0)
                                    {
                                        FilesAddParam.upload_filelist[0].overwrite_flag = 1;
                                        return;
                                    }

                                    // Any other exit from the wait becomes failed (6) unless it
                                    // was cancelled (5).
                                    if (_uploadTag != 5)
                                    {
                                        _uploadTag = 6;
                                    }
                                    return;
                                }

                                // An empty URL list on the first batch leaves the loop and goes
                                // straight to the callback with IsUploading unchanged.
                                if (FilesAddContent.file_sign_url == null || FilesAddContent.file_sign_url.Length == 0)
                                {
                                    break;
                                }

                                FilesAddParam.upload_filelist[0].upload_id = FilesAddContent.upload_id;

                                if (fileSize == 0)
                                {//处理空文件
                                    contentCount = 1;
                                    loopSliceCount = 1;
                                }
                                else
                                {
                                    // Rounds up to whole parts, e.g. 10,485,760 bytes with
                                    // 4,194,304-byte parts gives 2 full parts plus a remainder, so
                                    // 3.
                                    contentCount = fileSize % FilesAddContent.per_part_size > 0 ? (int)(fileSize / FilesAddContent.per_part_size) + 1 : (int)(fileSize / FilesAddContent.per_part_size);
                                    // Rounds the part count up to batches of four, e.g. 3 parts
                                    // give 1 batch and 9 parts give 3.
                                    loopSliceCount = contentCount % _task_su_count > 0 ? (contentCount / _task_su_count) + 1 : (contentCount / _task_su_count);
                                }

                                IsWriting = true;
                                // Runs in the background for as long as IsWriting and IsUploading
                                // stay true; it is stopped by clearing IsWriting after the loop.
                                Task.Factory.StartNew(() =>
                                {
                                    DoFilesAddProgress(FilesAddContent.object_num, FilesAddContent.upload_id, FilesAddParam.target);
                                });
                            }
                            // Checked every batch: no URLs or a stopped upload ends the loop.
                            if (FilesAddContent.file_sign_url == null || FilesAddContent.file_sign_url.Length == 0 || !_isUploading)
                            {
                                break;
                            }

                            // sufIndex is advanced by ref, so slice indices continue across
                            // batches, e.g. the second batch starts at 4.
                            List<Task<bool>> uploadTask = GetUploadTaskList(ref sufIndex, contentCount);

                            // Waits for the slices one at a time in completion order; the first
                            // false result or exception stops the whole upload and cancels the
                            // tasks still queued.
                            while (uploadTask.Count > 0 & flag && _isUploading)
                            {
                                try
                                {
                                    // Blocks this worker thread; an exception from the awaited
                                    // slice is caught below and treated like a failed slice.
                                    Task<bool> t = Task.WhenAny(uploadTask).Result;
                                    if (t.Result)
                                    {
                                        uploadTask.Remove(t);
                                    }
                                    else
                                    {
                                        _isUploading = false;
                                        flag = false;
                                        _cts_su.Cancel();
                                        uploadTask.Clear();
                                    }
                                }
                                catch(Exception e)
                                {
                                    _isUploading = false;
                                    flag = false;
                                    _cts_su.Cancel();
                                    uploadTask.Clear();
                                    LogUtil.Error(e);
                                }
                            }

                            // The batch counter only advances after a fully successful batch; once
                            // it passes loopSliceCount the loop ends.
                            if (_isUploading)
                            {
                                batches_num += 1;
                                if (batches_num > loopSliceCount)
                                {
                                    flag = false;
                                }
                            }
                        }
                    }
                }
                // Clearing this flag ends the progress reporter's loop after its current sleep.
                IsWriting = false;
                // Reports the outcome to the server in every case that reaches here;
                // upload_success_flag is 1 only if IsUploading is still true.
                var Callback = APIFunc.FilesAddCallback(new FilesAddCallbackParameters
                {
                    target = FilesAddParam.target,
                    path_num = FilesAddParam.path_num,
                    path_name = FilesAddParam.path_name,
                    task_id=_taskId,
                    base_path_num = Base_Path_Num,
                    upload_filelist = new List<FileListAddCallback>
                    {
                        new FileListAddCallback
                        {
                            object_num=FilesAddContent.object_num,
                            object_name=FilesAddContent.name,
                            upload_success_flag=_isUploading?1:0,
                            size=FilesAddParam.upload_filelist[0].size,
                            extension=FilesAddParam.upload_filelist[0].extension,
                            upload_id = FilesAddContent.upload_id
                        }
                    }
                });

                if (Callback != null && Callback.access_status != null)
                {
                    // Only a successful callback on a run still uploading and not marked failed (6)
                    // completes the item and fills progress to 100%.
                    if (Callback.access_status.success && _uploadTag != 0x06 && _isUploading)
                    {
                        // Jumps progress to 100%, because slice writes cap UploadBytes at one byte
                        // below the file size.
                        _uploadBytes = _totalBytes;
                        _uploadTag = 0x02;
                        
                    }
                    else
                    {
                        // A failed callback or a stopped run keeps the message; finally then sets
                        // tag 3 unless the tag is already 6.
                        _uploadMsg = Callback.access_status.message;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                
            }
            finally
            {
                try
                {
                    IsWriting = false;
                    // Overwrite restart: a recursive call on the same thread with OverUpload set,
                    // so the existing-file wait is not entered again.
                    if (_isUploading && (_uploadTag == 7 || _uploadTag == 0))
                    {
                        _overUpload = true;
                        StartUpload();
                    }
                    else
                    {
                        // Every other exit ends the run; any tag other than complete (2) or failed
                        // (6), cancelled (5) included, becomes 3 with a message, using the
                        // localized "Upload_Error" text when none was stored.
                        _isUploading = false;
                        if (_uploadTag != 0x02 && _uploadTag != 0x06)
                        {
                            _uploadTag = 0x03;
                            if (string.IsNullOrEmpty(_uploadMsg))
                            {
                                _uploadMsg = LocalSetting.GetLanguageResources("Upload_Error");
                            }
                        }

                    }
                   
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// 文件操作进度查询
        /// </summary>
        private void DoFilesAddProgress(string objectNum, string uploadId, string target)
        {
            try
            {
                // Reports the upload to the server every five minutes while writing continues; the
                // flags are checked again after the sleep, so no report is sent once the run has
                // ended.
                while (IsWriting && _isUploading)
                {
                    Thread.Sleep(5 * 60 * 1000);
                    if (IsWriting && _isUploading)
                        APIFunc.FilesAddProgress(new FilesAddProgressParameters
                        {
                            target = target,
                            object_num = objectNum,
                            upload_id = uploadId
                        });
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 获取上传任务列表
        /// </summary>
        /// <param name="nextIndex"></param>
        /// <param name="sliceAllCount"></param>
        /// <returns></returns>
        private List<Task<bool>> GetUploadTaskList(ref int nextIndex, int sliceAllCount)
        {
            // Forces a collection before each batch of tasks is created.
            GC.Collect();
            // Tasks take the run's cancellation token, so a slice not yet started is cancelled
            // when any slice fails.
            TaskFactory taskFactory = new TaskFactory(_cts_su.Token);

            List<Task<bool>> uploadTask = new List<Task<bool>>();

            int count = FilesAddContent.file_sign_url.Count();
            for (int i = 0; i < count; i++)
            {
                // Copied into a local so each lambda captures its own index rather than the shared
                // counter.
                int suIndex = nextIndex; //线程数组下标 
                String signUrl = FilesAddContent.file_sign_url[i];
                int perPartSize = FilesAddContent.per_part_size;

                uploadTask.Add(taskFactory.StartNew(() =>
                {
                    return UploadFileSlice(signUrl, perPartSize, suIndex, sliceAllCount);
                }, _cts_su.Token));

                // One task per signed URL, with slice indices in the same order as the URLs.
                nextIndex += 1;
            }
            return uploadTask;
        }

        /// <summary>
        /// 文件上传
        /// </summary>
        private bool UploadFileSlice(String uploadUrl, int perPartSize, int sliceIndex, int sliceCount)
        {
            long uploadedBytes = 0;
            long fileSize = FilesAddParam.upload_filelist[0].size;
            try
            {
                // Byte offset of this slice, e.g. slice 2 with 4,194,304-byte parts starts at
                // 8,388,608.
                long resumePos = (long)FilesAddContent.per_part_size * sliceIndex;
                // Raises the per-host connection limit so the parallel slices can each hold an
                // open connection.
                ServicePointManager.DefaultConnectionLimit = 50;
                // The last slice takes the remainder, e.g. 10,485,760 - 8,388,608 = 2,097,152
                // bytes; every other slice is one full part.
                long length = (sliceIndex == sliceCount - 1) ? fileSize - resumePos : perPartSize;
                HttpWebRequest webR = WebRequest.Create(uploadUrl) as HttpWebRequest;
                webR.Proxy = APIFunc.GetProxy();
                // Two hours in milliseconds.
                webR.Timeout = 7200000;
                webR.Method = "PUT";
                webR.ProtocolVersion = HttpVersion.Version11;

                string ctype = MimeMapping.GetMimeMapping(FilesAddContent.name);
                if (string.IsNullOrWhiteSpace(ctype))
                    ctype = "multipart/form-data";

                // Content type is guessed from the server-side file name, falling back to
                // multipart/form-data, with a tick count appended as boundary.
                webR.ContentType = ctype + "; boundary=" + System.Environment.TickCount;
                // With write buffering off, the body is streamed straight to the server, so the
                // bytes written must add up to this length.
                webR.ContentLength = length;
                webR.AllowWriteStreamBuffering = false;
                webR.AllowAutoRedirect = true;
                webR.UserAgent = "Mozilla/5.0 (compatible; MSIE 10.0; Windows NT 6.2; WOW64; Trident/6.0)";
                webR.Accept = "text/html, application/xhtml+xml, */*";

                #region "二进制分段上传"
                using (Stream RequestStream = webR.GetRequestStream())
                {
                    // Each slice opens its own read-only handle, so parallel slices can seek
                    // independently within the same file.
                    using (var fileStream = new FileStream(_fileUploadPathName, FileMode.Open, FileAccess.Read, FileShare.Read, 64 * 1024, FileOptions.Asynchronous | FileOptions.SequentialScan))
                    {
                        byte[] inbytes = new byte[_intReadBytes];
                        int readLength;
                        fileStream.Seek(resumePos, SeekOrigin.Begin);
                        // Stops reading as soon as IsUploading is cleared, which lets another
                        // slice's failure halt this one.
                        while (_isUploading && (readLength = fileStream.Read(inbytes, 0, _intReadBytes)) > 0)
                        {
                            RequestStream.Write(inbytes, 0, readLength);
                            RequestStream.Flush();

                            // Progress is changed on the UI dispatcher thread, so concurrent
                            // slices do not race on UploadBytes; the sum is held below the file
                            // size so completion comes only from the callback.
                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
                            {
                                if (_uploadBytes + readLength >= fileSize)
                                {
                                    _uploadBytes = fileSize - 1;
                                }
                                else
                                {
                                    _uploadBytes += readLength;
                                }
                            }));

                            uploadedBytes += readLength;
                            // Stops at the slice boundary instead of reading into the next slice's
                            // bytes.
                            if (uploadedBytes >= length)
                                break;
                        }
                        Array.Clear(inbytes, 0, _intReadBytes);
                    }
                }
                // The response is read only if the run is still active; only status 200 counts as
                // success.
                if (_isUploading)
                {
                    using (HttpWebResponse response = webR.GetResponse() as HttpWebResponse)
                    {
                        if (response.StatusCode == HttpStatusCode.OK && _isUploading)
                            return true;
                    }
                }
                #endregion
                if (webR != null)
                {
                    webR.Abort();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            // Any path other than a 200 response clears IsUploading, which stops the other slices
            // and the batch loop.
            _isUploading = false;
            return false;
        }

        /// <summary>
        /// HTTPS
        /// </summary>
        /// <returns></returns>
        public bool CheckValidationResult(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            // Accepts a server certificate only when there are no SSL policy errors; the signature
            // fits a certificate validation callback.
            return errors == System.Net.Security.SslPolicyErrors.None;
        }
    }
}
