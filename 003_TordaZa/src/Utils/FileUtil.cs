using System.Drawing;

namespace TordaZa.Utils
{
    /// <summary>
    /// File icons from the shell.
    /// </summary>
    public static class FileUtil
    {
        private const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
        private const uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;

        /// <summary>
        /// The shell's icon for a folder, small or large. The folder attribute is given, so no
        /// folder on disk is read.
        /// </summary>
        public static Icon GetFolderIcon(bool small)
        {
            SHFILEINFO shfi = new SHFILEINFO();
            uint flags = Win32_File.SHGFI_ICON | SHGFI_USEFILEATTRIBUTES | (small ? Win32_File.SHGFI_SMALLICON : Win32_File.SHGFI_LARGEICON);
            Win32_File.SHGetFileInfo("folder", FILE_ATTRIBUTE_DIRECTORY, ref shfi, (uint)System.Runtime.InteropServices.Marshal.SizeOf(shfi), flags);
            return Icon.FromHandle(shfi.hIcon);
        }
    }
}
