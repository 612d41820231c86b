/*
 * Shows the recycle bin as a list that is fetched page by page from a web API, and offers restore,
 * delete-selected and empty-all actions on it. Page_Loaded first runs InitUIData, which picks the
 * tile or grid layout and sets the default condition: page 1, sorted by deleted time, descending.
 * It then runs InitViewData, which builds the request from _fileListPageCondition, calls the API
 * on a pool thread, refills FileListData and updates the paging footer. The paging buttons, the
 * page-number box, the rows-per-page combo box and the column headers all change
 * _fileListPageCondition and then call InitViewData again. _refreshTicks holds the tag of the
 * newest load, so a slower, older response is dropped. Items still under virus check are polled on
 * background tasks until their status settles.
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
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace TordaZa.View.PageView
{
    /// <summary>
    /// RecyclePage.xaml の相互作用ロジック
    /// </summary>
    public partial class RecyclePage : Page
    {
        /// <summary>
        /// リサイクルビューデータ
        /// </summary>
        RecycleFileViewModel _recycleFileView = new RecycleFileViewModel();


        /// <summary>
        /// ファイル一覧表示条件
        /// </summary>
        public FileListPageCondition _fileListPageCondition;

        /// <summary>
        /// 更新中TAG
        /// </summary>
        private string _refreshTicks = "";

        #region 初期化
        /// <summary>
        /// コンストラクター
        /// </summary>
        public RecyclePage()
        {
            // InitializeComponent must run first so the named controls exist. Reading the saved
            // view type may throw, and the empty catch lets the page still be built; InitUIData
            // copies the value again on load.
            InitializeComponent();
            try
            {
                _recycleFileView.FileViewType = LocalSetting.FileViewType;
            }
            catch
            {
            }
        }

        /// <summary>
        /// ページ表示時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // InitUIData must come first because InitViewData reads the page number, sort key and
            // sort type that it sets, and the bindings need the DataContext it assigns.
            InitUIData();

            InitViewData();

            // The handler is attached only after the first request has started. From then on, each
            // change of the rows-per-page choice resets to page 1 and reloads the list.
            com_PageDataCount.SelectionChanged += new SelectionChangedEventHandler(Com_PageDataCount_SelectionChanged);
        }

        /// <summary>
        /// 表示UI初期化
        /// </summary>
        private void InitUIData()
        {
            try
            {
                // Only the setting "view" gives the tile layout; "list", an empty setting or any
                // other value gets the grid.
                if (ViewTypeEnum.view.ToString().Equals(LocalSetting.FileViewType))
                {
                    _recycleFileView.FileViewType = LocalSetting.FileViewType;
                    // The tile style is found by comparing each resource key's string form, which
                    // carries the target type and ID. The first match is applied; if none matches,
                    // the current style is kept.
                    foreach (Object key in this.Resources.Keys)
                    {
                        if ("TargetType=TordaZa.Style.ControlEx.PlainView ID=PlainViewDSK".Equals(key.ToString()))
                        {
                            this.lv_file.Style = this.Resources[key] as System.Windows.Style;
                            break;
                        }
                    }

                    // FindResource searches upward from the list view, so the "tileView" view can
                    // be declared in the page resources.
                    this.lv_file.View = this.lv_file.FindResource("tileView") as ViewBase;
                }
                else
                {
                    _recycleFileView.FileViewType = LocalSetting.FileViewType;
                    // An empty Style drops any tile style that was applied earlier, so the
                    // ListView draws with its default look under the grid view.
                    this.lv_file.Style = new System.Windows.Style();
                    this.lv_file.View = this.lv_file.FindResource("gridView") as ViewBase;
                    GridView gridView = this.lv_file.View as GridView;
                    if (gridView != null && gridView.Columns.Count > 3)
                    {
                        // Column 3 is treated as the deleted-time column, which the header-click
                        // handler also relies on. It gets the down arrow to match the default
                        // descending sort set below. The Count check guards against a grid with
                        // fewer than four columns.
                        gridView.Columns[3].HeaderTemplate = Application.Current.Resources["HeaderTemplateArrowDown"] as DataTemplate;
                    }
                }

                // The bindings need FileViewType, so the view model becomes the DataContext once
                // the layout is chosen.
                this.DataContext = _recycleFileView;

                //ファイル一覧表示条件
                _fileListPageCondition.CurrentPageNo = 1;
                // These defaults (newest deletion first) are written on every page load, so a sort
                // picked earlier with a header click is replaced when the page loads again.
                _fileListPageCondition.SortKey = FileListSortKeyEnum.delete_time.ToString();
                _fileListPageCondition.SortType = FileListSortTypeEnum.desc.ToString();
            }
            catch (Exception re)
            {
                // A failure here is only logged. Page_Loaded still goes on to InitViewData.
                LogUtil.Error(re);
            }
        }

        /// <summary>
        /// ビュー初期化
        /// </summary>
        private async void InitViewData()
        {
            // The current tick count tags this load. _refreshTicks always holds the newest tag, so
            // an older response sees a mismatch and is dropped. Example: load A gets tag 100, then
            // Next starts load B with tag 105; when A returns, _refreshTicks is 105, so A leaves
            // the list alone.
            string tagShow = DateTime.Now.Ticks.ToString();
            _refreshTicks = tagShow;
            try
            {
                // The waiting indicator is opened and closed with the same tag, so overlapping
                // loads each close only their own indicator.
                LocalSetting.ShowWaiting(tagShow);

                //リストデータ初期化
                _recycleFileView.FileListData.Clear();
                // The list is emptied before the request, so any earlier selection is gone and the
                // select-all box is cleared to match.
                CkbAll_UnChecked();

                // These build comma-joined object numbers of items still under virus check, split
                // by scope, because the status API takes one scope per call.
                string objectNumStrHome = "";
                string objectNumStrCommon = "";

                //ファイル一覧検索条件
                FilelistRequestModel FilelistRequest = new FilelistRequestModel()
                {
                    target = FileScopeEnum.home.ToString(),
                    object_num = LocalSetting.RootObjectNum,
                    object_name = "",
                    branch = FileScopeEnum.recycle.ToString(),
                    need_thumbnail = true,
                };
                // The row count is read from the combo box on every load, so a changed page size
                // takes effect on the next request; it is 0 when the box can't be read.
                _fileListPageCondition.PageRowNum = GetPageRowNum();
                FilelistRequest.rows = _fileListPageCondition.PageRowNum;
                FilelistRequest.page = _fileListPageCondition.CurrentPageNo;
                FilelistRequest.sidx = _fileListPageCondition.SortKey;
                FilelistRequest.sord = _fileListPageCondition.SortType;
                //ファイル一覧取得
                FilelistResultModel FilelistResult = await System.Threading.Tasks.Task.Factory.StartNew(
                    () =>
                    {
                        // The blocking API call runs on a pool thread so the UI stays responsive.
                        // The await resumes on the UI thread, which is why the code after it
                        // touches controls directly.
                        return APIFunc.GetFilelist(FilelistRequest);
                    });
                // A null result or a missing access status is treated as a connection failure (see
                // the else branch at the end).
                if (FilelistResult != null && FilelistResult.access_status != null)
                {
                    //API成功時
                    if (FilelistResult.access_status.success)
                    {
                        // A newer load has started since this one, so its result is discarded; the
                        // finally block still closes this load's indicator.
                        if (_refreshTicks != tagShow)
                        {
                            return;
                        }
                        // The server's page number replaces the requested one, and its total is
                        // kept as the page count, which Next, Last and the page-number box clamp
                        // against.
                        _fileListPageCondition.CurrentPageNo = FilelistResult.filelist.page;
                        _fileListPageCondition.TotalPage = FilelistResult.filelist.total;

                        // The code is already on the UI thread here, and Dispatcher.Invoke on the
                        // owning thread runs the delegate at once, before the list is filled.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            InitPageFooter(FilelistResult.filelist.page, FilelistResult.filelist.total);
                        }));

                        if (FilelistResult.filelist != null)
                        {
                            if (FilelistResult.filelist.content != null && FilelistResult.filelist.content.Count > 0)
                            {
                                // The "no files" label is hidden only when this page returned at
                                // least one item.
                                this.lab_NoFile.Visibility = Visibility.Collapsed;
                                foreach (var item in FilelistResult.filelist.content)
                                {
                                    //ファイル保存先を取得
                                    if (FileScopeEnum.home.ToString().Equals(item.scope))
                                    {
                                        // The location text comes from localized resources by
                                        // scope; a scope other than home or common leaves
                                        // fileLocation unset.
                                        item.fileLocation = this.FindResource("Msg_MyFolder").ToString();
                                    }
                                    else if (FileScopeEnum.common.ToString().Equals(item.scope))
                                    {
                                        item.fileLocation = this.FindResource("Msg_PublicFolder").ToString();
                                    }
                                    //サイズ単位変換
                                    if (FileTypeEnum.file.ToString() == item.type)
                                    {
                                        // Only files get a formatted size; folders and other types
                                        // show an empty size column.
                                        item.SizeShow = CommonUtils.FileSizeConvert(item.size);
                                    }
                                    else
                                    {
                                        item.SizeShow = "";
                                    }
                                    //動画サムネイル表示対応
                                    if ("1" == item.video_preview_flag)
                                    {
                                        // An item flagged for video preview is given the same
                                        // picture_thumbnail marker, "1", that a picture thumbnail
                                        // uses.
                                        item.picture_thumbnail = "1";
                                    }

                                    //リストデータ追加
                                    _recycleFileView.FileListData.Add(item);

                                    //ファイルウイルスチェック処理中
                                    if (((int)VirusResultEnum.Checking).ToString().Equals(item.virus_result))
                                    {
                                        // Example: home items 12 and 15 still checking build
                                        // objectNumStrHome "12,15"; the first number has no
                                        // leading comma.
                                        if (FileScopeEnum.home.ToString().Equals(item.scope))
                                        {
                                            objectNumStrHome += string.IsNullOrEmpty(objectNumStrHome) ? item.object_num : ("," + item.object_num);
                                        }
                                        if (FileScopeEnum.common.ToString().Equals(item.scope))
                                        {
                                            objectNumStrCommon += string.IsNullOrEmpty(objectNumStrCommon) ? item.object_num : ("," + item.object_num);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // An empty page shows the "no files" label instead of the list.
                                this.lab_NoFile.Visibility = Visibility.Visible;
                            }
                        }

                        //リストデータ表示
                        this.lv_file.ItemsSource = _recycleFileView.FileListData;
                        // Each scope is polled on its own task, because CheckVirus sleeps between
                        // rounds and must stay off the UI thread.
                        if (!string.IsNullOrEmpty(objectNumStrCommon))
                        {
                            System.Threading.Tasks.Task.Factory.StartNew(() =>
                            {
                                CheckVirus(objectNumStrCommon, FileScopeEnum.common.ToString());
                            });
                        }
                        if (!string.IsNullOrEmpty(objectNumStrHome))
                        {
                            System.Threading.Tasks.Task.Factory.StartNew(() =>
                            {
                                CheckVirus(objectNumStrHome, FileScopeEnum.home.ToString());
                            });
                        }
                    }
                    else
                    {
                        // The server's own failure message is shown; the return skips the list
                        // binding, but the finally block still runs.
                        LocalSetting.ToastMessageShow(FilelistResult.access_status.message);
                        return;
                    }
                }
                //API失敗時
                else
                {
                    // No usable response was received, so the generic network message is shown.
                    LocalSetting.ToastMessageShow(this.FindResource("Msg_NetworkUnConnected").ToString());
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                // This runs on every exit path, including the stale-result return and exceptions,
                // so the indicator opened with this tag never stays open.
                LocalSetting.CloseWaiting(tagShow);
            }
        }

        /// <summary>
        /// ページ表示件数取得
        /// </summary>
        /// <returns></returns>
        private int GetPageRowNum()
        {
            try
            {
                // The selected ComboBoxItem's text is parsed as the row count, for example "50"
                // becomes 50. With no selection or non-numeric text, the exception is swallowed
                // and 0 is returned.
                return int.Parse(((ComboBoxItem)com_PageDataCount.SelectedItem).Content.ToString());
            }
            catch
            {
            }
            return 0;
        }

        /// <summary>
        /// ページ表示初期化
        /// </summary>
        /// <param name="page"></param>
        /// <param name="total"></param>
        private void InitPageFooter(int page, int total)
        {
            try
            {
                txt_PageNum.Text = page.ToString() ?? "";

                // Japanese and English each have their own total-pages label, because the wording
                // around the number differs; only the one for the current language is shown.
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

                // total is the page count, so with 0 or 1 pages every navigation button is off.
                // Example: page 1 of 3 turns First/Previous off and Next/Last on; page 3 of 3 does
                // the reverse; page 2 of 3 turns all four on.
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
        /// 「リスト表示」ボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_listInfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty style removes the tile style. The choice is then saved both to the
                // SQLite user config and to LocalSetting, so later page loads start in list
                // layout.
                this.lv_file.Style = new System.Windows.Style();
                this.lv_file.View = this.lv_file.FindResource("gridView") as ViewBase;
                SQLiteUtil.SaveTbUserConfig(LocalSetting.OfflineKeyUser, "FileViewType", ViewTypeEnum.list.ToString());
                LocalSetting.FileViewType = ViewTypeEnum.list.ToString();
                _recycleFileView.FileViewType = ViewTypeEnum.list.ToString();
                // Switching the layout doesn't change the list's size, so column widths are
                // recomputed by hand; the null arguments are never read.
                Lv_file_SizeChanged(null, null);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 「ビュー表示」ボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_listView_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This is the same key-string lookup of the tile style used in InitUIData. Column
                // widths are not recalculated, because Lv_file_SizeChanged only sizes them in list
                // layout.
                foreach (Object key in this.Resources.Keys)
                {
                    if ("TargetType=TordaZa.Style.ControlEx.PlainView ID=PlainViewDSK".Equals(key.ToString()))
                    {
                        this.lv_file.Style = this.Resources[key] as System.Windows.Style;
                        break;
                    }
                }

                this.lv_file.View = this.lv_file.FindResource("tileView") as ViewBase;
                // The tile choice is saved in the same three places as the list choice: the user
                // config, LocalSetting and the view model.
                SQLiteUtil.SaveTbUserConfig(LocalSetting.OfflineKeyUser, "FileViewType", ViewTypeEnum.view.ToString());
                LocalSetting.FileViewType = ViewTypeEnum.view.ToString();
                _recycleFileView.FileViewType = ViewTypeEnum.view.ToString();
            }
            catch
            {
            }
        }

        /// <summary>
        /// リスト全選択チェックボックス押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ckb_all_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //チェック時は全選択、未チェック時は全選択解除
                if (((CheckBox)sender).IsChecked == true)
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
            catch
            {
            }
        }

        /// <summary>
        /// リスト全選択チェックボックス表示時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ckb_all_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // When the checkbox is recreated, for example after a layout switch, it is
                // unchecked unless every item is selected; when all are selected, its state is
                // left as it is.
                if (this.lv_file.SelectedItems.Count < this.lv_file.Items.Count)
                {
                    ((CheckBox)sender).IsChecked = false;
                }
            }
            catch
            {
            }
        }
        #endregion

        #region 「ファイル・フォルダーを削除」ボタン押下
        /// <summary>
        /// 「ファイル・フォルダーを削除」ボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_DeleteAll_Click(object sender, RoutedEventArgs e)
        {
            // The confirmation window is modal. DialogResult is true only when the user confirms;
            // a cancel or a close gives false or null and does nothing.
            DeleteWin winView = new DeleteWin("recycleCleanUp");
            winView.Owner = LocalSetting.MainWind;
            winView.ShowDialog();
            if (true == winView.DialogResult)
            {
                // Type 1 is the value sent for the empty-all action. The request still carries
                // whatever items are selected, as RecycleDelete builds its list from the
                // selection.
                RecycleDelete(1);
            }

        }
        #endregion

        #region 「選択したファイル・フォルダーを完全に削除」ボタン押下
        /// <summary>
        /// 選択したファイル・フォルダーを完全に削除」ボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_RemoveCompletely_Click(object sender, RoutedEventArgs e)
        {
            DeleteWin winView = new DeleteWin("recycleDelete");
            winView.Owner = LocalSetting.MainWind;
            winView.ShowDialog();
            if (true == winView.DialogResult)
            {
                // Type 0 is sent for deleting the selected items; RecycleDelete also picks the
                // "deleted completely" message for this type.
                RecycleDelete(0);
            }
        }

        /// <summary>
        /// リサイクルファイル削除処理
        /// </summary>
        private async void RecycleDelete(int type)
        {
            // The list is built from SelectedItems before the await, while still on the UI thread.
            // Entries with no object number, or one equal to LocalSetting.NewFileObj, are left
            // out.
            List<RecycleDeleteFileList> deleteList = new List<RecycleDeleteFileList>();
            foreach (FileListContent fileInfo in this.lv_file.SelectedItems)
            {
                if (string.IsNullOrEmpty(fileInfo.object_num) || fileInfo.object_num == LocalSetting.NewFileObj)
                    continue;

                RecycleDeleteFileList deleteInfo = new RecycleDeleteFileList()
                {
                    scope = fileInfo.scope,
                    object_num = fileInfo.object_num,
                    object_name = fileInfo.name,
                    type = fileInfo.type
                };
                deleteList.Add(deleteInfo);
            }

            // The tick count tags this operation's waiting indicator, the same way it does in
            // InitViewData.
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);
                // The delete call runs on a pool thread; the code after the await resumes on the
                // UI thread.
                ResultAccessStatus result = await System.Threading.Tasks.Task.Factory.StartNew(
                    () =>
                    {
                        return APIFunc.RecycleDelete(deleteList, type);
                    });

                // A null result shows no message; only the waiting indicator is closed.
                if (result != null)
                {
                    //API確認成功時のみ編集可能
                    if (result.access_status.success)
                    {
                        // InitViewData is async void, so the reload starts here and the success
                        // toast below appears without waiting for it; the reload uses its own tag
                        // and indicator.
                        InitViewData();

                        if (type == 0)
                        {
                            LocalSetting.ToastMessageShow(this.FindResource("Msg_DeleteCompletely").ToString(),false);
                        }
                        else
                        {
                            LocalSetting.ToastMessageShow(this.FindResource("Msg_Deleted").ToString(), false);
                        }
                    }
                    else
                    {
                        // A failure with a blank message is silent, so no empty toast is shown.
                        if (!string.IsNullOrWhiteSpace(result.access_status.message))
                        {
                            LocalSetting.ToastMessageShow(result.access_status.message);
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
        #endregion

        #region 「復元」ボタン押下
        /// <summary>
        /// 「復元」ボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Restore_Click(object sender, RoutedEventArgs e)
        {
            DeleteWin winView = new DeleteWin("recycleRestore");
            winView.Owner = LocalSetting.MainWind;
            winView.ShowDialog();
            if (true == winView.DialogResult)
            {
                RecycleRestore();
            }
        }

        /// <summary>
        /// リサイクルファイル復元処理
        /// </summary>
        private void RecycleRestore()
        {
            // Only SelectedItem, the first selected item, is restored. The context menu turns
            // Restore off when more than one item is selected, and with no selection nothing
            // happens.
            FileListContent fileListContent = this.lv_file.SelectedItem as FileListContent;
            try
            {
                //コピー・移動・復元処理
                ResultAccessStatus DispositionFileResult = null;
                if (fileListContent != null)
                {
                    //ウイルスチェック中ファイルは復元不可
                    if (((int)VirusResultEnum.Checking).ToString().Equals(fileListContent.virus_result))
                    {
                        LocalSetting.ToastMessageShow(this.FindResource("Msg_VirusChecking").ToString());
                        return;
                    }
                    else
                    {
                        // This restore call runs directly on the UI thread, so the window waits
                        // until the API returns.
                        DispositionFileResult = APIFunc.RecycleRestore(fileListContent, "", "", FileScopeEnum.recycle.ToString());
                        //API成功時
                        if (DispositionFileResult != null)
                        {
                            if (DispositionFileResult.access_status.success)
                            {
                                LocalSetting.ToastMessageShow(this.FindResource("Msg_RestoreComplete").ToString(), false);
                                //画面一覧初期化
                                InitViewData();
                            }
                            else
                            {
                                //リサイクルファイル復元・同じ名称がある場合処理
                                if ((int)WebAPIHelper.ResultCodeEnum.errorconflict == DispositionFileResult.access_status.code ||
                                    (int)WebAPIHelper.ResultCodeEnum.errornotfind == DispositionFileResult.access_status.code)
                                {
                                    if (APIFunc.RecycleRestoreCheck(DispositionFileResult, fileListContent, FileScopeEnum.recycle.ToString(), ""))
                                    {
                                        LocalSetting.ToastMessageShow(this.FindResource("Msg_RestoreComplete").ToString(), false);
                                        //画面一覧初期化
                                        InitViewData();
                                    }
                                }
                                else
                                {
                                    // Any other failure code shows the server's message as it is.
                                    LocalSetting.ToastMessageShow(DispositionFileResult.access_status.message);
                                }
                            }
                        }
                        //API失敗時
                        else
                        {
                            LocalSetting.ToastMessageShow(this.FindResource("Msg_NetworkUnConnected").ToString());
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        #endregion

        #region ページング処理

        /// <summary>
        /// 最初へボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FirstPageButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The page number is set to 1 directly; the total from the last load is not
                // needed.
                _fileListPageCondition.CurrentPageNo = 1;
                InitViewData();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 前へボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PreviousPageButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Guard against going below page 1. When already on the first page, the buttons
                // are reset to their first-page state instead of reloading.
                if (_fileListPageCondition.CurrentPageNo > 1)
                {
                    _fileListPageCondition.CurrentPageNo--;
                    txt_PageNum.Text = _fileListPageCondition.CurrentPageNo.ToString();
                    InitViewData();
                }
                else
                {
                    btn_FirstPageButton.IsEnabled = false;
                    btn_PreviousPageButton.IsEnabled = false;
                    btn_NextPageButton.IsEnabled = true;
                    btn_LastPageButton.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 次へボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NextPageButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // TotalPage comes from the last successful load. At the last page, no request is
                // sent and only the buttons are set.
                if (_fileListPageCondition.CurrentPageNo < _fileListPageCondition.TotalPage)
                {
                    _fileListPageCondition.CurrentPageNo++;
                    txt_PageNum.Text = _fileListPageCondition.CurrentPageNo.ToString();
                    InitViewData();
                }
                else
                {
                    btn_FirstPageButton.IsEnabled = true;
                    btn_PreviousPageButton.IsEnabled = true;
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
        /// 最後へボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LastPageButton_Click(object sender, RoutedEventArgs e)
        {
            // This jumps to the page count from the last load; if that count is 0, page 0 is
            // requested.
            _fileListPageCondition.CurrentPageNo = _fileListPageCondition.TotalPage;
            InitViewData();
        }

        /// <summary>
        /// テキストボックス押下イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_PageNum_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Only Enter acts on the box. Example with 5 pages: typing 9 goes to page 5;
                // typing 0 restores the current number and keeps the page; typing 3 goes to page
                // 3. The list reloads in every branch, even after invalid text.
                if (Key.Return == e.Key)
                {
                    if (CommonUtils.IsInt(txt_PageNum.Text.Trim()))
                    {
                        int num;
                        if (Int32.TryParse(txt_PageNum.Text.Trim(), out num))
                        {
                            if (num <= 0)
                            {
                                txt_PageNum.Text = _fileListPageCondition.CurrentPageNo.ToString();
                            }
                            else if (num > _fileListPageCondition.TotalPage)
                            {
                                _fileListPageCondition.CurrentPageNo = _fileListPageCondition.TotalPage;
                            }
                            else
                            {
                                _fileListPageCondition.CurrentPageNo = num;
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

                    InitViewData();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// コンボボックス選択値変更イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Com_PageDataCount_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A new page size changes how rows split into pages, so the view returns to page 1
                // before reloading.
                _fileListPageCondition.CurrentPageNo = 1;
                InitViewData();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        
        #endregion

        #region ListViewソート

        /// <summary>
        /// ヘッダー条件
        /// </summary>
        GridViewColumnHeader _lastHeaderClicked = null;

        /// <summary>
        /// ソート方向
        /// </summary>
        ListSortDirection _lastDirection = ListSortDirection.Ascending;

        /// <summary>
        /// カラム押下時イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                // OriginalSource is the header that was actually clicked. The Padding role is the
                // filler area to the right of the last column, which has no column to sort.
                var headerClicked = e.OriginalSource as GridViewColumnHeader;
                ListSortDirection direction;

                if (headerClicked != null && headerClicked.Role != GridViewColumnHeaderRole.Padding)
                {
                    // A newly clicked column starts ascending, and the same column toggles.
                    // Example: Name then Name gives ascending then descending; clicking Size next
                    // gives ascending again.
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
                    // The header text is later matched against localized column names in Sort. A
                    // header whose content is not a non-blank string, such as a checkbox column,
                    // does nothing.
                    var sortBy = headerClicked.Column.Header as string;
                    if (!string.IsNullOrWhiteSpace(sortBy))
                    {
                        // Sort sets the condition and reloads the list; the arrow updates below
                        // run right after.
                        Sort(sortBy, direction);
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
                        if (_lastHeaderClicked != null)
                        {
                            if (_lastHeaderClicked != headerClicked)
                            {
                                _lastHeaderClicked.Column.HeaderTemplate = null;
                            }
                        }
                        else
                        {
                            // On the first header click, the default arrow that InitUIData put on
                            // column 3 is cleared unless the new sort key is delete_time. Example:
                            // a first click on Size sets the key to size and clears column 3; a
                            // first click on Deleted time keeps the arrow just set there.
                            if (!FileListSortKeyEnum.delete_time.ToString().Equals(_fileListPageCondition.SortKey))
                            {
                                GridView gridView = this.lv_file.View as GridView;
                                if (gridView != null && gridView.Columns.Count > 3)
                                {
                                    gridView.Columns[3].HeaderTemplate = null;
                                }
                            }
                        }
                        // The clicked header and its direction are stored so the next click can
                        // toggle or clear them.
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
        /// ソート
        /// </summary>
        /// <param name="sortBy"></param>
        /// <param name="direction"></param>
        private void Sort(string sortBy, ListSortDirection direction)
        {
            string keyVal = "";
            // The header text is compared with the localized names for the current language. With
            // no match, keyVal stays empty and an empty sort key is sent.
            if (sortBy == LocalSetting.GetLanguageResources("GridView_FileName"))
            {
                keyVal = FileListSortKeyEnum.name.ToString();
            }
            if (sortBy == LocalSetting.GetLanguageResources("GridView_OriginalLocation"))
            {
                keyVal = FileListSortKeyEnum.scope.ToString();
            }
            if (sortBy == LocalSetting.GetLanguageResources("GridView_DeletedTime"))
            {
                keyVal = FileListSortKeyEnum.delete_time.ToString();
            }
            if (sortBy == LocalSetting.GetLanguageResources("GridView_Size"))
            {
                keyVal = FileListSortKeyEnum.size.ToString();
            }
            // Only the server sorts; the page just records the key and direction and requests the
            // list again.
            _fileListPageCondition.SortKey = keyVal;
            if (direction == ListSortDirection.Ascending)
            {
                _fileListPageCondition.SortType = FileListSortTypeEnum.asc.ToString();
            }
            else
            {
                _fileListPageCondition.SortType = FileListSortTypeEnum.desc.ToString();
            }
            // The reload keeps the current page number; only the order changes.
            InitViewData();
        }

        #endregion

        /// <summary>
        /// ListView選択イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lv_file_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Focus is kept on the list after any selection change.
                lv_file.Focus();
                if (e.AddedItems != null && e.RemovedItems != null)
                {
                    // Only events that purely remove items are handled: when fewer than all items
                    // stay selected, or the list is empty, the select-all box is unchecked. Adding
                    // items never checks it automatically.
                    if (e.AddedItems.Count <= 0 && e.RemovedItems.Count > 0)
                    {
                        if (this.lv_file.SelectedItems == null || this.lv_file.SelectedItems.Count < this.lv_file.Items.Count || this.lv_file.Items.Count == 0)
                        {
                            CkbAll_UnChecked();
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
        /// コンテキストメニュー活性処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListViewItem_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            try
            {
                // noDis turns true when any selected item is still under virus check or was found
                // infected.
                bool noDis = false;
                if (this.lv_file.SelectedItems!=null && this.lv_file.SelectedItems.Count > 0)
                {
                    foreach (FileListContent fileItem in this.lv_file.SelectedItems)
                    {
                        if ((((int)VirusResultEnum.Checking).ToString() == fileItem.virus_result || //ウイルスチェック中
                            ((int)VirusResultEnum.Virus).ToString() == fileItem.virus_result //ウイルスファイル
                        ))
                        {
                            noDis = true;
                            break;
                        }
                    }
                }

                //活性処理
                ContextMenu contextMenu = this.Resources["FileContextMenu"] as ContextMenu;
                // Restore is dimmed to 0.4 opacity and disabled when more than one item is
                // selected or any selected item is blocked; every other menu item is enabled each
                // time the menu opens.
                foreach (MenuItem item in contextMenu.Items)
                {
                    if ("menu_Restore".Equals(item.Name) && ((this.lv_file.SelectedItems.Count > 1) || noDis))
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
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 全選択状態解除
        /// </summary>
        private void CkbAll_UnChecked()
        {
            try
            {
                // The select-all box sits in a template inside the list, so it is found by name in
                // the list's visual tree; if it isn't there, nothing happens.
                CheckBox ckb_all = CommonUtils.GetChildObject<CheckBox>(lv_file, "ckb_all");
                if (ckb_all != null)
                {
                    ckb_all.IsChecked = false;
                }
            }
            catch
            {
            }
        }

        private void Grid_centralView_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                // The row's checkbox is looked up under the element the mouse entered and shown
                // while hovering.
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

        private void Grid_centralView_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                CheckBox ckb_iscddtl = CommonUtils.GetChildObject<CheckBox>((DependencyObject)e.OriginalSource, "");
                // On leaving, the checkbox is hidden again unless it is checked, so selected rows
                // keep their visible box.
                if (ckb_iscddtl != null && ckb_iscddtl.IsChecked != true)
                {
                    ckb_iscddtl.Visibility = Visibility.Hidden;
                }
            }
            catch
            {
            }
        }

        private void Lv_file_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // In Extended mode, a right click selects the clicked item the usual way before the
            // context menu opens.
            lv_file.SelectionMode = SelectionMode.Extended;
        }

        private void Lv_file_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // In Multiple mode, each left click toggles an item in or out of the selection, so
            // several items can be picked without modifier keys.
            lv_file.SelectionMode = SelectionMode.Multiple;
        }

        /// <summary>
        /// リストサイズ変更
        /// </summary>
        private void Lv_file_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // gridView is null in tile layout; it is only used in the list branch below.
            GridView gridView = this.lv_file.View as GridView;
            
            //リストの場合
            if (ViewTypeEnum.list.ToString() == _recycleFileView.FileViewType)
            {
                // 38 px is kept for the checkbox column, and the rest is split 45/20/20/15 percent
                // across the next four columns. Example: width 538 leaves 500, giving 225, 100,
                // 100 and 75. A list narrower than 38 gets 0, and columns after index 4 keep their
                // widths.
                double actualWidth = lv_file.ActualWidth - 38;
                if (actualWidth < 0)
                {
                    actualWidth = 0;
                }
                for (int i = 0; i < gridView.Columns.Count; i++)
                {
                    switch (i)
                    {
                        case 0: 
                            gridView.Columns[0].Width = 38;
                            break;
                        case 1:
                            gridView.Columns[1].Width = actualWidth * 0.45;
                            break;
                        case 2:
                            gridView.Columns[2].Width = actualWidth * 0.20;
                            break;
                        case 3:
                            gridView.Columns[3].Width = actualWidth * 0.20;
                            break;
                        case 4:
                            gridView.Columns[4].Width = actualWidth * 0.15;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// ファイルウイルスチェック
        /// </summary>
        /// <param name="objectNumStr"></param>
        /// <param name="type"></param>
        private void CheckVirus(string objectNumStr,string type)
        {
            try
            {
                // An empty string means no items to check, so no API call is made.
                if (!string.IsNullOrEmpty(objectNumStr))
                {
                    // This blocking call runs on the background task started by InitViewData, so
                    // it doesn't hold up the UI.
                    FileViruscheckStatusResultModel fileViruscheckStatusResultModel = APIFunc.GetFileViruscheckStatus(objectNumStr, type);
                    if (fileViruscheckStatusResultModel != null && fileViruscheckStatusResultModel.file != null && fileViruscheckStatusResultModel.file.Count > 0)
                    {
                        string moreCheckNumStr = "";
                        foreach (FileViruscheckStatus file in fileViruscheckStatusResultModel.file)
                        {
                            //ファイルウイルスチェック処理中
                            if (((int)VirusResultEnum.Checking).ToString().Equals(file.virus_result))
                            {
                                // The items still under check are collected again, in the same
                                // comma-joined form as the input, for the next round.
                                moreCheckNumStr += string.IsNullOrEmpty(moreCheckNumStr) ? file.object_num : ("," + file.object_num);
                            }
                        }
                        //チェック結果
                        if (moreCheckNumStr != objectNumStr)
                        {
                            for (int i = 0; i < _recycleFileView.FileListData.Count; i++)
                            {
                                foreach (FileViruscheckStatus file in fileViruscheckStatusResultModel.file)
                                {
                                    if (file.object_num == _recycleFileView.FileListData[i].object_num)
                                    {
                                        _recycleFileView.FileListData[i].virus_result = file.virus_result;
                                    }
                                }
                            }
                        }
                        //続きをチェックする必要がある場合
                        if (!string.IsNullOrEmpty(moreCheckNumStr))
                        {
                            // Polling waits 5 seconds and then calls itself with the remaining
                            // numbers. It stops when none are still checking, or when the API
                            // returns no result or an empty file list.
                            System.Threading.Thread.Sleep(5000);
                            CheckVirus(moreCheckNumStr, type);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged and stop polling for this scope; list items keep their
                // last known virus status.
                LogUtil.Error(ex);
            }
        }
    }
}
