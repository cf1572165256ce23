using System;
using System.Collections.Generic;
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

        [Fact]
        public void CloundFileList_ParsesServerAnswerWithNulls()
        {
            string json = "{\"status\":\"0\",\"msg\":\"ok\",\"data\":[" +
                "{\"type\":1,\"name\":\"照片\",\"location\":\"/我的云盘/照片\",\"mimetype\":0,\"getcontentlength\":null,\"getlastmodified\":\"2023-01-01 10:00\"}," +
                "{\"type\":0,\"name\":\"a.mp4\",\"location\":\"/我的云盘/a.mp4\",\"mimetype\":2,\"getcontentlength\":\"1024\",\"getlastmodified\":null}]}";
            var res = json.Json<ApiResult<List<CloundFileObj>>>();
            Assert.True(res.IsSuccess);
            var files = res.As();
            Assert.Equal(2, files.Count);
            Assert.Equal(1, files[0].type);
            Assert.Equal("", files[0].getcontentlength);
            Assert.Equal(2, files[1].mimetype);
            Assert.Equal("/我的云盘/a.mp4", files[1].location);
        }
    }
}
