/*
 * Sends JSON requests to the server API over HttpWebRequest and turns each reply into a
 * MessageResult, reacting to status codes that force the client out. Send builds the URL, applies
 * proxy settings through SetProxy and GetProxyAuthCache, reads the body, and takes the
 * access_status code from it. Maintenance and logout codes set the shared LocalSetting.IsLogOut
 * and IsShowToast flags, then lead to ReStart or LogoutControl. An app update code leads to
 * AppUpdateControl unless IsUploading reports work in progress. These UI paths run on the WPF
 * dispatcher and, once the user confirms, start a new copy of the program with a login type
 * argument and shut this one down.
 */
using TordaZa;
using TordaZa.Model.WebResult;
using TordaZa.Utils;
using TordaZa.Utils.SQLite;
using TordaZa.View.Login;
using TordaZa.View.WinView;
using TordaZa.ViewModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows;

namespace TordaZa.Utils
{
    /// <summary>
    /// WebAPI帮助类
    /// </summary>
    public partial class WebAPIHelper
    {
        /// <summary>
        /// 发送
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public MessageResult Send(MessageBasic message)
        {
            // Failures mostly come back inside the returned result, not as exceptions. Only
            // unexpected errors reach the outer catch, which logs them and returns the result as
            // filled so far.
            MessageResult result = new MessageResult();
            try
            {
                // This value and the certificate callback below are process-wide
                // ServicePointManager settings, so each call affects all later requests, not only
                // this one.
                ServicePointManager.DefaultConnectionLimit = 50;

                HttpWebRequest webRequest;

                //通过请求方式不同参数传递方式也不同  
                string url = string.Format(message.BaseUrl, message.Action);
                // BaseUrl holds a {0} slot for the action, e.g. BaseUrl "api/{0}" with Action
                // "login" gives "api/login". GET and DELETE carry the JSON in the query string
                // instead of a body: JsonParameter {"a":1} becomes ?parameters=%7b%22a%22%3a1%7d.
                if ("GET".Equals(message.Method) || "DELETE".Equals(message.Method))
                {
                    string tmp = HttpUtility.UrlEncode(message.JsonParameter);
                    url += "?" + "parameters=" + tmp;
                }

                //创建webRequest对象
                webRequest = (HttpWebRequest)WebRequest.Create(url);

                //设置请求方式
                webRequest.Method = message.Method;

                //定义request的ContentType类型  
                webRequest.ContentType = "application/json";

                //定义客户端远程访问信息  
                webRequest.UserAgent = "Mozilla/5.0 (compatible; MSIE 10.0; Windows NT 6.2; WOW64; Trident/6.0)";

                //定义request可接收到的数据类型  
                webRequest.Accept = "text/html, application/xhtml+xml, */*";

                //定义连接时间
                webRequest.Timeout = 300000;

                if (message.Action == "henngeone-signon-check")
                {
                    webRequest.Referer = LocalSetting.DomainUrl;
                }

                // The proxy has to be set before GetRequestStream or GetResponse, because those
                // calls open the connection.
                SetProxy(ref webRequest);

                //通过Post将parameters参数中的值提交到URL中  
                if ("POST".Equals(message.Method) || "PUT".Equals(message.Method))
                {
                    // The callback is installed only when an https POST or PUT is sent, but once
                    // set it also applies to later GET and DELETE requests.
                    if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                    {
                        ServicePointManager.ServerCertificateValidationCallback = CheckValidationResult;
                    }
                    // ContentLength is the UTF-8 byte count, not the character count, so JSON with
                    // non-ASCII text is sized correctly.
                    byte[] requestBytes = Encoding.GetEncoding("UTF-8").GetBytes(message.JsonParameter);

                    webRequest.ContentLength = requestBytes.Length;

                    using (System.IO.Stream stream = webRequest.GetRequestStream())
                    {
                        stream.Write(requestBytes, 0, requestBytes.Length);
                        stream.Close();
                    }
                }

                HttpWebResponse response = null;
                string responseResultString = "";

                try
                {
                    // GetResponse throws WebException for HTTP error statuses as well as network
                    // failures. The handler below still takes e.Response, so an error body from
                    // the server can be parsed.
                    response = (HttpWebResponse)webRequest.GetResponse();
                }
                catch (WebException e)
                {
                    // A timeout (300000 ms, five minutes, as set above) returns at once with the
                    // out_time code and skips body parsing.
                    if (e.Status == WebExceptionStatus.Timeout)
                    {
                        result.Success = false;
                        result.MessageCode = (int)ResultCodeEnum.out_time;
                        result.Message = "Timeout！";
                        return result;
                    }
                    else
                    {
                        result.Message = e.Message;
                    }
                    // For connection failures e.Response is null. Control then falls through to
                    // the generic failure at the end, keeping the WebException message.
                    response = (HttpWebResponse)e.Response;
                }

                if (response != null)
                {
                    var receviceStream = response.GetResponseStream();
                    // 读取响应流
                    if (receviceStream != null)
                    {
                        using (var sr = new System.IO.StreamReader(receviceStream))
                        {
                            if (sr != null) responseResultString = sr.ReadToEnd();
                        }
                    }

                    //释放资源  
                    response.Close();

                    // The body is parsed twice: into WebResultModel for the full result, then into
                    // JsonResultStatus to reach result.access_status.code. Without a numeric code,
                    // control drops to the generic failure below.
                    if (!string.IsNullOrEmpty(responseResultString))
                    {
                        WebResultModel webm = JsonUtil.GetJsonResult(responseResultString);
                        if (webm != null)
                        {
                            JsonResultStatus resultStatus = (JsonResultStatus)JsonUtil.Json2Object(responseResultString, typeof(JsonResultStatus));
                            if (resultStatus != null && resultStatus.result != null)
                            {
                                // If access_status itself is missing, this line throws and the
                                // outer catch logs it.
                                if (resultStatus.result.access_status.code != null)
                                {
                                    result.MessageCode = resultStatus.result.access_status.code.Value;
                                    result.ResultValue = webm.result;

                                    //成功结果
                                    if (result.MessageCode == (int)ResultCodeEnum.success)
                                    {
                                        // A success code is the only outcome that sets Success to
                                        // true.
                                        result.Success = true;
                                        result.Message = "";
                                    }
                                    //退出登录
                                    else if ((int)ResultCodeEnum.maintenance == result.MessageCode &&
                                             message.Action != "login" &&
                                             message.Action != "version-check" && !LocalSetting.IsLogOut)
                                    {
                                        // IsLogOut is set first, so responses arriving later skip
                                        // both this branch and the logout branch and end in the
                                        // plain failure branch. Login and version-check calls are
                                        // excluded and simply receive the code.
                                        LocalSetting.IsLogOut = true;
                                        LocalSetting.IsShowToast = false;

                                        string resultMsg = resultStatus.result.access_status.message;
                                        if (!string.IsNullOrEmpty(resultMsg))
                                        {
                                            // The server message is Base64-encoded and joined
                                            // after a "|" to the maintenance login type number.
                                            // The resulting "<type>|<encoded message>" string
                                            // becomes the new process's argument.
                                            resultMsg = CommonUtils.Base64Encode(resultMsg);
                                        }
                                        string selfRunningArguments = ((int) LoginTypeEnum.Maintenance).ToString() +
                                                                      "|" + resultMsg;
                                        ReStart(selfRunningArguments);
                                    }
                                    else if (
                                        Enum.GetName(typeof (ResultLogoutCodeEnum), (int) result.MessageCode) !=
                                        null && message.Action != "version-check" &&
                                        message.Action != "login" &&
                                        message.Action != "factor_auth" &&
                                        message.Action != "device-request" && !LocalSetting.IsLogOut)
                                    {
                                        // Any code defined in ResultLogoutCodeEnum reaches here.
                                        // Codes other than AppUpdate log the user out through
                                        // LogoutControl. AppUpdate shows the update prompt only
                                        // when IsUploading is false; while uploads run, nothing is
                                        // shown and the code is just returned.
                                        if ((int)ResultLogoutCodeEnum.AppUpdate != result.MessageCode)
                                        {
                                            LocalSetting.IsLogOut = true;
                                            LocalSetting.IsShowToast = false;
                                            LogoutControl(resultStatus.result.access_status.message);
                                        }
                                        else if (!IsUploading())
                                        {
                                            AppUpdateControl(resultStatus.result);
                                        }

                                        // The message is cleared before being copied, so Message
                                        // reaches the caller empty. ErrorInfo points to the same
                                        // access_status object, so its message is empty too.
                                        // ResultValue is replaced by the status result instead of
                                        // webm.result.
                                        resultStatus.result.access_status.message = "";
                                        result.ResultValue = resultStatus.result;
                                        result.Success = false;
                                        result.ErrorInfo = resultStatus.result.access_status;
                                        result.Message = resultStatus.result.access_status.message;
                                    }
                                    else
                                    {
                                        // Other non-success codes are returned with the server's
                                        // message and status for the caller to handle.
                                        result.Success = false;
                                        result.ErrorInfo = resultStatus.result.access_status;
                                        result.Message = resultStatus.result.access_status.message;
                                    }
                                    return result;
                                }
                            }
                        }
                    }
                }

                // Reached when there is no response, an empty body, or no status code. MessageCode
                // 0 marks this case, and a WebException message set above is kept in place of the
                // default text.
                result.Success = false;
                result.MessageCode = decimal.Zero;
                if (string.IsNullOrEmpty(result.Message))
                {
                    result.Message = "Server Error！";
                }
                return result;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }

            return result; 
        }

