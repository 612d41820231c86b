/*
 * Declares a managed copy of the Win32 SHFILEINFO structure for shell file-information calls.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using TordaZa.ViewModel;
using Directory = System.IO.Directory;
using Path = System.IO.Path;
// ReSharper disable InconsistentNaming
#pragma warning disable IDE1006

namespace TordaZa.Utils
{
    #region extern struct

    /// <summary>
    /// SHFILEINFO
    /// </summary>
    public struct SHFILEINFO
    {
        public IntPtr hIcon;
        public int iIcon;
        public uint dwAttributes;
        /// <summary>
        /// The field order and the fixed sizes of 260 and 80 characters must match the native
        /// layout.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }
    #endregion
}
