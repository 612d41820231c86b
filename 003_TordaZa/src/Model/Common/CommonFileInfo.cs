using Newtonsoft.Json;

namespace TordaZa.Model.Common
{
	/// <summary>
	/// CommonFileInfo
	/// </summary>
	[JsonObject]
	public class CommonFileInfo
	{
		/// <summary>
		/// object_num
		/// </summary>
		[JsonProperty("object_num")]
		public string object_num { get; set; }

		/// <summary>
		/// object_name
		/// </summary>
		[JsonProperty("object_name")]
		public string object_name { get; set; }

		/// <summary>
		/// type
		/// </summary>
		[JsonProperty("type")]
		public string type { get; set; }
	}

	/// <summary>
	/// FilePath
	/// </summary>
	[JsonObject]
	public class FilePath
	{
		/// <summary>
		/// path_num
		/// </summary>
		[JsonProperty("path_num")]
		public string[] path_num { get; set; }

		/// <summary>
		/// path_name
		/// </summary>
		[JsonProperty("path_name")]
		public string path_name { get; set; }
        #region 制御の為にサーバから新規追加の項目
		/// <summary>
		/// show_path_num
		/// </summary>
		[JsonProperty("show_path_num")]
		public string[] show_path_num { get; set; }

		/// <summary>
		/// show_path_name
		/// </summary>
		[JsonProperty("show_path_name")]
		public string show_path_name { get; set; }
        #endregion

    }

    /// <summary>
    /// FilePathInfo
    /// </summary>
    [JsonObject]
    public class FilePathInfo
    {
        /// <summary>
        /// This pairs an object's own number and name with the path to it, in the same shape that
        /// FilePath uses.
        /// </summary>
        [JsonProperty("object_num")] 
        public string object_num { get; set; }

        [JsonProperty("object_name")] 
        public string object_name { get; set; }

		/// <summary>
		/// path_num is an array, while path_name is a single string, so the two are not
		/// index-aligned collections.
		/// </summary>
		[JsonProperty("path_num")]
		public string[] path_num { get; set; }

		[JsonProperty("path_name")]
		public string path_name { get; set; }
	}
}
