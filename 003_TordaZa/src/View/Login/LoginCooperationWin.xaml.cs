/*
 * Lets the user choose an external sign-on method and, for the implemented one, asks the server
 * for a sign-on link. The click handler builds a loopback redirect address on a free port and
 * sends it along with the local settings. On success it stores the returned link and relay state
 * in public properties, sets LoginCooperationType and closes the window. These public members are
 * left for reading after the window closes; the window itself closes without setting DialogResult.
 */
using TordaZa.Model.Parameters;
using TordaZa.Style.ControlEx;
using TordaZa.Utils;
using TordaZa.ViewModel;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows;

namespace TordaZa.View.Login
{
    /// <summary>
    /// LoginCooperationWin.xaml 的交互逻辑
    /// </summary>
    public partial class LoginCooperationWin
    {
        /// <summary>
        /// Google認証、HENNGE-One認証
        /// </summary>
        public LoginCooperationEnum LoginCooperationType;

        /// <summary>
        /// HENNGE-One認証後のUrl
        /// </summary>
        public string RedirectURI { get; set; }

        /// <summary>
        /// LoginLinkUrl
        /// </summary>
        public string LinkUrl { get; set; }

        /// <summary>
        /// RelayState
        /// </summary>
        public string RelayState { get; set; }

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public LoginCooperationWin()
        {
            InitializeComponent();
            // These defaults mean no method was chosen, and they stay this way if the window is
            // closed without a successful check.
            LoginCooperationType = LoginCooperationEnum.None;
            RedirectURI = string.Empty;
            LinkUrl = string.Empty;
            RelayState = string.Empty;
        }

        #region IfactorOneClick

        /// <summary>
        /// HENNGE-One認証ボタンクリック事件
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgsオブジェクト</param>
        private async void Btn_HenngeOne_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The grid is disabled so the button cannot be pressed again during the call.
                // Earlier messages, link and relay state are cleared first, so a failed attempt
                // leaves nothing from an earlier call.
                grid_SpecialLogin.IsEnabled = false;
                txb_GoogleTips.Text = "";
                txb_HenngeOneTips.Text = "";
                RelayState = "";
                LinkUrl = "";

                //Redirect先はローカルホスト
                RedirectURI = string.Format("http://{0}:{1}/", IPAddress.Loopback, CommonUtils.GetRandomUnusedPort());

                HenngeoneSignonCheckParameters henngeoneSignonCheck = new HenngeoneSignonCheckParameters
                {
                    webapi_key = LocalSetting.CommonInfo.webapi_key,
                    access_system = LocalSetting.CommonInfo.access_system,
                    uuid = LocalSetting.CommonInfo.uuid,
                    lang = LocalSetting.AppLanguage,
                    domain = LocalSetting.DomainUrl,
                    redirect_uri = RedirectURI
                };
                var henngeoneSignonCheckTask = Task.Factory.StartNew(() =>
                {
                    return APIFunc.HenngeoneSignonCheck(henngeoneSignonCheck);
                });
                // The await resumes on the UI thread, so the success branch can set properties and
                // call Close directly.
                var henngeoneSignonCheckResult = await henngeoneSignonCheckTask;
                if (henngeoneSignonCheckResult != null)
                {
                    if (henngeoneSignonCheckResult.access_status.success)
                    {
                        LinkUrl = henngeoneSignonCheckResult.content.link;
                        RelayState = henngeoneSignonCheckResult.content.relay_state;
                        LoginCooperationType = LoginCooperationEnum.HenngeOne;
                        // Close is called without setting DialogResult, so LoginCooperationType,
                        // no longer None, is what records that a method was chosen.
                        Close();
                    }
                    else
                    {
                        //HENNGE-One認証不正
                        txb_HenngeOneTips.Text = henngeoneSignonCheckResult.access_status.message;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the tips text stays empty.
                LogUtil.Error(ex);
            }
            finally
            {
                grid_SpecialLogin.IsEnabled = true;
            }
        }

        #endregion

        #region IfactorGoogleOneClick

        /// <summary>
        /// Google認証ボタンクリック事件
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgsオブジェクト</param>
        private void Btn_Google_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion
    }
}
