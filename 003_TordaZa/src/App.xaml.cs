/*
 * Runs client startup for this WPF application. OnStartup lets only one process per device id run,
 * using a named EventWaitHandle, then shows a splash screen and calls the base startup.
 * App_Startup carries out the rest in a fixed order: it creates the SQLite tables, loads the
 * language and proxy settings, optionally checks for an upgrade, applies the local config and
 * opens LoginWin. Table creation comes first because InitLanguage, CheckAppVersion and
 * InitLocalSetting all read tb_config. Each helper catches and logs its own exceptions, so startup
 * continues past a failed step; only an exception that escapes App_Startup itself ends the
 * process.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Windows;
using TordaZa.Model.WebResult;
using TordaZa.Utils;
using TordaZa.Utils.SQLite;
using TordaZa.View;
using TordaZa.View.Login;
using TordaZa.View.WinView;
using TordaZa.ViewModel;
using Application = System.Windows.Application;

namespace TordaZa
{
    public partial class App
    {
        /// <summary>
        /// Gets or sets the "program started" event.
        /// </summary>
        /// <value>
        /// The "program started".
        /// </value>
        public EventWaitHandle ProgramStarted { get; set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            // 设备UUID
            string uuid = CommonUtils.GetUUIDOrDiskSerialNumber();
            // LocalSetting初始化
            LocalSetting.CommonInfo.uuid = uuid;
            // The handle name comes from the device id, so two launches on the same machine
            // produce the same name and collide.
            string appId = "TordaZa:" + uuid;
            Thread.Sleep(300);
            // Sets the NLog variable before the first LogUtil call below, so log targets that use
            // ${var:logrootdir} resolve under LocalSetting.LocalPath.
            NLog.LogManager.Configuration.Variables["logrootdir"] = LocalSetting.LocalPath;

            // The handle starts unsignaled and auto-reset. createState is false when a handle with
            // this name already exists, meaning another instance holds it. Storing the handle in
            // ProgramStarted keeps a reference to it for as long as this App lives.
            ProgramStarted = new EventWaitHandle(
                false,
                EventResetMode.AutoReset,
                appId,
                out var createState);

            // Duplicate launch: the process ends here, so no splash is shown and base.OnStartup is
            // never reached.
            if (!createState)
            {
                LogUtil.Warn("APP is running");
                Current.Shutdown();
                // Environment.Exit(0) ends the process at once rather than waiting for the
                // dispatcher to process the Shutdown request.
                Environment.Exit(0);
                return;
            }

            SplashScreen splashScreen = new SplashScreen("/Assets/Image/logo_main.png");
            // With autoClose true, WPF closes the splash once the dispatcher finishes loading the
            // application.
            splashScreen.Show(true);
            // base.OnStartup raises the Application Startup event.
            base.OnStartup(e);
        }

        private void App_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                // When no command-line argument is given, the login type defaults to the numeric
                // string of LoginTypeEnum.None.
                string args = ((int)LoginTypeEnum.None).ToString() ?? "";
                // Only the first command-line argument is used. It may hold several parts
                // separated by '|', and only the first part is compared at the upgrade check.
                if (e != null && e.Args != null && e.Args.Length > 0 && e.Args[0] != null)
                {
                    args = e.Args[0];
                }

                // Must run before InitLanguage and the upgrade check, because both read tb_config.
                CreatSQLiteDB();

                // Loads the language before the upgrade dialog, whose texts come from
                // LocalSetting.GetLanguageResources.
                InitLanguage();

                LocalSetting.GetProxyInfo();

                //避免启动一瞬间，看到主窗口
                System.Windows.Window window = new System.Windows.Window();
                window.Height = 0;
                window.Width = 0;
                window.WindowState = System.Windows.WindowState.Minimized;
                window.Show();
                window.Hide();

                // Example: an argument of "N|extra", where N is the AppUpgradeSetting value, skips
                // the check. Any other first part, including the default None value, runs it.
                if (((int)LoginTypeEnum.AppUpgradeSetting).ToString() != args.Split('|')[0])
                {
                    CheckAppVersion(args);
                }

                // Runs after the version check, so a started update happens before caches are
                // cleared and the Run entry is checked.
                InitLocalSetting();

                LoginWin login = new LoginWin(args);
                login.Show();

                window.Close();
            }
            catch (Exception ex)
            {
                // Any exception here, for example from constructing LoginWin, is logged and the
                // process is ended.
                LogUtil.Error(ex);
                Current.Shutdown(); 
                Environment.Exit(0);
            } 
        }


        /// <summary>
        /// 检查是否有升级
        /// </summary>
        private void CheckAppVersion(string loginType)
        {
            // The proxy-check URL is set before the network check, so it is filled in even when
            // offline. Its query values are joined as they are, with no encoding.
            try
            {
                LocalSetting.ProxyHttpUrl = string.Format(LocalSetting.BaseUrl, "proxy-check") + "?webapi_key=" + LocalSetting.CommonInfo.webapi_key + "&access_system=" + LocalSetting.CommonInfo.access_system;
                //检查网络是否有网 且现在不是升级窗体调用
                if (CommonUtils.IsNetworkConnected())
                {
                    // An upgrade counts as available only when the result is non-null, reports
                    // success and has a non-blank download_url. Otherwise nothing is shown.
                    AppVersionCheckResultModel checkModel = APIFunc.AppVersionCheck();
                    if (checkModel != null && checkModel.access_status.success && !string.IsNullOrWhiteSpace(checkModel.download_url))
                    {
                        // The whole loginType string is compared here, not its first '|' part. A
                        // forced update therefore needs an argument that is exactly the
                        // MandatoryUpdate number.
                        if (((int)LoginTypeEnum.MandatoryUpdate).ToString() != loginType)
                        {
                            try
                            {
                                string versionConfig = "";
                                // The config row holds the last version the user declined. Only
                                // the first row is used.
                                DataTable configDt = SQLiteUtil.GetTbConfig(ViewTbConfig.CancelUpgradeVersionConfig);
                                if (configDt != null && configDt.Rows.Count > 0)
                                {
                                    versionConfig = configDt.Rows[0]["config_value"].ToString();
                                }
                                // Example: stored "2.1.0" and latest "2.1.0" means no prompt and
                                // IsUpgradeCanceled is set to true. Stored "2.1.0" and latest
                                // "2.2.0", or nothing stored, shows the prompt.
                                if (string.IsNullOrEmpty(versionConfig) || versionConfig != checkModel.latest_version)
                                {
                                    // The resource text holds the literal two characters backslash
                                    // and n, which are turned into real line breaks.
                                    string msg = LocalSetting.GetLanguageResources("Msg_UpdateTip").Replace("\\n", "\n");
                                    UpgradeControlWin messageBox = new UpgradeControlWin(null, msg, LocalSetting.GetLanguageResources("Win_Title"), MessageBoxButtonEnum.None, LocalSetting.GetLanguageResources("Btn_Msg_UpdateNow"), LocalSetting.GetLanguageResources("Btn_Msg_UpdateNextTime"));
                                    messageBox.UpgradeVersion = checkModel.latest_version;
                                    messageBox.UpgradeCancel = true;
                                    messageBox.MinWidth = 400;
                                    messageBox.ShowInTaskbar = true;
                                    // ShowDialog returns bool?. Only an explicit true starts the
                                    // update; false or null counts as declining.
                                    if (true == messageBox.ShowDialog())
                                    {
                                        LocalSetting.IsUpgradeCanceled = false;
                                        LocalSetting.AppUpdate(checkModel.download_url, checkModel.upgrade_type);
                                    }
                                    else
                                    {
                                        // Records the declined version, so the prompt returns only
                                        // when the server reports a different latest_version.
                                        SQLiteUtil.SaveTbConfig(ViewTbConfig.CancelUpgradeVersionConfig, checkModel.latest_version);
                                        LocalSetting.IsUpgradeCanceled = true;
                                    }
                                }
                                else
                                {
                                    //此时为取消升级，无其它处理
                                    LocalSetting.IsUpgradeCanceled = true;
                                }
                            }
                            catch (Exception ex1)
                            {
                                // A failure in the prompt path is logged only. Startup goes on
                                // without an update, and IsUpgradeCanceled may be left unset.
                                LogUtil.Error(ex1);
                            }
                        }
                        else //::::::::::::::::::::::::::::升级应用程序:::::::::::::::::::::::::::::://
                        {
                            // Forced update: AppUpdate is called with no dialog and no record of
                            // declining, and IsUpgradeCanceled is not changed.
                            LocalSetting.AppUpdate(checkModel.download_url, checkModel.upgrade_type);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        ///  数据库操作
        /// </summary>
        void CreatSQLiteDB()
        {
            // Every statement is CREATE TABLE IF NOT EXISTS, so running this on each start leaves
            // existing tables and data untouched. Columns added later must therefore come from the
            // ALTER steps below.
            try
            {
                //配置表
                Dictionary<string, object> keyValuePairs = new Dictionary<string, object>();
                // The dictionary keys only label the statements. Adding the same key twice would
                // throw and abort the whole table setup through the catch.
                string sql = @"
                  CREATE TABLE IF NOT EXISTS tb_config (
                         config_key VARCHAR(64) NOT NULL,
                         config_value VARCHAR(64)
                        )";
                keyValuePairs.Add("tb_config", sql);

                //Term表 
                sql = @"
                  CREATE TABLE IF NOT EXISTS tb_terms (
                         update_date VARCHAR(20), 
                         english TEXT, 
                         japan TEXT
                        )";
                keyValuePairs.Add("terms", sql);
                //用户登录表 
                sql = @"
                  CREATE TABLE IF NOT EXISTS tb_user_login (
                         user_id VARCHAR(64), 
                         password VARCHAR(128), 
                         last_manual_login_date VARCHAR(20),
                         login_time DATETIME
                        )";
                keyValuePairs.Add("tb_user_login", sql);

                //代理配置表
                sql = @"
                  CREATE TABLE IF NOT EXISTS tb_proxy (
                         proxy_mode VARCHAR(10), 
                         proxy_auth VARCHAR(10), 
                         proxy_ip VARCHAR(64), 
                         proxy_port VARCHAR(10),
                         user_id VARCHAR(64), 
                         password VARCHAR(128)
                        )";
                keyValuePairs.Add("tb_proxy", sql);

                //用户表 
                sql = @"
                    CREATE TABLE IF NOT EXISTS tb_user (
                        key_user               INTEGER PRIMARY KEY AUTOINCREMENT,
                        user_id                VARCHAR(64) COLLATE NOCASE,
                        password               VARCHAR(100),
                        domain                 VARCHAR(32) COLLATE NOCASE,
                        user_num               VARCHAR(20),
                        user_name              VARCHAR(32),
                        company_name           VARCHAR(32),
                        user_level             VARCHAR(2),
                        ai_search_flag         VARCHAR(2),
                        full_search_flag       VARCHAR(2),
                        version_flag           VARCHAR(2),
                        ad_ldap_evn_flag       VARCHAR(2),
                        last_manual_login_date VARCHAR(20),
                        login_time             DATETIME,
                        user_mail_address      VARCHAR(64) COLLATE NOCASE,
                        login_name_show        VARCHAR(64)
                    )";
                keyValuePairs.Add("tb_user", sql);

                //帐号信息表 
                sql = @"
                    CREATE TABLE IF NOT EXISTS tb_account_info (
                        key_user               INTEGER,
                        user_level             VARCHAR(2),
                        user_name              VARCHAR(32),
                        user_furigana          VARCHAR(32),
                        user_id                VARCHAR(64),
                        mail_address           VARCHAR(20),
                        user_account_date      VARCHAR(20),
                        user_disk_limit        INTEGER,
                        google_account         VARCHAR(32),
                        apple_account          VARCHAR(32),
                        apple_hide_account     VARCHAR(32),
                        pass_effective_date    VARCHAR(20),
                        user_push_lang         VARCHAR(2),
                        smart_device_flag      VARCHAR(2),
                        user_updated_date      VARCHAR(20),
                        smart_updated_date     VARCHAR(20),
                        password_policy        VARCHAR(64),
                        operation_delete       VARCHAR(8),
                        operation_rename       VARCHAR(8),
                        operation_move         VARCHAR(8),
                        operation_copy         VARCHAR(8),
                        operation_mkdir        VARCHAR(8),
                        operation_upload       VARCHAR(8),
                        operation_link         VARCHAR(8),
                        operation_timeout      VARCHAR(8),
                        operation_camera       VARCHAR(8),
                        operation_printer      VARCHAR(8)
                    )";
                keyValuePairs.Add("tb_account_info", sql);

                //容量信息表
                sql = @"
                    CREATE TABLE IF NOT EXISTS tb_size (
                        key_user               INTEGER,
                        user_used_size         DOUBLE,
                        user_size              DOUBLE,
                        user_download_size     DOUBLE,
                        company_download_limit DOUBLE,
                        company_download_size  DOUBLE
                    )";
                keyValuePairs.Add("tb_size", sql);

                //设定表
                sql = @"
                    CREATE TABLE IF NOT EXISTS tb_user_config (
                        key_user               INTEGER,
                        config_key             VARCHAR(32) NOT NULL,
                        config_value           VARCHAR(32)
                    )";
                keyValuePairs.Add("tb_user_config", sql);

                //本地存在文件数据
                sql = @"
                    CREATE TABLE IF NOT EXISTS tb_offline_file (
                        key_file           INTEGER       PRIMARY KEY AUTOINCREMENT,
                        key_user           INTEGER       NOT NULL,
                        parent_key         INTEGER,
                        local_name         VARCHAR(100),
                        local_path_num     VARCHAR(100),
                        local_path_name    VARCHAR(100),
                        local_update_time  VARCHAR(20),
                        local_size         INTEGER,
                        download_time      VARCHAR(20),
                        object_num         VARCHAR(20),
                        name               VARCHAR(100),
                        path_num           VARCHAR(100),
                        path_name          VARCHAR(100),
                        type               VARCHAR(4),
                        size               INTEGER,
                        update_time        VARCHAR(20),
                        access             VARCHAR(1),
                        extension          VARCHAR(10),
                        picture_thumbnail  VARCHAR(20),
                        scope              VARCHAR(10),
                        parent_object_num  VARCHAR(20),
                        video_preview_flag VARCHAR(1),
                        delete_time        VARCHAR(20),
                        from_user_num      VARCHAR(20),
                        from_user_name     VARCHAR(20),
                        share_flag         VARCHAR(1),
                        change_status      VARCHAR(1)
                    )";
                keyValuePairs.Add("tb_offline_file", sql);
                //数据文件
                SQLiteUtil._dbFileName = LocalSetting.SQLitePathName;
                // Tables are created only when CreateDBFile returns true.
                if (SQLiteUtil.CreateDBFile(LocalSetting.SQLitePathName))
                {
                    // The statements do not depend on each other, since there are no foreign keys,
                    // so the order of dictionary enumeration does not matter.
                    foreach (var item in keyValuePairs)
                    {
                        SQLiteUtil.ExecuteNonQuery(item.Value.ToString(), new List<DbParameterEn>());
                    }
                    //添加Mail地址等的逻辑
                    if (!SQLiteUtil.ExistsColumn("tb_user", "user_mail_address"))
                    {
                        sql = @"
                        ALTER TABLE tb_user ADD [user_mail_address] VARCHAR(64) COLLATE NOCASE
                        ";
                        keyValuePairs.Add("tb_user_user_mail_address", sql);
                        SQLiteUtil.ExecuteNonQuery(sql, new List<DbParameterEn>());
                    }
                    // Same check as above, this time for login_name_show.
                    if (!SQLiteUtil.ExistsColumn("tb_user", "login_name_show"))
                    {
                        sql = @"
                        ALTER TABLE tb_user ADD [login_name_show] VARCHAR(64)
                        ";
                        keyValuePairs.Add("tb_user_login_name_show", sql);
                        SQLiteUtil.ExecuteNonQuery(sql, new List<DbParameterEn>());
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged. Later reads such as GetTbConfig then run against
                // whatever database state exists.
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        ///  初始化表配置信息
        /// </summary>
        void InitLocalSetting()
        {
            try
            {
                // Puts the rows returned for an empty key into a dictionary. When a key appears
                // more than once, the first row wins and later rows are ignored.
                Dictionary<string, string> dicStr = new Dictionary<string, string>();
                DataTable configDt = SQLiteUtil.GetTbConfig("");
                if (configDt != null && configDt.Rows.Count > 0)
                {
                    for (int i = 0; i < configDt.Rows.Count; i++)
                    {
                        if (!dicStr.ContainsKey(configDt.Rows[i]["config_key"].ToString()))
                        {
                            dicStr.Add(configDt.Rows[i]["config_key"].ToString(), configDt.Rows[i]["config_value"].ToString());
                        }
                    }
                }

                // A missing config key gives an empty string, not null, for both Domain and
                // Language.
                LocalSetting.Domain = dicStr.ContainsKey("Domain") ? dicStr["Domain"] : "";
                //语言
                LocalSetting.AppLanguage = dicStr.ContainsKey("Language") ? dicStr["Language"] : "";
                // Repeats the fallback in InitLanguage: only the culture name "en-US" maps to en,
                // and every other culture, including en-GB, maps to ja.
                if (string.IsNullOrEmpty(LocalSetting.AppLanguage))
                {
                    LocalSetting.AppLanguage = ("en-US" == Thread.CurrentThread.CurrentCulture.Name) ? LanguageEnum.en.ToString() : LanguageEnum.ja.ToString();
                }


                //清除缓存数据 
                CommonUtils.DeleteUnReadOnlyDirectory(LocalSetting.LocalFileCache, true);
                //清除客户端
                CommonUtils.DeleteDirectory(LocalSetting.CommandPath, true);

                //开机自动登录
                string runBootSetting = dicStr.ContainsKey(ViewTbConfig.RunAtBootConfig) ? dicStr[ViewTbConfig.RunAtBootConfig] : "";
                // The setting has the form "version|flag". Values without '|' are ignored, and
                // arr[1] is sure to exist once '|' is present.
                if (!string.IsNullOrWhiteSpace(runBootSetting) && runBootSetting.Contains("|"))
                {
                    string[] arr = runBootSetting.Split('|');
                    // Example: stored "1.0|0" with AppVersion "1.1" removes the
                    // TordaZaExplorerOpen entry from the current user's Run key, then stores
                    // "1.1|0" so the next start of 1.1 skips this step. If the entry is absent,
                    // the config is not rewritten and the check repeats on each start.
                    if (arr[0] != LocalSetting.AppVersion && arr[1] == "0")
                    {
                        try
                        {
                            Microsoft.Win32.RegistryKey runRegistryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
                            if (runRegistryKey != null)
                            {
                                if (null != runRegistryKey.GetValue("TordaZaExplorerOpen"))
                                {
                                    runRegistryKey.DeleteValue("TordaZaExplorerOpen");
                                    SQLiteUtil.UpateTbConfig(ViewTbConfig.RunAtBootConfig, LocalSetting.AppVersion + "|0");
                                }
                                runRegistryKey.Close();
                                runRegistryKey.Dispose();
                            }
                        }
                        catch (Exception ex1)
                        {
                            LogUtil.Error(ex1);
                        }
                    }
                }

                // Caches the shell folder icons under the fixed keys "Dir_Small" and "Dir_Large".
                // Add throws if either key is already present, and the catch below logs that.
                System.Drawing.Icon iconSmall = FileUtil.GetFolderIcon(true);
                LocalSetting.FileIconBitmapImage.Add("Dir_Small", CommonUtils.GetBitmapImage(iconSmall));

                System.Drawing.Icon iconLarge = FileUtil.GetFolderIcon(false);
                LocalSetting.FileIconBitmapImage.Add("Dir_Large", CommonUtils.GetBitmapImage(iconLarge));
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
        /// <summary>
        /// 初始化语言
        /// </summary>
        void InitLanguage()
        {
            try
            {
                // Only the first row for "Language" is used. With no row, AppLanguage keeps
                // whatever value it already has.
                DataTable configDt = SQLiteUtil.GetTbConfig("Language");
                if (configDt != null && configDt.Rows.Count > 0)
                {
                    LocalSetting.AppLanguage = configDt.Rows[0]["config_value"].ToString();
                }
                if (string.IsNullOrEmpty(LocalSetting.AppLanguage))
                {
                    LocalSetting.AppLanguage = ("en-US" == Thread.CurrentThread.CurrentCulture.Name) ? LanguageEnum.en.ToString() : LanguageEnum.ja.ToString();
                }
                // Only "en" reorders dictionaries, so the dictionary shown agrees with
                // AppLanguage. Any other value keeps the default dictionary order.
                if (LanguageEnum.en.ToString() == LocalSetting.AppLanguage)
                {
                    // Moving this dictionary to the end of MergedDictionaries gives its keys
                    // priority, because WPF resolves a resource key from the last merged
                    // dictionary first.
                    string source = "pack://application:,,,/Style/Lang/EnLangDict.xaml";
                    // The count is read before the loop. The break stops at the first match, so
                    // the item moved to the end is not visited again.
                    var dictionaryCount = Current.Resources.MergedDictionaries.Count;
                    for (int i = 0; i < dictionaryCount; i++)
                    {
                        var item = Current.Resources.MergedDictionaries[i];
                        if (item.Source != null && source == item.Source.OriginalString)
                        {
                            Current.Resources.MergedDictionaries.Remove(item);
                            Current.Resources.MergedDictionaries.Add(item);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

    }
}
