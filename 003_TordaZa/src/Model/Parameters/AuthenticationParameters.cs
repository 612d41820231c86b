/*
 * Defines JSON request bodies for a password change, a logout and a sign-on check.
 * PasswordParameters and LogoutParameters extend CommonParameters with their own fields.
 * LogoutRequestModel and the sign-on check model nest their parameters object under the
 * "parameters" key. The sign-on check parameters do not derive from CommonParameters, so they
 * carry only the six keys declared there.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    /// <summary>
    /// PasswordParameters
    /// </summary>
    [JsonObject]
    public class PasswordParameters : CommonParameters
	{
		#region public property

		/// <summary>
		/// new_password
		/// </summary>
		[JsonProperty("new_password")]
		public string new_password { get; set; } = null;

        /// <summary>
        /// confirm_password
        /// </summary>
        [JsonProperty("confirm_password")]
        public string confirm_password { get; set; } = null;
		#endregion
	}
	/// <summary>
	/// LogoutRequestModel
	/// </summary>
	[JsonObject]
	public class LogoutRequestModel
	{
		#region  public property

		/// <summary>
		/// parameters
		/// </summary>
		[JsonProperty("parameters")]
		public LogoutParameters parameters { get; set; } = null;
		#endregion
	}
	/// <summary>
	/// LogoutParameters
	/// </summary>
	[JsonObject]
	public class LogoutParameters : CommonParameters
	{
		#region public property

		/// <summary>
		/// domain
		/// </summary>
		[JsonProperty("domain")]
		public string domain { get; set; } = null;
		#endregion
	}

	/// <summary>
	/// HenngeoneSignonCheckRequestModel
	/// </summary>
	[JsonObject]
	public class HenngeoneSignonCheckRequestModel
	{
		#region public property

		/// <summary>
		/// Starts as null, so it must be assigned before serializing for the body to hold any
		/// parameters.
		/// </summary>
		[JsonProperty("parameters")]
		public HenngeoneSignonCheckParameters parameters { get; set; } = null;

		#endregion
	}

	/// <summary>
	/// HenngeoneSignonCheckParameters
	/// </summary>
	[JsonObject]
	public class HenngeoneSignonCheckParameters
	{
		#region public property

		/// <summary>
		/// Every key in this class starts as null and holds only what the caller assigns.
		/// </summary>
		[JsonProperty("webapi_key")]
		public string webapi_key { get; set; } = null;

		[JsonProperty("access_system")]
		public string access_system { get; set; } = null;

		[JsonProperty("uuid")]
		public string uuid { get; set; } = null;

		[JsonProperty("lang")]
		public string lang { get; set; } = null;

		[JsonProperty("domain")]
		public string domain { get; set; } = null;
		[JsonProperty("redirect_uri")]
		public string redirect_uri { get; set; } = null;
		#endregion
	}
}
