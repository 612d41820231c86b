/*
 * Holds one download-history row as three settable string properties, with no logic of its own.
 */
namespace TordaZa.View.WinView
{
    /// <summary>
    ///     历史下载记录
    /// </summary>
    public class DownloadHistory
    {
        public string Num { get; set; }
        public string DownloadTime { get; set; }
        public string DownloadGip { get; set; }
    }
}
