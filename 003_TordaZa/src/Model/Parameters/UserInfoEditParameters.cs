/*
 * Defines the request body for editing user settings. UserInfoEditRequestModel wraps
 * UserInfoEditParameters under the "parameters" key. The parameters extend CommonParameters with a
 * new password and its confirmation, a push language, a set of integer flags and two update
 * timestamps kept as strings.
 */
using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    /// <summary>
    /// UserInfoEditRequestModel
    /// </summary>
    [JsonObject]
    public class UserInfoEditRequestModel
    {
        /// <summary>
        /// parameters
        /// </summary>
        [JsonProperty("parameters")]
        public UserInfoEditParameters parameters { get; set; }
    }

    /// <summary>
    /// The password confirmation goes out under "password_confirm", not under the
    /// new_password_confirm name in its summary. Every flag is an int and is 0 when not assigned,
    /// so a request that leaves some flags unset sends 0 for them. The class has no [JsonObject]
    /// attribute, but Newtonsoft still writes its public properties under their JsonProperty names.
    /// </summary>
    public class UserInfoEditParameters : CommonParameters
    {
        #region public property

        /// <summary>
        /// new_password
        /// </summary>
        [JsonProperty("new_password")]
        public string new_password { get; set; }

        /// <summary>
        /// new_password_confirm
        /// </summary>
        [JsonProperty("password_confirm")]
        public string password_confirm { get; set; }

        /// <summary>
        /// userPushLang
        /// </summary>
        [JsonProperty("user_push_lang")]
        public int user_push_lang { get; set; }

        /// <summary>
        /// smartDeviceFlag
        /// </summary>
        [JsonProperty("smart_device_flag")]
        public int smart_device_flag { get; set; }

        /// <summary>
        /// fileDel
        /// </summary>
        [JsonProperty("file_del")]
        public int file_del { get; set; }

        /// <summary>
        /// file_name_modify
        /// </summary>
        [JsonProperty("file_name_modify")]
        public int file_name_modify { get; set; }

        /// <summary>
        /// file_move
        /// </summary>
        [JsonProperty("file_move")]
        public int file_move { get; set; }

        /// <summary>
        /// file_copy
        /// </summary>
        [JsonProperty("file_copy")]
        public int file_copy { get; set; }

        /// <summary>
        /// file_upload
        /// </summary>
        [JsonProperty("file_upload")]
        public int file_upload { get; set; }

        /// <summary>
        /// folder_create
        /// </summary>
        [JsonProperty("folder_create")]
        public int folder_create { get; set; }

        /// <summary>
        /// cooperate
        /// </summary>
        [JsonProperty("cooperate")]
        public int cooperate { get; set; }

        /// <summary>
        /// timeout
        /// </summary>
        [JsonProperty("timeout")]
        public int timeout { get; set; }

        /// <summary>
        /// file_camera
        /// </summary>
        [JsonProperty("file_camera")]
        public int file_camera { get; set; }

        /// <summary>
        /// file_print
        /// </summary>
        [JsonProperty("file_print")]
        public int file_print { get; set; }

        /// <summary>
        /// user_updated_date
        /// </summary>
        [JsonProperty("user_updated_date")]
        public string user_updated_date { get; set; }

        /// <summary>
        /// smart_updated_date
        /// </summary>
        [JsonProperty("smart_updated_date")]
        public string smart_updated_date { get; set; }

        #endregion
    }
}
