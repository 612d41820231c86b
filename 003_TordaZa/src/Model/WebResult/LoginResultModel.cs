/*
 * Maps the login reply: an access token, a flat set of user, company and feature values, and an
 * Operation object whose properties raise change notifications. Only access_token carries
 * JsonProperty; the rest bind by their own names. A missing key leaves a bool false, an int 0 and
 * a string null, so an absent flag reads as off.
 */
using Newtonsoft.Json;
using TordaZa.Model.Base;

namespace TordaZa.Model.WebResult
{
    [JsonObject]
    public class LoginResultModel : ResultAccessStatus
    {
        [JsonProperty("access_token")]
        public string access_token { get; set; }
        public string user_name { get; set; }
        public bool password_expired { get; set; }
        public bool first_password_modify { get; set; }
        public bool allow_password_modify { get; set; }
        public string company_name { get; set; }
        public int user_level { get; set; }
        public bool ai_search_flag { get; set; }
        public bool full_search_flag { get; set; }
        public bool version_flag { get; set; }
        public bool ad_ldap_evn_flag { get; set; }
        public string logo_url { get; set; }
        /// <summary>
        /// Null when the reply has no operation key, so callers must check it before reading its
        /// settings.
        /// </summary>
        public Operation operation { get; set; }
        public bool policy_show_flag { get; set; }
        public bool pass_change_flag { get; set; }
        public string user_num { get; set; }
        public string user_id { get; set; }
        public string user_mail_address { get; set; }
        public string last_manual_login_date { get; set; }
        public string login_name_show { get; set; }

        /// <summary>
        /// ログイン認証フラグ
        /// </summary>
        public int login_auth_flag { get; set; }
        /// <summary>
        /// ログイン認証メッセージ
        /// </summary>
        public string login_auth_msg { get; set; }
    }

    /// <summary>
    /// Each property follows one pattern: the setter stores the backing field first and then calls
    /// RaisePropertyChanged with the property's name, so listeners read the new value. The setter
    /// never compares the new value with the old one, so every assignment raises the event,
    /// including each one made during deserialization.
    /// </summary>
    public class Operation : INotifyBaseModel
    {
    private string _delete;
		/// <summary>
		/// Renaming a property means changing the string passed to RaisePropertyChanged as well;
		/// otherwise listeners are notified under the old name.
		/// </summary>
		public string delete 
		{
			get
			{
				return _delete;
			}
			set
			{
				_delete = value;
				RaisePropertyChanged("delete");
			}
		}
		private string _rename;
		public string rename 
		{
			get
			{
				return _rename;
			}
			set
			{
				_rename = value;
				RaisePropertyChanged("rename");
			}
		}
		private string _move;
		public string move 
		{
			get
			{
				return _move;
			}
			set
			{
				_move = value;
				RaisePropertyChanged("move");
			}
		}
		private string _copy;
		public string copy 
		{
			get
			{
				return _copy;
			}
			set
			{
				_copy = value;
				RaisePropertyChanged("copy");
			}
		}
		private string _mkdir;
		public string mkdir 
		{
			get
			{
				return _mkdir;
			}
			set
			{
				_mkdir = value;
				RaisePropertyChanged("mkdir");
			}
		}
		private string _upload;
		public string upload 
		{
			get
			{
				return _upload;
			}
			set
			{
				_upload = value;
				RaisePropertyChanged("upload");
			}
		}
		private string _link;
		public string link 
		{
			get
			{
				return _link;
			}
			set
			{
				_link = value;
				RaisePropertyChanged("link");
			}
		}
		/// <summary>
		/// timeout is the only int among these settings; the others are strings.
		/// </summary>
		private int _timeout;
		public int timeout 
		{
			get
			{
				return _timeout;
			}
			set
			{
				_timeout = value;
				RaisePropertyChanged("timeout");
			}
		}
		private string _camera;
		public string camera 
		{
			get
			{
				return _camera;
			}
			set
			{
				_camera = value;
				RaisePropertyChanged("camera");
			}
		}
		private string _printer;
		public string printer 
		{
			get
			{
				return _printer;
			}
			set
			{
				_printer = value;
				RaisePropertyChanged("printer");
			}
		}
    }


}
