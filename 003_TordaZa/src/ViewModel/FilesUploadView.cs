/*
 * Holds the list of upload items and a combined UploadProgress, computed fresh on each read from
 * every item's UploadTag, TotalBytes and UploadBytes. The result is a whole percent from 0 to 100,
 * and the setter only raises the change so bindings re-read it. Replacing the list raises both
 * properties, while changes inside the items or the collection raise neither.
 */
using Prism.Mvvm;
using System.Collections.ObjectModel;

namespace TordaZa.ViewModel
{
    public class FilesUploadView : BindableBase
    {
        private ObservableCollection<UploadItemModel> _uploadItemList = new ObservableCollection<UploadItemModel>();
        public ObservableCollection<UploadItemModel> UploadItemList
        {
            get
            {
                return _uploadItemList;
            }
            set
            {
                _uploadItemList = value;
                RaisePropertyChanged(nameof(UploadItemList));
                RaisePropertyChanged(nameof(UploadProgress));
            }
        }
        /// <summary>
        /// Items being canceled are left out. An empty file counts as one unit, done when uploaded
        /// or skipped. A skipped item counts as fully uploaded whatever UploadBytes says. Example:
        /// one finished empty file plus 49 of 99 bytes gives (1+49)*100/(1+99) = 50.
        /// </summary>
        public double UploadProgress
        {
            get
            {
                long _totalBytes = 0;
                long _uploadBytes = 0;
                for (int i = 0; i < UploadItemList.Count; i++)
                {
                    if (UploadItemList[i].UploadTag != (int)UploadEnum.Canceling)
                    {
                        if (UploadItemList[i].TotalBytes == 0)
                        {
                            _totalBytes++;
                            if ((int)UploadEnum.Uploaded == UploadItemList[i].UploadTag || (int)UploadEnum.Cancelled == UploadItemList[i].UploadTag)
                            {
                                _uploadBytes++;
                            }
                        }
                        else if ((int)UploadEnum.Cancelled == UploadItemList[i].UploadTag)
                        {
                            _totalBytes += UploadItemList[i].TotalBytes;
                            _uploadBytes += UploadItemList[i].TotalBytes;
                        }
                        else
                        {
                            _totalBytes += UploadItemList[i].TotalBytes;
                            _uploadBytes += UploadItemList[i].UploadBytes;
                        } 
                    }                                     
                }             
                // Long division truncates, so 2 of 3 bytes reads 66, and a list holding only
                // canceling items gives 0.
                return _totalBytes == 0 ? 0 : _uploadBytes * 100 / _totalBytes;
            }
            set//定义set，防止UI控件绑定对象时报错
            { 
                RaisePropertyChanged(nameof(UploadProgress));
            }
        }
    }
}
