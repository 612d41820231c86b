/*
 * Lists and edits the user's offline copy of their files in a WPF page. Rows come from a local
 * SQLite offline table for one folder key at a time, and the matching files live under a per-user
 * cache folder. InitViewData is the hub: breadcrumb buttons, the back/forward history chain, tree
 * selection in the main window, and nearly every edit end by reloading the current folder, mostly
 * through RefreshClick. Disk work for paste, move, rename and folder creation runs off the click
 * handler, and the target paths sit in the main window's _avoidWatcherPathList while it runs.
 * Server calls are made only by the sync status check and the file information dialog.
 */
using Prism.Commands;
using TordaZa.Model.Parameters;
using TordaZa.Model.WebResult;
using TordaZa.Style.ControlEx;
using TordaZa.Utils;
using TordaZa.Utils.SQLite;
using static TordaZa.Utils.WebAPIHelper;
using TordaZa.View.WinView;
using TordaZa.ViewModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using TabControl = System.Windows.Controls.TabControl;
using TextBox = System.Windows.Controls.TextBox;
using System.IO.Compression;
using Panel = System.Windows.Controls.Panel;
using System.Windows.Controls.Primitives;
using ListView = System.Windows.Controls.ListView;
using Grid = System.Windows.Controls.Grid;
using System.ComponentModel;
using System.Windows.Data;

namespace TordaZa.View.PageView
{
    /// <summary>
    /// OfflinePage.xaml 的交互逻辑
    /// </summary>
    public partial class OfflinePage : Page
    {
        #region "変数"
        /// <summary>
        /// Offline画面用のModelデータHolder
        /// </summary>
        public OfflineViewModel _offlineView = new OfflineViewModel();
        /// <summary>
        /// ローカルファイルキャッシュルート一時フォルダ
        /// </summary>
        private string _localRootPath = "";
        /// <summary>
        /// リフレッシュ対象のディレクトリ
        /// </summary>
        public bool _isRefresh = true;
        /// <summary>
        /// 画面データ表示ティック
        /// </summary>
        private string _refreshTicks = "";
        /// <summary>
        /// 画面データ表示Key
        /// </summary>
        private string _refreshKey = "";
        /// <summary>
        /// Operating
        /// </summary>
        private bool _isOperating = false;
        /// <summary>
        /// Dragging
        /// </summary>
        private bool _isDragMoving = false;
        /// <summary>
        /// マウスドラッグ中ファイルリストを作成する
        /// </summary>
        private List<OfflineFileInfoModel> _fileListsMove = new List<OfflineFileInfoModel>();
        /// <summary>
        /// ドラッグする時表示されたファイルのパス
        /// </summary>
        private string _dragFileTemp = "";
        /// <summary>
        /// Header of the last sorted grid column. A second click on the same header reverses
        /// _lastDirection; a click on a different header starts ascending and removes the arrow
        /// template from this one.
        /// </summary>
        private GridViewColumnHeader _lastHeaderClicked = null;
        /// <summary>
        /// Direction last applied by GridViewColumnHeaderClickedHandler. It is read only when the
        /// same header is clicked again.
        /// </summary>
        private ListSortDirection _lastDirection = ListSortDirection.Ascending;
        /// <summary>
        /// One step of the back/forward history. _curPathNode points into a chain of these.
        /// InitNavRecord appends after the current node, and BackClick and ForwardClick walk
        /// PreNode and NextNode. Page_Loaded, and HomeClick when given the root key, start a fresh
        /// chain of one node.
        /// </summary>
        public class DoublyLinkedListPathNode
        {
            /// <summary>
            /// Folder key as a string, the same value InitViewData takes. It is compared with
            /// neighbouring keys so that two equal keys in a row never enable a history button.
            /// </summary>
            public string NodeKey { get; set; }
            /// <summary>
            /// Null on the first node of a chain, which is how BackClick and InitNavRecord know
            /// there is nothing further back.
            /// </summary>
            public DoublyLinkedListPathNode PreNode { get; set; }
            /// <summary>
            /// InitNavRecord replaces this rather than inserting, so entering a new folder after
            /// going back drops the old forward entries.
            /// </summary>
            public DoublyLinkedListPathNode NextNode { get; set; }
        }
        /// <summary>
        /// 遍歷Path的雙項結構
        /// </summary>
        private DoublyLinkedListPathNode _curPathNode;
        #endregion

