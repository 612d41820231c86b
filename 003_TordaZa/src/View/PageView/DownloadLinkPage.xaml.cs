/*
 * Shows a paged list of download links that the server sorts, and lets the user page through it,
 * search it, sort it by column, edit or delete entries, copy a link or show it as a QR code. Every
 * reload goes through InitViewData, which reads the page size from the combo box and calls
 * InitDataList. InitDataList sends the shared _searchCondition (keyword, page, rows, sort key and
 * order) to the API on a worker thread, then fills the list and updates the pager. Paging, search,
 * sort, edit and delete handlers first change _searchCondition and then call InitViewData, so its
 * fields must be set before each reload. Which columns show, and how wide they are, depends on the
 * logged-in user level.
 */
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json;
using NLog;
using TordaZa.Model.Parameters;
using TordaZa.Model.WebResult;
using TordaZa.Style.ControlEx;
using TordaZa.Utils;
using TordaZa.View.WinView;
using TordaZa.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using static TordaZa.Utils.CommonUtils;

namespace TordaZa.View.PageView
{
    /// <summary>
    /// DownloadLinkPage.xaml 的交互逻辑
    /// </summary>
	public partial class DownloadLinkPage : Page
	{
		#region 定义
		/// <summary>
		/// Shared query state: handlers write keyword, page, page size or sort here before a
		/// reload, and InitDataList writes the server's page and total back into it.
		/// </summary>
		private SearchListCondition _searchCondition;
		/// <summary>
		/// Last sort built by Sort; GridViewSortDescriptions applies it to the list's local view.
		/// </summary>
		private SortDescription _sortDescription;
		/// <summary>
		/// Header clicked last; a second click on the same header flips the direction, and its
		/// arrow template is reset when a different header is clicked.
		/// </summary>
		private GridViewColumnHeader _lastHeaderClicked = null;
		// 排序方向
		private ListSortDirection _lastDirection = ListSortDirection.Ascending;
		#endregion

		#region 初始加载
		public DownloadLinkPage()
		{
			InitializeComponent();
			
			// For the User and CustomUser levels the first column is dropped, so Lv_SizeChanged
			// lays out six columns for them; any error here, such as missing login info, is
			// swallowed and no column is removed.
			try
			{
				// 非管理员画面不展示
				if ((int)UserLevelEnum.User == LocalSetting.LoginUserInfo.user_level || (int)UserLevelEnum.CustomUser == LocalSetting.LoginUserInfo.user_level)
				{
					// MailSender
					 grid_DownloadLink.Columns.RemoveAt(0);
				}
			}
			catch
			{

			}
		}

		/// <summary>
		/// Sets the default query (no keyword, page 1, newest created_date first) and loads the
		/// first page; the page-size handler is attached only afterwards, so selection changes made
		/// before that do not start another load.
		/// </summary>
		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{

				_searchCondition.KeyWord = "";
				_searchCondition.CurrentPageNo = 1;
				_searchCondition.TotalPage = 1;
				_searchCondition.SortKey = "created_date";
				_searchCondition.SortType = "desc";

				// 一览初始化
				InitViewData();

				// 页件显示件数改变
				com_PageDataCount.SelectionChanged += Com_PageDataCount_SelectionChanged;
			}
			catch (Exception ex)
			{
				LogUtil.Error(ex);
			}
		}
		#endregion

		#region 刷新一览 
		/// <summary>
		/// 刷新一览数据
		/// </summary>
		private void InitViewData()
		{
			// 取得页件显示件数
			_searchCondition.PageRowNum = int.Parse(((ComboBoxItem)com_PageDataCount.SelectedItem).Content.ToString());

			// 刷新数据列表
			InitDataList();
		}

