/*
 * Shows the contents of one remote folder scope in a WPF list page and carries out the user's file
 * actions against the server through APIFunc calls run on worker tasks. InitViewData loads a
 * folder, fills _fileView.FileListData, rebuilds the breadcrumb buttons, records back/forward
 * history in a chain of DoublyLinkedListPathNode objects and refreshes the matching node in the
 * main window's folder tree. Search and SearchMore replace that listing with paged results and set
 * _isSearching, which the context menu, paste, drag and drop all check. Copy and Move only store a
 * pending request in _fileView, and Paste sends it to whatever folder is open at that moment.
 * Dragging rows either moves them onto a folder row, downloads them where a placeholder temp file
 * lands outside the app, or stores them in an offline folder recorded in SQLite.
 */
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json;
using Prism.Commands;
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
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace TordaZa.View.PageView
{
    /// <summary>
    /// MyFolderPage.xaml 的交互逻辑
    /// </summary>
    public partial class MyFolderPage : Page
    {
        /// <summary>
        /// Bound as the page's DataContext and used by almost every handler: it holds the identity
        /// and path of the folder on screen, the FileListData collection behind lv_file, and the
        /// pending copy or move (FilesFoldersCopyMove plus CopyOrMove, "POST" for copy and "PUT"
        /// for move) that PasteClick later sends. It is public, so other code can read or replace
        /// it.
        /// </summary>
        public FileViewModel _fileView = new FileViewModel();
        /// <summary>
        /// Folder most recently asked for; back, forward, home, refresh, breadcrumb and open all
        /// replace it before calling InitViewData, and Page_Loaded starts from the one passed to
        /// the constructor.
        /// </summary>
        private PathViewModel _pathView = new PathViewModel();
        /// <summary>
        /// Name of the FileScopeEnum member picked by the constructor's fileType, sent as target or
        /// scope on every server call this page makes.
        /// </summary>
        private string _target;
        /// <summary>
        /// Public flag that the page sets to false while it changes IsSelected or IsExpanded on
        /// main window tree nodes and back to true right after; code outside the page can read it
        /// during those changes.
        /// </summary>
        public bool _isRefresh = true;
        /// <summary>
        /// Current entry of the back/forward history; its PathView is also what InitViewData
        /// restores into _fileView when a folder fails to load.
        /// </summary>
        private DoublyLinkedListPathNode _curPathNode;
        /// <summary>
        /// True while lv_file shows search results instead of a folder. Search sets it;
        /// InitViewData, RefreshClick, HomeClick and Page_Loaded clear it. While true, paste is
        /// refused, most menu items are disabled, drag and drop are ignored, downloads get an empty
        /// parent path, and scrolling to the bottom loads the next result page.
        /// </summary>
        private bool _isSearching;
        /// <summary>
        /// Criteria of the running search. Search fills it from the header fields, and each
        /// response's cursor is written back so SearchMore asks for the following page with the
        /// same keyword, extension and type.
        /// </summary>
        private SearchCondition _searchCondition;
        /// <summary>
        /// Item count of the last search page; zero makes SearchMore return without a request.
        /// </summary>
        private int _lastSearchCount;
        /// <summary>
        /// Rows taken by the current drag, without the new-folder placeholder and in the list's
        /// sort order; the drop handlers use it to recognise an internal drag, to skip folder rows
        /// that are themselves being dragged, and as the list to move, download or store offline.
        /// </summary>
        private List<FileListContent> _fileListsMove = new List<FileListContent>();
        /// <summary>
        /// Stops Lv_file_PreviewMouseMove from starting a second drag while DragDrop.DoDragDrop,
        /// which does not return until the drop ends, is still running for the first one.
        /// </summary>
        private bool _isDragMoving;
        /// <summary>
        /// Set while CreateFolderView or RenameFileView waits for the server; a second call during
        /// that time returns at once instead of sending a second request.
        /// </summary>
        private bool _isOperating;
        /// <summary>
        /// Full path of the placeholder file offered by the drag in progress, or empty when there
        /// is none. Drop and drag-enter handlers compare a dropped path with it to tell this page's
        /// own drag from files coming from outside.
        /// </summary>
        private string _dragFileTemp = "";
        /// <summary>
        /// Header of the column sorted last; clicking it again flips the direction, clicking
        /// another header starts ascending and clears this header's arrow.
        /// </summary>
        private GridViewColumnHeader _lastHeaderClicked;
        /// <summary>
        /// Direction applied on the last header click, flipped when the same header is clicked
        /// again.
        /// </summary>
        private ListSortDirection _lastDirection;
        /// <summary>
        /// Last sort applied to the list view; SortFileListsMove reads it so dragged rows keep the
        /// order the user sees. Its PropertyName stays null until a header is clicked, which
        /// selects the default drag order.
        /// </summary>
        private SortDescription _sortDescription;
        /// <summary>
        /// Ticks tag of the newest InitViewData call. Each call stores its own tag here before
        /// awaiting the server, and a call that finds a different tag after the await drops its
        /// result because a later load has started.
        /// </summary>
        private string _refreshTicks = "";
        /// <summary>
        /// ObjectNum of the folder InitViewData is loading, empty when no load is running. A second
        /// request for the same folder during that time is ignored, and the new-folder editor does
        /// not submit while it is set.
        /// </summary>
        private string _refreshNum = "";

        /// <summary>
        /// Builds the page for one scope and one starting folder. InitCommand runs after
        /// InitializeComponent because it touches nav_Head and lv_file, and before DataContext is
        /// set, so the commands are in place when _fileView becomes the DataContext. The folder
        /// itself is not loaded here; Page_Loaded does that.
        /// </summary>
        public MyFolderPage(PathViewModel pathView, int fileType)
        {
            InitializeComponent();
            // Enum.GetName returns the member name for the numeric value, so the value of
            // FileScopeEnum.home gives "home"; a value with no member gives null.
            _target = Enum.GetName(typeof(FileScopeEnum), fileType);
            _isSearching = false;

            _pathView = pathView;
            InitCommand();
            DataContext = _fileView;
        }

        #region Page Init
        /// <summary>
        /// Looks a key up in the page's resources; FindResource throws when the key is missing, and
        /// that case returns an empty string instead.
        /// </summary>
        private string GetLangResource(string langKey)
        {
            try
            {
                return FindResource(langKey).ToString();
            }
            catch { }
            return "";
        }

        /// <summary>
        /// Starts the page at its first folder. The root goes through HomeClick, which also starts
        /// a new history; any other folder gets a one-entry history here, is loaded without
        /// recording, and both history buttons are disabled. Errors are only logged.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // HomeClick compares its argument with the root number to decide that history must
                // be reset, which is why the root number itself is passed.
                if (LocalSetting.RootObjectNum.Equals(_pathView.ObjectNum))
                {
                    HomeClick(LocalSetting.RootObjectNum);
                }
                else
                {
                    _isSearching = false;
                    nav_Head.txt_Search.Text = "";
                    nav_Head.ClearPathBtn();
                    nav_Head.btn_PathCopy.Visibility = Visibility.Hidden;
                    _curPathNode = new DoublyLinkedListPathNode
                    {
                        PathView = _pathView
                    };
                    // Loaded without recording because the new history node already holds this
                    // folder.
                    InitViewData(_pathView, false);
                    nav_Head.btn_Back.IsEnabled = false;
                    nav_Head.btn_Forward.IsEnabled = false;
                }
                // Lets the list receive drops for uploads and moves; Lv_file_Drop handles them.
                lv_file.AllowDrop = true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Loads one folder into the page: marks it in progress, fetches its listing on a worker
        /// task and, if this is still the newest request, replaces FileListData, updates breadcrumb
        /// and history and refreshes the tree node. On a server error it puts _fileView back to the
        /// current history entry and may offer to delete a broken shortcut. isRecordPath decides
        /// whether a successful load adds a history entry. It runs synchronously in its caller up
        /// to the first await, so _fileView already names the new folder when the call returns.
        /// </summary>
        public async void InitViewData(PathViewModel pathView, bool isRecordPath)
        {
            // Ignores a request for the folder that is already loading; _refreshNum is set just
            // below and cleared in finally. For example a second refresh of folder "12" while "12"
            // is still loading returns here, while a request for "13" goes ahead.
            if (!String.IsNullOrEmpty(_refreshNum) && pathView != null && _refreshNum == pathView.ObjectNum)
            {
                //刷新事件 重复触发判断
                return;
            }
            _refreshNum = pathView.ObjectNum;
            _isSearching = false;
            // The tag keys the waiting indicator, so finally closes only this call's one, and
            // stored in _refreshTicks it lets a newer call mark this one as stale.
            string tagShow = DateTime.Now.Ticks.ToString();
            _refreshTicks = tagShow;
            try
            {
                LocalSetting.ShowWaiting(tagShow);
                // The rows are about to be replaced, so the select-all box must not stay checked.
                CkbAll_UnChecked();
                this.Dispatcher.Invoke(() =>
                {
                    this.nav_Head.txt_Search.Text = ""; //清除查询条件
                    this.nav_Head.txt_SearchExtension.Text = "";
                });
                // _fileView is pointed at the new folder before the request, so code that runs
                // while it is pending, such as the tree selection in PathNavigation, already sees
                // the new ObjectNum; the failure branch restores it from _curPathNode.
                _fileView.ParentPathData = pathView.ParentPathData;
                _fileView.ObjectNum = pathView.ObjectNum;
                _fileView.ObjectName = pathView.ObjectName;
                _fileView.Type = pathView.Type;

                string objectNumStr = "";
                string branch = "";
                // Shortcuts are listed with branch "shortcut"; folders and the root send an empty
                // branch.
                if (FileTypeEnum.shortcut.ToString().Equals(pathView.Type))
                {
                    branch = pathView.Type;
                }

                //children数据
                FilelistResultModel filelistResult = await Task.Factory.StartNew(() =>
                {
                    return APIFunc.GetFilelist(pathView, _target, new FileListPageCondition(), branch, "-1");
                });

                // A null result or a missing access_status skips every update; only the finally
                // block runs.
                if (filelistResult != null && filelistResult.access_status != null)
                {
                    if (filelistResult.access_status.success)
                    {
                        // Example: folder A is requested with tag 100 and then folder B with tag
                        // 200; if A's answer arrives after B started, _refreshTicks is 200, so A's
                        // listing is thrown away instead of overwriting B's.
                        if (_refreshTicks != tagShow)
                        {
                            //非插入最后数据，退出
                            return;
                        }

                        // The rows are cleared and refilled in the same collection, and the path
                        // returned by the server replaces the requested one in both _fileView and
                        // the request's view model.
                        _fileView.FileListData.Clear();
                        _fileView.PathData = filelistResult.path;
                        pathView.PathData = filelistResult.path;

                        // The parent entry carries the access value of this folder, stored on
                        // _fileView and later passed on by OpenClick.
                        if (filelistResult.parent != null)
                        {
                            _fileView.Access = filelistResult.parent.access;
                        }
                        if (filelistResult.filelist != null &&
                            filelistResult.filelist.content != null
                            && filelistResult.filelist.content.Count > 0)
                        {
                            // Per row: files get a readable size text and other types an empty
                            // one; a video preview flag of "1" forces picture_thumbnail to "1";
                            // rows whose virus_result is the Checking value are collected into a
                            // comma list such as "31,32,40" for polling.
                            foreach (FileListContent fileListContent in filelistResult.filelist.content)
                            {
                                if (FileTypeEnum.file.ToString() == fileListContent.type)
                                {
                                    fileListContent.SizeShow = CommonUtils.FileSizeConvert(fileListContent.size);
                                }
                                else
                                {
                                    fileListContent.SizeShow = "";
                                }
                                if ("1" == fileListContent.video_preview_flag)
                                {
                                    fileListContent.picture_thumbnail = "1";
                                }
                                _fileView.FileListData.Add(fileListContent);
                                if (((int)VirusResultEnum.Checking).ToString() == fileListContent.virus_result)
                                {
                                    objectNumStr += string.IsNullOrEmpty(objectNumStr) ? fileListContent.object_num : "," + fileListContent.object_num;
                                }
                            }
                        }
                        // Reassigning ItemsSource here also covers the first load, when lv_file
                        // has no source yet.
                        lv_file.ItemsSource = _fileView.FileListData;

                        // Brings the first row of the new listing into view.
                        ScrollIntoTop();
                        if (!string.IsNullOrEmpty(objectNumStr))
                        {
                            // Polling sleeps between requests, so it runs on its own task and is
                            // not awaited; the load finishes without waiting for the checks.
                            Task.Factory.StartNew(() =>
                            {
                                CheckVirus(objectNumStr);
                            });
                        }
                        // Breadcrumb and history need the returned path; without it both stay as
                        // they were. History is recorded only for navigations that asked for it.
                        if (_fileView.PathData != null && _fileView.PathData.path_num != null)
                        {
                            InitPathView(_fileView.PathData.path_num.ToList(), _fileView.PathData.path_name);
                            //挿入最后数据，并且可以被记录的clicked path
                            if (isRecordPath)
                            {
                                // Recorded after the breadcrumb is rebuilt, and it also sets the
                                // back and forward buttons for the folder now shown.
                                InitNavRecord(pathView);
                            }
                        }

                        // Re-expands or re-collapses the main window tree node for the folder just
                        // loaded; see TryRefresh for the root and non-root cases.
                        this.Dispatcher.Invoke(() =>
                        {
                            //树形结构刷新
                            TryRefresh(LocalSetting.MainWind.tvi_MyFolder, _fileView.ObjectNum);
                        });
                    }
                    else
                    {
                        // Taken before the restore below, because it is the number of the folder
                        // that failed and the node to drop from the tree.
                        string pathObjectNum = _fileView.ObjectNum;

                        // The requested folder could not be shown, so _fileView goes back to the
                        // folder of the current history entry.
                        _fileView.ParentPathData = _curPathNode.PathView.ParentPathData;
                        _fileView.PathData = _curPathNode.PathView.PathData;
                        _fileView.ObjectNum = _curPathNode.PathView.ObjectNum;
                        _fileView.ObjectName = _curPathNode.PathView.ObjectName;
                        _fileView.Type = _curPathNode.PathView.Type;

                        // The numeric error code is mapped to a PathNotExistEnum name;
                        // Enum.GetName returns null for codes outside that enum, which leads to
                        // the plain toast at the end.
                        string errorName = Enum.GetName(typeof(WebAPIHelper.PathNotExistEnum), (int)filelistResult.access_status.code.Value);
                        if (!string.IsNullOrEmpty(errorName))
                        {
                            // A shortcut whose target can no longer be reached gets a prompt to
                            // delete the shortcut instead of the usual toast and tree update.
                            if (errorName == WebAPIHelper.PathNotExistEnum.ShortcutNoPath.ToString())
                            {
                                //快捷方式访问权限已取消，是否要删除此快捷方式？
                                if (FileTypeEnum.shortcut.ToString().Equals(pathView.Type))
                                {
                                    // The prompt is queued from a worker task onto this page's
                                    // Dispatcher, so it opens only after this method has returned
                                    // and its finally block has closed the waiting indicator and
                                    // cleared _refreshNum.
                                    Task.Factory.StartNew(() =>
                                    {
                                        this.Dispatcher.Invoke(() =>
                                        {
                                            DeleteShortcutComplete(filelistResult.access_status.message, pathView);
                                        });
                                    });
                                    return;
                                }
                            }
                            // Other path errors show the server message and remove the failed
                            // folder's node from the folder tree.
                            LocalSetting.ToastMessageShow(filelistResult.access_status.message, true);

                            this.Dispatcher.Invoke(() =>
                            {
                                LocalSetting.MainWind.TreeViewItemDelete(LocalSetting.MainWind.tvi_MyFolder, pathObjectNum, false);
                            });
                        }
                        else
                        {
                            LocalSetting.ToastMessageShow(filelistResult.access_status.message, true);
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
                // Cleared in every outcome so the same folder can be requested again.
                _refreshNum = "";
                LocalSetting.CloseWaiting(tagShow);
            }
        }

        /// <summary>
        /// Asks whether to delete a shortcut whose target is gone and, if confirmed, removes it
        /// from its parent folder with branch "shortcut". The listing is then reloaded from
        /// _fileView whether or not the server call succeeded; by then _fileView names the folder
        /// restored from history.
        /// </summary>
        private async void DeleteShortcutComplete(string deleteMsg, PathViewModel pathView)
        {
            try
            {
                // The dialog shows the server's message with a Delete button label; only a true
                // DialogResult continues.
                MessageBoxCustomWin deleteConfirmWin = new MessageBoxCustomWin(LocalSetting.MainWind, deleteMsg, "", MessageBoxButtonEnum.None, LocalSetting.GetLanguageResources("Btn_Delete"), "");
                if (true == deleteConfirmWin.ShowDialog())
                {
                    string tagShow = DateTime.Now.Ticks.ToString();
                    try
                    {
                        LocalSetting.ShowWaiting(tagShow);

                        // The shortcut is addressed through its parent folder's path; ?. leaves
                        // the path fields null when no parent path is known.
                        RemoveFilesFoldersRequestModel removeFilesFoldersRequest = new RemoveFilesFoldersRequestModel()
                        {
                            target = _target,
                            path_num = pathView.ParentPathData?.path_num,
                            path_name = pathView.ParentPathData?.path_name,
                            branch = FileTypeEnum.shortcut.ToString(),
                            file_list = new List<RemoveFileList>()
                                {
                                    new RemoveFileList()
                                    {
                                        object_num = pathView.ObjectNum,
                                        object_name = pathView.ObjectName,
                                        type = pathView.Type
                                    }
                                }
                        };

                        ResultAccessStatus result = await Task.Factory.StartNew(() =>
                        {
                            return APIFunc.RemoveFilesFolders(removeFilesFoldersRequest);
                        });

                        //通过返回值判断是否正常返回
                        if (result != null && result.access_status.success)
                        {
                            // Only a successful delete gets a toast; a failed one shows nothing
                            // before the reload.
                            LocalSetting.ToastMessageShow(this.FindResource("Msg_Deleted").ToString(), false);
                        }

                        //refresh filelist动作
                        InitViewData(_fileView, false);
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
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Brings the first row into view through the Dispatcher, so it may be called from any
        /// thread; an empty list or a failure does nothing.
        /// </summary>
        private void ScrollIntoTop()
        {
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        if (lv_file.Items.Count > 0)
                        {
                            lv_file.ScrollIntoView(lv_file.Items[0]);
                        }
                    }
                    catch { }
                });
            }
            catch { }
        }

        /// <summary>
        /// Polls the server for rows still under virus check and copies new statuses onto the
        /// matching rows of FileListData. It runs on a worker thread and calls itself again after
        /// five seconds with only the numbers still checking, stopping when none remain or when the
        /// response is empty. Example: for "11,12,13" where 11 and 13 come back with a final status
        /// and 12 is still checking, all three rows are updated and the next poll asks only for
        /// "12".
        /// </summary>
        private void CheckVirus(string objectNumStr)
        {
            try
            {
                if (!string.IsNullOrEmpty(objectNumStr))
                {
                    FileViruscheckStatusResultModel fileviruscheckstatusResult = APIFunc.GetFileViruscheckStatus(objectNumStr, _target);

                    if (fileviruscheckstatusResult != null && fileviruscheckstatusResult.file != null && fileviruscheckstatusResult.file.Count > 0)
                    {
                        string objectNumChecking = "";
                        foreach (FileViruscheckStatus viruscheckFile in fileviruscheckstatusResult.file)
                        {
                            if (((int)VirusResultEnum.Checking).ToString() == viruscheckFile.virus_result)
                            {
                                // Built the same way as in InitViewData, for example "12" or
                                // "12,15".
                                objectNumChecking += string.IsNullOrEmpty(objectNumChecking) ? viruscheckFile.object_num : "," + viruscheckFile.object_num;
                            }
                        }

                        // When the still-checking list equals the requested one nothing has
                        // finished, so the rows are left alone; otherwise every returned status is
                        // written to its row, including the ones still checking.
                        if (objectNumChecking != objectNumStr)
                        {
                            //检查正常后，更换状态
                            for (int i = 0; i < _fileView.FileListData.Count; i++)
                            {
                                foreach (FileViruscheckStatus viruscheckFile in fileviruscheckstatusResult.file)
                                {
                                    if (viruscheckFile.object_num == _fileView.FileListData[i].object_num)
                                    {
                                        // Rows are matched by object_num; rows missing from the
                                        // response keep their status.
                                        _fileView.FileListData[i].virus_result = viruscheckFile.virus_result;
                                    }
                                }
                            }
                        }
                        //继续监视最后的ID
                        if (!string.IsNullOrEmpty(objectNumChecking))
                        {
                            // The wait spaces the requests five seconds apart; each retry is a
                            // further nested call on the same worker thread.
                            Thread.Sleep(5000);
                            CheckVirus(objectNumChecking);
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
        /// Rebuilds the breadcrumb from the folder's number chain and its slash-separated name
        /// path. The first number is the root and gets no button; every later number adds a button
        /// whose view model carries the parent path and its own path. Example: numbers
        /// ["r","a","b"] with name "/Docs/Img/", split into "", "Docs", "Img", "", give a "Docs"
        /// button for ["r","a"] and "/Docs/" and an "Img" button for ["r","a","b"] and
        /// "/Docs/Img/".
        /// </summary>
        private void InitPathView(List<string> pathNum, string pathName)
        {
            try
            {
                nav_Head.ClearPathBtn();
                nav_Head.btn_PathCopy.Visibility = Visibility.Hidden;
                // The root alone, or an empty chain, leaves the bar cleared with the copy button
                // hidden.
                if (pathNum != null && pathNum.Count > 1)
                {
                    string[] arrPathName = pathName.Split('/');

                    List<string> list_pathNum = new List<string>();
                    // The running prefix starts with the root number and the name "/".
                    list_pathNum.Add(pathNum[0]);
                    string label_pathName = "/";
                    for (int i = 1; i < pathNum.Count; i++)
                    {
                        FilePath parentPath = new FilePath
                        {
                            path_num = list_pathNum.ToArray(),
                            path_name = label_pathName
                        };

                        // Names are matched to numbers by position; when the name path has fewer
                        // parts, the button gets an empty label and the running name path is not
                        // extended.
                        string pathNameTemp = arrPathName.Length > i ? arrPathName[i] : "";

                        list_pathNum.Add(pathNum[i]);
                        // Each name part is appended with a trailing slash, giving "/" then
                        // "/Docs/" then "/Docs/Img/" in the example above.
                        label_pathName += !string.IsNullOrEmpty(pathNameTemp) ? pathNameTemp + "/" : "";

                        FilePath pathPath = new FilePath
                        {
                            path_num = list_pathNum.ToArray(),
                            path_name = label_pathName
                        };

                        PathViewModel childView = new PathViewModel()
                        {
                            ParentPathData = parentPath,
                            PathData = pathPath,
                            ObjectNum = pathNum[i],
                            ObjectName = pathNameTemp
                        };

                        // Each button runs PathNavigation with its own view model when clicked.
                        PathBtn btnPath = new PathBtn(new DelegateCommand<PathViewModel>(PathNavigation), childView, pathNameTemp);

                        nav_Head.spl_Path.Children.Add(btnPath);
                    }
                    // The copy button appears only when at least one button was added.
                    if (nav_Head.spl_Path.Children.Count > 0)
                    {
                        nav_Head.btn_PathCopy.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        nav_Head.btn_PathCopy.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    GC.Collect();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Breadcrumb button handler. Clicking the folder already on screen reloads it without a
        /// history entry; any other folder is loaded with one and selected in the tree. ItemSelect
        /// can read _fileView.ObjectNum right after the call because InitViewData assigns it before
        /// its first await, unless its duplicate-load check returned first.
        /// </summary>
        private void PathNavigation(PathViewModel fileView)
        {
            try
            {
                if (fileView != null)
                {
                    _pathView = fileView;
                    if (fileView.ObjectNum == _fileView.ObjectNum)
                    {
                        InitViewData(fileView, false);
                    }
                    else
                    {
                        InitViewData(fileView, true);
                        ItemSelect(LocalSetting.MainWind.tvi_MyFolder.Items, _fileView.ObjectNum);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Adds pathView to history after the current entry when it is a different folder, then
        /// sets the history buttons from the neighbours. A new entry overwrites NextNode: from
        /// A→B→C, going back twice and opening D leaves A→D with forward disabled. Reloading the
        /// same folder adds nothing.
        /// </summary>
        private void InitNavRecord(PathViewModel pathView)
        {
            if (pathView.ObjectNum != _curPathNode.PathView.ObjectNum)
            {
                DoublyLinkedListPathNode newNode = new DoublyLinkedListPathNode();
                newNode.PathView = pathView;
                _curPathNode.NextNode = newNode;
                newNode.PreNode = _curPathNode;
                _curPathNode = newNode;
            }

            // Back is enabled only when an earlier entry exists and names a different folder;
            // forward follows the same rule with the next entry.
            if (_curPathNode.PreNode != null && _curPathNode.PreNode.PathView != null
                && _curPathNode.PathView.ObjectNum != _curPathNode.PreNode.PathView.ObjectNum)
            {
                nav_Head.btn_Back.IsEnabled = true;
            }
            else
            {
                nav_Head.btn_Back.IsEnabled = false;
            }
            if (_curPathNode.NextNode != null && _curPathNode.NextNode.PathView != null
                && _curPathNode.PathView.ObjectNum != _curPathNode.NextNode.PathView.ObjectNum)
            {
                nav_Head.btn_Forward.IsEnabled = true;
            }
            else
            {
                nav_Head.btn_Forward.IsEnabled = false;
            }
        }

        /// <summary>
        /// Paste is allowed only outside search and only when the stored items came from a folder
        /// other than the one on screen; SequenceEqual compares the two number chains element by
        /// element, so ["r","a"] against ["r","a"] refuses and ["r","a"] against ["r","b"] allows.
        /// An exception, such as a missing path, is logged and treated as not allowed.
        /// </summary>
        private bool CanPaste()
        {
            try
            {
                //搜索时不允许做复制和移动动作
                if (_isSearching)
                {
                    return false;
                }
                // The source path is the one stored by CopyClick or MoveClick, the destination the
                // folder on screen now.
                if (!_fileView.FilesFoldersCopyMove.path_num.SequenceEqual(_fileView.PathData.path_num))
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
        /// True when a copy or move has stored at least one item; CanPaste then decides whether
        /// this folder may receive it.
        /// </summary>
        private bool IsHavePasteItem()
        {
            if (_fileView.FilesFoldersCopyMove != null && _fileView.FilesFoldersCopyMove.file_list != null
                && _fileView.FilesFoldersCopyMove.file_list.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Connects the header's navigation, search and layout commands and the row commands of
        /// _fileView to this page's handlers, then applies the saved list or tile layout and hides
        /// the search modes the signed-in user may not use. ListInfoCommand and ListViewCommand are
        /// assigned on both the header model and _fileView with the same handlers.
        /// </summary>
        private void InitCommand()
        {
            // Header buttons: history, refresh, home, search, layout and breadcrumb copy.
            nav_Head._commandModel.BackCommand = new DelegateCommand<Object>(BackClick);
            nav_Head._commandModel.ForwardCommand = new DelegateCommand<Object>(ForwardClick);
            nav_Head._commandModel.RefreshCommand = new DelegateCommand<Object>(RefreshClick);
            nav_Head._commandModel.HomeCommand = new DelegateCommand<Object>(HomeClick);
            nav_Head._commandModel.SearchCommand = new DelegateCommand<Object>(SearchClick);
            nav_Head._commandModel.ListInfoCommand = new DelegateCommand<object>(ListInfoClick);
            nav_Head._commandModel.ListViewCommand = new DelegateCommand<object>(ListViewClick);
            nav_Head._commandModel.PathCopyCommand = new DelegateCommand<Object>(PathCopyClick);

            // Row actions exposed through _fileView's commands.
            _fileView.AddFolderCommand = new DelegateCommand<Object>(AddFolderClick);
            _fileView.UploadCommand = new DelegateCommand<Object>(UploadClick);
            _fileView.OpenCommand = new DelegateCommand<Object>(OpenClick);
            _fileView.DownloadCommand = new DelegateCommand<Object>(DownloadClick);
            _fileView.RenameCommand = new DelegateCommand<Object>(RenameClick);
            _fileView.CopyCommand = new DelegateCommand<Object>(CopyClick);
            _fileView.MoveCommand = new DelegateCommand<Object>(MoveClick);
            _fileView.DeleteCommand = new DelegateCommand<Object>(DeleteClick);
            _fileView.DownloadLinkCommand = new DelegateCommand<Object>(DownloadLinkClick);
            _fileView.MyShareCommand = new DelegateCommand<Object>(MyShareClick);
            _fileView.FavoriteCommand = new DelegateCommand<Object>(FavoriteClick);
            _fileView.TagCommand = new DelegateCommand<Object>(TagClick);
            _fileView.VersionCommand = new DelegateCommand<Object>(VersionClick);
            _fileView.RestoreCommand = new DelegateCommand<Object>(RestoreClick);
            _fileView.FileInfoCommand = new DelegateCommand<Object>(FileInfoClick);
            _fileView.ListInfoCommand = new DelegateCommand<object>(ListInfoClick);
            _fileView.ListViewCommand = new DelegateCommand<object>(ListViewClick);

            // Tile layout is chosen when the saved type is "view". Its style is found by comparing
            // the string form of each page resource key with a fixed text; list layout instead
            // gets an empty Style and the grid view.
            if (ViewTypeEnum.view.ToString().Equals(LocalSetting.FileViewType))
            {
                nav_Head._commandModel.FileViewType = LocalSetting.FileViewType;
                foreach (object key in this.Resources.Keys)
                {
                    if ("TargetType=TordaZa.Style.ControlEx.PlainView ID=PlainViewDSK".Equals(key.ToString()))
                    {
                        lv_file.Style = this.Resources[key] as System.Windows.Style;
                        break;
                    }
                }
                // FindResource on lv_file searches from the list outward through its parents for
                // the view template.
                lv_file.View = lv_file.FindResource("tileView") as ViewBase;
            }
            else
            {
                nav_Head._commandModel.FileViewType = LocalSetting.FileViewType;
                System.Windows.Style sty = new System.Windows.Style();
                lv_file.Style = sty;
                lv_file.View = lv_file.FindResource("gridView") as ViewBase;
            }

            // Search types are offered only when the user's flags allow them; Collapsed also
            // removes the buttons from the layout.
            if (!LocalSetting.LoginUserInfo.ai_search_flag)
            {
                nav_Head.rbtn_AiSearch.Visibility = Visibility.Collapsed;
            }
            if (!LocalSetting.LoginUserInfo.full_search_flag)
            {
                nav_Head.rbtn_TextSearch.Visibility = Visibility.Collapsed;
            }
        }

        //树形结构上Focus选中
        private void ItemSelect(ItemCollection item, string key)
        {
            // Selects the main-tree node whose view model has ObjectNum key, searching depth first
            // through nested items; the root number selects the root node directly. _isRefresh is
            // false only for the moment IsSelected changes.
            if (LocalSetting.RootObjectNum.Equals(key))
            {
                _isRefresh = false;
                LocalSetting.MainWind.tvi_MyFolder.IsSelected = true;
                _isRefresh = true;
                return;
            }
            if (item.Count > 0)
            {
                foreach (TreeViewItem tvi in item)
                {
                    PathViewModel pvm = tvi.DataContext as PathViewModel;
                    if (key.Equals(pvm.ObjectNum))
                    {
                        _isRefresh = false;
                        tvi.IsSelected = true;
                        _isRefresh = true;
                        return;
                    }
                    else
                    {
                        ItemSelect(tvi.Items, key);
                    }
                }
            }
        }
        #endregion

        #region Nav Event
        /// <summary>
        /// Steps one entry back when the previous entry exists and names a different folder. The
        /// folder is loaded without recording, since it is already in history, and selected in the
        /// tree; forward becomes available, and back stays available only if a further distinct
        /// entry lies behind. Exceptions here go to a message box instead of the log.
        /// </summary>
        private void BackClick(object para)
        {
            try
            {
                // _curPathNode is null until the first load sets it; ?. then fails the check and
                // back is simply disabled.
                if (_curPathNode?.PathView != null && _curPathNode.PreNode != null && _curPathNode.PreNode.PathView != null
                    && _curPathNode.PathView.ObjectNum != _curPathNode.PreNode.PathView.ObjectNum)
                {
                    _curPathNode = _curPathNode.PreNode;
                    _pathView = _curPathNode.PathView;
                    InitViewData(_pathView, false);
                    // The tree selection follows the history step.
                    ItemSelect(LocalSetting.MainWind.tvi_MyFolder.Items, _curPathNode.PathView.ObjectNum);
                    nav_Head.btn_Forward.IsEnabled = true;
                    if (_curPathNode.PreNode != null && _curPathNode.PreNode.PathView != null
                        && _curPathNode.PathView.ObjectNum != _curPathNode.PreNode.PathView.ObjectNum)
                    {
                        nav_Head.btn_Back.IsEnabled = true;
                    }
                    else
                    {
                        nav_Head.btn_Back.IsEnabled = false;
                    }
                }
                else
                {
                    nav_Head.btn_Back.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                LocalSetting.MessageBoxShow(ex);
            }
        }

        /// <summary>
        /// Mirror of BackClick: steps to the next entry, loads it without recording, selects it in
        /// the tree, enables back, and keeps forward only if another distinct entry follows.
        /// </summary>
        private void ForwardClick(object para)
        {
            try
            {
                if (_curPathNode?.PathView != null && _curPathNode.NextNode != null && _curPathNode.NextNode.PathView != null
                    && _curPathNode.PathView.ObjectNum != _curPathNode.NextNode.PathView.ObjectNum)
                {
                    _curPathNode = _curPathNode.NextNode;
                    _pathView = _curPathNode.PathView;
                    InitViewData(_pathView, false);
                    ItemSelect(LocalSetting.MainWind.tvi_MyFolder.Items, _curPathNode.PathView.ObjectNum);
                    nav_Head.btn_Back.IsEnabled = true;
                    if (_curPathNode.NextNode != null && _curPathNode.NextNode.PathView != null
                        && _curPathNode.PathView.ObjectNum != _curPathNode.NextNode.PathView.ObjectNum)
                    {
                        nav_Head.btn_Forward.IsEnabled = true;
                    }
                    else
                    {
                        nav_Head.btn_Forward.IsEnabled = false;
                    }
                }
                else
                {
                    nav_Head.btn_Forward.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                LocalSetting.MessageBoxShow(ex);
            }
        }

        /// <summary>
        /// Reloads the folder on screen and leaves search mode. _pathView is rebuilt from _fileView
        /// without PathData, which the server answer fills in again. The load is recorded, but
        /// InitNavRecord adds an entry only for a folder that differs from the current one, so a
        /// plain refresh leaves history unchanged.
        /// </summary>
        public async void RefreshClick(object para)
        {
            try
            {
                _isSearching = false;
                this.nav_Head.txt_Search.Text = ""; //清除查询条件
                _pathView = new PathViewModel
                {
                    ParentPathData = _fileView.ParentPathData,
                    ObjectNum = _fileView.ObjectNum,
                    ObjectName = _fileView.ObjectName,
                    Type = _fileView.Type
                };

                // InitViewData is queued onto the main window's Dispatcher from a worker task, so
                // it starts on the UI thread after the current handler yields; the await ends once
                // InitViewData reaches its own first await, not when the folder has loaded.
                await Task.Factory.StartNew(() =>
                {
                    try
                    {
                        LocalSetting.MainWind.Dispatcher.Invoke(() =>
                        {
                            try
                            {
                                InitViewData(_pathView, true);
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

        //判断树形节点的更新
        private void TryRefresh(TreeViewItem item, string key)
        {
            // Refreshes the tree node for key in the main window. For the root: an expanded node
            // is collapsed and expanded again with _isRefresh false; a collapsed one has its
            // subfolder list fetched so the root keeps an expander only when subfolders exist.
            // Other keys are searched below item by TreeViewItemsRefresh.
            try
            {
                if (LocalSetting.RootObjectNum.Equals(key))
                {
                    if (LocalSetting.MainWind.tvi_MyFolder.IsExpanded)
                    {
                        _isRefresh = false;
                        LocalSetting.MainWind.tvi_MyFolder.IsExpanded = false;
                        LocalSetting.MainWind.tvi_MyFolder.IsExpanded = true;
                        _isRefresh = true;
                    }
                    else
                    {
                        // A collapsed root is not expanded; only its placeholder child is added or
                        // its children removed to match the folder list.
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                LocalSetting.MainWind.Dispatcher.Invoke(() =>
                                {
                                    try
                                    {
                                        FileFolderListResultModel directory = APIFunc.GetFolderList(_target, LocalSetting.RootObjectNum, _target, FolderListAccessTypeEnum.All);
                                        // Only a successful answer changes the tree; a null or
                                        // failed answer leaves it as it was.
                                        if (directory != null && directory.access_status.success)
                                        {
                                            if (directory.filelist.content.Count > 0)
                                            {
                                                // A hidden dummy child keeps the expander arrow on a
                                                // collapsed root that has subfolders.
                                                if (LocalSetting.MainWind.tvi_MyFolder.Items.Count <= 0)
                                                {
                                                    //增加一个空的子节点，避免文件夹显示无Expanded按钮
                                                    TreeViewItem viewInit = new TreeViewItem();
                                                    viewInit.Visibility = Visibility.Collapsed;
                                                    LocalSetting.MainWind.tvi_MyFolder.Items.Add(viewInit);
                                                }
                                            }
                                            else
                                            {
                                                // No subfolders: the root's children, placeholder
                                                // included, are removed so no expander is shown.
                                                LocalSetting.MainWind.tvi_MyFolder.Items.Clear();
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
                    TreeViewItemsRefresh(item, key);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Finds the node for key below item, depth first, and flips its expansion twice. Whichever
        /// way it starts, the change to expanded is made with _isRefresh false and the change back
        /// with it true: an expanded node is collapsed, then expanded with the flag off; a
        /// collapsed node is expanded with the flag off, then collapsed.
        /// </summary>
        private void TreeViewItemsRefresh(TreeViewItem item, string key)
        {
            if (item.Items.Count > 0)
            {
                foreach (TreeViewItem tvi in item.Items)
                {
                    PathViewModel pvm = tvi.DataContext as PathViewModel;

                    if (key.Equals(pvm.ObjectNum))
                    {
                        if (tvi.IsExpanded)
                        {
                            tvi.IsExpanded = false;
                            _isRefresh = false;
                            tvi.IsExpanded = true;
                            _isRefresh = true;
                        }
                        else
                        {
                            _isRefresh = false;
                            tvi.IsExpanded = true;
                            _isRefresh = true;
                            tvi.IsExpanded = false;
                        }
                        return;
                    }
                    else
                    {
                        TreeViewItemsRefresh(tvi, key);
                    }
                }
            }
        }

        /// <summary>
        /// Goes to the root folder and leaves search mode. Called with the root number, as
        /// Page_Loaded does, it starts a new one-entry history and disables both history buttons;
        /// called from the header button it records the root as the next history entry. The root
        /// tree node is then selected with _isRefresh false.
        /// </summary>
        public void HomeClick(object para)
        {
            _isSearching = false;
            this.nav_Head.txt_Search.Text = ""; //清除查询条件
            nav_Head.ClearPathBtn();
            nav_Head.btn_PathCopy.Visibility = Visibility.Hidden;
            // The root has an empty parent path: no numbers and an empty name.
            _pathView = new PathViewModel
            {
                ParentPathData = new FilePath
                {
                    path_num = new string[0],
                    path_name = ""
                },
                ObjectNum = LocalSetting.RootObjectNum,
                ObjectName = ""
            };
            if (para != null && para.ToString().Equals(LocalSetting.RootObjectNum))
            {
                _curPathNode = new DoublyLinkedListPathNode
                {
                    PathView = _pathView
                };
                InitViewData(_pathView, false);
                nav_Head.btn_Back.IsEnabled = false;
                nav_Head.btn_Forward.IsEnabled = false;
            }
            else
            {
                // From the header button the root is loaded and recorded after the current history
                // entry.
                InitViewData(_pathView, true);
            }

            _isRefresh = false;
            // The root tree node is selected with _isRefresh false, as in ItemSelect.
            LocalSetting.MainWind.tvi_MyFolder.IsSelected = true;
            _isRefresh = true;
        }

        /// <summary>
        /// A non-blank keyword starts a new search; a blank one returns to the folder listing
        /// through RefreshClick. RestoreClick also calls this to redo the current search after
        /// restoring a row.
        /// </summary>
        private void SearchClick(object para)
        {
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
        /// Runs the first page of a search and replaces the list with its results. The breadcrumb
        /// is cleared, the header is disabled until the answer arrives, and the cursor starts at 0,
        /// or at an empty array for full-text search. The page's item count and returned cursor are
        /// kept for SearchMore, and rows still under virus check are polled as in InitViewData.
        /// </summary>
        private async void Search()
        {
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);

                // Set before the request, so menus and paste already treat the list as search
                // results while it is pending.
                _isSearching = true;
                CkbAll_UnChecked();
                if (lv_file.Items.Count > 0)
                {
                    lv_file.ScrollIntoView(lv_file.Items[0]);
                }

                // Reset so SearchMore does nothing until this search has returned rows.
                _lastSearchCount = 0;
                nav_Head.ClearPathBtn();
                nav_Head.btn_PathCopy.Visibility = Visibility.Hidden;
                nav_Head.pop_SearchCondition.IsOpen = false;
                // The header is disabled while waiting and enabled again in finally.
                nav_Head.IsEnabled = false;
                // The condition keeps the header's keyword and extension trimmed; SearchMore
                // compares them the same way to detect a changed search.
                _searchCondition.Keyword = nav_Head._commandModel.Keyword.Trim();
                _searchCondition.Extension = nav_Head._commandModel.Extension.Trim();
                _searchCondition.SearchType = nav_Head._commandModel.SearchType;
                // Page size comes from LocalSetting.PageNum.
                _searchCondition.Row = LocalSetting.PageNum;
                if (!SearchTypeEnum.FullTextSearch.Equals(nav_Head._commandModel.SearchType))
                {
                    // Search types other than full text page by a number starting at 0; full-text
                    // search uses an array cursor starting empty.
                    _searchCondition.Cursor = 0;
                }
                else
                {
                    _searchCondition.Cursor = new Array[] { };
                }

                string objectNumStr = "";

                FilelistSearchResultModel filelistSearch = await Task.Factory.StartNew(() =>
                {
                    return APIFunc.GetFilelistSearch(_searchCondition, _target);
                });

                // The old rows are removed after the request returns, whatever its result, so a
                // failed search shows an empty list with the error toast.
                _fileView.FileListData.Clear();
                if (filelistSearch != null && filelistSearch.access_status != null)
                {
                    if (filelistSearch.access_status.success)
                    {
                        // The returned cursor replaces the starting one so the next SearchMore
                        // continues after this page.
                        _searchCondition.Cursor = filelistSearch.filelist.cursor;
                        _lastSearchCount = filelistSearch.filelist.content.Count;
                        foreach (FileListContent fileListContent in filelistSearch.filelist.content)
                        {
                            // Here only folders get an empty size; files and shortcuts get a
                            // formatted one, while the folder listing formats files only.
                            if (FileTypeEnum.dir.ToString() == fileListContent.type)
                            {
                                fileListContent.SizeShow = "";
                            }
                            else
                            {
                                fileListContent.SizeShow = CommonUtils.FileSizeConvert(fileListContent.size);
                            }
                            if ("1" == fileListContent.video_preview_flag)
                            {
                                fileListContent.picture_thumbnail = "1";
                            }
                            _fileView.FileListData.Add(fileListContent);
                            if (((int)VirusResultEnum.Checking).ToString() == fileListContent.virus_result)
                            {
                                objectNumStr += string.IsNullOrEmpty(objectNumStr) ? fileListContent.object_num : "," + fileListContent.object_num;
                            }
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(filelistSearch.access_status.message))
                        {
                            LocalSetting.ToastMessageShow(filelistSearch.access_status.message, true);
                        }
                    }
                }
                // The source is set again and the view refreshed so the rows added above are
                // shown.
                lv_file.ItemsSource = _fileView.FileListData;
                lv_file.Items.Refresh();
                if (!string.IsNullOrEmpty(objectNumStr))
                {
                    Task.Factory.StartNew(() =>
                    {
                        CheckVirus(objectNumStr);
                    });
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                LocalSetting.CloseWaiting(tagShow);
                nav_Head.IsEnabled = true;
            }
        }

        /// <summary>
        /// Appends the next page of the current search when the list is scrolled to the bottom. It
        /// stops when the previous page was empty or marked the end, or when the header's keyword,
        /// extension or type no longer match the stored search, so results of different criteria
        /// are not mixed. Example: page sizes 100, 100 and 37 keep _lastSearchCount at 100, then
        /// set it to 0, so the 37 rows are appended and further scrolling sends no request.
        /// </summary>
        private async void SearchMore(SearchCondition searchCondition)
        {
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                if (_lastSearchCount <= 0)
                {
                    return;
                }
                if (!_searchCondition.Keyword.Equals(nav_Head._commandModel.Keyword.Trim())
                    || !_searchCondition.Extension.Equals(nav_Head._commandModel.Extension.Trim())
                    || !_searchCondition.SearchType.Equals(nav_Head._commandModel.SearchType))
                {
                    return;
                }

                LocalSetting.ShowWaiting(tagShow);

                nav_Head.pop_SearchCondition.IsOpen = false;
                nav_Head.IsEnabled = false;
                FilelistSearchResultModel filelistSearch = await Task.Factory.StartNew(() =>
                {
                    return APIFunc.GetFilelistSearch(_searchCondition, _target);
                });

                if (filelistSearch != null && filelistSearch.access_status != null)
                {
                    if (filelistSearch.access_status.success)
                    {
                        _searchCondition.Cursor = filelistSearch.filelist.cursor;
                        // A page at least as large as the previous one means more may follow; a
                        // smaller page marks the end.
                        if (_lastSearchCount <= filelistSearch.filelist.content.Count)
                        {
                            _lastSearchCount = filelistSearch.filelist.content.Count;
                        }
                        else
                        {
                            _lastSearchCount = 0;
                        }

                        foreach (FileListContent fileListContent in filelistSearch.filelist.content)
                        {
                            if (FileTypeEnum.dir.ToString() == fileListContent.type)
                            {
                                fileListContent.SizeShow = "";
                            }
                            else
                            {
                                fileListContent.SizeShow = CommonUtils.FileSizeConvert(fileListContent.size);
                            }
                            if ("1" == fileListContent.video_preview_flag)
                            {
                                fileListContent.picture_thumbnail = "1";
                            }
                            // Rows are appended after those already shown.
                            _fileView.FileListData.Add(fileListContent);
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(filelistSearch.access_status.message))
                        {
                            LocalSetting.ToastMessageShow(filelistSearch.access_status.message, false);
                        }
                    }
                }
                lv_file.ItemsSource = _fileView.FileListData;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                LocalSetting.CloseWaiting(tagShow);
                nav_Head.IsEnabled = true;
            }
        }

        /// <summary>
        /// Header checkbox: checking adds every row not yet selected, unchecking clears the
        /// selection.
        /// </summary>
        private void Ckb_all_Click(object sender, RoutedEventArgs e)
        {
            if (true == (sender as CheckBox).IsChecked)
            {
                foreach (FileListContent fileListContent in lv_file.Items)
                {
                    if (!lv_file.SelectedItems.Contains(fileListContent))
                    {
                        lv_file.SelectedItems.Add(fileListContent);
                    }
                }
            }
            else
            {
                lv_file.SelectedItems.Clear();
            }
        }

        /// <summary>
        /// When the header checkbox is loaded while not every row is selected, it starts unchecked.
        /// </summary>
        private void Ckb_all_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lv_file.SelectedItems.Count < lv_file.Items.Count)
                {
                    (sender as CheckBox).IsChecked = false;
                }
            }
            catch { }
        }

        /// <summary>
        /// Adds a nameless folder row in edit mode at the end of the list and selects it. Its
        /// object_num is LocalSetting.NewFileObj, which the rest of the page uses to recognise this
        /// placeholder: copy, move, delete, favorite and drag leave it out, and its name editor
        /// calls CreateFolderView. EditNameTag 1 marks new-folder editing; renaming uses 2, and 0
        /// means not editing.
        /// </summary>
        private void AddFolderClick(object para)
        {
            try
            {
                // Clearing the selection first leaves the new row as the only selected item.
                lv_file.SelectedItem = null;
                CkbAll_UnChecked();

                FileListContent foldercontent = new FileListContent();
                //edit
                foldercontent.EditNameTag = 1;
                foldercontent.name = "";
                foldercontent.type = FileTypeEnum.dir.ToString();
                foldercontent.update_time = "";
                foldercontent.extension = "";
                foldercontent.picture_thumbnail = "";
                foldercontent.object_num = LocalSetting.NewFileObj;
                _fileView.FileListData.Add(foldercontent);

                lv_file.SelectedItem = foldercontent;
                // The row is added at the end, so it is scrolled into view for typing.
                lv_file.ScrollIntoView(foldercontent);
            }
            catch { }
        }

        /// <summary>
        /// Opens the upload window for the folder on screen. Uploads already queued in
        /// LocalSetting.UploadOrderedDict are shown with no new files; otherwise the user picks
        /// files and they are passed in. The listing reloads after the modal window closes;
        /// cancelling the picker or picking nothing changes nothing.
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
                        PathData = _fileView.PathData,
                        ObjectNum = _fileView.ObjectNum,
                        ObjectName = _fileView.ObjectName
                    };
                    FilesUploadWin uploader = new FilesUploadWin(new string[] { }, pathView, _target, (int)UploadEnum.PreWaiting, false);
                    uploader.ShowDialog();
                    RefreshClick(null);
                }
                else
                {
                    // Windows Forms file dialog with multiple selection; the chosen paths go to
                    // the upload window.
                    System.Windows.Forms.OpenFileDialog openFileDialogs = new System.Windows.Forms.OpenFileDialog
                    {
                        Multiselect = true
                    };
                    if (openFileDialogs.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        string[] fileNamesTemp = openFileDialogs.FileNames;
                        if (fileNamesTemp.Length > 0)
                        {
                            PathViewModel pathView = new PathViewModel()
                            {
                                PathData = _fileView.PathData,
                                ObjectNum = _fileView.ObjectNum,
                                ObjectName = _fileView.ObjectName
                            };
                            FilesUploadWin uploader = new FilesUploadWin(fileNamesTemp, pathView, _target, (int)UploadEnum.PreWaiting, false);
                            uploader.ShowDialog();
                            RefreshClick(null);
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
        /// Sends the stored copy (POST) or move (PUT) with the folder on screen as destination. On
        /// success a move also removes the moved items from the folder tree, the stored request is
        /// replaced with an empty one so the same items cannot be pasted twice, and the list
        /// reloads; on failure the list reloads and the server message is shown.
        /// </summary>
        private async void PasteClick(object para)
        {
            if (_fileView.FilesFoldersCopyMove != null && _fileView.FilesFoldersCopyMove.file_list != null
                && _fileView.FilesFoldersCopyMove.file_list.Count > 0)
            {
                string tagShow = DateTime.Now.Ticks.ToString();
                try
                {
                    LocalSetting.ShowWaiting(tagShow);
                    // The destination is filled in only now, so items copied in one folder can be
                    // pasted into whichever folder is open.
                    _fileView.FilesFoldersCopyMove.to_path_num = _fileView.PathData.path_num;
                    _fileView.FilesFoldersCopyMove.to_path_name = _fileView.PathData.path_name;

                    ResultAccessStatus copyMoveResult = await Task.Factory.StartNew(() =>
                    {
                        return APIFunc.FilesFoldersCopyMove(_fileView.FilesFoldersCopyMove, _fileView.CopyOrMove);
                    });

                    if (copyMoveResult != null)
                    {
                        if (copyMoveResult.access_status.success)
                        {
                            // Only a move changes the tree: moved folders leave their old place,
                            // then the tree redraws.
                            if ("PUT".Equals(_fileView.CopyOrMove))
                            {
                                //树形文件夹刷新
                                FileMoveRefresh(LocalSetting.MainWind.tvi_MyFolder.Items, _fileView.FilesFoldersCopyMove.file_list);
                                LocalSetting.MainWind.tvi_MyFolder.Items.Refresh();
                            }
                            _fileView.FilesFoldersCopyMove = new FilesFoldersPathParameters();
                            //文件夹列表刷新
                            RefreshClick(null);

                            LocalSetting.ToastMessageShow(this.FindResource("Msg_Pasted").ToString(), false);
                        }
                        else
                        {
                            RefreshClick(null);
                            LocalSetting.ToastMessageShow(copyMoveResult.access_status.message, true);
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
        /// Removes every tree node, at any depth, whose ObjectNum matches a moved item, recursing
        /// into children of nodes that have any.
        /// </summary>
        private void FileMoveRefresh(ItemCollection viewItem, List<CommonFileInfo> deleteFileNum)
        {
            if (viewItem.Count > 0)
            {
                for (int i = 0; i < viewItem.Count; i++)
                {
                    TreeViewItem tvi = viewItem[i] as TreeViewItem;
                    PathViewModel pvm = tvi.DataContext as PathViewModel;

                    foreach (CommonFileInfo fileInfo in deleteFileNum)
                    {
                        if (fileInfo.object_num.Equals(pvm.ObjectNum))
                        {
                            // After a removal the next node slides into index i, so stepping back
                            // lets the loop's increment visit it; for example removing index 2
                            // sets i to 1 and the next pass reads the new index 2.
                            viewItem.Remove(viewItem[i]);
                            i--;
                        }
                    }
                    if (tvi.Items.Count > 0)
                    {
                        FileMoveRefresh(tvi.Items, deleteFileNum);
                    }
                }
            }
        }

        /// <summary>
        /// Downloads the single selected row to a location chosen in a save dialog. Rows under
        /// virus check or flagged as virus are refused with a toast. During search the parent path
        /// is left empty; otherwise it is the folder on screen. The free space at the chosen
        /// location is checked against the row's size before LocalSetting.DownloadFile is called
        /// with the chosen name and folder.
        /// </summary>
        private void DownloadClick(object para)
        {
            try
            {
                FileListContent fileListContent = (FileListContent)lv_file.SelectedItem;
                if (fileListContent != null && VirusCheckStatus(fileListContent.virus_result))
                {
                    FileListContent fileViewDownLoad = LocalSetting.CopyFileListContent(fileListContent);

                    // The dialog neither asks before overwriting nor requires the file to exist,
                    // and its title comes from LocalSetting.Title.
                    System.Windows.Forms.SaveFileDialog saveFileDialogs = new System.Windows.Forms.SaveFileDialog
                    {
                        FileName = fileListContent.name,
                        Title = LocalSetting.Title,
                        FilterIndex = 1,
                        RestoreDirectory = true,
                        Filter = "",
                        OverwritePrompt = false,
                        ValidateNames = false, //false则允许文件名中存在无效字符
                        CheckFileExists = false,
                        CheckPathExists = true
                    };
                    try
                    {
                        if (saveFileDialogs.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            FilePath parentPath = new FilePath();
                            if (!_isSearching)
                            {
                                parentPath.path_num = _fileView.PathData?.path_num;
                                parentPath.path_name = _fileView.PathData?.path_name;
                            }

                            FileInfo file = new FileInfo(saveFileDialogs.FileName);
                            string fileDownloadTo = file.DirectoryName;

                            // Too little space shows a toast and ends before any download starts.
                            if (!LocalSetting.ISDiskSpaceSufficient((long)fileViewDownLoad.size, file.FullName))
                            {
                                LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_DiskSpace"), true);
                                return;
                            }

                            LocalSetting.DownloadFile(fileViewDownLoad, file.Name, parentPath, _target, fileDownloadTo);
                        }
                    }
                    catch (Exception exd)
                    {
                        // Errors from the dialog or from starting the download are shown as a
                        // toast with the exception message.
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
        /// Stores the selected row in an offline folder chosen in a dialog. If the offline copy
        /// already has local changes, the user must confirm before it is replaced. A file is
        /// downloaded once into the offline folder with a record built from the row; a folder goes
        /// through DownloadOfflineFiles, which walks it recursively. The parent path is empty
        /// during search, otherwise the folder on screen.
        /// </summary>
        private void OfflineClick(object para)
        {
            try
            {
                FileListContent fileView = lv_file.SelectedItem as FileListContent;
                if (fileView != null && VirusCheckStatus(fileView.virus_result))
                {
                    FileListContent fileViewDownLoad = LocalSetting.CopyFileListContent(fileView);
                    OfflineFolderDialog offlineFolder = new OfflineFolderDialog(fileViewDownLoad.object_num, fileViewDownLoad.name, _target, fileViewDownLoad.type)
                    {
                        Owner = LocalSetting.MainWind
                    };
                    // Only a confirmed dialog continues; its OfflineFolderInfo describes the
                    // target and any existing copy.
                    if (true == offlineFolder.ShowDialog())
                    {
                        // Local or both-side changes mean the download would overwrite edits in
                        // the offline copy.
                        if (((int)OfflineChangeStatusEnum.LocalChanged).ToString() == offlineFolder.OfflineFolderInfo.change_status
                            || ((int)OfflineChangeStatusEnum.AllChanged).ToString() == offlineFolder.OfflineFolderInfo.change_status)
                        {
                            if (!LocalSetting.MessageBoxCustomShow(LocalSetting.MainWind, LocalSetting.GetLanguageResources("Offline_LocalChangedTip"), "",
                                    MessageBoxButtonEnum.None, LocalSetting.GetLanguageResources("Btn_Msg_OK"), LocalSetting.GetLanguageResources("Btn_Msg_Cancel")))
                            {
                                return;
                            }
                        }

                        // Starts empty and takes the folder on screen outside search.
                        FilePath parentPath = new FilePath();
                        parentPath.path_num = new string[] { };
                        parentPath.path_name = "";
                        if (!_isSearching)
                        {
                            parentPath.path_num = _fileView.PathData?.path_num;
                            parentPath.path_name = _fileView.PathData?.path_name;
                        }

                        if (FileTypeEnum.file.ToString() == fileViewDownLoad.type)
                        {
                            // For a single file only its own size is checked against the offline
                            // cache.
                            if (!LocalSetting.ISCacheDiskSpaceSufficient((long)fileViewDownLoad.size))
                            {
                                LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_DiskSpace"), true, 3000);
                                return;
                            }

                            // The local_ fields describe the copy as downloaded (server time and
                            // size, download time now); the other fields copy the server row.
                            // path_num is stored comma-joined, so ["r","a"] becomes "r,a".
                            OfflineFileInfoModel offlineFileInfo = offlineFolder.OfflineFolderInfo;
                            // A local name already set on the record is kept; otherwise the server
                            // name is used.
                            if (string.IsNullOrEmpty(offlineFileInfo.local_name))
                            {
                                offlineFileInfo.local_name = fileViewDownLoad.name;
                            }
                            offlineFileInfo.local_update_time = fileViewDownLoad.update_time;
                            offlineFileInfo.local_size = (long)fileViewDownLoad.size;
                            offlineFileInfo.download_time = CommonUtils.GetNowString();

                            offlineFileInfo.name = fileViewDownLoad.name;
                            offlineFileInfo.object_num = fileViewDownLoad.object_num;
                            offlineFileInfo.type = fileViewDownLoad.type;
                            offlineFileInfo.size = (long)fileViewDownLoad.size;
                            offlineFileInfo.update_time = fileViewDownLoad.update_time;
                            offlineFileInfo.access = fileViewDownLoad.access.ToString();
                            offlineFileInfo.extension = fileViewDownLoad.extension;
                            offlineFileInfo.picture_thumbnail = fileViewDownLoad.picture_thumbnail;
                            offlineFileInfo.scope = fileViewDownLoad.scope;
                            offlineFileInfo.parent_object_num = fileViewDownLoad.parent_object_num;
                            offlineFileInfo.video_preview_flag = fileViewDownLoad.video_preview_flag;
                            offlineFileInfo.from_user_num = fileViewDownLoad.from_user_num;
                            offlineFileInfo.from_user_name = fileViewDownLoad.from_user_name;
                            offlineFileInfo.share_flag = fileViewDownLoad.share_flag;
                            if (parentPath?.path_num != null)
                            {
                                offlineFileInfo.path_num = string.Join(",", parentPath?.path_num);
                            }
                            offlineFileInfo.path_name = parentPath?.path_name;

                            string fileDownloadTo = LocalSetting.GetOfflineFullPath(offlineFileInfo.local_path_name, "");
                            LocalSetting.DownloadFile(fileViewDownLoad, fileViewDownLoad.name, parentPath, _target, fileDownloadTo, "", "", offlineFileInfo);
                        }
                        else if (FileTypeEnum.dir.ToString() == fileViewDownLoad.type)
                        {
                            // The dialog supplies the offline parent key and the local number and
                            // name paths the folder is placed under.
                            DownloadOfflineFiles(new List<FileListContent>() { fileViewDownLoad }, parentPath,
                                offlineFolder.OfflineFolderInfo.parent_key, offlineFolder.OfflineFolderInfo.local_path_num, offlineFolder.OfflineFolderInfo.local_path_name);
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
        /// Checks the total size of the rows, including files inside folders, against the offline
        /// cache, then downloads them recursively and refreshes the offline tree node for
        /// folderKey. DoEvents lets the waiting indicator and cover paint before the work starts. A
        /// total of -1 means a listing failed and its message was already shown.
        /// </summary>
        private async void DownloadOfflineFiles(List<FileListContent> fileLists, FilePath filePath, int folderKey, string localPathNum, string localPathName)
        {
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);
                LocalSetting.ShowContentCover();
                CommonUtils.DoEvents();

                long fileSize = await Task.Factory.StartNew(() =>
                 {
                     return GetSumFileSize(fileLists, filePath);
                 });

                if (fileSize == -1)
                {
                    return;
                }

                if (!LocalSetting.ISCacheDiskSpaceSufficient(fileSize))
                {
                    LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_DiskSpace"), true, 3000);
                    return;
                }

                // Listing and downloading run on a worker task; the offline tree refresh
                // afterwards runs on the main window's UI thread.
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
        /// Same flow as the overload above, called from the drag handler for a drop on an offline
        /// folder: the local number and name paths are read from that folder's SQLite row instead
        /// of being passed in. Example: a row with local_path_num "R,5", key_file 9,
        /// local_path_name "/A/" and local_name "B" gives "R,5,9" and "/A/B/".
        /// </summary>
        private async void DownloadOfflineFiles(List<FileListContent> fileLists, FilePath filePath, int folderKey)
        {
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);
                LocalSetting.ShowContentCover();
                CommonUtils.DoEvents();

                long fileSize = await Task.Factory.StartNew(() =>
                {
                    return GetSumFileSize(fileLists, filePath);
                });

                if (fileSize == -1)
                {
                    return;
                }

                if (!LocalSetting.ISCacheDiskSpaceSufficient(fileSize))
                {
                    LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_DiskSpace"), true, 3000);
                    return;
                }

                string localPathNum = LocalSetting.RootObjectNum;
                string localPathName = "/";
                // The root key needs no lookup and uses the root number and "/".
                if (folderKey.ToString() != LocalSetting.RootObjectNum)
                {
                    DataTable dataFolder = SQLiteUtil.GetTbOfflineFile(folderKey, LocalSetting.OfflineKeyUser, -1, "", "", "");
                    if (dataFolder != null && dataFolder.Rows.Count > 0)
                    {
                        localPathNum = dataFolder.Rows[0]["local_path_num"].ToString() + "," + dataFolder.Rows[0]["key_file"].ToString();
                        localPathName = dataFolder.Rows[0]["local_path_name"].ToString() + dataFolder.Rows[0]["local_name"].ToString() + "/";
                    }
                    else
                    {
                        //目标文件夹已不存在，刷新离线树形节点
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
        /// Writes offline records and downloads for a list of rows on a worker thread, descending
        /// into folders. A file row whose EditFileName holds a number reuses the offline record
        /// with that key_file, which the drag checks store there; otherwise a new record is made
        /// under folderKey. Folders get their listing fetched, a local directory and record created
        /// by CreateOfflineFolder, and their children handled by a nested call with the folder's
        /// own key and paths.
        /// </summary>
        private void DownloadOfflineSubFiles(List<FileListContent> fileLists, FilePath filePath, int folderKey, string localPathNum, string localPathName)
        {
            try
            {
                FilePath parentPath = new FilePath
                {
                    path_num = new string[] { },
                    path_name = ""
                };
                string path_num = "";
                string path_name = "";
                // During search the server path stays empty; otherwise it is sent with requests
                // and stored comma-joined on each record.
                if (!_isSearching)
                {
                    parentPath.path_num = filePath?.path_num;
                    parentPath.path_name = filePath?.path_name;

                    if (parentPath.path_num != null)
                    {
                        path_num = string.Join(",", parentPath.path_num);
                    }
                    path_name = parentPath.path_name;
                }

                foreach (FileListContent item in fileLists)
                {
                    OfflineFileInfoModel offlineFileInfo = null;
                    int keyFile;
                    if (FileTypeEnum.file.ToString() == item.type
                        && !string.IsNullOrEmpty(item.EditFileName) && int.TryParse(item.EditFileName, out keyFile))
                    {
                        DataTable dataFileExist = SQLiteUtil.GetTbOfflineFile(keyFile, LocalSetting.OfflineKeyUser, -1, "", "", "");
                        if (dataFileExist != null && dataFileExist.Rows.Count > 0)
                        {
                            offlineFileInfo = SQLiteUtil.GetOfflineFileInfoModel(dataFileExist.Rows[0]);
                        }
                    }

                    // A row without a reusable record gets a fresh one keyed with NewFileObj under
                    // folderKey, named after the server name.
                    if (offlineFileInfo == null)
                    {
                        offlineFileInfo = LocalSetting.GetNewOfflineFileInfoModel(int.Parse(LocalSetting.NewFileObj), folderKey);
                        offlineFileInfo.local_name = item.name;
                    }

                    // Each record gets the local paths of the folder it is placed in and the
                    // server metadata of the row.
                    offlineFileInfo.local_path_num = localPathNum;
                    offlineFileInfo.local_path_name = localPathName;
                    offlineFileInfo.local_update_time = item.update_time;
                    offlineFileInfo.local_size = (long)item.size;
                    offlineFileInfo.download_time = CommonUtils.GetNowString();

                    offlineFileInfo.name = item.name;
                    offlineFileInfo.object_num = item.object_num;
                    offlineFileInfo.type = item.type;
                    offlineFileInfo.size = (long)item.size;
                    offlineFileInfo.update_time = item.update_time;
                    offlineFileInfo.access = item.access.ToString();
                    offlineFileInfo.extension = item.extension;
                    offlineFileInfo.picture_thumbnail = item.picture_thumbnail;
                    offlineFileInfo.scope = item.scope;
                    offlineFileInfo.parent_object_num = item.parent_object_num;
                    offlineFileInfo.video_preview_flag = item.video_preview_flag;
                    offlineFileInfo.from_user_num = item.from_user_num;
                    offlineFileInfo.from_user_name = item.from_user_name;
                    offlineFileInfo.share_flag = item.share_flag;
                    offlineFileInfo.path_num = path_num;
                    offlineFileInfo.path_name = path_name;

                    // Files are downloaded into the full local path of the containing offline
                    // folder together with their record.
                    if (FileTypeEnum.file.ToString() == item.type)
                    {
                        string fileDownloadTo = LocalSetting.GetOfflineFullPath(localPathName, "");
                        LocalSetting.DownloadFile(item, item.name, parentPath, _target, fileDownloadTo, "", "", offlineFileInfo);
                    }

                    if (FileTypeEnum.dir.ToString() == item.type)
                    {
                        FilelistRequestModel filelistRequest = new FilelistRequestModel()
                        {
                            target = _target,
                            path_num = parentPath.path_num,
                            path_name = parentPath.path_name,
                            object_num = item.object_num,
                            object_name = item.name,
                            branch = FileScopeEnum.home.ToString(),
                            need_thumbnail = true,
                            show_path_num = parentPath.path_num,
                            show_path_name = parentPath.path_name,
                            rows = 0
                        };

                        // Synchronous listing call on this worker thread.
                        FilelistResultModel filelistResult = APIFunc.GetFilelist(filelistRequest);

                        if (filelistResult != null)
                        {
                            if (filelistResult.access_status.success)
                            {
                                // The folder's record is read back so its new key_file and the
                                // child paths can be built; local_path_num "R,5" with key_file 9
                                // gives "R,5,9" for its children.
                                DataTable dataTable = CreateOfflineFolder(offlineFileInfo);
                                if (dataTable != null && dataTable.Rows.Count > 0)
                                {
                                    int localKey = int.Parse(dataTable.Rows[0]["key_file"].ToString());
                                    string localPathNumSub = dataTable.Rows[0]["local_path_num"].ToString() + "," + dataTable.Rows[0]["key_file"].ToString();
                                    string localPathNameSub = dataTable.Rows[0]["local_path_name"].ToString() + dataTable.Rows[0]["local_name"].ToString() + "/";
                                    // Empty folders stop here after their directory and record are
                                    // created.
                                    if (localKey > 0 && filelistResult.filelist != null && filelistResult.filelist.content != null && filelistResult.filelist.content.Count > 0)
                                    {
                                        DownloadOfflineSubFiles(filelistResult.filelist.content, filelistResult.path, localKey, localPathNumSub, localPathNameSub);
                                    }
                                }
                            }
                            else
                            {
                                // A listing error is shown and ends this call only; the caller's
                                // loop carries on with its next row.
                                this.Dispatcher.Invoke(() =>
                                {
                                    //展示错误消息
                                    LocalSetting.ToastMessageShow(filelistResult.access_status.message, true);
                                });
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
        /// Creates the local directory for an offline folder record, or accepts one that already
        /// exists, then inserts the record and reads it back by parent key, local paths, name and
        /// type. Returns null when the directory cannot be created, the insert yields no positive
        /// key, or anything throws; the caller then skips that folder's children.
        /// </summary>
        private DataTable CreateOfflineFolder(OfflineFileInfoModel offlineFileInfo)
        {
            DataTable dataReturn = null;
            try
            {
                bool isCreateFolder = false;
                string folderPath = LocalSetting.GetOfflineFullPath(offlineFileInfo.local_path_name, offlineFileInfo.local_name);
                if (!Directory.Exists(folderPath))
                {
                    try
                    {
                        Directory.CreateDirectory(folderPath);
                        isCreateFolder = true;
                    }
                    catch (Exception ex)
                    {
                        // This runs on a worker thread, so the toast is shown through the
                        // Dispatcher.
                        this.Dispatcher.Invoke(() =>
                        {
                            //展示错误消息
                            LocalSetting.ToastMessageShow(ex.Message, true);
                        });
                    }
                }
                else
                {
                    isCreateFolder = true;
                }

                if (isCreateFolder)
                {
                    // A positive key means the row was stored.
                    int newKeyFolder = SQLiteUtil.InsertTbOfflineFile(offlineFileInfo);
                    if (newKeyFolder > 0)
                    {
                        dataReturn = SQLiteUtil.GetTbOfflineFile(-1, LocalSetting.OfflineKeyUser, offlineFileInfo.parent_key,
                            offlineFileInfo.local_path_num, offlineFileInfo.local_path_name, offlineFileInfo.local_name, offlineFileInfo.type);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return dataReturn;
        }

        /// <summary>
        /// Adds up the sizes of the given files and of every file inside the given folders, listing
        /// each folder from the server. Example: a file of size 10 plus a folder holding files of
        /// size 5 and 7 gives 22; shortcuts add nothing. A failed or null listing shows a toast and
        /// returns -1, which each outer call passes straight up; an exception is logged and the sum
        /// so far is returned.
        /// </summary>
        private long GetSumFileSize(List<FileListContent> fileLists, FilePath filePath)
        {
            long fileSumSize = 0;
            try
            {
                foreach (FileListContent item in fileLists)
                {
                    if (FileTypeEnum.file.ToString() == item.type)
                    {
                        fileSumSize += (long)item.size;
                    }

                    if (FileTypeEnum.dir.ToString() == item.type)
                    {
                        PathViewModel viewModel = new PathViewModel
                        {
                            ParentPathData = filePath,
                            ObjectNum = item.object_num,
                            ObjectName = item.name
                        };

                        // Folders are listed with branch home under the given parent path, and
                        // their children are summed by a nested call with the returned path.
                        FilelistResultModel filelistResult = APIFunc.GetFilelist(viewModel, _target, new FileListPageCondition(), FileScopeEnum.home.ToString(), "-1");

                        if (filelistResult != null)
                        {
                            if (filelistResult.access_status.success)
                            {
                                if (filelistResult.filelist != null && filelistResult.filelist.content != null && filelistResult.filelist.content.Count > 0)
                                {
                                    long sumSubTemp = GetSumFileSize(filelistResult.filelist.content, filelistResult.path);
                                    if (sumSubTemp == -1)
                                    {
                                        return -1;
                                    }
                                    fileSumSize += sumSubTemp;
                                }
                            }
                            else
                            {
                                // Runs on a worker thread, so the toast goes through the main
                                // window's Dispatcher.
                                LocalSetting.MainWind.Dispatcher.Invoke(() =>
                                {
                                    LocalSetting.ToastMessageShow(filelistResult.access_status.message, true);
                                });
                                return -1;
                            }
                        }
                        else
                        {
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
                LogUtil.Error(ex);
            }
            return fileSumSize;
        }

        /// <summary>
        /// Downloads dragged rows into destPath after checking the free space there against their
        /// total size; a -1 total means a listing failed and nothing is downloaded.
        /// </summary>
        private async void DownloadFiles(List<FileListContent> fileLists, FilePath filePath, string destPath)
        {
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);
                CommonUtils.DoEvents();

                long fileSize = await Task.Factory.StartNew(() =>
                 {
                     return GetSumFileSize(fileLists, filePath);
                 });

                if (fileSize == -1)
                {
                    return;
                }

                if (!LocalSetting.ISDiskSpaceSufficient(fileSize, destPath))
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
        /// Recreates the rows under destPath: files are downloaded into it, and each folder becomes
        /// a subdirectory filled by a nested call. Example: folder D holding f.txt and an empty
        /// folder E, with destPath Out, gives Out\D\f.txt and an empty Out\D\E. A folder whose
        /// listing is empty or fails becomes an empty directory.
        /// </summary>
        private void DownloadAllSubFiles(List<FileListContent> fileLists, FilePath filePath, string destPath)
        {
            try
            {
                foreach (FileListContent item in fileLists)
                {
                    if (FileTypeEnum.file.ToString() == item.type)
                    {
                        LocalSetting.DownloadFile(item, item.name, filePath, _target, destPath);
                    }

                    if (FileTypeEnum.dir.ToString() == item.type)
                    {
                        // Path.Combine gives the folder's local path under destPath.
                        string destPathSub = Path.Combine(destPath, item.name);

                        FilelistResultModel filelistResult = APIFunc.GetFilelist(new PathViewModel()
                        {
                            ParentPathData = filePath,
                            ObjectNum = item.object_num,
                            ObjectName = item.name
                        }, _target, new FileListPageCondition(), FileScopeEnum.home.ToString(), "-1");

                        if (filelistResult != null && filelistResult.filelist != null && filelistResult.filelist.content != null && filelistResult.filelist.content.Count > 0)
                        {
                            DownloadAllSubFiles(filelistResult.filelist.content, filelistResult.path, destPathSub);
                        }
                        else //建立新空文件夹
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
        /// Puts the dragged rows in the order of the list's current sort; the caller passes
        /// _fileListsMove itself and each branch assigns a new sorted list to it. Fewer than two
        /// rows return at once, and a sort on another property leaves the order unchanged. Without
        /// any sort the rows are ordered by type descending and, within a type, by update_time
        /// descending, because the second OrderByDescending re-sorts the whole sequence and LINQ
        /// sorting is stable.
        /// </summary>
        private void SortFileListsMove(List<FileListContent> fileLists)
        {
            try
            {
                if (fileLists == null || fileLists.Count <= 1)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(_sortDescription.PropertyName))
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
                    }
                }
                else //默认倒序
                {
                    _fileListsMove = fileLists.OrderByDescending(x => x.update_time).OrderByDescending(x => x.type).ToList();
                }

            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        #endregion

        #region File FolderEvent

        #region File FolderOperationEvent
        /// <summary>
        /// Returns false, with a toast saying why, for rows under virus check or flagged as virus,
        /// and true for every other status; most single-row actions call it before doing anything.
        /// </summary>
        private bool VirusCheckStatus(string virus_result)
        {
            bool vitusStatus = false;
            if (((int)VirusResultEnum.Checking).ToString() == virus_result)
            {
                LocalSetting.ToastMessageShow(this.FindResource("Msg_VirusChecking").ToString(), true);
            }
            else if (((int)VirusResultEnum.Virus).ToString() == virus_result)
            {
                LocalSetting.ToastMessageShow(this.FindResource("Msg_IsVirusFile").ToString(), true);
            }
            else
            {
                vitusStatus = true;
            }
            return vitusStatus;
        }

        //创建文件夹，修改文件名及废除文件夹/删除文件夹后刷新文件列表（和树形列表）
        private async void CreateFolderView(TextBox textBox, string fileName)
        {
            // Creates the folder typed into the placeholder row. The _isOperating check makes a
            // call that arrives while a create or rename waits for the server return at once;
            // finally clears it again.
            if (_isOperating)
            {
                return;
            }
            _isOperating = true;
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                // A non-blank name creates the folder in the folder on screen, and on success the
                // reload replaces the placeholder with the real folder. A failure keeps the
                // placeholder and puts focus back in its editor if still visible, so the name can
                // be corrected.
                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    LocalSetting.ShowWaiting(tagShow);

                    FoldersResultModel foldersResult = await Task.Factory.StartNew(() =>
                    {
                        return APIFunc.CreateFolder(_fileView.PathData, fileName, _target, "-1", (int)FolderCreateTypeEnum.Create);
                    });

                    if (foldersResult != null && foldersResult.access_status != null)
                    {
                        if (foldersResult.access_status.success)
                        {
                            LocalSetting.ToastMessageShow(this.FindResource("Msg_Saved").ToString(), false);
                            RefreshClick(null);
                        }
                        else
                        {
                            LocalSetting.ToastMessageShow(foldersResult.access_status.message, true);

                            this.Dispatcher.Invoke(() =>
                            {
                                if (textBox != null && textBox.Visibility == Visibility.Visible)
                                {
                                    textBox.Focus();
                                }
                            });
                        }
                    }
                }
                else
                {
                    // A blank name cancels: the first placeholder row is removed. The return
                    // inside the loop still runs finally, which clears the guard.
                    for (int i = 0; i < _fileView.FileListData.Count; i++)
                    {
                        if (LocalSetting.NewFileObj.Equals(_fileView.FileListData[i].object_num))
                        {
                            _fileView.FileListData.RemoveAt(i);
                            return;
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
                LocalSetting.CloseWaiting(tagShow);
            }
        }

        /// <summary>
        /// Sends the rename for a row whose EditFileName holds the new base name. On success the
        /// server's name, extension and time are applied to the row in place, editing ends, and the
        /// tree node of the folder on screen is refreshed so a renamed subfolder shows there. A
        /// success without file info or a null response reloads the list; a failure shows the
        /// server message and leaves the row in rename mode.
        /// </summary>
        private async void RenameFileView(FileListContent fileListContent)
        {
            if (_isOperating)
            {
                return;
            }
            _isOperating = true;
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);

                FilesFoldersNameResultModel renameInfo = await Task.Factory.StartNew(() =>
                {
                    return APIFunc.RenameFile(_fileView.PathData, fileListContent, _target, "");
                });

                if (renameInfo != null && renameInfo.access_status != null)
                {
                    if (renameInfo.access_status.success)
                    {
                        if (renameInfo.fileinfo != null)
                        {
                            fileListContent.name = renameInfo.fileinfo.name; //重命名后的名称
                            fileListContent.extension = renameInfo.fileinfo.extension; //重命名后的扩展名
                            fileListContent.update_time = renameInfo.fileinfo.update_time; //重命名后的更新时间

                            fileListContent.EditNameTag = 0; //编辑状态取消
                            fileListContent.EditFileName = "";

                            LocalSetting.ToastMessageShow(this.FindResource("Msg_Saved").ToString(), false);
                            // Redraws the rows so the new name and the ended edit state appear.
                            lv_file.Items.Refresh();

                            TryRefresh(LocalSetting.MainWind.tvi_MyFolder, _fileView.ObjectNum);
                        }
                        else
                        {
                            RefreshClick(null);
                        }
                    }
                    else
                    {
                        LocalSetting.ToastMessageShow(renameInfo.access_status.message, true);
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
        /// Deletes the selected rows from the folder on screen, skipping the new-folder placeholder
        /// and rows without a number. Success reloads the list; a server error shows its message; a
        /// null answer shows the network message. If only the placeholder was selected, the list is
        /// just reloaded, which drops it.
        /// </summary>
        private async void DeleteFileView()
        {
            DeleteFileList deleteFileList = new DeleteFileList();
            deleteFileList.path_num = _fileView.PathData.path_num;
            deleteFileList.path_name = _fileView.PathData.path_name;
            deleteFileList.files = new List<CommonFileInfo>();
            foreach (FileListContent fileListContent in lv_file.SelectedItems)
            {
                if (!string.IsNullOrEmpty(fileListContent.object_num) && fileListContent.object_num != LocalSetting.NewFileObj)
                {
                    CommonFileInfo fileInfo = new CommonFileInfo
                    {
                        object_num = fileListContent.object_num,
                        object_name = fileListContent.name,
                        type = fileListContent.type
                    };
                    deleteFileList.files.Add(fileInfo);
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
                        return APIFunc.DeleteFile(deleteFileList, _target);
                    });

                    if (result != null && result.access_status != null)
                    {
                        if (result.access_status.success)
                        {
                            LocalSetting.ToastMessageShow(this.FindResource("Msg_Deleted").ToString(), false);
                            RefreshClick(null);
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
                RefreshClick(null);
            }
        }

        /// <summary>
        /// Adds the given rows, placeholder excluded, to favorites. On success favorite_num is set
        /// to 1 on those rows and the rows are redrawn; the context menu reads that value to offer
        /// Unfavorite instead of Favorite next time.
        /// </summary>
        private async void FavoriteFile(List<FileListContent> fileList)
        {
            List<FavoriteFileList> favoriteFileLists = new List<FavoriteFileList>();
            foreach (FileListContent fileListContent in fileList)
            {
                if (!string.IsNullOrEmpty(fileListContent.object_num) && fileListContent.object_num != LocalSetting.NewFileObj)
                {
                    FavoriteFileList favoriteFileList = new FavoriteFileList
                    {
                        scope = _target,
                        object_num = fileListContent.object_num,
                        object_name = fileListContent.name,
                        type = fileListContent.type
                    };
                    favoriteFileLists.Add(favoriteFileList);
                }
            }

            if (favoriteFileLists.Count > 0)
            {
                string tagShow = DateTime.Now.Ticks.ToString();
                try
                {
                    LocalSetting.ShowWaiting(tagShow);

                    ResultAccessStatus result = await Task.Factory.StartNew(() =>
                    {
                        return APIFunc.FavoriteFile(_fileView.PathData, favoriteFileLists, _target, "");
                    });

                    if (result != null)
                    {
                        if (result.access_status.success)
                        {
                            LocalSetting.ToastMessageShow(this.FindResource("Msg_Saved").ToString(), false);

                            foreach (FileListContent fileListContent in fileList)
                            {
                                if (!string.IsNullOrEmpty(fileListContent.object_num) && fileListContent.object_num != LocalSetting.NewFileObj)
                                {
                                    fileListContent.favorite_num = 1; //收藏
                                }
                            }
                            lv_file.Items.Refresh();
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
        /// Counterpart of FavoriteFile: removes the favorites and sets favorite_num back to 0 on
        /// success.
        /// </summary>
        private async void UnFavoriteFile(List<FileListContent> fileList)
        {
            List<FavoriteFileList> favoriteFileLists = new List<FavoriteFileList>();
            foreach (FileListContent fileListContent in fileList)
            {
                if (!string.IsNullOrEmpty(fileListContent.object_num) && fileListContent.object_num != LocalSetting.NewFileObj)
                {
                    FavoriteFileList favoriteFileList = new FavoriteFileList
                    {
                        scope = _target,
                        object_num = fileListContent.object_num,
                        object_name = fileListContent.name,
                        type = fileListContent.type
                    };
                    favoriteFileLists.Add(favoriteFileList);
                }
            }

            if (favoriteFileLists.Count > 0)
            {
                string tagShow = DateTime.Now.Ticks.ToString();
                try
                {
                    LocalSetting.ShowWaiting(tagShow);

                    ResultAccessStatus result = await Task.Factory.StartNew(() =>
                    {
                        return APIFunc.UnFavoriteFile(_fileView.PathData, favoriteFileLists, _target, "");
                    });

                    if (result != null)
                    {
                        if (result.access_status.success)
                        {
                            LocalSetting.ToastMessageShow(this.FindResource("Msg_Saved").ToString(), false);

                            foreach (FileListContent fileListContent in fileList)
                            {
                                if (!string.IsNullOrEmpty(fileListContent.object_num) && fileListContent.object_num != LocalSetting.NewFileObj)
                                {
                                    fileListContent.favorite_num = 0; //非收藏
                                }
                            }
                            lv_file.Items.Refresh();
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
        #endregion

        #region Sort
        /// <summary>
        /// Column header click: a new header sorts ascending, the same header again flips the
        /// direction, and the arrow template moves to the clicked header. Example: Name then Name
        /// gives Name descending; clicking Size next gives Size ascending and removes Name's arrow.
        /// The padding header to the right of the last column is ignored.
        /// </summary>
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                var headerClicked = e.OriginalSource as GridViewColumnHeader;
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
                    // Only headers whose content is a non-blank string can be sorted; others
                    // change nothing, including the stored header and direction.
                    string header = headerClicked.Column.Header as string;
                    if (header != null && !string.IsNullOrWhiteSpace(header))
                    {
                        Sort(header, direction);
                        if (direction == ListSortDirection.Ascending)
                        {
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
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Maps the localized header text back to a row property and sorts the default view by that
        /// one key. Header text matching none of the three titles leaves the property name empty.
        /// The description is kept in _sortDescription so dragged rows can be ordered the same way.
        /// </summary>
        private void Sort(string sortBy, ListSortDirection direction)
        {
            ICollectionView dataView = CollectionViewSource.GetDefaultView(lv_file.ItemsSource);
            string sortBind = "";
            if (sortBy == LocalSetting.GetLanguageResources("GridView_FileName"))
            {
                sortBind = "name";
            }
            if (sortBy == LocalSetting.GetLanguageResources("GridView_UpdatedTime"))
            {
                sortBind = "update_time";
            }
            if (sortBy == LocalSetting.GetLanguageResources("GridView_Size"))
            {
                sortBind = "size";
            }

            dataView.SortDescriptions.Clear();
            SortDescription sd = new SortDescription(sortBind, direction);
            _sortDescription = sd;
            dataView.SortDescriptions.Add(sd);
            dataView.Refresh();
        }
        #endregion

        /// <summary>
        /// Focuses the list, and unchecks the header box when rows were only removed from the
        /// selection and not every row is still selected.
        /// </summary>
        private void Lv_file_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                lv_file.Focus();
                if (e.AddedItems != null && e.RemovedItems != null && e.AddedItems.Count <= 0 && e.RemovedItems.Count > 0)
                {
                    if (lv_file.SelectedItems == null || lv_file.SelectedItems.Count == 0
                        || lv_file.SelectedItems.Count < lv_file.Items.Count)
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
        /// Finds the checkbox named ckb_all inside lv_file's visual tree and unchecks it; nothing
        /// happens when it is not there.
        /// </summary>
        private void CkbAll_UnChecked()
        {
            try
            {
                Control item = CommonUtils.GetChildObject<Control>(lv_file, "ckb_all");
                if (item != null)
                {
                    (item as CheckBox).IsChecked = false;
                }
            }
            catch { }
        }
        #endregion

        #region List Right Click
        /// <summary>
        /// Returns true for any status other than Checking and Virus, without a toast; the context
        /// menu uses it to enable or disable items without messages.
        /// </summary>
        private bool UnCheckingOrVirus(string virusResult)
        {
            if (((int)VirusResultEnum.Checking).ToString() != virusResult && ((int)VirusResultEnum.Virus).ToString() != virusResult)
            {
                return true;
            }
            return false;
        }

        //对每个MenuItem控制Enable
        private void Lv_file_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Sets up both context menus each time one opens. Items are matched by Name and given
            // Visibility, IsEnabled and an Opacity of 0.4 for the disabled look or 1 for the
            // enabled one, based on selection count, row type, search mode, virus status, lock and
            // delete flags.
            try
            {
                #region ListViewContentMenu
                // The list menu serves the empty area of the list. Its paste item is shown only
                // with a stored copy or move and kept only where CanPaste allows.
                ContextMenu listViewContextMenu = this.Resources["ListViewContextMenu"] as ContextMenu;
                foreach (MenuItem menuItem in listViewContextMenu.Items)
                {
                    if ("ListViewPasteCommand".Equals(menuItem.Name))
                    {
                        if (IsHavePasteItem())
                        {
                            menuItem.Visibility = Visibility.Visible;
                            if (CanPaste())
                            {
                                menuItem.IsEnabled = true;
                                menuItem.Opacity = 1;
                            }
                            else
                            {
                                menuItem.Visibility = Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            menuItem.Visibility = Visibility.Collapsed;
                        }
                    }

                    // This applies to every item of the list menu, the paste item included.
                    if (_isSearching)
                    {
                        menuItem.IsEnabled = false;
                        menuItem.Opacity = 0.4;
                    }
                    else
                    {
                        menuItem.IsEnabled = true;
                        menuItem.Opacity = 1;
                    }
                }
                #endregion ListViewContentMenu

                #region FileContentMenu
                // The file menu serves rows. arrMenu lists the items offered for folders;
                // shortcuts get the same list without share and offline, and several selected rows
                // show only these items, enabled just for copy, move and delete.
                ContextMenu fileContextMenu = this.Resources["FileContextMenu"] as ContextMenu;
                List<string> arrMenu = new List<string>() {
                        "OpenCommand","RenameCommand","CopyCommand","MoveCommand","DeleteCommand", "MyShareCommand","OfflineCommand"};

                foreach (MenuItem menuItem in fileContextMenu.Items)
                {
                    switch (menuItem.Name)
                    {
                        // Same rule as the list menu's paste, except that here only this item is
                        // disabled during search.
                        case "PasteCommand":
                            if (IsHavePasteItem())
                            {
                                menuItem.Visibility = Visibility.Visible;
                                if (CanPaste())
                                {
                                    menuItem.IsEnabled = true;
                                    menuItem.Opacity = 1;
                                }
                                else
                                {
                                    menuItem.Visibility = Visibility.Collapsed;
                                }
                            }
                            else
                            {
                                menuItem.Visibility = Visibility.Collapsed;
                            }
                            if (_isSearching)
                            {
                                menuItem.IsEnabled = false;
                                menuItem.Opacity = 0.4;
                            }
                            break;
                        // Favorite appears for one non-shortcut row not yet favorited, enabled
                        // only outside search and for a status other than checking or virus; with
                        // several rows selected it is shown disabled.
                        case "FavoriteCommand":
                            if (lv_file.SelectedItems.Count == 1)
                            {
                                FileListContent fc = lv_file.SelectedItem as FileListContent;
                                if (FileTypeEnum.shortcut.ToString().Equals(fc.type))
                                {
                                    menuItem.Visibility = Visibility.Collapsed;
                                }
                                else
                                {
                                    if (fc.favorite_num == 0)
                                    {
                                        menuItem.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        menuItem.Visibility = Visibility.Collapsed;
                                    }
                                    if (!_isSearching && UnCheckingOrVirus(fc.virus_result))
                                    {
                                        menuItem.IsEnabled = true;
                                        menuItem.Opacity = 1d;
                                    }
                                    else
                                    {
                                        menuItem.IsEnabled = false;
                                        menuItem.Opacity = 0.4;
                                    }
                                }
                            }
                            else
                            {
                                menuItem.Visibility = Visibility.Visible;
                                menuItem.IsEnabled = false;
                                menuItem.Opacity = 0.4;
                            }
                            break;
                        // Unfavorite appears for one non-shortcut row already favorited, with the
                        // same enabling rule; with several rows it is hidden.
                        case "UnfavoriteCommand":
                            if (lv_file.SelectedItems.Count == 1)
                            {
                                FileListContent fc = lv_file.SelectedItem as FileListContent;
                                if (FileTypeEnum.shortcut.ToString().Equals(fc.type))
                                {
                                    menuItem.Visibility = Visibility.Collapsed;
                                }
                                else
                                {
                                    if (fc.favorite_num == 1)
                                    {
                                        menuItem.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        menuItem.Visibility = Visibility.Collapsed;
                                    }
                                    if (!_isSearching && UnCheckingOrVirus(fc.virus_result))
                                    {
                                        menuItem.IsEnabled = true;
                                        menuItem.Opacity = 1d;
                                    }
                                    else
                                    {
                                        menuItem.IsEnabled = false;
                                        menuItem.Opacity = 0.4;
                                    }
                                }
                            }
                            else
                            {
                                menuItem.Visibility = Visibility.Collapsed;
                            }
                            break;
                        // Restore is offered only in search results, and enabled for one selected
                        // row that is marked deleted and is not under virus check or flagged.
                        case "RestoreCommand":
                            //搜索项是OK的
                            if (_isSearching)
                            {
                                menuItem.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                menuItem.Visibility = Visibility.Collapsed;
                            }
                            if (lv_file.SelectedItems.Count == 1)
                            {
                                FileListContent fc = lv_file.SelectedItem as FileListContent;
                                if (fc.delete_flag == (int)WebAPIHelper.FileDeleteStatusEnum.Deleted && UnCheckingOrVirus(fc.virus_result))
                                {
                                    menuItem.IsEnabled = true;
                                    menuItem.Opacity = 1d;
                                }
                                else
                                {
                                    menuItem.IsEnabled = false;
                                    menuItem.Opacity = 0.4;
                                }
                            }
                            else
                            {
                                menuItem.IsEnabled = false;
                                menuItem.Opacity = 0.4;
                            }

                            break;
                        // Create shortcut is hidden during search. For one folder row it is
                        // enabled; for one shortcut row it is shown disabled; otherwise hidden.
                        case "ShortcutCommand":
                            if (_isSearching)
                            {
                                menuItem.Visibility = Visibility.Collapsed;
                            }
                            else if (lv_file.SelectedItems.Count == 1)
                            {
                                FileListContent fc = lv_file.SelectedItem as FileListContent;
                                if (FileTypeEnum.dir.ToString().Equals(fc.type))
                                {
                                    menuItem.Visibility = Visibility.Visible;
                                    menuItem.IsEnabled = true;
                                    menuItem.Opacity = 1d;
                                }
                                else if (FileTypeEnum.shortcut.ToString().Equals(fc.type))
                                {
                                    menuItem.Visibility = Visibility.Visible;
                                    menuItem.IsEnabled = false;
                                    menuItem.Opacity = 0.4;
                                }
                                else
                                {
                                    menuItem.Visibility = Visibility.Collapsed;
                                }
                            }
                            else
                            {
                                menuItem.Visibility = Visibility.Collapsed;
                            }
                            break;
                        // Download link is hidden once a folder or shortcut is found in the
                        // selection. Otherwise the first row that is under virus check,
                        // virus-flagged, download-locked or deleted shows it disabled. Example: a
                        // locked file followed by a folder first disables it, then the folder
                        // hides it.
                        case "DownloadLinkCommand":
                            if (lv_file.SelectedItems.Count > 0)
                            {
                                bool isBreak = false;
                                foreach (FileListContent fileListContent in lv_file.SelectedItems)
                                {
                                    if (FileTypeEnum.dir.ToString().Equals(fileListContent.type) || 
                                        FileTypeEnum.shortcut.ToString().Equals(fileListContent.type))
                                    {
                                        menuItem.Visibility = Visibility.Collapsed;
                                        isBreak = true;
                                        break;
                                    }
                                    else if (!isBreak)
                                    {
                                        if (!UnCheckingOrVirus(fileListContent.virus_result) || 1 == fileListContent.dw_lock || fileListContent.delete_flag == (int)WebAPIHelper.FileDeleteStatusEnum.Deleted) //被上锁了
                                        {
                                            menuItem.Visibility = Visibility.Visible;
                                            menuItem.IsEnabled = false;
                                            menuItem.Opacity = 0.4;
                                            isBreak = true;
                                        }
                                    }
                                }
                                if (!isBreak)
                                {
                                    menuItem.Visibility = Visibility.Visible;
                                    menuItem.IsEnabled = true;
                                    menuItem.Opacity = 1d;
                                }
                            }
                            else
                            {
                                menuItem.Visibility = Visibility.Collapsed;
                            }
                            break;
                        // One folder row gets the folder-info icon and title, one file row the
                        // file-info ones, each disabled when the row is deleted; a shortcut hides
                        // it. With several rows it shows disabled in search and is hidden
                        // otherwise.
                        case "FileInfoCommand":
                            if (lv_file.SelectedItems.Count == 1)
                            {
                                FileListContent fc = lv_file.SelectedItem as FileListContent;
                                if (FileTypeEnum.dir.ToString() == fc.type)
                                {
                                    PackIcon packIcon = new PackIcon()
                                    {
                                        Kind = PackIconKind.FolderInformationOutline,
                                    };
                                    menuItem.Icon = packIcon;
                                    menuItem.Header = GetLangResource("FolderInfo");

                                    menuItem.Visibility = Visibility.Visible;
                                    if (fc.delete_flag == (int)WebAPIHelper.FileDeleteStatusEnum.Deleted)
                                    {
                                        menuItem.IsEnabled = false;
                                        menuItem.Opacity = 0.4;
                                    }
                                    else
                                    {
                                        menuItem.IsEnabled = true;
                                        menuItem.Opacity = 1d;
                                    }
                                }
                                else if (FileTypeEnum.file.ToString() == fc.type)
                                {
                                    PackIcon packIcon = new PackIcon()
                                    {
                                        Kind = PackIconKind.InformationOutline,
                                    };
                                    menuItem.Icon = packIcon;
                                    menuItem.Header = GetLangResource("FileInfo");
                                    menuItem.Visibility = Visibility.Visible;
                                    if (fc.delete_flag == (int)WebAPIHelper.FileDeleteStatusEnum.Deleted)
                                    {
                                        menuItem.IsEnabled = false;
                                        menuItem.Opacity = 0.4;
                                    }
                                    else
                                    {
                                        menuItem.IsEnabled = true;
                                        menuItem.Opacity = 1d;
                                    }
                                }
                                else
                                {
                                    menuItem.Visibility = Visibility.Collapsed;
                                }
                            }
                            else if (_isSearching)
                            {
                                PackIcon packIcon = new PackIcon()
                                {
                                    Kind = PackIconKind.InformationOutline,
                                };
                                menuItem.Icon = packIcon;
                                menuItem.Header = GetLangResource("FileInfo");

                                menuItem.Visibility = Visibility.Visible;
                                menuItem.IsEnabled = false;
                                menuItem.Opacity = 0.4;
                            }
                            else
                            {
                                menuItem.Visibility = Visibility.Collapsed;
                            }
                            break;
                        // Every other item. For one row in search results: visible, and for rows
                        // not deleted only the read-only items (download, link, share, version,
                        // info, open, open with, offline) are enabled, those except info only
                        // without a virus flag; deleted rows disable everything. Outside search a
                        // file shows every item, enabled when its status is neither checking nor
                        // virus or for delete and info; shortcuts and folders show only arrMenu
                        // items.
                        default:
                            //正常处理的Button
                            if (lv_file.SelectedItems.Count == 1)
                            {
                                FileListContent fc = lv_file.SelectedItem as FileListContent;
                                if (_isSearching)
                                {
                                    menuItem.Visibility = Visibility.Visible;
                                    if (fc.delete_flag == 0)
                                    {
                                        if ("DownloadCommand".Equals(menuItem.Name)
                                            || "DownloadLinkCommand".Equals(menuItem.Name)
                                            || "MyShareCommand".Equals(menuItem.Name)
                                            || "VersionCommand".Equals(menuItem.Name)
                                            || "FileInfoCommand".Equals(menuItem.Name)
                                            || "OpenCommand".Equals(menuItem.Name)
                                            || "OpenWithCommand".Equals(menuItem.Name)
                                            || "OfflineCommand".Equals(menuItem.Name)
                                            )
                                        {
                                            // Info stays enabled even for a flagged row.
                                            if (UnCheckingOrVirus(fc.virus_result) || "FileInfoCommand".Equals(menuItem.Name))
                                            {
                                                menuItem.IsEnabled = true;
                                                menuItem.Opacity = 1d;
                                            }
                                            else
                                            {
                                                menuItem.IsEnabled = false;
                                                menuItem.Opacity = 0.4;
                                            }
                                        }
                                        else
                                        {
                                            menuItem.IsEnabled = false;
                                            menuItem.Opacity = 0.4;
                                        }
                                    }
                                    else
                                    {
                                        menuItem.IsEnabled = false;
                                        menuItem.Opacity = 0.4;
                                    }
                                }
                                else
                                {
                                    if (FileTypeEnum.file.ToString().Equals(fc.type))
                                    {
                                        if (UnCheckingOrVirus(fc.virus_result)
                                            || "DeleteCommand".Equals(menuItem.Name)
                                            || "FileInfoCommand".Equals(menuItem.Name))
                                        {
                                            menuItem.IsEnabled = true;
                                            menuItem.Opacity = 1d;
                                        }
                                        else
                                        {
                                            menuItem.IsEnabled = false;
                                            menuItem.Opacity = 0.4;
                                        }
                                        menuItem.Visibility = Visibility.Visible;
                                    }
                                    else if (FileTypeEnum.shortcut.ToString().Equals(fc.type))
                                    {
                                        // Shortcuts drop share and offline from arrMenu;
                                        // everything else is hidden for them.
                                        if (arrMenu.Contains(menuItem.Name) && !"MyShareCommand".Equals(menuItem.Name) && !"OfflineCommand".Equals(menuItem.Name))
                                        {
                                            menuItem.IsEnabled = true;
                                            menuItem.Opacity = 1d;
                                            menuItem.Visibility = Visibility.Visible;
                                        }
                                        else
                                        {
                                            menuItem.Visibility = Visibility.Collapsed;
                                        }
                                    }
                                    else if (FileTypeEnum.dir.ToString().Equals(fc.type))
                                    {
                                        if (arrMenu.Contains(menuItem.Name))
                                        {
                                            menuItem.IsEnabled = true;
                                            menuItem.Opacity = 1d;
                                            menuItem.Visibility = Visibility.Visible;
                                        }
                                        else
                                        {
                                            menuItem.Visibility = Visibility.Collapsed;
                                        }
                                    }
                                }
                                // The version item is hidden for files when the user's
                                // version_flag is off, overriding the type rules above.
                                if ("VersionCommand".Equals(menuItem.Name))
                                {
                                    if (FileTypeEnum.file.ToString().Equals(fc.type))
                                    {
                                        //hide
                                        if (!LocalSetting.LoginUserInfo.version_flag)
                                        {
                                            menuItem.Visibility = Visibility.Collapsed;
                                        }
                                        else
                                        {
                                            menuItem.Visibility = Visibility.Visible;
                                        }

                                    }
                                }
                                //被上锁了
                                if ((((int)LockStatusEnum.Lock).ToString().Equals(fc.lock_status) || 1 == fc.dw_lock)
                                    && ("MoveCommand".Equals(menuItem.Name) || "DeleteCommand".Equals(menuItem.Name)
                                    || "OpenCommand".Equals(menuItem.Name) || "RenameCommand".Equals(menuItem.Name)
                                    || "OpenWithCommand".Equals(menuItem.Name)))
                                {
                                    // A row locked through lock_status or dw_lock also disables
                                    // move, delete, open, rename and open with, whatever was
                                    // decided above.
                                    menuItem.IsEnabled = false;
                                    menuItem.Opacity = 0.4;
                                }
                            }
                            else if (_isSearching)
                            {
                                // Several rows in search results: the item is shown disabled.
                                menuItem.Visibility = Visibility.Visible;
                                menuItem.IsEnabled = false;
                                menuItem.Opacity = 0.4;
                            }
                            else
                            {
                                if (arrMenu.Contains(menuItem.Name))
                                {
                                    if ("CopyCommand".Equals(menuItem.Name) || "MoveCommand".Equals(menuItem.Name)
                                        || "DeleteCommand".Equals(menuItem.Name))
                                    {
                                        menuItem.IsEnabled = true;
                                        menuItem.Opacity = 1d;
                                        menuItem.Visibility = Visibility.Visible;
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
                                    menuItem.Visibility = Visibility.Collapsed;
                                }

                                // Across several rows, one row under virus check or flagged
                                // disables every item except delete, and one locked row disables
                                // move and delete.
                                foreach (FileListContent fileListContent in lv_file.SelectedItems)
                                {
                                    //病毒不能操作
                                    if (!UnCheckingOrVirus(fileListContent.virus_result) && !"DeleteCommand".Equals(menuItem.Name))
                                    {
                                        menuItem.IsEnabled = false;
                                        menuItem.Opacity = 0.4;
                                    }

                                    //被上锁了
                                    if (((int)LockStatusEnum.Lock).ToString().Equals(fileListContent.lock_status) || 1 == fileListContent.dw_lock)
                                    {
                                        if ("MoveCommand".Equals(menuItem.Name) || "DeleteCommand".Equals(menuItem.Name))
                                        {
                                            menuItem.IsEnabled = false;
                                            menuItem.Opacity = 0.4;
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }
                #endregion FileContentMenu

                // A right-click on empty space (the ScrollViewer itself) clears the selection, so
                // the menu that opens does not act on rows selected before.
                if (e.OriginalSource is ScrollViewer)
                {
                    lv_file.SelectedItems.Clear();
                    CkbAll_UnChecked();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Routes a context menu click by the item's Name to its handler. Open and open-with share
        /// OpenClick with a key, favorite and unfavorite share FavoriteClick with the item name,
        /// and the list menu's add-folder, upload and paste items reuse the file menu handlers.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                switch ((sender as MenuItem).Name.ToString())
                {
                    case "OpenCommand":
                        OpenClick("Open");
                        break;
                    case "OpenWithCommand":
                        OpenClick("OpenWith");
                        break;
                    case "DownloadCommand":
                        DownloadClick(null);
                        break;
                    case "OfflineCommand":
                        OfflineClick(null);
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
                    case "DeleteCommand":
                        DeleteClick(null);
                        break;
                    case "DownloadLinkCommand":
                        DownloadLinkClick(null);
                        break;
                    case "MyShareCommand":
                        MyShareClick(null);
                        break;
                    case "FavoriteCommand":
                        FavoriteClick("FavoriteCommand");
                        break;
                    case "UnfavoriteCommand":
                        FavoriteClick("UnfavoriteCommand");
                        break;
                    case "TagCommand":
                        TagClick(null);
                        break;
                    case "VersionCommand":
                        VersionClick(null);
                        break;
                    case "RestoreCommand":
                        RestoreClick(null);
                        break;
                    case "ShortcutCommand":
                        ShortcutCommand(null);
                        break;
                    case "FileInfoCommand":
                        FileInfoClick(null);
                        break;
                    case "AddFolderCommand":
                        AddFolderClick(null);
                        break;
                    case "UploadCommand":
                        UploadClick(null);
                        break;
                    case "ListViewAddFolderCommand":
                        AddFolderClick(null);
                        break;
                    case "ListViewUploadCommand":
                        UploadClick(null);
                        break;
                    case "ListViewPasteCommand":
                        PasteClick(null);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        #endregion

        #region Oper File

        /// <summary>
        /// Opens the selected row: folders and shortcuts are navigated into with a history entry,
        /// anything else is handed to LocalSetting.OpenFile. Deleted rows, rows under virus check
        /// or flagged, and rows being edited are skipped.
        /// </summary>
        private void OpenClick(object para)
        {
            try
            {
                if (lv_file.SelectedItem == null)
                {
                    return;
                }
                FileListContent fileListContent = (FileListContent)lv_file.SelectedItem;
                if (fileListContent.delete_flag == (int)WebAPIHelper.FileDeleteStatusEnum.Deleted)
                {
                    return;
                }
                if (fileListContent != null && VirusCheckStatus(fileListContent.virus_result))
                {
                    if (fileListContent.EditNameTag > 0)
                    {
                        return;
                    }
                    // Folder and shortcut follow the same path; the shortcut's type in _pathView
                    // makes InitViewData list it with branch "shortcut".
                    if (FileTypeEnum.dir.ToString().Equals(fileListContent.type))
                    {
                        _pathView = new PathViewModel()
                        {
                            ParentPathData = _fileView.PathData,
                            ObjectNum = fileListContent.object_num,
                            ObjectName = fileListContent.name,
                            Type = fileListContent.type
                        };

                        InitViewData(_pathView, true);
                    }
                    else if (FileTypeEnum.shortcut.ToString().Equals(fileListContent.type))
                    {
                        _pathView = new PathViewModel()
                        {
                            ParentPathData = _fileView.PathData,
                            ObjectNum = fileListContent.object_num,
                            ObjectName = fileListContent.name,
                            Type = fileListContent.type
                        };

                        InitViewData(_pathView, true);
                    }
                    else
                    {
                        //是Open还是OpenWith
                        string openkey = para != null && !string.IsNullOrEmpty(para.ToString()) ? para.ToString() : "Open";
                        // The file is opened with its folder context: empty paths in search
                        // results, otherwise new FilePath objects holding the current folder's
                        // numbers and names, plus its access and type. A missing or empty para
                        // opens with "Open".
                        PathViewModel viewModel = new PathViewModel
                        {
                            Target = _fileView.Target
                        };

                        if (_isSearching)
                        {
                            viewModel.ParentPathData = new FilePath();
                            viewModel.PathData = new FilePath();
                            viewModel.ObjectNum = "";
                            viewModel.ObjectName = "";
                        }
                        else
                        {
                            viewModel.ParentPathData = new FilePath() { path_num = _fileView.ParentPathData?.path_num, path_name = _fileView.ParentPathData?.path_name };
                            viewModel.PathData = new FilePath() { path_num = _fileView.PathData?.path_num, path_name = _fileView.PathData?.path_name };
                            viewModel.ObjectNum = _fileView.ObjectNum;
                            viewModel.ObjectName = _fileView.ObjectName;
                            viewModel.Access = _fileView.Access;
                            viewModel.Type = _fileView.Type;
                        }
                        LocalSetting.OpenFile(fileListContent, viewModel, _target, "", "", _isSearching, openkey);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Puts the selected row into rename mode (EditNameTag 2) with EditFileName as the editor's
        /// starting text: the full name for folders and for files without extension, otherwise the
        /// name without its last extension. Example: "report.v2.pdf" with extension "pdf" starts as
        /// "report.v2".
        /// </summary>
        private void RenameClick(object para)
        {
            try
            {
                FileListContent fileListContent = lv_file.SelectedItem as FileListContent;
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
        /// Stores the selected rows, placeholder excluded, as a pending copy from the folder on
        /// screen; nothing is sent until paste. If any selected row is under virus check or
        /// flagged, nothing is stored and the distinct reasons are shown together.
        /// </summary>
        private void CopyClick(object para)
        {
            HashSet<string> messages = new HashSet<string>();
            try
            {
                List<FileListContent> fileLists = new List<FileListContent>();
                foreach (FileListContent fileListContent in lv_file.SelectedItems)
                {
                    if (!LocalSetting.NewFileObj.Equals(fileListContent.object_num))
                    {
                        fileLists.Add(fileListContent);
                    }
                    if (((int)VirusResultEnum.Checking).ToString() == fileListContent.virus_result)
                    {
                        messages.Add(this.FindResource("Msg_VirusChecking").ToString());
                    }
                    else if (((int)VirusResultEnum.Virus).ToString() == fileListContent.virus_result)
                    {
                        messages.Add(this.FindResource("Msg_IsVirusFile").ToString());
                    }
                }

                if (messages.Count > 0)
                {
                    string messageShow = "";
                    // Each reason is added with a newline and the last newline is cut off, so two
                    // reasons show as "A", a line break, "B".
                    foreach (string item in messages)
                    {
                        messageShow += item + Environment.NewLine;
                    }

                    LocalSetting.ToastMessageShow(messageShow.Substring(0, messageShow.LastIndexOf(Environment.NewLine)), true);
                }
                else if (fileLists.Count > 0)
                {
                    // POST marks a copy for APIFunc.FilesFoldersCopyMove.
                    _fileView.CopyOrMove = "POST";
                    _fileView.FilesFoldersCopyMove = new FilesFoldersPathParameters()
                    {
                        target = _target,
                        path_num = _fileView.PathData.path_num,
                        path_name = _fileView.PathData.path_name
                    };
                    _fileView.FilesFoldersCopyMove.file_list = new List<CommonFileInfo>();
                    foreach (FileListContent fileListContent in fileLists)
                    {
                        CommonFileInfo file = new CommonFileInfo
                        {
                            object_num = fileListContent.object_num,
                            object_name = fileListContent.name,
                            type = fileListContent.type
                        };
                        _fileView.FilesFoldersCopyMove.file_list.Add(file);
                    }
                    LocalSetting.ToastMessageShow(this.FindResource("Msg_Copied").ToString(), false);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Same as CopyClick, but stores a pending move with "PUT", which PasteClick also reflects
        /// in the folder tree.
        /// </summary>
        private void MoveClick(object para)
        {
            HashSet<string> messages = new HashSet<string>();
            try
            {
                List<FileListContent> fileLists = new List<FileListContent>();
                foreach (FileListContent fileListContent in lv_file.SelectedItems)
                {
                    if (!LocalSetting.NewFileObj.Equals(fileListContent.object_num))
                    {
                        fileLists.Add(fileListContent);
                    }
                    if (((int)VirusResultEnum.Checking).ToString() == fileListContent.virus_result)
                    {
                        messages.Add(this.FindResource("Msg_VirusChecking").ToString());
                    }
                    else if (((int)VirusResultEnum.Virus).ToString() == fileListContent.virus_result)
                    {
                        messages.Add(this.FindResource("Msg_IsVirusFile").ToString());
                    }
                }

                if (messages.Count > 0)
                {
                    string messageShow = "";
                    foreach (string item in messages)
                    {
                        messageShow += item + Environment.NewLine;
                    }

                    LocalSetting.ToastMessageShow(messageShow.Substring(0, messageShow.LastIndexOf(Environment.NewLine)), true);
                }
                else if (fileLists.Count > 0)
                {
                    // PUT marks a move.
                    _fileView.CopyOrMove = "PUT";
                    _fileView.FilesFoldersCopyMove = new FilesFoldersPathParameters()
                    {
                        target = _target,
                        path_num = _fileView.PathData.path_num,
                        path_name = _fileView.PathData.path_name
                    };
                    _fileView.FilesFoldersCopyMove.file_list = new List<CommonFileInfo>();
                    foreach (FileListContent fileListContent in fileLists)
                    {
                        CommonFileInfo file = new CommonFileInfo
                        {
                            object_num = fileListContent.object_num,
                            object_name = fileListContent.name,
                            type = fileListContent.type
                        };
                        _fileView.FilesFoldersCopyMove.file_list.Add(file);
                    }
                    LocalSetting.ToastMessageShow(this.FindResource("Msg_Copied").ToString(), false);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// After the user confirms in the delete window, the pending copy or move is dropped, then
        /// the selected rows are deleted.
        /// </summary>
        private void DeleteClick(object para)
        {
            try
            {
                if (lv_file.SelectedItems != null && lv_file.SelectedItems.Count > 0)
                {
                    DeleteWin winDelete = new DeleteWin(FunctionPageEnum.myFolder.ToString())
                    {
                        Owner = LocalSetting.MainWind
                    };
                    winDelete.ShowDialog();
                    if (true == winDelete.DialogResult)
                    {
                        _fileView.FilesFoldersCopyMove = new FilesFoldersPathParameters();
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
        /// Prepares a download link for the selected rows. Up to 50 rows; each must be a file that
        /// is not flagged, locked or deleted. Folders, shortcuts, flagged and deleted rows end it
        /// without a message, locked rows with one. With more than one row the total size may not
        /// exceed 5 GB counted as 5 × 1024³ = 5,368,709,120. Example: three files of 2 GB each
        /// reach 6 GB on the third and stop the action; a single file has no size limit here.
        /// </summary>
        private async void DownloadLinkClick(object para)
        {
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                if (lv_file.SelectedItems != null && lv_file.SelectedItems.Count > 0)
                {
                    LocalSetting.ShowWaiting(tagShow);

                    // More than 50 rows are refused before any other check, with a message naming
                    // both limits.
                    if (lv_file.SelectedItems.Count > 50)
                    {
                        LocalSetting.ToastMessageShow(String.Format(LocalSetting.GetLanguageResources("DownloadLink_NumAndSizeLimit"), "5GB", 50), true);
                        return;
                    }
                    List<DownloadLinkFileList> fileLists = new List<DownloadLinkFileList>();
                    double sumFileSize = 0;
                    foreach (FileListContent fileListContent in lv_file.SelectedItems)
                    {
                        if (FileTypeEnum.dir.ToString().Equals(fileListContent.type) || FileTypeEnum.shortcut.ToString().Equals(fileListContent.type))
                        {
                            return;
                        }
                        if (!UnCheckingOrVirus(fileListContent.virus_result))
                        {
                            return;
                        }
                        if (1 == fileListContent.dw_lock) //被上锁了
                        {
                            LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_Locked"), true);
                            return;
                        }
                        if (fileListContent.delete_flag == (int)WebAPIHelper.FileDeleteStatusEnum.Deleted) //REcycle Bin的无效项再次过滤
                        {
                            return;
                        }

                        sumFileSize += fileListContent.size;
                        if (lv_file.SelectedItems.Count > 1 && sumFileSize > 5d * 1024 * 1024 * 1024)
                        {
                            LocalSetting.ToastMessageShow(String.Format(LocalSetting.GetLanguageResources("DownloadLink_NumAndSizeLimit"), "5GB", 50), true);
                            return;
                        }

                        DownloadLinkFileList fileItem = new DownloadLinkFileList() {
                            object_num = fileListContent.object_num,
                            object_name = fileListContent.name,
                            type = fileListContent.type,
                            size = fileListContent.size,
                            scope = fileListContent.scope,
                            extension = fileListContent.extension
                        };

                        fileLists.Add(fileItem);
                    }

                    // The server is asked first with the local time zone; its dw_attribute answer
                    // is passed to the link window.
                    DownloadLinkPrepareRequestModel downloadLinkPrepareRequest = new DownloadLinkPrepareRequestModel()
                    {
                        local_timezone = CommonUtils.GetLocalZoneTime("")
                    };
                    DownloadLinkPrepareResultModel downloadLinkPrepareResult = await Task.Factory.StartNew(() =>
                    {
                        return APIFunc.GetPrepareDownloadLink(downloadLinkPrepareRequest);
                    });

                    if (downloadLinkPrepareResult != null)
                    {
                        if (downloadLinkPrepareResult.access_status.success)
                        {
                            // The waiting indicator is closed before the modal link window opens
                            // and a content cover is shown instead; finally removes both.
                            LocalSetting.CloseWaiting(tagShow);
                            LocalSetting.ShowContentCover();
                            
                            PathViewModel pathViewModel = new PathViewModel();
                            pathViewModel.Target = _target;
                            if (!_isSearching)
                            {
                                pathViewModel.ParentPathData = _fileView.PathData;
                            }

                            DownloadLinkCreate downloadLinkCreate = new DownloadLinkCreate(fileLists, pathViewModel, _target, "",
                                downloadLinkPrepareResult.dw_attribute)
                            {
                                Owner = LocalSetting.MainWind
                            };
                            downloadLinkCreate.ShowDialog();
                            // A created link with a URL opens the success window; a cancelled or
                            // failed window may leave a message in _dilogResult.
                            if (true == downloadLinkCreate.DialogResult)
                            {
                                if (!string.IsNullOrEmpty(downloadLinkCreate.CreateSucces.url))
                                {
                                    DownloadLinkCreateSuccess downloadLinkCreateSuccess = new DownloadLinkCreateSuccess(downloadLinkCreate.CreateSucces)
                                    {
                                        Owner = LocalSetting.MainWind
                                    };
                                    downloadLinkCreateSuccess.ShowDialog();
                                }
                            }
                            else if (!string.IsNullOrWhiteSpace(downloadLinkCreate._dilogResult))
                            {
                                LocalSetting.ToastMessageShow(downloadLinkCreate._dilogResult, true);
                            }
                        }
                        else
                        {
                            LocalSetting.ToastMessageShow(downloadLinkPrepareResult.access_status.message, true);
                        }
                    }
                    else
                    {
                        LocalSetting.ToastMessageShow(GetLangResource("Msg_NetworkUnConnected"), true);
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
        /// Single-file form of the download link flow: it fetches the file's info first and opens
        /// the link window without a prepared file list.
        /// </summary>
        private async void DownloadLinkClickOne(object para)
        {
            FileListContent fileListContent = (FileListContent)lv_file.SelectedItem;
            if (fileListContent != null && VirusCheckStatus(fileListContent.virus_result))
            {
                PathViewModel pathViewModel = new PathViewModel();
                if (_isSearching)
                {
                    pathViewModel.ObjectName = fileListContent.name;
                    pathViewModel.ObjectNum = fileListContent.object_num;
                }
                else
                {
                    pathViewModel.ObjectName = fileListContent.name;
                    pathViewModel.ObjectNum = fileListContent.object_num;
                    pathViewModel.ParentPathData = _fileView.PathData;
                }

                string tagShow = DateTime.Now.Ticks.ToString();
                try
                {
                    LocalSetting.ShowWaiting(tagShow);

                    FileInfoRequestModel fileInfoRequest = new FileInfoRequestModel()
                    {
                        target = _target,
                        path_num = pathViewModel.ParentPathData.path_num,
                        path_name = pathViewModel.ParentPathData.path_name,
                        object_name = pathViewModel.ObjectName,
                        object_num = pathViewModel.ObjectNum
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
                            DownloadLinkCreate downloadLinkCreate = new DownloadLinkCreate(null, pathViewModel, _target, "", null)
                            {
                                Owner = LocalSetting.MainWind
                            };
                            downloadLinkCreate.ShowDialog();
                            if (true == downloadLinkCreate.DialogResult)
                            {
                                if (!string.IsNullOrEmpty(downloadLinkCreate.CreateSucces.url))
                                {
                                    DownloadLinkCreateSuccess downloadLinkCreateSuccess = new DownloadLinkCreateSuccess(downloadLinkCreate.CreateSucces)
                                    {
                                        Owner = LocalSetting.MainWind
                                    };
                                    downloadLinkCreateSuccess.ShowDialog();
                                }
                            }
                            else if (!string.IsNullOrWhiteSpace(downloadLinkCreate._dilogResult))
                            {
                                LocalSetting.ToastMessageShow(downloadLinkCreate._dilogResult, true);
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(fileInfoResult.access_status.message))
                        {
                            LocalSetting.ToastMessageShow(fileInfoResult.access_status.message, true);
                        }
                    }
                    else
                    {
                        LocalSetting.ToastMessageShow(this.FindResource("Msg_NetworkUnConnected").ToString(), true);
                    }
                }
                catch (Exception ex)
                {
                    LocalSetting.CloseWaiting(tagShow);
                    LogUtil.Error(ex);
                }
                finally
                {
                    LocalSetting.CloseWaiting(tagShow);
                }
            }
        }

        /// <summary>
        /// Loads the current share users before opening the share window. After a successful
        /// change, the list reloads only when the item's share_flag was not shared or none.
        /// </summary>
        private async void MyShareClick(object para)
        {
            // The share window receives the share users fetched here through Window_Loaded before
            // it is shown, and the waiting indicator is closed just before the modal call; finally
            // closes it again for the other paths.
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                FileListContent fileListContent = lv_file.SelectedItem as FileListContent;
                if (fileListContent != null && VirusCheckStatus(fileListContent.virus_result))
                {
                    LocalSetting.ShowWaiting(tagShow);

                    ShareUserListRequestModel shareUserListRequest = new ShareUserListRequestModel()
                    {
                        path_num = _fileView.PathData?.path_num,
                        object_num = fileListContent.object_num,
                        operation_origin = ""
                    };
                    ShareUserListResultModel shareUserList = await Task.Factory.StartNew(() =>
                    {
                        return APIFunc.GetShareUserList(shareUserListRequest);
                    });

                    if (shareUserList != null && shareUserList.access_status != null)
                    {
                        if (shareUserList.access_status.success)
                        {
                            // Outside search the folder on screen is passed as the parent path; in
                            // search results it is left unset.
                            PathViewModel pathViewModel = new PathViewModel();
                            if (_isSearching)
                            {
                                pathViewModel.ObjectName = fileListContent.name;
                                pathViewModel.ObjectNum = fileListContent.object_num;
                            }
                            else
                            {
                                pathViewModel.ObjectName = fileListContent.name;
                                pathViewModel.ObjectNum = fileListContent.object_num;
                                pathViewModel.ParentPathData = _fileView.PathData;
                            }

                            ShareWin shareWin = new ShareWin(fileListContent.object_num, fileListContent.type, pathViewModel, ShareTypeEnum.Add, "");
                            shareWin.Window_Loaded(shareUserList);

                            shareWin.Owner = LocalSetting.MainWind;
                            LocalSetting.CloseWaiting(tagShow);
                            shareWin.ShowDialog();
                            if (true == shareWin.DialogResult)
                            {
                                LocalSetting.ToastMessageShow(shareWin._dilogResult, false);
                                if (((int)ShareFlagEnum.NoShare).ToString() == fileListContent.share_flag || ((int)ShareFlagEnum.None).ToString() == fileListContent.share_flag)
                                {
                                    RefreshClick(null);
                                }
                            }
                            else if (!string.IsNullOrWhiteSpace(shareWin._dilogResult))
                            {
                                LocalSetting.ToastMessageShow(shareWin._dilogResult, true);
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(shareUserList.access_status.message))
                        {
                            LocalSetting.ToastMessageShow(shareUserList.access_status.message, true);
                        }
                    }
                    else
                    {
                        LocalSetting.ToastMessageShow(this.FindResource("Msg_NetworkUnConnected").ToString(), true);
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
        /// Applies favorite or unfavorite, chosen by para, to the selected rows after the same
        /// virus check as CopyClick; para must be one of the two menu item names.
        /// </summary>
        private void FavoriteClick(object para)
        {
            try
            {
                HashSet<string> messages = new HashSet<string>();
                List<FileListContent> fileLists = new List<FileListContent>();
                foreach (FileListContent fileListContent in lv_file.SelectedItems)
                {
                    if (!LocalSetting.NewFileObj.Equals(fileListContent.object_num))
                    {
                        fileLists.Add(fileListContent);
                    }
                    if (((int)VirusResultEnum.Checking).ToString() == fileListContent.virus_result)
                    {
                        messages.Add(this.FindResource("Msg_VirusChecking").ToString());
                    }
                    else if (((int)VirusResultEnum.Virus).ToString() == fileListContent.virus_result)
                    {
                        messages.Add(this.FindResource("Msg_IsVirusFile").ToString());
                    }
                }

                if (messages.Count > 0)
                {
                    string messageShow = "";
                    foreach (string item in messages)
                    {
                        messageShow += item + Environment.NewLine;
                    }

                    LocalSetting.ToastMessageShow(messageShow.Substring(0, messageShow.LastIndexOf(Environment.NewLine)), true);
                }
                else if (fileLists.Count > 0)
                {
                    if ("FavoriteCommand".Equals(para.ToString()))
                    {
                        FavoriteFile(fileLists);
                    }
                    else if ("UnfavoriteCommand".Equals(para.ToString()))
                    {
                        UnFavoriteFile(fileLists);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Opens the tag window for the selected row after confirming with a file info request that
        /// the row can still be read. The window is built before the request; when it is never
        /// shown its DialogResult stays null and nothing follows. On success the new tag value is
        /// written to the row and the rows redrawn.
        /// </summary>
        private async void TagClick(object para)
        {
            try
            {
                FileListContent fileListContent = (FileListContent)lv_file.SelectedItem;
                if (fileListContent != null && VirusCheckStatus(fileListContent.virus_result))
                {
                    PathViewModel pathViewModel = new PathViewModel();
                    if (_isSearching)
                    {
                        pathViewModel.ObjectName = fileListContent.name;
                        pathViewModel.ObjectNum = fileListContent.object_num;
                    }
                    else
                    {
                        pathViewModel.ObjectName = fileListContent.name;
                        pathViewModel.ObjectNum = fileListContent.object_num;
                        pathViewModel.ParentPathData = _fileView.PathData;
                    }

                    Tag tag = new Tag(pathViewModel, fileListContent.object_tag, fileListContent.type, _target);

                    string tagShow = DateTime.Now.Ticks.ToString();
                    try
                    {
                        LocalSetting.ShowWaiting(tagShow);

                        FileInfoRequestModel fileInfoRequest = new FileInfoRequestModel()
                        {
                            target = _target,
                            path_num = pathViewModel.ParentPathData.path_num,
                            path_name = pathViewModel.ParentPathData.path_name,
                            object_name = pathViewModel.ObjectName,
                            object_num = pathViewModel.ObjectNum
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
                            else if (!string.IsNullOrWhiteSpace(fileInfoResult.access_status.message))
                            {
                                LocalSetting.ToastMessageShow(fileInfoResult.access_status.message, true);
                            }
                        }
                        else
                        {
                            LocalSetting.ToastMessageShow(this.FindResource("Msg_NetworkUnConnected").ToString(), true);
                        }
                    }
                    catch (Exception ex)
                    {
                        LocalSetting.CloseWaiting(tagShow);
                        LogUtil.Error(ex);
                    }
                    finally
                    {
                        LocalSetting.CloseWaiting(tagShow);
                    }
                    if (true == tag.DialogResult)
                    {
                        LocalSetting.ToastMessageShow(tag._dilogResult, false);

                        fileListContent.object_tag = tag._tagValue;
                        lv_file.Items.Refresh();
                    }
                    else if (!string.IsNullOrWhiteSpace(tag._dilogResult))
                    {
                        LocalSetting.ToastMessageShow(tag._dilogResult, true);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Shows the version list of the selected file. Outside search _fileView itself is handed
        /// to the window as the path model; in search a small model with the row's name, number and
        /// access is built. After the window closes, only a revert produces a message, and a
        /// successful revert reloads the list.
        /// </summary>
        private async void VersionClick(object para)
        {
            FileListContent fileListContent = (FileListContent)lv_file.SelectedItem;
            if (fileListContent != null && VirusCheckStatus(fileListContent.virus_result))
            {
                PathViewModel pathViewModel = new PathViewModel();
                if (_isSearching)
                {
                    pathViewModel.ObjectName = fileListContent.name;
                    pathViewModel.ObjectNum = fileListContent.object_num;
                    pathViewModel.Access = fileListContent.access;
                }
                else
                {
                    // The same _fileView object is handed over, not a new model.
                    pathViewModel = _fileView;
                }

                FileVersion fileVersion = new FileVersion(pathViewModel, fileListContent, _target, "");

                string tagShow = DateTime.Now.Ticks.ToString();
                try
                {
                    LocalSetting.ShowWaiting(tagShow);
                    FileVersionResultModel fileVersionResult = await Task.Factory.StartNew(() =>
                    {
                        // The window's own method fetches the versions, here on a worker task.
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
                        else if (!string.IsNullOrWhiteSpace(fileVersionResult.access_status.message))
                        {
                            LocalSetting.ToastMessageShow(fileVersionResult.access_status.message, true);
                        }
                    }
                    else
                    {
                        LocalSetting.ToastMessageShow(this.FindResource("Msg_NetworkUnConnected").ToString(), true);
                    }
                }
                catch (Exception ex)
                {
                    LocalSetting.CloseWaiting(tagShow);
                    LogUtil.Error(ex);
                }
                finally
                {
                    LocalSetting.CloseWaiting(tagShow);
                }

                if (fileVersion._isRevertOperation)
                {
                    if (true == fileVersion.DialogResult)
                    {
                        LocalSetting.ToastMessageShow(fileVersion._dilogResult, false);
                        RefreshClick(null);
                    }
                    else
                    {
                        LocalSetting.ToastMessageShow(fileVersion._dilogResult, true);
                    }
                }
            }
        }

        /// <summary>
        /// Restores a deleted row found by search after a confirmation window. The restore call
        /// runs on the UI thread. On conflict or not-found codes RecycleRestoreCheck handles the
        /// case and reports success; other errors show the server message. Each success reruns the
        /// search through SearchClick.
        /// </summary>
        private void RestoreClick(object para)
        {
            try
            {
                DeleteWin winDelete = new DeleteWin(FunctionPageEnum.fileRestore.ToString())
                {
                    Owner = LocalSetting.MainWind
                };
                winDelete.ShowDialog();
                if (true == winDelete.DialogResult)
                {
                    FileListContent fileListContent = lv_file.SelectedItem as FileListContent;
                    ResultAccessStatus result = null;
                    if (fileListContent != null && VirusCheckStatus(fileListContent.virus_result))
                    {
                        result = APIFunc.RecycleRestore(fileListContent, "", "", _target);
                        if (result != null)
                        {
                            if (result.access_status.success)
                            {
                                LocalSetting.ToastMessageShow(this.FindResource("Msg_RestoreComplete").ToString(), false);
                                SearchClick(null);
                            }
                            else
                            {
                                if ((int)WebAPIHelper.ResultCodeEnum.errorconflict == result.access_status.code
                                    || (int)WebAPIHelper.ResultCodeEnum.errornotfind == result.access_status.code)
                                {
                                    if (APIFunc.RecycleRestoreCheck(result, fileListContent, _target, ""))
                                    {
                                        LocalSetting.ToastMessageShow(this.FindResource("Msg_RestoreComplete").ToString(), false);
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
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Creates a shortcut for the selected folder row; other types and deleted, flagged or
        /// edited rows are ignored.
        /// </summary>
        private void ShortcutCommand(object para)
        {
            try
            {
                if (lv_file.SelectedItem == null)
                {
                    return;
                }
                FileListContent fileListContent = (FileListContent)lv_file.SelectedItem;
                if (fileListContent.delete_flag == (int)WebAPIHelper.FileDeleteStatusEnum.Deleted)
                {
                    return;
                }
                if (fileListContent != null && VirusCheckStatus(fileListContent.virus_result))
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
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Creates the shortcut in the folder on screen and reloads the list whatever the outcome,
        /// adding the server message on failure.
        /// </summary>
        private async void CreateShortcut(FileListContent fileListContent)
        {
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);

                ShortcutParameters shortcutParameters = new ShortcutParameters
                {
                    target = _target,
                    path_num = _fileView.PathData.path_num,
                    path_name = _fileView.PathData.path_name,
                    object_name = fileListContent.name,
                    object_num = fileListContent.object_num
                };

                ShortcutResultModel shortcutResult = await Task.Factory.StartNew(() =>
                {
                    return APIFunc.CreateShortcut(shortcutParameters, _target);
                });

                if (shortcutResult != null)
                {
                    if (shortcutResult.access_status.success)
                    {
                        RefreshClick(null);
                    }
                    else
                    {
                        RefreshClick(null);
                        LocalSetting.ToastMessageShow(shortcutResult.access_status.message, true);
                    }
                }
                else
                {
                    LocalSetting.ToastMessageShow(this.FindResource("Msg_NetworkUnConnected").ToString(), true);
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
        /// Shows the info window for the selected row; the window fetches its own data on a worker
        /// task and is shown only when that request succeeds.
        /// </summary>
        private async void FileInfoClick(object para)
        {
            FileListContent fileListContent = (FileListContent)lv_file.SelectedItem;
            PathViewModel pathViewModel = new PathViewModel
            {
                Type = fileListContent.type
            };

            if (_isSearching)
            {
                pathViewModel.ObjectName = fileListContent.name;
                pathViewModel.ObjectNum = fileListContent.object_num;
            }
            else
            {
                pathViewModel.ObjectName = fileListContent.name;
                pathViewModel.ObjectNum = fileListContent.object_num;
                pathViewModel.ParentPathData = _fileView.PathData;
            }

            FileInfoWin fileInfo = new FileInfoWin(pathViewModel, _target, 0);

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
                        // The fetched info and the row type fill the window before it is shown.
                        fileInfo.setData(fileInfoResult,fileListContent.type);
                        fileInfo.ShowDialog();
                    }
                    else if (!string.IsNullOrWhiteSpace(fileInfoResult.access_status.message))
                    {
                        LocalSetting.ToastMessageShow(fileInfoResult.access_status.message, true);
                    }
                }
                else
                {
                    LocalSetting.ToastMessageShow(this.FindResource("Msg_NetworkUnConnected").ToString(), true);
                }
            }
            catch (Exception ex)
            {
                LocalSetting.CloseWaiting(tagShow);
                LogUtil.Error(ex);
            }
            finally
            {
                LocalSetting.CloseWaiting(tagShow);
            }
        }

        /// <summary>
        /// Switches to the list layout: an empty Style replaces the tile style, the grid view is
        /// set, and "list" is saved in the user's SQLite settings and in LocalSetting, which
        /// InitCommand reads when a page is created.
        /// </summary>
        private void ListInfoClick(object para)
        {
            try
            {
                System.Windows.Style sty = new System.Windows.Style();
                lv_file.Style = sty;
                lv_file.View = lv_file.FindResource("gridView") as ViewBase;
                SQLiteUtil.SaveTbUserConfig(LocalSetting.OfflineKeyUser, "FileViewType", ViewTypeEnum.list.ToString());
                LocalSetting.FileViewType = ViewTypeEnum.list.ToString();
                nav_Head._commandModel.FileViewType = ViewTypeEnum.list.ToString();
                lv_file.Focus();
            }
            catch { }
        }
        /// <summary>
        /// Switches to the tile layout with the same resource lookup as InitCommand and saves
        /// "view" as the layout.
        /// </summary>
        private void ListViewClick(object para)
        {
            try
            {
                foreach (object key in this.Resources.Keys)
                {
                    if ("TargetType=TordaZa.Style.ControlEx.PlainView ID=PlainViewDSK".Equals(key.ToString()))
                    {
                        lv_file.Style = this.Resources[key] as System.Windows.Style;
                        break;
                    }
                }
                lv_file.View = lv_file.FindResource("tileView") as ViewBase;
                SQLiteUtil.SaveTbUserConfig(LocalSetting.OfflineKeyUser, "FileViewType", ViewTypeEnum.view.ToString());
                LocalSetting.FileViewType = ViewTypeEnum.view.ToString();
                nav_Head._commandModel.FileViewType = ViewTypeEnum.view.ToString();
                lv_file.Focus();
            }
            catch { }
        }

        /// <summary>
        /// Copies the text path of the folder on screen; a null path makes SetDataObject throw,
        /// which is swallowed together with the toast.
        /// </summary>
        private void PathCopyClick(object para)
        {
            try
            {
                Clipboard.SetDataObject(_fileView?.PathData?.path_name);
                LocalSetting.ToastMessageShow(this.FindResource("Msg_Copied").ToString(), false);
            }
            catch { }
        }
        #endregion

        #region Edit Event
        /// <summary>
        /// Leaving a name editor. The new-folder editor submits its text unless a folder load is
        /// running; a rename editor losing focus ends editing without renaming, since renames are
        /// sent only from Enter or the confirm button. An editor with no Tag reloads the list.
        /// </summary>
        private void Txt_fileNameEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox textBox = sender as TextBox;
                if (textBox.Tag != null && !string.IsNullOrEmpty(textBox.Tag.ToString()))
                {
                    if (LocalSetting.NewFileObj.Equals(textBox.Tag.ToString()))
                    {
                        if (!string.IsNullOrEmpty(_refreshNum))
                        {
                            return;
                        }
                        CreateFolderView(textBox, textBox.Text.ToString());
                    }
                    else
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
        /// Enter in a name editor. For the new-folder editor focus moves away, which raises
        /// LostFocus and so CreateFolderView; a rename editor confirms the selected row. The key
        /// press is marked handled.
        /// </summary>
        private void Txt_fileNameEdit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                TextBox textBox = sender as TextBox;
                if (textBox.Tag != null && !string.IsNullOrEmpty(textBox.Tag.ToString()))
                {
                    if (LocalSetting.NewFileObj.Equals(textBox.Tag.ToString()))
                    {
                        textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    }
                    else
                    {
                        FileListContent fileListContent = lv_file.SelectedItem as FileListContent;
                        if (fileListContent != null)
                        {
                            ConfirmRename(fileListContent, textBox);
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

        //名称未改变时取消编辑，否则提交重命名
        private void ConfirmRename(FileListContent fileListContent, TextBox textBox)
        {
            // The row's extension, given a leading dot if it lacks one, is appended to the entered
            // name before comparing. Example: name "a.txt" with extension "txt": entering "a"
            // gives "a.txt", equal, so editing just ends; entering "b" sends a rename with
            // EditFileName "b". A blank entry also ends editing.
            if (!string.IsNullOrEmpty(textBox.Text.ToString().Trim()))
            {
                string extension = fileListContent.extension ?? "";
                if (!string.IsNullOrEmpty(extension) && !extension.StartsWith("."))
                {
                    extension = "." + extension;
                }
                if (fileListContent.name == (textBox.Text.ToString().Trim() + extension).Trim())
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

        /// <summary>
        /// When an editor becomes visible its text is selected and focused, so typing replaces the
        /// old name.
        /// </summary>
        private void Txt_fileNameEdit_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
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
        /// Same selection and focus for an editor that is already visible when it loads.
        /// </summary>
        private void Txt_fileNameEdit_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            if (textBox.Visibility == Visibility.Visible)
            {
                textBox.Focus();
                textBox.SelectAll();
            }
        }

        /// <summary>
        /// Confirm button of a rename editor. The press is handled in the preview phase and marked
        /// handled, and the TextBox inside the row is passed to ConfirmRename; rows not in rename
        /// mode are ignored.
        /// </summary>
        private void Btn_editConfirm_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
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
                            ConfirmRename(fileListContent, textBox);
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
        /// Cancel button: leaves rename mode and clears EditFileName without sending anything.
        /// </summary>
        private void Btn_editCancel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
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
        /// Double-click selects the row and opens it; locked rows only show a toast. For folders
        /// the main tree is synchronized first so the opened folder becomes selected there.
        /// </summary>
        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                FileListContent fileListContent = (sender as ListViewItem).DataContext as FileListContent;
                lv_file.SelectedItem = fileListContent;
                if (1 == fileListContent.dw_lock)
                {
                    LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_Locked"), true);
                    return;
                }
                if (FileTypeEnum.dir.ToString().Equals(fileListContent.type))
                {
                    MainMenuExpand(fileListContent);
                }
                // Opening runs for folders after the tree sync and for every other row type.
                OpenClick("Open");
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            e.Handled = true;
        }

        //树形结构上同步选中打开的文件夹
        private async void MainMenuExpand(FileListContent fileListContent)
        {
            // If the row's parent is the root and the root node is expanded, the folder is
            // selected among the root's children; otherwise, if the tree's selected node is
            // expanded, among its children. A collapsed node leaves the tree as it is.
            try
            {
                await Task.Factory.StartNew(() =>
                {
                    try
                    {
                        LocalSetting.MainWind.Dispatcher.Invoke(() =>
                        {
                            if (LocalSetting.RootObjectNum.Equals(fileListContent.parent_object_num) && LocalSetting.MainWind.tvi_MyFolder.IsExpanded)
                            {
                                TreeViewItemSelect(LocalSetting.MainWind.tvi_MyFolder, fileListContent.object_num);
                                return;
                            }
                            if ((LocalSetting.MainWind.tv_Menu.SelectedItem as TreeViewItem).IsExpanded)
                            {
                                TreeViewItemSelect(LocalSetting.MainWind.tv_Menu.SelectedItem, fileListContent.object_num);
                            }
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
        /// Selects the direct child of obj whose ObjectNum is key; deeper levels are not searched.
        /// </summary>
        private void TreeViewItemSelect(object obj, string key)
        {
            TreeViewItem treeViewItem = obj as TreeViewItem;
            if (treeViewItem.Items.Count > 0)
            {
                foreach (TreeViewItem tvi in treeViewItem.Items)
                {
                    if ((tvi.DataContext as PathViewModel).ObjectNum.Equals(key))
                    {
                        _isRefresh = false;
                        tvi.IsSelected = true;
                        _isRefresh = true;
                        return;
                    }
                }
            }
        }
        #endregion

        #region Control Event
        /// <summary>
        /// Shows a row's checkbox while the pointer is over it.
        /// </summary>
        private void Grid_centralView_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                CheckBox chk = CommonUtils.GetChildObject<CheckBox>(e.OriginalSource as DependencyObject, "");
                if (chk != null)
                {
                    chk.Visibility = Visibility.Visible;
                }
            }
            catch { }
        }
        /// <summary>
        /// Hides the checkbox again when the pointer leaves, unless it is checked.
        /// </summary>
        private void Grid_centralView_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                CheckBox chk = CommonUtils.GetChildObject<CheckBox>(e.OriginalSource as DependencyObject, "");
                if (chk != null)
                {
                    if (true != chk.IsChecked)
                    {
                        chk.Visibility = Visibility.Hidden;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// In search results, scrolling down to the end loads the next page. Example: extent 1000,
        /// viewport 400 and offset 600 give 1000 ≥ 1000 and call SearchMore; folder listings return
        /// at once.
        /// </summary>
        private void Lv_file_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (!_isSearching)
            {
                return;
            }
            //scroll down
            if (e.VerticalChange > 0 && e.ViewportHeight + e.VerticalOffset >= e.ExtentHeight)
            {
                SearchMore(_searchCondition);
            }
        }

        /// <summary>
        /// In list layout, columns 1 to 3 take 60, 20 and 20 percent of the list width (600, 200
        /// and 200 for a width of 1000); column 0 keeps its width.
        /// </summary>
        private void Lv_file_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            GridView gv = lv_file.View as GridView;
            if (ViewTypeEnum.list.ToString() == nav_Head._commandModel.FileViewType)
            {
                for (int i = 0; i < gv.Columns.Count; i++)
                {
                    switch (i)
                    {
                        case 1:
                            gv.Columns[i].Width = lv_file.ActualWidth * 0.6;
                            break;
                        case 2:
                            gv.Columns[i].Width = lv_file.ActualWidth * 0.2;
                            break;
                        case 3:
                            gv.Columns[i].Width = lv_file.ActualWidth * 0.2;
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        #endregion

        #region Mouse Event

        //Mutil Select not Drag
        private void Lv_file_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            //要加这个才能对多选过的结果左右键执行不同的效果
            lv_file.SelectionMode = SelectionMode.Extended;
        }

        /// <summary>
        /// Multiple mode makes a left click toggle a row's selection instead of replacing the
        /// selection.
        /// </summary>
        private void Lv_file_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lv_file.SelectionMode = SelectionMode.Multiple;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted literal of a DataTable.Select
        /// filter; "it's.txt" becomes "it''s.txt", and null passes through.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Starts a drag of the selected rows when the left button moves over a row. The row under
        /// the pointer joins the selection, and the rows are collected, sorted and offered. A drag
        /// of shortcuts only carries the row list itself; any other drag carries a placeholder file
        /// and, after DoDragDrop returns, acts on where it landed: a folder on disk receives a
        /// download, an offline tree folder receives offline copies, and a drop on this list was
        /// already handled by Lv_file_Drop.
        /// </summary>
        private void Lv_file_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (_isDragMoving)
                {
                    return;
                }

                // Only a left-button drag outside search starts anything.
                if (e.LeftButton != MouseButtonState.Pressed || _isSearching)
                {
                    return;
                }

                try
                {
                    _isDragMoving = true;
                    // While any row is in name editing, no drag starts.
                    List<FileListContent> fileTemps = _fileView.FileListData.Where(x => x.EditNameTag != 0).ToList();
                    if (fileTemps != null && fileTemps.Count > 0)
                    {
                        return;
                    }

                    //点击下屏幕的位置
                    Point point = e.GetPosition(lv_file);
                    // A hit test at the pointer decides whether the drag started on a row.
                    HitTestResult hitTest = VisualTreeHelper.HitTest(lv_file, point);
                    if (hitTest == null) { return; }

                    //点击的是ScrollBar就离开
                    var scoller = CommonUtils.FindVisualParent<ScrollBar>(hitTest.VisualHit);
                    // A press on the scroll bar is scrolling, not a drag.
                    if (scoller != null)
                    {
                        return;
                    }

                    //拖拽开始的ListItem 准备
                    ListViewItem item_listview = CommonUtils.FindVisualParent<ListViewItem>(hitTest.VisualHit);
                    if (item_listview == null) { return; } //点击不在item上面

                    lv_file.SelectionMode = SelectionMode.Multiple;

                    //把List的值传递到目标
                    FileListContent file_item = item_listview.DataContext as FileListContent;
                    if (file_item.EditNameTag > 0)  //编辑状态
                    {
                        return;
                    }

                    // The row under the pointer joins the selection, so a drag from an unselected
                    // row includes it.
                    if (!lv_file.SelectedItems.Contains(file_item))
                    {
                        lv_file.SelectedItems.Add(file_item);
                    }

                    IList item_all = lv_file.SelectedItems;
                    if (item_all != null && item_all.Count > 0)
                    {
                        // The new-folder placeholder is left out of the dragged rows.
                        _fileListsMove.Clear();
                        foreach (FileListContent item in item_all)
                        {
                            if (!LocalSetting.NewFileObj.Equals(item.object_num))
                            {
                                _fileListsMove.Add(item);
                            }
                        }
                        SortFileListsMove(_fileListsMove);

                        if (_fileListsMove != null && _fileListsMove.Count > 0)
                        {
                            // Cleared before the drag, so a value read afterwards was set during
                            // this drag.
                            LocalSetting.MainWind.OfflineFolderKey = "";
                            // Counts rows other than shortcuts; zero means the drag carries
                            // shortcuts only.
                            int countNotShortcut = _fileListsMove.Where(x => x.type != FileTypeEnum.shortcut.ToString()).Count();
                            if(countNotShortcut == 0){
                                // The list travels as an in-process object that only a drop inside
                                // this application can read; Lv_file_Drop moves it into a folder
                                // row.
                                DataObject dataObject = new DataObject(typeof(List<FileListContent>), _fileListsMove);
                                DragDrop.DoDragDrop(lv_file, dataObject, DragDropEffects.Move);
                            }else{
                                // Any other drag offers an empty placeholder file, named
                                // tordaza_<ticks>_download.tmp, in the cache temp directory. A
                                // drop outside the app then receives a real file path. The watcher
                                // is started on that name before DoDragDrop so it can report where
                                // the file was dropped.
                                string path = Path.Combine(LocalSetting.LocalFileCache, LocalSetting.DownloadTempDir);
                                CommonUtils.CreateDirectory(path);
                                string fileName = "tordaza_" + DateTime.Now.Ticks.ToString() + "_download.tmp";
                                _dragFileTemp = Path.Combine(path, fileName);
                                File.Create(_dragFileTemp).Close();
                                FileDDWatcher.Instance.StartWatcher(fileName);
                                string[] tempFiles = { _dragFileTemp };
                                DataObject dataObject = new DataObject(DataFormats.FileDrop, tempFiles);
                                // DoDragDrop returns the effect the drop target chose.
                                DragDropEffects effects = DragDrop.DoDragDrop(lv_file, dataObject, DragDropEffects.Move);
                                // Paths where the placeholder name turned up during the drag, read
                                // before the watcher stops.
                                string[] tempList = FileDDWatcher.Instance.GetTempFilePath();
                                FileDDWatcher.Instance.StopWatcher();

                                // Link is the effect Lv_file_Drop sets for drops on this list,
                                // which it has already handled; only other drops are processed
                                // here.
                                if (DragDropEffects.Link != effects)
                                {
                                    if (tempList != null && tempList.Length > 0){
                                        int len = tempList.Length;
                                        try{
                                            List<FileListContent> fileListMoveTemp = _fileListsMove.Where(x => x.type != FileTypeEnum.shortcut.ToString()).ToList();
                                            if (fileListMoveTemp != null && fileListMoveTemp.Count > 0)
                                            {
                                                // The last path found decides the destination: the
                                                // directory the placeholder was dropped into
                                                // receives the download, and the placeholder copy
                                                // there is deleted afterwards. Shortcuts are not
                                                // downloaded.
                                                FileInfo fileCache = new FileInfo(tempList[len - 1]);
                                                DownloadFiles(fileListMoveTemp, _fileView.PathData, fileCache.DirectoryName);
                                            }
                                        }catch(Exception exx){
                                            LocalSetting.ToastMessageShow(exx.Message, true);
                                        }
                                        CommonUtils.DeleteFile(tempList[len - 1]);
                                    }else if(_dragFileTemp == LocalSetting.MainWind._dragFileTemp){
                                        // When the main window holds the same placeholder path,
                                        // its OfflineFolderKey names the offline folder to fill; a
                                        // key that is not an int ends the handling.
                                        int folderKey;
                                        if(int.TryParse(LocalSetting.MainWind.OfflineFolderKey, out folderKey)){
                                            try{
                                                // Only files and folders are stored offline;
                                                // shortcuts are left out.
                                                List<FileListContent> fileListMoveTemp = _fileListsMove.Where(x => x.type == FileTypeEnum.file.ToString() || x.type == FileTypeEnum.dir.ToString()).ToList();
                                                if (fileListMoveTemp != null && fileListMoveTemp.Count > 0){
                                                    // A folder may hold at most 1000 offline entries:
                                                    // 995 existing plus 6 dragged gives 1001 and is
                                                    // refused.
                                                    if(SQLiteUtil.GetTbOfflineFileCount(-1, LocalSetting.OfflineKeyUser, folderKey, "", "", "", "") + fileListMoveTemp.Count > 1000){
                                                        LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_UploadLimit"), true);    
                                                        return;
                                                    }
                                                    // The folder's existing entries, used below to find
                                                    // name clashes and entries that can be reused.
                                                    DataTable dt = SQLiteUtil.GetTbOfflineFile(-1, LocalSetting.OfflineKeyUser, folderKey, "", "", "", "");
                                                    //小写直接比较
                                                    if(dt != null && dt.Rows.Count > 0){
                                                        foreach (DataRow dr in dt.Rows)
                                                        {
                                                            // Local names are lowercased and the change
                                                            // accepted, and dragged names are lowercased in the
                                                            // filters, so names differing only in case count as
                                                            // clashes.
                                                            dr["local_name"] = dr["local_name"].ToString().ToLower();
                                                        }
                                                        dt.AcceptChanges();

                                                        string changedLocalNames = "";
                                                        foreach (FileListContent itemContent in fileListMoveTemp)
                                                        {
                                                            // EditFileName is cleared first and later set to an
                                                            // existing key_file for files that replace an
                                                            // offline copy; DownloadOfflineSubFiles reads it
                                                            // back.
                                                            itemContent.EditFileName = "";
                                                            if(FileTypeEnum.dir.ToString() == itemContent.type){
                                                                // A dragged folder whose name already exists in the
                                                                // target is refused with a toast, ending the whole
                                                                // drop.
                                                                if(dt.Select(string.Format("local_name = '{0}'", EscapeFilterValue(itemContent.name.ToLower()))).Count() == 0){
                                                                    continue;
                                                                }else{
                                                                    LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Offline_NameExisted"), true);
                                                                    return;
                                                                }
                                                            }else if(FileTypeEnum.file.ToString() == itemContent.type){
                                                                // A file already stored here under the same number,
                                                                // scope and type refreshes that copy, but another
                                                                // entry with the same name and a different identity
                                                                // still blocks it.
                                                                DataRow[] drOffline = dt.Select(string.Format("object_num = '{0}' and scope = '{1}' and type = '{2}'", EscapeFilterValue(itemContent.object_num), EscapeFilterValue(itemContent.scope), EscapeFilterValue(itemContent.type)));
                                                                if (drOffline != null &&  drOffline.Length > 0){
                                                                    if(dt.Select(string.Format("local_name = '{0}' and (object_num <> '{1}' or scope <> '{2}' or type <> '{3}')",
                                                                        EscapeFilterValue(itemContent.name.ToLower()), EscapeFilterValue(itemContent.object_num), EscapeFilterValue(itemContent.scope), EscapeFilterValue(itemContent.type))).Length > 0){
                                                                        LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Offline_NameExisted"), true);
                                                                        return;
                                                                    }
                                                                    itemContent.EditFileName = drOffline[0]["key_file"].ToString();
                                                                    if(((int)OfflineChangeStatusEnum.LocalChanged).ToString() != drOffline[0]["change_status"].ToString() && ((int)OfflineChangeStatusEnum.AllChanged).ToString() != drOffline[0]["change_status"].ToString()){
                                                                        continue;
                                                                    }else{
                                                                        // Names with local edits are gathered, one per line,
                                                                        // into a single confirmation.
                                                                        changedLocalNames = changedLocalNames + drOffline[0]["local_name"].ToString() + "\n";
                                                                    }
                                                                }else{ //不存在数据判断是否有重名
                                                                    // A file not stored here yet is refused if its name
                                                                    // is taken.
                                                                    if(dt.Select(string.Format("local_name = '{0}'", EscapeFilterValue(itemContent.name.ToLower()))).Count() > 0){
                                                                        LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Offline_NameExisted"), true);
                                                                        return;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        if(!string.IsNullOrEmpty(changedLocalNames)){
                                                            if(!LocalSetting.MessageBoxCustomShow(LocalSetting.MainWind, changedLocalNames + LocalSetting.GetLanguageResources("Offline_LocalChangedTip"), "", 
                                                                MessageBoxButtonEnum.None, LocalSetting.GetLanguageResources("Btn_Msg_OK"), LocalSetting.GetLanguageResources("Btn_Msg_Cancel")))
                                                            {
                                                                return;
                                                            }
                                                        }
                                                    }else{
                                                        // An empty target folder has nothing to clash with;
                                                        // keys from earlier drags are cleared so each file
                                                        // gets a new record.
                                                        foreach (FileListContent itemContent in fileListMoveTemp)
                                                        {
                                                            itemContent.EditFileName = "";
                                                        }
                                                    }
                                                    // Stored with the overload that reads the target's
                                                    // local paths from SQLite.
                                                    DownloadOfflineFiles(fileListMoveTemp, _fileView.PathData, folderKey);
                                                }
                                            }catch(Exception exx){
                                                LocalSetting.ToastMessageShow(exx.Message, true);
                                            }
                                        }
                                    }
                                }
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
                    // Once past the early checks, every exit resets the drag state here and in the
                    // main window, so the next drag starts from empty values.
                    _dragFileTemp = "";
                    _isDragMoving = false;
                    LocalSetting.MainWind.OfflineFolderKey = "";
                    LocalSetting.MainWind._dragFileTemp = "";
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Moves the dragged rows from the folder on screen into the target folder with a PUT
        /// request. On success the pending copy or move is dropped and the list reloads; on failure
        /// the server message is shown.
        /// </summary>
        private async void MoveFile(List<FileListContent> fileListMove, string[] targetPathNum, string targetPathName)
        {
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);
                FilesFoldersPathParameters filesFoldersPath = new FilesFoldersPathParameters()
                {
                    target = _target,
                    path_num = _fileView.PathData.path_num,
                    path_name = _fileView.PathData.path_name,
                    to_path_num = targetPathNum,
                    to_path_name = targetPathName,
                    file_list = new List<CommonFileInfo>()
                };
                foreach (FileListContent file_item in fileListMove)
                {
                    CommonFileInfo file_info = new CommonFileInfo
                    {
                        object_num = file_item.object_num,
                        object_name = file_item.name,
                        type = file_item.type
                    };
                    filesFoldersPath.file_list.Add(file_info);
                }
                ResultAccessStatus copyMoveResult = await Task.Factory.StartNew(() =>
                {
                    return APIFunc.FilesFoldersCopyMove(filesFoldersPath, "PUT");
                });

                if (copyMoveResult != null)
                {
                    if (copyMoveResult.access_status.success)
                    {
                        _fileView.FilesFoldersCopyMove = new FilesFoldersPathParameters();

                        RefreshClick(null); //文件夹列表刷新

                        LocalSetting.ToastMessageShow(this.FindResource("Msg_Moved").ToString(), false);
                    }
                    else
                    {
                        LocalSetting.ToastMessageShow(copyMoveResult.access_status.message, true);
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
        /// Drop on the list. Outside search it either uploads files dropped from outside, or, for
        /// this page's own drag (its placeholder path or an in-process row list), moves the dragged
        /// rows into the folder row under the pointer. The finally block stops the watcher and
        /// deletes the placeholder for every drop.
        /// </summary>
        private void Lv_file_Drop(object sender, DragEventArgs e)
        {
            try
            {
                if (_isSearching)
                {
                    return ;
                }

                bool isDragMove = false;
                // GetData returns null when the drag carries no file list, which sends the check
                // on to the in-process row list.
                string[] filesDrop = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (filesDrop != null)
                {
                    // An empty file list is ignored.
                    if (filesDrop.Length == 0)
                    {
                        return;
                    }
                    else if (!string.IsNullOrEmpty(_dragFileTemp) && filesDrop.Length == 1 && filesDrop[0] == _dragFileTemp && _fileListsMove.Count > 0)
                    {
                        // The single dropped path is this page's own placeholder and rows are
                        // being dragged: an internal move.
                        isDragMove = true;
                    }
                    else
                    {
                        // A single placeholder-named file from the shared temp directory that is
                        // not this page's own is marked Link and not uploaded.
                        if (filesDrop.Length == 1){
                            string path  = Path.Combine(LocalSetting.LocalFileCache, LocalSetting.DownloadTempDir);
                            string pathFiledrop = Path.GetDirectoryName(filesDrop[0]);
                            if (path == pathFiledrop){
                                string fileName = Path.GetFileName(filesDrop[0]);
                                if (fileName.StartsWith("tordaza_") && fileName.EndsWith("_download.tmp")){
                                    e.Effects = DragDropEffects.Link; //拖拽的Effect标识
                                    return;
                                }
                            }
                        }
                        // Files from outside are uploaded into the folder on screen; the main
                        // window is activated before the upload starts.
                        LocalSetting.MainWind.Activate();
                        UploadFile(filesDrop);
                    }
                }
                else if (e.Data.GetData(typeof(List<FileListContent>)) is List<FileListContent> fileConent)
                {
                    isDragMove = true;
                }

                if (isDragMove)
                {
                    // Link tells the drag source that this list handled the drop, so
                    // Lv_file_PreviewMouseMove does no download or offline work afterwards.
                    e.Effects = DragDropEffects.Link; //拖拽的Effect标识

                    Point point = e.GetPosition(lv_file);
                    // The row under the drop point is found by hit test, as at the start of the
                    // drag.
                    HitTestResult hitTest = VisualTreeHelper.HitTest(lv_file, point);
                    if (hitTest != null)
                    {
                        ListViewItem lvi = CommonUtils.FindVisualParent<ListViewItem>(hitTest.VisualHit);
                        if (lvi != null)
                        {
                            FileListContent file_item = lvi.DataContext as FileListContent;
                            if (file_item != null)
                            {
                                // Only a folder row that is not itself being dragged is a target.
                                // Example: folder on screen ["r","a"] at "/A/" and target folder B
                                // numbered "b" give ["r","a","b"] and "/A/B/".
                                if (file_item.type == FileTypeEnum.dir.ToString() && !_fileListsMove.Contains(file_item))
                                {
                                    List<string> pathNums = _fileView.PathData.path_num.ToList();
                                    pathNums.Add(file_item.object_num);
                                    string pathName = _fileView.PathData.path_name + file_item.name + "/";
                                    MoveFile(_fileListsMove.ToList(), pathNums.ToArray(), pathName);
                                    return;
                                }
                            }
                        }
                    }
                    lv_file.Items.Refresh(); //暂时还原ListViewItem颜色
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
                    if (!string.IsNullOrEmpty(_dragFileTemp))
                    {
                        CommonUtils.DeleteFile(_dragFileTemp);
                    }
                }
                catch{}
                _dragFileTemp = "";
            }
        }

        /// <summary>
        /// Opens the upload window for dropped files. It is queued from a worker task onto the
        /// Dispatcher, so it opens after the drop handler has returned; the list reloads when it
        /// closes.
        /// </summary>
        private async void UploadFile(string[] filesDrop)
        {
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);
                PathViewModel pathView = new PathViewModel()
                {
                    PathData = _fileView.PathData,
                    ObjectNum = _fileView.ObjectNum,
                    ObjectName = _fileView.ObjectName
                };
                await Task.Factory.StartNew(() =>
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        FilesUploadWin uploader = new FilesUploadWin(filesDrop, pathView, _target, (int)UploadEnum.Waiting, false);
                        uploader.ShowDialog();
                        RefreshClick(null);
                    });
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
        /// During this page's own drag, a folder row that could receive the rows is highlighted
        /// when the pointer enters it; an error marks the drag as not accepted.
        /// </summary>
        private void ListViewItem_PreviewDragEnter(object sender, DragEventArgs e)
        {
            try
            {
                if (_isSearching || e == null || e.Effects == DragDropEffects.None)
                {
                    return;
                }
                string[] filesDrop = e.Data.GetData(DataFormats.FileDrop) as string[];
                // Only this page's own drag qualifies: one dropped path equal to its placeholder,
                // with rows being dragged.
                if (filesDrop != null && filesDrop.Length > 0 && filesDrop.Length == 1 && filesDrop[0] == _dragFileTemp && _fileListsMove.Count > 0)
                {
                    ListViewItem item_listview = sender as ListViewItem;
                    FileListContent file_item = item_listview.DataContext as FileListContent;
                    if (file_item != null)
                    {
                        if (file_item.type == FileTypeEnum.dir.ToString() && !_fileListsMove.Contains(file_item))
                        {
                            item_listview.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1F26A0DA"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {
                    e.Effects = DragDropEffects.None; //拖拽的Effect标识
                    e.Handled = true;
                }
                catch{}
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Removes that highlight when the pointer leaves the row.
        /// </summary>
        private void ListViewItem_PreviewDragLeave(object sender, DragEventArgs e)
        {
            try
            {
                if (_isSearching || e == null || e.Effects == DragDropEffects.None)
                {
                    return;
                }
                string[] filesDrop = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (filesDrop != null && filesDrop.Length > 0 && filesDrop.Length == 1 && filesDrop[0] == _dragFileTemp && _fileListsMove.Count > 0)
                {
                    ListViewItem item_listview = sender as ListViewItem;
                    FileListContent file_item = item_listview.DataContext as FileListContent;
                    if (file_item != null)
                    {
                        if (file_item.type == FileTypeEnum.dir.ToString() && !_fileListsMove.Contains(file_item))
                        {
                            item_listview.Background = new SolidColorBrush(Colors.Transparent);
                        }
                    }
                }
            }
            catch {
                try
                {
                    e.Effects = DragDropEffects.None; //拖拽的Effect标识
                    e.Handled = true;
                }
                catch { }
            }
        }

        /// <summary>
        /// An error while reading the dragged data marks the drag as not accepted.
        /// </summary>
        private void Lv_file_PreviewDragEnter(object sender, DragEventArgs e)
        {
            try
            {
                if (_isSearching || e == null || e.Effects == DragDropEffects.None)
                {
                    return;
                }
                string[] filesDrop = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (filesDrop != null && filesDrop.Length > 0)
                {
                    string dir = System.IO.Path.GetDirectoryName(filesDrop[0]);
                }
            }
            catch (Exception ex)
            {
                try
                {
                    e.Effects = DragDropEffects.None; //拖拽的Effect标识
                    e.Handled = true;
                }
                catch{}
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// An error while reading the data under the pointer refuses the drop.
        /// </summary>
        private void Lv_file_PreviewDragOver(object sender, DragEventArgs e)
        {
            try
            {
                string[] filesDrop = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (filesDrop != null && filesDrop.Length > 0)
                {
                    string dir = System.IO.Path.GetDirectoryName(filesDrop[0]);
                }
            }
            catch {
                e.Effects = DragDropEffects.None; //拖拽的Effect标识
                e.Handled = true;
            }
        }
        #endregion Mouse Event

        //path点击生成，从上到下，两个头尾为空，渲染的方向
        public class DoublyLinkedListPathNode
        {
            /// <summary>
            /// Folder of this history entry; navigation compares its ObjectNum with the neighbours'
            /// to enable back and forward.
            /// </summary>
            public PathViewModel PathView
            {
                get;
                set;
            }

            /// <summary>
            /// Earlier entry, null for the first entry of a history.
            /// </summary>
            public DoublyLinkedListPathNode PreNode
            {
                get;
                set;
            }

            /// <summary>
            /// Later entry; InitNavRecord overwrites it when a new folder is opened, dropping the
            /// entries that followed.
            /// </summary>
            public DoublyLinkedListPathNode NextNode
            {
                get;
                set;
            }
        }
    }
}