        /// <summary>
        /// When LocalSetting.ProxyInfo is null the request keeps its default proxy. Mode and auth
        /// values are stored as strings holding enum numbers, so each is compared with the enum
        /// value converted to text.
        /// </summary>
        public void SetProxy(ref HttpWebRequest webRequest)
        {
            try
            {
                if (LocalSetting.ProxyInfo != null)
                {
                    //手动
                    if (((int)ProxyModeEnum.Manual).ToString() == LocalSetting.ProxyInfo.Proxy_Mode)
                    {
                        if (!string.IsNullOrEmpty(LocalSetting.ProxyInfo.Proxy_Ip))
                        {
                            string proxyAddress = LocalSetting.ProxyInfo.Proxy_Ip;
                            // The address is the host alone or host and port, e.g. Proxy_Ip
                            // "proxyhost" with Proxy_Port "8080" gives "proxyhost:8080".
                            if (!string.IsNullOrEmpty(LocalSetting.ProxyInfo.Proxy_Port))
                            {
                                proxyAddress += ":" + LocalSetting.ProxyInfo.Proxy_Port;
                            }
                            WebProxy proxy = new WebProxy(proxyAddress)
                            {
                                BypassProxyOnLocal = false,
                                UseDefaultCredentials = false
                            };

                            if (((int)ProxyAuthEnum.None).ToString() != LocalSetting.ProxyInfo.Proxy_Auth)
                            {
                                proxy.Credentials = GetProxyAuthCache(LocalSetting.ProxyInfo, proxy.Address);
                            }

                            webRequest.Proxy = proxy;
                        }
                        else
                        {
                            // Manual mode without an IP sets Proxy to null, so the request
                            // connects directly.
                            webRequest.Proxy = null;
                        }
                    }
                    //系统代理
                    else if (((int)ProxyModeEnum.SystemWeb).ToString() == LocalSetting.ProxyInfo.Proxy_Mode)
                    {
                        // The system proxy is asked which address it would use for
                        // LocalSetting.ProxyHttpUrl. Credentials are registered under that address
                        // so the cache entry matches the proxy actually used.
                        IWebProxy proxy = WebRequest.GetSystemWebProxy();
                        Uri proxyUri = new Uri(LocalSetting.ProxyHttpUrl);
                        Uri proxyAddress = proxy.GetProxy(proxyUri);
                        if (((int)ProxyAuthEnum.None).ToString() != LocalSetting.ProxyInfo.Proxy_Auth)
                        {
                            proxy.Credentials = GetProxyAuthCache(LocalSetting.ProxyInfo, proxyAddress);
                        }
                        webRequest.Proxy = proxy;
                    }
                    //不使用
                    else
                    {
                        // Any other mode assigns a WebProxy with no address, so the request goes
                        // without a proxy and the system setting is not used.
                        webRequest.Proxy = new WebProxy();
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure is only logged; the request then goes out with whatever proxy was
                // assigned before the error.
                LogUtil.Error(ex);
            }
        }

        private CredentialCache GetProxyAuthCache(ProxyInfoModel proxyInfo, Uri proxyUri)
        {
            // The cache holds one credential under the proxy address for the configured scheme. An
            // auth value matching none of Basic, Digest or NTLM, or any exception such as a null
            // address, yields an empty cache.
            CredentialCache cache = new CredentialCache();
            try
            {
                NetworkCredential credential = new NetworkCredential(proxyInfo.Proxy_UserId, proxyInfo.Proxy_Psd);

                //Basic
                if (((int)ProxyAuthEnum.Basic).ToString() == proxyInfo.Proxy_Auth)
                {
                    cache.Add(proxyUri, "Basic", credential);
                }
                //Digest
                else if (((int)ProxyAuthEnum.Digest).ToString() == proxyInfo.Proxy_Auth)
                {
                    cache.Add(proxyUri, "Digest", credential);
                }
                //NTLM
                else if (((int)ProxyAuthEnum.NTLM).ToString() == proxyInfo.Proxy_Auth)
                {
                    cache.Add(proxyUri, "NTLM", credential);
                }
            }
            catch
            {

            }

            return cache;
        }

        public bool CheckValidationResult(object sender, X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            // Used as the certificate validation callback: a server certificate is accepted only
            // when validation reported no SslPolicyErrors.
            return errors == System.Net.Security.SslPolicyErrors.None;
        }

        //检测到需要更新
        public void AppUpdateControl(ResultAccessStatus resultAccess)
        {
            // The logged-out flags are set before any UI work, so Send's logout branches stay
            // closed while the prompt is open. All window work then runs synchronously on the
            // dispatcher thread.
            try
            {
                //退出状态
                LocalSetting.IsLogOut = true;
                LocalSetting.IsShowToast = false;
                Application.Current.Dispatcher.Invoke(delegate
                {
                    try
                    {
                        // The content cover is shown first. Each branch below that keeps the
                        // program running closes it again and resets IsLogOut and IsShowToast.
                        LocalSetting.ShowContentCover();

                        if (LocalSetting.CacheFilesEditUploadView.IsShow && null != LocalSetting.CacheFilesEditUploadView.FilesEditUploadWind)
                        {
                            LocalSetting.CacheFilesEditUploadView.FilesEditUploadWind.Close();
                        }  
                        
                        // Only one upgrade window is created; while LocalSetting.UpgradeWind holds
                        // one, this block is skipped.
                        if (null == LocalSetting.UpgradeWind)
                        {
                            try
                            {
                                string upgradeVersion = resultAccess.access_status.description;
                                LocalSetting.UpgradeVersion = upgradeVersion;

                                string cancelUpgradeVersionConfig = "";
                                DataTable dtConfig =
                                    SQLiteUtil.GetTbConfig(ViewTbConfig.CancelUpgradeVersionConfig);
                                // Reads the version the user last declined. A missing row leaves
                                // the value empty, which counts as not declined.
                                if (dtConfig != null && dtConfig.Rows.Count > 0)
                                {
                                    cancelUpgradeVersionConfig = dtConfig.Rows[0]["config_value"].ToString();
                                }

                                // The prompt is shown unless the declined version equals the new
                                // one. For example, declined "2.1.0" with server "2.1.0" skips it,
                                // while server "2.2.0" shows it again.
                                if (string.IsNullOrEmpty(cancelUpgradeVersionConfig) ||
                                    cancelUpgradeVersionConfig != upgradeVersion)
                                {
                                    // Resource text stores line breaks as a backslash followed by
                                    // n; Replace turns them into real newlines.
                                    string message = LocalSetting.GetLanguageResources("Msg_UpdateTip").Replace("\\n", "\n");
                                    LocalSetting.UpgradeWind = new UpgradeControlWin(
                                        null,
                                        message,
                                        LocalSetting.GetLanguageResources("Win_Title"),
                                        MessageBoxButtonEnum.None,
                                        LocalSetting.GetLanguageResources("Btn_Msg_UpdateNow"),
                                        LocalSetting.GetLanguageResources("Btn_Msg_UpdateNextTime"))
                                    {
                                        UpgradeVersion = upgradeVersion,
                                        UpgradeCancel = true,
                                        MinWidth = 400,
                                        ShowInTaskbar = true
                                    };
                                    if (null != LocalSetting.MainWind)
                                    {
                                        LocalSetting.UpgradeWind.Owner = LocalSetting.MainWind;
                                    }

                                    // A freshly created window has a null DialogResult, so the
                                    // modal path is taken.
                                    if (null == LocalSetting.UpgradeWind || LocalSetting.UpgradeWind.DialogResult == null)
                                    {
                                        // ShowDialog blocks until the window closes. Only a true
                                        // result restarts with the MandatoryUpdate login type;
                                        // false or null takes the decline path.
                                        if (true == LocalSetting.UpgradeWind.ShowDialog())
                                        {
                                            ReStart(((int) LoginTypeEnum.MandatoryUpdate).ToString());
                                        }
                                        else
                                        {
                                            // Saving the declined version means the next AppUpdate
                                            // code for the same version skips the dialog and only
                                            // shows the main window's upgrade button.
                                            SQLiteUtil.SaveTbConfig(ViewTbConfig.CancelUpgradeVersionConfig, upgradeVersion);

                                            LocalSetting.IsUpgradeCanceled = true;
                                            LocalSetting.IsLogOut = false;
                                            LocalSetting.IsShowToast = true;
                                            LocalSetting.CloseContentCover();

                                            if (null != LocalSetting.MainWind)
                                            {
                                                LocalSetting.MainWind.btn_Upgrade.Content =
                                                    string.Format(LocalSetting.GetLanguageResources("Btn_Msg_UpdateTip"),
                                                        upgradeVersion);
                                                LocalSetting.MainWind.btn_Upgrade.Visibility = Visibility.Visible;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        LocalSetting.IsLogOut = false;
                                        LocalSetting.IsShowToast = true;
                                        LocalSetting.CloseContentCover();
                                    }
                                }
                                else
                                {
                                    // Already declined: the user stays logged in and the upgrade
                                    // button shows the version text.
                                    LocalSetting.IsUpgradeCanceled = true;
                                    LocalSetting.IsLogOut = false;
                                    LocalSetting.IsShowToast = true;
                                    LocalSetting.CloseContentCover();

                                    if (null != LocalSetting.MainWind)
                                    {
                                        LocalSetting.MainWind.btn_Upgrade.Content =
                                            string.Format(LocalSetting.GetLanguageResources("Btn_Msg_UpdateTip"),
                                                upgradeVersion);
                                        LocalSetting.MainWind.btn_Upgrade.Visibility = Visibility.Visible;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LogUtil.Error(ex);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Error(ex);
                    }
                });
                
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        //退出登录
        public void LogoutControl(string dialogMsg)
        {
            // Flags are set on the calling thread before the UI work, so responses arriving
            // meanwhile do not start a second logout. Dispatcher.Invoke waits for the delegate, so
            // the calling Send continues only after the user closes the message box.
            try
            {
                //退出登录状态
                LocalSetting.IsLogOut = true;
                LocalSetting.IsShowToast = false;
                Application.Current.Dispatcher.Invoke(delegate
                {
                    try
                    {
                        // Main window status is closed and caches cleared before the message
                        // appears. The program restarts with LoginTypeEnum.None once the dialog is
                        // dismissed.
                        LocalSetting.CloseMainStatus();
                        LocalSetting.ClearCache();

                        //自定义消息框
                        new MessageBoxCustomWin(LocalSetting.MainWind, dialogMsg, "",
                            MessageBoxButtonEnum.OK)
                        {
                            ShowInTaskbar = true
                        }.ShowDialog();
                        ReStart(((int) LoginTypeEnum.None).ToString());
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Error(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        //重新启动程序
        public void ReStart(string arguments)
        {
            try
            {
                // BeginInvoke queues the work and returns at once; when called from inside an
                // Invoke delegate, it runs after that delegate ends. The catch here covers only
                // the queuing, not an exception from Start inside the delegate.
                Application.Current.Dispatcher.BeginInvoke(new Action(delegate ()
                {
                    var proc = new System.Diagnostics.Process();
                    proc.StartInfo.FileName = Assembly.GetEntryAssembly().Location;
                    proc.StartInfo.UseShellExecute = false;
                    proc.StartInfo.Arguments = arguments;
                    // The new copy is started before Shutdown, so for a moment both processes run.
                    proc.Start();

                    //主应程序关闭
                    Application.Current.Shutdown();
                })
                );
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 是否正在上传文件中
        /// </summary>
        private bool IsUploading()
        {
            // A batch that is queued and not waiting counts as uploading. So does any cached file
            // whose save is pending, waiting, running or failed (and may be saved again).
            try
            {
                //开始批量上传任务
                if (LocalSetting.IsBatchUpload && LocalSetting.UploadOrderedDict.Count > 0 &&
                    !LocalSetting.IsWaitingUpload)
                {
                    return true;
                }
                //查询SavaTag的数据(正在上传中)
                List<CacheFileInfoModel> resultUploadFiles =
                    LocalSetting.CacheFileListDic.Values.Where(
                        x =>
                            (int)SaveEnum.PreWaiting == x.SaveTag || (int)SaveEnum.Waiting == x.SaveTag ||
                            (int)SaveEnum.Saving == x.SaveTag ||
                            (int)SaveEnum.Failed == x.SaveTag).ToList();

                if (resultUploadFiles != null && resultUploadFiles.Count > 0)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                // Any exception counts as not uploading, which lets Send show the update prompt.
                return false;
            }
        }
    }
}
