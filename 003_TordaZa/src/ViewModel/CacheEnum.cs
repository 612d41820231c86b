namespace TordaZa.ViewModel
{
    /// <summary>
    /// enum CacheFileVersionEnum
    /// </summary>
    public enum CacheFileVersionEnum
    {
        /// <summary>
        /// 最新バージョン
        /// DownloadItemModel.Version takes it as a string ("0"), the value LocalSetting.DownloadFile
        /// and the cache download also give for the current version; a past version carries its
        /// own number instead.
        /// </summary>
        current = 0
    }
}