        #region "画面"
        /// <summary>
        /// keyFolder is only stored on the view model here. The list is not filled until
        /// Page_Loaded calls InitViewData with the same key.
        /// </summary>
        public OfflinePage(string keyFolder)
        {
            // InitializeComponent must come first: InitCommand below reads this.Resources and sets
            // lv_offline's style and view, and both exist only after it runs.
            InitializeComponent();
            _offlineView.Key_Folder = keyFolder;

            // Every disk path built by this page sits below this folder, one subfolder per offline
            // user key. GetLocalFullPath and CreateFolderView append the slash-separated
            // local_path_name to it.
            _localRootPath = Path.Combine(LocalSetting.OfflinePath, LocalSetting.OfflineKeyUser.ToString());
            //Commandを定義する
            InitCommand();

            //Dataをバインディングする
            this.DataContext = _offlineView;
            // The collection must exist before Page_Loaded, because InitViewData clears and fills
            // this same instance rather than creating a new one.
            _offlineView.OfflineFileInfoData = new System.Collections.ObjectModel.ObservableCollection<OfflineFileInfoModel>();

        }
        /// <summary>
        /// 画面ローディング完成する後処理
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A new history chain holds only the opening folder. InitViewData gets
                // isRecordPath false so the folder is not appended a second time, and both history
                // buttons start disabled.
                _curPathNode = new DoublyLinkedListPathNode() { NodeKey = _offlineView.Key_Folder };
                InitViewData(_offlineView.Key_Folder, false);
                btn_Back.IsEnabled = false;
                btn_Forward.IsEnabled = false;
                // With LocalSetting.IsOffline set, the sync and save-list buttons are disabled.
                // Both of their handlers go through SyncOfflineFiles, which calls the server.
                if (LocalSetting.IsOffline)
                {
                    btn_Sync.IsEnabled = false;
                    btn_SaveList.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                // Failures during the first load are only logged, so the page still opens,
                // possibly with an empty list.
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// 画面のコントローラー表示と処理制限
        /// </summary>
        public async void InitViewData(string keyFolder, bool isRecordPath)
        {
            // Reentry guard: while a load of this same key is running, a second request for it
            // returns at once. _refreshKey is set here and cleared in the finally block, so a
            // later refresh of the same folder still runs once the first load ends.
            if (!string.IsNullOrEmpty(_refreshKey) && _refreshKey == keyFolder)
            {
                return;
            }
            _refreshKey = keyFolder;
            // Each call takes its own tick string as a token. _refreshTicks holds the newest
            // call's token. After each await or slow step the call compares the two and quits if a
            // newer call has started, so a slow load of folder A cannot overwrite a list already
            // filled for folder B. The same string is passed to ShowWaiting and CloseWaiting.
            string tagShow = DateTime.Now.Ticks.ToString();
            _refreshTicks = tagShow;
            try
            {
                //待ち時計の背景のパネルに表示
                LocalSetting.ShowWaiting(tagShow);

                //CkbAllのチェックを外します
                CkbAll_UnChecked();

                //表示ティック
                if (_refreshTicks != tagShow)
                {
                    return;
                }
                // The list is cleared before the key is checked. A non-numeric key leaves an empty
                // list bound in the else branch at the end of the try block.
                _offlineView.OfflineFileInfoData.Clear();
                // parentKey is used below in two ways: as the parent filter for the child listing,
                // and as the key of the folder's own row.
                if (int.TryParse(keyFolder, out int parentKey))
                {
                    _offlineView.Key_Folder = keyFolder;

                    // The child listing runs on a pool thread. The await resumes on the page's
                    // dispatcher, so rows are added to the bound collection on the UI thread. With
                    // -1 first and parentKey third the query lists the folder's children; the
                    // later call with parentKey first and -1 third reads the folder's own row.
                    DataTable dtFile = await Task.Factory.StartNew(() =>
                    {
                        return SQLiteUtil.GetTbOfflineFile(-1, LocalSetting.OfflineKeyUser, parentKey, "", "", "", "", 0, 0);
                    });
                    // A null or empty table leaves the list empty. The folder data, breadcrumb and
                    // tree refresh below still run.
                    if (dtFile != null && dtFile.Rows.Count > 0)
                    {
                        //表示ティック
                        if (_refreshTicks != tagShow)
                        {
                            return;
                        }
                        for (int i = 0; i < dtFile.Rows.Count; i++)
                        {
                            OfflineFileInfoModel offlineFileInfo = new OfflineFileInfoModel();
                            // Numeric columns go through int.Parse and long.Parse. A row with a
                            // non-numeric key or size throws, the catch block logs it, and the
                            // rows added so far stay in the list.
                            offlineFileInfo.key_file = int.Parse(dtFile.Rows[i]["key_file"].ToString());
                            offlineFileInfo.key_user = int.Parse(dtFile.Rows[i]["key_user"].ToString());
                            offlineFileInfo.parent_key = int.Parse(dtFile.Rows[i]["parent_key"].ToString());
                            offlineFileInfo.local_name = dtFile.Rows[i]["local_name"].ToString();
                            offlineFileInfo.local_path_num = dtFile.Rows[i]["local_path_num"].ToString();
                            offlineFileInfo.local_path_name = dtFile.Rows[i]["local_path_name"].ToString();
                            offlineFileInfo.local_update_time = dtFile.Rows[i]["local_update_time"].ToString();
                            offlineFileInfo.local_size = long.Parse(dtFile.Rows[i]["local_size"].ToString());
                            offlineFileInfo.download_time = dtFile.Rows[i]["download_time"].ToString();
                            offlineFileInfo.object_num = dtFile.Rows[i]["object_num"].ToString();
                            offlineFileInfo.name = dtFile.Rows[i]["name"].ToString();
                            offlineFileInfo.path_num = dtFile.Rows[i]["path_num"].ToString();
                            offlineFileInfo.path_name = dtFile.Rows[i]["path_name"].ToString();
                            offlineFileInfo.type = dtFile.Rows[i]["type"].ToString();
                            offlineFileInfo.size = long.Parse(dtFile.Rows[i]["size"].ToString());
                            offlineFileInfo.update_time = dtFile.Rows[i]["update_time"].ToString();
                            offlineFileInfo.access = dtFile.Rows[i]["access"].ToString();
                            offlineFileInfo.extension = dtFile.Rows[i]["extension"].ToString();
                            offlineFileInfo.picture_thumbnail = dtFile.Rows[i]["picture_thumbnail"].ToString();
                            offlineFileInfo.scope = dtFile.Rows[i]["scope"].ToString();
                            offlineFileInfo.parent_object_num = dtFile.Rows[i]["parent_object_num"].ToString();
                            offlineFileInfo.delete_time = dtFile.Rows[i]["delete_time"].ToString();
                            offlineFileInfo.video_preview_flag = dtFile.Rows[i]["video_preview_flag"].ToString();
                            // When the video preview flag is "1", that value is copied into
                            // picture_thumbnail, replacing whatever thumbnail text the row held.
                            if ("1" == offlineFileInfo.video_preview_flag)
                            {
                                offlineFileInfo.picture_thumbnail = offlineFileInfo.video_preview_flag;
                            }
                            offlineFileInfo.from_user_name = dtFile.Rows[i]["from_user_name"].ToString();
                            offlineFileInfo.from_user_num = dtFile.Rows[i]["from_user_num"].ToString();
                            offlineFileInfo.share_flag = dtFile.Rows[i]["share_flag"].ToString();
                            // Only rows of type file get a size text and a location label. Folders
                            // have scope, size text and location emptied, so a sort by location
                            // groups all folders under the empty string.
                            if (FileTypeEnum.file.ToString() == offlineFileInfo.type)
                            {
                                // The size shown comes from local_size, the cache copy's size, not
                                // from the size column.
                                offlineFileInfo.SizeShow = CommonUtils.FileSizeConvert(offlineFileInfo.local_size);
                                offlineFileInfo.FileLocation = GetFileLocation(offlineFileInfo.scope);
                            }
                            else
                            {
                                offlineFileInfo.scope = "";
                                offlineFileInfo.SizeShow = "";
                                offlineFileInfo.FileLocation = "";
                            }
                            // EditNameTag 0 marks a normal row. AddFolderClick uses 1 for the
                            // new-folder placeholder and RenameClick uses 2 for a row being
                            // renamed; several handlers test these values.
                            offlineFileInfo.EditNameTag = 0;
                            offlineFileInfo.EditFileName = "";
                            offlineFileInfo.change_status = dtFile.Rows[i]["change_status"].ToString();
                            _offlineView.OfflineFileInfoData.Add(offlineFileInfo);
                        }
                    }

                    // Local_Path starts empty and stays empty if the folder row is missing.
                    // Lv_offline_ContextMenuOpening disables every item in the empty-area menu
                    // while it is empty.
                    _offlineView.Local_Path = "";
                    _offlineView.OfflineFolder = LocalSetting.GetNewOfflineFileInfoModel(parentKey, parentKey);
                    _offlineView.OfflineFolder.key_file = parentKey;
                    string keyRoute = "";
                    // For a non-root folder, the folder's own row supplies the breadcrumb data.
                    // Example, with R standing for the root key: folder 34 with local_path_num
                    // "R,12", local_path_name "/A/" and local_name "B" gives Local_Path "/A/B/"
                    // and keyRoute "R,12,34".
                    if (keyFolder != LocalSetting.RootObjectNum)
                    {
                        // This second query runs on the UI thread, after the await.
                        DataTable dtFolder = SQLiteUtil.GetTbOfflineFile(parentKey, LocalSetting.OfflineKeyUser, -1, "", "", "", "", 0, 0);
                        if (dtFolder != null && dtFolder.Rows.Count > 0)
                        {
                            _offlineView.OfflineFolder.parent_key = int.Parse(dtFolder.Rows[0]["parent_key"].ToString());
                            _offlineView.OfflineFolder.local_name = dtFolder.Rows[0]["local_name"].ToString();
                            _offlineView.OfflineFolder.local_path_name = dtFolder.Rows[0]["local_path_name"].ToString();
                            _offlineView.OfflineFolder.local_path_num = dtFolder.Rows[0]["local_path_num"].ToString();
                            _offlineView.OfflineFolder.local_update_time = dtFolder.Rows[0]["local_update_time"].ToString();
                            _offlineView.OfflineFolder.update_time = dtFolder.Rows[0]["update_time"].ToString();
                            _offlineView.OfflineFolder.change_status = dtFolder.Rows[0]["change_status"].ToString();
                            _offlineView.Local_Path = _offlineView.OfflineFolder.local_path_name + _offlineView.OfflineFolder.local_name + "/";
                            keyRoute = _offlineView.OfflineFolder.local_path_num + "," + keyFolder;
                        }
                        else
                        {
                            // With no row for the folder, a toast reports it. Local_Path and
                            // keyRoute stay empty, so InitPathView clears the breadcrumb.
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                LocalSetting.ToastMessageShow(GetLangResource("Offline_PathNotExisted"), true, 3000);
                            }));
                        }
                    }
                    else
                    {
                        // The root has no row of its own. Its route is just the root key, which
                        // InitPathView treats as an empty breadcrumb.
                        _offlineView.OfflineFolder.local_path_num = "";
                        _offlineView.OfflineFolder.local_path_name = "/";
                        _offlineView.Local_Path = "/";
                        keyRoute = keyFolder;
                    }
                    //表示ティック
                    if (_refreshTicks != tagShow)
                    {
                        return;
                    }
                    // ItemsSource is assigned only after the tick check just above, so an outdated
                    // call never rebinds the list or rebuilds the breadcrumb.
                    lv_offline.ItemsSource = _offlineView.OfflineFileInfoData;
                    ScrollIntoTop();
                    InitPathView(keyRoute, _offlineView.Local_Path);
                    // Only navigation that should enter history passes isRecordPath true. Back,
                    // forward and the initial load pass false and leave the chain unchanged.
                    if (isRecordPath)
                    {
                        InitNavRecord(keyFolder);
                    }
                    // The main window's offline tree is refreshed for the same key, keeping tree
                    // and list on the same folder.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        TryRefresh(LocalSetting.MainWind.tvi_Offline, keyFolder);
                    }));
                }
                else
                {
                    lv_offline.ItemsSource = _offlineView.OfflineFileInfoData;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                // Clearing the key in finally, even after an early return or an error, lets the
                // next request for any folder run.
                _refreshKey = "";
                //待ち時計を閉鎖
                LocalSetting.CloseWaiting(tagShow);
                // While a sync is running (LocalSetting.IsSyncOffline), an untagged waiting panel
                // is shown again after this call's own panel is closed.
                if (LocalSetting.IsSyncOffline)
                {
                    LocalSetting.ShowWaiting("");
                }
            }
        }
        /// <summary>
        /// ファイルリストの一番上から表示
        /// </summary>
        private void ScrollIntoTop()
        {
            try
            {
                // Set scroll position to the top
                this.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        // ScrollIntoView on the first item returns the list to the top after a
                        // folder change. An empty list is skipped because Items[0] would throw.
                        if (lv_offline.Items.Count > 0)
                        {
                            lv_offline.ScrollIntoView(lv_offline.Items[0]);
                        }
                    }
                    catch { }
                }));
            }
            catch { }
        }
        #endregion

        #region "Path"
        /// <summary>
        /// Path初期化
        /// </summary>
        /// <param name="localPathNum">UI Path Num</param>
        /// <param name="localPathName">UI Path Name</param>
        private void InitPathView(string localPathNum, string localPathName)
        {
            try
            {
                // An empty route or the bare root key means the root folder: the breadcrumb is
                // cleared, and ClearPathBtn leaves the copy-path button hidden.
                if (string.IsNullOrWhiteSpace(localPathNum) || localPathNum == LocalSetting.RootObjectNum)
                {
                    ClearPathBtn();
                    GC.Collect();
                    return;
                }
                ClearPathBtn();
                // Keys and names are paired by index. Example: keyRoute "R,12,34" and Local_Path
                // "/A/B/" split into keys [R,12,34] and names ["",A,B,""]. Index 0 is skipped as
                // the root, then buttons A→12 and B→34 are added. The empty first name lines up
                // with the root key, which is why the root entry is skipped rather than the names
                // shifted.
                List<string> keyList = localPathNum.Split(',').ToList();
                List<string> nameList = localPathName.Split('/').ToList();
                for (int i = 0; i < keyList.Count; i++)
                {
                    if (i == 0 && keyList[0] == LocalSetting.RootObjectNum)
                    {
                        continue;
                    }
                    // With fewer names than keys the button gets an empty caption instead of
                    // throwing.
                    string btnTxt = nameList.Count > i ? nameList[i] : "";
                    // Each button is given its folder key and a command bound to PathNavigation.
                    PathBtn pathBtn = new PathBtn(new DelegateCommand<string>(PathNavigation), keyList[i], btnTxt);
                    spl_Path.Children.Add(pathBtn);
                }
                // The copy-path button is shown only when at least one breadcrumb button was
                // added.
                if (spl_Path.Children.Count > 0)
                {
                    btn_PathCopy.Visibility = Visibility.Visible;
                }
                else
                {
                    btn_PathCopy.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// PathからFileで表示
        /// </summary>
        private void PathNavigation(string keyFolder)
        {
            try
            {
                // Non-numeric keys are ignored. A click on the current folder reloads it without a
                // history entry. Any other key is recorded in history and also selected in the
                // main window's tree.
                if (int.TryParse(keyFolder, out int iKey))
                {
                    if (keyFolder == _offlineView.Key_Folder)
                    {
                        InitViewData(keyFolder, false);
                    }
                    else
                    {
                        InitViewData(keyFolder, true);
                        ItemSelect(LocalSetting.MainWind.tvi_Offline.Items, keyFolder);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// Records keyFolder as the next history entry unless it equals the current one, then sets
        /// both history buttons from the current node. Because the new node replaces NextNode, the
        /// forward button ends disabled after any new entry.
        /// </summary>
        private void InitNavRecord(string keyFolder)
        {
            try
            {
                if (_curPathNode.NodeKey != keyFolder)
                {
                    DoublyLinkedListPathNode node = new DoublyLinkedListPathNode() { NodeKey = keyFolder };
                    _curPathNode.NextNode = node;
                    node.PreNode = _curPathNode;
                    _curPathNode = node;
                }

                // Back is enabled only if a previous node exists, has a key and differs from the
                // current key. Forward below follows the same rule with NextNode.
                if (_curPathNode.PreNode != null &&
                    !string.IsNullOrEmpty(_curPathNode.PreNode.NodeKey) &&
                    _curPathNode.NodeKey != _curPathNode.PreNode.NodeKey)
                {
                    btn_Back.IsEnabled = true;
                }
                else
                {
                    btn_Back.IsEnabled = false;
                }

                if (_curPathNode.NextNode != null &&
                    !string.IsNullOrEmpty(_curPathNode.NextNode.NodeKey) &&
                    _curPathNode.NodeKey != _curPathNode.NextNode.NodeKey)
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
        /// 更新
        /// </summary>
        /// <param name="item"></param>
        /// <param name="keyFolder"></param>
        private void TryRefresh(TreeViewItem item, string keyFolder)
        {
            try
            {
                // The root has its own tree item, tvi_Offline, and is handled apart from the
                // recursive search. If it is expanded it is collapsed and expanded again with
                // _isRefresh cleared. If it is collapsed, InitOfflineChird is sent from a pool
                // task to the main window's dispatcher, so it runs after the current UI work ends.
                if (LocalSetting.RootObjectNum.Equals(keyFolder))
                {
                    LocalSetting.MainWind.tvi_Offline.IsSelected = true;
                    if (LocalSetting.MainWind.tvi_Offline.IsExpanded)
                    {
                        _isRefresh = false;
                        LocalSetting.MainWind.tvi_Offline.IsExpanded = false;
                        LocalSetting.MainWind.tvi_Offline.IsExpanded = true;
                        _isRefresh = true;
                    }
                    else
                    {
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                LocalSetting.MainWind.Dispatcher.Invoke(new Action(() =>
                                {
                                    LocalSetting.MainWind.InitOfflineChird();
                                }));
                            }
                            catch { }
                        });
                    }
                }
                else
                {
                    //図の最初のルなので処理
                    TreeViewItemsRefresh(item, keyFolder);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// Depth-first search of the main window's tree for the item whose DataContext is
        /// keyFolder. A found item is toggled closed and open, or open and closed, and is selected
        /// when its parent is expanded. The return ends only the current level; callers higher up
        /// go on with their next siblings.
        /// </summary>
        private void TreeViewItemsRefresh(TreeViewItem item, string keyFolder)
        {
            if (item.Items.Count > 0)
            {
                foreach (TreeViewItem subItem in item.Items)
                {
                    // Tree items carry the folder key string as DataContext. Items with any other
                    // DataContext give null and never match.
                    string subKeyFolder = subItem.DataContext as string;
                    if (keyFolder == subKeyFolder)
                    {
                        //展開中の場合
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
                        if (item.IsExpanded)
                        {
                            subItem.IsSelected = true;
                        }
                        return;
                    }
                    TreeViewItemsRefresh(subItem, keyFolder);
                }
            }
        }
        /// <summary>
        /// Selects the tree item for keyFolder so the tree follows breadcrumb navigation, with
        /// _isRefresh cleared around each selection change. The recursive calls make nested
        /// Dispatcher.Invoke calls on the thread that already owns the dispatcher, and those run at
        /// once. As in TreeViewItemsRefresh, a match returns from its own level only.
        /// </summary>
        private void ItemSelect(ItemCollection item, string keyFolder)
        {
            try
            {
                LocalSetting.MainWind.Dispatcher.Invoke(new Action(() =>
                {
                    //図のルなので処理
                    if (LocalSetting.RootObjectNum.Equals(keyFolder))
                    {
                        _isRefresh = false;
                        LocalSetting.MainWind.tvi_Offline.IsSelected = true;
                        _isRefresh = true;
                        return;
                    }
                    if (item.Count > 0)
                    {
                        foreach (TreeViewItem subItem in item)
                        {
                            string subKeyFolder = subItem.DataContext as string;
                            if (keyFolder == subKeyFolder)
                            {
                                _isRefresh = false;
                                subItem.IsSelected = true;
                                _isRefresh = true;
                                return;
                            }
                            ItemSelect(subItem.Items, keyFolder);
                        }
                    }
                }));
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// Empties both the visible and the overflow breadcrumb panels and hides the overflow and
        /// copy-path buttons. InitPathView and HomeClick call it before rebuilding the breadcrumb.
        /// </summary>
        private void ClearPathBtn()
        {
            try
            {
                this.spl_Path.Children.Clear();
                this.spl_HidePath.Children.Clear();
                this.grid_HidePathBtn.Visibility = Visibility.Collapsed;
                this.btn_PathCopy.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Keeps the breadcrumb on one line. While the path is wider than the viewport, the
        /// leftmost button moves into the hidden overflow panel; when there is room again, the last
        /// hidden button moves back to the front. One button moves per event, and the layout change
        /// raises ScrollChanged again, so moving goes on until the path fits.
        /// </summary>
        private void Scrv_Path_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                if (spl_Path.Children.Count <= 0)
                {
                    return;
                }
                // _isOperating is shared with CreateFolderView and RenameFileView. While either
                // runs, breadcrumb overflow is not adjusted, and this handler cannot reenter
                // itself while it moves a button.
                if (_isOperating)
                {
                    return;
                }
                _isOperating = true;
                //横のスクロールバーの可視性がVisibleである場合
                if (scrv_Path.ExtentWidth > scrv_Path.ViewportWidth && spl_Path.Children.Count > 1)
                {
                    if (spl_Path.Children[0] is PathBtn btn)
                    {
                        spl_Path.Children.Remove(btn);
                        spl_HidePath.Children.Add(btn);
                        btn.HorizontalAlignment = HorizontalAlignment.Left;
                    }
                }
                else
                {
                    if (scrv_Path.ComputedHorizontalScrollBarVisibility != Visibility.Visible && spl_HidePath.Children.Count > 0)
                    {
                        if (spl_HidePath.Children[spl_HidePath.Children.Count - 1] is PathBtn btn)
                        {
                            // A hidden button comes back only if it fits in the free space.
                            // Example: extent 300 and button 80 give 380; with viewport 400 it
                            // returns, with viewport 370 it stays hidden.
                            if (scrv_Path.ExtentWidth + btn.ActualWidth < scrv_Path.ViewportWidth)
                            {
                                spl_HidePath.Children.Remove(btn);
                                spl_Path.Children.Insert(0, btn);
                            }
                        }
                    }
                }
                //非表表示のPath一覧に値含まれば可視性Visible
                if (spl_HidePath.Children.Count > 0)
                {
                    // The overflow button is shown while at least one button sits in the hidden
                    // panel.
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
        /// The overflow list bd_HidePath opens when the pointer reaches the overflow button. It
        /// closes when the pointer leaves the list itself, not the button.
        /// </summary>
        private void Btn_PathHide_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                bd_HidePath.Visibility = Visibility.Visible;
            }
            catch
            { }
        }
        private void Bd_HidePath_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                bd_HidePath.Visibility = Visibility.Collapsed;
            }
            catch
            { }
        }
        #endregion

        #region "イベント"
        /// <summary>
        /// リソースファイル名から内容を取得する
        /// </summary>
        /// <param name="langKey"></param>
        /// <returns></returns>
        private string GetLangResource(string langKey)
        {
            try
            {
                // FindResource throws for a missing key; the catch turns that into an empty
                // string, so callers always get a string.
                return this.FindResource(langKey).ToString();
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// ファイルの保存場所を表示する
        /// </summary>
        /// <param name="fileScope"></param>
        /// <returns></returns>
        private string GetFileLocation(string fileScope)
        {
            try
            {
                // Maps a file's scope to a localized label for the location column. Any scope
                // other than home, common, favorite and share, including the empty string, gives
                // "".
                if (FileScopeEnum.home.ToString() == fileScope)
                {
                    return LocalSetting.GetLanguageResources("Menu_MyFolder");
                }
                else if (FileScopeEnum.common.ToString() == fileScope)
                {
                    return LocalSetting.GetLanguageResources("Menu_PublicFolder");
                }
                else if (FileScopeEnum.favorite.ToString() == fileScope)
                {
                    return LocalSetting.GetLanguageResources("Menu_Favorite");
                }
                else if (FileScopeEnum.share.ToString() == fileScope)
                {
                    return LocalSetting.GetLanguageResources("Menu_Share");
                }
            }
            catch { }
            return "";
        }
        /// <summary>
        /// ローカルPathを取得する
        /// </summary>
        /// <param name="local_path_name"></param>
        /// <param name="local_name"></param>
        /// <returns></returns>
        private string GetLocalFullPath(string local_path_name, string local_name)
        {
            // Turns a slash-separated offline path into a path under _localRootPath. Example:
            // local_path_name "/A/B/" and local_name "c.txt" give <root>\A\B\c.txt, while "" or
            // "/" give <root>\c.txt. Empty segments from leading, trailing or doubled slashes are
            // dropped. Callers pass "" as local_name to get the folder itself, since Path.Combine
            // then adds nothing.
            try
            {
                if (string.IsNullOrEmpty(local_path_name) || local_path_name == "/")
                {
                    return Path.Combine(_localRootPath, local_name);
                }
                else
                {
                    string localPath = _localRootPath;
                    List<string> pathList = local_path_name.Split('/').Where(x => !string.IsNullOrEmpty(x)).ToList();
                    if (pathList != null && pathList.Count > 0)
                    {
                        foreach (string subPath in pathList)
                        {
                            localPath = Path.Combine(localPath, subPath);
                        }
                    }
                    localPath = Path.Combine(localPath, local_name);
                    return localPath;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return "";
        }
        /// <summary>
        /// 操作されているPathかどうか判断する
        /// </summary>
        /// <param name="offlineFolderList"></param>
        /// <returns></returns>
        private bool PathIsOccupied(List<OfflineFileInfoModel> offlineFolderList)
        {
            // Tells whether any listed folder contains a pending offline download. Each folder is
            // turned into the prefix local_path_num + "," + key_file + ",", and each download's
            // local_path_num + "," is tested against it. Example: folder 34 with path "R,12" gives
            // "R,12,34,"; a download at "R,12,34,56" becomes "R,12,34,56," and matches. The
            // trailing commas keep key 34 from matching 345. Errors are logged and give false.
            try
            {
                if (offlineFolderList != null && offlineFolderList.Count > 0)
                {
                    foreach (OfflineFileInfoModel offlineFolder in offlineFolderList)
                    {
                        if (LocalSetting.DownloadOrderedDict != null
                            && LocalSetting.DownloadOrderedDict.Count > 0)
                        {
                            // Only entries whose DownloadType is Offline count. The filtered list
                            // is rebuilt for every folder checked.
                            List<DownloadItemModel> offlineDownloadList = LocalSetting.DownloadOrderedDict.Values.Cast<DownloadItemModel>().Where(x => x.DownloadType == (int)DownloadTypeEnum.Offline).ToList();
                            if (offlineDownloadList != null && offlineDownloadList.Count > 0)
                            {
                                for (int i = 0; i < offlineDownloadList.Count; i++)
                                {
                                    if (offlineDownloadList[i].OfflineFileInfo != null)
                                    {
                                        string uploadItemPath = offlineDownloadList[i].OfflineFileInfo.local_path_num + ",";
                                        string offlineFolderPath = offlineFolder.local_path_num + "," + offlineFolder.key_file.ToString() + ",";
                                        if (uploadItemPath.StartsWith(offlineFolderPath))
                                        {
                                            return true;
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return false;
        }
        #endregion

        #region "Command"
        /// <summary>
        /// Commandを初期化する
        /// </summary>
        private void InitCommand()
        {
            //戻るボタンDelegateCommand初期化
            _offlineView.BackCommand = new DelegateCommand<object>(BackClick);
            //進むボタンDelegateCommand初期化
            _offlineView.ForwardCommand = new DelegateCommand<object>(ForwardClick);
            //更新ボタンDelegateCommand初期化
            _offlineView.RefreshCommand = new DelegateCommand<object>(RefreshClick);
            //ルートへ戻るボタンDelegateCommand初期化
            _offlineView.HomeCommand = new DelegateCommand<object>(HomeClick);
            //Copyパス初期化
            _offlineView.PathCopyCommand = new DelegateCommand<object>(PathCopyClick);
            //一覧情報ボタンDelegateCommand初期化
            _offlineView.ListInfoCommand = new DelegateCommand<object>(ListInfoClick);
            //ファイル表示ボタンDelegateCommand初期化
            _offlineView.ListViewCommand = new DelegateCommand<object>(ListViewClick);

            //リストタイプボタン
            if (ViewTypeEnum.view.ToString().Equals(LocalSetting.FileViewType))
            {
                // The saved view type sets the list's look at start-up. "view" uses the tile view
                // with the PlainView style; anything else uses the grid view with an empty style.
                // ListViewClick and ListInfoClick switch between the same two pairs later.
                _offlineView.FileViewType = LocalSetting.FileViewType;
                // Resources is searched by each key's text form. If no key's text matches, the
                // list keeps its current style.
                foreach (var key in this.Resources.Keys)
                {
                    if ("TargetType=TordaZa.Style.ControlEx.PlainView ID=PlainViewDSK".Equals(key.ToString()))
                    {
                        this.lv_offline.Style = this.Resources[key] as System.Windows.Style;
                    }
                }
                // tileView and gridView are page resources. FindResource throws if one is missing,
                // and this method has no catch, so the exception reaches the constructor.
                this.lv_offline.View = this.FindResource("tileView") as ViewBase;
            }
            else
            {
                _offlineView.FileViewType = LocalSetting.FileViewType;
                this.lv_offline.Style = new System.Windows.Style();
                this.lv_offline.View = this.FindResource("gridView") as ViewBase;
            }
        }
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The cast assumes the sender is a MenuItem; anything else throws and is logged.
                MenuItem menuItem = (MenuItem)sender;
                switch (menuItem.Name.ToString())
                {
                    // Items are told apart by their x:Name. Both paste entries, from the file menu
                    // and the empty-area menu, run PasteClick. Names not listed do nothing.
                    case "OpenCommand":
                        OpenClick("Open");
                        break;
                    case "OpenWithCommand":
                        OpenClick("OpenWith");
                        break;
                    case "DownloadCommand":
                        DownloadClick(null);
                        break;
                    case "RenameCommand":
                        RenameClick(null);
                        break;
                    case "CopyCommand":
                        CopyClick(null);
                        break;
                    case "MoveCommand":
                        MoveClick(null);
                        break;
                    case "PasteCommand":
                        PasteClick(null);
                        break;
                    case "ListViewPasteCommand":
                        PasteClick(null);
                        break;
                    case "DeleteCommand":
                        DeleteClick(null);
                        break;
                    case "AddFolderCommand":
                        AddFolderClick(null);
                        break;
                    case "FileInfoCommand":
                        FileInfoClick(null);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// 戻るボタンクリック時
        /// </summary>
        private void BackClick(object para)
        {
            try
            {
                // Moves back only when the previous node exists, has a key and differs from the
                // current key. Forward becomes available at once, since the node just left is now
                // NextNode. Back stays enabled only if another distinct node lies behind. Errors
                // here show a message box, while most other handlers only log them.
                if (_curPathNode != null && !string.IsNullOrEmpty(_curPathNode.NodeKey) &&
                    _curPathNode.PreNode != null && !string.IsNullOrEmpty(_curPathNode.PreNode.NodeKey) &&
                    _curPathNode.NodeKey != _curPathNode.PreNode.NodeKey)
                {
                    _curPathNode = _curPathNode.PreNode;
                    InitViewData(_curPathNode.NodeKey, false);
                    btn_Forward.IsEnabled = true;
                    if (_curPathNode.PreNode != null && !string.IsNullOrEmpty(_curPathNode.PreNode.NodeKey) &&
                        _curPathNode.NodeKey != _curPathNode.PreNode.NodeKey)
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
        /// 前へボタンクリック時
        /// </summary>
        private void ForwardClick(object para)
        {
            try
            {
                // Mirror of BackClick: steps to NextNode, reloads it without recording, enables
                // back, and leaves forward enabled only if a further distinct node exists.
                if (_curPathNode != null && !string.IsNullOrEmpty(_curPathNode.NodeKey) &&
                    _curPathNode.NextNode != null && !string.IsNullOrEmpty(_curPathNode.NextNode.NodeKey) &&
                    _curPathNode.NodeKey != _curPathNode.NextNode.NodeKey)
                {
                    _curPathNode = _curPathNode.NextNode;
                    InitViewData(_curPathNode.NodeKey, false);
                    btn_Back.IsEnabled = true;
                    if (_curPathNode.NextNode != null && !string.IsNullOrEmpty(_curPathNode.NextNode.NodeKey) &&
                        _curPathNode.NodeKey != _curPathNode.NextNode.NodeKey)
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
        /// リストボタンクリック時
        /// </summary>
        private void ListInfoClick(object para)
        {
            // Switches to the grid view and saves "list" per user through
            // SQLiteUtil.SaveTbUserConfig, so InitCommand picks it again next time. LocalSetting
            // and the view model get the same value.
            try
            {
                this.lv_offline.Style = new System.Windows.Style();
                this.lv_offline.View = this.FindResource("gridView") as ViewBase;
                SQLiteUtil.SaveTbUserConfig(LocalSetting.OfflineKeyUser, "FileViewType", ViewTypeEnum.list.ToString());
                LocalSetting.FileViewType = ViewTypeEnum.list.ToString();
                _offlineView.FileViewType = ViewTypeEnum.list.ToString();
                lv_offline.Focus();
            }
            catch { }
        }
        /// <summary>
        /// ファイル表示ボタンクリック時
        /// </summary>
        private void ListViewClick(object para)
        {
            try
            {
                // Same style lookup as in InitCommand, followed by the tile view. The choice is
                // saved as "view".
                foreach (var key in this.Resources.Keys)
                {
                    if ("TargetType=TordaZa.Style.ControlEx.PlainView ID=PlainViewDSK".Equals(key.ToString()))
                    {
                        this.lv_offline.Style = this.Resources[key] as System.Windows.Style;
                    }
                }
                this.lv_offline.View = this.FindResource("tileView") as ViewBase;
                SQLiteUtil.SaveTbUserConfig(LocalSetting.OfflineKeyUser, "FileViewType", ViewTypeEnum.view.ToString());
                LocalSetting.FileViewType = ViewTypeEnum.view.ToString();
                _offlineView.FileViewType = ViewTypeEnum.view.ToString();
                lv_offline.Focus();
            }

            catch { }
        }
        /// <summary>
        /// 更新ボタンクリック時
        /// </summary>
        public async void RefreshClick(object para)
        {
            try
            {
                // The reload goes from a pool thread to the main window's dispatcher, so callers
                // on the UI thread return before InitViewData starts. isRecordPath true lets
                // InitNavRecord reset the history buttons; nothing is appended, because the key
                // equals the current node's key.
                await Task.Factory.StartNew(() =>
                {
                    try
                    {
                        LocalSetting.MainWind.Dispatcher.Invoke(new Action(() =>
                        {
                            try
                            {
                                InitViewData(_offlineView.Key_Folder, true);
                            }
                            catch { }
                        }));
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
        /// ルートへ戻るボタンクリック時
        /// </summary>
        private void HomeClick(object para)
        {
            try
            {
                // Clears the breadcrumb at once and points the view model at the root before
                // loading. A para equal to the root key starts a new history chain and disables
                // both history buttons. Any other call records the root as a normal history step.
                ClearPathBtn();
                _offlineView.Local_Path = "/";
                _offlineView.Key_Folder = LocalSetting.RootObjectNum;
                if (para != null && para.ToString().Equals(LocalSetting.RootObjectNum))
                {
                    _curPathNode = new DoublyLinkedListPathNode() { NodeKey = _offlineView.Key_Folder };
                    InitViewData(_offlineView.Key_Folder, false);
                    btn_Back.IsEnabled = false;
                    btn_Forward.IsEnabled = false;
                }
                else
                {
                    InitViewData(_offlineView.Key_Folder, true);
                }
                _isRefresh = false;
                // The tree's root item is selected with _isRefresh cleared, as in ItemSelect.
                LocalSetting.MainWind.tvi_Offline.IsSelected = true;
                _isRefresh = true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// Copyパスクリック時
        /// </summary>
        private void PathCopyClick(object para)
        {
            try
            {
                // The slash form of the current folder, such as "/A/B/", is copied, not the disk
                // path under the cache folder.
                Clipboard.SetDataObject(_offlineView.Local_Path);
                LocalSetting.ToastMessageShow(this.FindResource("Msg_Copied").ToString(), false, 3000);
            }
            catch
            { }
        }
        /// <summary>
        /// フォルダ追加ボタンクリック時
        /// </summary>
        private void AddFolderClick(object para)
        {
            try
            {
                // Adds an unsaved placeholder row, keyed by LocalSetting.NewFileObj and marked
                // EditNameTag 1, at the end of the list, then selects it. Nothing is written to
                // disk or the database here; Txt_fileNameEdit_LostFocus and CreateFolderView do
                // that once a name is entered, or remove the row if the name is left empty.
                lv_offline.SelectedItem = null;
                CkbAll_UnChecked();
                // The placeholder's parent is the current folder. A non-numeric Key_Folder makes
                // int.Parse throw, and the empty catch drops the action.
                OfflineFileInfoModel offlineFileInfo = LocalSetting.GetNewOfflineFileInfoModel(int.Parse(LocalSetting.NewFileObj), int.Parse(_offlineView.Key_Folder));
                offlineFileInfo.EditNameTag = 1;
                _offlineView.OfflineFileInfoData.Add(offlineFileInfo);
                lv_offline.SelectedItem = offlineFileInfo;
                lv_offline.ScrollIntoView(offlineFileInfo);
            }
            catch { }
        }
        /// <summary>
        /// 開くボタンクリック時
        /// </summary>
        private void OpenClick(object para)
        {
            try
            {
                // Rows in edit mode (EditNameTag above 0) are not opened. Folders are entered with
                // a history record. Files are opened from the local cache copy only, and a missing
                // cache file just shows a toast.
                if (lv_offline.SelectedItem == null)
                {
                    return;
                }
                OfflineFileInfoModel offlineFileInfo = lv_offline.SelectedItem as OfflineFileInfoModel;
                if (offlineFileInfo != null)
                {
                    if (offlineFileInfo.EditNameTag > 0)
                    {
                        return;
                    }

                    if (FileTypeEnum.dir.ToString().Equals(offlineFileInfo.type))
                    {
                        InitViewData(offlineFileInfo.key_file.ToString(), true);
                    }
                    else
                    {
                        string fileName = GetLocalFullPath(offlineFileInfo.local_path_name, offlineFileInfo.local_name);
                        if (!File.Exists(fileName))
                        {
                            LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Offline_LocalNotExisted"), true, 3000);
                            return;
                        }
                        // para picks the open method, with null or empty meaning "Open".
                        // "OpenWith", or a file with no extension, goes to
                        // CommonUtils.DoOpenFileWith; anything else goes to
                        // LocalSetting.RunOpenFile. Both run on a pool thread, so this handler
                        // returns without waiting for them.
                        string openMethod = para == null || string.IsNullOrEmpty(para.ToString()) ? "Open" : para.ToString();
                        //指定プログラムで開く
                        if ("OpenWith".Equals(openMethod) || string.IsNullOrWhiteSpace(offlineFileInfo.extension))
                        {
                            Task.Factory.StartNew(() =>
                            {
                                CommonUtils.DoOpenFileWith(fileName);
                            });
                        }
                        else
                        {
                            Task.Factory.StartNew(() =>
                            {
                                LocalSetting.RunOpenFile(fileName);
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
        /// ダウンロードボタンクリック時
        /// </summary>
        private void DownloadClick(object para)
        {
            // Saves a copy of the selected cache item to a place chosen in a Windows Forms save
            // dialog. The chosen full name is split into folder and file name for CopyDownload.
            // overwrite is true because the dialog's OverwritePrompt has already asked about an
            // existing file.
            try
            {
                if (lv_offline.SelectedItem == null)
                {
                    return;
                }
                OfflineFileInfoModel offlineFileInfo = lv_offline.SelectedItem as OfflineFileInfoModel;

                if (offlineFileInfo != null)
                {
                    //デフォルト名、このフォルダにファイル名
                    System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                    // The dialog proposes the item's local name.
                    saveFileDialog.FileName = offlineFileInfo.local_name;
                    //指定のフィルタを使用して一ダイアログボックスのタイトルを選択
                    saveFileDialog.Title = LocalSetting.Title;
                    //デフォルトのフィルタインデックスは、テキストアルファベット順で表示するファイル、"フィルタで定義します。先頭のインデックスをダイアログボックスのファイルの種類リストボックスでは、1であります。」
                    saveFileDialog.FilterIndex = 1;
                    //ダイアログボックスを閉じる前に、現在のディレクトリをリセット
                    saveFileDialog.RestoreDirectory = true;
                    //ファイルのフィルタリングは、ユーザーに提供するテキストを選択するオプションを決定
                    saveFileDialog.Filter = "";
                    //このダイアログボックスを使用するには、ユーザーを指定する場合にファイル名が既存?場合
                    saveFileDialog.OverwritePrompt = true;
                    //ファイル名のチェックをするかどうかに決定
                    saveFileDialog.ValidateNames = false;
                    //チェックファイルが存在しています
                    saveFileDialog.CheckFileExists = false;
                    //チェックパスが存在しています
                    saveFileDialog.CheckPathExists = true;
                    try
                    {
                        //ダイアログ下一つの特定のフォルダを開く
                        if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            string InitialDirectory = saveFileDialog.InitialDirectory;
                            FileInfo fileInfo = new FileInfo(saveFileDialog.FileName);
                            CopyDownload(new List<OfflineFileInfoModel>() { offlineFileInfo }, fileInfo.DirectoryName, fileInfo.Name, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors from the dialog or the copy start are shown as a toast rather
                        // than logged.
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
        /// 名前変更ボタンクリック時
        /// </summary>
        private void RenameClick(object para)
        {
            try
            {
                // Puts the selected row into rename mode (EditNameTag 2) with the editable part of
                // its name. Folders and files without an extension show the whole name; other
                // files show the name without its last extension, so "report.v2.txt" gives
                // "report.v2". RenameFileView adds the extension back.
                OfflineFileInfoModel offlineFileInfo = lv_offline.SelectedItem as OfflineFileInfoModel;

                if (offlineFileInfo != null)
                {
                    offlineFileInfo.EditFileName = "";
                    //フォルダの場合
                    if (FileTypeEnum.dir.ToString() == offlineFileInfo.type)
                    {
                        offlineFileInfo.EditFileName = offlineFileInfo.local_name;
                    }
                    else
                    {
                        //拡張子がない場合、
                        if (string.IsNullOrEmpty(offlineFileInfo.extension))
                        {
                            offlineFileInfo.EditFileName = offlineFileInfo.local_name;
                        }
                        else
                        {
                            //拡張子を欠いファイル名を取得する
                            offlineFileInfo.EditFileName = Path.GetFileNameWithoutExtension(offlineFileInfo.local_name);
                        }
                    }
                    offlineFileInfo.EditNameTag = 2;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// Copyボタンクリック時
        /// </summary>
        private void CopyClick(object para)
        {
            try
            {
                // The stored list is emptied first, so a refused or empty selection also drops an
                // earlier copy or move. The stored list holds the shown model objects themselves,
                // without the root and the unsaved placeholder.
                _offlineView.CopyFileInfoList = new List<OfflineFileInfoModel>();
                if (lv_offline.SelectedItems.Count > 0)
                {
                    // Only folders can hold pending downloads, so only selected folders go to
                    // PathIsOccupied; one occupied folder blocks the whole copy.
                    List<OfflineFileInfoModel> offlineFolderList = lv_offline.SelectedItems.Cast<OfflineFileInfoModel>()
                        .Where(x => x.type == FileTypeEnum.dir.ToString() && x.key_file.ToString() != LocalSetting.NewFileObj).ToList();
                    if (PathIsOccupied(offlineFolderList))
                    {
                        LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Offline_PathOccupiedNoCopy"), true, 3000);
                        return;
                    }
                    _offlineView.CopyOrMove = "Copy";
                    _offlineView.CopyFileInfoList = lv_offline.SelectedItems.Cast<OfflineFileInfoModel>()
                        .Where(x => x.key_file.ToString() != LocalSetting.RootObjectNum && x.key_file.ToString() != LocalSetting.NewFileObj).ToList();

                    if (_offlineView.CopyFileInfoList != null && _offlineView.CopyFileInfoList.Count > 0)
                    {
                        LocalSetting.ToastMessageShow(GetLangResource("Msg_Copied").ToString(), false, 3000);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// 移動ボタンクリック時
        /// </summary>
        private void MoveClick(object para)
        {
            try
            {
                // Same as CopyClick but marks the list as "Move" and shows the same copied
                // message. Nothing changes on disk or in the database until PasteClick.
                _offlineView.CopyFileInfoList = new List<OfflineFileInfoModel>();
                if (lv_offline.SelectedItems.Count > 0)
                {
                    List<OfflineFileInfoModel> offlineFolderList = lv_offline.SelectedItems.Cast<OfflineFileInfoModel>()
                        .Where(x => x.type == FileTypeEnum.dir.ToString() && x.key_file.ToString() != LocalSetting.NewFileObj).ToList();
                    if (PathIsOccupied(offlineFolderList))
                    {
                        LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Offline_PathOccupiedNoMove"), true, 3000);
                        return;
                    }
                    _offlineView.CopyOrMove = "Move";
                    _offlineView.CopyFileInfoList = lv_offline.SelectedItems.Cast<OfflineFileInfoModel>()
                        .Where(x => x.key_file.ToString() != LocalSetting.RootObjectNum && x.key_file.ToString() != LocalSetting.NewFileObj).ToList();

                    if (_offlineView.CopyFileInfoList != null && _offlineView.CopyFileInfoList.Count > 0)
                    {
                        LocalSetting.ToastMessageShow(GetLangResource("Msg_Copied").ToString(), false, 3000);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// 貼り付けボタンクリック時
        /// </summary>
        private async void PasteClick(object para)
        {
            try
            {
                // A paste runs only when a list and a mode are stored and the items came from
                // another folder, judged by the first item's parent_key. Pasting into the source
                // folder does nothing; Lv_offline_ContextMenuOpening hides the paste entries in
                // that case.
                if (_offlineView.CopyFileInfoList.Count > 0 && !string.IsNullOrEmpty(_offlineView.CopyOrMove))
                {
                    if (_offlineView.CopyFileInfoList[0].parent_key.ToString() != _offlineView.Key_Folder)
                    {
                        // Example: 990 rows shown plus 11 to paste gives 1001 > 1000, so the paste
                        // is refused with the copy or move limit message.
                        if (_offlineView.OfflineFileInfoData.Count + _offlineView.CopyFileInfoList.Count > 1000)
                        {
                            if (_offlineView.CopyOrMove == "Copy")
                            {
                                LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_CopyLimit"), true, 3000);
                            }
                            else
                            {
                                LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_MoveLimit"), true, 3000);
                            }
                            return;
                        }
                        // For a move the occupancy check is repeated, because the download queue
                        // can change between MoveClick and the paste.
                        if (_offlineView.CopyOrMove == "Move")
                        {
                            List<OfflineFileInfoModel> offlineFolderList = _offlineView.CopyFileInfoList
                                .Where(x => x.type == FileTypeEnum.dir.ToString() && x.key_file.ToString() != LocalSetting.NewFileObj).ToList();
                            if (PathIsOccupied(offlineFolderList))
                            {
                                LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Offline_PathOccupiedNoMove"), true, 3000);
                                return;
                            }
                        }
                        foreach (OfflineFileInfoModel offlineFileInfo in _offlineView.CopyFileInfoList)
                        {
                            // A folder cannot go into itself or below it. Example: folder "B" with
                            // local_path_name "/A/" gives the prefix "/A/B/"; a Local_Path of
                            // "/A/B/C/" starts with it, so the paste is refused.
                            if (FileTypeEnum.dir.ToString() == offlineFileInfo.type && _offlineView.Local_Path.StartsWith(offlineFileInfo.local_path_name + offlineFileInfo.local_name + "/"))
                            {
                                string strErrMsg = "";
                                if (_offlineView.CopyOrMove == "Copy")
                                {
                                    strErrMsg = LocalSetting.GetLanguageResources("Offline_CannotCopyToSubfolder");
                                }
                                else
                                {
                                    strErrMsg = LocalSetting.GetLanguageResources("Offline_CannotMoveToSubfolder");
                                }
                                LocalSetting.ToastMessageShow(strErrMsg, true, 3000);
                                return;
                            }
                            // A target row with the same name, compared without case, or a target
                            // file with the same object_num and scope stops the whole paste before
                            // anything is copied.
                            if (_offlineView.OfflineFileInfoData.Where(x => (x.local_name.ToLower() == offlineFileInfo.local_name.ToLower() ||
                                (x.object_num == offlineFileInfo.object_num && x.scope == offlineFileInfo.scope && x.type == FileTypeEnum.file.ToString()))).Count() > 0)
                            {
                                LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Offline_FileExisted"), true, 3000);
                                return;
                            }
                        }
                        //キャッシュ容量を超えそうな判断の場合
                        if (!LocalSetting.ISCacheDiskSpaceSufficient(GetSumFileSize(_offlineView.CopyFileInfoList)))
                        {
                            LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_DiskSpace"), true, 3000);
                            return;
                        }

                        // One tag is passed to both ShowWaiting and CloseWaiting.
                        string tagShow = DateTime.Now.Ticks.ToString();
                        // The current folder is captured here; the new path names and the
                        // _avoidWatcherPathList cleanup in finally both use this value.
                        string localPathName = _offlineView.Local_Path;
                        try
                        {
                            LocalSetting.ShowWaiting(tagShow);
                            await Task.Factory.StartNew(() =>
                            {
                                try
                                {
                                    // Every item is taken from the first item's source folder, as
                                    // copy and move collect their items from one folder view.
                                    string sourcePath = GetLocalFullPath(_offlineView.CopyFileInfoList[0].local_path_name, "");
                                    string destinationPath = GetLocalFullPath(_offlineView.Local_Path, "");
                                    int parent_key_new_int = int.Parse(_offlineView.Key_Folder);
                                    // New path numbers for the pasted rows: the root key alone at
                                    // the root, otherwise the current folder's own local_path_num
                                    // plus its key, such as "R" + ",12" giving "R,12".
                                    string localPathNum = LocalSetting.RootObjectNum;
                                    if (_offlineView.Key_Folder != LocalSetting.RootObjectNum)
                                    {
                                        localPathNum = _offlineView.OfflineFolder.local_path_num + "," + _offlineView.Key_Folder;
                                    }

                                    foreach (OfflineFileInfoModel offlineFileInfo in _offlineView.CopyFileInfoList)
                                    {
                                        string localPath = localPathName + offlineFileInfo.local_name;
                                        string avoidPath = localPath.ToLower();
                                        // Each target path, in slash form and lower case, is added
                                        // to the main window's _avoidWatcherPathList before the
                                        // disk work and removed in the finally block below.
                                        if (!LocalSetting.MainWind._avoidWatcherPathList.Contains(avoidPath))
                                        {
                                            LocalSetting.MainWind._avoidWatcherPathList.Add(avoidPath);
                                        }
                                        string sourcePathLocal = Path.Combine(sourcePath, offlineFileInfo.local_name);
                                        string destinationPathLocal = Path.Combine(destinationPath, offlineFileInfo.local_name);
                                        // Disk work is skipped when source and target are the same
                                        // path, ignoring case, or when the name is blank or only
                                        // dots. For folders, CommonUtils.DeleteDirectory is called
                                        // on the target before CommonUtils.CopyDirectory; files
                                        // are copied with overwrite.
                                        if (sourcePathLocal.ToLower() != destinationPathLocal.ToLower() && CheckFileNameChar(offlineFileInfo.local_name))
                                        {
                                            if (FileTypeEnum.dir.ToString() == offlineFileInfo.type)
                                            {
                                                CommonUtils.DeleteDirectory(destinationPathLocal, true);
                                                CommonUtils.CopyDirectory(sourcePathLocal, destinationPathLocal, true);
                                            }
                                            else
                                            {
                                                //サーバ側：名前で重複することができます
                                                File.Copy(sourcePathLocal, destinationPathLocal, true);
                                            }
                                        }
                                        // Copy: the shown model objects take the new parent and
                                        // paths, and CopyPath inserts rows for them and their
                                        // subtrees. Move: ChangePathName rewrites the existing
                                        // rows, then the source is removed from disk.
                                        if (_offlineView.CopyOrMove == "Copy")
                                        {
                                            offlineFileInfo.parent_key = parent_key_new_int;
                                            offlineFileInfo.local_path_num = localPathNum;
                                            offlineFileInfo.local_path_name = localPathName;
                                            CopyPath(offlineFileInfo, new List<int>());
                                        }
                                        else if (_offlineView.CopyOrMove == "Move")
                                        {
                                            ChangePathName(offlineFileInfo.key_file, parent_key_new_int, localPathNum, offlineFileInfo.local_name, localPathName, offlineFileInfo.type, new List<int>());
                                            if (sourcePathLocal.ToLower() != destinationPathLocal.ToLower())
                                            {
                                                //パスのチェック：深い過ぎてユーザーの意志に反していないかどうか（一つ文字が長い場合カットして削除）
                                                if (CheckFileNameChar(offlineFileInfo.local_name) && sourcePathLocal.Length > 3 && sourcePathLocal.Contains(":") && sourcePathLocal.Contains(LocalSetting.DataRootDir))
                                                {
                                                    if (FileTypeEnum.dir.ToString() == offlineFileInfo.type)
                                                    {
                                                        DirectoryInfo dataDirParent = new DirectoryInfo(sourcePathLocal);
                                                        if (dataDirParent.Parent != null)
                                                        {
                                                            Directory.Delete(sourcePathLocal, true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        File.Delete(sourcePathLocal);
                                                    }
                                                }

                                            }
                                        }
                                    }
                                    // Runs on the pool thread, so the toast goes through the page
                                    // dispatcher.
                                    this.Dispatcher.Invoke(new Action(() =>
                                    {
                                        LocalSetting.ToastMessageShow(GetLangResource("Msg_Pasted"), false, 3000);
                                    }));
                                }
                                catch (Exception ex)
                                {
                                    this.Dispatcher.Invoke(new Action(() =>
                                    {
                                        // An exception stops the loop. Items already copied or
                                        // moved stay where they are, and the rest are not
                                        // processed.
                                        LocalSetting.ToastMessageShow(GetLangResource("Msg_Error"), true, 3000);
                                    }));
                                    LogUtil.Error(ex);
                                }
                            });
                        }
                        catch (Exception ex)
                        {
                            LogUtil.Error(ex);
                        }
                        finally
                        {
                            LocalSetting.CloseWaiting(tagShow);
                            // Entries are removed using the captured localPathName, so the same
                            // strings added above are taken out.
                            foreach (OfflineFileInfoModel offlineFileInfo in _offlineView.CopyFileInfoList)
                            {
                                string localPath = localPathName + offlineFileInfo.local_name;
                                string avoidPath = localPath.ToLower();
                                if (LocalSetting.MainWind._avoidWatcherPathList.Contains(avoidPath))
                                {
                                    LocalSetting.MainWind._avoidWatcherPathList.Remove(avoidPath);
                                }
                            }
                        }

                        // After any paste that got past the checks, the view is reloaded and the
                        // stored list cleared, whether or not it succeeded. Refused pastes return
                        // earlier and keep the list for another try.
                        RefreshClick(null);
                        _offlineView.CopyFileInfoList = new List<OfflineFileInfoModel>();
                        _offlineView.CopyOrMove = "";
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// Inserts a row for offlineFileInfo and, for a folder, rows for everything under it,
        /// recursing down the tree. keyOperList holds the keys already handled in this paste and
        /// stops repeats; the placeholder key is exempt from that check. Folders get
        /// local_update_time set to now, converted with the "Tokyo Standard Time" zone id.
        /// </summary>
        private void CopyPath(OfflineFileInfoModel offlineFileInfo, List<int> keyOperList)
        {
            if (offlineFileInfo.key_file.ToString() != LocalSetting.NewFileObj)
            {
                if (keyOperList.Contains(offlineFileInfo.key_file))
                {
                    return;
                }
            }
            if (FileTypeEnum.dir.ToString() == offlineFileInfo.type)
            {
                offlineFileInfo.local_update_time = CommonUtils.TimeConvertLocalTo(CommonUtils.GetNowString("yyyy-MM-dd HH:mm:ss"), "Tokyo Standard Time");
            }
            // Children are visited only when the insert reports at least one row written.
            if (SQLiteUtil.InsertTbOfflineFile(offlineFileInfo) > 0)
            {
                keyOperList.Add(offlineFileInfo.key_file);
                if (FileTypeEnum.dir.ToString() == offlineFileInfo.type)
                {
                    // The child query uses offlineFileInfo.key_file, the source folder's key. The
                    // inserted folder's key is looked up separately by parent key, path numbers,
                    // name and type.
                    DataTable dt = SQLiteUtil.GetTbOfflineFile(-1, LocalSetting.OfflineKeyUser, offlineFileInfo.key_file, "", "", "", "", 0, 0);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        //または、反復的に子階層フィルダをコピーをして、子フィルダのKey番号が変わるため。
                        DataTable dtParent = SQLiteUtil.GetOfflineFolder(-1, LocalSetting.OfflineKeyUser, offlineFileInfo.parent_key, offlineFileInfo.local_path_num, offlineFileInfo.local_name, FileTypeEnum.dir.ToString());

                        if (dtParent != null && dtParent.Rows.Count > 0)
                        {
                            // Each child gets the new key as parent, path numbers extended with
                            // it, and the path name extended with the folder's name. Example:
                            // folder "B" pasted with path "R,12" and "/A/" and found as key 77
                            // gives children "R,12,77" and "/A/B/".
                            int parentKeyNew = int.Parse(dtParent.Rows[0]["key_file"].ToString());
                            foreach (DataRow dr in dt.Rows)
                            {
                                OfflineFileInfoModel offlineFileInfoChild = SQLiteUtil.GetOfflineFileInfoModel(dr);
                                //言った通り、フィルダ番号が変わります
                                offlineFileInfoChild.parent_key = parentKeyNew;
                                offlineFileInfoChild.local_path_num = offlineFileInfo.local_path_num + "," + parentKeyNew.ToString();
                                offlineFileInfoChild.local_path_name = offlineFileInfo.local_path_name + offlineFileInfo.local_name + "/";
                                //同じPath下で同じ名で存在できない
                                CopyPath(offlineFileInfoChild, keyOperList);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Rewrites row key_file with a new parent, path numbers, name and path name, then does the
        /// same for every descendant, extending the paths on the way down. Keys do not change, so
        /// the folder's own key goes into its children's path. Example: folder 34 named "B" moved
        /// to "R,12" and "/A/" gives its children "R,12,34" and "/A/B/". keyOperList stops a key
        /// from being handled twice.
        /// </summary>
        private void ChangePathName(int key_file, int parent_key, string local_path_num_new, string local_name, string local_path_name_new, string type, List<int> keyOperList)
        {
            if (key_file.ToString() != LocalSetting.NewFileObj)
            {
                if (keyOperList.Contains(key_file))
                {
                    return;
                }
            }
            string local_update_time = "";
            // Only folder rows get a new local_update_time; file rows pass empty strings for time
            // and status.
            if (FileTypeEnum.dir.ToString() == type)
            {
                local_update_time = CommonUtils.TimeConvertLocalTo(CommonUtils.GetNowString("yyyy-MM-dd HH:mm:ss"), "Tokyo Standard Time");
            }
            if (SQLiteUtil.UpdateTbOfflineFilePath(key_file, parent_key, local_path_num_new, local_name, local_path_name_new, local_update_time, "") > 0)
            {
                keyOperList.Add(key_file);
                if (FileTypeEnum.dir.ToString() == type)
                {
                    DataTable dt = SQLiteUtil.GetTbOfflineFile(-1, LocalSetting.OfflineKeyUser, key_file, "", "", "", "", 0, 0);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            int keyFile_new = int.Parse(dr["key_file"].ToString());//このwhileループデータの中ChangePathNameのキーが変わるので、この変数はキー受信。
                            string local_path_num_newNew = local_path_num_new + "," + key_file.ToString();//これも変わる、キー渡すのが要る。
                            string local_name_new = dr["local_name"].ToString();
                            string local_path_name_newNew = local_path_name_new + local_name + "/";
                            string type_new = dr["type"].ToString();

                            ChangePathName(keyFile_new, key_file, local_path_num_newNew, local_name_new, local_path_name_newNew, type_new, keyOperList);
                        }
                    }

                }
            }
        }
        /// <summary>
        /// 削除ボタンクリック時
        /// </summary>
        private void DeleteClick(object para)
        {
            try
            {
                if (lv_offline.SelectedItems != null && lv_offline.SelectedItems.Count > 0)
                {
                    // DeleteWin is owned by the main window and opened modally. Only a true
                    // DialogResult clears the stored copy or move list and deletes.
                    DeleteWin deleteWin = new DeleteWin(FunctionPageEnum.myFolder.ToString());
                    deleteWin.Owner = LocalSetting.MainWind;
                    deleteWin.ShowDialog();
                    if (deleteWin.DialogResult == true)
                    {
                        _offlineView.CopyFileInfoList = new List<OfflineFileInfoModel>();
                        _offlineView.CopyOrMove = "";
                        DeleteFileView();
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// 削除ファイルリスト
        /// </summary>
        private void DeleteFileView()
        {
            // Deletes each selected row from the database, then its cache copy from disk. The
            // database step comes first, so a later disk error leaves rows already removed. A
            // pending download inside a selected folder blocks the whole delete and skips the
            // reload; otherwise the list is reloaded.
            if (lv_offline.SelectedItems.Count > 0)
            {
                string tagShow = DateTime.Now.Ticks.ToString();
                try
                {
                    LocalSetting.ShowWaiting(tagShow);
                    CommonUtils.DoEvents();

                    List<OfflineFileInfoModel> offlineFolderList = lv_offline.SelectedItems.Cast<OfflineFileInfoModel>()
                        .Where(x => x.type == FileTypeEnum.dir.ToString() && x.key_file.ToString() != LocalSetting.NewFileObj).ToList();
                    if (PathIsOccupied(offlineFolderList))
                    {
                        LocalSetting.ToastMessageShow(GetLangResource("Offline_PathOccupiedNoDelete"), true, 3000);
                        return;
                    }
                    _offlineView.CopyFileInfoList = new List<OfflineFileInfoModel>();
                    _offlineView.CopyOrMove = "";
                    // The placeholder row has no database row or disk copy and is skipped.
                    foreach (OfflineFileInfoModel offlineFileInfo in lv_offline.SelectedItems)
                    {
                        if (offlineFileInfo.key_file.ToString() != LocalSetting.NewFileObj)
                        {
                            string fullPath = GetLocalFullPath(offlineFileInfo.local_path_name, offlineFileInfo.local_name);
                            if (FileTypeEnum.dir.ToString() == offlineFileInfo.type)
                            {
                                // Folders go through DeleteTbOfflineFolder and files through
                                // DeleteTbOfflineFile. Disk removal uses the same guards as the
                                // move code: an existing item, a name not all dots, a path longer
                                // than 3 characters containing ':' and DataRootDir, and a parent
                                // directory for folders.
                                SQLiteUtil.DeleteTbOfflineFolder(offlineFileInfo.key_file);
                                //サーバ上ファイルが存在するかどうか
                                if (Directory.Exists(fullPath) && CheckFileNameChar(offlineFileInfo.local_name) && fullPath.Length > 3 && fullPath.Contains(":") && fullPath.Contains(LocalSetting.DataRootDir))
                                {
                                    //親ディレクトリ存在するかどうか判断する
                                    DirectoryInfo dataDirParent = new DirectoryInfo(fullPath);
                                    if (dataDirParent.Parent != null)
                                    {
                                        Directory.Delete(fullPath, true);
                                    }
                                }
                            }
                            else
                            {
                                SQLiteUtil.DeleteTbOfflineFile(offlineFileInfo.key_file, -1, -1);
                                if (File.Exists(fullPath) && CheckFileNameChar(offlineFileInfo.local_name) && fullPath.Length > 3 && fullPath.Contains(":") && fullPath.Contains(LocalSetting.DataRootDir))
                                {
                                    File.Delete(fullPath);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LocalSetting.ToastMessageShow(GetLangResource("Msg_Error"), true, 3000);
                    LogUtil.Error(ex);
                }
                finally
                {
                    //待ち時計を閉鎖
                    LocalSetting.CloseWaiting(tagShow);
                }
                RefreshClick(null);
            }
            else
            {
                RefreshClick(null);
            }
        }
        /// <summary>
        /// ファイル情報ボタンクリック時
        /// </summary>
        private async void FileInfoClick(object para)
        {
            try
            {
                // Shows details for one saved file; folders and the placeholder are ignored. Local
                // values come from a fresh read of the row by key, and the model's fields are used
                // if the row is gone.
                object selectedItem = lv_offline.SelectedItem;
                OfflineFileInfoModel offlineFileInfo = selectedItem as OfflineFileInfoModel;
                if (offlineFileInfo != null)
                {
                    if (offlineFileInfo.key_file.ToString() == LocalSetting.NewFileObj || offlineFileInfo.type == FileTypeEnum.dir.ToString())
                    {
                        return;
                    }
                    OfflineFileInfoWin offlineFileInfoWin = new OfflineFileInfoWin();
                    string tagShow = DateTime.Now.Ticks.ToString();
                    try
                    {
                        LocalSetting.ShowWaiting(tagShow);

                        DataTable dtFile = SQLiteUtil.GetTbOfflineFile(offlineFileInfo.key_file, LocalSetting.OfflineKeyUser, -1, "", "", "", "", 0, 0);
                        bool localFileGet = false;
                        if (dtFile != null && dtFile.Rows.Count > 0)
                        {
                            localFileGet = true;
                        }

                        offlineFileInfoWin.txb_FileName.Text = localFileGet ? dtFile.Rows[0]["local_name"].ToString() : offlineFileInfo.local_name;
                        offlineFileInfoWin.txb_FilePath.Text = (localFileGet ? dtFile.Rows[0]["local_path_name"].ToString() : offlineFileInfo.local_path_name) + offlineFileInfoWin.txb_FileName.Text.ToString();
                        // With a row, local_size is parsed and formatted, and an unparsable value
                        // shows "0". Without a row the model's SizeShow is used.
                        offlineFileInfoWin.txb_FileSize.Text = localFileGet ? long.TryParse(dtFile.Rows[0]["local_size"].ToString(), out long local_size) ? CommonUtils.FileSizeConvert(local_size) : "0" : offlineFileInfo.SizeShow;
                        string scope = localFileGet ? dtFile.Rows[0]["scope"].ToString() : offlineFileInfo.scope;
                        //パス情報の取得
                        try
                        {
                            if (CommonUtils.IsNetworkConnected())
                            {
                                // The online location is requested only when a network is present.
                                // Shared files are requested under the home target with
                                // operation_origin "share"; other scopes go as themselves with an
                                // empty origin.
                                FileInfoRequestModel fileInfoRequest = new FileInfoRequestModel
                                {
                                    target = scope == FileScopeEnum.share.ToString() ? FileScopeEnum.home.ToString() : scope,
                                    path_num = new string[0],
                                    path_name = "",
                                    object_name = "",
                                    object_num = localFileGet ? dtFile.Rows[0]["object_num"].ToString() : offlineFileInfo.object_num,
                                    operation_origin = scope == FileScopeEnum.share.ToString() ? scope : ""
                                };

                                // The request runs on a pool thread. The await resumes on the UI
                                // thread, where the dialog's text boxes are filled.
                                FileInfoResultModel fileInfoResult = await Task.Factory.StartNew(() =>
                                {
                                    return APIFunc.GetFileInfo(fileInfoRequest, false);
                                });
                                if (fileInfoResult != null && fileInfoResult.access_status != null)
                                {
                                    if (fileInfoResult.access_status.success)
                                    {
                                        if (fileInfoResult.file_attribute != null)
                                        {
                                            // The location text is the localized scope label with
                                            // spaces removed, followed by the server's full_path.
                                            // Favorite has no branch here, so only the path is
                                            // shown for it.
                                            string fileLocation = "";
                                            //ホーム \ O
                                            if (FileScopeEnum.home.ToString().Equals(scope))
                                            {
                                                fileLocation = LocalSetting.GetLanguageResources("Menu_MyFolder").Replace(" ", "");
                                            }
                                            //共通 \X
                                            else if (FileScopeEnum.common.ToString().Equals(scope))
                                            {
                                                fileLocation = LocalSetting.GetLanguageResources("Menu_PublicFolder").Replace(" ", "");
                                            }
                                            //共有 \S
                                            else if (FileScopeEnum.share.ToString().Equals(scope))
                                            {
                                                fileLocation = LocalSetting.GetLanguageResources("Menu_Share").Replace(" ", "");
                                            }
                                            offlineFileInfoWin.txb_FilePathOnline.Text = fileLocation + fileInfoResult.file_attribute.full_path;
                                        }
                                        else
                                        {
                                            //サーバーエラー
                                            offlineFileInfoWin.txb_FilePathOnline.Text = GetLangResource("File_ServerError");
                                        }
                                    }
                                    else
                                    {
                                        // On failure the numeric code is looked up in
                                        // FileNotExistEnum. FileNoPermission gives the
                                        // no-permission text, any other known name the not-exists
                                        // text, and an unknown code the server error text.
                                        string errorCode = Enum.GetName(typeof(FileNotExistEnum), (int)fileInfoResult.access_status.code.Value);
                                        if (!string.IsNullOrEmpty(errorCode))
                                        {
                                            if (FileNotExistEnum.FileNoPermission.ToString() == errorCode)
                                            {
                                                offlineFileInfoWin.txb_FilePathOnline.Text = GetLangResource("File_NoPermission");
                                            }
                                            else
                                            {
                                                offlineFileInfoWin.txb_FilePathOnline.Text = GetLangResource("File_NotExists");
                                            }
                                        }
                                        else
                                        {
                                            offlineFileInfoWin.txb_FilePathOnline.Text = GetLangResource("File_ServerError");
                                        }
                                    }
                                }
                                else
                                {
                                    offlineFileInfoWin.txb_FilePathOnline.Text = GetLangResource("File_ServerError");
                                }
                            }
                            else
                            {
                                offlineFileInfoWin.txb_FilePathOnline.Text = GetLangResource("File_NoInternet");
                            }
                        }
                        catch (Exception ex)
                        {
                            //操作に失敗しました。
                            LogUtil.Error(ex);
                        }

                        // Shared files always show read-only. Other files compare access with the
                        // numeric text of AccessEnum.ReadOnly.
                        if (scope == FileScopeEnum.share.ToString())//共有タグ付けのファイルの場合：読み書き取り専用
                        {
                            offlineFileInfoWin.txb_FilePermission.Text = GetLangResource("Msg_ReadOnly").ToString();
                        }
                        else
                        {
                            if ((localFileGet ? dtFile.Rows[0]["access"].ToString() : offlineFileInfo.access) == ((int)AccessEnum.ReadOnly).ToString())
                            {
                                offlineFileInfoWin.txb_FilePermission.Text = GetLangResource("Msg_ReadOnly").ToString();
                            }
                            else
                            {
                                offlineFileInfoWin.txb_FilePermission.Text = GetLangResource("Msg_ReadWrite").ToString();
                            }
                        }

                        // Times written by this page are converted to the "Tokyo Standard Time"
                        // zone, and here they are converted back to local time. The delete time
                        // box is shown only when its text is not blank.
                        offlineFileInfoWin.txb_FileUpdateTime.Text = CommonUtils.TimeConvertToLocal(localFileGet ? dtFile.Rows[0]["local_update_time"].ToString() : offlineFileInfo.local_update_time, "Tokyo Standard Time");
                        // The creation time shows download_time as stored, without conversion.
                        offlineFileInfoWin.txb_FileCreateTime.Text = localFileGet ? dtFile.Rows[0]["download_time"].ToString() : offlineFileInfo.download_time;

                        offlineFileInfoWin.txb_FileDeleteTime.Text = CommonUtils.TimeConvertToLocal(localFileGet ? dtFile.Rows[0]["delete_time"].ToString() : offlineFileInfo.delete_time, "Tokyo Standard Time");
                        if (!string.IsNullOrWhiteSpace(offlineFileInfoWin.txb_FileDeleteTime.Text))
                        {
                            offlineFileInfoWin.txb_FileDeleteTime.Visibility = Visibility.Visible;
                        }

                        //待ち時計を閉鎖
                        LocalSetting.CloseWaiting(tagShow);
                        //ダイアログ下一つの特定のフォルダを開く
                        offlineFileInfoWin.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        // The finally block closes the waiting panel again with the same tag,
                        // covering the error path that skipped the earlier close.
                        LogUtil.Error(ex);
                    }
                    finally
                    {
                        //待ち時計を閉鎖
                        LocalSetting.CloseWaiting(tagShow);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// Syncボタンクリック時
        /// </summary>
        private async void Btn_Sync_Click(object sender, RoutedEventArgs e)
        {
            // Runs SyncOfflineFiles on a pool thread and acts on the count: -1 means the user has
            // no offline files, 0 means none need syncing, and more opens FilesOfflineUploadWin. A
            // false result shows nothing further here.
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                if (!CommonUtils.IsNetworkConnected())
                {
                    LocalSetting.ToastMessageShow(GetLangResource("Msg_NetworkUnConnected"), true, 3000);
                    return;
                }
                LocalSetting.ShowWaiting(tagShow);
                int syncListCount = 0;
                bool syncResult = await Task.Factory.StartNew(() =>
                {
                    return SyncOfflineFiles(out syncListCount);
                });
                if (syncResult)
                {
                    if (syncListCount == -1)
                    {
                        LocalSetting.CloseWaiting(tagShow);
                        LocalSetting.MessageBoxCustomShow(LocalSetting.MainWind, GetLangResource("Offline_NoSyncFile"), "", MessageBoxButtonEnum.OK, "", "");
                        return;
                    }
                    else if (syncListCount == 0)
                    {
                        LocalSetting.CloseWaiting(tagShow);
                        LocalSetting.MessageBoxCustomShow(LocalSetting.MainWind, GetLangResource("Offline_NoSyncStatus"), "", MessageBoxButtonEnum.OK, "", "");
                        return;
                    }
                    else
                    {
                        LocalSetting.CloseWaiting(tagShow);
                        FilesOfflineUploadWin filesOfflineUploadWin = new FilesOfflineUploadWin();
                        filesOfflineUploadWin.ShowDialog();
                    }
                }

            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                // The finally block clears IsSyncOffline, closes the panel and reloads the list,
                // so the new change statuses appear without InitViewData's extra waiting panel.
                LocalSetting.IsSyncOffline = false;
                LocalSetting.CloseWaiting(tagShow);
                RefreshClick(null);
            }
        }
        /// <summary>
        /// Syncボタン操作
        /// </summary>
        /// <returns></returns>
        private bool SyncOfflineFiles(out int syncListCount)
        {
            // Pages through the user's offline file rows 50 at a time, sends each page to the
            // server's sync list call, and stores a change status for each row. Example with 120
            // rows: pages of 50, 50 and 20 bring loopIndex to 120, the fourth query is empty, and
            // the loop ends with true. A failed or missing server answer stops at once with false,
            // keeping statuses already written for earlier pages.
            syncListCount = 0;
            try
            {
                // IsSyncOffline stays set for the whole walk, and InitViewData reads it to show a
                // waiting panel. The finally block clears it on every exit.
                LocalSetting.IsSyncOffline = true;
                bool isLoop = true;
                int loopSize = 50;
                int loopIndex = 0;
                while (isLoop)
                {
                    DataTable dtOfflineFile = SQLiteUtil.GetTbOfflineFile(-1, LocalSetting.OfflineKeyUser, -1, "", "", "", FileTypeEnum.file.ToString(), loopSize, loopIndex);

                    if (dtOfflineFile != null && dtOfflineFile.Rows.Count > 0)
                    {
                        // The offset advances by the rows actually returned, so a short last page
                        // ends the loop one query later.
                        loopIndex += dtOfflineFile.Rows.Count;
                        List<FileSyncList> fileSyncLists = new List<FileSyncList>();
                        foreach (DataRow dr in dtOfflineFile.Rows)
                        {
                            FileSyncList fileSync = new FileSyncList()
                            {
                                object_num = dr["object_num"].ToString(),
                                original = FileScopeEnum.share.ToString() == dr["scope"].ToString() ? FileScopeEnum.home.ToString() : dr["scope"].ToString(),
                                update_time = dr["update_time"].ToString(),
                                db_id = dr["key_file"].ToString()
                            };
                            fileSyncLists.Add(fileSync);
                        }
                        // One server call per page, made on the pool thread that runs this method.
                        FilesSyncResultModel fileListResult = APIFunc.GetFilesSynclist(fileSyncLists);
                        if (fileListResult != null && fileListResult.access_status != null)
                        {
                            if (fileListResult.access_status.success)
                            {
                                if (fileListResult.file_list != null)
                                {
                                    // The count starts with every entry the server returned. Rows
                                    // the server left out but whose local time differs from the
                                    // server time are added in the else branch below.
                                    syncListCount += fileListResult.file_list.Count;
                                    foreach (DataRow dr in dtOfflineFile.Rows)
                                    {
                                        //0：オフライン変更なし; 1：オフライン作成; 2：オフライン削除; 3：オフライン更新+サーバ側更新せず; 4：オフラインで更新+サーバ側は更新なし; 5：オフライン更新+サーバ側更新
                                        int changeStatus = 0;
                                        // A server entry matches a row only when both db_id and
                                        // object_num agree. Only the first match is read.
                                        List<FilesSyncListContent> filesSyncLists = fileListResult.file_list.Where(x => x.db_id == dr["key_file"].ToString()
                                            && x.object_num == dr["object_num"].ToString()).ToList();
                                        // The status depends on the server's change code and on
                                        // whether local_update_time differs from update_time.
                                        // UnChanged gives LocalChanged or None; Changed gives
                                        // AllChanged or ServerChanged; NoAccess and Deleted set
                                        // their own statuses. The database is written only when
                                        // the new status differs from the stored one.
                                        if (filesSyncLists.Count > 0)
                                        {
                                            if (((int)ServerChangeEnum.UnChanged).ToString() == filesSyncLists[0].change)
                                            {
                                                if (dr["local_update_time"].ToString() != dr["update_time"].ToString())
                                                {
                                                    changeStatus = (int)OfflineChangeStatusEnum.LocalChanged;
                                                }
                                                else
                                                {
                                                    changeStatus = (int)OfflineChangeStatusEnum.None;
                                                }
                                                if (changeStatus.ToString() != dr["change_status"].ToString())
                                                {
                                                    SQLiteUtil.UpdateTbOfflineFileChangeStatus(int.Parse(dr["key_file"].ToString()), changeStatus.ToString());
                                                }
                                            }
                                            else if (((int)ServerChangeEnum.Changed).ToString() == filesSyncLists[0].change)
                                            {
                                                if (dr["local_update_time"].ToString() != dr["update_time"].ToString())
                                                {
                                                    changeStatus = (int)OfflineChangeStatusEnum.AllChanged;
                                                }
                                                else
                                                {
                                                    changeStatus = (int)OfflineChangeStatusEnum.ServerChanged;
                                                }
                                                if (changeStatus.ToString() != dr["change_status"].ToString())
                                                {
                                                    SQLiteUtil.UpdateTbOfflineFileChangeStatus(int.Parse(dr["key_file"].ToString()), changeStatus.ToString());
                                                }
                                            }
                                            else if (((int)ServerChangeEnum.NoAccess).ToString() == filesSyncLists[0].change)
                                            {
                                                if (((int)OfflineChangeStatusEnum.ServerNoAccess).ToString() != dr["change_status"].ToString())
                                                {
                                                    SQLiteUtil.UpdateTbOfflineFileChangeStatus(int.Parse(dr["key_file"].ToString()), ((int)OfflineChangeStatusEnum.ServerNoAccess).ToString());
                                                }
                                            }
                                            else if (((int)ServerChangeEnum.Deleted).ToString() == filesSyncLists[0].change)
                                            {
                                                if (((int)OfflineChangeStatusEnum.ServerDeleted).ToString() != dr["change_status"].ToString())
                                                {
                                                    SQLiteUtil.UpdateTbOfflineFileChangeStatus(int.Parse(dr["key_file"].ToString()), ((int)OfflineChangeStatusEnum.ServerDeleted).ToString());
                                                }
                                            }

                                        }
                                        else
                                        {
                                            // A row missing from the answer is judged like an
                                            // unchanged server file: LocalChanged when the two
                                            // times differ, otherwise None.
                                            if (dr["local_update_time"].ToString() != dr["update_time"].ToString())
                                            {
                                                syncListCount += 1;
                                                changeStatus = (int)OfflineChangeStatusEnum.LocalChanged;
                                            }
                                            else
                                            {
                                                changeStatus = (int)OfflineChangeStatusEnum.None;
                                            }
                                            if (changeStatus.ToString() != dr["change_status"].ToString())
                                            {
                                                SQLiteUtil.UpdateTbOfflineFileChangeStatus(int.Parse(dr["key_file"].ToString()), changeStatus.ToString());
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // This method runs on a pool thread, so the server's message goes
                                // through the page dispatcher.
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    LocalSetting.ToastMessageShow(fileListResult.access_status.message, true, 3000);
                                }));
                                isLoop = false;
                                return false;
                            }
                        }
                        else
                        {
                            isLoop = false;
                            return false;
                        }
                    }
                    else
                    {
                        // An empty first page means the user has no offline files at all; the
                        // caller reports this case separately from "nothing to sync".
                        if (loopIndex == 0)
                        {
                            syncListCount = -1;
                        }
                        isLoop = false;
                        break;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return false;
            }
            finally
            {
                LocalSetting.IsSyncOffline = false;
            }
        }
        /// <summary>
        /// Offline保存リストボタンクリック時
        /// </summary>
        private async void Btn_SaveList_Click(object sender, RoutedEventArgs e)
        {
            // Once the network check passes, this refreshes the change statuses through
            // SyncOfflineFiles, then always opens FilesOfflineUploadWin, whatever the sync
            // returned. The list is reloaded after the window closes.
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                if (!CommonUtils.IsNetworkConnected())
                {
                    LocalSetting.ToastMessageShow(GetLangResource("Msg_NetworkUnConnected"), true, 3000);
                    return;
                }
                LocalSetting.ShowWaiting(tagShow);
                bool syncResult = await Task.Factory.StartNew(() =>
                {
                    return SyncOfflineFiles(out int syncListCount);
                });
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                LocalSetting.IsSyncOffline = false;
                LocalSetting.CloseWaiting(tagShow);
            }
            try
            {
                FilesOfflineUploadWin filesOfflineUploadWin = new FilesOfflineUploadWin();
                filesOfflineUploadWin.ShowDialog();
                RefreshClick(null);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// ファイル名の確認
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private bool CheckFileNameIslegal(string fileName)
        {
            // False for an empty name or one containing any of \ / : * ? " < > |. For example
            // "a:b" fails and "a.b" passes. Errors give false.
            try
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    return false;
                }
                char[] invalidCharacters = new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

                foreach (char invalidChar in fileName.ToCharArray())
                {
                    if (invalidCharacters.Contains(invalidChar))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return false;
            }
        }
        /// <summary>
        /// False for null, blank, or names made only of dots and whitespace, such as ".." or " . ";
        /// "a." passes. It serves both as an input check and as a guard before names are combined
        /// into disk paths for copy, move and delete.
        /// </summary>
        private bool CheckFileNameChar(string fileName)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(fileName))
                {
                    return false;
                }
                if (string.IsNullOrWhiteSpace(fileName.Replace(".", "")))
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return false;
            }
        }
        /// <summary>
        /// フォルダ作成
        /// </summary>
        /// <param name="textBox"></param>
        /// <param name="fileName"></param>
        private async void CreateFolderView(TextBox textBox, string fileName)
        {
            // Turns the placeholder row into a real folder: checks the name, creates the folder
            // under the cache root, inserts its row and reloads the list. An empty name instead
            // removes the first placeholder row. A call made while _isOperating is set returns at
            // once.
            try
            {
                if (_isOperating)
                {
                    return;
                }
                _isOperating = true;
                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    //ファイル名の確認
                    if (!CheckFileNameIslegal(fileName))
                    {
                        LocalSetting.ToastMessageShow(GetLangResource("Offline_CharactersCannotUse"), true, 3000);
                        GetTextBoxFocused(textBox);
                        return;
                    }

                    // One tag is passed to both ShowWaiting and CloseWaiting.
                    string tagShow = DateTime.Now.Ticks.ToString();
                    try
                    {
                        LocalSetting.ShowWaiting(tagShow);
                        CommonUtils.DoEvents();

                        // A fresh model is built for the insert; the placeholder row in the list
                        // is replaced when RefreshClick reloads it.
                        OfflineFileInfoModel offlineFileInfo = LocalSetting.GetNewOfflineFileInfoModel(int.Parse(LocalSetting.NewFileObj), int.Parse(_offlineView.Key_Folder));
                        offlineFileInfo.EditNameTag = 1;
                        offlineFileInfo.local_name = fileName;
                        offlineFileInfo.type = FileTypeEnum.dir.ToString();
                        // local_update_time and update_time get the same converted time, so the
                        // first status check finds them equal. download_time keeps the local clock
                        // text.
                        string timeNow = CommonUtils.GetNowString("yyyy-MM-dd HH:mm:ss");
                        offlineFileInfo.local_update_time = CommonUtils.TimeConvertLocalTo(timeNow, "Tokyo Standard Time");
                        offlineFileInfo.update_time = offlineFileInfo.local_update_time;
                        offlineFileInfo.download_time = timeNow;

                        bool isCreateFolder = false;
                        int createResult = 0;
                        // The pool task only queues the work onto the UI thread and waits for it,
                        // so the 200 ms sleep and the database and disk calls inside all run on
                        // the UI thread.
                        await Task.Factory.StartNew(() =>
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                try
                                {
                                    Thread.Sleep(200);
                                    // Path values follow the rule used across the page: the root
                                    // key and "/" at the root; below it, the parent's path numbers
                                    // plus its key and its path name plus its name. Example:
                                    // parent 12 with "R" and "/" and name "A" gives "R,12" and
                                    // "/A/".
                                    if (LocalSetting.RootObjectNum.Equals(_offlineView.Key_Folder))
                                    {
                                        //ルートの場合
                                        offlineFileInfo.local_path_num = LocalSetting.RootObjectNum;
                                        offlineFileInfo.local_path_name = "/";
                                    }
                                    else
                                    {
                                        DataTable dt = SQLiteUtil.GetTbOfflineFile(int.Parse(_offlineView.Key_Folder), LocalSetting.OfflineKeyUser, -1, "", "", "", "", 0, 0);
                                        if (dt != null && dt.Rows.Count > 0)
                                        {
                                            offlineFileInfo.local_path_num = dt.Rows[0]["local_path_num"].ToString() + "," + dt.Rows[0]["key_file"].ToString();
                                            offlineFileInfo.local_path_name = dt.Rows[0]["local_path_name"].ToString() + dt.Rows[0]["local_name"].ToString() + "/";
                                        }
                                    }
                                    // The disk path is the cache root, then the path name with
                                    // slashes turned into backslashes, then the new name: "/A/"
                                    // and "New" give root + "\A\New". An existing folder is
                                    // accepted and still gets a row.
                                    string localPath = offlineFileInfo.local_path_name.Replace('/', '\\');
                                    if (string.IsNullOrEmpty(localPath))
                                    {
                                        localPath = "\\";
                                    }
                                    string folderFullPath = _localRootPath + localPath + fileName;
                                    if (!Directory.Exists(folderFullPath))
                                    {
                                        try
                                        {
                                            Directory.CreateDirectory(folderFullPath);
                                            isCreateFolder = true;
                                        }
                                        catch (Exception ex)
                                        {
                                            LocalSetting.ToastMessageShow(ex.Message, true, 3000);
                                        }
                                    }
                                    else
                                    {
                                        isCreateFolder = true;
                                    }

                                    if (isCreateFolder)
                                    {
                                        // A positive result means the row was written; the list is
                                        // reloaded and a toast shown. Zero or less shows an error
                                        // and leaves the placeholder.
                                        createResult = SQLiteUtil.InsertTbOfflineFile(offlineFileInfo);
                                        if (createResult > 0)
                                        {
                                            LocalSetting.ToastMessageShow(GetLangResource("Msg_Saved"), false, 3000);
                                            RefreshClick(null);
                                        }
                                        else
                                        {
                                            LocalSetting.ToastMessageShow(GetLangResource("Msg_Error"), true, 3000);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LogUtil.Error(ex);
                                }
                            }));
                        });
                        // After a failed or skipped insert, the name box gets focus back so the
                        // name can be corrected.
                        if (createResult <= 0)
                        {
                            GetTextBoxFocused(textBox);
                        }
                    }
                    catch (Exception ex)
                    {
                        LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_Error"), true, 3000);
                        LogUtil.Error(ex);
                    }
                    finally
                    {
                        //待ち時計を閉鎖
                        LocalSetting.CloseWaiting(tagShow);
                    }
                }
                else
                {
                    for (int i = 0; i < _offlineView.OfflineFileInfoData.Count; i++)
                    {
                        if (LocalSetting.NewFileObj.Equals(_offlineView.OfflineFileInfoData[i].key_file.ToString()))
                        {
                            _offlineView.OfflineFileInfoData.RemoveAt(i);
                            break;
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
                _isOperating = false;
            }
        }
        /// <summary>
        /// ファイル名変更
        /// </summary>
        /// <param name="offlineFileInfo"></param>
        private async void RenameFileView(OfflineFileInfoModel offlineFileInfo)
        {
            // Renames a file or folder in the cache and in the database. The new name is
            // EditFileName plus the row's extension, dot-prefixed if needed: "report " with
            // extension "txt" gives "report.txt". An unchanged name just leaves edit mode. A name
            // taken by another shown row, compared without case, or an occupied folder stops with
            // a toast.
            if (_isOperating)
            {
                return;
            }
            _isOperating = true;

            // Any stored copy or move list is dropped before the checks, even if the rename is
            // then refused.
            _offlineView.CopyFileInfoList = new List<OfflineFileInfoModel>();
            _offlineView.CopyOrMove = "";

            string tagShow = DateTime.Now.Ticks.ToString();
            string localPath = _offlineView.Local_Path;
            string extension = offlineFileInfo.extension ?? "";
            if (!string.IsNullOrWhiteSpace(extension) && !extension.StartsWith(".")) extension = "." + extension;
            string changeName = offlineFileInfo.EditFileName.Trim() + extension.Trim();
            try
            {
                LocalSetting.ShowWaiting(tagShow);

                #region 変更した後ファイル名の確認
                if (!CheckFileNameIslegal(changeName))
                {
                    LocalSetting.ToastMessageShow(GetLangResource("Offline_CharactersCannotUse"), true, 3000);
                    return;
                }
                if (!CheckFileNameChar(changeName))
                {
                    LocalSetting.ToastMessageShow(GetLangResource("Offline_AllDotCannotUse"), true, 3000);
                    return;
                }
                // Trailing dots are trimmed after the checks, so "a.." becomes "a" before it is
                // compared with the old name.
                while (changeName.EndsWith(".") && changeName.Length > 0)
                {
                    changeName = changeName.Remove(changeName.Length - 1).Trim();
                }
                if (offlineFileInfo.local_name == changeName)
                {
                    //名前が変わらない
                    offlineFileInfo.EditNameTag = 0;
                    offlineFileInfo.EditFileName = "";
                    return;
                }

                List<OfflineFileInfoModel> offlineFileLists = _offlineView.OfflineFileInfoData.Where(x => x.key_file != offlineFileInfo.key_file && x.local_name.ToLower() == changeName.ToLower()).ToList();

                if (offlineFileLists != null && offlineFileLists.Count > 0)
                {
                    LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Offline_NameExisted"), true, 3000);
                    return;
                }
                if (FileTypeEnum.dir.ToString() == offlineFileInfo.type)
                {
                    List<OfflineFileInfoModel> offlineRenameList = new List<OfflineFileInfoModel>();
                    offlineRenameList.Add(offlineFileInfo);
                    if (PathIsOccupied(offlineRenameList))
                    {
                        LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Offline_PathOccupiedNoRename"), true, 3000);
                        return;
                    }
                }
                // The new path is added to _avoidWatcherPathList before the disk change and
                // removed in the finally block.
                string changeLocal = (localPath + changeName).ToLower();
                if (!LocalSetting.MainWind._avoidWatcherPathList.Contains(changeLocal))
                {
                    LocalSetting.MainWind._avoidWatcherPathList.Add(changeLocal);
                }
                #endregion
                await Task.Factory.StartNew(() =>
                {
                    try
                    {
                        string fullPath = GetLocalFullPath(offlineFileInfo.local_path_name, "");
                        string locaSource = Path.Combine(fullPath, offlineFileInfo.local_name);
                        string locaTarget = Path.Combine(fullPath, changeName);
                        // A change of case only skips the disk step; the row is still updated with
                        // the new spelling.
                        if (offlineFileInfo.local_name.ToLower() != changeName.ToLower())
                        {
                            //フォルダの場合
                            if (FileTypeEnum.dir.ToString() == offlineFileInfo.type)
                            {
                                //サーバ上ファイルが存在するかどうか
                                if (Directory.Exists(locaSource))
                                {
                                    //親ディレクトリ存在するかどうか判断する
                                    DirectoryInfo dataDirParent = new DirectoryInfo(locaSource);
                                    //親ディレクトリが存在しない場合、直接戻る。
                                    if (dataDirParent.Parent == null)
                                    {
                                        return;
                                    }
                                    // A folder with no parent directory is left alone, and the
                                    // early return also skips the row update.
                                    Directory.Move(locaSource, locaTarget);
                                }
                            }
                            else
                            {
                                //サーバ上ファイルが存在するかどうか
                                if (File.Exists(locaSource))
                                {
                                    //ファイル名で重複することができない
                                    CommonUtils.DeleteFile(locaTarget);
                                    File.Move(locaSource, locaTarget);
                                }
                            }
                        }
                        // Folders go through ChangePathName so every descendant row takes the new
                        // path name. Files update only their own row, and their status moves from
                        // None to LocalChanged or from ServerChanged to AllChanged; other statuses
                        // are kept.
                        if (FileTypeEnum.dir.ToString() == offlineFileInfo.type)
                        {
                            ChangePathName(offlineFileInfo.key_file, offlineFileInfo.parent_key, offlineFileInfo.local_path_num, changeName, offlineFileInfo.local_path_name, offlineFileInfo.type, new List<int>());
                        }
                        else
                        {
                            string local_update_time = CommonUtils.TimeConvertLocalTo(CommonUtils.GetNowString("yyyy-MM-dd HH:mm:ss"), "Tokyo Standard Time");
                            string change_status = offlineFileInfo.change_status;
                            if (((int)OfflineChangeStatusEnum.None).ToString() == offlineFileInfo.change_status)
                            {
                                change_status = ((int)OfflineChangeStatusEnum.LocalChanged).ToString();
                            }
                            else if (((int)OfflineChangeStatusEnum.ServerChanged).ToString() == offlineFileInfo.change_status)
                            {
                                change_status = ((int)OfflineChangeStatusEnum.AllChanged).ToString();
                            }

                            SQLiteUtil.UpdateTbOfflineFilePath(offlineFileInfo.key_file, offlineFileInfo.parent_key, offlineFileInfo.local_path_num, changeName, offlineFileInfo.local_path_name, local_update_time, change_status);
                        }
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            LocalSetting.ToastMessageShow(GetLangResource("Msg_Saved"), false, 3000);
                            RefreshClick(null);
                        }));
                    }
                    catch (Exception ex)
                    {
                        // Errors are shown with the exception's own message, through the
                        // dispatcher because this runs on a pool thread.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            LocalSetting.ToastMessageShow(ex.Message.ToString(), true, 3000);
                        }));
                        LogUtil.Error(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                // _isOperating is cleared and the waiting panel closed on every exit, including
                // the early returns after a refused name.
                _isOperating = false;

                //待ち時計を閉鎖
                LocalSetting.CloseWaiting(tagShow);

                if (LocalSetting.MainWind._avoidWatcherPathList.Contains((localPath + changeName).ToLower()))
                {
                    LocalSetting.MainWind._avoidWatcherPathList.Remove((localPath + changeName).ToLower());
                }
            }
        }
        /// <summary>
        /// 割合さっきの場所に焦点を合わせる
        /// </summary>
        private void Txt_fileNameEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Ends editing when a name box loses focus. The box's Tag holds the row key. The
                // placeholder key means a new folder: it is created, dropped if the name is empty,
                // or the box is refocused if the name is invalid or taken. Any other key cancels a
                // rename still showing. A box with no Tag, or not inside a list row, reloads the
                // list.
                TextBox textBox = sender as TextBox;
                if (textBox.Tag != null && !string.IsNullOrEmpty(textBox.Tag.ToString()))
                {
                    ListViewItem item = CommonUtils.FindVisualParent<ListViewItem>(textBox);
                    if (item != null)
                    {
                        object lvItem = item.DataContext;
                        OfflineFileInfoModel offlineFileInfo = lvItem as OfflineFileInfoModel;
                        if (offlineFileInfo != null)
                        {
                            if (LocalSetting.NewFileObj.Equals(textBox.Tag.ToString()))
                            {
                                string fileName = textBox.Text.ToString().Trim();
                                if (string.IsNullOrEmpty(fileName))
                                {
                                    // An empty name removes the placeholder row; if the row is no
                                    // longer in the collection, the list is reloaded instead.
                                    if (_offlineView.OfflineFileInfoData.Contains(offlineFileInfo))
                                    {
                                        _offlineView.OfflineFileInfoData.Remove(offlineFileInfo);
                                    }
                                    else
                                    {
                                        RefreshClick(null);
                                    }
                                }
                                else
                                {
                                    if (!CheckFileNameChar(fileName))
                                    {
                                        LocalSetting.ToastMessageShow(GetLangResource("Offline_AllDotCannotUse"), true, 3000);
                                        GetTextBoxFocused(textBox);
                                        return;
                                    }
                                    // Trailing dots are removed before the duplicate check, so
                                    // "New.." is checked as "New". CreateFolderView checks the
                                    // characters afterwards.
                                    while (fileName.EndsWith(".") && fileName.Length > 0)
                                    {
                                        fileName = fileName.Remove(fileName.Length - 1).Trim();
                                    }
                                    List<OfflineFileInfoModel> offlineFileLists = _offlineView.OfflineFileInfoData.Where(x => x.key_file != offlineFileInfo.key_file && x.local_name.ToLower() == fileName.ToLower()).ToList();
                                    if (offlineFileLists != null && offlineFileLists.Count > 0)
                                    {
                                        LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Offline_NameExisted"), true, 3000);
                                        textBox.Text = fileName;
                                        GetTextBoxFocused(textBox);
                                        return;
                                    }
                                    offlineFileInfo.EditFileName = fileName;
                                    CreateFolderView(textBox, fileName);
                                }
                            }
                            else
                            {
                                // Leaving a rename box without confirming cancels the rename and
                                // clears the typed text.
                                if (textBox.Visibility == Visibility.Visible)
                                {
                                    offlineFileInfo.EditNameTag = 0;
                                    textBox.Text = "";
                                }
                            }
                        }
                        else
                        {
                            RefreshClick(null);
                        }
                    }
                    else
                    {
                        RefreshClick(null);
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
        /// 返事が遅れます避けるインターフェースの中スレッドが占い続ける
        /// </summary>
        private async void GetTextBoxFocused(TextBox textBox)
        {
            // Waits half a second on a pool thread without holding the UI thread, then focuses the
            // box on the UI thread if it is still visible.
            await Task.Factory.StartNew(() =>
            {
                Thread.Sleep(500);
            });
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (textBox != null)
                {
                    if (textBox.Visibility == Visibility.Visible)
                    {
                        textBox.Focus();
                    }
                }
            }));
        }
        /// <summary>
        /// 入力する時、エンタをクリックする
        /// </summary>
        private void Txt_fileNameEdit_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Enter ends editing. For the placeholder row focus is moved away, which raises
                // LostFocus, where the folder is created. For a rename, trimmed text starts
                // RenameFileView and blank text cancels.
                if (e.Key == Key.Enter)
                {
                    TextBox textBox = sender as TextBox;
                    if (textBox.Tag != null && !string.IsNullOrEmpty(textBox.Tag.ToString()))
                    {
                        if (LocalSetting.NewFileObj.Equals(textBox.Tag.ToString()))
                        {
                            //TextBox上一つの非表示になる元のコントロールLostFocusをトリガしてください
                            textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                        }
                        else
                        {
                            // The rename acts on the list's selected row, which is the row whose
                            // box is being edited.
                            OfflineFileInfoModel offlineFileInfo = lv_offline.SelectedItem as OfflineFileInfoModel;
                            if (offlineFileInfo != null)
                            {
                                if (!string.IsNullOrWhiteSpace(textBox.Text.ToString().Trim()))
                                {
                                    offlineFileInfo.EditFileName = textBox.Text.ToString().Trim();
                                    RenameFileView(offlineFileInfo);
                                }
                                else
                                {
                                    offlineFileInfo.EditNameTag = 0;
                                    textBox.Text = "";
                                }
                            }
                        }
                    }
                    else
                    {
                        RefreshClick(null);
                    }
                    // The key is marked handled so Enter does not reach the list as well.
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// Textboxは表示された場合、フォーカスを取ること
        /// </summary>
        private void Txt_fileNameEdit_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Whenever a name box becomes visible its text is selected and focused, so typing
                // replaces the old name.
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
        private void Txt_fileNameEdit_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A box that is already visible when it loads is focused and its text selected,
                // matching Txt_fileNameEdit_IsVisibleChanged.
                if (((TextBox)sender).Visibility == Visibility.Visible)
                {
                    ((TextBox)sender).Focus();
                    ((TextBox)sender).SelectAll();
                }
            }
            catch { }
        }
        /// <summary>
        /// 決定クリック
        /// </summary>
        private void Btn_editConfirm_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The confirm and cancel buttons act on their own row, found through the visual
                // tree, not on the list's selection, and only for rows in rename mode (EditNameTag
                // 2).
                ListViewItem item = CommonUtils.FindVisualParent<ListViewItem>(sender as Button);
                if (item != null)
                {
                    OfflineFileInfoModel offlineFileInfo = item.DataContext as OfflineFileInfoModel;
                    if (offlineFileInfo != null)
                    {
                        if (offlineFileInfo.EditNameTag == 2)
                        {
                            // The first TextBox inside the row is taken as the name box.
                            TextBox textBox = CommonUtils.GetChildObject<TextBox>(item, "");
                            if (textBox != null)
                            {
                                if (!string.IsNullOrWhiteSpace(textBox.Text.ToString().Trim()))
                                {
                                    offlineFileInfo.EditFileName = textBox.Text.ToString().Trim();
                                    RenameFileView(offlineFileInfo);
                                }
                                else
                                {
                                    offlineFileInfo.EditNameTag = 0;
                                    textBox.Text = "";
                                }
                            }
                        }
                    }
                }
                // Marking the preview event handled keeps the click from going on to the list
                // item.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// キャンセルクリック
        /// </summary>
        private void Btn_editCancel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ListViewItem item = CommonUtils.FindVisualParent<ListViewItem>(sender as Button);
                if (item != null)
                {
                    OfflineFileInfoModel offlineFileInfo = item.DataContext as OfflineFileInfoModel;
                    if (offlineFileInfo != null)
                    {
                        // Cancel leaves rename mode and drops the typed name; the row keeps its
                        // old name.
                        if (offlineFileInfo.EditNameTag == 2)
                        {
                            offlineFileInfo.EditNameTag = 0;
                            offlineFileInfo.EditFileName = "";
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
        /// Sorts by a grid column when its header is clicked. A new header starts ascending, and
        /// the same header again flips the direction.
        /// </summary>
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;
                ListSortDirection direction;

                if (headerClicked != null)
                {
                    // The padding header, the empty area right of the last column, is ignored; so
                    // are headers whose content is not a string.
                    if (headerClicked.Role != GridViewColumnHeaderRole.Padding)
                    {
                        if (headerClicked != _lastHeaderClicked)
                        {
                            //新ヘッダをクリックした場合、アップ順に並ぶ。
                            direction = ListSortDirection.Ascending;
                        }
                        else
                        {
                            //同じヘッダクリック2度以上の場合 
                            if (_lastDirection == ListSortDirection.Ascending)
                            {
                                direction = ListSortDirection.Descending;
                            }
                            else
                            {
                                direction = ListSortDirection.Ascending;
                            }
                        }

                        string sortBy = headerClicked.Column.Header as string;//カラム名前取得する
                        if (!string.IsNullOrWhiteSpace(sortBy))
                        {
                            Sort(sortBy, direction);
                            if (direction == ListSortDirection.Ascending)
                            {
                                // The arrow template goes on the clicked header and is removed
                                // from the previous one, so only one header shows an arrow.
                                headerClicked.Column.HeaderTemplate = Application.Current.Resources["HeaderTemplateArrowUp"] as DataTemplate;
                            }
                            else
                            {
                                headerClicked.Column.HeaderTemplate = Application.Current.Resources["HeaderTemplateArrowDown"] as DataTemplate;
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
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// ヘッダをクリックしてソート
        /// </summary>
        /// <param name="sortBy"></param>
        /// <param name="direction"></param>
        private void Sort(string sortBy, ListSortDirection direction)
        {
            // Maps the localized header text to a model property and sorts the list's default
            // collection view by it. Size sorts by the numeric local_size, times by their stored
            // text. Text that matches no known header leaves the property name empty.
            ICollectionView dataView = CollectionViewSource.GetDefaultView(lv_offline.ItemsSource);
            string sortProperty = "";
            if (sortBy == LocalSetting.GetLanguageResources("GridView_FileName"))
            {
                sortProperty = "local_name";
            }
            if (sortBy == LocalSetting.GetLanguageResources("GridView_UpdatedTime"))
            {
                sortProperty = "local_update_time";
            }
            if (sortBy == LocalSetting.GetLanguageResources("GridView_Size"))
            {
                sortProperty = "local_size";
            }
            if (sortBy == LocalSetting.GetLanguageResources("GridView_FileLocation"))
            {
                sortProperty = "scope";
            }
            // Earlier sort descriptions are cleared, so one column sorts at a time.
            // SortFileListsMove relies on this when it reads the last description.
            dataView.SortDescriptions.Clear();
            SortDescription sd = new SortDescription(sortProperty, direction);
            dataView.SortDescriptions.Add(sd);
            dataView.Refresh();
        }
        /// <summary>
        /// ListView一覧上チェックを外します
        /// </summary>
        private void CkbAll_UnChecked()
        {
            try
            {
                // The select-all box is found by its name in the list's visual tree; if it is not
                // present, nothing happens.
                CheckBox checkBox = CommonUtils.GetChildObject<CheckBox>(lv_offline, "ckb_all");

                if (checkBox != null)
                {
                    checkBox.IsChecked = false;
                }
            }
            catch { }
        }
        /// <summary>
        /// 全チェックボックス
        /// </summary>
        private void Ckb_all_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checking selects every item not yet selected; unchecking clears the whole
                // selection.
                if (((CheckBox)sender).IsChecked == true)
                {
                    foreach (var item in lv_offline.Items)
                    {
                        if (!lv_offline.SelectedItems.Contains(item))
                        {
                            lv_offline.SelectedItems.Add(item);
                        }
                    }
                }
                else
                {
                    lv_offline.SelectedItems.Clear();
                }
            }
            catch { }
        }
        private void Ckb_all_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A newly loaded select-all box is unchecked unless every item is already
                // selected.
                if (lv_offline.SelectedItems.Count < lv_offline.Items.Count)
                {
                    ((CheckBox)sender).IsChecked = false;
                }
            }
            catch { }
        }
        /// <summary>
        /// チェックボックスの表示（チェックする0、非表示1）
        /// </summary>
        private void Grid_centralView_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                // A row's checkbox shows when the pointer enters and hides when it leaves, unless
                // it is checked.
                CheckBox checkbox = CommonUtils.GetChildObject<CheckBox>((DependencyObject)e.OriginalSource, "");
                if (checkbox != null)
                {
                    checkbox.Visibility = Visibility.Visible;
                }
            }
            catch { }
        }
        /// <summary>
        /// チェックボックスの表示（チェックする0、非表示1）
        /// </summary>
        private void Grid_centralView_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                CheckBox checkbox = CommonUtils.GetChildObject<CheckBox>((DependencyObject)e.OriginalSource, "");
                if (checkbox != null)
                {
                    if (!(checkbox.IsChecked == true))
                    {
                        checkbox.Visibility = Visibility.Hidden;
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// リスト含む部分選択解除する
        /// </summary>
        private void Lv_offline_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                lv_offline.Focus();
                // When items leave the selection and none were added, the select-all box is
                // unchecked if fewer than all items remain selected.
                if (e.AddedItems != null && e.RemovedItems != null && e.AddedItems.Count <= 0 && e.RemovedItems.Count > 0)
                {
                    if (lv_offline.SelectedItems == null ||
                        lv_offline.SelectedItems.Count == 0 ||
                        lv_offline.SelectedItems.Count < lv_offline.Items.Count)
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
        /// ダブルクリック時のエラーリクエスト
        /// </summary>
        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Double-click makes the clicked row the SelectedItem and opens it the way the
                // Open menu item does. Handled stops the event from going further.
                OfflineFileInfoModel offlineFileInfo = (sender as ListViewItem).DataContext as OfflineFileInfoModel;
                this.lv_offline.SelectedItem = offlineFileInfo;
                OpenClick("Open");
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            e.Handled = true;
        }

        private void Lv_offline_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            try
            {
                // Adjusts both context menus before they show. In the empty-area menu, paste is
                // shown only while a copy or move list is stored and its items came from another
                // folder, and every item is disabled while Local_Path is empty.
                foreach (MenuItem mItem in (this.Resources["ListViewContextMenu"] as ContextMenu).Items)
                {
                    if ("ListViewPasteCommand".Equals(mItem.Name))
                    {
                        if (_offlineView.CopyFileInfoList.Count > 0 && !string.IsNullOrEmpty(_offlineView.CopyOrMove))
                        {
                            int parent_key_copy = _offlineView.CopyFileInfoList[0].parent_key;
                            if (parent_key_copy.ToString() != _offlineView.Key_Folder)
                            {
                                mItem.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                mItem.Visibility = Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            mItem.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        mItem.Visibility = Visibility.Visible;
                    }
                    if (string.IsNullOrEmpty(_offlineView.Local_Path))
                    {
                        mItem.IsEnabled = false;
                        mItem.Opacity = 0.4d;
                    }
                    else
                    {
                        mItem.IsEnabled = true;
                        mItem.Opacity = 1;
                    }
                }
                // In the item menu, paste follows the same rule as above. Open and rename need
                // exactly one selected row; open-with, download and file info need a single
                // selected file. Items not named here are always shown.
                foreach (MenuItem mItem in (this.Resources["FileContextMenu"] as ContextMenu).Items)
                {
                    if ("PasteCommand".Equals(mItem.Name))
                    {
                        if (_offlineView.CopyFileInfoList.Count > 0 && !string.IsNullOrEmpty(_offlineView.CopyOrMove))
                        {
                            int parent_key_copy = _offlineView.CopyFileInfoList[0].parent_key;
                            if (parent_key_copy.ToString() != _offlineView.Key_Folder)
                            {
                                mItem.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                mItem.Visibility = Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            mItem.Visibility = Visibility.Collapsed;
                        }
                    }
                    else if ("OpenCommand".Equals(mItem.Name) || "RenameCommand".Equals(mItem.Name))
                    {
                        // With zero or several rows selected, open and rename stay visible but are
                        // greyed out.
                        if (lv_offline.SelectedItems.Count == 1)
                        {
                            mItem.Visibility = Visibility.Visible;
                            mItem.IsEnabled = true;
                            mItem.Opacity = 1;
                        }
                        else
                        {
                            mItem.IsEnabled = false;
                            mItem.Opacity = 0.4d;
                        }
                    }
                    else if ("OpenWithCommand".Equals(mItem.Name))
                    {
                        if (lv_offline.SelectedItems.Count == 1)
                        {
                            OfflineFileInfoModel offlineFileInfo = lv_offline.SelectedItem as OfflineFileInfoModel;
                            if (offlineFileInfo != null)
                            {
                                if (offlineFileInfo.type == FileTypeEnum.file.ToString())
                                {
                                    mItem.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    mItem.Visibility = Visibility.Collapsed;
                                }
                            }
                            else
                            {
                                mItem.Visibility = Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            mItem.Visibility = Visibility.Collapsed;
                        }
                    }
                    else if ("DownloadCommand".Equals(mItem.Name))
                    {
                        // Download is greyed rather than hidden for folders and for multiple
                        // selections.
                        if (lv_offline.SelectedItems.Count == 1)
                        {
                            OfflineFileInfoModel offlineFileInfo = lv_offline.SelectedItem as OfflineFileInfoModel;
                            if (offlineFileInfo != null)
                            {
                                if (offlineFileInfo.type == FileTypeEnum.file.ToString())
                                {
                                    mItem.Visibility = Visibility.Visible;
                                    mItem.IsEnabled = true;
                                    mItem.Opacity = 1;
                                }
                                else
                                {
                                    mItem.IsEnabled = false;
                                    mItem.Opacity = 0.4d;
                                }
                            }
                            else
                            {
                                mItem.IsEnabled = false;
                                mItem.Opacity = 0.4d;
                            }
                        }
                        else
                        {
                            mItem.IsEnabled = false;
                            mItem.Opacity = 0.4d;
                        }
                    }
                    else if ("FileInfoCommand".Equals(mItem.Name))
                    {
                        if (lv_offline.SelectedItems.Count == 1)
                        {
                            OfflineFileInfoModel offlineFileInfo = lv_offline.SelectedItem as OfflineFileInfoModel;
                            if (offlineFileInfo != null)
                            {
                                if (offlineFileInfo.type == FileTypeEnum.file.ToString())
                                {
                                    mItem.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    mItem.Visibility = Visibility.Collapsed;
                                }
                            }
                            else
                            {
                                mItem.Visibility = Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            mItem.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        mItem.Visibility = Visibility.Visible;
                    }
                }
                // A right-click on the list's empty area, where the source is the ScrollViewer,
                // clears the selection and the select-all box.
                if (e.OriginalSource is ScrollViewer)
                {
                    lv_offline.SelectedItems.Clear();
                    CkbAll_UnChecked();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        private void ListViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // In Extended mode a plain click replaces the selection; in Multiple mode each click
            // toggles an item. Right-clicks switch to Extended, left-clicks back to Multiple.
            lv_offline.SelectionMode = SelectionMode.Extended;
        }
        private void ListViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lv_offline.SelectionMode = SelectionMode.Multiple;
        }
        /// <summary>
        /// マウスドラッグ時、ファイルをドラッグする
        /// </summary>
        private void ListViewItem_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Starts a drag of the selected rows out of the list. Rows in edit mode block it. The
            // dragged row is added to the selection, and the selection is copied into
            // _fileListsMove and put in the list's current sort order.
            try
            {
                // マウスが押されると、[ドラッグ]ウィンドウのプレビュー動作
                if (!_isDragMoving && e.LeftButton == MouseButtonState.Pressed)
                {
                    // The flag is set first, so mouse-move events during the blocking DoDragDrop
                    // cannot start a second drag.
                    _isDragMoving = true;
                    try
                    {
                        try
                        {
                            List<OfflineFileInfoModel> offlineFileInfos = _offlineView.OfflineFileInfoData.Where(x => x.EditNameTag != 0)?.ToList();
                            if (offlineFileInfos != null && offlineFileInfos.Count > 0)
                            {
                                return;
                            }
                            ListViewItem item = sender as ListViewItem;
                            if (item == null)
                            {
                                return;
                            }
                            lv_offline.SelectionMode = SelectionMode.Multiple;
                            OfflineFileInfoModel offlineFileInfo = item.DataContext as OfflineFileInfoModel;//ドラッグしたデータ
                            if (offlineFileInfo == null || offlineFileInfo.EditNameTag > 0)
                            {
                                return;
                            }
                            //ドラッグしたデータを選択する
                            if (!lv_offline.SelectedItems.Contains(offlineFileInfo))
                            {
                                lv_offline.SelectedItems.Add(offlineFileInfo);
                            }
                            var sItems = lv_offline.SelectedItems;
                            if (sItems != null && sItems.Count > 0)
                            {
                                _fileListsMove.Clear();
                                foreach (var sub in sItems)
                                {
                                    if (!LocalSetting.NewFileObj.Equals(((OfflineFileInfoModel)sub).key_file))
                                    {
                                        _fileListsMove.Add(((OfflineFileInfoModel)sub));
                                    }
                                }
                                SortFileListsMove(_fileListsMove);
                                if (_fileListsMove != null && _fileListsMove.Count > 0)
                                {
                                    // The drag carries only an empty temp file. FileDDWatcher is
                                    // started for its name and afterwards asked for the paths it
                                    // found; the last path's directory becomes the save folder for
                                    // the real cache files.
                                    LocalSetting.MainWind.OfflineFolderKey = "";
                                    string localCacheDownloadTempDir = Path.Combine(LocalSetting.LocalFileCache, LocalSetting.DownloadTempDir);
                                    CommonUtils.CreateDirectory(localCacheDownloadTempDir);
                                    // The current tick in the name gives each drag a new temp file
                                    // name.
                                    string newFile = "tordaza_" + DateTime.Now.Ticks.ToString() + "_download.tmp";
                                    _dragFileTemp = Path.Combine(localCacheDownloadTempDir, newFile);
                                    File.Create(_dragFileTemp).Close();
                                    FileDDWatcher.Instance.StartWatcher(newFile);
                                    string[] files = new string[1] { _dragFileTemp };
                                    //スタッフを構築するドラッグ
                                    DataObject dragData = new DataObject(DataFormats.FileDrop, files);
                                    // DoDragDrop blocks until the drop ends. A drop on a folder
                                    // row of this same list runs ListViewItem_Drop during this
                                    // call; that handler sets the effect to None and clears
                                    // _dragFileTemp, so the download step below is skipped.
                                    DragDropEffects dde = DragDrop.DoDragDrop(lv_offline, dragData, DragDropEffects.Move);
                                    //ウィンドのプレビュー動作のドラッグアンドドロップオペレーションを確認する
                                    string[] tempPath = FileDDWatcher.Instance.GetTempFilePath();
                                    FileDDWatcher.Instance.StopWatcher();
                                    // The temp file at the drop place is deleted before copying.
                                    // The size check sums the cache sizes of all dragged items and
                                    // passes the dropped file's path along.
                                    if (dde != DragDropEffects.None && tempPath != null && tempPath.Count() > 0)
                                    {
                                        int i = tempPath.Count();
                                        string strLocalFullPath = tempPath[i - 1];
                                        FileInfo fileInfo = new FileInfo(strLocalFullPath);
                                        string localSavePath = fileInfo.DirectoryName;
                                        CommonUtils.DeleteFile(strLocalFullPath);
                                        try
                                        {
                                            //ディスクサイズはダウンロードするのに十分であるかどうか
                                            if (!LocalSetting.ISDiskSpaceSufficient(GetSumFileSize(_fileListsMove), fileInfo.FullName))
                                            {
                                                LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_DiskSpace"), true, 3000);
                                            }
                                            else
                                            {
                                                CopyDownload(_fileListsMove, localSavePath);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            LocalSetting.ToastMessageShow(ex.Message, true, 3000);
                                        }
                                    }
                                    // The temp file is deleted from the cache folder after the
                                    // drag, whatever the outcome.
                                    CommonUtils.DeleteFile(_dragFileTemp);
                                }
                            }
                            e.Handled = true;
                        }
                        catch (Exception ex)
                        {
                            LogUtil.Error(ex);
                        }
                    }
                    finally
                    {
                        // Both finally blocks reset the drag state so the next press-and-move can
                        // start a new drag.
                        _dragFileTemp = "";
                        _isDragMoving = false;
                        LocalSetting.MainWind.OfflineFolderKey = "";
                        LocalSetting.MainWind._dragFileTemp = "";
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                _dragFileTemp = "";
                _isDragMoving = false;
            }
        }
        /// <summary>
        /// Reorders the dragged items to match the list's last sort description and stores the
        /// result in _fileListsMove, not in the list passed in. With no sort, or a sort without a
        /// property, items are ordered by type with local_update_time as tie-break, because the
        /// second OrderBy is a stable sort over the first. An unknown property name keeps the given
        /// order.
        /// </summary>
        private void SortFileListsMove(List<OfflineFileInfoModel> fileLists)
        {
            try
            {
                // Zero or one item needs no ordering.
                if (fileLists == null || fileLists.Count <= 1)
                {
                    return;
                }
                var descriptions = CollectionViewSource.GetDefaultView(lv_offline.ItemsSource).SortDescriptions;
                if (descriptions != null && descriptions.Count > 0)
                {
                    var sortdesc = descriptions[descriptions.Count - 1];
                    if (!string.IsNullOrEmpty(sortdesc.PropertyName))
                    {
                        if (sortdesc.Direction == ListSortDirection.Ascending)
                        {
                            if ("local_update_time" == sortdesc.PropertyName)
                            {
                                _fileListsMove = fileLists.OrderBy(x => x.local_update_time).ToList();
                            }
                            else if ("local_name" == sortdesc.PropertyName)
                            {
                                _fileListsMove = fileLists.OrderBy(x => x.local_name).ToList();
                            }
                            else if ("local_size" == sortdesc.PropertyName)
                            {
                                _fileListsMove = fileLists.OrderBy(x => x.local_size).ToList();
                            }
                            else if ("scope" == sortdesc.PropertyName)
                            {
                                _fileListsMove = fileLists.OrderBy(x => x.scope).ToList();
                            }
                        }
                        else
                        {
                            if ("local_update_time" == sortdesc.PropertyName)
                            {
                                _fileListsMove = fileLists.OrderByDescending(x => x.local_update_time).ToList();
                            }
                            else if ("local_name" == sortdesc.PropertyName)
                            {
                                _fileListsMove = fileLists.OrderByDescending(x => x.local_name).ToList();
                            }
                            else if ("local_size" == sortdesc.PropertyName)
                            {
                                _fileListsMove = fileLists.OrderByDescending(x => x.local_size).ToList();
                            }
                            else if ("scope" == sortdesc.PropertyName)
                            {
                                _fileListsMove = fileLists.OrderByDescending(x => x.scope).ToList();
                            }
                        }
                    }
                    else
                    {
                        // descriptionのpropertynameがnull場合更新時間で並び替え
                        _fileListsMove = fileLists.OrderBy(x => x.local_update_time).OrderBy(x => x.type).ToList();
                    }
                }
                else
                {
                    // descriptionがnull場合更新時間で並び替え
                    _fileListsMove = fileLists.OrderBy(x => x.local_update_time).OrderBy(x => x.type).ToList();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// Adds up the cache sizes of the items. Folders are walked by GetFileSize, and missing
        /// paths count 0. An error stops the sum and returns what was added so far.
        /// </summary>
        private long GetSumFileSize(List<OfflineFileInfoModel> offlineFileInfos)
        {
            long n = 0;
            try
            {
                foreach (OfflineFileInfoModel offlineFileInfo in offlineFileInfos)
                {
                    string tmpPath = GetLocalFullPath(offlineFileInfo.local_path_name, offlineFileInfo.local_name);
                    n += GetFileSize(tmpPath);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return n;
        }
        /// <summary>
        /// Size in bytes of one cache file, or of every file below a cache folder. Example: a
        /// folder with files of 10 and 20 bytes and a subfolder holding 5 bytes gives 35.
        /// Unreadable parts are logged and add nothing more.
        /// </summary>
        private long GetFileSize(string cacheFilePath)
        {
            long n = 0;
            try
            {
                //判断当前路径所指向的是否为文件
                if (Directory.Exists(cacheFilePath))
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(cacheFilePath);
                    foreach (FileInfo file in directoryInfo.GetFiles())
                    {
                        n += file.Length;
                    }
                    //または目次
                    foreach (DirectoryInfo Directory in directoryInfo.GetDirectories())
                    {
                        n += GetFileSize(Directory.FullName);
                    }
                }
                else if (File.Exists(cacheFilePath))
                {
                    FileInfo file = new FileInfo(cacheFilePath);
                    n += file.Length;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return n;
        }
        /// <summary>
        /// ファイルを選択してダウンロードして下さい
        /// </summary>
        /// <param name="fileListsCopy">ファイルリストを選択しました</param>
        /// <param name="destinationPath">新しいパスにダウンロードしました</param>
        private async void CopyDownload(List<OfflineFileInfoModel> fileListsCopy, string destinationPath, string downloadName = "", bool overwrite = false)
        {
            // Copies cache files or folders to destinationPath and lists them in the main window's
            // download panel as finished downloads. downloadName renames the item only when
            // exactly one item is copied. The work waits one second on a pool thread, then runs on
            // the UI thread. A copy error stops the remaining items and shows its message.
            LocalSetting.ShowProgressWaiting(DateTime.Now.Ticks.ToString());
            try
            {
                await Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(1000);
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            List<DownloadItemModel> downloadItemModels = new List<DownloadItemModel>();
                            foreach (OfflineFileInfoModel offlineFileInfo in fileListsCopy)
                            {
                                string sourcePath = GetLocalFullPath(offlineFileInfo.local_path_name, offlineFileInfo.local_name);
                                string fileName = offlineFileInfo.local_name;
                                if (fileListsCopy.Count == 1 && !string.IsNullOrWhiteSpace(downloadName))
                                {
                                    fileName = downloadName;
                                }
                                // The cache copy is made first; the panel entries built next
                                // describe the server files but are already marked Downloaded.
                                CopyFilesToDest(sourcePath, Path.Combine(destinationPath, fileName), overwrite);
                                List<DownloadItemModel> downloadList = GetDownloadShowList(offlineFileInfo, destinationPath, fileName, new List<int>());
                                downloadItemModels.AddRange(downloadList);
                                // The panel is refreshed after each item with the whole list built
                                // so far; RefrsehMainWindDownloadUI skips entries already present.
                                RefrsehMainWindDownloadUI(downloadItemModels);
                            }
                            // After all copies, the destination folder is passed to
                            // CommonUtils.RefreshDirectory and a single toast is shown.
                            CommonUtils.RefreshDirectory(destinationPath);
                            LocalSetting.ToastMessageShow(GetLangResource("Msg_Downloded"), false, 3000);
                        }
                        catch (Exception ex)
                        {
                            LocalSetting.ToastMessageShow(ex.Message, true, 3000);
                            LogUtil.Error(ex);
                        }
                    }));
                });
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                // The progress panel is closed with an empty tag.
                LocalSetting.CloseProgressWaiting("");
            }
        }

        /// <summary>
        /// Inserts new entries into the main window's download list just before the first
        /// in-progress entry, keeping their order, and marks each as in progress for sorting.
        /// Example: [done, done, in progress] gives insert index 2, and two new items land at 2 and
        /// 3. Entries already in the list are not inserted again.
        /// </summary>
        private void RefrsehMainWindDownloadUI(List<DownloadItemModel> downloadItemList)
        {
            try
            {
                LocalSetting.MainWind.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        // The download expander is opened, and after the insert the first row is
                        // selected.
                        if (!LocalSetting.MainWind.expander_Download.IsExpanded)
                        {
                            LocalSetting.MainWind.expander_Download.IsExpanded = true;
                        }
                        int itemsCount = LocalSetting.MainWind.FilesDownloadItem.DownloadItemList.Count;
                        //先頭アップロードの番号を獲得
                        int insertIndex = 0;
                        for (int i = 0; i < itemsCount; i++)
                        {
                            if (LocalSetting.MainWind.FilesDownloadItem.DownloadItemList[i].DownloadSort == (int)DownloadSortEnum.InProgress)
                            {
                                break;
                            }
                            insertIndex++;
                        }
                        if (insertIndex > LocalSetting.MainWind.FilesDownloadItem.DownloadItemList.Count)
                        {
                            insertIndex = LocalSetting.MainWind.FilesDownloadItem.DownloadItemList.Count;
                        }
                        foreach (DownloadItemModel downloadItem in downloadItemList)
                        {
                            //ListViewアップ順にリフレッシュして、アップは先頭に並ぶ
                            downloadItem.DownloadSort = (int)DownloadSortEnum.InProgress;
                            if (!LocalSetting.MainWind.FilesDownloadItem.DownloadItemList.Contains(downloadItem))
                            {
                                LocalSetting.MainWind.FilesDownloadItem.DownloadItemList.Insert(insertIndex, downloadItem);
                                insertIndex++;
                            }
                        }
                        LocalSetting.MainWind.lv_Download.Items.Refresh();
                        LocalSetting.MainWind.lv_Download.SelectedIndex = 0;
                    }
                    catch { }
                }));
            }
            catch { }
        }
        /// <summary>
        /// Builds download panel entries for one row. A file gives one entry marked Downloaded,
        /// with full byte counts and a server request describing it. A folder gives the entries of
        /// its children, read from the database, under destination\folderName. keyOperList stops a
        /// row from being visited twice in one walk.
        /// </summary>
        private List<DownloadItemModel> GetDownloadShowList(OfflineFileInfoModel offlineFileInfo, string destinationPath, string downloadName, List<int> keyOperList)
        {
            List<DownloadItemModel> downloadItemModels = new List<DownloadItemModel>();
            if (offlineFileInfo.key_file.ToString() != LocalSetting.NewFileObj)
            {
                if (keyOperList.Contains(offlineFileInfo.key_file))
                {
                    return downloadItemModels;
                }
            }
            keyOperList.Add(offlineFileInfo.key_file);
            if (FileTypeEnum.file.ToString() == offlineFileInfo.type)
            {
                FilesGetRequestModel filesGetRequest = new FilesGetRequestModel()
                {
                    target = offlineFileInfo.scope == FileScopeEnum.share.ToString() ? FileScopeEnum.home.ToString() : offlineFileInfo.scope,
                    path_num = string.IsNullOrWhiteSpace(offlineFileInfo.path_num) ? new string[0] : offlineFileInfo.path_num.Split(','),
                    path_name = offlineFileInfo.path_name,
                    file_list = new List<FileListGet>() { new FileListGet { object_num = offlineFileInfo.object_num,object_name=offlineFileInfo.name,
                        type=offlineFileInfo.type,size=offlineFileInfo.size, from_user_num = offlineFileInfo.scope == FileScopeEnum.share.ToString() ? offlineFileInfo.from_user_num : ""} }
                };
                DownloadItemModel downloadItemModel = new DownloadItemModel
                {
                    FilesGetRequest = filesGetRequest,
                    OfflineFileInfo = null,
                    ObjectNum = offlineFileInfo.key_file.ToString() + "_" + offlineFileInfo.object_num,
                    Version = "0",
                    DownloadType = (int)DownloadTypeEnum.OfflineDownload,
                    FileDownloadPath = destinationPath,
                    FileName = downloadName,
                    FileName_Show = downloadName,
                    FileDownloadName = Path.Combine(destinationPath, downloadName),
                    Extension = offlineFileInfo.extension,
                    TotalBytes = offlineFileInfo.local_size,
                    DownloadBytes = offlineFileInfo.local_size,
                    PictureThumbnail = offlineFileInfo.picture_thumbnail,
                    IsDownloading = false,
                    DownloadTag = DownloadEnum.Downloaded,
                    IsWriting = false
                };
                downloadItemModels.Add(downloadItemModel);
            }
            else if (FileTypeEnum.dir.ToString() == offlineFileInfo.type)
            {
                DataTable dt = SQLiteUtil.GetTbOfflineFile(-1, LocalSetting.OfflineKeyUser, offlineFileInfo.key_file, "", "", "", "", 0, 0);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Children are placed in a subfolder named after the folder's downloadName,
                    // and each child keeps its own local name.
                    string destinationPathChird = Path.Combine(destinationPath, downloadName);
                    foreach (DataRow dr in dt.Rows)
                    {
                        OfflineFileInfoModel offlineFileInfoChild = SQLiteUtil.GetOfflineFileInfoModel(dr);

                        List<DownloadItemModel> downloadList = GetDownloadShowList(offlineFileInfoChild, destinationPathChird, offlineFileInfoChild.local_name, keyOperList);
                        downloadItemModels.AddRange(downloadList);
                    }
                }
            }
            return downloadItemModels;
        }
        /// <summary>
        /// Copies a file directly, or a folder through CopyDirectoryToDest. Returns false when the
        /// source is neither; exceptions go on to the caller.
        /// </summary>
        public bool CopyFilesToDest(string sourceFileName, string destFileName, bool overwrite)
        {
            try
            {
                // ファイルの場合
                if (System.IO.File.Exists(sourceFileName))
                {
                    //ファイルは直接コピー
                    System.IO.File.Copy(sourceFileName, destFileName, overwrite);
                    return true;
                }

                //フォルダの場合
                if (System.IO.Directory.Exists(sourceFileName))
                {
                    //フォルダを思い出して行って行って、今のフォルダとフォルダ下面のファイルをすべてコピーする
                    return CopyDirectoryToDest(sourceFileName, destFileName, overwrite);
                }
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Copies a folder tree. Sources of 3 characters or fewer, or without a colon, such as
        /// "C:\" or a relative path, are refused, and so is a source without a parent directory.
        /// Files are copied before subfolders, which are handled recursively.
        /// </summary>
        public bool CopyDirectoryToDest(string SourcePath, string DestinationPath, bool overwriteexisting)
        {
            //Nasty Safeguard！危険を避ける、ディスク根元

            //パスの確認
            if (SourcePath.Length <= 3 || !SourcePath.Contains(":"))
            {
                return false;
            }
            bool ret = false;
            try
            {
                // Both paths get a trailing backslash so names can be joined by plain
                // concatenation below.
                SourcePath = SourcePath.EndsWith(@"\") ? SourcePath : SourcePath + @"\";
                DestinationPath = DestinationPath.EndsWith(@"\") ? DestinationPath : DestinationPath + @"\";

                //input パスを存在する場合だけに存在する
                if (Directory.Exists(SourcePath))
                {
                    DirectoryInfo dataDirParent = new DirectoryInfo(SourcePath);
                    if (dataDirParent.Parent == null)// 親ディレクトリがありません
                    {
                        return false;
                    }
                    // purpose上のパスのフォルダがなければ、ハードディスク生成(目的のハードディスクの下で、このフォルダを検索して、コピーが完了しました)
                    if (Directory.Exists(DestinationPath) == false)
                    {
                        // The target folder is created when missing, so a nested target is built
                        // level by level as the recursion goes down.
                        Directory.CreateDirectory(DestinationPath);
                    }

                    //Parentは入力パスが返されるすべてのディレクトリ
                    foreach (string fls in Directory.GetFiles(SourcePath))
                    {
                        FileInfo flinfo = new FileInfo(fls);
                        flinfo.CopyTo(DestinationPath + flinfo.Name, overwriteexisting);
                    }
                    //Parentは入力されたパスに返されるすべてのファイルです
                    foreach (string drs in Directory.GetDirectories(SourcePath))
                    {
                        DirectoryInfo drinfo = new DirectoryInfo(drs);
                        if (CopyDirectoryToDest(drs, DestinationPath + drinfo.Name, overwriteexisting) == false)
                            ret = false;
                    }
                }
                ret = true;
            }
            catch (Exception ex)
            {
                ret = false;
                throw ex;
            }
            return ret;
        }
        #endregion
        /// <summary>
        /// Ist表示範囲内のドラッグを完了します
        /// </summary>
        private void ListViewItem_Drop(object sender, DragEventArgs e)
        {
            // Handles a drop of this page's own drag onto a row. It is recognised by the data
            // being exactly the temp file of the current drag. A drop on a folder that is not
            // itself being dragged moves the items into it through MoveFile and reports None to
            // the drag source. Any other drop only refreshes the rows.
            try
            {
                // ドラッグアンドドロップのファイルパスを取得する
                string[] fileNames = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (fileNames != null && fileNames.Length != 0)
                {
                    if (!string.IsNullOrEmpty(_dragFileTemp) && fileNames.Length == 1 && fileNames[0] == _dragFileTemp && _fileListsMove.Count > 0)
                    {
                        e.Effects = DragDropEffects.None;
                        ListViewItem item = sender as ListViewItem;
                        if (item != null)
                        {
                            OfflineFileInfoModel offlineFileInfo = item.DataContext as OfflineFileInfoModel;
                            if (offlineFileInfo != null && offlineFileInfo.type == FileTypeEnum.dir.ToString() && !_fileListsMove.Contains(offlineFileInfo))
                            {
                                // A copy of the list is passed because _fileListsMove is cleared
                                // and refilled by the next drag while MoveFile is still running.
                                MoveFile(_fileListsMove.ToList(), offlineFileInfo.key_file);
                                item.Background = new SolidColorBrush(Colors.Transparent);
                                return;
                            }
                        }
                    }
                    lv_offline.Items.Refresh();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                // The watcher is stopped, and the temp file deleted if one is set, whatever the
                // drop did.
                FileDDWatcher.Instance.StopWatcher();
                if (!string.IsNullOrEmpty(_dragFileTemp))
                {
                    CommonUtils.DeleteFile(_dragFileTemp);
                }
                _dragFileTemp = "";
            }
        }
        /// <summary>
        /// DataTable検索条件の文字列値をエスケープする
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            // Doubles single quotes so a value can sit inside a quoted DataTable.Select literal:
            // a'b.txt becomes a''b.txt. Null becomes the empty string.
            return (value ?? "").Replace("'", "''");
        }
        /// <summary>
        /// フォルダに移動してファイル
        /// </summary>
        private async void MoveFile(List<OfflineFileInfoModel> offlineFileInfoMoveList, int folderKey)
        {
            // Moves dragged rows into folderKey, a folder shown in the current view, on disk and
            // in the database. It refuses when a dragged folder holds a pending download, when the
            // target already has the same name or server file, or when the cache check fails. A
            // missing target row toggles the tree's root item and stops. The stored copy or move
            // list is cleared at the end unless a check returned early.
            try
            {
                if (offlineFileInfoMoveList != null && offlineFileInfoMoveList.Count > 0)
                {
                    List<OfflineFileInfoModel> offlineFolderList = offlineFileInfoMoveList
                        .Where(x => x.type == FileTypeEnum.dir.ToString() && x.key_file.ToString() != LocalSetting.NewFileObj).ToList();
                    if (PathIsOccupied(offlineFolderList))
                    {
                        LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Offline_PathOccupiedNoMove"), true, 3000);
                        return;
                    }
                    DataTable dt = SQLiteUtil.GetTbOfflineFile(-1, LocalSetting.OfflineKeyUser, folderKey, "", "", "", "", 0, 0);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            // Target names are lowered in the table so the filter can compare them
                            // with the lowered dragged name. In a Select expression AND binds
                            // tighter than OR, so a row matches when it is the same server file
                            // (object_num, scope, type file) or has the same name.
                            dr["local_name"] = dr["local_name"].ToString().ToLower();
                        }
                        dt.AcceptChanges();
                        foreach (OfflineFileInfoModel offlineFileInfo in offlineFileInfoMoveList)
                        {
                            if (dt.Select(string.Format("object_num = '{0}' and scope = '{1}' and type = '{2}' or local_name = '{3}'"
                                , EscapeFilterValue(offlineFileInfo.object_num), EscapeFilterValue(offlineFileInfo.scope), FileTypeEnum.file.ToString(), EscapeFilterValue(offlineFileInfo.local_name.ToLower()))).Length > 0)
                            {
                                LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Offline_FileExisted"), true, 3000);
                                return;
                            }
                        }
                    }

                    //キャッシュ容量を超えそうな判断の場合
                    if (!LocalSetting.ISCacheDiskSpaceSufficient(GetSumFileSize(offlineFileInfoMoveList)))
                    {
                        LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_DiskSpace"), true, 3000);
                        return;
                    }

                    string parent_local_path_num = "";
                    string parent_local_path_name = "";
                    string localName = "";
                    DataTable dtFolder = SQLiteUtil.GetTbOfflineFile(folderKey, LocalSetting.OfflineKeyUser, -1, "", "", "", "", 0, 0);
                    if (dtFolder != null && dtFolder.Rows.Count > 0)
                    {
                        // Path values for the moved rows: the target's path numbers plus its key,
                        // and its path name plus its name. Example: "R,12" and "/A/" for target 34
                        // named "B" give "R,12,34" and "/A/B/".
                        parent_local_path_num = dtFolder.Rows[0]["local_path_num"].ToString() + "," + dtFolder.Rows[0]["key_file"].ToString();
                        parent_local_path_name = dtFolder.Rows[0]["local_path_name"].ToString() + dtFolder.Rows[0]["local_name"].ToString() + "/";
                        localName = dtFolder.Rows[0]["local_name"].ToString();
                    }
                    else
                    {
                        LocalSetting.MainWind.Dispatcher.Invoke(new Action(() =>
                        {
                            LocalSetting.MainWind.tvi_Offline.IsExpanded = false;
                            LocalSetting.MainWind.tvi_Offline.IsExpanded = true;
                        }));
                        return;
                    }
                    string tagShow = DateTime.Now.Ticks.ToString();
                    try
                    {
                        LocalSetting.ShowWaiting(tagShow);
                        await Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                // The source is the current folder on disk and the target is the
                                // dropped-on folder inside it, since drops only reach rows of the
                                // current view.
                                string sourcePath = GetLocalFullPath(_offlineView.Local_Path, "");
                                string destinationPath = GetLocalFullPath(_offlineView.Local_Path, localName);
                                foreach (OfflineFileInfoModel offlineFileInfo in offlineFileInfoMoveList)
                                {
                                    string localPath = parent_local_path_name + offlineFileInfo.local_name;
                                    string avoidPath = localPath.ToLower();
                                    // Target paths are added to _avoidWatcherPathList for the
                                    // duration of the move and removed in the finally block.
                                    if (!LocalSetting.MainWind._avoidWatcherPathList.Contains(avoidPath))
                                    {
                                        LocalSetting.MainWind._avoidWatcherPathList.Add(avoidPath);
                                    }
                                    string sourcePathLocal = Path.Combine(sourcePath, offlineFileInfo.local_name);
                                    string destinationPathLocal = Path.Combine(destinationPath, offlineFileInfo.local_name);
                                    if (sourcePathLocal.ToLower() != destinationPathLocal.ToLower() && CheckFileNameChar(offlineFileInfo.local_name))
                                    {
                                        if (FileTypeEnum.dir.ToString() == offlineFileInfo.type)
                                        {
                                            CommonUtils.CopyDirectory(sourcePathLocal, destinationPathLocal, true);
                                        }
                                        else
                                        {
                                            //サーバ側：名前で重複することができます
                                            File.Copy(sourcePathLocal, destinationPathLocal, true);
                                        }
                                    }
                                    // Rows are updated whether or not the disk copy ran. The
                                    // source is then removed from disk under the same guards as in
                                    // PasteClick.
                                    ChangePathName(offlineFileInfo.key_file, folderKey, parent_local_path_num, offlineFileInfo.local_name, parent_local_path_name, offlineFileInfo.type, new List<int>());
                                    if (sourcePathLocal.ToLower() != destinationPathLocal.ToLower())
                                    {
                                        //パスのチェック：深い過ぎてユーザーの意志に反していないかどうか（一つ文字が長い場合カットして削除）
                                        if (CheckFileNameChar(offlineFileInfo.local_name) && sourcePathLocal.Length > 3 && sourcePathLocal.Contains(":") && sourcePathLocal.Contains(LocalSetting.DataRootDir))
                                        {
                                            if (FileTypeEnum.dir.ToString() == offlineFileInfo.type)
                                            {
                                                DirectoryInfo dataDirParent = new DirectoryInfo(sourcePathLocal);
                                                if (dataDirParent.Parent != null)
                                                {
                                                    Directory.Delete(sourcePathLocal, true);
                                                }
                                            }
                                            else
                                            {
                                                File.Delete(sourcePathLocal);
                                            }
                                        }

                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // An exception stops the loop; items already moved stay moved and
                                // a generic error toast is shown.
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_Error"), true, 3000);
                                }));
                                LogUtil.Error(ex);
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Error(ex);
                    }
                    finally
                    {
                        try
                        {
                            foreach (OfflineFileInfoModel offlineFileInfo in offlineFileInfoMoveList)
                            {
                                string localPath = parent_local_path_name + offlineFileInfo.local_name;
                                string avoidPath = localPath.ToLower();
                                if (LocalSetting.MainWind._avoidWatcherPathList.Contains(avoidPath))
                                {
                                    LocalSetting.MainWind._avoidWatcherPathList.Remove(avoidPath);
                                }
                            }
                        }
                        catch { }
                        LocalSetting.CloseWaiting(tagShow);
                    }
                    // The list is reloaded after any move that got past the checks, successful or
                    // not.
                    RefreshClick(null);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            //コピー内容を消去
            _offlineView.CopyFileInfoList = new List<OfflineFileInfoModel>();
            _offlineView.CopyOrMove = "";
        }
        /// <summary>
        /// マウスドラッグ時にエラーが発生しました
        /// </summary>
        private void ListViewItem_DragEnter(object sender, DragEventArgs e)
        {
            // Tints a folder row while this page's own drag is over it; ListViewItem_DragLeave
            // resets it to transparent. Dragged rows, file rows and drags from elsewhere are left
            // alone.
            try
            {
                // ドラッグアンドドロップのファイルパスを取得する
                string[] fileNames = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (fileNames != null && fileNames.Length != 0 && fileNames.Length == 1 && fileNames[0] == _dragFileTemp)
                {
                    if (_fileListsMove.Count > 0)
                    {
                        ListViewItem item = sender as ListViewItem;
                        if (item != null)
                        {
                            OfflineFileInfoModel offlineFileInfo = item.DataContext as OfflineFileInfoModel;
                            if (offlineFileInfo != null && offlineFileInfo.type == FileTypeEnum.dir.ToString() && !_fileListsMove.Contains(offlineFileInfo))
                            {
                                item.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1F26A0DA"));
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
        /// マウスドラッグ時に例外が発生した
        /// </summary>
        private void ListViewItem_DragLeave(object sender, DragEventArgs e)
        {
            try
            {
                // ドラッグアンドドロップのファイルパスを取得する
                string[] fileNames = e.Data.GetData(DataFormats.FileDrop) as string[];
                // Same tests as ListViewItem_DragEnter, so only rows that could have been tinted
                // are reset.
                if (fileNames != null && fileNames.Length != 0 && fileNames.Length == 1 && fileNames[0] == _dragFileTemp)
                {
                    if (_fileListsMove.Count > 0)
                    {
                        ListViewItem item = sender as ListViewItem;
                        if (item != null)
                        {
                            OfflineFileInfoModel offlineFileInfo = item.DataContext as OfflineFileInfoModel;
                            if (offlineFileInfo != null && offlineFileInfo.type == FileTypeEnum.dir.ToString() && !_fileListsMove.Contains(offlineFileInfo))
                            {
                                item.Background = new SolidColorBrush(Colors.Transparent);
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
    }
}
