/*
 * Code-behind for a WPF page that lists favorite files and folders fetched from a web API. It adds
 * a breadcrumb bar, back/forward history, server-side paging at the root, column sorting, a
 * per-row context menu, inline rename, and downloads to disk, to the offline cache or by dragging
 * rows out. InitViewData is the hub: navigation, paging, sorting and most actions end in it or in
 * RefreshClick. It refills _fileListData and then updates the footer, breadcrumb, history and the
 * main window's tree. _pathView holds the folder on screen and _curPathNode the history position;
 * Page_Loaded binds the buttons and creates the first history node before any navigation runs.
 */
using MaterialDesignThemes.Wpf;
using Prism.Commands;
using TordaZa.Model.Common;
using TordaZa.Model.Parameters;
using TordaZa.Model.WebResult;
using TordaZa.Style.ControlEx;
using TordaZa.Utils;
using TordaZa.Utils.SQLite;
using TordaZa.ViewModel;
using TordaZa.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;

namespace TordaZa.View.PageView
{
    /// <summary>
    /// FavoritePage.xaml 的交互逻辑
    /// </summary>
    public partial class FavoritePage : Page
    {
        #region 命令属性
        /// <summary>
        /// Created in the constructor and attached to the toolbar buttons in Page_Loaded. The
        /// Object parameter is passed through to the handler, and of the four handlers only
        /// HomeClick looks at it.
        /// </summary>
        public DelegateCommand<Object> BackCommand { get; set; }
        public DelegateCommand<Object> ForwardCommand { get; set; }
        public DelegateCommand<Object> RefreshCommand { get; set; }
        public DelegateCommand<Object> HomeCommand { get; set; }
        #endregion
        #region 字段
        /// <summary>
        /// Folder currently on screen. InitViewData copies the requested folder's fields into this
        /// same instance and then sets PathData from the server reply. Most actions read the
        /// current path and folder number from it, and RefreshClick rebuilds its request from it.
        /// </summary>
        private PathViewModel _pathView = new PathViewModel();
        /// <summary>
        /// Current position in the back/forward history; it is null until Page_Loaded creates the
        /// first node. InitNavRecord appends after it, BackClick and ForwardClick move it, and a
        /// refused load resets _pathView from it.
        /// </summary>
        private DoublyLinkedListPathNode _curPathNode;
        /// <summary>
        /// Folder the page was opened on. The constructor replaces this default instance with the
        /// caller's object, and Page_Loaded may fill in its ParentPathData and Target before the
        /// first load.
        /// </summary>
        private PathViewModel _pathViewNode = new PathViewModel();
        /// <summary>
        /// Single collection bound to lv_favorite for the page's lifetime. Each successful load
        /// clears and refills it instead of replacing it, CheckVirus writes virus results into its
        /// rows, and the drag handler scans it for rows in edit mode.
        /// </summary>
        public ObservableCollection<FileListContent> _fileListData = new ObservableCollection<FileListContent>();
        /// <summary>
        /// 分页信息
        /// </summary>
        public FileListPageCondition _fileListPageCondition;
        /// <summary>
        /// Public flag that this page only writes. It is set to false just while the page itself
        /// selects, expands or collapses a node of the main window's tree, and set back to true
        /// right after.
        /// </summary>
        public bool _isRefresh = true;
        /// <summary>
        /// Tick string of the newest InitViewData call. When a load's own tick no longer matches
        /// after the server reply, that load discards its result, so only the latest request fills
        /// the list.
        /// </summary>
        private string _refreshTicks = "";
        /// <summary>
        /// Refresh key of the load in progress, or empty while no load runs.
        /// </summary>
        private string _refreshKey = "";
        /// <summary>
        /// Last sort chosen by a column header. InitViewData reapplies it after reloads outside the
        /// root, and SortFileListsMove uses it to order dragged rows. Until a header is clicked its
        /// PropertyName is null, which both places treat as no sort.
        /// </summary>
        private SortDescription _sortDescription;
        /// <summary>
        /// Re-entrancy flag shared by Scrv_Path_ScrollChanged and RenameFileView; each of them
        /// returns at once while it is set.
        /// </summary>
        private bool _isOperating = false;
        /// <summary>
        /// Rows taken along by the current drag, leaving out rows whose object_num equals
        /// LocalSetting.NewFileObj, in the order SortFileListsMove gives them.
        /// </summary>
        private List<FileListContent> _fileListsMove = new List<FileListContent>();
        /// <summary>
        /// True while ListViewItem_PreviewMouseMove is running a drag, so further mouse moves do
        /// not start a second one; it is cleared in that method's finally block.
        /// </summary>
        private bool _isDragMoving = false;
        /// <summary>
        /// Full path of the empty file handed to the current drag, or empty when no drag runs. It
        /// is compared with the main window's field of the same name to recognise a drop on the
        /// offline area.
        /// </summary>
        private string _dragFileTemp = "";
        /// <summary>
        /// Header that currently shows the sort arrow, together with the direction it was last
        /// sorted in. A second click on the same header flips that direction.
        /// </summary>
        private GridViewColumnHeader _lastHeaderClicked;
        private ListSortDirection _lastDirection;
        #endregion

