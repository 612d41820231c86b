/*
 * Bindable state for browsing offline files: the open folder record, the folder key and local
 * path, the view type, navigation and list commands, the listed entries, and a list of entries
 * picked for a copy or move. Only FileViewType raises a change; the other properties are plain.
 * Key_Folder starts as "0" and Local_Path as empty text.
 */
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TordaZa.ViewModel
{
    public class OfflineViewModel : BindableBase
    {
        public OfflineFileInfoModel OfflineFolder { get; set; }
        public string Key_Folder { get; set; } = "0";
        public string Local_Path { get; set; } = "";
        private string _fileViewType;
        public string FileViewType
        {
            get
            {
                return _fileViewType;
            }
            set
            {
                _fileViewType = value;
                RaisePropertyChanged("FileViewType");
            }
        }

        public DelegateCommand<object> BackCommand { get; set; }//返回
        public DelegateCommand<object> ForwardCommand { get; set; }//向前
        public DelegateCommand<object> RefreshCommand { get; set; }//刷新
        
        public DelegateCommand<object> HomeCommand { get; set; }//文件目录
        public DelegateCommand<object> PathCopyCommand { get; set; }

        public DelegateCommand<object> ListInfoCommand { get; set; }
        public DelegateCommand<object> ListViewCommand { get; set; }
        public ObservableCollection<OfflineFileInfoModel> OfflineFileInfoData { get; set; } = new ObservableCollection<OfflineFileInfoModel>();
        /// <summary>
        /// Starts empty and is a plain List, so changes to it notify nothing.
        /// </summary>
        public List<OfflineFileInfoModel> CopyFileInfoList { get; set; } = new List<OfflineFileInfoModel>();
        public string CopyOrMove { get; set; } = "Copy"; //Copy 是Copy, Move 是Move
    }
}
