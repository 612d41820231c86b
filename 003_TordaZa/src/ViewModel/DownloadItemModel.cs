/*
 * Downloads one server file to a local folder and holds the bindable state that shows its
 * progress. StartDownload drives the run. For offline items it first calls GetFileInfo to refresh
 * the metadata, then GetDownloadUrl to get a signed URL and a callback token. It streams the body
 * into a temporary file and moves that file into place once the received bytes reach the reported
 * total. IsDownloading is both the precondition and the cancel flag: clearing it stops the run,
 * and the item ends Cancelled, otherwise Failed or Downloaded. A one-second SpeedTimer turns byte
 * deltas into Speed, and CallBack reports the byte counts once the server has answered with
 * success.
 */
using Newtonsoft.Json;
using Prism.Mvvm;
using TordaZa.Model.Base;
using TordaZa.Model.Common;
using TordaZa.Model.Parameters;
using TordaZa.Model.WebResult;
using TordaZa.Utils;
using TordaZa.Utils.SQLite;
using TordaZa.View;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Timers;

namespace TordaZa.ViewModel
{
    public class DownloadItemModel : BindableBase
    {
        /// <summary>
        /// Size of the buffer each stream read fills, 1 MiB, so one loop pass writes at most this
        /// many bytes and raises Progress once.
        /// </summary>
        private readonly int _intReadBytes = 1048576;
        public string DownloadItemKey { get; set; }
        /// <summary>
        /// Request used to get the signed URL; GetFileInfo rewrites its path and first file name
        /// for offline items, and CallBack takes its target, so file_list needs at least one entry
        /// on the preview and offline paths.
        /// </summary>
        public FilesGetRequestModel FilesGetRequest { get; set; }
        /// <summary>
        /// Must be set for offline items, since StartDownload, GetFileInfo and SaveOffline read and
        /// write it without null checks.
        /// </summary>
        public OfflineFileInfoModel OfflineFileInfo { get; set; }
        public string ObjectNum { get; set; }
        public string Version { get; set; }

        /// <summary>
        /// Created anew on every StartDownload run, started only after response headers arrive, and
        /// stopped and disposed in the finally block.
        /// </summary>
        public Timer SpeedTimer;

        /// <summary>
        /// Turned on once the server answers with a success status; CallBack sends nothing while it
        /// is false.
        /// </summary>
        public bool NeedCallback { get; set; }
        /// <summary>
        /// Object name reported by CallBack, taken from the request's first file for video previews
        /// and from the server result otherwise.
        /// </summary>
        public string CallBackName { get; set; }
        /// <summary>
        /// Holds a DownloadTypeEnum value as an int; Open, Offline and Download choose the
        /// temporary and final file naming in StartDownload.
        /// </summary>
        public int DownloadType { get; set; }

        private string _downloadUrl;
        public string DownloadUrl
        {
            get { return _downloadUrl; }
            set
            {
                SetProperty(ref _downloadUrl, value);
            }
        }
        private string _callBackCode;
        public string CallBackCode
        {
            get
            {
                // A null code reads as an empty string, and that empty string is stored so later
                // reads return the same value.
                return _callBackCode ?? (_callBackCode = "");
            }
            set
            {
                SetProperty(ref _callBackCode, value);
            }
        }

        private long _downloadBytes; //已下载的大小
        public long DownloadBytes
        {
            get { return _downloadBytes; }
            set
            {
                SetProperty(ref _downloadBytes, value);
                // Progress and Size both derive from the byte counts, so bindings to them refresh
                // whenever this setter runs; StartDownload adds to the field directly and does not
                // pass through here.
                RaisePropertyChanged(nameof(Progress));
                RaisePropertyChanged(nameof(Size));
            }
        }
        private long _totalBytes; //文件总大小
        public long TotalBytes
        {
            get { return _totalBytes; }
            set
            {
                SetProperty(ref _totalBytes, value);
                RaisePropertyChanged(nameof(Progress));
            }
        }
        public double Progress
        {
            get
            {
                // Returns a fraction from 0 to 1 in whole-percent steps; a finished empty file
                // reports 1 and any other zero total reports 0.
                if (TotalBytes == 0 && DownloadEnum.Downloaded.Equals(DownloadTag))
                {
                    return 1;
                }
                else if (TotalBytes != 0)
                {
                    // The long division truncates before the double scaling: 512 of 1000 bytes
                    // gives 51200/1000 = 51, then 0.51.
                    return Math.Round(DownloadBytes * 100 / TotalBytes / 100d, 2);
                }
                else
                {
                    return 0;
                }
            }
            // The assigned value is ignored; setting Progress only raises the change so bindings
            // re-read the computed getter, which the read loop relies on.
            set
            {
                //定义set，防止UI控件绑定对象时报错
                RaisePropertyChanged(nameof(Progress));
            }
        }

