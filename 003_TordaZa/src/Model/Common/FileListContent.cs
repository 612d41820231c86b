/*
 * Holds one file-list entry mapped from JSON by Newtonsoft. Most fields are plain auto-properties.
 * virus_result, EditNameTag, EditFileName and SizeShow are backed by private fields and call
 * RaisePropertyChanged from the INotifyBaseModel base when set, so bound views can follow edits to
 * them.
 */
using Newtonsoft.Json;
using TordaZa.Model.Base;

namespace TordaZa.Model.Common
{
    /// <summary>
    /// FileListContent
    /// </summary>
    [JsonObject]
    public class FileListContent : INotifyBaseModel
    {
        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("object_num")]
        public string object_num { get; set; }

        [JsonProperty("type")]
        public string type { get; set; }

        [JsonProperty("update_time")]
        public string update_time { get; set; }

        /// <summary>
        /// size is a double, so a fractional or very large number in the JSON still parses; a
        /// separate display string for it is kept in SizeShow.
        /// </summary>
        [JsonProperty("size")]
        public double size { get; set; }

        [JsonProperty("access")]
        public int access { get; set; }

        [JsonProperty("extension")]
        public string extension { get; set; }

        [JsonProperty("favorite_num")]
        public int favorite_num { get; set; }

        [JsonProperty("picture_thumbnail")]
        public string picture_thumbnail { get; set; }

        [JsonProperty("object_tag")]
        public string object_tag { get; set; }

        /// <summary>
        /// The getter never returns null: if the field is null, for instance after a JSON null came
        /// through the setter, it is replaced by "" and stored without raising a notification.
        /// </summary>
        [JsonProperty("virus_result")]
        public string virus_result { get => _virus_result ?? (_virus_result = ""); set { _virus_result = value; RaisePropertyChanged(); } }

        [JsonProperty("lock_status")]
        public string lock_status { get; set; }

        [JsonProperty("scope")]
        public string scope { get; set; }

        /// <summary>
        /// A value of 1 matches WebAPIHelper.FileDeleteStatusEnum.Deleted.
        /// </summary>
        [JsonProperty("delete_flag")]
        public int delete_flag { get; set; }

        [JsonProperty("delete_time")]
        public string delete_time { get; set; }

        [JsonProperty("parent_object_num")]
        public string parent_object_num { get; set; }

        [JsonProperty("video_preview_flag")]
        public string video_preview_flag { get; set; }

        [JsonProperty("only_name")]
        public string only_name { get; set; }

        [JsonProperty("from_user_name")]
        public string from_user_name { get; set; }

        [JsonProperty("from_user_num")]
        public string from_user_num { get; set; }

        [JsonProperty("share_flag")]
        public string share_flag { get; set; }

        /// <summary>
        /// Unlike the other keys this one is camelCase, and the JSON is matched against the
        /// attribute string, not the property name.
        /// </summary>
        [JsonProperty("fileLocation")]
        public string fileLocation { get; set; }

        /// <summary>
        /// read_flag
        /// </summary>
        [JsonProperty("read_flag")]
        public int read_flag { get; set; }

        /// <summary>
        /// upload_notice_flag
        /// </summary>
        [JsonProperty("upload_notice_flag")]
        public int upload_notice_flag { get; set; }

        /// <summary>
        /// dw_lock
        /// </summary>
        [JsonProperty("dw_lock")]
        public int dw_lock { get; set; }

        /// <summary>
        /// expire_date
        /// </summary>
        [JsonProperty("expire_date")]
        public string expire_date { get; set; }

        /// <summary>
        /// edit name tag
        /// </summary>
        public int EditNameTag
        {
            get => _editNameTag;
            set
            {
                // The field is stored before RaisePropertyChanged, so a handler that reads
                // EditNameTag gets the new value; EditFileName and SizeShow use the same order.
                _editNameTag = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// edit filename
        /// </summary>
        public string EditFileName
        {
            get => _editFileName;
            set
            {
                _editFileName = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// size
        /// </summary>
        public string SizeShow
        {
            get => _sizeShow;
            set
            {
                _sizeShow = value;
                RaisePropertyChanged();
            }
        }
        #region private var
        private string _virus_result = "";
        private int _editNameTag;
        private string _editFileName;
        private string _sizeShow;
        #endregion
    }
}
