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
        Cancelled = 4,
        /// <summary>
        /// 閉じている: still active in the list, like Downloading
        /// </summary>
        close = 5,
        /// <summary>
        /// 状態なし
        /// </summary>
        None = 6
    }

    /// <summary>
    /// enum DownloadSortEnum: DownloadItemModel.DownloadSort
    /// </summary>
    public enum DownloadSortEnum
    {
        /// <summary>
        /// Marked once the item has been moved behind the items still in the list's front
        /// </summary>
        InProgress = 1
    }
}
