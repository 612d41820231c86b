namespace TordaZa.ViewModel
{
    /// <summary>
    /// enum FileManageType
    /// </summary>
    public enum FileScopeEnum
    {
        /// <summary>
        /// マイファイル
        /// </summary>
        home,
        /// <summary>
        /// 共通フォルダ
        /// </summary>
        common,
        /// <summary>
        /// お気に入り
        /// </summary>
        favorite,
        /// <summary>
        /// 共有フォルダ
        /// </summary>
        share,
        /// <summary>
        /// ゴミ箱
        /// </summary>
        recycle
    }

    /// <summary>
    /// enum DownloadTypeEnum
    /// </summary>
    public enum DownloadTypeEnum
    {
        /// <summary>
        /// ダウンロード
        /// </summary>
        Download,
        /// <summary>
        /// 開いた
        /// </summary>
        Open,
        /// <summary>
        /// オフラインリスト保存
        /// </summary>
        Offline,
        /// <summary>
        /// オフライン保存の開く
        /// </summary>
        OfflineDownload
    }

    /// <summary>
    /// enum FileType
    /// </summary>
    public enum FileTypeEnum
    {
        /// <summary>
        /// フォルダ
        /// </summary>
        dir,
        /// <summary>
        /// ファイル
        /// </summary>
        file,
        /// <summary>
        /// ショートカット
        /// </summary>
        shortcut
    }

    /// <summary>
    /// enum AccessType
    /// </summary>
    public enum AccessEnum
    {
        /// <summary>
        /// アクセス禁止
        /// </summary>
        None,
        /// <summary>
        ///　リードオンリー
        /// </summary>
        ReadOnly,
        /// <summary>
        /// 読み取り/書き込みモード
        /// </summary>
        ReadWrite
    }

    /// <summary>
    /// enum LockStatus
    /// </summary>
    public enum LockStatusEnum
    {
        /// <summary>
        /// 不明
        /// </summary>
        None,
        /// <summary>
        /// 編集ロック
        /// </summary>
        Lock,
        /// <summary>
        /// 編集ロック解除
        /// </summary>
        Unlock
    }
    /// <summary>
    /// enum FolderCreateTypeEnum
    /// </summary>
    public enum FolderCreateTypeEnum
    {
        /// <summary>
        /// 新規作成
        /// </summary>
        Create,
        /// <summary>
        /// アップロード
        /// </summary>
        Upload
    }

    /// <summary>
    /// enum NoShareFlagEnum: a share list entry's share_flag, and the filelist request's
    /// all-entries value
    /// </summary>
    public enum NoShareFlagEnum
    {
        /// <summary>
        /// 全件 ("-1" sends no version with the filelist request)
        /// </summary>
        All = -1,
        /// <summary>
        /// 自分の共有
        /// </summary>
        Yes = 1
    }

    /// <summary>
    /// enum FunctionPageEnum: the job DeleteWin asks to confirm
    /// </summary>
    public enum FunctionPageEnum
    {
        myFolder,
        fileRestore
    }

    /// <summary>
    /// enum FileListSortKeyEnum: sidx of a file list request
    /// </summary>
    public enum FileListSortKeyEnum
    {
        delete_time,
        name,
        scope,
        size
    }

    /// <summary>
    /// enum FileListSortTypeEnum: sord of a file list request
    /// </summary>
    public enum FileListSortTypeEnum
    {
        asc,
        desc
    }
}
