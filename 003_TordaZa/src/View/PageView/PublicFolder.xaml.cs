/*
 * A WPF page lists one scope's folders and files from a server and runs the file operations the
 * user picks: create folder, rename, copy, move and paste, delete, favorite, tag, versions,
 * restore, shortcuts, downloads, offline caching, download links and drag-and-drop. InitViewData
 * fetches a folder with APIFunc.GetFilelist on a worker thread and refills _fileView.FileListData,
 * which is the list view's ItemsSource. After most operations the page reloads the folder through
 * RefreshClick. _fileView (current folder plus the copy/move clipboard), _isSearching (search
 * results instead of a folder) and the _curPathNode history are read by nearly every handler.
 * _refreshNum and _refreshTicks make sure only the newest load writes to the list. Dragging out of
 * the list either carries the items themselves, or an empty temp file whose drop location decides
 * where the selection is downloaded or cached offline.
 */
using MaterialDesignThemes.Wpf;
using TordaZa.Model.Common;
using TordaZa.Model.Parameters;
using TordaZa.Model.WebResult;
using TordaZa.Style.ControlEx;
using TordaZa.Utils;
using TordaZa.Utils.SQLite;
using TordaZa.View.WinView;
using TordaZa.ViewModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using static TordaZa.Utils.WebAPIHelper;

namespace TordaZa.View.PageView
{
    /// <summary>
    /// Interaction logic for PublicFolder.xaml
    /// </summary>
    public partial class PublicFolder : Page
    {
        /// <summary>
        /// 当前页面文件数据对象
        /// </summary>
        public FileViewModel _fileView = new FileViewModel();

        /// <summary>
        /// The folder the page was asked to show. The constructor sets it, and BackClick,
        /// ForwardClick, RefreshClick, HomeClick, OpenClick and PathNavigation replace it before
        /// calling InitViewData. Page_Loaded compares its ObjectNum with the root number to choose
        /// between a root reset and a normal first load.
        /// </summary>
        private PathViewModel _pathView = new PathViewModel();
        /// <summary>
        /// Public flag that is set to false just before code in this page sets IsSelected or
        /// IsExpanded on a tree item in the main window, and back to true right after. Every toggle
        /// in this page wraps such a programmatic change, so the flag is false exactly while one of
        /// those changes is being applied.
        /// </summary>
        public bool _isRefresh = true;
        /// <summary>
        /// Name of the FileScopeEnum member for the fileType given to the constructor. It is sent
        /// as the target or scope of nearly every API request the page makes. If fileType matches
        /// no member, Enum.GetName yields null.
        /// </summary>
        private string _target;
        /// <summary>
        /// Current node of the back/forward history. Page_Loaded and HomeClick with the root number
        /// reset it to a lone node, InitNavRecord appends after it, and BackClick and ForwardClick
        /// walk its links. The failure branch of InitViewData restores _fileView from this node's
        /// PathView.
        /// </summary>
        private DoublyLinkedListPathNode _curPathNode;

        /// <summary>
        /// 是否是检索状态
        /// </summary>
        private bool _isSearching;

        /// <summary>
        /// 检索条件
        /// </summary>
        private SearchCondition _searchCondition;

        /// <summary>
        /// 最后检索到的数量
        /// </summary>
        private int _lastSearchCount;

        /// <summary>
        /// Guards Lv_file_PreviewMouseMove so that mouse moves arriving while DoDragDrop is still
        /// blocking start no second drag. It is set before any early return and cleared in that
        /// method's finally block.
        /// </summary>
        private bool _isDragMoving = false;
        /// <summary>
        /// Items carried by the current drag: the selection without the new-folder placeholder row.
        /// SortFileListsMove may replace the list instance with a sorted copy. Lv_file_Drop and the
        /// drag enter/leave handlers use it to tell whether a row under the pointer is itself being
        /// dragged.
        /// </summary>
        private List<FileListContent> _fileListsMove = new List<FileListContent>();
        /// <summary>
        /// Full path of the empty temp file used as the drag payload for non-shortcut drags, and
        /// empty when no such drag runs. Lv_file_Drop and the drag-enter handlers compare dropped
        /// paths to it to recognise a drag that started in this list, and the main window's copy of
        /// the path is compared to it to detect a drop on the offline tree.
        /// </summary>
        private string _dragFileTemp = "";
        /// <summary>
        /// Set while CreateFolderView or RenameFileView has a request in flight. Either method
        /// returns at once while it is set, so a second Enter, lost focus or confirm click cannot
        /// send a duplicate create or rename.
        /// </summary>
        private bool _isOperating = false;
        /// <summary>
        /// Header of the column sorted last. A click on the same header flips the direction, and a
        /// click on another header starts ascending and clears this header's arrow.
        /// </summary>
        private GridViewColumnHeader _lastHeaderClicked = null;
        private ListSortDirection _lastDirection = ListSortDirection.Ascending;
        /// <summary>
        /// Sort chosen by the last header click. Its PropertyName is null by default, and the code
        /// uses a non-empty PropertyName to decide whether a sort was chosen. InitViewData
        /// reapplies it after each reload, and SortFileListsMove orders the dragged items by it.
        /// </summary>
        private SortDescription _sortDescription;
        /// <summary>
        /// Ticks string of the most recent InitViewData call. A load whose response arrives after a
        /// newer load has started finds a different value here and drops its result.
        /// </summary>
        private string _refreshTicks="";
        /// <summary>
        /// ObjectNum of the folder whose load is in flight, and empty otherwise. A second
        /// InitViewData for the same folder returns at once while it is set, and it is cleared in
        /// that method's finally block. Txt_fileNameEdit_LostFocus also reads it to skip folder
        /// creation while a page change is loading.
        /// </summary>
        private string _refreshNum = "";

        /// <summary>
        /// fileType is an integer value of FileScopeEnum. InitCommand must run after
        /// InitializeComponent because it reads nav_Head and lv_file. _fileView becomes the
        /// DataContext so XAML bindings reach the commands that InitCommand assigns to it.
        /// </summary>
        public PublicFolder(PathViewModel pathView, int fileType)
        {
            this.InitializeComponent();
            // For example, a fileType equal to the value of FileScopeEnum.home gives "home".
            this._target = Enum.GetName(typeof(FileScopeEnum), fileType);
            this._isSearching = false;
            this._pathView = pathView;
            this.InitCommand();
            this.DataContext = this._fileView;
        }

        /// <summary>
        /// Looks a key up through this page's resource lookup, which falls back to application
        /// resources, and returns its text. FindResource throws when the key is absent, so a
        /// missing key yields an empty string instead of an exception.
        /// </summary>
        private string GetLangResource(string langKey)
        {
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
        /// Runs each time the page is loaded into its host. A page created for the root goes
        /// through HomeClick with the root number, which resets the history and selects the public
        /// folder tree node. Any other folder gets a blank search box and breadcrumb, a one-node
        /// history and a load that records nothing, so Back and Forward start disabled.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (LocalSetting.RootObjectNum.Equals(_pathView.ObjectNum))
            {
                // Passing the root number as the parameter makes HomeClick take its
                // history-resetting branch instead of appending to the history.
                HomeClick(LocalSetting.RootObjectNum);
                return;
            }
            this._isSearching = false;
            this.nav_Head.txt_Search.Text = "";
            this.nav_Head.ClearPathBtn();
            this.nav_Head.btn_PathCopy.Visibility = Visibility.Hidden;
            // History starts as a single node for this folder, so there is nothing to go back or
            // forward to until InitNavRecord appends a node.
            _curPathNode = new DoublyLinkedListPathNode() { PathView = this._pathView };
            this.InitViewData(this._pathView, false);
            this.nav_Head.btn_Back.IsEnabled = false;
            this.nav_Head.btn_Forward.IsEnabled = false;
        }

