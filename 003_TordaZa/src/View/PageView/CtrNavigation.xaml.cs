/*
 * Provides the navigation bar that the file pages embed: back, forward, refresh, home, search,
 * view switching and a breadcrumb of path buttons. A CommandModel is its DataContext. The hosting
 * page assigns the model's commands, while Keyword, Extension, SearchType and FileViewType hold
 * the bar's state and raise change notifications. The bar itself only handles the search popup,
 * Enter in the search box, the hidden-path popup, and the scroll handler that moves the leftmost
 * crumbs into that popup when the path is wider than its space and brings them back as room
 * returns.
 */
using TordaZa.Utils;
using TordaZa.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TordaZa.View.PageView
{
    /// <summary>
    /// CtrNavigation.xaml 的交互逻辑
    /// </summary>
    public partial class CtrNavigation : UserControl
    {
        #region 成员
        /// <summary>
        /// 操作中标识
        /// </summary>
        bool _isOperating = false;

        /// <summary>
        /// 命令类
        /// </summary>
        public CommandModel _commandModel = new CommandModel();
        #endregion

        #region 指令类
        /// <summary>
        /// The commands are plain properties without change notification; the four value properties
        /// raise PropertyChanged under their own names.
        /// </summary>
        public class CommandModel : Prism.Mvvm.BindableBase
        {
            /// <summary>
            /// Keyword and extension start empty rather than null, so Trim on them works before any
            /// input.
            /// </summary>
            private string _keyword = "";
            private string _extension = "";
            public Prism.Commands.DelegateCommand<object> BackCommand { get; set; }
            public Prism.Commands.DelegateCommand<object> ForwardCommand { get; set; }
            public Prism.Commands.DelegateCommand<object> RefreshCommand { get; set; }
            public Prism.Commands.DelegateCommand<object> HomeCommand { get; set; }
            public Prism.Commands.DelegateCommand<object> SearchCommand { get; set; }
            public Prism.Commands.DelegateCommand<object> ListInfoCommand { get; set; }
            public Prism.Commands.DelegateCommand<object> ListViewCommand { get; set; }
            public Prism.Commands.DelegateCommand<object> RestoreCommand { get; set; }
            public Prism.Commands.DelegateCommand<object> PathCopyCommand { get; set; }

            private string _fileViewType;
            public string FileViewType
            {
                get { return _fileViewType; }
                set { _fileViewType = value; this.RaisePropertyChanged("FileViewType"); }
            }

            public string Keyword
            {
                get { return _keyword; }
                set { _keyword = value; this.RaisePropertyChanged("Keyword"); }
            }

            public string Extension
            {
                get { return _extension; }
                set { _extension = value; this.RaisePropertyChanged("Extension"); }
            }

            private ViewModel.SearchTypeEnum _searchType;
            public ViewModel.SearchTypeEnum SearchType
            {
                get { return _searchType; }
                set { _searchType = value; this.RaisePropertyChanged("SearchType"); }
            }
        }
        #endregion

        #region ucntrol event

        /// <summary>
        /// 构造函数
        /// </summary>
        public CtrNavigation()
        {
            InitializeComponent();
            // Starts from the saved view type and file-name search, and the model becomes the
            // DataContext after InitializeComponent.
            _commandModel.FileViewType = LocalSetting.FileViewType;
            _commandModel.SearchType = SearchTypeEnum.FileNameSearch;
            this.DataContext = _commandModel;
        }
        #endregion

        #region global function

        /// <summary>
        /// 按钮事件：搜索条件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_SearchCondition_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button toggles the popup, and opening it moves focus to the search box
                // inside. Setting Handled stops the click from going further.
                if (pop_SearchCondition.IsOpen)
                {
                    pop_SearchCondition.IsOpen = false;
                }
                else
                {
                    pop_SearchCondition.IsOpen = true;
                    txt_SearchCopy.Focus();
                }
                e.Handled = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// 检索类型选择事件：选中的单选按钮的 Tag 即为检索类型
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Rbtn_SearchType_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // A Tag that is not a SearchTypeEnum throws, and the choice is then ignored.
                _commandModel.SearchType = (SearchTypeEnum)((RadioButton)sender).Tag;
            }
            catch
            {
            }
        }

        /// <summary>
        /// 检索文本框回车事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_Search_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Enter runs the host's search command with the key event as its parameter, but
                // only when the host has assigned one and it can run.
                if (e.Key == Key.Return && _commandModel.SearchCommand != null && _commandModel.SearchCommand.CanExecute(e))
                {
                    _commandModel.SearchCommand.Execute(e);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 刷新导航栏路径展示
        /// </summary>
        public void ClearPathBtn()
        {
            try
            {
                // Empties both the visible and the overflow crumbs and closes the overflow popup,
                // so a new path starts with nothing hidden.
                spl_Path.Children.Clear();
                spl_HidePath.Children.Clear();
                pop_PathHide.IsOpen = false;
                grid_HidePathBtn.Visibility = Visibility.Collapsed;
            }
            catch
            {
            }
        }

        /// <summary>
        /// 鼠标进入隐藏路径按钮时候
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_PathHide_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                // Closing before opening makes the popup open again each time the pointer enters.
                pop_PathHide.IsOpen = false;
                pop_PathHide.IsOpen = true;
                e.Handled = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// 鼠标离开隐藏路径弹框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Bd_HidePath_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                // Leaving the popup closes it and returns focus to the overflow button.
                pop_PathHide.IsOpen = false;
                btn_PathHide.Focus();
                e.Handled = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// 路径显示关联事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Scrv_Path_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                if (spl_Path.Children.Count <= 0)
                {
                    return;
                }
                if (_isOperating)
                {
                    return;
                }
                // The flag is set while buttons move, so a nested call returns at once; finally
                // clears it.
                _isOperating = true;
                // When the path is wider than the view and more than one crumb shows, the first
                // crumb, nearest the root, moves to the end of the overflow panel. One crumb moves
                // per event, and the last crumb is never moved.
                if (scrv_Path.ExtentWidth > scrv_Path.ViewportWidth && spl_Path.Children.Count > 1)
                {
                    object existBtn = spl_Path.Children[0];
                    if (existBtn as TordaZa.Style.ControlEx.PathBtn != null)
                    {
                        TordaZa.Style.ControlEx.PathBtn pathBtn = existBtn as TordaZa.Style.ControlEx.PathBtn;
                        spl_Path.Children.Remove(pathBtn);
                        spl_HidePath.Children.Add(pathBtn);
                        pathBtn.HorizontalAlignment = HorizontalAlignment.Left;
                    }
                }
                else if (scrv_Path.ComputedHorizontalScrollBarVisibility != Visibility.Visible)
                {
                    // With no scrollbar, the last hidden crumb, the one just before the visible
                    // ones, comes back to the front only if it fits: the extent plus its width
                    // must be less than the viewport width.
                    if (spl_HidePath.Children.Count > 0)
                    {
                        object existBtn = spl_HidePath.Children[spl_HidePath.Children.Count - 1];
                        if (existBtn as TordaZa.Style.ControlEx.PathBtn != null)
                        {
                            TordaZa.Style.ControlEx.PathBtn pathBtn = existBtn as TordaZa.Style.ControlEx.PathBtn;
                            if ((scrv_Path.ExtentWidth + pathBtn.ActualWidth) < scrv_Path.ViewportWidth)
                            {
                                spl_HidePath.Children.Remove(pathBtn);
                                spl_Path.Children.Insert(0, pathBtn);
                            }
                        }
                    }
                }
                // The overflow button shows only while some crumb is hidden.
                if (spl_HidePath.Children.Count > 0)
                {
                    grid_HidePathBtn.Visibility = Visibility.Visible;
                }
                else
                {
                    grid_HidePathBtn.Visibility = Visibility.Collapsed;
                }
            }
            catch
            {
            }
            finally
            {
                _isOperating = false;
            }
        }
        #endregion
    }
}
