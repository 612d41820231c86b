using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
	/// <summary>
	/// ShareDeleteRequestModel
	/// </summary>
	[JsonObject]
	public class ShareDeleteRequestModel : CommonParameters
	{
		/// <summary>
		/// type
		/// </summary>
		[JsonProperty("type")]
		public string type { get; set; }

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
		/// object_num
		/// </summary>
		[JsonProperty("object_num")]
		public string object_num { get; set; }
	}

	/// <summary>
	/// ShareListRequestModel
	/// </summary>
	[JsonObject]
	public class ShareListRequestModel : CommonParameters
	{
		/// <summary>
		/// key_word
		/// </summary>
		[JsonProperty("key_word")]
		public string key_word { get; set; }

		/// <summary>
		/// rows
		/// </summary>
		[JsonProperty("rows")]
		public int rows { get; set; }

		/// <summary>
		/// page
		/// </summary>
		[JsonProperty("page")]
		public int page { get; set; }

		/// <summary>
		/// sidx
		/// </summary>
		[JsonProperty("sidx")]
		public string sidx { get; set; }

		/// <summary>
		/// sord
		/// </summary>
		[JsonProperty("sord")]
		public string sord { get; set; }

		/// <summary>
		/// first_reload
		/// </summary>
		[JsonProperty("first_reload")]
		public int first_reload { get; set; }
	}

	/// <summary>
	/// ShareUserListRequestModel
	/// </summary>
	[JsonObject]
	public class ShareUserListRequestModel : CommonParameters
	{
		/// <summary>
		/// path_num
		/// </summary>
		[JsonProperty("path_num")]
		public string[] path_num { get; set; }

		/// <summary>
		/// object_num
		/// </summary>
		[JsonProperty("object_num")]
		public string object_num { get; set; }

        /// <summary>
        /// operation_origin
        /// </summary>
        [JsonProperty("operation_origin")]
        public string operation_origin { get; set; }
    }
}