        #region 构造方法
        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="pathView"></param>
        public FavoritePage(PathViewModel pathView)
        {
            // InitializeComponent must run before anything touches the named controls. The
            // commands are only built here; Page_Loaded attaches them to the buttons.
            InitializeComponent();
            _pathViewNode = pathView;
            BackCommand = new DelegateCommand<object>(BackClick);
            ForwardCommand = new DelegateCommand<object>(ForwardClick);
            RefreshCommand = new DelegateCommand<object>(RefreshClick);
            HomeCommand = new DelegateCommand<object>(HomeClick);
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 获取语言资源
        /// </summary>
        /// <param name="langKey"></param>
        /// <returns></returns>
        private string GetLangResource(string langKey)
        {
            // FindResource throws when the key is found in none of the page, application or theme
            // resources. The catch turns a missing key into an empty string, which callers then
            // show as it is, for example as an empty menu header.
            try
            {
                return this.FindResource(langKey).ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 页面加载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Every setup step sits in one try block, so an exception stops the rest of the setup
            // and is only logged.
            try
            {
                // 绑定命令
                btn_Back.Command = BackCommand;
                btn_Forward.Command = ForwardCommand;
                btn_Refresh.Command = RefreshCommand;
                btn_Home.Command = HomeCommand;
                btn_PathCopy.Command = new DelegateCommand<Object>(PathCopyClick);

                // The page starts with an empty breadcrumb and a hidden copy button. InitPathView
                // fills the bar once the server returns the path, and shows the copy button only
                // when at least one breadcrumb button exists.
                ClearPathBtn();
                btn_PathCopy.Visibility = Visibility.Collapsed;
                // 初始禁用按钮
                btn_Back.IsEnabled = false;
                btn_Forward.IsEnabled = false;

                // The first request asks for page 1 sorted by type in descending order. These keys
                // go to the server, and Sort replaces them when a column header is clicked.
                _fileListPageCondition.CurrentPageNo = 1;
                _fileListPageCondition.SortKey = "type";
                _fileListPageCondition.SortType = "desc";

                // When the page opens on the root, a parent path holding only the root number with
                // the name "/" is added and the scope is set to home. GetRefressKey then gives the
                // root a key whose path part is the root number, and the first request has a scope
                // to send.
                if (LocalSetting.RootObjectNum.Equals(_pathViewNode.ObjectNum))
                {
                    _pathViewNode.ParentPathData = new FilePath()
                    {
                        path_num = new string[] { },
                        path_name = "",
                        show_path_num = new string[] { LocalSetting.RootObjectNum },
                        show_path_name = "/"
                    };
                    _pathViewNode.Target = FileScopeEnum.home.ToString();
                }
                // The first history node is keyed before any server reply, so its key contains a
                // path only if the caller supplied PathData. InitViewData is called with
                // isRecordPath false because this node already stands for the folder.
                _curPathNode = new DoublyLinkedListPathNode() { PathView = _pathViewNode, NodeKey = GetNodeKey(_pathViewNode) };
                InitViewData(_pathViewNode, false);

                // The handler is subscribed only after the first load has been started, so
                // selection changes of the page-size box during setup do not trigger an extra
                // RefreshClick.
                com_PageDataCount.SelectionChanged += Com_PageDataCount_SelectionChanged;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Identifies a folder in the navigation history by number, scope and the folder's own
        /// display path. Example: ObjectNum "12", Target "home" and PathData.show_path_num
        /// {"3","12"} give "12|home|3,12"; without PathData the key stops at "12|home|".
        /// InitNavRecord, BackClick and ForwardClick treat two nodes with equal keys as the same
        /// stop.
        /// </summary>
        private string GetNodeKey(PathViewModel pathView)
        {
            string key = "";
            try
            {
                key = pathView.ObjectNum + "|" + pathView.Target + "|";
                if (pathView.PathData != null && pathView.PathData.show_path_num != null)
                {
                    key += string.Join(",", pathView.PathData.show_path_num);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return key;
        }

        /// <summary>
        /// 获取节点key
        /// </summary>
        /// <param name="pathView"></param>
        /// <returns></returns>
        private string GetRefressKey(PathViewModel pathView)
        {
            // Same shape as GetNodeKey but built from ParentPathData, so it can be computed before
            // the server has returned the folder's own path. Example: ObjectNum "12", Target
            // "home" and parent show path {"3"} give "12|home|3". InitViewData uses it to drop
            // duplicate loads, PathNavigation to spot a click on the current folder, and a refused
            // load to find the tree node to delete.
            string key = "";
            try
            {
                key = pathView.ObjectNum + "|" + pathView.Target + "|";
                if (pathView.ParentPathData != null && pathView.ParentPathData.show_path_num != null)
                {
                    key += string.Join(",", pathView.ParentPathData.show_path_num);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return key;
        }

        /// <summary>
        /// 初始化列表
        /// </summary>
        /// <param name="pathView"></param>
        /// <param name="isRecordPath"></param>
        public async void InitViewData(PathViewModel pathView, bool isRecordPath)
        {
            // Loads one page of favorites for pathView and updates the list, footer, breadcrumb
            // and tree; history too when isRecordPath is true. A call for the folder already
            // loading returns here, because its refresh key stays in _refreshKey until the finally
            // block clears it. A page button pressed during such a load therefore does not reload.
            string refreshKey = GetRefressKey(pathView);
            if (refreshKey == _refreshKey)
            {
                return;
            }
            _refreshKey = refreshKey;
            // The same tick string also becomes _refreshTicks, the mark checked after the reply to
            // see whether a newer call started meanwhile.
            string tagShow = DateTime.Now.Ticks.ToString();
            _refreshTicks = tagShow;
            try
            {
                // ShowWaiting and CloseWaiting in the finally block get the same tick string, so
                // the pair refers to this one request.
                LocalSetting.ShowWaiting(tagShow);
                // Only these five fields are copied. PathData stays from the previous folder until
                // the reply arrives, and Access is taken from the reply's parent entry.
                _pathView.ParentPathData = pathView.ParentPathData;
                _pathView.ObjectNum = pathView.ObjectNum;
                _pathView.ObjectName = pathView.ObjectName;
                _pathView.Type = pathView.Type;
                _pathView.Target = pathView.Target;
                string objectNumStrHome = "";
                string objectNumStrCommon = "";
                // Rows per page come from the page-size box only at the root; GetPageRowNum
                // returns 0 for every other folder.
                _fileListPageCondition.PageRowNum = GetPageRowNum(_pathView.ObjectNum);

                // 读服务器获取数据
                FilelistResultModel filelistResult = await Task.Factory.StartNew(() =>
                {
                    // The request runs on a thread-pool thread, and the await resumes on the
                    // calling thread's synchronisation context, so the code after it may touch the
                    // controls. The favorites branch name is sent with every list request made
                    // here.
                    return APIFunc.GetFilelist(pathView, pathView.Target, _fileListPageCondition, FileScopeEnum.favorite.ToString(), "-1");
                });
                this.Dispatcher.Invoke(() =>
                {
                    // The footer's visibility follows the requested folder even when the reply
                    // later turns out to be refused.
                    ShowPageFooter(_pathView.ObjectNum);
                });
                if (filelistResult != null && filelistResult.access_status != null)
                {
                    if (filelistResult.access_status.success)
                    {
                        // A newer InitViewData call has replaced _refreshTicks while this one
                        // waited. This reply is therefore dropped and the newer call fills the
                        // list.
                        if (_refreshTicks != tagShow)
                        {
                            return;
                        }
                        // The collection is cleared only after a successful reply for the latest
                        // request, so a refused or superseded load leaves the previous rows on
                        // screen.
                        _fileListData.Clear();
                        _pathView.PathData = filelistResult.path;
                        // The server's path is written both to _pathView and to the caller's
                        // object. History nodes and breadcrumb buttons that hold the caller's
                        // object then carry the full path, and GetNodeKey includes it.
                        pathView.PathData = filelistResult.path;
                        if (filelistResult.parent != null)
                        {
                            // When the reply has no parent entry, _pathView keeps the access value
                            // of the previously shown folder.
                            _pathView.Access = filelistResult.parent.access;
                        }
                        // Paging exists only at the root, where the server's page number and page
                        // count replace the local ones. Example: a reply with page 2 and total 5
                        // enables all four pager buttons.
                        if (filelistResult.filelist != null && LocalSetting.RootObjectNum.Equals(_pathView.ObjectNum))
                        {
                            _fileListPageCondition.CurrentPageNo = filelistResult.filelist.page;
                            _fileListPageCondition.TotalPage = filelistResult.filelist.total;
                            this.Dispatcher.Invoke(() =>
                            {
                                InitPageFooter(filelistResult.filelist.page, filelistResult.filelist.total);
                            });
                        }
                        // Each row gets fields derived here before it is added: a location label
                        // from its scope, a size text for files only, and a thumbnail flag. Rows
                        // still under virus check are gathered per scope as comma lists, e.g.
                        // "101,104" for two home files, for the background polls started below.
                        if (filelistResult.filelist != null && filelistResult.filelist.content != null && filelistResult.filelist.content.Count > 0)
                        {
                            // The empty-folder label is hidden whenever the reply has rows, and
                            // shown otherwise, including for a reply without any list.
                            lab_NoFile.Visibility = Visibility.Hidden;
                            foreach (FileListContent file in filelistResult.filelist.content)
                            {
                                if (FileScopeEnum.home.ToString().Equals(file.scope))
                                {
                                    // Scopes other than home and common leave fileLocation as the
                                    // server sent it.
                                    file.fileLocation = this.FindResource("Msg_MyFolder").ToString();
                                }
                                else if (FileScopeEnum.common.ToString().Equals(file.scope))
                                {
                                    file.fileLocation = this.FindResource("Msg_PublicFolder").ToString();
                                }
                                // Only rows of type file get a size text from FileSizeConvert;
                                // folders and shortcuts show an empty size cell.
                                if (FileTypeEnum.file.ToString() == file.type)
                                {
                                    file.SizeShow = CommonUtils.FileSizeConvert(file.size);
                                }
                                else
                                {
                                    file.SizeShow = "";
                                }
                                // A video_preview_flag of "1" forces picture_thumbnail to "1",
                                // whatever the server sent for that field.
                                if ("1" == file.video_preview_flag)
                                {
                                    file.picture_thumbnail = "1";
                                }
                                _fileListData.Add(file);
                                if (((int)VirusResultEnum.Checking).ToString() == file.virus_result)
                                {
                                    if (FileScopeEnum.home.ToString().Equals(file.scope))
                                    {
                                        objectNumStrHome += string.IsNullOrEmpty(objectNumStrHome) ? file.object_num : "," + file.object_num;
                                    }
                                    if (FileScopeEnum.common.ToString().Equals(file.scope))
                                    {
                                        objectNumStrCommon += string.IsNullOrEmpty(objectNumStrCommon) ? file.object_num : "," + file.object_num;
                                    }
                                }
                            }
                        }
                        else
                        {
                            lab_NoFile.Visibility = Visibility.Visible;
                        }
                        lv_favorite.ItemsSource = _fileListData;
                        // Outside the root the reply is sorted on the client with the last header
                        // sort. At the root the server already sorted by SortKey and SortType, so
                        // the view is left as it is.
                        if (_sortDescription != null && !string.IsNullOrWhiteSpace(_sortDescription.PropertyName) && !LocalSetting.RootObjectNum.Equals(_pathView.ObjectNum))
                            {
                                ICollectionView dataView = CollectionViewSource.GetDefaultView(lv_favorite.ItemsSource);
                                dataView.SortDescriptions.Clear();
                                dataView.SortDescriptions.Add(_sortDescription);
                                dataView.Refresh();
                            }
                        // The list scrolls back to its first row, so a new folder or page does not
                        // open at the old scroll offset.
                        ScrollIntoTop();
                        // Each scope gets its own background poll because CheckVirus sends one
                        // scope per request. A list is empty, and its poll not started, when no
                        // row of that scope is under check.
                        if (!string.IsNullOrEmpty(objectNumStrCommon))
                        {
                            Task.Factory.StartNew(() =>
                            {
                                CheckVirus(objectNumStrCommon, FileScopeEnum.common.ToString());
                            });
                        }
                        if (!string.IsNullOrEmpty(objectNumStrHome))
                        {
                            Task.Factory.StartNew(() =>
                            {
                                CheckVirus(objectNumStrHome, FileScopeEnum.home.ToString());
                            });
                        }
                        // Breadcrumb and history are updated only when the reply has a display
                        // path. isRecordPath is false for back, forward and the first load, so
                        // those loads add no nodes.
                        if (_pathView.PathData != null && _pathView.PathData.show_path_num != null)
                        {
                            InitPathView(_pathView.PathData.show_path_num.ToList(), _pathView.PathData.show_path_name, _pathView.Target);
                            if (isRecordPath)
                            {
                                InitNavRecord(pathView);
                            }
                        }
                        // The matching node in the main window's favorites tree is refreshed
                        // afterwards; see TryRefresh.
                        this.Dispatcher.Invoke(() =>
                        {
                            TryRefresh(LocalSetting.MainWind.tvi_Favorite, _pathView);
                        });
                    }
                    else
                    {
                        // On a refused request the page stays on the last recorded folder.
                        // _pathView is reset from the current history node, with its Target left
                        // as requested, and the footer follows that folder again.
                        LocalSetting.ToastMessageShow(filelistResult.access_status.message, true, 3000);
                        _pathView.ParentPathData = _curPathNode.PathView.ParentPathData;
                        _pathView.PathData = _curPathNode.PathView.PathData;
                        _pathView.ObjectNum = _curPathNode.PathView.ObjectNum;
                        _pathView.ObjectName = _curPathNode.PathView.ObjectName;
                        _pathView.Type = _curPathNode.PathView.Type;
                        this.Dispatcher.Invoke(() =>
                        {
                            ShowPageFooter(_pathView.ObjectNum);
                        });

                        // Enum.GetName returns null for values that are not defined in the enum.
                        // When the status code is one of the PathNotExistEnum values, the tree
                        // node of the failed request is removed, looked up by its refresh key.
                        if (Enum.GetName(typeof(WebAPIHelper.PathNotExistEnum), (int)filelistResult.access_status.code.Value) != null)
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                LocalSetting.MainWind.TreeViewItemDelete(LocalSetting.MainWind.tvi_Favorite, refreshKey, true);
                            });
                        }
                        return;
                    }
                }
                else
                {
                    // A null reply, or one without access_status, is reported as a lost
                    // connection; the list keeps its previous rows.
                    LocalSetting.ToastMessageShow(this.FindResource("Msg_NetworkUnConnected").ToString(), true, 3000);
                }
            }
            catch (Exception ex)
            {
                // After an exception the list is bound to the collection again, so it shows
                // whatever the collection holds.
                lv_favorite.ItemsSource = _fileListData;
                LogUtil.Error(ex);
            }
            finally
            {
                // Clearing the key here, on every exit path including the early returns, lets the
                // next call for the same folder run again.
                _refreshKey = "";
                LocalSetting.CloseWaiting(tagShow);
            }
        }

        /// <summary>
        /// Returns rows per page for a request. At the root this is the text of the page-size box's
        /// selected item parsed as an integer, e.g. an item "50" gives 50. It returns 0 elsewhere,
        /// and also when the box has no selection or its text is not a number.
        /// </summary>
        private int GetPageRowNum(string objectNum)
        {
            try
            {
                if (LocalSetting.RootObjectNum.Equals(objectNum))
                {
                    return int.Parse(((ComboBoxItem)com_PageDataCount.SelectedItem).Content.ToString());
                }
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// 表示页脚状态
        /// </summary>
        /// <param name="objectNum"></param>
        private void ShowPageFooter(string objectNum)
        {
            // The pager row is shown only at the root, the only folder where this page uses
            // paging; elsewhere it is collapsed and takes no space.
            try
            {
                if (LocalSetting.RootObjectNum.Equals(objectNum))
                {
                    spl_PageInfo.Visibility = Visibility.Visible;
                }
                else
                {
                    spl_PageInfo.Visibility = Visibility.Collapsed;
                }
            }
            catch { }
        }

        /// <summary>
        /// 初始化页脚状态
        /// </summary>
        /// <param name="page"></param>
        /// <param name="total"></param>
        private void InitPageFooter(int page, int total)
        {
            // Writes the page number and the page count, picking the Japanese label or the other
            // count label by the app language, then enables the pager buttons by position.
            // Examples: total 0 or 1 disables all four; page 1 of 4 disables first and previous;
            // page 4 of 4 disables next and last; page 2 of 4 enables all four.
            try
            {
                this.txt_PageNum.Text = page.ToString();
                if (LanguageEnum.ja.ToString().Equals(LocalSetting.AppLanguage))
                {
                    this.lab_JaPageCount.Content = total;
                    this.lab_JaPageCount.Visibility = Visibility.Visible;
                    this.lab_EnPageCount.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.lab_EnPageCount.Content = total;
                    this.lab_EnPageCount.Visibility = Visibility.Visible;
                    this.lab_JaPageCount.Visibility = Visibility.Collapsed;
                }
                if (total <= 1)
                {
                    btn_FirstPageButton.IsEnabled = false;
                    btn_PreviousPageButton.IsEnabled = false;
                    btn_NextPageButton.IsEnabled = false;
                    btn_LastPageButton.IsEnabled = false;
                }
                else
                {
                    if (page == 1)
                    {
                        btn_FirstPageButton.IsEnabled = false;
                        btn_PreviousPageButton.IsEnabled = false;
                    }
                    else
                    {
                        btn_FirstPageButton.IsEnabled = true;
                        btn_PreviousPageButton.IsEnabled = true;
                    }
                    if (page == total)
                    {
                        btn_NextPageButton.IsEnabled = false;
                        btn_LastPageButton.IsEnabled = false;
                    }
                    else
                    {
                        btn_NextPageButton.IsEnabled = true;
                        btn_LastPageButton.IsEnabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 滚动到首行
        /// </summary>
        private void ScrollIntoTop()
        {
            // Runs through the dispatcher so it can be called from any thread. An empty list is
            // skipped because Items[0] would throw.
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        if (lv_favorite.Items.Count > 0)
                        {
                            lv_favorite.ScrollIntoView(lv_favorite.Items[0]);
                        }
                    }
                    catch { }
                });
            }
            catch { }
        }

        /// <summary>
        /// 检查病毒
        /// </summary>
        /// <param name="objectNumStr"></param>
        /// <param name="target"></param>
        private void CheckVirus(string objectNumStr, string target)
        {
            // Polls the server for rows whose virus check is still running and writes the new
            // results into _fileListData. Example: "101,102" is sent, and the reply still marks
            // only 102 as checking. Rows 101 and 102 of this scope then get their new values, and
            // after five seconds "102" alone is polled. The loop ends once no item is checking or
            // the reply has no files. It runs on a background thread, so the sleep does not block
            // the page.
            try
            {
                if (!string.IsNullOrEmpty(objectNumStr))
                {
                    FileViruscheckStatusResultModel fileViruscheckStatusResult = APIFunc.GetFileViruscheckStatus(objectNumStr, target);
                    if (fileViruscheckStatusResult != null && fileViruscheckStatusResult.file != null && fileViruscheckStatusResult.file.Count > 0)
                    {
                        string objectNumStrNew = "";
                        foreach (var fileVirus in fileViruscheckStatusResult.file)
                        {
                            if (((int)VirusResultEnum.Checking).ToString().Equals(fileVirus.virus_result))
                            {
                                objectNumStrNew += string.IsNullOrEmpty(objectNumStrNew) ? fileVirus.object_num : "," + fileVirus.object_num;
                            }
                        }
                        // Rows are updated only when the set of checking items changed; an
                        // unchanged string means every polled item is still checking.
                        if (objectNumStrNew != objectNumStr)
                        {
                            for (int i = 0; i < _fileListData.Count; i++)
                            {
                                foreach (var fileVirus in fileViruscheckStatusResult.file)
                                {
                                    // Rows are matched on both object number and scope, so numbers
                                    // from the other scope's poll leave these rows alone.
                                    if (fileVirus.object_num == _fileListData[i].object_num && target == _fileListData[i].scope)
                                    {
                                        _fileListData[i].virus_result = fileVirus.virus_result;
                                    }
                                }
                            }
                        }
                        if (!string.IsNullOrEmpty(objectNumStrNew))
                        {
                            System.Threading.Thread.Sleep(5000);
                            CheckVirus(objectNumStrNew, target);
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
        /// 初始化路径显示
        /// </summary>
        /// <param name="pathNum"></param>
        /// <param name="pathName"></param>
        /// <param name="target"></param>
        private void InitPathView(List<string> pathNum, string pathName, string target)
        {
            // Rebuilds the breadcrumb from the display path numbers and the "/"-separated display
            // name. Example: numbers [root, "5", "9"] with the name "/Docs/Sub" give two buttons,
            // "Docs" and "Sub", and the root gets no button. Each button carries a PathViewModel
            // whose ParentPathData is the path up to the previous segment, e.g. [root] and "/" for
            // "Docs".
            try
            {
                // 参数异常，或根目录不加路径
                if (pathNum == null || pathNum.Count <= 1)
                {
                    // A single entry that is not the root still gets one button. A lone root entry
                    // clears the bar and hides the copy button.
                    if (pathNum.Count == 1 && !pathNum[0].Equals(LocalSetting.RootObjectNum))
                    {
                    }
                    else
                    {
                        ClearPathBtn();
                        btn_PathCopy.Visibility = Visibility.Collapsed;
                        GC.Collect();
                        return;
                    }
                }

                ClearPathBtn();
                btn_PathCopy.Visibility = Visibility.Collapsed;
                // Splitting a name that starts with "/" yields an empty first part, which lines up
                // with a root entry in pathNum. When the path does not start at the root, that
                // empty part is dropped below, so names and numbers share indexes.
                List<string> pathNames = pathName.Split('/').ToList();
                
                // 拼接路径
                List<string> pathCur = new List<string>();
                string pathInfo = "/";
                for (int i = 0; i < pathNum.Count; i++)
                {
                    if (i == 0)
                    {
                        if (pathNum[0] == LocalSetting.RootObjectNum)
                        {
                            pathCur.Add(pathNum[0]);
                            continue;
                        }
                        else
                        {
                            if (pathNames.Count > 0 && string.IsNullOrEmpty(pathNames[0]))
                            {
                                pathNames.RemoveAt(0);
                            }
                        }
                    }
                    // curPathData is captured before this segment is added, so it describes the
                    // parent of the button's folder.
                    FilePath curPathData = new FilePath()
                    {
                        path_num = new string[] { },
                        path_name = "",
                        show_path_num = pathCur.ToArray(),
                        show_path_name = pathInfo
                    };

                    // A missing name for an index gives an empty label and adds nothing to
                    // pathInfo, so pathInfo stays "/"-terminated, e.g. "/Docs/" and then
                    // "/Docs/Sub/".
                    string pathNameChild = pathNames.Count > i ? pathNames[i] : "";
                    pathCur.Add(pathNum[i]);
                    pathInfo += !string.IsNullOrEmpty(pathNameChild) ? pathNameChild + "/" : "";
                    FilePath pathData = new FilePath()
                    {
                        path_num = new string[] { },
                        path_name = "",
                        show_path_num = pathCur.ToArray(),
                        show_path_name = pathInfo
                    };
                    PathViewModel pathView = new PathViewModel()
                    {
                        ParentPathData = curPathData,
                        PathData = pathData,
                        ObjectNum = pathNum[i],
                        ObjectName = pathNameChild,
                        Target = target
                    };
                    PathBtn pathBtn = new PathBtn(new DelegateCommand<PathViewModel>(PathNavigation), pathView, pathNameChild);
                    spl_Path.Children.Add(pathBtn);
                }
                // The copy button shows only when at least one breadcrumb button exists, so it
                // stays hidden at the root.
                if (spl_Path.Children.Count > 0)
                {
                    btn_PathCopy.Visibility = Visibility.Visible;
                }
                else
                {
                    btn_PathCopy.Visibility = Visibility.Collapsed;
                }

            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 根据路径节点快速跳转
        /// </summary>
        /// <param name="fileView"></param>
        private void PathNavigation(PathViewModel fileView)
        {
            // A click on the breadcrumb of the folder already on screen reloads it without
            // touching history or tree. Any other crumb is loaded, recorded in history and
            // selected in the tree. While a load of the same folder is still running, InitViewData
            // ignores the call.
            try
            {
                if (fileView != null)
                {
                    if (GetRefressKey(fileView) == GetRefressKey(_pathView))
                    {
                        InitViewData(fileView, false);
                    }
                    else
                    {
                        InitViewData(fileView, true);
                        ItemSelect(LocalSetting.MainWind.tvi_Favorite.Items, fileView);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 记录导航路径
        /// </summary>
        /// <param name="pathView"></param>
        private void InitNavRecord(PathViewModel pathView)
        {
            // Adds pathView to the history when its key differs from the current node's, then sets
            // the back and forward buttons from the neighbours. Appending overwrites NextNode:
            // after going back from B to A and opening C, the chain is A-C and B can no longer be
            // reached. A new node has no NextNode, so forward is disabled after every append.
            try
            {
                string key = GetNodeKey(pathView);
                if (_curPathNode.NodeKey != key)
                {
                    DoublyLinkedListPathNode pathNodeCur = new DoublyLinkedListPathNode() { PathView = pathView, NodeKey = key };
                    _curPathNode.NextNode = pathNodeCur;
                    pathNodeCur.PreNode = _curPathNode;
                    _curPathNode = pathNodeCur;
                }
                if (_curPathNode.PreNode != null && !string.IsNullOrEmpty(_curPathNode.PreNode.NodeKey) && _curPathNode.NodeKey != _curPathNode.PreNode.NodeKey)
                {
                    btn_Back.IsEnabled = true;
                }
                else
                {
                    btn_Back.IsEnabled = false;
                }
                if (_curPathNode.NextNode != null && !string.IsNullOrEmpty(_curPathNode.NextNode.NodeKey) && _curPathNode.NodeKey != _curPathNode.NextNode.NodeKey)
                {
                    btn_Forward.IsEnabled = true;
                }
                else
                {
                    btn_Forward.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 刷新目录树
        /// </summary>
        /// <param name="item"></param>
        /// <param name="pathView"></param>
        private void TryRefresh(TreeViewItem item, PathViewModel pathView)
        {
            // At the root the favorites node itself is selected and refreshed; for any other
            // folder the matching child node is refreshed by TreeViewItemsRefresh.
            try
            {
                if (LocalSetting.RootObjectNum.Equals(pathView.ObjectNum))
                {
                    LocalSetting.MainWind.tvi_Favorite.IsSelected = true;
                    // An expanded root is collapsed and expanded again, so its Collapsed and
                    // Expanded events fire once more, with _isRefresh false throughout.
                    if (LocalSetting.MainWind.tvi_Favorite.IsExpanded)
                    {
                        _isRefresh = false;
                        LocalSetting.MainWind.tvi_Favorite.IsExpanded = false;
                        LocalSetting.MainWind.tvi_Favorite.IsExpanded = true;
                        _isRefresh = true;
                    }
                    else
                    {
                        // A collapsed root is not expanded. Instead the folder list is fetched and
                        // the node's children are adjusted so its expander matches: a hidden child
                        // is added when folders exist and the node is empty, and all children are
                        // removed when none exist. The API call is made inside Dispatcher.Invoke,
                        // so it runs on the main window's thread.
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                LocalSetting.MainWind.Dispatcher.Invoke(() =>
                                {
                                    try
                                    {
                                        FileFolderListResultModel folderListResult = APIFunc.GetFolderList(pathView.Target, LocalSetting.RootObjectNum, FileScopeEnum.favorite.ToString(), FolderListAccessTypeEnum.All);
                                        if (folderListResult != null && folderListResult.access_status.success)
                                        {
                                            if (folderListResult.filelist.content.Count > 0)
                                            {
                                                if (LocalSetting.MainWind.tvi_Favorite.Items.Count <= 0)
                                                {
                                                    TreeViewItem childrenData = new TreeViewItem();
                                                    childrenData.Visibility = Visibility.Hidden;
                                                    LocalSetting.MainWind.tvi_Favorite.Items.Add(childrenData);
                                                }
                                            }
                                            else
                                            {
                                                LocalSetting.MainWind.tvi_Favorite.Items.Clear();
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        LogUtil.Error(ex);
                                    }
                                });
                            }
                            catch { }
                        });
                    }
                }
                else
                {
                    TreeViewItemsRefresh(item, pathView);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Searches the subtree depth-first for the node whose PathViewModel has the same number,
        /// scope and display path as pathView. It toggles that node's expansion twice, so the
        /// expansion events fire again while the node ends in the state it had. An expanded node is
        /// collapsed, then expanded again with _isRefresh false; a collapsed node is expanded with
        /// _isRefresh false, then collapsed.
        /// </summary>
        private void TreeViewItemsRefresh(TreeViewItem item, PathViewModel pathView)
        {
            if (item.Items.Count > 0)
            {
                foreach (TreeViewItem subItem in item.Items)
                {
                    PathViewModel path = subItem.DataContext as PathViewModel;
                    if (pathView.ObjectNum == path.ObjectNum && pathView.Target == path.Target && pathView.PathData != null && pathView.PathData.show_path_num != null && path.PathData != null && path.PathData.show_path_num != null
                        && pathView.PathData.show_path_num.SequenceEqual(path.PathData.show_path_num))
                    {
                        if (subItem.IsExpanded)
                        {
                            subItem.IsExpanded = false;
                            _isRefresh = false;
                            subItem.IsExpanded = true;
                            _isRefresh = true;
                        }
                        else
                        {
                            _isRefresh = false;
                            subItem.IsExpanded = true;
                            _isRefresh = true;
                            subItem.IsExpanded = false;
                        }
                        // The node is selected only when its parent is expanded, that is when the
                        // node is visible.
                        if (item.IsExpanded)
                        {
                            subItem.IsSelected = true;
                        }
                        return;
                    }
                    TreeViewItemsRefresh(subItem, pathView);
                }
            }
        }

        /// <summary>
        /// 目录树节点选中
        /// </summary>
        /// <param name="item"></param>
        /// <param name="pathView"></param>
        private void ItemSelect(ItemCollection item, PathViewModel pathView)
        {
            // Selects the tree node for pathView. This is the favorites root when pathView is the
            // root, and otherwise the first node in a depth-first search whose number, scope and
            // display path all match. Each level runs through the main window's dispatcher, so the
            // method can be called from any thread.
            try
            {
                LocalSetting.MainWind.Dispatcher.Invoke(() =>
                {
                    if (LocalSetting.RootObjectNum.Equals(pathView.ObjectNum))
                    {
                        _isRefresh = false;
                        LocalSetting.MainWind.tvi_Favorite.IsSelected = true;
                        _isRefresh = true;
                        return;
                    }
                    else
                    {
                        if (item.Count > 0)
                        {
                            foreach (TreeViewItem subItem in item)
                            {
                                PathViewModel path = subItem.DataContext as PathViewModel;
                                if (pathView.ObjectNum == path.ObjectNum && pathView.Target == path.Target && pathView.PathData != null && pathView.PathData.show_path_num != null && path.PathData != null && path.PathData.show_path_num != null
                                    && pathView.PathData.show_path_num.SequenceEqual(path.PathData.show_path_num))
                                {
                                    _isRefresh = false;
                                    subItem.IsSelected = true;
                                    _isRefresh = true;
                                    return;
                                }
                                ItemSelect(subItem.Items, pathView);
                            }
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 清除路径按钮
        /// </summary>
        private void ClearPathBtn()
        {
            // Empties both the visible breadcrumb panel and the overflow panel and hides the
            // overflow toggle, so no button from the previous path remains.
            try
            {
                spl_Path.Children.Clear();
                spl_HidePath.Children.Clear();
                grid_HidePathBtn.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 路径长度变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Scrv_Path_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Keeps the breadcrumb on one line by moving buttons between spl_Path and the overflow
            // panel spl_HidePath, one button per ScrollChanged event. While the path is wider than
            // the viewport, the leftmost visible button moves to the end of the overflow panel;
            // the layout change raises ScrollChanged again, so this repeats until the path fits or
            // one button is left. When there is room, the last overflow button returns to the
            // front if its width fits.
            try
            {
                if (spl_Path.Children.Count <= 0)
                {
                    return;
                }
                if (_isOperating)
                {
                    return;
                }
                _isOperating = true;
                if (scrv_Path.ExtentWidth > scrv_Path.ViewportWidth && spl_Path.Children.Count > 1)
                {
                    // Buttons leave from the left, so the crumbs nearest the current folder stay
                    // visible and the overflow panel keeps root-first order.
                    if (spl_Path.Children[0] is PathBtn pathBtn && pathBtn != null)
                    {
                        spl_Path.Children.Remove(pathBtn);
                        spl_HidePath.Children.Add(pathBtn);
                        pathBtn.HorizontalAlignment = HorizontalAlignment.Left;
                    }
                }
                else if (scrv_Path.ComputedHorizontalScrollBarVisibility != Visibility.Visible && spl_HidePath.Children.Count > 0)
                {
                    // The extra width check keeps a button from coming back only to be pushed out
                    // again by the next event.
                    if (spl_HidePath.Children[spl_HidePath.Children.Count - 1] is PathBtn hidePathBtn && hidePathBtn != null && scrv_Path.ExtentWidth + hidePathBtn.ActualWidth < scrv_Path.ViewportWidth)
                    {
                        spl_HidePath.Children.Remove(hidePathBtn);
                        spl_Path.Children.Insert(0, hidePathBtn);
                    }
                }
                // The overflow toggle is shown only while the overflow panel holds buttons.
                if (spl_HidePath.Children.Count > 0)
                {
                    grid_HidePathBtn.Visibility = Visibility.Visible;
                }
                else
                {
                    grid_HidePathBtn.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                _isOperating = false;
            }
        }

        /// <summary>
        /// 鼠标移入(延时结束)时，显示超出区域的路径按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_PathHide_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                // The border is set to Hidden rather than Collapsed, so it keeps its layout space
                // while it is not shown.
                bd_HidePath.Visibility = Visibility.Visible;
            }
            catch { }
        }

        /// <summary>
        /// 鼠标移出时，隐藏超出区域的路径按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Bd_HidePath_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                bd_HidePath.Visibility = Visibility.Hidden;
            }
            catch { }
        }

        #region 菜单项
        /// <summary>
        /// 菜单项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // All context menu items share this handler and are told apart by their x:Name. The
            // name must match the case labels here and in ListViewItem_ContextMenuOpening, and an
            // unknown name does nothing. The string passed to OpenClick becomes its operate
            // argument, and FavoriteClick receives the item name, which chooses between favorite
            // and unfavorite.
            try
            {
                switch (((MenuItem)sender).Name.ToString())
                {
                    // 打开
                    case "OpenCommand":
                        OpenClick("Open");
                        break;
                    // 打开方式
                    case "OpenWithCommand":
                        OpenClick("OpenWith");
                        break;
                    // 下载
                    case "DownloadCommand":
                        DownloadClick(null);
                        break;
                    // 离线保存
                    case "OfflineCommand":
                        OfflineClick(null);
                        break;
                    // 重命名
                    case "RenameCommand":
                        RenameClick(null);
                        break;
                    // 下载链接
                    case "DownloadLinkCommand":
                        DownloadLinkClick(null);
                        break;
                    // 共享设置
                    case "MyShareCommand":
                        MyShareClick(null);
                        break;
                    // 收藏
                    case "FavoriteCommand":
                        FavoriteClick("FavoriteCommand");
                        break;
                    // 取消收藏
                    case "UnfavoriteCommand":
                        FavoriteClick("UnfavoriteCommand");
                        break;
                    // 文件标签
                    case "TagCommand":
                        TagClick(null);
                        break;
                    case "VersionCommand":
                        VersionClick(null);
                        break;
                    // 文件信息（文件夹信息）
                    case "FileInfoCommand":
                        FileInfoClick(null);
                        break;
                    //  编集＞只属性
                    case "UnlockCommand":
                        FileUnlockClick(null);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex
                )
            {
                LogUtil.Error(ex);
            }
        }
        #endregion

        #region 菜单按钮
        /// <summary>
        /// Steps one node back when the previous node has a non-empty key that differs from the
        /// current one. The folder is loaded without recording history, and forward becomes
        /// available because the node just left is still linked as NextNode. Back stays enabled
        /// only if another distinct node lies behind.
        /// </summary>
        private void BackClick(Object para)
        {
            try
            {
                if (_curPathNode != null && !string.IsNullOrEmpty(_curPathNode.NodeKey) && _curPathNode.PreNode != null && !string.IsNullOrEmpty(_curPathNode.PreNode.NodeKey) && _curPathNode.NodeKey != _curPathNode.PreNode.NodeKey)
                {
                    _curPathNode = _curPathNode.PreNode;
                    InitViewData(_curPathNode.PathView, false);
                    ItemSelect(LocalSetting.MainWind.tvi_Favorite.Items, _curPathNode.PathView);
                    btn_Forward.IsEnabled = true;

                    if (_curPathNode.PreNode != null && !string.IsNullOrEmpty(_curPathNode.PreNode.NodeKey) && _curPathNode.NodeKey != _curPathNode.PreNode.NodeKey)
                    {
                        btn_Back.IsEnabled = true;
                    }
                    else
                    {
                        btn_Back.IsEnabled = false;
                    }
                }
                else
                {
                    btn_Back.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                LocalSetting.MessageBoxShow(ex);
            }
        }

        /// <summary>
        /// Mirror of BackClick: moves to NextNode, reloads without recording, enables back, and
        /// keeps forward only when a further distinct node exists.
        /// </summary>
        private void ForwardClick(Object para)
        {
            try
            {
                if (_curPathNode != null && !string.IsNullOrEmpty(_curPathNode.NodeKey) && _curPathNode.NextNode != null && !string.IsNullOrEmpty(_curPathNode.NextNode.NodeKey) && _curPathNode.NodeKey != _curPathNode.NextNode.NodeKey)
                {
                    _curPathNode = _curPathNode.NextNode;
                    InitViewData(_curPathNode.PathView, false);
                    ItemSelect(LocalSetting.MainWind.tvi_Favorite.Items, _curPathNode.PathView);
                    btn_Back.IsEnabled = true;

                    if (_curPathNode.NextNode != null && !string.IsNullOrEmpty(_curPathNode.NextNode.NodeKey) && _curPathNode.NodeKey != _curPathNode.NextNode.NodeKey)
                    {
                        btn_Forward.IsEnabled = true;
                    }
                    else
                    {
                        btn_Forward.IsEnabled = false;
                    }
                }
                else
                {
                    btn_Forward.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                LocalSetting.MessageBoxShow(ex);
            }
        }

        /// <summary>
        /// Reloads the folder on screen from a new PathViewModel that holds _pathView's current
        /// fields, so InitViewData receives a separate object rather than _pathView itself. The
        /// work is posted to the main window's dispatcher from a background task, so it can be
        /// started from any thread and runs on the UI thread. isRecordPath is true, but
        /// InitNavRecord adds nothing when the key equals the current node's. Paging, sorting and
        /// most actions call this after changing _fileListPageCondition or the data.
        /// </summary>
        public async void RefreshClick(Object para)
        {
            try
            {
                await Task.Factory.StartNew(() =>
                {
                    try
                    {
                        LocalSetting.MainWind.Dispatcher.Invoke(() =>
                        {
                            try
                            {
                                PathViewModel pathView = new PathViewModel()
                                {
                                    ParentPathData = _pathView?.ParentPathData,
                                    PathData = _pathView?.PathData,
                                    ObjectNum = _pathView?.ObjectNum,
                                    ObjectName = _pathView?.ObjectName,
                                    Target = _pathView?.Target
                                };
                                InitViewData(pathView, true);
                            }
                            catch { }
                        });
                    }
                    catch { }
                });
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Goes to the root with empty paths and the home scope. When para equals the root number,
        /// history is reset to one node that wraps the live _pathView without a NodeKey, and both
        /// history buttons are disabled. Because that node has no key, the next recorded folder is
        /// appended after it but back from there stays disabled. Any other para records the root
        /// load like a normal navigation.
        /// </summary>
        private void HomeClick(Object para)
        {
            try
            {
                ClearPathBtn();
                btn_PathCopy.Visibility = Visibility.Collapsed;
                PathViewModel pathView = new PathViewModel()
                {
                    ParentPathData = new FilePath()
                    {
                        path_num = new string[] { },
                        path_name = "",
                        show_path_num = new string[] { },
                        show_path_name = ""
                    },
                    PathData = new FilePath()
                    {
                        path_num = new string[] { },
                        path_name = "",
                        show_path_num = new string[] { },
                        show_path_name = ""
                    },
                    ObjectNum = LocalSetting.RootObjectNum,
                    ObjectName = "",
                    Target = FileScopeEnum.home.ToString()
                };
                // para is compared as text with the root number; a null para takes the recorded
                // path below.
                if (para != null && para.ToString().Equals(LocalSetting.RootObjectNum))
                {
                    _curPathNode = new DoublyLinkedListPathNode() { PathView = _pathView };
                    InitViewData(pathView, false);

                    btn_Back.IsEnabled = false;
                    btn_Forward.IsEnabled = false;
                }
                else
                {
                    InitViewData(pathView, true);
                }
                // The tree selection is set right away, before the root load has returned.
                _isRefresh = false;
                LocalSetting.MainWind.tvi_Favorite.IsSelected = true;
                _isRefresh = true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 复制路径
        /// </summary>
        /// <param name="para"></param>
        private void PathCopyClick(Object para)
        {
            // Copies the display path of the folder on screen, e.g. "/Docs/Sub/", to the
            // clipboard. Any exception, such as a null path or a clipboard held by another
            // process, is swallowed, and no toast is shown in that case.
            try
            {
                System.Windows.Clipboard.SetDataObject(_pathView?.PathData?.show_path_name);
                LocalSetting.ToastMessageShow(this.FindResource("Msg_Copied").ToString(), false, 3000);
            }
            catch { }
        }

        /// <summary>
        /// 打开文件（或文件夹）
        /// </summary>
        /// <param name="para"></param>
        private void OpenClick(Object para)
        {
            // Opens the selected row. Locked rows, and rows whose virus check is running or
            // positive, are refused with a toast, and a row in rename mode is ignored. Folders are
            // entered with the current path as their parent and recorded in history; files go to
            // LocalSetting.OpenFile with the favorites origin.
            try
            {
                if (lv_favorite.SelectedItem == null)
                {
                    return;
                }
                FileListContent fileListContent = (FileListContent)lv_favorite.SelectedItem;
                if (fileListContent == null)
                {
                    return;
                }
                if (((int)LockStatusEnum.Lock).ToString() == fileListContent.lock_status || 1 == fileListContent.dw_lock)
                {
                    LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_Locked"), true, 3000);
                    return;
                }
                if (VirusCheckStatus(fileListContent.virus_result))
                {
                    // EditNameTag above 0 means the row is being renamed, so opening it is skipped
                    // without a message.
                    if (fileListContent.EditNameTag > 0)
                    {
                        return;
                    }
                    if (FileTypeEnum.dir.ToString().Equals(fileListContent.type))
                    {
                        // The row's scope becomes the new folder's Target, so folders of both
                        // scopes can be entered from the same list.
                        PathViewModel pathView = new PathViewModel()
                        {
                            ParentPathData = _pathView.PathData,
                            ObjectNum = fileListContent.object_num,
                            ObjectName = fileListContent.name,
                            Type = fileListContent.type,
                            Target = fileListContent.scope,
                            Access = fileListContent.access
                        };
                        InitViewData(pathView, true);
                    }
                    else
                    {
                        PathViewModel pathView;
                        // At the root, empty FilePath objects and an empty object number are
                        // passed. Inside a folder, the current folder's path, name and number are
                        // passed.
                        if (LocalSetting.RootObjectNum.Equals(_pathView.ObjectNum))
                        {
                            pathView = new PathViewModel()
                            {
                                ParentPathData = new FilePath(),
                                PathData = new FilePath(),
                                ObjectName = "",
                                ObjectNum = "",
                                Type = fileListContent.type,
                                Target = fileListContent.scope,
                                Access = fileListContent.access
                            };
                        }
                        else
                        {
                            pathView = new PathViewModel()
                            {
                                ParentPathData = new FilePath(),
                                PathData = _pathView.PathData,
                                ObjectName = _pathView.ObjectName,
                                ObjectNum = _pathView.ObjectNum,
                                Type = fileListContent.type,
                                Target = fileListContent.scope,
                                Access = fileListContent.access
                            };
                        }
                        // A null or empty para gives "Open"; MenuItem_Click passes either "Open"
                        // or "OpenWith".
                        string operate = para == null || string.IsNullOrEmpty(para.ToString()) ? "Open" : para.ToString();
                        LocalSetting.OpenFile(fileListContent, pathView, fileListContent.scope, FileScopeEnum.favorite.ToString(), "", false, operate);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 病毒文件检查是否可以操作
        /// </summary>
        /// <param name="virus_result"></param>
        /// <returns></returns>
        private bool VirusCheckStatus(string virus_result)
        {
            // Returns false and shows a toast when virus_result is the Checking code or the Virus
            // code. It returns true for every other value, including null and empty.
            bool isOpen = false;
            if (((int)VirusResultEnum.Checking).ToString() == virus_result)
            {
                LocalSetting.ToastMessageShow(this.FindResource("Msg_VirusChecking").ToString(), true, 3000);
            }
            else if (((int)VirusResultEnum.Virus).ToString() == virus_result)
            {
                LocalSetting.ToastMessageShow(this.FindResource("Msg_IsVirusFile").ToString(), true, 3000);
            }
            else
            {
                isOpen = true;
            }
            return isOpen;
        }

        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="para"></param>
        private void DownloadClick(Object para)
        {
            // Downloads the selected row after the virus check. The user picks the folder and file
            // name in a WinForms save dialog, and the chosen name is used as the local name.
            try
            {
                FileListContent fileListContent = (FileListContent)lv_favorite.SelectedItem;
                if (fileListContent != null && VirusCheckStatus(fileListContent.virus_result))
                {
                    FileListContent file = LocalSetting.CopyFileListContent(fileListContent);

                    System.Windows.Forms.SaveFileDialog dialogWin = new System.Windows.Forms.SaveFileDialog();
                    dialogWin.FileName = fileListContent.name;
                    dialogWin.Title = LocalSetting.Title;
                    dialogWin.FilterIndex = 1;
                    dialogWin.RestoreDirectory = true;
                    dialogWin.Filter = "";
                    dialogWin.OverwritePrompt = false; //覆盖提示
                    dialogWin.ValidateNames = false; //无效的文件名验证
                    dialogWin.CheckFileExists = false;
                    dialogWin.CheckPathExists = true;
                    try
                    {
                        if (dialogWin.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // The disk space check gets the file size and the full chosen path,
                            // e.g. C:\Out\a.pdf; the download then gets the folder and the name
                            // separately.
                            FileInfo fileInfo = new FileInfo(dialogWin.FileName);
                            string path = fileInfo.DirectoryName;

                            // 磁盘容量是否足够
                            if (!LocalSetting.ISDiskSpaceSufficient((long)file.size, fileInfo.FullName))
                            {
                                LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_DiskSpace"), true, 3000);
                                return;
                            }
                            // The online parent path is the folder on screen, and the origin is
                            // the favorites branch.
                            LocalSetting.DownloadFile(file, fileInfo.Name, _pathView.PathData, fileListContent.scope, path, FileScopeEnum.favorite.ToString(), "", null);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Dialog and download errors are shown to the user as a toast with the
                        // exception message instead of only being logged.
                        LocalSetting.ToastMessageShow(ex.Message, true, 4000);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 离线保存
        /// </summary>
        /// <param name="para"></param>
        private void OfflineClick(Object para)
        {
            // Saves the selected row into the offline cache after the virus check.
            // OfflineFolderDialog returns the target folder and a record, and the user must
            // confirm when that record is in a changed state. A file is recorded and downloaded
            // straight away; a folder goes through DownloadOfflineFiles, which walks its contents.
            try
            {
                FileListContent fileListContent = lv_favorite.SelectedItem as FileListContent;
                if (fileListContent != null && VirusCheckStatus(fileListContent.virus_result))
                {
                    FileListContent file = LocalSetting.CopyFileListContent(fileListContent);
                    View.WinView.OfflineFolderDialog offlineFolderDialog = new View.WinView.OfflineFolderDialog(file.object_num, file.name, file.scope, file.type);
                    offlineFolderDialog.Owner = LocalSetting.MainWind;
                    if (true == offlineFolderDialog.ShowDialog())
                    {
                        // When the dialog's record is in the LocalChanged or AllChanged state, the
                        // user is asked first, and Cancel ends the action.
                        if (((int)OfflineChangeStatusEnum.LocalChanged).ToString() == offlineFolderDialog.OfflineFolderInfo.change_status || ((int)OfflineChangeStatusEnum.AllChanged).ToString() == offlineFolderDialog.OfflineFolderInfo.change_status)
                        {
                            if (!LocalSetting.MessageBoxCustomShow(LocalSetting.MainWind, LocalSetting.GetLanguageResources("Offline_LocalChangedTip"), "", View.WinView.MessageBoxButtonEnum.None, LocalSetting.GetLanguageResources("Btn_Msg_OK"), LocalSetting.GetLanguageResources("Btn_Msg_Cancel")))
                            {
                                return;
                            }
                        }

                        // Cache space is checked here for a single file. For a folder it is
                        // checked in DownloadOfflineFiles once the total size of the contents is
                        // known.
                        if (FileTypeEnum.file.ToString() == file.type)
                        {
                            // 磁盘容量是否足够
                            if (!LocalSetting.ISCacheDiskSpaceSufficient((long)file.size))
                            {
                                LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_DiskSpace"), true, 3000);
                                return;
                            }

                            // The record from the dialog is completed from the server row.
                            // local_name keeps any existing local name and falls back to the
                            // server name, and the local and server size and time are both taken
                            // from the row. The parent path is stored comma-joined, e.g.
                            // {"3","12"} becomes "3,12".
                            OfflineFileInfoModel offlineFileInfo = offlineFolderDialog.OfflineFolderInfo;
                            if (string.IsNullOrEmpty(offlineFileInfo.local_name))
                            {
                                offlineFileInfo.local_name = file.name;
                            }
                            offlineFileInfo.local_update_time = file.update_time;
                            offlineFileInfo.local_size = (long)file.size;
                            offlineFileInfo.download_time = CommonUtils.GetNowString("yyyy-MM-dd HH:mm:ss");
                            offlineFileInfo.name = file.name;
                            offlineFileInfo.object_num = file.object_num;
                            offlineFileInfo.type = file.type;
                            offlineFileInfo.size = (long)file.size;
                            offlineFileInfo.update_time = file.update_time;
                            offlineFileInfo.access = file.access.ToString();
                            offlineFileInfo.extension = file.extension;
                            offlineFileInfo.picture_thumbnail = file.picture_thumbnail;
                            offlineFileInfo.scope = file.scope;
                            offlineFileInfo.parent_object_num = file.parent_object_num;
                            offlineFileInfo.video_preview_flag = file.video_preview_flag;
                            offlineFileInfo.from_user_num = file.from_user_num;
                            offlineFileInfo.from_user_name = file.from_user_name;
                            offlineFileInfo.share_flag = file.share_flag;
                            if (_pathView.PathData != null && _pathView.PathData.path_num != null)
                            {
                                offlineFileInfo.path_num = string.Join(",", _pathView.PathData.path_num);
                            }
                            offlineFileInfo.path_name = _pathView.PathData.path_name;

                            // 下载离线文件
                            string localPath = LocalSetting.GetOfflineFullPath(offlineFileInfo.local_path_name, "");
                            LocalSetting.DownloadFile(file, file.name, _pathView.PathData, fileListContent.scope, localPath, FileScopeEnum.favorite.ToString(), "", offlineFileInfo);
                        }
                        else if (FileTypeEnum.dir.ToString() == file.type)
                        {
                            // A folder is wrapped in a one-item list so it goes through the same
                            // recursive walk as dragged selections. The dialog supplies the target
                            // folder key and its local path number and name.
                            List<FileListContent> fileLists = new List<FileListContent>()
                            {
                                file
                            };
                            // 下载离线文件
                            DownloadOfflineFiles(fileLists, _pathView.PathData, offlineFolderDialog.OfflineFolderInfo.parent_key, offlineFolderDialog.OfflineFolderInfo.local_path_num, offlineFolderDialog.OfflineFolderInfo.local_path_name);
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
        /// Offline download of a selection into a folder whose local path is already known. The
        /// total size is computed on a background thread first; a -1 from GetSumFileSize means a
        /// listing failed and was already reported. After the cache space check, records and
        /// downloads are made on a background thread, and then the offline tree node for folderKey
        /// is refreshed. The waiting indicator and content cover close in every case.
        /// </summary>
        private async void DownloadOfflineFiles(List<FileListContent> fileLists, FilePath filePath, int folderKey, string localPathNum, string localPathName)
        {
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);
                LocalSetting.ShowContentCover();
                CommonUtils.DoEvents();
                long downloadSize = await Task.Factory.StartNew(() =>
                {
                    return GetSumFileSize(fileLists, filePath);
                });
                if (downloadSize == -1)
                {
                    return;
                }

                // 磁盘容量是否足够
                if (!LocalSetting.ISCacheDiskSpaceSufficient(downloadSize))
                {
                    LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_DiskSpace"), true, 3000);
                    return;
                }

                await Task.Factory.StartNew(() =>
                {
                    DownloadOfflineSubFiles(fileLists, filePath, folderKey, localPathNum, localPathName);
                });
                LocalSetting.MainWind.Dispatcher.Invoke(() =>
                {
                    LocalSetting.MainWind.TryRefreshOfflineItem(LocalSetting.MainWind.tvi_Offline, folderKey.ToString());
                });
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                LocalSetting.CloseWaiting(tagShow);
                LocalSetting.CloseContentCover();
            }
        }

        /// <summary>
        /// 文件名重命名
        /// </summary>
        /// <param name="para"></param>
        private void RenameClick(Object para)
        {
            // Switches the selected row into inline rename mode by setting EditNameTag to 2, the
            // value the confirm and cancel buttons check for. The editor is prefilled with the
            // full name for folders and for files without an extension. Other files get the name
            // minus its last extension, e.g. "report.final.pdf" becomes "report.final".
            try
            {
                FileListContent fileListContent = lv_favorite.SelectedItem as FileListContent;
                if (fileListContent != null && VirusCheckStatus(fileListContent.virus_result))
                {
                    fileListContent.EditFileName = "";
                    if (FileTypeEnum.dir.ToString() == fileListContent.type)
                    {
                        fileListContent.EditFileName = fileListContent.name;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(fileListContent.extension))
                        {
                            fileListContent.EditFileName = fileListContent.name;
                        }
                        else
                        {
                            fileListContent.EditFileName = Path.GetFileNameWithoutExtension(fileListContent.name);
                        }
                    }
                    fileListContent.EditNameTag = 2;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 下载链接
        /// </summary>
        /// <param name="para"></param>
        private async void DownloadLinkClick(Object para)
        {
            // Creates a download link for the selected rows. Every row must be a file rather than
            // a folder or shortcut, and must not be under virus check, infected, locked or
            // deleted. The first row that fails ends the action, with a toast only for locked
            // rows. More than 50 rows, or several rows adding up to more than 5 GiB, are refused
            // with the limit message.
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                if (lv_favorite.SelectedItems != null && lv_favorite.SelectedItems.Count > 0)
                {
                    LocalSetting.ShowWaiting(tagShow);
                    if (lv_favorite.SelectedItems.Count > 50)
                    {
                        LocalSetting.ToastMessageShow(string.Format(LocalSetting.GetLanguageResources("DownloadLink_NumAndSizeLimit"), "5GB", 50), true, 3000);
                        return;
                    }
                    List<DownloadLinkFileList> fileLists = new List<DownloadLinkFileList>();
                    double downloadLinkSizeSum = 0;
                    foreach (FileListContent fileListContent in lv_favorite.SelectedItems)
                    {
                        if (FileTypeEnum.dir.ToString().Equals(fileListContent.type) || FileTypeEnum.shortcut.ToString().Equals(fileListContent.type))
                        {
                            return;
                        }
                        if (!UnCheckingOrVirus(fileListContent.virus_result))
                        {
                            return;
                        }
                        if (((int)LockStatusEnum.Lock).ToString() == fileListContent.lock_status || 1 == fileListContent.dw_lock)
                        {
                            LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_Locked"), true, 3000);
                            return;
                        }
                        if (fileListContent.delete_flag == (int)WebAPIHelper.FileDeleteStatusEnum.Deleted)
                        {
                            return;
                        }
                        downloadLinkSizeSum += fileListContent.size;
                        // The last factor is a double, so the product is computed in floating
                        // point, where 5 * 1024 * 1024 * 1024 in int would exceed int.MaxValue.
                        // The limit is 5,368,709,120 bytes and applies only when more than one row
                        // is selected.
                        if (lv_favorite.SelectedItems.Count > 1 && downloadLinkSizeSum > 5 * 1024 * 1024 * 1024.0)
                        {
                            LocalSetting.ToastMessageShow(string.Format(LocalSetting.GetLanguageResources("DownloadLink_NumAndSizeLimit"), "5GB", 50), true, 3000);
                            return;
                        }
                        DownloadLinkFileList downloadLink = new DownloadLinkFileList()
                        {
                            object_num = fileListContent.object_num,
                            object_name = fileListContent.name,
                            type = fileListContent.type,
                            size = fileListContent.size,
                            scope = fileListContent.scope,
                            extension = fileListContent.extension
                        };
                        fileLists.Add(downloadLink);
                    }

                    // The prepare call sends only the local time zone; its dw_attribute reply is
                    // handed to the link window.
                    DownloadLinkPrepareRequestModel downloadLinkPrepareRequest = new DownloadLinkPrepareRequestModel()
                    {
                        local_timezone = CommonUtils.GetLocalZoneTime("")
                    };
                    DownloadLinkPrepareResultModel downloadLinkPrepareResult
                        = await Task.Factory.StartNew(() =>
                        {
                            return APIFunc.GetPrepareDownloadLink(downloadLinkPrepareRequest);
                        });
                    if (downloadLinkPrepareResult != null)
                    {
                        if (downloadLinkPrepareResult.access_status.success)
                        {
                            // The waiting indicator is closed before the modal window opens, while
                            // the content cover stays until the finally block.
                            LocalSetting.CloseWaiting(tagShow);
                            LocalSetting.ShowContentCover();
                            // The first row's scope is used for the whole request; the
                            // multi-selection menu disables this action for mixed scopes.
                            View.WinView.DownloadLinkCreate downloadLinkCreateWin = new View.WinView.DownloadLinkCreate(fileLists, new PathViewModel() { Target = fileLists[0].scope, ParentPathData = _pathView.PathData }, fileLists[0].scope, FileScopeEnum.favorite.ToString(), downloadLinkPrepareResult.dw_attribute);
                            downloadLinkCreateWin.Owner = LocalSetting.MainWind;
                            downloadLinkCreateWin.ShowDialog();

                            if (downloadLinkCreateWin.DialogResult == true)
                            {
                                // A successful dialog with an empty URL shows nothing further. A
                                // cancelled or failed dialog shows its message only when it has
                                // one.
                                if (!string.IsNullOrEmpty(downloadLinkCreateWin.CreateSucces.url))
                                {
                                    new View.WinView.DownloadLinkCreateSuccess(downloadLinkCreateWin.CreateSucces) { Owner = LocalSetting.MainWind }.ShowDialog();
                                }
                            }
                            else if (!string.IsNullOrWhiteSpace(downloadLinkCreateWin._dilogResult))
                            {
                                LocalSetting.ToastMessageShow(downloadLinkCreateWin._dilogResult, true, 3000);
                            }
                        }
                        else
                        {
                            LocalSetting.ToastMessageShow(downloadLinkPrepareResult.access_status.message, true, 3000);
                        }
                    }
                    else
                    {
                        LocalSetting.ToastMessageShow(this.GetLangResource("Msg_NetworkUnConnected"), true, 3000);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                LocalSetting.CloseContentCover();
                LocalSetting.CloseWaiting(tagShow);
            }
        }

        /// <summary>
        /// 共享设置
        /// </summary>
        /// <param name="para"></param>
        private async void MyShareClick(Object para)
        {
            // Opens the share settings for the selected row. The current share users are fetched
            // first and passed to the window through Window_Loaded before it is shown. After a
            // successful save the list is reloaded only when the row's share_flag was NoShare or
            // None.
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                Object obj = lv_favorite.SelectedItem;
                FileListContent fileListContent = obj as FileListContent;
                if (fileListContent != null && VirusCheckStatus(fileListContent.virus_result))
                {
                    LocalSetting.ShowWaiting(tagShow);
                    ShareUserListRequestModel shareUserListRequest = new ShareUserListRequestModel()
                    {
                        path_num = _pathView.PathData?.path_num,
                        object_num = fileListContent.object_num,
                        operation_origin = FileScopeEnum.favorite.ToString()
                    };
                    ShareUserListResultModel shareUserListResult = await Task.Factory.StartNew(() =>
                        {
                            return APIFunc.GetShareUserList(shareUserListRequest);
                        });
                    if (shareUserListResult != null && shareUserListResult.access_status != null)
                    {
                        if (shareUserListResult.access_status.success == true)
                        {
                            PathViewModel pathView = new PathViewModel()
                            {
                                ParentPathData = _pathView.PathData,
                                ObjectNum = fileListContent.object_num,
                                ObjectName = fileListContent.name
                            };
                            View.WinView.ShareWin shareWin = new View.WinView.ShareWin(fileListContent.object_num, fileListContent.type, pathView, ShareTypeEnum.Add, FileScopeEnum.favorite.ToString());
                            shareWin.Window_Loaded(shareUserListResult);
                            shareWin.Owner = LocalSetting.MainWind;
                            LocalSetting.CloseWaiting(tagShow);

                            shareWin.ShowDialog();

                            if (shareWin.DialogResult == true)
                            {
                                LocalSetting.ToastMessageShow(shareWin._dilogResult, false, 3000);
                                if (((int)ShareFlagEnum.NoShare).ToString() == fileListContent.share_flag || ((int)ShareFlagEnum.None).ToString() == fileListContent.share_flag)
                                {
                                    RefreshClick(null);
                                }
                            }
                            else if (!string.IsNullOrWhiteSpace(shareWin._dilogResult))
                            {
                                LocalSetting.ToastMessageShow(shareWin._dilogResult, true, 3000);
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(shareUserListResult.access_status.message))
                        {
                            LocalSetting.ToastMessageShow(shareUserListResult.access_status.message, true, 3000);
                        }
                    }
                    else
                    {
                        LocalSetting.ToastMessageShow(this.FindResource("Msg_NetworkUnConnected").ToString(), true, 3000);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                LocalSetting.CloseWaiting(tagShow);
            }
        }

        /// <summary>
        /// 收藏
        /// </summary>
        /// <param name="para"></param>
        private void FavoriteClick(Object para)
        {
            try
            {
                // Favorites or unfavorites the selected rows, with para being the menu item name.
                // If any selected row is under virus check or infected, nothing is sent, and each
                // distinct warning is shown once: three checking rows and one infected row give
                // two lines. Rows whose object_num equals NewFileObj are never sent, but their
                // virus state is still checked.
                HashSet<string> notice = new HashSet<string>();
                List<FileListContent> fileLists = new List<FileListContent>();
                foreach (FileListContent fileListContent in lv_favorite.SelectedItems)
                {
                    if (!LocalSetting.NewFileObj.Equals(fileListContent.object_num))
                    {
                        fileLists.Add(fileListContent);
                    }
                    if (((int)VirusResultEnum.Checking).ToString() == fileListContent.virus_result)
                    {
                        notice.Add(this.FindResource("Msg_VirusChecking").ToString());
                    }
                    else if (((int)VirusResultEnum.Virus).ToString() == fileListContent.virus_result)
                    {
                        notice.Add(this.FindResource("Msg_IsVirusFile").ToString());
                    }
                }
                if (notice.Count > 0)
                {
                    string tips = "";
                    foreach (string tip in notice)
                    {
                        tips += tip + System.Environment.NewLine;
                    }
                    // The loop leaves a trailing line break, and cutting at its last occurrence
                    // drops it, e.g. "A", break, "B", break becomes "A", break, "B".
                    LocalSetting.ToastMessageShow(tips.Substring(0, tips.LastIndexOf(System.Environment.NewLine)), true, 3000);
                }
                else if (fileLists.Count > 0)
                {
                    FavoriteFile(fileLists, para.ToString());
                }
            }
            catch (System.Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// TAG
        /// </summary>
        /// <param name="para"></param>
        private async void TagClick(Object para)
        {
            // Edits the selected row's tags. File info is fetched first with the current path,
            // then the Tag window opens with the row's present tags. After a save, the row's
            // object_tag is replaced and the list is redrawn with Items.Refresh.
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                FileListContent fileListContent = lv_favorite.SelectedItem as FileListContent;
                if (fileListContent != null && VirusCheckStatus(fileListContent.virus_result))
                {
                    LocalSetting.ShowWaiting(tagShow);
                    // 取得タグ情報
                    FileInfoRequestModel fileInfoRequest = new FileInfoRequestModel()
                    {
                        target = fileListContent.scope,
                        path_name = _pathView.PathData.path_name,
                        path_num = _pathView.PathData.path_num,
                        object_name = fileListContent.name,
                        object_num = fileListContent.object_num,
                        operation_origin = FileScopeEnum.favorite.ToString()
                    };
                    FileInfoResultModel taginfoResult = await Task.Factory.StartNew(() =>
                    {
                        return APIFunc.GetFileInfo(fileInfoRequest, true);
                    });
                    // A null reply is reported as no connection; a refusal shows the server's
                    // message only when it has one.
                    if (taginfoResult != null)
                    {
                        if (taginfoResult.access_status.success)
                        {
                            LocalSetting.CloseWaiting(tagShow);
                            View.WinView.Tag tag = new View.WinView.Tag(
                            new PathViewModel()
                            {
                                ParentPathData = _pathView.PathData,
                                ObjectNum = fileListContent.object_num,
                                ObjectName = fileListContent.name
                            },
                            fileListContent.object_tag, fileListContent.type, fileListContent.scope, 1);
                            tag.ShowDialog();
                            if (tag.DialogResult == true)
                            {
                                LocalSetting.ToastMessageShow(tag._dilogResult, false, 3000);
                                fileListContent.object_tag = tag._tagValue;
                                lv_favorite.Items.Refresh();
                            }
                            else if (!string.IsNullOrWhiteSpace(tag._dilogResult))
                            {
                                LocalSetting.ToastMessageShow(tag._dilogResult, true, 3000);
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(taginfoResult.access_status.message))
                        {
                            LocalSetting.ToastMessageShow(taginfoResult.access_status.message, true, 3000);
                        }
                    }
                    else
                    {
                        LocalSetting.ToastMessageShow(this.FindResource("Msg_NetworkUnConnected").ToString(), true, 3000);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                LocalSetting.CloseWaiting(tagShow);
            }
        }

        /// <summary>
        /// 版本切换
        /// </summary>
        /// <param name="para"></param>
        private async void VersionClick(Object para)
        {
            // Shows the version history of the selected row. The FileVersion window loads its list
            // on a background thread before it is shown. A result is reported only when the user
            // reverted a version, and a successful revert reloads the list.
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                FileListContent fileListContent = lv_favorite.SelectedItem as FileListContent;
                if (fileListContent != null && VirusCheckStatus(fileListContent.virus_result))
                {
                    LocalSetting.ShowWaiting(tagShow);
                    View.WinView.FileVersion fileVersion = new View.WinView.FileVersion(
                        _pathView,
                        fileListContent,
                        fileListContent.scope,
                        FileScopeEnum.favorite.ToString());
                    FileVersionResultModel fileVersionResult = await Task.Factory.StartNew(() =>
                    {
                        return fileVersion.GetFileVersionList();
                    });
                    if (fileVersionResult != null)
                    {
                        if (fileVersionResult.access_status.success)
                        {
                            LocalSetting.CloseWaiting(tagShow);
                            fileVersion.PageInit(fileVersionResult);
                            fileVersion.ShowDialog();
                            if (fileVersion._isRevertOperation)
                            {
                                if (true == fileVersion.DialogResult)
                                {
                                    LocalSetting.ToastMessageShow(fileVersion._dilogResult, false, 3000);
                                    RefreshClick(null);
                                }
                                else
                                {
                                    LocalSetting.ToastMessageShow(fileVersion._dilogResult, true, 3000);
                                }
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(fileVersionResult.access_status.message))
                        {
                            LocalSetting.ToastMessageShow(fileVersionResult.access_status.message, true, 3000);
                        }
                    }
                    else
                    {
                        LocalSetting.ToastMessageShow(this.FindResource("Msg_NetworkUnConnected").ToString(), true, 3000);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                LocalSetting.CloseWaiting(tagShow);
            }
        }

        /// <summary>
        /// 文件信息（文件夹信息）
        /// </summary>
        /// <param name="para"></param>
        private async void FileInfoClick(Object para)
        {
            // Shows file or folder details for the selected row. Unlike the other actions it has
            // no virus check, so infected rows and rows still under check can be inspected.
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                Object obj = lv_favorite.SelectedItem;
                FileListContent fileListContent = obj as FileListContent;
                if (fileListContent != null)
                {
                    LocalSetting.ShowWaiting(tagShow);
                    PathViewModel aPath = new PathViewModel()
                    {
                        ParentPathData = _pathView.PathData,
                        ObjectNum = fileListContent.object_num,
                        ObjectName = fileListContent.name,
                        Type = fileListContent.type
                    };
                    View.WinView.FileInfoWin fileInfo = new View.WinView.FileInfoWin(aPath, fileListContent.scope, 1);

                    FileInfoResultModel fileInfoResult = await Task.Factory.StartNew(() =>
                    {
                        return fileInfo.DoGetFileInfo();
                    });
                    if (fileInfoResult != null)
                    {
                        if (fileInfoResult.access_status.success)
                        {
                            LocalSetting.CloseWaiting(tagShow);
                            fileInfo.setData(fileInfoResult, fileListContent.type);
                            fileInfo.ShowDialog();
                        }
                        else if (!string.IsNullOrWhiteSpace(fileInfoResult.access_status.message))
                        {
                            LocalSetting.ToastMessageShow(fileInfoResult.access_status.message, true, 3000);
                        }
                    }
                    else
                    {
                        LocalSetting.ToastMessageShow(this.FindResource("Msg_NetworkUnConnected").ToString(), true, 3000);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                LocalSetting.CloseWaiting(tagShow);
            }
        }

        /// <summary>
        /// 文件属性编辑(只读属性,只有被编辑を編集者以上的才能做有效的操作)
        /// </summary>
        /// <param name="para"></param>
        private async void FileUnlockClick(Object para)
        {
            // Clears the lock of the selected row by sending a FileLock request whose
            // operation_type is the lowercase name of LockStatusEnum.Unlock. A success reloads the
            // list, so the row's lock status is fetched again.
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                Object obj = lv_favorite.SelectedItem;
                FileListContent fileListContent = obj as FileListContent;
                if (fileListContent != null && VirusCheckStatus(fileListContent.virus_result))
                {
                    LocalSetting.ShowWaiting(tagShow);
                    FileLockParameters fileLockParameters = new FileLockParameters()
                    {
                        target = fileListContent.scope,
                        object_num = fileListContent.object_num,
                        object_name = fileListContent.name,
                        path_num = _pathView.PathData?.path_num,
                        path_name = _pathView.PathData?.path_name,
                        operation_type = LockStatusEnum.Unlock.ToString().ToLower(),
                        operation_origin = FileScopeEnum.favorite.ToString()
                    };
                    ResultAccessStatus resultAccessStatus = await Task.Factory.StartNew(() =>
                    {
                        return APIFunc.FileLock(fileLockParameters, fileListContent.scope, "-1");
                    });
                    if (resultAccessStatus.access_status.success)
                    {
                        LocalSetting.ToastMessageShow(this.FindResource("Msg_Saved").ToString(), false, 3000);
                        RefreshClick(null);
                    }
                    else
                    {
                        LocalSetting.ToastMessageShow(resultAccessStatus.access_status.message, true, 3000);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                LocalSetting.CloseWaiting(tagShow);
            }
        }
        #endregion

        #region 底部跳页
        /// <summary>
        /// 首页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FirstPageButton_Click(object sender, RoutedEventArgs e)
        {
            // Jumps to page 1 and reloads. The pager is shown only at the root, so the paging
            // handlers act on root pages.
            try
            {
                _fileListPageCondition.CurrentPageNo = 1;
                RefreshClick(null);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 上一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PreviousPageButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Example: page 3 goes to page 2. At page 1 nothing is loaded, and the buttons are
                // reset to the first-page state.
                if (_fileListPageCondition.CurrentPageNo > 1)
                {
                    _fileListPageCondition.CurrentPageNo--;
                    txt_PageNum.Text = _fileListPageCondition.CurrentPageNo.ToString();
                    RefreshClick(null);
                }
                else
                {
                    this.btn_FirstPageButton.IsEnabled = false;
                    this.btn_PreviousPageButton.IsEnabled = false;
                    this.btn_NextPageButton.IsEnabled = true;
                    this.btn_LastPageButton.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 下一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NextPageButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The upper bound is the server's page count from the last root load; at the last
                // page only the buttons are reset.
                if (_fileListPageCondition.CurrentPageNo < _fileListPageCondition.TotalPage)
                {
                    _fileListPageCondition.CurrentPageNo++;
                    txt_PageNum.Text = _fileListPageCondition.CurrentPageNo.ToString();
                    RefreshClick(null);
                }
                else
                {
                    this.btn_FirstPageButton.IsEnabled = true;
                    this.btn_PreviousPageButton.IsEnabled = true;
                    this.btn_NextPageButton.IsEnabled = false;
                    this.btn_LastPageButton.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 末页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LastPageButton_Click(object sender, RoutedEventArgs e)
        {
            {
                // Loads the last page, taken from the page count of the last root reply.
                _fileListPageCondition.CurrentPageNo = _fileListPageCondition.TotalPage;
                RefreshClick(null);
            }
        }

        /// <summary>
        /// 页面直接跳转
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_PageNum_KeyDown(object sender, KeyEventArgs e)
        {
            // On Enter the typed page is clamped and loaded. Examples with 7 pages: 3 loads page
            // 3; 12 loads page 7; 0, or text that is not a number, puts the current page number
            // back in the box and reloads that page.
            try
            {
                if (e.Key == Key.Enter)
                {
                    if (CommonUtils.IsInt(txt_PageNum.Text.Trim()))
                    {
                        // The text must pass both CommonUtils.IsInt and int.TryParse; a number too
                        // large for int fails TryParse and puts the current page back.
                        if (int.TryParse(txt_PageNum.Text.Trim(), out int curPageNo))
                        {
                            if (curPageNo <= 0)
                            {
                                txt_PageNum.Text = _fileListPageCondition.CurrentPageNo.ToString();
                            }
                            else if (curPageNo > _fileListPageCondition.TotalPage)
                            {
                                _fileListPageCondition.CurrentPageNo = _fileListPageCondition.TotalPage;
                            }
                            else
                            {
                                _fileListPageCondition.CurrentPageNo = curPageNo;
                            }
                        }
                        else
                        {
                            txt_PageNum.Text = _fileListPageCondition.CurrentPageNo.ToString();
                        }
                    }
                    else
                    {
                        txt_PageNum.Text = _fileListPageCondition.CurrentPageNo.ToString();
                    }
                    RefreshClick(null);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 表示件数变更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Com_PageDataCount_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A new page size restarts at page 1, because the old page number may not exist with
            // the new size.
            try
            {
                _fileListPageCondition.CurrentPageNo = 1;
                RefreshClick(null);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        #endregion

        #region 排序

        /// <summary>
        /// Handles clicks on the list's column headers. A new header sorts ascending, a second
        /// click on the same header flips the direction, and clicks on the padding header to the
        /// right of the last column are ignored. A header whose Header is not a non-empty string is
        /// skipped, keeping the stored direction and arrow.
        /// </summary>
        private void GridViewColumnHeaderClickedHandler(object sender,
                                                RoutedEventArgs e)
        {
            try
            {
                GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;
                if (headerClicked != null && headerClicked.Role != GridViewColumnHeaderRole.Padding)
                {
                    ListSortDirection direction;
                    if (headerClicked != _lastHeaderClicked)
                    {
                        direction = ListSortDirection.Ascending;
                    }
                    else
                    {
                        if (_lastDirection == ListSortDirection.Ascending)
                        {
                            direction = ListSortDirection.Descending;
                        }
                        else
                        {
                            direction = ListSortDirection.Ascending;
                        }
                    }
                    string header = headerClicked.Column.Header as string;
                    if (!string.IsNullOrWhiteSpace(header))
                    {
                        Sort(header, direction);

                        // The arrow templates are looked up in the application resources; the
                        // previously sorted header loses its arrow just below.
                        if (direction == ListSortDirection.Ascending)
                        {
                            headerClicked.Column.HeaderTemplate =
                              Application.Current.Resources["HeaderTemplateArrowUp"] as DataTemplate;
                        }
                        else
                        {
                            headerClicked.Column.HeaderTemplate =
                              Application.Current.Resources["HeaderTemplateArrowDown"] as DataTemplate;
                        }

                        // Remove arrow from previously sorted header 
                        if (_lastHeaderClicked != null && _lastHeaderClicked != headerClicked)
                        {
                            _lastHeaderClicked.Column.HeaderTemplate = null;
                        }

                        _lastHeaderClicked = headerClicked;
                        _lastDirection = direction;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Maps the localized header text to a sort property, e.g. the text of GridView_Size gives
        /// "size"; a header that matches none leaves sortType empty. The result is stored in
        /// _sortDescription and in the server paging condition. There fileLocation becomes "scope",
        /// because fileLocation is only filled in on the client from scope.
        /// </summary>
        private void Sort(string sortBy, ListSortDirection direction)
        {
            string sortType = "";
            if (sortBy == LocalSetting.GetLanguageResources("GridView_FileName"))
            {
                sortType = "name";
            }
            if (sortBy == LocalSetting.GetLanguageResources("GridView_UpdatedTime"))
            {
                sortType = "update_time";
            }
            if (sortBy == LocalSetting.GetLanguageResources("GridView_ExpiredTime"))
            {
                sortType = "expire_date";
            }
            if (sortBy == LocalSetting.GetLanguageResources("GridView_Size"))
            {
                sortType = "size";
            }
            if (sortBy == LocalSetting.GetLanguageResources("GridView_FileLocation"))
            {
                sortType = "fileLocation";
            }

            ICollectionView dataView = CollectionViewSource.GetDefaultView(lv_favorite.ItemsSource);
            if (dataView != null && dataView.SortDescriptions != null)
            {
                dataView.SortDescriptions.Clear();
            }
            // The stored sort keeps sortType even when it is empty, and InitViewData then skips
            // reapplying it.
            _sortDescription = new SortDescription(sortType, direction);
            if (sortType == "fileLocation")
            {
                _fileListPageCondition.SortKey = "scope";
            }
            else
            {
                _fileListPageCondition.SortKey = sortType;
            }
            if (direction == ListSortDirection.Ascending)
            {
                _fileListPageCondition.SortType = "asc";
            }
            else
            {
                _fileListPageCondition.SortType = "desc";
            }
            // At the root the server sorts, so the list restarts at page 1 and is reloaded.
            // Elsewhere the loaded rows are sorted in the view without a request.
            if (LocalSetting.RootObjectNum.Equals(_pathView.ObjectNum))
            {
                _fileListPageCondition.CurrentPageNo = 1;
                RefreshClick(null);
            }
            else
            {
                SortDescription sd = new SortDescription(sortType, direction);
                dataView.SortDescriptions.Add(sd);
                dataView.Refresh();
            }
        }

        #endregion

        #region 选择框
        /// <summary>
        /// Returns true when virusResult is neither the Checking code nor the Virus code, including
        /// null. Unlike VirusCheckStatus it shows no toast, so the menu code can call it for every
        /// item.
        /// </summary>
        private bool UnCheckingOrVirus(string virusResult)
        {
            if (((int)VirusResultEnum.Checking).ToString() != virusResult && ((int)VirusResultEnum.Virus).ToString() != virusResult)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 整理选择框
        /// </summary>
        private void CkbAll_UnChecked()
        {
            // Finds the select-all check box named ckb_all inside the list's visual tree and
            // clears it; a missing box is ignored.
            try
            {
                CheckBox checkBox = CommonUtils.GetChildObject<CheckBox>(lv_favorite, "ckb_all");
                if (checkBox != null)
                {
                    checkBox.IsChecked = false;
                }
            }
            catch { }
        }

        /// <summary>
        /// 全选框加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ckb_all_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // When the header box is loaded it is cleared unless every row is selected; it is
                // never set to checked here.
                if (lv_favorite.SelectedItems.Count < lv_favorite.Items.Count)
                {
                    ((CheckBox)sender).IsChecked = false;
                }
            }
            catch { }
        }

        /// <summary>
        /// 全选框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ckb_all_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checking adds every row that is not yet selected, and unchecking clears the
                // whole selection.
                if (((CheckBox)sender).IsChecked == true)
                {
                    foreach (var item in lv_favorite.Items)
                    {
                        if (!lv_favorite.SelectedItems.Contains(item))
                        {
                            lv_favorite.SelectedItems.Add(item);
                        }
                    }
                }
                else
                {
                    lv_favorite.SelectedItems.Clear();
                }
            }
            catch { }
        }

        /// <summary>
        /// 选中项改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lv_favorite_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Only a change that removes rows without adding any clears the select-all box,
                // and only when not every row stays selected; adding rows never checks it.
                lv_favorite.Focus();
                if (e.AddedItems != null && e.RemovedItems != null && e.AddedItems.Count <= 0 && e.RemovedItems.Count > 0)
                {
                    if (lv_favorite.SelectedItems == null || lv_favorite.SelectedItems.Count == 0 || lv_favorite.SelectedItems.Count < lv_favorite.Items.Count)
                    {
                        CkbAll_UnChecked();
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        #endregion

        /// <summary>
        /// 右键焦点选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lv_file_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Right clicks switch the list to Extended selection and left clicks to Multiple. In
            // Multiple mode each left click toggles one row and keeps the others selected.
            lv_favorite.SelectionMode = SelectionMode.Extended;
        }

        private void Lv_file_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lv_favorite.SelectionMode = SelectionMode.Multiple;
        }

        /// <summary>
        /// 项右键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListViewItem_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Adjusts the shared FileContextMenu resource by item name before it opens, drawing
            // disabled items at 0.4 opacity as well. A single selected row gets per-item rules
            // from its type, scope, lock, virus and favorite state, while several rows get group
            // rules. With nothing selected, the menu stays as it was last set.
            try
            {
                if (lv_favorite.SelectedItems == null)
                {
                    return;
                }
                // The menu is one shared resource, so every setting made here remains until the
                // next opening changes it.
                ContextMenu contextMenu = Resources["FileContextMenu"] as ContextMenu;
                if (lv_favorite.SelectedItems.Count == 1)
                {
                    FileListContent fileListContent = lv_favorite.SelectedItem as FileListContent;
                    if (fileListContent != null)
                    {
                        foreach (MenuItem item in contextMenu.Items)
                        {
                            switch (item.Name)
                            {
                                case "OpenCommand":
                                    // Open is always shown, but it is disabled for locked rows and
                                    // for rows under virus check or infected.
                                    item.Visibility = Visibility.Visible;
                                    {
                                        if (((int)LockStatusEnum.Lock).ToString() == fileListContent.lock_status || 1 == fileListContent.dw_lock || !UnCheckingOrVirus(fileListContent.virus_result))
                                        {
                                            item.IsEnabled = false;
                                            item.Opacity = 0.4;
                                        }
                                        else
                                        {
                                            item.IsEnabled = true;
                                            item.Opacity = 1;
                                        }
                                    }
                                    break;
                                case "OpenWithCommand":
                                    // Open with exists only for files, with the same lock and
                                    // virus rule as Open.
                                    if (FileTypeEnum.file.ToString() == fileListContent.type)
                                    {
                                        item.Visibility = Visibility.Visible;
                                        {
                                            if (((int)LockStatusEnum.Lock).ToString() == fileListContent.lock_status || 1 == fileListContent.dw_lock || !UnCheckingOrVirus(fileListContent.virus_result))
                                            {
                                                item.IsEnabled = false;
                                                item.Opacity = 0.4;
                                            }
                                            else
                                            {
                                                item.IsEnabled = true;
                                                item.Opacity = 1;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        item.Visibility = Visibility.Collapsed;
                                    }
                                    break;
                                case "RenameCommand":
                                    item.Visibility = Visibility.Visible;
                                    // Rename needs read-write access and a row that is unlocked,
                                    // not download-locked and neither under check nor infected.
                                    if ((int)AccessEnum.ReadWrite == fileListContent.access)
                                    {
                                        if (!((int)LockStatusEnum.Lock).ToString().Equals(fileListContent.lock_status) && 1 != fileListContent.dw_lock && UnCheckingOrVirus(fileListContent.virus_result))
                                        {
                                            item.IsEnabled = true;
                                            item.Opacity = 1;
                                        }
                                        else
                                        {
                                            item.IsEnabled = false;
                                            item.Opacity = 0.4;
                                        }
                                    }
                                    else
                                    {
                                        item.IsEnabled = false;
                                        item.Opacity = 0.4;
                                    }
                                    break;
                                case "MyShareCommand":
                                    // Share settings are offered only for home-scope rows and are
                                    // disabled while the virus state blocks the row.
                                    if (FileScopeEnum.home.ToString() == fileListContent.scope)
                                    {
                                        item.Visibility = Visibility.Visible;
                                        if (UnCheckingOrVirus(fileListContent.virus_result))
                                        {
                                            item.IsEnabled = true;
                                            item.Opacity = 1;
                                        }
                                        else
                                        {
                                            item.IsEnabled = false;
                                            item.Opacity = 0.4;
                                        }
                                    }
                                    else
                                    {
                                        item.Visibility = Visibility.Collapsed;
                                    }
                                    break;
                                // Unlock applies only to common-scope files and is enabled only
                                // when the file is locked and virus-free: a locked common file
                                // shows it enabled, and an unlocked one shows it dimmed.
                                case "UnlockCommand":
                                    // 只属性
                                    if (FileScopeEnum.common.ToString() == fileListContent.scope)
                                    {
                                        if (FileTypeEnum.file.ToString().Equals(fileListContent.type))
                                        {
                                            item.Visibility = Visibility.Visible;
                                            if (((int)LockStatusEnum.Lock).ToString().Equals(fileListContent.lock_status) && UnCheckingOrVirus(fileListContent.virus_result))
                                            {
                                                item.IsEnabled = true;
                                                item.Opacity = 1;
                                            }
                                            else
                                            {
                                                item.IsEnabled = false;
                                                item.Opacity = 0.4;
                                            }
                                        }
                                        else
                                        {
                                            item.Visibility = Visibility.Collapsed;
                                        }
                                    }
                                    else
                                    {
                                        item.Visibility = Visibility.Collapsed;
                                    }
                                    break;
                                case "FavoriteCommand":
                                    // Favorite and Unfavorite are shown as a pair that excludes
                                    // each other: favorite_num 1 shows Unfavorite, any other value
                                    // shows Favorite, and at the root only Unfavorite appears.
                                    if (fileListContent.favorite_num != 1 && !LocalSetting.RootObjectNum.Equals(_pathView.ObjectNum))
                                    {
                                        item.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        item.Visibility = Visibility.Collapsed;
                                    }
                                    if (UnCheckingOrVirus(fileListContent.virus_result))
                                    {
                                        item.IsEnabled = true;
                                        item.Opacity = 1;
                                    }
                                    else
                                    {
                                        item.IsEnabled = false;
                                        item.Opacity = 0.4;
                                    }
                                    break;
                                case "UnfavoriteCommand":
                                    if (fileListContent.favorite_num == 1 || LocalSetting.RootObjectNum.Equals(_pathView.ObjectNum))
                                    {
                                        item.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        item.Visibility = Visibility.Collapsed;
                                    }
                                    if (UnCheckingOrVirus(fileListContent.virus_result))
                                    {
                                        item.IsEnabled = true;
                                        item.Opacity = 1;
                                    }
                                    else
                                    {
                                        item.IsEnabled = false;
                                        item.Opacity = 0.4;
                                    }
                                    break;
                                case "OfflineCommand":
                                    item.Visibility = Visibility.Visible;
                                    if (UnCheckingOrVirus(fileListContent.virus_result))
                                    {
                                        item.IsEnabled = true;
                                        item.Opacity = 1;
                                    }
                                    else
                                    {
                                        item.IsEnabled = false;
                                        item.Opacity = 0.4;
                                    }
                                    break;
                                case "DownloadLinkCommand":
                                    if (FileTypeEnum.file.ToString().Equals(fileListContent.type))
                                    {
                                        item.Visibility = Visibility.Visible;
                                        {
                                            if (((int)LockStatusEnum.Lock).ToString() == fileListContent.lock_status || 1 == fileListContent.dw_lock || !UnCheckingOrVirus(fileListContent.virus_result))
                                            {
                                                item.IsEnabled = false;
                                                item.Opacity = 0.4;
                                            }
                                            else
                                            {
                                                item.IsEnabled = true;
                                                item.Opacity = 1;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        item.Visibility = Visibility.Collapsed;
                                    }
                                    break;
                                // The info item switches icon and header text between folder and
                                // file, and is always enabled, even for infected rows, matching
                                // FileInfoClick, which does no virus check.
                                case "FileInfoCommand":
                                    if (FileTypeEnum.dir.ToString() == fileListContent.type)
                                    {
                                        PackIcon packIcon = new PackIcon() { Kind = PackIconKind.FolderMove };
                                        item.Icon = packIcon;
                                        item.Header = GetLangResource("FolderInfo");
                                    }
                                    else
                                    {
                                        PackIcon packIcon = new PackIcon() { Kind = PackIconKind.FileDetails };
                                        item.Icon = packIcon;
                                        item.Header = GetLangResource("FileInfo");
                                    }

                                    item.Visibility = Visibility.Visible;
                                    item.IsEnabled = true;
                                    item.Opacity = 1;
                                    break;
                                default:
                                    // Every other item, such as download, tag and version, applies
                                    // only to files. The version item also needs the logged-in
                                    // user's version_flag, and the virus state then decides
                                    // whether a shown item is enabled.
                                    if (FileTypeEnum.file.ToString().Equals(fileListContent.type))
                                    {
                                        if ("VersionCommand".Equals(item.Name))
                                        {
                                            if (!LocalSetting.LoginUserInfo.version_flag)
                                            {
                                                item.Visibility = Visibility.Collapsed;
                                            }
                                            else
                                            {
                                                item.Visibility = Visibility.Visible;
                                                item.IsEnabled = true;
                                                item.Opacity = 1;
                                            }
                                        }
                                        else
                                        {
                                            item.Visibility = Visibility.Visible;
                                            item.IsEnabled = true;
                                            item.Opacity = 1;
                                        }
                                        if (UnCheckingOrVirus(fileListContent.virus_result) || "FileInfoCommand".Equals(item.Name))
                                        {
                                            item.IsEnabled = true;
                                            item.Opacity = 1;
                                        }
                                        else
                                        {
                                            item.IsEnabled = false;
                                            item.Opacity = 0.4;
                                        }
                                    }
                                    else
                                    {
                                        item.Visibility = Visibility.Collapsed;
                                    }
                                    break;
                            }
                        }
                    }
                }
                else if (lv_favorite.SelectedItems.Count > 1)
                {
                    // Counts over the selection drive the group rules below. Example: with two
                    // files, one home and one common, Download link is disabled for the mixed
                    // scopes, Share is hidden because a common row is present, and Unlock is
                    // hidden because a home row is present.
                    int isDirOrDirLink = 0;
                    int isHomeCount = 0;
                    int isCommon = 0;
                    int isLock = 0;
                    int isDown = 0;
                    int isVirus = 0;
                    int collectedCount = 0;
                    foreach (FileListContent fileListContent in lv_favorite.SelectedItems)
                    {
                        if (FileTypeEnum.dir.ToString() == fileListContent.type || FileTypeEnum.shortcut.ToString() == fileListContent.type)
                        {
                            isDirOrDirLink++;
                        }
                        if (FileScopeEnum.home.ToString() == fileListContent.scope)
                        {
                            isHomeCount++;
                        }
                        if (FileScopeEnum.common.ToString() == fileListContent.scope)
                        {
                            isCommon++;
                        }
                        if (((int)LockStatusEnum.Lock).ToString() == fileListContent.lock_status)
                        {
                            isLock++;
                        }
                        if (1 == fileListContent.dw_lock)
                        {
                            isDown++;
                        }
                        if (!UnCheckingOrVirus(fileListContent.virus_result))
                        {
                            isVirus++;
                        }
                        if (fileListContent.favorite_num == 1)
                        {
                            collectedCount++;
                        }
                    }
                    foreach (var item in contextMenu.Items)
                    {
                        MenuItem menuItem = item as MenuItem;
                        if (menuItem.Name == "DownloadLinkCommand")
                        {
                            if (isDirOrDirLink > 0 || isLock > 0 || isDown > 0 || isVirus > 0 || (isHomeCount > 0 && isCommon > 0))
                            {
                                menuItem.IsEnabled = false;
                                menuItem.Opacity = 0.4;
                                menuItem.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                menuItem.IsEnabled = true;
                                menuItem.Opacity = 1;
                                menuItem.Visibility = Visibility.Visible;
                            }
                        }
                        else if (menuItem.Name == "UnfavoriteCommand")
                        {
                            // For a group, Unfavorite appears at the root, or when every selected
                            // row is already a favorite.
                            if (LocalSetting.RootObjectNum.Equals(_pathView.ObjectNum) || collectedCount == lv_favorite.SelectedItems.Count)
                            {
                                menuItem.IsEnabled = true;
                                menuItem.Opacity = 1;
                                menuItem.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                menuItem.Visibility = Visibility.Collapsed;
                            }
                        }
                        else if ("OpenWithCommand" == menuItem.Name || "FavoriteCommand" == menuItem.Name ||
                            "FileInfoCommand" == menuItem.Name)
                        {
                            menuItem.Visibility = Visibility.Collapsed;
                        }
                        else if ("MyShareCommand" == menuItem.Name)
                        {
                            if (isCommon > 0)
                            {
                                menuItem.Visibility = Visibility.Collapsed;
                                continue;
                            }
                            else
                            {
                                menuItem.IsEnabled = false;
                                menuItem.Opacity = 0.4;
                                menuItem.Visibility = Visibility.Visible;
                            }
                        }
                        else if ("UnlockCommand" == menuItem.Name)
                        {
                            if (isHomeCount > 0)
                            {
                                menuItem.Visibility = Visibility.Collapsed;
                                continue;
                            }
                            else
                            {
                                menuItem.IsEnabled = false;
                                menuItem.Opacity = 0.4;
                                menuItem.Visibility = Visibility.Visible;
                            }
                        }
                        else
                        {
                            // All remaining items, such as open, download, offline, rename, tag
                            // and version, are shown disabled for a group.
                            menuItem.IsEnabled = false;
                            menuItem.Opacity = 0.4;
                            menuItem.Visibility = Visibility.Visible;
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
        /// Splits the list width over the columns. The first column keeps 38 pixels, and the others
        /// get 39, 16, 16, 15 and 14 percent of the rest, which adds up to 100. Example: 1038
        /// pixels leaves 1000 to share, giving 390, 160, 160, 150 and 140. A list narrower than 38
        /// pixels gives the other columns zero width.
        /// </summary>
        private void Lv_favorite_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                GridView gridView = lv_favorite.View as GridView;
                double width = lv_favorite.ActualWidth - 38;
                if (width < 0)
                {
                    width = 0;
                }
                for (int i = 0; i < gridView.Columns.Count; i++)
                {
                    switch (i)
                    {
                        case 0:
                            gridView.Columns[i].Width = 38;
                            break;
                        case 1:
                            gridView.Columns[i].Width = width * 0.39;
                            break;
                        case 2:
                            gridView.Columns[i].Width = width * 0.16;
                            break;
                        case 3:
                            gridView.Columns[i].Width = width * 0.16;
                            break;
                        case 4:
                            gridView.Columns[i].Width = width * 0.15;
                            break;
                        case 5:
                            gridView.Columns[i].Width = width * 0.14;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 双击项打开文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Selects the row under the mouse and opens it through OpenClick, refusing locked rows
            // first. The event is marked handled in every case, even after an exception.
            try
            {
                FileListContent fileListContent = ((ListViewItem)sender).DataContext as FileListContent;
                lv_favorite.SelectedItem = fileListContent;
                if (((int)LockStatusEnum.Lock).ToString() == fileListContent.lock_status || 1 == fileListContent.dw_lock)
                {
                    LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_Locked"), true, 3000);
                    return;
                }
                if (fileListContent != null)
                {
                    OpenClick(sender);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            e.Handled = true;
        }

        /// <summary>
        /// 文件名编辑
        /// </summary>
        /// <param name="fileListContent"></param>
        private async void RenameFileView(FileListContent fileListContent)
        {
            // Sends the new name held in EditFileName to the server; _isOperating drops a second
            // submit while a request is pending. A reply with file info updates the row in place
            // and leaves edit mode. A reply without file info, or no reply at all, reloads the
            // whole list. A refusal shows the message and keeps the row in edit mode.
            if (_isOperating)
            {
                return;
            }
            _isOperating = true;
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);
                FilesFoldersNameResultModel filesFoldersNameResultModel = await Task.Factory.StartNew(() =>
                {
                    return APIFunc.RenameFile(_pathView.PathData, fileListContent, fileListContent.scope, FileScopeEnum.favorite.ToString());
                });
                if (filesFoldersNameResultModel != null && filesFoldersNameResultModel.access_status != null)
                {
                    if (filesFoldersNameResultModel.access_status.success)
                    {
                        if (filesFoldersNameResultModel.fileinfo != null)
                        {
                            fileListContent.name = filesFoldersNameResultModel.fileinfo.name;
                            fileListContent.extension = filesFoldersNameResultModel.fileinfo.extension;
                            fileListContent.update_time = filesFoldersNameResultModel.fileinfo.update_time;
                            fileListContent.EditNameTag = 0;
                            fileListContent.EditFileName = "";
                            LocalSetting.ToastMessageShow(this.FindResource("Msg_Saved").ToString(), false, 3000);
                            lv_favorite.Items.Refresh();
                            // The current folder's tree node is refreshed as well; see TryRefresh.
                            TryRefresh(LocalSetting.MainWind.tvi_Favorite, _pathView);
                        }
                        else
                        {
                            RefreshClick(null);
                        }
                    }
                    else
                    {
                        LocalSetting.ToastMessageShow(filesFoldersNameResultModel.access_status.message, true, 3000);
                    }
                }
                else
                {
                    RefreshClick(null);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                _isOperating = false;
                LocalSetting.CloseWaiting(tagShow);
            }
        }

        /// <summary>
        /// 获取游标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_fileNameEdit_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Selects the whole text and focuses the editor whenever it becomes visible.
            // e.NewValue is a boxed bool, which is why true.Equals is used.
            try
            {
                if (true.Equals(e.NewValue))
                {
                    TextBox textBox = sender as TextBox;
                    textBox.SelectAll();
                    textBox.Focus();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 获取游标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_fileNameEdit_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (((TextBox)sender).Visibility == Visibility.Visible)
                {
                    ((TextBox)sender).Focus();
                    ((TextBox)sender).SelectAll();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 释放文本框焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_fileNameEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving a rename editor cancels the edit: the row leaves edit mode and the typed
            // text is discarded, so a name is saved only by Enter or the confirm button. A text
            // box without a Tag reloads the list instead.
            try
            {
                TextBox textBox = sender as TextBox;
                // textbox重命名
                if (textBox.Tag != null && !string.IsNullOrEmpty(textBox.Tag.ToString()))
                {
                    ListViewItem listViewItem = CommonUtils.FindVisualParent<ListViewItem>(textBox);
                    if (listViewItem != null)
                    {
                        FileListContent fileListContent = listViewItem.DataContext as FileListContent;
                        if (fileListContent != null && textBox.Visibility == Visibility.Visible)
                        {
                            fileListContent.EditNameTag = 0;
                            textBox.Text = "";
                        }
                    }
                }
                else
                {
                    RefreshClick(null);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 回车键释放文本框焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_fileNameEdit_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Enter acts on the selected row, not on the row that owns the text box. The typed
                // name plus the row's extension, with a dot added if missing, is compared with the
                // current name. For the name "report.pdf" with extension "pdf", typing "report"
                // just leaves edit mode, and typing "summary" sends "summary" as the new name.
                // Blank input cancels.
                if (e.Key == Key.Enter)
                {
                    TextBox textBox = sender as TextBox;
                    // textbox重命名
                    if (textBox.Tag != null && !string.IsNullOrEmpty(textBox.Tag.ToString()))
                    {
                        FileListContent fileListContent = lv_favorite.SelectedItem as FileListContent;
                        if (fileListContent != null)
                        {
                            if (!string.IsNullOrEmpty(textBox.Text.ToString().Trim()))
                            {
                                string ext = fileListContent.extension ?? "";
                                if (!string.IsNullOrEmpty(ext) && !ext.StartsWith("."))
                                {
                                    ext = "." + ext;
                                }
                                if (fileListContent.name == (textBox.Text.ToString().Trim() + ext).Trim())
                                {
                                    fileListContent.EditNameTag = 0;
                                    textBox.Text = "";
                                }
                                else
                                {
                                    fileListContent.EditFileName = textBox.Text.ToString().Trim();
                                    RenameFileView(fileListContent);
                                }
                            }
                            else
                            {
                                fileListContent.EditNameTag = 0;
                                textBox.Text = "";
                            }
                        }
                    }
                    else
                    {
                        RefreshClick(null);
                    }
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 编辑确认
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_editConfirm_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Works like Enter in Txt_fileNameEdit_KeyDown, but takes the row from the button's
            // own ListViewItem and requires EditNameTag 2.
            try
            {
                ListViewItem listViewItem = CommonUtils.FindVisualParent<ListViewItem>((Button)sender);
                if (listViewItem != null)
                {
                    FileListContent fileListContent = listViewItem.DataContext as FileListContent;
                    if (fileListContent != null && fileListContent.EditNameTag == 2)
                    {
                        TextBox textBox = CommonUtils.GetChildObject<TextBox>(listViewItem, "");
                        if (textBox != null)
                        {
                            if (!string.IsNullOrEmpty(textBox.Text.ToString().Trim()))
                            {
                                string ext = fileListContent.extension ?? "";
                                if (!string.IsNullOrEmpty(ext) && !ext.StartsWith("."))
                                {
                                    ext = "." + ext;
                                }
                                if (fileListContent.name == (textBox.Text.ToString().Trim() + ext).Trim())
                                {
                                    fileListContent.EditNameTag = 0;
                                    textBox.Text = "";
                                }
                                else
                                {
                                    fileListContent.EditFileName = textBox.Text.ToString().Trim();
                                    RenameFileView(fileListContent);
                                }
                            }
                            else
                            {
                                fileListContent.EditNameTag = 0;
                                textBox.Text = "";
                            }
                        }
                    }
                }
                e.Handled = true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 编辑取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_editCancel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Cancel leaves edit mode and forgets the typed name; the server is not called.
            try
            {
                ListViewItem listViewItem = CommonUtils.FindVisualParent<ListViewItem>((Button)sender);
                if (listViewItem != null)
                {
                    FileListContent fileListContent = listViewItem.DataContext as FileListContent;
                    if (fileListContent != null && fileListContent.EditNameTag == 2)
                    {
                        fileListContent.EditNameTag = 0;
                        fileListContent.EditFileName = "";
                    }
                }
                e.Handled = true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Sends a favorite or unfavorite request for the rows that have an object number other
        /// than NewFileObj, using the first row's scope for all of them. At the root a success
        /// reloads the list. Elsewhere each sent row's favorite_num is set to 1 or 0 locally and
        /// the list is redrawn, so the context menu offers the opposite action next time.
        /// </summary>
        private async void FavoriteFile(List<FileListContent> fileList, string favoriteCommand)
        {
            List<FavoriteFileList> favoriteFileLists = new List<FavoriteFileList>();
            foreach (var file in fileList)
            {
                if (!string.IsNullOrEmpty(file.object_num) && file.object_num != LocalSetting.NewFileObj)
                {
                    FavoriteFileList favoriteFile = new FavoriteFileList()
                    {
                        scope = file.scope,
                        object_num = file.object_num,
                        object_name = file.name,
                        type = file.type
                    };
                    favoriteFileLists.Add(favoriteFile);
                }
            }
            if (favoriteFileLists.Count > 0)
            {
                string tagShow = DateTime.Now.Ticks.ToString();
                try
                {
                    LocalSetting.ShowWaiting(tagShow);
                    ResultAccessStatus resultAccessStatus;
                    if ("FavoriteCommand".Equals(favoriteCommand))
                    {
                        resultAccessStatus = await Task.Factory.StartNew(() =>
                        {
                            return APIFunc.FavoriteFile(_pathView.PathData, favoriteFileLists, fileList[0].scope, FileScopeEnum.favorite.ToString());
                        });
                    }
                    else
                    {
                        resultAccessStatus = await Task.Factory.StartNew(() =>
                        {
                            return APIFunc.UnFavoriteFile(_pathView.PathData, favoriteFileLists, fileList[0].scope, FileScopeEnum.favorite.ToString());
                        });
                    }

                    if (resultAccessStatus != null)
                    {
                        if (resultAccessStatus.access_status.success)
                        {
                            LocalSetting.ToastMessageShow(this.FindResource("Msg_Saved").ToString(), false, 3000);
                            // 刷新当前页
                            if (LocalSetting.RootObjectNum.Equals(_pathView.ObjectNum))
                            {
                                RefreshClick(null);
                            }
                            else
                            {
                                foreach (var file in fileList)
                                {
                                    if (!string.IsNullOrEmpty(file.object_num) && file.object_num != LocalSetting.NewFileObj)
                                    {
                                        if ("FavoriteCommand".Equals(favoriteCommand))
                                        {
                                            file.favorite_num = 1;
                                        }
                                        else
                                        {
                                            file.favorite_num = 0;
                                        }
                                    }
                                }
                                lv_favorite.Items.Refresh();
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(resultAccessStatus.access_status.message))
                        {
                            LocalSetting.ToastMessageShow(resultAccessStatus.access_status.message, true, 3000);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex);
                }
                finally
                {
                    LocalSetting.CloseWaiting(tagShow);
                }
            }
        }

        /// <summary>
        /// Selects the tree node that matches a list row. If the favorites node is collapsed, only
        /// that node is selected. At the root, its direct children are searched; in a folder, the
        /// children of the currently selected tree node are searched, and only when that node is
        /// expanded. The work runs through a background task onto the main window's dispatcher.
        /// </summary>
        private async void MainMenuExpand(FileListContent fileListContent)
        {
            await Task.Factory.StartNew(() =>
            {
                try
                {
                    LocalSetting.MainWind.Dispatcher.Invoke(() =>
                    {
                        if (!LocalSetting.MainWind.tvi_Favorite.IsExpanded)
                        {
                            _isRefresh = false;
                            LocalSetting.MainWind.tvi_Favorite.IsSelected = true;
                            _isRefresh = true;
                        }
                        else
                        {
                            if (LocalSetting.RootObjectNum.Equals(_pathView.ObjectNum))
                            {
                                TreeViewItemSelect(LocalSetting.MainWind.tvi_Favorite, fileListContent.object_num, fileListContent.scope);
                            }
                            else
                            {
                                if ((LocalSetting.MainWind.tv_Menu.SelectedItem as TreeViewItem).IsExpanded)
                                {
                                    TreeViewItemSelect(LocalSetting.MainWind.tv_Menu.SelectedItem, fileListContent.object_num, fileListContent.scope);
                                }
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex);
                }
            });
        }

        /// <summary>
        /// Selects the first direct child of obj whose number equals key, whose scope equals
        /// target, and whose display path equals that of the folder on screen; grandchildren are
        /// not searched.
        /// </summary>
        private void TreeViewItemSelect(Object obj, string key, string target)
        {
            TreeViewItem treeViewItem = obj as TreeViewItem;
            if (treeViewItem != null && treeViewItem.Items.Count > 0)
            {
                foreach (TreeViewItem subItem in treeViewItem.Items)
                {
                    PathViewModel pathView = subItem.DataContext as PathViewModel;
                    if (pathView != null && _pathView.PathData != null && _pathView.PathData.show_path_num != null && pathView.PathData != null && pathView.PathData.show_path_num != null
                        && pathView.ObjectNum.Equals(key) && pathView.Target.Equals(target) && _pathView.PathData.show_path_num.SequenceEqual(pathView.PathData.show_path_num))
                    {
                        _isRefresh = false;
                        subItem.IsSelected = true;
                        _isRefresh = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 项移动实现拖拽功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListViewItem_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Starts a drag of the selected rows out of the list by dragging an empty temporary
            // file as a file drop. Where that file lands decides what is downloaded: into a folder
            // reported by FileDDWatcher, or into the offline cache when the drop hit the offline
            // area. DoDragDrop blocks until the drop ends, so everything after it runs once per
            // drag.
            try
            {
                if (!_isDragMoving)
                {
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        try
                        {
                            _isDragMoving = true;

                            // 是否有文件重命名
                            List<FileListContent> fileListEditNames = _fileListData.Where(x => x.EditNameTag != 0).ToList();
                            // No drag starts while any row is in rename mode.
                            if (fileListEditNames != null && fileListEditNames.Count > 0)
                            {
                                return;
                            }

                            ListViewItem dragSource = sender as ListViewItem;
                            if (dragSource != null)
                            {
                                FileListContent fileListContent = dragSource.DataContext as FileListContent;
                                if (fileListContent == null || fileListContent.EditNameTag > 0)
                                {
                                    return;
                                }
                                // The row under the mouse joins the selection, so pressing on an
                                // unselected row drags it together with the rows already selected.
                                if (!lv_favorite.SelectedItems.Contains(fileListContent))
                                {
                                    lv_favorite.SelectedItems.Add(fileListContent);
                                }
                                IList fileLists = lv_favorite.SelectedItems;
                                if (fileLists != null && fileLists.Count > 0)
                                {
                                    _fileListsMove.Clear();
                                    foreach (FileListContent file in fileLists)
                                    {
                                        if (!LocalSetting.NewFileObj.Equals(file.object_num))
                                        {
                                            _fileListsMove.Add(file);
                                        }
                                    }
                                    // 排序
                                    SortFileListsMove(_fileListsMove);
                                    // 下载到本地临时路径
                                    if (_fileListsMove != null && _fileListsMove.Count > 0)
                                    {
                                        // 拖拽临时文件夹
                                        string dragFileTempPath = Path.Combine(LocalSetting.LocalFileCache, LocalSetting.DownloadTempDir);
                                        // The temp folder under the local file cache is created if
                                        // needed before the temporary file goes into it.
                                        CommonUtils.CreateDirectory(dragFileTempPath);
                                        // The tick count gives each drag its own placeholder name,
                                        // e.g. tordaza_<ticks>_download.tmp, and the watcher
                                        // is started on exactly that name.
                                        string dragFileTempName = "tordaza_" + DateTime.Now.Ticks.ToString() + "_download.tmp";
                                        _dragFileTemp = Path.Combine(dragFileTempPath, dragFileTempName);
                                        // 拖拽释放触发下载临时文件
                                        File.Create(_dragFileTemp).Close();
                                        // StartWatcher is called before DoDragDrop, and
                                        // StopWatcher only after GetTempFilePath, so the whole
                                        // drop lies inside the watched period.
                                        FileDDWatcher.Instance.StartWatcher(dragFileTempName);
                                        string[] dragObj = new string[] { _dragFileTemp };
                                        DataObject data = new DataObject(DataFormats.FileDrop, dragObj);
                                        // Move is the only effect offered to the drop target.
                                        DragDrop.DoDragDrop(lv_favorite, data, DragDropEffects.Move);

                                        // dragdrop 返回空字符串后，开始判断临时文件是否变更
                                        string[] tempFilePath = FileDDWatcher.Instance.GetTempFilePath();
                                        FileDDWatcher.Instance.StopWatcher();
                                        // Shortcuts are left out of the download, and the copy of
                                        // the temporary file found at the drop place is deleted
                                        // once the download has been started.
                                        if (tempFilePath != null && tempFilePath.Length > 0)
                                        {
                                            int number = tempFilePath.Length;
                                            try
                                            {
                                                List<FileListContent> fileListsNew = _fileListsMove.Where(x => x.type != FileTypeEnum.shortcut.ToString()).ToList();
                                                if (fileListsNew != null && fileListsNew.Count > 0)
                                                {
                                                    // When several paths are reported, the last one
                                                    // decides the destination folder.
                                                    FileInfo fileInfo = new FileInfo(tempFilePath[number - 1]);
                                                    DownloadFiles(fileListsNew, _pathView.PathData, fileInfo.DirectoryName);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                LocalSetting.ToastMessageShow(ex.Message, true, 3000);
                                            }
                                            CommonUtils.DeleteFile(tempFilePath[number - 1]);
                                        }
                                        else
                                        {
                                            // 拖拽到离线页面
                                            if (_dragFileTemp == LocalSetting.MainWind._dragFileTemp && int.TryParse(LocalSetting.MainWind.OfflineFolderKey, out int offlineFolderKey))
                                            {
                                                try
                                                {
                                                    // No file landed, but the main window holds this
                                                    // same temporary path and a numeric offline folder
                                                    // key, so the rows go to that offline folder,
                                                    // shortcuts excepted.
                                                    List<FileListContent> fileListsNew = _fileListsMove.Where(x => x.type != FileTypeEnum.shortcut.ToString()).ToList();
                                                    if (fileListsNew != null && fileListsNew.Count > 0)
                                                    {
                                                        // 判断数量是否超过限制
                                                        if (SQLiteUtil.GetTbOfflineFileCount(-1, LocalSetting.OfflineKeyUser, offlineFolderKey, "", "", "", "") + fileListsNew.Count > 1000)
                                                        {
                                                            // Refused when existing entries plus dragged rows
                                                            // would exceed 1000, e.g. 995 present plus 6
                                                            // dragged.
                                                            LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_UploadLimit"), true, 3000);
                                                            return;
                                                        }
                                                        // 相同目录下文件重名
                                                        DataTable table = SQLiteUtil.GetTbOfflineFile(-1, LocalSetting.OfflineKeyUser, offlineFolderKey, "", "", "", "", 0, 0);
                                                        if (table != null && table.Rows.Count > 0)
                                                        {
                                                            // 名称统一转为小写比较
                                                            foreach (DataRow dr in table.Rows)
                                                            {
                                                                // Names are lowercased in the returned DataTable
                                                                // only, so the Select filters below compare names
                                                                // without regard to case.
                                                                dr["local_name"] = dr["local_name"].ToString().ToLower();
                                                            }
                                                            table.AcceptChanges();
                                                            string changedNames = "";
                                                            foreach (FileListContent file in fileListsNew)
                                                            {
                                                                file.EditFileName = "";
                                                                // Single quotes are doubled for the DataTable.Select
                                                                // filter syntax, e.g. "O'Neil.txt" becomes
                                                                // "o''neil.txt".
                                                                string fileName = file.name.ToLower().Replace("'", "''");
                                                                // 与文件夹重名
                                                                if (FileTypeEnum.dir.ToString() == file.type)
                                                                {
                                                                    // A folder may not share its name with anything
                                                                    // already in the target folder.
                                                                    if (table.Select(string.Format("local_name = '{0}'", fileName)).Length > 0)
                                                                    {
                                                                        LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Offline_NameExisted"), true, 3000);
                                                                        return;
                                                                    }
                                                                    continue;
                                                                }

                                                                if (FileTypeEnum.file.ToString() == file.type)
                                                                {
                                                                    // A file already stored there with the same number,
                                                                    // scope and type is updated rather than added. It
                                                                    // may keep its own name and conflicts only with
                                                                    // other entries, and its key_file travels in
                                                                    // EditFileName to DownloadOfflineSubFiles. Such
                                                                    // entries in a changed state are collected for one
                                                                    // confirmation.
                                                                    DataRow[] dataRows = table.Select(string.Format("object_num = '{0}' and scope = '{1}' and type = '{2}'", file.object_num, file.scope, file.type));
                                                                    // 完整路径下匹配文件名
                                                                    if (dataRows != null && dataRows.Length > 0)
                                                                    {
                                                                        // 与其他文件重名
                                                                        if (table.Select(string.Format("local_name = '{0}' and (object_num <> '{1}' or scope <> '{2}' or type <> '{3}')"
                                                                            , fileName, file.object_num, file.scope, file.type)).Length > 0)
                                                                        {
                                                                            LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Offline_NameExisted"), true, 3000);
                                                                            return;
                                                                        }
                                                                        file.EditFileName = dataRows[0]["key_file"].ToString();
                                                                        // 本地状态
                                                                        if (((int)OfflineChangeStatusEnum.LocalChanged).ToString() == dataRows[0]["change_status"].ToString() || ((int)OfflineChangeStatusEnum.AllChanged).ToString() == dataRows[0]["change_status"].ToString())
                                                                        {
                                                                            changedNames += dataRows[0]["local_name"].ToString() + "\n";
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // 离线文件与文件夹重名
                                                                        if (table.Select(string.Format("local_name = '{0}'", fileName)).Length > 0)
                                                                        {
                                                                            LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Offline_NameExisted"), true, 3000);
                                                                            return;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            // 本地变更提示
                                                            if (!string.IsNullOrEmpty(changedNames) && !LocalSetting.MessageBoxCustomShow(LocalSetting.MainWind, changedNames + LocalSetting.GetLanguageResources("Offline_LocalChangedTip"), "", View.WinView.MessageBoxButtonEnum.None, LocalSetting.GetLanguageResources("Btn_Msg_OK"), LocalSetting.GetLanguageResources("Btn_Msg_Cancel")))
                                                            {
                                                                return;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // An empty target folder has nothing to update, so
                                                            // every row starts as a new record.
                                                            foreach (FileListContent file in fileListsNew)
                                                            {
                                                                file.EditFileName = "";
                                                            }
                                                        }
                                                        // 文件夹创建
                                                        FilePath filePath = new FilePath()
                                                        {
                                                            path_num = _pathView.PathData?.path_num,
                                                            path_name = _pathView.PathData?.path_name,
                                                            show_path_num = _pathView.PathData?.show_path_num,
                                                            show_path_name = _pathView.PathData?.show_path_name
                                                        };
                                                        // A separate FilePath is built, so the walk keeps
                                                        // this folder's path even if the next load replaces
                                                        // _pathView.PathData.
                                                        DownloadOfflineFiles(fileListsNew, filePath, offlineFolderKey);
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    LocalSetting.ToastMessageShow(ex.Message, true, 3000);
                                                }
                                            }
                                        }
                                        // 删除临时文件
                                        CommonUtils.DeleteFile(_dragFileTemp);
                                    }
                                }
                            }
                            e.Handled = true;
                        }
                        catch (Exception ex)
                        {
                            LogUtil.Error(ex);
                        }
                        finally
                        {
                            // Runs on every exit, including the early returns, so the next mouse
                            // move can start a new drag.
                            _dragFileTemp = "";
                            _isDragMoving = false;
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
        /// 排序文件集合
        /// </summary>
        /// <param name="fileLists"></param>
        private void SortFileListsMove(List<FileListContent> fileLists)
        {
            // Orders dragged rows like the list. The result is written to _fileListsMove rather
            // than to fileLists, which works because the drag handler passes that field itself.
            // Name, size and update time sort directly. The location column sorts by scope at the
            // root and by the shown label elsewhere. Any other property, such as expire_date,
            // keeps the selection order, and fewer than two rows are left alone.
            try
            {
                if (fileLists == null || fileLists.Count <= 1)
                {
                    return;
                }
                if (_sortDescription != null && !string.IsNullOrEmpty(_sortDescription.PropertyName))
                {
                    if (_sortDescription.Direction == ListSortDirection.Ascending)
                    {
                        if ("update_time" == _sortDescription.PropertyName)
                        {
                            _fileListsMove = fileLists.OrderBy(x => x.update_time).ToList();
                        }
                        else if ("name" == _sortDescription.PropertyName)
                        {
                            _fileListsMove = fileLists.OrderBy(x => x.name).ToList();
                        }
                        else if ("size" == _sortDescription.PropertyName)
                        {
                            _fileListsMove = fileLists.OrderBy(x => x.size).ToList();
                        }
                        else if ("fileLocation" == _sortDescription.PropertyName)
                        {
                            if (LocalSetting.RootObjectNum.Equals(_pathView.ObjectNum))
                            {
                                _fileListsMove = fileLists.OrderBy(x => x.scope).ToList();
                            }
                            else
                            {
                                _fileListsMove = fileLists.OrderBy(x => x.fileLocation).ToList();
                            }
                        }
                    }
                    else
                    {
                        if ("update_time" == _sortDescription.PropertyName)
                        {
                            _fileListsMove = fileLists.OrderByDescending(x => x.update_time).ToList();
                        }
                        else if ("name" == _sortDescription.PropertyName)
                        {
                            _fileListsMove = fileLists.OrderByDescending(x => x.name).ToList();
                        }
                        else if ("size" == _sortDescription.PropertyName)
                        {
                            _fileListsMove = fileLists.OrderByDescending(x => x.size).ToList();
                        }
                        else if ("fileLocation" == _sortDescription.PropertyName)
                        {
                            if (LocalSetting.RootObjectNum.Equals(_pathView.ObjectNum))
                            {
                                _fileListsMove = fileLists.OrderByDescending(x => x.scope).ToList();
                            }
                            else
                            {
                                _fileListsMove = fileLists.OrderByDescending(x => x.fileLocation).ToList();
                            }
                        }
                    }
                }
                else
                {
                    // Without a header sort the rows end up ordered by type, descending. OrderBy
                    // is a stable sort, so rows of equal type keep the newest-first order of the
                    // first pass: shortcuts, then files, then folders, newest first within each
                    // group.
                    _fileListsMove = fileLists.OrderByDescending(x => x.update_time).OrderByDescending(x => x.type).ToList();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 取得文件(文件夹)大小合计
        /// </summary>
        /// <param name="fileLists"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private long GetSumFileSize(List<FileListContent> fileLists, FilePath filePath)
        {
            // Adds up the bytes to download: file sizes directly, and folders by listing their
            // contents from the server and recursing with the returned path. Example: a 100-byte
            // file plus a folder holding files of 30 and 20 bytes totals 150. A refused or missing
            // listing shows a toast on the UI thread and returns -1, which each level passes
            // straight up. Shortcuts add nothing.
            long fileSize = 0;
            try
            {
                foreach (FileListContent fileListContent in fileLists)
                {
                    if (FileTypeEnum.file.ToString() == fileListContent.type)
                    {
                        fileSize += (long)fileListContent.size;
                    }
                    if (FileTypeEnum.dir.ToString() == fileListContent.type)
                    {
                        FilelistRequestModel filelistRequest = new FilelistRequestModel()
                        {
                            target = fileListContent.scope,
                            path_num = filePath.path_num,
                            path_name = filePath.path_name,
                            object_num = fileListContent.object_num,
                            object_name = fileListContent.name,
                            branch = FileScopeEnum.favorite.ToString(),
                            need_thumbnail = true,
                            show_path_num = filePath.show_path_num,
                            show_path_name = filePath.show_path_name,
                            rows = 0
                        };
                        FilelistResultModel filelistResult = APIFunc.GetFilelist(filelistRequest);
                        if (filelistResult != null)
                        {
                            if (filelistResult.access_status.success)
                            {
                                if (filelistResult.filelist != null && filelistResult.filelist.content != null && filelistResult.filelist.content.Count > 0)
                                {
                                    // The recursive call uses the reply's path, so each deeper
                                    // listing is requested with its own parent path.
                                    long size = GetSumFileSize(filelistResult.filelist.content, filelistResult.path);
                                    if (size == -1)
                                    {
                                        return -1;
                                    }
                                    else
                                    {
                                        fileSize += size;
                                    }
                                }
                            }
                            else
                            {
                                LocalSetting.MainWind.Dispatcher.Invoke(new Action(delegate
                                {
                                    LocalSetting.ToastMessageShow(filelistResult.access_status.message, true, 3000);
                                }));
                                return -1;
                            }
                        }
                        else
                        {
                            LocalSetting.MainWind.Dispatcher.Invoke(new Action(delegate
                            {
                                LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_Error"), true, 3000);
                            }));
                            return -1;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return fileSize;
        }

        private async void DownloadFiles(List<FileListContent> fileLists, FilePath filePath, string destPath)
        {
            // Downloads dropped rows into destPath once ISDiskSpaceSufficient accepts their summed
            // size for that path; a -1 sum means a listing already failed and was reported.
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);
                CommonUtils.DoEvents();
                long downloadSize = await Task.Factory.StartNew(() =>
                {
                    return GetSumFileSize(fileLists, filePath);
                });
                if (downloadSize == -1)
                {
                    return;
                }

                // 磁盘容量是否足够
                if (!LocalSetting.ISDiskSpaceSufficient(downloadSize, destPath))
                {
                    LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_DiskSpace"), true, 3000);
                    return;
                }
                await Task.Factory.StartNew(() =>
                {
                    DownloadAllSubFiles(fileLists, filePath, destPath);
                });
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                LocalSetting.CloseWaiting(tagShow);
            }
        }

        /// <summary>
        /// Mirrors the server tree under destPath: files are downloaded into the current local
        /// folder, and each folder becomes a subfolder named after it. Example: a folder "Docs"
        /// holding "a.txt", dropped on C:\Out, downloads a.txt into C:\Out\Docs. A folder that is
        /// empty or cannot be listed is created empty.
        /// </summary>
        private void DownloadAllSubFiles(List<FileListContent> fileLists, FilePath filePath, string destPath)
        {
            try
            {
                foreach (FileListContent fileListContent in fileLists)
                {
                    if (FileTypeEnum.file.ToString() == fileListContent.type)
                    {
                        LocalSetting.DownloadFile(fileListContent, fileListContent.name, filePath, fileListContent.scope, destPath, FileScopeEnum.favorite.ToString(), "", null);
                    }
                    if (FileTypeEnum.dir.ToString() == fileListContent.type)
                    {
                        string destPathNext = Path.Combine(destPath, fileListContent.name);
                        FilelistRequestModel filelistRequest = new FilelistRequestModel()
                        {
                            target = fileListContent.scope,
                            path_num = filePath.path_num,
                            path_name = filePath.path_name,
                            object_num = fileListContent.object_num,
                            object_name = fileListContent.name,
                            branch = FileScopeEnum.favorite.ToString(),
                            need_thumbnail = true,
                            show_path_num = filePath.show_path_num,
                            show_path_name = filePath.show_path_name,
                            rows = 0
                        };
                        FilelistResultModel filelistResult = APIFunc.GetFilelist(filelistRequest);
                        if (filelistResult != null && filelistResult.filelist != null && filelistResult.filelist.content != null && filelistResult.filelist.content.Count > 0)
                        {
                            DownloadAllSubFiles(filelistResult.filelist.content, filelistResult.path, destPathNext);
                        }
                        else
                        {
                            CommonUtils.CreateDirectory(destPathNext);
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
        /// Drag-and-drop counterpart of the five-argument overload; it first resolves the target
        /// folder's local path from its database record. Example: a record with local_path_num "4",
        /// key_file 7, local_path_name "/A/" and local_name "B" gives the path number "4,7" and the
        /// path name "/A/B/". The root key uses the root number and "/".
        /// </summary>
        private async void DownloadOfflineFiles(List<FileListContent> fileLists, FilePath filePathOnline, int folderKey)
        {
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);
                LocalSetting.ShowContentCover();
                CommonUtils.DoEvents();
                long downloadSize = await Task.Factory.StartNew(() =>
                {
                    return GetSumFileSize(fileLists, filePathOnline);
                });
                if (downloadSize == -1)
                {
                    return;
                }

                // 磁盘容量是否足够
                if (!LocalSetting.ISCacheDiskSpaceSufficient(downloadSize))
                {
                    LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_DiskSpace"), true, 3000);
                    return;
                }

                string localPathNum = LocalSetting.RootObjectNum;
                string localPathName = "/";
                // folderKey is compared as text with the root number, so the root offline folder
                // needs no database lookup.
                if (folderKey.ToString() != LocalSetting.RootObjectNum)
                {
                    DataTable table = SQLiteUtil.GetTbOfflineFile(folderKey, LocalSetting.OfflineKeyUser, -1, "", "", "", "", 0, 0);
                    if (table != null && table.Rows.Count > 0)
                    {
                        localPathNum = table.Rows[0]["local_path_num"].ToString() + "," + table.Rows[0]["key_file"].ToString();
                        localPathName = table.Rows[0]["local_path_name"].ToString() + table.Rows[0]["local_name"].ToString() + "/";
                    }
                    else
                    {
                        // Without a folder record, the offline tree node is collapsed and expanded
                        // again and nothing is downloaded.
                        LocalSetting.MainWind.Dispatcher.Invoke(() =>
                        {
                            LocalSetting.MainWind.tvi_Offline.IsExpanded = false;
                            LocalSetting.MainWind.tvi_Offline.IsExpanded = true;
                        });
                        return;
                    }
                }

                await Task.Factory.StartNew(() =>
                {
                    DownloadOfflineSubFiles(fileLists, filePathOnline, folderKey, localPathNum, localPathName);
                });

                LocalSetting.MainWind.Dispatcher.Invoke(() =>
                {
                    LocalSetting.MainWind.TryRefreshOfflineItem(LocalSetting.MainWind.tvi_Offline, folderKey.ToString());
                });
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                LocalSetting.CloseWaiting(tagShow);
                LocalSetting.CloseContentCover();
            }
        }

        /// <summary>
        /// 下载多文件（文件夹）时，遍历当前文件夹并下载
        /// </summary>
        /// <param name="fileLists"></param>
        /// <param name="filePathOnline"></param>
        /// <param name="folderKey"></param>
        /// <param name="localPathNum"></param>
        /// <param name="localPathName"></param>
        private void DownloadOfflineSubFiles(List<FileListContent> fileLists, FilePath filePathOnline, int folderKey, string localPathNum, string localPathName)
        {
            // Creates or updates one offline record per row and downloads it, walking folders
            // depth-first. A file whose EditFileName holds a numeric key, as set by the drag
            // handler, updates that existing record; every other row gets a new record under
            // folderKey. Folders are registered by CreateOfflineFolder, and their contents
            // continue with the new folder's key and extended local path.
            try
            {
                // The online parent path is stored comma-joined, e.g. {"3","12"} as "3,12"; a null
                // array gives an empty string.
                string filePath_pathNum = "";
                if (filePathOnline.path_num != null)
                {
                    filePath_pathNum = string.Join(",", filePathOnline.path_num);
                }
                string filePath_pathName = filePathOnline.path_name;
                foreach (FileListContent fileListContent in fileLists)
                {
                    OfflineFileInfoModel offlineFileInfo = null;
                    if (FileTypeEnum.file.ToString() == fileListContent.type && !string.IsNullOrEmpty(fileListContent.EditFileName) && int.TryParse(fileListContent.EditFileName, out int keyFile))
                    {
                        DataTable dt = SQLiteUtil.GetTbOfflineFile(keyFile, LocalSetting.OfflineKeyUser, -1, "", "", "", "", 0, 0);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            offlineFileInfo = SQLiteUtil.GetOfflineFileInfoModel(dt.Rows[0]);
                        }
                    }
                    if (offlineFileInfo == null)
                    {
                        // A new record is keyed with NewFileObj parsed as an integer and parented
                        // to folderKey, and its local name starts as the server name.
                        offlineFileInfo = LocalSetting.GetNewOfflineFileInfoModel(int.Parse(LocalSetting.NewFileObj), folderKey);
                        offlineFileInfo.local_name = fileListContent.name;
                    }
                    // Every record, reused or new, is given the local path of the folder being
                    // filled.
                    offlineFileInfo.local_path_num = localPathNum;
                    offlineFileInfo.local_path_name = localPathName;

                    offlineFileInfo.local_update_time = fileListContent.update_time;
                    offlineFileInfo.local_size = (long)fileListContent.size;
                    offlineFileInfo.download_time = CommonUtils.GetNowString("yyyy-MM-dd HH:mm:ss");

                    offlineFileInfo.name = fileListContent.name;
                    offlineFileInfo.object_num = fileListContent.object_num;
                    offlineFileInfo.type = fileListContent.type;
                    offlineFileInfo.size = (long)fileListContent.size;
                    offlineFileInfo.update_time = fileListContent.update_time;
                    offlineFileInfo.access = fileListContent.access.ToString();
                    offlineFileInfo.extension = fileListContent.extension;
                    offlineFileInfo.picture_thumbnail = fileListContent.picture_thumbnail;
                    offlineFileInfo.scope = fileListContent.scope;
                    offlineFileInfo.parent_object_num = fileListContent.parent_object_num;
                    offlineFileInfo.video_preview_flag = fileListContent.video_preview_flag;
                    offlineFileInfo.from_user_num = fileListContent.from_user_num;
                    offlineFileInfo.from_user_name = fileListContent.from_user_name;
                    offlineFileInfo.share_flag = fileListContent.share_flag;

                    offlineFileInfo.path_num = filePath_pathNum;
                    offlineFileInfo.path_name = filePath_pathName;
                    if (FileTypeEnum.file.ToString() == fileListContent.type)
                    {
                        // Files are downloaded into the offline folder resolved from
                        // localPathName.
                        string localPath = LocalSetting.GetOfflineFullPath(localPathName, "");
                        LocalSetting.DownloadFile(fileListContent, fileListContent.name, filePathOnline, fileListContent.scope, localPath, FileScopeEnum.favorite.ToString(), "", offlineFileInfo);
                    }
                    if (FileTypeEnum.dir.ToString() == fileListContent.type)
                    {
                        FilelistRequestModel filelistRequest = new FilelistRequestModel()
                        {
                            target = fileListContent.scope,
                            path_num = filePathOnline.path_num,
                            path_name = filePathOnline.path_name,
                            object_num = fileListContent.object_num,
                            object_name = fileListContent.name,
                            branch = FileScopeEnum.favorite.ToString(),
                            need_thumbnail = true,
                            show_path_num = filePathOnline.show_path_num,
                            show_path_name = filePathOnline.show_path_name,
                            rows = 0
                        };
                        FilelistResultModel filelistResult = APIFunc.GetFilelist(filelistRequest);
                        if (filelistResult != null)
                        {
                            if (filelistResult.access_status.success)
                            {
                                // The local folder and its record are made only after the server
                                // listing succeeded, so a refused folder leaves no empty offline
                                // folder.
                                DataTable dt = CreateOfflineFolder(offlineFileInfo);
                                if (dt != null && dt.Rows.Count > 0)
                                {
                                    // The new record's key and local path, e.g. "4,7" and "/A/B/",
                                    // become the parent for the folder's contents.
                                    int keyFolder = int.Parse(dt.Rows[0]["key_file"].ToString());
                                    string local_path_num = dt.Rows[0]["local_path_num"].ToString() + "," + dt.Rows[0]["key_file"].ToString();
                                    string local_path_name = dt.Rows[0]["local_path_name"].ToString() + dt.Rows[0]["local_name"].ToString() + "/";

                                    // An empty server folder still gets its local folder and
                                    // record, but no recursion.
                                    if (keyFolder > 0 && filelistResult.filelist != null && filelistResult.filelist.content != null && filelistResult.filelist.content.Count > 0)
                                    {
                                        DownloadOfflineSubFiles(filelistResult.filelist.content, filelistResult.path, keyFolder, local_path_num, local_path_name);
                                    }
                                }
                            }
                            else
                            {
                                this.Dispatcher.Invoke(new Action(delegate
                                {
                                    LocalSetting.ToastMessageShow(filelistResult.access_status.message, true, 3000);
                                }));
                                // A listing refused by the server shows its message and stops this
                                // level, so the remaining rows of the same list are not processed.
                                break;
                            }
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
        /// 创建离线文件夹并登记
        /// </summary>
        /// <param name="offlineFileInfo"></param>
        /// <returns></returns>
        private DataTable CreateOfflineFolder(OfflineFileInfoModel offlineFileInfo)
        {
            // Creates the local folder for a folder record, treating an existing directory as
            // success, then inserts the record. Returns null when the directory cannot be created,
            // the insert adds no row, or an exception occurs.
            DataTable dt = null;
            try
            {
                bool isCreateFolder = false;
                string localPath = LocalSetting.GetOfflineFullPath(offlineFileInfo.local_path_name, offlineFileInfo.local_name);
                if (!Directory.Exists(localPath))
                {
                    try
                    {
                        Directory.CreateDirectory(localPath);
                        isCreateFolder = true;
                    }
                    catch (Exception ex)
                    {
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            LocalSetting.ToastMessageShow(ex.Message, true, 3000);
                        }));
                    }
                }
                else
                {
                    isCreateFolder = true;
                }
                if (isCreateFolder)
                {
                    if (SQLiteUtil.InsertTbOfflineFile(offlineFileInfo) > 0)
                    {
                        // InsertTbOfflineFile's result is only tested for being above zero. The
                        // row with its key_file is read back by parent key, local path, name and
                        // type.
                        dt = SQLiteUtil.GetTbOfflineFile(-1, LocalSetting.OfflineKeyUser, offlineFileInfo.parent_key, offlineFileInfo.local_path_num, offlineFileInfo.local_path_name, offlineFileInfo.local_name, offlineFileInfo.type, 0, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return dt;
        }
        #endregion

        /// <summary>
        /// 导航路径节点
        /// </summary>
        public class DoublyLinkedListPathNode
        {
            /// <summary>
            /// Key from GetNodeKey; nodes with equal keys count as the same stop for back, forward
            /// and recording.
            /// </summary>
            public string NodeKey { get; set; }
            public PathViewModel PathView { get; set; }
            /// <summary>
            /// Links to the neighbouring history entries. InitNavRecord sets both when it appends,
            /// and replacing NextNode drops the later entries from the chain.
            /// </summary>
            public DoublyLinkedListPathNode PreNode { get; set; }
            public DoublyLinkedListPathNode NextNode { get; set; }
        }
    }
}
