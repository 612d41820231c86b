/*
 * Collects static Windows desktop helpers for a WPF client: visual-tree searches, app.config
 * settings, file and folder operations, image loading, downloads, string, time and size
 * formatting, machine identity lookups through WMI and the registry, network and idle checks, and
 * toggling a window's close button through P/Invoke. The class keeps no mutable state; only
 * constants and extern declarations are shared, so the methods can be called in any order from any
 * caller. Most methods catch exceptions, log them through LogUtil.Error, and return a sentinel
 * such as false, null, "", -1 or the input unchanged, so callers must check the result instead of
 * relying on exceptions. Some helpers build on each other: CopyFile hands folders to
 * CopyDirectory, CreateDirectorySecurity falls back to CreateDirectory, and
 * DeleteUnReadOnlyDirectory clears attributes with SetFileUnReadOnly before calling DeleteFile.
 */
using Microsoft.Win32;
using System.Management;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;

namespace TordaZa.Utils
{
    /// <summary>
    /// Every method and field here is static, so the class is used without creating an instance;
    /// the nested enums and structs exist only to marshal arguments for the native calls declared
    /// below.
    /// </summary>
    public class CommonUtils
    {
        /// <summary>
        /// FileIsOpen ORs this with OF_SHARE_DENY_NONE to form the _lopen mode: read-write access
        /// that denies nothing to others. The open therefore fails when another opener's sharing
        /// mode excludes it.
        /// </summary>
        private const int OF_READWRITE = 2;
        private const int OF_SHARE_DENY_NONE = 0x40;
        /// <summary>
        /// This is the failure value _lopen returns, and FileIsOpen compares the returned handle
        /// against it.
        /// </summary>
        private static readonly IntPtr HFILE_ERROR = new IntPtr(-1);
        /// <summary>
        /// These are the values for ShellExecute's show-command argument, marshalled as their int
        /// value; several names share a number, e.g. SW_NORMAL and SW_SHOWNORMAL are both 1, and
        /// SW_MAX equals SW_FORCEMINIMIZE at 11.
        /// </summary>
        public enum ShowCommands : int
        {
            SW_HIDE = 0,
            SW_SHOWNORMAL = 1,
            SW_NORMAL = 1,
            SW_SHOWMINIMIZED = 2,
            SW_SHOWMAXIMIZED = 3,
            SW_MAXIMIZE = 3,
            SW_SHOWNOACTIVATE = 4,
            SW_SHOW = 5,
            SW_MINIMIZE = 6,
            SW_SHOWMINNOACTIVE = 7,
            SW_SHOWNA = 8,
            SW_RESTORE = 9,
            SW_SHOWDEFAULT = 10,
            SW_FORCEMINIMIZE = 11,
            SW_MAX = 11
        }
        /// <summary>
        /// Sequential layout mirrors the shell's OPENASINFO structure, which is passed by reference
        /// to SHOpenWithDialog; both strings marshal as wide-character pointers and the flags as a
        /// 4-byte integer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct TAG_OPEN_AS_INFO
        {
            [MarshalAs(UnmanagedType.LPWStr)] public string cszFile;
            [MarshalAs(UnmanagedType.LPWStr)] public string cszClass;
            [MarshalAs(UnmanagedType.I4)] public TAG_OPEN_AS_INFO_FLAGS oaifInFlags;
        }
        /// <summary>
        /// These are bit flags meant to be ORed together; DoOpenFileWith combines
        /// OAIF_ALLOW_REGISTRATION and OAIF_EXEC, which gives 0x1 | 0x4 = 0x5.
        /// </summary>
        [Flags]
        public enum TAG_OPEN_AS_INFO_FLAGS
        {
            OAIF_ALLOW_REGISTRATION = 0x00000001,
            OAIF_REGISTER_EXT = 0x00000002,
            OAIF_EXEC = 0x00000004,
            OAIF_FORCE_REGISTRATION = 0x00000008,
            OAIF_HIDE_REGISTRATION = 0x00000020,
            OAIF_URL_PROTOCOL = 0x00000040,
            OAIF_FILE_IS_URI = 0x00000080,
        }

        /// <summary>
        /// The Unicode charset matches the LPWStr fields of TAG_OPEN_AS_INFO; the int result is an
        /// HRESULT.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern int SHOpenWithDialog(IntPtr hWndParent, ref TAG_OPEN_AS_INFO oOAI);

        [DllImport("shell32.dll")]
        public static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory,
            ShowCommands nShowCmd);
        /// <summary>
        /// With CharSet.Ansi the path is converted to the system ANSI code page before the call.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Ansi)]
        private static extern IntPtr _lopen(string lpPathName, int iReadWrite);
        [DllImport("kernel32", CharSet = CharSet.Ansi)]
        private static extern bool CloseHandle(IntPtr hObject);
        /// <summary>
        /// dwFlag receives connection description bits and dwReserved must be 0; only the boolean
        /// result is used in this class.
        /// </summary>
        [DllImport("winInet.dll")]
        private static extern bool InternetGetConnectedState(ref int dwFlag, int dwReserved);
        /// <summary>
        /// IsNetworkConnected compares IsNetworkAlive's description with this value, and only on a
        /// match does it run the extra WinINet check.
        /// </summary>
        private const int LanNetworkConnectedFlag = 1; //LAN 连接
        /// <summary>
        /// SetLastError = true lets IsNetworkConnected read this call's error code through
        /// Marshal.GetLastWin32Error right after it returns.
        /// </summary>
        [DllImportAttribute("sensapi.dll", SetLastError = true)]
        private static extern bool IsNetworkAlive(out int connectionDescription);
        
        /// <summary>
        /// The function fills dwTime in the struct with the tick count of the last keyboard or
        /// mouse input; it needs cbSize set first.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetLastInputInfo(ref PLASTINPUTINFO plastInputInfo);
        // Struct we'll need to pass to the function
        [StructLayout(LayoutKind.Sequential)]
        private struct PLASTINPUTINFO
        {
            /// <summary>
            /// cbSize must hold the size of the struct (two 4-byte fields, so 8) before
            /// GetLastInputInfo is called.
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            public Int32 cbSize;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dwTime;
        }
        /*关闭按钮状态*/
        private const uint SC_CLOSE = 0xF060;
        private const uint MF_BYCOMMAND = 0x00000000;
        /// <summary>
        /// MF_GRAYED (1) greys the SC_CLOSE system-menu item, which also disables the title-bar
        /// close button, and MF_ENABLED (0) restores it; DisableCloseButton and EnableCloseButton
        /// pass one or the other to EnableMenuItem.
        /// </summary>
        private const uint MF_GRAYED = 0x00000001;
        private const uint MF_ENABLED = 0x00000000;
        /// <summary>
        /// With bRevert 0 the call returns the window's own system menu handle so it can be
        /// modified.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, UInt32 bRevert);
        [DllImport("user32.dll")]
        private static extern UInt32 RemoveMenu(IntPtr hMenu, UInt32 nPosition, UInt32 wFlags);

