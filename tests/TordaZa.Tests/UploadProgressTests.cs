using TordaZa.ViewModel;
using Xunit;

namespace TordaZa.Tests
{
    /// <summary>
    /// The overall progress the upload window shows (FilesUploadView.UploadProgress), by the
    /// items' UploadTag.
    /// </summary>
    public class UploadProgressTests
    {
        private static UploadItemModel Item(int tag, long total, long uploaded)
        {
            return new UploadItemModel { UploadTag = tag, TotalBytes = total, UploadBytes = uploaded };
        }

        [Fact]
        public void UploadProgress_CountsUploadedAndSkippedAsDoneAndLeavesCancelingOut()
        {
            FilesUploadView view = new FilesUploadView();
            view.UploadItemList.Add(Item((int)UploadEnum.Uploaded, 0, 0));
            view.UploadItemList.Add(Item((int)UploadEnum.Uploading, 99, 49));
            Assert.Equal(50, view.UploadProgress);

            // A file the user skipped after the "file exists" prompt counts as fully done.
            view.UploadItemList.Add(Item((int)UploadEnum.Cancelled, 100, 0));
            Assert.Equal(150 * 100 / 200, view.UploadProgress);

            view.UploadItemList.Add(Item((int)UploadEnum.Canceling, 1000, 0));
            Assert.Equal(150 * 100 / 200, view.UploadProgress);

            // An empty file still waiting is one unit not yet done.
            view.UploadItemList.Add(Item((int)UploadEnum.Waiting, 0, 0));
            Assert.Equal(150 * 100 / 201, view.UploadProgress);
        }
    }
}
