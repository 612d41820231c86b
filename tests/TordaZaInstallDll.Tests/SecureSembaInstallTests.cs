/*
 * Tests run the installer through InstallHost and SecureSembaInstall and check its effects on the
 * real file system: a Command folder under the common application data TordaZaExplorer folder, and
 * a new SSE_*.vbs shortcut script in the temp folder. The constructor records what already exists,
 * and Dispose removes only what the test added, so the machine's earlier state survives. Each test
 * also gets its own temp folder under a GUID name.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using InstallExample;
using TordaZaInstallDll;
using Xunit;

namespace TordaZaInstallDll.Tests
{
    /// <summary>
    /// xUnit creates a new instance for each test and disposes it afterwards, so the snapshot and
    /// the cleanup both apply to a single test.
    /// </summary>
    public class SecureSembaInstallTests : IDisposable
    {
        private readonly string _dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TordaZaExplorer");
        /// <summary>
        /// Dispose deletes the shared data folder only when it was absent before the test.
        /// </summary>
        private readonly bool _dataDirExisted;
        private readonly string[] _scriptsBefore;
        private readonly string _tempDir = Path.Combine(Path.GetTempPath(), "TordaZaInstallTests_" + Guid.NewGuid().ToString("N"));

        public SecureSembaInstallTests()
        {
            _dataDirExisted = Directory.Exists(_dataDir);
            // The snapshot of existing scripts lets Except single out the script written by this
            // test.
            _scriptsBefore = Directory.GetFiles(Path.GetTempPath(), "SSE_*.vbs");
            Directory.CreateDirectory(_tempDir);
        }

        public void Dispose()
        {
            foreach (string script in Directory.GetFiles(Path.GetTempPath(), "SSE_*.vbs").Except(_scriptsBefore))
            {
                File.Delete(script);
            }
            if (!_dataDirExisted && Directory.Exists(_dataDir))
            {
                Directory.Delete(_dataDir, true);
            }
            Directory.Delete(_tempDir, true);
        }

        [Fact]
        public void Commit_CreatesCommandFolderAndShortcutScriptForTargetExe()
        {
            string target = Path.Combine(_tempDir, "app");
            using (InstallHost installer = new InstallHost())
            {
                installer.InstallAndCommit(target);
            }

            Assert.True(Directory.Exists(Path.Combine(_dataDir, "Command")));
            // Single fails if the commit wrote no new script or more than one.
            string script = Directory.GetFiles(Path.GetTempPath(), "SSE_*.vbs").Except(_scriptsBefore).Single();
            byte[] bytes = File.ReadAllBytes(script);
            // The script host reads a .vbs file as UTF-16 only when it starts with the byte-order mark.
            Assert.Equal(new byte[] { 0xFF, 0xFE }, bytes.Take(2).ToArray());
            // Encoding.Unicode is UTF-16 little-endian, which matches the FF FE mark. The mark
            // decodes to one leading character, and that does not affect Contains.
            string text = Encoding.Unicode.GetString(bytes);
            // The shortcut must point at TordaZa.exe inside the target folder and use that folder
            // as its working directory.
            Assert.Contains("oShellLink.TargetPath = \"" + Path.Combine(target, "TordaZa.exe") + "\"", text);
            Assert.Contains("oShellLink.WorkingDirectory = \"" + target + "\"", text);
        }

        [Fact]
        public void Uninstall_RemovesDataFolderHoldingReadOnlyFiles()
        {
            // The deletion only takes paths with a drive colon, as on Windows.
            string dataDir = Path.Combine(_tempDir, "C:TordaZaExplorer");
            string sub = Path.Combine(dataDir, "Command");
            Directory.CreateDirectory(sub);
            foreach (string file in new[] { Path.Combine(dataDir, "a.txt"), Path.Combine(sub, "b.txt") })
            {
                File.WriteAllText(file, "x");
                // The read-only files at two levels check that the deletion still succeeds when
                // the folder holds read-only files.
                File.SetAttributes(file, FileAttributes.ReadOnly);
            }

            using (SecureSembaInstall installer = new SecureSembaInstall())
            {
                Assert.True(installer.DeleteUnReadOnlyDirectory(dataDir, true));
            }

            Assert.False(Directory.Exists(dataDir));
        }

        [Fact]
        public void Uninstall_LeavesPathWithoutDriveColon()
        {
            using (InstallHost installer = new InstallHost())
            {
                installer.InstallAndCommit(_tempDir);
                installer.Uninstall();
            }

            // The data folder path here has no drive colon, so Uninstall leaves it in place, and
            // the Command folder created by the commit is still there.
            Assert.True(Directory.Exists(Path.Combine(_dataDir, "Command")));
        }
    }
}
