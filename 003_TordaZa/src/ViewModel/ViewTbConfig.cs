namespace TordaZa.ViewModel
{
    /// <summary>
    /// Names of saved settings. Renaming a value means settings saved under the old name are no
    /// longer found.
    /// </summary>
    public class ViewTbConfig
    {
        /// <summary>
        /// 登陆账号、密码存储
        /// </summary>
        public static string SaveLoginInfoConfig = "SaveLoginInfo";
        /// <summary>
        /// 开机自启
        /// </summary>
        public static string RunAtBootConfig = "RunAtBoot";
        /// <summary>
        /// 取消升级版本
        /// </summary>
        public static string CancelUpgradeVersionConfig = "CancelUpgradeVersion";
        /// <summary>
        /// 安全模块版本
        /// </summary>
        public static string SecurityVersionConfig = "SecurityVersion";
    }
}
