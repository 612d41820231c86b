/*
 * Shows a paged, server-sorted list of contact mail addresses in a WPF page and lets the user
 * search, add, edit and delete entries. Every reload goes through InitViewData, which reads the
 * page size from the combo box and calls InitDataList. InitDataList sends the keyword, page, page
 * size and sort settings held in _searchCondition to APIFunc.GetContactMailList on a worker task,
 * writes the returned page number and total back, and rebinds the list. Paging buttons, the
 * page-number box, the page-size combo, the search box and header clicks change _searchCondition
 * first and then trigger that same reload, and the add, edit and delete dialogs reload after they
 * succeed. The header checkbox, selection-mode switching and context-menu setup keep multi-row
 * selection consistent with the rows shown.
 */
using TordaZa.Model.Parameters;
using TordaZa.Model.WebResult;
using TordaZa.Utils;
using TordaZa.View.WinView;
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
using System.Windows.Media;

namespace TordaZa.View.PageView
{
    /// <summary>
    /// EmailPage.xaml 的交互逻辑
    /// </summary>
    public partial class EmailPage : Page
    {
        /// <summary>
        /// Holds the keyword, page number, total pages, page size and sort key and direction that
        /// InitDataList sends to the server; each paging, search and sort action edits it before
        /// reloading, and each successful reply writes the current page and total back into it.
        /// </summary>
        private SearchListCondition _searchCondition;

        /// <summary>
        /// Last sort chosen by a header click, kept so GridViewSortDescriptions can apply it to the
        /// list's default collection view again; until a header is clicked its property name is
        /// empty and nothing is reapplied.
        /// </summary>
        private SortDescription _sortDescription;

        /// <summary>
        /// Header clicked most recently; a second click on the same header flips the direction, and
        /// a click on a different header resets this one's arrow template to the plain one.
        /// </summary>
        private GridViewColumnHeader _lastHeaderClicked;

        /// <summary>
        /// Direction used at the last header click, read only when the same header is clicked
        /// again.
        /// </summary>
        private ListSortDirection _lastDirection;

        #region Constructor

        public EmailPage()
        {
            InitializeComponent();
        }

        #endregion

        #region EventHandler

