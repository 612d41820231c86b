/*
 * Defines JSON request bodies for listing, adding, editing, deleting and checking contact mail
 * addresses. Two shapes are used. The list and delete models extend CommonParameters directly.
 * ContactMailRequestModel, ContactMailEditRequestModel and MailCheckRequestModel only wrap a
 * parameters object under the "parameters" key. MailRequestModel declares no members, so it
 * serializes as an empty object.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    /// <summary>
    /// MailRequestModel
    /// </summary>
    public class MailRequestModel
    {
    }

    /// <summary>
    /// Not wrapped under "parameters". rows and page are ints and are 0 when not set. sidx and sord
    /// are free strings sent exactly as given.
    /// </summary>
    [JsonObject]
    public class ContactMailListRequestModel : CommonParameters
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
        /// Sent as a string, unlike operation_original in MailCheckParameters, which is an int.
        /// </summary>
        [JsonProperty("original")]
        public string original { get; set; }
    }

    /// <summary>
    /// Wraps ContactMailParameters under the "parameters" key.
    /// </summary>
    [JsonObject]
    public class ContactMailRequestModel
    {
        /// <summary>
        /// parameters
        /// </summary>
        [JsonProperty("parameters")]
        public ContactMailParameters parameters{ get; set; }
    }

    /// <summary>
    /// Each key is snake_case while the summaries use camelCase names; the JsonProperty string,
    /// including the spelling "telphone", is what goes on the wire.
    /// </summary>
    [JsonObject]
    public class ContactMailParameters : CommonParameters
    {
        /// <summary>
        /// mailAddress
        /// </summary>
        [JsonProperty("mail_address")]
        public string mail_address { get; set; }

        /// <summary>
        /// userName
        /// </summary>
        [JsonProperty("user_name")]
        public string user_name { get; set; }

        /// <summary>
        /// companyName
        /// </summary>
        [JsonProperty("company_name")]
        public string company_name { get; set; }

        /// <summary>
        /// telphone
        /// </summary>
        [JsonProperty("telphone")]
        public string telphone { get; set; }

        /// <summary>
        /// note
        /// </summary>
        [JsonProperty("note")]
        public string note { get; set; }

    }

    /// <summary>
    /// Same wrapping as ContactMailRequestModel, but for the edit parameters.
    /// </summary>
    [JsonObject]
    public class ContactMailEditRequestModel
    {
        /// <summary>
        /// parameters
        /// </summary>
        [JsonProperty("parameters")]
        public ContactMailEditParameters parameters { get; set; }
    }

    /// <summary>
    /// Carries both old_mail_address and new_mail_address, alongside the same contact fields as
    /// ContactMailParameters.
    /// </summary>
    [JsonObject]
    public class ContactMailEditParameters : CommonParameters
    {
        /// <summary>
        /// newMailAddress
        /// </summary>
        [JsonProperty("new_mail_address")]
        public string new_mail_address { get; set; }

        /// <summary>
        /// oldMailAddress
        /// </summary>
        [JsonProperty("old_mail_address")]
        public string old_mail_address { get; set; }

        /// <summary>
        /// userName
        /// </summary>
        [JsonProperty("user_name")]
        public string user_name { get; set; }

        /// <summary>
        /// companyName
        /// </summary>
        [JsonProperty("company_name")]
        public string company_name { get; set; }

        /// <summary>
        /// telphone
        /// </summary>
        [JsonProperty("telphone")]
        public string telphone { get; set; }

        /// <summary>
        /// note
        /// </summary>
        [JsonProperty("note")]
        public string note { get; set; }
    }


    /// <summary>
    /// Not wrapped under "parameters". mail_address is an array, so several addresses go in one
    /// request, and an empty array sends none.
    /// </summary>
    [JsonObject]
    public class ContactMailDeleteRequestModel : CommonParameters
    {
        /// <summary>
        /// mail_address
        /// </summary>
        [JsonProperty("mail_address")]
        public string[] mail_address { get; set; }
    }
    /// <summary>
    /// MailCheckRequestModel
    /// </summary>
    public class MailCheckRequestModel
	{
		/// <summary>
		/// parameters
		/// </summary>
		[JsonProperty("parameters")]
		public MailCheckParameters parameters { get; set; }
	}

	/// <summary>
	/// MailCheckParameters
	/// </summary>
	public class MailCheckParameters : CommonParameters
	{
        /// <summary>
        /// operation_original
        /// </summary>
        [JsonProperty("operation_original")]
        public int operation_original { get; set; }

        /// <summary>
        /// mail_address
        /// </summary>
        [JsonProperty("mail_address")]
        public string mail_address { get; set; }
    }
}
