/*
 * Maps a folder-tree reply. filelist holds a list of nodes and an access value for their parent.
 * Each node carries its own object_num and a parent_object_num that names another node, along with
 * a children flag and an access level.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TordaZa.Model.WebResult
{
    /// <summary>
    /// Beyond the inherited members only filelist is mapped; a reply without that key leaves it
    /// null.
    /// </summary>
    public class FileFolderListResultModel : ResultAccessStatus
    {
        [JsonProperty("filelist")]
        public FileFolderList filelist { get; set; }

    }

    /// <summary>
    /// Expression class for serialization
    /// </summary>
    public class FileFolderList
    {
        [JsonProperty("content")]
        public List<FolderListContent> content { get; set; }

        /// <summary>
        /// parent_access is an int, so a missing key cannot be told apart from an explicit 0.
        /// </summary>
        [JsonProperty("parent_access")]
        public int parent_access { get; set; }
    }

    /// <summary>
    ///ファイルリスト中身
    /// </summary>
    public class FolderListContent
    {
        /// <summary>
        /// ファイル名・オブジェクト名
        /// </summary>
        [JsonProperty("name")]
        public string name { get; set; }

        /// <summary>
        /// オブジェクト番号
        /// </summary>
        [JsonProperty("object_num")]
        public string object_num { get; set; }

        /// <summary>
        /// 子要素有無制御フラグ
        /// </summary>
        [JsonProperty("children")]
        public int children { get; set; }

        /// <summary>
        /// パスオブジェクト番号
        /// </summary>
        [JsonProperty("parent_object_num")]
        public string parent_object_num { get; set; }

        /// <summary>
        /// アクセス権限
        /// </summary>
        [JsonProperty("access")]
        public int access { get; set; }

        /// <summary>
        /// 相対オブジェクト番号
        /// </summary>
        [JsonProperty("target")]
        public string target { get; set; }
    }
}
