/*
 * Proxy settings kept as strings; mode and authentication hold their enum values as numeric text
 * and default to the None members.
 */
namespace TordaZa.ViewModel
{
    public class ProxyInfoModel
    {
        public string Proxy_Ip { get; set; }
        public string Proxy_Port { get; set; }
        public string Proxy_Mode { get; set; } = ((int)ProxyModeEnum.None).ToString();
        public string Proxy_Auth { get; set; } = ((int)ProxyAuthEnum.None).ToString();
        public string Proxy_UserId { get; set; }
        public string Proxy_Psd { get; set; }                              
    }

}
