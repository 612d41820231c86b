/*
 * Downloads an update zip over HTTP inside a modal window, writes it to the upgrade cache,
 * extracts it into a folder named after the app version, and then closes with DialogResult true.
 * Window_Loaded starts DownloadAppPackage on a worker task. The worker streams the body to disk in
 * chunks of up to 1 MB and pushes the percentage to a text block through the Dispatcher.
 * UpdateProgressModel is the state shared by the worker and the Cancel handler: clearing
 * IsDownloading stops the read loop, and DownloadTag records how the download ended. _canClose
 * gates OnClosing so the window cannot close while extraction is running.
 */
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json.Linq;
using TordaZa.Style.ControlEx;
using TordaZa.Utils;
using TordaZa.ViewModel;
using Prism.Mvvm;
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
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
using TextBox = System.Windows.Controls.TextBox;
using Thread = System.Threading.Thread;
using Timer = System.Timers.Timer;

namespace TordaZa.View.WinView
{
    /// <summary>
    /// AppUpdateWin.xaml 的交互逻辑
    /// </summary>
    public partial class AppUpdateWin : Window
    {
        /// <summary>
        /// Shared across threads: the worker writes the progress and the tag, the Cancel handler
        /// clears IsDownloading and sets Cancelled, and the progress bar binds to it.
        /// </summary>
        private UpdateProgressModel _updateProgress;
        /// <summary>
        /// Buffer size and the largest request per Read, so a progress update follows every
        /// 1,048,576 bytes or fewer.
        /// </summary>
        public readonly int _intReadBytes = 1048576;//1MB
        /// <summary>
        /// Read by OnClosing, which cancels any close while this is false; only the extraction step
        /// sets it to false.
        /// </summary>
        public bool _canClose;

