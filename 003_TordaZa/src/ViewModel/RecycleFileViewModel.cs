/*
 * Bindable state for a file list: FileViewType raises a change through INotifyBaseModel when set,
 * and FileListData is an observable collection that starts empty and notifies on its own changes.
 */
using TordaZa.Model.Base;
using TordaZa.Model.Common;
using System.Collections.ObjectModel;

namespace TordaZa.ViewModel
{
    class RecycleFileViewModel : INotifyBaseModel
    {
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

        public ObservableCollection<FileListContent> FileListData { get; set; } = new ObservableCollection<FileListContent>();
    }
}