        private bool _isDownloading;
        public bool IsDownloading
        {
            get { return _isDownloading; }
            set
            {
                SetProperty(ref _isDownloading, value);
            }
        }

        /// <summary>
        /// Set true while the body is copied into the temporary file, and false after the copy and
        /// again in StartDownload's finally block.
        /// </summary>
        public bool IsWriting { get; set; }

        private string _speed = "0B/s";
        public string Speed
        {
            get
            {
                return _speed;
            }
            set
            {
                SetProperty(ref _speed, value);
            }
        }

        private DownloadEnum _downloadTag;
        public DownloadEnum DownloadTag
        {
            get { return _downloadTag; }
            set
            {
                // Raises the change even when the value is unchanged; StartDownload writes the
                // backing field directly, so its tag changes raise nothing.
                _downloadTag = value;
                RaisePropertyChanged(nameof(DownloadTag));
            }
        }

        private string _downloadMsg = "";
        public string DownloadMsg
        {
            get { return _downloadMsg; }
            set
            {
                SetProperty(ref _downloadMsg, value);
            }
        }

        private string _fileDownloadPath;
        public string FileDownloadPath
        {
            get
            {
                return _fileDownloadPath ?? (_fileDownloadPath = "");
            }
            set
            {
                SetProperty(ref _fileDownloadPath, value);
            }
        }

        private string _fileName;
        public string FileName
        {
            get
            {
                return _fileName ?? (_fileName = "");
            }
            set
            {
                _fileName = value;
                RaisePropertyChanged(nameof(FileName));
            }
        }

        private string _fileName_show;
        public string FileName_Show
        {
            get
            {
                return _fileName_show ?? (_fileName_show = "");
            }
            set
            {
                _fileName_show = value;
                RaisePropertyChanged(nameof(FileName_Show));
            }
        }

        private string _size;
        public string Size
        {
            // Rebuilt on every read as the downloaded and total counts, each formatted by
            // CommonUtils.FileSizeConvert and joined by a slash, so any value given to the setter
            // is replaced at the next read.
            get { return _size = CommonUtils.FileSizeConvert(_downloadBytes) + "/" + CommonUtils.FileSizeConvert(_totalBytes); }
            set
            {
                _size = value;
                RaisePropertyChanged(nameof(Size));
            }
        }

        private string _extension;
        public string Extension
        {
            get
            {
                return _extension ?? (_extension = "");
            }
            set
            {
                _extension = value;
                RaisePropertyChanged(nameof(Extension));
            }
        }

        private string _pictureThumbnail;
        public string PictureThumbnail
        {
            get
            {
                return _pictureThumbnail ?? (_pictureThumbnail = "");
            }
            set
            {
                _pictureThumbnail = value;
                RaisePropertyChanged(nameof(PictureThumbnail));
            }
        }

        private int _downloadSort;
        public int DownloadSort
        {
            get
            {
                return _downloadSort;
            }
            set
            {
                _downloadSort = value;
                RaisePropertyChanged(nameof(DownloadSort));
            }
        }

        private string _fileDownloadName;
        public string FileDownloadName
        {
            get
            {
                return _fileDownloadName ?? (_fileDownloadName = "");
            }
            set
            {
                SetProperty(ref _fileDownloadName, value);
            }
        }

        /// <summary>
        /// Byte count seen at the previous timer tick; its difference to the current count is the
        /// speed for the last second.
        /// </summary>
        public long _downloadedBytesTemp;  //下载速度记录

        /// <summary>
        /// Static, so the tick handlers of all items share this one lock.
        /// </summary>
        private static Object syncObject = new Object();//线程锁对象
        public DownloadItemModel()
        {
            DownloadItemKey = System.DateTime.Now.Ticks.ToString();
        }