        /// <summary>
        /// Loads a folder's listing into the page. It returns to its caller at the first await, so
        /// callers never wait for the data. isRecordPath tells whether a successful load appends to
        /// the back/forward history. On success the list, the path, the sort, the virus polling,
        /// the breadcrumb, the history and the tree are updated in that order. On a server failure
        /// _fileView is restored from the current history node and the error is handled by its
        /// result code.
        /// </summary>
        public async void InitViewData(PathViewModel pathView, bool isRecordPath)
        {
            // Drops a repeated request for the folder that is already loading. For example, two
            // quick double-clicks on folder 123 both call here, and the second returns because
            // _refreshNum is already "123". The value is cleared in finally, so a later request
            // for the same folder goes through.
            if (!string.IsNullOrEmpty(_refreshNum) && pathView != null && _refreshNum == pathView.ObjectNum)
            {
                return;
            }
            _refreshNum = pathView.ObjectNum;
            this._isSearching = false;
            // One ticks string serves both as the key of this call's waiting overlay and as the
            // staleness token compared after the await.
            string tagShow = DateTime.Now.Ticks.ToString();
            this._refreshTicks = tagShow;
            try
            {
                LocalSetting.ShowWaiting(tagShow);
                this.CkbAll_UnChecked();
                Dispatcher.Invoke(new Action(() =>
                {
                    this.nav_Head.txt_Search.Text = "";
                    this.nav_Head.txt_SearchExtension.Text = "";
                }));
                // _fileView takes the requested folder's identity before the request is sent, so
                // the page reports the target folder while the request runs. The failure branch
                // below puts the previous folder back.
                this._fileView.ParentPathData = pathView.ParentPathData;
                this._fileView.ObjectNum = pathView.ObjectNum;
                this._fileView.ObjectName = pathView.ObjectName;
                this._fileView.Type = pathView.Type;
                string objectNumStr = "";
                string branch = "";
                // Only shortcuts send a branch. For them the branch is the type string itself, and
                // for folders it stays empty.
                if (FileTypeEnum.shortcut.ToString().Equals(pathView.Type))
                {
                    branch = pathView.Type;
                }
                // The blocking API call runs on a thread-pool thread. When InitViewData is called
                // on the UI thread, the code after the await resumes there, which the list and
                // control updates below require.
                FilelistResultModel filelistResult = await Task.Factory.StartNew(() =>
                {
                    return APIFunc.GetFilelist(pathView, this._target, new FileListPageCondition(), branch, "-1");
                });
                if (filelistResult != null && filelistResult.access_status != null)
                {
                    if (filelistResult.access_status.success)
                    {
                        // Staleness check. If InitViewData was called again after this call
                        // started, _refreshTicks no longer matches. For example: open folder A,
                        // then B before A answers; if A's response comes last, its tick differs
                        // and it returns without touching the list. finally still clears
                        // _refreshNum and closes A's overlay.
                        if (this._refreshTicks != tagShow)
                        {
                            return;
                        }
                        // Clearing the collection in place instead of replacing it keeps every
                        // binding to FileListData attached.
                        this._fileView.FileListData.Clear();
                        this._fileView.PathData = filelistResult.path;
                        // The server path is written back into the caller's PathViewModel as well,
                        // so the history node or breadcrumb model built from that object carries
                        // the resolved path.
                        pathView.PathData = filelistResult.path;
                        if (filelistResult.parent != null)
                        {
                            this._fileView.Access = filelistResult.parent.access;
                        }
                        // Prepares each row. Only the file type gets a formatted size, and folders
                        // and shortcuts show none. A video preview flag of "1" forces
                        // picture_thumbnail to "1". Rows whose virus_result is the Checking value
                        // are gathered for polling.
                        if (filelistResult.filelist != null && filelistResult.filelist.content != null && filelistResult.filelist.content.Count > 0)
                        {
                            foreach (FileListContent item in filelistResult.filelist.content)
                            {
                                if (FileTypeEnum.file.ToString() == item.type)
                                {
                                    item.SizeShow = CommonUtils.FileSizeConvert(item.size);
                                }
                                else
                                {
                                    item.SizeShow = "";
                                }
                                if ("1" == item.video_preview_flag)
                                {
                                    item.picture_thumbnail = "1";
                                }
                                _fileView.FileListData.Add(item);
                                if (((int)VirusResultEnum.Checking).ToString() == item.virus_result)
                                {
                                    // Builds a comma-separated list without a leading comma: the
                                    // first number gives "A", the next gives "A,B".
                                    objectNumStr += string.IsNullOrEmpty(objectNumStr) ? item.object_num : ("," + item.object_num);
                                }
                            }
                        }
                        this.lv_file.ItemsSource = this._fileView.FileListData;
                        // Reapplies the header sort chosen earlier, so a reload or navigation
                        // keeps the user's column order. An empty PropertyName means no header was
                        // clicked and the server order stays.
                        if (this._sortDescription != null && !string.IsNullOrWhiteSpace(this._sortDescription.PropertyName))
                        {
                            ICollectionView dataView = CollectionViewSource.GetDefaultView(this.lv_file.ItemsSource);
                            dataView.SortDescriptions.Clear();
                            dataView.SortDescriptions.Add(this._sortDescription);
                            dataView.Refresh();
                        }
                        this.ScrollIntoTop();
                        if (!string.IsNullOrEmpty(objectNumStr))
                        {
                            // Polling runs on a pool thread because CheckVirus sleeps five seconds
                            // between rounds. The UI thread moves on at once.
                            Task.Factory.StartNew(() =>
                            {
                                this.CheckVirus(objectNumStr);
                            });
                        }
                        // The breadcrumb and the history are updated only when the response
                        // carried path numbers. The history changes only if the caller asked for
                        // it.
                        if (this._fileView.PathData != null && this._fileView.PathData.path_num != null)
                        {
                            this.InitPathView(this._fileView.PathData.path_num.ToList(), this._fileView.PathData.path_name);
                            //Record path
                            if (isRecordPath)
                            {
                                this.InitNavRecord(pathView);
                            }
                        }
                        // The tree node of the loaded folder is refreshed on the dispatcher so its
                        // subfolders match the listing.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            //The treeview folder does not include non-folder Refresh
                            this.TryRefresh(LocalSetting.MainWind.tvi_PublicFolder, this._fileView.ObjectNum);
                        }));
                    }
                    else
                    {
                        // Keeps the failed folder's number before _fileView is restored from the
                        // current history node, because the restore overwrites ObjectNum. The kept
                        // value names the tree node removed below.
                        string pathObjectNum = this._fileView.ObjectNum;
                        this._fileView.ParentPathData = this._curPathNode.PathView.ParentPathData;
                        this._fileView.PathData = this._curPathNode.PathView.PathData;
                        this._fileView.ObjectNum = this._curPathNode.PathView.ObjectNum;
                        this._fileView.ObjectName = this._curPathNode.PathView.ObjectName;
                        this._fileView.Type = this._curPathNode.PathView.Type;
                        // Maps the numeric result code to a PathNotExistEnum member name. A code
                        // with no member gives null and falls to the plain message in the last
                        // else.
                        string pathNotExistEnumKey = System.Enum.GetName(typeof(PathNotExistEnum), (int)filelistResult.access_status.code);
                        if (!string.IsNullOrEmpty(pathNotExistEnumKey))
                        {
                            // A shortcut whose target no longer exists. If the user may edit it, a
                            // delete prompt is offered; if it is read-only, only the message is
                            // shown.
                            if (pathNotExistEnumKey == PathNotExistEnum.ShortcutNoPath.ToString() && FileTypeEnum.shortcut.ToString().Equals(pathView.Type))
                            {
                                if (pathView.Access != (int)AccessEnum.ReadOnly)
                                {
                                    //It is editable status. Prompt to delete.
                                    Task.Factory.StartNew(() =>
                                    {
                                        // Invoke is made from a worker thread, so the prompt waits
                                        // in the dispatcher queue until the UI thread is free,
                                        // that is, after InitViewData has left its finally block
                                        // and closed its overlay.
                                        this.Dispatcher.Invoke(new Action(() =>
                                        {
                                            this.DeleteShortcutComplete(filelistResult.access_status.message, pathView);
                                        }));
                                    });
                                }
                                else
                                {
                                    //Read-only status. Prompt the shortcut error.
                                    LocalSetting.ToastMessageShow(filelistResult.access_status.message, true);
                                }
                            }
                            else
                            {
                                // Any other path-missing code: the message is shown and the failed
                                // folder's node is removed from the public folder tree.
                                LocalSetting.ToastMessageShow(filelistResult.access_status.message, true);
                                Dispatcher.Invoke(new Action(() =>
                                {
                                    //The treeview folder does not include non-folder Refresh
                                    LocalSetting.MainWind.TreeViewItemDelete(LocalSetting.MainWind.tvi_PublicFolder, pathObjectNum, false);
                                }));
                            }
                        }
                        else
                        {
                            // A code outside PathNotExistEnum only shows the server message. The
                            // tree is not changed.
                            LocalSetting.ToastMessageShow(filelistResult.access_status.message, true);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
            finally
            {
                // Cleared whether the load succeeded, failed, threw or was stale, so no load can
                // keep later loads of the same folder blocked.
                _refreshNum = "";
                LocalSetting.CloseWaiting(tagShow);
            }
        }

        /// <summary>
        /// Asks the user to delete a shortcut whose target is gone. Confirming removes the shortcut
        /// from its parent folder with the shortcut branch and then reloads _fileView, which the
        /// failure branch of InitViewData has already set back to the previous folder. The reload
        /// runs whether or not the delete succeeded.
        /// </summary>
        private async void DeleteShortcutComplete(string deleteMsg, PathViewModel pathView)
        {
            try
            {
                // The dialog has no standard buttons, only a delete button, and ShowDialog returns
                // true only when that button closes it.
                MessageBoxCustomWin deleteConfirmWin = new MessageBoxCustomWin(LocalSetting.MainWind, deleteMsg, "", MessageBoxButtonEnum.None, LocalSetting.GetLanguageResources("Btn_Delete"));
                if (true == deleteConfirmWin.ShowDialog())
                {
                    string tagShow = DateTime.Now.Ticks.ToString();
                    try
                    {
                        LocalSetting.ShowWaiting(tagShow);
                        // The shortcut is an entry inside its parent, so the request uses
                        // ParentPathData. A null parent gives null path fields through the ?.
                        // operators.
                        RemoveFilesFoldersRequestModel removeFilesFoldersRequest = new RemoveFilesFoldersRequestModel
                        {
                            target = this._target,
                            path_num = pathView.ParentPathData?.path_num,
                            path_name = pathView.ParentPathData?.path_name,
                            branch = FileTypeEnum.shortcut.ToString(),
                            file_list = new List<RemoveFileList>()
                            {
                                new RemoveFileList
                                {
                                    object_num = pathView.ObjectNum,
                                    object_name = pathView.ObjectName,
                                    type = pathView.Type,
                                },
                            }
                        };
                        ResultAccessStatus result = await Task.Factory.StartNew(() =>
                        {
                            return APIFunc.RemoveFilesFolders(removeFilesFoldersRequest);
                        });
                        if (result != null && result.access_status.success)
                        {
                            LocalSetting.ToastMessageShow(this.FindResource("Msg_Deleted").ToString());
                        }
                        // Reloads even when the delete failed, so the list shows the server's
                        // current state.
                        this.InitViewData(this._fileView, false);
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
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
        }

        /// <summary>
        /// Scrolls the list to its first row through the dispatcher. An empty list is left alone,
        /// and any exception is swallowed so scrolling can never break the calling operation.
        /// </summary>
        private void ScrollIntoTop()
        {
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        if (this.lv_file.Items.Count > 0)
                        {
                            this.lv_file.ScrollIntoView(this.lv_file.Items[0]);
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
        /// Polls virus scan results until no file is still being checked. It sends the comma list,
        /// keeps the numbers still reported as Checking, copies virus_result onto matching rows
        /// when that set changed, then sleeps five seconds and calls itself with the remaining
        /// numbers. Example: "A,B,C" is sent and A is still checking while B and C are done, so the
        /// new list is "A", the rows are updated and "A" is polled again. It ends on an empty
        /// reply, no pending numbers, or an exception.
        /// </summary>
        private void CheckVirus(string objectNumStr)
        {
            try
            {
                if (!string.IsNullOrEmpty(objectNumStr))
                {
                    FileViruscheckStatusResultModel result = APIFunc.GetFileViruscheckStatus(objectNumStr, this._target);
                    if (result != null && result.file != null && result.file.Count > 0)
                    {
                        string objectNumStrNew = "";
                        foreach (FileViruscheckStatus file in result.file)
                        {
                            if (((int)VirusResultEnum.Checking).ToString() == file.virus_result)
                            {
                                objectNumStrNew += string.IsNullOrEmpty(objectNumStrNew) ? file.object_num : ("," + file.object_num);
                            }
                        }
                        // Equal strings mean nothing left the Checking state since the last round,
                        // so the rows are left as they are. The comparison follows the order in
                        // which the server lists the files.
                        if (objectNumStrNew != objectNumStr)
                        {
                            // Every row is matched against every returned status, so each row
                            // whose number appears in the reply takes the reported value, the
                            // still-checking ones included.
                            for (int i = 0; i < _fileView.FileListData.Count; i++)
                            {
                                foreach (FileViruscheckStatus file in result.file)
                                {
                                    if (file.object_num == _fileView.FileListData[i].object_num)
                                    {
                                        _fileView.FileListData[i].virus_result = file.virus_result;
                                    }
                                }
                            }
                        }
                        if (!string.IsNullOrEmpty(objectNumStrNew))
                        {
                            //Retry every 5 seconds
                            System.Threading.Thread.Sleep(5000);
                            CheckVirus(objectNumStrNew);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
        }

        /// <summary>
        /// Rebuilds the breadcrumb buttons from path_num and the "/"-separated path_name. Each
        /// button carries a path model whose parent path is the prefix before it and whose own path
        /// includes it. Example: numbers [R,A,B] with R the root and name "/a/b/": the split gives
        /// ["","a","b",""], index 0 is the root and is skipped, A gets label "a", parent ([R], "/")
        /// and path ([R,A], "/a/"), and B gets label "b" and path ([R,A,B], "/a/b/").
        /// </summary>
        private void InitPathView(List<string> pathNum, string pathName)
        {
            try
            {
                // With one number or fewer, the breadcrumb is only cleared, except when the single
                // number is not the root. For example [R] alone shows no buttons, while [A]
                // continues and builds one button "a".
                if (pathNum == null || pathNum.Count <= 1)
                {
                    if (!(pathNum.Count == 1 && pathNum[0] != LocalSetting.RootObjectNum))
                    {
                        this.nav_Head.ClearPathBtn();
                        this.nav_Head.btn_PathCopy.Visibility = Visibility.Hidden;
                        GC.Collect();
                        return;
                    }
                }
                this.nav_Head.ClearPathBtn();
                this.nav_Head.btn_PathCopy.Visibility = Visibility.Hidden;
                List<string> pathNameList = pathName.Split('/').ToList();
                List<string> pathNumClone = new List<string>();
                string pathNameShow = "/";
                for (int i = 0; i < pathNum.Count; i++)
                {
                    if (i == 0)
                    {
                        if (pathNum[0] == LocalSetting.RootObjectNum)
                        {
                            pathNumClone.Add(pathNum[0]);
                            continue;
                        }
                        else
                        {
                            // If the first number is not the root, it has no root slot in the
                            // list, so the empty piece before the leading "/" is dropped to line
                            // names up with numbers. Example: numbers [A,B] with "/a/b/" become
                            // names ["a","b",""].
                            if (pathNameList.Count > 0 && string.IsNullOrEmpty(pathNameList[0]))
                            {
                                pathNameList.RemoveAt(0);
                            }
                        }
                    }
                    FilePath parentPathData = new FilePath() { path_num = pathNumClone.ToArray(), path_name = pathNameShow };
                    // When path_name has fewer pieces than path_num, the extra buttons get an
                    // empty label.
                    string str = pathNameList.Count > i ? pathNameList[i] : "";
                    pathNumClone.Add(pathNum[i]);
                    // An empty piece adds nothing, so the shown path never gains a "//".
                    pathNameShow += string.IsNullOrEmpty(str) ? "" : (str + "/");
                    FilePath pathData = new FilePath() { path_num = pathNumClone.ToArray(), path_name = pathNameShow };
                    PathViewModel pathView = new PathViewModel()
                    {
                        ParentPathData = parentPathData,
                        PathData = pathData,
                        ObjectNum = pathNum[i],
                        ObjectName = str,
                    };
                    // Clicking the button runs PathNavigation with the model built above.
                    PathBtn pathButton = new PathBtn(new Prism.Commands.DelegateCommand<PathViewModel>(this.PathNavigation), pathView, str);
                    this.nav_Head.spl_Path.Children.Add(pathButton);
                }
                // The path-copy button is shown only when at least one breadcrumb button exists.
                if (this.nav_Head.spl_Path.Children.Count > 0)
                {
                    this.nav_Head.btn_PathCopy.Visibility = Visibility.Visible;
                }
                else
                {
                    this.nav_Head.btn_PathCopy.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
        }

        /// <summary>
        /// Handles a breadcrumb click. Clicking the folder already shown reloads it without
        /// touching the history. Another folder is loaded with history recording and then selected
        /// in the tree. ItemSelect reads _fileView.ObjectNum, which InitViewData has already set to
        /// the clicked folder before its first await.
        /// </summary>
        private void PathNavigation(PathViewModel fileView)
        {
            try
            {
                if (fileView != null)
                {
                    this._pathView = fileView;
                    if (fileView.ObjectNum == this._fileView.ObjectNum)
                    {
                        this.InitViewData(fileView, false);
                    }
                    else
                    {
                        this.InitViewData(fileView, true);
                        this.ItemSelect(LocalSetting.MainWind.tvi_PublicFolder.Items, this._fileView.ObjectNum);
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
        }

        /// <summary>
        /// Appends the folder to the history when it differs from the current node. Linking the new
        /// node as NextNode drops whatever lay forward. Example: A, B, C, back to B, open D: B's
        /// next becomes D and C can no longer be reached with Forward. After appending, NextNode is
        /// null, so Forward is disabled and Back is enabled when the previous node is a different
        /// folder. Called with the same folder, it only recomputes the two buttons.
        /// </summary>
        private void InitNavRecord(PathViewModel pathView)
        {
            if (pathView.ObjectNum != _curPathNode.PathView.ObjectNum)
            {
                DoublyLinkedListPathNode doublyLinkedListPathNodeNew = new DoublyLinkedListPathNode();
                doublyLinkedListPathNodeNew.PathView = pathView;
                _curPathNode.NextNode = doublyLinkedListPathNodeNew;
                doublyLinkedListPathNodeNew.PreNode = _curPathNode;
                this._curPathNode = doublyLinkedListPathNodeNew;
            }
            if (_curPathNode.PreNode != null && _curPathNode.PreNode.PathView != null && _curPathNode.PathView.ObjectNum != _curPathNode.PreNode.PathView.ObjectNum)
            {
                this.nav_Head.btn_Back.IsEnabled = true;
            }
            else
            {
                this.nav_Head.btn_Back.IsEnabled = false;
            }
            if (_curPathNode.NextNode != null && _curPathNode.NextNode.PathView != null && _curPathNode.PathView.ObjectNum != _curPathNode.NextNode.PathView.ObjectNum)
            {
                this.nav_Head.btn_Forward.IsEnabled = true;
            }
            else
            {
                this.nav_Head.btn_Forward.IsEnabled = false;
            }
        }

        /// <summary>
        /// Tells whether pasting is allowed in the current folder: never in search mode, and only
        /// when the clipboard's source path differs element by element from the current path.
        /// Example: copied from [R,A] and pasting in [R,A] gives false; in [R,B] gives true. Any
        /// exception, such as from a missing path array, is logged and gives false.
        /// </summary>
        private bool CanPaste()
        {
            try
            {
                if (this._isSearching == true)
                {
                    return false;
                }
                if (!(this._fileView.FilesFoldersCopyMove.path_num.SequenceEqual(this._fileView.PathData.path_num)))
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
        /// True only when the clipboard holds at least one item. A null clipboard, a null list or
        /// an empty list gives false.
        /// </summary>
        private bool IsHavePasteItem()
        {
            if (this._fileView.FilesFoldersCopyMove != null && this._fileView.FilesFoldersCopyMove.file_list != null && this._fileView.FilesFoldersCopyMove.file_list.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Connects the navigation bar and list commands to this page's handlers, then applies the
        /// view type saved in LocalSetting. ListInfo and ListView are wired both on the navigation
        /// bar and on _fileView, so either place can switch the view. The AI search and full-text
        /// search buttons are collapsed when the signed-in user lacks those flags.
        /// </summary>
        private void InitCommand()
        {
            // Top navigator
            this.nav_Head._commandModel.BackCommand = new Prism.Commands.DelegateCommand<object>(this.BackClick);
            this.nav_Head._commandModel.ForwardCommand = new Prism.Commands.DelegateCommand<object>(this.ForwardClick);
            this.nav_Head._commandModel.RefreshCommand = new Prism.Commands.DelegateCommand<object>(this.RefreshClick);
            this.nav_Head._commandModel.HomeCommand = new Prism.Commands.DelegateCommand<object>(this.HomeClick);
            this.nav_Head._commandModel.SearchCommand = new Prism.Commands.DelegateCommand<object>(this.SearchClick);
            this.nav_Head._commandModel.ListInfoCommand = new Prism.Commands.DelegateCommand<object>(this.ListInfoClick);
            this.nav_Head._commandModel.ListViewCommand = new Prism.Commands.DelegateCommand<object>(this.ListViewClick);
            this.nav_Head._commandModel.PathCopyCommand = new Prism.Commands.DelegateCommand<object>(this.PathCopyClick);
            // File
            this._fileView.AddFolderCommand = new Prism.Commands.DelegateCommand<object>(this.AddFolderClick);
            this._fileView.UploadCommand = new Prism.Commands.DelegateCommand<object>(this.UploadClick);
            this._fileView.OpenCommand = new Prism.Commands.DelegateCommand<object>(this.OpenClick);
            this._fileView.DownloadCommand = new Prism.Commands.DelegateCommand<object>(this.DownloadClick);
            this._fileView.RenameCommand = new Prism.Commands.DelegateCommand<object>(this.RenameClick);
            this._fileView.CopyCommand = new Prism.Commands.DelegateCommand<object>(this.CopyClick);
            this._fileView.MoveCommand = new Prism.Commands.DelegateCommand<object>(this.MoveClick);
            this._fileView.DeleteCommand = new Prism.Commands.DelegateCommand<object>(this.DeleteClick);
            this._fileView.DownloadLinkCommand = new Prism.Commands.DelegateCommand<object>(this.DownloadLinkClick);
            this._fileView.MyShareCommand = new Prism.Commands.DelegateCommand<object>(this.MyShareClick);
            this._fileView.FavoriteCommand = new Prism.Commands.DelegateCommand<object>(this.FavoriteClick);
            this._fileView.TagCommand = new Prism.Commands.DelegateCommand<object>(this.TagClick);
            this._fileView.VersionCommand = new Prism.Commands.DelegateCommand<object>(this.VersionClick);
            this._fileView.RestoreCommand = new Prism.Commands.DelegateCommand<object>(this.RestoreClick);
            this._fileView.FileInfoCommand = new Prism.Commands.DelegateCommand<object>(this.FileInfoClick);
            this._fileView.ListInfoCommand = new Prism.Commands.DelegateCommand<object>(this.ListInfoClick);
            this._fileView.ListViewCommand = new Prism.Commands.DelegateCommand<object>(this.ListViewClick);
            // View selection
            if (ViewTypeEnum.view.ToString().Equals(LocalSetting.FileViewType))
            {
                this.nav_Head._commandModel.FileViewType = LocalSetting.FileViewType;
                // The tile style is found by scanning resource keys for the one whose string form
                // matches this text. If none matches, the list keeps its style and only the view
                // changes.
                foreach (var item in this.Resources.Keys)
                {
                    if ("TargetType=TordaZa.Style.ControlEx.PlainView ID=PlainViewDSK".Equals(item.ToString()))
                    {
                        this.lv_file.Style = this.Resources[item] as System.Windows.Style;
                        break;
                    }
                }
                this.lv_file.View = this.lv_file.FindResource("tileView") as ViewBase;
            }
            else
            {
                this.nav_Head._commandModel.FileViewType = LocalSetting.FileViewType;
                // An empty Style removes the tile style before the grid view is set.
                this.lv_file.Style = new System.Windows.Style();
                this.lv_file.View = this.lv_file.FindResource("gridView") as ViewBase;
            }
            //AI Search
            if (!LocalSetting.LoginUserInfo.ai_search_flag)
            {
                this.nav_Head.rbtn_AiSearch.Visibility = Visibility.Collapsed;
            }
            //Full text search
            if (!LocalSetting.LoginUserInfo.full_search_flag)
            {
                this.nav_Head.rbtn_TextSearch.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Searches the tree depth first for the node whose PathViewModel has the given ObjectNum
        /// and selects it. The root number selects the public folder node itself. Selection happens
        /// with _isRefresh set to false.
        /// </summary>
        private void ItemSelect(ItemCollection item, string key)
        {
            if (LocalSetting.RootObjectNum.Equals(key))
            {
                this._isRefresh = false;
                LocalSetting.MainWind.tvi_PublicFolder.IsSelected = true;
                this._isRefresh = true;
                return;
            }
            if (item.Count > 0)
            {
                foreach (TreeViewItem itm in item)
                {
                    // Every tree item's DataContext is read as a PathViewModel.
                    PathViewModel pathTemp = itm.DataContext as PathViewModel;
                    if (key.Equals(pathTemp.ObjectNum))
                    {
                        this._isRefresh = false;
                        itm.IsSelected = true;
                        this._isRefresh = true;
                        return;
                    }
                    this.ItemSelect(itm.Items, key);
                }
            }
        }

        /// <summary>
        /// Steps back only when the previous node exists and is a different folder. The previous
        /// folder is loaded without recording and selected in the tree. Forward is enabled because
        /// the node just left now lies ahead, and Back stays enabled only if another distinct node
        /// lies behind.
        /// </summary>
        private void BackClick(object para)
        {
            try
            {
                if (_curPathNode != null && _curPathNode.PathView != null && _curPathNode.PreNode != null && _curPathNode.PreNode.PathView != null && _curPathNode.PathView.ObjectNum != _curPathNode.PreNode.PathView.ObjectNum)
                {
                    this._curPathNode = _curPathNode.PreNode;
                    this._pathView = _curPathNode.PathView;
                    this.InitViewData(this._pathView, false);
                    this.ItemSelect(LocalSetting.MainWind.tvi_PublicFolder.Items, _curPathNode.PathView.ObjectNum);

                    this.nav_Head.btn_Forward.IsEnabled = true;

                    if (_curPathNode.PreNode != null && _curPathNode.PreNode.PathView != null && _curPathNode.PathView.ObjectNum != _curPathNode.PreNode.PathView.ObjectNum)
                    {
                        this.nav_Head.btn_Back.IsEnabled = true;
                    }
                    else
                    {
                        this.nav_Head.btn_Back.IsEnabled = false;
                    }
                }
                else
                {
                    this.nav_Head.btn_Back.IsEnabled = false;
                }
            }
            catch (Exception e)
            {
                LocalSetting.MessageBoxShow(e);
            }
        }

        /// <summary>
        /// Mirror of BackClick: steps to the next node only when it is a different folder, loads it
        /// without recording, enables Back, and keeps Forward only if yet another distinct node
        /// follows.
        /// </summary>
        private void ForwardClick(object para)
        {
            try
            {
                if (_curPathNode != null && _curPathNode.PathView != null && _curPathNode.NextNode != null && _curPathNode.NextNode.PathView != null && _curPathNode.PathView.ObjectNum != _curPathNode.NextNode.PathView.ObjectNum)
                {
                    this._curPathNode = _curPathNode.NextNode;
                    this._pathView = _curPathNode.PathView;
                    this.InitViewData(this._pathView, false);
                    this.ItemSelect(LocalSetting.MainWind.tvi_PublicFolder.Items, _curPathNode.PathView.ObjectNum);

                    this.nav_Head.btn_Back.IsEnabled = true;

                    if (_curPathNode.NextNode != null && _curPathNode.NextNode.PathView != null && _curPathNode.PathView.ObjectNum != _curPathNode.NextNode.PathView.ObjectNum)
                    {
                        this.nav_Head.btn_Forward.IsEnabled = true;
                    }
                    else
                    {
                        this.nav_Head.btn_Forward.IsEnabled = false;
                    }
                }
                else
                {
                    this.nav_Head.btn_Forward.IsEnabled = false;
                }
            }
            catch (Exception e)
            {
                LocalSetting.MessageBoxShow(e);
            }
        }

        /// <summary>
        /// Reloads the current folder and leaves search mode. _pathView is rebuilt from _fileView
        /// without PathData; the load fills that from the response. isRecordPath is true, but since
        /// the folder equals the current history node InitNavRecord only recomputes the buttons.
        /// Many operations call this with null after changing data.
        /// </summary>
        public async void RefreshClick(object para)
        {
            try
            {
                this._isSearching = false;
                this.nav_Head.txt_Search.Text = "";
                _pathView = new PathViewModel()
                {
                    ParentPathData = _fileView.ParentPathData,
                    ObjectNum = _fileView.ObjectNum,
                    ObjectName = _fileView.ObjectName,
                    Type = _fileView.Type
                };
                // The load is queued onto the main window's dispatcher from a pool thread, so it
                // starts after the current UI handler has returned and its dialogs or overlays
                // have been handled.
                await Task.Factory.StartNew(() =>
                {
                    try
                    {
                        LocalSetting.MainWind.Dispatcher.Invoke(new Action(() =>
                        {
                            try
                            {
                                this.InitViewData(_pathView, true);
                            }
                            catch
                            {
                            }
                        }));
                    }
                    catch
                    {
                    }
                });
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
        }

        /// <summary>
        /// Refreshes the tree node of the given folder. For the root: an expanded public folder
        /// node is collapsed and re-expanded with _isRefresh false; a collapsed one has its
        /// placeholder set from a server folder query. Any other folder goes to
        /// TreeViewItemsRefresh.
        /// </summary>
        private void TryRefresh(TreeViewItem item, string key)
        {
            try
            {
                if (LocalSetting.RootObjectNum.Equals(key))
                {
                    if (LocalSetting.MainWind.tvi_PublicFolder.IsExpanded)
                    {
                        this._isRefresh = false;
                        LocalSetting.MainWind.tvi_PublicFolder.IsExpanded = false;
                        LocalSetting.MainWind.tvi_PublicFolder.IsExpanded = true;
                        this._isRefresh = true;
                    }
                    else
                    {
                        // The folder query is queued onto the main window's dispatcher from a pool
                        // thread, so it runs on the UI thread after the current handler returns.
                        // If the root has subfolders and the node has no items, one invisible item
                        // is added so the node shows an expander. If the root has none, the node's
                        // items are cleared.
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                LocalSetting.MainWind.Dispatcher.Invoke(new Action(() =>
                                {
                                    try
                                    {
                                        FileFolderListResultModel result = APIFunc.GetFolderList(_target, LocalSetting.RootObjectNum, this._target,
                                            ViewModel.FolderListAccessTypeEnum.All);
                                        if (result != null && result.access_status.success)
                                        {
                                            if (result.filelist.content.Count > 0)
                                            {
                                                if (LocalSetting.MainWind.tvi_PublicFolder.Items.Count <= 0)
                                                {
                                                    TreeViewItem tvi = new TreeViewItem();
                                                    tvi.Visibility = Visibility.Collapsed;
                                                    LocalSetting.MainWind.tvi_PublicFolder.Items.Add(tvi);
                                                }
                                            }
                                            else
                                            {
                                                LocalSetting.MainWind.tvi_PublicFolder.Items.Clear();
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        LogUtil.Error(e);
                                    }
                                }));
                            }
                            catch
                            {
                            }
                        });
                    }
                }
                else
                {
                    this.TreeViewItemsRefresh(item, key);
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
        }

        /// <summary>
        /// Finds the tree node for key depth first and re-raises its expansion. For an expanded
        /// node the collapse happens with _isRefresh true and the re-expand with it false. For a
        /// collapsed node the expand happens with the flag false and the collapse after it with the
        /// flag true, leaving the node collapsed.
        /// </summary>
        private void TreeViewItemsRefresh(TreeViewItem item, string key)
        {
            if (item.Items.Count > 0)
            {
                foreach (TreeViewItem itm in item.Items)
                {
                    PathViewModel pathTemp = itm.DataContext as PathViewModel;
                    if (key.Equals(pathTemp.ObjectNum))
                    {
                        if (itm.IsExpanded)
                        {
                            itm.IsExpanded = false;
                            this._isRefresh = false;
                            itm.IsExpanded = true;
                            this._isRefresh = true;
                        }
                        else
                        {
                            this._isRefresh = false;
                            itm.IsExpanded = true;
                            this._isRefresh = true;
                            itm.IsExpanded = false;
                        }
                        return;
                    }
                    this.TreeViewItemsRefresh(itm, key);
                }
            }
        }

        /// <summary>
        /// Goes to the root with an empty parent path. When called with the root number, as from
        /// Page_Loaded, the history is reset and Back/Forward are disabled. The Home button's call
        /// instead loads with history recording, so Back can return to where the user was. In both
        /// cases the public folder node is selected with _isRefresh false.
        /// </summary>
        private void HomeClick(object para)
        {
            this._isSearching = false;
            this.nav_Head.txt_Search.Text = "";
            this.nav_Head.ClearPathBtn();
            this.nav_Head.btn_PathCopy.Visibility = Visibility.Hidden;
            this._pathView = new PathViewModel()
            {
                ParentPathData = new FilePath { path_num = new string[] { }, path_name = "" },
                ObjectNum = LocalSetting.RootObjectNum,
                ObjectName = ""
            };
            if (para != null && para.ToString().Equals(LocalSetting.RootObjectNum))
            {
                this._curPathNode = new DoublyLinkedListPathNode() { PathView = this._pathView };
                this.InitViewData(this._pathView, false);
                this.nav_Head.btn_Back.IsEnabled = false;
                this.nav_Head.btn_Forward.IsEnabled = false;
            }
            else
            {
                this.InitViewData(this._pathView, true);
            }
            this._isRefresh = false;
            LocalSetting.MainWind.tvi_PublicFolder.IsSelected = true;
            this._isRefresh = true;
        }

        /// <summary>
        /// A non-blank keyword starts a new search. A blank one returns to the normal folder view
        /// through RefreshClick. RestoreClick also calls this to rerun the current search after a
        /// restore.
        /// </summary>
        private void SearchClick(object para)
        {
            if (!string.IsNullOrWhiteSpace(this.nav_Head._commandModel.Keyword))
            {
                this.Search();
            }
            else
            {
                this.RefreshClick(null);
            }
        }

        /// <summary>
        /// Runs the first page of a search. It sets search mode, clears the breadcrumb, and
        /// disables the navigation bar during the request. It copies keyword, extension, search
        /// type and page size into _searchCondition and resets the cursor: 0 for ordinary search,
        /// an empty array for full-text search. The returned cursor and page size are stored for
        /// SearchMore, and Checking rows start virus polling as in a folder load.
        /// </summary>
        private async void Search()
        {
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);
                this._isSearching = true;
                this.CkbAll_UnChecked();
                if (this.lv_file.Items.Count > 0)
                {
                    this.lv_file.ScrollIntoView(this.lv_file.Items[0]);
                }
                this._lastSearchCount = 0;
                this.nav_Head.ClearPathBtn();
                this.nav_Head.btn_PathCopy.Visibility = Visibility.Hidden;
                this.nav_Head.pop_SearchCondition.IsOpen = false;
                this.nav_Head.IsEnabled = false;
                this._searchCondition.Keyword = this.nav_Head._commandModel.Keyword.Trim();
                this._searchCondition.Extension = this.nav_Head._commandModel.Extension.Trim();
                this._searchCondition.SearchType = this.nav_Head._commandModel.SearchType;
                this._searchCondition.Row = LocalSetting.PageNum;
                // The two kinds of search keep the paging cursor in different shapes, so the reset
                // value depends on the type.
                if (!SearchTypeEnum.FullTextSearch.Equals(this.nav_Head._commandModel.SearchType))
                {
                    this._searchCondition.Cursor = 0;
                }
                else
                {
                    this._searchCondition.Cursor = new Array[] { };
                }
                string objectNumStr = "";
                var filelistSearchResult = await Task.Factory.StartNew(() =>
                {
                    return APIFunc.GetFilelistSearch(this._searchCondition, this._target);
                });
                // The list is cleared after the response arrives, so a failed search shows an
                // empty list.
                this._fileView.FileListData.Clear();
                if (filelistSearchResult != null && filelistSearchResult.access_status != null)
                {
                    if (filelistSearchResult.access_status.success)
                    {
                        // The cursor from this page is what SearchMore sends to get the next page.
                        this._searchCondition.Cursor = filelistSearchResult.filelist.cursor;
                        this._lastSearchCount = filelistSearchResult.filelist.content.Count;
                        foreach (FileListContent item in filelistSearchResult.filelist.content)
                        {
                            // Search formats the size of every type except folders, while the
                            // folder load formats it only for the file type.
                            if (FileTypeEnum.dir.ToString() == item.type)
                            {
                                item.SizeShow = "";
                            }
                            else
                            {
                                item.SizeShow = CommonUtils.FileSizeConvert(item.size);
                            }
                            if ("1" == item.video_preview_flag)
                            {
                                item.picture_thumbnail = "1";
                            }
                            this._fileView.FileListData.Add(item);
                            if (((int)VirusResultEnum.Checking).ToString() == item.virus_result)
                            {
                                objectNumStr += string.IsNullOrEmpty(objectNumStr) ? item.object_num : ("," + item.object_num);
                            }
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(filelistSearchResult.access_status.message))
                        {
                            LocalSetting.ToastMessageShow(filelistSearchResult.access_status.message, true);
                        }
                    }
                }
                this.lv_file.ItemsSource = this._fileView.FileListData;
                // Items.Refresh redraws rows even when ItemsSource was already this same
                // collection.
                this.lv_file.Items.Refresh();
                if (!string.IsNullOrEmpty(objectNumStr))
                {
                    Task.Factory.StartNew(() =>
                    {
                        this.CheckVirus(objectNumStr);
                    });
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
            finally
            {
                LocalSetting.CloseWaiting(tagShow);
                this.nav_Head.IsEnabled = true;
            }
        }

        /// <summary>
        /// Appends the next page of the current search when the list is scrolled to the bottom. It
        /// uses _searchCondition; the parameter is not read. It stops when the last page was empty,
        /// or when the search box's keyword, extension or type no longer match the stored
        /// condition, so a page of a different query is never appended. A page shorter than the
        /// previous one is appended and marks the end: pages of 50, 50, 12 give counts 50, 50, 0,
        /// and later scrolling does nothing.
        /// </summary>
        private async void SearchMore(SearchCondition searchCondition)
        {
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                if (this._lastSearchCount <= 0)
                {
                    return;
                }
                if (!this._searchCondition.Keyword.Equals(this.nav_Head._commandModel.Keyword.Trim()) || !this._searchCondition.Extension.Equals(this.nav_Head._commandModel.Extension.Trim()) || !this._searchCondition.SearchType.Equals(this.nav_Head._commandModel.SearchType))
                {
                    return;
                }
                LocalSetting.ShowWaiting(tagShow);
                this.nav_Head.pop_SearchCondition.IsOpen = false;
                this.nav_Head.IsEnabled = false;
                FilelistSearchResultModel filelistSearchResult = await Task.Factory.StartNew(() =>
                {
                    return APIFunc.GetFilelistSearch(this._searchCondition, this._target);
                });
                if (filelistSearchResult != null && filelistSearchResult.access_status != null)
                {
                    if (filelistSearchResult.access_status.success)
                    {
                        this._searchCondition.Cursor = filelistSearchResult.filelist.cursor;
                        if (this._lastSearchCount <= filelistSearchResult.filelist.content.Count)
                        {
                            this._lastSearchCount = filelistSearchResult.filelist.content.Count;
                        }
                        else
                        {
                            this._lastSearchCount = 0;
                        }
                        foreach (FileListContent item in filelistSearchResult.filelist.content)
                        {
                            if (FileTypeEnum.dir.ToString() == item.type)
                            {
                                item.SizeShow = "";
                            }
                            else
                            {
                                item.SizeShow = CommonUtils.FileSizeConvert(item.size);
                            }
                            if ("1" == item.video_preview_flag)
                            {
                                item.picture_thumbnail = "1";
                            }
                            this._fileView.FileListData.Add(item);
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(filelistSearchResult.access_status.message))
                        {
                            LocalSetting.ToastMessageShow(filelistSearchResult.access_status.message, false);
                        }
                    }
                }
                this.lv_file.ItemsSource = this._fileView.FileListData;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
            finally
            {
                LocalSetting.CloseWaiting(tagShow);
                this.nav_Head.IsEnabled = true;
            }
        }

        // Checkall Checked
        private void Ckb_all_Click(object sender, RoutedEventArgs e)
        {
            // Checking the header box adds every row not yet selected. Unchecking clears the
            // selection.
            if (true == (sender as CheckBox).IsChecked)
            {
                foreach (var item in this.lv_file.Items)
                {
                    if (!this.lv_file.SelectedItems.Contains(item))
                    {
                        this.lv_file.SelectedItems.Add(item);
                    }
                }
            }
            else
            {
                this.lv_file.SelectedItems.Clear();
            }
        }

        // Select listview content
        private void Ckb_all_Loaded(object sender, RoutedEventArgs e)
        {
            // When the header box is loaded again, for example after the list template is rebuilt,
            // it is unchecked if not every row is selected.
            try
            {
                if (this.lv_file.SelectedItems.Count < this.lv_file.Items.Count)
                {
                    (sender as CheckBox).IsChecked = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds a placeholder row for a new folder. Its object_num is LocalSetting.NewFileObj,
        /// which copy, move, delete, favorite and drag all skip. EditNameTag 1 marks a new-folder
        /// row; renaming uses 2 and 0 means no editing. Leaving or confirming the name box sends
        /// the name to CreateFolderView.
        /// </summary>
        private void AddFolderClick(object para)
        {
            try
            {
                this.lv_file.SelectedItem = null;
                this.CkbAll_UnChecked();
                FileListContent fileListContent = new FileListContent();
                fileListContent.EditNameTag = 1;
                fileListContent.name = "";
                fileListContent.type = FileTypeEnum.dir.ToString();
                fileListContent.update_time = "";
                fileListContent.extension = "";
                fileListContent.picture_thumbnail = "";
                fileListContent.object_num = LocalSetting.NewFileObj;
                this._fileView.FileListData.Add(fileListContent);
                this.lv_file.SelectedItem = fileListContent;
                this.lv_file.ScrollIntoView(fileListContent);
            }
            catch
            {
            }
        }

        /// <summary>
        /// With an upload queue pending, the upload window opens for that queue with no new files.
        /// Otherwise the user picks files and the window opens for them. Either way the folder is
        /// reloaded after the window closes, so uploaded files appear.
        /// </summary>
        private void UploadClick(object para)
        {
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);
                if (LocalSetting.UploadOrderedDict != null && LocalSetting.UploadOrderedDict.Count > 0)
                {
                    PathViewModel pathView = new PathViewModel()
                    {
                        PathData = this._fileView.PathData,
                        ObjectNum = this._fileView.ObjectNum,
                        ObjectName = this._fileView.ObjectName
                    };
                    FilesUploadWin filesUploadWin = new FilesUploadWin(new string[] { }, pathView, this._target, (int)UploadEnum.PreWaiting);
                    filesUploadWin.ShowDialog();
                    //Upload results refresh to current directory 
                    this.RefreshClick(null);
                }
                else
                {
                    System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
                    fileDialog.Multiselect = true;
                    if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        string[] files = fileDialog.FileNames;
                        if (files.Length > 0)
                        {
                            PathViewModel pathView = new PathViewModel()
                            {
                                PathData = this._fileView.PathData,
                                ObjectNum = this._fileView.ObjectNum,
                                ObjectName = this._fileView.ObjectName
                            };
                            FilesUploadWin filesUploadWin = new FilesUploadWin(files, pathView, this._target, (int)UploadEnum.PreWaiting);
                            filesUploadWin.ShowDialog();
                            //Upload results refresh to current directory 
                            this.RefreshClick(null);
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
                LocalSetting.CloseWaiting(tagShow);
            }
        }

        /// <summary>
        /// Sends the clipboard's items to the current folder. CopyOrMove holds "POST" for a copy or
        /// "PUT" for a move. After a successful move, the moved folders are removed from the tree.
        /// On success the clipboard is emptied for both copy and move, the list reloads and a toast
        /// confirms. On failure the list reloads and the server message is shown.
        /// </summary>
        private async void PasteClick(object para)
        {
            if (this._fileView.FilesFoldersCopyMove != null && this._fileView.FilesFoldersCopyMove.file_list != null && this._fileView.FilesFoldersCopyMove.file_list.Count > 0)
            {

                string tagShow = DateTime.Now.Ticks.ToString();
                try
                {
                    LocalSetting.ShowWaiting(tagShow);
                    // The destination is the folder shown at paste time, written into the stored
                    // clipboard just before sending.
                    this._fileView.FilesFoldersCopyMove.to_path_num = this._fileView.PathData.path_num;
                    this._fileView.FilesFoldersCopyMove.to_path_name = this._fileView.PathData.path_name;
                    ResultAccessStatus result = await Task.Factory.StartNew(() =>
                        {
                            return APIFunc.FilesFoldersCopyMove(this._fileView.FilesFoldersCopyMove, this._fileView.CopyOrMove);
                        });
                    if (result != null)
                    {
                        //成功
                        if (result.access_status.success)
                        {
                            //如果是Put刷新一下treeview
                            if ("PUT".Equals(this._fileView.CopyOrMove))
                            {
                                this.FileMoveRefresh(LocalSetting.MainWind.tvi_PublicFolder.Items, this._fileView.FilesFoldersCopyMove.file_list);
                                LocalSetting.MainWind.tvi_PublicFolder.Items.Refresh();
                            }
                            //清楚粘帖信息
                            this._fileView.FilesFoldersCopyMove = new FilesFoldersPathParameters();
                            this.RefreshClick(null);
                            LocalSetting.ToastMessageShow(this.FindResource("Msg_Pasted").ToString());
                        }
                        else
                        {
                            //失败
                            this.RefreshClick(null);
                            LocalSetting.ToastMessageShow(result.access_status.message, true);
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
        /// Removes from the tree every node whose ObjectNum is among the moved items, descending
        /// into children. After a removal i is decreased so the item that slid into slot i is not
        /// skipped.
        /// </summary>
        private void FileMoveRefresh(ItemCollection viewItem, List<CommonFileInfo> deleteFileNum)
        {
            if (viewItem.Count > 0)
            {
                for (int i = 0; i < viewItem.Count; i++)
                {
                    TreeViewItem tvi = viewItem[i] as TreeViewItem;
                    PathViewModel path = tvi.DataContext as PathViewModel;
                    foreach (CommonFileInfo fileInfo in deleteFileNum)
                    {
                        if (fileInfo.object_num.Equals(path.ObjectNum))
                        {
                            viewItem.Remove(viewItem[i]);
                            i--;
                        }
                    }
                    if (tvi.Items.Count > 0)
                    {
                        this.FileMoveRefresh(tvi.Items, deleteFileNum);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the selected row. Deleted rows, rows flagged by virus status, and rows being
        /// edited are ignored. A folder or shortcut is entered with history recording. A file goes
        /// to LocalSetting.OpenFile with the current folder as context, or empty context in search
        /// mode. para picks the branch: null or empty means "Open", and any other value is passed
        /// on as its string form.
        /// </summary>
        private void OpenClick(object para)
        {
            try
            {
                if (this.lv_file.SelectedItem == null)
                {
                    return;
                }
                FileListContent fileListContent = (FileListContent)this.lv_file.SelectedItem;
                if (fileListContent.delete_flag == (int)WebAPIHelper.FileDeleteStatusEnum.Deleted)
                {
                    return;
                }
                //Check virus_result
                if (fileListContent != null && this.VirusCheckStatus(fileListContent.virus_result))
                {
                    //文件名编辑时移动焦点到其他位置，焦点会回到listview，点击提示框中的open会导致当前文件或者文件夹进入
                    if (fileListContent.EditNameTag > 0)
                    {
                        return;
                    }
                    if (FileTypeEnum.dir.ToString().Equals(fileListContent.type))
                    {
                        FilePath parentPathData;
                        parentPathData = this._fileView.PathData;
                        // At the root, a folder whose parent is another folder gets the parent
                        // path "/" with no numbers instead of the root path. GetPathData applies
                        // the same rule.
                        if (_fileView.ObjectNum == LocalSetting.RootObjectNum && !string.IsNullOrEmpty(fileListContent.parent_object_num) && fileListContent.parent_object_num != LocalSetting.RootObjectNum)
                        {
                            parentPathData = new FilePath() { path_name = "/", path_num = new string[] { } };
                        }
                        //展开文件夹
                        this._pathView = new PathViewModel()
                        {
                            ParentPathData = parentPathData,
                            ObjectNum = fileListContent.object_num,
                            ObjectName = fileListContent.name,
                            Type = fileListContent.type,
                            Access = fileListContent.access
                        };
                        this.InitViewData(this._pathView, true);
                    }
                    else if (FileTypeEnum.shortcut.ToString().Equals(fileListContent.type))
                    {
                        this._pathView = new PathViewModel()
                        {
                            ParentPathData = this._fileView.PathData,
                            ObjectNum = fileListContent.object_num,
                            ObjectName = fileListContent.name,
                            Type = fileListContent.type,
                            Access = fileListContent.access
                        };
                        this.InitViewData(this._pathView, true);
                    }
                    else
                    {
                        // Example: the menu's "OpenWith" passes "OpenWith"; a null para gives
                        // "Open".
                        string branchShow = para == null || string.IsNullOrEmpty(para.ToString()) ? "Open" : para.ToString(); ;
                        PathViewModel pathView = new PathViewModel()
                        {
                            Target = this._fileView.Target
                        };
                        // 检索状态下，不需要判断快捷方式    ture需要跳转文件所在目录
                        if (this._isSearching)
                        {
                            // In search mode the file is opened without any folder context.
                            pathView.ParentPathData = new FilePath();
                            pathView.PathData = new FilePath();
                            pathView.ObjectNum = "";
                            pathView.ObjectName = "";
                        }
                        else
                        {
                            FilePath filePath = this._fileView.ParentPathData;
                            if (_fileView.ObjectNum == LocalSetting.RootObjectNum && !string.IsNullOrEmpty(fileListContent.parent_object_num) && fileListContent.parent_object_num != LocalSetting.RootObjectNum)
                            {
                                filePath = new FilePath() { path_name = "/", path_num = new string[] { } };
                            }
                            // New FilePath objects wrap the current folder's path. A null source
                            // path gives null fields.
                            pathView.ParentPathData = new FilePath { path_num = filePath?.path_num, path_name = filePath?.path_name };
                            pathView.PathData = new FilePath { path_num = this._fileView.PathData?.path_num, path_name = this._fileView.PathData?.path_name };
                            pathView.ObjectNum = this._fileView.ObjectNum;
                            pathView.ObjectName = this._fileView.ObjectName;
                            pathView.Access = this._fileView.Access;
                            pathView.Type = this._fileView.Type;
                        }
                        LocalSetting.OpenFile(fileListContent, pathView, this._target, "", "",this._isSearching, branchShow);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Downloads the single selected item after a virus check. The save dialog starts with the
        /// item's name, does not ask before overwriting, and does not validate names. On OK the
        /// chosen path is split into folder and file name, the destination drive is checked for the
        /// item's size, and LocalSetting.DownloadFile starts. In search mode the source path is
        /// sent empty.
        /// </summary>
        private void DownloadClick(object para)
        {
            try
            {
                FileListContent fileListContent = (FileListContent)this.lv_file.SelectedItem;
                //Check virus_result
                if (fileListContent != null && this.VirusCheckStatus(fileListContent.virus_result))
                {
                    FileListContent fileListClone = LocalSetting.CopyFileListContent(fileListContent);
                    System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
                    sfd.FileName = fileListContent.name;
                    sfd.Title = LocalSetting.Title;
                    sfd.FilterIndex = 1;
                    sfd.RestoreDirectory = true;
                    sfd.Filter = "";
                    sfd.OverwritePrompt = false;
                    sfd.ValidateNames = false;
                    sfd.CheckFileExists = false;
                    sfd.CheckPathExists = true;
                    try
                    {
                        if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            FilePath filePath = new FilePath();
                            if (!this._isSearching)
                            {
                                filePath.path_num = this._fileView.PathData?.path_num;
                                filePath.path_name = this._fileView.PathData?.path_name;
                            }

                            System.IO.FileInfo fileInfo = new System.IO.FileInfo(sfd.FileName);
                            string destPath = fileInfo.DirectoryName;

                            // Checks free space on the drive of the chosen file against the item's
                            // size. When space is short, only a toast is shown.
                            if (!LocalSetting.ISDiskSpaceSufficient((long)fileListClone.size, fileInfo.FullName))
                            {
                                LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_DiskSpace"), true);
                                return;
                            }

                            LocalSetting.DownloadFile(fileListClone, fileInfo.Name, filePath, this._target, destPath,"","",null);
                        }
                    }
                    catch (Exception ex)
                    {
                        LocalSetting.ToastMessageShow(ex.Message, true, 4000);
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
        }

        /// <summary>
        /// Caches the selected item offline. A dialog picks the offline folder. If the existing
        /// local copy has local changes, the user must confirm replacing them. A file is checked
        /// against the cache disk's free space, described in an OfflineFileInfoModel and downloaded
        /// into the offline folder's path. A folder goes to DownloadOfflineFiles, which creates the
        /// local folders and records and downloads everything below.
        /// </summary>
        private void OfflineClick(object para)
        {
            try
            {
                FileListContent fileListContent = this.lv_file.SelectedItem as FileListContent;
                //Check virus_result
                if (fileListContent != null && this.VirusCheckStatus(fileListContent.virus_result))
                {
                    FileListContent fileListClone = LocalSetting.CopyFileListContent(fileListContent);
                    // Offline option dialog
                    OfflineFolderDialog win = new OfflineFolderDialog(fileListClone.object_num, fileListClone.name, this._target, fileListClone.type);
                    win.Owner = LocalSetting.MainWind;
                    if (true == win.ShowDialog())
                    {
                        //弹框风险
                        if (((int)OfflineChangeStatusEnum.LocalChanged).ToString() == win.OfflineFolderInfo.change_status
                            || ((int)OfflineChangeStatusEnum.AllChanged).ToString() == win.OfflineFolderInfo.change_status)
                        {
                            if (!LocalSetting.MessageBoxCustomShow(LocalSetting.MainWind,
                                  LocalSetting.GetLanguageResources("Offline_LocalChangedTip"), "", MessageBoxButtonEnum.None,
                                 LocalSetting.GetLanguageResources("Btn_Msg_OK"), LocalSetting.GetLanguageResources("Btn_Msg_Cancel")))
                            {
                                return;
                            }
                        }

                        if (FileTypeEnum.file.ToString() == fileListClone.type)
                        {
                            if (!LocalSetting.ISCacheDiskSpaceSufficient((long)fileListClone.size))
                            {
                                LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_DiskSpace"), true);
                                return;
                            }
                            OfflineFileInfoModel offlineFileInfoModel = win.OfflineFolderInfo;
                            // A record from the dialog that has no local name takes the item's
                            // server name.
                            if (string.IsNullOrEmpty(offlineFileInfoModel.local_name))
                            {
                                offlineFileInfoModel.local_name = fileListClone.name;
                            }
                            offlineFileInfoModel.local_update_time = fileListClone.update_time;
                            offlineFileInfoModel.local_size = (long)fileListClone.size;
                            offlineFileInfoModel.download_time = CommonUtils.GetNowString();
                            offlineFileInfoModel.name = fileListClone.name;
                            offlineFileInfoModel.object_num = fileListClone.object_num;
                            offlineFileInfoModel.type = FileTypeEnum.file.ToString();
                            offlineFileInfoModel.size = (long)fileListClone.size;
                            offlineFileInfoModel.update_time = fileListClone.update_time;
                            offlineFileInfoModel.access = fileListClone.access.ToString();
                            offlineFileInfoModel.extension = fileListClone.extension;
                            offlineFileInfoModel.picture_thumbnail = fileListClone.picture_thumbnail;
                            offlineFileInfoModel.scope = fileListClone.scope;
                            offlineFileInfoModel.parent_object_num = fileListClone.parent_object_num;
                            offlineFileInfoModel.video_preview_flag = fileListClone.video_preview_flag;
                            offlineFileInfoModel.from_user_num = fileListClone.from_user_num;
                            offlineFileInfoModel.from_user_name = fileListClone.from_user_name;
                            offlineFileInfoModel.share_flag = fileListClone.share_flag;

                            FilePath filePath = new FilePath();
                            filePath.path_num = new string[] { };
                            filePath.path_name = "";
                            // Outside search mode the record stores the current server path; in
                            // search mode it keeps the empty path set above.
                            if (!this._isSearching)
                            {
                                filePath.path_num = this._fileView.PathData?.path_num;
                                filePath.path_name = this._fileView.PathData?.path_name;
                            }
                            if (filePath?.path_num != null)
                            {
                                // Path numbers are stored as one comma-joined string, for example
                                // [R,A] becomes "R,A".
                                offlineFileInfoModel.path_num = string.Join(",", filePath?.path_num);
                            }
                            offlineFileInfoModel.path_name = filePath?.path_name;
                            // The offline folder path comes from the record's local path name with
                            // an empty file name, so it names the directory that receives the
                            // file.
                            string offlineFolderPath = LocalSetting.GetOfflineFullPath(offlineFileInfoModel.local_path_name, string.Format("{0}", ""));
                            // Download
                            LocalSetting.DownloadFile(fileListClone, fileListClone.name, filePath, this._target, offlineFolderPath,"","", offlineFileInfoModel);
                        }
                        else if (FileTypeEnum.dir.ToString() == fileListClone.type)
                        {
                            FilePath filePath = new FilePath();
                            filePath.path_num = new string[] { };
                            filePath.path_name = "";
                            FilePath filePathNew = filePath;
                            if (!this._isSearching)
                            {
                                // GetPathData turns the current path into "/" with no numbers for
                                // a folder shown at the root whose parent is another folder.
                                filePathNew = this.GetPathData(this._fileView.PathData, this._fileView.ObjectNum, fileListContent.type, fileListContent.parent_object_num);
                            }
                            List<FileListContent> fileLists = new List<FileListContent> { fileListClone };
                            //Create local file folder and write the db
                            this.DownloadOfflineFiles(fileLists, filePathNew, win.OfflineFolderInfo.parent_key
                                , win.OfflineFolderInfo.local_path_num, win.OfflineFolderInfo.local_path_name);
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
        /// Caches a list of items into a chosen offline folder. It first sums all sizes recursively
        /// on a worker thread; -1 means a listing failed and was already reported. It then checks
        /// the cache disk, downloads recursively on a worker thread, and finally refreshes the
        /// offline tree node for folderKey. The waiting overlay and content cover stay up until
        /// finally closes them.
        /// </summary>
        private async void DownloadOfflineFiles(List<FileListContent> fileLists, FilePath filePath, int folderKey, string localPathNum, string localPathName)
        {
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);
                LocalSetting.ShowContentCover();
                CommonUtils.DoEvents();
                string divObjectNum = "";
                // Outside search mode, the current folder's number goes to GetSumFileSize as the
                // folder the items sit in.
                if (!this._isSearching)
                {
                    divObjectNum = this._fileView.ObjectNum;
                }
                long sumFileSize = await Task.Factory.StartNew(() =>
                {
                    return this.GetSumFileSize(fileLists, filePath, divObjectNum);
                });
                if (sumFileSize == -1)
                {
                    return;
                }
                if (!LocalSetting.ISCacheDiskSpaceSufficient(sumFileSize))
                {
                    LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_DiskSpace"), true);
                    return;
                }
                await Task.Factory.StartNew(() =>
                {
                    this.DownloadOfflineSubFiles(fileLists, filePath, folderKey, localPathNum, localPathName);
                });
                //刷新offline菜单
                LocalSetting.MainWind.Dispatcher.Invoke(new Action(() =>
                {
                    LocalSetting.MainWind.TryRefreshOfflineItem(LocalSetting.MainWind.tvi_Offline, folderKey.ToString());
                }));
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
            finally
            {
                LocalSetting.CloseWaiting(tagShow);
                LocalSetting.CloseContentCover();
            }
        }
        /// <summary>
        /// Puts the selected row into rename mode with a suggested base name. Folders and files
        /// with no extension show the full name. Other files show the name without its last
        /// extension: "report.pdf" shows "report", and "a.tar.gz" shows "a.tar". EditNameTag 2
        /// marks rename mode, and the confirm, cancel and Enter handlers act only on it.
        /// </summary>
        private void RenameClick(object para)
        {
            try
            {
                FileListContent fileListContent = this.lv_file.SelectedItem as FileListContent;
                //Check virus_result
                if (fileListContent != null && this.VirusCheckStatus(fileListContent.virus_result))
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
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
        }

        /// <summary>
        /// Stores the selection, without the placeholder row, as a copy clipboard ("POST"). Any
        /// selected item still being checked or flagged as a virus blocks the copy with a toast.
        /// The HashSet keeps each message once. At the root, a first item whose parent is another
        /// folder makes the source path "/" with no numbers.
        /// </summary>
        private void CopyClick(object para)
        {
            try
            {
                HashSet<string> hsetCheck = new HashSet<string>();
                List<FileListContent> fileLists = new List<FileListContent>();
                foreach (FileListContent fileListContent in this.lv_file.SelectedItems)
                {
                    if (!LocalSetting.NewFileObj.Equals(fileListContent.object_num))
                    {
                        fileLists.Add(fileListContent);
                        if (((int)VirusResultEnum.Checking).ToString() == fileListContent.virus_result)
                        {
                            hsetCheck.Add(this.FindResource("Msg_VirusChecking").ToString());
                        }
                        else if (((int)VirusResultEnum.Virus).ToString() == fileListContent.virus_result)
                        {
                            hsetCheck.Add(this.FindResource("Msg_IsVirusFile").ToString());
                        }
                    }
                }
                if (hsetCheck.Count > 0)
                {
                    string checkTip = "";
                    foreach (string str in hsetCheck)
                    {
                        checkTip += str + System.Environment.NewLine;
                    }
                    // The messages are joined with a newline after each and cut at the last
                    // newline. For example "m1\nm2\n" is shown as "m1\nm2".
                    LocalSetting.ToastMessageShow(checkTip.Substring(0, checkTip.LastIndexOf(System.Environment.NewLine)), true);
                    return;
                }
                if (fileLists.Count > 0)
                {
                    this._fileView.CopyOrMove = "POST";
                    FilePath filePath = this._fileView.PathData;
                    if (_fileView.ObjectNum == LocalSetting.RootObjectNum && !string.IsNullOrEmpty(fileLists[0].parent_object_num) && fileLists[0].parent_object_num != LocalSetting.RootObjectNum)
                    {
                        filePath = new FilePath() { path_name = "/", path_num = new string[] { } };
                    }
                    this._fileView.FilesFoldersCopyMove = new FilesFoldersPathParameters
                    {
                        target = this._target,
                        path_num = filePath.path_num,
                        path_name = filePath.path_name,
                        file_list = new List<CommonFileInfo>()
                    };
                    this._fileView.FilesFoldersCopyMove.file_list = new List<CommonFileInfo>();
                    foreach (FileListContent item in fileLists)
                    {
                        CommonFileInfo fileInfo = new CommonFileInfo()
                        {
                            object_num = item.object_num,
                            object_name = item.name,
                            type = item.type
                        };
                        this._fileView.FilesFoldersCopyMove.file_list.Add(fileInfo);
                    }
                    LocalSetting.ToastMessageShow(this.FindResource("Msg_Copied").ToString());
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
        }

        /// <summary>
        /// Stores the selection as a move clipboard ("PUT") with the current folder as source.
        /// Unlike CopyClick, the virus status is checked on every selected row, placeholder
        /// included, and no root path rule applies. The same copied toast confirms it.
        /// </summary>
        private void MoveClick(object para)
        {
            HashSet<string> hsetCheck = new HashSet<string>();
            try
            {
                List<FileListContent> fileLists = new List<FileListContent>();
                foreach (FileListContent fileListContent in this.lv_file.SelectedItems)
                {
                    if (!LocalSetting.NewFileObj.Equals(fileListContent.object_num))
                    {
                        fileLists.Add(fileListContent);
                    }
                    if (((int)VirusResultEnum.Checking).ToString() == fileListContent.virus_result)
                    {
                        hsetCheck.Add(this.FindResource("Msg_VirusChecking").ToString());
                    }
                    else if (((int)VirusResultEnum.Virus).ToString() == fileListContent.virus_result)
                    {
                        hsetCheck.Add(this.FindResource("Msg_IsVirusFile").ToString());
                    }
                }
                if (hsetCheck.Count > 0)
                {
                    string checkTip = "";
                    foreach (string str in hsetCheck)
                    {
                        checkTip += str + System.Environment.NewLine;
                    }
                    LocalSetting.ToastMessageShow(checkTip.Substring(0, checkTip.LastIndexOf(System.Environment.NewLine)), true);
                    return;
                }
                if (fileLists.Count > 0)
                {
                    this._fileView.CopyOrMove = "PUT";
                    this._fileView.FilesFoldersCopyMove = new FilesFoldersPathParameters
                    {
                        target = this._target,
                        path_num = this._fileView.PathData.path_num,
                        path_name = this._fileView.PathData.path_name,
                    };
                    this._fileView.FilesFoldersCopyMove.file_list = new List<CommonFileInfo>();
                    foreach (FileListContent item in fileLists)
                    {
                        CommonFileInfo fileInfo = new CommonFileInfo()
                        {
                            object_num = item.object_num,
                            object_name = item.name,
                            type = item.type
                        };
                        this._fileView.FilesFoldersCopyMove.file_list.Add(fileInfo);
                    }
                    LocalSetting.ToastMessageShow(this.FindResource("Msg_Copied").ToString());
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
        }

        /// <summary>
        /// After the delete dialog is confirmed, the clipboard is emptied and the selection is
        /// deleted through DeleteFileView.
        /// </summary>
        private void DeleteClick(object para)
        {
            try
            {
                if (this.lv_file.SelectedItems != null && this.lv_file.SelectedItems.Count > 0)
                {
                    // About to delete the choice dialog
                    DeleteWin win = new DeleteWin(FunctionPageEnum.myFolder.ToString());
                    win.Owner = LocalSetting.MainWind;
                    win.ShowDialog();
                    if (true == win.DialogResult)
                    {
                        _fileView.FilesFoldersCopyMove = new FilesFoldersPathParameters();
                        this.DeleteFileView();
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
        }

        /// <summary>
        /// Creates a download link for up to 50 selected files. A folder, shortcut, flagged or
        /// deleted file ends the method without a message; a locked file ends it with the locked
        /// toast. With more than one item, the running size total is capped. After the server
        /// prepares the link settings, the create dialog opens under a content cover, and a success
        /// dialog shows a created URL. finally closes both the cover and the overlay.
        /// </summary>
        private async void DownloadLinkClick(object para)
        {
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                if (lv_file.SelectedItems != null && lv_file.SelectedItems.Count > 0)
                {
                    LocalSetting.ShowWaiting(tagShow);
                    // More than 50 selected rows are refused before any row is inspected.
                    if (lv_file.SelectedItems.Count > 50)
                    {
                        LocalSetting.ToastMessageShow(string.Format(LocalSetting.GetLanguageResources("DownloadLink_NumAndSizeLimit"), "5GB", 50), true);
                        return;
                    }
                    List<DownloadLinkFileList> downloadLinkFileLists = new List<DownloadLinkFileList>();
                    double sumFileSize = 0;
                    foreach (FileListContent item in this.lv_file.SelectedItems)
                    {
                        if (FileTypeEnum.dir.ToString().Equals(item.type) || FileTypeEnum.shortcut.ToString().Equals(item.type))
                        {
                            return;
                        }
                        if (!this.UnCheckingOrVirus(item.virus_result))
                        {
                            return;
                        }
                        if (((int)LockStatusEnum.Lock).ToString().Equals(item.lock_status) || 1 == item.dw_lock)
                        {
                            LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_Locked"), true);
                            return;
                        }
                        if (item.delete_flag == (int)WebAPIHelper.FileDeleteStatusEnum.Deleted)
                        {
                            return;
                        }
                        sumFileSize += item.size;
                        // 5368709120 bytes is 5 × 1024 × 1024 × 1024, the limit the message shows
                        // as 5GB. It applies only with two or more items. For example, files of 2,
                        // 2 and 1.5 such units exceed it at the third file, while a single file of
                        // any size passes.
                        if (lv_file.SelectedItems.Count > 1 && sumFileSize > 5368709120)
                        {
                            LocalSetting.ToastMessageShow(string.Format(LocalSetting.GetLanguageResources("DownloadLink_NumAndSizeLimit"), "5GB", 50), true);
                            return;
                        }
                        DownloadLinkFileList downloadLinkFileList = new DownloadLinkFileList()
                        {
                            object_num = item.object_num,
                            object_name = item.name,
                            type = item.type,
                            size = item.size,
                            scope = item.scope,
                            extension = item.extension,
                        };
                        downloadLinkFileLists.Add(downloadLinkFileList);
                    }
                    DownloadLinkPrepareRequestModel downloadLinkPrepareRequest = new DownloadLinkPrepareRequestModel()
                    {
                        local_timezone = CommonUtils.GetLocalZoneTime()
                    };
                    DownloadLinkPrepareResultModel downloadLinkPrepareResult = await Task.Factory.StartNew(() =>
                    {
                        return APIFunc.GetPrepareDownloadLink(downloadLinkPrepareRequest);
                    });
                    if (downloadLinkPrepareResult != null)
                    {
                        if (downloadLinkPrepareResult.access_status.success)
                        {
                            // The overlay closes before the dialog opens, and the content cover
                            // takes its place until finally.
                            LocalSetting.CloseWaiting(tagShow);
                            LocalSetting.ShowContentCover();
                            PathViewModel pathViewModel = new PathViewModel() { Target = this._target };
                            if (!this._isSearching)
                            {
                                pathViewModel.ParentPathData = this._fileView.PathData;
                            }
                            DownloadLinkCreate downloadLinkCreate = new DownloadLinkCreate(downloadLinkFileLists, pathViewModel, this._target, "", downloadLinkPrepareResult.dw_attribute);
                            downloadLinkCreate.Owner = LocalSetting.MainWind;
                            //Download attribute
                            downloadLinkCreate.ShowDialog();
                            //According to the situation, if success is necessary to pop up the results dialog
                            if (true == downloadLinkCreate.DialogResult)
                            {
                                if (!string.IsNullOrEmpty(downloadLinkCreate.CreateSucces.url))
                                {
                                    DownloadLinkCreateSuccess downloadLinkCreatSuccess = new DownloadLinkCreateSuccess(downloadLinkCreate.CreateSucces);
                                    downloadLinkCreatSuccess.Owner = LocalSetting.MainWind;
                                    downloadLinkCreatSuccess.ShowDialog();
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrWhiteSpace(downloadLinkCreate._dilogResult))
                                {
                                    LocalSetting.ToastMessageShow(downloadLinkCreate._dilogResult, true);
                                    return;
                                }
                            }
                        }
                        else
                        {
                            LocalSetting.ToastMessageShow(downloadLinkPrepareResult.access_status.message, true);
                            return;
                        }
                    }
                    else
                    {//提示没有网络连接
                        LocalSetting.ToastMessageShow(GetLangResource("Msg_NetworkUnConnected"), true);
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
            finally
            {
                LocalSetting.CloseContentCover();
                LocalSetting.CloseWaiting(tagShow);
            }
        }

        private void MyShareClick(object para)
        {
        }

        /// <summary>
        /// 已确认检查了virus_result
        /// </summary>
        /// <param name="para"></param>
        private void FavoriteClick(object para)
        {
            // Adds or removes the selection, without the placeholder row, from favorites. Any row
            // still being checked or flagged blocks both actions. para must be "FavoriteCommand"
            // or "UnfavoriteCommand", as MenuItem_Click passes; any other value does nothing.
            try
            {
                HashSet<string> hsetCheck = new HashSet<string>();
                List<FileListContent> fileLists = new List<FileListContent>();
                foreach (FileListContent fileListContent in this.lv_file.SelectedItems)
                {
                    if (!LocalSetting.NewFileObj.Equals(fileListContent.object_num))
                    {
                        fileLists.Add(fileListContent);
                    }
                    if (((int)VirusResultEnum.Checking).ToString() == fileListContent.virus_result)
                    {
                        hsetCheck.Add(this.FindResource("Msg_VirusChecking").ToString());
                    }
                    else if (((int)VirusResultEnum.Virus).ToString() == fileListContent.virus_result)
                    {
                        hsetCheck.Add(this.FindResource("Msg_IsVirusFile").ToString());
                    }
                }
                if (hsetCheck.Count > 0)
                {
                    string checkTip = "";
                    foreach (string str in hsetCheck)
                    {
                        checkTip += str + System.Environment.NewLine;
                    }
                    LocalSetting.ToastMessageShow(checkTip.Substring(0, checkTip.LastIndexOf(System.Environment.NewLine)), true);
                    return;
                }
                if (fileLists.Count > 0)
                {
                    if ("FavoriteCommand".Equals(para.ToString()))
                    {
                        this.FavoriteFile(fileLists);
                    }
                    else if ("UnfavoriteCommand".Equals(para.ToString()))
                    {
                        this.UnFavoriteFile(fileLists);
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
        }

        /// <summary>
        /// 已确认检查了virus_result
        /// </summary>
        /// <param name="para"></param>
        private async void TagClick(object para)
        {
            try
            {
                FileListContent fileListContent = (FileListContent)this.lv_file.SelectedItem;
                //Check virus_result
                if (fileListContent != null && this.VirusCheckStatus(fileListContent.virus_result))
                {
                    PathViewModel pathView = new PathViewModel();
                    if (this._isSearching)
                    {
                        pathView.ObjectName = fileListContent.name;
                        pathView.ObjectNum = fileListContent.object_num;
                    }
                    else
                    {
                        pathView.ObjectName = fileListContent.name;
                        pathView.ObjectNum = fileListContent.object_num;
                        pathView.ParentPathData = this._fileView.PathData;
                    }
                    Tag tag = new Tag(pathView, fileListContent.object_tag, fileListContent.type, this._target, 0);
                    string tagShow = DateTime.Now.Ticks.ToString();
                    try
                    {
                        LocalSetting.ShowWaiting(tagShow);
                        FileInfoRequestModel fileInfoRequest = new FileInfoRequestModel()
                        {
                            target = this._target,
                            path_num = pathView.ParentPathData.path_num,
                            path_name = pathView.ParentPathData.path_name,
                            object_name = pathView.ObjectName,
                            object_num = pathView.ObjectNum,
                        };
                        FileInfoResultModel fileInfoResult = await Task.Factory.StartNew(() =>
                        {
                            return APIFunc.GetFileInfo(fileInfoRequest, true);
                        });
                        if (fileInfoResult != null)
                        {
                            if (fileInfoResult.access_status.success)
                            {
                                LocalSetting.CloseWaiting(tagShow);
                                tag.ShowDialog();
                            }
                            else
                            {
                                if (!string.IsNullOrWhiteSpace(fileInfoResult.access_status.message))
                                {
                                    LocalSetting.ToastMessageShow(fileInfoResult.access_status.message, true);
                                }
                            }
                        }
                        else
                        {
                            LocalSetting.ToastMessageShow(this.FindResource("Msg_NetworkUnConnected").ToString(), true);
                        }
                    }
                    catch (Exception e)
                    {
                        LocalSetting.CloseWaiting(tagShow);
                        LogUtil.Error(e);
                    }
                    finally
                    {
                        LocalSetting.CloseWaiting(tagShow);
                    }
                    // DialogResult is read after the overlay is closed. When the dialog never
                    // opened, it is null and the else branch shows only a non-blank result text.
                    if (tag.DialogResult == true)
                    {
                        LocalSetting.ToastMessageShow(tag._dilogResult);
                        fileListContent.object_tag = tag._tagValue;
                        this.lv_file.Items.Refresh();
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(tag._dilogResult))
                        {
                            LocalSetting.ToastMessageShow(tag._dilogResult, true);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
        }

        /// <summary>
        /// 已确认检查了virus_result
        /// </summary>
        /// <param name="para"></param>
        private async void VersionClick(object para)
        {
            FileListContent fileListContent = (FileListContent)this.lv_file.SelectedItem;
            //Check virus_result
            if (fileListContent != null && this.VirusCheckStatus(fileListContent.virus_result))
            {
                PathViewModel pathView = new PathViewModel();
                if (this._isSearching)
                {
                    pathView.ObjectName = fileListContent.name;
                    pathView.ObjectNum = fileListContent.object_num;
                    pathView.Access = fileListContent.access;
                }
                else
                {
                    pathView = this._fileView;
                }
                FileVersion fileVersion = new FileVersion(pathView, fileListContent, this._target, "");
                string tagShow = DateTime.Now.Ticks.ToString();
                try
                {
                    LocalSetting.ShowWaiting(tagShow);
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
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(fileVersionResult.access_status.message))
                            {
                                LocalSetting.ToastMessageShow(fileVersionResult.access_status.message, true);
                            }
                        }
                    }
                    else
                    {
                        LocalSetting.ToastMessageShow(this.FindResource("Msg_NetworkUnConnected").ToString(), true);
                    }
                }
                catch (Exception e)
                {
                    LocalSetting.CloseWaiting(tagShow);
                    LogUtil.Error(e);
                }
                finally
                {
                    LocalSetting.CloseWaiting(tagShow);
                }
                if (fileVersion._isRevertOperation)
                {
                    if (fileVersion.DialogResult == true)
                    {
                        LocalSetting.ToastMessageShow(fileVersion._dilogResult, false);
                        this.RefreshClick(null);
                    }
                    else
                    {
                        LocalSetting.ToastMessageShow(fileVersion._dilogResult, true);
                    }
                }
            }
        }

        private void RestoreClick(object para)
        {
            // Failures with the codes errorconflict and errornotfind go to
            // RecycleRestoreCheck, which decides whether the restore completes. Any other failure
            // only shows its message.
            try
            {
                // The same confirmation window as delete is used, opened in restore mode, and
                // nothing happens unless it returns true.
                DeleteWin win = new DeleteWin(FunctionPageEnum.fileRestore.ToString());
                win.Owner = LocalSetting.MainWind;
                win.ShowDialog();
                if (true == win.DialogResult)
                {
                    FileListContent fileListContent = this.lv_file.SelectedItem as FileListContent;
                    ResultAccessStatus result = null;
                    //Check virus_result
                    if (fileListContent != null && this.VirusCheckStatus(fileListContent.virus_result))
                    {
                        //Restore operation
                        result = APIFunc.RecycleRestore(fileListContent,"","",this._target);
                        if (result != null)
                        {
                            //Torecord results
                            if (result.access_status.success)
                            {
                                LocalSetting.ToastMessageShow(this.FindResource("Msg_RestoreComplete").ToString());
                                // SearchClick reruns the search, or returns to the folder view if
                                // the keyword box is blank, so the restored item's state shows.
                                SearchClick(null);
                            }
                            else
                            {
                                if (((int)ResultCodeEnum.errorconflict == result.access_status.code)
                                    || ((int)ResultCodeEnum.errornotfind == result.access_status.code))
                                {
                                    //Need to popup
                                    if (APIFunc.RecycleRestoreCheck(result, fileListContent, this._target, ""))
                                    {
                                        LocalSetting.ToastMessageShow(this.FindResource("Msg_RestoreComplete").ToString());
                                        SearchClick(null);
                                    }
                                }
                                else
                                {
                                    LocalSetting.ToastMessageShow(result.access_status.message, true);
                                }
                            }
                        }
                        else
                        {
                            LocalSetting.ToastMessageShow(this.FindResource("Msg_NetworkUnConnected").ToString(), true);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
        }

        /// <summary>
        /// 已确认检查了virus_result
        /// </summary>
        /// <param name="para"></param>
        private void ShortcutCommand(object para)
        {
            try
            {
                if (this.lv_file.SelectedItem == null)
                {
                    return;
                }
                FileListContent fileListContent = (FileListContent)this.lv_file.SelectedItem;
                if (fileListContent.delete_flag == (int)WebAPIHelper.FileDeleteStatusEnum.Deleted)
                {
                    return;
                }
                if (fileListContent != null && this.VirusCheckStatus(fileListContent.virus_result))
                {
                    if (fileListContent.EditNameTag > 0)
                    {
                        return;
                    }
                    if (FileTypeEnum.dir.ToString().Equals(fileListContent.type))
                    {
                        CreateShortcut(fileListContent);
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
        }

        /// <summary>
        /// 创建快捷方式
        /// </summary>
        private async void CreateShortcut(FileListContent fileListContent)
        {
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);
                ShortcutParameters shortcutParameters = new ShortcutParameters()
                {
                    target = this._target,
                    path_num = this._fileView.PathData.path_num,
                    path_name = this._fileView.PathData.path_name,
                    object_name = fileListContent.name,
                    object_num = fileListContent.object_num,
                };
                ShortcutResultModel shortcutResult = await Task.Factory.StartNew(() =>
                {
                    return APIFunc.CreateShortcut(shortcutParameters, this._target);
                });
                if (shortcutResult != null)
                {
                    if (shortcutResult.access_status.success)
                    {
                        this.RefreshClick(null);
                    }
                    else
                    {
                        LocalSetting.ToastMessageShow(shortcutResult.access_status.message, true);
                        this.RefreshClick(null);
                    }
                }
                else
                {
                    LocalSetting.ToastMessageShow(this.FindResource("Msg_NetworkUnConnected").ToString(), true);
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
            finally
            {
                LocalSetting.CloseWaiting(tagShow);
            }
        }

        /// <summary>
        /// 不需要virus_result检查
        /// </summary>
        /// <param name="para"></param>
        private async void FileInfoClick(object para)
        {
            FileListContent fileListContent = (FileListContent)this.lv_file.SelectedItem;
            PathViewModel pathView = new PathViewModel();
            // 设置文件类型
            pathView.Type = fileListContent.type;
            if (this._isSearching)
            {
                // Need a name to get details
                pathView.ObjectName = fileListContent.name;
                pathView.ObjectNum = fileListContent.object_num;
            }
            else
            {
                // Need a name to get details
                pathView.ObjectName = fileListContent.name;
                pathView.ObjectNum = fileListContent.object_num;
                FilePath filePath = this.GetPathData(this._fileView.PathData, this._fileView.ObjectNum, fileListContent.type, fileListContent.parent_object_num);
                pathView.ParentPathData = filePath;
            }

            FileInfoWin fileInfo = new FileInfoWin(pathView, this._target, 0);
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);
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
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(fileInfoResult.access_status.message))
                        {
                            //Display the file does not exist, or the current file has been deleted or has no permission to view
                            LocalSetting.ToastMessageShow(fileInfoResult.access_status.message, true);
                        }
                    }
                }
                else
                {
                    LocalSetting.ToastMessageShow(this.FindResource("Msg_NetworkUnConnected").ToString(), true);
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
            finally
            {
                LocalSetting.CloseWaiting(tagShow);
            }
        }

        /// <summary>
        /// Switches to the column view and saves "list" both in the user config table and in
        /// LocalSetting, so new pages and later sessions start in that view.
        /// </summary>
        private void ListInfoClick(object para)
        {
            try
            {
                this.lv_file.Style = new System.Windows.Style();
                this.lv_file.View = this.lv_file.FindResource("gridView") as ViewBase;
                SQLiteUtil.SaveTbUserConfig(LocalSetting.OfflineKeyUser, "FileViewType", ViewTypeEnum.list.ToString());
                LocalSetting.FileViewType = ViewTypeEnum.list.ToString();
                this.nav_Head._commandModel.FileViewType = ViewTypeEnum.list.ToString();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Switches to the tile view with the tile style found the same way as in InitCommand, and
        /// saves "view" as the user's view type.
        /// </summary>
        private void ListViewClick(object para)
        {
            try
            {
                foreach (var item in this.Resources.Keys)
                {
                    if ("TargetType=TordaZa.Style.ControlEx.PlainView ID=PlainViewDSK".Equals(item.ToString()))
                    {
                        this.lv_file.Style = this.Resources[item] as System.Windows.Style;
                        break;
                    }
                }
                this.lv_file.View = this.lv_file.FindResource("tileView") as ViewBase;
                SQLiteUtil.SaveTbUserConfig(LocalSetting.OfflineKeyUser, "FileViewType", ViewTypeEnum.view.ToString());
                LocalSetting.FileViewType = ViewTypeEnum.view.ToString();
                this.nav_Head._commandModel.FileViewType = ViewTypeEnum.view.ToString();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies the shown folder's path name to the clipboard. Any exception, such as from a
        /// missing path, is swallowed and skips the toast.
        /// </summary>
        private void PathCopyClick(object para)
        {
            try
            {
                Clipboard.SetDataObject(this._fileView?.PathData?.path_name);
                LocalSetting.ToastMessageShow(this.FindResource("Msg_Copied").ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unlocks the selected item. The request's target is the item's own scope rather than
        /// _target. In search mode the path is sent empty. The call runs synchronously on the UI
        /// thread; success shows a toast and reloads.
        /// </summary>
        private void FileUnlockClick(object para)
        {
            try
            {
                FileListContent fileListContent = (FileListContent)this.lv_file.SelectedItem;
                if (fileListContent != null)
                {
                    FileLockParameters fileLockParameters = new FileLockParameters()
                    {
                        target = fileListContent.scope,
                        object_num = fileListContent.object_num,
                        object_name = fileListContent.name,
                        path_num = this._fileView.PathData.path_num,
                        path_name = this._fileView.PathData.path_name,
                        operation_type = "unlock"
                    };
                    if (this._isSearching)
                    {
                        fileLockParameters.path_num = new string[] { };
                        fileLockParameters.path_name = "";
                    }
                    ResultAccessStatus resultAccessStatus = APIFunc.FileLock(fileLockParameters, "", "-1");
                    if (resultAccessStatus.access_status.success)
                    {
                        LocalSetting.ToastMessageShow(this.FindResource("Msg_Saved").ToString());
                        this.RefreshClick(null);
                    }
                    else
                    {
                        LocalSetting.ToastMessageShow(resultAccessStatus.access_status.message, true);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Routes context-menu clicks by the MenuItem's Name. These names are the ones
        /// Lv_file_ContextMenuOpening shows, hides and enables. Open and OpenWith pass their branch
        /// text to OpenClick, and favorite and unfavorite pass their own names to FavoriteClick.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                switch ((sender as MenuItem).Name.ToString())
                {
                    case "OpenCommand":
                        this.OpenClick("Open");
                        break;

                    case "OpenWithCommand":
                        this.OpenClick("OpenWith");
                        break;

                    case "DownloadCommand":
                        this.DownloadClick(null);
                        break;

                    case "OfflineCommand":
                        this.OfflineClick(null);
                        break;

                    case "RenameCommand":
                        this.RenameClick(null);
                        break;

                    case "CopyCommand":
                        this.CopyClick(null);
                        break;

                    case "MoveCommand":
                        this.MoveClick(null);
                        break;

                    case "PasteCommand":
                        this.PasteClick(null);
                        break;

                    case "DeleteCommand":
                        this.DeleteClick(null);
                        break;

                    case "DownloadLinkCommand":
                        this.DownloadLinkClick(null);
                        break;

                    case "MyShareCommand":
                        this.MyShareClick(null);
                        break;

                    case "FavoriteCommand":
                        this.FavoriteClick("FavoriteCommand");
                        break;

                    case "UnfavoriteCommand":
                        this.FavoriteClick("UnfavoriteCommand");
                        break;

                    case "TagCommand":
                        this.TagClick(null);
                        break;

                    case "VersionCommand":
                        this.VersionClick(null);
                        break;

                    case "RestoreCommand":
                        this.RestoreClick(null);
                        break;

                    case "ShortcutCommand":
                        this.ShortcutCommand(null);
                        break;

                    case "FileInfoCommand":
                        this.FileInfoClick(null);
                        break;

                    //Listview operation 
                    case "AddFolderCommand":
                        this.AddFolderClick(null);
                        break;

                    case "UploadCommand":
                        this.UploadClick(null);
                        break;

                    case "ListViewAddFolderCommand":
                        this.AddFolderClick(null);
                        break;

                    case "ListViewUploadCommand":
                        this.UploadClick(null);
                        break;

                    case "ListViewPasteCommand":
                        this.PasteClick(null);
                        break;

                    case "UnlockCommand":
                        this.FileUnlockClick(null);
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
        /// 根据目前treeview路径获取路径数据,主要用于快捷方式
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="objectNum">目前treeview路径最后一个分支，即操作时候的文件夹号</param>
        /// <param name="type">类型</param>
        /// <param name="parent_object_num">实际操作时次文件夹的父文件夹号</param>
        /// <returns></returns>
        private FilePath GetPathData(FilePath filePath, string objectNum, string type, string parent_object_num)
        {
            FilePath filePathNew;
            try
            {
                filePathNew = filePath;
                if (FileTypeEnum.dir.ToString().Equals(type) && objectNum == LocalSetting.RootObjectNum && !string.IsNullOrEmpty(parent_object_num) && parent_object_num != LocalSetting.RootObjectNum)
                {
                    filePathNew = new FilePath() { path_name = "/", path_num = new string[] { } };
                }
            }
            catch
            {
                filePathNew = filePath;
            }
            return filePathNew;
        }

        /// <summary>
        /// Returns true when the virus status allows an operation. Still being checked or infected
        /// returns false and shows the matching toast. Statuses are compared as the string form of
        /// the enum's integer value.
        /// </summary>
        private bool VirusCheckStatus(string virus_result)
        {
            bool bRet = false;
            //Virus check in progress
            if (((int)VirusResultEnum.Checking).ToString() == virus_result)
            {
                LocalSetting.ToastMessageShow(this.FindResource("Msg_VirusChecking").ToString(), true);
            }
            else if (((int)VirusResultEnum.Virus).ToString() == virus_result)
            {
                //viruses
                LocalSetting.ToastMessageShow(this.FindResource("Msg_IsVirusFile").ToString(), true);
            }
            else
            {
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// Creates the folder typed into the placeholder row. A non-blank name is sent for the
        /// current path, and success reloads the list, which drops the placeholder. Failure shows
        /// the server message and returns focus to the visible name box for another try. A blank
        /// name removes the first placeholder row without any request. _isOperating makes
        /// overlapping calls return at once.
        /// </summary>
        private async void CreateFolderView(TextBox textBox, string fileName)
        {
            if (this._isOperating)
            {
                return;
            }
            this._isOperating = true;
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    LocalSetting.ShowWaiting(tagShow);
                    var foldersResult = await Task.Factory.StartNew(() =>
                        {
                            return APIFunc.CreateFolder(this._fileView.PathData, fileName, this._target, "-1", (int)FolderCreateTypeEnum.Create);
                        });
                    if (foldersResult != null && foldersResult.access_status != null)
                    {
                        if (foldersResult.access_status.success)
                        {
                            LocalSetting.ToastMessageShow(this.FindResource("Msg_Saved").ToString());
                            this.RefreshClick(null);
                        }
                        else
                        {
                            LocalSetting.ToastMessageShow(foldersResult.access_status.message, true);

                            //Enter edit state
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                if (null != textBox && Visibility.Visible == textBox.Visibility)
                                {
                                    textBox.Focus();
                                }
                            }));
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < this._fileView.FileListData.Count; i++)
                    {
                        if (LocalSetting.NewFileObj.Equals(this._fileView.FileListData[i].object_num))
                        {
                            this._fileView.FileListData.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
            finally
            {
                this._isOperating = false;
                LocalSetting.CloseWaiting(tagShow);
            }
        }

        /// <summary>
        /// Sends a rename. Callers first put the new base name in EditFileName. On success the row
        /// takes the returned name, extension and time, leaves edit mode, and the tree node of the
        /// current folder is refreshed so a renamed subfolder shows its new name. A success without
        /// file info, or a missing response, reloads the list. A server failure shows the message
        /// and leaves the row in edit mode.
        /// </summary>
        private async void RenameFileView(FileListContent fileListContent)
        {
            if (this._isOperating)
            {
                return;
            }
            this._isOperating = true;
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);
                FilePath filePath = this.GetPathData(this._fileView.PathData, this._fileView.ObjectNum, fileListContent.type, fileListContent.parent_object_num);
                var filesFoldersNameResult = await Task.Factory.StartNew(() =>
                    {
                        return APIFunc.RenameFile(filePath, fileListContent, this._target, "");
                    });
                if (filesFoldersNameResult != null && filesFoldersNameResult.access_status != null)
                {
                    if (filesFoldersNameResult.access_status.success)
                    {
                        if (filesFoldersNameResult.fileinfo != null)
                        {
                            fileListContent.name = filesFoldersNameResult.fileinfo.name;
                            fileListContent.extension = filesFoldersNameResult.fileinfo.extension;
                            fileListContent.update_time = filesFoldersNameResult.fileinfo.update_time;
                            fileListContent.EditNameTag = 0;
                            fileListContent.EditFileName = "";
                            LocalSetting.ToastMessageShow(this.FindResource("Msg_Saved").ToString());
                            this.lv_file.Items.Refresh();
                            this.TryRefresh(LocalSetting.MainWind.tvi_PublicFolder, this._fileView.ObjectNum);
                        }
                        else
                        {
                            this.RefreshClick(null);
                        }
                    }
                    else
                    {
                        LocalSetting.ToastMessageShow(filesFoldersNameResult.access_status.message, true);
                    }

                }
                else
                {
                    this.RefreshClick(null);
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
            finally
            {
                this._isOperating = false;
                LocalSetting.CloseWaiting(tagShow);
            }
        }

        /// <summary>
        /// Deletes the selected items except the placeholder. A single selection uses GetPathData
        /// for its path, while several use the current folder's path. When only the placeholder was
        /// selected, no request is sent and the reload removes that row.
        /// </summary>
        private async void DeleteFileView()
        {
            FilePath filePathNew = this._fileView.PathData;
            // 单选删除情况下source_path需要添加判断，文件列表看到的项目可能存在快捷方式
            if (lv_file.SelectedItems.Count == 1)
            {
                FileListContent fileListContent = this.lv_file.SelectedItem as FileListContent;
                filePathNew = this.GetPathData(this._fileView.PathData, this._fileView.ObjectNum, fileListContent.type, fileListContent.parent_object_num);
            }

            DeleteFileList deleteFileList = new DeleteFileList();
            deleteFileList.path_num = filePathNew.path_num;
            deleteFileList.path_name = filePathNew.path_name;
            deleteFileList.files = new List<CommonFileInfo>();
            foreach (FileListContent item in this.lv_file.SelectedItems)
            {
                if (!string.IsNullOrEmpty(item.object_num) && item.object_num != LocalSetting.NewFileObj)
                {
                    CommonFileInfo commonInfo = new CommonFileInfo()
                    {
                        object_num = item.object_num,
                        object_name = item.name,
                        type = item.type
                    };
                    deleteFileList.files.Add(commonInfo);
                }
            }
            if (deleteFileList.files.Count > 0)
            {
                string tagShow = DateTime.Now.Ticks.ToString();
                try
                {
                    LocalSetting.ShowWaiting(tagShow);
                    ResultAccessStatus result = await Task.Factory.StartNew(() =>
                    {
                        return APIFunc.DeleteFile(deleteFileList, this._target);
                    });
                    if (result != null && result.access_status != null)
                    {
                        if (result.access_status.success)
                        {
                            LocalSetting.ToastMessageShow(this.FindResource("Msg_Deleted").ToString());
                            //After successful deletion refresh page
                            this.RefreshClick(null);
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(result.access_status.message))
                            {
                                LocalSetting.ToastMessageShow(result.access_status.message, true);
                            }
                        }
                    }
                    else
                    {
                        LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_NetworkUnConnected"), true);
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
            else
            {
                this.RefreshClick(null);
            }
        }

        /// <summary>
        /// Marks the items as favorites. The path is chosen from the first item's type and parent
        /// through GetPathData. On success each sent row gets favorite_num 1, so the next context
        /// menu offers Unfavorite without a reload.
        /// </summary>
        private async void FavoriteFile(List<FileListContent> fileList)
        {
            List<FavoriteFileList> favoriteFileLists = new List<FavoriteFileList>();
            foreach (FileListContent fileListContent in fileList)
            {
                if (!string.IsNullOrEmpty(fileListContent.object_num) && fileListContent.object_num != LocalSetting.NewFileObj)
                {
                    FavoriteFileList favoriteFile = new FavoriteFileList()
                    {
                        scope = this._target,
                        object_num = fileListContent.object_num,
                        object_name = fileListContent.name,
                        type = fileListContent.type,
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
                    FilePath filePath = this.GetPathData(this._fileView.PathData, this._fileView.ObjectNum, fileList[0].type, fileList[0].parent_object_num);
                    ResultAccessStatus result = await Task.Factory.StartNew(() =>
                    {
                        return APIFunc.FavoriteFile(filePath, favoriteFileLists, this._target, "");
                    });
                    if (result != null)
                    {
                        if (result.access_status.success)
                        {
                            LocalSetting.ToastMessageShow(this.FindResource("Msg_Saved").ToString());
                            foreach (FileListContent fileListContent in fileList)
                            {
                                if (!string.IsNullOrEmpty(fileListContent.object_num) && fileListContent.object_num != LocalSetting.NewFileObj)
                                {
                                    fileListContent.favorite_num = 1;
                                }
                            }
                            this.lv_file.Items.Refresh();
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(result.access_status.message))
                            {
                                LocalSetting.ToastMessageShow(result.access_status.message, true);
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
                    LocalSetting.CloseWaiting(tagShow);
                }
            }
        }

        /// <summary>
        /// Mirror of FavoriteFile: on success each sent row gets favorite_num 0, so the menu offers
        /// Favorite again.
        /// </summary>
        private async void UnFavoriteFile(List<FileListContent> fileList)
        {
            List<FavoriteFileList> favoriteFileLists = new List<FavoriteFileList>();
            foreach (FileListContent fileListContent in fileList)
            {
                if (!string.IsNullOrEmpty(fileListContent.object_num) && fileListContent.object_num != LocalSetting.NewFileObj)
                {
                    FavoriteFileList favoriteFile = new FavoriteFileList()
                    {
                        scope = this._target,
                        object_num = fileListContent.object_num,
                        object_name = fileListContent.name,
                        type = fileListContent.type,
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
                    FilePath filePath = this.GetPathData(this._fileView.PathData, this._fileView.ObjectNum, fileList[0].type, fileList[0].parent_object_num);
                    ResultAccessStatus result = await Task.Factory.StartNew(() =>
                    {
                        return APIFunc.UnFavoriteFile(filePath, favoriteFileLists, this._target, "");
                    });
                    if (result != null)
                    {
                        if (result.access_status.success)
                        {
                            LocalSetting.ToastMessageShow(this.FindResource("Msg_Saved").ToString());
                            foreach (FileListContent fileListContent in fileList)
                            {
                                if (!string.IsNullOrEmpty(fileListContent.object_num) && fileListContent.object_num != LocalSetting.NewFileObj)
                                {
                                    fileListContent.favorite_num = 0;
                                }
                            }
                            this.lv_file.Items.Refresh();
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(result.access_status.message))
                            {
                                LocalSetting.ToastMessageShow(result.access_status.message, true);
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
                    LocalSetting.CloseWaiting(tagShow);
                }
            }
        }

        /// <summary>
        /// Sorts by the clicked column header. The padding header beyond the last column is
        /// ignored. A new header starts ascending, and the same header flips the direction.
        /// Example: Name gives ascending, Name again descending, then Size ascending with Name's
        /// arrow removed. Headers without text leave the sort and arrows unchanged.
        /// </summary>
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;
                if (headerClicked != null && headerClicked.Role != GridViewColumnHeaderRole.Padding)
                {
                    ListSortDirection direction;
                    if (headerClicked != this._lastHeaderClicked)
                    {
                        direction = ListSortDirection.Ascending;
                    }
                    else
                    {
                        if (this._lastDirection == ListSortDirection.Ascending)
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
                        this.Sort(header, direction);

                        if (direction == ListSortDirection.Ascending)
                        {
                            headerClicked.Column.HeaderTemplate = Application.Current.Resources["HeaderTemplateArrowUp"] as DataTemplate;
                        }
                        else
                        {
                            headerClicked.Column.HeaderTemplate = Application.Current.Resources["HeaderTemplateArrowDown"] as DataTemplate;
                        }

                        // Remove arrow from previously sorted header  
                        if (this._lastHeaderClicked != null && this._lastHeaderClicked != headerClicked)
                        {
                            this._lastHeaderClicked.Column.HeaderTemplate = null;
                        }

                        this._lastHeaderClicked = headerClicked;
                        this._lastDirection = direction;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Maps the header's localized text to a row property and sorts the default view of
        /// ItemsSource by it. A header matching none of the four texts sorts by an empty property
        /// name. The sort is kept so reloads and drags reuse it.
        /// </summary>
        private void Sort(string sortBy, ListSortDirection direction)
        {
            ICollectionView dataView = CollectionViewSource.GetDefaultView(this.lv_file.ItemsSource);
            string sortByKey = "";
            if (sortBy == LocalSetting.GetLanguageResources("GridView_FileName"))
            {
                sortByKey = "name";
            }
            if (sortBy == LocalSetting.GetLanguageResources("GridView_UpdatedTime"))
            {
                sortByKey = "update_time";
            }
            if (sortBy == LocalSetting.GetLanguageResources("GridView_ExpiredTime"))
            {
                sortByKey = "expire_date";
            }
            if (sortBy == LocalSetting.GetLanguageResources("GridView_Size"))
            {
                sortByKey = "size";
            }
            dataView.SortDescriptions.Clear();
            SortDescription sd = new SortDescription(sortByKey, direction);
            this._sortDescription = sd;
            dataView.SortDescriptions.Add(sd);
            dataView.Refresh();
        }

        /// <summary>
        /// Focuses the list on each selection change. When rows were only removed from the
        /// selection and not all rows remain selected, the header box is unchecked.
        /// </summary>
        private void Lv_file_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                lv_file.Focus();
                if (e.AddedItems != null && e.RemovedItems != null && e.AddedItems.Count <= 0 && e.RemovedItems.Count > 0)
                {
                    if (lv_file.SelectedItems == null || lv_file.SelectedItems.Count == 0 || lv_file.SelectedItems.Count < lv_file.Items.Count)
                    {
                        this.CkbAll_UnChecked();
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Finds the header check box named "ckb_all" inside the list's visual tree and unchecks
        /// it. In a view without it, nothing happens.
        /// </summary>
        private void CkbAll_UnChecked()
        {
            try
            {
                CheckBox ckb_all = CommonUtils.GetChildObject<CheckBox>(this.lv_file, "ckb_all");
                if (ckb_all != null)
                {
                    ckb_all.IsChecked = false;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Whether the file is neither being virus checked nor infected
        /// </summary>
        /// <param name="virusResult"></param>
        /// <returns></returns>
        private bool UnCheckingOrVirus(string virusResult)
        {
            if (((int)VirusResultEnum.Checking).ToString() != virusResult
                && ((int)VirusResultEnum.Virus).ToString() != virusResult)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Sets the visibility and enabled state of every item in both context menus each time a
        /// menu opens, from the selection, search mode, access, lock and virus status, and the
        /// current folder. A disabled item is shown with IsEnabled false and opacity 0.4. A
        /// right-click on empty space also clears the selection.
        /// </summary>
        private void Lv_file_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            try
            {
                // ListView context menu settings
                foreach (MenuItem item in ((this.Resources["ListViewContextMenu"] as ContextMenu).Items))
                {
                    if ("ListViewPasteCommand".Equals(item.Name))
                    {
                        // Paste is shown only when the clipboard holds items, pasting into this
                        // folder is allowed, and the current folder is not the root.
                        if (this.IsHavePasteItem())
                        {
                            item.Visibility = Visibility.Visible;
                            if (this.CanPaste())
                            {
                                item.IsEnabled = true;
                                item.Opacity = 1;
                                if (LocalSetting.RootObjectNum.Equals(_fileView.ObjectNum))
                                {
                                    item.Visibility = Visibility.Collapsed;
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
                    }
                    // Upload and new folder are disabled at the root, in a read-only folder, and
                    // in search mode.
                    if ("ListViewUploadCommand".Equals(item.Name))
                    {
                        if (LocalSetting.RootObjectNum.Equals(this._fileView.ObjectNum))
                        {
                            item.IsEnabled = false;
                            item.Opacity = 0.4;
                        }
                        else if ((int)AccessEnum.ReadOnly == this._fileView.Access)
                        {
                            item.IsEnabled = false;
                            item.Opacity = 0.4;
                        }
                        else if (this._isSearching)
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
                    if ("ListViewAddFolderCommand".Equals(item.Name))
                    {
                        if (LocalSetting.RootObjectNum.Equals(this._fileView.ObjectNum))
                        {
                            item.IsEnabled = false;
                            item.Opacity = 0.4;
                        }
                        else if ((int)AccessEnum.ReadOnly == this._fileView.Access)
                        {
                            item.IsEnabled = false;
                            item.Opacity = 0.4;
                        }
                        else if (this._isSearching)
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
                // File menu control
                foreach (MenuItem item in ((this.Resources["FileContextMenu"] as ContextMenu).Items))
                {
                    // Commands allowed on folders, on shortcuts except Offline, and, as visible
                    // entries, on a multiple selection.
                    List<string> canOperateCommands = new List<string>()
                    {
                        "OpenCommand",
                        "RenameCommand",
                        "CopyCommand",
                        "MoveCommand",
                        "DeleteCommand",
                        "OfflineCommand"
                    };
                    switch (item.Name)
                    {
                        //Paste
                        case "PasteCommand":
                            // Same rule as the list menu's paste entry.
                            if (this.IsHavePasteItem())
                            {
                                item.Visibility = Visibility.Visible;
                                if (this.CanPaste())
                                {
                                    item.IsEnabled = true;
                                    item.Opacity = 1;
                                    if (LocalSetting.RootObjectNum.Equals(_fileView.ObjectNum))
                                    {
                                        item.Visibility = Visibility.Collapsed;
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
                        //Favorite
                        case "FavoriteCommand":
                            // With one selected row that is not a shortcut, Favorite shows only
                            // when the row is not a favorite. It is enabled outside search mode
                            // when the virus status allows it. Several rows show it disabled, and
                            // a shortcut hides it.
                            if (this.lv_file.SelectedItems.Count == 1)
                            {
                                FileListContent fileListContent = (FileListContent)this.lv_file.SelectedItem;
                                if (FileTypeEnum.shortcut.ToString().Equals(fileListContent.type))
                                {
                                    item.Visibility = Visibility.Collapsed;
                                }
                                else
                                {
                                    if (0 == fileListContent.favorite_num)
                                    {
                                        item.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        item.Visibility = Visibility.Collapsed;
                                    }
                                    if (!this._isSearching && this.UnCheckingOrVirus(fileListContent.virus_result))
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
                            }
                            else
                            {
                                item.Visibility = Visibility.Visible;
                                item.IsEnabled = false;
                                item.Opacity = 0.4;
                            }
                            break;
                        //Cancel favorite
                        case "UnfavoriteCommand":
                            // Like Favorite but shown only for favorites. Several selected rows
                            // hide it instead of disabling it.
                            if (this.lv_file.SelectedItems.Count == 1)
                            {
                                FileListContent fileListContent = (FileListContent)this.lv_file.SelectedItem;
                                if (FileTypeEnum.shortcut.ToString().Equals(fileListContent.type))
                                {
                                    item.Visibility = Visibility.Collapsed;
                                }
                                else
                                {
                                    if (1 == fileListContent.favorite_num)
                                    {
                                        item.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        item.Visibility = Visibility.Collapsed;
                                    }
                                    if (!this._isSearching && this.UnCheckingOrVirus(fileListContent.virus_result))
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
                            }
                            else
                            {
                                item.Visibility = Visibility.Collapsed;
                            }
                            break;
                        //Restore
                        case "RestoreCommand":
                            // Restore is visible only in search mode. It is enabled only for
                            // exactly one deleted row whose virus status allows it.
                            if (this._isSearching)
                            {
                                item.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                item.Visibility = Visibility.Collapsed;
                            }
                            if (this.lv_file.SelectedItems.Count == 1)
                            {
                                FileListContent fileListContent = (FileListContent)this.lv_file.SelectedItem;
                                if (fileListContent.delete_flag == (int)WebAPIHelper.FileDeleteStatusEnum.Deleted && this.UnCheckingOrVirus(fileListContent.virus_result))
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
                        //Unlock
                        case "UnlockCommand":
                            // Unlock is visible for a single file. It is enabled only when the
                            // file is locked, writable, and its virus status allows it. Several
                            // rows in search mode show it disabled, and outside search they hide
                            // it.
                            if (this.lv_file.SelectedItems.Count == 1)
                            {
                                FileListContent fileListContent = (FileListContent)this.lv_file.SelectedItem;
                                if (FileTypeEnum.file.ToString().Equals(fileListContent.type))
                                {
                                    item.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    item.Visibility = Visibility.Collapsed;
                                }
                                if (((int)LockStatusEnum.Lock).ToString().Equals(fileListContent.lock_status) && (int)AccessEnum.ReadWrite == fileListContent.access
                                    && this.UnCheckingOrVirus(fileListContent.virus_result))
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
                            else if (this._isSearching)
                            {
                                item.Visibility = Visibility.Visible;
                                item.IsEnabled = false;
                                item.Opacity = 0.4;
                            }
                            else
                            {
                                item.Visibility = Visibility.Collapsed;
                            }
                            break;
                        //Shortcut
                        case "ShortcutCommand":
                            // Shortcut is hidden in search mode. For a single folder it is enabled
                            // unless the current folder is the root or read-only. A single
                            // shortcut shows it disabled, and a file or several rows hide it.
                            if (this._isSearching)
                            {
                                item.Visibility = Visibility.Collapsed;
                            }
                            else if (this.lv_file.SelectedItems.Count == 1)
                            {
                                FileListContent fileListContent = (FileListContent)this.lv_file.SelectedItem;
                                //The root folder or the read-only files(Read-only folders do not have shortcuts), cannot create shortcuts, folders can be used to create shortcuts
                                if (FileTypeEnum.dir.ToString().Equals(fileListContent.type))
                                {
                                    item.Visibility = Visibility.Visible;
                                    if (LocalSetting.RootObjectNum.Equals(_fileView.ObjectNum))
                                    {
                                        item.IsEnabled = false;
                                        item.Opacity = 0.4;
                                    }
                                    else if ((int)AccessEnum.ReadOnly == this._fileView.Access)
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
                                else if (FileTypeEnum.shortcut.ToString().Equals(fileListContent.type))
                                {
                                    item.Visibility = Visibility.Visible;
                                    item.IsEnabled = false;
                                    item.Opacity = 0.4;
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
                        //Download link
                        case "DownloadLinkCommand":
                            // Any folder or shortcut in the selection hides Download link. Any
                            // file that is flagged, locked or deleted disables it. Otherwise it is
                            // enabled. Example: a locked file followed by a folder first disables
                            // it, then hides it when the loop reaches the folder.
                            if (this.lv_file.SelectedItems.Count > 0)
                            {
                                bool isBlocked = false;
                                foreach (FileListContent file in this.lv_file.SelectedItems)
                                {
                                    //Containing folders
                                    if (FileTypeEnum.dir.ToString().Equals(file.type) || FileTypeEnum.shortcut.ToString().Equals(file.type))
                                    {
                                        item.Visibility = Visibility.Collapsed;
                                        isBlocked = true;
                                        break;
                                    }
                                    if (!isBlocked)
                                    {
                                        if (this.UnCheckingOrVirus(file.virus_result) && !((int)LockStatusEnum.Lock).ToString().Equals(file.lock_status) && 1 != file.dw_lock && file.delete_flag != (int)WebAPIHelper.FileDeleteStatusEnum.Deleted)
                                        {
                                            continue;
                                        }
                                        //Including locked files
                                        item.Visibility = Visibility.Visible;
                                        item.IsEnabled = false;
                                        item.Opacity = 0.4;
                                        isBlocked = true;
                                    }
                                }
                                if (!isBlocked)
                                {
                                    item.Visibility = Visibility.Visible;
                                    item.IsEnabled = true;
                                    item.Opacity = 1;
                                }
                            }
                            else
                            {
                                item.Visibility = Visibility.Collapsed;
                            }
                            break;
                        //File info
                        case "FileInfoCommand":
                            // A single folder or file shows the matching info entry, disabled for
                            // a deleted row. A single shortcut hides it. Several rows show it
                            // disabled in search mode and hide it otherwise.
                            if (this.lv_file.SelectedItems.Count == 1)
                            {
                                FileListContent fileListContent = (FileListContent)this.lv_file.SelectedItem;
                                if (FileTypeEnum.dir.ToString() == fileListContent.type)
                                {
                                    PackIcon picon = new PackIcon(); picon.Kind = (PackIconKind)2196;
                                    item.Icon = picon;
                                    item.Header = this.GetLangResource("FolderInfo");
                                    item.Visibility = Visibility.Visible;
                                    if (fileListContent.delete_flag == (int)WebAPIHelper.FileDeleteStatusEnum.Deleted)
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
                                else if (FileTypeEnum.file.ToString() == fileListContent.type)
                                {
                                    PackIcon picon = new PackIcon(); picon.Kind = (PackIconKind)2816;
                                    item.Icon = picon;
                                    item.Header = this.GetLangResource("FileInfo");
                                    item.Visibility = Visibility.Visible;
                                    if (fileListContent.delete_flag == (int)WebAPIHelper.FileDeleteStatusEnum.Deleted)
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
                                else
                                {
                                    item.Visibility = Visibility.Collapsed;
                                }
                            }
                            else if (this._isSearching)
                            {
                                PackIcon picon = new PackIcon(); picon.Kind = (PackIconKind)2816;
                                item.Icon = picon;
                                item.Header = this.GetLangResource("FileInfo");
                                item.Visibility = Visibility.Visible;
                                item.IsEnabled = false;
                                item.Opacity = 0.4;
                            }
                            else
                            {
                                item.Visibility = Visibility.Collapsed;
                            }
                            break;
                        default:
                            // Rules for all other commands. With one row in search mode every
                            // entry is visible, and only the listed read-only commands are
                            // enabled, for rows with delete_flag 0, needing a clean virus status
                            // except for FileInfo. Outside search the row type decides first, then
                            // access, then move. Version visibility and locks apply in both modes.
                            if (this.lv_file.SelectedItems.Count == 1)
                            {
                                FileListContent fileListContent = (FileListContent)this.lv_file.SelectedItem;
                                //Retrieve state
                                if (this._isSearching)
                                {
                                    item.Visibility = Visibility.Visible;
                                    if (0 == fileListContent.delete_flag
                                        && ("DownloadCommand".Equals(item.Name)
                                        || "DownloadLinkCommand".Equals(item.Name)
                                        || "VersionCommand".Equals(item.Name)
                                        || "FileInfoCommand".Equals(item.Name)
                                        || "OpenCommand".Equals(item.Name)
                                        || "OpenWithCommand".Equals(item.Name)
                                        || "OfflineCommand".Equals(item.Name)
                                        ))
                                    {
                                        if (this.UnCheckingOrVirus(fileListContent.virus_result) || "FileInfoCommand".Equals(item.Name))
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
                                }
                                else
                                {
                                    //Priority to determine the file type
                                    if (FileTypeEnum.file.ToString().Equals(fileListContent.type))
                                    {
                                        //Virus inspection                          
                                        //为了可与一键删除病毒文件的功能书写此判断
                                        if (this.UnCheckingOrVirus(fileListContent.virus_result)
                                            || "DeleteCommand".Equals(item.Name)
                                            || "FileInfoCommand".Equals(item.Name)
                                           )
                                        {
                                            // A file's commands are enabled when its virus status
                                            // allows them. Delete and FileInfo stay enabled even
                                            // for an infected file.
                                            item.IsEnabled = true;
                                            item.Opacity = 1;
                                        }
                                        else
                                        {
                                            item.IsEnabled = false;
                                            item.Opacity = 0.4;
                                        }
                                        item.Visibility = Visibility.Visible;
                                    }
                                    else if (FileTypeEnum.shortcut.ToString().Equals(fileListContent.type))
                                    {
                                        // A shortcut shows the allowed commands except Offline,
                                        // and hides the rest.
                                        if (canOperateCommands.Contains(item.Name)
                                            && !"MyShareCommand".Equals(item.Name) && !"OfflineCommand".Equals(item.Name))
                                        {
                                            item.IsEnabled = true;
                                            item.Opacity = 1;
                                            item.Visibility = Visibility.Visible;
                                        }
                                        else
                                        {
                                            item.Visibility = Visibility.Collapsed;
                                        }
                                    }
                                    else if (FileTypeEnum.dir.ToString().Equals(fileListContent.type))
                                    {
                                        // A folder shows only the allowed commands and hides the
                                        // rest.
                                        if (canOperateCommands.Contains(item.Name))
                                        {
                                            item.IsEnabled = true;
                                            item.Opacity = 1;
                                            item.Visibility = Visibility.Visible;
                                        }
                                        else
                                        {
                                            item.Visibility = Visibility.Collapsed;
                                        }
                                    }
                                    // Permission control
                                    if ((int)AccessEnum.ReadWrite != fileListContent.access)
                                    {
                                        // Without read-write access, Rename and Delete are
                                        // disabled whatever the type rules set.
                                        if ("RenameCommand".Equals(item.Name) || "DeleteCommand".Equals(item.Name))
                                        {
                                            item.IsEnabled = false;
                                            item.Opacity = 0.4;
                                        }
                                    }
                                    //Move, Renaming != 2 No access
                                    if ("MoveCommand".Equals(item.Name))
                                    {
                                        // Prohibition of root directory
                                        if ((int)AccessEnum.ReadWrite == fileListContent.access
                                            && !LocalSetting.RootObjectNum.Equals(_fileView.ObjectNum)
                                            && this.UnCheckingOrVirus(fileListContent.virus_result))
                                        {
                                            // Move needs read-write access, a current folder other
                                            // than the root, and a virus status that allows it.
                                            item.IsEnabled = true;
                                            item.Opacity = 1;
                                        }
                                        else
                                        {
                                            item.IsEnabled = false;
                                            item.Opacity = 0.4;
                                        }
                                    }
                                }
                                //Version control
                                if ("VersionCommand".Equals(item.Name))
                                {
                                    // The version entry of a file follows the user's version_flag.
                                    // Folders and shortcuts keep the visibility set above.
                                    if (FileTypeEnum.file.ToString().Equals(fileListContent.type))
                                    {
                                        if (!LocalSetting.LoginUserInfo.version_flag)
                                        {
                                            item.Visibility = Visibility.Collapsed;
                                        }
                                        else
                                        {
                                            item.Visibility = Visibility.Visible;
                                        }
                                    }
                                }
                                //Lock file status every operation to be locked
                                if (((int)LockStatusEnum.Lock).ToString().Equals(fileListContent.lock_status) || 1 == fileListContent.dw_lock)
                                {
                                    // A locked file, by lock_status or dw_lock, disables Move,
                                    // Delete, Open, Rename and OpenWith, in search mode too.
                                    if ("MoveCommand".Equals(item.Name)
                                        || "DeleteCommand".Equals(item.Name)
                                        || "OpenCommand".Equals(item.Name)
                                        || "RenameCommand".Equals(item.Name)
                                        || "OpenWithCommand".Equals(item.Name)
                                        )
                                    {
                                        item.IsEnabled = false;
                                        item.Opacity = 0.4;
                                    }
                                }
                            }
                            else if (this._isSearching)
                            {
                                item.Visibility = Visibility.Visible;
                                item.IsEnabled = false;
                                item.Opacity = 0.4;
                            }
                            else
                            {
                                // With several rows outside search mode, only Copy, Move and
                                // Delete are enabled, and Move not at the root. The other allowed
                                // commands show disabled, and the rest hide.
                                if (canOperateCommands.Contains(item.Name))
                                {
                                    //Multiple cases, resulting in the need to set the delimitation for each case.
                                    // Clipboard operations for copy and delete only
                                    if ("CopyCommand".Equals(item.Name) || "MoveCommand".Equals(item.Name) || "DeleteCommand".Equals(item.Name))
                                    {
                                        item.IsEnabled = true;
                                        item.Opacity = 1;
                                        item.Visibility = Visibility.Visible;
                                        //root is not allowed
                                        if (LocalSetting.RootObjectNum.Equals(_fileView.ObjectNum) && "MoveCommand".Equals(item.Name))
                                        {
                                            item.IsEnabled = false;
                                            item.Opacity = 0.4;
                                        }
                                    }
                                    else
                                    {
                                        item.IsEnabled = false;
                                        item.Opacity = 0.4;
                                        item.Visibility = Visibility.Visible;
                                    }
                                }
                                else
                                {
                                    item.Visibility = Visibility.Collapsed;
                                }

                                // Any selected row without read-write access, or that is locked,
                                // disables Move and Delete. Any flagged row disables every command
                                // except Delete. Copy stays enabled for read-only rows.
                                foreach (FileListContent file in this.lv_file.SelectedItems)
                                {
                                    // Lack of privileges
                                    if ((int)AccessEnum.ReadWrite != file.access)
                                    {
                                        if ("MoveCommand".Equals(item.Name) || "DeleteCommand".Equals(item.Name))
                                        {
                                            item.IsEnabled = false;
                                            item.Opacity = 0.4;
                                        }
                                    }
                                    if (((int)LockStatusEnum.Lock).ToString().Equals(file.lock_status) || 1 == file.dw_lock)
                                    {
                                        if ("MoveCommand".Equals(item.Name) || "DeleteCommand".Equals(item.Name))
                                        {
                                            item.IsEnabled = false;
                                            item.Opacity = 0.4;
                                        }
                                    }
                                    if (!this.UnCheckingOrVirus(file.virus_result) && !"DeleteCommand".Equals(item.Name))
                                    {
                                        item.IsEnabled = false;
                                        item.Opacity = 0.4;
                                    }
                                }
                            }
                            break;
                    }
                }
                // A right-click whose original source is the list's scroll viewer, meaning empty
                // space rather than a row, clears the selection and the header box.
                if (e.OriginalSource is ScrollViewer)
                {
                    this.lv_file.SelectedItems.Clear();
                    this.CkbAll_UnChecked();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// The name box's Tag holds the row's object_num. For the placeholder row the typed name
        /// goes to CreateFolderView, unless a page load is in flight. For an existing row, losing
        /// focus leaves rename mode without saving; only Enter or the confirm button rename. A box
        /// without a Tag reloads the list.
        /// </summary>
        private void Txt_fileNameEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox textbox = sender as TextBox;
                if (textbox.Tag != null && !string.IsNullOrEmpty(textbox.Tag.ToString()))
                {
                    if (LocalSetting.NewFileObj.Equals(textbox.Tag.ToString()))
                    {
                        //After clicking the add folder button to create a folder, the response is slow, and quickly double click the folder to enter the lower page, 
                        //   the current page turning process encounters the data processing of the edit box response, causing the return value to be empty when get control parameters.
                        if (!string.IsNullOrEmpty(_refreshNum))
                        {
                            return;
                        }
                        this.CreateFolderView(textbox, textbox.Text.ToString());
                    }
                    else
                    {
                        ListViewItem item = CommonUtils.FindVisualParent<ListViewItem>(textbox);
                        if (item != null)
                        {
                            FileListContent fileListContent = item.DataContext as FileListContent;
                            if (fileListContent != null && Visibility.Visible == textbox.Visibility)//判断TextBox是否可见，防止点击添加文件夹按钮后的显示长名字的编辑框lostFocus问题
                            {
                                fileListContent.EditNameTag = 0;
                                textbox.Text = "";
                            }
                        }
                    }
                }
                else
                {
                    this.RefreshClick(null);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Enter in a name box. For an existing row the typed base name plus the row's extension,
        /// with a dot added if missing, is compared with the current name. Example: name
        /// "report.pdf" with extension "pdf": typing "report" gives "report.pdf", so edit mode
        /// simply ends; typing "summary" renames. A blank entry also ends edit mode. The key is
        /// marked handled so it goes no further.
        /// </summary>
        private void Txt_fileNameEdit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TextBox textbox = sender as TextBox;
                if (textbox.Tag != null && !string.IsNullOrEmpty(textbox.Tag.ToString()))
                {
                    if (LocalSetting.NewFileObj.Equals(textbox.Tag.ToString()))
                    {
                        // Set the focus away to trigger the LostFocus event
                        textbox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    }
                    else
                    {
                        FileListContent fileListContent = this.lv_file.SelectedItem as FileListContent;
                        if (fileListContent != null)
                        {
                            if (!string.IsNullOrEmpty(textbox.Text.ToString().Trim()))
                            {
                                //Compare the names before and after the difference
                                string extensionTemp = fileListContent.extension == null ? "" : fileListContent.extension;
                                if (!string.IsNullOrEmpty(extensionTemp) && !extensionTemp.StartsWith("."))
                                {
                                    extensionTemp = "." + extensionTemp;
                                }
                                if (fileListContent.name == (textbox.Text.ToString().Trim() + extensionTemp).Trim())
                                {
                                    fileListContent.EditNameTag = 0;
                                    textbox.Text = "";
                                }
                                else
                                {
                                    //最后只有这里执行更改名字操作
                                    fileListContent.EditFileName = textbox.Text.ToString().Trim();
                                    this.RenameFileView(fileListContent);
                                }
                            }
                            else
                            {
                                fileListContent.EditNameTag = 0;
                                textbox.Text = "";
                            }
                        }
                    }
                }
                else
                {
                    this.RefreshClick(null);
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// When a name box becomes visible, its text is selected and it takes focus, so typing
        /// replaces the suggested name.
        /// </summary>
        private void Txt_fileNameEdit_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (true.Equals(e.NewValue))
                {
                    TextBox textbox = sender as TextBox;
                    // Full select content
                    textbox.SelectAll();
                    // Get focus
                    textbox.Focus();
                }

            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Same for a name box that is already visible when it loads.
        /// </summary>
        private void Txt_fileNameEdit_Loaded(object sender, RoutedEventArgs e)
        {
            if (Visibility.Visible == (sender as TextBox).Visibility)
            {
                (sender as TextBox).Focus();
                (sender as TextBox).SelectAll();
            }
        }

        /// <summary>
        /// 点击编辑框里出现的确定按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_editConfirm_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Works on the tunnelling mouse-down and marks it handled, so the rename is decided
            // before the normal button press is processed. Only rows in rename mode (EditNameTag
            // 2) are affected. The first TextBox in the row holds the new name, and the same
            // comparison as Enter decides between ending edit mode and renaming.
            try
            {
                ListViewItem listViewItem = CommonUtils.FindVisualParent<ListViewItem>(sender as Button);
                if (listViewItem != null)
                {
                    FileListContent fileListContent = listViewItem.DataContext as FileListContent;
                    if (fileListContent != null && fileListContent.EditNameTag == 2)
                    {
                        TextBox textbox = CommonUtils.GetChildObject<TextBox>(listViewItem, "");
                        if (textbox != null)
                        {
                            if (!string.IsNullOrEmpty(textbox.Text.ToString().Trim()))
                            {
                                //Compare the names before and after the difference
                                string extensionTemp = fileListContent.extension == null ? "" : fileListContent.extension;
                                if (!string.IsNullOrEmpty(extensionTemp) && !extensionTemp.StartsWith("."))
                                {
                                    extensionTemp = "." + extensionTemp;
                                }
                                if (fileListContent.name == (textbox.Text.ToString().Trim() + extensionTemp).Trim())
                                {
                                    fileListContent.EditNameTag = 0;
                                    textbox.Text = "";
                                }
                                else
                                {
                                    //最后只有这里执行更改名字操作
                                    fileListContent.EditFileName = textbox.Text.ToString().Trim();
                                    this.RenameFileView(fileListContent);
                                }
                            }
                            else
                            {
                                fileListContent.EditNameTag = 0;
                                textbox.Text = "";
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
        /// 点击编辑框里出现的取消按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_editCancel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Leaves rename mode and drops the typed name. No request is sent.
            try
            {
                ListViewItem listViewItem = CommonUtils.FindVisualParent<ListViewItem>(sender as Button);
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
        /// A double-click selects the row. A locked row only shows the locked toast. For a folder
        /// the tree selection is synced through MainMenuExpand, and then OpenClick enters or opens
        /// the row. The event is marked handled so enclosing elements do not also react.
        /// </summary>
        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ListViewItem listViewItem = sender as ListViewItem;
                FileListContent fileListContent = listViewItem.DataContext as FileListContent;
                lv_file.SelectedItem = fileListContent;
                if (((int)LockStatusEnum.Lock).ToString().Equals(fileListContent.lock_status) || 1 == fileListContent.dw_lock)
                {
                    LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_Locked"), true);
                    return;
                }
                if (FileTypeEnum.dir.ToString().Equals(fileListContent.type))
                {
                    this.MainMenuExpand(fileListContent);
                }
                this.OpenClick(sender);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Selects the opened folder in the main window's tree. The work is queued onto the main
        /// window's dispatcher from a pool thread, so it runs after the double-click handling has
        /// returned. A folder directly under the root is selected under the public folder node when
        /// that node is expanded. Otherwise it is selected among the children of the currently
        /// selected tree node, if that node is expanded.
        /// </summary>
        private async void MainMenuExpand(FileListContent fileListContent)
        {
            try
            {
                await Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // After the page has finished changing, the data is manipulated, avoiding tree controls that have not yet been refreshed
                        LocalSetting.MainWind.Dispatcher.Invoke(new Action(() =>
                        {
                            if (LocalSetting.RootObjectNum.Equals(fileListContent.parent_object_num) && LocalSetting.MainWind.tvi_PublicFolder.IsExpanded)
                            {
                                this.TreeViewItemSelect(LocalSetting.MainWind.tvi_PublicFolder, fileListContent.object_num);
                            }
                            else
                            {
                                if ((LocalSetting.MainWind.tv_Menu.SelectedItem as TreeViewItem).IsExpanded)
                                {
                                    this.TreeViewItemSelect(LocalSetting.MainWind.tv_Menu.SelectedItem, fileListContent.object_num);
                                }
                            }
                        }));
                    }
                    catch
                    {
                    }
                });
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
        }

        /// <summary>
        /// Selects the direct child of the given tree item whose ObjectNum equals key. Only one
        /// level is searched, and selection happens with _isRefresh false.
        /// </summary>
        private void TreeViewItemSelect(object obj, string key)
        {
            TreeViewItem treeViewItem = obj as TreeViewItem;
            if (treeViewItem.Items.Count > 0)
            {
                foreach (TreeViewItem item in treeViewItem.Items)
                {
                    PathViewModel path = item.DataContext as PathViewModel;
                    if (path.ObjectNum.Equals(key))
                    {
                        this._isRefresh = false;
                        item.IsSelected = true;
                        this._isRefresh = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A row's check box shows while the pointer is over the row.
        /// </summary>
        private void Grid_centralView_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                CheckBox checkBox = CommonUtils.GetChildObject<CheckBox>((DependencyObject)e.OriginalSource, "");
                if (checkBox != null)
                {
                    checkBox.Visibility = Visibility.Visible;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// On leaving, the check box hides again unless it is checked.
        /// </summary>
        private void Grid_centralView_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                CheckBox checkBox = CommonUtils.GetChildObject<CheckBox>((DependencyObject)e.OriginalSource, "");
                if (checkBox != null)
                {
                    if (true != checkBox.IsChecked)
                    {
                        checkBox.Visibility = Visibility.Hidden;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Paging on scroll happens only in search mode. It fires on a downward scroll that reaches
        /// the end. Example: viewport 500 at offset 1500 in an extent of 2000 gives 2000 ≥ 2000, so
        /// SearchMore runs.
        /// </summary>
        private void Lv_file_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (!this._isSearching)
            {
                return;
            }
            // To the middle of the page, each positive the scrolling distance
            if (e.VerticalChange > 0 && (e.ViewportHeight + e.VerticalOffset) >= e.ExtentHeight)
            {
                this.SearchMore(this._searchCondition);
            }
        }

        /// <summary>
        /// In list mode, column 1 takes 60% of the list's width and columns 2 and 3 take 20% each;
        /// other columns keep their width. Example: width 1000 gives 600, 200 and 200.
        /// </summary>
        private void Lv_file_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            GridView gridView = this.lv_file.View as GridView;
            if (ViewTypeEnum.list.ToString() == this.nav_Head._commandModel.FileViewType)
            {
                for (int i = 0; i < gridView.Columns.Count; i++)
                {
                    switch (i)
                    {
                        case 1:
                            gridView.Columns[i].Width = this.lv_file.ActualWidth * 0.6;
                            break;
                        case 2:
                        case 3:
                            gridView.Columns[i].Width = this.lv_file.ActualWidth * 0.2;
                            break;
                    }
                }
            }
        }

        //右击exploret-lite修改操作：ctrlclick被置为multi，需要右击时恢复默认方式
        private void Lv_file_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right press switches to Extended mode, and the left press below switches back to
            // Multiple, where each click toggles one row.
            this.lv_file.SelectionMode = SelectionMode.Extended;
        }

        //多选情况下，ctrlclick取消情况
        private void Lv_file_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.lv_file.SelectionMode = SelectionMode.Multiple;
        }

        /// <summary>
        /// Starts a drag from the list with the left button held, outside search mode, and only
        /// when no row is being named. The row under the pointer joins the selection. A selection
        /// of only shortcuts is dragged as the item list itself, for drops inside the application.
        /// Otherwise an empty temp file is dragged, and where it lands decides what happens:
        /// downloading the non-shortcut items to an Explorer folder, caching them into an offline
        /// folder, or nothing when this list took the drop. finally resets every piece of drag
        /// state.
        /// </summary>
        private void Lv_file_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (!this._isDragMoving && e.LeftButton == MouseButtonState.Pressed && !this._isSearching)
                {
                    try
                    {
                        // Set before any early return below. finally clears it even on those
                        // returns.
                        this._isDragMoving = true;
                        List<FileListContent> fileListName = this._fileView.FileListData.Where(x => x.EditNameTag != 0).ToList();
                        if (fileListName != null && fileListName.Count > 0)
                        {
                            return;
                        }
                        Point pp = e.GetPosition(this.lv_file);
                        HitTestResult result = VisualTreeHelper.HitTest(this.lv_file, pp);
                        if (result == null)
                        {
                            return;
                        }

                        ListViewItem listViewItem = CommonUtils.FindVisualParent<ListViewItem>(result.VisualHit);
                        if (listViewItem == null)
                        {
                            return;
                        }

                        // Multiple mode lets the row under the pointer be added without dropping
                        // the rows already selected.
                        this.lv_file.SelectionMode = SelectionMode.Multiple;


                        FileListContent file = listViewItem.DataContext as FileListContent;
                        if (file.EditNameTag > 0)
                        {
                            return;
                        }
                        if (!lv_file.SelectedItems.Contains(file))
                        {
                            lv_file.SelectedItems.Add(file);
                        }

                        IList files = this.lv_file.SelectedItems;
                        if (files != null && files.Count > 0)
                        {
                            this._fileListsMove.Clear();
                            foreach (FileListContent item in files)
                            {
                                if (!LocalSetting.NewFileObj.Equals(item.object_num))
                                {
                                    this._fileListsMove.Add(item);
                                }
                            }
                            // The dragged items are put in the list's current sort order, so
                            // downloads follow the order the user sees.
                            SortFileListsMove(this._fileListsMove);
                            if (this._fileListsMove != null && this._fileListsMove.Count > 0)
                            {
                                // Cleared before the drag, so only a drop on the offline tree
                                // during this drag can set it.
                                LocalSetting.MainWind.OfflineFolderKey = "";
                                // Only shortcuts: they move inside the application, so no temp
                                // file is needed.
                                if (this._fileListsMove.Where(x => x.type != FileTypeEnum.shortcut.ToString()).Count() == 0)
                                {
                                    //This is just a shortcut to direct move instead of downloading temporary file
                                    DataObject dataObject = new DataObject(typeof(List<FileListContent>), this._fileListsMove);
                                    DragDrop.DoDragDrop(this.lv_file, dataObject, DragDropEffects.Move);
                                }
                                else
                                {
                                    //For non-shortcuts, generate a local temp file and pick up the drop location from it
                                    string tempDirPath = Path.Combine(LocalSetting.LocalFileCache, LocalSetting.DownloadTempDir);
                                    //for create file.
                                    CommonUtils.CreateDirectory(tempDirPath);
                                    // The temp file name has a fixed prefix and suffix.
                                    // Lv_file_Drop looks for exactly "tordaza_" and
                                    // "_download.tmp" inside the temp folder to recognise its own
                                    // drag, so both places must change together.
                                    string filename = "tordaza_" + DateTime.Now.Ticks.ToString() + "_download.tmp";
                                    // A fresh name for each drag, for example one ending in the
                                    // current ticks, keeps temp files of different drags apart.
                                    this._dragFileTemp = Path.Combine(tempDirPath, filename);
                                    //create file
                                    File.Create(this._dragFileTemp).Close();

                                    // The watcher is told the file name to look for, so it can
                                    // report where a copy of the temp file appears.
                                    FileDDWatcher.Instance.StartWatcher(filename);
                                    string[] dropFilePaths = new string[] { this._dragFileTemp };
                                    DataObject dataObject = new DataObject(DataFormats.FileDrop, dropFilePaths);
                                    // DoDragDrop blocks until the drop or cancel. It returns Link
                                    // when Lv_file_Drop in this list took the drop.
                                    DragDropEffects resultDrop = DragDrop.DoDragDrop(this.lv_file, dataObject, DragDropEffects.Move);

                                    // trigger after move, delete temp file
                                    string[] downloadFilePath = FileDDWatcher.Instance.GetTempFilePath();
                                    // The watcher is stopped right after its reported paths are
                                    // read.
                                    FileDDWatcher.Instance.StopWatcher();
                                    // A Link result means this list handled the drop, so nothing
                                    // is downloaded.
                                    if (DragDropEffects.Link != resultDrop)
                                    {
                                        if (downloadFilePath != null && downloadFilePath.Length > 0)
                                        {
                                            // The last reported path is used when several copies
                                            // were seen.
                                            int iFile = downloadFilePath.Length;
                                            try
                                            {
                                                //根据目标路径下载
                                                List<FileListContent> fileListDownload = this._fileListsMove.Where(x => x.type != FileTypeEnum.shortcut.ToString()).ToList();
                                                if (fileListDownload != null && fileListDownload.Count > 0)
                                                {
                                                    // The folder that received the temp file becomes the
                                                    // download destination.
                                                    FileInfo tempFile = new FileInfo(downloadFilePath[iFile - 1]);
                                                    this.DownloadFiles(fileListDownload, this._fileView.PathData, this._fileView.ObjectNum, tempFile.DirectoryName);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                LocalSetting.ToastMessageShow(ex.Message, true);
                                            }
                                            // delete file anyway.
                                            CommonUtils.DeleteFile(downloadFilePath[iFile - 1]);
                                        }
                                        else
                                        {
                                            int intOfflineFolderKey;
                                            // No copy was seen in the file system. The drop counts
                                            // as an offline-tree drop only if the main window
                                            // recorded this same temp path and an integer offline
                                            // folder key.
                                            if (this._dragFileTemp == LocalSetting.MainWind._dragFileTemp && int.TryParse(LocalSetting.MainWind.OfflineFolderKey, out intOfflineFolderKey))
                                            {
                                                try
                                                {
                                                    List<FileListContent> fileListDownload = this._fileListsMove.Where(x => x.type != FileTypeEnum.shortcut.ToString()).ToList();
                                                    if (fileListDownload != null && fileListDownload.Count > 0)
                                                    {
                                                        // An offline folder holds at most 1000 entries. For
                                                        // example, 995 cached plus 10 dragged gives 1005, so
                                                        // the drop is refused.
                                                        if (SQLiteUtil.GetTbOfflineFileCount(-1, LocalSetting.OfflineKeyUser, intOfflineFolderKey, "", "", "", "") + fileListDownload.Count > 1000)
                                                        {
                                                            LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_UploadLimit"), true);
                                                            return;
                                                        }
                                                        // The folder's rows are loaded and local_name is
                                                        // lowercased in memory, and the names compared below
                                                        // are lowercased too, so name clashes are found
                                                        // regardless of case. AcceptChanges leaves the rows
                                                        // unmarked after the edit.
                                                        DataTable dataTable = SQLiteUtil.GetTbOfflineFile(-1, LocalSetting.OfflineKeyUser, intOfflineFolderKey, "", "", "", "", 0, 0);
                                                        if (dataTable != null && dataTable.Rows.Count > 0)
                                                        {
                                                            foreach (DataRow dataRow in dataTable.Rows)
                                                            {
                                                                dataRow["local_name"] = dataRow["local_name"].ToString().ToLower();
                                                            }
                                                            dataTable.AcceptChanges();
                                                            string changedLocalNames = "";
                                                            foreach (FileListContent file2 in fileListDownload)
                                                            {
                                                                // EditFileName carries an existing offline record
                                                                // key to DownloadOfflineSubFiles. It starts empty,
                                                                // meaning a new record.
                                                                file2.EditFileName = "";
                                                                if (FileTypeEnum.dir.ToString() == file2.type)
                                                                {
                                                                    // Single quotes are doubled as the DataTable.Select
                                                                    // expression syntax requires for string literals. A
                                                                    // folder whose name is already used in the offline
                                                                    // folder stops the whole drop.
                                                                    DataRow[] dataRowsDir = dataTable.Select(string.Format("local_name = '{0}'", file2.name.ToLower().Replace("'", "''")));
                                                                    //The name of the file does not exist neither local nor online, can go ahead Offline
                                                                    if (dataRowsDir.Length == 0)
                                                                    {
                                                                        continue;
                                                                    }
                                                                    else
                                                                    {
                                                                        //The name of the file already exists locally and cannot be operated offline
                                                                        LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Offline_NameExisted"), true);
                                                                        return;
                                                                    }
                                                                }
                                                                else if (FileTypeEnum.file.ToString() == file2.type)
                                                                {
                                                                    // The file is already cached here when a row has the
                                                                    // same object, scope and type.
                                                                    DataRow[] dataRowsFile = dataTable.Select(string.Format("object_num = '{0}' and scope = '{1}' and type = '{2}'", file2.object_num?.Replace("'", "''"), file2.scope?.Replace("'", "''"), file2.type?.Replace("'", "''")));
                                                                    if (dataRowsFile != null && dataRowsFile.Length > 0)
                                                                    {
                                                                        //If there is a locally changed name, it will be retrieved for use in the conflict hint below
                                                                        DataRow[] dataRowsFile2 = dataTable.Select(string.Format("local_name = '{0}' and (object_num <> '{1}' or scope <> '{2}' or type <> '{3}')", file2.name.ToLower().Replace("'", "''"), file2.object_num?.Replace("'", "''"), file2.scope?.Replace("'", "''"), file2.type?.Replace("'", "''")));
                                                                        // A different row already using this name clashes,
                                                                        // so the drop stops.
                                                                        if (dataRowsFile2.Length != 0)
                                                                        {
                                                                            LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Offline_NameExisted"), true);
                                                                            return;
                                                                        }
                                                                        // The cached record's key is reused, so the download
                                                                        // updates that record instead of adding one.
                                                                        file2.EditFileName = dataRowsFile[0]["key_file"].ToString();
                                                                        // Locally changed copies are collected so the user
                                                                        // can confirm replacing them all at once.
                                                                        if ((((int)OfflineChangeStatusEnum.LocalChanged).ToString() == dataRowsFile[0]["change_status"].ToString()) || ((int)OfflineChangeStatusEnum.AllChanged).ToString() == dataRowsFile[0]["change_status"].ToString())
                                                                        {
                                                                            changedLocalNames += dataRowsFile[0]["local_name"].ToString() + "\n";
                                                                        }
                                                                        else
                                                                        {
                                                                            continue;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // A file not yet cached must not take a local name
                                                                        // that another row already uses.
                                                                        DataRow[] dataRowsFile2 = dataTable.Select(string.Format("local_name = '{0}'", file2.name.ToLower().Replace("'", "''")));
                                                                        if (dataRowsFile2.Length != 0)
                                                                        {
                                                                            LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Offline_NameExisted"), true);
                                                                            return;
                                                                        }
                                                                    }
                                                                }
                                                            }//预检测冲突提示
                                                            // The gathered names are listed ahead of the
                                                            // warning, and cancelling aborts the whole drop.
                                                            if (!string.IsNullOrEmpty(changedLocalNames) && !LocalSetting.MessageBoxCustomShow(LocalSetting.MainWind,
                                                                            changedLocalNames + LocalSetting.GetLanguageResources("Offline_LocalChangedTip"), "", MessageBoxButtonEnum.None,
                                                                           LocalSetting.GetLanguageResources("Btn_Msg_OK"), LocalSetting.GetLanguageResources("Btn_Msg_Cancel")))
                                                            {
                                                                return;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // An empty offline folder cannot clash, so every
                                                            // item starts as a new record.
                                                            foreach (FileListContent item in fileListDownload)
                                                            {
                                                                item.EditFileName = "";
                                                            }
                                                        }
                                                        // The three-argument overload resolves the offline
                                                        // folder's local path from its key before
                                                        // downloading.
                                                        this.DownloadOfflineFiles(fileListDownload, this._fileView.PathData, intOfflineFolderKey);
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    LocalSetting.ToastMessageShow(ex.Message, true);
                                                }
                                            }
                                        }
                                    }
                                    // delete temp file
                                    CommonUtils.DeleteFile(this._dragFileTemp);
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
                        this._dragFileTemp = "";
                        this._isDragMoving = false;
                        LocalSetting.MainWind.OfflineFolderKey = "";
                        LocalSetting.MainWind._dragFileTemp = "";
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Reorders the dragged items by the header sort. Sorts on properties other than
        /// update_time, name and size leave the list as it is. With no sort chosen, type descending
        /// becomes the primary key, and because LINQ sorting is stable, update_time descending
        /// orders items of the same type. Example: types shortcut, file and dir come in that order,
        /// newest first within each.
        /// </summary>
        private void SortFileListsMove(List<FileListContent> fileLists)
        {
            try
            {
                if (fileLists == null || fileLists.Count <= 1)
                {
                    return;
                }
                if (this._sortDescription != null && !string.IsNullOrEmpty(this._sortDescription.PropertyName))
                {
                    if (ListSortDirection.Ascending == this._sortDescription.Direction)
                    {
                        if ("update_time" == this._sortDescription.PropertyName)
                        {
                            this._fileListsMove = fileLists.OrderBy(x => x.update_time).ToList();
                        }
                        else if ("name" == this._sortDescription.PropertyName)
                        {
                            this._fileListsMove = fileLists.OrderBy(x => x.name).ToList();
                        }
                        else if ("size" == this._sortDescription.PropertyName)
                        {
                            this._fileListsMove = fileLists.OrderBy(x => x.size).ToList();
                        }
                    }
                    else
                    {
                        if ("update_time" == this._sortDescription.PropertyName)
                        {
                            this._fileListsMove = fileLists.OrderByDescending(x => x.update_time).ToList();
                        }
                        else if ("name" == this._sortDescription.PropertyName)
                        {
                            this._fileListsMove = fileLists.OrderByDescending(x => x.name).ToList();
                        }
                        else if ("size" == this._sortDescription.PropertyName)
                        {
                            this._fileListsMove = fileLists.OrderByDescending(x => x.size).ToList();
                        }
                    }
                }
                else
                {
                    this._fileListsMove = fileLists.OrderByDescending(x => x.update_time).OrderByDescending(x => x.type).ToList();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Recursive total size of the files
        /// </summary>
        /// <param name="fileLists">Current working file list(select)</param>
        /// <param name="filePath">File list corresponding path</param>
        /// <param name="objectNum">parent objectnum</param>
        /// <returns></returns>
        private long GetSumFileSize(List<FileListContent> fileLists, FilePath filePath, string objectNum)
        {
            long totalSize = 0;
            try
            {
                foreach (FileListContent item in fileLists)
                {
                    if (FileTypeEnum.file.ToString() == item.type)
                    {
                        totalSize += (long)item.size;
                    }
                    if (FileTypeEnum.dir.ToString() == item.type)
                    {
                        // GetPathData gives a folder shown at the root whose parent is another
                        // folder the path "/" with no numbers.
                        FilePath filePathNew = this.GetPathData(filePath, objectNum, item.type, item.parent_object_num);
                        PathViewModel pathView = new PathViewModel() { ParentPathData = filePathNew, ObjectNum = item.object_num, ObjectName = item.name };
                        FilelistResultModel filelistResult = APIFunc.GetFilelist(pathView, this._target, new FileListPageCondition(), FileScopeEnum.home.ToString(), "-1");
                        if (filelistResult != null)
                        {
                            if (filelistResult.access_status.success)
                            {
                                if (filelistResult.filelist != null && filelistResult.filelist.content != null && filelistResult.filelist.content.Count > 0)
                                {
                                    long subTotalSize = this.GetSumFileSize(filelistResult.filelist.content, filelistResult.path, item.object_num);
                                    if (subTotalSize == -1)
                                    {
                                        return -1;
                                    }
                                    else
                                    {
                                        totalSize += subTotalSize;
                                    }
                                }
                            }
                            else
                            {
                                LocalSetting.MainWind.Dispatcher.Invoke(new Action(() =>
                                {
                                    LocalSetting.ToastMessageShow(filelistResult.access_status.message, true);
                                }));
                                return -1;
                            }
                        }
                        else
                        {
                            LocalSetting.MainWind.Dispatcher.Invoke(new Action(() =>
                            {
                                LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_Error"), true);
                            }));
                            return -1;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
            return totalSize;
        }

        /// <summary>
        /// Downloads the items into destPath. The total size is computed recursively on a worker
        /// thread first; -1 means a listing failed and was already reported. The destination drive
        /// must have room for the total. The recursive download then runs on another worker thread.
        /// </summary>
        private async void DownloadFiles(List<FileListContent> fileLists, FilePath filePath, string objectNum, string destPath)
        {
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);
                CommonUtils.DoEvents();
                long totalSize = await Task.Factory.StartNew(() =>
                {
                    return this.GetSumFileSize(fileLists, filePath, objectNum);
                });
                if (totalSize == -1)
                {
                    return;
                }
                if (!LocalSetting.ISDiskSpaceSufficient(totalSize, destPath))
                {
                    LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_DiskSpace"), true);
                    return;
                }
                await Task.Factory.StartNew(() =>
                {
                    this.DownloadAllSubFiles(fileLists, filePath, objectNum, destPath);
                });
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
            finally
            {
                LocalSetting.CloseWaiting(tagShow);
            }
        }

        /// <summary>
        /// recursive download
        /// </summary>
        /// <param name="fileLists"></param>
        /// <param name="filePath">Refers to the path before objectnum and does not involve the path in objectnum</param>
        /// <param name="objectNum"></param>
        /// <param name="destPath"></param>
        private void DownloadAllSubFiles(List<FileListContent> fileLists, FilePath filePath, string objectNum, string destPath)
        {
            try
            {
                foreach (FileListContent item in fileLists)
                {
                    if (FileTypeEnum.file.ToString() == item.type)
                    {
                        LocalSetting.DownloadFile(item, item.name, filePath, this._target, destPath, "", "", null);
                    }
                    else if (FileTypeEnum.dir.ToString() == item.type)
                    {
                        FilePath filePathNew = this.GetPathData(filePath, objectNum, item.type, item.parent_object_num);
                        // The subdirectory path is built from the server's folder name, so it is
                        // checked before use.
                        string filePathNextLevel = Path.Combine(destPath, item.name);
                        if (!IsPathInsideFolder(destPath, filePathNextLevel))
                        {
                            LogUtil.Error(new InvalidOperationException("Folder name resolves outside the download folder: " + item.name));
                            continue;
                        }
                        FilelistResultModel filelistResult = APIFunc.GetFilelist(new PathViewModel() { ParentPathData = filePathNew, ObjectNum = item.object_num, ObjectName = item.name }, this._target, new FileListPageCondition(), FileScopeEnum.home.ToString(), "-1");
                        if (filelistResult != null && filelistResult.filelist != null && filelistResult.filelist.content != null && filelistResult.filelist.content.Count > 0)
                        {
                            this.DownloadAllSubFiles(filelistResult.filelist.content, filelistResult.path, item.object_num, filePathNextLevel);
                        }
                        else
                        {
                            //If there is no file in the folder, save the path while build the folder
                            CommonUtils.CreateDirectory(filePathNextLevel);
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
        /// Tells whether path lies inside baseDir after both are made absolute. A separator is
        /// appended to the base, so "C:\dl" does not accept "C:\dl2\x", while "C:\dl\x" passes. The
        /// comparison ignores case.
        /// </summary>
        private static bool IsPathInsideFolder(string baseDir, string path)
        {
            string fullBase = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// recursive downloadoffline
        /// </summary>
        /// <param name="fileLists"></param>
        /// <param name="filePath"></param>
        /// <param name="folderKey"></param>
        private async void DownloadOfflineFiles(List<FileListContent> fileLists, FilePath filePath, int folderKey)
        {
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);
                LocalSetting.ShowContentCover();
                CommonUtils.DoEvents();
                // Starting values for the root offline folder. The root's key, written as text,
                // equals RootObjectNum.
                string localPathNum = LocalSetting.RootObjectNum;
                string localPathName = "/";
                // First judgment for the root directory
                if (folderKey.ToString() != LocalSetting.RootObjectNum)
                {
                    //Not a root directory,get the db path from folderkey
                    DataTable dataTable = SQLiteUtil.GetTbOfflineFile(folderKey, LocalSetting.OfflineKeyUser, -1, "", "", "", "", 0, 0);
                    if (dataTable != null && dataTable.Rows.Count > 0)
                    {
                        localPathNum = dataTable.Rows[0]["local_path_num"].ToString() + "," + dataTable.Rows[0]["key_file"].ToString();
                        localPathName = dataTable.Rows[0]["local_path_name"].ToString() + dataTable.Rows[0]["local_name"].ToString() + "/";
                    }
                    else
                    {
                        // The offline folder vanished, so the offline root node is collapsed and
                        // expanded again to show the current state.
                        LocalSetting.MainWind.Dispatcher.Invoke(new Action(() =>
                        {
                            LocalSetting.MainWind.tvi_Offline.IsExpanded = false;
                            LocalSetting.MainWind.tvi_Offline.IsExpanded = true;
                        }));
                        return;
                    }
                }
                FilePath filePathOnline = new FilePath();
                filePathOnline.path_num = new string[] { };
                filePathOnline.path_name = "";
                string divObjectNum = "";
                // In search mode the server path stays empty. Otherwise a one-number path is the
                // root, and that number is used to resolve folders shown at the root.
                if (!this._isSearching)
                {
                    filePathOnline.path_num = filePath?.path_num;
                    filePathOnline.path_name = filePath?.path_name;
                    //Divided numbers are used to supplement the remaining folder number
                    if (filePathOnline.path_num != null && filePathOnline.path_num.Length == 1)
                    {
                        divObjectNum = filePathOnline.path_num[0];
                    }


                }
                // -1 from the sum means a listing failed and its message was already shown.
                long totalSize = await Task.Factory.StartNew(() =>
                {
                    return this.GetSumFileSize(fileLists, filePathOnline, divObjectNum);
                });
                if (totalSize == -1)
                {
                    return;
                }
                if (!LocalSetting.ISCacheDiskSpaceSufficient(totalSize))
                {
                    LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_DiskSpace"), true);
                    return;
                }
                await Task.Factory.StartNew(() =>
                {
                    //If it is a file, send a download file. If it is a folder, keep looping.
                    this.DownloadOfflineSubFiles(fileLists, filePath, folderKey, localPathNum, localPathName);
                });
                //Refresh Offline menu
                LocalSetting.MainWind.Dispatcher.Invoke(new Action(() =>
                {
                    LocalSetting.MainWind.TryRefreshOfflineItem(LocalSetting.MainWind.tvi_Offline, folderKey.ToString());
                }));
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
            finally
            {
                LocalSetting.CloseWaiting(tagShow);
                LocalSetting.CloseContentCover();
            }
        }

        /// <summary>
        /// recursive downloadoffline
        /// </summary>
        /// <param name="fileLists"></param>
        /// <param name="filePath"></param>
        /// <param name="folderKey"></param>
        private void DownloadOfflineSubFiles(List<FileListContent> fileLists, FilePath filePath, int folderKey, string localPathNum, string localPathName)
        {
            try
            {
                FilePath filePathOnline = new FilePath();
                filePathOnline.path_num = new string[] { };
                filePathOnline.path_name = "";
                string path_num = "";
                string path_name = "";
                // Outside search mode the server path is stored with each record, its numbers
                // joined by commas.
                if (!this._isSearching)
                {
                    filePathOnline.path_num = filePath?.path_num;
                    filePathOnline.path_name = filePath?.path_name;
                    if (filePathOnline.path_num != null)
                    {
                        path_num = string.Join(",", filePathOnline.path_num);
                    }
                    path_name = filePathOnline.path_name;
                }
                foreach (FileListContent item in fileLists)
                {
                    OfflineFileInfoModel offlineFileInfoModel = null;
                    int offlineFileInfoKey;
                    // Only files can carry a reused record key, set by the conflict check in
                    // Lv_file_PreviewMouseMove.
                    if (FileTypeEnum.file.ToString() == item.type && !string.IsNullOrEmpty(item.EditFileName) && int.TryParse(item.EditFileName, out offlineFileInfoKey))
                    {
                        DataTable dataTable = SQLiteUtil.GetTbOfflineFile(offlineFileInfoKey, LocalSetting.OfflineKeyUser, -1, "", "", "", "", 0, 0);
                        if (dataTable != null && dataTable.Rows.Count > 0)
                        {
                            offlineFileInfoModel = SQLiteUtil.GetOfflineFileInfoModel(dataTable.Rows[0]);
                        }
                    }
                    if (offlineFileInfoModel == null)
                    {
                        offlineFileInfoModel = LocalSetting.GetNewOfflineFileInfoModel(int.Parse(LocalSetting.NewFileObj), folderKey);
                        offlineFileInfoModel.local_name = item.name;
                    }
                    // Every record, reused or new, takes the current local location and the item's
                    // current server data.
                    offlineFileInfoModel.local_path_num = localPathNum;
                    offlineFileInfoModel.local_path_name = localPathName;
                    offlineFileInfoModel.local_update_time = item.update_time;
                    offlineFileInfoModel.local_size = (long)item.size;
                    offlineFileInfoModel.download_time = CommonUtils.GetNowString();
                    offlineFileInfoModel.name = item.name;
                    offlineFileInfoModel.object_num = item.object_num;
                    offlineFileInfoModel.type = item.type;
                    offlineFileInfoModel.size = (long)item.size;
                    offlineFileInfoModel.update_time = item.update_time;
                    offlineFileInfoModel.access = item.access.ToString();
                    offlineFileInfoModel.extension = item.extension;
                    offlineFileInfoModel.picture_thumbnail = item.picture_thumbnail;
                    offlineFileInfoModel.scope = item.scope;
                    offlineFileInfoModel.parent_object_num = item.parent_object_num;
                    offlineFileInfoModel.video_preview_flag = item.video_preview_flag;
                    offlineFileInfoModel.from_user_num = item.from_user_num;
                    offlineFileInfoModel.from_user_name = item.from_user_name;
                    offlineFileInfoModel.share_flag = item.share_flag;
                    offlineFileInfoModel.path_num = path_num;
                    offlineFileInfoModel.path_name = path_name;
                    if (FileTypeEnum.file.ToString() == item.type)
                    {
                        //further downwards
                        string offlineFolderPath = LocalSetting.GetOfflineFullPath(localPathName, string.Format("{0}", ""));
                        //Download files
                        LocalSetting.DownloadFile(item, item.name, filePathOnline, this._target, offlineFolderPath,"","", offlineFileInfoModel);
                    }
                    if (FileTypeEnum.dir.ToString() == item.type)
                    {
                        FilePath filePathDir = filePathOnline;
                        // For folders at the root, GetPathData may change the listing path to "/"
                        // with no numbers.
                        if (filePathOnline.path_num != null && filePathOnline.path_num.Length == 1)
                        {
                            filePathDir = this.GetPathData(filePath, filePathOnline.path_num[0], item.type, item.parent_object_num);
                        }
                        FilelistRequestModel filelistRequest = new FilelistRequestModel()
                        {
                            target = this._target,
                            path_num = filePathDir.path_num,
                            path_name = filePathDir.path_name,
                            object_num = item.object_num,
                            object_name = item.name,
                            branch = FileScopeEnum.home.ToString(),
                            need_thumbnail = true,
                            show_path_num = filePathDir.path_num,
                            show_path_name = filePathDir.path_name,
                            rows = 0
                        };
                        FilelistResultModel filelistResult = APIFunc.GetFilelist(filelistRequest);
                        if (filelistResult != null)
                        {
                            if (filelistResult.access_status.success)
                            {
                                //create
                                DataTable dataTable = this.CreateOfflineFolder(offlineFileInfoModel);
                                // The row read back after the insert supplies the new folder's key
                                // and its local path for the level below.
                                if (dataTable != null && dataTable.Rows.Count > 0)
                                {
                                    int folderKeyNew = int.Parse(dataTable.Rows[0]["key_file"].ToString());
                                    string localPathNumNew = dataTable.Rows[0]["local_path_num"].ToString() + "," + dataTable.Rows[0]["key_file"].ToString();
                                    string localPathNameNew = dataTable.Rows[0]["local_path_name"].ToString() + dataTable.Rows[0]["local_name"].ToString() + "/";
                                    //Successful creation
                                    if (folderKeyNew > 0 && filelistResult.filelist != null && filelistResult.filelist.content != null && filelistResult.filelist.content.Count > 0)
                                    {
                                        // Recursion happens only when the folder got a positive
                                        // key and has content. An empty folder keeps just its
                                        // directory and record.
                                        this.DownloadOfflineSubFiles(filelistResult.filelist.content, filelistResult.path, folderKeyNew, localPathNumNew, localPathNameNew);
                                    }
                                }
                            }
                            else
                            {
                                // The message is shown through this page's dispatcher because this
                                // method runs on a worker thread.
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    LocalSetting.ToastMessageShow(filelistResult.access_status.message, true);
                                }));
                                return;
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
        /// Creates the offline folder on disk when missing, inserts its record, and reads the
        /// inserted row back by parent key, local path, name and type, so the caller learns the new
        /// key. Returns null when the directory could not be created, the insert changed no rows,
        /// or an exception was logged.
        /// </summary>
        private DataTable CreateOfflineFolder(OfflineFileInfoModel offlineFileInfo)
        {
            DataTable dataTable = null;
            try
            {
                bool bIsExists = false;
                string offlineFolderPath = LocalSetting.GetOfflineFullPath(offlineFileInfo.local_path_name, offlineFileInfo.local_name);
                if (!Directory.Exists(offlineFolderPath))
                {
                    try
                    {
                        Directory.CreateDirectory(offlineFolderPath);
                        bIsExists = true;
                    }
                    catch (Exception ex)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            LocalSetting.ToastMessageShow(ex.Message, true);
                        }));
                    }
                }
                else
                {
                    bIsExists = true;
                }
                //Sqlite database
                if (bIsExists && SQLiteUtil.InsertTbOfflineFile(offlineFileInfo) > 0)
                {
                    dataTable = SQLiteUtil.GetTbOfflineFile(-1, LocalSetting.OfflineKeyUser, offlineFileInfo.parent_key,
                            offlineFileInfo.local_path_num, offlineFileInfo.local_path_name, offlineFileInfo.local_name, offlineFileInfo.type, 0, 0);
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
            return dataTable;
        }

        /// <summary>
        /// Handles drops on the list; nothing is accepted in search mode. Dropping the temp file of
        /// a drag from this list, or an item list dragged inside the application, is a move. Other
        /// dropped files are an upload into the current folder, refused at the root or in a
        /// read-only folder. finally stops the watcher and deletes the temp file.
        /// </summary>
        private void Lv_file_Drop(object sender, DragEventArgs e)
        {
            try
            {
                if (this._isSearching)
                {
                    return;
                }
                bool isChange = false;

                //When dragging in exporer or watched directory
                string[] filesDrop = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (filesDrop != null)
                {
                    if (filesDrop.Length > 0)
                    {
                        // Exactly one dropped path equal to this list's own temp file means the
                        // drag started here.
                        if (!string.IsNullOrEmpty(this._dragFileTemp) && filesDrop.Length == 1 && filesDrop[0] == this._dragFileTemp && this._fileListsMove.Count > 0)
                        {
                            isChange = true;
                        }
                        else
                        {
                            //File upload prompt
                            if (LocalSetting.RootObjectNum == this._fileView.ObjectNum)
                            {
                                LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_FirstLevel_ForbidUpload"), true);
                                return;
                            }
                            if ((int)AccessEnum.ReadOnly == this._fileView.Access)
                            {
                                LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_ReadOnly_ForbidUpload"), true);
                                return;
                            }
                            // when extrac zip from zip, file system show as this.
                            if (filesDrop.Length == 1)
                            {
                                string temp = Path.Combine(LocalSetting.LocalFileCache, LocalSetting.DownloadTempDir);
                                string dir = Path.GetDirectoryName(filesDrop[0]);
                                // A single file sitting in this application's download temp folder
                                // with the fixed prefix and suffix is a temp drag file not started
                                // by this list. It is answered with Link so nothing is uploaded or
                                // downloaded.
                                if (temp == dir)
                                {
                                    string filename = Path.GetFileName(filesDrop[0]);
                                    if (filename.StartsWith("tordaza_") && filename.EndsWith("_download.tmp"))
                                    {
                                        e.Effects = DragDropEffects.Link;
                                        return;
                                    }
                                }
                            }
                            // The main window is activated before the upload window opens.
                            LocalSetting.MainWind.Activate();
                            this.UploadFile(filesDrop);
                        }
                    }
                }
                //Drag within programs
                else if (e.Data.GetData(typeof(List<FileListContent>)) is List<FileListContent> fileLists)
                {
                    isChange = true;
                }

                if (isChange)
                {
                    // Link tells DoDragDrop in Lv_file_PreviewMouseMove that the drop was handled
                    // here, so it skips the download.
                    e.Effects = DragDropEffects.Link;
                    // Moving is not done at the root; the rows are only redrawn.
                    if (LocalSetting.RootObjectNum == this._fileView.ObjectNum)
                    {
                        this.lv_file.Items.Refresh();
                        return;
                    }
                    //For a drag uploaded file, the uploaded location is determined by the drag location
                    Point pp = e.GetPosition(this.lv_file);
                    HitTestResult result = VisualTreeHelper.HitTest(this.lv_file, pp);
                    if (result != null)
                    {
                        ListViewItem listViewItem = CommonUtils.FindVisualParent<ListViewItem>(result.VisualHit);
                        if (listViewItem != null)
                        {
                            FileListContent file = listViewItem.DataContext as FileListContent;
                            if (file != null)
                            {
                                // The drop target must be a folder that is not one of the dragged
                                // items. Anywhere else the move is dropped and the rows are
                                // redrawn.
                                if (file.type == FileTypeEnum.dir.ToString() && !this._fileListsMove.Contains(file))
                                {
                                    // The destination extends the current path by the target
                                    // folder. Example: [R,A] with "/a/" and folder B named "b"
                                    // gives [R,A,B] with "/a/b/".
                                    List<string> pathNumTemp = this._fileView.PathData.path_num.ToList();
                                    pathNumTemp.Add(file.object_num);
                                    string pathNameTemp = this._fileView.PathData.path_name + file.name + "/";
                                    this.MoveFile(this._fileListsMove.ToList(), pathNumTemp.ToArray(), pathNameTemp);
                                    return;
                                }
                            }
                        }
                    }
                    this.lv_file.Items.Refresh();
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
                    FileDDWatcher.Instance.StopWatcher();
                    if (!string.IsNullOrEmpty(this._dragFileTemp))
                    {
                        CommonUtils.DeleteFile(this._dragFileTemp);
                    }
                }
                catch { }
                this._dragFileTemp = "";
            }
        }

        /// <summary>
        /// Moves the items from the current folder to the given path with a "PUT" request. Success
        /// empties the clipboard, reloads the list and shows the moved toast. Failure shows the
        /// server message.
        /// </summary>
        private async void MoveFile(List<FileListContent> fileListMove, string[] targetPathNum, string targetPathName)
        {
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);
                FilesFoldersPathParameters filesFoldersPath = new FilesFoldersPathParameters
                {
                    target = this._target,
                    path_num = this._fileView.PathData.path_num,
                    path_name = this._fileView.PathData.path_name,
                    to_path_num = targetPathNum,
                    to_path_name = targetPathName,
                    file_list = new List<CommonFileInfo>()
                };
                foreach (FileListContent item in fileListMove)
                {
                    CommonFileInfo fileInfo = new CommonFileInfo()
                    {
                        object_num = item.object_num,
                        object_name = item.name,
                        type = item.type
                    };
                    filesFoldersPath.file_list.Add(fileInfo);
                }
                ResultAccessStatus moveFileResult = await Task.Factory.StartNew(() =>
                {
                    return APIFunc.FilesFoldersCopyMove(filesFoldersPath, "PUT");
                });
                if (moveFileResult != null)
                {
                    if (moveFileResult.access_status.success)
                    {
                        //Clear the process of clipboard
                        this._fileView.FilesFoldersCopyMove = new FilesFoldersPathParameters();
                        this.RefreshClick(null);
                        LocalSetting.ToastMessageShow(this.FindResource("Msg_Moved").ToString());
                    }
                    else
                    {
                        LocalSetting.ToastMessageShow(moveFileResult.access_status.message, true);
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
        /// Opens the upload window for dropped files in the Waiting state, through the dispatcher
        /// from a pool thread, so it runs after the drop handler has returned. The folder is
        /// reloaded after the window closes.
        /// </summary>
        private async void UploadFile(string[] filesDrop)
        {
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);
                PathViewModel pathView = new PathViewModel()
                {
                    PathData = this._fileView.PathData,
                    ObjectNum = this._fileView.ObjectNum,
                    ObjectName = this._fileView.ObjectName
                };
                await Task.Factory.StartNew(() =>
                {
                    // Upload a secondary dialog 
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        FilesUploadWin filesUploadWin = new FilesUploadWin(filesDrop, pathView, this._target, (int)UploadEnum.Waiting);
                        filesUploadWin.ShowDialog();
                        //Upload results refresh to current directory
                        this.RefreshClick(null);
                    }));
                });
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }
            finally
            {
                LocalSetting.CloseWaiting(tagShow);
            }
        }

        /// <summary>
        /// During a drag that started in this list, a folder row that is not itself being dragged
        /// is highlighted as a drop target. Any exception sets the effect to None and marks the
        /// event handled.
        /// </summary>
        private void ListViewItem_PreviewDragEnter(object sender, DragEventArgs e)
        {
            try
            {
                if (this._isSearching || e == null || DragDropEffects.None == e.Effects)
                {
                    return;
                }
                string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (files != null && files.Length > 0 && files.Length == 1 && files[0] == this._dragFileTemp && this._fileListsMove.Count > 0)
                {
                    ListViewItem currentItem = sender as ListViewItem;
                    FileListContent file = currentItem.DataContext as FileListContent;
                    if (file != null)
                    {
                        if (file.type == FileTypeEnum.dir.ToString() && !this._fileListsMove.Contains(file))
                        {
                            currentItem.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1F26A0DA"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;
                }
                catch
                {
                }
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Removes the highlight set on drag enter, under the same conditions.
        /// </summary>
        private void ListViewItem_PreviewDragLeave(object sender, DragEventArgs e)
        {
            try
            {
                if (this._isSearching || e == null || DragDropEffects.None == e.Effects)
                {
                    return;
                }
                string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (files != null && files.Length > 0 && files.Length == 1 && files[0] == this._dragFileTemp && this._fileListsMove.Count > 0)
                {
                    ListViewItem currentItem = sender as ListViewItem;
                    FileListContent file = currentItem.DataContext as FileListContent;
                    if (file != null)
                    {
                        if (file.type == FileTypeEnum.dir.ToString() && !this._fileListsMove.Contains(file))
                        {
                            currentItem.Background = new SolidColorBrush(Colors.Transparent);
                        }
                    }
                }
            }
            catch
            {
                try
                {
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Reads the dropped paths and the first path's directory. Any exception while doing so
        /// sets the effect to None and marks the event handled.
        /// </summary>
        private void Lv_file_PreviewDragEnter(object sender, DragEventArgs e)
        {
            try
            {
                if (this._isSearching || e == null || DragDropEffects.None == e.Effects)
                {
                    return;
                }
                string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (files != null && files.Length > 0)
                {
                    var temp = Path.GetDirectoryName(files[0]);
                }
            }
            catch (Exception ex)
            {
                try
                {
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;
                }
                catch
                {
                }
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Same probe on every drag-over. A failure refuses the drop with effect None.
        /// </summary>
        private void Lv_file_PreviewDragOver(object sender, DragEventArgs e)
        {
            try
            {
                try
                {
                    string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
                    if (files != null && files.Length > 0)
                    {
                        var temp = Path.GetDirectoryName(files[0]);
                    }
                }
                catch
                {
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Node of the back/forward history. InitNavRecord links new nodes after the current one,
        /// and BackClick and ForwardClick move along PreNode and NextNode.
        /// </summary>
        public class DoublyLinkedListPathNode
        {
            public PathViewModel PathView { get; set; }

            public DoublyLinkedListPathNode PreNode { get; set; }

            public DoublyLinkedListPathNode NextNode { get; set; }
        }
    }
}
