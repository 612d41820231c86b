/*
 * Downloads the installer MSI into the upgrade cache inside a modal window that shows a progress
 * bar, byte counts and a speed refreshed once per second. The constructor marks the model as
 * downloading and makes it the DataContext. Window_Loaded then runs StartDownload on a worker
 * task, which streams chunks of up to 1 MB to disk, raises DownloadBytes, and pushes the bar value
 * and the speed text through the Dispatcher. UpgradeProgressModel holds this shared state, and its
 * timer callback turns the byte count into a speed string. The dialog closes with DialogResult
 * true only when all expected bytes were written; Cancel ends the whole process.
 */
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json.Linq;
using TordaZa.Style.ControlEx;
using TordaZa.Utils;
using TordaZa.ViewModel;
using Prism.Mvvm;
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using System.Web.UI.WebControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Timers;

namespace TordaZa.View.WinView
{
    /// <summary>
    /// AppUpgradeWin.xaml interaction logic
    /// </summary>
    public partial class AppUpgradeWin : Window
    {
        /// <summary>
        /// The window's DataContext; the worker thread, the timer thread and the Cancel handler all
        /// write to it.
        /// </summary>
        private UpgradeProgressModel progressModel;
        public AppUpgradeWin(string url)
        {
            InitializeComponent();
            progressModel = new UpgradeProgressModel();
            progressModel.downloadUrl = url;
            // Must be true before loading, because StartDownload returns at once when it is false.
            progressModel.IsDownloading = true;
            this.DataContext = progressModel;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs on a thread-pool task so the blocking network calls stay off the UI thread;
                // StartDownload handles its own errors.
                Task.Factory.StartNew(() =>
                {
                    StartDownload(progressModel);
                });
            }
            catch { }
        }

        /// <summary>
        /// Bindable download state; SetProperty raises a change only when the value differs, and
        /// DownloadBytes and TotalBytes also announce the derived Progress and Size.
        /// </summary>
        public class UpgradeProgressModel : BindableBase
        {
            /// <summary>
            /// StartDownload creates this timer with a 1000 ms interval and stops and disposes it
            /// in its finally block.
            /// </summary>
            public Timer SpeedTimer;//Timer for calculating the download speed
            /// <summary>
            /// Buffer size and the largest request per Read: 1,048,576 bytes.
            /// </summary>
            public readonly int _intReadBytes = 1048576;//1MB length
            public string downloadUrl { get; set; }//file download URL
            private long _downloadBytes;
            /// <summary>
            /// Byte count seen at the previous speed tick; its difference to _downloadBytes is the
            /// number of bytes received in the last second.
            /// </summary>
            public long _downloadedBytesTemp;
            private long _totalBytes;
            private bool _isDownloading;
            /// <summary>
            /// Shown until the first tick that sees an active download.
            /// </summary>
            private string _speed = "0B/s";
            private DownloadEnum _downloadTag;
            private string _downloadMsg = "";
            private string _fileDownloadPath;
            private string _size;
            public long DownloadBytes
            {
                get
                {
                    return _downloadBytes;
                }

                set
                {
                    SetProperty(ref _downloadBytes, value);
                    // Progress and Size are computed getters, so they are re-announced here for
                    // the bindings to re-read them.
                    RaisePropertyChanged(nameof(Progress));
                    RaisePropertyChanged(nameof(Size));
                }
            }
            public long TotalBytes
            {
                get
                {
                    return _totalBytes;
                }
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
                    // When the length is zero, the value is 100 only once the tag is Downloaded;
                    // otherwise it is 0.
                    if (TotalBytes == 0)
                    {
                        if (DownloadEnum.Downloaded.Equals(DownloadTag))
                        {
                            return 100;
                        }
                    }
                    if (TotalBytes != 0)
                    {
                        // The division is done on longs and truncates before the cast, so
                        // Math.Round has nothing left to round: 1,500,000 of 4,000,000 bytes gives
                        // 150,000,000 / 4,000,000 = 37, not 38.
                        return Math.Round((double)(DownloadBytes * 100 / TotalBytes), 0);
                    }
                    return 0;
                }
                set
                {
                    // The assigned value is discarded; assigning only re-raises the notification
                    // so the binding re-reads the getter.
                    RaisePropertyChanged(nameof(Progress));
                }
            }

