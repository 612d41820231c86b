/*
 * Describes one file kept offline: the local_ fields describe the copy on disk, and the plain
 * fields hold the server's attributes. A key_file above zero makes SaveOffline update the SQLite
 * row instead of inserting one. Most members are plain auto-properties that raise no change. Only
 * change_status, EditNameTag, EditFileName, SizeShow and FileLocation notify through
 * INotifyBaseModel, each under the literal name it passes.
 */
using TordaZa.Model.Base;

namespace TordaZa.ViewModel
{
    public class OfflineFileInfoModel : INotifyBaseModel
    {
        public int key_file { get; set; }
        public int key_user { get; set; }
        public int parent_key { get; set; }
        /// <summary>
        /// For saved records GetFileInfo aligns this with name, deleting the local file under the
        /// old name first.
        /// </summary>
        public string local_name { get; set; }
        public string local_path_num { get; set; }
        public string local_path_name { get; set; }
        /// <summary>
        /// GetFileInfo copies update_time here as well, so both match right after a refresh.
        /// </summary>
        public string local_update_time { get; set; }
        /// <summary>
        /// After an offline download this holds the total byte count received.
        /// </summary>
        public long local_size { get; set; }
        public string download_time { get; set; }

        public string object_num { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Text of comma-joined path numbers, as GetFileInfo writes it.
        /// </summary>
        public string path_num { get; set; }
        public string path_name { get; set; }
        public string type { get; set; }
        public long size { get; set; }
        public string update_time { get; set; }
        public string access { get; set; }
        public string extension { get; set; }
        public string picture_thumbnail { get; set; }
        public string scope { get; set; }
        public string parent_object_num { get; set; }
        public string video_preview_flag { get; set; }
        public string delete_time { get; set; }
        public string from_user_name { get; set; }
        public string from_user_num { get; set; }
        public string share_flag { get; set; }
        private string _change_status;
        /// <summary>
        /// SaveOffline sets this to the numeric text of OfflineChangeStatusEnum.None.
        /// </summary>
        public string change_status
        {
            get
            {
                return _change_status;
            }
            set
            {
                _change_status = value;
                RaisePropertyChanged("change_status");
            }
        }
        private int _editNameTag;
        public int EditNameTag
        {
            get
            {
                return _editNameTag;
            }
            set
            {
                _editNameTag = value;
                RaisePropertyChanged("EditNameTag");
            }
        }
        private string _editFileName;
        public string EditFileName
        {
            get
            {
                return _editFileName;
            }
            set
            {
                _editFileName = value;
                RaisePropertyChanged("EditFileName");
            }
        }

        private string _sizeShow;
        public string SizeShow
        {
            get
            {
                return _sizeShow;
            }
            set
            {
                _sizeShow = value;
                RaisePropertyChanged("SizeShow");
            }
        }

        private string _fileLocation;
        public string FileLocation
        {
            get
            {
                return _fileLocation;
            }
            set
            {
                _fileLocation = value;
                RaisePropertyChanged("FileLocation");
            }
        }
    }
}