        /// <summary>
        /// Sets the first query to no keyword, page 1 of 1 and newest created_date first, then runs
        /// the first load.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this._searchCondition.KeyWord = "";
                this._searchCondition.CurrentPageNo = 1;
                this._searchCondition.TotalPage = 1;
                this._searchCondition.SortKey = "created_date";
                this._searchCondition.SortType = "desc";
                InitViewData();
                // The page-size handler is attached only after the first load, so the combo box's
                // initial selection does not start a second reload; after this point each
                // page-size change reloads from page 1.
                this.com_PageDataCount.SelectionChanged += new SelectionChangedEventHandler(this.Com_PageDataCount_SelectionChanged);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 刷新画面数据
        /// </summary>
        private void InitViewData()
        {
            // Shared entry point for every reload; the header checkbox is cleared first because
            // the new rows replace the old ones and arrive unselected.
            CkbAll_UnChecked();

            // The page size is taken from the selected ComboBoxItem's text, so each item's Content
            // must parse as an int: "20" gives 20 rows per request, and any other text throws
            // here.
            this._searchCondition.PageRowNum = int.Parse(((ComboBoxItem)this.com_PageDataCount.SelectedItem).Content.ToString());

            InitDataList();
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        private async void InitDataList()
        {
            // The tick count serves as a tag passed both to ShowWaiting and to the CloseWaiting
            // call in finally, so the two calls refer to the same waiting indicator.
            string tagShow = DateTime.Now.Ticks.ToString();
            // Starts empty; a reply that reports failure, or an exception, binds this empty
            // collection, so the list shows no rows in those cases.
            ObservableCollection<MailListContent> mailListContents = new ObservableCollection<MailListContent>();
            try
            {
                LocalSetting.ShowWaiting(tagShow);
                var contactMailListRequest = new ContactMailListRequestModel()
                {
                    key_word = this._searchCondition.KeyWord,
                    rows = this._searchCondition.PageRowNum,
                    page = this._searchCondition.CurrentPageNo,
                    sidx = this._searchCondition.SortKey,
                    sord = this._searchCondition.SortType
                };
                // The API call runs on a pool thread through Task.Factory.StartNew so the UI
                // thread is not blocked; after the await the method resumes on the UI thread's
                // context, which is why lv_MailList can be assigned directly further down.
                var task = Task.Factory.StartNew<ContactMailListResultModel>(() =>
                {
                    return APIFunc.GetContactMailList(contactMailListRequest);
                });
                await task;
                ContactMailListResultModel mailListResult = task.Result;
                if (mailListResult != null)
                {
                    if (mailListResult.access_status.success)
                    {
                        if (mailListResult.mail_list != null)
                        {
                            // The server's page and total replace the local values, so the pager
                            // shows the page the server actually returned rather than only the one
                            // that was requested.
                            this._searchCondition.CurrentPageNo = mailListResult.mail_list.page;
                            this._searchCondition.TotalPage = mailListResult.mail_list.total;
                        }
                        // Dispatcher.Invoke runs PageInfoRefresh synchronously on the dispatcher
                        // thread; it runs even when mail_list is null, in which case the previous
                        // page numbers are displayed again.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            PageInfoRefresh();
                        }));
                        // Only a non-empty content list replaces the empty collection; a page with
                        // no rows binds the empty one.
                        if (mailListResult.mail_list != null && mailListResult.mail_list.content != null && mailListResult.mail_list.content.Count > 0)
                        {
                            mailListContents = new ObservableCollection<MailListContent>(mailListResult.mail_list.content);
                        }
                    }
                    else
                    {
                        // A reported failure shows the server's message for 3000 ms, and the list
                        // is still rebound below, so it ends up empty.
                        LocalSetting.ToastMessageShow(mailListResult.access_status.message, true, 3000);
                    }
                    this.lv_MailList.ItemsSource = mailListContents;
                }
                else
                {
                    // A null reply is reported as a network failure, and the list keeps the rows
                    // it already had.
                    LocalSetting.ToastMessageShow(GetLangResource("Msg_NetworkUnConnected"), true, 3000);
                }          
            }
            catch (Exception ex)
            {
                // Any exception binds the empty collection before the error is logged.
                this.lv_MailList.ItemsSource = mailListContents;
                LogUtil.Error(ex);
            }
            finally
            {
                LocalSetting.CloseWaiting(tagShow);
            }
        }

        /// <summary>
        /// 刷新分页区域
        /// </summary>
        private void PageInfoRefresh()
        {
            // Rebuilds the pager from _searchCondition; for the Japanese language setting the
            // total goes to lab_JaPageCount, for any other language to lab_EnPageCount, and the
            // other label is collapsed.
            try
            {
                this.spl_PageInfo.Visibility = Visibility.Visible;
                this.txt_PageNum.Text = this._searchCondition.CurrentPageNo.ToString();

                if (LanguageEnum.ja.ToString().Equals(LocalSetting.AppLanguage))
                {
                    this.lab_JaPageCount.Content = this._searchCondition.TotalPage;
                    this.lab_JaPageCount.Visibility = Visibility.Visible;
                    this.lab_EnPageCount.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.lab_EnPageCount.Content = this._searchCondition.TotalPage;
                    this.lab_EnPageCount.Visibility = Visibility.Visible;
                    this.lab_JaPageCount.Visibility = Visibility.Collapsed;
                }

                // With a single page all four buttons are disabled; otherwise first and previous
                // are off only on page 1, and next and last only on the last page. Example: page 1
                // of 3 disables first and previous and enables next and last, and page 3 of 3 does
                // the reverse.
                if (this._searchCondition.TotalPage == 1)
                {
                    this.btn_FirstPageButton.IsEnabled = false;
                    this.btn_PreviousPageButton.IsEnabled = false;
                    this.btn_NextPageButton.IsEnabled = false;
                    this.btn_LastPageButton.IsEnabled = false;
                }
                else
                {
                    if (this._searchCondition.CurrentPageNo == 1)
                    {
                        this.btn_FirstPageButton.IsEnabled = false;
                        this.btn_PreviousPageButton.IsEnabled = false;
                    }
                    else
                    {
                        this.btn_FirstPageButton.IsEnabled = true;
                        this.btn_PreviousPageButton.IsEnabled = true;
                    }
                    if (this._searchCondition.CurrentPageNo == this._searchCondition.TotalPage)
                    {
                        this.btn_NextPageButton.IsEnabled = false;
                        this.btn_LastPageButton.IsEnabled = false;
                    }
                    else
                    {
                        this.btn_NextPageButton.IsEnabled = true;
                        this.btn_LastPageButton.IsEnabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Starts a new search: stores the keyword and returns to page 1, since the old page number
        /// may not exist in the new result. The page size is read here and read again by
        /// InitViewData before the load.
        /// </summary>
        private void RefreshData(string keyWord)
        {
            try
            {
                this._searchCondition.KeyWord = keyWord;
                this._searchCondition.CurrentPageNo = 1;
                this._searchCondition.PageRowNum = int.Parse(((ComboBoxItem)this.com_PageDataCount.SelectedItem).Content.ToString());
                InitViewData();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 滚动到顶部
        /// </summary>
        private void ScrollIntoTop()
        {
            // Scrolls the first row into view on the dispatcher thread; with an empty list it does
            // nothing, and exceptions from both the outer and inner blocks are discarded.
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        if (this.lv_MailList.Items.Count > 0)
                        {
                            this.lv_MailList.ScrollIntoView(this.lv_MailList.Items[0]);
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
        /// Looks up a localized string by resource key through the page's resource chain;
        /// FindResource throws when the key is missing, and this method returns an empty string in
        /// that case so callers still receive a string.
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

        #region Context Menu

        /// <summary>
        /// Routes context-menu clicks by the MenuItem's Name, so the menu item names must match
        /// these case labels exactly; AddCommand and ListViewAddCommand both open the add dialog,
        /// and unmatched names do nothing.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string key = ((MenuItem)sender).Name.ToString();
                switch (key)
                {
                    case "AddCommand":
                        AddClick(null);
                        break;
                    case "ListViewAddCommand":
                        AddClick(null);
                        break;
                    case "EditCommand":
                        EditClick(null);
                        break;
                    case "DeleteCommand":
                        DeleteClick(null);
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
        /// 添加操作
        /// </summary>
        /// <param name="para"></param>
        private void AddClick(object para)
        {
            // Opens the editor window modally over the main window with a new, empty
            // MailListContent and the value 1, while EditClick passes the selected row and 2.
            // ShowDialog blocks until the window closes, and only a BlnResult of true shows the
            // saved toast and reloads the current page.
            try
            {
                EmailInfoWin emailInfoWin = new EmailInfoWin(new MailListContent(), 1)
                {
                    ShowInTaskbar = true,
                    Owner = LocalSetting.MainWind
                };
                emailInfoWin.ShowDialog();
                if (emailInfoWin.BlnResult)
                {
                    LocalSetting.ToastMessageShow(GetLangResource("Msg_Saved"), false, 3000);
                    InitViewData();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 编辑操作
        /// </summary>
        /// <param name="para"></param>
        private void EditClick(object para)
        {
            try
            {
                // SelectedItem is the first selected row, so when several rows are selected only
                // that one is edited; nothing happens when no row is selected.
                // ListViewItem_ContextMenuOpening disables Edit unless exactly one row is
                // selected.
                MailListContent content = this.lv_MailList.SelectedItem as MailListContent;
                if (content != null)
                {
                    EmailInfoWin emailEditWin = new EmailInfoWin(content, 2)
                    {
                        ShowInTaskbar = true,
                        Owner = LocalSetting.MainWind
                    };
                    emailEditWin.ShowDialog();
                    if (emailEditWin.BlnResult)
                    {
                        LocalSetting.ToastMessageShow(GetLangResource("Msg_Saved"), false, 3000);
                        InitViewData();
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 删除操作
        /// </summary>
        /// <param name="para"></param>
        private void DeleteClick(object para)
        {
            try
            {
                // A DeleteWin confirmation opens only when at least one row is selected;
                // DialogResult is a nullable bool, so closing the dialog without a choice leaves
                // it null and counts as no.
                if (this.lv_MailList.SelectedItems != null && this.lv_MailList.SelectedItems.Count > 0)
                {
                    DeleteWin deleteWin = new DeleteWin("MailDelete")
                    {
                        Owner = LocalSetting.MainWind
                    };
                    deleteWin.ShowDialog();
                    if (deleteWin.DialogResult == true)
                    {
                        DeleteItem();
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Deletes every selected row in one request keyed by mail address; the selection is read
        /// again here, after the confirmation dialog has closed.
        /// </summary>
        private async void DeleteItem()
        {
            string tagShow = DateTime.Now.Ticks.ToString();
            try
            {
                LocalSetting.ShowWaiting(tagShow);
                if (this.lv_MailList.SelectedItems != null && this.lv_MailList.SelectedItems.Count > 0)
                {
                    // Each selected row adds its mail_address, so three selected rows send an
                    // array of three addresses.
                    List<string> mailAddress = new List<string>();
                    foreach (MailListContent content in this.lv_MailList.SelectedItems)
                    {
                        mailAddress.Add(content.mail_address);
                    }
                    var contactMailDeleteModel = new ContactMailDeleteRequestModel()
                    {
                        mail_address = mailAddress.ToArray()
                    };
                    // As in InitDataList, the call runs on a pool thread and the method resumes on
                    // the UI thread after the await.
                    var task = Task.Factory.StartNew<ResultAccessStatus>(() =>
                    {
                        return APIFunc.DeleteContactMail(contactMailDeleteModel);
                    });
                    await task;
                    ResultAccessStatus deleteResult = task.Result;
                    if (deleteResult != null && deleteResult.access_status != null)
                    {
                        // Success shows the deleted toast and reloads the page. A failure with a
                        // non-blank message shows that message and returns without reloading, and
                        // a failure with a blank message also ends without a reload. A reply
                        // without access_status reloads the page.
                        if (deleteResult.access_status.success)
                        {
                            LocalSetting.ToastMessageShow(GetLangResource("Msg_Deleted"), false, 3000);
                            InitViewData();
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(deleteResult.access_status.message))
                            {
                                LocalSetting.ToastMessageShow(deleteResult.access_status.message, true, 3000);
                                return;
                            }
                        }
                    }
                    else
                    {
                        InitViewData();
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

        #region ButtonEvent

        /// <summary>
        /// 单击首页按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FirstPageButton_Click(object sender, RoutedEventArgs e)
        {
            // Jumps to page 1 and reloads; PageInfoRefresh disables this button when page 1 is
            // already shown.
            this._searchCondition.CurrentPageNo = 1;
            InitViewData();
        }

        /// <summary>
        /// 单击上一页按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PreviousPageButton_Click(object sender, RoutedEventArgs e)
        {
            // Above page 1 this steps back one page and writes the new number into the box before
            // the reload, so the box shows the target page while the load runs. On page 1 it only
            // sets the buttons to their first-page states.
            try
            {
                if (this._searchCondition.CurrentPageNo > 1)
                {
                    this._searchCondition.CurrentPageNo = this._searchCondition.CurrentPageNo - 1;
                    this.txt_PageNum.Text = this._searchCondition.CurrentPageNo.ToString();
                    InitViewData();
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
        /// Enter commits the typed page number. Non-integer text and values of 0 or less restore
        /// the box to the current page, and values above the total are clamped to the last page.
        /// Example with TotalPage 5: "3" loads page 3, "9" loads page 5, and "0" reloads the page
        /// already shown. Every case ends in a reload, even when the page did not change.
        /// </summary>
        private void Txt_PageNum_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    // CommonUtils.IsInt screens the text first; TryParse then produces the number,
                    // and when TryParse fails the box is restored in the same way.
                    if (CommonUtils.IsInt(this.txt_PageNum.Text.Trim()))
                    {
                        int pageNo;
                        if (int.TryParse(this.txt_PageNum.Text.Trim(), out pageNo))
                        {
                            if (pageNo <= 0)
                            {
                                this.txt_PageNum.Text = this._searchCondition.CurrentPageNo.ToString();
                            }
                            else if (pageNo > this._searchCondition.TotalPage)
                            {
                                this._searchCondition.CurrentPageNo = this._searchCondition.TotalPage;
                            }
                            else
                            {
                                this._searchCondition.CurrentPageNo = pageNo;
                            }
                        }
                        else
                        {
                            this.txt_PageNum.Text = this._searchCondition.CurrentPageNo.ToString();
                        }
                    }
                    else
                    {
                        this.txt_PageNum.Text = this._searchCondition.CurrentPageNo.ToString();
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
        /// 单击下一页按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NextPageButton_Click(object sender, RoutedEventArgs e)
        {
            // Below the last page this steps forward one page and updates the box before the
            // reload. On the last page it only sets the buttons to their last-page states.
            try
            {
                if (this._searchCondition.CurrentPageNo < this._searchCondition.TotalPage)
                {
                    this._searchCondition.CurrentPageNo = this._searchCondition.CurrentPageNo + 1;
                    this.txt_PageNum.Text = this._searchCondition.CurrentPageNo.ToString();
                    InitViewData();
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
        /// 单击末页按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LastPageButton_Click(object sender, RoutedEventArgs e)
        {
            // Jumps to the total page count the server last reported and reloads.
            this._searchCondition.CurrentPageNo = this._searchCondition.TotalPage;
            InitViewData();
        }

        /// <summary>
        /// 每页显示条数改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Com_PageDataCount_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A new page size changes how many pages exist, so the view returns to page 1. For
            // example, 120 rows on page 4 at 10 rows per page would have no page 4 at 50 rows per
            // page, where there are only 3 pages.
            this._searchCondition.CurrentPageNo = 1;
            this._searchCondition.PageRowNum = int.Parse(((ComboBoxItem)this.com_PageDataCount.SelectedItem).Content.ToString());
            InitViewData();
        }
        #endregion

        #region Search

        /// <summary>
        /// The clear button is enabled and its icon shown only while the box holds text; both
        /// branches set the same border brush, and typing alone does not start a search.
        /// </summary>
        private void Txt_search_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!String.IsNullOrEmpty(this.txt_search.Text))
                {
                    btn_clear.IsEnabled = true;
                    btn_clear.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFDDDDDD"));
                    this.img_clearImg.Visibility = Visibility.Visible;
                }
                else
                {
                    btn_clear.IsEnabled = false;
                    btn_clear.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFDDDDDD"));
                    this.img_clearImg.Visibility = Visibility.Hidden;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Enter in the search box runs the same search as the search button, using the current
        /// text.
        /// </summary>
        private void Txt_search_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    RefreshData(this.txt_search.Text.ToString());
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Emptying the text raises TextChanged, which disables the clear button; the list keeps
        /// the last searched keyword until another search runs.
        /// </summary>
        private void Btn_clear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.txt_search.Text = "";
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// Searches with the current text, starting from page 1.
        /// </summary>
        private void Btn_search_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RefreshData(this.txt_search.Text.ToString());
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        #endregion

        #region ListView Grid

        /// <summary>
        /// GridView点击Header排序
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            // The Padding role marks the filler header to the right of the last column, and clicks
            // on it are ignored. Repeated clicks on one header alternate ascending and descending,
            // and a click on a different header starts at ascending.
            try
            {
                GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;
                if (header != null && header.Role != GridViewColumnHeaderRole.Padding)
                {
                    ListSortDirection direction;
                    // 判断是否是同一个header，不是的话默认是按升序来排序
                    if (header != this._lastHeaderClicked)
                    {
                        direction = ListSortDirection.Ascending;
                    }
                    else
                    {
                        // 采用与上一次相反的排列顺序
                        if (this._lastDirection == ListSortDirection.Ascending)
                        {
                            direction = ListSortDirection.Descending;
                        }
                        else
                        {
                            direction = ListSortDirection.Ascending;
                        }
                    }

                    // Header content must be a plain string; headers with any other content are
                    // skipped and leave the arrow and toggle state unchanged.
                    string sortBy = header.Column.Header as string;
                    if (!string.IsNullOrWhiteSpace(sortBy))
                    {
                        Sort(sortBy, direction);
                        if (direction == ListSortDirection.Ascending)
                        {
                            // The arrow templates come from application resources; Sort has
                            // already started the reload before the template is swapped.
                            header.Column.HeaderTemplate = Application.Current.Resources["HeaderTemplateArrowUpTrimming"] as DataTemplate;
                        }
                        else
                        {
                            header.Column.HeaderTemplate = Application.Current.Resources["HeaderTemplateArrowDownTrimming"] as DataTemplate;
                        }
                        // 根据新的Header更新上一次Header的模板
                        if (this._lastHeaderClicked != null && this._lastHeaderClicked != header)
                        {
                            this._lastHeaderClicked.Column.HeaderTemplate =
                              Application.Current.Resources["HeaderTemplateContent"] as DataTemplate;
                        }

                        // The header and direction are recorded only after a sort has run, so
                        // skipped headers do not affect the next toggle.
                        this._lastHeaderClicked = header;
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
        /// Maps the header's displayed text back to a server field name by comparing it with the
        /// same localized resources, so the mapping follows the current language; text that matches
        /// none of them leaves columnName empty. It then clears the client-side sort, records the
        /// choice, sets the server sort and reloads.
        /// </summary>
        private void Sort(string sortBy, ListSortDirection direction)
        {
            string columnName = "";
            if (sortBy.Equals(GetLangResource("Email_Address")))
            {
                columnName = "mail_address";
            }
            else if (sortBy.Equals(GetLangResource("Email_Name")))
            {
                columnName = "user_name";
            }
            else if (sortBy.Equals(GetLangResource("Email_CompanyName")))
            {
                columnName = "company_name";
            }
            else if (sortBy.Equals(GetLangResource("Email_PhoneNumber")))
            {
                columnName = "telphone";
            }
            else if (sortBy.Equals(GetLangResource("Email_Memo")))
            {
                columnName = "note";
            }
            else if (sortBy.Equals(GetLangResource("Email_CreateTime")))
            {
                columnName = "created_date";
            }
            else if (sortBy.Equals(GetLangResource("Email_UpdatedTime")))
            {
                columnName = "updated_date";
            }

            // Client-side SortDescriptions are cleared so the view shows rows in the order the
            // server returns them.
            ICollectionView dataView = CollectionViewSource.GetDefaultView(this.lv_MailList.ItemsSource);
            if (dataView != null && dataView.SortDescriptions != null)
            {
                dataView.SortDescriptions.Clear();
            }
            // Stored for GridViewSortDescriptions; it is not added to the view here.
            this._sortDescription = new SortDescription(columnName, direction);
            // 服务器端排序
            this._searchCondition.SortKey = columnName;
            // The server's sort type is given as the strings "asc" or "desc".
            if (direction == ListSortDirection.Ascending)
            {
                this._searchCondition.SortType = "asc";
            }
            else
            {
                this._searchCondition.SortType = "desc";
            }
            // The reload keeps the current page number, so the rows shown are that page under the
            // new order.
            InitViewData();
        }

        /// <summary>
        /// 将grid重新按之前点击的sort描述排序
        /// </summary>
        private void GridViewSortDescriptions()
        {
            // Reapplies _sortDescription to the list's default view after clearing it, so at most
            // one sort is active; before any header click the property name is empty and nothing
            // is added.
            try
            {
                ICollectionView dataView = CollectionViewSource.GetDefaultView(this.lv_MailList.ItemsSource);
                if (dataView != null && dataView.SortDescriptions != null)
                {
                    dataView.SortDescriptions.Clear();
                    if (!string.IsNullOrEmpty(this._sortDescription.PropertyName))
                    {
                        dataView.SortDescriptions.Add(this._sortDescription);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// The header checkbox is looked up by the name "ckb_all" inside lv_MailList through
        /// CommonUtils.GetChildObject; when it is not found nothing changes.
        /// </summary>
        private void CkbAll_UnChecked()
        {
            try
            {
                CheckBox ckb = CommonUtils.GetChildObject<CheckBox>(this.lv_MailList, "ckb_all");
                if (ckb != null)
                {
                    ckb.IsChecked = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 加载时若列表不是全选状态则总复选框取消选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ckb_all_Loaded(object sender, RoutedEventArgs e)
        {
            // When the header checkbox loads, it is unchecked if fewer rows are selected than
            // exist, for example 3 of 10; with every row selected, or with an empty list, its
            // state is left alone.
            try
            {
                if (this.lv_MailList.SelectedItems.Count < this.lv_MailList.Items.Count)
                {
                    ((CheckBox)sender).IsChecked = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 复选框全选或者取消全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ckb_all_Click(object sender, RoutedEventArgs e)
        {
            // Checking adds each row not yet selected, and the Contains test keeps rows that are
            // already selected from being added twice; unchecking clears the whole selection.
            try
            {
                if (((CheckBox)sender).IsChecked == true)
                {
                    foreach (object item in this.lv_MailList.Items)
                    {
                        if (!this.lv_MailList.SelectedItems.Contains(item))
                        {
                            this.lv_MailList.SelectedItems.Add(item);
                        }
                    }
                }
                else
                {
                    this.lv_MailList.SelectedItems.Clear();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 鼠标左右键单击选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lv_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Focus moves to the list on every selection change. Only a pure deselection, with
            // rows removed and none added, unchecks the header checkbox when not all rows remain
            // selected; deselecting one row out of 10 selected unchecks it, and adding selections
            // never checks it.
            try
            {
                this.lv_MailList.Focus();
                if (e.AddedItems != null && e.RemovedItems != null && e.AddedItems.Count <= 0 && e.RemovedItems.Count > 0)
                {
                    if (this.lv_MailList.SelectedItems == null || this.lv_MailList.SelectedItems.Count == 0
                        || this.lv_MailList.SelectedItems.Count < this.lv_MailList.Items.Count)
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
        /// 鼠标右键单击预览事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lv_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            //设置为不可连续选择，始终选中最新单个
            this.lv_MailList.SelectionMode = SelectionMode.Extended;
        }

        /// <summary>
        /// 鼠标左键单击预览事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lv_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //设置为可连续选择
            this.lv_MailList.SelectionMode = SelectionMode.Multiple;
        }

        /// <summary>
        /// 右键点击listview空白区域取消所有选中状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lv_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // An OriginalSource of ScrollViewer means the right-click landed on the list's empty
            // area rather than on a row, so the selection and the header checkbox are cleared.
            try
            {
                if (e.OriginalSource is ScrollViewer)
                {
                    this.lv_MailList.SelectedItems.Clear();
                    CkbAll_UnChecked();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// listview行对应的右键菜单设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListViewItem_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Adjusts the shared "FileContextMenu" resource just before it opens. With exactly one
            // row selected every item is shown and enabled; with any other count Edit is shown
            // disabled at 0.4 opacity and the other items are enabled. Each entry in menu.Items is
            // cast to MenuItem, so the menu must hold only MenuItem entries.
            try
            {
                System.Windows.Controls.ContextMenu menu = this.Resources["FileContextMenu"] as System.Windows.Controls.ContextMenu;
                if (this.lv_MailList.SelectedItems != null)
                {
                    if (this.lv_MailList.SelectedItems.Count == 1)
                    {
                        foreach (MenuItem item in menu.Items)
                        {
                            item.Visibility = Visibility.Visible;
                            item.IsEnabled = true;
                            item.Opacity = 1;
                        }
                    }
                    else
                    {
                        foreach (MenuItem item in menu.Items)
                        {
                            if ("EditCommand" == item.Name)
                            {
                                item.Visibility = Visibility.Visible;
                                item.IsEnabled = false;
                                item.Opacity = 0.4;
                            }
                            else
                            {
                                item.Visibility = Visibility.Visible;
                                item.IsEnabled = true;
                                item.Opacity = 1;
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
        /// 统一设置ListView中GridView中每列宽度比例(如：15%)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lv_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Column 0 gets a fixed 38 units, and the remaining width is split 20, 12, 12, 12, 12,
            // 16 and 16 percent over columns 1 to 7, which adds up to 100 percent. For example, an
            // ActualWidth of 538 leaves 500: column 1 gets 100, columns 2 to 5 get 60 each, and
            // columns 6 and 7 get 80 each. Columns after index 7 keep their widths.
            try
            {
                GridView grid = this.lv_MailList.View as GridView;
                double totalWidth = this.lv_MailList.ActualWidth - 38;
                // A list narrower than 38 units would give negative widths, so the remainder is
                // held at 0.
                if (totalWidth < 0)
                {
                    totalWidth = 0;
                }
                for (int i = 0; i < grid.Columns.Count; i++)
                {
                    switch (i)
                    {
                        case 0:
                            grid.Columns[i].Width = 38;
                            break;
                        case 1:
                            grid.Columns[i].Width = totalWidth * 0.2;
                            break;
                        case 2:
                            grid.Columns[i].Width = totalWidth * 0.12;
                            break;
                        case 3:
                            grid.Columns[i].Width = totalWidth * 0.12;
                            break;
                        case 4:
                            grid.Columns[i].Width = totalWidth * 0.12;
                            break;
                        case 5:
                            grid.Columns[i].Width = totalWidth * 0.12;
                            break;
                        case 6:
                            grid.Columns[i].Width = totalWidth * 0.16;
                            break;
                        case 7:
                            grid.Columns[i].Width = totalWidth * 0.16;
                            break;
                        default:
                            break;
                    }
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
