/*
 * Wraps each server web API action the client uses in a static method that fills a request model,
 * serializes it to JSON and sends it through WebAPIHelper with LocalSetting.BaseUrl, an action
 * name and an HTTP method. Most methods route through CommonResultFunc or the non-generic
 * ResultFunc. These first check the network, then round-trip the raw reply through JSON into the
 * wanted result type and set access_status.success from the reply code. Login, Logout, MailCheck,
 * GetSize and GetTerms build and send their message themselves and skip both the network check and
 * the success flag. GetProxy and GetProxyAuthCache turn the stored proxy settings into an
 * IWebProxy carrying credentials. Shared state comes from LocalSetting: base URL, session info,
 * language, proxy info, and the upgrade-cancel flag that blanks the version field on some
 * requests.
 */
using TordaZa.Model.Common;
using TordaZa.Model.Parameters;
using TordaZa.Model.WebResult;
using TordaZa.Utils;
using static TordaZa.Utils.WebAPIHelper;
using TordaZa.View.WinView;
using TordaZa.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace TordaZa.View
{
    /// <summary>
    /// Holds no state of its own: every member is static and each sending method creates its own
    /// WebAPIHelper, so calls share only what LocalSetting holds.
    /// </summary>
    public class APIFunc
    {
        /// <summary>
        /// 共通通信処理クラス
        /// </summary>
        /// <typeparam name="T">リクエストモデル</typeparam>
        /// <param name="requestModel">リクエストモデル</param>
        /// <param name="action">アクション</param>
        /// <param name="method">リクエストメソッド種別</param>
        /// <returns></returns>
        public static ResultAccessStatus ResultFunc<T>(T requestModel, string action, string method, bool isShowMsg = true)
        {
            // Non-generic form of CommonResultFunc. The reply is always read as a plain
            // ResultAccessStatus, and T carries no class constraint. The request is serialized
            // with JavaScriptSerializer rather than JsonUtil. Returns null when offline, when the
            // reply carries no value, or when an exception is thrown before result is assigned.
            ResultAccessStatus result = null;

            try
            {
                // The offline check runs before any serialization, so an offline call builds and
                // sends nothing. It returns null, the same value callers get for a failed
                // exchange, so null alone does not tell them which of the two happened.
                if (!CommonUtils.IsNetworkConnected())
                {
                    if (isShowMsg)
                    {
                        // The toast is marshalled onto the UI thread with a blocking Invoke
                        // because this method can run off that thread. Passing isShowMsg as false
                        // suppresses only the toast; the method still returns null.
                        App.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_NetworkUnConnected").ToString(), true, 3000);
                        }));
                    }
                    return null;
                }

                JavaScriptSerializer serializer = new JavaScriptSerializer();
                // The whole request model becomes the JSON body that WebAPIHelper receives as a
                // string, together with the base URL, action and method set below.
                string parameter = serializer.Serialize(requestModel);

                MessageBasic message = new MessageBasic()
                {
                    BaseUrl = LocalSetting.BaseUrl,
                    Action = action,
                    Method = method,
                    JsonParameter = parameter
                };

                WebAPIHelper helper = new WebAPIHelper();
                MessageResult messageRet = helper.Send(message);

                if (messageRet.ResultValue != null)
                {
                    // ResultValue is an untyped object, so it is serialized back to JSON and
                    // parsed again into ResultAccessStatus. This round trip is what turns the
                    // loose reply into the typed model.
                    result = (ResultAccessStatus)JsonUtil.Json2Object(JsonUtil.Object2JsonString(messageRet.ResultValue), typeof(ResultAccessStatus));
                    if (result != null && result.access_status != null)
                    {
                        // The numeric code is mapped to its ResultCodeEnum member name, and
                        // success becomes true only when that name is exactly "success". Any other
                        // defined code gives false, and so does a code with no matching member,
                        // because GetName then returns null. The flag is always overwritten, so a
                        // success value carried in the reply JSON is ignored.
                        String resultCode = Enum.GetName(typeof(ResultCodeEnum), (int)result.access_status.code);
                        if ("success".Equals(resultCode))
                        {
                            result.access_status.success = true;
                        }
                        else
                        {
                            result.access_status.success = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed. If the exception comes after result was
                // assigned, that partly processed result is still returned.
                LogUtil.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// Generic core used by most wrappers in this class. T is the request model and U the reply
        /// type. U must derive from ResultAccessStatus so that access_status is reachable for the
        /// success flag. Example: CommonResultFunc&lt;FilelistRequestModel,
        /// FilelistResultModel&gt;(request, "filelist", "GET") sends request as JSON to the
        /// filelist action. It returns a FilelistResultModel with success set, or null.
        /// </summary>
        public static U CommonResultFunc<T, U>(T requestModel, string action, string method, bool isShowMsg = true) where T : class where U : ResultAccessStatus
        {
            // default(U) is null because the constraint makes U a class type, so the early-return
            // and failure paths both hand back null.
            U result = default(U);
            try
            {
                if (!CommonUtils.IsNetworkConnected())
                {
                    if (isShowMsg)
                    {
                        App.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            LocalSetting.ToastMessageShow(LocalSetting.GetLanguageResources("Msg_NetworkUnConnected").ToString(), true, 3000);
                        }));
                    }
                    // Returning null here compiles only because U is constrained to a reference
                    // type through ResultAccessStatus.
                    return null;
                }
                // JsonUtil.Object2JsonString is used here, where ResultFunc uses
                // JavaScriptSerializer. The two helpers do not share a serializer.
                string parameter = JsonUtil.Object2JsonString(requestModel);

                MessageBasic message = new MessageBasic()
                {
                    BaseUrl = LocalSetting.BaseUrl,
                    Action = action,
                    Method = method,
                    JsonParameter = parameter
                };

                WebAPIHelper helper = new WebAPIHelper();
                MessageResult messageRet = helper.Send(message);
                // A null ResultValue leaves result at its default. Callers therefore get null for
                // an empty reply as well as for an offline or failed call.
                if (messageRet.ResultValue != null)
                {
                    // The reply is serialized again and parsed into U, the concrete type the
                    // caller asked for, so subtype fields such as list contents are filled from
                    // the reply.
                    result = (U)JsonUtil.Json2Object(JsonUtil.Object2JsonString(messageRet.ResultValue), typeof(U));
                    if (result != null && result.access_status != null)
                    {
                        // Keep this mapping in step with ResultFunc. Callers such as
                        // RecycleRestoreCheck read success after these helpers have set it.
                        String resultCode = Enum.GetName(typeof(ResultCodeEnum), (int)result.access_status.code);
                        if ("success".Equals(resultCode))
                        {
                            result.access_status.success = true;
                        }
                        else
                        {
                            result.access_status.success = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from serialization, sending or conversion are logged here and not
                // rethrown to the wrapper methods.
                LogUtil.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// プロキシ情報設定
        /// </summary>
        /// <returns></returns>
        public static IWebProxy GetProxy()
        {
            // Null covers three cases: no proxy info stored, manual mode without an IP, and any
            // exception while building the proxy.
            IWebProxy webProxy = null;
            try
            {
                // プロキシ情報設定
                if (LocalSetting.ProxyInfo != null)
                {
                    // Modes are stored as strings holding the enum's integer value, so each
                    // comparison converts the enum to int and then to string. A stored mode that
                    // matches neither Manual nor SystemWeb falls to the last branch.
                    if (((int)ProxyModeEnum.Manual).ToString() == LocalSetting.ProxyInfo.Proxy_Mode)
                    {
                        // In manual mode an empty IP leaves webProxy null, so the port and auth
                        // settings are not used at all.
                        if (!string.IsNullOrEmpty(LocalSetting.ProxyInfo.Proxy_Ip))
                        {
                            string proxyAddress = LocalSetting.ProxyInfo.Proxy_Ip;
                            // The port is optional. An Ip value with a Port of 8080 becomes Ip
                            // followed by ":8080", while an empty Port leaves the address as the
                            // Ip alone.
                            if (!string.IsNullOrEmpty(LocalSetting.ProxyInfo.Proxy_Port))
                            {
                                proxyAddress += ":" + LocalSetting.ProxyInfo.Proxy_Port;
                            }
                            WebProxy proxy = new WebProxy(proxyAddress);
                            // Local addresses are not bypassed, and the logged-on user's default
                            // credentials are not sent; only credentials from the stored settings
                            // apply.
                            proxy.BypassProxyOnLocal = false;
                            proxy.UseDefaultCredentials = false;
                            webProxy = proxy;
                            // Credentials are attached only when an auth type other than None is
                            // stored. They are keyed to proxy.Address, the URI that WebProxy built
                            // from the address string, so the cache entry matches the proxy
                            // actually in use.
                            if (((int)ProxyAuthEnum.None).ToString() != LocalSetting.ProxyInfo.Proxy_Auth)
                            {
                                webProxy.Credentials = GetProxyAuthCache(LocalSetting.ProxyInfo, proxy.Address);
                            }
                        }
                    }
                    else if (((int)ProxyModeEnum.SystemWeb).ToString() == LocalSetting.ProxyInfo.Proxy_Mode)
                    {
                        // In system mode the operating system's proxy settings are used. GetProxy
                        // resolves which proxy would serve LocalSetting.ProxyHttpUrl, and that
                        // resolved URI keys the credentials.
                        webProxy = WebRequest.GetSystemWebProxy();
                        Uri proxyUri = new Uri(LocalSetting.ProxyHttpUrl);
                        Uri proxyAddress = webProxy.GetProxy(proxyUri);
                        if (((int)ProxyAuthEnum.None).ToString() != LocalSetting.ProxyInfo.Proxy_Auth)
                        {
                            webProxy.Credentials = GetProxyAuthCache(LocalSetting.ProxyInfo, proxyAddress);
                        }
                    }
                    else
                    {
                        // Any other mode yields a WebProxy with no address, so requests through it
                        // go direct.
                        webProxy = new WebProxy();
                    }
                }

            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return webProxy;
        }

        /// <summary>
        /// 認証情報設定
        /// </summary>
        /// <param name="proxyInfo">プロキシ情報</param>
        /// <param name="proxyUri">プロキシURL</param>
        /// <returns></returns>
        public static CredentialCache GetProxyAuthCache(ProxyInfoModel proxyInfo, Uri proxyUri)
        {
            // Always returns a cache object. It is left empty when the stored auth type is not
            // Basic, Digest or NTLM. It is also empty when building the entry throws, for example
            // because CredentialCache.Add rejects a null proxyUri, since the bare catch swallows
            // every exception.
            CredentialCache proxyCredentialCache = new CredentialCache();
            try
            {
                // One credential built from the stored user id and password serves all three
                // schemes; the stored auth value only picks the scheme name it is registered
                // under.
                NetworkCredential crendential = new NetworkCredential(proxyInfo.Proxy_UserId, proxyInfo.Proxy_Psd);
                if (((int)ProxyAuthEnum.Basic).ToString() == proxyInfo.Proxy_Auth)
                {
                    // Each scheme string is the name the HTTP stack looks up in the cache when the
                    // proxy challenges with that scheme, so the three spellings must stay as they
                    // are.
                    proxyCredentialCache.Add(proxyUri, "Basic", crendential);
                }
                else if (((int)ProxyAuthEnum.Digest).ToString() == proxyInfo.Proxy_Auth)
                {
                    proxyCredentialCache.Add(proxyUri, "Digest", crendential);
                }
                else if (((int)ProxyAuthEnum.NTLM).ToString() == proxyInfo.Proxy_Auth)
                {
                    proxyCredentialCache.Add(proxyUri, "NTLM", crendential);
                }
            }
            catch
            {
            }
            return proxyCredentialCache;
        }

        /// <summary>
        /// ログイン通信処理クラス
        /// </summary>
        /// <param name="loginRequest">リクエストパラメータ</param>
        /// <returns></returns>
        public static LoginResultModel Login(LoginRequestModel loginRequest)
        {
            // Login builds its own message instead of using CommonResultFunc. It does no network
            // check, shows no offline toast and leaves access_status.success as parsed from the
            // reply, so callers judge the outcome from the model's own fields. It returns null
            // when the reply is empty or an exception is logged.
            LoginResultModel result = null;

            try
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                string parameter = serializer.Serialize(loginRequest);

                MessageBasic message = new MessageBasic()
                {
                    BaseUrl = LocalSetting.BaseUrl,
                    Action = "login",
                    Method = "POST",
                    JsonParameter = parameter
                };

                WebAPIHelper helper = new WebAPIHelper();
                MessageResult messageRet = helper.Send(message);

                if (messageRet.ResultValue != null)
                {
                    result = (LoginResultModel)JsonUtil.Json2Object(JsonUtil.Object2JsonString(messageRet.ResultValue), typeof(LoginResultModel));
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// 5分以内二重認証情報取得処理
        /// </summary>
        /// <param name="loginFactorAuthParameters"></param>
        /// <returns></returns>
        public static ResultAccessStatus GetFactorAuth(LoginFactorAuthParameters loginFactorAuthParameters)
        {
            // The parameters model itself is the GET body, with no request-model wrapper.
            // FactorAuth uses the same factor_auth action with POST to submit an auth code.
            return CommonResultFunc<LoginFactorAuthParameters, ResultAccessStatus>(loginFactorAuthParameters, "factor_auth", "GET", true);
        }

        public static FactorAuthResultModel FactorAuth(String authCode, string domain)
        {
            // The auth code and domain from the caller go inside the request model's parameters
            // object, and version is sent blank. The reply is read as FactorAuthResultModel with
            // success set by CommonResultFunc.
            return CommonResultFunc<FactorAuthRequestModel, FactorAuthResultModel>(new FactorAuthRequestModel()
            {
                parameters = new FactorAuthParameters()
                {
                    auth_code = authCode,
                    domain = domain,
                    version = "",
                }
            }, "factor_auth", "POST", true);
        }

        /// <summary>
        /// アクセス元チェック
        /// </summary>
        /// <param name="henngeoneSignonCheckParameters"></param>
        /// <returns></returns>
        public static HenngeoneSignonCheckResultModel HenngeoneSignonCheck(HenngeoneSignonCheckParameters henngeoneSignonCheckParameters)
        {
            // The caller's parameters pass unchanged into a new request model and are posted. The
            // reply is read into its own result model type.
            return CommonResultFunc<HenngeoneSignonCheckRequestModel, HenngeoneSignonCheckResultModel>(new HenngeoneSignonCheckRequestModel()
            {
                parameters = henngeoneSignonCheckParameters
            }, "henngeone-signon-check", "POST", true);
        }

        /// <summary>
        /// 端末認証通信処理
        /// </summary>
        /// <returns></returns>
        public static ResultAccessStatus DeviceRequest(DeviceRequestParameters deviceRequestParameters)
        {
            // The reply is read as a plain ResultAccessStatus, so callers get only the code and
            // the success flag.
            return CommonResultFunc<DeviceRequestModel, ResultAccessStatus>(new DeviceRequestModel()
            {
                parameters = deviceRequestParameters
            }, "device-request", "POST", true);
        }

        /// <summary>
        /// パスワード変更通信処理
        /// </summary>
        /// <param name="newPassword">新パスワード</param>
        /// <param name="confirmPassword">確認パスワード</param>
        /// <returns></returns>
        public static ResultAccessStatus ResetPassword(string newPassword, string confirmPassword)
        {
            // Both passwords are sent as given. No comparison of newPassword with confirmPassword
            // takes place in this method.
            return CommonResultFunc<PasswordRequestModel, ResultAccessStatus>(new PasswordRequestModel()
            {
                parameters = new PasswordParameters()
                {
                    new_password = newPassword,
                    confirm_password = confirmPassword
                }
            }, "password", "PUT", true);
        }

        /// <summary>
        /// ログアウト通信処理クラス
        /// </summary>
        /// <returns></returns>
        public static ResultAccessStatus Logout()
        {
            // Logout bypasses CommonResultFunc just as Login does, so there is no network check
            // and no success flag. The domain comes from LocalSetting.DomainUrl, which therefore
            // must still hold the session's value when this runs.
            ResultAccessStatus result = null;
            try
            {
                LogoutRequestModel logoutRequest = new LogoutRequestModel();
                logoutRequest.parameters = new LogoutParameters();
                logoutRequest.parameters.domain = LocalSetting.DomainUrl;

                JavaScriptSerializer serializer = new JavaScriptSerializer();
                string parameter = serializer.Serialize(logoutRequest);

                MessageBasic message = new MessageBasic()
                {
                    BaseUrl = LocalSetting.BaseUrl,
                    Action = "logout",
                    Method = "POST",
                    JsonParameter = parameter
                };

                WebAPIHelper helper = new WebAPIHelper();
                MessageResult messageRet = helper.Send(message);
                if (messageRet.ResultValue != null)
                {
                    result = (ResultAccessStatus)JsonUtil.Json2Object(JsonUtil.Object2JsonString(messageRet.ResultValue), typeof(ResultAccessStatus));
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// サイズ取得通信処理クラス
        /// </summary>
        /// <param name="commonParameters"></param>
        /// <returns></returns>
        public static SizeResultModel GetSize(CommonParameters commonParameters)
        {
            // Sends the caller's CommonParameters as they are. There is no offline check and
            // success is not set. Null means the reply had no value or an exception was logged.
            SizeResultModel result = null;
            try
            {
                string parameter = JsonUtil.Object2JsonString(commonParameters);

                MessageBasic message = new MessageBasic()
                {
                    BaseUrl = LocalSetting.BaseUrl,
                    Action = "size",
                    Method = "GET",
                    JsonParameter = parameter
                };

                WebAPIHelper helper = new WebAPIHelper();
                MessageResult messageRet = helper.Send(message);

                if (messageRet.ResultValue != null)
                {
                    result = (SizeResultModel)JsonUtil.Json2Object(JsonUtil.Object2JsonString(messageRet.ResultValue), typeof(SizeResultModel));
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// 利用規約情報取得クラス
        /// </summary>
        /// <param name="webapi_key"></param>
        /// <param name="update_date"></param>
        /// <returns></returns>
        public static TermsResultModel GetTerms(string webapi_key, string update_date)
        {
            TermsResultModel result = null;
            try
            {
                // The JSON is assembled by hand rather than from a model. Example: key k1 and date
                // d1 give {"webapi_key":"k1","update_date":"d1"}.
                StringBuilder data = new StringBuilder();
                data.Append("{");
                data.AppendFormat("\"webapi_key\":\"{0}\",\"update_date\":\"{1}\"", webapi_key, update_date);
                data.Append("}");

                MessageBasic message = new MessageBasic()
                {
                    BaseUrl = LocalSetting.BaseUrl,
                    Action = "terms",
                    Method = "GET",
                    JsonParameter = data.ToString(),
                };

                WebAPIHelper helper = new WebAPIHelper();
                MessageResult messageRet = helper.Send(message);
                if (messageRet.ResultValue != null)
                {
                    result = (TermsResultModel)JsonUtil.Json2Object(JsonUtil.Object2JsonString(messageRet.ResultValue), typeof(TermsResultModel));
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// ファイル情報取得クラス
        /// </summary>
        /// <param name="pathView">パス情報</param>
        /// <param name="target">ウィンドウ名</param>
        /// <param name="fileListPageCondition">次へ・前へ検索条件</param>
        /// <param name="version">無変化の時、「-1」表示</param>
        /// <returns></returns>
        public static FilelistResultModel GetFilelist(PathViewModel pathView, string target, FileListPageCondition fileListPageCondition, string branch = "home", string version = "-1")
        {
            // A null or empty branch falls back to "home", the same value as the default argument,
            // so callers can pass an unset branch straight through.
            if(string.IsNullOrEmpty(branch))
            {
                branch = "home";
            }
            // Path fields come from the parent folder and object fields from the folder itself.
            // With no ParentPathData the path fields are null, so the request names only the
            // object.
            FilelistRequestModel filelistRequest = new FilelistRequestModel()
            {
                target = target,
                path_num = pathView.ParentPathData?.path_num,
                path_name = pathView.ParentPathData?.path_name,
                object_num = pathView.ObjectNum,
                object_name = pathView.ObjectName,
                branch = branch,
                need_thumbnail = true,
                show_path_num = pathView.ParentPathData?.show_path_num,
                show_path_name = pathView.ParentPathData?.show_path_name,
            };
            // Paging and sort fields are set only when PageRowNum is non-zero; with 0 they stay at
            // the request model's defaults. Example: PageRowNum 50 and CurrentPageNo 2 send rows
            // 50 and page 2, with the condition's sort key and order.
            if (fileListPageCondition.PageRowNum != 0)
            {
                filelistRequest.rows = fileListPageCondition.PageRowNum;
                filelistRequest.page = fileListPageCondition.CurrentPageNo;
                filelistRequest.sidx = fileListPageCondition.SortKey;
                filelistRequest.sord = fileListPageCondition.SortType;
            }
            // "-1" is the sentinel for no version. Only a different value is copied into the
            // request.
            if (!"-1".Equals(version))
            {
                filelistRequest.version = version;
            }
            // The toast flag is fixed to true here, so an offline list load always shows the
            // message and returns null.
            return CommonResultFunc<FilelistRequestModel, FilelistResultModel>(filelistRequest, "filelist", "GET", true);
        }

        public static FilelistResultModel GetFilelist(FilelistRequestModel filelistRequest)
        {
            // Overload for callers that already built the request. The branch default, paging rule
            // and version sentinel of the other overload are not applied.
            return CommonResultFunc<FilelistRequestModel, FilelistResultModel>(filelistRequest, "filelist", "GET", true);
        }

        /// <summary>
        /// ファイル・フォルダ削除
        /// </summary>
        /// <param name="removeFilesFoldersRequest"></param>
        /// <returns></returns>
        public static ResultAccessStatus RemoveFilesFolders(RemoveFilesFoldersRequestModel removeFilesFoldersRequest)
        {
            // The caller's model is sent unchanged with DELETE, and the reply carries status only.
            return CommonResultFunc<RemoveFilesFoldersRequestModel, ResultAccessStatus>(removeFilesFoldersRequest, "remove-files-folders", "DELETE", true);
        }

        /// <summary>
        /// ファイルを開く
        /// </summary>
        /// <param name="filesGetRequest"></param>
        /// <returns>ファイルを開くResultModel</returns>
        public static FileOpenResultModel FileOpen(FilesGetRequestModel filesGetRequest)
        {
            // Only the first entry of file_list is used, so the list must hold at least one item.
            // A non-empty from_user_num selects the share request model, which also carries that
            // user number.
            if (!string.IsNullOrEmpty(filesGetRequest.file_list[0].from_user_num))
            {
                FileOpenShareRequestModel fileOpenShareRequestModel = new FileOpenShareRequestModel()
                {
                    target = filesGetRequest.target,
                    path_num = filesGetRequest.path_num,
                    path_name = filesGetRequest.path_name,
                    object_num = filesGetRequest.file_list[0].object_num,
                    object_name = filesGetRequest.file_list[0].object_name,
                    from_user_num = filesGetRequest.file_list[0].from_user_num,
                };
                // operation_origin is copied only when set; otherwise it stays at the request
                // model's default.
                if(!string.IsNullOrEmpty(filesGetRequest.operation_origin))
                {
                    fileOpenShareRequestModel.operation_origin= filesGetRequest.operation_origin;
                }
                return CommonResultFunc<FileOpenShareRequestModel, FileOpenResultModel>(fileOpenShareRequestModel, "file-open", "GET", true);
            }
            // Branch for entries without a from_user_num. It sends the same fields minus
            // from_user_num to the same file-open action.
            FileOpenRequestModel fileOpenRequestModel = new FileOpenRequestModel()
            {
                target = filesGetRequest.target,
                path_num = filesGetRequest.path_num,
                path_name = filesGetRequest.path_name,
                object_num = filesGetRequest.file_list[0].object_num,
                object_name = filesGetRequest.file_list[0].object_name,
            };
            if (!string.IsNullOrEmpty(filesGetRequest.operation_origin))
            {
                fileOpenRequestModel.operation_origin = filesGetRequest.operation_origin;
            }
            return CommonResultFunc<FileOpenRequestModel, FileOpenResultModel>(fileOpenRequestModel, "file-open", "GET", true);
        }

        /// <summary>
        /// ファイルを取得
        /// </summary>
        /// <param name="filesGetRequest"></param>
        /// <returns>ファイルを取得ResultModel</returns>
        public static FilesGetResultModel FilesGet(FilesGetRequestModel filesGetRequest)
        {
            // After a cancelled upgrade, version is blanked on the caller's own model, so the
            // change stays on that object after this call returns.
            if (LocalSetting.IsUpgradeCanceled)
            {
                filesGetRequest.version = "";
            }
            return CommonResultFunc<FilesGetRequestModel, FilesGetResultModel>(filesGetRequest, "files", "GET", true);
        }

        /// <summary>
        /// ダウンロード完了通知
        /// </summary>
        /// <param name="downloadCallbackParameters"></param>
        /// <returns>ダウンロード完了通知クラスResultModel</returns>
        public static ResultAccessStatus DownloadCallback(DownloadCallbackParameters downloadCallbackParameters)
        {
            var downloadCallbackRequest = new DownloadCallbackRequestModel();
            downloadCallbackRequest.parameters = downloadCallbackParameters;
            // The caller's parameters object is attached, not copied, so blanking version here
            // also changes the caller's instance.
            downloadCallbackRequest.parameters.version = "";
            return CommonResultFunc<DownloadCallbackRequestModel, ResultAccessStatus>(downloadCallbackRequest, "download-callback", "POST", true);
        }

        /// <summary>
        /// ファイルアップロード
        /// </summary>
        public static FilesUploadResultModel FilesUpload(FilesUploadParameters filesUpload)
        {
            // Starts an upload. FilesCallback later reports completion using the same
            // FilesUploadParameters type on a separate action.
            return CommonResultFunc<FilesUploadRequestModel, FilesUploadResultModel>(new FilesUploadRequestModel()
            {
                parameters = filesUpload
            }, "files", "POST", true);
        }

        /// <summary>
        /// アップロード完了通知
        /// </summary>
        public static ResultAccessStatus FilesCallback(FilesUploadParameters filesUpload)
        {
            var filesUploadRequest = new FilesUploadRequestModel();
            filesUploadRequest.parameters = filesUpload;
            // version is blanked unconditionally on the caller's parameters, unlike FilesGet,
            // which blanks it only after a cancelled upgrade.
            filesUploadRequest.parameters.version = "";
            return CommonResultFunc<FilesUploadRequestModel, ResultAccessStatus>(filesUploadRequest, "files-callback", "POST", true);
        }

        /// <summary>
        /// アップロード非同期通信
        /// </summary>
        public static FilesAddResultModel FilesAdd(FilesAddParameters filesAddParameters)
        {
            // Counterpart of FilesUpload on its own action. Progress and completion go through
            // FilesAddProgress and FilesAddCallback, each with its own parameters type.
            return CommonResultFunc<FilesAddRequestModel, FilesAddResultModel>(new FilesAddRequestModel()
            {
                parameters = filesAddParameters
            }, "files-add", "POST", true);
        }

        /// <summary>
        /// ファイルアップロード（非同期通信）
        /// </summary>
        /// <returns></returns>
        public static ResultAccessStatus FilesAddCallback(FilesAddCallbackParameters filesAddCallbackParameters)
        {
            var filesUploadRequest = new FilesAddCallbackRequestModel();
            filesUploadRequest.parameters = filesAddCallbackParameters;
            // As in FilesCallback, version is cleared on the caller's object before the request is
            // sent.
            filesUploadRequest.parameters.version = "";
            return CommonResultFunc<FilesAddCallbackRequestModel, ResultAccessStatus>(filesUploadRequest, "files-add-callback", "POST", true);
        }

        public static ResultAccessStatus FilesAddProgress(FilesAddProgressParameters filesAddProgressParameters)
        {
            // Progress updates use PUT. version is cleared on the caller's own instance before the
            // request model is built.
            filesAddProgressParameters.version = "";
            return CommonResultFunc<FilesAddProgressRequestModel, ResultAccessStatus>(new FilesAddProgressRequestModel()
            {
                parameters = filesAddProgressParameters
            }, "files-add-progress", "PUT", true);
        }

        /// <summary>
        /// フォルダ新規登録
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="fileName"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public static FoldersResultModel CreateFolder(FilePath filePath, string fileName, string target, string version = "-1", int createType = 0)
        {
            // A null filePath leaves the path fields null. upload_create_flag is true only when
            // createType equals FolderCreateTypeEnum.Upload as an int; any other value gives
            // false.
            var request = new FoldersRequestModel()
            {
                parameters = new FoldersParameters()
                {
                    target = target,
                    path_num = filePath?.path_num,
                    path_name = filePath?.path_name,
                    name = fileName,
                    upload_create_flag = (createType == (int)FolderCreateTypeEnum.Upload) ? true : false
                }
            };
            // "-1" means leave version unset, the same sentinel that GetFilelist and FileLock use.
            if (!"-1".Equals(version))
            {
                request.parameters.version = version;
            }
            return CommonResultFunc<FoldersRequestModel, FoldersResultModel>(request, "folders", "POST", true);
        }

        /// <summary>
        /// ファイル・フォルダ名変更
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="fileListContent"></param>
        /// <returns></returns>
        public static FilesFoldersNameResultModel RenameFile(FilePath filePath, FileListContent fileListContent, String target, string operationOrigin = "")
        {

            string extension = fileListContent.extension;
            // The extension is normalised to start with a dot. Example: EditFileName " report "
            // with extension "pdf" gives " report .pdf". Trim then removes only the outer spaces,
            // so new_name is "report .pdf". An extension ".pdf" is kept as it is, and an empty
            // extension leaves the name alone.
            if (!string.IsNullOrEmpty(extension) && !extension.StartsWith("."))
            {
                extension = "." + extension;
            }
            // object_name carries the current name and new_name the edited one. filePath is read
            // without a null check, so unlike CreateFolder it must not be null here.
            return CommonResultFunc<FilesFoldersNameRequestModel, FilesFoldersNameResultModel>(new FilesFoldersNameRequestModel()
            {
                parameters = new FilesFoldersNameParameters()
                {
                    target = target,
                    type = fileListContent.type,
                    path_num = filePath.path_num,
                    path_name = filePath.path_name,
                    object_num = fileListContent.object_num,
                    object_name = fileListContent.name,
                    new_name = (fileListContent.EditFileName + extension).Trim(),
                    operation_origin = operationOrigin
                }
            }, "files-folders-name", "PUT", true);
        }

        /// <summary>
        /// ファイル削除
        /// </summary>
        /// <param name="deleteFileList"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public static ResultAccessStatus DeleteFile(DeleteFileList deleteFileList, String target)
        {
            // Wraps the single entry in a one-item list. The flat FilesFoldersParameters is sent
            // with DELETE, with no request-model wrapper.
            return CommonResultFunc<FilesFoldersParameters, ResultAccessStatus>(new FilesFoldersParameters()
            {
                target = target,
                file_list = new List<DeleteFileList> { deleteFileList },
            }, "files-folders", "DELETE", true);
        }

        /// <summary>
        /// ファイル・フォルダ移動/コピー
        /// </summary>
        /// <param name="filesFoldersPathParameters"></param>
        /// <param name="copyOrMove"></param>
        /// <returns></returns>
        public static ResultAccessStatus FilesFoldersCopyMove(FilesFoldersPathParameters filesFoldersPathParameters, string copyOrMove)
        {
            // The HTTP method is whatever copyOrMove holds, so the caller's string alone decides
            // between copy and move on the same action.
            return CommonResultFunc<FilesFoldersPathRequestModel, ResultAccessStatus>(new FilesFoldersPathRequestModel()
            {
                parameters = filesFoldersPathParameters
            }, "files-folders-path", copyOrMove, true);
        }

        /// <summary>
        /// お気に入り
        /// </summary>
        public static ResultAccessStatus FavoriteFile(FilePath filePath, List<FavoriteFileList> favoriteFileList, string target, string operationOrigin="")
        {
            ResultAccessStatus result;
            // An empty or null operationOrigin selects FavoriteRequestModel. Otherwise the origin
            // variant, which carries operation_origin, is sent to the same action.
            if (string.IsNullOrEmpty(operationOrigin))
            {
                result = CommonResultFunc<FavoriteRequestModel, ResultAccessStatus>(new FavoriteRequestModel()
                {
                    parameters = new FavoriteParameters()
                    {
                        target = target,
                        path_num = filePath?.path_num,
                        path_name = filePath?.path_name,
                        file_list = favoriteFileList
                    }
                }, "favorite", "POST", true);
            }
            else
            {
                result = CommonResultFunc<FavoriteOriginRequestModel, ResultAccessStatus>(new FavoriteOriginRequestModel()
                {
                    parameters = new FavoriteOriginParameters()
                    {
                        target = target,
                        path_num = filePath?.path_num,
                        path_name = filePath?.path_name,
                        file_list = favoriteFileList,
                        operation_origin = operationOrigin
                    }
                }, "favorite", "POST", true);
            }
            return result;
        }

        /// <summary>
        /// お気に入り解除
        /// </summary>
        public static ResultAccessStatus UnFavoriteFile(FilePath filePath, List<FavoriteFileList> favoriteFileList, string target, string operationOrigin = "")
        {
            ResultAccessStatus result;
            if (string.IsNullOrEmpty(operationOrigin))
            {
                // Unlike FavoriteFile, the DELETE request sends the parameters object itself with
                // no request-model wrapper. The same empty-origin rule picks between the two
                // types.
                result = CommonResultFunc<FavoriteParameters, ResultAccessStatus>(new FavoriteParameters()
                {
                    target = target,
                    path_num = filePath?.path_num,
                    path_name = filePath?.path_name,
                    file_list = favoriteFileList
                }, "favorite", "DELETE", true);
            }
            else
            {
                result = CommonResultFunc<FavoriteOriginParameters, ResultAccessStatus>(new FavoriteOriginParameters()
                {
                    target = target,
                    path_num = filePath?.path_num,
                    path_name = filePath?.path_name,
                    file_list = favoriteFileList,
                    operation_origin = operationOrigin
                }, "favorite", "DELETE", true);
            }
            return result;
        }

        /// <summary>
        /// ファイル・フォルダ一覧検索
        /// </summary>
        /// <param name="searchCondition"></param>
        /// <returns></returns>
        public static FilelistSearchResultModel GetFilelistSearch(SearchCondition searchCondition, String target)
        {
            // File-name and tag searches share the scope search model and the filelist-search
            // action. They differ only in scope, which is "name" for file-name search and "tag"
            // otherwise.
            if (SearchTypeEnum.FileNameSearch.Equals(searchCondition.SearchType)
                || SearchTypeEnum.TagSearch.Equals(searchCondition.SearchType))
            {
                return CommonResultFunc<FilelistScopeSearchRequestModel, FilelistSearchResultModel>(new FilelistScopeSearchRequestModel()
                {
                    target = target,
                    keyword = searchCondition.Keyword,
                    extension = searchCondition.Extension,
                    cursor = searchCondition.Cursor,
                    row = searchCondition.Row,
                    scope = (SearchTypeEnum.FileNameSearch.Equals(searchCondition.SearchType)) ? "name" : "tag"
                }, "filelist-search", "GET", true);
            }
            FilelistSearchRequestModel filelistSearchRequestModel = new FilelistSearchRequestModel();
            filelistSearchRequestModel.target = target;
            filelistSearchRequestModel.keyword = searchCondition.Keyword;
            filelistSearchRequestModel.extension = searchCondition.Extension;
            filelistSearchRequestModel.cursor = searchCondition.Cursor;
            filelistSearchRequestModel.row = searchCondition.Row;
            // Every other search type uses the plain search model and a separate action:
            // FullTextSearch goes to filelist-text, and any remaining type goes to filelist-ai.
            String action = SearchTypeEnum.FullTextSearch == searchCondition.SearchType ? "filelist-text" : "filelist-ai";

            return CommonResultFunc<FilelistSearchRequestModel, FilelistSearchResultModel>(filelistSearchRequestModel, action, "GET", true);
        }

        /// <summary>
        /// 全文検索
        /// </summary>
        /// <param name="keyword"></param>
        /// <param name="extension"></param>
        /// <param name="cursor"></param>
        /// <returns></returns>
        public static FilelistSearchTextResultModel GetFilelistSearchText(string keyword, string extension, object cursor, int row, SearchTypeEnum searchType, String target)
        {
            // This method always uses the filelist-text action and the plain search model.
            // GetFilelistSearch is the method that routes by search type.
            return CommonResultFunc<FilelistSearchRequestModel, FilelistSearchTextResultModel>(new FilelistSearchRequestModel()
            {
                target = target,
                keyword = keyword,
                extension = extension,
                cursor = cursor,
                row = row
            }, "filelist-text", "GET", true);
        }

        /// <summary>
        /// ウィルスチェック状態取得
        /// </summary>
        /// <returns></returns>
        public static FileViruscheckStatusResultModel GetFileViruscheckStatus(string objectNumStr, String target)
        {
            // One request checks one object, identified by the number passed as a string.
            return CommonResultFunc<FileViruscheckStatusRequestModel, FileViruscheckStatusResultModel>(new FileViruscheckStatusRequestModel()
            {
                target = target,
                object_num = objectNumStr
            }, "file-viruscheck-status", "GET", true);
        }

        /// <summary>
        /// ロック・解除
        /// </summary>
        /// <param name="fileLockParameters"></param>
        /// <param name="target"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public static ResultAccessStatus FileLock(FileLockParameters fileLockParameters, String target, String version = "-1")
        {
            // When version is set, it is written onto the caller's parameters before they are
            // wrapped, so the change stays on that object.
            if (!"-1".Equals(version))
            {
                fileLockParameters.version = version;
            }
            return CommonResultFunc<FileLockRequestModel, ResultAccessStatus>(new FileLockRequestModel()
            {
                parameters = fileLockParameters
            }, "file-lock", "POST", true);
        }

        /// <summary>
        /// 復元
        /// </summary>
        /// <param name="versionParameters"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public static ResultAccessStatus FileVersion(VersionParameters versionParameters, String target)
        {

            // The caller's restore parameters go unchanged inside the request model and are sent
            // with PUT.
            return CommonResultFunc<VersionRequestModel, ResultAccessStatus>(new VersionRequestModel()
            {
                parameters = versionParameters
            }, "version", "PUT", true);
        }

        /// <summary>
        /// アカウント情報編集
        /// </summary>
        /// <param name="userInfoEditRequestModel">ユーザID関連情報</param>
        /// <returns></returns>
        public static ResultAccessStatus AccountInfoUpdate(UserInfoEditRequestModel userInfoEditRequestModel)
        {
            ResultAccessStatus result = null;
            try
            {
                // Uses the non-generic ResultFunc, so the reply is a plain ResultAccessStatus with
                // success set, and the model is serialized with JavaScriptSerializer.
                result = ResultFunc(userInfoEditRequestModel, "user-account-info", "POST", true);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// アカウント情報取得
        /// </summary>
        /// <returns></returns>
        public static UserInfoResultModel GetUserAccountInfo()
        {
            UserInfoResultModel result = null;
            try
            {
                // The request is built from the stored session: key, access system, uuid, user id,
                // password and token from LocalSetting.CommonInfo, plus the app language.
                // CommonInfo must therefore be non-null when this runs.
                result = CommonResultFunc<CommonParameters, UserInfoResultModel>(new CommonParameters()
                {
                    webapi_key = LocalSetting.CommonInfo.webapi_key,
                    access_system = LocalSetting.CommonInfo.access_system,
                    uuid = LocalSetting.CommonInfo.uuid,
                    lang = LocalSetting.AppLanguage,
                    user_id = LocalSetting.CommonInfo.user_id,
                    password = LocalSetting.CommonInfo.password,
                    access_token = LocalSetting.CommonInfo.access_token,
                }, "user-account-info", "GET", true);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// タグ付与・解除
        /// </summary>
        /// <param name="tagRequest"></param>
        /// <returns></returns>
        public static ResultAccessStatus TagOperation(TagRequestModel tagRequest)
        {
            ResultAccessStatus result = null;

            try
            {
                // The caller's tag model is sent as given with PUT, and the reply comes back as a
                // plain status with success set.
                result = ResultFunc(tagRequest, "tag", "PUT", true);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// ショートカット作成
        /// </summary>
        /// <param name="shortcutParameters"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public static ShortcutResultModel CreateShortcut(ShortcutParameters shortcutParameters, string target)
        {
            // shortcutParameters carries every request field, and the reply is read as
            // ShortcutResultModel.
            return CommonResultFunc<ShortcutRequestModel, ShortcutResultModel>(new ShortcutRequestModel()
            {
                parameters = shortcutParameters
            }, "shortcut", "POST", true);
        }

        /// <summary>
        /// ファイル属性情報取得
        /// </summary>
        /// <param name="fileInfoRequest"></param>
        /// <returns></returns>
        public static FileInfoResultModel GetFileInfo(FileInfoRequestModel fileInfoRequest, bool isShowMsg = true)
        {
            FileInfoResultModel result = null;
            try
            {
                // After a cancelled upgrade, version is cleared on the caller's request. isShowMsg
                // is passed through so that callers can suppress the offline toast.
                if (LocalSetting.IsUpgradeCanceled)
                {
                    fileInfoRequest.version = "";
                }
                result = CommonResultFunc<FileInfoRequestModel, FileInfoResultModel>(fileInfoRequest, "file-attribute", "GET", isShowMsg);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// フォルダ属性情報取得
        /// </summary>
        /// <param name="fileInfoRequest"></param>
        /// <returns></returns>
        public static FileInfoResultModel GetFolderInfo(FileInfoRequestModel fileInfoRequest, bool isShowMsg = true)
        {
            FileInfoResultModel result = null;
            try
            {
                // Same flow as GetFileInfo, but on the folder-attribute action; both methods share
                // FileInfoRequestModel and FileInfoResultModel.
                if (LocalSetting.IsUpgradeCanceled)
                {
                    fileInfoRequest.version = "";
                }
                result = CommonResultFunc<FileInfoRequestModel, FileInfoResultModel>(fileInfoRequest, "folder-attribute", "GET", isShowMsg);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// ファイル履歴情報取得
        /// </summary>
        /// <param name="fileVersionRequest"></param>
        /// <returns></returns>
        public static FileVersionResultModel GetFileVersion(FileVersionRequestModel fileVersionRequest)
        {
            FileVersionResultModel result = null;
            try
            {
                // The caller builds the whole request. The reply lists the versions that
                // FileVersionRevert can then restore by version_num.
                result = CommonResultFunc<FileVersionRequestModel, FileVersionResultModel>(fileVersionRequest, "versionlist", "GET", true);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// 復元を実行
        /// </summary>
        /// <param name="versionContent"></param>
        /// <param name="target"></param>
        /// <param name="operationOrigin"></param>
        /// <returns></returns>
        public static ResultAccessStatus FileVersionRevert(VersionContent versionContent, string target, string operationOrigin="")
        {
            ResultAccessStatus result = null;
            try
            {
                // The object number and the chosen version number are taken from the version row.
                // operation_origin is sent even when empty, unlike FileOpen, which copies it only
                // when set.
                result = ResultFunc(new FileVersionRevertRequestModel()
                {
                    parameters = new FileVersionRevertParameters()
                    {
                        target = target,
                        object_num = versionContent.object_num,
                        version_num = versionContent.version_num,
                        operation_origin = operationOrigin
                    }
                }, "current-version", "PUT", true);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// ファイル・フォルダ共有情報一覧取得クラス
        /// </summary>
        /// <param name="searchShare">検索条件</param>
        /// <returns></returns>
        public static ShareListResultModel GetShareList(SearchShareListCondition searchShare)
        {
            // Paging fields are always sent here, unlike GetFilelist, which skips them when
            // PageRowNum is 0. first_reload passes through from the condition.
            return CommonResultFunc<ShareListRequestModel, ShareListResultModel>(new ShareListRequestModel()
            {
                key_word = searchShare.KeyWord,
                rows = searchShare.PageRowNum,
                page = searchShare.CurrentPageNo,
                sidx = searchShare.SortKey,
                sord = searchShare.SortType,
                first_reload = searchShare.FirstReload
            }, "sharelist", "GET", true);
        }

        /// <summary>
        /// 共有情報詳細（共有情報ユーザー一覧）
        /// </summary>
        /// <param name="shareUserListRequest"></param>
        /// <returns></returns>
        public static ShareUserListResultModel GetShareUserList(ShareUserListRequestModel shareUserListRequest)
        {
            ShareUserListResultModel result = null;
            try
            {
                // The caller-built request is sent as it is. Failures surface as null.
                result = CommonResultFunc<ShareUserListRequestModel, ShareUserListResultModel>(shareUserListRequest, "share-userlist", "GET", true);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// 共有解除
        /// </summary>
        /// <param name="shareDeleteRequestModel"></param>
        /// <returns></returns>
        public static ResultAccessStatus ShareDelete(ShareDeleteRequestModel shareDeleteRequestModel)
        {
            ResultAccessStatus result = null;

            try
            {
                // Share removal and share creation use the same share action, told apart only by
                // DELETE here and POST in ShareOperation.
                result = ResultFunc(shareDeleteRequestModel, "share", "DELETE", true);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// 共有追加
        /// </summary>
        /// <param name="fileShareRequestModel"></param>
        /// <returns></returns>
        public static ResultAccessStatus ShareOperation(FileShareRequestModel fileShareRequestModel)
        {
            ResultAccessStatus result = null;
            try
            {
                // Like ShareDelete, this uses ResultFunc, so the reply is a plain status with
                // success set.
                result = ResultFunc(fileShareRequestModel, "share", "POST", true);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// メールアドレス存在確認
        /// </summary>
        /// <returns></returns>
        public static MailCheckResultModel MailCheck(MailCheckRequestModel mailCheckRequestModel)
        {
            MailCheckResultModel result = null;
            try
            {
                // Builds its own message as Login does: no offline check, JavaScriptSerializer for
                // the body, and access_status.success is not set.
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                string parameter = serializer.Serialize(mailCheckRequestModel);

                MessageBasic message = new MessageBasic()
                {
                    BaseUrl = LocalSetting.BaseUrl,
                    Action = "mail-check",
                    Method = "POST",
                    JsonParameter = parameter
                };

                WebAPIHelper helper = new WebAPIHelper();
                MessageResult messageRet = helper.Send(message);
                if (messageRet.ResultValue != null)
                {
                    result = (MailCheckResultModel)JsonUtil.Json2Object(JsonUtil.Object2JsonString(messageRet.ResultValue), typeof(MailCheckResultModel));
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return result;
        }


        /// <summary>
        /// ファイル共有作成
        /// </summary>
        /// <param name="downloadLinkCreateRequestModel"></param>
        /// <returns></returns>
        public static DownloadLinkCreateResultModel CreateDownloadLink(DownloadLinkCreateRequestModel downloadLinkCreateRequestModel)
        {
            try
            {
                // CommonResultFunc already logs its own exceptions and returns null. This catch
                // only covers anything that escapes it, and it also returns null.
                return CommonResultFunc<DownloadLinkCreateRequestModel, DownloadLinkCreateResultModel>(downloadLinkCreateRequestModel, "download-link", "POST", true);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// ファイル共有情報事前取得
        /// </summary>
        /// <param name="downloadLinkPrepareRequestModel"></param>
        /// <returns></returns>
        public static DownloadLinkPrepareResultModel GetPrepareDownloadLink(DownloadLinkPrepareRequestModel downloadLinkPrepareRequestModel)
        {
            try
            {
                // The prepare step reads link information with GET before CreateDownloadLink posts
                // the new link.
                return CommonResultFunc<DownloadLinkPrepareRequestModel, DownloadLinkPrepareResultModel>(downloadLinkPrepareRequestModel, "prepare-download-link", "GET", true);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// ファイル共有再作成
        /// </summary>
        /// <param name="downloadLinkNewParameters"></param>
        /// <returns></returns>
        public static DownloadLinkCreateResultModel CreateNewDownloadLink(DownloadLinkNewParameters downloadLinkNewParameters)
        {
            try
            {
                // The caller's parameters are wrapped in the request model and posted to a
                // separate new-download-link action.
                return CommonResultFunc<DownloadLinkNewRequestModel, DownloadLinkCreateResultModel>(new DownloadLinkNewRequestModel()
                {
                    parameters = downloadLinkNewParameters
                }, "new-download-link", "POST", true);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// ファイル共有情報一覧取得
        /// </summary>
        /// <param name="downloadLinkListRequestModel"></param>
        /// <returns></returns>
        public static DownloadLinkListResultModel GetDownloadLinkListInfo(DownloadLinkListRequestModel downloadLinkListRequestModel)
        {
            try
            {
                return CommonResultFunc<DownloadLinkListRequestModel, DownloadLinkListResultModel>(downloadLinkListRequestModel, "download-link-list", "GET", true);

            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// ファイル共有情報取得
        /// </summary>
        /// <param name="downloadLinkNum"></param>
        /// <returns></returns>
        public static DownloadLinkInfoResultModel GetDownloadLinkInfo(String downloadLinkNum)
        {
            try
            {
                // Reads one link by its number with GET; domain is sent blank.
                return CommonResultFunc<DownloadLinkInfoRequestModel, DownloadLinkInfoResultModel>(new DownloadLinkInfoRequestModel()
                {
                    domain = "",
                    download_link_num = downloadLinkNum
                }, "download-link", "GET", true);

            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// ファイル共有編集
        /// </summary>
        /// <param name="downloadLinkEditParameters"></param>
        /// <returns></returns>
        public static ResultAccessStatus EditDownloadLink(DownloadLinkEditParameters downloadLinkEditParameters)
        {
            try
            {
                // Editing, creating and deleting a link all use the download-link action, with
                // PUT, POST and DELETE respectively; GetDownloadLinkInfo reads it with GET.
                return CommonResultFunc<DownloadLinkEditRequestModel, ResultAccessStatus>(new DownloadLinkEditRequestModel()
                {
                    parameters = downloadLinkEditParameters
                }, "download-link", "PUT", true);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// ファイル共有削除
        /// </summary>
        /// <param name="downloadLinkNum"></param>
        /// <returns></returns>
        public static ResultAccessStatus DeleteDownloadLink(String downloadLinkNum)
        {
            try
            {
                // Delete sends only the link number, flat, with no parameters wrapper.
                return CommonResultFunc<DownloadLinkDeleteRequestModel, ResultAccessStatus>(new DownloadLinkDeleteRequestModel()
                {
                    download_link_num = downloadLinkNum
                }, "download-link", "DELETE", true);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// ごみ箱削除
        /// </summary>
        /// <param name="deleteList"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static ResultAccessStatus RecycleDelete(List<RecycleDeleteFileList> deleteList, int type)
        {
            ResultAccessStatus result = null;

            try
            {
                RecycleDeleteRequestModel recycleDeleteRequest = new RecycleDeleteRequestModel();
                recycleDeleteRequest.target = "recycle";
                // target is fixed to recycle. The caller's list is sent only when type is 0 and
                // the list is non-null; any other type, or a null list, sends an empty file_list.
                // Example: type 1 with three entries still sends an empty list.
                if (type == 0 && deleteList != null)
                {
                    recycleDeleteRequest.file_list = deleteList;
                }
                else
                {
                    recycleDeleteRequest.file_list = new List<RecycleDeleteFileList>();
                }
                // Going through ResultFunc means success is set on the reply.
                result = ResultFunc(recycleDeleteRequest, "recycle", "DELETE", true);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// ごみ箱元に戻す
        /// </summary>
        /// <param name="content"></param>
        /// <param name="newName"></param>
        /// <param name="folderNum"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public static ResultAccessStatus RecycleRestore(FileListContent content, String newName, string folderNum, String target)
        {
            ResultAccessStatus result = null;

            try
            {
                List<RestoreContent> fileList = new List<RestoreContent>();
                // Each call restores exactly one item. scope, number, name and type come from the
                // row, while newName and folderNum fill new_object_name and to_folder_num.
                RestoreContent restoreContent = new RestoreContent()
                {
                    scope = content.scope,
                    object_num = content.object_num,
                    object_name = content.name,
                    type = content.type,
                    new_object_name = newName,
                    to_folder_num = folderNum
                };
                fileList.Add(restoreContent);

                // Restore uses PUT on the same recycle action that RecycleDelete calls with
                // DELETE.
                result = ResultFunc(new RecycleRestoreRequestModel()
                {
                    parameters = new RecycleRestoreParameters()
                    {
                        file_list = fileList,
                        target = target
                    }
                }, "recycle", "PUT", true);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }

            return result;
        }


        /// <summary>
        /// ごみ箱元に戻す Check
        /// </summary>
        /// <param name="resultAccess">通信ResultModel</param>
        /// <param name="content">ファイル行情報</param>
        /// <param name="target">target</param>
        /// <returns></returns>
        public static bool RecycleRestoreCheck(ResultAccessStatus resultAccess, FileListContent content, String target, string toFolderNum)
        {
            // Reads a restore reply. A conflict opens the rename window and a not-found code opens
            // the folder list window, each modally, and the result is true only when that window
            // closes with DialogResult true. Otherwise the success flag decides. resultAccess and
            // its access_status must be non-null. Because windows are shown, this must run on the
            // UI thread.
            bool isOk = false;

            // The codes are checked before success. Example: errorconflict opens the rename
            // window, and closing it without a true DialogResult returns false.
            if (resultAccess.access_status.code == (int)ResultCodeEnum.errorconflict)
            {
                FileRestoreRenameWin fileRestoreRenameWin = new FileRestoreRenameWin(content, target, toFolderNum);
                fileRestoreRenameWin.ShowDialog();
                if (fileRestoreRenameWin.DialogResult == true)
                {
                    isOk = true;
                }
            }
            else if (resultAccess.access_status.code == (int)ResultCodeEnum.errornotfind)
            {
                FileRestoreFolderListWin fileRestoreFolderListWin = new FileRestoreFolderListWin(content);
                fileRestoreFolderListWin.ShowDialog();
                if (fileRestoreFolderListWin.DialogResult == true)
                {
                    isOk = true;
                }
            }
            else if (resultAccess.access_status.success)
            {
                isOk = true;
            }

            return isOk;
        }

        /// <summary>
        /// ファイルフォルダ一覧取得通信処理クラス
        /// </summary>
        /// <param name="target">対象画面</param>
        /// <param name="folderNum">各リスト画面遷移時：任意 フォルダ配下のファイルフォルダ一覧かアカウント配下のファイルフォルダ一覧か</param>
        /// <param name="scope"></param>
        /// <param name="returnAccessType"></param>
        /// <returns>FileFolderListResultModel</returns>
        public static FileFolderListResultModel GetFolderList(string target, string folderNum, string scope, FolderListAccessTypeEnum returnAccessType)
        {
            FileFolderListResultModel result = null;
            try
            {
                // The enum is sent as its int value. All four fields go inside parameters, sent
                // with POST.
                result = CommonResultFunc<FileFolderListRequestModel, FileFolderListResultModel>(new FileFolderListRequestModel()
                {
                    parameters = new FileFolderListRequestParameters()
                    {
                        target = target,
                        folder_num = folderNum,
                        return_access_type = (int)returnAccessType,
                        scope = scope
                    }
                }, "folder-list", "POST", true);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// バージョンチェック
        /// </summary>
        /// <returns></returns>
        public static AppVersionCheckResultModel AppVersionCheck()
        {
            AppVersionCheckResultModel result = null;
            try
            {
                // An unset language is filled in before the check. Only the culture name "en-US"
                // picks en; every other culture, including other English ones such as en-GB, picks
                // ja. The value is written to LocalSetting, so later reads see it until it is
                // changed.
                if (string.IsNullOrEmpty(LocalSetting.AppLanguage))
                {
                    LocalSetting.AppLanguage = "en-US" == System.Threading.Thread.CurrentThread.CurrentCulture.Name ? LanguageEnum.en.ToString() : LanguageEnum.ja.ToString();
                }
                // Sends the app version and binary type read from LocalSetting.
                result = CommonResultFunc<AppVersionCheckRequestModel, AppVersionCheckResultModel>(new AppVersionCheckRequestModel()
                {
                    version = LocalSetting.AppVersion,
                    os_bit = LocalSetting.AppBinary
                }, "version-check", "GET", true);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }

            return result;
        }
        /// <summary>
        /// 利用規約同意状態更新
        /// </summary>
        /// <returns></returns>
        public static ResultAccessStatus TermsStateUpdate()
        {
            ResultAccessStatus result = null;
            try
            {
                // The parameters object is sent with no fields set here.
                result = ResultFunc(new TermStateUpdateRequestModel()
                {
                    parameters = new TermStateUpdateRequestParameters()
                }, "terms-state", "POST", true);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }

            return result;
        }
        /// <summary>
        /// FilesSync
        /// </summary>
        /// <returns></returns>
        public static FilesSyncResultModel GetFilesSynclist(List<FileSyncList> fileSyncLists)
        {
            // The sync list goes at the top level of the GET request, not inside a parameters
            // object. Null means offline or failure.
            var result = CommonResultFunc<FilesSyncRequestModel, FilesSyncResultModel>(new FilesSyncRequestModel()
            {
                file_sync_list = fileSyncLists
            }, "files-sync", "GET", true);
            return result;
        }

        /// <summary>
        /// バックアップ世代一覧リスト取得
        /// </summary>
        /// <param name="pathView">バックアップパス情報</param>
        /// <param name="searchCondition">次へ・前へ検索条件</param>
        /// <returns>BackupGenerationListResultModel</returns>
        public static BackupGenerationListResultModel GetBackupGenerationList(BackupPathViewModel pathView, BackupSearchCondition searchCondition)
        {
            // The list returned follows from how far the path is filled in: no region gives the
            // regions, a region its generations, a generation its branches, a branch its users.
            BackupGenerationListRequestModel backupGenerationListRequest = new BackupGenerationListRequestModel()
            {
                target = pathView.Target,
                backup_region = pathView.BackupRegion,
                generation_num = pathView.GenerationNum,
                branch = pathView.Branch
            };
            // A PageRowNum of 0 means no paging, as in GetFilelist.
            if (searchCondition.PageRowNum != 0)
            {
                backupGenerationListRequest.rows = searchCondition.PageRowNum;
                backupGenerationListRequest.page = searchCondition.CurrentPageNo;
                backupGenerationListRequest.sidx = searchCondition.SortKey;
                backupGenerationListRequest.sord = searchCondition.SortType;
            }
            return CommonResultFunc<BackupGenerationListRequestModel, BackupGenerationListResultModel>(backupGenerationListRequest, "backup-generation-list", "GET", true);
        }

        /// <summary>
        /// バックアップファイルフォルダ一覧取得
        /// </summary>
        /// <param name="pathView">バックアップパス情報（対象フォルダと親フォルダのパス）</param>
        /// <param name="searchCondition">次へ・前へ検索条件</param>
        /// <returns>FilelistResultModel</returns>
        public static FilelistResultModel GetBackupFilelist(BackupPathViewModel pathView, BackupSearchCondition searchCondition)
        {
            // As in GetFilelist, the path sent is the parent's and the object is the folder itself.
            BackupFileListRequestModel backupFileListRequest = new BackupFileListRequestModel()
            {
                target = pathView.Target,
                path_num = pathView.ParentBackupPathData?.path_num,
                path_name = pathView.ParentBackupPathData?.path_name,
                object_num = pathView.ObjectNum,
                object_name = pathView.ObjectName,
                branch = pathView.Branch,
                need_thumbnail = true,
                generation_num = pathView.GenerationNum,
                backup_user_num = pathView.BackupUserNum,
                backup_region = pathView.BackupRegion
            };
            // A PageRowNum of 0 means no paging: the whole folder comes back in one list.
            if (searchCondition.PageRowNum != 0)
            {
                backupFileListRequest.rows = searchCondition.PageRowNum;
                backupFileListRequest.page = searchCondition.CurrentPageNo;
                backupFileListRequest.sidx = searchCondition.SortKey;
                backupFileListRequest.sord = searchCondition.SortType;
            }
            // The reply is read into the same FilelistResultModel that GetFilelist returns.
            return CommonResultFunc<BackupFileListRequestModel, FilelistResultModel>(backupFileListRequest, "backup-filelist", "GET", true);
        }

        /// <summary>
        /// バックアップファイルフォルダ一覧検索
        /// </summary>
        /// <param name="pathView">検索を始めるフォルダ</param>
        /// <param name="searchCondition">検索条件</param>
        /// <returns>FilelistResultModel</returns>
        public static FilelistResultModel GetBackupFilelistSearch(BackupPathViewModel pathView, BackupSearchCondition searchCondition)
        {
            // The search starts at the folder shown, so its own path is sent, not its parent's.
            return CommonResultFunc<BackupFileListSearchRequestModel, FilelistResultModel>(new BackupFileListSearchRequestModel()
            {
                target = pathView.Target,
                keyword = searchCondition.Keyword,
                extension = searchCondition.Extension,
                scope = searchCondition.SearchScope,
                rows = searchCondition.PageRowNum,
                page = searchCondition.CurrentPageNo,
                path_num = pathView.BackupPathData?.path_num,
                path_name = pathView.BackupPathData?.path_name,
                branch = pathView.Branch,
                backup_region = pathView.BackupRegion,
                generation_num = pathView.GenerationNum,
                backup_user_num = pathView.BackupUserNum
            }, "backup-filelist-search", "GET", true);
        }

        /// <summary>
        /// バックアップファイル取得（ダウンロードURL）
        /// </summary>
        /// <param name="filesBackupRequest"></param>
        /// <returns>ファイルを取得ResultModel</returns>
        public static FilesGetResultModel GetBackupFiles(FilesBackupRequestModel filesBackupRequest)
        {
            // The reply is read into the same FilesGetResultModel as FilesGet, but the
            // upgrade-cancel version rule is not applied here.
            return CommonResultFunc<FilesBackupRequestModel, FilesGetResultModel>(filesBackupRequest, "backup-files", "GET", true);
        }

        /// <summary>
        /// メールアドレス帳取得
        /// </summary>
        /// <returns></returns>
        public static ContactMailListResultModel GetContactMailList(ContactMailListRequestModel contactMailListRequest)
        {
            // As in FilesGet, a cancelled upgrade blanks version on the caller's own object.
            if (LocalSetting.IsUpgradeCanceled)
            {
                contactMailListRequest.version = "";
            }
            return CommonResultFunc<ContactMailListRequestModel, ContactMailListResultModel>(contactMailListRequest, "contact-mail-list", "GET", true);
        }

        /// <summary>
        /// メールアドレス帳登録
        /// </summary>
        /// <returns></returns>
        public static ResultAccessErrors AddContactMail(ContactMailParameters contactMailParameters)
        {
            // ResultAccessErrors satisfies the U constraint, so it derives from ResultAccessStatus
            // and gets the success flag too. Add and Edit return it, while DeleteContactMail
            // returns a plain status.
            if (LocalSetting.IsUpgradeCanceled)
            {
                contactMailParameters.version = "";
            }
            return CommonResultFunc<ContactMailRequestModel, ResultAccessErrors>(new ContactMailRequestModel()
            {
                parameters = contactMailParameters
            }, "contact-mail", "POST", true);
        }

        /// <summary>
        /// メールアドレス帳編集
        /// </summary>
        /// <returns></returns>
        public static ResultAccessErrors EditContactMail(ContactMailEditParameters contactMailEditParameters)
        {
            // Applies the same version rule to the edit parameters. Edits use PUT on the
            // contact-mail action that AddContactMail posts to.
            if (LocalSetting.IsUpgradeCanceled)
            {
                contactMailEditParameters.version = "";
            }
            return CommonResultFunc<ContactMailEditRequestModel, ResultAccessErrors>(new ContactMailEditRequestModel()
            {
                parameters = contactMailEditParameters
            }, "contact-mail", "PUT", true);
        }

        /// <summary>
        /// メールアドレス帳削除
        /// </summary>
        /// <returns></returns>
        public static ResultAccessStatus DeleteContactMail(ContactMailDeleteRequestModel contactMailDeleteRequest)
        {
            // The caller's model is sent as given, with no version rule applied.
            return CommonResultFunc<ContactMailDeleteRequestModel, ResultAccessStatus>(contactMailDeleteRequest, "contact-mail", "DELETE", true);
        }
    }
}