		/// <summary>
		/// 刷新数据列表
		/// </summary>
		private async void InitDataList()
		{
			// The tick count is a key that pairs this ShowWaiting with the CloseWaiting in
			// finally.
			string tagShow = DateTime.Now.Ticks.ToString();
			// Starts empty so that a failed or empty response clears the list rather than leaving
			// the old rows.
			ObservableCollection<DownloadLinkListContent> downloadLinkListContents = new ObservableCollection<DownloadLinkListContent>();
			try
			{
				LocalSetting.ShowWaiting(tagShow);

				// 请求参数设定
				DownloadLinkListRequestModel downloadLinkListRequestModel = new DownloadLinkListRequestModel()
				{
					domain = "",
					key_word = _searchCondition.KeyWord,
					rows = _searchCondition.PageRowNum,
					page = _searchCondition.CurrentPageNo,
					sidx = _searchCondition.SortKey,
					sord = _searchCondition.SortType
				};

				// DownloadLink一览取得
				DownloadLinkListResultModel downloadLinkListResult = await Task.Factory.StartNew(() =>
				 {
					 // The API call runs on a worker thread; the await resumes on the UI thread,
					 // which the later ItemsSource assignment and control updates need.
					 return APIFunc.GetDownloadLinkListInfo(downloadLinkListRequestModel);
				 });

				// 结果不为空的场合
				if (downloadLinkListResult != null)
				{
					// 执行结果成功的场合
					if (downloadLinkListResult.access_status.success)
					{
						if (downloadLinkListResult.dwlinklist != null)
						{
							// The server's page and total replace the local values; TotalPage is
							// then used as the page count by PageInfoRefresh, the page text box
							// and the Next and Last handlers.
							_searchCondition.CurrentPageNo = downloadLinkListResult.dwlinklist.page;
							_searchCondition.TotalPage = downloadLinkListResult.dwlinklist.total;
						}

						// 刷新页件
						this.Dispatcher.Invoke(new Action(() =>
							{
								// 页件刷新
								PageInfoRefresh();
							}));

						// DownloadLink一览数据
						if (downloadLinkListResult.dwlinklist != null &&
							downloadLinkListResult.dwlinklist.content != null &&
							downloadLinkListResult.dwlinklist.content.Count > 0)
						{
							// Rows are copied into a new ObservableCollection bound to the list.
							downloadLinkListContents = new ObservableCollection<DownloadLinkListContent>(downloadLinkListResult.dwlinklist.content);
						}
					}
					else
					{
						// On a server error the message is shown as an error toast and the list is
						// still set, to the empty collection.
						LocalSetting.ToastMessageShow(downloadLinkListResult.access_status.message, true, 3000);
					}

					// 显示数据赋值
					lv_downloadink.ItemsSource = downloadLinkListContents;
				}
				else
				{
					// A null result is shown as a network error; ItemsSource is not touched in
					// this branch, so the previous rows stay on screen.
					LocalSetting.ToastMessageShow(GetLangResource("Msg_NetworkUnConnected"),true, 3000);
				}
			}
			catch (Exception ex)
			{
				// On any exception the list is cleared with the empty collection before the error
				// is logged.
				lv_downloadink.ItemsSource = downloadLinkListContents;
				LogUtil.Error(ex);
			}
			finally
			{
				LocalSetting.CloseWaiting(tagShow);
			}
		}

