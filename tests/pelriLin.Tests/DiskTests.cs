/*
 * Checks that the transfer list is saved under a per-user folder and that loading it marks
 * unfinished entries as failed. A list with one processing and one completed download is saved
 * under a unique user name, reloaded into a new HttpFileTransfer and compared. Loading under a
 * different name finds nothing, and the finally block deletes the user's folder under AppDataDir.
 */
using System;
using System.IO;
using System.Linq;
using pelriLin;
using pelriLin.Common;
using pelriLin.tools;
using Xunit;

namespace pelriLin.Tests
{
    public class DiskTests
    {
        [Fact]
        public void TransferList_SavedPerUser_UnfinishedLoadsAsFailed()
        {
            string user = "disk-test-" + Guid.NewGuid().ToString("N");
            var queue = new HttpFileTransfer();
            queue.Add(new DownloadFileInfo { Name = "a.txt", Size = 12, Path = Path.Combine(Path.GetTempPath(), "a.txt"), State = HttpFileState.Processing });
            queue.Add(new DownloadFileInfo { Name = "b.txt", Size = 3, State = HttpFileState.Completed });
            queue.Save(user);
            try
            {
                var mine = new HttpFileTransfer();
                mine.Load(user);
                var list = mine.ToList(HttpFileTransferType.Download).ToList();
                Assert.Equal(new[] { "a.txt", "b.txt" }, list.Select(x => x.Name));
                // The entry saved as Processing loads as Failed, the completed one keeps its
                // state, and IsDownload is false since nothing is left running.
                Assert.Equal(HttpFileState.Failed, list[0].State);
                Assert.Equal(HttpFileState.Completed, list[1].State);
                Assert.False(mine.IsDownload());
                Assert.Empty(mine.ToList(HttpFileTransferType.Upload));

                var other = new HttpFileTransfer();
                other.Load(user + "-other");
                Assert.Empty(other.ToList(HttpFileTransferType.Download));
            }
            finally
            {
                Directory.Delete(Path.Combine(VWindow.AppDataDir, "Users", user), true);
            }
        }
    }
}