            public bool IsDownloading
            {
                get
                {
                    return _isDownloading;
                }

                set
                {
                    SetProperty(ref _isDownloading, value);

                }
            }
            /// <summary>
            /// Plain flag with no notification; StartDownload sets it around the write phase.
            /// </summary>
            public bool IsWriting { get; set; }//Whether writing
            public string Speed
            {
                get { return _speed; }
                set
                {
                    SetProperty(ref _speed, value);
                }
            }
            public DownloadEnum DownloadTag
            {
                get { return _downloadTag; }
                // Unlike the SetProperty setters, this one raises a change even when the value is
                // unchanged.
                set
                {
                    _downloadTag = value;
                    RaisePropertyChanged(nameof(DownloadTag));
                }
            }
            public string DownloadMsg { get { return _downloadMsg; } set { SetProperty(ref _downloadMsg, value); } }
            /// <summary>
            /// Never returns null: a null field becomes an empty string on first read.
            /// </summary>
            public string FileDownloadPath { get { return _fileDownloadPath ??(_fileDownloadPath =""); } set { SetProperty(ref _fileDownloadPath, value); } }
            /// <summary>
            /// The getter rebuilds the text from the current byte counts on every read, as
            /// downloaded and total sizes joined by '/', so a value set from outside is overwritten
            /// at the next read.
            /// </summary>
            public string Size { get { return _size = CommonUtils.FileSizeConvert(_downloadBytes) + "/" + CommonUtils.FileSizeConvert(_totalBytes); } set {_size =  value; RaisePropertyChanged(nameof(Size)); } }