        /// <summary>
        /// 更新提示弹窗
        /// </summary>
        /// <param name="url">最新版下载地址</param>
        public AppUpdateWin(string url)
        {
            InitializeComponent();
            _updateProgress = new UpdateProgressModel();
            _updateProgress.DownloadUrl = url;
            // Only the progress bar binds to the model; the worker sets the percent text by hand.
            pro_Progress.DataContext = _updateProgress;
            // Closing is allowed until extraction begins.
            _canClose = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                
                // With the title-bar close button disabled, the dialog ends only through Cancel or
                // a finished download.
                CommonUtils.DisableCloseButton(this);
                // The download runs on a thread-pool task so its blocking .Result calls and stream
                // reads do not freeze the window; this try covers only the scheduling, and
                // DownloadAppPackage handles its own exceptions.
                Task.Factory.StartNew(() =>
                {
                    DownloadAppPackage();
                });
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        public void DownloadAppPackage()
        {
            try
            {
                // Returning here still passes through the finally block below, which settles the
                // tag and the buttons.
                if (string.IsNullOrWhiteSpace(_updateProgress.DownloadUrl)) { return; }
                LocalSetting.WriteLog("Start downloading DLL package", true);
                // Btn_Cancel_Click clears this flag to stop the read loop at its next check.
                _updateProgress.IsDownloading = true;

                _updateProgress.DownloadTag = DownloadEnum.Downloading;

                // Btn_Cancel_Click builds the same two paths to delete them after a cancel.
                string downloadPath = System.IO.Path.Combine(LocalSetting.LocalUpgradeCache, "TordaZa.zip");
                string decompressionPath = System.IO.Path.Combine(LocalSetting.LocalUpgradeCache, LocalSetting.AppVersion);

                //Clean up the old version of the installation package and decompression directory
                CommonUtils.DeleteFile(downloadPath);
                // The zip is opened in Append mode below, so deleting it first makes each run
                // start from an empty file; the extraction folder is emptied and recreated because
                // ZipFile.ExtractToDirectory throws when a target file already exists.
                CommonUtils.DeleteDirectory(decompressionPath, true);
                CommonUtils.CreateDirectory(decompressionPath);

                //Total size of the update package to be downloaded
                double totalProgress = 0.0;
                double curProgress = 0.0;
                using (var handler = new HttpClientHandler { Proxy = APIFunc.GetProxy() })
                {
                    using (var client = new HttpClient(handler))
                    {
                        var request = new HttpRequestMessage { RequestUri = new Uri(_updateProgress.DownloadUrl) };

                        // ResponseHeadersRead returns once the headers arrive, so the body is
                        // streamed chunk by chunk instead of being buffered whole; .Result blocks
                        // this worker thread, not the UI.
                        var response = client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).Result;
                        if (response.IsSuccessStatusCode)
                        {
                            // The total comes from the full length in Content-Range when that
                            // header is present, otherwise from Content-Length; a response with
                            // neither makes .Value throw, which goes to the catch and ends as
                            // Failed.
                            if (response.Content.Headers.ContentRange != null)
                            {
                                totalProgress = response.Content.Headers.ContentRange.Length.Value;
                            }
                            else
                            {
                                totalProgress = response.Content.Headers.ContentLength.Value;
                            }
                            //Download function was stopped
                            if (!_updateProgress.IsDownloading) { return; }

                            using (var streamToRead = response.Content.ReadAsStreamAsync().Result)
                            {
                                // Each Read may wait up to 300,000 ms, five minutes, before timing
                                // out.
                                streamToRead.ReadTimeout = 300000;
                                byte[] daBytes = new byte[_intReadBytes];
                                int intDaLen;

                                //Define asynchronous writing file stream
                                FileStream fileStream = new FileStream(downloadPath,
                                                                        FileMode.Append,
                                                                        FileAccess.Write,
                                                                        FileShare.ReadWrite,
                                                                        65536,
                                                                        FileOptions.Asynchronous | FileOptions.SequentialScan);
                                // The using only disposes the stream; Append writes at the end of
                                // the file, which is empty after the deletion above.
                                using (fileStream)
                                {
                                    // IsDownloading is tested before each Read, so a cancel takes
                                    // effect after the current chunk has been written; a Read
                                    // result of 0 marks the end of the body.
                                    while (_updateProgress.IsDownloading && (intDaLen = streamToRead.Read(daBytes, 0, _intReadBytes)) > 0)
                                    {
                                        fileStream.Write(daBytes, 0, intDaLen);
                                        curProgress += intDaLen;

                                        // The scale caps at 99 so that 100 appears only after
                                        // extraction: with every byte read,
                                        // curProgress*99/(totalProgress*100) is 0.99, which
                                        // becomes 99 after rounding and multiplying by 100; a
                                        // third of the file gives 0.33 and about 33; a zero total
                                        // shows 0.
                                        _updateProgress.UpdateProgress = (totalProgress == 0.0 ? 0 : Math.Round(curProgress * 99 / (totalProgress * 100), 2)) * 100;

                                        // Invoke blocks the worker until the UI thread has set the
                                        // text, which keeps the updates in order.
                                        this.Dispatcher.Invoke(() =>
                                        {
                                            txb_Progress.Text = _updateProgress.UpdateProgress.ToString() + '%';
                                        });

                                    }
                                }
                                // Extraction runs only when every expected byte has arrived and no
                                // cancel was seen; a body shorter than the total leaves the tag as
                                // Downloading, which the finally block turns into Failed.
                                if (curProgress >= totalProgress && _updateProgress.IsDownloading && _updateProgress.DownloadTag != DownloadEnum.Cancelled)
                                {
                                    // Closing is refused and Cancel is disabled while files are
                                    // extracted, so neither can delete the folder or close the
                                    // window mid-extraction.
                                    _canClose = false;
                                    this.Dispatcher.Invoke(() => { btn_Cancel.IsEnabled = false; });

                                    ZipFile.ExtractToDirectory(downloadPath, decompressionPath);

                                    // The finally block checks for Downloaded before closing the
                                    // window with DialogResult true.
                                    _updateProgress.DownloadTag = DownloadEnum.Downloaded;
                                    _canClose = true;
                                    _updateProgress.UpdateProgress = 100.0;
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        txb_Progress.Text = _updateProgress.UpdateProgress.ToString() + '%';
                                    });
                                }
                            }
                        }
                        else
                        {
                            LogUtil.Error(response.StatusCode.ToString() + ":Update Package download failed");
                            LocalSetting.WriteLog("DLL package download failed", true);
                        }
                        response.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                LocalSetting.WriteLog(e.Message + " --DownloadDLLPackage", true);
                LogUtil.Error(e);
                // Any exception allows closing again, including one thrown during extraction after
                // _canClose was set to false.
                _canClose = true;
            }
            finally
            {
                try
                {
                    // This block runs for every exit path, including the early returns.
                    _updateProgress.IsDownloading = false;

                    // Any other tag, such as Downloading after a short body or an exception,
                    // becomes Failed: the error text appears and Cancel is re-enabled as the way
                    // out.
                    if (_updateProgress.DownloadTag != DownloadEnum.Downloaded && _updateProgress.DownloadTag != DownloadEnum.Cancelled)
                    {
                        _updateProgress.DownloadTag = DownloadEnum.Failed;
                        _canClose = true;
                        this.Dispatcher.Invoke(() =>
                        {
                            txb_ErrorMsg.Visibility = Visibility.Visible;
                            btn_Cancel.IsEnabled = true;
                        });
                    }
                    else
                    {
                        // Both Downloaded and Cancelled reach this branch, which closes the window
                        // with DialogResult true.
                        this.Dispatcher.Invoke(() =>
                        {
                            _canClose = true;
                            this.DialogResult = true;
                            LocalSetting.WriteLog("DLL package is downloaded", true);
                            this.Close();
                        });
                    }
                }
                catch { }
            }
        }

