/*
 * Represents one entry of a shared-content list read from JSON. Most members are plain properties,
 * but virus_result and SizeShow raise change notifications through RaisePropertyChanged from
 * INotifyBaseModel, so views bound to them refresh when they are assigned. SizeShow has no
 * JsonProperty mapping and holds the display text for the size.
 */
using Newtonsoft.Json;
using TordaZa.Model.Base;

namespace TordaZa.Model.WebResult
{
    /// <summary>
    /// 共有リストコンテンツ情報クラス
    /// </summary>
    public class ShareListContent : INotifyBaseModel
    {
        /// <summary>
        /// Backing field for SizeShow; it starts as null, so SizeShow reads null until something
        /// assigns it.
        /// </summary>
        private string _sizeShow;
        /// <summary>
        /// Starts as "" so virus_result reads as an empty string before any value arrives.
        /// </summary>
        private string _virus_result = "";
        /// <summary>
        /// ユーザー番号
        /// </summary>
        [JsonProperty("object_num")]
        public string object_num { get; set; }
        /// <summary>
        /// ファイル名称
        /// </summary>
        [JsonProperty("name")]
        public string name { get; set; }
        /// <summary>
        /// 種類
        /// </summary>
        [JsonProperty("type")]
        public string type { get; set; }
        /// <summary>
        /// 更新時間
        /// </summary>
        [JsonProperty("update_time")]
        public string update_time { get; set; }
        /// <summary>
        /// サイズ
        /// </summary>
        [JsonProperty("size")]
        public double size { get; set; }
        /// <summary>
        /// ファイル拡張子
        /// </summary>
        [JsonProperty("extension")]
        public string extension { get; set; }
        /// <summary>
        /// 共有ユーザー番号
        /// </summary>
        [JsonProperty("from_user_num")]
        public string from_user_num { get; set; }
        /// <summary>
        /// 共有者ユーザー名
        /// </summary>
        [JsonProperty("from_user_name")]
        public string from_user_name { get; set; }
        /// <summary>
        /// サムネイル画像
        /// </summary>
        [JsonProperty("picture_thumbnail")]
        public string picture_thumbnail { get; set; }
        /// <summary>
        /// ファイル/フォルダのタグ
        /// </summary>
        [JsonProperty("object_tag")]
        public string object_tag { get; set; }
        /// <summary>
        /// 検索情報
        /// </summary>
        [JsonProperty("virus_result")]
        public string virus_result
        {
            get
            {
                // If null was assigned, for example from a JSON null, the getter stores "" and
                // returns it, so readers never get null; this repair raises no notification.
                return _virus_result ?? (_virus_result = "");
            }
            set
            {
                // Stores the value unchanged, null included; with no equality check, every
                // assignment raises a notification even when the value is the same.
                _virus_result = value;
                // The name is a string literal, so renaming the property without updating it stops
                // bound views from refreshing.
                RaisePropertyChanged("virus_result");
            }
        }

        /// <summary>
        /// リンク共有済みの場合は1を返す
        /// </summary>
        [JsonProperty("share_flag")]
        public int share_flag { get; set; }

        /// <summary>
        /// ビデオ選択結果
        /// </summary>
        [JsonProperty("video_preview_flag")]
        public string video_preview_flag { get; set; }

        /// <summary>
        /// 既読フラグ"1"が既読
        /// </summary>
        [JsonProperty("read_flag")]
        public int read_flag { get; set; }

        /// <summary>
        /// 端末登録共有情報
        /// </summary>
        [JsonProperty("file_update_time")]
        public string file_update_time { get; set; }

        /// <summary>
        /// 有効フラグ
        /// 0：ロック解除
        /// 1：ロック中
        /// 2：共有編集中
        /// </summary>
        [JsonProperty("dw_lock")]
        public int dw_lock { get; set; }


        /// <summary>
        /// Size 実サイズ or フォルダの場合は---表示
        /// </summary>
        public string SizeShow
        {
            get
            {
                // Returns the stored text as is, which may be null.
                return _sizeShow;
            }
            set
            {
                _sizeShow = value;
                // Passed as a literal string; it must match the property name for bindings to
                // update.
                RaisePropertyChanged("SizeShow");
            }
        }
    }
}