            /// <summary>
            /// Calculating download speed (timing)
            /// </summary>
            /// <param name="source"></param>
            /// <param name="e"></param>
            public void SpeedTimer_Tick(object source, ElapsedEventArgs e)
            {
                try
                {
                    // Before the download starts or after it stops, the speed reads 0B/s.
                    if (!_isDownloading || _downloadTag == DownloadEnum.None)
                    {
                        // Writes the field directly, so no PropertyChanged is raised; the worker
                        // copies Speed into the label by hand.
                        _speed = "0B/s";
                    }
                    else
                    {
                        // Runs on a thread-pool thread every second, so the difference since the
                        // last tick is the rate per second: 3,145,728 bytes now and 2,097,152
                        // before gives 1,048,576, which is converted and suffixed with /s.
                        lock (syncObject)
                        {
                            var temp = _downloadBytes - _downloadedBytesTemp;
                            _speed = CommonUtils.FileSizeConvert(temp) + "/s";
                            _downloadedBytesTemp = _downloadBytes;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex);
                }
            }
            /// <summary>
            /// Static, so every model instance shares this lock.
            /// </summary>
            private static object syncObject = new object();
        }
        /// <summary>
        /// Matches SetValue(DependencyProperty, object), so the progress bar's SetValue can be
        /// handed to Dispatcher.Invoke.
        /// </summary>
        private delegate void UpdateProgressBarDelegate(DependencyProperty dp, object value);
        public void StartDownload(UpgradeProgressModel progressModel)
        {
            // A call after the download has ended returns here, because the flag is already
            // cleared.
            if (!progressModel.IsDownloading) { return; }
            try
            {
                progressModel.DownloadTag = DownloadEnum.Downloading;
                // The timer is created here but starts only after the response succeeds and the
                // file is prepared.
                progressModel.SpeedTimer = new Timer(1000);
                progressModel.SpeedTimer.Elapsed += progressModel.SpeedTimer_Tick;
                progressModel.SpeedTimer.AutoReset = true;
                // Returning here still reaches the finally block, which marks the download Failed
                // and disposes the timer.
                if (string.IsNullOrWhiteSpace(progressModel.downloadUrl)) { return; };
                using (var handler = new HttpClientHandler { Proxy = APIFunc.GetProxy() })
                {
                    using (var client = new HttpClient(handler))
                    {
                        var request = new HttpRequestMessage { RequestUri = new Uri(progressModel.downloadUrl) };

                        // Completing on headers lets the body stream in chunks; .Result blocks
                        // this worker thread.
                        var response = client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).Result;
                        if (response.IsSuccessStatusCode)
                        {
                            // The total comes from Content-Range's full length when present,
                            // otherwise from Content-Length; a response with neither makes .Value
                            // throw, and the catch shows the error label.
                            if (response.Content.Headers.ContentRange != null)
                            {
                                progressModel.TotalBytes = response.Content.Headers.ContentRange.Length.Value;
                            }
                            else
                            {
                                progressModel.TotalBytes = response.Content.Headers.ContentLength.Value;
                            }
                            string fileDownloadPath = System.IO.Path.Combine(LocalSetting.LocalUpgradeCache, "TordaZaExplorer.msi");
                            if (!File.Exists(LocalSetting.LocalUpgradeCache))
                            {
                                CommonUtils.CreateDirectory(LocalSetting.LocalUpgradeCache);
                            }
                            // The stream below opens in Append mode, so an old installer must be
                            // removed or the new bytes would follow its contents.
                            if (File.Exists(fileDownloadPath))
                            {
                                CommonUtils.DeleteFile(fileDownloadPath);
                            }
                            progressModel.SpeedTimer.Start();

                            UpdateProgressBarDelegate updatePbCallback = new UpdateProgressBarDelegate(pro_DownloadProgress.SetValue);
                            // For a zero length, an empty file is created first with CreateNew, so
                            // the path exists even when the body has no bytes.
                            if (progressModel.TotalBytes == 0)
                            {
                                FileStream fileStream = new FileStream(fileDownloadPath, FileMode.CreateNew, FileAccess.Write, FileShare.ReadWrite);
                                fileStream.Close();
                                fileStream.Dispose();
                            }
                            using (var streamToRead = response.Content.ReadAsStreamAsync().Result)
                            {
                                // Each Read may wait up to 300,000 ms, five minutes.
                                streamToRead.ReadTimeout = 300000;
                                progressModel.IsWriting = true;
                                byte[] daBytes = new byte[progressModel._intReadBytes];
                                int intDaLen;

                                // Define asynchronous writing file stream
                                FileStream fileStream = new FileStream(fileDownloadPath,
                                                                        FileMode.Append,
                                                                        FileAccess.Write,
                                                                        FileShare.ReadWrite,
                                                                        65536,
                                                                        FileOptions.Asynchronous | FileOptions.SequentialScan);
                                using (fileStream)
                                {
                                    // IsDownloading is checked before every Read, so the Cancel
                                    // handler's write stops the loop after the current chunk.
                                    while (progressModel.IsDownloading && (intDaLen = streamToRead.Read(daBytes, 0, progressModel._intReadBytes)) > 0)
                                    {
                                        fileStream.Write(daBytes, 0, intDaLen);
                                        // Raises the Progress and Size notifications for the
                                        // bindings.
                                        progressModel.DownloadBytes += intDaLen;
                                        // Uses the same truncating integer percentage as the
                                        // Progress getter; the setter drops the value and only
                                        // raises the notification.
                                        progressModel.Progress = progressModel.TotalBytes == 0 ? 0 : Math.Round((double)(progressModel.DownloadBytes * 100 / progressModel.TotalBytes), 0);
                                        // Background priority queues the bar update behind input
                                        // and rendering, but Invoke still waits until it has run.
                                        pro_DownloadProgress.Dispatcher.Invoke(updatePbCallback, DispatcherPriority.Background, ProgressBar.ValueProperty, progressModel.Progress);

                                        // Only the timer refreshes Speed, so the label shows the
                                        // latest tick's rate whenever a chunk arrives.
                                        this.Dispatcher.Invoke(() => { return txt_DownloadSpeed.Text = progressModel.Speed; });
                                    }
                                }

                                // A body shorter than the total leaves the tag as Downloading,
                                // which the finally block turns into Failed.
                                if (progressModel.DownloadBytes >= progressModel.TotalBytes)
                                {
                                    progressModel.DownloadTag = DownloadEnum.Downloaded;
                                }
                            }
                            progressModel.IsWriting = false;
                            progressModel.IsDownloading = false;
                        }
                        else
                        {
                            LogUtil.Error(response.StatusCode.ToString() + ":TordaZaExplorer.msi download fail");
                        }
                        response.Dispose();
                    }
                }
            }
            catch (Exception e1)
            {
                LogUtil.Error(e1);
                this.Dispatcher.Invoke(() =>
                {
                    lab_ErrorMsg.Visibility = Visibility.Visible;
                    // This inner Invoke is already on the UI thread, so it runs at once.
                    this.Dispatcher.Invoke(() => { return txt_DownloadSpeed.Text = progressModel.Speed; });
                });
            }
            finally
            {
                try
                {
                    progressModel.IsWriting = false;
                    progressModel.IsDownloading = false;
                    // Anything short of Downloaded, such as a stopped loop or an exception, ends
                    // as Failed, with the error label shown and the speed reset.
                    if (progressModel.DownloadTag != DownloadEnum.Downloaded)
                    {
                        progressModel.DownloadTag = DownloadEnum.Failed;
                        this.Dispatcher.Invoke(() =>
                        {
                            lab_ErrorMsg.Visibility = Visibility.Visible;
                            this.Dispatcher.Invoke(() => { return txt_DownloadSpeed.Text = "0B/s"; });
                        });
                    }
                    else
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            // DialogResult true tells the caller of ShowDialog that the MSI is in
                            // place.
                            this.DialogResult = true;
                            this.Close();
                        });
                    }
                    // Reached on every path after the timer was created; exceptions here are
                    // swallowed.
                    progressModel.SpeedTimer.Stop();
                    progressModel.SpeedTimer.Dispose();
                }
                catch { }
            }
        }

        private void Btn_DownloadCancel_Click(object sender, RoutedEventArgs e)
        {
            // Stops the worker's loop, then shuts the application down; Environment.Exit(0) ends
            // the process without waiting for the worker or its finally block.
            progressModel.IsDownloading = false;
            this.DialogResult = false;
            this.Close();
            Application.Current.Shutdown();
            Environment.Exit(0);
        }
    }
}
