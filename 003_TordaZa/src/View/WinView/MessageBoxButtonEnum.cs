namespace TordaZa.View.WinView
{
    /// <summary>
    /// enum MessageBoxButtonEnum
    /// </summary>
    public enum MessageBoxButtonEnum
    {
        /// <summary>
        /// ボタンなし
        /// </summary>
        None = 0,
        /// <summary>
        /// OK
        /// </summary>
        OK = 1,
        /// <summary>
        /// OK / キャンセル
        /// </summary>
        OKCancel = 2,
        /// <summary>
        /// はい / いいえ
        /// </summary>
        YesNo = 3,
    }

    /// <summary>
    /// enum MessageBoxResultType
    /// </summary>
    public enum MessageBoxResultType
    {
        /// <summary>
        /// 結果なし
        /// </summary>
        None = 0,
        /// <summary>
        /// OK
        /// </summary>
        OK = 1,
        /// <summary>
        /// キャンセル
        /// </summary>
        Cancel = 2,
    }
}
