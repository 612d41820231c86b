using TordaZa.Model.Common;
using TordaZa.Model.WebResult;
using TordaZa.Utils;
using TordaZa.Utils.SQLite;
using TordaZa.ViewModel;
using System;
using System.Collections.Generic;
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
        /// One entry in the back/forward path history. NodeKey identifies the location, so two
        /// nodes with equal keys point at the same folder; PreNode and NextNode are the back and
        /// forward neighbours.
        /// </summary>
        public class DoublyLinkedListPathNode
        {
            public string NodeKey { get; set; }
            public BackupPathViewModel PathView { get; set; }
            public DoublyLinkedListPathNode PreNode { get; set; }
            public DoublyLinkedListPathNode NextNode { get; set; }
        }
        #endregion

        #region public function
        /// <summary>
        /// The given path is stored as the starting node. InitCommand needs nav_Head, so it must
        /// run after InitializeComponent has built the navigation control.
        /// </summary>
        public BackupPage(BackupPathViewModel pathView)
        {
            InitializeComponent();
            this._pathViewNode = pathView;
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
            // Runs on every Loaded event. It resets the navigation bar, the search defaults and
            // the path history to a single starting node, then starts the first data load.
            try
            {
                //初始化导航栏路径
                nav_Head.ClearPathBtn();
                // Hidden rather than Collapsed, so the copy button keeps its space and the path
                // buttons do not shift when it is shown again.
                nav_Head.btn_PathCopy.Visibility = Visibility.Hidden;
                //按钮初始化
                nav_Head.btn_Back.IsEnabled = false;
                nav_Head.btn_Forward.IsEnabled = false;
                //搜索条件初始化
                _searchCondition.Keyword = "";
                _searchCondition.Extension = "";
                _searchCondition.SearchScope = "name";
                // Rows per page come from the local setting, and page numbers start at 1.
                _searchCondition.PageRowNum = LocalSetting.PageNum;
                _searchCondition.CurrentPageNo = 1;
                //目录排序初始状态设定
                _searchCondition.SortKey = _pathView?.Branch == FileScopeEnum.recycle.ToString() ? "delete_time" : "update_time";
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
                // A placeholder list with one blank row. InitViewData yields at its first await,
                // so this assignment always runs before anything InitViewData does after that
                // await.
                List<BackupRegionContent> bakRegWork_List = new List<BackupRegionContent>
                {
                    new BackupRegionContent { name = "", backup_region = "" }
                };
                lv_Backup.ItemsSource = bakRegWork_List;
            }
            catch (Exception ex)
            {
                // Any failure here is only logged, and the page stays in whatever state it had
                // reached.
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
            // The key stays empty if building it throws.
            string key = "";
            try
            {
                // The fields are joined in a fixed order, each followed by "|". A null field adds
                // nothing, so its slot is simply empty and later fields keep their positions. With
                // region R1, generation 3, branch main, target T, user 7, object 9 and path_num
                // values 5 and 12, the key is "R1|3|main|T|7|9|5,12".
                key = pathView.BackupRegion + "|" + pathView.GenerationNum + "|" + pathView.Branch + "|" + pathView.Target + "|" + pathView.BackupUserNum + "|" + pathView.ObjectNum + "|";
                // Without parent path data the key ends at the trailing "|".
                if (pathView.ParentBackupPathData != null && pathView.ParentBackupPathData.path_num != null)
                {
                    key += string.Join(",", pathView.ParentBackupPathData.path_num);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return key;
        }
        #endregion

        #region command

        /// <summary>
        /// 注册各种命令
        /// </summary>
        private void InitCommand()
        {
            // The command properties on the model raise no change notification, so each command
            // has to be in place before the buttons' bindings read it.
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
            // Only the name and tag search options stay visible.
            nav_Head.rbtn_TextSearch.Visibility = Visibility.Collapsed;
            // The stored view type decides the first layout. Tile view applies the PlainView style
            // and view; any other value falls through to the grid layout.
            if (ViewTypeEnum.view.ToString().Equals(LocalSetting.FileViewType))
            {
                //初始化界面为图标
                nav_Head._commandModel.FileViewType = LocalSetting.FileViewType;
                // Finds the style whose ComponentResourceKey, turned into a string, matches KEY.
                foreach (var key in this.Resources.Keys)
                {
                    // This literal must match the ToString of the ComponentResourceKey declared in
                    // the XAML. If the ResourceId or namespace is renamed, nothing matches and the
                    // list silently keeps its current style.
                    const string KEY = "TargetType=TordaZa.Style.ControlEx.PlainView ID=PlainViewDSK";
                    if (KEY.Equals(key.ToString()))
                    {
                        lv_Backup.Style = this.Resources[key] as System.Windows.Style;
                        break;
                    }
                }
                // Changing lv_Backup.View and its Style together keeps the WrapPanel tile layout
                // and the tile view in step.
                lv_Backup.View = lv_Backup.FindResource("tileView") as ViewBase;
                return;
            }
            //初始化界面为列表
            nav_Head._commandModel.FileViewType = LocalSetting.FileViewType;
            // An empty style drops the tile ItemsPanel and ItemTemplate so the GridView columns
            // can show.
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
            // The short delay returns control to the caller first. Since this method is async
            // void, the caller cannot await it or observe its exceptions.
            try
            {
                await Task.Delay(10);
            }
            catch
            {
            }
            // The tick count gives this call its own key for the waiting indicator.
            string waitingKey = DateTime.Now.Ticks.ToString();
            try
            {
            }
            finally
            {
                // Closing happens in finally so the indicator is removed even when loading throws.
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
                MenuItem mItem = sender as MenuItem;
                // Dispatch is by the menu item's x:Name, so these strings must match the XAML
                // names. Names that match nothing are ignored.
                switch (mItem.Name.ToString())
                {
                    case "OpenCommand":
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
        }

        /// <summary>
        /// 命令：前进
        /// </summary>
        /// <param name="para"></param>
        private void ForwardClick(object para)
        {
        }

        /// <summary>
        /// 命令：刷新
        /// </summary>
        /// <param name="para"></param>
        public void RefreshClick(object para)
        {
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        public async void RefreshData(bool isRecordNav, int firstReload)
        {
            try
            {
                await Task.Delay(10);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 命令：主目录
        /// </summary>
        /// <param name="para"></param>
        private void HomeClick(object para)
        {
        }

        /// <summary>
        /// 命令：搜索
        /// </summary>
        /// <param name="para"></param>
        private void SearchClick(object para)
        {
            // A keyword that is only whitespace counts as empty and triggers a refresh instead of
            // a search.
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
        }


        /// <summary>
        /// 命令：列表内容
        /// </summary>
        /// <param name="para"></param>
        private void ListInfoClick(object para)
        {
        }

        /// <summary>
        /// 命令：列表视图
        /// </summary>
        /// <param name="para"></param>
        private void ListViewClick(object para)
        {
            try
            {
                // Same lookup as in InitCommand, and it relies on the same key string.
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
                // The view type is saved to the user config and to LocalSetting, so the next
                // InitCommand opens in tile view.
                SQLiteUtil.SaveTbUserConfig(LocalSetting.OfflineKeyUser, "FileViewType", ViewTypeEnum.view.ToString());
                LocalSetting.FileViewType = ViewTypeEnum.view.ToString();
                nav_Head._commandModel.FileViewType = ViewTypeEnum.view.ToString();
                // Focus goes back to the list so keyboard navigation keeps working after the
                // toolbar click.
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
                // When no path is known, SetDataObject throws on null, and the catch skips the
                // toast.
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
        }
        #endregion

        #region event
        private void DownloadClick(object para)
        {
        }

        private void DownloadUpCommand(object para)
        {
        }

        /// <summary>
        /// 按钮事件：第一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FirstPageButton_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 按钮事件：上一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PreviousPageButton_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 跳页处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_PageNum_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// 按钮事件：下一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NextPageButton_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 按钮事件：最后一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LastPageButton_Click(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// /下拉菜单事件：每页显示条数:
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Com_PageDataCount_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changing the rows per page reloads the data.
            RefreshData(false, 1);
        }

        /// <summary>
        /// 鼠标进入文件显示区
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_centralView_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// 鼠标离开文件显示区
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_centralView_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// 选择所有复选框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ckb_all_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 列表项所有选择事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ckb_all_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 列表项双击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// 列表项右键菜单打开事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// 列表项点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// 网格式列表头点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 图标式列表选择事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lv_file_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// 右键菜单打开之前
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lv_file_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
        }

        #endregion
    }
}