        /// <summary>
        /// The menu item is identified by command ID (SC_CLOSE) because MF_BYCOMMAND is 0, the
        /// default mode; the return value is the previous state and is ignored.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern UInt32 EnableMenuItem(IntPtr hMenu, UInt32 uIDEnableItem, UInt32 uEnable);
        
        #region  控件处理
        /// <summary>
        /// 根据类型找父亲控件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static T FindVisualParent<T>(DependencyObject obj) where T : class
        {
            // The walk starts at obj itself, so an element that is already a T is returned as is;
            // otherwise it climbs one visual parent per pass until the root's null parent ends the
            // loop. A null argument returns null at once.
            while (obj != null)
            {
                if (obj is T)
                {
                    return obj as T;
                }
                // This uses the visual tree, not the logical tree, so parents that exist only
                // through templates are reached as well.
                obj = VisualTreeHelper.GetParent(obj);
            }
            return null;
        }

        /// <summary>
        /// 根据子控件依次查找父控件，根据名称找到父控件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <param name="name">查找的父控件名称  name=null 返回第一个找到的父控件</param>
        /// <returns></returns>
        public static T GetParentObject<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            // Unlike FindVisualParent, the search starts at the parent, so obj itself is never
            // matched even when it is a T with the requested name.
            DependencyObject parent = VisualTreeHelper.GetParent(obj);
            while (parent != null)
            {
                if (parent is T)
                {
                    // A null or empty name accepts the first T ancestor. Otherwise Name must match
                    // exactly, e.g. name "grid1" skips a nearer Grid named "root" and keeps
                    // climbing.
                    if ((parent as T).Name == name || string.IsNullOrEmpty(name))
                    {
                        return (T)parent;
                    }
                }
                parent = VisualTreeHelper.GetParent(parent);
            }
            return null;
        }

        /// <summary>
        /// ，根据父控件查找子控件
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="name">查找的子控件名称 只返回找到第一个</param>
        /// <returns></returns>
        public static T GetChildObject<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            DependencyObject child = null;
            T grantobj = default(T);
            // The search is depth-first pre-order: each child is tested, then its whole subtree is
            // searched before the next sibling. A deep match under child 0 therefore wins over a
            // direct match at child 1. An element with no children returns null.
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);
                if (child is T)
                {
                    // Names are compared for exact equality; null or empty name returns the first
                    // T found in pre-order.
                    if ((child as T).Name == name || string.IsNullOrEmpty(name))
                    {
                        return (T)child;
                    }
                }
                // The recursion returns default(T), which is null for the FrameworkElement
                // constraint, when the subtree holds no match, so the loop goes on to the next
                // sibling.
                grantobj = GetChildObject<T>(child, name);
                if (grantobj != null)
                {
                    return grantobj;
                }
            }
            return null;
        }

        /// <summary>
        /// ，根据父控件查找子控件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <param name="name">*匹配名称的控件 null返回全部子控件</param>
        /// <returns></returns>
        public static List<T> GetChildObjects<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            // The list is returned in depth-first pre-order and is never null; with no children or
            // no matches it is empty.
            DependencyObject child = null;
            List<T> list = new List<T>();
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);
                if (child is T)
                {
                    if ((child as T).Name == name || string.IsNullOrEmpty(name))
                    {
                        list.Add((T)child);
                    }
                }
                // Descendants are searched even under a child that already matched, so nested
                // elements of type T with the same name all appear in the list.
                list.AddRange(GetChildObjects<T>(child, name));
            }
            return list;
        }
        #endregion

        /// <summary>
        /// 获取属性值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetAppSettings(string key)
        {
            try
            {
                // The indexer returns null for a missing key, and failures are logged and also
                // return null, so a null result does not tell a missing key from an error.
                return System.Configuration.ConfigurationManager.AppSettings[key];
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return null;
        }
        /// <summary>
        /// 保存修改属性
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void SaveAppSetting(string key, string value)
        {
            #region 方式一
            System.Configuration.Configuration config;
            // A non-null HttpContext means the code runs inside a web request, so the web.config
            // at the application root ("~") is edited; otherwise the executable's own .config file
            // is opened.
            if (System.Web.HttpContext.Current != null)
                config = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration("~");
            else
                config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
            // A missing key is added and an existing key has its value replaced, so a key never
            // appears twice in the section.
            if (config.AppSettings.Settings[key] == null)
            {
                config.AppSettings.Settings.Add(key, value);
            }
            else
            {
                config.AppSettings.Settings[key].Value = value;
            }
            // Modified mode writes only the changed settings back to disk; no exception is caught
            // here, so write failures reach the caller, unlike most methods in this class.
            config.Save(System.Configuration.ConfigurationSaveMode.Modified);
            // Refreshing the section drops the cached appSettings, so the next GetAppSettings call
            // reads the value just saved rather than the one loaded at startup.
            System.Configuration.ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);
            #endregion
        }

        /// <summary>
        /// 采用指定前台应用打开指定文件
        /// </summary>
        /// <param name="sFilename">要打开的文件</param>
        public static void DoOpenFileWith(string sFilename)
        {
            // The major version 6 and above takes the SHOpenWithDialog path; version 5 and below
            // starts rundll32 with OpenAs_RunDLL instead.
            if (Environment.OSVersion.Version.Major > 5)//6--win7 and vista,win2008及以上
            {
                IntPtr hWndParent = IntPtr.Zero;
                // An empty class name with ALLOW_REGISTRATION lets the user choose an application
                // and keep it as the default, and OAIF_EXEC opens the file with the chosen program
                // once the dialog closes.
                TAG_OPEN_AS_INFO oOAI = new TAG_OPEN_AS_INFO
                {
                    cszFile = sFilename,
                    cszClass = string.Empty,
                    oaifInFlags = TAG_OPEN_AS_INFO_FLAGS.OAIF_ALLOW_REGISTRATION |
                                   TAG_OPEN_AS_INFO_FLAGS.OAIF_EXEC
                };
                // No owner window is given, and the returned HRESULT is not checked, so a
                // cancelled or failed dialog is not reported to the caller.
                SHOpenWithDialog(hWndParent, ref oOAI);
            }
            else //小于vista direct open 
            {
                // The using block disposes the Process object right away without waiting, so the
                // method returns while the dialog process keeps running on its own.
                using (Process.Start("rundll32", "shell32.dll,OpenAs_RunDLL " + sFilename))
                {
                }
            }
        }

        /// <summary>
        /// 判断文件是否已经打开
        /// </summary>
        /// <param name="fileFullName"></param>
        /// <returns>-1:文件不存在 0:可以打开 1：已经打开</returns>
        public static int FileIsOpen(string fileFullName)
        {
            try
            {
                // Return codes: -1 when the file does not exist, 1 when the native open fails, 0
                // when it succeeds, and also 0 when an exception is thrown.
                if (!File.Exists(fileFullName)) return -1;
                IntPtr vHandle = _lopen(fileFullName, OF_READWRITE | OF_SHARE_DENY_NONE);
                // Any failure of _lopen is reported as "already open"; the code does not look at
                // the reason, so a file the process has no rights to also gives 1.
                if (vHandle == HFILE_ERROR)
                {
                    return 1;
                }
                // The probe handle is closed at once, so the check leaves no handle open on the
                // file.
                CloseHandle(vHandle);
                return 0;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return 0;
            }
        }

        /// <summary>
        /// 判断文件是否已经打开且被程序运行占用
        /// </summary>
        /// <param name="fileFullName"></param>
        /// <returns></returns>
        public static bool FileIsUsed(string fileFullName)
        {
            bool isUsed = false;
            try
            {
                // A missing file is reported as not in use (false).
                if (!File.Exists(fileFullName)) return isUsed;

                FileStream stream = null;
                try
                {
                    // The open asks for read-write access while sharing only Delete. It therefore
                    // fails when any other handle is open for reading or writing, and any such
                    // failure, read-only files included, is reported as in use.
                    stream = File.Open(fileFullName, FileMode.Open, FileAccess.ReadWrite, FileShare.Delete);
                    isUsed = false;
                }
                catch
                {
                    isUsed = true;
                }
                finally
                {
                    // The stream is closed in finally so that a successful probe never keeps the
                    // file open after the method returns.
                    if (stream != null)
                    {
                        stream.Close();
                        stream.Dispose();
                    }
                }

            }
            catch
            {
            }
            return isUsed;
        }

        /// <summary>
        /// 添加文件权限管理
        /// </summary>
        /// <param name="filePath">文件路径</param>
        public static void AddSecurityControll2File(string filePath)
        {
            try
            {
                // Both rules grant FullControl. AddAccessRule merges the Everyone rule with any
                // existing ones, while SetAccessRule replaces existing allow rules for Users with
                // this single rule. Any failure, including a missing file, is ignored without
                // logging.
                FileInfo fileInfo = new FileInfo(filePath);
                //获取文件的访问控制列表，该列表表示为一个 FileSecurity 类的实例
                FileSecurity fileSecurity = fileInfo.GetAccessControl();
                //给Everyone添加指定的权限
                fileSecurity.AddAccessRule(new FileSystemAccessRule("Everyone",
                    FileSystemRights.FullControl, AccessControlType.Allow));
                //给Users添加指定的权限
                fileSecurity.SetAccessRule(new FileSystemAccessRule("Users",
                    FileSystemRights.FullControl, AccessControlType.Allow));
                //每次调用 SetAccessControl(FileSecurity) 方法时，DACL 都会受到保护，并且从父实例中继承可继承的访问规则将重新继承
                fileInfo.SetAccessControl(fileSecurity);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 添加文件夹权限管理
        /// </summary>
        /// <param name="dirPath">文件夹路径</param>
        public static void AddSecurityControll2Folder(string dirPath)
        {
            try
            {
                //添加文件夹操作权限
                DirectoryInfo di = new DirectoryInfo(dirPath);
                // AccessControlSections.All reads owner, group, access and audit sections; it
                // needs the right to read the audit section, and a failure there only ends in the
                // silent catch.
                DirectorySecurity ds = di.GetAccessControl(AccessControlSections.All);

                // ContainerInherit | ObjectInherit with PropagationFlags.None applies each rule to
                // the folder and to all subfolders and files created under it.
                InheritanceFlags inherits = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;
                var everyoneFileSystemAccessRule = new FileSystemAccessRule("Everyone", FileSystemRights.FullControl,
                    inherits, PropagationFlags.None, AccessControlType.Allow);
                var everyoneFileSystemAccessRule1 = new FileSystemAccessRule("Users", FileSystemRights.FullControl,
                    inherits, PropagationFlags.None, AccessControlType.Allow);
                bool isModified = false;
                // Both rules are merged into the existing DACL with Add; the isModified output is
                // overwritten by the second call and never checked.
                ds.ModifyAccessRule(AccessControlModification.Add, everyoneFileSystemAccessRule, out isModified);
                ds.ModifyAccessRule(AccessControlModification.Add, everyoneFileSystemAccessRule1, out isModified);
                // Nothing changes on disk until the edited security descriptor is written back
                // here.
                di.SetAccessControl(ds);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 设置文件为只读
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static bool SetFileReadOnly(string filePath)
        {
            try
            {
                // ReadOnly is ORed into the current attributes, so flags such as Hidden or Archive
                // stay set.
                File.SetAttributes(filePath, File.GetAttributes(filePath) | FileAttributes.ReadOnly);
                return true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return false;
            }
        }
        /// <summary>
        /// 解除只读状态
        /// </summary>
        /// <param name="filePath"></param>
        public static bool SetFileUnReadOnly(string filePath)
        {
            try
            {
                // Normal replaces every attribute, not just ReadOnly, so Hidden, System and
                // Archive are cleared too.
                File.SetAttributes(filePath, FileAttributes.Normal);
                return true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return false;
            }
        }
        #region 路径处理
        /// <summary>
        /// 获取长路径
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetLongPath(string path)
        {
            try
            {
                // A path longer than 248 characters gets the \\?\ prefix, which tells Win32 file
                // APIs to skip normalisation and the classic path length limit. Shorter paths come
                // back unchanged, and a null path ends in the catch and returns "".
                if (path.Length > 248)
                {
                    return @"\\?\" + path;
                }
                return path;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 创建文件夹 有安全控制
        /// </summary>
        /// <param name="path">文件夹+文件路径</param>
        /// <returns></returns>
        public static bool CreateDirectorySecurity(string path)
        {
            try
            {
                // An existing directory is left untouched and reported as success; its permissions
                // are not changed.
                if (!Directory.Exists(path))
                {
                    // A fresh descriptor holding the two inheritable FullControl rules is built so
                    // the directory gets them at creation time, with no separate ACL write
                    // afterwards.
                    DirectorySecurity ds = new DirectorySecurity();
                    var inherits = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;
                    var everyoneFileSystemAccessRule = new FileSystemAccessRule("Everyone",
                        FileSystemRights.FullControl,
                        inherits, PropagationFlags.None, AccessControlType.Allow);
                    var everyoneFileSystemAccessRule1 = new FileSystemAccessRule("Users",
                        FileSystemRights.FullControl,
                        inherits, PropagationFlags.None, AccessControlType.Allow);
                    bool isModified = false;
                    ds.ModifyAccessRule(AccessControlModification.Add, everyoneFileSystemAccessRule, out isModified);
                    ds.ModifyAccessRule(AccessControlModification.Add, everyoneFileSystemAccessRule1, out isModified);
                    Directory.CreateDirectory(path, ds);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                // On any failure the error is logged and a plain CreateDirectory is tried, so the
                // result reflects that fallback and the directory may end up without the extra
                // rules.
                return CreateDirectory(path);
            }
        }

        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="path">文件夹+文件路径</param>
        /// <returns></returns>
        public static bool CreateDirectory(string path)
        {
            try
            {
                // Directory.CreateDirectory also creates any missing parent folders; the Exists
                // check only avoids a needless call.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 删除文件夹
        /// </summary>
        /// <param name="path"></param>
        /// <param name="recursive">true:同时删除子文件夹和文件</param>
        /// <returns></returns>
        public static bool DeleteDirectory(string path, bool recursive = true)
        {
            try
            {
                // The guard refuses any path of 3 characters or fewer (for example "C:\") and any
                // path without a colon, so relative and UNC paths are never deleted.
                if (path.Length <= 3 || !path.Contains(":"))
                {
                    return false;
                }
                if (Directory.Exists(path))
                {
                    var dirInfo = new DirectoryInfo(path);
                    // A null Parent means the path is a root, which is refused as well; a path
                    // that does not exist returns true without doing anything.
                    if (dirInfo.Parent == null)
                    {
                        return false;
                    }
                    Directory.Delete(path, recursive);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                // After a failed recursive delete, one non-recursive attempt is made, which only
                // succeeds on an empty directory; the method returns false whatever that retry
                // does.
                if (recursive)
                {
                    DeleteDirectory(path, false);
                }
                return false;
            }
        }

        /// <summary>
        ///  删除非只读文件夹
        /// </summary>
        /// <param name="dirPath">路径</param>
        /// <param name="recursive">传递给子文件夹</param>
        public static bool DeleteUnReadOnlyDirectory(string dirPath, bool recursive)
        {
            try
            {
                // The same guards as DeleteDirectory apply: short paths, paths without a colon and
                // root folders are refused.
                if (dirPath.Length <= 3 || !dirPath.Contains(":"))
                {
                    return false;
                }
                if (Directory.Exists(dirPath))
                {
                    var dirInfo = new DirectoryInfo(dirPath);
                    if (dirInfo.Parent == null)
                    {
                        return false;
                    }
                    var files = Directory.GetFiles(dirPath);
                    if ((files != null) && (files.Length > 0))
                    {
                        foreach (string filePath in files)
                        {
                            // The flags enum's ToString lists the set names, e.g. "ReadOnly,
                            // Archive", so the text search detects the ReadOnly bit.
                            // SetFileUnReadOnly then resets the file to Normal, because DeleteFile
                            // cannot remove a read-only file.
                            if (File.GetAttributes(filePath).ToString().IndexOf("ReadOnly") != -1)
                            {
                                SetFileUnReadOnly(filePath);
                            }
                            // DeleteFile's result is not checked; a file that survives leaves the
                            // folder non-empty, so the final Delete throws and the method returns
                            // false.
                            DeleteFile(filePath);
                        }
                    }
                    string[] folders = Directory.GetDirectories(dirPath);
                    if ((folders != null) && (folders.Length > 0))
                    {
                        foreach (string subfolder in folders)
                        {
                            // Subfolders are always descended regardless of the recursive
                            // argument, which is only passed down, and the children are emptied
                            // before their parent.
                            DeleteUnReadOnlyDirectory(subfolder, recursive);
                        }
                    }
                    // Clearing ReadOnly, Hidden and System on the folder stops those attributes
                    // from blocking its removal.
                    dirInfo.Attributes &= ~(FileAttributes.ReadOnly | FileAttributes.Hidden | FileAttributes.System);
                    // This non-recursive Delete only works because the files and subfolders were
                    // removed above; the order of steps is required.
                    dirInfo.Delete();
                }
                return true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 移动整个文件夹
        /// </summary>
        /// <param name="sourceDirName">原文件夹</param>
        /// <param name="destDirName">目标文件夹</param>
        public static bool MoveDirectory(string sourceDirName, string destDirName)
        {
            try
            {
                // Only the source is checked against the short-path, colon and root guards; the
                // destination is passed through as given.
                if (sourceDirName.Length <= 3 || !sourceDirName.Contains(":"))
                {
                    return false;
                }
                // A missing source counts as success (true). Directory.Move throws when the
                // destination already exists or lies on another volume, and that case is logged
                // and returns false.
                if (Directory.Exists(sourceDirName))
                {
                    var dirInfo = new DirectoryInfo(sourceDirName);
                    if (dirInfo.Parent == null)
                    {
                        return false;
                    }
                    Directory.Move(sourceDirName, destDirName);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 刷新文件夹信息.
        /// </summary>
        /// <param name="path">The directory to refresh.</param>
        public static bool RefreshDirectory(string path)
        {
            try
            {
                // Refresh reloads the cached state of this DirectoryInfo instance only; a missing
                // directory still returns true.
                if (Directory.Exists(path))
                {
                    var di = new DirectoryInfo(path);
                    di.Refresh();
                }
                return true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="pathFileName"></param>
        /// <returns></returns>
        public static bool DeleteFile(string pathFileName)
        {
            try
            {
                // The guard is the same as for directories; a missing file counts as success,
                // while a read-only file makes File.Delete throw and returns false.
                if (pathFileName.Length <= 3 || !pathFileName.Contains(":"))
                {
                    return false;
                }
                if (File.Exists(pathFileName))
                {
                    File.Delete(pathFileName);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return false;
            }
        }
        /// <summary>
        /// 移动文件
        /// </summary>
        /// <param name="sourceFileName"></param>
        /// <param name="destFileName"></param>
        /// <param name="overwrite"></param>
        /// <returns></returns>
        public static bool MoveFile(string sourceFileName, string destFileName, bool overwrite)
        {
            try
            {
                // The guard covers only the source path; a missing source falls through to the
                // final return false, unlike DeleteFile, which reports true for a missing file.
                if (sourceFileName.Length <= 3 || !sourceFileName.Contains(":"))
                {
                    return false;
                }
                if (File.Exists(sourceFileName))
                {
                    // With overwrite set, an existing destination is deleted before File.Move,
                    // because File.Move does not replace an existing file; without it the method
                    // returns false and leaves both files in place.
                    if (File.Exists(destFileName))
                    {
                        if (overwrite)
                        {
                            File.Delete(destFileName);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    File.Move(sourceFileName, destFileName);
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return false;
            }
            return false;
        }
        /// <summary>
        /// 拷贝文件
        /// </summary>
        /// <param name="sourceFileName"></param>
        /// <param name="destFileName"></param>
        /// <param name="overwrite"></param>
        /// <returns></returns>
        public static bool CopyFile(string sourceFileName, string destFileName, bool overwrite)
        {
            try
            {
                // A file source is copied directly and a folder source goes to CopyDirectory; a
                // path that is neither returns false. This method has no path guard of its own,
                // but CopyDirectory does.
                if (File.Exists(sourceFileName))
                {
                    File.Copy(sourceFileName, destFileName, overwrite);
                    return true;
                }
                else if (Directory.Exists(sourceFileName))
                {
                    return CopyDirectory(sourceFileName, destFileName, overwrite);
                }
                return false;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return false;
            }
        }
        /// <summary>
        /// 复制文件夹
        /// </summary>
        /// <param name="SourcePath">要复制的文档夹全路径(To be copied)</param>
        /// <param name="DestinationPath">调入的文档夹全路径(Paste to where)</param>
        /// <param name="overwriteexisting">是否重写已经存在的文件</param>
        public static bool CopyDirectory(string SourcePath, string DestinationPath, bool overwriteexisting)
        {
            // This guard sits outside the try, so a null SourcePath throws to the caller instead
            // of being logged.
            if (SourcePath.Length <= 3 || !SourcePath.Contains(":"))
            {
                return false;
            }
            bool isSuccess = false;
            bool allCopied = true;
            try
            {
                // Both paths get a trailing backslash so that names can simply be appended, e.g.
                // "D:\a" becomes "D:\a\", and file x.txt is copied to "D:\a\x.txt".
                SourcePath = SourcePath.EndsWith(@"\") ? SourcePath : SourcePath + @"\";
                DestinationPath = DestinationPath.EndsWith(@"\") ? DestinationPath : DestinationPath + @"\";

                // A source that does not exist leaves allCopied true, so the method reports
                // success without copying anything.
                if (Directory.Exists(SourcePath))
                {
                    var dirInfo = new DirectoryInfo(SourcePath);
                    if (dirInfo.Parent == null)
                    {
                        return false;
                    }
                    if (!Directory.Exists(DestinationPath))
                    {
                        // Directory.CreateDirectory also builds any missing parents of the
                        // destination.
                        Directory.CreateDirectory(DestinationPath);
                    }
                    foreach (string fls in Directory.GetFiles(SourcePath))
                    {
                        var flinfo = new FileInfo(fls);
                        // A single failed file copy throws into the catch and makes the whole call
                        // return false; files already copied stay at the destination.
                        flinfo.CopyTo(DestinationPath + flinfo.Name, overwriteexisting);
                    }
                    foreach (string drs in Directory.GetDirectories(SourcePath))
                    {
                        var drinfo = new DirectoryInfo(drs);
                        // Failed subfolders are only recorded, so the other siblings are still
                        // copied and the result is false if any one of them failed.
                        if (!CopyDirectory(drs, DestinationPath + drinfo.Name, overwriteexisting))
                        {
                            allCopied = false;
                        }
                    }
                }
                isSuccess = allCopied;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                isSuccess = false;
            }
            return isSuccess;
        }
        #endregion

        /// <summary>
        /// 根据图片路径返回BitmapImage
        /// </summary>
        /// <param name="imageUrl">代表图像位置的 URI</param>
        /// <returns></returns>
        public static BitmapImage GetBitmapImage(string imageUrl, UriKind uriKind)
        {
            try
            {
                // No CacheOption is set here, unlike GetBitmapImageOnLoad, so the decoder keeps
                // its default loading behaviour for the URI; a malformed URI throws in the
                // constructor and yields null.
                var bitmapSource = new BitmapImage();
                bitmapSource.BeginInit();
                bitmapSource.UriSource = new Uri(imageUrl, uriKind);
                bitmapSource.EndInit();
                return bitmapSource;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 根据图片路径返回BitmapImage
        /// </summary>
        /// <param name="imageUrl">代表图像位置的 URI</param>
        /// <returns></returns>
        public static BitmapImage GetBitmapImageOnLoad(string imageUrl)
        {
            try
            {
                if(File.Exists(imageUrl))
                {
                    // FileShare.Delete lets other code delete or rename the file while it is being
                    // read; a missing file returns null without logging.
                    using (FileStream fileStream = new FileStream(imageUrl, FileMode.Open, FileAccess.Read, FileShare.Delete))
                    {
                        var bitmapSource = new BitmapImage();
                        bitmapSource.BeginInit();
                        // OnLoad must be set between BeginInit and EndInit so the whole image is
                        // decoded during EndInit. The stream can then be disposed by the using
                        // block without invalidating the returned bitmap.
                        bitmapSource.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapSource.StreamSource = fileStream;
                        bitmapSource.EndInit();
                        return bitmapSource;
                    }
                }
            }
            catch(Exception ex)
            {
                LogUtil.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// 根据Icon转换为ImageSource
        /// </summary>
        /// <param name="icon"></param>
        /// <returns></returns>
        public static BitmapImage GetBitmapImage(System.Drawing.Icon icon)
        {
            try
            {
                if (icon == null)
                {
                    return null;
                }
                // The icon is rendered to a bitmap and saved as PNG into memory, which gives
                // BitmapImage a stream format it can decode.
                var stream = new MemoryStream();
                icon.ToBitmap().Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                var bitmapSource = new BitmapImage();
                bitmapSource.BeginInit();
                bitmapSource.CacheOption = BitmapCacheOption.OnLoad;
                bitmapSource.StreamSource = stream;
                bitmapSource.EndInit();
                // Freezing makes the bitmap read-only and usable from threads other than the one
                // that created it.
                bitmapSource.Freeze();
                return bitmapSource;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return null;
        }

        /// <summary>  
        /// Download file from server.  
        /// </summary>  
        /// <param name="downloadUrl" >Full url of the file on the server</param>  
        /// <param name="filePathName">Specify the file name on local system to which the downloaded file will save </param>  
        /// <returns></returns>  
        public static async Task<bool> DowloadFile(string downloadUrl, string filePathName)
        {
            try
            {
                bool isDownloading = true;
                // Only getting the response is awaited; the loop below reads the stream
                // synchronously, so the calling task stays busy until the body has been read.
                WebResponse response = await WebRequest.Create(downloadUrl).GetResponseAsync();
                double fileSize = 0;
                using (Stream responseStream = response.GetResponseStream())
                {
                    // The body is copied in 10 KB chunks, and fileSize adds up the bytes actually
                    // read.
                    byte[] buffer = new byte[10 * 1024];
                    int bytesSize;
                    while (isDownloading && (bytesSize = responseStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        fileSize += bytesSize;
                        // Each chunk reopens the file in Append mode, so any content already at
                        // filePathName is kept and the download is added after it.
                        using (FileStream fileStream = new FileStream(filePathName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                        {
                            fileStream.Write(buffer, 0, bytesSize);
                        }
                    }
                }
                isDownloading = false; //停止动态显示进度条
                response.Dispose();
                // True is returned only when at least one byte arrived; an empty body, like any
                // exception, returns false.
                if (fileSize > 0)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return false;
        }
        /// <summary>
        /// 下载文件至指定路径
        /// </summary>
        /// <param name="url"></param>
        /// <param name="filePathName"></param>
        /// <returns></returns>
        public static bool DownloadFile(string url, string filePathName)
        {
            // DefaultCredentials sends the current Windows user's credentials to servers that ask
            // for them.
            var webClient = new WebClient { Credentials = CredentialCache.DefaultCredentials };
            try
            {
                // WebClient.DownloadFile creates the file or overwrites an existing one, and the
                // client is disposed in finally on both paths.
                webClient.DownloadFile(url, filePathName);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return false;
            }
            finally
            {
                webClient.Dispose();
            }
            return true;
        }

        #region 数据处理
        /// <summary>
        /// 字符串转安全字符串
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public static SecureString StringToSecureString(string password)
        {
            SecureString securePassword = null;
            try
            {
                // The NetworkCredential constructor copies the plain string into a SecureString;
                // on failure the method logs the error and returns null.
                securePassword = new NetworkCredential("", password).SecurePassword;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return securePassword;
        }

        /// <summary>
        /// 安全字符串转字符串
        /// </summary>
        /// <param name="securePassword"></param>
        /// <returns></returns>
        public static string SecureStringToString(SecureString securePassword)
        {
            try
            {
                // Reading Password turns the SecureString back into an ordinary managed string;
                // failures return null.
                return new NetworkCredential("", securePassword).Password;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 文件大小转换
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public static string FileSizeConvert(double size)
        {
            try
            {
                string[] units = { "B", "KB", "MB", "GB", "TB", "PB" };
                double mod = 1024.0;
                int i = 0;
                // The size is divided by 1024 until it drops below 1024, e.g. 1536 becomes 1.5
                // with i = 1, giving "1.5KB", and 1048576 gives "1MB". A value of 1024 PB or more
                // pushes i to 6, past the end of units, and the resulting exception returns "".
                while (size >= mod && i <= 5)
                {
                    size = size / mod;
                    i++;
                }
                // One decimal is kept, and ToString uses the current culture's decimal separator.
                double changenumber = Math.Round(size, 1);
                return changenumber.ToString() + units[i];
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return "";
        }

        /// <summary>
        /// 时区转换 指定时区转当地时间zoneId = "Tokyo Standard Time"
        /// </summary>
        /// <param name="zoneDateTime"></param>
        /// <param name="zoneId"></param>
        /// <returns></returns>
        public static string TimeConvertToLocal(string zoneDateTime, string zoneId = "Tokyo Standard Time")
        {
            try
            {
                // When the local zone is already zoneId, the input is returned unchanged and not
                // reformatted.
                if (TimeZoneInfo.Local.Id == zoneId)
                {
                    return zoneDateTime;
                }
                DateTime dateTime;
                if (DateTime.TryParse(zoneDateTime, out dateTime))
                {
                    // The parsed time is treated as a time in zoneId and converted to the local
                    // zone, e.g. 10:00 in a UTC+9 zone becomes 09:00 on a UTC+8 machine.
                    // Unparsable input or an unknown zone id returns the input unchanged.
                    return TimeZoneInfo.ConvertTimeBySystemTimeZoneId(dateTime, zoneId, TimeZoneInfo.Local.Id).ToString("yyyy-MM-dd HH:mm:ss");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return zoneDateTime;
        }
        /// <summary>
        /// 时区转换 当地时间转指定时区 zoneId = "Tokyo Standard Time"
        /// </summary>
        /// <param name="zoneDateTime"></param>
        /// <param name="zoneId"></param>
        /// <returns></returns>
        public static string TimeConvertLocalTo(string zoneDateTime, string zoneId = "Tokyo Standard Time")
        {
            try
            {
                if (TimeZoneInfo.Local.Id == zoneId)
                {
                    return zoneDateTime;
                }
                DateTime dateTime;
                if (DateTime.TryParse(zoneDateTime, out dateTime))
                {
                    // This is the reverse direction: the parsed local time is converted into
                    // zoneId and formatted the same way; failures also return the input unchanged.
                    return TimeZoneInfo.ConvertTimeBySystemTimeZoneId(dateTime, TimeZoneInfo.Local.Id, zoneId).ToString("yyyy-MM-dd HH:mm:ss");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return zoneDateTime;
        }
        /// <summary>
        /// 获取当前时间 Invariant format  用户不能对其进行更改,除InvariantInfo外,CurrentInfo和Custom 的默认值相同，但是可以进行更改
        /// </summary>
        /// <returns></returns>
        public static string GetNowString(string format = "yyyy-MM-dd HH:mm:ss")
        {
            try
            {
                var now = DateTime.Now;
                // InvariantInfo keeps digits and separators independent of the user's regional
                // settings; an invalid format string is logged and returns "".
                return now.ToString(format, System.Globalization.DateTimeFormatInfo.InvariantInfo);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return "";
        }

        public static string GetLocalZoneTime(string zoneId = "")
        {
            string GMT;
            try
            {
                //获取系统时区
                TimeZoneInfo localZone;
                if (string.IsNullOrEmpty(zoneId))
                {
                    localZone = TimeZoneInfo.Local;
                }
                else
                {
                    localZone = TimeZoneInfo.FindSystemTimeZoneById(zoneId);
                }

                // BaseUtcOffset leaves out daylight saving, so the result does not change between
                // summer and winter.
                TimeSpan baseOffset = localZone.BaseUtcOffset;//获取时区相差的小时数
                // Only whole hours are used, so +05:30 gives "+05" and -03:30 gives "-03".
                int zoneHours = baseOffset.Hours;
                // The result is a sign plus two digits: 9 gives "+09" and 10 gives "+10". Zero and
                // negative values take the last branch, so 0 gives "-00" and -5 gives "-05".
                if (zoneHours >= 10)
                {
                    GMT = "+" + zoneHours;
                }
                else if (zoneHours > 0)
                {
                    GMT = "+0" + zoneHours;
                }
                else
                {
                    int zoneHoursone = Math.Abs(zoneHours);
                    if (zoneHoursone >= 10)
                    {
                        GMT = "-" + zoneHoursone;
                    }
                    else
                    {
                        GMT = "-0" + zoneHoursone;
                    }
                }
            }
            catch
            {
                // An unknown zone id or any other exception makes the method return the fixed
                // string "+09".
                GMT = "+09";
            }
            return GMT;
        }
        #endregion

        #region 判断:文件是否打开,联网是否正常,鼠标是否移动
        /// <summary>
        /// 本地是否正常连接
        /// </summary>
        /// <returns></returns>
        public static bool LocalConnectionStatus()
        {
            int Description = 0;
            // The description flags are discarded; only WinINet's boolean result is returned.
            return InternetGetConnectedState(ref Description, 0);
        }

        /// <summary>
        /// 网络是否连接
        /// </summary>
        /// <returns></returns>
        public static bool IsNetworkConnected()
        {
            try
            {
                bool isInternetSucess = false; //初始化引导
                int connectionDescription;
                isInternetSucess = IsNetworkAlive(out connectionDescription);
                // The error code is read right after the call, before any other native call can
                // overwrite it.
                int lastErrorCode = Marshal.GetLastWin32Error(); //全局错误后的上一个ERROR错误 返回0则没有错误
                // A second check through WinINet is made only when the description equals
                // LanNetworkConnectedFlag; any other description keeps IsNetworkAlive's result.
                if (isInternetSucess && (connectionDescription == LanNetworkConnectedFlag))
                {
                    int flag = 0;
                    isInternetSucess = InternetGetConnectedState(ref flag, 0);
                    lastErrorCode = Marshal.GetLastWin32Error(); //全局错误后的上一个ERROR错误 返回0则没有错误
                }
                // The method reports connected only when the result is true and the recorded error
                // code is 0; exceptions are logged and return false.
                if (isInternetSucess && (lastErrorCode == 0))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return false;
        }
        #endregion

        #region 终端信息
        /// <summary>
        /// 获取主板UUID或硬盘序列号
        /// </summary>
        /// <returns>硬盘序列号</returns>
        public static string GetUUIDOrDiskSerialNumber()
        {
            // The sources are tried in order: board UUID, then registry MachineGuid, then the
            // first disk serial. The first non-empty value wins, and "" can still come back when
            // all three fail.
            string uuid = GetUUID();
            if (string.IsNullOrEmpty(uuid))
            {
                uuid = GetMachineGUID();
                if (string.IsNullOrEmpty(uuid))
                {
                    uuid = GetDiskSerialNumber();
                }
            }
            return uuid;
        }
        /// <summary>
        /// 获取主板UUID
        /// </summary>
        /// <returns>主板UUID</returns>
        public static string GetUUID()
        {
            try
            {
                string uuid = "";
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                    new SelectQuery("select * from Win32_ComputerSystemProduct")))
                {
                    // Only the first Win32_ComputerSystemProduct instance is read, and the using
                    // block disposes it.
                    foreach (var mo in searcher.Get())
                    {
                        using (mo)
                        {
                            uuid = mo["UUID"].ToString();
                            break;
                        }
                    }
                }
                // These fixed values are treated as no usable UUID and mapped to "", which lets
                // the caller move on to the next source.
                if ("FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF".Equals(uuid) ||
                    "00000000-0000-0000-0000-000000000000".Equals(uuid) || "0".Equals(uuid))
                {
                    return "";
                }
                return uuid;
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// 获取硬盘序列号
        /// </summary>
        /// <returns>硬盘序列号</returns>
        public static string GetDiskSerialNumber()
        {
            try
            {
                string serialNum = "";
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                    new SelectQuery("SELECT * FROM Win32_PhysicalMedia")))
                {
                    // Only the first physical medium is read, and Trim strips padding spaces from
                    // its serial; a null property throws into the catch and returns "".
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        serialNum = mo["SerialNumber"].ToString().Trim();
                        break;
                    }
                }
                return serialNum;
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// 取MachineGUid
        /// </summary>
        /// <returns></returns>
        public static string GetMachineGUID()
        {
            string MachineGUID = "";
            try
            {
                RegistryKey regKey;
                // On a 64-bit OS the 64-bit registry view is opened explicitly so that a 32-bit
                // process reads the real key instead of the WOW6432Node copy.
                if (Environment.Is64BitOperatingSystem)
                {
                    regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                }
                else
                {
                    regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                }

                RegistryKey cryptographyKey = regKey.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography");
                // A missing value gives null; a missing subkey causes an exception that is
                // swallowed, leaving "" as the result.
                MachineGUID = (string)cryptographyKey.GetValue("MachineGuid");

                cryptographyKey.Dispose();
                regKey.Close();
            }
            catch
            {
            }

            return MachineGUID;
        }
        /// <summary>
        /// 获取操作系统
        /// </summary>
        /// <returns></returns>
        public static string GetOSAndServicePack()
        {
            string retVal = "";
            try
            {
                //version Environment.OSVersion
                OperatingSystem osVersion = Environment.OSVersion;
                RegistryKey regKey;
                // The same view choice as in GetMachineGUID is made, so ProductName comes from the
                // native registry view.
                if (Environment.Is64BitOperatingSystem)
                {
                    regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                }
                else
                {
                    regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                }

                RegistryKey componentsKey = regKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
                string ProductName = (string)componentsKey.GetValue("ProductName");
                if (!string.IsNullOrEmpty(ProductName))
                {
                    // The result is the registry product name followed by major.minor.build from
                    // Environment.OSVersion, plus the service pack text when one is reported.
                    retVal = string.Format("{0} {1}.{2}.{3}", ProductName, osVersion.Version.Major, osVersion.Version.Minor, osVersion.Version.Build);
                    if (!string.IsNullOrEmpty(osVersion.ServicePack))
                    {
                        retVal += " " + osVersion.ServicePack;
                    }
                }
                else
                {
                    // Without a ProductName, the framework's own version string is used instead.
                    retVal = osVersion.VersionString;
                }

                componentsKey.Dispose();
                regKey.Close();
            }
            catch
            {
                // Any failure, such as a missing key, yields the fixed string "Windows".
                return "Windows";
            }

            return retVal;
        }
        /// <summary>
        /// 获取设备型号
        /// </summary>
        /// <returns></returns>
        public static string GetTerminalVersion()
        {
            string manufacturer = "";
            try
            {
                using (var mgr = new ManagementClass("Win32_ComputerSystemProduct"))
                {
                    using (var moc = mgr.GetInstances())
                    {
                        foreach (ManagementObject mo in moc)
                        {
                            // The value is built from the first instance as Version, a space, then
                            // Name; if either property is missing, the exception leaves the result
                            // "".
                            manufacturer = mo["Version"].ToString() + " " + mo["Name"].ToString();
                            break;
                        }
                    }
                }
            }
            catch
            {
            }

            return manufacturer;
        }

        /// <summary>
        /// 获取无鼠标循计算时间
        /// </summary>
        /// <returns></returns>
        public static long GetNoMouseOrKeyboardOpTime()
        {
            try
            {
                var CurrentInput = new PLASTINPUTINFO(); //必须的参数
                CurrentInput.cbSize = Marshal.SizeOf(CurrentInput); //大小 =8
                if (!GetLastInputInfo(ref CurrentInput))      //文档上这么说的 返回布尔值
                {
                    return 0;
                }
                // Both tick counts are masked to 31 bits, subtracted and integer-divided by 1000
                // to give whole seconds, e.g. TickCount 125000 and dwTime 5000 give 120. A failed
                // GetLastInputInfo returns 0.
                return ((Environment.TickCount & 0x7FFFFFFF) - (CurrentInput.dwTime & 0x7FFFFFFF)) / 1000;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return 0;
        }

        #endregion

        /// <summary>
        /// 界面处理事件线程释放 -阻塞同步执行,其加入到消息队列前面,优先级别较高。
        /// </summary>
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        public static void DoEvents()
        {
            try
            {
                // A nested dispatcher frame is pushed to run the message loop in place until the
                // queued callback ends it.
                DispatcherFrame frame = new DispatcherFrame();
                // ExitFrames is queued at Background priority, below input, layout and render, so
                // all higher-priority pending work runs first and then the callback stops the
                // nested loop.
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrames), frame);

                try
                {
                    // PushFrame blocks until Continue becomes false; the InvalidOperationException
                    // thrown when dispatcher processing is suspended is ignored.
                    Dispatcher.PushFrame(frame);
                }
                catch (InvalidOperationException)
                {
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Setting Continue to false on the frame passed in ends the nested PushFrame loop started
        /// by DoEvents.
        /// </summary>
        private static object ExitFrames(object frame)
        {
            ((DispatcherFrame)frame).Continue = false;
            return null;
        }

        #region base64处理
        /// <summary>
        /// base64字符串编码
        /// </summary>
        /// <param name="source">原字符</param>
        /// <returns></returns>
        public static string Base64Encode(string source, Encoding encoding = null)
        {
            try
            {
                if(encoding==null)
                {
                    encoding = Encoding.UTF8;
                }
                // With the default UTF-8 encoding, "abc" becomes "YWJj"; on failure, such as a
                // null source, the original text is returned unchanged.
                return Convert.ToBase64String(encoding.GetBytes(source));
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return source;
        }
        /// <summary>
        ///  base64字符串解码
        /// </summary>
        /// <param name="result">加密后的字符</param>
        /// <returns></returns>
        public static string Base64Decode(string result, Encoding encoding = null)
        {
            try
            {
                if (encoding == null)
                {
                    encoding = Encoding.UTF8;
                }
                // Input that is not valid Base64 throws a FormatException, which is logged and
                // returns "".
                byte[] bytes = Convert.FromBase64String(result);
                return encoding.GetString(bytes);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return "";
        }
        #endregion

        #region url处理
        /// <summary>
        /// 去掉URL的参数 得到问好参数 -在封装用户和密码密码长度时加入到URL
        /// </summary>
        /// <param name="url">原始URL</param>
        /// <returns></returns>
        public static void ParseUrl(string url, out string baseUrl, out NameValueCollection nvc)
        {
            // A null url is the only input that throws; an empty string gives an empty baseUrl and
            // an empty collection.
            if (url == null)
                throw new ArgumentNullException("url");
            nvc = new NameValueCollection();
            baseUrl = "";
            if (url == "") return;
            int questionMarkIndex = url.IndexOf('?');
            if (questionMarkIndex == -1) //说明文档里没有参数
            {
                baseUrl = url;
                return;
            }
            // baseUrl is everything before the first '?', and a trailing '?' with nothing after it
            // leaves the collection empty.
            baseUrl = url.Substring(0, questionMarkIndex);
            if (questionMarkIndex == url.Length - 1) return;
            string ps = url.Substring(questionMarkIndex + 1);
            // 开始分析参数对   
            Regex re = new Regex(@"(^|&)?(\w+)=([^&]+)(&|$)?", RegexOptions.Compiled);
            foreach (Match m in re.Matches(ps))
            {
                nvc.Add(m.Result("$2"), m.Result("$3"));
            }
        }
        #endregion

        /// <summary>
        /// 随机分配可用端口
        /// </summary>
        /// <returns></returns>
        public static int GetRandomUnusedPort()
        {
            // Port 0 lets the OS choose a free port on the loopback address, and the port is read
            // from the bound endpoint before Stop.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stop releases the port, so nothing reserves it for the caller after the method
            // returns.
            listener.Stop();
            return port;
        }

        /// <summary>
        /// 用户密码加密处理
        /// </summary>
        /// <param name="originalPassword">密钥【原始密码】</param>
        /// <returns>加密之后密码</returns>
        public static string PasswordEncode(string originalPassword)
        {
            string str = "";
            try
            {
                // The MD5 hash of the password's bytes is Base64-encoded, and those characters are
                // hashed again with SHA-1 and Base64-encoded, always giving 28 characters.
                // Encoding.Default is the machine's ANSI code page, so non-ASCII passwords can
                // hash differently on other machines.
                string md5Password = Convert.ToBase64String(MD5.Create().ComputeHash(Encoding.Default.GetBytes(originalPassword)));
                var cypto = new SHA1CryptoServiceProvider();
                str = Convert.ToBase64String(cypto.ComputeHash(Encoding.Default.GetBytes(md5Password)));
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            return str;
        }

        /// <summary>
        /// 是否为int
        /// </summary>
        /// <param name="inString"></param>
        /// <returns></returns>
        public static bool IsInt(string inString)
        {
            // An optional single '+' followed by digits is accepted after trimming: "+12" and
            // "007" match, while "-1", "" and "1.0" do not. Digit strings too large for int also
            // match, and a null argument throws.
            Regex r = new Regex(@"^[+]{0,1}(\d+)$");  //判断是否是正整数，^表示正则开始，$表示正则结束
            return r.IsMatch(inString.Trim());
        }

        /// <summary>
        /// 禁用关闭按钮
        /// </summary>
        public static void DisableCloseButton(Window w)
        {
            try
            {
                // WindowInteropHelper.Handle stays zero until the window's Win32 handle exists, so
                // this should run after the window has been created.
                IntPtr WINDOW_HANDLE = new WindowInteropHelper(w).Handle;
                // This greys the SC_CLOSE item by command ID, which also disables the title-bar
                // close button; failures are swallowed.
                EnableMenuItem(GetSystemMenu(WINDOW_HANDLE, MF_BYCOMMAND), SC_CLOSE, MF_GRAYED);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 启用关闭按钮
        /// </summary>
        public static void EnableCloseButton(Window w)
        {
            try
            {
                IntPtr WINDOW_HANDLE = new WindowInteropHelper(w).Handle;
                // Passing MF_ENABLED turns the Close item back on, undoing DisableCloseButton.
                EnableMenuItem(GetSystemMenu(WINDOW_HANDLE, 0), SC_CLOSE, MF_ENABLED);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 获取当前硬盘可用空间
        /// </summary>
        /// <param name="hardDiskName"></param>
        /// <returns></returns>
        public static long GetHardDiskFreeSpace(string hardDiskName)
        {
            // The result is -1 when no drive matches, otherwise the drive's total free bytes.
            long freeSpace = -1;
            //判断硬盘的详细信息
            if (!string.IsNullOrWhiteSpace(hardDiskName) && !hardDiskName.Contains(":"))
            {
                // A bare letter is widened to a root name, e.g. "C" becomes "C:\". Input that
                // already has a colon is used as given, so "C:" does not match "C:\" and yields
                // -1, and a null name throws at ToUpper below.
                hardDiskName += ":\\";
            }
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                // Both names are upper-cased, so the comparison ignores case, e.g. "d:\" matches
                // "D:\".
                if (drive.Name.ToUpper() == hardDiskName.ToUpper())
                {
                    //可用空间
                    freeSpace = drive.TotalFreeSpace;
                    break;
                }
            }
            return freeSpace;
        }
    }
}
