using System;
using System.IO;
using Newtonsoft.Json;
using pelriLin.Pages.IM;
using Xunit;

namespace pelriLin.Tests
{
    /// <summary>
    /// 旧版聊天的会话文件：IMRecord 按 id 顺序、跳过 page 行后读 pageSize 行
    /// </summary>
    public class StoreTests : IDisposable
    {
        private readonly string dbFile = Path.Combine(Path.GetTempPath(), "chatinfo-" + Guid.NewGuid().ToString("N") + ".db");

        public void Dispose()
        {
            try { File.Delete(dbFile); } catch { }
        }

        [Fact]
        public void ChatFile_IsReadInIdOrder_FromTheSkippedRow()
        {
            var chat = new ChatInfo(dbFile, true);
            chat.Add(3, new TImchart { contentMes = "c" });
            chat.Add(1, new TImchart { contentMes = "a" });
            chat.Add(2, new TImchart { contentMes = "b" });

            // IMRecord 传入已读条数（loc * 20）作 page
            var rows = chat.GetListByPage("", "", 1, 2).Tables[0].Rows;

            Assert.Equal(2, rows.Count);
            Assert.Equal("2", rows[0][0].ToString());
            Assert.Equal("b", JsonConvert.DeserializeObject<TImchart>(rows[0][1].ToString()).contentMes);
            Assert.Equal("3", rows[1][0].ToString());
        }
    }
}
