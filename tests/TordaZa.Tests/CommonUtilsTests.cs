#if NETFRAMEWORK
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using TordaZa.Utils;
using Xunit;

namespace TordaZa.Tests
{
    /// <summary>
    /// The CommonUtils helpers the jobs use. Built for net48 only: run under Mono. Their error
    /// paths log through LogUtil, which reads LocalSetting, and LocalSetting needs WPF to load,
    /// so only the paths that log nothing run here.
    /// </summary>
    public class CommonUtilsTests
    {
        [Fact]
        public void FileSizeConvert_ShowsSizeInTheLargestWholeUnit()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.Equal("0B", CommonUtils.FileSizeConvert(0));
                Assert.Equal("1023B", CommonUtils.FileSizeConvert(1023));
                Assert.Equal("1.5KB", CommonUtils.FileSizeConvert(1536));
                Assert.Equal("1GB", CommonUtils.FileSizeConvert(1024d * 1024 * 1024));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Base64_CarriesTheMaintenanceMessageThroughTheRestartArgument()
        {
            // A forced logout restarts with "3|<Base64 message>" and the login window decodes it.
            string message = "メンテナンス中です。\n22:00まで";
            string argument = "3|" + CommonUtils.Base64Encode(message);

            Assert.Equal(message, CommonUtils.Base64Decode(argument.Split('|')[1]));
        }

        [Fact]
        public void IsInt_AcceptsOnlyPositiveWholePageNumbers()
        {
            Assert.True(CommonUtils.IsInt(" 12 "));
            Assert.True(CommonUtils.IsInt("+3"));
            Assert.False(CommonUtils.IsInt("-1"));
            Assert.False(CommonUtils.IsInt("1.5"));
            Assert.False(CommonUtils.IsInt(""));
        }

        [Fact]
        public void DeleteDirectory_RemovesAnUploadFolderWithItsFilesOnlyOnADrivePath()
        {
            string root = Path.Combine(Path.GetTempPath(), "TordaZaTests_" + Guid.NewGuid().ToString("N"));
            // Windows paths carry a drive colon; the helper refuses any other path.
            string attempt = Path.Combine(root, "C:UploadCache", "34");
            Directory.CreateDirectory(attempt);
            File.WriteAllText(Path.Combine(attempt, "a.txt"), "x");
            try
            {
                Assert.False(CommonUtils.DeleteDirectory(root));
                Assert.True(CommonUtils.DeleteDirectory(attempt));
                Assert.False(Directory.Exists(attempt));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
#endif
