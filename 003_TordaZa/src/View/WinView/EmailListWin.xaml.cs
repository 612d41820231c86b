/*
 * Shows a paged, sortable list of contact mail addresses fetched from the server and lets the user
 * pick addresses across pages. Paging buttons, the page number box, the page size box and column
 * headers all update _searchCondition and then call InitViewData. InitViewData first copies the
 * current page's check states into MailListSelected, then InitDataList fetches the new page. Each
 * row's selection is restored from MailListSelected or locked by _mailAddedList. MailListSelected
 * is the window's outcome: Cancel empties it, and the select button brings it up to date before
 * closing.
 */
using TordaZa.Model.Parameters;
using TordaZa.Model.WebResult;
using TordaZa.Style.ControlEx;
using TordaZa.Utils;
using TordaZa.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace TordaZa.View.WinView
{
    /// <summary>
    /// EmailListWin.xaml の相互作用ロジック
    /// </summary>
    public partial class EmailListWin : Window
    {
        /// <summary>
        /// Holds the keyword, page number, total pages, page size and sort key and order that
        /// InitDataList sends with every request. The server's reply overwrites the page number and
        /// total pages.
        /// </summary>
        private SearchListCondition _searchCondition;
        /// <summary>
        /// Last sort chosen from a column header. GridViewSortDescriptions reads it to reapply the
        /// sort to the list's local view.
        /// </summary>
        private SortDescription _sortDescription;
        /// <summary>
        /// Header of the last sorted column, kept so that a second click on the same header flips
        /// the direction.
        /// </summary>
        private GridViewColumnHeader _lastHeaderClicked;
        private ListSortDirection _lastDirection;
        /// <summary>
        /// Addresses that are already added. Their rows are shown selected and disabled, and they
        /// are put into MailListSelected whenever their page is shown.
        /// </summary>
        List<string> _mailAddedList = new List<string>();
        /// <summary>
        /// Addresses picked so far across all pages, keyed by mail_address. Each page change merges
        /// the current page's check states into it, so choices survive paging.
        /// </summary>
        public List<string> MailListSelected = new List<string>();
        /// <summary>
        /// Rows of the page shown now. Each fetch replaces it with a new collection, so
        /// lv_MailList.ItemsSource is set again after every fetch.
        /// </summary>
        private ObservableCollection<MailListContent> _mailListData = new ObservableCollection<MailListContent>();
        public EmailListWin(List<string> mailAddedList)
        {
            // Runs before PageLoaded because PageLoaded and the methods it calls use named
            // controls such as com_PageDataCount and wpl_Cover.
            InitializeComponent();
            // Stores the caller's list itself rather than a copy; membership is checked against it
            // on every fetch.
            _mailAddedList = mailAddedList;
            PageLoaded();
        }
        private void PageLoaded()
        {
            try
            {
                // First query: no keyword, page 1, sorted by "type" in descending order. The page
                // size is read later from the combo box.
                _searchCondition.KeyWord = "";
                _searchCondition.CurrentPageNo = 1;
                _searchCondition.TotalPage = 1;
                _searchCondition.SortKey = "type";
                _searchCondition.SortType = "desc";
                InitViewData();
                // Subscribed only after the first InitViewData, so the first fetch comes from here
                // and not from the combo box handler.
                com_PageDataCount.SelectionChanged += Com_PageDataCount_SelectionChanged;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }

        }
        private void InitViewData()
        {
            // Clears the select-all box because the page about to load starts with no bulk
            // selection.
            CkbAll_UnChecked();
            // The page size is the text of the selected ComboBoxItem. A non-numeric item makes
            // int.Parse throw, and the caller's catch handles it.
            _searchCondition.PageRowNum = int.Parse(((ComboBoxItem)com_PageDataCount.SelectedItem).Content.ToString());
            // Saves the outgoing page's choices before InitDataList clears _mailListData. A
            // checked row's address is added once; an unchecked row's address is removed. Example:
            // with "a" checked and "b" unchecked on this page, MailListSelected {b, c} becomes {c,
            // a}.
            if (_mailListData != null && _mailListData.Count > 0)
            {
                foreach (var item in _mailListData)
                {
                    if (item.IsSelected)
                    {
                        if (!MailListSelected.Contains(item.mail_address))
                        {
                            MailListSelected.Add(item.mail_address);
                        }
                    }
                    else
                    {
                        if (MailListSelected.Contains(item.mail_address))
                        {
                            MailListSelected.Remove(item.mail_address);
                        }
                    }
                }
            }
            InitDataList();
        }
        /// <summary>
        /// モーダルレスウィンドウ共通　一覧画面更新処理
        /// </summary>
        private async void InitDataList()
        {
            // A tick count that marks this call. The finally block hides the cover only if no
            // later call has replaced this tag.
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                // Shows the cover over the list while the request runs and tags it with this
                // call's marker.
                wpl_Cover.Tag = tagShow;
                wpl_Cover.Visibility = Visibility.Visible;

                ContactMailListRequestModel contactMailListRequest = new ContactMailListRequestModel{
                    key_word = _searchCondition.KeyWord,
                    rows = _searchCondition.PageRowNum,
                    page = _searchCondition.CurrentPageNo,
                    sidx = _searchCondition.SortKey,
                    sord = _searchCondition.SortType
                };

                // The API call runs on a pool thread so the window stays responsive. After the
                // await the method continues on the UI thread, which is why the controls below can
                // be touched directly.
                ContactMailListResultModel result = await Task.Factory.StartNew(() =>
                {
                    return APIFunc.GetContactMailList(contactMailListRequest);
                });
                // Clears the old page even when the request fails, so stale rows are not left on
                // screen.
                _mailListData.Clear();

                if (result != null)
                {
                    if (result.access_status.success)
                    {
                        if (result.mail_list != null)
                        {
                            // Uses the page number and page count from the server, which may
                            // differ from the ones requested.
                            _searchCondition.CurrentPageNo = result.mail_list.page; 
                            _searchCondition.TotalPage = result.mail_list.total;
                        }

                        this.Dispatcher.Invoke(() =>
                        {
                            PageInfoRefresh();
                        });

                        // _mailListData is replaced only when the server returns rows. Otherwise
                        // it stays as the empty, cleared collection.
                        if (result.mail_list != null && result.mail_list.content != null && result.mail_list.content.Count > 0)
                        {
                            _mailListData =new ObservableCollection<MailListContent>(result.mail_list.content);
                        }
                    }
                    else
                    {
                        // On failure the server's message is shown as a toast with 3000 passed as
                        // the duration. The list stays empty.
                        LocalSetting.ToastMessageShow(result.access_status.message, true, 3000);
                    }
                    // Sets each row's state. Rows already added are locked as selected and
                    // recorded in MailListSelected. Other rows are checked again if they were
                    // picked on an earlier visit to this page.
                    foreach (var item in _mailListData)
                    {
                        if (_mailAddedList.Contains(item.mail_address))
                        {
                            item.IsEnabled = false;
                            item.IsSelected = true;
                            if (!MailListSelected.Contains(item.mail_address))
                            {
                                MailListSelected.Add(item.mail_address);
                            }
                        }
                        else
                        {
                            if (MailListSelected.Contains(item.mail_address))
                            {
                                item.IsSelected = true;
                            }
                        }
                    }
                    // Binding happens only when a result came back. A null result leaves the
                    // cleared collection bound.
                    lv_MailList.ItemsSource = _mailListData;
                }
            }
            catch (Exception ex)
            {
                // Binds whatever collection exists so the list is not left pointing at stale data
                // after an exception.
                lv_MailList.ItemsSource = _mailListData;
                LogUtil.Error(ex);
            }
            finally
            {
                try
                {

                    // Overlapping fetches share one cover. Example: call A tags it T1, and call B
                    // then tags it T2. When A finishes, the tag is T2, not T1, so the cover stays
                    // up. When B finishes, the tags match and the cover is hidden.
                    if (string.IsNullOrEmpty(tagShow) || wpl_Cover.Tag == null || wpl_Cover.Tag.ToString() == tagShow)
                    {
                        wpl_Cover.Visibility = Visibility.Collapsed;
                    }
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// ページ情報の画面更新
        /// </summary>
        private void PageInfoRefresh()
        {
            try
            {
                // Writes the page number into the box, which also replaces any out-of-range value
                // typed there.
                spl_PageInfo.Visibility = Visibility.Visible;
                txt_PageNum.Text = _searchCondition.CurrentPageNo.ToString();

                // Only one of the two page-count labels is shown. The Japanese one is used when
                // the app language equals LanguageEnum.ja, and the English one otherwise.
                if (LanguageEnum.ja.ToString().Equals(LocalSetting.AppLanguage))
                {
                    lab_JaPageCount.Content = _searchCondition.TotalPage;
                    lab_JaPageCount.Visibility = Visibility.Visible;
                    lab_EnPageCount.Visibility = Visibility.Collapsed;
                }
                else
                {
                    lab_EnPageCount.Content = _searchCondition.TotalPage;
                    lab_EnPageCount.Visibility = Visibility.Visible;
                    lab_JaPageCount.Visibility = Visibility.Collapsed;
                }

                //ボタン活性化するかをチェック
                if (_searchCondition.TotalPage == 1)
                {
                    // With a single page, no paging button is enabled.
                    btn_FirstPageButton.IsEnabled = false;
                    btn_PreviousPageButton.IsEnabled = false;
                    btn_NextPageButton.IsEnabled = false;
                    btn_LastPageButton.IsEnabled = false;
                }
                else
                {
                    // Example with 5 pages: on page 1, First and Previous are disabled while Next
                    // and Last are enabled. On page 5 it is the other way round. On page 3 all
                    // four are enabled.
                    if (_searchCondition.CurrentPageNo == 1)
                    {
                        btn_FirstPageButton.IsEnabled = false;
                        btn_PreviousPageButton.IsEnabled = false;
                    }
                    else
                    {
                        btn_FirstPageButton.IsEnabled = true;
                        btn_PreviousPageButton.IsEnabled = true;
                    }

                    if (_searchCondition.CurrentPageNo == _searchCondition.TotalPage)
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
        /// データ表示データを取得
        /// </summary>
        /// <param name="keyWord">キーワード</param>
        private void RefreshData(string keyWord)
        {
            try
            {
                // A new keyword restarts at page 1 because the old page number may be past the end
                // of the new results.
                _searchCondition.KeyWord = keyWord;
                _searchCondition.CurrentPageNo = 1;
                _searchCondition.PageRowNum = int.Parse(((ComboBoxItem)com_PageDataCount.SelectedItem).Content.ToString());
                InitViewData();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        private void ScrollIntoTop()
        {
            try
            {
                Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // Does nothing on an empty list. Errors while scrolling are ignored.
                        if (lv_MailList.Items.Count > 0)
                        {
                            lv_MailList.ScrollIntoView(lv_MailList.Items[0]);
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
        private string GetLangResource(String langKey)
        {
            try
            {
                // FindResource throws when the key is not found. The catch turns that into an
                // empty string, which matches no header text in Sort.
                return FindResource(langKey).ToString();
            }
            catch
            {
                return "";
            }
        }
        #region ページング処理
        /// <summary>
        /// 最初のページのボタンをクリックした場合
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FirstPageButton_Click(object sender, RoutedEventArgs e)
        {
            // Jumps to page 1 and fetches it. Nothing stops a fetch when page 1 is already shown.
            _searchCondition.CurrentPageNo = 1;
            InitViewData();
        }

        /// <summary>
        /// 直近のページボタンをクリックした場合
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PreviousPageButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Goes back only above page 1. On page 1 it just sets the buttons to their
                // first-page state without fetching.
                if (_searchCondition.CurrentPageNo > 1)
                {
                    _searchCondition.CurrentPageNo = _searchCondition.CurrentPageNo - 1;
                    // Shows the new number at once. PageInfoRefresh writes the server's page
                    // number into the box after the fetch.
                    txt_PageNum.Text = _searchCondition.CurrentPageNo.ToString();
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
        /// 表示ページTextbox【Enter】キーのイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_PageNum_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Only the Enter key is handled. Any other key leaves the typed text in place
                // without fetching.
                if (e.Key == System.Windows.Input.Key.Return)
                {
                    if (CommonUtils.IsInt(txt_PageNum.Text.Trim()))
                    {
                        if (int.TryParse(txt_PageNum.Text.Trim(), out int newPageIndex))
                        {
                            // A zero or negative number puts back the current page number, and the
                            // fetch below reloads that same page.
                            if (newPageIndex <= 0)
                            {
                                txt_PageNum.Text = _searchCondition.CurrentPageNo.ToString();
                            }
                            else if( newPageIndex > _searchCondition.TotalPage)
                            {
                                // A number past the end is clamped to the last page. Example: with
                                // 4 pages, typing 9 loads page 4.
                                _searchCondition.CurrentPageNo = _searchCondition.TotalPage;
                            }
                            else
                            {
                                _searchCondition.CurrentPageNo = newPageIndex;
                            }
                        }
                        else
                        {
                            txt_PageNum.Text = _searchCondition.CurrentPageNo.ToString();
                        }
                    }
                    else
                    {
                        txt_PageNum.Text = _searchCondition.CurrentPageNo.ToString();
                    }
                    // Runs for every Enter, including the invalid cases above. In those cases it
                    // reloads the current page, which also saves its check states.
                    InitViewData();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 次のページボタンをクリックした場合
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NextPageButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Goes forward only when a later page exists. On the last page it just sets the
                // buttons to their last-page state.
                if (_searchCondition.CurrentPageNo < _searchCondition.TotalPage)
                {
                    _searchCondition.CurrentPageNo = _searchCondition.CurrentPageNo + 1;
                    txt_PageNum.Text = _searchCondition.CurrentPageNo.ToString();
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
        /// 最後のページボタンをクリックした場合
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LastPageButton_Click(object sender, RoutedEventArgs e)
        {
            // Uses the total page count from the last reply as the page number for the request.
            _searchCondition.CurrentPageNo = _searchCondition.TotalPage;
            InitViewData();
        }

        /// <summary>
        /// 表示データ件数のコンボボックス選択変更時発生イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Com_PageDataCount_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Goes back to page 1 because a larger page size means fewer pages, and the old page
            // number may no longer exist.
            _searchCondition.CurrentPageNo = 1;
            _searchCondition.PageRowNum = int.Parse(((ComboBoxItem)com_PageDataCount.SelectedItem).Content.ToString());
            InitViewData();
        }
        #endregion

        /// <summary>
        /// GridViewColumnHeaderがクリックされて、ソートのイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;
                // Padding headers fill the space to the right of the last column and are not
                // sortable, so clicks on them are ignored.
                if (headerClicked != null && headerClicked.Role != GridViewColumnHeaderRole.Padding)
                {
                    ListSortDirection direction;
                    // A new column always starts ascending. Clicking the same column again flips
                    // the direction. Example: Name asc, Name again desc, then Company asc.
                    if (!ReferenceEquals(headerClicked, _lastHeaderClicked))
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

                    // Sorting needs the header text as a string. Headers with other content, or
                    // blank text, do nothing.
                    string sortBy = headerClicked.Column.Header as String;
                    if (!String.IsNullOrWhiteSpace(sortBy))
                    {
                        Sort(sortBy, direction);

                        if (direction == ListSortDirection.Ascending)
                        {
                            //Down->Up
                            headerClicked.Column.HeaderTemplate = Application.Current.Resources["HeaderTemplateArrowUpTrimming"] as DataTemplate;
                        }
                        else
                        {
                            //Up->Down
                            headerClicked.Column.HeaderTemplate = Application.Current.Resources["HeaderTemplateArrowDownTrimming"] as DataTemplate;
                        }

                        // Remove arrow from previously sorted header
                        if (_lastHeaderClicked != null && !ReferenceEquals(_lastHeaderClicked, headerClicked))
                        {
                            // Resets the old column's header to the plain template so only one
                            // column shows an arrow.
                            _lastHeaderClicked.Column.HeaderTemplate = Application.Current.Resources["HeaderTemplateContent"] as DataTemplate;
                        }

                        // The column and direction are saved only after a sort actually ran, so
                        // the next toggle is based on what is shown.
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
        /// リストの中味を変更
        /// </summary>
        /// <param name="sortBy"></param>
        /// <param name="direction"></param>
        private void Sort(string sortBy, ListSortDirection direction)
        {
            string sortKey = "";
            // Maps the displayed header text, looked up in the current language's resources, to
            // the field name the server sorts by. Text that matches none of them leaves sortKey
            // empty, and the empty key is still sent.
            if (sortBy.Equals(GetLangResource("Email_Address")))
            {
                sortKey = "mail_address";
            }
            else if (sortBy.Equals(GetLangResource("Email_Name")))
            {
                sortKey = "user_name";
            }
            else if (sortBy.Equals(GetLangResource("Email_CompanyName")))
            {
                sortKey = "company_name";
            }
            else if (sortBy.Equals(GetLangResource("Email_PhoneNumber")))
            {
                sortKey = "telphone";
            }
            else if (sortBy.Equals(GetLangResource("Email_Memo")))
            {
                sortKey = "note";
            }
            else if (sortBy.Equals(GetLangResource("Email_CreateTime")))
            {
                sortKey = "created_date";
            }
            else if (sortBy.Equals(GetLangResource("Email_UpdatedTime")))
            {
                sortKey = "updated_date";
            }

            // ItemsSource から ICollectionView を取得
            ICollectionView view = CollectionViewSource.GetDefaultView(lv_MailList.ItemsSource);
            // Removes any local sort from the view so rows keep the order the server returns.
            if (view != null && view.SortDescriptions != null)
            {
                // ソート条件があれば削除
                // 以前の並び変えをすべて解除する
                view.SortDescriptions.Clear();
            }
            // 新しい並び変え条件を作成する
            _sortDescription = new SortDescription(sortKey, direction);
            // The sort is done on the server: the key and "asc" or "desc" go into the search
            // condition, and InitViewData refetches with them.
            _searchCondition.SortKey = sortKey;
            if (direction == ListSortDirection.Ascending)
            {
                _searchCondition.SortType = "asc";
            }
            else
            {
                _searchCondition.SortType = "desc";
            }
            InitViewData(); // ソート時の画面更新
        }
        /// <summary>
        /// Reapplies the saved sort to the list's default view on the client, replacing any sort
        /// descriptions already on it.
        /// </summary>
        private void GridViewSortDescriptions()
        {
            try
            {
                // ItemsSource から ICollectionView を取得
                ICollectionView view = CollectionViewSource.GetDefaultView(lv_MailList.ItemsSource);
                if (view != null && view.SortDescriptions != null)
                {
                    // ソート条件があれば削除
                    // 以前の並び変えをすべて解除する
                    view.SortDescriptions.Clear();
                    // Adds the saved sort only when it has a property name, so an empty sort key
                    // does not add a local sort.
                    if (_sortDescription != null && !string.IsNullOrEmpty(_sortDescription.PropertyName))
                    {
                        view.SortDescriptions.Add(_sortDescription);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// 全選択ボタン未選択
        /// </summary>
        private void CkbAll_UnChecked()
        {
            try
            {
                //メール一覧の全選択ボタンの初期化
                CheckBox ckb_all = CommonUtils.GetChildObject<CheckBox>(lv_MailList, "ckb_all");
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
        /// 【全選択】ボタンのロードイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ckb_all_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A select-all box that is loaded while not every row is selected starts
                // unchecked.
                if (lv_MailList.SelectedItems.Count < lv_MailList.Items.Count)
                {
                    ((CheckBox)sender).IsChecked = false;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 【全選択】ボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ckb_all_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 左チェックボックスの場合
                if (((CheckBox)sender).IsChecked == true)
                {
                    // Checking select-all adds every row of the current page to the ListView
                    // selection, skipping rows already in it.
                    foreach (var item in lv_MailList.Items)
                    {
                        if (!lv_MailList.SelectedItems.Contains(item))
                        {
                            lv_MailList.SelectedItems.Add(item);
                        }
                    }
                }
                else
                {
                    // Unchecking removes only enabled rows, so locked rows of already-added
                    // addresses stay selected. The rows are gathered first because SelectedItems
                    // cannot be changed while it is being enumerated.
                    List<MailListContent> removeList = new List<MailListContent>();
                    foreach (MailListContent item in lv_MailList.SelectedItems)
                    {
                        if (item.IsEnabled)
                        {
                            removeList.Add(item);
                        }
                    }
                    foreach (MailListContent item in removeList)
                    {
                        lv_MailList.SelectedItems.Remove(item);
                        // IsSelected is cleared on each removed row so that InitViewData or the
                        // select button sees it as unpicked.
                        item.IsSelected = false;
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 選択されるメールリストの変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lv_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                lv_MailList.Focus();
                // Reacts only when rows were deselected and none were selected. If not every row
                // is still selected, the select-all box is cleared.
                if (e.AddedItems != null && e.RemovedItems != null
                 && e.AddedItems.Count <= 0 && e.RemovedItems.Count > 0)
                {
                    if (lv_MailList.SelectedItems == null
                        || lv_MailList.SelectedItems.Count == 0
                        || lv_MailList.SelectedItems.Count < lv_MailList.Items.Count)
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
        /// マウス右ボタンで複数を選択
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lv_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right press switches to Extended mode, where Ctrl and Shift clicks pick ranges.
            // The Preview event runs before the ListView handles the press, so that press already
            // uses the new mode.
            lv_MailList.SelectionMode = SelectionMode.Extended;
        }
        /// <summary>
        /// マウス右ボタンで複数を選択しない 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lv_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A left press switches back to Multiple mode, where each click toggles one row.
            lv_MailList.SelectionMode = SelectionMode.Multiple;
        }

        #region ボタンClickイベト
        /// <summary>
        /// 【キャンセル】ボタンイベト
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cancelling empties MailListSelected, including addresses put there on earlier
                // pages or from _mailAddedList, before the window closes.
                MailListSelected.Clear();
                this.Close();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 【選択】ボタンイベト
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_signin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With nothing selected on the current page the window stays open, even if other
                // pages have picks.
                if (lv_MailList.SelectedItems.Count == 0)
                {
                    return;
                }
                // Saves the current page's check states, the same way InitViewData does, so the
                // final MailListSelected includes the page shown now.
                if (_mailListData != null && _mailListData.Count > 0)
                {
                    foreach (var item in _mailListData)
                    {
                        if (item.IsSelected)
                        {
                            if (!MailListSelected.Contains(item.mail_address))
                            {
                                MailListSelected.Add(item.mail_address);
                            }
                        }
                        else
                        {
                            if (MailListSelected.Contains(item.mail_address))
                            {
                                MailListSelected.Remove(item.mail_address);
                            }
                        }
                    }
                }
                this.Close();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        #endregion
    }
}
