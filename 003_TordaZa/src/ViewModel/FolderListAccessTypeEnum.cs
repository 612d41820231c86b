namespace TordaZa.ViewModel
{
    /// <summary>
    /// FolderListAccessTypeEnum 
    /// </summary>
    public enum FolderListAccessTypeEnum
    {
        /// <summary>
        /// アクセス禁止
        /// </summary>
        None,
        /// <summary>
        /// 読み取り/書き込みモード
        /// </summary>
        ReadWrite,
        /// <summary>
        /// 全てモード
        /// </summary>
        All
    }
    /// <summary>
    /// BackupSearchCondition
    /// </summary>
    public struct BackupSearchCondition
    {
        /// <summary>
        /// 検索キーワード
        /// </summary>
        public string Keyword;

        /// <summary>
        /// 拡張子
        /// </summary>
        public string Extension;

        /// <summary>
        /// 選択スコープ
        /// </summary>
        public string SearchScope;

        /// <summary>
        /// 各ページ行数
        /// </summary>
        public int PageRowNum;

        /// <summary>
        /// 現在のページ
        /// </summary>
        public int CurrentPageNo;

        /// <summary>
        /// 総ページ
        /// </summary>
        public int TotalPage;

        /// <summary>
        /// ソートのキーコード
        /// </summary>
        public string SortKey;

        /// <summary>
        /// ソートタイプ
        /// </summary>
        public string SortType;
    }

    /// <summary>
    /// FileListPageCondition
    /// </summary>
    public struct FileListPageCondition
    {
        /// <summary>
        /// 各ページ行数
        /// </summary>
        public int PageRowNum;

        /// <summary>
        /// 現在のページ
        /// </summary>
        public int CurrentPageNo;

        /// <summary>
        /// 総ページ
        /// </summary>
        public int TotalPage;

        /// <summary>
        /// ソートのキーコード
        /// </summary>
        public string SortKey;

        /// <summary>
        /// ソートタイプ
        /// </summary>
        public string SortType;
    }
}
