using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
	/// <summary>
	/// VersionRequestModel
	/// </summary>
	[JsonObject]
	public class VersionRequestModel
	{
		/// <summary>
		/// parameters
		/// </summary>
		[JsonProperty("parameters")]
		public VersionParameters parameters { get; set; } = null;
	}

	/// <summary>
	/// VersionParameters
	/// </summary>
	[JsonObject]
	public class VersionParameters : CommonParameters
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
		/// size
		/// </summary>
		[JsonProperty("size")]
		public long size { get; set; }
	}
}