        private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The worker's loop condition and the checks after the loop read these two values.
                _updateProgress.IsDownloading = false;
                _updateProgress.DownloadTag = DownloadEnum.Cancelled;

                // Blocks the UI thread for 500 ms so the worker can leave its loop before the
                // files below are deleted.
                Thread.Sleep(500);//Give time to stop downloading

                string downloadPath = System.IO.Path.Combine(LocalSetting.LocalUpgradeCache, "TordaZa.zip");
                string decompressionPath = System.IO.Path.Combine(LocalSetting.LocalUpgradeCache, LocalSetting.AppVersion);

                // Removes the partial zip and any extracted files; failures here are swallowed and
                // the window still closes.
                CommonUtils.DeleteFile(downloadPath);
                CommonUtils.DeleteDirectory(decompressionPath, true);
                _canClose = true;
            }
            catch { }

            // After the window closes, the application shuts down and Environment.Exit(0) ends the
            // process at once, so the caller of ShowDialog never continues after a cancel.
            this.DialogResult = false;
            this.Close();
            Application.Current.Shutdown();
            Environment.Exit(0);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // A disabled close button does not stop Close() calls; this check refuses them while
            // _canClose is false, which is during extraction.
            if (_canClose)
            {
                base.OnClosing(e);
            }
            else
            {
                e.Cancel = true;
            }
        }
    }

    /// <summary>
    /// Change-notifying state for one download; every setter raises PropertyChanged with the
    /// property's name even when the value is unchanged.
    /// </summary>
    public class UpdateProgressModel : INotifyPropertyChanged
    {
        private string _downloadUrl;
        public string DownloadUrl
        {
            // Never returns null: a null field is replaced by an empty string on first read.
            get { return _downloadUrl ??(_downloadUrl= ""); }
            set { this._downloadUrl = value; RaisePropertyChanged("DownloadUrl"); }
        }
        private bool _isDownloading;
        public bool IsDownloading
        {
            get { return _isDownloading; }
            set { this._isDownloading = value; RaisePropertyChanged("IsDownloading"); }
        }//Whether downloading

        private double _updateProgress;
        public double UpdateProgress
        {
            get { return _updateProgress; }
            set { this._updateProgress = value; RaisePropertyChanged("UpdateProgress"); }
        }
        /// <summary>
        /// The worker's finally block reads this value to choose between showing the failure and
        /// closing the window.
        /// </summary>
        private DownloadEnum _downloadTag;
        public DownloadEnum DownloadTag
        {
            get { return _downloadTag; }
            set { this._downloadTag = value; RaisePropertyChanged("DownloadTag"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Property change notification
        /// </summary>
        public void RaisePropertyChanged(string propertyname)
        {
            // ?. reads the handler once, so a subscriber removed on another thread between the
            // check and the call cannot cause a null call.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyname));
        }
        /// <summary>
        /// Batch notice of attribute changes
        /// </summary>
        public void RaisePropertyChanged(params string[] propertyNames)
        {
            // A null array is ignored; a single string argument binds to the overload above, not
            // to this one.
            if (propertyNames != null)
                foreach (string ps in propertyNames)
                {
                    this.RaisePropertyChanged(ps);
                }
        }
    }
}
