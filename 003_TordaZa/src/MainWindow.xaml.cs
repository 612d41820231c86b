/*
 * Runs the main window. It fills the header from the signed-in user and builds a navigation tree
 * whose folder nodes load their children only when expanded: from the web API when online, from
 * SQLite for the offline section. It shows the page for the chosen node in frm_content.
 * Window_Loaded drives startup: it sets the logo, starts background syncs of terms, account and
 * capacity data, selects the TordaZa node and starts a FileSystemWatcher over the user's offline
 * folder, which marks edited offline files in SQLite and in an open OfflinePage. Shared state
 * lives mostly in LocalSetting, including the download and upload dictionaries that the transfer
 * panel lists and ClearCache empties. A WndProc hook supplies resize hit-testing and maximize
 * limits.
 */
using MaterialDesignThemes.Wpf;
using TordaZa.Model.Common;
using TordaZa.Model.WebResult;
using TordaZa.Utils;
using TordaZa.Utils.SQLite;
using TordaZa.View;
using TordaZa.View.Login;
using TordaZa.View.PageView;
using TordaZa.View.WinView;
using TordaZa.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Threading.Tasks;
using static TordaZa.Utils.CommonUtils;
using System.IO;
using TordaZa.Utils.SQLite;
using TordaZa.Utils.SQLite;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Script.Serialization;
using System.Windows.Interop;
using static TordaZa.Utils.Win32;

