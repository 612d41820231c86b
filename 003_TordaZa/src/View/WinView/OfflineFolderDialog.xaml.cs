/*
 * Lets the user pick a destination folder from a tree of offline folders kept in the local SQLite
 * store, and on save returns an OfflineFileInfoModel saying where the item passed to the
 * constructor will be placed. The tree loads lazily: Window_Loaded gives the root item the key
 * LocalSetting.RootObjectNum and fills its children, and each later expansion refills the expanded
 * item from the database. Every item's DataContext holds its folder key as a string, which both
 * the tree loader and the save handler parse back to an int. Save checks a per-folder count limit
 * and name clashes against the item's name, scope and type before filling OfflineFolderInfo and
 * closing with DialogResult true.
 */
using TordaZa.Utils;
using TordaZa.Utils.SQLite;
using TordaZa.ViewModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TordaZa.View.WinView
{
    /// <summary>
    /// OfflineFolderDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class OfflineFolderDialog : Window
    {
        /// <summary>
        /// Set only on a successful save, just before DialogResult becomes true; it is not assigned
        /// on cancel or when a check fails.
        /// </summary>
        public OfflineFileInfoModel OfflineFolderInfo { get; set; }

        /// <summary>
        /// The item being placed, as given to the constructor; only the save handler reads these,
        /// for its duplicate and reuse checks.
        /// </summary>
        private string _objectNum = "";
        private string _objectName = "";
        private string _scope = "";
        private string _type = "";

        public OfflineFolderDialog(string objectNum,string objectName,string scope,string type)
        {
            InitializeComponent();
            _objectNum = objectNum;
            _objectName = objectName;
            _scope = scope;
            _type = type;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The root is selected up front so Save has a target even if the user picks nothing,
            // and its DataContext is set before InitTreeViewItem because that method parses
            // DataContext to find which children to load.
            tvi_Header.IsSelected = true;
            tvi_Header.DataContext = LocalSetting.RootObjectNum;
            InitTreeViewItem(tvi_Header);
        }

        //[アクション]treeview項目初期化
        private void InitTreeViewItem(TreeViewItem treeViewItem)
        {
            // Rebuilds one tree level: it reads the folder rows for the item's key, adds one child
            // item per row, and gives a child a hidden placeholder when the store shows that it
            // has subfolders of its own.
            try
            {
                if (treeViewItem != null)
                {
                    // Clearing first drops the placeholder and any earlier children, so expanding
                    // the same item again refreshes the level instead of duplicating it.
                    treeViewItem.Items.Clear();

                    // An item without a numeric string key, such as a placeholder, whose
                    // DataContext is never set, is left empty.
                    if (treeViewItem.DataContext is string && int.TryParse(treeViewItem.DataContext as string, out int objId))
                    {
                        var dt = SQLiteUtil.GetOfflineFolder(-1, LocalSetting.OfflineKeyUser, objId, "", "", TordaZa.ViewModel.FileTypeEnum.dir.ToString());
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                var tvi = new TreeViewItem();
                                // FindResource throws if the style is missing; the catch below
                                // logs it, and items already added stay in the tree.
                                tvi.Style = FindResource("TreeViewItemStyle1") as System.Windows.Style;
                                tvi.DataContext = dt.Rows[i]["key_file"].ToString();
                                tvi.Header = dt.Rows[i]["local_name"].ToString();
                                // A second query per row only decides whether to add the
                                // placeholder; a non-numeric key_file makes int.Parse throw and
                                // ends the loop.
                                int currentSearchObjectNum = int.Parse(dt.Rows[i]["key_file"].ToString());
                                var childFolders = SQLiteUtil.GetOfflineFolder(-1, LocalSetting.OfflineKeyUser, currentSearchObjectNum, "", "", TordaZa.ViewModel.FileTypeEnum.dir.ToString());
                                if (childFolders != null && childFolders.Rows.Count > 0)
                                {
                                    // The hidden placeholder makes WPF show the expander arrow, so
                                    // the user can expand the item and trigger the real load,
                                    // which clears the placeholder.
                                    var dirTvi = new TreeViewItem();
                                    dirTvi.Visibility = Visibility.Hidden;
                                    tvi.Items.Add(dirTvi);
                                }
                                treeViewItem.Items.Add(tvi);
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

        //[アクション]TreeViewItem Expanded
        private void TreeViewItem_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                // OriginalSource is used because Expanded is a routed event that bubbles through
                // ancestor items; it names the item that actually expanded.
                var tvi = e.OriginalSource as TreeViewItem;
                if (tvi != null)
                {
                    InitTreeViewItem(tvi);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        //[アクション]Btn_Save_Click
        private void Btn_Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clears any earlier message so only the result of this attempt shows.
                txb_Tips.Text = "";
                var si = tv_OfflineFolder.SelectedItem as TreeViewItem;
                if (si != null)
                {
                    if (si.DataContext is string && int.TryParse(si.DataContext as string, out int objId))
                    {
                        // A key of -1 does nothing and leaves the dialog open.
                        if (objId != -1)
                        {
                            // Adds one for the item about to be placed: a folder holding 999 gives
                            // 1000 and is allowed, while one holding 1000 gives 1001 and is
                            // refused.
                            var countOffilne = SQLiteUtil.GetTbOfflineFileCount(-1, LocalSetting.OfflineKeyUser, objId) + 1;
                            if (countOffilne > 1000)
                            {
                                txb_Tips.Text = LocalSetting.GetLanguageResources("Msg_UploadLimit");
                                return;
                            }
                            bool exist = false;
                            // Rows in the target folder that already use the item's name.
                            var dtExist = SQLiteUtil.GetTbOfflineFile(-1, LocalSetting.OfflineKeyUser, objId, "", "", _objectName);
                            if (dtExist != null && dtExist.Rows.Count > 0)
                            {
                                exist = true;
                                // A folder may never reuse a name that is already present in the
                                // target folder.
                                if (TordaZa.ViewModel.FileTypeEnum.dir.ToString() == _type)
                                {
                                    txb_Tips.Text = LocalSetting.GetLanguageResources("Offline_NameExisted");
                                    return;
                                }
                            }
                            if(TordaZa.ViewModel.FileTypeEnum.file.ToString() == _type)
                            {
                                // Looks for this same file object, matched by object number and
                                // scope, already stored in the target folder.
                                var dtt = SQLiteUtil.GetTbOfflineFileByObjectNum(-1, LocalSetting.OfflineKeyUser, objId, "", "", "", _type, _objectNum,_scope);
                                if (dtt != null && dtt.Rows.Count > 0)
                                {
                                    // If any same-named row belongs to another object, scope or
                                    // type, the name is taken; otherwise the existing record is
                                    // returned as the result, so no new entry is made.
                                    if (dtExist.Select(string.Format("object_num <> '{0}' or scope <> '{1}' or type <> '{2}'", _objectNum, _scope, _type)).Length > 0)
                                    {
                                        txb_Tips.Text = LocalSetting.GetLanguageResources("Offline_NameExisted");
                                        return;
                                    }
                                    OfflineFolderInfo = SQLiteUtil.GetOfflineFileInfoModel(dtt.Rows[0]);
                                    DialogResult = true;
                                    this.Close();
                                    return;
                                }
                                else if (exist)
                                {
                                    txb_Tips.Text = LocalSetting.GetLanguageResources("Offline_NameExisted");
                                    return;
                                }
                            }
                            // The root target gets path key RootObjectNum and path name "/".
                            if ((si.DataContext as string) == LocalSetting.RootObjectNum)
                            {
                                OfflineFolderInfo = LocalSetting.GetNewOfflineFileInfoModel(int.Parse(LocalSetting.NewFileObj), objId);
                                OfflineFolderInfo.local_path_num = LocalSetting.RootObjectNum;
                                OfflineFolderInfo.local_path_name = "/";
                                DialogResult = true;
                                this.Close();
                            }
                            else
                            {
                                // Reads the selected folder's own row, because the new item's
                                // paths extend the folder's path with the folder itself.
                                var dtCur = SQLiteUtil.GetTbOfflineFile(objId, LocalSetting.OfflineKeyUser, -1, "", "", "");
                                if (dtCur != null && dtCur.Rows.Count > 0)
                                {
                                    OfflineFolderInfo = LocalSetting.GetNewOfflineFileInfoModel(int.Parse(LocalSetting.NewFileObj), objId);
                                    // Key path and name path grow by one step: with local_path_num
                                    // "0,12", key_file 34, local_path_name "/docs/" and local_name
                                    // "work", the result is "0,12,34" and "/docs/work/".
                                    OfflineFolderInfo.local_path_num = dtCur.Rows[0]["local_path_num"].ToString() + "," + dtCur.Rows[0]["key_file"].ToString();
                                    OfflineFolderInfo.local_path_name = dtCur.Rows[0]["local_path_name"].ToString() + dtCur.Rows[0]["local_name"].ToString() + "/";
                                    DialogResult = true;
                                    this.Close();
                                }
                                else
                                {
                                    // If the selected folder's row is gone, collapsing and
                                    // re-expanding the root reloads the tree from the store while
                                    // the dialog stays open.
                                    tvi_Header.IsExpanded = false;
                                    tvi_Header.IsExpanded = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and the dialog stays open, with no result set.
                LogUtil.Error(ex);
            }
        }
    }
}
