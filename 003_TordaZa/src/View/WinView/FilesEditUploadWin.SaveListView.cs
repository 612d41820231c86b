/*
 * Holds the rows shown in the edit-upload window and works out, from each row's save state and
 * selection tick, whether the save-all and select-all controls should be enabled. Both flags are
 * recomputed from the list on every read. Their setters mainly raise change notifications, so that
 * bound controls call the getters again and pick up the recomputed values.
 */
using Newtonsoft.Json;
using Prism.Mvvm;
using TordaZa.ViewModel;
using System.Collections.ObjectModel;
using System;
using System.Linq;

namespace TordaZa.View.WinView
{
    /// <summary>
    /// FilesEditUploadWin.xaml 的互動邏輯
    /// </summary>
    public partial class FilesEditUploadWin
    {
        /// <summary>
        /// WinView.FilesEditUploadWin.SaveListView
        /// WPF數據綁定輔助類
        /// </summary>
        public class SaveListView : BindableBase
        {
            private bool _saveAllEnable = false;  //保存按鈕狀態
            private bool _selectAllEnable = false;  //全選按鈕狀態
            /// <summary>
            /// Public field backing SaveItemList. Replacing the collection through the property
            /// raises a change notification, but assigning this field directly does not.
            /// </summary>
            public ObservableCollection<CacheFileInfoModel> _saveItemList = new ObservableCollection<CacheFileInfoModel>();

            /// <summary>
            /// WinView.FilesEditUploadWin.SaveListView
            /// 獲取或設置變更、查詢項數據集
            /// </summary>
            public ObservableCollection<CacheFileInfoModel> SaveItemList
            {
                get { return _saveItemList; }
                set
                {
                    _saveItemList = value;
                    RaisePropertyChanged("SaveItemList");
                }
            }

            /// <summary>
            /// WinView.FilesEditUploadWin.SaveListView
            /// 獲取或設置保存按鈕
            /// </summary>
            public bool SaveAllEnable
            {
                // The stored value is overwritten on each read. It is true only when at least one
                // item is Failed or PreWaiting and also has DeleteSelection set, and false for a
                // null or empty list. For example, two Failed items with neither ticked give
                // false.
                get
                {
                    // If the query throws, the value stored by the previous read or assignment is
                    // returned unchanged.
                    try
                    {
                        if (null != _saveItemList && _saveItemList.Count > 0)
                        {
                            //有選中的待保存項
                            if (_saveItemList.Where(x => ((int)SaveEnum.Failed == x.SaveTag || (int)SaveEnum.PreWaiting == x.SaveTag) && x.DeleteSelection).Count() > 0)
                            {
                                _saveAllEnable = true;
                            }
                            else
                            {
                                _saveAllEnable = false;
                            }
                        }
                        else
                        {
                            _saveAllEnable = false;
                        }
                    }
                    catch
                    {

                    }

                    return _saveAllEnable;
                }
                // An assigned value mainly triggers the notification: bindings then call the
                // getter, which replaces it with the recomputed result.
                set
                {
                    _saveAllEnable = value;
                    RaisePropertyChanged("SaveAllEnable");
                }
            }

            /// <summary>
            /// WinView.FilesEditUploadWin.SaveListView
            /// 獲取或設置全选按鈕
            /// </summary>
            public bool SelectAllEnable
            {
                // True when any item is Failed or PreWaiting, whether or not it is ticked. These
                // are the same states the window's select-all and bulk actions work on.
                get
                {
                    try
                    {
                        if (null != _saveItemList && _saveItemList.Count > 0)
                        {
                            //有可選的項
                            if (_saveItemList.Where(x => (int)SaveEnum.Failed == x.SaveTag || (int)SaveEnum.PreWaiting == x.SaveTag).Count() > 0)
                            {
                                _selectAllEnable = true;
                            }
                            else
                            {
                                _selectAllEnable = false;
                            }
                        }
                        else
                        {
                            _selectAllEnable = false;
                        }
                    }
                    catch
                    {

                    }

                    return _selectAllEnable;
                }
                set
                {
                    _selectAllEnable = value;
                    RaisePropertyChanged("SelectAllEnable");
                }
            }
        }
    }
}
