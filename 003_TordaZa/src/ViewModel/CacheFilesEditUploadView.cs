/*
 * Holds the save list window shared through LocalSetting and whether it is currently showing.
 */
using TordaZa.Model.Parameters;
using TordaZa.Model.WebResult;
using TordaZa.Utils;
using TordaZa.View;
using TordaZa.View.WinView;

namespace TordaZa.ViewModel
{
    public class CacheFilesEditUploadView
    {
        public FilesEditUploadWin FilesEditUploadWind { get; set; }

        public bool IsShow { get; set; }
    }
}
