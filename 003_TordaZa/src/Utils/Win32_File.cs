/*
 * Declares shell32.dll entry points for reading file icons, with flag constants for SHGetFileInfo.
 */
using Prism.Commands;
using TordaZa.ViewModel;
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace TordaZa.Utils
{
    public class Win32_File
    {
        /// <summary>
        /// Flags are OR-ed into uFlags; SHGFI_ICON | SHGFI_SMALLICON asks for the small icon, and
        /// large is the zero default.
        /// </summary>
        public const uint SHGFI_ICON = 0x000000100;     // get icon
        public const uint SHGFI_LARGEICON = 0x000000000;     // get large icon
        public const uint SHGFI_SMALLICON = 0x000000001;     // get small icon

        [DllImport("shell32.dll")]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);
        
        [DllImport("shell32.dll")]
        public static extern uint ExtractIconEx(string lpszFile, int nIconIndex, IntPtr[] phiconLarge, IntPtr[] phiconSmall, uint nIcons);

    }
}
