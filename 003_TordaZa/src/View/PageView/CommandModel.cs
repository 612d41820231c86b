/*
 * Holds a set of parameterized commands and a view-type string for binding from a page, built on
 * Prism's BindableBase so that view-type changes notify bound controls. The command properties
 * hold no logic here; each stays null until a caller assigns a DelegateCommand to it.
 */
using Prism.Commands;
using Prism.Mvvm;
using System.Windows;

namespace TordaZa.View.PageView
{
    public class CommandModel : BindableBase
    {
        private string _fileViewType;


        /// <summary>
        /// Every command takes an untyped object parameter, so handlers must cast or check whatever
        /// value the binding passes.
        /// </summary>
        public DelegateCommand<object> AddFolderCommand { get; set; }
        public DelegateCommand<object> UploadCommand { get; set; }
        public DelegateCommand<object> PasteCommand { get; set; }
        public DelegateCommand<object> OpenCommand { get; set; }
        public DelegateCommand<object> DownloadCommand { get; set; }
        public DelegateCommand<object> RenameCommand { get; set; }
        public DelegateCommand<object> CopyCommand { get; set; }
        public DelegateCommand<object> MoveCommand { get; set; }
        public DelegateCommand<object> DeleteCommand { get; set; }
        public DelegateCommand<object> MoreOpeningCommand { get; set; }
        public DelegateCommand<object> DownloadLinkCommand { get; set; }
        public DelegateCommand<object> MyShareCommand { get; set; }
        public DelegateCommand<object> FavoriteCommand { get; set; }
        public DelegateCommand<object> UnfavoriteCommand { get; set; }
        public DelegateCommand<object> TagCommand { get; set; }
        public DelegateCommand<object> VersionCommand { get; set; }
        public DelegateCommand<object> FileInfoCommand { get; set; }
        public DelegateCommand<object> ListInfoCommand { get; set; }
        public DelegateCommand<object> ListViewCommand { get; set; }
        public DelegateCommand<object> RestoreCommand { get; set; }

        public string FileViewType
        {
            get { return _fileViewType; }
            // Raises PropertyChanged on every assignment, even an unchanged value, since it skips
            // the equality check that SetProperty would make.
            set { _fileViewType = value; RaisePropertyChanged("FileViewType"); }
        }
    }
}
