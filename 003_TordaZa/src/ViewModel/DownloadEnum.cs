namespace TordaZa.ViewModel
{
    /// <summary>
    /// enum DownloadEnum
    /// </summary>
    public enum DownloadEnum
    {
        /// <summary>
        /// ダウンロードを待っている
        /// </summary>
        Waiting = 0,
        /// <summary>
        /// ダウンロード状態
        /// </summary>
        Downloading = 1,
        /// <summary>
        /// ダウンロード完了
        /// </summary>
        Downloaded = 2,
        /// <summary>
        /// ダウンロードは失敗しました
        /// </summary>
        Failed = 3,
        /// <summary>
        /// ダウンロードがキャンセル
        /// </summary>
        Cancelled = 4
    }
}
