/*
 * Lets the user pick a destination folder for restoring the given item, then sends the restore
 * request. The constructor reads the item's scope into _target and builds the tree's top level
 * from one folder-list request under the root object number. Deeper levels load lazily in
 * TreeViewItem_Expanded, which swaps a hidden placeholder child for the real subfolders. Each node
 * carries its FolderListContent in DataContext and its access value in Tag. Selection changes
 * enable or disable the confirm button from that Tag, and confirm restores into the selected
 * node's object_num, setting DialogResult true on success.
 */
using TordaZa.Model;
using TordaZa.Model.Common;
using TordaZa.Model.WebResult;
using TordaZa.Style.ControlEx;
using TordaZa.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using TordaZa.ViewModel;

namespace TordaZa.View.WinView
{
    /// <summary>
    /// FileRestoreFolderList.xaml 的交互逻辑
    /// </summary>
    public partial class FileRestoreFolderListWin : Window
    {
        /// <summary>
        /// The item being restored; passed whole to RecycleRestore and RecycleRestoreCheck on
        /// confirm.
        /// </summary>
        private FileListContent _fileListContent = null;
        /// <summary>
        /// Scope of the item, taken from its scope field; compared with FileScopeEnum names to
        /// choose the root label and selection rules, and sent as both scope arguments of every
        /// folder-list request.
        /// </summary>
        private string _target = "";
        public FileRestoreFolderListWin(FileListContent fileListContent)
        {
            InitializeComponent();
            this._fileListContent = fileListContent;
            this._target = fileListContent.scope;
            // Runs after InitializeComponent because it fills tvi_Header and may show txb_MsgTip,
            // both defined in the XAML.
            this.FolderListInit();
        }

