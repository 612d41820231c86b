/*
 * Defines the request body for a term-state update, whose parameters add nothing to
 * CommonParameters, and a model for upgrade information.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    /// <summary>
    /// TermStateUpdateRequestModel
    /// </summary>
    public class TermStateUpdateRequestModel
    {
    #region public property

    /// <summary>
    /// parameters
    /// </summary>
    [JsonProperty("parameters")]
    public TermStateUpdateRequestParameters parameters { get; set; }

    #endregion

    }

    /// <summary>
    /// TermStateUpdateRequestParameters
    /// </summary>
    [JsonObject]
    public class TermStateUpdateRequestParameters : CommonParameters
    {
       
    }

    /// <summary>
    ///  UpgradeInfoModel
    /// </summary>
    public class UpgradeInfoModel
    {
        /// <summary>
        /// parameters
        /// </summary>
        public UpgradeInfoParameters parameters { get; set; }
    }

    /// <summary>
    ///  UpgradeInfoParameters
    /// </summary>
    public class UpgradeInfoParameters
    {
        /// <summary>
        /// UpgradeInfoModel and this class have no JsonProperty attributes, so the JSON keys are
        /// the property names themselves, and renaming a property changes its key.
        /// </summary>
        public string company_subdomain { get; set; }

        public string user_id { get; set; }

        public string uuid { get; set; }

        public string msg_info { get; set; }
    }
}
