/*
 * Builds a WPF page that lists shared items and lets the user browse into folders and open, edit
 * the sharing of, delete, download or take offline the selected entries. When _pathView.ObjectNum
 * equals LocalSetting.RootObjectNum it shows a paged share list fetched with _shareListCondition.
 * Anywhere else it shows a folder's file list that is sorted on the client. Both lists feed the
 * same lv_shareList, so most handlers branch on that root test and cast rows to ShareListContent
 * or FileListContent to match. History is a doubly linked chain of DoublyLinkedListPathNode keyed
 * by GetNodeKey, and the main window's side tree is kept in step through TryRefresh and
 * ItemSelect, with _isRefresh set to false around programmatic tree changes. Server calls run on
 * background tasks: loads use _refreshNum and _refreshTicks to drop duplicate or outdated replies,
 * and drag-out and offline downloads size whole folder trees before copying into a chosen folder
 * or the offline cache.
 */
using MaterialDesignThemes.Wpf;
using Prism.Commands;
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
using System.Windows.Media;
using TordaZa.Model.Common;
using TordaZa.Model.Parameters;
using TordaZa.Model.WebResult;
using TordaZa.Style.ControlEx;
using TordaZa.Utils;
using TordaZa.Utils.SQLite;
using TordaZa.ViewModel;
using TordaZa.View.WinView;
using Clipboard = System.Windows.Clipboard;
using DataFormats = System.Windows.DataFormats;
using DataObject = System.Windows.DataObject;
using DragDrop = System.Windows.DragDrop;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;

namespace TordaZa.View.PageView
{
    /// <summary>
    /// マイシェア画面
    /// </summary>
    public partial class MySharePage
    {
        #region グローバル変数
        /// <summary>
        /// ページ変更時の再読込区分
        /// </summary>
        private const int reloadPage = 1;

        /// <summary>
        /// 先頭からの再読込区分
        /// </summary>
        private const int reloadFirst = 2;

        /// <summary>
        /// 画面遷移ノードの初期化
        /// </summary>
        private DoublyLinkedListPathNode _curPathNode;

        /// <summary>
        /// 現在のPath
        /// </summary>
        private readonly PathViewModel _pathView = new PathViewModel();

        /// <summary>
        /// サイドメニューのパスバックアップ
        /// </summary>
        private readonly PathViewModel _pathViewNode = new PathViewModel();

        /// <summary>
        /// シェアリストの初期化
        /// </summary>
        private readonly ObservableCollection<ShareListContent> _shareListData = new ObservableCollection<ShareListContent>();

        /// <summary>
        /// ファイル情報のデータソースをロックする
        /// </summary>
        public ObservableCollection<FileListContent> _fileListData = new ObservableCollection<FileListContent>();

        /// <summary>
        /// シェアリストのロードのパラメーター
        /// </summary>
        public SearchShareListCondition _shareListCondition;

        /// <summary>
        /// 更新したかどうか
        /// </summary>
        public bool _isRefresh = true;

        /// <summary>
        /// InitViewDataが毎回エラーを起こしますすぐにユーザーが最後を選択するのを防ぐために、20033 0923の日付を同時に変更する。
        /// </summary>
        private string _refreshTicks = "";

        /// <summary>
        /// 説明：InitFileListDataが一瞬に重複する問題と日付：20180823
        /// </summary>
        private string _refreshNum = "";

        /// <summary>
        /// ソートのパラメーター
        /// </summary>
        private SortDescription _sortDescription;

        /// <summary>
        /// ドラッグ可能な情報
        /// </summary>
        private List<FileListContent> _fileListsMove = new List<FileListContent>();

        /// <summary>
        /// 操作中かどうか
        /// </summary>
        private bool _isOperating;

        /// <summary>
        /// ドラッグ中かどうか
        /// </summary>
        private bool _isDragMoving;

        /// <summary>
        /// ドラッグ要件を一時的に書く
        /// </summary>
        private string _dragFileTemp = "";

        /// <summary>
        /// 最後にクリックされたヘッダー
        /// </summary>
        GridViewColumnHeader _lastHeaderClicked;

        /// <summary>
        /// 最後のソート方向
        /// </summary>
        ListSortDirection _lastDirection;
        #endregion

