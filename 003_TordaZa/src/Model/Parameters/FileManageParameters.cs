using Newtonsoft.Json;
using System.Collections.Generic;
#pragma warning disable IDE1006
namespace TordaZa.Model.Parameters
{
	/// <summary>
	/// RecycleDeleteRequestModel
	/// </summary>
	[JsonObject]
	public class RecycleDeleteRequestModel : CommonParameters
	{
		/// <summary>
		/// file_list
		/// </summary>
		[JsonProperty("file_list")]
		public List<RecycleDeleteFileList> file_list { get; set; }
	}

	/// <summary>
	/// RecycleDeleteFileList
	/// </summary>
	public class RecycleDeleteFileList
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

		/// <summary>
		/// scope
		/// </summary>
		[JsonProperty("scope")]
		public string scope { get; set; }
	}

	/// <summary>
	/// RecycleRestoreRequestModel
	/// </summary>
	[JsonObject]
	public class RecycleRestoreRequestModel
	{
		/// <summary>
		/// parameters
		/// </summary>
		[JsonProperty("parameters")]
		public RecycleRestoreParameters parameters { get; set; }
	}

	/// <summary>
	/// RecycleRestoreParameters
	/// </summary>
	public class RecycleRestoreParameters : CommonParameters
	{
		/// <summary>
		/// file_list
		/// </summary>
		[JsonProperty("file_list")]
		public List<RestoreContent> file_list { get; set; }
	}

	/// <summary>
	/// RestoreContent
	/// </summary>
	public class RestoreContent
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

		/// <summary>
		/// scope
		/// </summary>
		[JsonProperty("scope")]
		public string scope { get; set; }

		/// <summary>
		/// new_object_name
		/// </summary>
		[JsonProperty("new_object_name")]
		public string new_object_name { get; set; }

		/// <summary>
		/// to_folder_num
		/// </summary>
		[JsonProperty("to_folder_num")]
		public string to_folder_num { get; set; }

	}

	/// <summary>
	/// RemoveFilesFoldersRequestModel
	/// </summary>
	[JsonObject]
	public class RemoveFilesFoldersRequestModel : CommonParameters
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

		/// <summary>
		/// file_list
		/// </summary>
		[JsonProperty("file_list")]
		public List<RemoveFileList> file_list { get; set; }

		/// <summary>
		/// branch
		/// </summary>
		[JsonProperty("branch")]
		public string branch { get; set; }

        /// <summary>
        /// operation_user_num
        /// </summary>
        [JsonProperty("operation_user_num")]
        public string operation_user_num { get; set; }
    }

    /// <summary>
    /// RemoveFileList
    /// </summary>
    [JsonObject]
	public class RemoveFileList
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
}