        #region 功能方法
        /// <summary>
        /// 初始化文件树
        /// </summary>
        private void FolderListInit()
        {
            try
            {
                // Only the home scope gets the personal label and a focusable root; any other
                // scope value takes the public branch.
                if (FileScopeEnum.home.ToString().Equals(this._target))
                {
                    this.tvi_Header.Header = this.FindResource("Msg_MyFolder").ToString();
                }
                else
                {
                    this.tvi_Header.Header = this.FindResource("Msg_PublicFolder").ToString();
                    // The public root cannot take focus, and Tree_FolderList_SelectedItemChanged
                    // also keeps confirm disabled on it, so a public restore must target a
                    // subfolder.
                    this.tvi_Header.Focusable = false;
                }

                ///初始化文件树首节点内容
                FolderListContent headerContent = new FolderListContent();
                // Giving the root node the root object number lets a home restore target the top
                // level itself, since confirm reads object_num from the selected node's
                // DataContext.
                headerContent.object_num = LocalSetting.RootObjectNum;
                this.tvi_Header.DataContext = headerContent;

                //请求文件列表
                FileFolderListResultModel listReturn = APIFunc.GetFolderList(_target, LocalSetting.RootObjectNum, _target, FolderListAccessTypeEnum.All);

                // On a null result or a failed status the tree keeps only the root node and the
                // user sees no message; exceptions are only logged.
                if (listReturn != null && listReturn.access_status.success)
                {
                    if (listReturn.filelist != null && listReturn.filelist.content != null && listReturn.filelist.content.Count > 0)
                    {
                        foreach (FolderListContent cont in listReturn.filelist.content)
                        {
                            TreeViewItem tvi_2 = new TreeViewItem();
                            // Tag holds the access value that the selection handler compares with
                            // ReadOnly to block confirm.
                            tvi_2.Tag = cont.access;
                            tvi_2.Style = this.FindResource("TreeViewItemStyle1") as System.Windows.Style;
                            tvi_2.Header = cont.name;
                            tvi_2.DataContext = cont;
                            //如果包含子文件夹，添加一个空的TreeViewItem
                            if (cont.children > 0)
                            {
                                // The hidden placeholder only makes the item show an expander;
                                // TreeViewItem_Expanded clears it before adding the real children.
                                // Items reporting zero children get no placeholder and cannot be
                                // expanded.
                                TreeViewItem tmpItem = new TreeViewItem();
                                tmpItem.Visibility = Visibility.Hidden;
                                tvi_2.Items.Add(tmpItem);
                            }
                            this.tvi_Header.Items.Add(tvi_2);
                        }
                    }
                    else
                    {
                        //判断为公共文件夹，内没有文件夹时，进行提示
                        if (FileScopeEnum.common.ToString().Equals(this._target))
                        {
                            // The tip appears only for the common scope with an empty list; an
                            // empty home folder just shows the bare root.
                            this.Dispatcher.Invoke(new Func<Visibility>(() => { this.txb_MsgTip.Visibility = Visibility.Visible; return Visibility.Visible; }));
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

        #region 点击事件

        /// <summary>
        /// 点击取消关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 点击确定关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Confirm_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Items are added as TreeViewItem objects, so SelectedItem is one of them; with
                // nothing selected the click does nothing.
                TreeViewItem selectNode = this.tree_FolderList.SelectedItem as TreeViewItem;
                if (selectNode != null)
                {
                    ResultAccessStatus ras = null;
                    FolderListContent folderContent = selectNode.DataContext as FolderListContent;
                    // Passes an empty string in the slot where the rename window passes the user's
                    // new name.
                    ras = APIFunc.RecycleRestore(_fileListContent, "", folderContent.object_num, _target);
                    if (ras != null)
                    {
                        if (ras.access_status.success)
                        {
                            this.DialogResult = true;
                            this.Close();
                        }
                        else
                        {
                            // A conflict or not-found code is handed to RecycleRestoreCheck with
                            // the same item and folder; the window closes with true only if that
                            // returns true, otherwise it stays open for another choice.
                            if ((int)WebAPIHelper.ResultCodeEnum.errorconflict == ras.access_status.code || (int)WebAPIHelper.ResultCodeEnum.errornotfind == ras.access_status.code)
                            {
                                if (APIFunc.RecycleRestoreCheck(ras, _fileListContent, _target, folderContent.object_num))
                                {
                                    this.DialogResult = true;
                                    this.Close();
                                }
                            }
                            else
                            {
                                // Any other failure closes without setting DialogResult and shows
                                // the server message as a toast.
                                this.Close();
                                LocalSetting.ToastMessageShow(ras.access_status.message, true);
                            }
                        }

                    }
                    else
                    {
                        // A null result is reported as a lost network connection.
                        this.Close();
                        LocalSetting.ToastMessageShow(this.FindResource("Msg_NetworkUnConnected").ToString(), true);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        #endregion

        /// <summary>
        /// 鼠标点击目录展开数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewItem_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Expanded bubbles up from nested items, so OriginalSource identifies the item
                // actually expanded rather than the one the handler is attached to.
                TreeViewItem parentItem = e.OriginalSource as TreeViewItem;
                if (parentItem.DataContext != null)
                {
                    FolderListContent folderContent = (parentItem.DataContext) as FolderListContent;
                    FileFolderListResultModel listReturn = APIFunc.GetFolderList(_target, folderContent.object_num, _target, FolderListAccessTypeEnum.All);
                    if (listReturn == null || !listReturn.access_status.success)
                    {
                        // Returning before the clear leaves the placeholder in place, so the item
                        // stays expandable and a later expand retries the request.
                        return;
                    }
                    // Clearing removes the dummy child once the list has loaded. Every expand reloads
                    // from the server, so collapsing and expanding again requests the list once more.
                    parentItem.Items.Clear();
                    if (listReturn.filelist != null && listReturn.filelist.content != null && listReturn.filelist.content.Count > 0)
                    {
                        foreach (FolderListContent cont in listReturn.filelist.content)
                        {
                            TreeViewItem tvi_2 = new TreeViewItem();
                            tvi_2.Tag = cont.access;
                            tvi_2.Style = this.FindResource("TreeViewItemStyle1") as System.Windows.Style;
                            tvi_2.Header = cont.name;
                            tvi_2.DataContext = cont;
                            //如果包含子文件夹，添加一个空的TreeViewItem
                            if (cont.children > 0)
                            {
                                TreeViewItem tmpItem = new TreeViewItem();
                                tmpItem.Visibility = Visibility.Hidden;
                                tvi_2.Items.Add(tmpItem);
                            }
                            parentItem.Items.Add(tvi_2);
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
        /// 选中目录时变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Tree_FolderList_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                if (this.tree_FolderList.SelectedItem != null)
                {
                    TreeViewItem curSelectTVI = tree_FolderList.SelectedItem as TreeViewItem;
                    if (curSelectTVI.Tag != null)
                    {
                        //没有删除权限时，无法选中
                        if (curSelectTVI.Tag.ToString() == ((int)AccessEnum.ReadOnly).ToString())
                        {
                            // Both sides are turned into strings, so the check matches when the
                            // Tag's text equals the ReadOnly enum's integer value written out.
                            this.btn_Confirm.IsEnabled = false;
                        }
                        else
                        {
                            this.btn_Confirm.IsEnabled = true;
                        }
                    }
                    else
                    {
                        // Nodes without a Tag, such as the root node, allow confirm.
                        this.btn_Confirm.IsEnabled = true;
                    }

                    // Runs after the access check so it overrides that result for the public root.
                    if (FileScopeEnum.common.ToString().Equals(this._target) && tvi_Header == curSelectTVI)
                    {
                        this.btn_Confirm.IsEnabled = false;
                    }
                }
                else
                {
                    this.btn_Confirm.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
    }
}
