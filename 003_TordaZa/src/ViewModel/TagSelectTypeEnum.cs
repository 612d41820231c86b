namespace TordaZa.ViewModel
{
    /// <summary>
    /// Off is 0, so an unset CheckFlag is Off. The members carry fixed values that do not depend on
    /// their order.
    /// </summary>
    public enum CheckFlag
    {
        On = 1,
        Off = 0
    }
    public enum LanguageEnum
    {
        ja,
        en    
    }

    /// <summary>
    /// enum FirstReload
    /// </summary>
    public enum FirstReloadType
    {
        /// <summary>
        /// 強制的にリロード
        /// </summary>
        RetainReadFlag = 1,

        /// <summary>
        /// 初期リロード
        /// </summary>
        UpdateReadFlag = 2
    }
}
