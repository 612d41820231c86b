using System;

namespace TordaZa.ViewModel {
    #region Enum-API
    /// <summary>
    /// True/False Enum
    /// </summary>
    public enum TrueEnum {
        /// <summary>
        /// Implicit values make False 0 and True 1, so False is also the default value.
        /// </summary>
        False,
        True
    }

    /// <summary>
    /// InformationList ShareFlag Enum
    /// </summary>
    public enum ShareFlagEnum {
        None,
        MyShare,
        Share,
        NoShare
    }

    /// <summary>
    /// InformationList ShareType Enum
    /// </summary>
    public enum ShareTypeEnum {
        /// <summary>
        /// Numbering starts at 1, so a default or unset value of 0 matches neither member.
        /// </summary>
        Add = 1,
        Edit = 2
    }

    /// <summary>
    /// Read Flag Enum
    /// </summary>
    public enum UploadNoticeFlagEnum {
        /// <summary>
        /// Starts at 1, so the default value 0 is neither Read nor UnRead.
        /// </summary>
        Read = 1,
        UnRead = 2
    }

    /// <summary>
    /// Download, Upload Status Enum
    /// </summary>
    public enum UploadEnum {
        /// <summary>
        /// Values follow declaration order, so PreWaiting is 7 here, while in SaveEnum and SyncEnum
        /// it is 1. Inserting a member renumbers every member after it.
        /// </summary>
        Waiting,
        Uploading,
        Uploaded,
        Failed,
        WaitingForCover,
        UploadingCover,
        Cancelled,
        PreWaiting,
        /// <summary>
        /// UploadItemModel.UploadTag 5: the upload is being canceled (UploadTag's own numbering,
        /// which names 5 cancel).
        /// </summary>
        Canceling = 5
    }

    /// <summary>
    /// Login Type Enum
    /// </summary>
    public enum LoginTypeEnum {
        None,
        AutoLogin,
        MandatoryUpdate,
        Maintenance,
        /// <summary>
        /// Started after an upgrade has been set up: the version check is skipped.
        /// </summary>
        AppUpgradeSetting
    }

    /// <summary>
    /// Why the terms window opens: at login (OK records acceptance) or from the menu.
    /// </summary>
    public enum LoginEnum {
        Login,
        Policy
    }

    /// <summary>
    /// User Level Enum
    /// </summary>
    public enum UserLevelEnum {
        /// <summary>
        /// Values 4 to 8 are unused, and casting one of them yields an unnamed value.
        /// </summary>
        Manager = 1,
        User = 2,
        CustomUser = 3,
        SuperUser = 9
    }

    /// <summary>
    /// View Type Enum
    /// </summary>
    public enum ViewTypeEnum {
        /// <summary>
        /// Names are lowercase, so ToString gives "list" and "view".
        /// </summary>
        list,
        view
    }

    /// <summary>
    /// Server Change Enum
    /// </summary>
    public enum ServerChangeEnum {
        /// <summary>
        /// Starts at 1, so 0 is not a named change.
        /// </summary>
        Deleted = 1,
        NoAccess = 2,
        Changed = 3,
        UnChanged = 4
    }

    /// <summary>
    /// Virus result  Enum
    /// </summary>
    public enum VirusResultEnum {
        None,
        Checking,
        Checked,
        Virus
    }

    /// <summary>
    /// Upgrade Type Enum
    /// </summary>
    public enum UpgradeTypeEnum {
        replace,
        install
    }

    /// <summary>
    /// Proxy Mode Enum
    /// </summary>
    public enum ProxyModeEnum {
        None,
        SystemWeb,
        Manual
    }

    /// <summary>
    /// Proxy Authentication Type Enum
    /// </summary>
    public enum ProxyAuthEnum {
        None,
        Basic,
        Digest,
        NTLM
    }

    /// <summary>
    /// Search Type Enum
    /// </summary>
    public enum SearchTypeEnum {
        FileNameSearch,
        TagSearch,
        FullTextSearch,
        AISearch
    }

    #endregion

    #region Enum-Action Log

    /// <summary>
    /// Log Kind Enum
    /// </summary>
    public enum LogKindEnum {
        None,
        Message,
        Exception
    }

    /// <summary>
    /// Save Status
    /// </summary>
    public enum SaveEnum {
        None,
        PreWaiting,
        Waiting,
        Saving,
        Saved,
        Failed,
        Cancelled
    }

    /// <summary>
    /// Sync Status
    /// </summary>
    public enum SyncEnum {
        None,
        PreWaiting,
        Waiting,
        Syncing,
        Synced,
        Failed,
        Cancelled
    }

    /// <summary>
    /// Offline Change Status
    /// </summary>
    public enum OfflineChangeStatusEnum {
        None,
        ServerDeleted,
        ServerNoAccess,
        ServerChanged,
        LocalChanged,
        AllChanged
    }


    #endregion

    #region Struct

    /// <summary>
    /// Information Search Condition
    /// </summary>
    public struct SearchCondition {
        /// <summary>
        /// A default SearchCondition has null strings and Cursor, Row 0 and SearchType
        /// FileNameSearch.
        /// </summary>
        public string Keyword;
        public string Extension;
        public SearchTypeEnum SearchType;
        public int Row;
        public object Cursor;
    }

    /// <summary>
    /// Manage View List Search Condition
    /// </summary>
    public struct SearchListCondition {
        public string KeyWord;
        public int PageRowNum;
        public int CurrentPageNo;
        public int TotalPage;
        public string SortKey;
        public string SortType;
    }

    /// <summary>
    /// Share List Search Condition
    /// </summary>
    public struct SearchShareListCondition {
        public string KeyWord;
        public int PageRowNum;
        public int CurrentPageNo;
        public int TotalPage;
        public string SortKey;
        public string SortType;
        public int FirstReload;
    }

    #endregion

    #region Setting

    /// <summary>
    /// Timeout Setting
    /// </summary>
    public enum OperationTimeout {
        /// <summary>
        /// Each value equals the number in its name, e.g. (int)Ninety is 90. Zero is also the
        /// default.
        /// </summary>
        Zero = 0,
        Thirty = 30,
        Sixty = 60,
        Ninety = 90,
        HundredTwenty = 120
    }

    public enum OperationCheck {
        /// <summary>
        /// On is 0, so an unset value reads as On.
        /// </summary>
        On,
        Off
    }

    /// <summary>
    /// Login Cooperation Enum
    /// </summary>
    public enum LoginCooperationEnum {
        None,
        HenngeOne,
        Google
    }

    #endregion
}
