/*
 * Shows the terms of use, preferring the copy cached in local SQLite and refreshing it from the
 * web API when the app is online. On load it reads the cached date and text in the app's language,
 * sends the cached date to the API, and, if newer terms arrive, stores them by update or insert
 * and shows them instead. When opened for login, closing first asks the server to record
 * acceptance; if that fails, or if the window closes while policy_show_flag is still set, the
 * whole application exits.
 */
using MaterialDesignThemes.Wpf;
using TordaZa.Utils;
using TordaZa.Utils.SQLite;
using static TordaZa.Utils.WebAPIHelper;
using TordaZa.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace TordaZa.View.WinView
{
    /// <summary>
    /// PolicyWin.xaml の相互作用ロジック
    /// </summary>
    public partial class PolicyWin : Window
    {
        private string _winOpenType;
        public PolicyWin(string type)
        {
            InitializeComponent();
            _winOpenType = type;
            // The main window owns this window, so it stays in front of that window.
            this.Owner = LocalSetting.MainWind;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                string updateDate = "";
                string content = "";
                var dt = SQLiteUtil.GetTerms();
                if (dt != null && dt.Rows.Count > 0)
                {
                    updateDate = dt.Rows[0]["update_date"].ToString();
                    // English text is shown only when the app language is en; every other language
                    // uses the japan column.
                    content = ViewModel.LanguageEnum.en.ToString().Equals(LocalSetting.AppLanguage) ? dt.Rows[0]["english"].ToString() : dt.Rows[0]["japan"].ToString();
                }
                if (!LocalSetting.IsOffline && CommonUtils.IsNetworkConnected())
                {
                    if (string.IsNullOrEmpty(content))
                    {
                        // With no cached text the cached date is cleared, so any non-empty date
                        // the API returns counts as new below and the text is stored.
                        updateDate = "";
                    }
                    var termsModel = APIFunc.GetTerms(LocalSetting.CommonInfo.webapi_key, updateDate);
                    if (termsModel != null)
                    {
                        // The numeric result code is mapped to its ResultCodeEnum name; only
                        // "success" with terms present and a changed date replaces the text.
                        string status = System.Enum.GetName(typeof(TordaZa.Utils.WebAPIHelper.ResultCodeEnum), (int)termsModel.access_status.code.Value);
                        if ("success".Equals(status) && termsModel.terms != null && updateDate != termsModel.update_date)
                        {
                            // An existing row is updated and a new one inserted only when the
                            // cache was empty.
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                SQLiteUtil.UpateTerms(termsModel.update_date, termsModel.terms.english, termsModel.terms.jspan);
                            }
                            else
                            {
                                SQLiteUtil.InsertTerms(termsModel.update_date, termsModel.terms.english, termsModel.terms.jspan);
                            }
                            content = ViewModel.LanguageEnum.en.ToString().Equals(LocalSetting.AppLanguage) ? termsModel.terms.english : termsModel.terms.jspan;
                        }
                    }
                }
                // Content stays empty when neither the cache nor the API supplied text.
                rtb_Terms.AppendText(content);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        //[アクション]btn_Close_Click
        private void Btn_Close_Click(object sender, RoutedEventArgs e)
        {
            // Only a login opening needs the server to record acceptance before the window may
            // close.
            if (LoginEnum.Login.ToString().Equals(_winOpenType))
            {
                var result = APIFunc.TermsStateUpdate();
                if(result != null && result.access_status.success)
                {
                    // The flag is cleared before Close so Window_Closing does not treat this close
                    // as a refusal.
                    LocalSetting.LoginUserInfo.policy_show_flag = false;
                    this.Close();
                }
                else
                {
                    // If acceptance can't be recorded, the application shuts down and the process
                    // exits.
                    System.Windows.Application.Current.Dispatcher.Invoke(() => {
                        System.Windows.Application.Current.Shutdown();
                        Environment.Exit(0);
                    });
                }
            }
            else
            {
                this.Close();
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Any close, including the title bar button, while the terms are still unaccepted ends
            // the application; when the flag is false the window simply closes.
            if (LocalSetting.LoginUserInfo.policy_show_flag)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() => {
                    System.Windows.Application.Current.Shutdown();
                    Environment.Exit(0);
                });
            }
        }
    }
}