        /// <summary>
        /// Runs on a timer thread each second; with 6,048,576 bytes now and 5,000,000 at the last
        /// tick the delta is 1,048,576 bytes, shown with a /s suffix. It writes the backing field,
        /// so no PropertyChanged for Speed is raised here.
        /// </summary>
        public void SpeedTimer_Tick(object source, ElapsedEventArgs e)
        {
            try
            {      
                // A stopped item, or one whose tag is still the enum's default value, shows 0B/s.
                if (_isDownloading && _downloadTag != default(DownloadEnum))
                {
                    lock (syncObject)
                    {
                        long currSecondDownloadedBytes = _downloadBytes - _downloadedBytesTemp;
                        _speed = CommonUtils.FileSizeConvert(currSecondDownloadedBytes) + "/s";
                        _downloadedBytesTemp = _downloadBytes;
                    }    
                }
                else
                {
                    _speed = "0B/s";
                }
            }
            catch (Exception ex)
            {                
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Sets DownloadUrl, CallBackCode and CallBackName, and returns true only when the server
        /// gives a non-blank signed URL. A server refusal copies its message into DownloadMsg, and
        /// an exception is logged and yields false. The Extension field is read directly, so it
        /// must be set before the call.
        /// </summary>
        public bool GetDownloadUrl()
        {
            try
            {
                // Cleared first so a failed call never leaves an earlier URL behind for
                // StartDownload's blank check.
                _downloadUrl = "";
                var lowerExtension = _extension.ToLower();
                // Only Open requests for mp4, avi, wmv or mov files go through APIFunc.FileOpen;
                // any other type or extension falls through to the files request below.
                if (DownloadType == (int)DownloadTypeEnum.Open && ("mp4".Equals(lowerExtension) || "avi".Equals(lowerExtension) || "wmv".Equals(lowerExtension) || "mov".Equals(lowerExtension)))//文件视频预览判断
                {
                    var fileOpenResult = APIFunc.FileOpen(FilesGetRequest);
                    if (fileOpenResult != null && fileOpenResult.access_status != null)
                    {
                        if (fileOpenResult.access_status.success)
                        {
                            if (!string.IsNullOrWhiteSpace(fileOpenResult.file_sign_url))
                            {
                                _downloadUrl = fileOpenResult.file_sign_url;
                                _callBackCode = fileOpenResult.callback_token;
                                CallBackName = FilesGetRequest.file_list[0].object_name;
                                return true;
                            }
                        }
                        else
                        {
                            _downloadMsg = fileOpenResult.access_status.message;
                        }
                    }
                    // A preview request that fails never falls back to the files request.
                    return false;
                }
                // A file of a backup gets its URL from the backup, any other from "files".
                FilesGetResultModel filesGetResult = FilesGetRequest is FilesBackupRequestModel filesBackupRequest ? APIFunc.GetBackupFiles(filesBackupRequest) : APIFunc.FilesGet(FilesGetRequest);
                if (filesGetResult != null && filesGetResult.access_status != null)
                {
                    if (filesGetResult.access_status.success)
                    {
                        if (!string.IsNullOrWhiteSpace(filesGetResult.file_sign_url))
                        {
                            _downloadUrl = filesGetResult.file_sign_url;
                            _callBackCode = filesGetResult.callback_token;
                            CallBackName = filesGetResult.object_name;
                            return true;
                        }
                    }
                    else
                    {
                        _downloadMsg = filesGetResult.access_status.message;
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
        /// 开始下载
        /// </summary>
        public void StartDownload()
        {
            // Blocks the calling thread for the whole transfer. When IsDownloading is false it
            // returns before the try, so no finally block runs and no callback is sent.
            if (!_isDownloading)
            {
                return;
            }
            string watcherPath = "";
            try
            {            
                // The tag starts at Downloading and becomes Downloaded only after the final move;
                // the finally block sets Failed or Cancelled otherwise.
                _downloadTag = DownloadEnum.Downloading;
                SpeedTimer = new Timer(1000);
                SpeedTimer.Elapsed += new ElapsedEventHandler(SpeedTimer_Tick);
                SpeedTimer.AutoReset = true;//每到指定时间Elapsed事件是触发一次（false），还是一直触发（true）

                if (_isDownloading && DownloadType == (int)DownloadTypeEnum.Offline)
                {
                    // Refreshes the metadata before the URL request, because GetFileInfo may
                    // rename the file and update the request's path and file name.
                    GetFileInfo();
                    // Stops early while another process holds the local copy; the message set here
                    // survives the finally block, which fills in DownloadMsg only when it is empty
                    // or the network is down.
                    if (CommonUtils.FileIsUsed(Path.Combine(_fileDownloadPath, _fileName)))
                    {
                          _downloadMsg = LocalSetting.GetLanguageResources("Offline_FileOccupied");//解决 另一个程序正在使用 该文件进程。
                        return;
                    }
                    // The path is added only if absent and is removed again in the finally block.
                    watcherPath = (OfflineFileInfo.local_path_name + _fileName).ToLower();
                    if (!LocalSetting.MainWind._avoidWatcherPathList.Contains(watcherPath))
                    {
                        LocalSetting.MainWind._avoidWatcherPathList.Add(watcherPath);
                    }
                }

                // When GetDownloadUrl returns false the transfer is skipped and the finally block
                // marks the item Failed.
                if (GetDownloadUrl())
                {
                    if (string.IsNullOrWhiteSpace(_downloadUrl))
                    {
                        return;
                    }
                    string realFileDownloadPath;
                    // The name part is cut to 100 characters for a Download item's temporary name:
                    // a 120-character base name ending in .pdf keeps its first 100 characters plus
                    // .pdf.
                    string realFileName = Path.GetFileNameWithoutExtension(_fileName);
                    if (realFileName.Length > 100)
                    {
                        realFileName = realFileName.Substring(0, 100);
                    }
                    realFileName += Path.GetExtension(_fileName);

                    if (DownloadType == (int)DownloadTypeEnum.Open)//文件视频预览
                    {
                        var lowerExtension = _extension.ToLower();
                        if ("mp4".Equals(lowerExtension) || "avi".Equals(lowerExtension) || "wmv".Equals( lowerExtension) || "mov".Equals(lowerExtension))
                        {
                            // Previews always end as .mp4: clip.avi becomes clip.mp4, with the
                            // temporary file clip.mp4.tmp.
                            _fileName = _fileName.Substring(0, _fileName.LastIndexOf('.')) + ".mp4";
                        }
                        realFileDownloadPath = Path.Combine(_fileDownloadPath, _fileName + ".tmp");
                        // The temporary file is deleted first because the body is appended to it
                        // below.
                        CommonUtils.DeleteFile(realFileDownloadPath);
                        CommonUtils.CreateDirectory(_fileDownloadPath);
                    }
                    else if (DownloadType == (int)DownloadTypeEnum.Offline)//本地盘
                    {
                        realFileDownloadPath = Path.Combine(_fileDownloadPath, _fileName + ".tmp");
                        CommonUtils.DeleteFile(realFileDownloadPath);
                        CommonUtils.CreateDirectory(_fileDownloadPath);
                    }
                    else
                    {
                        // Download and any other type never reuse a temporary file: the name is
                        // joined with the tick count, and a counter goes after the ticks until the
                        // path is free, as in report.pdf_<ticks>_download.tmp, then
                        // report.pdf_<ticks>1_download.tmp.
                        if (!Directory.Exists(_fileDownloadPath))
                        {
                            Directory.CreateDirectory(_fileDownloadPath);
                        }
                        string tick = DateTime.Now.Ticks.ToString();
                        string tempFileName = realFileName + "_" + tick + "_download.tmp";
                        realFileDownloadPath = Path.Combine(_fileDownloadPath, tempFileName);
                        int i = 0;
                        while (File.Exists(realFileDownloadPath))
                        {
                            i++;
                            realFileDownloadPath = Path.Combine(_fileDownloadPath, realFileName + "_" + tick + i + "_download.tmp");
                        }
                    }
                    // Points at the temporary file during the transfer and at the final file after
                    // success.
                    _fileDownloadName = realFileDownloadPath;
                    // Cancellation is checked again before any request is sent.
                    if (!_isDownloading)
                    {
                        return;
                    }
                    // The proxy from APIFunc.GetProxy applies to this request.
                    using (HttpClientHandler handler = new HttpClientHandler() { Proxy = APIFunc.GetProxy() })
                    using (var httpClient = new HttpClient(handler))
                    {
                        var request = new HttpRequestMessage
                        {
                            RequestUri = new Uri(_downloadUrl)
                        };
                        // With ResponseHeadersRead the call returns after the headers, so the body
                        // is streamed below instead of buffered; .Result blocks until then.
                        HttpResponseMessage response = httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).Result;
                        if (response.IsSuccessStatusCode)
                        {
                            // From here on, finally reports the transfer to the server with the
                            // total and received byte counts, whether or not every byte arrived.
                            NeedCallback = true;
                            // A Content-Range total wins over Content-Length; if neither value is
                            // present, .Value throws and the outer catch marks the item Failed
                            // with the exception message.
                            if (response.Content.Headers.ContentRange != null)
                            {
                                _totalBytes = response.Content.Headers.ContentRange.Length.Value;
                            }
                            else
                            {
                                _totalBytes = response.Content.Headers.ContentLength.Value;
                            }
                            // A cancel at this point still leaves NeedCallback true, so the server
                            // is told the byte counts reached so far.
                            if (!_isDownloading)
                            {
                                return;
                            }
                            // The speed timer runs only while the body is being read.
                            SpeedTimer.Start();

                            // An empty body gives no read that would create the file, so it is
                            // created here; CreateNew throws if the temporary path already exists.
                            if (_totalBytes==0)
                            {
                                FileStream fsZero = new FileStream(realFileDownloadPath, FileMode.CreateNew, FileAccess.Write, FileShare.ReadWrite); 
                                fsZero.Close();
                                fsZero.Dispose();
                            }

                            using (Stream stream = response.Content.ReadAsStreamAsync().Result)
                            {
                                // A read that waits longer than 15 seconds throws, which ends the
                                // loop below.
                                stream.ReadTimeout = 15000;
                                IsWriting = true;
                                //使用固定大小的缓冲区进行循环读取

                                int contentLength;
                                byte[] buffer = new byte[_intReadBytes];
                                using (FileStream fileStream = new FileStream(realFileDownloadPath, FileMode.Append,
                                    FileAccess.Write, FileShare.ReadWrite, 65536, FileOptions.Asynchronous | FileOptions.SequentialScan))
                                {
                                    // Exceptions from reading or writing end the loop without
                                    // being rethrown; the byte check below then decides between
                                    // finishing and leaving the partial temporary file.
                                    try
                                    {
                                        // The cancel flag is checked before every read, so
                                        // clearing IsDownloading stops the loop within one buffer.
                                        while (_isDownloading && (contentLength = stream.Read(buffer, 0, _intReadBytes)) > 0)
                                        {
                                            fileStream.Write(buffer, 0, contentLength);
                                            _downloadBytes += contentLength;
                                            // The assigned value is discarded; the assignment only
                                            // raises Progress for bindings.
                                            Progress = _totalBytes==0 ? 0 : Math.Round(_downloadBytes * 100 / _totalBytes / 100d, 2);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                // Reaching the reported total counts as complete, and an empty
                                // file passes with 0 >= 0; a cancelled or broken transfer takes
                                // the else branch and the temporary file stays.
                                if (_downloadBytes >= _totalBytes)
                                {
                                    string fileDownloadPath = Path.Combine(_fileDownloadPath, _fileName);
                                    if (DownloadType == (int)DownloadTypeEnum.Download)
                                    {
                                        string noFileNameExt = Path.GetFileNameWithoutExtension(_fileName);
                                        string fileNameExt = Path.GetExtension(_fileName);
                                        int i = 0;
                                        // Existing files are never overwritten: report.pdf becomes
                                        // report(1).pdf, then report(2).pdf, and FileName follows
                                        // the chosen name.
                                        while (File.Exists(fileDownloadPath))
                                        {
                                            i++;
                                            fileDownloadPath = Path.Combine(_fileDownloadPath, noFileNameExt + string.Format("({0})", i) + fileNameExt);
                                        }
                                        _fileName = Path.GetFileName(fileDownloadPath);
                                        File.Move(realFileDownloadPath, fileDownloadPath);
                                    }
                                    else if (DownloadType == (int)DownloadTypeEnum.Offline)
                                    {
                                        // Re-adds the path built from the current file name before
                                        // the file is touched.
                                        if (!LocalSetting.MainWind._avoidWatcherPathList.Contains((OfflineFileInfo.local_path_name + _fileName).ToLower()))
                                        {
                                            LocalSetting.MainWind._avoidWatcherPathList.Add((OfflineFileInfo.local_path_name + _fileName).ToLower());
                                        }
                                        // An offline copy replaces any existing local file.
                                        if (File.Exists(fileDownloadPath))
                                        {
                                            File.Delete(fileDownloadPath);
                                        }                                                                         
                                        File.Move(realFileDownloadPath, fileDownloadPath);
                                        // The offline record is saved only if the run was not
                                        // cancelled in the meantime. An exception from SaveOffline
                                        // reaches the outer catch before the tag is set to
                                        // Downloaded, so the item ends Failed.
                                        if (_isDownloading)
                                        {
                                            OfflineFileInfo.local_size = _totalBytes;
                                            SaveOffline();
                                        }
                                    }
                                    else
                                    {
                                        File.Move(realFileDownloadPath, fileDownloadPath);
                                    }
                                    // Set only after the move, so a failed move leaves the item to
                                    // be marked Failed unless it was cancelled.
                                    _downloadTag = DownloadEnum.Downloaded;
                                    _fileDownloadName = fileDownloadPath;
                                }
                                else
                                {
                                    stream.Close();
                                }                                                   
                            }
                            IsWriting = false;
                        }
                        else
                        {
                            // A non-success status leaves NeedCallback false, so no callback is
                            // sent.
                            LogUtil.Error($"{response.StatusCode}:{_fileName} download fail");
                        }
                        response.Dispose();
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                _downloadMsg = ex.Message;
                return;
            }
            finally
            {
                try
                {
                    IsWriting = false;
                    // IsDownloading being false here means it was cleared during the run, and the
                    // item becomes Cancelled even if the transfer had completed.
                    if (!_isDownloading)
                    {
                        _downloadTag = DownloadEnum.Cancelled;
                    }
                    else
                    {
                        // A run that was not cancelled clears the flag itself, and a completed run
                        // keeps Downloaded.
                        _isDownloading = false;
                        if (_downloadTag != DownloadEnum.Downloaded)
                        {
                            _downloadTag = DownloadEnum.Failed;
                            // A missing network connection replaces any earlier message; otherwise
                            // an earlier message is kept, and the generic error text is used only
                            // when there is none.
                            if (!CommonUtils.IsNetworkConnected())
                            {
                                _downloadMsg = LocalSetting.GetLanguageResources("Msg_NetworkUnConnected");
                            }
                            else if (string.IsNullOrEmpty(_downloadMsg))
                            {
                                _downloadMsg = LocalSetting.GetLanguageResources("Msg_Error");
                            }
                        }
                    }
                    try
                    {
                        // Removes both the path recorded before the transfer and the one built
                        // from the possibly renamed file name, so the list holds neither once the
                        // run ends.
                        if (DownloadType == (int)DownloadTypeEnum.Offline)
                        {
                            if (LocalSetting.MainWind._avoidWatcherPathList.Contains((OfflineFileInfo.local_path_name + _fileName).ToLower()))
                            {
                                LocalSetting.MainWind._avoidWatcherPathList.Remove((OfflineFileInfo.local_path_name + _fileName).ToLower());
                            }
                            if (LocalSetting.MainWind._avoidWatcherPathList.Contains(watcherPath))
                            {
                                LocalSetting.MainWind._avoidWatcherPathList.Remove(watcherPath);
                            }
                        }
                    }
                    catch
                    {

                    }                  
                    // The timer is disposed here and rebuilt on the next StartDownload call.
                    SpeedTimer.Stop();
                    SpeedTimer.Dispose();
                    // Runs after every run that got a success response, whatever the outcome.
                    CallBack();
                }
                catch { }
            }          
        }

        /// <summary>
        /// Sends the object, callback token and both byte counts; a refusal from the server is
        /// shown as a toast through the main window's Dispatcher, and exceptions are only logged.
        /// </summary>
        public void CallBack()
        {
            try
            {
                if (NeedCallback)
                {
                    var request = new DownloadCallbackParameters
                    {
                        target = FilesGetRequest.target,
                        object_num = ObjectNum,
                        object_name = CallBackName,
                        callback_code = _callBackCode,
                        file_size = _totalBytes,
                        file_download_size = _downloadBytes
                    };
                    ResultAccessStatus resultAccess = APIFunc.DownloadCallback(request);
                    if (resultAccess != null && resultAccess.access_status != null)
                    {
                        if (!resultAccess.access_status.success)
                        {
                            LocalSetting.MainWind.Dispatcher.Invoke(() =>
                            {
                                LocalSetting.ToastMessageShow(resultAccess.access_status.message, true, 3000);
                            });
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
        /// Asks the server for the current attributes of ObjectNum and copies them into
        /// OfflineFileInfo and FilesGetRequest; on a failed or missing result nothing is copied,
        /// and exceptions are logged.
        /// </summary>
        public void GetFileInfo()
        {
            try
            {
                FileInfoRequestModel fileInfoRequest = new FileInfoRequestModel();
                fileInfoRequest.target = FilesGetRequest.target;
                // The lookup goes by object number alone, with an empty path and name.
                fileInfoRequest.path_num = new string[0];
                fileInfoRequest.path_name = "";
                fileInfoRequest.object_num = ObjectNum;
                fileInfoRequest.object_name = "";
                // The share origin is passed through, and any other origin is sent as an empty
                // string.
                fileInfoRequest.operation_origin = FileScopeEnum.share.ToString() == FilesGetRequest.operation_origin ? FileScopeEnum.share.ToString() : "";

                var fileInfoResult = APIFunc.GetFileInfo(fileInfoRequest, true);
                if (fileInfoResult != null && fileInfoResult.access_status.success)
                {
                    if (fileInfoResult.file_attribute != null)
                    {
                        OfflineFileInfo.name = Path.GetFileName(fileInfoResult.file_attribute.full_path);
                        OfflineFileInfo.update_time =fileInfoResult.file_attribute.updated_date;
                        OfflineFileInfo.local_update_time = OfflineFileInfo.update_time;
                        OfflineFileInfo.access = fileInfoResult.file_attribute.access.ToString();
                        OfflineFileInfo.size = (long)fileInfoResult.file_attribute.size;
                        OfflineFileInfo.delete_time = fileInfoResult.file_attribute.delete_date;
                        if (fileInfoResult.file_attribute.path_num != null)
                        {
                            // The offline record stores the path numbers comma-joined, while the
                            // request keeps the array.
                            OfflineFileInfo.path_num = string.Join(",", fileInfoResult.file_attribute.path_num);
                            FilesGetRequest.path_num = fileInfoResult.file_attribute.path_num;
                            
                        }
                        OfflineFileInfo.path_name = fileInfoResult.file_attribute.path_name;
                        FilesGetRequest.path_name = fileInfoResult.file_attribute.path_name;

                        // The next files request then asks for the file under its current server
                        // name.
                        FilesGetRequest.file_list[0].object_name = OfflineFileInfo.name;

                        // For a record already saved, a server-side rename deletes the old local
                        // file and switches to the new name; a new record keeps its local name.
                        if (OfflineFileInfo.key_file>0)
                        {
                            if (OfflineFileInfo.local_name!=OfflineFileInfo.name)
                            {
                                CommonUtils.DeleteFile(Path.Combine(_fileDownloadPath, OfflineFileInfo.local_name));              
                            }
                            OfflineFileInfo.local_name = OfflineFileInfo.name;
                            _fileName = OfflineFileInfo.name;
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
        /// Stamps the download time and resets change_status to None before writing; with no try
        /// block here, a database error goes to the caller.
        /// </summary>
        public void SaveOffline()
        {
            OfflineFileInfo.download_time = CommonUtils.GetNowString("yyyy-MM-dd HH:mm:ss");
            OfflineFileInfo.change_status = ((int)OfflineChangeStatusEnum.None).ToString();
            if (OfflineFileInfo.key_file > 0)//不为0时就是 SQLite 中的 ID
            {
                SQLiteUtil.UpdateTbOfflineFile(OfflineFileInfo);
            }
            else
            {
                SQLiteUtil.InsertTbOfflineFile(OfflineFileInfo);
            }
        }

    }
}