namespace TordaZa
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set while the polling loop started by ItemsRefresh is running, so a second call returns
        /// at once. The loop clears it itself once both download dictionaries are empty, and its
        /// finally block clears it on any other exit.
        /// </summary>
        private bool _isRefreshingItem = false;
        /// <summary>
        /// Watches the offline root folder for changed or renamed files. RunFileWatcher creates it
        /// and ClearCache disables and disposes it. Window_Loaded builds a new one only when this
        /// is null or not raising events.
        /// </summary>
        public FileSystemWatcher _offlineFileSystemWatcher = null;

        #region 公用數據

        /// <summary>
        /// 下載數據檢視
        /// </summary>
        public FilesDownloadView FilesDownloadItem { get; set; }

        /// <summary>
        /// 已成功下載的物件Key標記
        /// </summary>
        public bool ShowSaveUpload { get; set; }

        /// <summary>
        /// 離線資料夾所屬物件Key
        /// </summary>
        public string OfflineFolderKey { get; set; } = "";
        /// <summary>
        /// 拖移離線檔案暫存位址
        /// </summary>
        public string _dragFileTemp = "";

        /// <summary>
        /// 取得離線檔案使用者檔案根目錄
        /// </summary>
        private string _localRootPath = "";

        /// <summary>
        /// Last capacity result known to match SQLite. Offline it is filled once from the size
        /// table and reused on later popup openings. Online it is replaced only after SaveTbSize
        /// reports a written row, so an unchanged answer skips the database write.
        /// </summary>
        private SizeResultModel _sizeResultOffline = null;

        /// <summary>
        /// 存在 監控器 需暫時關閉監控的檔案清單
        /// </summary>
        public List<string> _avoidWatcherPathList = new List<string>();
        #endregion

        #region 視窗拖拉縮放

        /// <summary>
        /// Width of the band WmNCHitTest treats as a plain resize edge. It is also the border
        /// thickness Window_StateChanged restores when the window leaves the maximized state.
        /// </summary>
        private readonly int _customBorderThickness = 4;

        /// <summary>
        /// Distance from a corner, on both axes, within which WmNCHitTest reports a diagonal
        /// resize. It is wider than the edge band and tested first, so near a corner the corner
        /// code wins over an edge code.
        /// </summary>
        private readonly int _cornerWidth = 8;

        /// <summary>
        /// 滑鼠點位
        /// </summary>
        private Point _mousePoint;

        #endregion

        /// <summary>
        /// 初始化 主畫面UI元件
        /// </summary>
        public MainWindow()
        {
            // InitializeComponent must run first because InitUIData writes into named controls
            // that exist only after the XAML has been loaded.
            InitializeComponent();
            InitUIData();
        }

        /// <summary>
        /// 初始化網面設計資料
        /// </summary>
        private void InitUIData()
        {
            try
            {
                // Returns early in offline mode, leaving the password panel as the XAML defines
                // it; online it also clears the password boxes and sets the tip texts.
                ShowPasswordReset();

                // Publishing the window through LocalSetting.MainWind lets code outside this class
                // call its public members such as ToastMessageShow, ShowWait or
                // RefreshContentData.
                LocalSetting.MainWind = this;
                txb_User.Text = LocalSetting.LoginUserInfo.user_name;
                txb_UserPop.Text = LocalSetting.LoginUserInfo.user_name;
                txb_UserName.Text = LocalSetting.LoginUserInfo.user_name;
                // The version label is prefixed with "Ver:" and takes LocalSetting.AppVersion
                // unchanged.
                txb_Version.Text = "Ver:" + LocalSetting.AppVersion;

                //APP語系設定
                cmb_Lang.cmb_Lang.SelectionChanged -= Cmb_Lang_SelectionChanged;
                // Removing the handler before adding it keeps a single subscription even if
                // InitUIData runs more than once; a duplicate would reload the current page twice
                // on each language change.
                cmb_Lang.cmb_Lang.SelectionChanged += Cmb_Lang_SelectionChanged;

                #region 下載數據
                // FilesDownloadItem is the data context of the transfer list.
                // Expander_Download_Expanded, DownloadItemSort and RemoveDownloadItems all read
                // and reorder its DownloadItemList.
                FilesDownloadItem = new FilesDownloadView();
                lv_Download.DataContext = FilesDownloadItem;
                #endregion

                #region 本機端回傳資訊初始化
                // Group service accounts (UserLevelEnum.CustomUser) get no personal folder node
                // and no capacity display. LoadAndSyncData skips the capacity query for the same
                // level, so the two checks must stay in step.
                if ((int)UserLevelEnum.CustomUser == LocalSetting.LoginUserInfo.user_level)//群組服務帳號
                {
                    tvi_MyFolder.Visibility = Visibility.Collapsed;
                    dpl_Capacity.Visibility = Visibility.Collapsed;
                }
                else
                {
                    tvi_MyFolder.Visibility = Visibility.Visible;
                    dpl_Capacity.Visibility = Visibility.Visible;
                }
                // Each online section gets its own root model from a separate call, so no two
                // roots share a FilePath object. This matters because TreeViewItem_Expanded may
                // rewrite a node's PathData in place for the share and favorite sections.
                tvi_MyFolder.DataContext = GetNewPathData();
                tvi_PublicFolder.DataContext = GetNewPathData();
                tvi_MyShare.DataContext = GetNewPathData();
                tvi_Favorite.DataContext = GetNewPathData();
                // The backup section uses its own model type, and LoadFramePage hands this model
                // to BackupPage.
                tvi_Backup.DataContext = GetNewBackupPathData();
                // The offline node carries a folder key string rather than a model. "0" is the
                // parent key that TreeViewItem_Expanded parses and InitOfflineChird passes to
                // GetOfflineFolder to list top-level offline folders; child nodes store their own
                // key_file strings in the same way.
                tvi_Offline.DataContext = "0";
                #endregion
            }
            catch (Exception e)
            {
                // Failures are only logged, so the window still opens with whatever fields were
                // set before the exception.
                LogUtil.Error(e);
            }
        }

        /// <summary>
        /// 取得資料Model
        /// </summary>
        /// <returns></returns>
        private PathViewModel GetNewPathData()
        {
            // Builds the root model of an online section. PathData holds only the root object
            // number under the name "/", the parent path is empty, and both show_path fields start
            // empty, which tells the share and favorite branch of TreeViewItem_Expanded that it is
            // at the top.
            PathViewModel pathViewModel = new PathViewModel();
            pathViewModel.ParentPathData = new FilePath()
            {
                path_num = new string[] { },
                path_name = "",
                show_path_num = new string[] { },
                show_path_name = ""
            };
            pathViewModel.PathData = new FilePath()
            {
                path_num = new string[] { LocalSetting.RootObjectNum },
                path_name = "/",
                show_path_num = new string[] { },
                show_path_name = ""
            };
            // ObjectNum is what TreeViewItem_Expanded sends as the folder to list, so the section
            // root lists the contents of the root object.
            pathViewModel.ObjectNum = LocalSetting.RootObjectNum;
            pathViewModel.ObjectName = "/";
            return pathViewModel;
        }
        /// <summary>
        /// 取得資料Model
        /// </summary>
        /// <returns></returns>
        private BackupPathViewModel GetNewBackupPathData()
        {
            // Builds the backup root with the root object number as its only path element and
            // every selection field empty; BackupPage receives it through LoadFramePage.
            BackupPathViewModel pathViewModel = new BackupPathViewModel();
            pathViewModel.ParentBackupPathData = new BackupPath()
            {
                path_num = new string[] { },
                path_name = ""
            };
            pathViewModel.BackupPathData = new BackupPath()
            {
                path_num = new string[] { LocalSetting.RootObjectNum },
                path_name = "/"
            };
            pathViewModel.Branch = "";
            pathViewModel.Target = "";
            pathViewModel.BackupRegion = "";
            pathViewModel.GenerationNum = "";
            pathViewModel.BackupUserNum = "";
            pathViewModel.ObjectNum = "";
            pathViewModel.ObjectName = "";
            return pathViewModel;
        }
        /// <summary>
        /// 變更當前語系
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cmb_Lang_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Passing null reloads the selected node's page through LoadFramePage, because that
            // handler reads the selection from tv_Menu. The page can then pick up the new
            // language.
            Tv_Menu_SelectedItemChanged(sender, null);
            // The upgrade button text is formatted from a language resource, so it must be rebuilt
            // here after a language change, or it keeps the old language.
            if (!LocalSetting.IsOffline && LocalSetting.IsUpgradeCanceled)
            {
                btn_Upgrade.Content = string.Format(LocalSetting.GetLanguageResources("Btn_Msg_UpdateTip"), LocalSetting.UpgradeVersion);
                btn_Upgrade.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// 資源字串取得方法
        /// </summary>
        /// <param name="msgTitle"></param>
        /// <returns></returns>
        private string GetResourceMsg(string msgTitle)
        {
            // FindResource throws when the key is missing, so a missing key gives an empty string
            // instead of an exception. ShowPasswordReset and CancelLogout rely on this when they
            // build their texts.
            try
            {
                return this.FindResource(msgTitle).ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// App主畫面 資料初始化載入(Window_Loaded)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Startup order: upgrade button, logo, background syncs, tree selection and, last, the
            // offline watcher. LoadTreeMenu posts its work to the dispatcher, so the first page
            // appears after this handler has returned.
            try
            {
                //系統更新
                if (!LocalSetting.IsOffline && LocalSetting.IsUpgradeCanceled)
                {
                    // After the user has put off an upgrade, the version they put off is read back
                    // from the config table, where Btn_Upgrade_Click stores it, and shown on the
                    // button. With no stored row the version already in LocalSetting is used.
                    DataTable dataTable = SQLiteUtil.GetTbConfig(ViewTbConfig.CancelUpgradeVersionConfig);
                    if (dataTable != null && dataTable.Rows.Count > 0)
                    {
                        LocalSetting.UpgradeVersion = dataTable.Rows[0]["config_value"].ToString();
                    }
                    btn_Upgrade.Content = string.Format(LocalSetting.GetLanguageResources("Btn_Msg_UpdateTip"), LocalSetting.UpgradeVersion);
                    btn_Upgrade.Visibility = Visibility.Visible;
                }
                else
                {
                    btn_Upgrade.Visibility = Visibility.Collapsed;
                }

                ShowLogo();
                LoadAndSyncData();
                LoadTreeMenu();

                // A watcher may already exist if RunFileWatcher ran earlier. Only a missing one,
                // or one not raising events, is replaced, so events are not delivered twice.
                if (_offlineFileSystemWatcher == null || !_offlineFileSystemWatcher.EnableRaisingEvents)
                {
                    RunFileWatcher();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 主畫面 LOGO取得
        /// </summary>
        private async void ShowLogo()
        {
            try
            {
                // Offline mode uses the packaged logo. Online, the user's logo URL is used only
                // when it is set and the network check passes.
                if(LocalSetting.IsOffline)
                {
                    image_appLogo.Source = CommonUtils.GetBitmapImage("/Assets/Image/logo_main.png", UriKind.Relative);
                }
                else
                {
                    // The delegate runs on a pool thread but at once marshals back with
                    // Dispatcher.Invoke, because image_appLogo belongs to the UI thread, so the
                    // network check also runs on the UI thread. An exception inside travels
                    // through Invoke and the awaited task into the catch below.
                    await Task.Factory.StartNew(() => 
                    {
                        this.Dispatcher.Invoke((Action)(() =>
                        {
                            if (!string.IsNullOrEmpty(LocalSetting.LoginUserInfo.logo_url) && CommonUtils.IsNetworkConnected())
                            {
                                image_appLogo.Source = new BitmapImage(new Uri(LocalSetting.LoginUserInfo.logo_url));
                            }
                            else
                            {
                                image_appLogo.Source = CommonUtils.GetBitmapImage("/Assets/Image/logo_main.png", UriKind.Relative);
                            }
                        }));
                    });
                }
            }
            catch (Exception ex) 
            {
                LogUtil.Error(ex);
                // After any failure the packaged logo is set, so a bad URL does not leave the
                // header image blank.
                image_appLogo.Source = CommonUtils.GetBitmapImage("/Assets/Image/logo_main.png", UriKind.Relative);
            }
        }

        /// <summary>
        /// 本機端資料同步
        /// </summary>
        private void LoadAndSyncData()
        {
            // Offline, every tagged top-level node under tvi_TordaZa except Offline is disabled.
            // Online, either the policy window or the terms sync starts, and the account sync runs
            // on a pool thread. The capacity check is queued in both modes for accounts that are
            // not group service accounts.
            try
            {
                if(LocalSetting.IsOffline)
                {
                    //離線模式暫不做任何資料同步動作
                    #region 禁用線上功能
                    foreach (TreeViewItem treeViewItem in tvi_TordaZa.Items)
                    {
                        // Nodes without a Tag are left alone. Tagged nodes other than Offline are
                        // disabled and made unfocusable so the user can't open online sections
                        // while offline.
                        if(treeViewItem != null && treeViewItem.Tag != null && !string.IsNullOrEmpty(treeViewItem.Tag.ToString()) && !"Offline".Equals(treeViewItem.Tag.ToString()))
                        {
                            treeViewItem.IsEnabled = false;
                            treeViewItem.Focusable = false;
                        }
                    }
                    #endregion
                }
                else
                {
                    // When the policy flag is set, the policy window replaces the terms sync.
                    // BeginInvoke queues the modal dialog on the UI thread, so it opens after
                    // Window_Loaded has returned instead of blocking it.
                    if (LocalSetting.LoginUserInfo.policy_show_flag)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                            {
                                PolicyWin policyWin = new PolicyWin(LoginEnum.Login.ToString());
                                policyWin.ShowDialog();
                            }));
                        });
                    }
                    else
                    {
                        //暨本機端 主要為後台設定 多語system_terms
                        Task.Factory.StartNew<string>(() =>
                        {
                            // The returned terms text is discarded; the call is made so that the
                            // terms row in SQLite gets refreshed.
                            return SyncAndGetTerms();
                        });
                    }

                    //暨本機端 使用者帳號關聯資訊
                    Task.Factory.StartNew(() =>
                    {
                        // SyncAccountInfo touches only the API and SQLite, never controls, so it
                        // can run wholly on the pool thread.
                        SyncAccountInfo();
                    });
                }

                if ((int)UserLevelEnum.CustomUser != LocalSetting.LoginUserInfo.user_level)
                {
                    //容量異動檢測
                    Task.Factory.StartNew(() =>
                    {
                        // Pop_Capacity_Opened updates controls, so it is queued onto the UI
                        // thread. With null arguments it just fetches and shows the current usage.
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                        {
                            Pop_Capacity_Opened(null, null);
                        }));
                    });
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 初始化主畫面樹狀選單
        /// </summary>
        private void LoadTreeMenu()
        {
            try
            {
                // Queued at normal priority, so selecting the first node and loading its page
                // happen after Window_Loaded has finished.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    //預設為開啟TordaZa
                    tvi_TordaZa.IsSelected = true;
                    LoadFramePage(tvi_TordaZa);
                    // Collapsing and then expanding raises the Expanded event even when the node
                    // starts out expanded, so the section probing of Tvi_TordaZa_Expanded runs
                    // once at startup.
                    tvi_TordaZa.IsExpanded = false;
                    tvi_TordaZa.IsExpanded = true;

                    // The unread badge needs the API, so it is skipped offline and keeps its XAML
                    // state.
                    if (!LocalSetting.IsOffline)
                    {
                        //暨本機端 未讀資訊
                        SetUnReadTip();
                    }
                }));
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// 同步WebApi Terms資訊
        /// </summary>
        public string SyncAndGetTerms()
        {
            // Returns the terms in the app language: the English column when AppLanguage equals
            // en, otherwise the Japanese one. The SQLite row is the source; online the server is
            // asked with the cached update_date, and a different date replaces or inserts the row.
            // Errors are logged and give an empty string.
            try
            {
                string update_date = "";
                string terms = "";
                DataTable dataTable = SQLiteUtil.GetTerms();
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    update_date = dataTable.Rows[0]["update_date"].ToString();
                    terms = LanguageEnum.en.ToString().Equals(LocalSetting.AppLanguage) ? dataTable.Rows[0]["english"].ToString() : dataTable.Rows[0]["japan"].ToString();
                }

                if (!LocalSetting.IsOffline && CommonUtils.IsNetworkConnected())
                {
                    // When the cached text for the current language is empty, no date is sent, and
                    // the comparison below then treats any dated server answer as new.
                    if (string.IsNullOrEmpty(terms))
                    {
                        update_date = "";
                    }

                    TermsResultModel termsResult = APIFunc.GetTerms(LocalSetting.CommonInfo.webapi_key, update_date);
                    if (termsResult != null)
                    {
                        // The numeric result code is turned into its ResultCodeEnum name and
                        // compared with "success". A code with no enum member gives a null name
                        // and counts as failure.
                        string resultStr = Enum.GetName(typeof(WebAPIHelper.ResultCodeEnum), (int)termsResult.access_status.code);
                        if ("success".Equals(resultStr))
                        {
                            // Only an answer with a date different from the cached one is written:
                            // the row is updated if one was read, otherwise inserted. Example:
                            // cached date D1 and server date D2 replace the row and return the new
                            // text; server date D1 keeps the cached text.
                            if (termsResult.terms != null && update_date != termsResult.update_date)
                            {
                                if (dataTable.Rows.Count > 0)
                                {
                                    SQLiteUtil.UpateTerms(termsResult.update_date, termsResult.terms.english, termsResult.terms.jspan);
                                }
                                else
                                {
                                    SQLiteUtil.InsertTerms(termsResult.update_date, termsResult.terms.english, termsResult.terms.jspan);
                                }
                                // The server's fields are named english and jspan; the returned
                                // text follows the same language rule as the cached one.
                                terms = LanguageEnum.en.ToString().Equals(LocalSetting.AppLanguage) ? termsResult.terms.english : termsResult.terms.jspan;
                            }
                        }
                    }
                }

                return terms;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return "";
        }

        /// <summary>
        /// 同步WebApi 使用者帳號關聯資訊
        /// </summary>
        public void SyncAccountInfo()
        {
            try
            {
                UserInfoResultModel userInfoResult = APIFunc.GetUserAccountInfo();
                // Only a non-null answer whose status reports success is saved. Any other answer
                // leaves the stored copy as it was, so offline mode keeps the last good account
                // data.
                if (userInfoResult != null && userInfoResult.access_status != null && userInfoResult.access_status.success)
                {
                    SQLiteUtil.SaveTbAccountInfo(LocalSetting.OfflineKeyUser, userInfoResult);
                }
            }
            catch(Exception ex) 
            {
                LogUtil.Error(ex);
            }
        }

        #region 視窗縮放處理
        private void Window_StateChanged(object sender, EventArgs e)
        {
            // A maximized window keeps a 1-unit border; any other state gets
            // _customBorderThickness back.
            if (WindowState == WindowState.Maximized)
            {
                //最大化時，邊框厚度 1
                BorderThickness = new Thickness(1);
            }
            else
            {
                BorderThickness = new Thickness(_customBorderThickness);
            }
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            //HwndSource 提供 Win32 顯示內容，用於 WPF 視窗訊息管道
            var _HwndSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);

            // The window handle exists from SourceInitialized on, which is why the hook is added
            // here. Without it WndProc would never see WM_GETMINMAXINFO or WM_NCHITTEST.
            if (_HwndSource != null)
            {
                //指派給訊息掛鉤，訊息管道可透過掛鉤處理事件
                _HwndSource.AddHook(WndProc);
            }
        }
        /// <summary>
        /// 自訂視窗訊息(掛鉤)
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            try
            {
                // Only two messages are handled. Every other message returns zero with handled
                // untouched, so WPF processes it normally. An exception is logged and the message
                // falls through the same way.
                switch (msg)
                {
                    case 0x0024://WM_GETMINMAXINFO 限制視窗大小時，可以在這個訊息處理 

                        WmGetMinMaxInfo(hwnd, lParam);
                        // handled is set only after the structure has been filled; if
                        // WmGetMinMaxInfo throws, handled stays false and the default limits
                        // apply.
                        handled = true;//事件有進過訊息管道處理

                        break;
                    case 0x0084://WM_NCHITTEST HT 狀態(滑鼠接觸位置辨識)
                        // WmNCHitTest sets both the hit-test code returned and whether the message
                        // counts as handled.
                        return WmNCHitTest(lParam, ref handled);
                }
            }
            catch(Exception e)
            {
                LogUtil.Error(e);
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// 限制視窗大小時，可以在這個訊息處理 
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="lParam"></param>
        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            // The MINMAXINFO that Windows passes by pointer is read into a managed copy, edited,
            // and written back at the end; edits take effect only through that final
            // StructureToPtr.
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            //WPF中的屏幕倍率與Win32（GetSystemMetrics獲得數值）中的倍率差異 (例：WPF上為小數點，而Win32 為整數)
            //解決方式為：
            //1.WPF提供會縮放的CompositionTarget.TransformFromDevice
            //2.Win32 原本的工作區域的跟螢幕尺寸相等於 rcWork
            //3.將Win32的數值對應套用在WPF上

            //回傳指標指向顯示器的監視控snd
            WindowInteropHelper windowInteropHelper = new WindowInteropHelper(this);
            IntPtr monitor = MonitorFromWindow(windowInteropHelper.Handle, 2);//MONITOR_DEFAULTTONEAREST

            //欄位cbSize 會相當於儲存其結構體大小
            MONITORINFOEX monitorInfo = new MONITORINFOEX();
            // cbSize must hold the structure size before GetMonitorInfo is called; the API reads
            // it to know which structure it was given.
            monitorInfo.cbSize = Marshal.SizeOf(monitorInfo);

            GetMonitorInfo(new HandleRef(this, monitor), monitorInfo);

            HwndSource source = HwndSource.FromHwnd(windowInteropHelper.Handle);

            if (source == null)
            {
                // Without an HwndSource or CompositionTarget there is no scaling matrix. The
                // exception is caught and logged in WndProc, and the message then goes unhandled.
                throw new Exception("Cannot get HwndSource instance.");
            }

            if (source.CompositionTarget == null)
            {
                throw new Exception("Cannot get HwndTarget instance.");
            }

            Matrix matrix = source.CompositionTarget.TransformFromDevice;

            RECT workingArea = monitorInfo.rcWork;
            // rcWork is the monitor area without the taskbar, in device pixels, and is kept in
            // device pixels because MINMAXINFO expects them. Example: a 1920×1040 work area at
            // 150 % scaling is stored as 1920×1040.
            Point mappedMaxSize = new Point(workingArea.Right - workingArea.Left, workingArea.Bottom - workingArea.Top);

            // The minimum track size is MinWidth and MinHeight passed through the
            // TransformFromDevice matrix. Example: at 100 % scaling the matrix is identity, so
            // MinWidth 800 and MinHeight 600 give a minimum of 800 by 600.
            Point mappedMinSize = matrix.Transform(new Point(MinWidth, MinHeight));

            // The work-area size becomes the maximized size, so a maximized window fills the
            // monitor without covering the taskbar.
            mmi.ptMaxSize.x = (int)mappedMaxSize.X;
            mmi.ptMaxSize.y = (int)mappedMaxSize.Y;

            // The maximized position is set to the origin, to go with the work-area sized
            // ptMaxSize.
            mmi.ptMaxPosition.x = 0;
            mmi.ptMaxPosition.y = 0;

            mmi.ptMinTrackSize.x = (int)mappedMinSize.X;
            mmi.ptMinTrackSize.y = (int)mappedMinSize.Y;

            // Copying the edited structure back into the buffer at lParam is what hands the new
            // limits to Windows.
            Marshal.StructureToPtr(mmi, lParam, true);//結構體轉換

        }   

        /// <summary>
        /// 滑鼠辨識 HT狀態
        /// </summary>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private IntPtr WmNCHitTest(IntPtr lParam, ref bool handled)
        {
            //利用 LParam 取得滑鼠座標 (LowWord 為X軸，HighWord 為Y軸)
            _mousePoint.X = (double)(short)((int)lParam & 0XFFFF);//短路負號轉換，int 32 => Short 16 取得後16 位元(LowWord)
            _mousePoint.Y = (double)(short)((int)lParam >> 16);//位元轉移，int 32 => Short 16 取得前16 Bit 位元(HighWord)
            // handled starts true and goes back to false only when the point lies in no band. The
            // point is in screen coordinates and is compared with Left, Top, ActualWidth and
            // ActualHeight.
            handled = true;

            //左上(LT)
            if (Math.Abs(_mousePoint.Y - this.Top) <= _cornerWidth && Math.Abs(_mousePoint.X - this.Left) <= _cornerWidth)
            {
                // Example: with Left 100 and Top 50, a point at (105, 55) is within 8 of both the
                // top and the left, so the top-left code 13 is returned before any edge test.
                return (IntPtr)13;    //左上角 HTTOPLEFT
            }
            //左下(LB)
            if (Math.Abs(this.ActualHeight + this.Top - _mousePoint.Y) <= _cornerWidth && Math.Abs(_mousePoint.X - this.Left) <= _cornerWidth)
            {
                return (IntPtr)16;    //左下角 HTBOTTOMLEFT
            }
            //右上(RT)
            if (Math.Abs(_mousePoint.Y - this.Top) <= _cornerWidth && Math.Abs(this.ActualWidth + this.Left - _mousePoint.X) <= _cornerWidth)
            {
                return (IntPtr)14;   //右上角 HTTOPRIGHT
            }
            //右下(RB)
            if (Math.Abs(this.ActualWidth + this.Left - _mousePoint.X) <= _cornerWidth &&
                Math.Abs(this.ActualHeight + this.Top - _mousePoint.Y) <= _cornerWidth)
            {
                // Example: Left 100, Top 50, ActualWidth 800 and ActualHeight 600 put the
                // bottom-right corner at (900, 650); a point at (895, 646) is within 8 of both and
                // gives 17.
                return (IntPtr)17; //右下角 HTBOTTOMRIGHT
            }

            //--------Left
            if (Math.Abs(_mousePoint.X - this.Left) <= _customBorderThickness)
            {
                // Edges use the narrower 4-unit band and are tested only after all four corners.
                // Example: with Left 100 and Top 50, a point at (103, 300) is 250 below the top,
                // so no corner matches, and 3 ≤ 4 gives the left-edge code 10.
                return (IntPtr)10;//HTLEFT
            }

            //--------Right
            if (Math.Abs(this.ActualWidth + this.Left - _mousePoint.X) <= _customBorderThickness)
            {
                return (IntPtr)11;//HTRIGHT
            }

            //--------Top
            if (Math.Abs(_mousePoint.Y - this.Top) <= _customBorderThickness)
            {
                return (IntPtr)12;//HTTOP
            }

            //--------Bottom
            if (Math.Abs(this.ActualHeight + this.Top - _mousePoint.Y) <= _customBorderThickness)
            {
                return (IntPtr)15;//HTBOTTOM
            }

            // Outside every band, handled is reset and zero returned, so the default hit test
            // decides the area.
            handled = false;


            return IntPtr.Zero;
        }
        #endregion

        #region 帳戶Pop
        /// <summary>
        /// 帳戶Pop 滑入，顯示帳戶操作選項
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Dpl_User_MouseEnter(object sender, MouseEventArgs e)
        {
            // Closing before opening makes the popup open afresh on every hover, even if it is
            // still open, instead of the assignment being a no-op.
            pop_User.IsOpen = false;
            pop_User.IsOpen = true;
            e.Handled = true;
        }
        /// <summary>
        /// 帳戶Pop 滑入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Dpl_User_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // A click reopens the popup the same way, for cases where the hover alone did not open
            // it.
            pop_User.IsOpen = false;
            pop_User.IsOpen = true;
            e.Handled = true;
        }

        /// <summary>
        /// 帳戶Pop 滑出，隱藏帳戶操作選項
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Bd_pop_MouseLeave(object sender, MouseEventArgs e)
        {
            // The popup closes when the mouse leaves its own border; this handler is what closes
            // it.
            pop_User.IsOpen = false;
            e.Handled = true;
        }
        #endregion

        #region 容量Pop
        /// <summary>
        /// 容量Pop 滑入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Dpl_Capacity_MouseEnter(object sender, MouseEventArgs e)
        {
            // Reopening raises the popup's Opened event again, so when that event is wired to
            // Pop_Capacity_Opened the capacity figures are fetched anew on each hover.
            pop_Capacity.IsOpen = false;
            pop_Capacity.IsOpen = true;
            e.Handled = true;
        }
        /// <summary>
        /// 容量Pop 滑入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Dpl_Capacity_MouseUp(object sender, MouseButtonEventArgs e)
        {
            pop_Capacity.IsOpen = false;
            pop_Capacity.IsOpen = true;
            e.Handled = true;
        }

        /// <summary>
        /// 容量Pop 滑出，隱藏顯示資訊
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Bd_Capacity_MouseLeave(object sender, MouseEventArgs e)
        {
            pop_Capacity.IsOpen = false;
            e.Handled = true;
        }
        #endregion

        /// <summary>
        /// 帳戶明細 (開啟視窗)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_accountInfo_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks this handler until the account window closes.
            AccountInfo accountInfo = new AccountInfo();
            accountInfo.ShowDialog();
        }

        /// <summary>
        /// 登出作業 (覆寫啟動 主畫面，封存並結束當前主畫面)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_logout_Click(object sender, RoutedEventArgs e)
        {
            // Logs out by starting a new instance of the same executable and then shutting this
            // one down. Online, the local caches are cleared first and the server logout is sent
            // only with a working connection; offline nothing is sent.
            try
            {
                if(!LocalSetting.IsOffline)
                {
                    ClearCache();

                    //網路連線可用
                    if (CommonUtils.IsNetworkConnected())
                    {
                        //執行登出
                        APIFunc.Logout();
                    }
                }

                //執行覆寫當前程式執行
                Process process = new Process();
                // GetEntryAssembly().Location is the running program's path, so the started
                // process is this application again.
                process.StartInfo.FileName = System.Reflection.Assembly.GetEntryAssembly().Location;
                process.StartInfo.UseShellExecute = false;
                // The only command-line argument is the numeric value of LoginTypeEnum.None as
                // text.
                process.StartInfo.Arguments = ((int)LoginTypeEnum.None).ToString();
                process.Start();

                //關閉當下的主畫面
                System.Windows.Application.Current.Shutdown();

                //強制標記此次為登出動作
                LocalSetting.IsLogOut = true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                // If restarting fails, the application is still shut down after the error is
                // logged.
                System.Windows.Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// 帳戶容量賦值 (當打 Pop 被開啟時觸發)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Pop_Capacity_Opened(object sender, EventArgs e)
        {
            // Fills the capacity text, percentage and bar. Offline the figures come from SQLite,
            // cached in _sizeResultOffline after the first read. Online they come from
            // APIFunc.GetSize on a pool thread and are written to SQLite when they differ from the
            // cache, so offline mode later shows the last online figures.
            try
            {
                string capacityContent = "( {0} MB / - MB )";
                double capacityPercent = 0;

                // The bar is reset to 0 of 100 first, so a failed query leaves an empty bar rather
                // than earlier values.
                ProgressBar_Capacity.Maximum = 100;
                ProgressBar_Capacity.Value = 0;

                SizeResultModel sizeResult;
                if(LocalSetting.IsOffline)
                {
                    // The table is read only while no cached model exists. Once _sizeResultOffline
                    // is set, later openings reuse it without touching SQLite.
                    if (_sizeResultOffline == null)
                    {
                        sizeResult = new SizeResultModel();
                        DataTable dataTable = SQLiteUtil.GetTbSize(LocalSetting.OfflineKeyUser);
                        if (dataTable != null)
                        {
                            if (dataTable.Rows.Count > 0)
                            {
                                // A found row is turned into a success result so the display code
                                // below treats offline and online data alike. A column that fails
                                // to parse becomes 0.
                                sizeResult.access_status = new AccessStatus() { code = (int)WebAPIHelper.ResultCodeEnum.success };
                                sizeResult.user_used_size = Double.TryParse(dataTable.Rows[0]["user_used_size"].ToString(), out double query_user_used_size) ? query_user_used_size : 0;
                                sizeResult.user_size = Double.TryParse(dataTable.Rows[0]["user_size"].ToString(), out double query_user_size) ? query_user_size : 0;
                                sizeResult.user_download_size = Double.TryParse(dataTable.Rows[0]["user_download_size"].ToString(), out double query_user_download_size) ? query_user_download_size : 0;
                                sizeResult.company_download_limit = Double.TryParse(dataTable.Rows[0]["company_download_limit"].ToString(), out double query_company_download_limit) ? query_company_download_limit : 0;
                                sizeResult.company_download_size = Double.TryParse(dataTable.Rows[0]["company_download_size"].ToString(), out double query_company_download_size) ? query_company_download_size : 0;
                                _sizeResultOffline = sizeResult;
                            }
                            else //查不到塞空資料
                            {
                                // No row: an empty model is cached so the table is not queried
                                // again. This call's sizeResult stays the model built above, which
                                // got no access_status here.
                                _sizeResultOffline = new SizeResultModel();
                            }
                        }
                    }
                    else
                    {
                        sizeResult = _sizeResultOffline;
                    }
                }
                else
                {
                    // The API call runs on a pool thread; the await resumes on the UI thread,
                    // where the controls below are updated.
                    sizeResult = await Task.Factory.StartNew(() =>
                    {
                        return APIFunc.GetSize(new Model.Parameters.CommonParameters());
                    });
                }

                if (sizeResult != null && sizeResult.access_status != null)
                {
                    string resultStr = Enum.GetName(typeof(WebAPIHelper.ResultCodeEnum), (int)sizeResult.access_status.code);
                    if ("success".Equals(resultStr))
                    {
                        // Example: used 512 and total 2048 give "( 512 MB / - MB )" here, then "(
                        // 512 MB / 2048 MB )" once the dash is replaced, a bar maximum of 2048 and
                        // a percentage of 25.
                        capacityContent = string.Format(capacityContent, sizeResult.user_used_size);

                        //防止除0
                        if (sizeResult.user_size != 0)
                        {
                            capacityContent = capacityContent.Replace("-", sizeResult.user_size.ToString());
                            ProgressBar_Capacity.Maximum = sizeResult.user_size;
                            ProgressBar_Capacity.Value = sizeResult.user_used_size;
                            // Rounded to one decimal: 1000 used of 3000 gives 33.3.
                            capacityPercent = Math.Round((sizeResult.user_used_size * 100) / sizeResult.user_size, 1);
                        }
                        if (!LocalSetting.IsOffline)
                        {
                            // Online, the result is saved only if used or total size differs from
                            // the cached one, and the cache is replaced only after the write
                            // reports at least one row.
                            if (_sizeResultOffline == null || _sizeResultOffline.user_used_size != sizeResult.user_used_size || _sizeResultOffline.user_size != sizeResult.user_size)
                            {
                                if (SQLiteUtil.SaveTbSize(LocalSetting.OfflineKeyUser, sizeResult) > 0)
                                {
                                    _sizeResultOffline = sizeResult;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A non-success code, like a missing result below, shows dashes for both
                        // figures.
                        capacityContent = "( - MB / - MB )";
                    }
                }
                else
                {
                    capacityContent = "( - MB / - MB )";
                }

                txb_Capacity.Text = capacityContent;

                // A whole-number percentage gets ".0" appended, so 25 becomes "25.0%"; 0 is
                // written as "0.0%" directly.
                if (capacityPercent != 0)
                {
                    string capacityPercentStr = capacityPercent.ToString();
                    if (!capacityPercentStr.Contains("."))
                    {
                        capacityPercentStr += ".0";
                    }
                    txb_CapacityPercent.Text = capacityPercentStr + "%";
                }
                else
                {
                    txb_CapacityPercent.Text = "0.0%";
                }

                // Colour bands on the rounded percentage: up to 80 a green bar with blue labels,
                // above 80 up to 90 orange, above 90 red. Example: 85.5 is orange, 90.1 red.
                if (capacityPercent <= 80)
                {
                    ProgressBar_Capacity.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Green);
                    txb_CapacityTag.Foreground = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#FF2B61A0"));
                    txb_CapacityTagPop.Foreground = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#FF2B61A0"));
                }
                else if (capacityPercent <= 90)
                {
                    ProgressBar_Capacity.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Orange);
                    txb_CapacityTag.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Orange);
                    txb_CapacityTagPop.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Orange);
                }
                else
                {
                    ProgressBar_Capacity.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
                    txb_CapacityTag.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
                    txb_CapacityTagPop.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Policy 開啟政策視窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PolicyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Opened here with LoginEnum.Policy, while LoadAndSyncData opens the same window with
            // LoginEnum.Login.
            PolicyWin policyWin = new PolicyWin(LoginEnum.Policy.ToString());
            policyWin.ShowDialog();
        }

        /// <summary>
        /// SaveListt 開啟浮動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_SaveList_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A new upload window is created on each click and stored in LocalSetting, and
                // IsShow stays true while the modal dialog is open. CancelLogout reads both to
                // decide whether it must close that window first.
                LocalSetting.CacheFilesEditUploadView.FilesEditUploadWind = new FilesEditUploadWin();
                LocalSetting.CacheFilesEditUploadView.IsShow = true;
                LocalSetting.CacheFilesEditUploadView.FilesEditUploadWind.ShowDialog();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                // finally clears IsShow even if the dialog throws, so a failed dialog does not
                // leave the flag set.
                LocalSetting.CacheFilesEditUploadView.IsShow = false;
            }
        }

        /// <summary>
        /// 樹狀選單 選取內容 有變更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Tv_Menu_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                // The selection is read from tv_Menu instead of from e, which is why
                // Cmb_Lang_SelectionChanged can call this handler with null arguments.
                TreeViewItem treeView = tv_Menu.SelectedItem as TreeViewItem;
                LoadFramePage(treeView);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// 樹狀選單 視考方塊 點擊領入頁面事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewItemGridContent_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The clicked Grid is a node's header content; its nearest TreeViewItem ancestor
                // is loaded. Clicking an already selected node therefore reloads its page although
                // the selection does not change.
                Grid grid = sender as Grid;
                TreeViewItem treeViewItem = FindVisualParent<TreeViewItem>(grid);
                LoadFramePage(treeViewItem);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 依照對應的 TreeViewItem 載入負荷頁面
        /// </summary>
        /// <param name="treeViewItem"></param>
        private void LoadFramePage(TreeViewItem treeViewItem)
        {
            try
            {
                // For the folder sections the current page is reused when it already has the right
                // type. It is reloaded only when its _isRefresh is set, and otherwise left as it
                // is. TordaZa, DownloadLink, Email and Recycle always get a new page.
                if (treeViewItem != null && treeViewItem.Tag!=null && !string.IsNullOrEmpty(treeViewItem.Tag.ToString()))
                {
                    //TordaZa
                    if ("TordaZa".Equals(treeViewItem.Tag.ToString()))
                    {
                        MainMenuPage mainMenuPage = new MainMenuPage();
                        frm_content.NavigationService.Navigate(mainMenuPage);
                    }
                    else if("Offline".Equals(treeViewItem.Tag.ToString()))
                    {
                        // Offline nodes carry a folder key string; a node without one loads
                        // nothing.
                        string offlineFolderNum = treeViewItem.DataContext as string;
                        if (offlineFolderNum != null)
                        {
                            OfflinePage offlinePage = frm_content.Content as OfflinePage;
                            if (offlinePage != null)
                            {
                                if (offlinePage._isRefresh)
                                {
                                    offlinePage.InitViewData(offlineFolderNum, true);
                                }
                            }
                            else
                            {
                                offlinePage = new OfflinePage(offlineFolderNum);
                                frm_content.NavigationService.Navigate(offlinePage);
                            }
                        }
                    }
                    else if ("Backup".Equals(treeViewItem.Tag.ToString()))
                    {
                        BackupPathViewModel backupPathViewModel = treeViewItem.DataContext as BackupPathViewModel;
                        if (backupPathViewModel != null)
                        {
                            BackupPage backupPage = frm_content.Content as BackupPage;
                            if (backupPage != null)
                            {
                                if (backupPage._isRefresh)
                                {
                                    backupPage.InitViewData(backupPathViewModel, true);
                                }
                            }
                            else
                            {
                                backupPage = new BackupPage(backupPathViewModel);
                                frm_content.NavigationService.Navigate(backupPage);
                            }
                        }
                    }
                    else
                    {
                        // In offline mode every online section sends the selection to the offline
                        // node and returns, which also skips the back-entry cleanup below for this
                        // call.
                        if(LocalSetting.IsOffline)
                        {
                            tvi_Offline.IsSelected = true;
                            return;
                        }
                        else
                        {
                            // Each visit to an online section also re-queries the unread badge.
                            SetUnReadTip();
                            // Sections that open pages without a model ignore this value; for the
                            // folder sections it is the node's own model, root or child.
                            PathViewModel pathViewModel = treeViewItem.DataContext as PathViewModel;
                            switch (treeViewItem.Tag.ToString())
                            {
                                case "MyFolder":
                                    MyFolderPage myFolderPage = frm_content.Content as MyFolderPage;
                                    if (myFolderPage != null)
                                    {
                                        if (myFolderPage._isRefresh)
                                        {
                                            myFolderPage.InitViewData(pathViewModel, true);
                                        }
                                    }
                                    else
                                    {
                                        // The scope passed to the page matches the one
                                        // TreeViewItem_Expanded uses for this section: home for
                                        // MyFolder, common for PublicFolder.
                                        myFolderPage = new MyFolderPage(pathViewModel, (int)FileScopeEnum.home);
                                        frm_content.NavigationService.Navigate(myFolderPage);
                                    }
                                    break;
                                case "PublicFolder":
                                    PublicFolder publicFolder = frm_content.Content as PublicFolder;
                                    if (publicFolder != null)
                                    {
                                        if (publicFolder._isRefresh)
                                        {
                                            publicFolder.InitViewData(pathViewModel, true);
                                        }
                                    }
                                    else
                                    {
                                        publicFolder = new PublicFolder(pathViewModel, (int)FileScopeEnum.common);
                                        frm_content.NavigationService.Navigate(publicFolder);
                                    }
                                    break;
                                case "DownloadLink":
                                    DownloadLinkPage downloadLinkPage = new DownloadLinkPage();
                                    frm_content.NavigationService.Navigate(downloadLinkPage);
                                    break;
                                case "MyShare":
                                    MySharePage mySharePage = frm_content.Content as MySharePage;
                                    if (mySharePage != null)
                                    {
                                        if (mySharePage._isRefresh)
                                        {
                                            mySharePage.InitViewData(pathViewModel, true);
                                        }
                                    }
                                    else
                                    {
                                        mySharePage = new MySharePage(pathViewModel);
                                        frm_content.NavigationService.Navigate(mySharePage);
                                    }
                                    break;
                                case "Favorite":
                                    FavoritePage favoritePage = frm_content.Content as FavoritePage;
                                    if (favoritePage != null)
                                    {
                                        if (favoritePage._isRefresh)
                                        {
                                            favoritePage.InitViewData(pathViewModel, true);
                                        }
                                    }
                                    else
                                    {
                                        favoritePage = new FavoritePage(pathViewModel);
                                        frm_content.NavigationService.Navigate(favoritePage);
                                    }
                                    break;
                                case "Email":
                                    EmailPage emailPage = new EmailPage();
                                    frm_content.NavigationService.Navigate(emailPage);
                                    break;
                                case "Recycle":
                                    RecyclePage recyclePage = new RecyclePage();
                                    frm_content.NavigationService.Navigate(recyclePage);
                                    break;
                            }
                        }
                    }
                }

                // Queued so it runs after the Navigate calls above have returned. RemoveBackEntry
                // drops the newest journal entry, so the frame keeps no back history of earlier
                // pages, and GC.Collect then asks for their memory to be reclaimed.
                frm_content.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    if (frm_content.CanGoBack)
                    {
                        frm_content.RemoveBackEntry();
                        GC.Collect();
                    }
                }));
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// 樹狀選單 展開功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewItem_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                // e.OriginalSource is the node actually expanded, which may be a nested child,
                // because Expanded bubbles up from sub-nodes.
                TreeViewItem treeViewItem = e.OriginalSource as TreeViewItem;
                if (treeViewItem != null && treeViewItem.Tag != null && !string.IsNullOrEmpty(treeViewItem.Tag.ToString()))
                {
                    if("Offline".Equals(treeViewItem.Tag.ToString()))
                    {
                        // Offline children are rebuilt from SQLite on every expansion: the old
                        // items, placeholder included, are cleared first.
                        treeViewItem.Items.Clear();

                        string folderKey = treeViewItem.DataContext as string;
                        if (folderKey != null && int.TryParse(folderKey, out int offlineKeyFile))
                        {
                            // Lists the directory rows whose parent is the expanded node's key,
                            // for the current offline user.
                            DataTable dataTable = SQLiteUtil.GetOfflineFolder(-1, LocalSetting.OfflineKeyUser, offlineKeyFile, "", "", FileTypeEnum.dir.ToString());
                            if(dataTable != null && dataTable.Rows.Count > 0)
                            {
                                for (int i = 0; i < dataTable.Rows.Count; i++)
                                {
                                    TreeViewItem treeViewItemOffline = new TreeViewItem();
                                    treeViewItemOffline.Style = this.FindResource("TreeViewItemStyle1") as System.Windows.Style;
                                    // Each child keeps its own key_file as DataContext and
                                    // inherits the Offline tag, so expanding it, selecting it or
                                    // dropping a file on it goes through the same handlers.
                                    treeViewItemOffline.DataContext = dataTable.Rows[i]["key_file"].ToString();
                                    treeViewItemOffline.Header = dataTable.Rows[i]["local_name"].ToString();
                                    treeViewItemOffline.Tag = treeViewItem.Tag.ToString();

                                    treeViewItemOffline.DragEnter += Tvi_Offline_DragEnter;
                                    treeViewItemOffline.DragLeave += Tvi_Offline_DragLeave;
                                    treeViewItemOffline.Drop += Tvi_Offline_Drop;

                                    int key_file = int.Parse(dataTable.Rows[i]["key_file"].ToString());
                                    // One extra query per child checks for sub-folders. If any
                                    // exist, a hidden placeholder is added only so the expander
                                    // arrow appears; expanding that child replaces it with real
                                    // items.
                                    DataTable sonDataTable = SQLiteUtil.GetOfflineFolder(-1, LocalSetting.OfflineKeyUser, key_file, "", "", FileTypeEnum.dir.ToString());
                                    if (sonDataTable != null && sonDataTable.Rows.Count > 0)
                                    {
                                        TreeViewItem treeViewItemOfflineSon = new TreeViewItem();
                                        treeViewItemOfflineSon.Visibility = Visibility.Hidden;
                                        treeViewItemOffline.Items.Add(treeViewItemOfflineSon);
                                    }

                                    treeViewItem.Items.Add(treeViewItemOffline);
                                }
                            }
                        }
                    }
                    else
                    {
                        if(LocalSetting.IsOffline)
                        {
                            // Online sections are not expanded in offline mode. This return leaves
                            // the try block, so e.Handled below is not set and the event keeps
                            // bubbling to tvi_TordaZa.
                            return;
                        }
                        // Online sections: the node's PathViewModel supplies the object number to
                        // list, and the section tag picks the target and scope sent to
                        // GetFolderList.
                        PathViewModel pathViewModel = treeViewItem.DataContext as PathViewModel;
                        if (pathViewModel != null)
                        {
                            if (pathViewModel != null && pathViewModel.PathData != null)
                            {
                                // target starts from the node's own Target, which child nodes
                                // receive from the API. MyFolder and PublicFolder overwrite it,
                                // while MyShare and Favorite fall back to home only when it is
                                // empty, as it is on their root models.
                                string target = pathViewModel.Target;
                                string scope = "";
                                switch (treeViewItem.Tag.ToString())
                                {
                                    case "MyFolder":
                                        target = FileScopeEnum.home.ToString();
                                        scope = FileScopeEnum.home.ToString();
                                        break;
                                    case "PublicFolder":
                                        target = FileScopeEnum.common.ToString();
                                        scope = FileScopeEnum.common.ToString();
                                        break;
                                    case "MyShare":
                                        {
                                            //取得父層狀態
                                            if (string.IsNullOrEmpty(target))
                                            {
                                                target = FileScopeEnum.home.ToString();
                                            }
                                            scope = FileScopeEnum.share.ToString();
                                        }
                                        break;
                                    case "Favorite":
                                        {
                                            //取得父層狀態
                                            if (string.IsNullOrEmpty(target))
                                            {
                                                target = FileScopeEnum.home.ToString();
                                            }
                                            scope = FileScopeEnum.favorite.ToString();
                                        }
                                        break;
                                }

                                FileFolderListResultModel resultModel = APIFunc.GetFolderList(target, pathViewModel.ObjectNum, scope, FolderListAccessTypeEnum.All);
                                // Items are cleared only after a successful answer, so a failed
                                // request leaves the existing items, placeholder included, in
                                // place.
                                if (resultModel != null && resultModel.access_status != null && resultModel.access_status.success)
                                {
                                    treeViewItem.Items.Clear();

                                    // A successful but empty list leaves the node with no items,
                                    // so its arrow disappears.
                                    if (resultModel.filelist.content.Count > 0)
                                    {
                                        foreach (FolderListContent item in resultModel.filelist.content)
                                        {
                                            TreeViewItem treeViewItemNew = new TreeViewItem();
                                            treeViewItemNew.Style = this.FindResource("TreeViewItemStyle1") as System.Windows.Style;
                                            // filePath starts as the expanded node's own PathData
                                            // object, not a copy, so assignments to it below also
                                            // change that node.
                                            FilePath filePath = pathViewModel.PathData;
                                            List<string> filePathNumList = new List<string>();
                                            PathViewModel pathViewModelNew;
                                            if (FileScopeEnum.common.ToString() == scope
                                                || FileScopeEnum.home.ToString() == scope)
                                            {
                                                //當目錄為家目錄，且 ComboBox 顯示節點，目錄關聯無移動到其他目錄之上一層
                                                //若如 /abc/efg/abc/... 目錄關聯狀況則正常取其上一層目錄關聯編號為 /efg
                                                if (LocalSetting.RootObjectNum == pathViewModel.ObjectNum //當目錄為家目錄，且 TreeView 顯示節點
                                                    && !string.IsNullOrEmpty(item.parent_object_num) && item.parent_object_num != LocalSetting.RootObjectNum)//單層目錄結構
                                                {
                                                    // When the section root is expanded and the item's
                                                    // parent is not the root, the item is treated as
                                                    // top-level: its parent path becomes "/" with no
                                                    // numbers, so its path_num holds only its own
                                                    // number.
                                                    filePath = new FilePath()
                                                    {
                                                        path_name = "/",
                                                        path_num = new string[] { },
                                                        show_path_num = new string[] { },
                                                        show_path_name = ""
                                                    };
                                                }
                                                // Example: parent path_num [R] with path_name "/"
                                                // and item A named Docs give path_num [R, A] and
                                                // "/Docs/"; expanding Docs with child B named Plans
                                                // gives [R, A, B] and "/Docs/Plans/".
                                                filePathNumList = filePath.path_num.ToList();
                                                filePathNumList.Add(item.object_num);

                                                pathViewModelNew = new PathViewModel()
                                                {
                                                    ParentPathData = filePath,
                                                    PathData = new FilePath()//可控制拖拉物件目錄下
                                                    { 
                                                        path_num = filePathNumList.ToArray(), 
                                                        path_name = pathViewModel.PathData.path_name + item.name + "/", 
                                                        show_path_num = new string[] { }, 
                                                        show_path_name = "" 
                                                    },
                                                    ObjectNum = item.object_num,
                                                    ObjectName = item.name,
                                                    Access = item.access,
                                                    Target = item.target
                                                };
                                            }
                                            else
                                            {
                                                // Share and favorite items keep their location in
                                                // show_path_num and show_path_name with path_num
                                                // empty. At the section root show_path_num is empty,
                                                // so the root number goes first and the node's own
                                                // PathData is rewritten to show_path_name "/" with
                                                // an empty path.
                                                filePathNumList = filePath.show_path_num.ToList();
                                                if (filePathNumList.Count == 0)
                                                {
                                                    filePathNumList.Add(LocalSetting.RootObjectNum);
                                                    filePath.show_path_name = "/";
                                                    filePath.path_num = new string[] { };
                                                    filePath.path_name = "";
                                                }
                                                // Example: root R and item B named Plans give [R, B]
                                                // and "/Plans/"; its child C named Q1 gives [R, B,
                                                // C] and "/Plans/Q1/".
                                                filePathNumList.Add(item.object_num);

                                                pathViewModelNew = new PathViewModel()
                                                {
                                                    ParentPathData = filePath,
                                                    PathData = new FilePath()
                                                    {
                                                        path_num = new string[] { },
                                                        path_name = "",
                                                        show_path_num = filePathNumList.ToArray(),
                                                        show_path_name = filePath.show_path_name + item.name + "/"
                                                    },
                                                    ObjectNum = item.object_num,
                                                    ObjectName = item.name,
                                                    Access = item.access,
                                                    Target = item.target
                                                };
                                            }

                                            treeViewItemNew.DataContext = pathViewModelNew;
                                            treeViewItemNew.Header = item.name;
                                            // Children inherit the section tag, so LoadFramePage
                                            // and this handler treat them like their section.
                                            treeViewItemNew.Tag = treeViewItem.Tag.ToString();
                                            // A child with children of its own gets a hidden
                                            // placeholder so it shows an expander arrow; its real
                                            // items are fetched only when it is expanded.
                                            if (item.children > 0)
                                            {
                                                TreeViewItem treeViewItemchird = new TreeViewItem();
                                                treeViewItemchird.Visibility = Visibility.Hidden;
                                                treeViewItemNew.Items.Add(treeViewItemchird);
                                            }
                                            treeViewItem.Items.Add(treeViewItemNew);
                                        }
                                    }
                                }
                            }
                            // Refresh redraws the node's items, including when the request failed
                            // and nothing was rebuilt.
                            treeViewItem.Items.Refresh();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }

            // Marking the event handled stops it from bubbling on to tvi_TordaZa. Its Expanded
            // handler would otherwise re-query all sections each time a sub-folder opens.
            e.Handled = true;
        }

        /// <summary>
        /// 未讀訊息通知
        /// </summary>
        public async void SetUnReadTip()
        {
            // Fetches the unread count from the "unread-badge" endpoint on a pool thread and, back
            // on the UI thread after the await, shows the share count on the badge. Example: 7
            // shows "7", 150 shows "99+", 0 hides the badge. A failed call leaves the badge as it
            // was.
            UnReadCountResultModel resultModel = null;
            try
            {
                Model.Parameters.CommonParameters parameters = new Model.Parameters.CommonParameters();
                await Task.Factory.StartNew(() =>
                {
                    resultModel = APIFunc.CommonResultFunc<Model.Parameters.CommonParameters, UnReadCountResultModel>(parameters, "unread-badge", "GET", true);
                });

                if (resultModel != null && resultModel.access_status.success)
                {
                    if (resultModel.share > 0)
                    {
                        bod_UnreadTip.Visibility = Visibility.Visible;
                        if (resultModel.share > 99)
                        {
                            txt_UnreadNum.Text = "99+";
                        }
                        else
                        {
                            txt_UnreadNum.Text = resultModel.share.ToString();
                        }
                    }
                    else
                    {
                        bod_UnreadTip.Visibility = Visibility.Hidden;
                    }
                }
            }
            catch(Exception ex) 
            {
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// 樹狀目錄， 三大目錄關聯初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Tvi_TordaZa_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only an expanded tvi_TordaZa is probed, so collapsing it triggers no queries.
                if (tvi_TordaZa.IsExpanded)
                {
                    if (!LocalSetting.IsOffline)
                    {
                        if (tvi_MyFolder != null)
                        {
                            // Each online section is probed at its root in its own target and
                            // scope, so only sections with content get an arrow. MyShare and
                            // Favorite use target home, matching what TreeViewItem_Expanded sends
                            // for their roots.
                            InitTreeChird(tvi_MyFolder, FileScopeEnum.home.ToString(), LocalSetting.RootObjectNum, FileScopeEnum.home.ToString(), FolderListAccessTypeEnum.All);
                        }
                        if (tvi_PublicFolder != null)
                        {
                            InitTreeChird(tvi_PublicFolder, FileScopeEnum.common.ToString(), LocalSetting.RootObjectNum, FileScopeEnum.common.ToString(), FolderListAccessTypeEnum.All);
                        }
                        if (tvi_MyShare != null)
                        {
                            InitTreeChird(tvi_MyShare, FileScopeEnum.home.ToString(), LocalSetting.RootObjectNum, FileScopeEnum.share.ToString(), FolderListAccessTypeEnum.All);
                        }
                        if (tvi_Favorite != null)
                        {
                            InitTreeChird(tvi_Favorite, FileScopeEnum.home.ToString(), LocalSetting.RootObjectNum, FileScopeEnum.favorite.ToString(), FolderListAccessTypeEnum.All);
                        }
                    }
                    // The offline node is probed in both modes, since its data comes from SQLite.
                    if (tvi_Offline != null)
                    {
                        InitOfflineChird();
                    }                    
                }
            }            
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Gives the offline node an expander arrow when any top-level offline folder, parent key
        /// 0, exists, by adding a hidden placeholder if the node has no items; existing children
        /// are left as they are. With no folders, the items are cleared so no arrow shows.
        /// </summary>
        public void InitOfflineChird()
        {
            try
            {
                DataTable dataTable = SQLiteUtil.GetOfflineFolder(-1, LocalSetting.OfflineKeyUser, 0, "", "", FileTypeEnum.dir.ToString());
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    if (tvi_Offline.Items.Count <= 0)
                    {
                        TreeViewItem treeViewItem = new TreeViewItem();
                        treeViewItem.Visibility = Visibility.Hidden;
                        tvi_Offline.Items.Add(treeViewItem);
                    }
                }
                else
                {
                    tvi_Offline.Items.Clear();
                }
            }
            catch(Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 共用主畫面_初始化樹狀子節點
        /// </summary>
        /// <param name="treeViewItem"></param>
        /// <param name="target"></param>
        /// <param name="folderNum"></param>
        /// <param name="scope"></param>
        /// <param name="returnAccessType"></param>
        private async void InitTreeChird(TreeViewItem treeViewItem, string target, string folderNum, string scope, FolderListAccessTypeEnum returnAccessType)
        {
            // Sets the arrow of an online section: the folder list is fetched on a pool thread,
            // and after the await a placeholder is added when there is content and the node is
            // still empty, or the items are cleared when there is none. TreeViewItem_Expanded
            // builds the real children.
            try
            {
                FileFolderListResultModel resultModel = await Task.Factory.StartNew(() =>
                {
                    return APIFunc.GetFolderList(target, folderNum, scope, returnAccessType);
                });

                if (resultModel != null && resultModel.access_status.success)
                {
                    //子階層長相相約方式(有子階層就長箭頭)
                    if(resultModel.filelist.content.Count > 0)
                    {
                        if (treeViewItem.Items.Count <= 0)
                        {
                            TreeViewItem treeViewItemNew = new TreeViewItem();
                            treeViewItemNew.Visibility = Visibility.Hidden;
                            treeViewItem.Items.Add(treeViewItemNew);
                        }
                    }
                    else
                    {
                        treeViewItem.Items.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// TordaZa主功能頁面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Tvi_TordaZa_Selected(object sender, RoutedEventArgs e)
        {
            // Acts only when the selected node is TordaZa itself: it opens a new MainMenuPage,
            // queues removal of the back entry and calls GC.Collect, as LoadFramePage does.
            try
            {
                bool haveBackPage = false;
                TreeViewItem selectedItem = tv_Menu.SelectedItem as TreeViewItem;
                if (selectedItem != null && selectedItem.Tag != null && !string.IsNullOrEmpty(selectedItem.Tag.ToString()))
                {
                    switch (selectedItem.Tag.ToString())
                    {
                        case "TordaZa":
                            MainMenuPage mainPage = new MainMenuPage();
                            frm_content.NavigationService.Navigate(mainPage);
                            haveBackPage = true;
                            break;
                    }
                }

                if (haveBackPage)
                {
                    frm_content.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        if (frm_content.CanGoBack)
                        {
                            frm_content.RemoveBackEntry();
                        }
                    }));
                    GC.Collect();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// 樹狀目錄結構 移除子結構 (遞迴)
        /// </summary>
        /// <param name="treeItem">當前遞迴TreeViewItem</param>
        /// <param name="key">條件判斷轉入節點代表值</param>
        /// <param name="getNodeKey">列表代入後在轉換KeyNode轉換判斷</param>
        public void TreeViewItemDelete(TreeViewItem treeItem, string key, bool getNodeKey = false)
        {
            // Removes the node matching key, searching depth-first from treeItem. Without
            // getNodeKey the key is compared with ObjectNum; with it, with the composite key from
            // GetNodeKey, which tells apart the same object shown in different sections or paths.
            // A key equal to the root number removes nothing.
            try
            {
                if (!LocalSetting.RootObjectNum.Equals(key) && treeItem != null && treeItem.Items.Count > 0)
                {
                    foreach (TreeViewItem treeViewItemchird in treeItem.Items)
                    {
                        PathViewModel pathViewModel = treeViewItemchird.DataContext as PathViewModel;
                        if (pathViewModel != null)
                        {
                            if (!getNodeKey)
                            {
                                if (key.Equals(pathViewModel.ObjectNum))
                                {
                                    // Changing Items while the foreach walks it would fail on the
                                    // next step, so the loop breaks right after Remove. At most
                                    // one node is removed per level, and later siblings of a
                                    // removed node are not searched.
                                    treeItem.Items.Remove(treeViewItemchird);
                                    break;
                                }
                            }
                            else
                            {
                                string nodeKey = GetNodeKey(pathViewModel);
                                //刪除比較轉換鍵值
                                if (key.Equals(nodeKey))
                                {
                                    treeItem.Items.Remove(treeViewItemchird);
                                    break;
                                }
                            }
                        }

                        // Non-matching nodes are searched recursively; placeholders have no
                        // PathViewModel and are only descended into.
                        TreeViewItemDelete(treeViewItemchird, key,getNodeKey);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 結構化物件 轉換成 目錄節點，取得當前層樹狀結構必須為唯一狀態 主要因為物件ObjctNum會在不同樹狀結構都有值，需補充
        /// </summary>
        /// <returns></returns>
        private string GetNodeKey(PathViewModel pathView)
        {
            string treeKey = "";
            try
            {
                // Builds "ObjectNum|Target|" followed by the parent's show_path_num joined with
                // commas. Example: object A with target home under show path [R, B] gives
                // "A|home|R,B"; with no parent show path the key ends at "A|home|".
                treeKey = pathView.ObjectNum + "|" + pathView.Target + "|";

                if(pathView.ParentPathData != null && pathView.ParentPathData.show_path_num != null)
                {
                    treeKey += string.Join(",", pathView.ParentPathData.show_path_num);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }

            return treeKey;
        }

        /// <summary>
        /// 離線檔案匯入 資料夾(進入時增加加簍色)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Tvi_Offline_DragEnter(object sender, DragEventArgs e)
        {
            var item = sender as TreeViewItem;
            if (item != null)
            {
                // Highlights an offline folder node while a drag is over it; DragLeave and Drop
                // restore the transparent background.
                item.Background = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#FF27C7F7"));
                e.Handled = true;
            }
        }
        /// <summary>
        /// 離線檔案匯入 資料夾(離開時解除底色)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Tvi_Offline_DragLeave(object sender, DragEventArgs e)
        {
            var item = sender as TreeViewItem;
            if (item != null)
            {
                item.Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
                e.Handled = true;
            }
        }
        /// <summary>
        /// 離線檔案匯入 資料夾功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Tvi_Offline_Drop(object sender, DragEventArgs e)
        {
            try
            {
                TreeViewItem item = sender as TreeViewItem;
                if (item != null)
                {
                    item.Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
                    // A drop is accepted only with exactly one file, onto a node whose key parses
                    // as an integer other than -1. The key and file path are stored in
                    // OfflineFolderKey and _dragFileTemp for other code to read; any other drop
                    // clears both.
                    if (e.Data.GetData(System.Windows.DataFormats.FileDrop) is string[] files && files.Length == 1)
                    {
                        string folderKey = item.DataContext as string;
                        if (folderKey != null && int.TryParse(folderKey.Trim(), out int offlineKeyFile) && offlineKeyFile != -1)
                        {
                            OfflineFolderKey = offlineKeyFile.ToString();
                            _dragFileTemp = files[0];
                            e.Handled = true;
                            return;
                        }
                    }
                }
                OfflineFolderKey = "";
                _dragFileTemp = "";
            }
            catch(Exception ex)
            {
                LogUtil.Error(ex);
            }
            // The event is marked handled on every path, so a drop on an offline node is not also
            // handled by its parent nodes.
            e.Handled = true;
        }

        /// <summary>
        /// 遞回 TreeViewItem，資料夾 離線檔案上傳後 刷新
        /// </summary>
        /// <param name="item"></param>
        /// <param name="keyFolder"></param>
        public void TryRefreshOfflineItem(TreeViewItem item, string keyFolder)
        {
            try
            {
                // Searches depth-first for the node whose folder key equals keyFolder. If that
                // node is expanded, collapsing and re-expanding it rebuilds its children from
                // SQLite through TreeViewItem_Expanded; if it is collapsed, only the offline
                // root's arrow is re-evaluated. Errors here are discarded without logging.
                string itemNum = item.DataContext as string;
                if (keyFolder == itemNum)
                {
                    if (item.IsExpanded)
                    {
                        item.IsExpanded = false;
                        item.IsExpanded = true;
                    }
                    else
                    {
                        // The UI work is marshalled with Dispatcher.Invoke from a pool task, so
                        // this call returns without waiting for it.
                        Task.Factory.StartNew(() =>
                        {
                            this.Dispatcher.Invoke((Action)(() => 
                            {
                                InitOfflineChird();
                            })); 
                        });
                    }
                }
                else
                {
                    if (item.Items.Count > 0)
                    {
                        foreach (TreeViewItem treeViewItemTemp in item.Items)
                        {
                            TryRefreshOfflineItem(treeViewItemTemp, keyFolder);
                        }
                    }
                }
            }
            catch(Exception) 
            {

            }
        }

        #region 密碼更改
        /// <summary>
        /// 密碼修改頁面狀態
        /// </summary>
        private void ShowPasswordReset()
        {
            try
            {
                if (LocalSetting.IsOffline)
                {
                    //離線模式暫不作密碼更改功能顯示
                    return;
                }

                // The panel shows only when password changes are allowed and one of three flags is
                // set, checked in order: first login, expired password, then a plain change flag
                // that shows no note.
                if (LocalSetting.LoginUserInfo.allow_password_modify)
                {
                    if (LocalSetting.LoginUserInfo.first_password_modify)
                    {
                        dpl_PasswordReset.Visibility = Visibility.Visible;
                        txb_PasswordResetNote.Text = GetResourceMsg("PasswordReset_FirstSet");
                    }
                    else if (LocalSetting.LoginUserInfo.password_expired)
                    {
                        dpl_PasswordReset.Visibility = Visibility.Visible;
                        txb_PasswordResetNote.Text = GetResourceMsg("PasswordReset_Invalid");
                    }
                    else if (LocalSetting.LoginUserInfo.pass_change_flag)
                    {
                        dpl_PasswordReset.Visibility = Visibility.Visible;
                        txb_PasswordResetNote.Text = "";
                    }
                }

                txt_PsdInput.Password = "";
                txt_PsdReInput.Password = "";
                txb_PsdInputMsg.Text = "";

                // Resource strings hold the two characters \n where a line break is wanted; they
                // are turned into real line breaks, and both tips share the text.
                txb_InputTips.Text = GetResourceMsg("PasswordReset_InputTips").Replace(@"\n", "\n");
                txb_ReInputTips.Text = txb_InputTips.Text;
            }
            catch(Exception ex) 
            {
                LogUtil.Error(ex);
            }
        }


        /// <summary>
        /// 密碼重置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Btn_PasswordResetSave_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in order: both fields non-empty, then equal, then free of leading or
            // trailing spaces. The first failure shows both message lines and returns; only then
            // is the panel disabled and the reset sent on a pool thread.
            try
            {
                txb_PsdInputMsg.Text = "";
                txb_PsdReInputMsg.Text = "";

                txb_PsdInputMsg.Visibility = Visibility.Hidden;
                txb_PsdReInputMsg.Visibility = Visibility.Hidden;

                bool haveError = false;
                string inputPassword = txt_PsdInput.Password;
                string reInputPassword = txt_PsdReInput.Password;

                //密碼空白判斷
                if (string.IsNullOrEmpty(inputPassword))
                {
                    txb_PsdInputMsg.Text = this.FindResource("Login_PasswordTip").ToString();
                    haveError = true;
                }
                else
                {
                    txb_PsdInputMsg.Text = "";
                }

                if (string.IsNullOrEmpty(reInputPassword))
                {
                    txb_PsdReInputMsg.Text = this.FindResource("PasswordReset_NotEmpty").ToString();
                    haveError = true;
                }
                else
                {
                    txb_PsdReInputMsg.Text = "";
                }

                //判斷有無大小寫、數字、兩者組合、長度不少於8碼(搭配api返回指導)
                //目前有以上內容會由API回報給我們錯誤訊息顯示，所以暫不使用此判斷

                if (!haveError)
                {
                    //兩組密碼一致性比對
                    if (inputPassword != reInputPassword)
                    {
                        txb_PsdReInputMsg.Text = this.FindResource("Msg_PasswordNotMatch").ToString();
                        haveError = true;
                    }
                    else if (inputPassword != inputPassword.Trim()) //前後不能有半型白空格
                    {
                        // Example: " abc12345" matches its copy but not its trimmed form, so both
                        // fields report the whitespace message.
                        txb_PsdInputMsg.Text = this.FindResource("DownloadLink_PassWordWhiteSpace").ToString();
                        txb_PsdReInputMsg.Text = this.FindResource("DownloadLink_PassWordWhiteSpace").ToString();
                        haveError = true;
                    }
                }

                if (haveError)
                {
                    txb_PsdInputMsg.Visibility = Visibility.Visible;
                    txb_PsdReInputMsg.Visibility = Visibility.Visible;
                    return;
                }

                if (txt_PsdInput.Password != txt_PsdReInput.Password)
                {
                    txb_PsdReInputMsg.Text = this.FindResource("PasswordReset_NotInAgreement").ToString();
                    txb_PsdInputMsg.Visibility = Visibility.Visible;
                    txb_PsdReInputMsg.Visibility = Visibility.Visible;
                    return;
                }

                // Disabling the panel blocks a second submit while the request runs; finally
                // re-enables it on every outcome.
                dpl_PasswordReset.IsEnabled = false;

                // The tip popups are collapsed before the request so they don't stay open over the
                // disabled panel.
                grid_PopInput.Visibility = Visibility.Collapsed;
                grid_PopReInput.Visibility = Visibility.Collapsed;
                //解決處理後續非同步最後呈現內容為正確「按鈕-重置密碼」的樣式
                DoEvents();

                ResultAccessStatus resultModel = await Task.Factory.StartNew(() =>
                {
                    return APIFunc.ResetPassword(inputPassword, reInputPassword);
                });

                if (resultModel != null && resultModel.access_status != null)
                {
                    //沒有則是 system_error
                    if (resultModel.access_status.success)
                    {
                        // On success the new password is kept in CommonInfo and written to the
                        // local user row of the offline user key, and the panel is hidden.
                        LocalSetting.CommonInfo.password = txt_PsdInput.Password;
                        SQLiteUtil.UpateTbUser(LocalSetting.OfflineKeyUser, LocalSetting.CommonInfo.user_id, LocalSetting.CommonInfo.password, LocalSetting.Domain, LocalSetting.LoginUserInfo, "-1");
                        txb_PsdInputMsg.Visibility = Visibility.Hidden;
                        txb_PsdReInputMsg.Visibility = Visibility.Hidden;
                        dpl_PasswordReset.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        // On failure the server's message is shown under both fields. A null
                        // result or status changes nothing except the re-enabling in finally.
                        txb_PsdInputMsg.Visibility = Visibility.Visible;
                        txb_PsdReInputMsg.Visibility = Visibility.Visible;
                        txb_PsdInputMsg.Text = resultModel.access_status.message;
                        txb_PsdReInputMsg.Text = resultModel.access_status.message;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                dpl_PasswordReset.IsEnabled = true;
            }
        }

        /// <summary>
        /// 按下 Enter 直接放在確認二按鈕上
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_PsdInput_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter in the first box moves focus to the confirmation box instead of
                // submitting.
                txt_PsdReInput.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 密碼再次確認文字輸入完畢後，直接送資料，當作密碼更改輸入手續完畢
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_PsdReInput_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter in the confirmation box submits; the handler ignores its sender and event
                // args, so nulls are passed.
                Btn_PasswordResetSave_Click(null, null);
            }
        }
        /// <summary>
        /// 密碼輸入，滑入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_PsdInput_MouseEnter(object sender, MouseEventArgs e)
        {
            // On hover the rule tip shows only while the box has focus; the focus handlers show
            // and hide it otherwise.
            if (txt_PsdInput.IsFocused)
            {
                grid_PopInput.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 密碼輸入，取得焦點
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_PsdInput_GotFocus(object sender, RoutedEventArgs e)
        {
            grid_PopInput.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 密碼輸入 失去焦點
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_PsdInput_LostFocus(object sender, RoutedEventArgs e)
        {
            grid_PopInput.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// 密碼確認輸入，滑入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_PsdReInput_MouseEnter(object sender, MouseEventArgs e)
        {
            if (txt_PsdReInput.IsFocused)
            {
                grid_PopReInput.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 密碼確認輸入 取得焦點
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_PsdReInput_GotFocus(object sender, RoutedEventArgs e)
        {
            grid_PopReInput.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 密碼確認輸入 失去焦點
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_PsdReInput_LostFocus(object sender, RoutedEventArgs e)
        {
            grid_PopReInput.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region Alert顯示
        /// <summary>
        /// 顯示訊息
        /// </summary>
        /// <param name="message"></param>
        /// <param name="isErrorMsg"></param>
        /// <param name="showTime"></param>
        public async void ToastMessageShow(string message, bool isErrorMsg, int showTime)
        {
            try
            {
                // Both storyboards are stopped first, so a running show or hide animation of an
                // earlier message does not continue over the new one.
                bd_Message.Visibility = Visibility.Hidden;
                Storyboard storyboardHiddenPopup = this.Resources["StoryboardHiddenPopup"] as Storyboard;
                Storyboard storyboardShowPopup = this.Resources["StoryboardShowPopup"] as Storyboard;
                storyboardHiddenPopup.Stop();
                storyboardShowPopup.Stop();

                // Errors get a red background and the virus icon, other messages green and the
                // check icon.
                if (isErrorMsg)//錯誤訊息樣式
                {
                    img_Virus.Visibility = Visibility.Visible;
                    img_Checked.Visibility = Visibility.Collapsed;
                    bd_Message.Background = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("Red"));
                }
                else
                {
                    img_Virus.Visibility = Visibility.Collapsed;
                    img_Checked.Visibility = Visibility.Visible;
                    bd_Message.Background = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("Green"));
                }

                // Each call stamps bd_Message.Tag with the current tick count; after the delay the
                // hide animation starts only if the tag still holds this call's stamp. Example:
                // message A shown for 3000 ms and message B a second later: when A's delay ends
                // the tag holds B's stamp, so A does nothing and B's own timer hides it.
                string tagShow = DateTime.Now.Ticks.ToString();
                bd_Message.Tag = tagShow;
                txb_Message.Text = message;
                bd_Message.Visibility = Visibility.Visible;

                storyboardShowPopup.Begin();
                // The await resumes on the UI thread, so the tag check and Begin run there.
                await Task.Delay(showTime);
                //為當時異步顯示訊息內容時，才執行收合。
                if (bd_Message.Tag.ToString() == tagShow)
                {
                    storyboardHiddenPopup.Begin();
                }
            }
            catch
            {
                // Any error hides the message box without animation.
                bd_Message.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 結束關閉 Storyboard
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StoryboardHiddenPopup_Completed(object sender, EventArgs e)
        {
            // The hide storyboard only animates; the border is actually hidden when it completes.
            bd_Message.Visibility = Visibility.Hidden;
        }
        #endregion

        /// <summary>
        /// 顯示等待
        /// </summary>
        public void ShowWait()
        {
            // dpl_Waiting and dpl_EditSaveUploading are separate overlays; these four methods only
            // switch their visibility.
            dpl_Waiting.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 關閉等待
        /// </summary>
        public void CloseWait()
        {
            dpl_Waiting.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 顯示處理進度(資料儲存、上傳狀態)
        /// </summary>
        public void ShowProgress()
        {
            dpl_EditSaveUploading.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 關閉處理進度(資料儲存、上傳狀態)
        /// </summary>
        public void CloseProgress()
        {
            dpl_EditSaveUploading.Visibility = Visibility.Collapsed;
        }

        #region 傳輸浮動區塊
        /// <summary>
        /// 取消下載功能 Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Expander_Download_Collapsed(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the visible list is emptied; the download dictionaries in LocalSetting keep
                // their entries, and expanding rebuilds the list from them.
                FilesDownloadItem.DownloadItemList.Clear();
            }
            catch { }
        }

        /// <summary>
        /// 顯示下載功能 Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Expander_Download_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                FilesDownloadItem.DownloadItemList.Clear();
                if (expander_Download.IsExpanded)
                {
                    //加入等待下載第一
                    if (LocalSetting.DownloadOrderedDict != null && LocalSetting.DownloadOrderedDict.Count > 0)
                    {
                        // Waiting entries are taken from the end of DownloadOrderedDict and each
                        // inserted at index 0, which keeps the dictionary's order. Example: with
                        // a, b, c, c goes in first, then b before it, then a, giving a, b, c.
                        for (int i = 0; i < LocalSetting.DownloadOrderedDict.Count; i++)
                        {
                            DownloadItemModel model = LocalSetting.DownloadOrderedDict[LocalSetting.DownloadOrderedDict.Count - i - 1] as DownloadItemModel;
                            FilesDownloadItem.DownloadItemList.Insert(0, model);
                        }
                    }
                    //加入進行中檔案
                    if (LocalSetting.DownloadCacheListDic != null && LocalSetting.DownloadCacheListDic.Count > 0)
                    {
                        List<DownloadItemModel> modelVaule = LocalSetting.DownloadCacheListDic.Values.ToList();
                        // Active entries, close or Downloading, from DownloadCacheListDic are then
                        // inserted ahead of the waiting ones in reverse of their Values order: x
                        // then y gives y, x, a, b, c.
                        for (int i = 0; i < modelVaule.Count; i++)
                        {
                            if (modelVaule[i].DownloadTag == DownloadEnum.close || modelVaule[i].DownloadTag == DownloadEnum.Downloading)
                            {
                                FilesDownloadItem.DownloadItemList.Insert(0, modelVaule[i]);
                            }
                        }
                    }

                    // The handler already runs on the UI thread, so this Invoke executes
                    // synchronously; ItemsRefresh then keeps the list updated every second.
                    this.Dispatcher.Invoke((Action)(() => 
                    {
                        try
                        {
                            lv_Download.Items.Refresh();
                        }
                        catch { }
                    }));
                    ItemsRefresh();
                }
            }
            catch (Exception ex) 
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 下載功能
        /// </summary>
        public void ItemsRefresh()
        {
            //設置屬性將後續操作系列化 呼叫進入，當值已為啟動時則 return ，防止Linq異動操作
            if (_isRefreshingItem)
            {
                return;
            }
            _isRefreshingItem = true;
            try
            {
                // The loop runs on a pool thread: each second it refreshes and re-sorts the list
                // on the UI thread, and it ends after one last refresh once DownloadOrderedDict
                // and DownloadCacheListDic are both empty or null.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        while (_isRefreshingItem)
                        {
                            this.Dispatcher.Invoke(new Action(() => 
                            {
                                try
                                {
                                    lv_Download.Items.Refresh();
                                    DownloadItemSort();
                                }
                                catch { }
                            }));
                            // The sleep happens outside Invoke, so the UI thread is free between
                            // refreshes.
                            System.Threading.Thread.Sleep(1000);

                            //跑完流程確認儲存下載直與物件數目結果為零時
                            if (LocalSetting.DownloadOrderedDict == null || LocalSetting.DownloadOrderedDict.Count == 0)
                            {
                                if (LocalSetting.DownloadCacheListDic == null || LocalSetting.DownloadCacheListDic.Count == 0)
                                {
                                    this.Dispatcher.Invoke(new Action(() => 
                                    {
                                        try
                                        {
                                            DownloadItemSort();
                                            lv_Download.Items.Refresh();
                                        }
                                        catch { }
                                    }));
                                    _isRefreshingItem = false;
                                }
                            }
                        }
                    }
                    catch
                    {

                    }
                    finally
                    {
                        // finally clears the flag even if the loop throws, so a later ItemsRefresh
                        // call can start a new loop.
                        _isRefreshingItem = false;
                    }
                });
            }
            catch 
            {
                // If starting the task fails no loop runs, so the flag is cleared here.
                _isRefreshingItem = false;
            }
        }

        /// <summary>
        /// 下載項目進行第一排序
        /// </summary>
        public void DownloadItemSort()
        {
            try
            {
                // Looks only at the first row. If it is not downloading, not in the close state
                // and not yet InProgress, it is moved in front of the first later row marked
                // InProgress, or to the end when there is none, and is then marked InProgress.
                if (FilesDownloadItem.DownloadItemList.Count > 0)
                {
                    DownloadItemModel downloadItemOne = FilesDownloadItem.DownloadItemList[0];
                    if (!downloadItemOne.IsDownloading && downloadItemOne.DownloadTag != DownloadEnum.close && downloadItemOne.DownloadSort != (int)DownloadSortEnum.InProgress)
                    {
                        for (int i = 1; i < FilesDownloadItem.DownloadItemList.Count; i++)
                        {
                            if (FilesDownloadItem.DownloadItemList[i].DownloadSort == (int)DownloadSortEnum.InProgress)
                            {
                                // Example: [p, q, r, s] with r the first InProgress row at index
                                // 2: p is removed and inserted at index 1, giving [q, p, r, s].
                                // When the second row is already InProgress, p stays first.
                                if (i > 1)
                                {
                                    FilesDownloadItem.DownloadItemList.Remove(downloadItemOne);
                                    FilesDownloadItem.DownloadItemList.Insert(i - 1, downloadItemOne);
                                }
                                downloadItemOne.DownloadSort = (int)DownloadSortEnum.InProgress;
                                break;
                            }
                            else if (i == FilesDownloadItem.DownloadItemList.Count - 1)
                            {
                                // Reached at the last index with no InProgress row found, so p
                                // moves to the end. A one-row list skips the loop and the row is
                                // only marked.
                                FilesDownloadItem.DownloadItemList.Remove(downloadItemOne);
                                downloadItemOne.DownloadSort = (int)DownloadSortEnum.InProgress;
                                FilesDownloadItem.DownloadItemList.Add(downloadItemOne);
                                break;
                            }
                        }
                        downloadItemOne.DownloadSort = (int)DownloadSortEnum.InProgress;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 全取消下載
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_DownloadAllCancel_Click(object sender, RoutedEventArgs e)
        {
            // A copy is passed because RemoveDownloadItems removes each item from DownloadItemList
            // while it walks its argument.
            RemoveDownloadItems(FilesDownloadItem.DownloadItemList.ToList());
        }

        /// <summary>
        /// 下載移除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_DownloadDelete_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Removes only the selected row; nothing happens when no row is selected.
            DownloadItemModel downloadItem = lv_Download.SelectedItem as DownloadItemModel;
            if (downloadItem != null)
            {
                RemoveDownloadItems(new List<DownloadItemModel>() { downloadItem });
            }
        }

        /// <summary>
        /// 下載項目移除：停止下載，自下載容器與一覽拿掉
        /// </summary>
        /// <param name="downloadItems">移除對象</param>
        private void RemoveDownloadItems(List<DownloadItemModel> downloadItems)
        {
            try
            {
                // Active DownloadType 1 entries (close or Downloading) need the user's
                // confirmation before removal, asked once for all of them.
                if (downloadItems.Any(downloadItem => downloadItem.DownloadType == (int)DownloadTypeEnum.Open
                    && (downloadItem.DownloadTag == DownloadEnum.close || downloadItem.DownloadTag == DownloadEnum.Downloading)))
                {
                    string messageTip = LocalSetting.GetLanguageResources("Msg_CancelDownlod");
                    if (!LocalSetting.MessageBoxCustomShow(this, messageTip, "", MessageBoxButtonEnum.None, LocalSetting.GetLanguageResources("Btn_Msg_Yes"), LocalSetting.GetLanguageResources("Btn_Msg_No")))
                    {
                        return;
                    }
                }

                // Per item: Open entries are flagged stopped and removed from
                // DownloadCacheListDic; other types except OfflineDownload are flagged stopped and
                // removed from DownloadOrderedDict; OfflineDownload entries are only taken out of
                // the list. Every item leaves DownloadItemList.
                foreach (DownloadItemModel downloadItem in downloadItems)
                {
                    // DownloadType 1 entries live in DownloadCacheListDic under "ObjectNum|target".
                    if (downloadItem.DownloadType == (int)DownloadTypeEnum.Open)
                    {
                        downloadItem.IsDownloading = false;

                        //將下載中容器拿掉正拿取檔案資訊
                        if (LocalSetting.DownloadCacheListDic != null && LocalSetting.DownloadCacheListDic.Count > 0)
                        {
                            string compareKey = downloadItem.ObjectNum + "|" + downloadItem.FilesGetRequest.target;
                            if (LocalSetting.DownloadCacheListDic.ContainsKey(compareKey))
                            {
                                LocalSetting.DownloadCacheListDic[compareKey].IsDownloading = false;
                                LocalSetting.DownloadCacheListDic.Remove(compareKey);
                            }
                        }
                    }
                    else if(downloadItem.DownloadType != (int)DownloadTypeEnum.OfflineDownload)
                    {
                        downloadItem.IsDownloading = false;

                        // IsWaitingDownload stays raised while the ordered dictionary is changed
                        // and is cleared in finally on every exit, including when the user
                        // declines the confirmation.
                        LocalSetting.IsWaitingDownload = true;//暫停下載佇列

                        //透過KV 比對找到當前 key  刪除清單再尋找確認真的有在down load
                        string downloadKey = downloadItem.ObjectNum + "|" + downloadItem.FilesGetRequest.target 
                            + "|" + downloadItem.Version + "|" + downloadItem.FileDownloadPath;
                        // The key joins ObjectNum, target, Version and FileDownloadPath with "|"
                        // and must equal the key the queue entry was stored under for it to be
                        // removed. The lock guards the ordered dictionary shared with other code.
                        lock (LocalSetting.DownloadOrderedDict)
                        {
                            if (LocalSetting.DownloadOrderedDict != null && LocalSetting.DownloadOrderedDict.Count > 0 && LocalSetting.DownloadOrderedDict.Contains(downloadKey))
                            {
                                ((DownloadItemModel)LocalSetting.DownloadOrderedDict[downloadKey]).IsDownloading = false;
                                LocalSetting.DownloadOrderedDict.Remove(downloadKey);
                            }
                        }

                        //刪除中途未完成檔案
                        if (downloadItem.DownloadType == (int)DownloadTypeEnum.Offline)
                        {
                            // For Offline-type items the partial file, FileName plus ".tmp" in
                            // FileDownloadPath, is deleted.
                            CommonUtils.DeleteFile(Path.Combine(downloadItem.FileDownloadPath, downloadItem.FileName + ".tmp"));
                        }
                    }

                    FilesDownloadItem.DownloadItemList.Remove(downloadItem);
                }
                // The overall bar is recomputed after the removal, then GC.Collect is requested.
                ShowDownloadProgress();
                GC.Collect();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                LocalSetting.IsWaitingDownload = false;
            }
        }

        /// <summary>
        /// 全體下載進度顯示
        /// </summary>
        private void ShowDownloadProgress()
        {
            // Shows FilesDownloadItem.DownloadProgress on the overall bar and as percent text.
            pbar_DownloadAll.Value = FilesDownloadItem.DownloadProgress;
            txb_AllPercent.Text = pbar_DownloadAll.Value + "%";
        }

        /// <summary>
        /// 開啟本機端檔案位置 (退出)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_LocalPath_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DownloadItemModel downloadItem = lv_Download.SelectedItem as DownloadItemModel;
                // Only types other than Open and Offline reveal their file: Explorer is started
                // with /select and the quoted FileDownloadName, which highlights the file in its
                // folder.
                if (downloadItem.DownloadType != (int)DownloadTypeEnum.Open && downloadItem.DownloadType != (int)DownloadTypeEnum.Offline)
                {
                    //開啟檔案位置
                    System.Diagnostics.Process.Start("Explorer.exe", @"/select," + "\"" + downloadItem.FileDownloadName + "\"");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 下載狀況更新檢控
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Pbar_Download_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                ShowDownloadProgress();
                // A row's bar gets its first value while Refresh rebuilds the rows, before it is
                // loaded; refreshing again then would never end.
                if (!((FrameworkElement)sender).IsLoaded)
                {
                    return;
                }
                lv_Download.Dispatcher.Invoke(new Action(() =>
                {
                    lv_Download.Items.Refresh();
                }));
            }
            catch { }
        }

        private void Txt_ShowSize_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same guard as the progress handler: a size text set while Refresh rebuilds the rows
            // would otherwise start another refresh.
            if (!((FrameworkElement)sender).IsLoaded)
            {
                return;
            }
            lv_Download.Dispatcher.Invoke(new Action(() =>
            {
                lv_Download.Items.Refresh();
            }));
        }
        #endregion
        /// <summary>
        /// 本地刷新網頁刷新作業
        /// </summary>
        public void RefreshContentData()
        {
            try
            {
                // Only the four folder page types are refreshed, checked in the order MyFolder,
                // PublicFolder, Favorite, MyShare; any other page is left alone.
                if (frm_content.Content != null)
                {
                    MyFolderPage myFolderPage = frm_content.Content as MyFolderPage;
                    if (myFolderPage != null)
                    {
                        myFolderPage.RefreshClick(null);
                    }
                    else
                    {
                        PublicFolder publicFolder = frm_content.Content as PublicFolder;
                        if (publicFolder != null)
                        {
                            publicFolder.RefreshClick(null);
                        }
                        else
                        {
                            FavoritePage favoritePage = frm_content.Content as FavoritePage;
                            if (favoritePage != null)
                            {
                                favoritePage.RefreshClick(null);
                            }
                            else
                            {
                                MySharePage mySharePage = frm_content.Content as MySharePage;
                                if (mySharePage != null)
                                {
                                    mySharePage.RefreshClick(null);
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception ex) 
            {
                LogUtil.Error(ex);
            }
        }

        #region 離線狀態檔案差異更新 FileSystemWatcher
        /// <summary>
        /// 執行檔案監控
        /// </summary>
        public void RunFileWatcher()
        {
            try
            {
                // The watched root is OfflinePath joined with the offline user key, e.g. a folder
                // named 7 under OfflinePath for key 7. It is created if missing, since a watcher
                // needs an existing directory, and kept in _localRootPath so the handlers can
                // build "/a/b/" paths.
                _localRootPath = Path.Combine(LocalSetting.OfflinePath, LocalSetting.OfflineKeyUser.ToString());
                if (!Directory.Exists(_localRootPath))
                {
                    CommonUtils.CreateDirectory(_localRootPath);
                }
                //啟用監控此目錄下檔案
                _offlineFileSystemWatcher = new FileSystemWatcher
                {
                    //監控器監控的目錄路徑
                    Path = _localRootPath,
                    //告知 FileSystemWatcher 監看何種檔案或目錄是否有異動
                    NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite
                };

                //設定監控器監控的範圍，此範圍是一個通配符
                _offlineFileSystemWatcher.Filter = "*.*";

                //只有 _offlineFileSystemWatcher.Path 為目錄時，才設置包含所有的子目錄
                _offlineFileSystemWatcher.IncludeSubdirectories = true;

                // Only Changed and Renamed are subscribed, so created or deleted files raise no
                // handler here. Watcher events arrive on pool threads, which is why both handlers
                // marshal control updates through the dispatcher.
                _offlineFileSystemWatcher.Changed += OnFileChanged;
                _offlineFileSystemWatcher.Renamed += OnFileRenamed;

                //開始監聽 FileSystemWatcher 
                _offlineFileSystemWatcher.EnableRaisingEvents = true;

            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        public void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            // Marks a watched offline file as locally changed: the event is filtered, the file's
            // folder is turned into a "/a/b/" path, the matching SQLite row gets the current local
            // time, size and status, and an open OfflinePage that accepts refreshes is patched in
            // place.
            OfflineFileInfoModel offlineFileInfoModel;
            try
            {
                //排除無副檔名執行上傳致使檔案異動動作
                //有副檔名.tmp為上傳暫存空間
                if (string.IsNullOrWhiteSpace(Path.GetExtension(e.Name)) || Path.GetExtension(e.Name) == ".tmp")
                {
                    return;
                }

                //直接避開檔案清單功能
                if (!File.Exists(e.FullPath))
                {
                    // A file already gone when the event is handled is skipped, since its size
                    // can't be read below.
                    return;
                }

                //監控註記修改清單，排除非監控功能之操作
                if (_avoidWatcherPathList != null && _avoidWatcherPathList.Count > 0)
                {
                    // e.Name is relative to the watched root; it is compared as a lower-case path
                    // with forward slashes and a leading slash, so list entries must be in that
                    // form to match. Example: "Docs\A.txt" becomes "/docs/a.txt" and is skipped
                    // for an entry "/docs/a.txt" or "/docs", but not for "/doc", since "/" is
                    // added before the prefix test.
                    string matchCompareStr = "/" + e.Name.Replace("\\", "/").ToLower();
                    if (_avoidWatcherPathList.Contains(matchCompareStr))
                    {
                        return;
                    }
                    foreach (var pathStr in _avoidWatcherPathList)
                    {
                        if (pathStr != "/" && matchCompareStr.StartsWith(pathStr + "/"))
                        {
                            return;
                        }
                    }
                }
                FileInfo fileInfo = new FileInfo(e.FullPath);
                //排除隱藏檔案
                if ((fileInfo.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                {
                    return;
                }
                //路徑轉換
                List<string> directoryList = fileInfo.Directory.FullName.Replace(_localRootPath, "").Split(new char[] { '\\' }).Where(x => !string.IsNullOrEmpty(x)).ToList();
                string path = "/";
                string fileName = fileInfo.Name;
                if (directoryList != null && directoryList.Count > 0)
                {
                    foreach (string tempStr in directoryList)
                    {
                        path = path + tempStr + "/";
                    }
                }

                // The row is looked up by that path and the file name for the offline user. Only
                // the first match is used, and a file without a row is ignored.
                DataTable dataTable = SQLiteUtil.GetTbOfflineFile(-1, LocalSetting.OfflineKeyUser, -1, "", path, fileName, "", 0, 0);
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    offlineFileInfoModel = SQLiteUtil.GetOfflineFileInfoModel(dataTable.Rows[0]);
                    offlineFileInfoModel.local_update_time = CommonUtils.TimeConvertLocalTo(CommonUtils.GetNowString("yyyy-MM-dd HH:mm:ss"), "Tokyo Standard Time");
                    offlineFileInfoModel.local_size = fileInfo.Length;
                    // Status goes from None to LocalChanged and from ServerChanged to AllChanged;
                    // any other status is kept, so repeated Changed events for one save end at the
                    // same status.
                    if (((int)OfflineChangeStatusEnum.None).ToString() == offlineFileInfoModel.change_status)
                    {
                        offlineFileInfoModel.change_status = ((int)OfflineChangeStatusEnum.LocalChanged).ToString();
                    }
                    else if(((int)OfflineChangeStatusEnum.ServerChanged).ToString() == offlineFileInfoModel.change_status)
                    {
                        offlineFileInfoModel.change_status = ((int)OfflineChangeStatusEnum.AllChanged).ToString();
                    }
                    SQLiteUtil.UpdateTbOfflineFileChangeTime(offlineFileInfoModel);

                    //直接從面板修改
                    this.Dispatcher.Invoke(new Action(() => 
                    {
                        try
                        {
                            // Only an OfflinePage shown under a selected Offline node and
                            // accepting refreshes is patched; every row with the same key_file
                            // gets the new time, size and status.
                            TreeViewItem treeView = tv_Menu.SelectedItem as TreeViewItem;
                            if (treeView != null && treeView != null && treeView.Tag != null && "Offline".Equals(treeView.Tag.ToString()))
                            {
                                OfflinePage offlinePage = frm_content.Content as OfflinePage;
                                if (offlinePage != null && offlinePage._isRefresh)
                                {
                                    int itemCnt = offlinePage._offlineView.OfflineFileInfoData.Count;
                                    for (int i = 0; i < itemCnt; i++)
                                    {
                                        if (offlinePage._offlineView.OfflineFileInfoData[i].key_file == offlineFileInfoModel.key_file)
                                        {
                                            offlinePage._offlineView.OfflineFileInfoData[i].local_update_time = offlineFileInfoModel.local_update_time;
                                            offlinePage._offlineView.OfflineFileInfoData[i].local_size = offlineFileInfoModel.local_size;
                                            offlinePage._offlineView.OfflineFileInfoData[i].change_status = offlineFileInfoModel.change_status;
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                    }));
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 檔案名稱被變更時，更新離線檔案異動狀態
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFileRenamed(object sender, RenamedEventArgs e)
        {
            // Same handling as OnFileChanged, using the new name and location, since e.Name and
            // e.FullPath describe the renamed file. A row is found only if SQLite already holds
            // that new path and name; e.OldName is not read.
            OfflineFileInfoModel renamedFileInfoModel;
            try
            {
                //略過無副檔名及 .tmp 上傳暫存檔
                string extension = Path.GetExtension(e.Name);
                if (string.IsNullOrWhiteSpace(extension) || extension == ".tmp")
                {
                    return;
                }

                //檔案已不存在則略過
                if (!File.Exists(e.FullPath))
                {
                    return;
                }

                //略過暫停監控的路徑
                if (_avoidWatcherPathList != null && _avoidWatcherPathList.Count > 0)
                {
                    string renamedCompareStr = "/" + e.Name.Replace("\\", "/").ToLower();
                    if (_avoidWatcherPathList.Contains(renamedCompareStr))
                    {
                        return;
                    }
                    foreach (var avoidPath in _avoidWatcherPathList)
                    {
                        if (avoidPath != "/" && renamedCompareStr.StartsWith(avoidPath + "/"))
                        {
                            return;
                        }
                    }
                }

                FileInfo renamedFileInfo = new FileInfo(e.FullPath);
                //略過隱藏檔案
                if ((renamedFileInfo.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                {
                    return;
                }

                //轉換為相對路徑
                List<string> folderNameList = renamedFileInfo.Directory.FullName.Replace(_localRootPath, "").Split(new char[] { '\\' }).Where(x => !string.IsNullOrEmpty(x)).ToList();
                string relativePath = "/";
                if (folderNameList != null && folderNameList.Count > 0)
                {
                    foreach (string folderName in folderNameList)
                    {
                        relativePath = relativePath + folderName + "/";
                    }
                }

                DataTable renamedTable = SQLiteUtil.GetTbOfflineFile(-1, LocalSetting.OfflineKeyUser, -1, "", relativePath, renamedFileInfo.Name, "", 0, 0);
                if (renamedTable != null && renamedTable.Rows.Count > 0)
                {
                    renamedFileInfoModel = SQLiteUtil.GetOfflineFileInfoModel(renamedTable.Rows[0]);
                    renamedFileInfoModel.local_update_time = CommonUtils.TimeConvertLocalTo(CommonUtils.GetNowString("yyyy-MM-dd HH:mm:ss"), "Tokyo Standard Time");
                    renamedFileInfoModel.local_size = renamedFileInfo.Length;
                    if (((int)OfflineChangeStatusEnum.None).ToString() == renamedFileInfoModel.change_status)
                    {
                        renamedFileInfoModel.change_status = ((int)OfflineChangeStatusEnum.LocalChanged).ToString();
                    }
                    else if (((int)OfflineChangeStatusEnum.ServerChanged).ToString() == renamedFileInfoModel.change_status)
                    {
                        renamedFileInfoModel.change_status = ((int)OfflineChangeStatusEnum.AllChanged).ToString();
                    }
                    SQLiteUtil.UpdateTbOfflineFileChangeTime(renamedFileInfoModel);

                    //同步更新離線頁面顯示內容
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            TreeViewItem selectedMenu = tv_Menu.SelectedItem as TreeViewItem;
                            if (selectedMenu != null && selectedMenu.Tag != null && "Offline".Equals(selectedMenu.Tag.ToString()))
                            {
                                OfflinePage currentOfflinePage = frm_content.Content as OfflinePage;
                                if (currentOfflinePage != null && currentOfflinePage._isRefresh)
                                {
                                    int dataCount = currentOfflinePage._offlineView.OfflineFileInfoData.Count;
                                    for (int index = 0; index < dataCount; index++)
                                    {
                                        if (currentOfflinePage._offlineView.OfflineFileInfoData[index].key_file == renamedFileInfoModel.key_file)
                                        {
                                            currentOfflinePage._offlineView.OfflineFileInfoData[index].local_update_time = renamedFileInfoModel.local_update_time;
                                            currentOfflinePage._offlineView.OfflineFileInfoData[index].local_size = renamedFileInfoModel.local_size;
                                            currentOfflinePage._offlineView.OfflineFileInfoData[index].change_status = renamedFileInfoModel.change_status;
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                    }));
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        #endregion

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            //當存在待存檔內容，且非登出動作觸發時
            if (CancelLogout())
            {
                // Setting e.Cancel keeps the window open while edited files still wait to be
                // saved.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 當存在待存檔內容，且非登出動作觸發時-取消登出
        /// </summary>
        /// <returns></returns>
        private bool CancelLogout()
        {
            try
            {

                // Blocks only a close that is not a logout, while the save list is enabled and the
                // edit cache holds an entry in state Failed, PreWaiting, Waiting or Saving. It
                // then warns the user, reopens the upload window modally with this window as Owner
                // and returns true; otherwise it returns false and the close goes ahead.
                if (!LocalSetting.IsLogOut && LocalSetting.IsShowSaveList && LocalSetting.CacheFileListDic != null && LocalSetting.CacheFileListDic.Count > 0)
                {
                    List<CacheFileInfoModel> cacheFileInfos = LocalSetting.CacheFileListDic.Values.Where(x => (int)SaveEnum.Failed == x.SaveTag || (int)SaveEnum.PreWaiting == x.SaveTag || (int)SaveEnum.Waiting == x.SaveTag || (int)SaveEnum.Saving == x.SaveTag).ToList();

                    if (cacheFileInfos != null && cacheFileInfos.Count > 0)
                    {
                        // Clearing IsShowSaveList means a second close attempt is not blocked
                        // again.
                        LocalSetting.IsShowSaveList = false;
                        if (LocalSetting.CacheFilesEditUploadView.IsShow && LocalSetting.CacheFilesEditUploadView.FilesEditUploadWind != null)
                        {
                            // An upload window already open is closed first, so the warning and
                            // the fresh modal window are not stacked on it.
                            LocalSetting.CacheFilesEditUploadView.FilesEditUploadWind.Close();
                        }
                        //待編輯檔案阻攔動作
                        string message = GetResourceMsg("Msg_LogoutSave").Replace(@"\n", "\n");
                        LocalSetting.MessageBoxCustomShow(this, message, "", MessageBoxButtonEnum.OK, "", "");

                        LocalSetting.CacheFilesEditUploadView.IsShow = true;
                        LocalSetting.CacheFilesEditUploadView.FilesEditUploadWind = new FilesEditUploadWin();
                        LocalSetting.CacheFilesEditUploadView.FilesEditUploadWind.Owner = this;
                        LocalSetting.CacheFilesEditUploadView.FilesEditUploadWind.ShowDialog();
                        LocalSetting.CacheFilesEditUploadView.IsShow = false;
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
        private void Window_Closed(object sender, EventArgs e)
        {
            // Caches and watchers are cleared on every close. The server logout is sent only when
            // this close is not a logout, the app is online and the network is up; a logout
            // through Btn_logout_Click sends its own.
            ClearCache();

            if (!LocalSetting.IsLogOut && !LocalSetting.IsOffline && CommonUtils.IsNetworkConnected())
            {
                //執行登出
                APIFunc.Logout();
            }
        }
        /// <summary>
        /// 清除檔案快取
        /// </summary>
        public void ClearCache()
        {
            try
            {
                // IsWaitingDownload and IsWaitingUpload stay true while the dictionaries are
                // emptied and are reset in finally; errors are discarded.
                LocalSetting.IsWaitingDownload = true;
                LocalSetting.IsWaitingUpload = true;

                if (LocalSetting.DownloadCacheListDic != null && LocalSetting.DownloadCacheListDic.Count > 0)
                {

                    List<DownloadItemModel> lists = LocalSetting.DownloadCacheListDic.Values.ToList();
                    foreach (DownloadItemModel model in lists)
                    {
                        // Each active download entry is flagged not downloading before the
                        // dictionary is cleared, so code still holding the model sees it stopped.
                        if (model.IsDownloading || DownloadEnum.Downloading == model.DownloadTag)
                        {
                            model.IsDownloading = false;
                        }
                    }
                    LocalSetting.DownloadCacheListDic.Clear();
                }

                if(LocalSetting.UploadCacheListDic != null && LocalSetting.UploadCacheListDic.Count > 0)
                {
                    List<UploadItemModel> lists = LocalSetting.UploadCacheListDic.Values.ToList();
                    // Uploading entries are flagged the same way before that dictionary is
                    // cleared.
                    foreach (UploadItemModel model in lists)
                    {
                        if (model is UploadItemModel && model.IsUploading)
                        {
                            model.IsUploading = false;
                        }
                    }
                    LocalSetting.UploadCacheListDic.Clear();
                }

                //因清除關編輯檔案區
                if (LocalSetting.CacheFileListDic != null && LocalSetting.CacheFileListDic.Count > 0)
                {
                    foreach (CacheFileInfoModel model in LocalSetting.CacheFileListDic.Values)
                    {
                        if (model != null)
                        {
                            // Each edited-file watcher is stopped before it is disposed, and the
                            // cache is emptied afterwards.
                            if(model.FileWatcher != null)
                            {
                                model.FileWatcher.EnableRaisingEvents = false;
                                model.FileWatcher.Dispose();
                            }
                        }
                    }
                    LocalSetting.CacheFileListDic.Clear();
                }

                // The offline folder watcher is stopped and disposed if it is raising events.
                if (_offlineFileSystemWatcher != null && _offlineFileSystemWatcher.EnableRaisingEvents)
                {
                    _offlineFileSystemWatcher.EnableRaisingEvents = false;
                    _offlineFileSystemWatcher.Dispose();
                }
            }
            catch 
            {
            }
            finally 
            {
                LocalSetting.IsWaitingDownload = false;
                LocalSetting.IsWaitingUpload = false;
            }
        }

        #region 新版升級
        /// <summary>
        /// 升級作業提示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Btn_Upgrade_Click(object sender, RoutedEventArgs e)
        {          
            try
            {
                // grid_Main is disabled for the whole version check and re-enabled in finally on
                // every outcome.
                grid_Main.IsEnabled = false;
                AppVersionCheckResultModel appVersionResult = await Task.Factory.StartNew(() =>
                {
                    return APIFunc.AppVersionCheck();
                });

                if (appVersionResult != null && appVersionResult.access_status != null)
                {
                    if (appVersionResult.access_status.success)
                    {
                        // An upgrade is offered only when the server returns a download URL; a
                        // success answer without one does nothing.
                        if (!string.IsNullOrWhiteSpace(appVersionResult.download_url)
                            )
                        {
                            LocalSetting.UpgradeVersion = appVersionResult.latest_version;
                            string message = LocalSetting.GetLanguageResources("Msg_UpdateTip").Replace(@"\n", "\n");
                            UpgradeControlWin upcw = new UpgradeControlWin(null, message, LocalSetting.GetLanguageResources("Win_Title"), MessageBoxButtonEnum.None, LocalSetting.GetLanguageResources("Btn_Msg_UpdateNow"), LocalSetting.GetLanguageResources("Btn_Msg_UpdateNextTime"));
                            upcw.UpgradeVersion = appVersionResult.latest_version;
                            upcw.UpgradeCancel = true;
                            upcw.MinWidth = 400;
                            upcw.ShowInTaskbar = true;

                            // Accepting hides this window and hands the URL and upgrade type to
                            // LocalSetting.AppUpdate.
                            if (true == upcw.ShowDialog())
                            {
                                //關主畫面
                                Hide();
                                LocalSetting.AppUpdate(appVersionResult.download_url, appVersionResult.upgrade_type);
                            }
                            else
                            {
                                // Declining sets IsUpgradeCanceled and stores the latest version
                                // in the config table unless that version is already stored;
                                // Window_Loaded reads it back at the next start to label the
                                // button.
                                LocalSetting.IsUpgradeCanceled = true;
                                string recordVersion = "";
                                DataTable dataTable = SQLiteUtil.GetTbConfig(ViewTbConfig.CancelUpgradeVersionConfig);
                                if (dataTable != null && dataTable.Rows.Count > 0)
                                {
                                    recordVersion = dataTable.Rows[0]["config_value"].ToString();
                                }
                                if (string.IsNullOrEmpty(recordVersion) || recordVersion != appVersionResult.latest_version)
                                {
                                    SQLiteUtil.SaveTbConfig(ViewTbConfig.CancelUpgradeVersionConfig, appVersionResult.latest_version);
                                    btn_Upgrade.Content = string.Format(LocalSetting.GetLanguageResources("Btn_Msg_UpdateTip"), appVersionResult.latest_version);
                                }
                            }
                        }
                    }
                    else
                    {
                        // The await resumed on the UI thread, so this Invoke runs synchronously;
                        // the red error toast stays for 3000 ms.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            ToastMessageShow(appVersionResult.access_status.message, true, 3000);
                        }));
                    }
                }
                else
                {
                    // A null result or status is reported with the network error message.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        ToastMessageShow(GetResourceMsg("Msg_NetworkUnConnected"), true, 3000);
                    }));
                }               
            }
            catch(Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                grid_Main.IsEnabled = true;
            }
        }
        #endregion
    }
}
