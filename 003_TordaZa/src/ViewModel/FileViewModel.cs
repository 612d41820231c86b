/*
 * Bindable state for a view that lists remote files, built on PathViewModel: command properties
 * for the view's actions, the listed entries, and the FilesFoldersCopyMove parameter object with
 * its CopyOrMove method text. The commands are only declared here and stay null until something
 * assigns them. FileListData and FilesFoldersCopyMove start as empty objects, and CopyOrMove
 * starts as POST.
 */
using Prism.Commands;
using TordaZa.Model.Common;
using TordaZa.Model.Parameters;
using System.Collections.ObjectModel;

namespace TordaZa.ViewModel
{
    public class FileViewModel : PathViewModel
    {
        public DelegateCommand<object> AddFolderCommand { get; set; }
        public DelegateCommand<object> UploadCommand { get; set; }
        public DelegateCommand<object> OpenCommand { get; set; }
        public DelegateCommand<object> DownloadCommand { get; set; }
        public DelegateCommand<object> RenameCommand { get; set; }
        public DelegateCommand<object> CopyCommand { get; set; }
        public DelegateCommand<object> MoveCommand { get; set; }
        public DelegateCommand<object> DeleteCommand { get; set; }
        public DelegateCommand<object> DownloadLinkCommand { get; set; }
        public DelegateCommand<object> MyShareCommand { get; set; }
        public DelegateCommand<object> FavoriteCommand { get; set; }
        public DelegateCommand<object> TagCommand { get; set; }
        public DelegateCommand<object> VersionCommand { get; set; }
        public DelegateCommand<object> RestoreCommand { get; set; }
        public DelegateCommand<object> FileInfoCommand { get; set; }
        public DelegateCommand<object> ListInfoCommand { get; set; }
        public DelegateCommand<object> ListViewCommand { get; set; }

        /// <summary>
        /// Changes to the contents notify through ObservableCollection, but reassigning the
        /// property raises nothing.
        /// </summary>
        public ObservableCollection<FileListContent> FileListData { get; set; } = new ObservableCollection<FileListContent>();

        public FilesFoldersPathParameters FilesFoldersCopyMove { get; set; } = new FilesFoldersPathParameters();

        public string CopyOrMove { get; set; } = "POST"; //Copy 使用POST, Move使用PUT
    }
}