        /// <summary>
        /// アットホーム画面とフォーム
        /// </summary>
        /// <param name="pathView"></param>
        public MySharePage(PathViewModel pathView)
        {
            // Only the XAML tree is built here and the side-menu path is stored; command wiring,
            // resetting the search condition and the first load all wait for Page_Loaded, so no
            // control state is read in the constructor.
            InitializeComponent();
            // The caller's PathViewModel is kept by reference, not copied, so the ParentPathData
            // and Target that Page_Loaded writes for the root are also seen by whoever passed it
            // in, and the first history node wraps this same object.
            this._pathViewNode = pathView;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Wires the toolbar, resets the path bar and the share-list condition, seeds the
            // history with its first node and starts the first load. Any exception is only logged,
            // so a failure part way through leaves the page with whatever had been set before it.
            try
            {
                // アットホーム画面にボタンバインド件
                btn_Back.Command = new DelegateCommand<object>(BackClick);
                // Each toolbar button gets a Prism DelegateCommand<object> without a CanExecute
                // delegate, so whether Back and Forward can be pressed is decided only by the
                // IsEnabled assignments made here and in InitNavRecord, BackClick, ForwardClick
                // and HomeClick.
                btn_Forward.Command = new DelegateCommand<object>(ForwardClick);
                btn_Refresh.Command = new DelegateCommand<object>(RefreshClick);
                btn_Home.Command = new DelegateCommand<object>(HomeClick);
                // PathCopyClick copies _pathView.PathData.show_path_name to the clipboard. The
                // button stays hidden until InitPathView has built at least one path button, so
                // nothing can be copied while the root share list is shown.
                btn_PathCopy.Command = new DelegateCommand<object>(PathCopyClick);

                // 初期化Pathのヘッダー&copyボタン
                ClearPathBtn();

                // 説明：コピーボタンのパスの日付を表示するかどうかを判断します：20180426
                btn_PathCopy.Visibility = Visibility.Hidden;

                // 初期化ナビゲーションバー
                this.btn_Back.IsEnabled = false;
                // With only one node in the history there is no previous or next entry, so both
                // arrows start disabled. InitNavRecord works out both of them again after every
                // recorded navigation.
                this.btn_Forward.IsEnabled = false;

                // シェアリストのパラメータを初期化する
                _shareListCondition.CurrentPageNo = 1;
                // The condition is reset to page 1 with no keyword, sorted by type in descending
                // order, before anything reads it. InitViewData later takes KeyWord from the
                // search box and PageRowNum from the page-size ComboBox, but only at the root.
                _shareListCondition.KeyWord = "";
                _shareListCondition.SortKey = "type";
                _shareListCondition.SortType = "desc";
                // reloadFirst marks this as a load from scratch rather than a page change. The
                // value travels inside _shareListCondition to APIFunc.GetShareList.
                _shareListCondition.FirstReload = reloadFirst;

                // サイドメニューのパス情報を取得する
                if (LocalSetting.RootObjectNum.Equals(this._pathViewNode.ObjectNum))
                {
                    // At the root the side-menu path gets a parent path whose only shown segment
                    // is the root object number, with "/" as its display name. GetNodeKey then
                    // yields a key such as "R|home|R", where R stands for
                    // LocalSetting.RootObjectNum.
                    this._pathViewNode.ParentPathData = new FilePath { path_num = new string[] { }, path_name = "", show_path_num = new[] { LocalSetting.RootObjectNum }, show_path_name = "/" };
                    // home is also the value InitViewData falls back to when Target is empty, so
                    // the root node and later reloads agree on the scope.
                    this._pathViewNode.Target = FileScopeEnum.home.ToString();
                }
                // 現在のPathのノードを初期化する
                _curPathNode = new DoublyLinkedListPathNode { PathView = _pathViewNode, NodeKey = GetNodeKey(_pathViewNode) };
                // 情報を初期化する
                InitViewData(_pathViewNode, false);

                // The page-size handler is attached only after the first load has been started, so
                // ComboBox selections made before this point, such as the one set in XAML, do not
                // call RefreshData. Later changes reload with reloadPage.
                com_PageDataCount.SelectionChanged += Com_PageDataCount_SelectionChanged;
            }
            catch (Exception ex)
            {
                // Failures during setup are logged only; the user gets no message and the list may
                // stay empty.
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// keyを得る
        /// </summary>
        /// <param name="pathView"></param>
        /// <returns></returns>
        private string GetNodeKey(PathViewModel pathView)
        {
            // The key names a location by ObjectNum, the fixed home scope and the comma-joined
            // shown path. It is used to spot duplicate history entries in InitNavRecord and to
            // block a second load of the same place in InitShareListData and InitFileListData.
            string nodeKey = "";
            try
            {
                // FileScopeEnum.home is written into every key whatever pathView.Target holds, so
                // two views that differ only in Target give equal keys. Example: ObjectNum "7"
                // with show_path_num {"R","3"} gives "7|home|R,3".
                nodeKey = pathView.ObjectNum + '|' + FileScopeEnum.home + '|';
                // Without parent path data, or with a null show_path_num, the key ends at the
                // second separator, e.g. "7|home|".
                if (pathView.ParentPathData != null && pathView.ParentPathData.show_path_num != null)
                {
                    nodeKey += string.Join(",", pathView.ParentPathData.show_path_num);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            // If an exception is thrown, the part of the key built so far (possibly "") is
            // returned rather than null.
            return nodeKey;
        }

        /// <summary>
        /// 初期化情報
        /// </summary>
        /// <param name="pathView"></param>
        /// <param name="isRecordNav"></param>
        public void InitViewData(PathViewModel pathView, bool isRecordNav)
        {
            // Copies the requested location into the long-lived _pathView and then picks a loader:
            // the paged share list at the root, or the folder's file list anywhere else. Both
            // loaders are async void and finish later, so this method returns before any data is
            // shown.
            try
            {
                // データによって結合PathView
                this._pathView.ParentPathData = pathView.ParentPathData;
                // Fields are copied one by one into _pathView instead of replacing the object, so
                // handlers that read _pathView see the new location at once. PathData and Access
                // are left alone here and are filled in by the loaders, either built locally at
                // the root or taken from the server reply.
                this._pathView.ObjectNum = pathView.ObjectNum;
                this._pathView.ObjectName = pathView.ObjectName;
                this._pathView.Type = pathView.Type;
                // An empty Target falls back to home, so callers such as RefreshClick can pass a
                // view whose Target was never set.
                this._pathView.Target = string.IsNullOrEmpty(pathView.Target) ? FileScopeEnum.home.ToString() : pathView.Target;

                // 状態をクリアする
                CkbAll_UnChecked();

                // The root object number selects share-list mode; any other object number is
                // treated as a folder to browse.
                if (LocalSetting.RootObjectNum.Equals(this._pathView.ObjectNum))
                {
                    // At the root, PathData is built locally rather than read from a server reply.
                    // Its only shown segment is the root object number and its display path is
                    // "/".
                    this._pathView.PathData = new FilePath { path_num = new string[] { }, path_name = "", show_path_num = new[] { LocalSetting.RootObjectNum }, show_path_name = "/" };
                    // The date column header text depends on the mode. Sort maps both
                    // FileShare_EditTime and GridView_UpdatedTime to update_time, so that column
                    // sorts the same way in both modes.
                    this.gvc_UpdateTime.Header = GetLangResource("FileShare_EditTime");
                    // Only the root share list uses the search box text; the folder branch below
                    // clears KeyWord.
                    _shareListCondition.KeyWord = txt_search.Text.ToString();

                    // The page size comes from the Content of the selected ComboBoxItem. Content
                    // that is not an integer makes int.Parse throw, the catch below logs it, and
                    // no load is started.
                    _shareListCondition.PageRowNum = int.Parse(((ComboBoxItem)com_PageDataCount.SelectedItem).Content.ToString());

                    // シェアリストデータの取得
                    this.InitShareListData(pathView, isRecordNav);

                }
                else
                {
                    // In folder mode the date column shows the update time.
                    this.gvc_UpdateTime.Header = GetLangResource("GridView_UpdatedTime");
                    //検索条件を初期化する。
                    _shareListCondition.KeyWord = "";
                    // ファイルリストの情報を取得する
                    this.InitFileListData(pathView, isRecordNav);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// シェアリストの初期化
        /// </summary>
        /// <param name="pathView"></param>
        /// <param name="isRecordNav"></param>
        public async void InitShareListData(PathViewModel pathView, bool isRecordNav)
        {
            // The node key also marks a load as in progress. While a load for the same location is
            // still running, _refreshNum holds its key and this call returns at once. The finally
            // block clears it, so the next request for that place can load again.
            string refreshKey = GetNodeKey(pathView);
            if (refreshKey == this._refreshNum)
            {
                return;
            }
            this._refreshNum = refreshKey;
            // The current tick count tags both the waiting indicator and this load. Any load
            // started later overwrites _refreshTicks, which is how this one finds out after its
            // await that its reply is out of date.
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                #region ロード
                // The waiting indicator is opened with tagShow and closed with the same tag in the
                // finally block, so every exit path, including the early returns, closes it.
                LocalSetting.ShowWaiting(tagShow);

                // The tag is stored before the await, so any load started while this one waits
                // replaces it.
                this._refreshTicks = tagShow;

                ShareListResultModel shareListResult = null;
                string objectNumStr = "";

                // シェアリストのロードを非同期的に取得する
                shareListResult = await Task.Factory.StartNew(() =>
                {
                    // The server call runs on a thread-pool task so the UI thread is not held up.
                    // The request is given _shareListCondition with its page number, page size,
                    // keyword, sort key, sort type and FirstReload.
                    return APIFunc.GetShareList(this._shareListCondition);
                });

                // A newer load owns the view, so this reply leaves both lists untouched.
                if (this._refreshTicks != tagShow)
                {
                    return;
                }

                // Both collections are cleared, so rows left over from folder mode do not stay in
                // the list; the ListView is rebound to _shareListData further down in both the
                // success and the failure case.
                _shareListData.Clear();
                _fileListData.Clear();

                // Share-list mode has no path bar: the path buttons are removed, the copy button
                // is hidden, and the paging strip and search panel are shown. InitFileListData
                // does the opposite.
                Dispatcher.Invoke(() =>
                {
                    ClearPathBtn();
                    btn_PathCopy.Visibility = Visibility.Hidden;

                    spl_PageInfo.Visibility = Visibility.Visible;
                    dpl_search.Visibility = Visibility.Visible;
                });

                // シェアリストがあるかどうかを取得する
                if (shareListResult != null && shareListResult.access_status != null)
                {
                    // Another load has started since this one began, so this result is dropped and
                    // the newer load owns the view.
                    if (this._refreshTicks != tagShow)
                    {
                        return;
                    }
                    // On success the root path is set and access is forced to ReadWrite. On
                    // failure the server message is shown as a toast, but the ListView is still
                    // rebound below, so it shows the list that was just cleared.
                    if (shareListResult.access_status.success)
                    {
                        // This writes the caller's pathView. _pathView.PathData was already given
                        // the same root path by InitViewData, so both end up describing the root.
                        pathView.PathData = new FilePath { path_num = new string[] { }, path_name = "", show_path_num = new[] { LocalSetting.RootObjectNum }, show_path_name = "/" };
                        this._pathView.Access = (int)AccessEnum.ReadWrite;

                        //シェアリストが空ではありません
                        if (shareListResult.filelist != null)
                        {
                            // CurrentPageNo and TotalPage are taken from the reply, not from the
                            // request. The paging handlers and the page box therefore clamp
                            // against the server's numbers, and the page box shows the page the
                            // server actually returned.
                            _shareListCondition.CurrentPageNo = shareListResult.filelist.page;
                            _shareListCondition.TotalPage = shareListResult.filelist.total;
                            Dispatcher.Invoke(() =>
                            {
                                this.txt_PageNum.Text = shareListResult.filelist.page.ToString();
                                // The total page count goes into one of two labels depending on
                                // whether the app language is Japanese, and the other label is
                                // collapsed.
                                if (LanguageEnum.ja.ToString().Equals(LocalSetting.AppLanguage))
                                {
                                    lab_JaPageCount.Content = shareListResult.filelist.total;
                                    lab_JaPageCount.Visibility = Visibility.Visible;
                                    // ComboBoxを非表示にする
                                    lab_EnPageCount.Visibility = Visibility.Collapsed;
                                }
                                else
                                {
                                    lab_EnPageCount.Content = shareListResult.filelist.total;
                                    lab_EnPageCount.Visibility = Visibility.Visible;
                                    // ComboBoxを非表示にする
                                    lab_JaPageCount.Visibility = Visibility.Collapsed;
                                }
                                // With a single page all four paging buttons are off. Otherwise
                                // First and Previous are off on page 1, and Next and Last are off
                                // when the page equals the total. Example: page 3 of 5 enables all
                                // four, and page 5 of 5 enables only First and Previous.
                                if (shareListResult.filelist.total == 1)
                                {
                                    btn_FirstPageButton.IsEnabled = false;
                                    btn_PreviousPageButton.IsEnabled = false;
                                    btn_NextPageButton.IsEnabled = false;
                                    btn_LastPageButton.IsEnabled = false;
                                }
                                else
                                {
                                    if (shareListResult.filelist.page == 1)
                                    {
                                        btn_FirstPageButton.IsEnabled = false;
                                        btn_PreviousPageButton.IsEnabled = false;
                                    }
                                    else
                                    {
                                        btn_FirstPageButton.IsEnabled = true;
                                        btn_PreviousPageButton.IsEnabled = true;
                                    }
                                    if (shareListResult.filelist.page == shareListResult.filelist.total)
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
                            });
                        }

                        // ファイルリストのリクエストが空でないかどうかを取得する
                        if (shareListResult.filelist != null && shareListResult.filelist.content != null &&
                            shareListResult.filelist.content.Count > 0)
                        {
                            //説明：ファイルリストは空ではありません！日付：20181106
                            lab_NoFile.Visibility = Visibility.Collapsed;

                            // Each row is prepared before it is added. Only files get a formatted
                            // size; folders get an empty size text. A video_preview_flag of "1"
                            // also sets picture_thumbnail to "1".
                            foreach (ShareListContent sl in shareListResult.filelist.content)
                            {
                                if (FileTypeEnum.file.ToString() == sl.type)
                                {
                                    sl.SizeShow = CommonUtils.FileSizeConvert(sl.size);
                                }
                                else
                                {
                                    sl.SizeShow = "";
                                }
                                if ("1" == sl.video_preview_flag)
                                {
                                    sl.picture_thumbnail = "1";
                                }
                                //説明：エレメントを追加する日付：20180830
                                this._shareListData.Add(sl);

                                // 説明：ウイルス検出データ4、ウイルス検査結果は1（検出結果は判証のみ） Create Date：20180903
                                if (((int)VirusResultEnum.Checking).ToString() == sl.virus_result)
                                {
                                    // Object numbers whose virus_result still equals Checking are
                                    // joined into a comma list, e.g. "11,15". CheckVirus polls
                                    // that list once the rows are bound.
                                    objectNumStr += String.IsNullOrEmpty(objectNumStr) ? sl.object_num : "," + sl.object_num;
                                }
                            }
                        }
                        else
                        {
                            //説明：ファイルリストは空です！日付：20181106
                            lab_NoFile.Visibility = Visibility.Visible;
                        }

                        // The share-list reply's userdata carries unread_count, which
                        // SetReadNumText shows on the main window's badge. The folder loader has
                        // no such step.
                        if (shareListResult.filelist != null && shareListResult.filelist.userdata != null)
                        {
                            SetReadNumText(shareListResult.filelist.userdata.unread_count);
                        }
                    }
                    else
                    {
                        // A reply that was received but marked as failed shows the server's own
                        // message, not the network message used further down.
                        LocalSetting.ToastMessageShow(shareListResult.access_status.message, true, 3000);
                    }
                    //存在しないバインドデータ
                    this.lv_shareList.ItemsSource = this._shareListData;

                    // 説明：ウイルスチェックの結果は、ウイルス検出結果の達成状態は1である。
                    if (!String.IsNullOrEmpty(objectNumStr))
                    {
                        // Polling runs on a background task, so the 5-second waits inside
                        // CheckVirus do not hold the UI thread. It writes virus_result onto
                        // matching rows in place once results change.
                        Task.Factory.StartNew(() =>
                        {
                            // 説明：ウイルスチェック日付：20180903
                            CheckVirus(objectNumStr, _pathView.Target);
                        });
                    }

                    // Unlike InitFileListData, no path buttons are built here; when the caller
                    // asked for it, only the history is recorded.
                    if (_pathView.PathData != null && _pathView.PathData.show_path_num != null)
                    {
                        //フォームパス進捗状態
                        if (isRecordNav)
                        {
                            // InitNavRecord gets the caller's pathView. Its key decides whether a
                            // new history node is appended or only the arrow buttons are
                            // recomputed.
                            InitNavRecord(pathView);
                        }
                    }

                    // リスト上部に飛ばす
                    Dispatcher.Invoke(() =>
                    {
                        // Jumping to the first item puts the view back at the top after a page
                        // change, a sort or a search.
                        if (this.lv_shareList.Items.Count > 0)
                        {
                            this.lv_shareList.ScrollIntoView(this.lv_shareList.Items[0]);
                        }

                        // 従層
                        this.TryRefresh(LocalSetting.MainWind.tvi_MyShare, _pathView);

                    });
                }
                else
                {
                    // ネットワークが接続されていない！
                    LocalSetting.ToastMessageShow(GetLangResource("Msg_NetworkUnConnected"), true, 3000);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Even after an exception the list is rebound to _shareListData, so the ListView
                // shows whatever that collection holds at the point of failure.
                lv_shareList.ItemsSource = this._shareListData;
                LogUtil.Error(ex);
            }
            finally
            {
                // Clearing _refreshNum here enables the duplicate-load check again on every exit
                // path, including the early returns taken for outdated replies.
                this._refreshNum = "";
                LocalSetting.CloseWaiting(tagShow);
            }
        }


        /// <summary>
        /// 未読通知の表示
        /// </summary>
        /// <param name="unReadNum"></param>
        private void SetReadNumText(int unReadNum)
        {
            // Writes to the main window's badge through that window's Dispatcher, so it can be
            // called from any thread. Every exception, inside or outside the dispatch, is
            // swallowed.
            try
            {
                LocalSetting.MainWind.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // A count of zero or less hides the badge. Positive counts are shown as
                        // text, with anything above 99 capped: 42 shows "42" and 100 shows "99+".
                        if (unReadNum > 0)
                        {
                            LocalSetting.MainWind.bod_UnreadTip.Visibility = Visibility.Visible;

                            if (unReadNum > 99)
                            {
                                LocalSetting.MainWind.txt_UnreadNum.Text = "99+";
                            }
                            else
                            {
                                LocalSetting.MainWind.txt_UnreadNum.Text = unReadNum.ToString();
                            }
                        }
                        else
                        {
                            LocalSetting.MainWind.bod_UnreadTip.Visibility = Visibility.Collapsed;
                        }
                    }
                    catch
                    {
                    }
                });
            }
            catch
            {
            }
        }

        /// <summary>
        /// ファイルリストの初期化
        /// </summary>
        public async void InitFileListData(PathViewModel pathView, bool isRecordNav)
        {
            // Uses the same in-progress key check as InitShareListData, sharing the same
            // _refreshNum. Loads for different keys can therefore overlap, and the last one
            // started wins through _refreshTicks.
            string refreshKey = GetNodeKey(pathView);
            if (refreshKey == this._refreshNum)
            {
                return;
            }
            this._refreshNum = refreshKey;
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                #region ロード
                LocalSetting.ShowWaiting(tagShow);

                this._refreshTicks = tagShow;

                FilelistResultModel filelistResult = null;
                string objectNumStr = "";

                // 他人の共有のアットホームは、既存のFolderListインターフェイスによってデータをバインドする。
                filelistResult = await Task.Factory.StartNew(() =>
                {
                    // The folder's contents are requested with a default page condition, the share
                    // scope and the All value of NoShareFlagEnum as the share filter. This mode
                    // hides the paging controls, so the reply is shown as a single list.
                    return APIFunc.GetFilelist(pathView, pathView.Target, default(FileListPageCondition), FileScopeEnum.share.ToString(), ((int)NoShareFlagEnum.All).ToString());
                });

                // The paging strip and search panel are hidden and the search text is cleared
                // before the reply is checked, so this also happens for outdated or failed
                // replies.
                Dispatcher.Invoke(() =>
                {
                    spl_PageInfo.Visibility = Visibility.Collapsed;
                    dpl_search.Visibility = Visibility.Hidden;
                    this.txt_search.Text = "";
                });

                // ファイルリストが空でないかどうか
                if (filelistResult != null && filelistResult.access_status != null)
                {
                    if (filelistResult.access_status.success)
                    {
                        // あるとアットホームInterfaceが返され、ナビリストIDを現在のPathViewModelにバインドして、状態を保存する。
                        if (this._refreshTicks != tagShow)
                        {
                            return;
                        }
                        // The lists are cleared only after the outdated-reply check, so a stale
                        // reply leaves the rows of the newer load untouched.
                        this._shareListData.Clear();
                        this._fileListData.Clear();
                        // The server's path replaces both _pathView.PathData and the caller's
                        // pathView.PathData. A history node made from pathView afterwards
                        // therefore carries the resolved path that GetNodeKey and ItemSelect
                        // compare.
                        this._pathView.PathData = filelistResult.path;
                        pathView.PathData = filelistResult.path;
                        // Access comes from the reply's parent entry. When parent is missing, the
                        // Access left over from the previous location stays.
                        if (filelistResult.parent != null)
                        {
                            this._pathView.Access = filelistResult.parent.access;
                        }
                        // ファイルリストのリクエストが空でないかどうか
                        if (filelistResult.filelist != null && filelistResult.filelist.content != null &&
                            filelistResult.filelist.content.Count > 0)
                        {
                            //説明：ファイルリストは空ではありません！日付：20181106
                            lab_NoFile.Visibility = Visibility.Collapsed;

                            // The same per-row preparation and virus-check collection as in
                            // InitShareListData, applied to FileListContent rows.
                            foreach (FileListContent cf in filelistResult.filelist.content)
                            {
                                if (FileTypeEnum.file.ToString() == cf.type)
                                {
                                    cf.SizeShow = CommonUtils.FileSizeConvert(cf.size);
                                }
                                else
                                {
                                    cf.SizeShow = "";
                                }
                                if ("1" == cf.video_preview_flag)
                                {
                                    cf.picture_thumbnail = "1";
                                }
                                // Rows go into _fileListData, which is bound to the ListView
                                // below; CheckVirus later updates these same row objects.
                                this._fileListData.Add(cf);
                                // 説明：ウイルスチェック結果4、ウイルスチェック結果1（検出結果は判証のみ）Create Date：20180904
                                if (((int)VirusResultEnum.Checking).ToString() == cf.virus_result)
                                {
                                    objectNumStr += String.IsNullOrEmpty(objectNumStr) ? cf.object_num : "," + cf.object_num;
                                }
                            }
                        }
                        else
                        {
                            //説明：ファイルリストは空です！日付：20181106
                            lab_NoFile.Visibility = Visibility.Visible;
                        }

                        //存在しないバインドデータ
                        this.lv_shareList.ItemsSource = this._fileListData;

                        // ファイルリストにソートのパラメータを配置する
                        GridViewSortDescriptions();

                        // The scroll happens after GridViewSortDescriptions has put the remembered
                        // sort on the new view, so the first visible item is the first in sorted
                        // order.
                        ScrollIntoTop();

                        // 説明：ウイルスチェックの結果は、ウイルス検出結果の達成状態は1である。
                        if (!String.IsNullOrEmpty(objectNumStr))
                        {
                            // The virus-check poll runs in the background exactly as in share-list
                            // mode.
                            Task.Factory.StartNew(() =>
                            {
                                // 説明：ウイルスを検出日付：20180904
                                CheckVirus(objectNumStr, _pathView.Target);
                            });
                        }

                        // Path buttons are built from the server path before history is recorded,
                        // so the path bar already shows the new folder when the arrows are
                        // updated.
                        if (_pathView.PathData != null && _pathView.PathData.show_path_num != null)
                        {
                            //説明：Pathのコピーボタンにバインドされたデータを日付：20180525に変更する。
                            InitPathView(_pathView.PathData.show_path_num.ToList(),
                                _pathView.PathData.show_path_name, _pathView.Target);
                            //フォームパス進捗状態
                            if (isRecordNav)
                            {
                                InitNavRecord(pathView);
                            }
                        }
                        Dispatcher.Invoke(() =>
                        {
                            // 従層
                            this.TryRefresh(LocalSetting.MainWind.tvi_MyShare, _pathView);
                        });
                    }
                    else
                    {
                        // On failure, _pathView is rolled back to the current history node's
                        // location, so it still describes the folder on screen. Target and Access
                        // are not rolled back.
                        LocalSetting.ToastMessageShow(filelistResult.access_status.message, true, 3000);
                        this._pathView.ParentPathData = this._curPathNode.PathView.ParentPathData;
                        this._pathView.PathData = this._curPathNode.PathView.PathData;
                        this._pathView.ObjectNum = this._curPathNode.PathView.ObjectNum;
                        this._pathView.ObjectName = this._curPathNode.PathView.ObjectName;
                        this._pathView.Type = this._curPathNode.PathView.Type;
                        // If the numeric error code is the value of a member of
                        // WebAPIHelper.PathNotExistEnum, the folder's side-tree item, looked up by
                        // refreshKey, is removed on the UI thread.
                        if (Enum.GetName(typeof(WebAPIHelper.PathNotExistEnum), (int)filelistResult.access_status.code.Value) != null)
                        {
                            Dispatcher.Invoke(delegate
                            {
                                LocalSetting.MainWind.TreeViewItemDelete(LocalSetting.MainWind.tvi_MyShare, refreshKey, true);
                            });
                        }
                    }
                }
                else
                {
                    // ネットワークが接続されていない！
                    LocalSetting.ToastMessageShow(GetLangResource("Msg_NetworkUnConnected"), true, 3000);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // After an exception the list is still bound to _fileListData, showing whatever it
                // held when the failure happened.
                lv_shareList.ItemsSource = this._fileListData;
                LogUtil.Error(ex);
            }
            finally
            {
                // Clears the in-progress key on every exit path, just as the share-list loader
                // does.
                this._refreshNum = "";
                LocalSetting.CloseWaiting(tagShow);
            }
        }
        /// <summary>
        /// Scrolls lv_shareList to its first item through the page's Dispatcher, so it can be
        /// called from any thread. An empty list does nothing, and exceptions inside and outside
        /// the dispatch are ignored.
        /// </summary>
        private void ScrollIntoTop()
        {
            try
            {
                Dispatcher.Invoke(delegate
                {
                    try
                    {
                        // リスト上部に飛ばす
                        if (this.lv_shareList.Items.Count > 0)
                        {
                            this.lv_shareList.ScrollIntoView(this.lv_shareList.Items[0]);
                        }
                    }
                    catch
                    {
                        // ignored
                    }
                });
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// ウイルスを検出する
        /// </summary>
        /// <param name="objectNumStr"></param>
        /// <param name="target"></param>
        private void CheckVirus(string objectNumStr, string target)
        {
            // Asks the server for the virus-check status of a comma-separated list of object
            // numbers, copies the results onto matching rows of both lists, and calls itself again
            // after 5 seconds while any item is still being checked. It is started on a background
            // task and blocks that thread during each wait.
            try
            {
                if (!String.IsNullOrEmpty(objectNumStr))
                {
                    FileViruscheckStatusResultModel fileViruscheckStatusResult =
                                APIFunc.GetFileViruscheckStatus(objectNumStr, target);

                    // A null reply, or one without file entries, ends the polling without touching
                    // any row.
                    if (fileViruscheckStatusResult != null && fileViruscheckStatusResult.file != null &&
                        fileViruscheckStatusResult.file.Count > 0)
                    {
                        string newObjectNumStr = "";

                        // The items that still report Checking are gathered into a new comma list,
                        // in the order the reply lists them.
                        foreach (FileViruscheckStatus fileViruscheckStatus in fileViruscheckStatusResult.file)
                        {
                            if (((int)VirusResultEnum.Checking).ToString() == fileViruscheckStatus.virus_result)
                            {
                                newObjectNumStr += String.IsNullOrEmpty(newObjectNumStr)
                                    ? fileViruscheckStatus.object_num
                                    : "," + fileViruscheckStatus.object_num;
                            }
                        }

                        //説明：もし、ウイルスチェック中のファイルが残っていれば、ウイルスチェックを再開する。
                        if (newObjectNumStr != objectNumStr)
                        {
                            // Rows are updated only when the new list differs from the one just
                            // polled, for example when an item finished. Example: polling "11,15"
                            // and getting 11 done and 15 still checking gives "15", so every
                            // returned status is written to matching rows.
                            foreach (FileViruscheckStatus fileViruscheckStatus in fileViruscheckStatusResult.file)
                            {
                                // Both collections are scanned because either one may be bound to
                                // the list at this moment. Rows are matched by object_num, and one
                                // object can match in both.
                                for (int index = 0; index < this._shareListData.Count; index++)
                                {
                                    if (fileViruscheckStatus.object_num == this._shareListData[index].object_num)
                                    {
                                        this._shareListData[index].virus_result = fileViruscheckStatus.virus_result;
                                    }
                                }

                                for (int index = 0; index < this._fileListData.Count; index++)
                                {
                                    if (fileViruscheckStatus.object_num == this._fileListData[index].object_num)
                                    {
                                        this._fileListData[index].virus_result = fileViruscheckStatus.virus_result;
                                    }
                                }
                            }
                        }

                        // Polling continues only for the remaining items and stops as soon as none
                        // reports Checking.
                        if (!String.IsNullOrEmpty(newObjectNumStr))
                        {
                            // Each round blocks its background thread for 5000 ms before asking
                            // again.
                            System.Threading.Thread.Sleep(5000);
                            CheckVirus(newObjectNumStr, target);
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
        /// Copyをクリックしてpathデータを初期化する。
        /// </summary>
        /// <param name="pathNum"></param>
        /// <param name="pathName"></param>
        /// <param name="target"></param>
        private void InitPathView(List<string> pathNum, string pathName, string target)
        {
            // Builds one PathBtn in spl_Path for each path segment. Each button carries a
            // PathViewModel for that prefix of the path, so clicking it navigates to that folder
            // through PathNavigation. The copy button is shown only when at least one button was
            // made.
            try
            {
                // Pathの1つのディレクトリだけ、そのディレクトリをアットホームのディレクトリであることを表示する。
                if (pathNum != null && pathNum.Count <= 1 && (pathNum.Count != 1 || pathNum[0] == LocalSetting.RootObjectNum))
                {
                    // Reached for an empty path or a path whose only segment is the root: no
                    // buttons are drawn and the copy button stays hidden. Example: {} or {R}
                    // returns here, but {"5"} does not.
                    ClearPathBtn();
                    //説明：コピーボタンの表示パスの日付を表示するかどうかを判断します：20180426
                    btn_PathCopy.Visibility = Visibility.Hidden;
                    // Forces a garbage collection after the old buttons have been removed.
                    GC.Collect();
                    return;
                }
                ClearPathBtn();
                //説明：コピーボタンの表示パスの日付を表示するかどうかを判断します：20180426
                btn_PathCopy.Visibility = Visibility.Hidden;

                // The display path is split on "/". For pathNum {R,"5","9"} and "/a/b/" this gives
                // "", "a", "b", "". The root skips index 0, so index 1 gets "a" and index 2 gets
                // "b", and the buttons show a and b with paths {R,5} "/a/" and {R,5,9} "/a/b/".
                List<string> pathNames = pathName.Split('/').ToList();
                List<string> tmpPathNum = new List<string>();
                string tmpPathName = "/";
                for (int index = 0; index < pathNum.Count; index++)
                {
                    if (index == 0)
                    {
                        //アットホーム画面のディレクトリを表示ボタンから外す
                        if (pathNum[0] == LocalSetting.RootObjectNum)
                        {
                            // The root segment gets no button but stays in tmpPathNum, so every
                            // later button's path starts with it.
                            tmpPathNum.Add(pathNum[0]);
                            continue;
                        }
                        // Without a root segment, the empty first piece from the split is removed
                        // so that pathNames[0] lines up with pathNum[0]. Example: {"5","9"} with
                        // "/a/b/" pairs 5 with a and 9 with b.
                        if (pathNames.Count > 0 && string.IsNullOrEmpty(pathNames[0]))
                        {
                            pathNames.RemoveAt(0);
                        }
                    }
                    // parentPath is the prefix before this segment and path is the prefix
                    // including it. ToArray copies the list, so later additions do not change the
                    // buttons already made.
                    FilePath parentPath = new FilePath { path_num = new string[] { },
                        path_name = "", show_path_num = tmpPathNum.ToArray(), show_path_name = tmpPathName };
                    // When there are fewer names than numbers, the extra segments still get
                    // buttons, with empty text and nothing added to the display path.
                    string curPathName = pathNames.Count > index ? pathNames[index] : "";
                    tmpPathNum.Add(pathNum[index]);
                    tmpPathName += (!string.IsNullOrEmpty(curPathName) ? (curPathName + "/") : "");
                    FilePath path = new FilePath { path_num = new string[] { }, path_name = "", show_path_num = tmpPathNum.ToArray(), show_path_name = tmpPathName };

                    // Each button's view gets the caller's target and the segment's own number and
                    // name, so navigating to it loads that folder with the prefix paths built
                    // above.
                    PathViewModel pathView = new PathViewModel { ParentPathData = parentPath, PathData = path, ObjectNum = pathNum[index], ObjectName = curPathName, Target = target };
                    // Every button gets its own DelegateCommand bound to PathNavigation and
                    // receives its PathViewModel when clicked.
                    PathBtn childbtn = new PathBtn(new DelegateCommand<PathViewModel>(this.PathNavigation), pathView, curPathName);
                    this.spl_Path.Children.Add(childbtn);
                }
                // The copy button follows whether any button was actually added, so a path made
                // only of the root leaves it hidden.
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
        /// Pathナビゲーションフォーム特定の状態
        /// </summary>
        /// <param name="fileView"></param>
        private void PathNavigation(PathViewModel fileView)
        {
            // Compares the clicked location's key with the current one. Clicking the folder
            // already shown just reloads it; any other location is recorded in history and
            // selected in the side menu.
            try
            {
                if (fileView != null)
                {
                    _shareListCondition.FirstReload = reloadFirst;
                    // PathのIDが移動するかどうかをクリックする
                    if (GetNodeKey(fileView) == GetNodeKey(_pathView))
                    {
                        // The same key means the same folder, so the reload adds no history node.
                        InitViewData(fileView, false);
                    }
                    else
                    {
                        // A different location is recorded before the side tree is searched, so
                        // the arrows reflect the move even if no tree item matches.
                        InitViewData(fileView, true);
                        //** サイドメニュー同期
                        ItemSelect(LocalSetting.MainWind.tvi_MyShare.Items, fileView);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// DoublyLinkedListの進捗状況を初期化する
        /// </summary>
        /// <param name="pathView"></param>
        private void InitNavRecord(PathViewModel pathView)
        {
            // A node is appended only when its key differs from the current node's. It is linked
            // after the current node, replacing any NextNode chain, so going somewhere new after
            // Back drops the forward history. Both arrows are then worked out from the neighbours.
            try
            {
                string nodeKey = GetNodeKey(pathView);
                // 重複でないかどうか
                if (this._curPathNode.NodeKey != nodeKey)
                {
                    // ナビゲーション状態の初期化
                    DoublyLinkedListPathNode newNode = new DoublyLinkedListPathNode { PathView = pathView, NodeKey = nodeKey };
                    // Overwriting NextNode cuts the old forward chain off from the list; only the
                    // new node can be reached forward from here.
                    this._curPathNode.NextNode = newNode;
                    newNode.PreNode = this._curPathNode;
                    this._curPathNode = newNode;
                }
                // 以前のフォームの進歩状態のバインド件を決定する
                if (this._curPathNode.PreNode != null && !String.IsNullOrEmpty(this._curPathNode.PreNode.NodeKey) && this._curPathNode.NodeKey != this._curPathNode.PreNode.NodeKey)
                {
                    // Back is enabled only when a previous node exists with a non-empty key that
                    // differs from the current key.
                    this.btn_Back.IsEnabled = true;
                }
                else
                {
                    this.btn_Back.IsEnabled = false;
                }

                // 次のフォームのナビゲーション状態のバインドを決定する。
                if (this._curPathNode.NextNode != null && !String.IsNullOrEmpty(this._curPathNode.NextNode.NodeKey) && this._curPathNode.NodeKey != this._curPathNode.NextNode.NodeKey)
                {
                    // Forward follows the same rule on the next node; right after an append it is
                    // off, because the new node has no next.
                    this.btn_Forward.IsEnabled = true;
                }
                else
                {
                    this.btn_Forward.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }


        /// <summary>
        /// リストの中のフォルダが更新されるたびにサイドメニューツリーが更新される。
        /// </summary>
        /// <param name="item"></param>
        /// <param name="pathView"></param>
        private void TryRefresh(TreeViewItem item, PathViewModel pathView)
        {
            // At the root, the side tree's top item is selected and its children are refreshed.
            // For any other location, TreeViewItemsRefresh searches the tree for the matching item
            // and refreshes that one instead.
            try
            {
                // もし、私たちのシェア（アットホームの一つのフォルダ）に入ったら、このようなすべてのフォルダをロードしなければならないと言った。
                // これにより、新しいフォルダを追加したり削除したりした後、左側を更新できなくなり、やむなく特別処理を行う。
                if (LocalSetting.RootObjectNum.Equals(pathView.ObjectNum))
                {
                    // 進捗左ツリーIDを決定する
                    LocalSetting.MainWind.tvi_MyShare.IsSelected = true;

                    // 存在するかどうか
                    if (LocalSetting.MainWind.tvi_MyShare.IsExpanded)
                    {
                        // An expanded top item is collapsed and expanded again with _isRefresh
                        // held false for the whole toggle, then set back to true; any expansion
                        // handler that reads the flag sees false during the change.
                        this._isRefresh = false;
                        LocalSetting.MainWind.tvi_MyShare.IsExpanded = false;
                        LocalSetting.MainWind.tvi_MyShare.IsExpanded = true;
                        this._isRefresh = true;
                    }
                    else
                    {
                        // For a collapsed top item, only whether it has children is brought up to
                        // date. The root folder list is fetched in share scope: with entries and
                        // no child items, a hidden placeholder child is added; with no entries,
                        // all children are removed.
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                LocalSetting.MainWind.Dispatcher.Invoke(() =>
                                {
                                    try
                                    {
                                        // ディレクトリを取得する
                                        FileFolderListResultModel folderListResult = APIFunc.GetFolderList(pathView.Target,
                                            LocalSetting.RootObjectNum, FileScopeEnum.share.ToString(),
                                            FolderListAccessTypeEnum.All);
                                        if (folderListResult != null && folderListResult.access_status.success)
                                        {
                                            if (folderListResult.filelist.content.Count > 0)
                                            {
                                                // 左端の最初のフォルダーを更新し、子分かどうか
                                                if (LocalSetting.MainWind.tvi_MyShare.Items.Count <= 0)
                                                {
                                                    // A collapsed, invisible placeholder gives the
                                                    // TreeViewItem a child, and a WPF TreeViewItem with
                                                    // items shows an expander, so no real folders are
                                                    // loaded here.
                                                    TreeViewItem tmpTvi = new TreeViewItem();
                                                    tmpTvi.Visibility = Visibility.Collapsed;
                                                    LocalSetting.MainWind.tvi_MyShare.Items.Add(tmpTvi);
                                                }
                                            }
                                            else
                                            {
                                                // An empty folder list removes every child,
                                                // including a placeholder added earlier, so the top
                                                // item shows no expander.
                                                LocalSetting.MainWind.tvi_MyShare.Items.Clear();
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        LogUtil.Error(ex);
                                    }
                                });
                            }
                            catch
                            {
                            }
                        });
                    }
                }
                else
                {
                    // Below the root, only the item whose location matches is refreshed.
                    TreeViewItemsRefresh(item, pathView);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// いくつかのフォルダの再生
        /// </summary>
        /// <param name="item"></param>
        /// <param name="pathView"></param>
        private void TreeViewItemsRefresh(TreeViewItem item, PathViewModel pathView)
        {
            // Depth-first search for the item whose PathViewModel has the same ObjectNum, Target
            // and shown path. A match ends the loop at its own level only, so the calling level
            // keeps checking later siblings.
            if (item.Items.Count > 0)
            {
                foreach (TreeViewItem treeViewItem in item.Items)
                {
                    PathViewModel pView = treeViewItem.DataContext as PathViewModel;
                    // PathのIDが同じかどうかを決定する
                    if (pathView.ObjectNum == pView.ObjectNum &&
                        pathView.Target == pView.Target &&
                        pathView.PathData != null && pathView.PathData.show_path_num != null &&
                        pView.PathData != null && pView.PathData.show_path_num != null &&
                        pathView.PathData.show_path_num.SequenceEqual(pView.PathData.show_path_num))
                    {
                        // リセット情報
                        // 同じなら更新する
                        if (treeViewItem.IsExpanded)
                        {
                            // An expanded match is collapsed with _isRefresh still true, then
                            // expanded again with it false; only the re-expansion happens under
                            // the false flag.
                            treeViewItem.IsExpanded = false;
                            this._isRefresh = false;
                            treeViewItem.IsExpanded = true;
                            this._isRefresh = true;
                        }
                        else
                        {
                            // A collapsed match is expanded with _isRefresh false and then
                            // collapsed again with it true, so it ends up collapsed as before.
                            this._isRefresh = false;
                            treeViewItem.IsExpanded = true;
                            this._isRefresh = true;
                            treeViewItem.IsExpanded = false;
                        }

                        // サイドメニュー状態
                        // 子ディレクトリがリクエストに来る時、ルートディレクトリを選択するバインド状態
                        if (item.IsExpanded)
                        {
                            // The match is selected only when its parent item is expanded.
                            treeViewItem.IsSelected = true;
                        }
                        // The first match ends the search at this level.
                        return;
                    }
                    //説明：フォルダを再帰的に見つけます。Createdath：20180621
                    TreeViewItemsRefresh(treeViewItem, pathView);
                }
            }
        }

        /// <summary>
        /// 左側の街の目に同期バインド
        /// </summary>
        /// <param name="item"></param>
        /// <param name="pathView"></param>
        private void ItemSelect(ItemCollection item, PathViewModel pathView)
        {
            try
            {
                // Runs on the main window's dispatcher. At the root it just selects tvi_MyShare.
                // Otherwise it searches the tree recursively for the first item with the same
                // ObjectNum, Target and shown path and selects it, holding _isRefresh false during
                // the selection.
                LocalSetting.MainWind.Dispatcher.Invoke(() =>
                {
                    // The root case returns before any search, so no child item is selected for
                    // it.
                    if (LocalSetting.RootObjectNum.Equals(pathView.ObjectNum))
                    {
                        this._isRefresh = false;
                        LocalSetting.MainWind.tvi_MyShare.IsSelected = true;
                        this._isRefresh = true;
                        return;
                    }
                    if (item.Count > 0)
                    {
                        foreach (TreeViewItem treeViewItem in item)
                        {
                            PathViewModel pView = treeViewItem.DataContext as PathViewModel;
                            // PathのIDが同じかどうかを決定する
                            if (pathView.ObjectNum == pView.ObjectNum &&
                                pathView.Target == pView.Target &&
                                pathView.PathData != null && pathView.PathData.show_path_num != null &&
                                pView.PathData != null && pView.PathData.show_path_num != null &&
                                pathView.PathData.show_path_num.SequenceEqual(pView.PathData.show_path_num))
                            {
                                // リセット情報
                                this._isRefresh = false;
                                treeViewItem.IsSelected = true;
                                this._isRefresh = true;
                                return;
                            }
                            else
                            {
                                // Recursion only walks items already present in the tree and does
                                // not stop the outer loop. When nothing matches, no item is
                                // selected and the previous selection stays.
                                ItemSelect(treeViewItem.Items, pathView);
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
        /// 面のナビゲーション状態のヘッダー&情報をクリアする
        /// </summary>
        private void ClearPathBtn()
        {
            try
            {
                // Both the visible path bar and the overflow panel of hidden leading buttons are
                // emptied, and the overflow toggle is hidden, so InitPathView starts from nothing.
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
        /// スライドイベントに応じて、表示ディレクトリの非表示を完了する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Scrv_Path_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                // With no path buttons there is nothing to move in or out of the overflow panel.
                if (spl_Path.Children.Count <= 0) return;

                // _isOperating stops a nested call from moving buttons while a move is in
                // progress; the finally block always resets it.
                if (_isOperating) return;
                _isOperating = true;

                // 説明：バーを隠して、ディレクトリ日付：20180907に隠す
                if (this.scrv_Path.ExtentWidth > this.scrv_Path.ViewportWidth
                    && spl_Path.Children.Count > 1)
                {
                    // When the path is wider than its viewport and has more than one button, the
                    // leftmost button moves to the overflow panel. Each call moves at most one
                    // button, so repeated scroll changes drop buttons one at a time until the bar
                    // fits or one is left.
                    PathBtn HeaderVisible = spl_Path.Children[0] as PathBtn;
                    if (HeaderVisible != null)
                    {
                        spl_Path.Children.Remove(HeaderVisible);
                        spl_HidePath.Children.Add(HeaderVisible);
                        HeaderVisible.HorizontalAlignment = HorizontalAlignment.Left;
                    }
                }
                //説明：バーの表示ディレクトリを再表示する// Create Date：20180907
                else if (this.scrv_Path.ComputedHorizontalScrollBarVisibility != Visibility.Visible && spl_HidePath.Children.Count > 0)
                {
                    // When no horizontal scroll bar shows, the most recently hidden button returns
                    // to the front, but only if it fits: the extent plus its width must be less
                    // than the viewport. Example: extent 300 and button 80 come back in a 400
                    // viewport but not in a 370 one.
                    PathBtn HeaderHided = spl_HidePath.Children[spl_HidePath.Children.Count - 1] as PathBtn;
                    if (HeaderHided != null && (this.scrv_Path.ExtentWidth + HeaderHided.ActualWidth) < this.scrv_Path.ViewportWidth)
                    {
                        spl_HidePath.Children.Remove(HeaderHided);
                        spl_Path.Children.Insert(0, HeaderHided);
                    }
                }

                // The overflow toggle is shown only while at least one button is hidden.
                if (spl_HidePath.Children.Count > 0)
                {
                    this.grid_HidePathBtn.Visibility = Visibility.Visible;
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
        /// がテキストボックスを非表示にし、重複したフォルダ情報を記録します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Bd_HidePath_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                // Leaving the overflow popup with the mouse collapses it; errors are ignored.
                bd_HidePath.Visibility = Visibility.Collapsed;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sends context-menu clicks to handlers by the MenuItem's Name, so the names set in XAML
        /// must match these case labels exactly, and an unknown name does nothing. Open and
        /// OpenWith both go through OpenClick with an action string; the other items call their
        /// handlers with a null parameter.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                switch (((MenuItem)sender).Name.ToString())
                {
                    case "OpenCommand":
                        this.OpenClick("Open");
                        break;
                    case "OpenWithCommand":
                        this.OpenClick("OpenWith");
                        break;
                    case "EditCommand":
                        this.EditClick(null);
                        break;
                    case "DownloadCommand":
                        this.DownloadClick(null);
                        break;
                    case "OfflineCommand":
                        this.OfflineClick(null);
                        break;
                    case "DeleteCommand":
                        this.DeleteClick(null);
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
        /// 戻る
        /// </summary>
        /// <param name="para"></param>
        private void BackClick(object para)
        {
            try
            {
                // 存在するかどうかを判断します
                if (this._curPathNode != null && !string.IsNullOrEmpty(this._curPathNode.NodeKey) && this._curPathNode.PreNode != null && !String.IsNullOrEmpty(this._curPathNode.PreNode.NodeKey) && this._curPathNode.NodeKey != this._curPathNode.PreNode.NodeKey)
                {
                    // Moving back keeps the forward chain, so Forward becomes available. The
                    // search is cleared, the node's location reloads from scratch without
                    // recording history, and the side menu is synced to it.
                    this._curPathNode = this._curPathNode.PreNode;
                    txt_search.Text = "";
                    _shareListCondition.KeyWord = "";
                    _shareListCondition.FirstReload = reloadFirst;
                    InitViewData(this._curPathNode.PathView, false);
                    //** サイドメニュー同期
                    ItemSelect(LocalSetting.MainWind.tvi_MyShare.Items, this._curPathNode.PathView);

                    // After a step back, the node just left is always the next node, so Forward
                    // can be enabled without checking.
                    this.btn_Forward.IsEnabled = true;

                    if (this._curPathNode.PreNode != null && !String.IsNullOrEmpty(this._curPathNode.PreNode.NodeKey) && this._curPathNode.NodeKey != this._curPathNode.PreNode.NodeKey)
                    {
                        this.btn_Back.IsEnabled = true;
                    }
                    else
                    {
                        this.btn_Back.IsEnabled = false;
                    }
                }
                else
                {
                    this.btn_Back.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                // Unlike most handlers here, exceptions are shown through
                // LocalSetting.MessageBoxShow instead of only being logged.
                LocalSetting.MessageBoxShow(ex);
            }
        }

        /// <summary>
        /// 下一页
        /// </summary>
        /// <param name="para"></param>
        private void ForwardClick(object para)
        {
            try
            {
                // 存在するかどうかを判断します
                if (this._curPathNode != null && !string.IsNullOrEmpty(this._curPathNode.NodeKey) && this._curPathNode.NextNode != null && !String.IsNullOrEmpty(this._curPathNode.NextNode.NodeKey) && this._curPathNode.NodeKey != this._curPathNode.NextNode.NodeKey)
                {
                    // The mirror of BackClick: it steps to the next node, reloads it from scratch
                    // without recording, syncs the side menu, enables Back, and works out Forward
                    // from the new node's neighbours.
                    this._curPathNode = this._curPathNode.NextNode;
                    txt_search.Text = "";
                    _shareListCondition.KeyWord = "";
                    _shareListCondition.FirstReload = reloadFirst;

                    InitViewData(this._curPathNode.PathView, false);
                    //** サイドメニュー同期
                    ItemSelect(LocalSetting.MainWind.tvi_MyShare.Items, this._curPathNode.PathView);

                    this.btn_Back.IsEnabled = true;

                    if (this._curPathNode.NextNode != null && !String.IsNullOrEmpty(this._curPathNode.NextNode.NodeKey) && this._curPathNode.NodeKey != this._curPathNode.NextNode.NodeKey)
                    {
                        this.btn_Forward.IsEnabled = true;
                    }
                    else
                    {
                        this.btn_Forward.IsEnabled = false;
                    }
                }
                else
                {
                    this.btn_Forward.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                LocalSetting.MessageBoxShow(ex);
            }
        }

        /// <summary>
        /// 更新する
        /// </summary>
        /// <param name="para"></param>
        public void RefreshClick(object para)
        {
            try
            {
                txt_search.Text = "";
                _shareListCondition.KeyWord = "";
                _shareListCondition.FirstReload = reloadFirst;

                // Reloads the current location from a new PathViewModel that holds _pathView's
                // references; Type and Access are not copied. All exceptions are swallowed.
                PathViewModel pathView = new PathViewModel
                {
                    ParentPathData = _pathView?.ParentPathData,
                    PathData = _pathView?.PathData,
                    ObjectNum = _pathView?.ObjectNum,
                    ObjectName = _pathView?.ObjectName,
                    Target = _pathView?.Target
                };
                // Passing true asks for a history record, but the key normally equals the current
                // node's key, so InitNavRecord only recomputes the arrows.
                InitViewData(pathView, true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reloads the current location with the given FirstReload value. The background task does
        /// nothing but dispatch back to the main window's UI thread, where the condition is updated
        /// and InitViewData runs. Paging, sorting and page-size changes pass reloadPage; edit,
        /// delete and search pass reloadFirst.
        /// </summary>
        public async void RefreshData(bool isRecordNav, int firstReload)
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
                                PathViewModel pathView = new PathViewModel
                                {
                                    ParentPathData = _pathView?.ParentPathData,
                                    PathData = _pathView?.PathData,
                                    ObjectNum = _pathView?.ObjectNum,
                                    ObjectName = _pathView?.ObjectName,
                                    Target = _pathView?.Target
                                };
                                // FirstReload is set just before the load, so InitShareListData
                                // sends it with the condition in the same pass.
                                _shareListCondition.FirstReload = firstReload;
                                InitViewData(pathView, isRecordNav);
                            }
                            catch
                            {
                            }
                        });
                    }
                    catch
                    {
                    }
                });
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// ホーム画面
        /// </summary>
        /// <param name="para"></param>
        private void HomeClick(object para)
        {
            try
            {
                txt_search.Text = "";
                _shareListCondition.KeyWord = "";
                _shareListCondition.FirstReload = reloadFirst;
                //リフレッシュディレクトリスパン
                ClearPathBtn();
                //説明：コピーボタンにPathの日付を表示するかどうかを決定します：20180426
                btn_PathCopy.Visibility = Visibility.Hidden;

                // Home is the root object number with empty path data, so InitViewData takes the
                // share-list branch and builds the root PathData itself.
                PathViewModel pathView = new PathViewModel
                { ParentPathData = new FilePath { path_num = new string[] { }, path_name = "", show_path_num = new string[] { }, show_path_name = "" },
                    PathData = new FilePath() { path_num = new string[] { }, path_name = "", show_path_num = new string[] { }, show_path_name = "" },
                    ObjectNum = LocalSetting.RootObjectNum, ObjectName = "", Target = FileScopeEnum.home.ToString() };
                // When para equals the root object number, the history is reset: a fresh node
                // wrapping _pathView becomes current, with NodeKey left null, and both arrows are
                // disabled. BackClick, ForwardClick and InitNavRecord treat a null key as having
                // no neighbour to go to.
                if (para != null && para.ToString().Equals(LocalSetting.RootObjectNum))
                {
                    this._curPathNode = new DoublyLinkedListPathNode { PathView = this._pathView };
                    InitViewData(pathView, false);
                    this.btn_Back.IsEnabled = false;
                    this.btn_Forward.IsEnabled = false;
                }
                else
                {
                    // Otherwise home is recorded as a new history entry after the current one.
                    InitViewData(pathView, true);
                }

                // 従層
                this._isRefresh = false;
                // The side tree's top item is selected with _isRefresh false around it, in the
                // same way ItemSelect does.
                LocalSetting.MainWind.tvi_MyShare.IsSelected = true;
                this._isRefresh = true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// パスのコピー方法
        /// </summary>
        /// <param name="para"></param>
        private void PathCopyClick(object para)
        {
            try
            {
                // The display path, such as "/a/b/", goes to the clipboard. A missing path passes
                // null, and any error, including that one or a busy clipboard, is swallowed
                // without a toast.
                Clipboard.SetDataObject(this._pathView?.PathData?.show_path_name);
                //説明：LocalSetting.ToastMessageShowに変更して、間違ったプロンプト金筗：20180809
                LocalSetting.ToastMessageShow(FindResource("Msg_Copied").ToString(), false, 3000);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 起動するボタンをクリックする
        /// </summary>
        private void OpenClick(object para)
        {
            try
            {
                // Only SelectedItem is opened. The root shows ShareListContent rows and folders
                // show FileListContent rows, so a row of the other type casts to null and nothing
                // happens.
                if (this.lv_shareList.SelectedItem == null) return;
                if (LocalSetting.RootObjectNum == this._pathView.ObjectNum)
                {
                    ShareListContent slContent = this.lv_shareList.SelectedItem as ShareListContent;
                    // VirusCheckStatus both checks and informs: an item still being checked or
                    // flagged as a virus gets a toast and is not opened.
                    if (slContent != null && VirusCheckStatus(slContent.virus_result))
                    {
                        //説明：フォルダを開く日付：20180822
                        if (FileTypeEnum.dir.ToString().Equals(slContent.type))
                        {
                            // A shared folder is entered as a new home-target location with empty
                            // path data and ReadWrite access. InitFileListData then takes the real
                            // path from the server reply.
                            PathViewModel pathView = new PathViewModel
                            {
                                ParentPathData = new FilePath(),
                                PathData = new FilePath(),
                                ObjectNum = slContent.object_num,
                                ObjectName = slContent.name,
                                Type = slContent.type,
                                Target = FileScopeEnum.home.ToString(),
                                Access = (int)AccessEnum.ReadWrite,
                            };
                            InitViewData(pathView, true);
                        }
                        else
                        {
                            // A shared file is wrapped as a FileListContent so that
                            // LocalSetting.OpenFile gets the same type in both modes. The numeric
                            // share_flag becomes its string form.
                            FileListContent fileContent = new FileListContent { object_num = slContent.object_num, name = slContent.name, type = slContent.type, update_time = slContent.file_update_time, size = slContent.size, extension = slContent.extension, picture_thumbnail = slContent.picture_thumbnail, scope = FileScopeEnum.home.ToString(), share_flag = slContent.share_flag.ToString() ?? "", from_user_num = slContent.from_user_num };
                            PathViewModel pathView = new PathViewModel
                            {
                                ParentPathData = new FilePath(),
                                PathData = new FilePath(),
                                ObjectNum = "",
                                ObjectName = "",
                                Type = FileTypeEnum.dir.ToString(),
                                Target = FileScopeEnum.home.ToString(),
                                Access = (int)AccessEnum.ReadWrite,
                            };

                            // A null or empty para defaults to "Open"; otherwise para's string
                            // form is passed on as the action, as with "Open" and "OpenWith" from
                            // MenuItem_Click.
                            string action = (null == para || string.IsNullOrEmpty(para.ToString())) ? "Open" : para.ToString();
                            string fromUser = slContent.from_user_num;
                            // A share_flag equal to NoShareFlagEnum.Yes sends an empty owner;
                            // otherwise the sharing user's number goes with the request.
                            if ((int)NoShareFlagEnum.Yes == slContent.share_flag)
                            {
                                fromUser = "";
                            }

                            // isSearch is true whenever a keyword is set in the condition, i.e.
                            // when the share list currently shows search results.
                            bool isSearch = !string.IsNullOrEmpty(this._shareListCondition.KeyWord);

                            LocalSetting.OpenFile(fileContent, pathView, FileScopeEnum.home.ToString(), FileScopeEnum.share.ToString(), fromUser, isSearch, action);
                        }
                    }
                }
                else
                {
                    FileListContent fileContent = this.lv_shareList.SelectedItem as FileListContent;
                    if (fileContent != null && VirusCheckStatus(fileContent.virus_result))
                    {
                        //説明：フォルダを開く日付：20180822
                        if (FileTypeEnum.dir.ToString().Equals(fileContent.type))
                        {
                            // A subfolder uses the current PathData as its parent and carries its
                            // own access value into the new location.
                            PathViewModel pathView = new PathViewModel { ParentPathData = this._pathView.PathData, ObjectNum = fileContent.object_num, ObjectName = fileContent.name, Type = fileContent.type, Target = FileScopeEnum.home.ToString(), Access = fileContent.access };
                            InitViewData(pathView, true);
                        }
                        else
                        {
                            // For a file, the current folder is passed as the location it is
                            // opened from, with the file's access.
                            PathViewModel pathView = new PathViewModel
                            {
                                ParentPathData = new FilePath(),
                                PathData = this._pathView.PathData,
                                ObjectNum = this._pathView.ObjectNum,
                                ObjectName = this._pathView.ObjectName,
                                Type = FileTypeEnum.dir.ToString(),
                                Target = FileScopeEnum.home.ToString(),
                                Access = fileContent.access
                            };

                            //修正概要：IEモードの起動（other）機能追加日付：20180314
                            string action = (null == para || string.IsNullOrEmpty(para.ToString())) ? "Open" : para.ToString();
                            string fromUser = fileContent.from_user_num;
                            // In folder mode the owner is also cleared when the sharing user is
                            // the logged-in user.
                            if ((((int)NoShareFlagEnum.Yes).ToString() == fileContent.share_flag)
                                || (LocalSetting.LoginUserInfo.user_num == fromUser))
                            {
                                fromUser = "";
                            }
                            LocalSetting.OpenFile(fileContent, pathView, FileScopeEnum.home.ToString(), FileScopeEnum.share.ToString(), fromUser, false, action);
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
        /// 編集ボタンをクリックする
        /// </summary>
        private async void EditClick(object para)
        {
            // The tag is created before the try so that the finally can close the indicator on any
            // exit, even the early returns taken before it was shown.
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                string objectNum = "", objectName = "", fileType = "";
                bool isShared = false;
                // Only SelectedItem is edited. At the root it always counts as shared; inside a
                // folder only when share_flag is NoShareFlagEnum.Yes or ShareFlagEnum.Share.
                if (LocalSetting.RootObjectNum == this._pathView.ObjectNum)
                {
                    ShareListContent slContent = this.lv_shareList.SelectedItem as ShareListContent;
                    if (slContent != null && VirusCheckStatus(slContent.virus_result))
                    {
                        objectNum = slContent.object_num;
                        objectName = slContent.name;
                        fileType = slContent.type;
                        isShared = true;
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    FileListContent flContent = this.lv_shareList.SelectedItem as FileListContent;
                    if (flContent != null && VirusCheckStatus(flContent.virus_result))
                    {
                        objectNum = flContent.object_num;
                        objectName = flContent.name;
                        fileType = flContent.type;
                        if ((((int)NoShareFlagEnum.Yes).ToString() == flContent.share_flag)
                            || (((int)ShareFlagEnum.Share).ToString() == flContent.share_flag))
                        {
                            isShared = true;
                        }
                        else
                        {
                            isShared = false;
                        }
                    }
                    else
                    {
                        return;
                    }
                }

                // The share-user list for the chosen item is fetched on a background task and
                // passed to ShareWin.Window_Loaded before ShowDialog.
                LocalSetting.ShowWaiting(tagShow);
                ShareUserListRequestModel shareUserListRequest = new ShareUserListRequestModel();
                // The request carries the current folder's path_num; at the root that is the empty
                // array built by InitShareListData.
                shareUserListRequest.path_num = this._pathView.PathData?.path_num;
                shareUserListRequest.object_num = objectNum;
                //説明：共有者情報をバインドして日付に渡す：20181026
                shareUserListRequest.operation_origin = FileScopeEnum.share.ToString();
                ShareUserListResultModel shareUserListResult = await Task.Factory.StartNew(() =>
                {
                    return APIFunc.GetShareUserList(shareUserListRequest);
                });

                if (shareUserListResult != null && shareUserListResult.access_status != null)
                {
                    if (shareUserListResult.access_status.success)
                    {
                        // ビジネスロジックに応じて、合法的に編集を続けるかどうか
                        PathViewModel pathView = new PathViewModel
                        {
                            ParentPathData = this._pathView.PathData,
                            ObjectNum = objectNum,
                            ObjectName = objectName,
                            Target = FileScopeEnum.home.ToString()
                        };
                        // The dialog edits the item's sharing in share scope, with a location
                        // whose parent is the current PathData.
                        ShareWin shareWin = new ShareWin(objectNum, fileType, pathView, ShareTypeEnum.Edit, FileScopeEnum.share.ToString());
                        shareWin.Window_Loaded(shareUserListResult);

                        shareWin.Owner = LocalSetting.MainWind;
                        // The waiting indicator is closed before the modal dialog opens, and the
                        // finally closes the same tag again.
                        LocalSetting.CloseWaiting(tagShow);
                        shareWin.ShowDialog();
                        // A true DialogResult shows _dilogResult as an info toast; otherwise a
                        // non-blank _dilogResult is shown as an error toast. The list reloads from
                        // scratch only when the item was not counted as shared.
                        if (true == shareWin.DialogResult)
                        {
                            LocalSetting.ToastMessageShow(shareWin._dilogResult, false, 3000);
                            if (!isShared)
                            {
                                this.RefreshData(false, reloadFirst);
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(shareWin._dilogResult))
                        {
                            LocalSetting.ToastMessageShow(shareWin._dilogResult, true, 3000);
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(shareUserListResult.access_status.message))
                    {
                        // A failed lookup with a message shows that message and skips the dialog;
                        // a failure without a message shows nothing.
                        LocalSetting.ToastMessageShow(shareUserListResult.access_status.message, true, 3000);
                        return;
                    }
                }
                else
                {
                    // ネットワークが接続されていない！
                    LocalSetting.ToastMessageShow(GetLangResource("Msg_NetworkUnConnected"), true, 3000);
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
        /// ダウンロードボタンをクリックする
        /// </summary>
        private void DownloadClick(object para)
        {
            try
            {
                if (this.lv_shareList.SelectedItem == null) return;
                FileListContent flContent;
                if (LocalSetting.RootObjectNum == this._pathView.ObjectNum)
                {
                    ShareListContent slContent = this.lv_shareList.SelectedItem as ShareListContent;
                    if (slContent != null)
                    {
                        if (!VirusCheckStatus(slContent.virus_result))
                        {
                            return;
                        }
                        // At the root the share row is converted to a FileListContent the same way
                        // OpenClick and the drag code do it, with home scope.
                        flContent = new FileListContent { object_num = slContent.object_num, name = slContent.name, type = slContent.type, update_time = slContent.file_update_time, size = slContent.size, extension = slContent.extension, picture_thumbnail = slContent.picture_thumbnail, from_user_num = slContent.from_user_num, scope = FileScopeEnum.home.ToString(), share_flag = slContent.share_flag.ToString() ?? "" };
                    }
                    else
                    {
                        return;
                    }

                }
                else
                {
                    flContent = this.lv_shareList.SelectedItem as FileListContent;
                    if (flContent == null || !VirusCheckStatus(flContent.virus_result))
                    {
                        return;
                    }
                    // In folder mode the bound row object itself has its scope set to home, so the
                    // change stays on that list row.
                    flContent.scope = FileScopeEnum.home.ToString();
                }

                // The save dialog supplies both the target file name and its folder, and proposes
                // the item's own name as the default.
                SaveFileDialog fileDialog = new SaveFileDialog();
                fileDialog.FileName = flContent.name;
                fileDialog.Title = LocalSetting.Title;
                fileDialog.FilterIndex = 1;
                fileDialog.RestoreDirectory = true;
                fileDialog.Filter = "";
                fileDialog.OverwritePrompt = false; //関数canに重複問題が入った。
                fileDialog.ValidateNames = false; //識別パス名とファイル名、及びファイル名がパス名の区切りを含んではならないか否か
                fileDialog.CheckFileExists = false; //ユーザが存在しないファイル名を入力した場合、ダイアログボックスは警告を表示する。
                fileDialog.CheckPathExists = true; //ダイアログボックスは、存在しないパスを入力したかどうかを表示します。アプリケーションはfalseに設定し、フロントページでパスを存在するかどうかをチェックしなければなりません。
                try
                {
                    if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // FileInfo splits the chosen path into Name and DirectoryName, which
                        // DownloadFile takes separately, so the user may save under a different
                        // name.
                        FileInfo filename = new FileInfo(fileDialog.FileName);
                        string fromUser = flContent.from_user_num;
                        if (((int)NoShareFlagEnum.Yes).ToString() == flContent.share_flag)
                        {
                            fromUser = "";
                        }

                        // The item's size is checked against free space at the chosen location
                        // before any download starts.
                        if (!LocalSetting.ISDiskSpaceSufficient((long)flContent.size, filename.FullName))
                        {
                            //説明：ディスク容量十分な判断過程の追加LocalSetting.ToastMessageShowに変更する日付：20180809
                            LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_DiskSpace"), true, 3000);
                            return;
                        }

                        LocalSetting.DownloadFile(flContent, filename.Name, this._pathView.PathData,
                            FileScopeEnum.home.ToString(), filename.DirectoryName, FileScopeEnum.share.ToString(), fromUser, null);
                    }
                }
                catch (Exception ex)
                {
                    // Errors from the dialog or from starting the download are shown to the user
                    // as a 4-second toast instead of only being logged.
                    LocalSetting.ToastMessageShow(ex.Message, true, 4000);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// オフラインダウンロードボタンをクリックする
        /// </summary>
        private void OfflineClick(object para)
        {
            try
            {
                if (this.lv_shareList.SelectedItem == null) return;
                FileListContent flContent = null;
                if (LocalSetting.RootObjectNum == this._pathView.ObjectNum)
                {
                    ShareListContent slContent = this.lv_shareList.SelectedItem as ShareListContent;
                    if (slContent != null)
                    {
                        if (!VirusCheckStatus(slContent.virus_result))
                        {
                            return;
                        }
                        flContent = new FileListContent { object_num = slContent.object_num, name = slContent.name, type = slContent.type, update_time = slContent.file_update_time, size = slContent.size, extension = slContent.extension, picture_thumbnail = slContent.picture_thumbnail, from_user_num = slContent.from_user_num, scope = FileScopeEnum.home.ToString(), share_flag = slContent.share_flag.ToString() ?? "" };
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    flContent = this.lv_shareList.SelectedItem as FileListContent;
                    if (flContent == null || !VirusCheckStatus(flContent.virus_result))
                    {
                        return;
                    }
                    flContent.scope = FileScopeEnum.home.ToString();
                }

                try
                {
                    // A share_flag equal to NoShareFlagEnum.Yes, or a sharing user equal to the
                    // logged-in user, gives home scope and an empty owner; anything else gives
                    // share scope and keeps from_user_num. The same rule is used in
                    // DownloadOfflineSubFiles and in the drag-to-offline check.
                    string scope = FileScopeEnum.home.ToString();
                    string fromUser = flContent.from_user_num;
                    if ((((int)NoShareFlagEnum.Yes).ToString() == flContent.share_flag)
                            || (LocalSetting.LoginUserInfo.user_num == fromUser))
                    {
                        fromUser = "";
                    }
                    else
                    {
                        scope = FileScopeEnum.share.ToString();
                    }

                    // The dialog picks the offline destination and returns its details in
                    // OfflineFolderInfo, which the file and folder branches both use.
                    OfflineFolderDialog offlineFolderDialog = new OfflineFolderDialog(flContent.object_num, flContent.name, scope, flContent.type)
                    {
                        Owner = LocalSetting.MainWind
                    };
                    if (true == offlineFolderDialog.ShowDialog())
                    {
                        // If the chosen target's change_status is LocalChanged or AllChanged, the
                        // user must answer OK before the download continues; Cancel stops here.
                        if (((int)OfflineChangeStatusEnum.LocalChanged).ToString() == offlineFolderDialog.OfflineFolderInfo.change_status ||
                            ((int)OfflineChangeStatusEnum.AllChanged).ToString() == offlineFolderDialog.OfflineFolderInfo.change_status)
                        {
                            if (!LocalSetting.MessageBoxCustomShow(LocalSetting.MainWind, LocalSetting.GetLanguageResources("Offline_LocalChangedTip"), "", MessageBoxButtonEnum.None, LocalSetting.GetLanguageResources("Btn_Msg_OK"), LocalSetting.GetLanguageResources("Btn_Msg_Cancel")))
                            {
                                return;
                            }
                        }

                        if (FileTypeEnum.file.ToString() == flContent.type)
                        {
                            // ディスク容量を十分に判断する過程を追加する
                            if (!LocalSetting.ISCacheDiskSpaceSufficient((long)flContent.size))
                            {
                                LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_DiskSpace"), true, 3000);
                                return;
                            }

                            // The dialog's record is filled in with the item's server metadata and
                            // the current online path before it goes to DownloadFile. An empty
                            // local_name defaults to the item's name.
                            OfflineFileInfoModel offlineFileInfo = offlineFolderDialog.OfflineFolderInfo;
                            if (String.IsNullOrEmpty(offlineFileInfo.local_name))
                            {
                                offlineFileInfo.local_name = flContent.name;
                            }
                            offlineFileInfo.local_update_time = flContent.update_time;
                            offlineFileInfo.local_size = (long)flContent.size;
                            offlineFileInfo.download_time = CommonUtils.GetNowString("yyyy-MM-dd HH:mm:ss");
                            offlineFileInfo.name = flContent.name;
                            offlineFileInfo.object_num = flContent.object_num;
                            offlineFileInfo.type = flContent.type;
                            offlineFileInfo.size = (long)flContent.size;
                            offlineFileInfo.update_time = flContent.update_time;
                            offlineFileInfo.access = flContent.access.ToString();
                            offlineFileInfo.extension = flContent.extension;
                            offlineFileInfo.picture_thumbnail = flContent.picture_thumbnail;
                            offlineFileInfo.scope = scope;
                            offlineFileInfo.parent_object_num = flContent.parent_object_num;
                            offlineFileInfo.video_preview_flag = flContent.video_preview_flag;
                            offlineFileInfo.from_user_num = flContent.from_user_num;
                            offlineFileInfo.from_user_name = flContent.from_user_name;
                            offlineFileInfo.share_flag = flContent.share_flag;
                            // The online path numbers are stored comma-joined, e.g. {"R","5"}
                            // becomes "R,5"; a null path_num leaves the field as the dialog set
                            // it.
                            if (_pathView.PathData?.path_num != null)
                            {
                                offlineFileInfo.path_num = string.Join(",", _pathView.PathData.path_num);
                            }
                            //説明：オフラインフォルダ情報のバインドPath日付：20181012
                            offlineFileInfo.path_name = _pathView.PathData.path_name;

                            // The item name is combined with the offline folder and resolved. A
                            // name that resolves outside that folder, such as one starting with
                            // "..\", is logged and the download does not start.
                            string destPath = LocalSetting.GetOfflineFullPath(offlineFileInfo.local_path_name, "");
                            if (!IsInsideFolder(destPath, Path.Combine(destPath, flContent.name)))
                            {
                                LogUtil.Error(new IOException("Invalid file name: " + flContent.name));
                                return;
                            }
                            LocalSetting.DownloadFile(flContent, flContent.name, this._pathView.PathData,
                                FileScopeEnum.home.ToString(), destPath, FileScopeEnum.share.ToString(), fromUser, offlineFileInfo);
                        }
                        else if (FileTypeEnum.dir.ToString() == flContent.type)
                        {
                            // A folder is passed as a one-item list to DownloadOfflineFiles, along
                            // with the dialog's parent key and local path; that method sizes the
                            // whole tree before copying.
                            List<FileListContent> subFileLists = new List<FileListContent>();
                            subFileLists.Add(flContent);
                            this.DownloadOfflineFiles(subFileLists, this._pathView.PathData, offlineFolderDialog.OfflineFolderInfo.parent_key, offlineFolderDialog.OfflineFolderInfo.local_path_num, offlineFolderDialog.OfflineFolderInfo.local_path_name);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LocalSetting.ToastMessageShow(ex.Message, true, 4000);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// バッチサブディレクトリのダウンロード
        /// </summary>
        /// <param name="fileLists"></param>
        /// <param name="filePath"></param>
        /// <param name="folderKey"></param>
        /// <param name="localPathNum"></param>
        /// <param name="localPathName"></param>
        private async void DownloadOfflineFiles(List<FileListContent> fileLists, FilePath filePath, int folderKey, string localPathNum, string localPathName)
        {
            // Offline download of a folder picked through OfflineClick. The tree is sized on a
            // background task, cache space is checked, the files are downloaded on another
            // background task, and then the offline tree item for folderKey is refreshed. The
            // cover and the waiting indicator are closed in the finally on every path.
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);
                LocalSetting.ShowContentCover();
                CommonUtils.DoEvents();

                long size = await Task.Factory.StartNew(() =>
                {
                    return GetSumFileSize(fileLists, filePath);
                });

                // -1 is GetSumFileSize's failure value; it has already shown its own toast, so
                // this path just returns.
                if (size == -1)
                {
                    return;
                }
                else
                {
                    // The whole tree's size is checked against the offline cache, not against the
                    // folder the user picked.
                    if (!LocalSetting.ISCacheDiskSpaceSufficient(size))
                    {
                        LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_DiskSpace"), true, 3000);
                        return;
                    }

                    await Task.Factory.StartNew(() =>
                    {
                        // 説明：オフラインフォルダー内のすべての子ファイルのダウンロード
                        this.DownloadOfflineSubFiles(fileLists, filePath, folderKey, localPathNum, localPathName);
                    });

                    // The offline tree is refreshed on the UI thread after every file has been
                    // handed to DownloadFile.
                    LocalSetting.MainWind.Dispatcher.Invoke(() =>
                    {
                        // 説明：オフラインディレクトリの更新　Create Date：20180605
                        LocalSetting.MainWind.TryRefreshOfflineItem(LocalSetting.MainWind.tvi_Offline, folderKey.ToString());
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
                LocalSetting.CloseContentCover();
            }
        }

        /// <summary>
        /// 削除ボタンをクリックする
        /// </summary>
        private void DeleteClick(object para)
        {
            try
            {
                // The confirmation dialog appears only when something is selected; ShareDelete
                // reads the selection again after the user confirms.
                if (this.lv_shareList.SelectedItems != null && this.lv_shareList.SelectedItems.Count > 0)
                {
                    DeleteWin deleteWin = new DeleteWin("share") { Owner = LocalSetting.MainWind };
                    deleteWin.ShowDialog();
                    if (true == deleteWin.DialogResult)
                    {
                        this.ShareDelete();
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// シェアの削除
        /// </summary>
        private async void ShareDelete()
        {
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);

                if (this.lv_shareList.SelectedItems != null && this.lv_shareList.SelectedItems.Count > 0)
                {
                    string objectNumStr = "";
                    // Selected rows are cast to the row type of the current mode, and their object
                    // numbers are joined, each followed by a comma.
                    if (LocalSetting.RootObjectNum.Equals(this._pathView.ObjectNum))
                    {
                        foreach (var item in this.lv_shareList.SelectedItems)
                        {
                            objectNumStr += ((ShareListContent)item).object_num + ",";
                        }
                    }
                    else
                    {
                        foreach (var item in this.lv_shareList.SelectedItems)
                        {
                            objectNumStr += ((FileListContent)item).object_num + ",";
                        }
                    }

                    ShareDeleteRequestModel shareDeleteRequestModel = new ShareDeleteRequestModel();
                    {
                        // type is always sent as file, whatever kinds of rows were selected.
                        shareDeleteRequestModel.type = FileTypeEnum.file.ToString();
                        // The trailing comma is cut at its last position; the selection is
                        // non-empty here, so a comma always exists. Example: rows 11 and 15 build
                        // "11,15," and send "11,15".
                        shareDeleteRequestModel.object_num = objectNumStr.Substring(0, objectNumStr.LastIndexOf(','));
                        shareDeleteRequestModel.path_name = this._pathView.PathData?.path_name;
                        shareDeleteRequestModel.path_num = this._pathView.PathData?.path_num;
                    }

                    ResultAccessStatus shareDeleteResult = await Task.Factory.StartNew(() =>
                    {
                        return APIFunc.ShareDelete(shareDeleteRequestModel);
                    });

                    // Success shows a toast and reloads from scratch. A failure with a message
                    // only shows that message. A missing reply still reloads the list.
                    if (shareDeleteResult != null && shareDeleteResult.access_status != null)
                    {
                        if (shareDeleteResult.access_status.success)
                        {
                            LocalSetting.ToastMessageShow(GetLangResource("FileShare_Deleted"), false, 3000);
                            this.RefreshData(false, reloadFirst);
                        }
                        else if (!string.IsNullOrWhiteSpace(shareDeleteResult.access_status.message))
                        {
                            LocalSetting.ToastMessageShow(shareDeleteResult.access_status.message, true, 3000);
                        }
                    }
                    else
                    {
                        this.RefreshData(false, reloadFirst);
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
        /// 最初のページをクリックします
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FirstPageButton_Click(object sender, RoutedEventArgs e)
        {
            // The page is set directly, and the reply's page then becomes CurrentPageNo and the
            // page box text.
            _shareListCondition.CurrentPageNo = 1;
            this.RefreshData(false, reloadPage);
        }

        /// <summary>
        /// 上
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PreviousPageButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only pages above 1 have a previous page to load; the box shows the new number
                // before the reply arrives.
                if (_shareListCondition.CurrentPageNo > 1)
                {
                    _shareListCondition.CurrentPageNo = _shareListCondition.CurrentPageNo - 1;
                    this.txt_PageNum.Text = _shareListCondition.CurrentPageNo.ToString();
                    this.RefreshData(false, reloadPage);
                }
                else
                {
                    // Already on page 1, no load happens; only the button states are set to match.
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
        /// Enterキーを押すと、指定したページにジャンプされます。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_PageNum_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                //Enterキー以外の干渉から始める
                if (e.Key != Key.Return) return;
                // Non-integers and values of 0 or less put the current page back in the box;
                // values above TotalPage are clamped to it. Example: with TotalPage 5, typing 9
                // loads page 5 and typing -1 reloads the current page.
                if (CommonUtils.IsInt(txt_PageNum.Text.Trim()))
                {
                    if (int.TryParse(txt_PageNum.Text.Trim(), out var intPageNum))
                    {
                        if (intPageNum <= 0)
                        {
                            txt_PageNum.Text = _shareListCondition.CurrentPageNo.ToString();
                        }
                        else if (intPageNum > _shareListCondition.TotalPage)
                        {
                            _shareListCondition.CurrentPageNo = _shareListCondition.TotalPage;
                        }
                        else
                        {
                            _shareListCondition.CurrentPageNo = intPageNum;
                        }
                    }
                    else
                    {
                        txt_PageNum.Text = _shareListCondition.CurrentPageNo.ToString();
                    }
                }
                else
                {
                    txt_PageNum.Text = _shareListCondition.CurrentPageNo.ToString();
                }
                // A reload happens in every case, so pressing Enter always refreshes the list,
                // even when the typed value was rejected.
                this.RefreshData(false, reloadPage);

            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// タブページ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NextPageButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Next loads only below TotalPage, which comes from the last reply.
                if (_shareListCondition.CurrentPageNo < _shareListCondition.TotalPage)
                {
                    _shareListCondition.CurrentPageNo = _shareListCondition.CurrentPageNo + 1;
                    this.txt_PageNum.Text = _shareListCondition.CurrentPageNo.ToString();
                    this.RefreshData(false, reloadPage);
                }
                else
                {
                    // On the last page no load happens; only the button states are set to match.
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
        /// "p"前には適用......ページ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LastPageButton_Click(object sender, RoutedEventArgs e)
        {
            // Jumps to the TotalPage value from the last reply.
            _shareListCondition.CurrentPageNo = _shareListCondition.TotalPage;
            this.RefreshData(false, reloadPage);
        }

        /// <summary>
        /// ページ表示選択肢変更クリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Com_PageDataCount_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // CurrentPageNo is kept as it is; at the root InitViewData reads the new PageRowNum
            // from the ComboBox.
            RefreshData(false, reloadPage);
        }

        #region ドラッグソート
        /// <summary>
        /// A new header starts ascending and repeated clicks on the same header flip the direction.
        /// Example: Name gives ascending, Name again gives descending, then Size gives ascending.
        /// Padding headers, WPF's filler after the last column, are ignored, and the arrow template
        /// moves to the clicked header.
        /// </summary>
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;
                if (headerClicked != null &&
                    headerClicked.Role != GridViewColumnHeaderRole.Padding)
                {
                    ListSortDirection direction;
                    // The direction is decided by comparing with the last clicked header and
                    // direction, both of which are stored only after a successful sort below.
                    if (headerClicked != _lastHeaderClicked)
                    {
                        direction = ListSortDirection.Ascending;
                    }
                    else
                    {
                        if (_lastDirection == ListSortDirection.Ascending)
                            direction = ListSortDirection.Descending;
                        else
                            direction = ListSortDirection.Ascending;
                    }

                    //- the clicked header's column name as sort target
                    // The heder's Column Binding Path Name
                    string sortBy = headerClicked.Column.Header as string;
                    // Only headers whose Header is a non-blank string are sorted; the text is
                    // matched to a property in Sort.
                    if (!String.IsNullOrWhiteSpace(sortBy))
                    {
                        Sort(sortBy, direction);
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
                            // Only one header shows an arrow at a time.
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
        /// Turns the localized header text into a binding property and remembers it. The server
        /// then sorts at the root (the paged share list) or the bound collection view is sorted in
        /// place in folder mode. Header text that matches none of the four resources leaves the
        /// property name empty.
        /// </summary>
        private void Sort(string sortBy, ListSortDirection direction)
        {
            //- Sortting Attrubute Binding Path Name
            string binderPropertyName = "";
            if (sortBy.Equals(GetLangResource("FileShare_Name")))
            {
                binderPropertyName = "name";
            }
            else if (sortBy.Equals(GetLangResource("FileShare_ShareUserName")))
            {
                binderPropertyName = "from_user_num";
            }
            else if (sortBy.Equals(GetLangResource("File_Size")))
            {
                binderPropertyName = "size";
            }
            else if (sortBy.Equals(GetLangResource("FileShare_EditTime"))
                || sortBy.Equals(GetLangResource("GridView_UpdatedTime")))
            {
                binderPropertyName = "update_time";
            }

            // For a collection bound directly, the ListView uses its default view, so clearing
            // these sort descriptions changes what is displayed.
            ICollectionView dataView = CollectionViewSource.GetDefaultView(this.lv_shareList.ItemsSource);
            if (dataView != null)
            {
                if (dataView.SortDescriptions != null)
                {
                    dataView.SortDescriptions.Clear();
                }
            }
            // _sortDescription is kept so GridViewSortDescriptions can apply it again after the
            // next folder load and SortFileListsMove can order dragged items.
            _sortDescription = new SortDescription(binderPropertyName, direction);

            // The server sorts names by object_name while the rows bind name;
            // GridViewSortDescriptions maps object_name back to name.
            if (binderPropertyName == "name")
            {
                _shareListCondition.SortKey = "object_name";
            }
            else
            {
                _shareListCondition.SortKey = binderPropertyName;
            }
            if (direction == ListSortDirection.Ascending)
            {
                _shareListCondition.SortType = "asc";
            }
            else
            {
                _shareListCondition.SortType = "desc";
            }

            // At the root the server does the sorting, so the list restarts at page 1 with the new
            // key and direction.
            if (LocalSetting.RootObjectNum.Equals(this._pathView.ObjectNum))
            {
                _shareListCondition.CurrentPageNo = 1;
                this.RefreshData(false, reloadPage);
            }
            else
            {
                // In folder mode the select-all box and the selection are cleared before the view
                // is sorted again locally.
                CkbAll_UnChecked();

                this.lv_shareList.SelectedItems.Clear();

                SortDescription sortDescription = new SortDescription(binderPropertyName, direction);
                dataView.SortDescriptions.Add(sortDescription);
                dataView.Refresh();
            }
        }

        /// <summary>
        /// ファイルリストにソートのパラメータを配置するリストが一度初期化されるときに呼び出されます。
        /// </summary>
        private void GridViewSortDescriptions()
        {
            try
            {
                // Called after each folder load binds a new collection: the new view gets the
                // remembered sort, or none when no property name is stored.
                ICollectionView dataView = CollectionViewSource.GetDefaultView(this.lv_shareList.ItemsSource);
                if (dataView != null && dataView.SortDescriptions != null)
                {
                    dataView.SortDescriptions.Clear();

                    // object_name is a server sort key, not a row property, so it is mapped back
                    // to name before being used on the view.
                    if (_sortDescription != null && !string.IsNullOrEmpty(_sortDescription.PropertyName))
                    {
                        if (_sortDescription.PropertyName == "object_name")
                        {
                            // バインディングに...名前
                            _sortDescription.PropertyName = "name";
                        }
                        dataView.SortDescriptions.Add(_sortDescription);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        #endregion

        #region Virus検出

        /// <summary>
        /// ウイルス存在物
        /// </summary>
        /// <param name="virus_result"></param>
        private bool VirusCheckStatus(string virus_result)
        {
            // Returns true only when virus_result is neither Checking nor Virus, showing a toast
            // for those two cases. Null or any other value passes.
            bool result = false;
            //ウイルス検出は
            if (((int)VirusResultEnum.Checking).ToString() == virus_result)
            {
                LocalSetting.ToastMessageShow(GetLangResource("Msg_VirusChecking"), true, 3000);
            }
            else if (((int)VirusResultEnum.Virus).ToString() == virus_result)
            {
                LocalSetting.ToastMessageShow(GetLangResource("Msg_IsVirusFile"), true, 3000);
            }
            else
            {
                result = true;
            }

            return result;
        }
        #endregion

        #region 全選択

        /// <summary>
        /// 全選択
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ckb_all_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checking the box adds every row not yet selected; unchecking it clears the whole
                // selection.
                var result = ((CheckBox)sender).IsChecked;
                if (result == true)
                {
                    foreach (var item in this.lv_shareList.Items)
                    {
                        if (!this.lv_shareList.SelectedItems.Contains(item))
                        {
                            this.lv_shareList.SelectedItems.Add(item);
                        }
                    }
                }
                else
                {
                    this.lv_shareList.SelectedItems.Clear();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 全選択CheckBoxを赤色にチェックします。
        /// </summary>
        private void CkbAll_UnChecked()
        {
            try
            {
                // The select-all box is found by name among lv_shareList's child objects. If it is
                // not found nothing changes, and errors are swallowed.
                CheckBox cbAll = CommonUtils.GetChildObject<CheckBox>(this.lv_shareList, "ckb_all");
                if (cbAll != null)
                {
                    cbAll.IsChecked = false;
                }
            }
            catch { }
        }

        /// <summary>
        /// 全選択CheckBoxは、選択リスト一覧が全長でない場合、赤色にチェックがされていない。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ckb_all_Loaded(object sender, RoutedEventArgs e)
        {
            // Whenever the box is loaded, it is unchecked unless every row is selected.
            try
            {
                //- All data selection
                if (this.lv_shareList.SelectedItems.Count < this.lv_shareList.Items.Count)
                {
                    ((CheckBox)sender).IsChecked = false;
                }
            }
            catch { }
        }

        /// <summary>
        /// アクセス可能かどうかを修正する。//説明：修正要件、Virus？検出日付：20181029
        /// </summary>
        /// <param name="virusResult"></param>
        /// <returns></returns>
        private bool UnCheckingOrVirus(string virusResult)
        {
            // The same test as VirusCheckStatus without the toast, used to enable menu items; null
            // counts as accessible.
            return ((int)VirusResultEnum.Checking).ToString() != virusResult && ((int)VirusResultEnum.Virus).ToString() != virusResult;
        }
        #endregion

        #region 操作
        /// <summary>
        /// 選択ボタンが変更されました
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lv_shareList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Every selection change moves focus to the list.
                this.lv_shareList.Focus();
                // 逆に全部のcheckBoxではありません。
                if (e.AddedItems != null && e.RemovedItems != null && e.AddedItems.Count <= 0 && e.RemovedItems.Count > 0)
                {
                    // Only a pure deselection (rows removed, none added) can uncheck select-all,
                    // and only when fewer rows than the total stay selected.
                    if (this.lv_shareList.SelectedItems == null ||
                        this.lv_shareList.SelectedItems.Count == 0 ||
                        this.lv_shareList.SelectedItems.Count < this.lv_shareList.Items.Count)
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
        /// 操作権限により右メニューの有効性を制御する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListViewItem_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            try
            {
                // The shared FileContextMenu resource is changed in place before it opens. With
                // one selected row, each item's visibility and enabled state follow the row's
                // type, lock, share flag and virus state; with several rows, only Delete can be
                // enabled.
                var ContextMenu = this.Resources["FileContextMenu"] as ContextMenu;

                if (this.lv_shareList.SelectedItems != null)
                {
                    if (this.lv_shareList.SelectedItems.Count == 1)
                    {
                        string type = "";
                        bool isShare = false;
                        string virusResult = "";
                        int davLock = 0;
                        if (LocalSetting.RootObjectNum == this._pathView.ObjectNum)
                        {
                            ShareListContent slContent = this.lv_shareList.SelectedItem as ShareListContent;
                            type = slContent.type;
                            virusResult = slContent.virus_result;
                            // dw_lock is read as an integer; a value of 1 disables Open and
                            // OpenWith only, while Download, Edit, Delete and the other items
                            // ignore it.
                            davLock = slContent.dw_lock;
                            if ((int)NoShareFlagEnum.Yes == slContent.share_flag)
                            {
                                isShare = true;
                            }
                            else
                            {
                                isShare = false;
                            }
                        }
                        else
                        {
                            FileListContent flContent = this.lv_shareList.SelectedItem as FileListContent;
                            type = flContent.type;
                            virusResult = flContent.virus_result;
                            davLock = flContent.dw_lock;
                            if (((int)NoShareFlagEnum.Yes).ToString() == flContent.share_flag)
                            {
                                isShare = true;
                            }
                            else
                            {
                                isShare = false;
                            }
                        }

                        foreach (MenuItem item in ContextMenu.Items)
                        {
                            // Open is always visible but is disabled and dimmed to 0.4 when the
                            // row is locked or its virus state is Checking or Virus.
                            if ("OpenCommand" == item.Name)
                            {
                                item.Visibility = Visibility.Visible;
                                if (1 == davLock || !UnCheckingOrVirus(virusResult))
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
                            else if ("OpenWithCommand" == item.Name)
                            {
                                // OpenWith is shown only for files and follows the same lock and
                                // virus rule as Open.
                                if (FileTypeEnum.file.ToString().Equals(type))
                                {
                                    item.Visibility = Visibility.Visible;
                                    if (1 == davLock || !UnCheckingOrVirus(virusResult))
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
                            else if ("DownloadCommand" == item.Name)
                            {
                                // Download is shown only for files and depends only on the virus
                                // state.
                                if (FileTypeEnum.file.ToString().Equals(type))
                                {
                                    item.Visibility = Visibility.Visible;
                                    if (!UnCheckingOrVirus(virusResult))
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
                            else if ("EditCommand" == item.Name || "DeleteCommand" == item.Name)
                            {
                                // Edit and Delete need a share flag equal to NoShareFlagEnum.Yes
                                // and a virus state that is neither Checking nor Virus.
                                item.Visibility = Visibility.Visible;
                                if (isShare && UnCheckingOrVirus(virusResult))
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
                                // Any item with another name only needs a virus state other than
                                // Checking or Virus.
                                item.Visibility = Visibility.Visible;
                                if (!UnCheckingOrVirus(virusResult))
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
                    }
                    //選択されたエントリが複数の場合、IE(other)の起動の無効化 Add Start
                    else
                    {
                        // With several rows selected, OpenWith is hidden and every item except
                        // Delete is disabled. Delete is enabled only if each row has a usable
                        // virus state and share flag Yes, and all rows have at most one sharing
                        // user. Example: two such rows from one user enable Delete; rows from two
                        // users disable it.
                        foreach (MenuItem item in ContextMenu.Items)
                        {
                            //IE(other)の起動の無効化
                            if ("OpenWithCommand" == item.Name)
                            {
                                item.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                item.Visibility = Visibility.Visible;
                                if ("DeleteCommand" == item.Name)
                                {
                                    bool checkFlag = true;
                                    bool isShare = true;

                                    //説明：共有者情報は、vardate：20181026を追加する。
                                    HashSet<string> fromUserNumSet = new HashSet<string>();

                                    if (LocalSetting.RootObjectNum.Equals(this._pathView.ObjectNum))
                                    {
                                        foreach (ShareListContent slContent in this.lv_shareList.SelectedItems)
                                        {
                                            if (!UnCheckingOrVirus(slContent?.virus_result))
                                            {
                                                checkFlag = false;
                                                break;
                                            }
                                            //説明：共有者の情報を追加する：20181026
                                            fromUserNumSet.Add(slContent.from_user_num);
                                            if ((int)NoShareFlagEnum.Yes != slContent.share_flag)
                                            {
                                                isShare = false;
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        foreach (FileListContent flContent in this.lv_shareList.SelectedItems)
                                        {
                                            if (!UnCheckingOrVirus(flContent?.virus_result))
                                            {
                                                checkFlag = false;
                                                break;
                                            }
                                            //説明：共有者の情報を追加する：20181026
                                            fromUserNumSet.Add(flContent.from_user_num);

                                            if (((int)NoShareFlagEnum.Yes).ToString() != flContent.share_flag)
                                            {
                                                isShare = false;
                                                break;
                                            }
                                        }
                                    }
                                    // The loops stop at the first failing row, so the user set
                                    // only holds rows read before that; checkFlag or isShare is
                                    // already false in that case.
                                    if (checkFlag && isShare && fromUserNumSet.Count <= 1)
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
                        }
                    }
                    //選択されたエントリが複数の場合、IE(other)の起動の無効化 Add End
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// ウィンドウのサイズが変更された後、GridViewカラムの幅をデフォルトの幅比0.4：0.2：0.15：0.25の調整です。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lv_file_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // The first column gets a fixed 38 units and the remaining width is split 40, 20,
                // 15 and 25 percent over the next four columns; any later column keeps its width.
                // Example: a list 538 wide leaves 500, giving 200, 100, 75 and 125.
                GridView gridView = this.lv_shareList.View as GridView;
                double allWidth = this.lv_shareList.ActualWidth - 38;
                if (allWidth < 0)
                {
                    allWidth = 0;
                }

                for (int num = 0; num < gridView.Columns.Count; num++)
                {
                    if (num == 0)
                    {
                        // A list narrower than 38 gives the four data columns zero width.
                        gridView.Columns[num].Width = 38;
                    }
                    else if (num == 1)
                    {
                        gridView.Columns[num].Width = allWidth * 0.4;
                    }
                    else if (num == 2)
                    {
                        gridView.Columns[num].Width = allWidth * 0.2;
                    }
                    else if (num == 3)
                    {
                        gridView.Columns[num].Width = allWidth * 0.15;
                    }
                    else if (num == 4)
                    {
                        gridView.Columns[num].Width = allWidth * 0.25;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// ダブルクリックで開く
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The double-clicked row becomes the selected item before opening, because
                // OpenClick works on SelectedItem. A locked row shows a toast instead of opening.
                ListViewItem item = sender as ListViewItem;
                if (LocalSetting.RootObjectNum == this._pathView.ObjectNum)
                {
                    ShareListContent fileContent = item.DataContext as ShareListContent;
                    this.lv_shareList.SelectedItem = fileContent;
                    if (fileContent != null)
                    {
                        if (1 == fileContent.dw_lock)
                        {
                            LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_Locked"), true, 3000);
                            return;
                        }
                        this.OpenClick(sender);
                    }
                }
                else
                {
                    FileListContent fileContent = item.DataContext as FileListContent;
                    this.lv_shareList.SelectedItem = fileContent;
                    if (fileContent != null)
                    {
                        if (1 == fileContent.dw_lock)
                        {
                            LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_Locked"), true, 3000);
                            return;
                        }
                        this.OpenClick(sender);
                    }
                }

            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            // The event is marked handled even when opening failed, so the double click does not
            // bubble further.
            e.Handled = true;
        }

        /// <summary>
        /// マウスで右クリックしたら、エントリを選択します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lv_file_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right-button press switches to Extended mode, where a plain click replaces the
            // selection.
            this.lv_shareList.SelectionMode = SelectionMode.Extended;
        }

        /// <summary>
        /// マウス左クリックすると、エントリを選択します
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lv_file_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A left-button press switches to Multiple mode, where each click adds a row to the
            // selection or removes it.
            this.lv_shareList.SelectionMode = SelectionMode.Multiple;
        }

        #endregion

        #region 検索コンポーネント
        /// <summary>
        /// テキストフォーム&キーボードの状態を組み合わせて、検索機能ボタンを非常にする&&選択状態
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_search_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The clear button and its icon follow whether the box contains text; the border brush
            // is given the same value in both branches.
            if (!string.IsNullOrEmpty(this.txt_search.Text))
            {
                this.btn_clear.IsEnabled = true;
                this.btn_clear.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFDDDDDD"));
                this.img_clearImg.Visibility = Visibility.Visible;
            }
            else
            {
                this.btn_clear.IsEnabled = false;
                this.btn_clear.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFDDDDDD"));
                this.img_clearImg.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 検索テキストボックスのキーボード機能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_search_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter clamps the page box value into the range 1 to TotalPage before searching,
                // and non-integers give page 1. Example: with TotalPage 4, "7" searches page 4 and
                // "0" searches page 1.
                if (CommonUtils.IsInt(txt_PageNum.Text))
                {
                    // 鉄と整理晒し台にいくつかの有効なページを置く
                    if (int.TryParse(txt_PageNum.Text.Trim(), out var intPageNum))
                    {
                        if (intPageNum <= 0)
                        {
                            this._shareListCondition.CurrentPageNo = 1;
                        }
                        else if (intPageNum > this._shareListCondition.TotalPage)
                        {
                            this._shareListCondition.CurrentPageNo = this._shareListCondition.TotalPage;
                        }
                        else
                        {
                            this._shareListCondition.CurrentPageNo = intPageNum;
                        }
                    }
                    else
                    {
                        this._shareListCondition.CurrentPageNo = 1;
                    }
                }
                else
                {
                    this._shareListCondition.CurrentPageNo = 1;
                }
                // A blank search goes through RefreshClick, which clears the keyword and the text
                // and records history. Otherwise RefreshData reloads from scratch, and
                // InitViewData reads the keyword from the box.
                if (string.IsNullOrWhiteSpace(this.txt_search.Text))
                {
                    this.RefreshClick(null);
                }
                else
                {
                    this.RefreshData(false, reloadFirst);
                }
            }
        }

        /// <summary>
        /// ワンクリックでコンテンツをクリアする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_clear_Click(object sender, RoutedEventArgs e)
        {
            // Only the text is emptied; the list reloads when a search is run next.
            this.txt_search.Text = "";
        }

        /// <summary>
        /// ここにクリックすると、複数のコンデンスが検索されます。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_search_Click(object sender, RoutedEventArgs e)
        {
            // Same as pressing Enter in the search box, except that the page number is left as it
            // is.
            if (string.IsNullOrWhiteSpace(this.txt_search.Text))
            {
                this.RefreshClick(null);
            }
            else
            {
                this.RefreshData(false, reloadFirst);
            }
        }

        /// <summary>
        /// Looks a string resource up by key through FindResource. A missing key makes FindResource
        /// throw, and "" is returned instead; Sort then matches no header against it.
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
        #endregion

        #region バルクドラッグ

        /// <summary>
        /// フィルタ式に埋め込む値をエスケープする
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeFilterValue(string value)
        {
            // Doubles single quotes so a value stays inside a quoted DataTable.Select literal,
            // e.g. it's becomes it''s; null stays null.
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// ドラッグ方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListViewItem_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // Pressing and moving on a row starts a drag-out. _isDragMoving blocks further
                // drags until DoDragDrop below returns and the finally resets it.
                if (!this._isDragMoving && e.LeftButton == MouseButtonState.Pressed)
                {
                    #region マウスの左ドラッグ
                    try
                    {
                        try
                        {
                            this._isDragMoving = true;
                            ListViewItem listViewItem = sender as ListViewItem;
                            if (listViewItem != null)
                            {
                                // The items to drag are rebuilt from the current selection, and
                                // the row under the mouse is added to it first if it was not
                                // selected.
                                this._fileListsMove.Clear();
                                if (LocalSetting.RootObjectNum == this._pathView.ObjectNum)
                                {
                                    ShareListContent slContent = listViewItem.DataContext as ShareListContent;
                                    if (slContent != null)
                                    {
                                        if (!this.lv_shareList.SelectedItems.Contains(slContent))
                                        {
                                            this.lv_shareList.SelectedItems.Add(slContent);
                                        }

                                        IList selectItems = this.lv_shareList.SelectedItems;
                                        if (selectItems != null && selectItems.Count > 0)
                                        {
                                            foreach (ShareListContent item in selectItems)
                                            {
                                                // Root share rows are converted to FileListContent
                                                // with home scope, just as DownloadClick converts
                                                // them.
                                                FileListContent fileContent = new FileListContent { object_num = item.object_num, name = item.name, type = item.type, update_time = item.file_update_time, size = item.size, extension = item.extension, picture_thumbnail = item.picture_thumbnail, from_user_num = item.from_user_num, scope = FileScopeEnum.home.ToString(), share_flag = item.share_flag.ToString() ?? "" };
                                                this._fileListsMove.Add(fileContent);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                                else
                                {
                                    FileListContent flContent = listViewItem.DataContext as FileListContent;
                                    if (flContent != null)
                                    {
                                        if (!this.lv_shareList.SelectedItems.Contains(flContent))
                                        {
                                            this.lv_shareList.SelectedItems.Add(flContent);
                                        }

                                        IList selectItems = this.lv_shareList.SelectedItems;
                                        if (selectItems != null && selectItems.Count > 0)
                                        {
                                            foreach (FileListContent item in selectItems)
                                            {
                                                // In folder mode the bound row objects themselves
                                                // are collected, each with its scope set to home.
                                                item.scope = FileScopeEnum.home.ToString();
                                                this._fileListsMove.Add(item);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }

                                // ドラッグ情報のソート
                                this.SortFileListsMove(this._fileListsMove);

                                // The drag carries only a placeholder: an empty temp file under
                                // the download temp folder is offered as a FileDrop, and
                                // FileDDWatcher is started with its name. The paths the watcher
                                // reports afterwards tell the code where the real items go, and
                                // they are downloaded only after the drop.
                                if (this._fileListsMove != null && this._fileListsMove.Count > 0)
                                {
                                    //ドラッグ要件を作成する
                                    string destPath = Path.Combine(LocalSetting.LocalFileCache,
                                        LocalSetting.DownloadTempDir);
                                    CommonUtils.CreateDirectory(destPath);
                                    // The name combines a fixed prefix, the current tick count and
                                    // a fixed suffix, so each drag uses a distinct file.
                                    string temp_file_name = "tordaza_" + DateTime.Now.Ticks + "_download.tmp";
                                    this._dragFileTemp = Path.Combine(destPath, temp_file_name);
                                    File.Create(this._dragFileTemp).Close();

                                    FileDDWatcher.Instance.StartWatcher(temp_file_name);
                                    string[] data = { this._dragFileTemp };
                                    DataObject dataObject = new DataObject(DataFormats.FileDrop, data);
                                    // DoDragDrop blocks until the drop completes or is cancelled,
                                    // so everything after it deals with the outcome.
                                    DragDrop.DoDragDrop(lv_shareList, dataObject, DragDropEffects.Move);

                                    string[] tempFilePath = FileDDWatcher.Instance.GetTempFilePath();
                                    FileDDWatcher.Instance.StopWatcher();
                                    // When the watcher reports no path and the main window holds
                                    // this same temp file and a numeric OfflineFolderKey, the
                                    // items are downloaded into that offline folder. With no path
                                    // and no such match, nothing is downloaded.
                                    if (tempFilePath == null || tempFilePath.Length == 0)
                                    {
                                        //シェア->オフライン
                                        if (this._dragFileTemp == LocalSetting.MainWind._dragFileTemp
                                            && int.TryParse(LocalSetting.MainWind.OfflineFolderKey, out var folderKey))
                                        {
                                            #region オフラインフォルダのダウンロード
                                            try
                                            {
                                                List<FileListContent> fileLists = this._fileListsMove.ToList();

                                                if (fileLists != null && fileLists.Count > 0)
                                                {
                                                    // At most 1000 entries may exist after the drop: the
                                                    // count returned for folderKey plus the dragged
                                                    // items must not go above 1000, or a limit toast is
                                                    // shown. Example: 995 existing and 6 dragged is
                                                    // refused.
                                                    if (SQLiteUtil.GetTbOfflineFileCount(-1, LocalSetting.OfflineKeyUser,
                                                            folderKey, "", "", "", "") + fileLists.Count > 1000)
                                                    {
                                                        LocalSetting.ToastMessageShow(
                                                            LocalSetting.GetLanguageResources("Msg_UploadLimit"), true,
                                                            3000);
                                                        return;
                                                    }

                                                    // 説明：サブディレクトリの確認 Date：20180711
                                                    DataTable offlineSubDir = SQLiteUtil.GetTbOfflineFile(-1, LocalSetting.OfflineKeyUser, folderKey, "", "", "", "", 0,
                                                        0);

                                                    // Name clashes are checked against the folder's
                                                    // existing entries. local_name is lowercased in the
                                                    // table first, so the Select filters below compare
                                                    // names without regard to case.
                                                    if (offlineSubDir != null && offlineSubDir.Rows.Count > 0)
                                                    {
                                                        foreach (DataRow dr in offlineSubDir.Rows)
                                                        {
                                                            // 再ソートデータ
                                                            dr["local_name"] = dr["local_name"].ToString().ToLower();
                                                        }

                                                        // AcceptChanges marks the lowered names as unchanged
                                                        // rows of this table before they are queried.
                                                        offlineSubDir.AcceptChanges();

                                                        string changingFileName = "";
                                                        foreach (FileListContent fileList in fileLists)
                                                        {
                                                            // EditFileName is reset for each item. It later
                                                            // holds the key_file of an existing offline entry
                                                            // that this file replaces, which
                                                            // DownloadOfflineSubFiles reads.
                                                            fileList.EditFileName = "";
                                                            // 説明：ディレクトリビジネスに応じて異なるロジックをマージする 日付：20180712
                                                            if (FileTypeEnum.dir.ToString() == fileList.type)
                                                            {
                                                                //説明：名前が再現されていない場合に情報を取得すると、データがスキップされる：20180810
                                                                if (offlineSubDir.Select(string.Format("local_name = '{0}'",
                                                                        EscapeFilterValue(fileList.name.ToLower()))).Length == 0)
                                                                {
                                                                    // A dragged folder whose lowercased name is not in
                                                                    // use passes. One whose name matches any entry stops
                                                                    // the whole drop with a name-exists toast.
                                                                    continue;
                                                                }
                                                                LocalSetting.ToastMessageShow(
                                                                    LocalSetting.GetLanguageResources(
                                                                        "Offline_NameExisted"), true, 3000);
                                                                return;
                                                            }
                                                            else if (FileTypeEnum.file.ToString() == fileList.type)
                                                            {
                                                                // The same scope rule as OfflineClick, used here to
                                                                // match existing offline records.
                                                                string scope = "";
                                                                if ((((int)NoShareFlagEnum.Yes).ToString() == fileList.share_flag
                                                                     || LocalSetting.LoginUserInfo.user_num ==
                                                                     fileList.from_user_num))
                                                                {
                                                                    scope = FileScopeEnum.home.ToString();
                                                                }
                                                                else
                                                                {
                                                                    scope = FileScopeEnum.share.ToString();
                                                                }

                                                                // An existing entry with the same object number,
                                                                // scope and type means this file replaces it, unless
                                                                // its name is also used by a different entry.
                                                                // Example: dropping object 42, already present as
                                                                // a.txt with no other a.txt, reuses that entry's
                                                                // key.
                                                                DataRow[] fSelect = offlineSubDir.Select(string.Format(
                                                                    "object_num = '{0}' and scope = '{1}' and type = '{2}'",
                                                                    EscapeFilterValue(fileList.object_num), scope, EscapeFilterValue(fileList.type)));

                                                                //ダウンロード情報が同じスコープ範囲内に存在する：名前が再現されていない場合に情報を取得すると、データがスキップされる。 Date：20180810
                                                                if (fSelect != null && fSelect.Length > 0)
                                                                {
                                                                    if (offlineSubDir.Select(string.Format(
                                                                            "local_name = '{0}' and (object_num <> '{1}' or scope <> '{2}' or type <> '{3}')"
                                                                            , EscapeFilterValue(fileList.name.ToLower()),
                                                                            EscapeFilterValue(fileList.object_num), scope, EscapeFilterValue(fileList.type)))
                                                                        .Length > 0)
                                                                    {
                                                                        LocalSetting.ToastMessageShow(
                                                                            LocalSetting.GetLanguageResources(
                                                                                "Offline_NameExisted"), true, 3000);
                                                                        return;
                                                                    }

                                                                    // The matched record's key_file is kept so the
                                                                    // download updates that record instead of creating a
                                                                    // new one.
                                                                    fileList.EditFileName = fSelect[0]["key_file"]
                                                                        .ToString();

                                                                    // 説明：ローカルで変更済みまたは競合中のファイルを確認対象にする
                                                                    if (((int)OfflineChangeStatusEnum.LocalChanged).ToString() == fSelect[0]["change_status"].ToString()
                                                                        || ((int)OfflineChangeStatusEnum.AllChanged).ToString() == fSelect[0]["change_status"].ToString())
                                                                    {
                                                                        // Replaced files with local changes are collected,
                                                                        // one name per line, for a single confirmation.
                                                                        changingFileName += fSelect[0]["local_name"]
                                                                                            + "\n";
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // ダウンロードが存在しないが、同じスコープの下に存在すると、ファイルの重複が表示される。 Date：20180810
                                                                    if (offlineSubDir.Select(string.Format(
                                                                            "local_name = '{0}'", EscapeFilterValue(fileList.name.ToLower()))).Length > 0)
                                                                    {
                                                                        // A new file whose name is already taken by any
                                                                        // entry stops the drop.
                                                                        LocalSetting.ToastMessageShow(
                                                                            LocalSetting.GetLanguageResources(
                                                                                "Offline_NameExisted"), true, 3000);
                                                                        return;
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        // One OK/Cancel prompt lists all locally changed
                                                        // files; Cancel ends the drop without downloading
                                                        // anything.
                                                        if (!String.IsNullOrEmpty(changingFileName) &&
                                                            !LocalSetting.MessageBoxCustomShow(
                                                                LocalSetting.MainWind, changingFileName + LocalSetting.GetLanguageResources(
                                                                    "Offline_LocalChangedTip"), "",
                                                                MessageBoxButtonEnum.None,
                                                                LocalSetting.GetLanguageResources("Btn_Msg_OK"),
                                                                LocalSetting.GetLanguageResources("Btn_Msg_Cancel")))
                                                        {
                                                            return;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // An empty folder has nothing to clash with, so
                                                        // every item is treated as new.
                                                        foreach (FileListContent fileList in fileLists)
                                                        {
                                                            fileList.EditFileName = "";
                                                        }
                                                    }

                                                    #region オフラインダウンロード呼び出し情報
                                                    // The current online path is copied field by field
                                                    // into a new FilePath for the download.
                                                    FilePath filePath = new FilePath
                                                    {
                                                        path_num = this._pathView.PathData?.path_num,
                                                        path_name = this._pathView.PathData?.path_name,
                                                        show_path_num = this._pathView.PathData?.show_path_num,
                                                        show_path_name = this._pathView.PathData?.show_path_name
                                                    };
                                                    // The three-argument overload looks up folderKey's
                                                    // own local path before downloading.
                                                    this.DownloadOfflineFiles(fileLists, filePath, folderKey);
                                                    #endregion
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                LocalSetting.ToastMessageShow(ex.Message, true, 3000);
                                            }
                                            #endregion
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            List<FileListContent> fileLists = this._fileListsMove.ToList();

                                            // The last path the watcher reported marks where the
                                            // items were dropped; its DirectoryName becomes the
                                            // download folder.
                                            if (fileLists != null && fileLists.Count > 0)
                                            {
                                                // ダウンロードフォルダを歩く
                                                FileInfo fileInfo = new FileInfo(tempFilePath[tempFilePath.Length - 1]);

                                                #region ダウンロード呼び出し情報
                                                this.DownloadFiles(fileLists, this._pathView.PathData, fileInfo.DirectoryName);
                                                #endregion
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            LocalSetting.ToastMessageShow(ex.Message, true, 3000);
                                        }
                                        #region 一時ファイルを削除する
                                        // The file at that last reported path is deleted after the
                                        // download has been started, even if starting it threw.
                                        CommonUtils.DeleteFile(tempFilePath[tempFilePath.Length - 1]);
                                        #endregion
                                    }
                                    #region パスファイルを削除する
                                    // The placeholder created before the drag is deleted here.
                                    CommonUtils.DeleteFile(this._dragFileTemp);
                                    #endregion
                                }
                            }
                            // The event is marked handled once a row drag has been processed.
                            e.Handled = true;
                        }
                        catch (Exception ex)
                        {
                            LogUtil.Error(ex);
                        }
                    }
                    finally
                    {
                        // Both drag fields are reset on every exit, including the early returns,
                        // so the next press can start a new drag.
                        this._dragFileTemp = "";
                        this._isDragMoving = false;
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// ドラッグ情報のソート
        /// </summary>
        private void SortFileListsMove(List<FileListContent> fileLists)
        {
            try
            {
                // Orders the dragged items by the remembered sort property and direction. Lists of
                // 0 or 1 items, and unknown property names, leave _fileListsMove as it was
                // collected.
                if (fileLists == null || fileLists.Count <= 1)
                {
                    return;
                }
                // The result replaces the _fileListsMove field, which is the list that was passed
                // in.
                if (_sortDescription != null && !string.IsNullOrEmpty(_sortDescription.PropertyName))
                {
                    if (_sortDescription.Direction == ListSortDirection.Ascending)
                    {
                        if ("update_time" == _sortDescription.PropertyName)
                        {
                            this._fileListsMove = fileLists.OrderBy(x => x.update_time)
                                .ToList();
                        }
                        else if ("name" == _sortDescription.PropertyName)
                        {
                            this._fileListsMove = fileLists.OrderBy(x => x.name)
                                .ToList();
                        }
                        else if ("size" == _sortDescription.PropertyName)
                        {
                            this._fileListsMove = fileLists.OrderBy(x => x.size)
                                .ToList();
                        }
                        else if ("from_user_num" == _sortDescription.PropertyName)
                        {
                            // Each later OrderBy sorts the whole sequence again and keeps ties in
                            // order, so the last key counts most: from_user_num first, then type
                            // descending, then newest update_time.
                            this._fileListsMove = fileLists.OrderByDescending(x => x.update_time)
                                .OrderByDescending(x => x.type)
                                .OrderBy(x => x.from_user_num)
                                .ToList();
                        }
                    }
                    else
                    {
                        if ("update_time" == _sortDescription.PropertyName)
                        {
                            this._fileListsMove = fileLists.OrderByDescending(x => x.update_time)
                                .ToList();
                        }
                        else if ("name" == _sortDescription.PropertyName)
                        {
                            this._fileListsMove = fileLists.OrderByDescending(x => x.name)
                                .ToList();
                        }
                        else if ("size" == _sortDescription.PropertyName)
                        {
                            this._fileListsMove = fileLists.OrderByDescending(x => x.size)
                                .ToList();
                        }
                        else if ("from_user_num" == _sortDescription.PropertyName)
                        {
                            this._fileListsMove = fileLists.OrderByDescending(x => x.update_time)
                                .OrderByDescending(x => x.type)
                                .OrderByDescending(x => x.from_user_num)
                                .ToList();
                        }
                    }
                }
                else
                {
                    // With no remembered sort, the last key, type descending, counts most, so
                    // "file" rows come before "dir" rows and ties are ordered newest update_time
                    // first.
                    this._fileListsMove = fileLists.OrderByDescending(x => x.update_time)
                        .OrderByDescending(x => x.type)
                        .ToList();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// ファイルの総サイズを取得する
        /// </summary>
        /// <param name="fileLists"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private long GetSumFileSize(List<FileListContent> fileLists, FilePath filePath)
        {
            // Adds the sizes of files and recurses into folders by fetching each folder's list
            // from the server, so the total covers the whole tree. Example: a 10-byte file plus a
            // folder holding 5- and 7-byte files gives 22. -1 means a folder list failed and a
            // toast has already been shown.
            long result = 0;
            try
            {
                foreach (FileListContent file in fileLists)
                {
                    if (FileTypeEnum.file.ToString() == file.type)
                    {
                        result += (long)file.size;
                    }

                    if (FileTypeEnum.dir.ToString() == file.type)
                    {
                        PathViewModel dragFilePathView = new PathViewModel
                        {
                            ParentPathData = filePath,
                            ObjectNum = file.object_num,
                            ObjectName = file.name,
                            Type = file.type,
                            Target = FileScopeEnum.home.ToString(),
                            Access = file.access
                        };

                        //説明：FilterCondistionをNullとして渡す：20180508
                        FilelistResultModel filelistResult = APIFunc.GetFilelist(dragFilePathView, FileScopeEnum.home.ToString(), default(FileListPageCondition), FileScopeEnum.share.ToString(), ((int)NoShareFlagEnum.All).ToString());
                        if (filelistResult != null)
                        {
                            if (filelistResult.access_status.success)
                            {
                                if (filelistResult.filelist != null && filelistResult.filelist.content != null && filelistResult.filelist.content.Count > 0)
                                {
                                    // The reply's own path becomes the parent path for the next
                                    // level down.
                                    long size = this.GetSumFileSize(filelistResult.filelist.content, filelistResult.path);
                                    if (size == -1)
                                    {
                                        return -1;
                                    }

                                    result += size;
                                }
                            }
                            else
                            {
                                LocalSetting.MainWind.Dispatcher.Invoke(() =>
                                 {
                                     LocalSetting.ToastMessageShow(filelistResult.access_status.message, true, 3000);
                                 });
                                // A listing marked as failed shows the server message on the UI
                                // thread, and -1 stops the whole sum.
                                return -1;
                            }
                        }
                        else
                        {
                            LocalSetting.MainWind.Dispatcher.Invoke(() =>
                            {
                                LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_Error"), true, 3000);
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
            return result;
        }

        /// <summary>
        /// バッチダウンロードファイル
        /// </summary>
        /// <param name="fileLists"></param>
        /// <param name="filePath"></param>
        /// <param name="destPath"></param>
        private async void DownloadFiles(List<FileListContent> fileLists, FilePath filePath, string destPath)
        {
            // Drag-out download to a local folder. The tree is sized on a background task, free
            // space at destPath is checked, and DownloadAllSubFiles then walks the tree on another
            // background task.
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);
                CommonUtils.DoEvents();

                #region ファイルの総サイズを取得する
                //步骤1、调用异步方法
                long size = await Task.Factory.StartNew(() =>
                {
                    return this.GetSumFileSize(fileLists, filePath);
                });

                // -1 means sizing failed and a toast has already been shown, so nothing is
                // downloaded.
                if (size == -1)
                {
                    return;
                }
                else
                {
                    //磁盘空间充足判断追加
                    if (!LocalSetting.ISDiskSpaceSufficient(size, destPath))
                    {
                        //説明：LocalSetting.ToastMessageShowに変更して、間違ったプロンプト金筗：20180809
                        LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_DiskSpace"), true, 3000);
                        return;
                    }
                    await Task.Factory.StartNew(() =>
                    {
                        this.DownloadAllSubFiles(fileLists, filePath, destPath);
                    });
                }
                #endregion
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
        /// オンラインディレクトリ内のすべての子ファイルをダウンロードします。
        /// </summary>
        /// <param name="fileLists"></param>
        /// <param name="filePath"></param>
        /// <param name="destPath"></param>
        private void DownloadAllSubFiles(List<FileListContent> fileLists, FilePath filePath, string destPath)
        {
            try
            {
                //バッチダウンロード已完成する
                foreach (FileListContent file in fileLists)
                {
                    // Each name is combined with destPath and resolved; a name that lands outside
                    // it is logged and skipped, and the rest of the list continues.
                    if (!IsInsideFolder(destPath, Path.Combine(destPath, file.name)))
                    {
                        LogUtil.Error(new IOException("Invalid file name: " + file.name));
                        continue;
                    }

                    if (FileTypeEnum.file.ToString() == file.type)
                    {
                        string fromUser = file.from_user_num;
                        if (((int)NoShareFlagEnum.Yes).ToString() == file.share_flag)
                        {
                            fromUser = "";
                        }
                        LocalSetting.DownloadFile(file, file.name, filePath, FileScopeEnum.home.ToString(), destPath, FileScopeEnum.share.ToString(), fromUser, null);
                    }

                    if (FileTypeEnum.dir.ToString() == file.type)
                    {
                        // A folder maps to a subfolder of the same name under destPath.
                        string subDestPath = Path.Combine(destPath, file.name);

                        FilelistResultModel filelistResult = APIFunc.GetFilelist(new PathViewModel
                        {
                            ParentPathData = filePath,
                            ObjectNum = file.object_num,
                            ObjectName = file.name,
                            Type = file.type,
                            Target = FileScopeEnum.home.ToString(),
                            Access = file.access
                        }, FileScopeEnum.home.ToString(), default(FileListPageCondition), FileScopeEnum.share.ToString(), ((int)NoShareFlagEnum.All).ToString());

                        // A folder with contents recurses with the reply's path. An empty folder,
                        // or a failed listing, only creates the local folder.
                        if (filelistResult != null && filelistResult.filelist != null && filelistResult.filelist.content != null && filelistResult.filelist.content.Count > 0)
                        {
                            this.DownloadAllSubFiles(filelistResult.filelist.content, filelistResult.path, subDestPath);
                        }
                        else
                        {
                            // ディレクトリに入らない場合、ディレクトリを作成
                            CommonUtils.CreateDirectory(subDestPath);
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
        /// オフラインディレクトリ内のすべての子ファイルをダウンロードします。
        /// </summary>
        /// <param name="fileLists"></param>
        /// <param name="filePathOnline"></param>
        /// <param name="folderKey"></param>
        private async void DownloadOfflineFiles(List<FileListContent> fileLists, FilePath filePathOnline, int folderKey)
        {
            // Entry point for dragging onto the offline tree. It works like the five-argument
            // overload, but works out the local path from folderKey itself.
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);
                LocalSetting.ShowContentCover();
                CommonUtils.DoEvents();

                #region ファイルの総サイズを取得する
                //步骤1、调用异步方法
                long size = await Task.Factory.StartNew(() =>
                {
                    return this.GetSumFileSize(fileLists, filePathOnline);
                });

                if (size == -1)
                {
                    return;
                }
                else
                {
                    if (!LocalSetting.ISCacheDiskSpaceSufficient(size))
                    {
                        LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_DiskSpace"), true, 3000);
                        return;
                    }

                    // The root key uses the root object number and "/". Any other key is looked up
                    // to append its own key and name. Example: local_path_num "R,4", key_file 9,
                    // local_path_name "/x/" and local_name "y" give "R,4,9" and "/x/y/".
                    string localPathNum = LocalSetting.RootObjectNum;
                    string localPathName = "/";
                    //ルートディレクトリIDではない場合、パスを取得する。
                    if (folderKey.ToString() != LocalSetting.RootObjectNum)
                    {
                        DataTable dt = SQLiteUtil.GetTbOfflineFile(folderKey, LocalSetting.OfflineKeyUser, -1, "", "", "", "", 0, 0);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            localPathNum = dt.Rows[0]["local_path_num"] + "," + dt.Rows[0]["key_file"];
                            localPathName = dt.Rows[0]["local_path_name"] + dt.Rows[0]["local_name"].ToString() + "/";
                        }
                        else
                        {
                            // If the folder is no longer in the offline table, the offline tree
                            // item is collapsed and expanded again and nothing is downloaded.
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
                        // 説明：オフラインフォルダー内のすべての子ファイルのダウンロード
                        this.DownloadOfflineSubFiles(fileLists, filePathOnline, folderKey, localPathNum, localPathName);
                    });

                    LocalSetting.MainWind.Dispatcher.Invoke(() =>
                    {
                        // 説明：オフラインディレクトリの更新　Create Date：20180605
                        LocalSetting.MainWind.TryRefreshOfflineItem(LocalSetting.MainWind.tvi_Offline, folderKey.ToString());
                    });
                }
                #endregion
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
        /// オフラインディレクトリ内のすべての子ファイルをダウンロードします。
        /// </summary>
        /// <param name="fileLists"></param>
        /// <param name="filePathOnline"></param>
        /// <param name="folderKey"></param>
        /// <param name="localPathNum"></param>
        /// <param name="localPathName"></param>
        private void DownloadOfflineSubFiles(List<FileListContent> fileLists, FilePath filePathOnline, int folderKey, string localPathNum, string localPathName)
        {
            try
            {
                // The online path numbers are joined with commas once, and the same values are
                // stored in every record written at this level.
                string onlinePathNum = "";
                if (filePathOnline.path_num != null)
                {
                    onlinePathNum = string.Join(",", filePathOnline.path_num);
                }
                string onlinePathName = filePathOnline.path_name;

                //バッチダウンロード已完成する
                foreach (FileListContent file in fileLists)
                {
                    string offlineDir = LocalSetting.GetOfflineFullPath(localPathName, "");
                    if (!IsInsideFolder(offlineDir, Path.Combine(offlineDir, file.name)))
                    {
                        LogUtil.Error(new IOException("Invalid file name: " + file.name));
                        continue;
                    }

                    // A file whose EditFileName holds the key of an existing record reuses that
                    // record; everything else gets a new record under folderKey, with the item's
                    // name as its local name.
                    OfflineFileInfoModel offlineFileInfo = null;
                    if (FileTypeEnum.file.ToString() == file.type
                        && !string.IsNullOrEmpty(file.EditFileName)
                        && int.TryParse(file.EditFileName, out var keyFile))
                    {
                        // オフラインファイル置き換えの場合、上書きする。
                        DataTable dt = SQLiteUtil.GetTbOfflineFile(keyFile, LocalSetting.OfflineKeyUser, -1, "", "", "", "", 0, 0);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            offlineFileInfo = SQLiteUtil.GetOfflineFileInfoModel(dt.Rows[0]);
                        }
                    }

                    if (offlineFileInfo == null)
                    {
                        // The key for a new record comes from int.Parse of
                        // LocalSetting.NewFileObj.
                        offlineFileInfo = LocalSetting.GetNewOfflineFileInfoModel(int.Parse(LocalSetting.NewFileObj), folderKey);

                        offlineFileInfo.local_name = file.name;
                    }

                    // The same scope and owner rule as OfflineClick.
                    string scope = FileScopeEnum.home.ToString();
                    string fromUser = file.from_user_num;
                    if ((((int)NoShareFlagEnum.Yes).ToString() == file.share_flag)
                        || (LocalSetting.LoginUserInfo.user_num == fromUser))
                    {
                        fromUser = "";
                    }
                    else
                    {
                        scope = FileScopeEnum.share.ToString();
                    }

                    //ローカルブロックパス
                    offlineFileInfo.local_path_num = localPathNum;
                    offlineFileInfo.local_path_name = localPathName;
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
                    offlineFileInfo.scope = scope;
                    offlineFileInfo.parent_object_num = file.parent_object_num;
                    offlineFileInfo.video_preview_flag = file.video_preview_flag;
                    offlineFileInfo.from_user_num = file.from_user_num;
                    offlineFileInfo.from_user_name = file.from_user_name;
                    offlineFileInfo.share_flag = file.share_flag;
                    offlineFileInfo.path_num = onlinePathNum;
                    offlineFileInfo.path_name = onlinePathName;

                    if (FileTypeEnum.file.ToString() == file.type)
                    {
                        //サーバのディレクトリロックが解除されている可能性があるため、オンラインオフラインのデータベースをダウンロードし、再度ダウンロードします。
                        string destPath = LocalSetting.GetOfflineFullPath(localPathName, "");

                        LocalSetting.DownloadFile(file, file.name, filePathOnline, FileScopeEnum.home.ToString(), destPath, FileScopeEnum.share.ToString(), fromUser, offlineFileInfo);
                    }

                    if (FileTypeEnum.dir.ToString() == file.type)
                    {
                        #region ファイルリストをトリガする
                        // A folder's children are listed with a request built from the online
                        // path, in share branch and with thumbnails requested.
                        FilelistRequestModel filelistRequest = new FilelistRequestModel
                        {
                            target = FileScopeEnum.home.ToString(),
                            path_num = filePathOnline.path_num,
                            path_name = filePathOnline.path_name,
                            object_num = file.object_num,
                            object_name = file.name,
                            branch = FileScopeEnum.share.ToString(),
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
                                // オフラインフォルダを作成する
                                DataTable offlineFolderResult = this.CreateOfflineFolder(offlineFileInfo);
                                // The new local folder's row gives the child key and the child
                                // paths: the parent number list plus the key, and the parent path
                                // plus the name plus "/", built the same way as in
                                // DownloadOfflineFiles.
                                if (offlineFolderResult != null && offlineFolderResult.Rows.Count > 0)
                                {
                                    int folderKeySon = int.Parse(offlineFolderResult.Rows[0]["key_file"].ToString());
                                    string localPathNumSon = offlineFolderResult.Rows[0]["local_path_num"].ToString() + "," + offlineFolderResult.Rows[0]["key_file"].ToString();
                                    string localPathNameSon = offlineFolderResult.Rows[0]["local_path_name"].ToString() + offlineFolderResult.Rows[0]["local_name"].ToString() + "/";
                                    // Recursion happens only for a positive key and a non-empty
                                    // listing; an empty folder just gets its local folder and its
                                    // record.
                                    if (folderKeySon > 0 && filelistResult.filelist != null && filelistResult.filelist.content != null && filelistResult.filelist.content.Count > 0)
                                    {
                                        this.DownloadOfflineSubFiles(filelistResult.filelist.content, filelistResult.path, folderKeySon, localPathNumSon, localPathNameSon);
                                    }
                                }
                            }
                            else
                            {
                                // A failed listing shows the server message and stops this level,
                                // so items after it in the list are not processed.
                                this.Dispatcher.Invoke(() =>
                                {
                                    LocalSetting.ToastMessageShow(filelistResult.access_status.message, true, 3000);
                                });
                                return;
                            }
                        }
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// パスがフォルダ配下にあるかどうか
        /// </summary>
        private static bool IsInsideFolder(string baseDir, string path)
        {
            // Both paths are made absolute, and the base gets exactly one trailing separator, so a
            // sibling with a shared prefix does not count. Example: base C:\off with path
            // C:\offline\a compares C:\off\ against C:\offline\a, giving false. An empty base
            // means the current directory, and case is ignored.
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// ローカルディレクトリを作成する
        /// </summary>
        private DataTable CreateOfflineFolder(OfflineFileInfoModel offlineFileInfo)
        {
            // Creates the local folder if needed, inserts its offline record, then reads the
            // record back by parent key, paths, name and type. Null means the folder could not be
            // made, the insert reported nothing, or an exception was logged.
            DataTable result = null;
            try
            {
                bool rtnFolder = false;
                string folderPath = LocalSetting.GetOfflineFullPath(offlineFileInfo.local_path_name, offlineFileInfo.local_name);
                if (!Directory.Exists(folderPath))
                {
                    try
                    {
                        Directory.CreateDirectory(folderPath);
                        rtnFolder = true;
                    }
                    catch (Exception ex)
                    {
                        // A creation error is shown through the page's Dispatcher, since this runs
                        // on a background task.
                        this.Dispatcher.Invoke(() =>
                        {
                            LocalSetting.ToastMessageShow(ex.Message, true, 3000);
                        });
                    }
                }
                else
                {
                    rtnFolder = true;
                }

                if (rtnFolder && SQLiteUtil.InsertTbOfflineFile(offlineFileInfo) > 0)
                {
                    // The record is read back only when the folder exists and the insert reported
                    // at least one row.
                    result = SQLiteUtil.GetTbOfflineFile(-1, LocalSetting.OfflineKeyUser, offlineFileInfo.parent_key, offlineFileInfo.local_path_num, offlineFileInfo.local_path_name, offlineFileInfo.local_name, offlineFileInfo.type, 0, 0);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return result;
        }
        #endregion

        /// <summary>
        /// 画面遷移の双方向リストノード
        /// </summary>
        public class DoublyLinkedListPathNode
        {
            /// <summary>
            /// Built by GetNodeKey; InitNavRecord, BackClick and ForwardClick treat equal keys as
            /// the same location and a null or empty key as no entry.
            /// </summary>
            public string NodeKey { get; set; }

            /// <summary>
            /// The location that is reloaded when this node becomes current again.
            /// </summary>
            public PathViewModel PathView { get; set; }

            /// <summary>
            /// Set when a node is appended after this one; BackClick follows it.
            /// </summary>
            public DoublyLinkedListPathNode PreNode { get; set; }

            /// <summary>
            /// Overwritten when a new location is recorded from this node, which cuts off the old
            /// forward chain.
            /// </summary>
            public DoublyLinkedListPathNode NextNode { get; set; }
        }
    }
}
