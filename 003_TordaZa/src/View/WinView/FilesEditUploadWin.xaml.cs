/*
 * Drives a window that lists cached files with a save state, where the user can save or cancel
 * rows one at a time or in bulk and tick rows for bulk actions. On load, the non-None entries of
 * the shared LocalSetting.CacheFileListDic are copied into SaveListView's collection, which is
 * both the DataContext and the grid's ItemsSource. Handlers change each model's SaveTag and
 * DeleteSelection, start EditSaving where needed, and refresh the grid; ItemsRefresh can also
 * repaint the grid once a second from a background task. Closing is blocked while any row is
 * Waiting or Saving, and after closing the main window data is refreshed unless the user is
 * logging out.
 */
using NLog;
using Prism.Mvvm;
using TordaZa.Style.ControlEx;
using TordaZa.Utils;
using TordaZa.ViewModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TordaZa.View.WinView
{
    /// <summary>
    /// FilesEditUploadWin.xaml 的互動邏輯
    /// </summary>
    public partial class FilesEditUploadWin : Window
    {
        /// <summary>
        /// 刷新Item
        /// </summary>
        public bool _isRefreshingItem = false;
        /// <summary>
        /// WPF數據綁定輔助類
        /// </summary>
        public SaveListView _saveListView = new SaveListView();

        /// <summary>
        /// 構造函數
        /// </summary>
        public FilesEditUploadWin()
        {
            // Owner is set to the main window after the XAML loads. The SaveListView becomes the
            // DataContext, so bindings such as SaveAllEnable and SelectAllEnable resolve against
            // it.
            InitializeComponent();
            //設置父窗體
            this.Owner = LocalSetting.MainWind;
            //給DataGird綁定數據源
            this.DataContext = _saveListView;
        }

        /// <summary>
        /// 窗體加載事件
        /// </summary>
        private void FilesEditUploadWin_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Entries whose SaveTag is None are left out, and the rest are added newest
                // SaveTime first. A null or empty dictionary leaves the grid empty but still
                // bound.
                if (null != LocalSetting.CacheFileListDic && LocalSetting.CacheFileListDic.Count > 0)
                {
                    //排序
                    System.Collections.Generic.List<CacheFileInfoModel> cacheInfoModels = LocalSetting.CacheFileListDic.Values.Where(x => (int)SaveEnum.None != x.SaveTag).OrderByDescending(x => x.SaveTime).ToList();
                    foreach (CacheFileInfoModel item in cacheInfoModels)
                    {
                        _saveListView.SaveItemList.Add(item);
                    }
                }

                // ItemsSource is assigned after filling, and it is the same collection that
                // SaveListView reads, so the computed button flags and the grid always see one set
                // of rows.
                dg_EditUpload.ItemsSource = _saveListView.SaveItemList;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 刷新Item
        /// </summary>
        public void ItemsRefresh()
        {
            // Re-entry guard: a call made while a loop is already running returns at once, so only
            // one background refresher exists.
            if (_isRefreshingItem)
            {
                return;
            }

            _isRefreshingItem = true;
            try
            {
                // The loop runs on a pool thread and uses a blocking Dispatcher.Invoke to run each
                // Items.Refresh on the UI thread, then waits 1000 ms. Refresh errors are swallowed
                // so that one failure does not end the loop.
                System.Threading.Tasks.Task.Factory.StartNew(new Action(() =>
                {
                    try
                    {
                        while (_isRefreshingItem)
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                try
                                {
                                    dg_EditUpload.Items.Refresh();
                                }
                                catch
                                {

                                }
                            }));

                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                    catch
                    {

                    }
                    finally
                    {
                        // Clearing the flag on every exit path lets a later ItemsRefresh call
                        // start a new loop.
                        _isRefreshingItem = false;
                    }

                }));
            }
            catch
            {
                // If the task cannot be started, the flag is reset so the guard does not block
                // future calls.
                _isRefreshingItem = false;
            }
        }

        /// <summary>
        /// 按鈕點擊事件 - 單個保存
        /// </summary>
        private void Btn_Save_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button is disabled and CommonUtils.DoEvents is called before any work is
            // done, so a repeated click on the same row is not handled twice.
            try
            {
                ((Button)sender).IsEnabled = false;
                CommonUtils.DoEvents();

                DataGridRow curDgRow = CommonUtils.FindVisualParent<DataGridRow>((Button)sender);
                if (null != curDgRow)
                {
                    CacheFileInfoModel model = curDgRow.DataContext as CacheFileInfoModel;
                    if (null != model)
                    {
                        // Rows already Waiting or Saving are skipped, so EditSaving cannot start
                        // twice for one row. Any other state, including Cancelled, is queued
                        // again.
                        if ((int)SaveEnum.Waiting != model.SaveTag && (int)SaveEnum.Saving != model.SaveTag)
                        {
                            // SaveTag becomes Waiting before EditSaving runs, so Window_Closing
                            // already treats the row as in progress. The file path joins
                            // Downloaded_Path and FileName.
                            model.SaveTag = (int)SaveEnum.Waiting;
                            model.EditSaving(System.IO.Path.Combine(model.Downloaded_Path, model.FileName));
                            // Clearing the tick keeps this row out of later Save All or Cancel All
                            // runs.
                            model.DeleteSelection = false;
                            dg_EditUpload.Items.Refresh();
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
        /// 按鈕點擊事件 - 單個取消
        /// </summary>
        private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ((Button)sender).IsEnabled = false;
                CommonUtils.DoEvents();

                DataGridRow curDgRow = CommonUtils.FindVisualParent<DataGridRow>((Button)sender);
                if (null != curDgRow)
                {
                    CacheFileInfoModel model = curDgRow.DataContext as CacheFileInfoModel;
                    if (null != model)
                    {
                        // Unlike the Failed-only preview handlers below, this handler cancels the
                        // row whatever its state. Only SaveTag and the tick change here.
                        model.SaveTag = (int)SaveEnum.Cancelled;
                        model.DeleteSelection = false;
                        dg_EditUpload.Items.Refresh();
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 按鈕鼠標左鍵按下事件 - 單個保存
        /// </summary>
        private void Btn_Confirm_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Handles PreviewMouseLeftButtonDown, which is raised before the button's click. Only
            // a Failed row is queued again; in any other state the model is left unchanged.
            try
            {
                ((Button)sender).IsEnabled = false;
                CommonUtils.DoEvents();

                DataGridRow curDgRow = CommonUtils.FindVisualParent<DataGridRow>((Button)sender);
                if (null != curDgRow)
                {
                    CacheFileInfoModel model = curDgRow.DataContext as CacheFileInfoModel;
                    if (null != model)
                    {
                        //(5)状态，才能重新保存
                        if ((int)SaveEnum.Failed == model.SaveTag)
                        {
                            model.SaveTag = (int)SaveEnum.Waiting;
                            model.EditSaving(System.IO.Path.Combine(model.Downloaded_Path, model.FileName));
                            model.DeleteSelection = false;
                            dg_EditUpload.Items.Refresh();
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
        /// 按鈕鼠標左鍵按下事件 - 單個取消
        /// </summary>
        private void Btn_CancelRe_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Follows the same pattern as the confirm handler, but a Failed row is moved to
            // Cancelled instead of being queued again.
            try
            {
                ((Button)sender).IsEnabled = false;
                CommonUtils.DoEvents();

                DataGridRow curDgRow = CommonUtils.FindVisualParent<DataGridRow>((Button)sender);
                if (null != curDgRow)
                {
                    CacheFileInfoModel model = curDgRow.DataContext as CacheFileInfoModel;
                    if (null != model)
                    {
                        //(5)状态，才能取消
                        if ((int)SaveEnum.Failed == model.SaveTag)
                        {
                            model.SaveTag = (int)SaveEnum.Cancelled;
                            model.DeleteSelection = false;
                            dg_EditUpload.Items.Refresh();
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
        /// 按鈕點擊事件 - 總體保存
        /// </summary>
        private void Btn_SaveAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the Save All button is disabled while it works, and the finally block
                // always re-enables it, whether or not anything was saved.
                btn_SaveAll.IsEnabled = false;
                CommonUtils.DoEvents();

                // The guard tests the shared dictionary, not the window's list. When that
                // dictionary is null or empty, nothing is saved and the grid is not refreshed.
                if (null != LocalSetting.CacheFileListDic && LocalSetting.CacheFileListDic.Count > 0)
                {
                    // ToList takes a snapshot of the ticked Failed or PreWaiting rows first,
                    // because setting SaveTag to Waiting in the loop changes which rows the filter
                    // matches. For example, with three ticked rows of which one is Cancelled, two
                    // rows are queued.
                    System.Collections.Generic.List<CacheFileInfoModel> models = _saveListView.SaveItemList.Where(x => ((int)SaveEnum.Failed == x.SaveTag || (int)SaveEnum.PreWaiting == x.SaveTag) && x.DeleteSelection).ToList();
                    if (null != models && models.Count > 0)
                    {
                        foreach (CacheFileInfoModel model in models)
                        {
                            if (null != model)
                            {
                                model.SaveTag = (int)SaveEnum.Waiting;
                                model.DeleteSelection = false;
                                model.EditSaving(System.IO.Path.Combine(model.Downloaded_Path, model.FileName));
                            }
                        }
                    }

                    dg_EditUpload.Items.Refresh();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                btn_SaveAll.IsEnabled = true;
            }
        }

        /// <summary>
        /// 按鈕點擊事件 - 總體取消
        /// </summary>
        private void Btn_CancelAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cancel All selects rows the same way as Save All but only marks them Cancelled
                // and unticks them; no save is started.
                btn_CancelAll.IsEnabled = false;
                CommonUtils.DoEvents();

                if (null != LocalSetting.CacheFileListDic && LocalSetting.CacheFileListDic.Count > 0)
                {
                    System.Collections.Generic.List<CacheFileInfoModel> models = _saveListView.SaveItemList.Where(x => ((int)SaveEnum.Failed == x.SaveTag || (int)SaveEnum.PreWaiting == x.SaveTag) && x.DeleteSelection).ToList();
                    if (null != models && models.Count > 0)
                    {
                        foreach (CacheFileInfoModel model in models)
                        {
                            if (null != model)
                            {
                                model.SaveTag = (int)SaveEnum.Cancelled;
                                model.DeleteSelection = false;
                            }
                        }
                    }

                    dg_EditUpload.Items.Refresh();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                btn_CancelAll.IsEnabled = true;
            }
        }

        #region 全选
        /// <summary>
        /// 復選框選擇狀態变更的綁定數據源事件
        /// </summary>
        private void Ckb_DeleteSelect_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Raised when a row checkbox gets its item. It recomputes whether any row is Failed or
            // PreWaiting and enables or disables select-all to match. The assignment to
            // SaveAllEnable mainly raises a notification, since its getter recomputes the value
            // from the ticks.
            try
            {
                if (_saveListView.SaveItemList.Where(x => (int)SaveEnum.Failed == x.SaveTag || (int)SaveEnum.PreWaiting == x.SaveTag).Count() <= 0)
                {
                    //没有待保存的項
                    ckb_AllSelect.IsChecked = false;
                    ckb_AllSelect.IsEnabled = false;
                    _saveListView.SaveAllEnable = false;
                }
                else
                {
                    //可以全选狀態
                    ckb_AllSelect.IsEnabled = true;
                    _saveListView.SaveAllEnable = true;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 復選框選中事件
        /// </summary>
        private void Ckb_DeleteSelect_Checked(object sender, RoutedEventArgs e)
        {
            AllSelectControl();
        }

        /// <summary>
        /// 復選框取消選中事件
        /// </summary>
        private void Ckb_DeleteSelect_Unchecked(object sender, RoutedEventArgs e)
        {
            AllSelectControl();
        }

        /// <summary>
        /// 控制全选按钮的状态
        /// </summary>
        private void AllSelectControl()
        {
            try
            {
                // totalSelected counts every ticked row whatever its state, while totalCanSelect
                // counts only Failed or PreWaiting rows. With four selectable rows, ticking all
                // four checks select-all, while ticking three leaves it unchecked.
                int totalSelected = _saveListView.SaveItemList.Where(x => x.DeleteSelection).Count();
                int totalCanSelect = _saveListView.SaveItemList.Where(x => (int)SaveEnum.Failed == x.SaveTag || (int)SaveEnum.PreWaiting == x.SaveTag).Count();
                //控制全选按钮的状态
                if (totalSelected > 0)
                {
                    if (totalSelected == totalCanSelect)
                    {
                        //完全选中
                        ckb_AllSelect.IsChecked = true;
                    }
                    else
                    {
                        //部分选中
                        ckb_AllSelect.IsChecked = false;
                    }
                }
                else
                {
                    ckb_AllSelect.IsChecked = false;
                }

                // This check runs last, so when there are no selectable rows it overrides any
                // checked state set above.
                if (totalCanSelect <= 0)
                {
                    //没有可选的項
                    ckb_AllSelect.IsChecked = false;
                    ckb_AllSelect.IsEnabled = false;
                    _saveListView.SaveAllEnable = false;
                }
                else
                {
                    //可以全选狀態
                    ckb_AllSelect.IsEnabled = true;
                    _saveListView.SaveAllEnable = true;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 全選按鈕點擊事件
        /// </summary>
        private void Ckb_AllSelect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // WPF has already toggled IsChecked by the time Click is raised, so a value of
                // true means the user has just checked select-all.
                ckb_AllSelect.IsEnabled = false;
                CommonUtils.DoEvents();

                if (null != _saveListView.SaveItemList && _saveListView.SaveItemList.Count > 0)
                {
                    //复选未选中
                    if (true == ckb_AllSelect.IsChecked)
                    {
                        foreach (CacheFileInfoModel item in _saveListView.SaveItemList)
                        {
                            if (null != item)
                            {
                                // Only Failed or PreWaiting rows are ticked and every other row is
                                // unticked, so select-all never leaves an ineligible row selected.
                                if ((int)SaveEnum.Failed == item.SaveTag || (int)SaveEnum.PreWaiting == item.SaveTag)
                                {
                                    item.DeleteSelection = true;
                                }
                                else
                                {
                                    item.DeleteSelection = false;
                                }
                            }
                        }
                    }
                    else  //复选选中
                    {
                        // Unchecking select-all clears the tick on every row, whatever its state.
                        foreach (CacheFileInfoModel item in _saveListView.SaveItemList)
                        {
                            if (null != item)
                            {
                                item.DeleteSelection = false;
                            }
                        }
                    }
                }

                //刷新
                dg_EditUpload.Items.Refresh();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                // Re-enabled in the finally block, so select-all stays usable even after an
                // exception.
                ckb_AllSelect.IsEnabled = true;
            }
        }
        #endregion

        /// <summary>
        /// 窗口关闭事件
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // During logout the window closes without any check or prompt.
                if (!LocalSetting.IsLogOut)  //注销不阻止关闭
                {
                    // If any row is Waiting or Saving, the user gets an OK-only message and
                    // e.Cancel keeps the window open.
                    if (_saveListView.SaveItemList.Where(x => (int)SaveEnum.Waiting == x.SaveTag || (int)SaveEnum.Saving == x.SaveTag).Count() > 0)   //有上传保存中的不允许关闭
                    {
                        string saveTips = LocalSetting.GetLanguageResources("EditSave_CancelSavingMsg");
                        LocalSetting.MessageBoxCustomShow(this, saveTips, "", MessageBoxButtonEnum.OK, "", "");
                        e.Cancel = true;
                    }
                    else
                    {
                        // Rows still Failed or PreWaiting lead to a confirmation prompt; when
                        // there are none, the window closes without asking.
                        var models = _saveListView.SaveItemList.Where(x => (int)SaveEnum.Failed == x.SaveTag || (int)SaveEnum.PreWaiting == x.SaveTag).ToList();
                        if (null != models && models.Count > 0)   //有需要取消的項，才提示
                        {
                            string saveTips = LocalSetting.GetLanguageResources("EditSave_CancelAllMsg");
                            // A true result marks each of those rows Cancelled and unticks it,
                            // then the window closes. Any other answer cancels the close.
                            if (LocalSetting.MessageBoxCustomShow(this, saveTips, "", MessageBoxButtonEnum.None, LocalSetting.GetLanguageResources("Btn_Msg_OK"), LocalSetting.GetLanguageResources("Btn_Msg_Cancel")))
                            {
                                //確定，則全部取消
                                foreach (CacheFileInfoModel model in models)
                                {
                                    if (null != model)
                                    {
                                        model.SaveTag = (int)SaveEnum.Cancelled;
                                        model.DeleteSelection = false;
                                    }
                                }

                                dg_EditUpload.Items.Refresh();
                            }
                            else
                            {
                                e.Cancel = true;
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
        /// 窗口关闭事件
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Clearing _isRefreshingItem lets the background loop end after its current sleep. The
            // main window data is then refreshed, unless the close came from logout.
            try
            {
                //停止刷新数据
                _isRefreshingItem = false;

                if (!LocalSetting.IsLogOut)
                {
                    //跟新数据
                    LocalSetting.RefreshMainWinData();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 顯示彈出框信息
        /// </summary>
        public async void ToastMessageShow(string message, bool isErrorMsg, int showTime = 3000)
        {
            try
            {
                // The banner is hidden first, so a change from the error style to the success
                // style is applied before it is shown again.
                bd_Message.Visibility = Visibility.Hidden;

                if (isErrorMsg)
                {
                    img_Alert.Visibility = Visibility.Visible;
                    img_Checked.Visibility = Visibility.Collapsed;
                    bd_Message.Background = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("Red"));
                }
                else
                {
                    img_Alert.Visibility = Visibility.Collapsed;
                    img_Checked.Visibility = Visibility.Visible;
                    bd_Message.Background = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("Green"));
                }

                // Each call stamps the banner with the current tick count and, after the delay,
                // hides it only if the stamp is still its own. For example, with messages shown at
                // 0 ms and 1000 ms, both lasting 3000 ms: the first timer ends at 3000 ms, finds
                // the newer stamp and leaves the banner alone; the second hides it at 4000 ms.
                string tagShow = DateTime.Now.Ticks.ToString();
                bd_Message.Tag = tagShow;
                txb_Message.Text = message;
                bd_Message.Visibility = Visibility.Visible;
                await System.Threading.Tasks.Task.Delay(showTime);

                if (bd_Message.Tag.ToString() == tagShow)
                {
                    bd_Message.Visibility = Visibility.Collapsed;
                    txb_Message.Text = "";
                }
            }
            catch
            {
                // On any error the banner is collapsed so it does not stay on screen.
                bd_Message.Visibility = Visibility.Collapsed;
            }
        }
    }
}
