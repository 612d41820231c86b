using TordaZa.Utils;
using TordaZa.Utils.SQLite;
using TordaZa.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace TordaZa.View.WinView
{
    /// <summary>
    /// ProxyWin.xaml の相互作用ロジック
    /// Proxy_Mode and Proxy_Auth are stored as the int text of ProxyModeEnum and ProxyAuthEnum,
    /// the values WebAPIHelper.SetProxy and APIFunc.GetProxy compare against.
    /// </summary>
    public partial class ProxyWin : Window
    {
        /// <summary>
        /// コンストラクタ：現在のプロキシ設定を表示する
        /// </summary>
        public ProxyWin()
        {
            InitializeComponent();
            try
            {
                ProxyInfoModel proxyInfo = LocalSetting.ProxyInfo ?? new ProxyInfoModel();

                // An unknown mode connects directly in SetProxy, so it shows as None.
                if (((int)ProxyModeEnum.Manual).ToString() == proxyInfo.Proxy_Mode)
                {
                    rad_ModeManual.IsChecked = true;
                }
                else if (((int)ProxyModeEnum.SystemWeb).ToString() == proxyInfo.Proxy_Mode)
                {
                    rad_ModeSystem.IsChecked = true;
                }
                else
                {
                    rad_ModeNone.IsChecked = true;
                }

                // An unknown authentication sends no credentials, so it shows as None.
                int auth;
                if (int.TryParse(proxyInfo.Proxy_Auth, out auth) && auth >= (int)ProxyAuthEnum.None && auth <= (int)ProxyAuthEnum.NTLM)
                {
                    cmb_ProxyAuth.SelectedIndex = auth;
                }
                else
                {
                    cmb_ProxyAuth.SelectedIndex = (int)ProxyAuthEnum.None;
                }

                txt_ProxyIp.Text = proxyInfo.Proxy_Ip;
                txt_ProxyPort.Text = proxyInfo.Proxy_Port;
                txt_ProxyUserId.Text = proxyInfo.Proxy_UserId;
                pwd_ProxyPassword.Password = proxyInfo.Proxy_Psd ?? "";
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 入力可否の切替：アドレスとポートは手動設定のみ、認証はプロキシを使う場合のみ、
        /// ユーザーとパスワードは認証ありの場合のみ
        /// </summary>
        private void SetInputEnabled()
        {
            grid_Address.IsEnabled = true == rad_ModeManual.IsChecked;
            grid_Auth.IsEnabled = true != rad_ModeNone.IsChecked;
            bool needCredential = cmb_ProxyAuth.SelectedIndex > (int)ProxyAuthEnum.None;
            txt_ProxyUserId.IsEnabled = needCredential;
            pwd_ProxyPassword.IsEnabled = needCredential;
        }

        private void Rad_ProxyMode_Checked(object sender, RoutedEventArgs e)
        {
            SetInputEnabled();
        }

        private void Cmb_ProxyAuth_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetInputEnabled();
        }

        /// <summary>
        /// [OK]ボタンクリック時：tb_proxy に保存して LocalSetting.ProxyInfo を読み直す
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_ProxySave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ProxyModeEnum proxyMode = ProxyModeEnum.None;
                if (true == rad_ModeManual.IsChecked)
                {
                    proxyMode = ProxyModeEnum.Manual;
                }
                else if (true == rad_ModeSystem.IsChecked)
                {
                    proxyMode = ProxyModeEnum.SystemWeb;
                }

                ProxyInfoModel proxyInfo = new ProxyInfoModel()
                {
                    Proxy_Mode = ((int)proxyMode).ToString(),
                    // The combo box items follow ProxyAuthEnum, so the index is the enum value.
                    Proxy_Auth = cmb_ProxyAuth.SelectedIndex.ToString(),
                    Proxy_Ip = txt_ProxyIp.Text.Trim(),
                    Proxy_Port = txt_ProxyPort.Text.Trim(),
                    Proxy_UserId = txt_ProxyUserId.Text,
                    Proxy_Psd = pwd_ProxyPassword.Password
                };

                // SaveTbProxy updates the row when one exists and inserts it otherwise; 0 means
                // nothing was written.
                if (SQLiteUtil.SaveTbProxy(proxyInfo) > 0)
                {
                    LocalSetting.GetProxyInfo();
                    this.DialogResult = true;
                }
                else
                {
                    LocalSetting.MessageBoxCustomShow(this, LocalSetting.GetLanguageResources("Msg_Error"), "", MessageBoxButtonEnum.OK, "", "");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
    }
}