		/// <summary>
		/// 页件刷新
		/// </summary>
		private void PageInfoRefresh()
		{
			try
			{
				// 页件显示
				spl_PageInfo.Visibility = Visibility.Visible;

				// 当前页数
				txt_PageNum.Text = _searchCondition.CurrentPageNo.ToString();

				// 总页数
				if (LanguageEnum.ja.ToString().Equals(LocalSetting.AppLanguage))
				{
					// Only one of the two page-count labels is visible, picked by whether the app
					// language is ja.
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

				// 总页数等于首页的场合
				if (_searchCondition.TotalPage == 1)
				{
					// 第一页
					btn_FirstPageButton.IsEnabled = false;
					btn_PreviousPageButton.IsEnabled = false;
					// 最终页
					btn_NextPageButton.IsEnabled = false;
					btn_LastPageButton.IsEnabled = false;
				}
				else
				{
					// 当前页数等于首页的场合
					if (_searchCondition.CurrentPageNo == 1)
					{
						// 第一页
						btn_FirstPageButton.IsEnabled = false;
						// Examples: page 1 of 5 disables First and Previous and enables Next and
						// Last; page 5 of 5 does the reverse; page 3 of 5 enables all four; a
						// single page disables all four in the branch above.
						btn_PreviousPageButton.IsEnabled = false;
					}
					else
					{
						// 第一页
						btn_FirstPageButton.IsEnabled = true;
						btn_PreviousPageButton.IsEnabled = true;
					}

					// 当前页数等于总页数的场合
					if (_searchCondition.CurrentPageNo == _searchCondition.TotalPage)
					{
						// 最终页
						btn_NextPageButton.IsEnabled = false;
						btn_LastPageButton.IsEnabled = false;
					}
					else
					{
						// 最终页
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
		/// 重新取得数据
		/// </summary>
		private void RefreshData(string keyWord)
		{
			// Used by search: a new keyword always restarts at page 1, while the current sort key
			// and order are kept.
			try
			{
				// 页数初始化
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

		/// <summary>
		/// 滚动画面滚动到顶端
		/// </summary>
		private void ScrollIntoTop()
		{
			try
			{
				// The scroll is run through the dispatcher so the method can be called from
				// another thread; errors during the scroll are ignored.
				this.Dispatcher.Invoke(new Action(() =>
				{
					try
					{
						// 大于0的场合
						if (lv_downloadink.Items.Count > 0)
						{
							lv_downloadink.ScrollIntoView(lv_downloadink.Items[0]);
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
		/// 从资源文件里获取关键字对应的语言
		/// </summary>
		/// <param name="langKey"></param>
		/// <returns></returns>
		private string GetLangResource(string langKey)
		{
			try
			{
				// FindResource throws when the key is missing, so an unknown key gives an empty
				// string; in Sort a non-blank header then never matches that key.
				return this.FindResource(langKey).ToString();
			}
			catch
			{
				return "";
			}
		}
		#endregion

		#region 右键菜单
		/// <summary>
		/// 右键菜单的Click事件
		/// </summary>
		private void MenuItem_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The menu item's Name picks the action; any other name does nothing.
				switch ((sender as MenuItem).Name.ToString())
				{
					case "EditCommand":
						EditClick(null);
						break;
					case "DeleteCommand":
						DeleteClick(null);
						break;
				}
			}
			catch (Exception ex)
			{
				LogUtil.Error(ex);
			}
		}

		/// <summary>
		/// 编辑
		/// </summary>
		private async void EditClick(object para)
		{
			string tagShow = DateTime.Now.Ticks.ToString();
			try
			{
				// 选中数据有效的场合
				if (lv_downloadink.SelectedItems != null && lv_downloadink.SelectedItems.Count > 0)
				{
					// Nothing happens without a selection; with several rows selected,
					// SelectedItem (the first one selected) is the row edited.
					LocalSetting.ShowWaiting(tagShow);
					// 取得基本信息
					DownloadLinkListContent dwlinklist = lv_downloadink.SelectedItem as DownloadLinkListContent;
					DownloadLinkInfoResultModel downloadLinkInfoResult = await Task.Factory.StartNew(() =>
					{
						return APIFunc.GetDownloadLinkInfo(dwlinklist.download_link_num);
					});

					// 结果不为空的场合
					if (downloadLinkInfoResult != null)
					{
						// 执行结果成功的场合
						if (downloadLinkInfoResult.access_status.success)
						{
							// 取得初始化数据
							DownloadLinkPrepareRequestModel downloadLinkPrepareRequest = new DownloadLinkPrepareRequestModel()
							{
								local_timezone = CommonUtils.GetLocalZoneTime("")
							};
							// A second call fetches attribute data for the edit window using the
							// local time zone; it runs only after the detail call succeeded.
							DownloadLinkPrepareResultModel downloadLinkPrepareResult = await Task.Factory.StartNew(() =>
							{
								return APIFunc.GetPrepareDownloadLink(downloadLinkPrepareRequest);
							});
							if (downloadLinkPrepareResult != null)
							{
								if (downloadLinkPrepareResult.access_status.success)
								{
									// The waiting indicator is closed before the modal window
									// opens, while the content cover stays shown until finally.
									LocalSetting.CloseWaiting(tagShow);

									// 显示遮罩层
									LocalSetting.ShowContentCover();

									DownloadLinkEdit downloadLinkEdit = new DownloadLinkEdit(dwlinklist, downloadLinkPrepareResult.dw_attribute);
									downloadLinkEdit.Owner = LocalSetting.MainWind;
									downloadLinkEdit.InitWinData(downloadLinkInfoResult);

									// ShowDialog blocks until the window closes; DialogResult true
									// means saved, with an optional success text in _dilogResult,
									// and otherwise a non-blank _dilogResult is shown as an error.
									downloadLinkEdit.ShowDialog();

									// "保存成功"的场合
									if (downloadLinkEdit.DialogResult == true)
									{
										if (!string.IsNullOrEmpty(downloadLinkEdit._dilogResult))
										{
											LocalSetting.ToastMessageShow(downloadLinkEdit._dilogResult, false, 3000);
										}
										// 刷新数据列表
										InitViewData();

									}
									else if (!string.IsNullOrWhiteSpace(downloadLinkEdit._dilogResult))
									{
										LocalSetting.ToastMessageShow(downloadLinkEdit._dilogResult, true, 3000);
									}
								}
								else
								{
									LocalSetting.ToastMessageShow(downloadLinkPrepareResult.access_status.message, true, 3000);
								}
							}
							else
							{
								LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_NetworkUnConnected"), true, 3000);
							}
						}
						else
						{
							LocalSetting.ToastMessageShow(downloadLinkInfoResult.access_status.message, true, 3000);
						}
					}
					else
					{
						LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_NetworkUnConnected"), true, 3000);
					}
				}
			}
			catch (Exception ex)
			{
				LogUtil.Error(ex);
			}
			finally
			{
				// Both are closed on every path, including failures before the dialog; the waiting
				// tag may already have been closed above.
				LocalSetting.CloseContentCover();
				LocalSetting.CloseWaiting(tagShow);
			}
		}

		/// <summary>
		/// 删除
		/// </summary>
		private async void DeleteClick(object para)
		{
			string tagShow = DateTime.Now.Ticks.ToString();
			try
			{
				// The waiting indicator opens before the selection check and the confirmation
				// dialog, and stays until the delete call finishes.
				LocalSetting.ShowWaiting(tagShow);
				// 选中数据有效的场合
				if (lv_downloadink.SelectedItems != null && lv_downloadink.SelectedItems.Count > 0)
				{
					DeleteWin deleteWin = new DeleteWin("downloadLink");
					deleteWin.Owner = LocalSetting.MainWind;
					deleteWin.ShowDialog();

					// 确认删除的场合
					if (deleteWin.DialogResult == true)
					{
					
						// 取得基本信息
						DownloadLinkListContent content = lv_downloadink.SelectedItem as DownloadLinkListContent;
						// Deletes by the selected row's download_link_num; with several rows
						// selected only SelectedItem is deleted.
						ResultAccessStatus downloadLinkDeleteResult = await Task.Factory.StartNew(() =>
						{
							return APIFunc.DeleteDownloadLink(content.download_link_num);
						});

						// 删除设定成功的场合
						if (downloadLinkDeleteResult != null && downloadLinkDeleteResult.access_status != null)
						{
							if (downloadLinkDeleteResult.access_status.success)
							{
								// 刷新数据列表
								InitViewData();

								// InitViewData returns at its first await, so this toast appears
								// while the reload is still running.
								LocalSetting.ToastMessageShow(this.FindResource("Msg_Deleted").ToString(), false, 3000);

							}
							else if (!string.IsNullOrWhiteSpace(downloadLinkDeleteResult.access_status.message))
							{
								LocalSetting.ToastMessageShow(downloadLinkDeleteResult.access_status.message, true, 3000);
							}
						}
						else
						{
							// 刷新数据列表
							InitViewData();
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

		#region 事件 
		#region 首页单击
		/// <summary>
		/// 首页单击
		/// </summary>
		private void FirstPageButton_Click(object sender, RoutedEventArgs e)
		{
			// 首页
			_searchCondition.CurrentPageNo = 1;
			// No check of the current page, so a click always sends a request, even when already
			// on page 1.
			InitViewData();
		}
		#endregion

		#region 上一页单击
		/// <summary>
		/// 上一页单击
		/// </summary>
		private void PreviousPageButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// 当前页大于1的场合
				if (_searchCondition.CurrentPageNo > 1)
				{
					// 上一页
					_searchCondition.CurrentPageNo = _searchCondition.CurrentPageNo - 1;
					txt_PageNum.Text = _searchCondition.CurrentPageNo.ToString();
					InitViewData();
				}
				else
				{
					// Already on page 1: no request is sent, and the buttons are set to the
					// first-page state.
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
		#endregion

		#region 当前页数文本框回车页跳转
		/// <summary>
		/// 当前页数文本框回车页跳转
		/// </summary>
		private void Txt_PageNum_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				// Only Enter acts; text that is not a valid integer, such as "abc", restores the
				// current page number in the box.
				if (e.Key == Key.Return)
				{
					// 判断验证是否是独立的整数
					if (CommonUtils.IsInt(txt_PageNum.Text.Trim()))
					{
						int pageNum;
						if (int.TryParse(txt_PageNum.Text.Trim(), out pageNum))
						{
							// With TotalPage 5: input 8 becomes page 5, input 3 becomes page 3,
							// and 0 or a negative number only restores the box.
							if (pageNum <= 0)
							{
								// 当前页回复
								txt_PageNum.Text = _searchCondition.CurrentPageNo.ToString();
							}
							else if (pageNum > _searchCondition.TotalPage)
							{
								// 当前页
								_searchCondition.CurrentPageNo = _searchCondition.TotalPage;
							}
							else
							{
								// 当前页
								_searchCondition.CurrentPageNo = pageNum;
							}
						}
						else
						{
							// 当前页回复
							txt_PageNum.Text = _searchCondition.CurrentPageNo.ToString();
						}
					}
					else
					{
						// 当前页回复
						txt_PageNum.Text = _searchCondition.CurrentPageNo.ToString();
					}
					// The reload runs even when the input was rejected, so the current page is
					// fetched again.
					InitViewData();
				}
			}
			catch (Exception ex)
			{
				LogUtil.Error(ex);
			}
		}
		#endregion

		#region 下一页单击
		/// <summary>
		/// 下一页单击
		/// </summary>
		private void NextPageButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// 当前页小于总页数的场合
				if (_searchCondition.CurrentPageNo < _searchCondition.TotalPage)
				{
					// 下一页
					_searchCondition.CurrentPageNo = _searchCondition.CurrentPageNo + 1;
					txt_PageNum.Text = _searchCondition.CurrentPageNo.ToString();
					InitViewData();
				}
				else
				{
					// 第一页
					btn_FirstPageButton.IsEnabled = true;
					// Already on the last page: no request is sent, and the buttons are set to the
					// last-page state.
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
		#endregion

		#region 尾页单击
		/// <summary>
		/// 尾页单击
		/// </summary>
		private void LastPageButton_Click(object sender, RoutedEventArgs e)
		{
			// 尾页
			_searchCondition.CurrentPageNo = _searchCondition.TotalPage;
			// TotalPage is the value the server returned on the last load.
			InitViewData();
		}
		#endregion
		#region 页件显示件数改变
		/// <summary>
		/// 页件显示件数改变
		/// </summary>
		private void Com_PageDataCount_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// 首页
			_searchCondition.CurrentPageNo = 1;
			// 设定一页显示的最大值
			_searchCondition.PageRowNum = int.Parse(((ComboBoxItem)com_PageDataCount.SelectedItem).Content.ToString());
			// Restarts at page 1 because the old page may no longer exist: 100 rows at 20 per page
			// give 5 pages, and page 4 is past the end once 100 rows fit on one page.
			InitViewData();
		}
		#endregion

		#region 输入框改变
		/// <summary>
		/// 输入框改变
		/// </summary>
		private void Txt_search_TextChanged(object sender, TextChangedEventArgs e)
		{
			try
			{
				// 输入框有值的场合
				if (!string.IsNullOrEmpty(txt_search.Text))
				{
					// 显示清除
					btn_clear.Visibility = Visibility.Visible;
				}
				else
				{
					// Hidden rather than Collapsed keeps the button's space, so the layout does
					// not shift as text is typed or cleared.
					btn_clear.Visibility = Visibility.Hidden;
				}
			}
			catch
			{

			}
		}

		private void Txt_search_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				if (e.Key == Key.Return)
				{
					// Enter runs the same search as the search button.
					RefreshData(txt_search.Text.ToString());
				}
			}
			catch (Exception ex)
			{
				LogUtil.Error(ex);
			}
		}
		#endregion

		#region 清除按钮
		/// <summary>
		/// 清除按钮
		/// </summary>
		private void Btn_clear_Click(object sender, RoutedEventArgs e)
		{
			// Clearing the text fires Txt_search_TextChanged, which hides the clear button; the
			// list is not reloaded until the next search.
			try
			{
				// 清除输入框
				txt_search.Text = "";
			}
			catch (Exception ex)
			{
				LogUtil.Error(ex);
			}
		}
		#endregion

		#region 一览检索
		/// <summary>
		/// 一览检索
		/// </summary>
		private void Btn_search_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				RefreshData(txt_search.Text.ToString());
			}
			catch (Exception ex)
			{
				LogUtil.Error(ex);
			}
		}

		private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
		{
			try
			{
				// 转换为GridViewColumnHeader对象
				GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;
				// The Padding role marks the filler header to the right of the last column, which
				// has no column to sort.
				if (headerClicked != null && headerClicked.Role != GridViewColumnHeaderRole.Padding)
				{
					ListSortDirection direction;
					// A new header starts ascending; clicking the same header again toggles, e.g.
					// Ascending, then Descending, then Ascending.
					if (headerClicked != _lastHeaderClicked)
					{
						direction = ListSortDirection.Ascending;
					}
					else
					{
						switch (_lastDirection)
						{
							case ListSortDirection.Ascending:
								direction = ListSortDirection.Descending;
								break;
							default:
								direction = ListSortDirection.Ascending;
								break;
						}
					}

					// 取得标题名称
					string headerString = headerClicked.Column.Header as string;

					// Headers are matched by their text, so a header with blank or non-string
					// content is ignored and the toggle state is left unchanged.
					if (!string.IsNullOrWhiteSpace(headerString))
					{
						Sort(headerString, direction);

						if (direction == ListSortDirection.Ascending)
						{
							// The arrow templates come from application resources and show the new
							// direction on the clicked header.
							headerClicked.Column.HeaderTemplate = Application.Current.Resources["HeaderTemplateArrowUpTrimming"] as DataTemplate;
						}
						else
						{
							headerClicked.Column.HeaderTemplate = Application.Current.Resources["HeaderTemplateArrowDownTrimming"] as DataTemplate;
						}

						// 还原以前的箭头显示模板
						if (_lastHeaderClicked != null && _lastHeaderClicked != headerClicked)
						{
							// Only the previous header loses its arrow; clicking the same header
							// again just swaps its arrow.
							_lastHeaderClicked.Column.HeaderTemplate = Application.Current.Resources["HeaderTemplateContent"] as DataTemplate;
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
		/// 排序
		/// </summary>
		/// <param name="sortBy">要排序的Key值</param>
		/// <param name="direction">排序方式</param>
		private void Sort(string sortBy, ListSortDirection direction)
		{
			// 排序字段
			string sort = "";
			// The localized header text is mapped back to a server field name, which works in any
			// language as long as the headers use these resource keys; a header that matches none
			// leaves sort empty.
			if (sortBy.Equals(GetLangResource("DownloadLink_MailSender")))
			{
				sort = "user_name";
			}
			else if (sortBy.Equals(GetLangResource("DownloadLink_Title")))
			{
				sort = "title";
			}
			else if (sortBy.Equals(GetLangResource("File_Name")))
			{
				sort = "object_name";
			}
			else if (sortBy.Equals(GetLangResource("DownloadLink_URL")))
			{
				sort = "url";
			}
			else if (sortBy.Equals(GetLangResource("DownloadLink_Status")))
			{
				sort = "handle_flag";
			}
			else if (sortBy.Equals(GetLangResource("DownloadLink_EffectiveTime")))
			{
				sort = "limit_date";
			}
			else if (sortBy.Equals(GetLangResource("DownloadLink_CreateTime")))
			{
				sort = "created_date";
			}

			ICollectionView dataView = CollectionViewSource.GetDefaultView(lv_downloadink.ItemsSource);
			if (dataView != null && dataView.SortDescriptions != null)
			{
				// Any local sort on the view is cleared, because the rows are ordered by the
				// server through SortKey and SortType.
				dataView.SortDescriptions.Clear();
			}

			_sortDescription = new SortDescription(sort, direction);

			_searchCondition.SortKey = sort;
			if (direction == ListSortDirection.Ascending)
			{
				_searchCondition.SortType = "asc";
			}
			else
			{
				_searchCondition.SortType = "desc";
			}
			// The reload keeps the current page number; only the order changes.
			InitViewData();
		}

		/// <summary>
		/// 添加一览里的排序
		/// </summary>
		private void GridViewSortDescriptions()
		{
			try
			{
				// Applies the sort saved by Sort to the default view of the current ItemsSource;
				// with no ItemsSource the view is null and nothing is done.
				ICollectionView dataView = CollectionViewSource.GetDefaultView(lv_downloadink.ItemsSource);
				if (dataView != null && dataView.SortDescriptions != null)
				{
					dataView.SortDescriptions.Clear();
					if (_sortDescription != null && !string.IsNullOrEmpty(_sortDescription.PropertyName))
					{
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
		#endregion

		private void Grid_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
			try
			{
				// Shows the DockPanel found by GetChildObject under the element the mouse entered;
				// Grid_URL_MouseLeave hides it again, and Hidden keeps its space.
				DockPanel dockPanel = CommonUtils.GetChildObject<DockPanel>(e.OriginalSource as DependencyObject, "");
				if (dockPanel != null)
				{
					dockPanel.Visibility = Visibility.Visible;
				}
			}
			catch
			{

			}
		}

		private void Grid_URL_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
			try
			{
				DockPanel dockPanel = CommonUtils.GetChildObject<DockPanel>(e.OriginalSource as DependencyObject, "");
				if (dockPanel != null)
				{
					dockPanel.Visibility = Visibility.Hidden;
				}
			}
			catch
			{

			}
		}

		private void Btn_Copy_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Walks up from the clicked button to the enclosing Grid, whose DataContext is the
				// row's DownloadLinkListContent; if the context is another type, content is null
				// and the error is logged.
				FrameworkElement element = FindVisualParent<Grid>(e.OriginalSource as DependencyObject);
				DownloadLinkListContent content = element.DataContext as DownloadLinkListContent;

				if (!string.IsNullOrEmpty(content.url))
				{
					// Only a non-empty URL is copied, and only then is the copied toast shown.
					Clipboard.SetDataObject(content.url);
					LocalSetting.ToastMessageShow(GetLangResource("Msg_Copied"), false, 3000);
				}
			}
			catch(Exception ex)
			{
				LogUtil.Error(ex);
			}
		}

		private void Btn_QrCode_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// QrCode展示
				FrameworkElement element = FindVisualParent<Grid>(e.OriginalSource as DependencyObject);
				DownloadLinkListContent content = element.DataContext as DownloadLinkListContent;

				if (!string.IsNullOrEmpty(content.url))
				{
					// Shows the URL in a modal QR window owned by the main window; an empty URL
					// opens nothing.
					QRCode qRCode = new QRCode(content.url);
					qRCode.Owner = LocalSetting.MainWind;
					qRCode.ShowDialog();
				}
			}
			catch(Exception ex)
			{
				LogUtil.Error(ex);
			}
		}

		private void Lv_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			try
			{
				GridView gridView = lv_downloadink.View as GridView;
				// Six columns remain for these levels because the constructor removed one; their
				// shares add up to 98 percent of the list width.
				if ((int)UserLevelEnum.User == LocalSetting.LoginUserInfo.user_level || (int)UserLevelEnum.CustomUser == LocalSetting.LoginUserInfo.user_level)
				{
					for (int i = 0; i < gridView.Columns.Count; i++)
					{
						switch (i)
						{
							case 0:
								gridView.Columns[i].Width = lv_downloadink.ActualWidth * 0.14;
								break;
							case 1:
								gridView.Columns[i].Width = lv_downloadink.ActualWidth * 0.14;
								break;
							case 2:
								gridView.Columns[i].Width = lv_downloadink.ActualWidth * 0.28;
								break;
							case 3:
								gridView.Columns[i].Width = lv_downloadink.ActualWidth * 0.14;
								break;
							case 4:
								gridView.Columns[i].Width = lv_downloadink.ActualWidth * 0.14;
								break;
							case 5:
								gridView.Columns[i].Width = lv_downloadink.ActualWidth * 0.14;
								break;
						}
					}

				}
				else
				{
					// Seven columns with shares adding up to 99 percent; for a 1000-pixel list,
					// column 3 gets 250 and column 0 gets 100, and any column past index 6 keeps
					// its width.
					for (int i = 0; i < gridView.Columns.Count; i++)
					{
						switch (i)
						{
							case 0:
								gridView.Columns[i].Width = lv_downloadink.ActualWidth * 0.10;
								break;
							case 1:
								gridView.Columns[i].Width = lv_downloadink.ActualWidth * 0.125;
								break;
							case 2:
								gridView.Columns[i].Width = lv_downloadink.ActualWidth * 0.125;
								break;
							case 3:
								gridView.Columns[i].Width = lv_downloadink.ActualWidth * 0.25;
								break;
							case 4:
								gridView.Columns[i].Width = lv_downloadink.ActualWidth * 0.10;
								break;
							case 5:
								gridView.Columns[i].Width = lv_downloadink.ActualWidth * 0.13;
								break;
							case 6:
								gridView.Columns[i].Width = lv_downloadink.ActualWidth * 0.16;
								break;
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
