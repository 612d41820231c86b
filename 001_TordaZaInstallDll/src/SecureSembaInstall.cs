/*
 * Runs as an installer class: after the install commits, it writes a VBScript to the temp folder
 * and starts it through the shell, and that script creates an all-users desktop shortcut to the
 * installed executable. Before the script runs, it creates a shared command folder under the
 * common application data directory with broad access rules. Before uninstall, it removes that
 * whole data folder, clearing read-only attributes as it goes, and deletes the shortcut from both
 * the common desktop and the current user's desktop. Both hooks wrap their work in catch-all
 * blocks, so a failure in these steps does not stop the install or uninstall.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Text;

namespace TordaZaInstallDll
{
    /// <summary>
    /// RunInstaller(true) lets installer tooling that scans the assembly, such as InstallUtil or
    /// setup custom actions, create and run this class.
    /// </summary>
    [RunInstaller(true)]
    public class SecureSembaInstall : Installer
    {
        /// <summary>
        /// Created in InitializeComponent and released in Dispose.
        /// </summary>
        private IContainer components;

        public SecureSembaInstall()
        {
            InitializeComponent();
        }

        protected override void OnAfterInstall(IDictionary savedState)
        {
            base.OnAfterInstall(savedState);
        }

        protected override void OnCommitted(IDictionary savedState)
        {
            try
            {
                // If the "targetdir" parameter is missing, path is null and Replace throws; the
                // catch below absorbs this, so no shortcut is made. Doubled backslashes are
                // collapsed, so "C:\\App\\" becomes "C:\App\".
                string path = Context.Parameters["targetdir"];
                path = path.Replace("\\\\", "\\");
                var vbscontent = this.CreateShortcutVBS(path, "TordaZa.exe");
                // Tick-based names keep each run's file distinct, because WriteToTemp opens with
                // FileMode.CreateNew and fails on an existing file.
                string sTempVbs = "SSE_" + DateTime.Now.Ticks.ToString() + ".vbs";
                string commandDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TordaZaExplorer", "Command");            
                // The return value is ignored, so the script still runs when the folder could not
                // be created with its access rules.
                this.CreateDirectorySecurity(commandDir);
                string tempFile = Path.Combine(Path.GetTempPath(), sTempVbs);
                this.WriteToTemp(vbscontent, tempFile);
                // The script is started without waiting, and the temp file is left in place
                // afterwards.
                this.RunVBSProcess(tempFile);               
            }
            catch 
            {
                
            }
            // This sits outside the try, so the base committed handling runs even when the
            // shortcut steps fail.
            base.OnCommitted(savedState);
        }

        private static string EscapeVbsString(string value)
        {
            // VBScript escapes a quote inside a string literal by doubling it, so a"b becomes
            // a""b. A null value is returned unchanged.
            return value == null ? value : value.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Builds CRLF-separated script lines. For example, with path "C:\App" and target
        /// "TordaZa.exe", the shortcut points to "C:\App\TordaZa.exe" and starts in "C:\App".
        /// WindowStyle 1 opens a normal window.
        /// </summary>
        string CreateShortcutVBS(string path, string target)
        {
            //create or fix shortcut lnk
            string shortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), "TordaZaExplorer.lnk");
            string vbsCommand = string.Empty;
            vbsCommand = vbsCommand + "set WshShell = WScript.CreateObject(\"WScript.Shell\")" + "\r\n";
            vbsCommand = vbsCommand + "set oShellLink = WshShell.CreateShortcut(\"" + EscapeVbsString(shortcutPath) + "\")" + "\r\n";
            vbsCommand = vbsCommand + "oShellLink.TargetPath = \"" + EscapeVbsString(Path.Combine(path, target)) + "\"" + "\r\n";
            vbsCommand = vbsCommand + "oShellLink.WindowStyle = 1" + "\r\n";
            vbsCommand = vbsCommand + "oShellLink.Description = \"TordaZa Explorer\"" + "\r\n";
            vbsCommand = vbsCommand + "oShellLink.WorkingDirectory = \"" + EscapeVbsString(path) + "\"" + "\r\n";
            vbsCommand = vbsCommand + "oShellLink.Save";
            return vbsCommand;
        }

        /// <summary>
        /// The script queries WMI for every shortcut file and deletes each one whose lowercased
        /// target ends, in its last 15 characters, with the given target text.
        /// </summary>
        string DeleteShortcutVBS(string path, string target)
        {
             string vbsCommand = "set fso = createobject(\"scripting.filesystemobject\")" + "\r\n" +
                                 "strComputer = \".\"" + "\r\n" +
                                 "Set objWMIService = GetObject(\"winmgmts:\\\\\" & strComputer & " + "\"\\root\\cimv2\")" + "\r\n" +
                                 "Set colItems = objWMIService.ExecQuery(\"Select * from Win32_ShortcutFile\",, 48)" + "\r\n" +
                                 "For Each objItem in colItems" + "\r\n" +
                                 "if right(lcase(objItem.Target),15)  = \"" + EscapeVbsString(target) + "\" then" + "\r\n" +
                                 "fso.deletefile(objItem.Name)" + "\r\n" +
                                 "end if" + "\r\n" +
                                 "Next";
            return vbsCommand;
        }

        void WriteToTemp(string vbsContent, string tempFile)
        {
            if (!string.IsNullOrEmpty(vbsContent))
            {
                // If the file already exists, CreateNew throws outside the inner try, and the
                // exception reaches the caller's catch.
                using (FileStream fws = new FileStream(tempFile, FileMode.CreateNew, FileAccess.Write, FileShare.Read))
                {
                    try
                    {
                        UnicodeEncoding encoding = new UnicodeEncoding();
                        // The UTF-16 byte order mark is written first so Windows Script Host reads
                        // the file as Unicode, which keeps non-ASCII paths intact.
                        byte[] preamble = encoding.GetPreamble();
                        fws.Write(preamble, 0, preamble.Length);
                        byte[] vbsbyte = encoding.GetBytes(vbsContent);
                        fws.Write(vbsbyte, 0, vbsbyte.Length);
                        fws.Flush();
                        fws.Close();

                    }
                    catch 
                    {
                    }
                }
            }
        }

        void RunVBSProcess(string tempFile)
        {
            // Nothing starts when WriteToTemp wrote no file, for example because the content was
            // empty.
            if (File.Exists(tempFile))
            {
                Process.Start(tempFile);
            }
        }

        /// <summary>
        /// Creates the folder with Everyone and Users granted full control, inherited by its
        /// subfolders and files. Returns true if the folder already existed or was created this
        /// way. On any exception it falls back to a plain create with default permissions and
        /// returns false even if that fallback succeeds.
        /// </summary>
        bool CreateDirectorySecurity(string path)
        {
            bool result;
            try
            {
                if (!Directory.Exists(path))
                {
                    DirectorySecurity directorySecurity = new DirectorySecurity();
                    InheritanceFlags inheritFlags = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;
                    FileSystemAccessRule rule = new FileSystemAccessRule("Everyone", FileSystemRights.FullControl, inheritFlags, PropagationFlags.None, AccessControlType.Allow);
                    FileSystemAccessRule rule1 = new FileSystemAccessRule("Users", FileSystemRights.FullControl, inheritFlags, PropagationFlags.None, AccessControlType.Allow);
                    directorySecurity.ModifyAccessRule(AccessControlModification.Add, rule, out result);
                    directorySecurity.ModifyAccessRule(AccessControlModification.Add, rule1, out result);
                    Directory.CreateDirectory(path, directorySecurity);
                    
                }
                result = true;
            }
            catch
            {
                this.CreateDirectory(path);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Returns true when the folder already exists or is created, and false on any exception.
        /// </summary>
        bool CreateDirectory(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool DeleteDirectory(string path, bool recursive)
        {
            try
            {
                // This rejects relative paths and drive roots such as "C:\" (length 3). The Parent
                // check below also catches any root that passes this test.
                if (path.Length > 3 && path.Contains(":"))
                {
                    if (Directory.Exists(path))
                    {
                        DirectoryInfo directory = new DirectoryInfo(path);
                        if (directory.Parent == null)
                        {
                            return false;
                        }
                        Directory.Delete(path, recursive);
                    }
                    return true;
                }
                return false;
            }
            catch
            {
                // A failed recursive delete is retried without recursion, which only succeeds if
                // the folder is empty. The method still returns false either way.
                if (recursive)
                {
                    DeleteDirectory(path, false);
                }
                return false;
            }
        }

        public bool DeleteFile(string pathFileName)
        {
            try
            {
                // This is the same guard as DeleteDirectory. A file that does not exist counts as
                // success.
                if (pathFileName.Length > 3 && pathFileName.Contains(":"))
                {
                    if (File.Exists(pathFileName))
                    {
                        File.Delete(pathFileName);
                    }
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Works depth-first: it clears read-only files and deletes them, recurses into each
        /// subfolder, then strips this folder's attributes and deletes it. Failed file deletes are
        /// ignored, but directory.Delete then throws on the non-empty folder and the method returns
        /// false. The recursive flag is only passed down.
        /// </summary>
        public bool DeleteUnReadOnlyDirectory(string dirPath, bool recursive)
        {
            try
            {
                if (dirPath.Length > 3 && dirPath.Contains(":"))
                {
                    if (Directory.Exists(dirPath))
                    {
                        DirectoryInfo directory = new DirectoryInfo(dirPath);
                        if (directory.Parent == null)
                        {
                            return false;
                        }
                        string[] fileNames = Directory.GetFiles(dirPath);
                        if (fileNames != null && fileNames.Length != 0)
                        {
                            foreach (string fileName in fileNames)
                            {
                                // The check matches on the enum's text, so "ReadOnly, Archive" is
                                // detected.
                                if (File.GetAttributes(fileName).ToString().IndexOf("ReadOnly") != -1)
                                {
                                    SetFileUnReadOnly(fileName);
                                }
                                DeleteFile(fileName);
                            }
                        }
                        string[] directoryNames = Directory.GetDirectories(dirPath);
                        if (directoryNames != null && directoryNames.Length != 0)
                        {
                            foreach (string directoryName in directoryNames)
                            {
                                DeleteUnReadOnlyDirectory(directoryName, recursive);
                            }
                        }
                        directory.Attributes &= ~(FileAttributes.Archive | FileAttributes.Hidden | FileAttributes.ReadOnly);
                        directory.Delete();
                    }
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        public static bool SetFileUnReadOnly(string filePath)
        {
            try
            {
                // Normal replaces every attribute, so Hidden and System are cleared along with
                // ReadOnly.
                File.SetAttributes(filePath, FileAttributes.Normal);
                return true;
            }
            catch
            {
                return false;
            }
        }

        protected override void OnBeforeUninstall(IDictionary savedState)
        {
            try
            {
                // Removes the whole data folder, including the command folder created at commit.
                this.DeleteUnReadOnlyDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TordaZaExplorer"), true);
                //delete shortcut 
                string shortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), "TordaZaExplorer.lnk");
                this.DeleteFile(shortcutPath);
                // The shortcut is also removed from the per-user desktop, in case it was placed
                // there.
                shortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "TordaZaExplorer.lnk");
                this.DeleteFile(shortcutPath);
            }
            catch 
            {
            }
            base.OnBeforeUninstall(savedState);
        }

        protected override void Dispose(bool disposing)
        {
            // Only managed components are released, and only when called through Dispose rather
            // than a finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }

    }
}
