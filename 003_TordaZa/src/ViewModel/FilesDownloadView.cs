/*
 * Holds the list of download items and a combined progress over it. DownloadProgress adds up every
 * item's TotalBytes and DownloadBytes and returns a whole percent from 0 to 100, unlike each
 * item's 0 to 1 Progress.
 */
using Prism.Mvvm;
using System.Collections.ObjectModel;

namespace TordaZa.ViewModel
{
    public class FilesDownloadView : BindableBase
    {
        private ObservableCollection<DownloadItemModel> _downloadItemList = new ObservableCollection<DownloadItemModel>();
        public ObservableCollection<DownloadItemModel> DownloadItemList
        {
            get
            {
                return _downloadItemList;
            }
            set
            {
                _downloadItemList = value;
                RaisePropertyChanged(nameof(DownloadItemList));
                RaisePropertyChanged(nameof(DownloadProgress));
            }
        }
        public double DownloadProgress
        {
            get
            {
                long _totalBytes = 0;
                long _downloadBytes = 0;
                for (int i = 0; i < DownloadItemList.Count; i++)
                {
                    _totalBytes += DownloadItemList[i].TotalBytes;
                    _downloadBytes += DownloadItemList[i].DownloadBytes;
                }            
                // Long division truncates: 300 of 1000 bytes plus 0 of 1000 gives 30000/2000 = 15.
                // Only replacing the list raises this; changes inside the items do not.
                return _totalBytes == 0 ? 0 : _downloadBytes * 100 / _totalBytes;
            }
            set//定义set，防止UI控件绑定对象时报错
            { 
                RaisePropertyChanged(nameof(DownloadProgress));
            }
        }
    }
}
