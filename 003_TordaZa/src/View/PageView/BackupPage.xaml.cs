/*
 * Shows backups as a browsable list. The list walks down from regions to generations, branches and
 * users, then into the folders and files of one user's backup, and each level is loaded from the
 * server through APIFunc. InitViewData is the one loader for a location: it fetches the level,
 * fills lv_Backup, updates the paging footer and breadcrumb, stores the location in _pathView and,
 * when asked, appends it to a back/forward history kept as linked nodes compared by GetNodeKey.
 * Search, paging, sorting and refresh all share _searchCondition; a non-empty keyword sends
 * reloads to SearchData instead, until the next location load clears it. Opening a file downloads
 * it to a local cache and opens it read-only, while the download commands save one file, or a
 * selection with whole subfolders listed from the server, to a place the user picks. Page_Loaded
 * must run before the other handlers, as it sets up the search condition and the first history
 * node they rely on.
 */
using Newtonsoft.Json.Linq;
using Prism.Commands;
using TordaZa.Model.Common;
using TordaZa.Model.Parameters;
using TordaZa.Model.WebResult;
using TordaZa.Style.ControlEx;
using TordaZa.Utils;
using TordaZa.Utils.SQLite;
using TordaZa.ViewModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace TordaZa.View.PageView
{
    /// <summary>
    /// BackupPage.xaml 的交互逻辑
    /// </summary>
    public partial class BackupPage : Page
    {
        #region 成员
        /// <summary>
        /// 当前路径
        /// </summary>
        private ViewModel.BackupPathViewModel _pathView = new ViewModel.BackupPathViewModel();

        /// <summary>
        /// 当前节点
        /// </summary>
        private ViewModel.BackupPathViewModel _pathViewNode = new ViewModel.BackupPathViewModel();

        /// <summary>
        /// 当前节点
        /// </summary>
        private DoublyLinkedListPathNode _curPathNode;

        /// <summary>
        /// 是否刷新数据
        /// </summary>
        public bool _isRefresh = true;

        /// <summary>
        /// 移动备份文件列表
        /// </summary>
        private List<FileListContent> _fileListsMove = new List<FileListContent>();

        /// <summary>
        /// 搜索条件
        /// </summary>
        BackupSearchCondition _searchCondition;
        #endregion

        #region 自定义类
        /// <summary>
        /// A history entry: one location and its key, linked both ways so Back and Forward can step
        /// through the locations visited.
        /// </summary>
        public class DoublyLinkedListPathNode
        {
            /// <summary>
            /// Built by GetNodeKey. Two entries with the same key count as the same location, so no
            /// entry is added for a reload, and Back or Forward stays off between them.
            /// </summary>
            public string NodeKey { get; set; }
            /// <summary>
            /// The location that InitViewData reloads when this entry becomes current again.
            /// </summary>
            public BackupPathViewModel PathView { get; set; }
            /// <summary>
            /// Null only at the first entry, which Page_Loaded creates for the starting location.
            /// </summary>
            public DoublyLinkedListPathNode PreNode { get; set; }
            /// <summary>
            /// Overwritten whenever InitNavRecord appends a new location after this entry, so the
            /// old forward chain can no longer be reached.
            /// </summary>
            public DoublyLinkedListPathNode NextNode { get; set; }
        }
        #endregion

        #region public function
        /// <summary>
        /// Takes the location the page opens at. Nothing is loaded here; Page_Loaded starts the
        /// first load once the page and its navigation bar are in place.
        /// </summary>
        public BackupPage(BackupPathViewModel pathView)
        {
            InitializeComponent();
            this._pathViewNode = pathView;
            // Commands are wired to the navigation bar here, before the page is shown, and the
            // list style is chosen from the saved view type.
            InitCommand();
        }
        #endregion

        #region utils function


        /// <summary>
        /// 页面初始化事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Resets the bar, the search condition and the history, then loads the starting
            // location without recording it, because that location already is the first history
            // entry.
            try
            {
                //初始化导航栏路径
                nav_Head.ClearPathBtn();
                nav_Head.btn_PathCopy.Visibility = Visibility.Hidden;
                //按钮初始化
                nav_Head.btn_Back.IsEnabled = false;
                // Forward starts off like Back: the history holds only the starting entry until
                // InitNavRecord adds more.
                nav_Head.btn_Forward.IsEnabled = false;
                //搜索条件初始化
                _searchCondition.Keyword = "";
                // An empty keyword keeps IsSearching false, so reloads take the InitViewData path.
                _searchCondition.Extension = "";
                _searchCondition.SearchScope = "name";
                // Rows per page start from the saved setting; RefreshData takes them from the
                // combo once a choice is made there.
                _searchCondition.PageRowNum = LocalSetting.PageNum;
                _searchCondition.CurrentPageNo = 1;
                //目录排序初始状态设定
                _searchCondition.SortKey = _pathViewNode?.Branch == FileScopeEnum.recycle.ToString() ? "delete_time" : "update_time";
                // Newest first. The key above is delete_time in the recycle branch and update_time
                // elsewhere, and a grid header click changes both later.
                _searchCondition.SortType = "desc";
                //初始化双向链表
                _curPathNode = new DoublyLinkedListPathNode
                {
                    PathView = _pathViewNode,
                    NodeKey = GetNodeKey(_pathViewNode)
                };
                //页面首次加载
                InitViewData(_pathViewNode, false);
                //更改网格式列表选中事件
                this.com_PageDataCount.SelectionChanged += Com_PageDataCount_SelectionChanged;
                // InitViewData yields at its first await, so this one-row placeholder list is set
                // before any loaded list replaces it.
                List<BackupRegionContent> bakRegWork_List = new List<BackupRegionContent>
                {
                    new BackupRegionContent { name = "", backup_region = "" }
                };
                lv_Backup.ItemsSource = bakRegWork_List;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 生成节点key值
        /// </summary>
        /// <param name="pathView"></param>
        /// <returns></returns>
        private string GetNodeKey(BackupPathViewModel pathView)
        {
            // Joins region, generation, branch, target, user and object with '|', then the parent
            // folder numbers with ','. For example, region 1, generation 3, branch b, target t,
            // user u, object 5 and parent path [0, 2] give "1|3|b|t|u|5|0,2". A null field adds
            // nothing between its bars.
            string key = "";
            try
            {
                key = pathView.BackupRegion + "|" + pathView.GenerationNum + "|" + pathView.Branch + "|" + pathView.Target + "|" + pathView.BackupUserNum + "|" + pathView.ObjectNum + "|";
                if (pathView.ParentBackupPathData != null && pathView.ParentBackupPathData.path_num != null)
                {
                    key += string.Join(",", pathView.ParentBackupPathData.path_num);
                }
            }
            catch (Exception ex)
            {
                // On an exception the key built so far is returned; a null pathView gives the
                // empty key.
                LogUtil.Error(ex);
            }
            return key;
        }

        /// <summary>
        /// 搜索中判断
        /// </summary>
        /// <returns>True while the list shows search results (Search stores the keyword and any
        /// location load clears it).</returns>
        private bool IsSearching()
        {
            return !string.IsNullOrEmpty(_searchCondition.Keyword);
        }

        /// <summary>
        /// 复制路径信息
        /// </summary>
        /// <param name="pathView"></param>
        /// <returns>A new view of the same backup (region, generation, branch, user, target) and
        /// the same place, so a derived location never changes the one it came from.</returns>
        private BackupPathViewModel CopyPathView(BackupPathViewModel pathView)
        {
            return new BackupPathViewModel
            {
                BackupPathData = pathView.BackupPathData,
                ParentBackupPathData = pathView.ParentBackupPathData,
                Branch = pathView.Branch,
                Target = pathView.Target,
                BackupRegion = pathView.BackupRegion,
                GenerationNum = pathView.GenerationNum,
                BackupUserNum = pathView.BackupUserNum,
                ObjectNum = pathView.ObjectNum,
                ObjectName = pathView.ObjectName
            };
        }

        /// <summary>
        /// 备份文件下载请求
        /// </summary>
        /// <param name="pathView">The backup the file belongs to.</param>
        /// <returns>A new request per file: the download flow fills in its path and file list.</returns>
        private FilesBackupRequestModel GetFilesBackupRequest(BackupPathViewModel pathView)
        {
            // The model holds the region as a number; a region that is not one is sent as 0.
            int.TryParse(pathView.BackupRegion, out int region);
            return new FilesBackupRequestModel
            {
                target = pathView.Target,
                region = region,
                backup_user_num = pathView.BackupUserNum,
                generation_num = pathView.GenerationNum
            };
        }

        /// <summary>
        /// 路径上各文件夹
        /// </summary>
        /// <param name="pathView"></param>
        /// <returns>One view per folder from the backup's root down to pathView's folder. For
        /// example, path_num [0, A, B] with path_name "/Docs/Work/" gives "/" ([0]), "Docs"
        /// ([0, A]) and "Work" ([0, A, B]). Above the folders (regions to users) it is empty.</returns>
        private List<BackupPathViewModel> GetFolderPathViews(BackupPathViewModel pathView)
        {
            List<BackupPathViewModel> pathViews = new List<BackupPathViewModel>();
            // Region, generation, branch and user levels carry no ObjectNum, and a view without a
            // path has no folders, so both give an empty list.
            if (pathView == null || string.IsNullOrEmpty(pathView.ObjectNum) || pathView.BackupPathData?.path_num == null)
            {
                return pathViews;
            }
            // Splitting "/Docs/Work/" on '/' gives "", "Docs", "Work" and "". Index i of the names
            // then lines up with index i of path_num, and the empty first part stands for the
            // root.
            string[] arrPathName = (pathView.BackupPathData.path_name ?? "").Split('/');
            List<string> listPathNum = new List<string>();
            string labelPathName = "";
            for (int i = 0; i < pathView.BackupPathData.path_num.Length; i++)
            {
                // Built before the current number is added, so it holds only the folders above
                // this one.
                BackupPath parentPath = new BackupPath
                {
                    path_num = listPathNum.ToArray(),
                    path_name = labelPathName
                };
                // The root has no name of its own and shows as "/".
                string pathNameTemp = i == 0 ? "/" : (arrPathName.Length > i ? arrPathName[i] : "");
                listPathNum.Add(pathView.BackupPathData.path_num[i]);
                // Grows by one level per pass: "/" after the root, "/Docs/" after Docs and
                // "/Docs/Work/" after Work. A missing or empty name adds nothing.
                labelPathName += i == 0 ? "/" : (!string.IsNullOrEmpty(pathNameTemp) ? pathNameTemp + "/" : "");

                // Each crumb gets its own copy, so setting its fields never changes _pathView or
                // another crumb.
                BackupPathViewModel childView = CopyPathView(pathView);
                childView.ParentBackupPathData = parentPath;
                childView.BackupPathData = new BackupPath
                {
                    path_num = listPathNum.ToArray(),
                    path_name = labelPathName
                };
                // The crumb's object is the folder's own number, which keeps its key apart from
                // the keys of the crumbs around it.
                childView.ObjectNum = pathView.BackupPathData.path_num[i];
                childView.ObjectName = pathNameTemp;
                pathViews.Add(childView);
            }
            return pathViews;
        }

        /// <summary>
        /// 初始化导航栏路径
        /// </summary>
        /// <param name="pathView"></param>
        private void InitPathView(BackupPathViewModel pathView)
        {
            try
            {
                // Old crumbs, including those the bar moved to its overflow panel, are removed
                // before the new set is added.
                nav_Head.ClearPathBtn();
                nav_Head.btn_PathCopy.Visibility = Visibility.Hidden;
                // Each button carries its folder's node key; PathNavigation finds the folder by it.
                foreach (BackupPathViewModel childView in GetFolderPathViews(pathView))
                {
                    // The command receives the key given here, and PathNavigation matches it
                    // against views rebuilt from _pathView.
                    PathBtn btnPath = new PathBtn(new DelegateCommand<string>(PathNavigation), GetNodeKey(childView), childView.ObjectName);
                    nav_Head.spl_Path.Children.Add(btnPath);
                }
                // The copy button shows only when there is at least one folder crumb.
                if (nav_Head.spl_Path.Children.Count > 0)
                {
                    nav_Head.btn_PathCopy.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 路径按钮点击
        /// </summary>
        /// <param name="nodeKey"></param>
        private void PathNavigation(string nodeKey)
        {
            try
            {
                // Views are rebuilt from the current location instead of being stored, so only
                // keys of crumbs on the path now shown match; any other key does nothing.
                BackupPathViewModel pathView = GetFolderPathViews(_pathView).FirstOrDefault(x => GetNodeKey(x) == nodeKey);
                if (pathView != null)
                {
                    // The folder already shown reloads without a history entry.
                    InitViewData(pathView, nodeKey != GetNodeKey(_pathView));
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 记录导航历史
        /// </summary>
        /// <param name="pathView"></param>
        private void InitNavRecord(BackupPathViewModel pathView)
        {
            // A new location is appended after the current node and replaces the old forward
            // chain, as in a browser.
            string nodeKey = GetNodeKey(pathView);
            // A key equal to the current entry's key, as on a reload of the location shown, leaves
            // the history as it is and only sets the buttons.
            if (nodeKey != _curPathNode.NodeKey)
            {
                DoublyLinkedListPathNode newNode = new DoublyLinkedListPathNode
                {
                    NodeKey = nodeKey,
                    PathView = pathView,
                    PreNode = _curPathNode
                };
                // Linking forward from the current entry drops whatever forward entries it had.
                _curPathNode.NextNode = newNode;
                _curPathNode = newNode;
            }
            // Back needs an earlier entry with another key and Forward a later one, so Forward is
            // off right after a new entry is added.
            nav_Head.btn_Back.IsEnabled = _curPathNode.PreNode != null && _curPathNode.PreNode.NodeKey != _curPathNode.NodeKey;
            nav_Head.btn_Forward.IsEnabled = _curPathNode.NextNode != null && _curPathNode.NextNode.NodeKey != _curPathNode.NodeKey;
        }

        /// <summary>
        /// 页脚初始化
        /// </summary>
        /// <param name="page"></param>
        /// <param name="total"></param>
        private void InitPageFooter(int page, int total)
        {
            try
            {
                // The box shows the page the caller passes; for file lists and search results that
                // is the page the server returned.
                txt_PageNum.Text = page.ToString();
                // The Japanese label sits before the page box and the other one after it.
                if (LanguageEnum.ja.ToString().Equals(LocalSetting.AppLanguage))
                {
                    lab_JaPageCount.Content = total;
                    lab_JaPageCount.Visibility = Visibility.Visible;
                    lab_EnPageCount.Visibility = Visibility.Collapsed;
                }
                else
                {
                    lab_EnPageCount.Content = total;
                    lab_EnPageCount.Visibility = Visibility.Visible;
                    lab_JaPageCount.Visibility = Visibility.Collapsed;
                }
                // For example, page 1 of 1 turns all four buttons off, page 2 of 5 turns all on,
                // and page 5 of 5 keeps only First and Previous.
                btn_FirstPageButton.IsEnabled = page > 1;
                btn_PreviousPageButton.IsEnabled = page > 1;
                btn_NextPageButton.IsEnabled = page < total;
                btn_LastPageButton.IsEnabled = page < total;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 全选状态解除
        /// </summary>
        private void CkbAll_UnChecked()
        {
            try
            {
                // The header checkbox exists only in the grid view.
                CheckBox ckb_all = CommonUtils.GetChildObject<CheckBox>(lv_Backup, "ckb_all");
                // A null result leaves nothing to clear, and any failure of the lookup is ignored.
                if (ckb_all != null)
                {
                    ckb_all.IsChecked = false;
                }
            }
            catch
            {
            }
        }
        #endregion

        #region command

        /// <summary>
        /// 注册各种命令
        /// </summary>
        private void InitCommand()
        {
            // Each bar button runs the matching handler on this page; RestoreCommand is not
            // assigned here.
            nav_Head._commandModel.BackCommand = new Prism.Commands.DelegateCommand<object>(BackClick);
            nav_Head._commandModel.ForwardCommand = new Prism.Commands.DelegateCommand<object>(ForwardClick);
            nav_Head._commandModel.RefreshCommand = new Prism.Commands.DelegateCommand<object>(RefreshClick);
            nav_Head._commandModel.HomeCommand = new Prism.Commands.DelegateCommand<object>(HomeClick);
            nav_Head._commandModel.SearchCommand = new Prism.Commands.DelegateCommand<object>(SearchClick);
            nav_Head._commandModel.ListInfoCommand = new Prism.Commands.DelegateCommand<object>(ListInfoClick);
            nav_Head._commandModel.ListViewCommand = new Prism.Commands.DelegateCommand<object>(ListViewClick);
            nav_Head._commandModel.PathCopyCommand = new Prism.Commands.DelegateCommand<object>(PathCopyClick);
            //现阶段不允许AI检索
            nav_Head.rbtn_AiSearch.Visibility = Visibility.Collapsed;
            // The text search option is hidden along with the AI one.
            nav_Head.rbtn_TextSearch.Visibility = Visibility.Collapsed;
            // The saved view type chooses the layout. Only the tile value gives tiles; any other
            // value, null included, falls through to the grid.
            if (ViewTypeEnum.view.ToString().Equals(LocalSetting.FileViewType))
            {
                //初始化界面为图标
                nav_Head._commandModel.FileViewType = LocalSetting.FileViewType;
                // The tile style is found by comparing the text form of each resource key with a
                // fixed string; when none matches, the style is left as it is.
                foreach (var key in this.Resources.Keys)
                {
                    const string KEY = "TargetType=TordaZa.Style.ControlEx.PlainView ID=PlainViewDSK";
                    if (KEY.Equals(key.ToString()))
                    {
                        lv_Backup.Style = this.Resources[key] as System.Windows.Style;
                        break;
                    }
                }
                lv_Backup.View = lv_Backup.FindResource("tileView") as ViewBase;
                // Returns so the grid setup below does not undo the tile layout.
                return;
            }
            //初始化界面为列表
            nav_Head._commandModel.FileViewType = LocalSetting.FileViewType;
            // A new empty Style replaces the tile style, so the grid uses plain ListView styling.
            lv_Backup.Style = new System.Windows.Style();
            lv_Backup.View = lv_Backup.FindResource("gridView") as ViewBase;
        }

        /// <summary>
        /// 初始化页面数据
        /// </summary>
        /// <param name="pathView"></param>
        /// <param name="isRecordPath"></param>
        public async void InitViewData(BackupPathViewModel pathView, bool isRecordPath)
        {
            try
            {
                // Awaiting first hands control back to the caller before anything below runs; the
                // rest then continues on the UI thread.
                await Task.Delay(10);
            }
            catch
            {
            }
            // The tick count makes a key that pairs this ShowWaiting with the CloseWaiting in
            // finally, which runs on every path, the early return included.
            string waitingKey = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(waitingKey);
                CkbAll_UnChecked();
                // Loading a location leaves search mode.
                this.nav_Head.txt_Search.Text = "";
                this.nav_Head.txt_SearchExtension.Text = "";
                _searchCondition.Keyword = "";
                _searchCondition.Extension = "";
                // Another location starts at its first page; reloading the same one keeps the
                // page, so paging and sorting reload through here too.
                if (GetNodeKey(pathView) != GetNodeKey(_pathView))
                {
                    _searchCondition.CurrentPageNo = 1;
                }
                // The background call gets the condition as it stands now; the page values written
                // back after the reply go to _searchCondition itself.
                BackupSearchCondition searchCondition = _searchCondition;

                // No object number means a level above the folders, listed by the generation-list
                // call; any other location is a folder, listed by the file-list call.
                if (string.IsNullOrEmpty(pathView.ObjectNum))
                {
                    //世代一覧（地域・世代・ブランチ・ユーザー）
                    BackupGenerationListResultModel generationListResult = await Task.Factory.StartNew(() =>
                    {
                        return APIFunc.GetBackupGenerationList(pathView, searchCondition);
                    });
                    if (generationListResult != null && generationListResult.access_status != null)
                    {
                        if (generationListResult.access_status.success)
                        {
                            // The entries arrive untyped; the level of the path says which shape
                            // they have.
                            List<object> contentList = new List<object>();
                            if (generationListResult.filelist != null && generationListResult.filelist.content != null)
                            {
                                foreach (JObject content in generationListResult.filelist.content)
                                {
                                    // The first empty field in the order region, generation,
                                    // branch marks the level: no region gives regions, no
                                    // generation gives generations, no branch gives branches, and
                                    // anything else gives users.
                                    if (string.IsNullOrEmpty(pathView.BackupRegion))
                                    {
                                        contentList.Add(content.ToObject<BackupRegionContent>());
                                    }
                                    else if (string.IsNullOrEmpty(pathView.GenerationNum))
                                    {
                                        contentList.Add(content.ToObject<GenerationContent>());
                                    }
                                    else if (string.IsNullOrEmpty(pathView.Branch))
                                    {
                                        contentList.Add(content.ToObject<BranchContent>());
                                    }
                                    else
                                    {
                                        contentList.Add(content.ToObject<UserContent>());
                                    }
                                }
                            }
                            lv_Backup.ItemsSource = contentList;
                            lab_NoFile.Visibility = contentList.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
                            // This reply carries no page count. A full page may have a next one,
                            // and a shorter page is the last.
                            int page = searchCondition.CurrentPageNo;
                            // With 50 rows per page, page 2 and 50 entries give a total of 3, so
                            // Next stays on; 30 entries give 2, the last page. A row count of 0
                            // takes the current page as the last.
                            _searchCondition.TotalPage = searchCondition.PageRowNum == 0 || contentList.Count < searchCondition.PageRowNum ? page : page + 1;
                            InitPageFooter(page, _searchCondition.TotalPage);

                            // The current location, breadcrumb and history change only on success.
                            // A failure keeps the previous location and list and shows the
                            // server's message instead.
                            _pathView = pathView;
                            InitPathView(pathView);
                            if (isRecordPath)
                            {
                                InitNavRecord(pathView);
                            }
                        }
                        else
                        {
                            LocalSetting.ToastMessageShow(generationListResult.access_status.message, true);
                        }
                    }
                    else
                    {
                        // A null reply, or one without access_status, is reported as no
                        // connection.
                        LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_NetworkUnConnected"), true);
                    }
                    // The folder branch below is only for locations with an object number.
                    return;
                }

                //フォルダ配下のファイル・フォルダ
                FilelistResultModel filelistResult = await Task.Factory.StartNew(() =>
                {
                    return APIFunc.GetBackupFilelist(pathView, searchCondition);
                });
                if (filelistResult != null && filelistResult.access_status != null)
                {
                    if (filelistResult.access_status.success)
                    {
                        // The breadcrumb follows the path the server returned.
                        if (filelistResult.path != null)
                        {
                            pathView.BackupPathData = new BackupPath
                            {
                                path_num = filelistResult.path.path_num,
                                path_name = filelistResult.path.path_name
                            };
                        }
                        List<FileListContent> fileLists = new List<FileListContent>();
                        if (filelistResult.filelist != null)
                        {
                            // Total is a page count, as on the recycle page.
                            _searchCondition.CurrentPageNo = filelistResult.filelist.page;
                            _searchCondition.TotalPage = filelistResult.filelist.total;
                            InitPageFooter(filelistResult.filelist.page, filelistResult.filelist.total);
                            if (filelistResult.filelist.content != null)
                            {
                                foreach (FileListContent fileListContent in filelistResult.filelist.content)
                                {
                                    // Only files get a size text.
                                    fileListContent.SizeShow = FileTypeEnum.file.ToString() == fileListContent.type ? CommonUtils.FileSizeConvert(fileListContent.size) : "";
                                    fileLists.Add(fileListContent);
                                }
                            }
                        }
                        // The rows are replaced even when filelist is null, which then shows the
                        // empty-list label.
                        lv_Backup.ItemsSource = fileLists;
                        lab_NoFile.Visibility = fileLists.Count > 0 ? Visibility.Collapsed : Visibility.Visible;

                        // As in the level branch, the location and history change only after a
                        // successful reply.
                        _pathView = pathView;
                        InitPathView(pathView);
                        if (isRecordPath)
                        {
                            InitNavRecord(pathView);
                        }
                    }
                    else
                    {
                        LocalSetting.ToastMessageShow(filelistResult.access_status.message, true);
                    }
                }
                else
                {
                    LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_NetworkUnConnected"), true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions after the first await end up here instead of leaving the async void
                // method.
                LogUtil.Error(ex);
            }
            finally
            {
                LocalSetting.CloseWaiting(waitingKey);
            }
        }

        /// <summary>
        /// 菜单命令：右键菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each menu item is told apart by its Name; an unknown name does nothing.
                MenuItem mItem = sender as MenuItem;
                switch (mItem.Name.ToString())
                {
                    case "OpenCommand":
                        // The menu's Open passes "Open", so a file opens with its associated
                        // program.
                        OpenClick("Open");
                        break;
                    case "DownloadCommand":
                        DownloadClick(null);
                        break;
                    case "DownloadUpCommand":
                        DownloadUpCommand(null);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 命令：后退
        /// </summary>
        /// <param name="para"></param>
        private void BackClick(object para)
        {
            try
            {
                // Steps back only to a node of another location; Forward then has somewhere to go.
                if (_curPathNode?.PathView != null && _curPathNode.PreNode != null && _curPathNode.PreNode.PathView != null
                    && _curPathNode.NodeKey != _curPathNode.PreNode.NodeKey)
                {
                    // The pointer moves before the load, and the load is not recorded, so
                    // InitNavRecord is not called and the forward chain survives.
                    _curPathNode = _curPathNode.PreNode;
                    InitViewData(_curPathNode.PathView, false);
                    // Forward is turned on, since the entry just left can be reached again from
                    // here.
                    nav_Head.btn_Forward.IsEnabled = true;
                    nav_Head.btn_Back.IsEnabled = _curPathNode.PreNode != null && _curPathNode.PreNode.PathView != null
                        && _curPathNode.NodeKey != _curPathNode.PreNode.NodeKey;
                }
                else
                {
                    // With no earlier entry of another key, Back is turned off and nothing loads.
                    nav_Head.btn_Back.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 命令：前进
        /// </summary>
        /// <param name="para"></param>
        private void ForwardClick(object para)
        {
            try
            {
                // Mirrors BackClick: it steps only to an existing next entry with another key and
                // reloads it without recording.
                if (_curPathNode?.PathView != null && _curPathNode.NextNode != null && _curPathNode.NextNode.PathView != null
                    && _curPathNode.NodeKey != _curPathNode.NextNode.NodeKey)
                {
                    _curPathNode = _curPathNode.NextNode;
                    InitViewData(_curPathNode.PathView, false);
                    nav_Head.btn_Back.IsEnabled = true;
                    nav_Head.btn_Forward.IsEnabled = _curPathNode.NextNode != null && _curPathNode.NextNode.PathView != null
                        && _curPathNode.NodeKey != _curPathNode.NextNode.NodeKey;
                }
                else
                {
                    nav_Head.btn_Forward.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 命令：刷新
        /// </summary>
        /// <param name="para"></param>
        public void RefreshClick(object para)
        {
            try
            {
                // Refresh leaves search mode and reloads the location shown, on the same page.
                this.nav_Head.txt_Search.Text = "";
                // Clearing the keyword makes IsSearching false, so RefreshData below takes the
                // InitViewData path.
                _searchCondition.Keyword = "";
                _searchCondition.Extension = "";
                // Recording is asked for, but the location is the one shown, so InitNavRecord
                // finds the same key and adds nothing.
                RefreshData(true, 0);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        /// <param name="isRecordNav">Whether a location load is recorded in the back/forward history.</param>
        /// <param name="firstReload">1 reloads from the first page; any other value keeps the page.</param>
        public async void RefreshData(bool isRecordNav, int firstReload)
        {
            try
            {
                // Yields first, as InitViewData does, so the caller's remaining code runs before
                // the condition is read.
                await Task.Delay(10);
            }
            catch
            {
            }
            try
            {
                // The rows per page follow the combo once the user has chosen there; until then
                // the value set on load stays.
                ComboBoxItem pageDataCount = com_PageDataCount.SelectedItem as ComboBoxItem;
                // A combo item whose content is not a number leaves the rows per page unchanged.
                if (pageDataCount != null && int.TryParse(pageDataCount.Content?.ToString(), out int pageRowNum))
                {
                    _searchCondition.PageRowNum = pageRowNum;
                }
                // First page and a rows-per-page change pass 1; the other paging and sort callers
                // keep the page they set before the call.
                if (1 == firstReload)
                {
                    _searchCondition.CurrentPageNo = 1;
                }
                // Search results page through the search; anything else reloads the location.
                if (IsSearching())
                {
                    // Search results reload with the same keyword, scope and sort, on the page now
                    // held in the condition.
                    SearchData();
                }
                else
                {
                    InitViewData(_pathView, isRecordNav);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 命令：主目录
        /// </summary>
        /// <param name="para"></param>
        private void HomeClick(object para)
        {
            try
            {
                // Home is the top of the backups, the list of regions, as the tree's Backup node
                // gives it.
                BackupPathViewModel pathView = new BackupPathViewModel
                {
                    ParentBackupPathData = new BackupPath
                    {
                        path_num = new string[] { },
                        path_name = ""
                    },
                    BackupPathData = new BackupPath
                    {
                        path_num = new string[] { LocalSetting.RootObjectNum },
                        path_name = "/"
                    },
                    Branch = "",
                    Target = "",
                    BackupRegion = "",
                    GenerationNum = "",
                    BackupUserNum = "",
                    ObjectNum = "",
                    ObjectName = ""
                };
                // InitViewData yields at its first await, so the tree selection below happens
                // before the regions load.
                InitViewData(pathView, true);

                // Selecting the tree node must not start another load, so _isRefresh is held
                // false around it.
                _isRefresh = false;
                LocalSetting.MainWind.tvi_Backup.IsSelected = true;
                _isRefresh = true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 命令：搜索
        /// </summary>
        /// <param name="para"></param>
        private void SearchClick(object para)
        {
            // A blank or whitespace keyword acts as Refresh and leaves search mode.
            if (!string.IsNullOrWhiteSpace(nav_Head._commandModel.Keyword))
            {
                Search();
            }
            else
            {
                RefreshClick(null);
            }
        }

        /// <summary>
        /// 搜索文件
        /// </summary>
        private async void Search()
        {
            try
            {
                await Task.Delay(10);
            }
            catch
            {
            }
            try
            {
                // The condition popup closes before the search runs.
                nav_Head.pop_SearchCondition.IsOpen = false;
                // The condition is kept, so paging runs the same search again.
                _searchCondition.Keyword = nav_Head._commandModel.Keyword.Trim();
                // Both texts are trimmed. The extension may stay empty, and only the keyword
                // decides IsSearching.
                _searchCondition.Extension = nav_Head._commandModel.Extension.Trim();
                // Tag search sends scope "tag"; every other search type sends "name".
                _searchCondition.SearchScope = SearchTypeEnum.TagSearch.Equals(nav_Head._commandModel.SearchType) ? "tag" : "name";
                // A new search always starts on page 1.
                _searchCondition.CurrentPageNo = 1;
                SearchData();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 搜索结果取得
        /// </summary>
        private async void SearchData()
        {
            string waitingKey = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(waitingKey);
                CkbAll_UnChecked();
                // Results come from anywhere below the folder shown, so no path is offered.
                nav_Head.ClearPathBtn();
                nav_Head.btn_PathCopy.Visibility = Visibility.Hidden;
                // The whole bar is disabled until finally, so no other bar command can start while
                // the search runs.
                nav_Head.IsEnabled = false;
                // The background call uses these two values, read on the UI thread before the
                // await.
                BackupPathViewModel pathView = _pathView;
                BackupSearchCondition searchCondition = _searchCondition;

                FilelistResultModel filelistSearch = await Task.Factory.StartNew(() =>
                {
                    return APIFunc.GetBackupFilelistSearch(pathView, searchCondition);
                });

                // The list is emptied before the result is checked, so a failed search shows no
                // stale rows.
                List<FileListContent> fileLists = new List<FileListContent>();
                if (filelistSearch != null && filelistSearch.access_status != null)
                {
                    if (filelistSearch.access_status.success)
                    {
                        if (filelistSearch.filelist != null)
                        {
                            // Here page and total come from the server, unlike the level lists,
                            // which estimate the total.
                            _searchCondition.CurrentPageNo = filelistSearch.filelist.page;
                            _searchCondition.TotalPage = filelistSearch.filelist.total;
                            InitPageFooter(filelistSearch.filelist.page, filelistSearch.filelist.total);
                            if (filelistSearch.filelist.content != null)
                            {
                                foreach (FileListContent fileListContent in filelistSearch.filelist.content)
                                {
                                    // Every entry that is not a folder gets a size text.
                                    fileListContent.SizeShow = FileTypeEnum.dir.ToString() == fileListContent.type ? "" : CommonUtils.FileSizeConvert(fileListContent.size);
                                    fileLists.Add(fileListContent);
                                }
                            }
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(filelistSearch.access_status.message))
                    {
                        // A failure without a message shows nothing, and the list is still emptied
                        // below.
                        LocalSetting.ToastMessageShow(filelistSearch.access_status.message, true);
                    }
                }
                else
                {
                    LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_NetworkUnConnected"), true);
                }
                // Set on every path that reaches this line, success or not.
                lv_Backup.ItemsSource = fileLists;
                lab_NoFile.Visibility = fileLists.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                LocalSetting.CloseWaiting(waitingKey);
                nav_Head.IsEnabled = true;
            }
        }


        /// <summary>
        /// 命令：列表内容
        /// </summary>
        /// <param name="para"></param>
        private void ListInfoClick(object para)
        {
            try
            {
                // Grid view: an empty style and the grid layout. The choice is saved to the user
                // config and to LocalSetting, so InitCommand opens later pages the same way.
                lv_Backup.Style = new System.Windows.Style();
                lv_Backup.View = lv_Backup.FindResource("gridView") as ViewBase;
                SQLiteUtil.SaveTbUserConfig(LocalSetting.OfflineKeyUser, "FileViewType", ViewTypeEnum.list.ToString());
                LocalSetting.FileViewType = ViewTypeEnum.list.ToString();
                nav_Head._commandModel.FileViewType = ViewTypeEnum.list.ToString();
                // Focus goes back to the list after the switch.
                lv_Backup.Focus();
            }
            catch
            {
            }
        }

        /// <summary>
        /// 命令：列表视图
        /// </summary>
        /// <param name="para"></param>
        private void ListViewClick(object para)
        {
            try
            {
                // The same lookup as in InitCommand finds the tile style by the text of its key.
                foreach (var key in this.Resources.Keys)
                {
                    const string KEY = "TargetType=TordaZa.Style.ControlEx.PlainView ID=PlainViewDSK";
                    if (KEY.Equals(key.ToString()))
                    {
                        lv_Backup.Style = this.Resources[key] as System.Windows.Style;
                        break;
                    }
                }
                lv_Backup.View = lv_Backup.FindResource("tileView") as ViewBase;
                // Saved, so InitCommand opens later pages in the tile view.
                SQLiteUtil.SaveTbUserConfig(LocalSetting.OfflineKeyUser, "FileViewType", ViewTypeEnum.view.ToString());
                LocalSetting.FileViewType = ViewTypeEnum.view.ToString();
                nav_Head._commandModel.FileViewType = ViewTypeEnum.view.ToString();
                lv_Backup.Focus();
            }
            catch
            {
            }
        }

        /// <summary>
        /// 命令：复制路径
        /// </summary>
        /// <param name="para"></param>
        private void PathCopyClick(object para)
        {
            try
            {
                // Copies the path_name of the location shown, such as "/Docs/Work/".
                Clipboard.SetDataObject(_pathView?.BackupPathData?.path_name);
                LocalSetting.ToastMessageShow(this.FindResource("Msg_Copied").ToString(), false, 3000);
            }
            catch
            {
            }
        }


        /// <summary>
        /// 命令：打开
        /// </summary>
        /// <param name="para"></param>
        private void OpenClick(object para)
        {
            try
            {
                // Only the selected item is opened; with no selection nothing happens.
                object selectedItem = lv_Backup.SelectedItem;
                if (selectedItem == null)
                {
                    return;
                }
                // Each row of the backup lists leads one level down: region, generation, branch,
                // user, then the folders of that user's backup.
                BackupPathViewModel pathView = CopyPathView(_pathView);
                // The copy of _pathView keeps the fields of the levels above, and the branches
                // below fill in the field for the row opened.
                if (selectedItem is BackupRegionContent backupRegionContent)
                {
                    pathView.BackupRegion = backupRegionContent.backup_region;
                }
                else if (selectedItem is GenerationContent generationContent)
                {
                    pathView.GenerationNum = generationContent.generation_num;
                }
                else if (selectedItem is BranchContent branchContent)
                {
                    pathView.Branch = branchContent.name;
                }
                else if (selectedItem is UserContent userContent)
                {
                    // A user's backup opens at its root folder.
                    pathView.BackupUserNum = userContent.user_num;
                    pathView.ParentBackupPathData = new BackupPath
                    {
                        path_num = new string[] { },
                        path_name = ""
                    };
                    pathView.BackupPathData = new BackupPath
                    {
                        path_num = new string[] { LocalSetting.RootObjectNum },
                        path_name = "/"
                    };
                    // The root folder's number is both the object and the first path entry, so the
                    // key differs from the key of the user list.
                    pathView.ObjectNum = LocalSetting.RootObjectNum;
                    pathView.ObjectName = "/";
                }
                else if (selectedItem is FileListContent fileListContent)
                {
                    // Folders become a new location; files are downloaded and opened without
                    // changing the location.
                    if (FileTypeEnum.dir.ToString().Equals(fileListContent.type))
                    {
                        pathView = GetFolderView(fileListContent, _pathView);
                    }
                    else
                    {
                        //是Open还是OpenWith
                        string openMode = para != null && !string.IsNullOrEmpty(para.ToString()) ? para.ToString() : "Open";
                        // The menu and a double click pass "Open", and a null or empty para falls
                        // back to it too.
                        OpenFile(fileListContent, openMode);
                        return;
                    }
                }
                else
                {
                    // Any other row type is ignored.
                    return;
                }
                // Recorded, so Back returns to the level or folder this was opened from.
                InitViewData(pathView, true);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 打开备份文件
        /// </summary>
        /// <param name="fileListContent"></param>
        /// <param name="openMode">"OpenWith" asks for the program; anything else opens with the
        /// associated one.</param>
        private async void OpenFile(FileListContent fileListContent, string openMode)
        {
            string waitingKey = DateTime.Now.Ticks.ToString();
            try
            {
                // The content cover and the waiting indicator stay up until finally, on every
                // path.
                LocalSetting.ShowContentCover();
                LocalSetting.ShowWaiting(waitingKey);

                // The file size is checked against the cache space first; this early return still
                // runs finally.
                if (!LocalSetting.ISCacheDiskSpaceSufficient((long)fileListContent.size))
                {
                    LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_DiskSpace"), true);
                    return;
                }

                // Search results carry no folder, so no path is sent for them.
                FilesBackupRequestModel filesBackupRequest = GetFilesBackupRequest(_pathView);
                filesBackupRequest.path_num = IsSearching() ? new string[0] : _pathView.BackupPathData?.path_num;
                filesBackupRequest.path_name = IsSearching() ? "" : _pathView.BackupPathData?.path_name;
                // A request for a single file: the number, name, type and size of the row opened.
                filesBackupRequest.file_list = new List<FileListGet>
                {
                    new FileListGet
                    {
                        object_num = fileListContent.object_num,
                        object_name = fileListContent.name,
                        type = fileListContent.type,
                        size = fileListContent.size
                    }
                };

                // The copy goes to the file cache under its own name; type 0 picks a free name
                // there when the file was opened before.
                DownloadItemModel downloadItem = new DownloadItemModel
                {
                    FilesGetRequest = filesBackupRequest,
                    ObjectNum = fileListContent.object_num,
                    Version = "0",
                    DownloadType = (int)DownloadTypeEnum.Download,
                    FileDownloadPath = Path.Combine(LocalSetting.LocalFileCache, LocalSetting.LocalFileCacheDir, "backup", fileListContent.object_num),
                    FileName = fileListContent.name,
                    FileName_Show = fileListContent.name,
                    Extension = fileListContent.extension,
                    TotalBytes = (long)fileListContent.size,
                    PictureThumbnail = fileListContent.picture_thumbnail,
                    IsDownloading = false,
                    DownloadTag = DownloadEnum.Waiting,
                    IsWriting = false
                };
                // The item is handed to the main window's download list before the download
                // starts.
                LocalSetting.RefrsehMainWindDownloadUI(downloadItem);

                // The download runs in a worker task. After the await, DownloadTag decides what
                // happens; a tag other than Downloaded or Failed does nothing more.
                await Task.Factory.StartNew(() =>
                {
                    downloadItem.IsDownloading = true;
                    downloadItem.DownloadTag = DownloadEnum.Downloading;
                    downloadItem.StartDownload();
                });

                if (downloadItem.DownloadTag == DownloadEnum.Downloaded)
                {
                    // FileName is read after the download, so the name the download settled on is
                    // the one opened.
                    string fileName = Path.Combine(downloadItem.FileDownloadPath, downloadItem.FileName);
                    // A backup cannot be saved back, so the copy opens read-only.
                    CommonUtils.SetFileReadOnly(fileName);
                    // A file without an extension also goes to the open-with chooser.
                    if ("OpenWith".Equals(openMode) || string.IsNullOrWhiteSpace(fileListContent.extension))
                    {
                        await Task.Factory.StartNew(() => { CommonUtils.DoOpenFileWith(fileName); });
                    }
                    else
                    {
                        await Task.Factory.StartNew(() => { LocalSetting.RunOpenFile(fileName); });
                    }
                }
                else if (downloadItem.DownloadTag == DownloadEnum.Failed)
                {
                    // The download's own message is shown if it has one, else a general error
                    // text.
                    LocalSetting.ToastMessageShow(!string.IsNullOrEmpty(downloadItem.DownloadMsg) ? downloadItem.DownloadMsg : LocalSetting.GetLanguageResources("Msg_Error"), true);
                }
                // The download list is redrawn on every outcome, so it shows the item's final
                // state.
                LocalSetting.MainWind.lv_Download.Items.Refresh();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                LocalSetting.CloseWaiting(waitingKey);
                LocalSetting.CloseContentCover();
            }
        }
        #endregion

        #region event
        /// <summary>
        /// 命令：下载（选中的一个文件）
        /// </summary>
        /// <param name="para"></param>
        private void DownloadClick(object para)
        {
            try
            {
                // SelectedItem gives only the first selected row.
                FileListContent fileListContent = lv_Backup.SelectedItem as FileListContent;
                // Folders and level rows are ignored here, and the menu keeps this item disabled
                // for them.
                if (fileListContent != null && FileTypeEnum.file.ToString().Equals(fileListContent.type))
                {
                    FileListContent fileViewDownLoad = LocalSetting.CopyFileListContent(fileListContent);

                    // The dialog suggests the backup's file name and neither checks that the file
                    // exists nor asks before overwriting.
                    System.Windows.Forms.SaveFileDialog saveFileDialogs = new System.Windows.Forms.SaveFileDialog
                    {
                        FileName = fileListContent.name,
                        Title = LocalSetting.Title,
                        FilterIndex = 1,
                        RestoreDirectory = true,
                        Filter = "",
                        OverwritePrompt = false,
                        ValidateNames = false,
                        CheckFileExists = false,
                        CheckPathExists = true
                    };
                    try
                    {
                        if (saveFileDialogs.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // During search no folder path is sent.
                            FilePath parentPath = new FilePath();
                            if (!IsSearching())
                            {
                                parentPath.path_num = _pathView.BackupPathData?.path_num;
                                parentPath.path_name = _pathView.BackupPathData?.path_name;
                            }

                            // The chosen path is split into folder and name, so the file is saved
                            // under the name the user typed.
                            FileInfo file = new FileInfo(saveFileDialogs.FileName);
                            string fileDownloadTo = file.DirectoryName;

                            // Space is checked on the chosen drive before anything is queued.
                            if (!LocalSetting.ISDiskSpaceSufficient((long)fileViewDownLoad.size, file.FullName))
                            {
                                LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_DiskSpace"), true);
                                return;
                            }

                            // The request built from _pathView names the backup; parentPath names
                            // the folder the file is in.
                            LocalSetting.DownloadFile(fileViewDownLoad, file.Name, parentPath, _pathView.Target, fileDownloadTo, "", "", null, GetFilesBackupRequest(_pathView));
                        }
                    }
                    catch (Exception exd)
                    {
                        // Dialog and download errors are shown to the user; errors outside this
                        // block only reach the log.
                        LocalSetting.ToastMessageShow(exd.Message, true, 4000);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 命令：下载到文件夹（选中的文件和文件夹）
        /// </summary>
        /// <param name="para"></param>
        private void DownloadUpCommand(object para)
        {
            try
            {
                // The selection is taken in list order; folders are copied with everything in
                // them.
                _fileListsMove.Clear();
                foreach (object item in lv_Backup.Items)
                {
                    if (item is FileListContent fileListContent && lv_Backup.SelectedItems.Contains(item))
                    {
                        _fileListsMove.Add(fileListContent);
                    }
                }
                // A selection of level rows only, or no selection, ends here without a dialog.
                if (_fileListsMove.Count <= 0)
                {
                    return;
                }

                System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog
                {
                    Description = LocalSetting.Title
                };
                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // A separate list and a copy of the location are passed, so later changes to
                    // _fileListsMove or _pathView do not reach the running download.
                    DownloadFiles(_fileListsMove.ToList(), CopyPathView(_pathView), folderBrowserDialog.SelectedPath);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 下载文件和文件夹
        /// </summary>
        /// <param name="fileLists"></param>
        /// <param name="pathView">The folder the items are in.</param>
        /// <param name="destPath"></param>
        private async void DownloadFiles(List<FileListContent> fileLists, BackupPathViewModel pathView, string destPath)
        {
            string waitingKey = DateTime.Now.Ticks.ToString();
            try
            {
                // The waiting indicator stays up through both steps.
                LocalSetting.ShowWaiting(waitingKey);

                // Sizing lists every subfolder from the server, one call each, and runs in a
                // worker task.
                long fileSize = await Task.Factory.StartNew(() =>
                {
                    return GetSumFileSize(fileLists, pathView);
                });
                // -1: a folder could not be listed, and the error was already shown.
                if (fileSize == -1)
                {
                    return;
                }
                // The whole tree must fit on the destination drive before any file is queued.
                if (!LocalSetting.ISDiskSpaceSufficient(fileSize, destPath))
                {
                    LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_DiskSpace"), true, 3000);
                    return;
                }

                await Task.Factory.StartNew(() =>
                {
                    // Files are queued folder by folder on the worker thread.
                    DownloadAllSubFiles(fileLists, pathView, destPath);
                });
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                LocalSetting.CloseWaiting(waitingKey);
            }
        }

        /// <summary>
        /// 子文件夹的路径信息
        /// </summary>
        /// <param name="fileListContent">A folder in pathView's folder.</param>
        /// <param name="pathView"></param>
        /// <returns>The folder's own view: its path is pathView's path plus itself, until the
        /// server returns the real one when the folder loads.</returns>
        private BackupPathViewModel GetFolderView(FileListContent fileListContent, BackupPathViewModel pathView)
        {
            // A location without a path is taken as an empty path. For example, path [0, 2]
            // "/Docs/" and folder Work numbered 7 give [0, 2, 7] and "/Docs/Work/".
            BackupPath parentPath = pathView.BackupPathData ?? new BackupPath { path_num = new string[] { }, path_name = "" };
            List<string> pathNum = (parentPath.path_num ?? new string[] { }).ToList();
            pathNum.Add(fileListContent.object_num);
            BackupPathViewModel folderView = CopyPathView(pathView);
            // The old path becomes the parent, which GetNodeKey uses for the folder's key.
            folderView.ParentBackupPathData = parentPath;
            folderView.BackupPathData = new BackupPath
            {
                path_num = pathNum.ToArray(),
                path_name = parentPath.path_name + fileListContent.name + "/"
            };
            folderView.ObjectNum = fileListContent.object_num;
            folderView.ObjectName = fileListContent.name;
            return folderView;
        }

        /// <summary>
        /// 子文件夹的文件列表
        /// </summary>
        /// <param name="fileListContent">A folder in pathView's folder.</param>
        /// <param name="pathView"></param>
        /// <param name="folderView">The folder's own view, with the path the server returned.</param>
        /// <returns>The folder's list (unpaged).</returns>
        private FilelistResultModel GetSubFolderList(FileListContent fileListContent, BackupPathViewModel pathView, out BackupPathViewModel folderView)
        {
            folderView = GetFolderView(fileListContent, pathView);
            // Runs on the calling thread; GetSumFileSize and DownloadAllSubFiles call it from a
            // worker task.
            FilelistResultModel filelistResult = APIFunc.GetBackupFilelist(folderView, new BackupSearchCondition());
            if (filelistResult != null && filelistResult.path != null)
            {
                // The server's path replaces the one built by GetFolderView, so deeper folders
                // extend the real path.
                folderView.BackupPathData = new BackupPath
                {
                    path_num = filelistResult.path.path_num,
                    path_name = filelistResult.path.path_name
                };
            }
            return filelistResult;
        }

        /// <summary>
        /// 文件大小合计
        /// </summary>
        /// <param name="fileLists"></param>
        /// <param name="pathView"></param>
        /// <returns>Bytes of all files, going into subfolders through the server; -1 when a
        /// listing failed (the error is shown).</returns>
        private long GetSumFileSize(List<FileListContent> fileLists, BackupPathViewModel pathView)
        {
            long fileSumSize = 0;
            try
            {
                // For files of 100 and 40 bytes and a folder holding one 60-byte file, the sum is
                // 200; an empty folder adds 0.
                foreach (FileListContent item in fileLists)
                {
                    if (FileTypeEnum.file.ToString() == item.type)
                    {
                        fileSumSize += (long)item.size;
                    }

                    if (FileTypeEnum.dir.ToString() == item.type)
                    {
                        // Subfolders are listed one server call each, depth first.
                        FilelistResultModel filelistResult = GetSubFolderList(item, pathView, out BackupPathViewModel folderView);
                        if (filelistResult != null && filelistResult.access_status != null)
                        {
                            if (filelistResult.access_status.success)
                            {
                                if (filelistResult.filelist != null && filelistResult.filelist.content != null && filelistResult.filelist.content.Count > 0)
                                {
                                    long sumSubTemp = GetSumFileSize(filelistResult.filelist.content, folderView);
                                    // -1 from any depth ends the whole sum at once.
                                    if (sumSubTemp == -1)
                                    {
                                        return -1;
                                    }
                                    fileSumSize += sumSubTemp;
                                }
                            }
                            else
                            {
                                // This runs on a worker thread, so the toast goes through the main
                                // window's dispatcher.
                                LocalSetting.MainWind.Dispatcher.Invoke(() =>
                                {
                                    LocalSetting.ToastMessageShow(filelistResult.access_status.message, true);
                                });
                                return -1;
                            }
                        }
                        else
                        {
                            // A null reply, or one without status, is shown as a general error.
                            LocalSetting.MainWind.Dispatcher.Invoke(() =>
                            {
                                LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_Error"), true);
                            });
                            return -1;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception returns the sum reached so far, not -1.
                LogUtil.Error(ex);
            }
            return fileSumSize;
        }

        /// <summary>
        /// 下载所有文件（含子文件夹）
        /// </summary>
        /// <param name="fileLists"></param>
        /// <param name="pathView">The folder the items are in.</param>
        /// <param name="destPath"></param>
        private void DownloadAllSubFiles(List<FileListContent> fileLists, BackupPathViewModel pathView, string destPath)
        {
            try
            {
                // Each folder becomes a local folder; an empty one, or one that cannot be listed,
                // stays empty.
                foreach (FileListContent item in fileLists)
                {
                    if (FileTypeEnum.file.ToString() == item.type)
                    {
                        // A file is requested with the path of its own folder, which for
                        // subfolders is the server path from GetSubFolderList.
                        FilePath filePath = new FilePath
                        {
                            path_num = pathView.BackupPathData?.path_num,
                            path_name = pathView.BackupPathData?.path_name
                        };
                        // Queued under its backup name, straight into destPath.
                        LocalSetting.DownloadFile(item, item.name, filePath, pathView.Target, destPath, "", "", null, GetFilesBackupRequest(pathView));
                    }

                    if (FileTypeEnum.dir.ToString() == item.type)
                    {
                        // The local subfolder takes the backup folder's name under the current
                        // destination.
                        string destPathSub = Path.Combine(destPath, item.name);
                        FilelistResultModel filelistResult = GetSubFolderList(item, pathView, out BackupPathViewModel folderView);
                        if (filelistResult != null && filelistResult.filelist != null && filelistResult.filelist.content != null && filelistResult.filelist.content.Count > 0)
                        {
                            // Recurses with the subfolder's view and destination, one level deeper
                            // per call.
                            DownloadAllSubFiles(filelistResult.filelist.content, folderView, destPathSub);
                        }
                        else
                        {
                            CommonUtils.CreateDirectory(destPathSub);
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
        /// 按钮事件：第一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FirstPageButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Passing 1 resets to the first page before reloading the location or the search.
                RefreshData(false, 1);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 按钮事件：上一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PreviousPageButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_searchCondition.CurrentPageNo > 1)
                {
                    _searchCondition.CurrentPageNo--;
                    // The box shows the new number at once; the reply rewrites it.
                    txt_PageNum.Text = _searchCondition.CurrentPageNo.ToString();
                    RefreshData(false, 0);
                }
                else
                {
                    // Previous on page 1 only turns the two buttons off.
                    btn_FirstPageButton.IsEnabled = false;
                    btn_PreviousPageButton.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 跳页处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_PageNum_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Only Enter jumps; other keys just edit the box.
                if (Key.Return == e.Key)
                {
                    // Zero, negative or non-numeric input keeps the current page; a number past
                    // the last page goes to the last one.
                    if (CommonUtils.IsInt(txt_PageNum.Text.Trim()) && int.TryParse(txt_PageNum.Text.Trim(), out int num) && num > 0)
                    {
                        // With TotalPage 5, entering 3 loads page 3 and entering 9 loads page 5.
                        _searchCondition.CurrentPageNo = num > _searchCondition.TotalPage ? _searchCondition.TotalPage : num;
                    }
                    else
                    {
                        txt_PageNum.Text = _searchCondition.CurrentPageNo.ToString();
                    }
                    // Reloads even when the input was rejected, on the unchanged page.
                    RefreshData(false, 0);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 按钮事件：下一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NextPageButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // TotalPage is the last known total. For the level lists it is one more than the
                // page shown while that page is full.
                if (_searchCondition.CurrentPageNo < _searchCondition.TotalPage)
                {
                    _searchCondition.CurrentPageNo++;
                    txt_PageNum.Text = _searchCondition.CurrentPageNo.ToString();
                    RefreshData(false, 0);
                }
                else
                {
                    // At or past the last known page, Next only turns the two buttons off.
                    btn_NextPageButton.IsEnabled = false;
                    btn_LastPageButton.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 按钮事件：最后一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LastPageButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // TotalPage holds the value of the last reply.
                _searchCondition.CurrentPageNo = _searchCondition.TotalPage;
                RefreshData(false, 0);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }


        /// <summary>
        /// /下拉菜单事件：每页显示条数:
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Com_PageDataCount_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Registered by Page_Loaded after the first load starts; a new rows-per-page choice
            // reloads from page 1.
            RefreshData(false, 1);
        }

        /// <summary>
        /// 鼠标进入文件显示区
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_centralView_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                // The tile's checkbox shows while the pointer is over it.
                CheckBox ckb_iscddtl = CommonUtils.GetChildObject<CheckBox>((DependencyObject)e.OriginalSource, "");
                if (ckb_iscddtl != null)
                {
                    ckb_iscddtl.Visibility = Visibility.Visible;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 鼠标离开文件显示区
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_centralView_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                // A checked tile keeps its checkbox after the pointer leaves.
                CheckBox ckb_iscddtl = CommonUtils.GetChildObject<CheckBox>((DependencyObject)e.OriginalSource, "");
                if (ckb_iscddtl != null && ckb_iscddtl.IsChecked != true)
                {
                    ckb_iscddtl.Visibility = Visibility.Hidden;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 选择所有复选框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ckb_all_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checking selects every row not yet selected; unchecking clears the whole
                // selection.
                if (true == (sender as CheckBox).IsChecked)
                {
                    foreach (object item in lv_Backup.Items)
                    {
                        if (!lv_Backup.SelectedItems.Contains(item))
                        {
                            lv_Backup.SelectedItems.Add(item);
                        }
                    }
                }
                else
                {
                    lv_Backup.SelectedItems.Clear();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 列表项所有选择事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ckb_all_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The header checkbox is made again with the grid view; it starts unchecked
                // unless every row is selected.
                if (lv_Backup.SelectedItems.Count < lv_Backup.Items.Count)
                {
                    (sender as CheckBox).IsChecked = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 列表项双击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The row double-clicked becomes the only selection and is opened.
                lv_Backup.SelectedItem = (sender as ListViewItem).DataContext;
                // Opened as the menu's Open would: a folder or level row navigates, and a file
                // downloads and opens.
                OpenClick("Open");
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            // Marked handled whether or not the open worked, so the double click goes no further
            // up the tree.
            e.Handled = true;
        }

        /// <summary>
        /// 列表项右键菜单打开事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right click selects with Extended rules, so the menu acts on the rows chosen.
            lv_Backup.SelectionMode = SelectionMode.Extended;
        }

        /// <summary>
        /// 列表项点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A left click toggles rows without Ctrl, as on the other file pages.
            lv_Backup.SelectionMode = SelectionMode.Multiple;
        }

        /// <summary>
        /// 网格式列表头点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;
                // Padding headers, and clicks whose source is not a header, are ignored.
                if (headerClicked == null || headerClicked.Role == GridViewColumnHeaderRole.Padding)
                {
                    return;
                }
                // The header text is matched against the language resources; the checkbox column
                // and columns the server cannot sort by are ignored.
                string header = headerClicked.Column.Header as string;
                string sortKey = "";
                if (header == LocalSetting.GetLanguageResources("GridView_FileName"))
                {
                    sortKey = "name";
                }
                else if (header == LocalSetting.GetLanguageResources("GridView_UpdatedTime"))
                {
                    sortKey = "update_time";
                }
                else if (header == LocalSetting.GetLanguageResources("GridView_Size"))
                {
                    sortKey = "size";
                }
                if (string.IsNullOrWhiteSpace(header) || string.IsNullOrEmpty(sortKey))
                {
                    return;
                }
                // Another column starts ascending; the same column flips the order.
                _searchCondition.SortType = sortKey == _searchCondition.SortKey && "asc" == _searchCondition.SortType ? "desc" : "asc";
                // With name ascending, a click on name gives descending; a click on size then
                // gives size ascending.
                _searchCondition.SortKey = sortKey;

                // Only the sorted column shows the arrow.
                GridView gridView = lv_Backup.View as GridView;
                if (gridView != null)
                {
                    foreach (GridViewColumn column in gridView.Columns)
                    {
                        // Every header template is cleared, so arrows on other columns disappear.
                        column.HeaderTemplate = null;
                    }
                }
                headerClicked.Column.HeaderTemplate = Application.Current.Resources["asc" == _searchCondition.SortType ? "HeaderTemplateArrowUp" : "HeaderTemplateArrowDown"] as DataTemplate;

                // The server sorts, so the page shown is loaded again in the new order.
                RefreshData(false, 0);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 图标式列表选择事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lv_file_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                lv_Backup.Focus();
                // Rows leaving the selection clear the header checkbox unless all are still
                // selected.
                if (e.AddedItems != null && e.RemovedItems != null && e.AddedItems.Count <= 0 && e.RemovedItems.Count > 0)
                {
                    // An empty list also counts as not all selected.
                    if (lv_Backup.SelectedItems == null || lv_Backup.SelectedItems.Count < lv_Backup.Items.Count || lv_Backup.Items.Count == 0)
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

        /// <summary>
        /// 右键菜单打开之前
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lv_file_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            try
            {
                List<FileListContent> selectedFiles = lv_Backup.SelectedItems.OfType<FileListContent>().ToList();
                // A single selected row that is not a file or folder gives null, which keeps
                // Download off.
                FileListContent selectedFile = lv_Backup.SelectedItems.Count == 1 ? selectedFiles.FirstOrDefault() : null;
                ContextMenu contextMenu = this.Resources["BackupContextMenu"] as ContextMenu;
                foreach (MenuItem menuItem in contextMenu.Items)
                {
                    bool isEnabled;
                    switch (menuItem.Name)
                    {
                        case "OpenCommand":
                            // Any one row opens: a level of the backup, a folder or a file.
                            isEnabled = lv_Backup.SelectedItems.Count == 1;
                            break;
                        case "DownloadCommand":
                            // Download saves one file, so it needs exactly one selected row, and
                            // that row must be a file.
                            isEnabled = selectedFile != null && FileTypeEnum.file.ToString().Equals(selectedFile.type);
                            break;
                        case "DownloadUpCommand":
                            // Folders are listed from the folder shown, which search results lack.
                            isEnabled = selectedFiles.Count > 0 && !IsSearching();
                            break;
                        default:
                            isEnabled = true;
                            break;
                    }
                    // The menu is one shared resource, so every item is set on every opening.
                    menuItem.IsEnabled = isEnabled;
                    // Disabled items are also dimmed to 0.4 opacity.
                    menuItem.Opacity = isEnabled ? 1d : 0.4;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        #endregion
    }
}
