/*
 * Tests the chat store: messages and friends written through IMHandler go into a new SQLite file
 * per test, and the static VSQLite helpers are checked against the same database. The constructor
 * replaces the handler's private db field with an IMDb on a temp file, and Dispose deletes that
 * file. Tests that use VSQLite directly first call handler.IsIMFriend, so the handler touches the
 * database before the static helpers run.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using pelriLin.Common;
using pelriLin.Pages.IM.IMClass;
using Xunit;

namespace pelriLin.Tests
{
    /// <summary>
    /// 聊天本地库：IMHandler 的读写走 IMDb/VSQLite，表由代码自己的 SQL 建立
    /// </summary>
    public class IMTests : IDisposable
    {
        /// <summary>
        /// xunit creates a new instance for every test, so each test gets its own file name and
        /// starts empty.
        /// </summary>
        private readonly string dbFile = Path.Combine(Path.GetTempPath(), "imtest-" + Guid.NewGuid().ToString("N") + ".db");
        private readonly IMHandler handler = new IMHandler();

        public IMTests()
        {
            // ResetHandler 还会注册 WebSocket（需要 WPF），这里只换上本地库
            typeof(IMHandler).GetField("db", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(handler, new IMDb(dbFile));
        }

        public void Dispose()
        {
            // Delete errors are ignored, so a file still held open cannot fail the run.
            try { File.Delete(dbFile); } catch { }
        }

        /// <summary>
        /// createTime is a fixed millisecond base plus n, as text, so a larger n is a later
        /// message; uid is the key that later writes replace by.
        /// </summary>
        private void Store(string uid, int groupId, int n, string content)
        {
            handler.InsertIMMessageData(new IMMessageData
            {
                uid = uid,
                groupId = groupId,
                createTime = (1700000000000L + n).ToString(),
                content = content,
                type = "chatMsg",
                username = "u" + groupId,
            });
        }

        [Fact]
        public async Task History_IsPagedByStartAndEnd_WithoutOverlap()
        {
            // Forty-five messages go to group 7, and one goes to group 8, which must not appear in
            // group 7's pages.
            for (int i = 1; i <= 45; i++)
            {
                Store("m" + i, 7, i, "text" + i);
            }
            Store("other", 8, 50, "elsewhere");

            // Arguments are the group id as text, a start and an end. Newest comes first, so the
            // first page opens with text45 and the second covers text25 down to text6 (45-20=25,
            // 25-19=6).
            var first = await handler.FindNativeMessageList("7", 0, 20);
            var second = await handler.FindNativeMessageList("7", 20, 40);

            Assert.Equal(20, first.Count);
            Assert.Equal("text45", first[0].content);
            Assert.Equal(20, second.Count);
            Assert.Equal("text25", second[0].content);
            Assert.Equal("text6", second[19].content);
            // No uid appears on both pages, so the ranges do not overlap.
            Assert.Empty(first.Select(x => x.uid).Intersect(second.Select(x => x.uid)));
        }

        [Fact]
        public async Task ReplaceInto_ReplacesTheRowWithTheSameUid()
        {
            // The same uid is stored twice; the second write replaces the row, leaving one message
            // with the later content.
            Store("same", 7, 1, "before");
            Store("same", 7, 2, "after");

            var all = await handler.FindNativeMessageList("7");

            Assert.Single(all);
            Assert.Equal("after", all[0].content);
            Assert.Equal(7, all[0].groupId);
        }

        [Fact]
        public async Task IncomingMessages_KeepOneFriendRow_AndCountUnread()
        {
            var msg = new IMMessageData { groupId = 9, username = "friend9", surfaceName = "Nine", content = "hi", createTime = "1700000000001" };
            handler.InsertIMFriendData(msg);
            // The same object is stored again with new content. One friend row remains, its unread
            // number counts both messages, and content shows the latest.
            msg.content = "again";
            handler.InsertIMFriendData(msg);

            var friends = await handler.FindNativeFriendList();

            var f = Assert.Single(friends);
            Assert.Equal("friend9", f.Username);
            Assert.Equal(2, f.UnreadNumber);
            Assert.Equal("again", f.content);
            Assert.True(await handler.IsIMFriend("friend9"));
        }

        [Fact]
        public async Task IncomingMessagesOnSeveralThreads_LoseNoUnreadCount()
        {
            var msg = new IMMessageData { groupId = 9, username = "friend9", content = "hi", createTime = "1700000000001" };
            // Twenty inserts of the same message run at once on thread-pool tasks, and WhenAll
            // only waits for the calls to return.
            await Task.WhenAll(Enumerable.Range(0, 20).Select(i => Task.Run(() => handler.InsertIMFriendData(msg))));

            int unread = 0;
            // The total is polled every 100 ms, up to 50 times (about 5 s), until it reaches 20,
            // so writes that land after the calls return are still counted.
            for (int i = 0; i < 50 && unread < 20; i++)
            {
                await Task.Delay(100);
                unread = (await handler.FindNativeFriendList()).Sum(f => f.UnreadNumber);
            }
            Assert.Equal(20, unread);
        }

        /// <summary>
        /// The attributes map NoteRow to table Note with uid as the primary key, and its three
        /// properties become columns.
        /// </summary>
        [TableName("Note")]
        [PrimaryKey("uid")]
        public class NoteRow
        {
            public string uid { get; set; }
            public string id { get; set; }
            public string text { get; set; }
        }

        [Fact]
        public async Task ExecuteNonQueryTrans_ReturnsTheRowCount()
        {
            await handler.IsIMFriend("nobody");

            // ExecuteNonQueryTrans returns the number of rows changed, so one insert gives 1, and
            // the new row is then visible through the handler.
            Assert.Equal(1, await VSQLite.ExecuteNonQueryTrans("insert into IMFriend(Username) values('t1')"));
            Assert.True(await handler.IsIMFriend("t1"));
        }

        [Fact]
        public async Task ExecuteEntity_OnAClassLevelKey_KeepsOneRowPerKey()
        {
            await handler.IsIMFriend("nobody");
            await VSQLite.CreateTable<NoteRow>();

            await VSQLite.ExecuteEntity(new NoteRow { uid = "a", text = "one" });
            // A second entity with the same uid leaves one row, holding the later text.
            await VSQLite.ExecuteEntity(new NoteRow { uid = "a", text = "two" });

            Assert.Equal(1, await VSQLite.ExecuteScalar<int>("select count(*) from Note"));
            Assert.Equal("two", (await VSQLite.ExecuteReader<NoteRow>("select * from Note where uid='a'")).text);
        }

        [Fact]
        public async Task CreateTable_AddsANewColumnWhoseNameIsInsideAnOldOne_AndExecuteEntityFillsIt()
        {
            await handler.IsIMFriend("nobody");
            // 旧版本的表：还没有 id 列
            await VSQLite.ExecuteNonQuery("CREATE TABLE Note(uid nvarchar (500) PRIMARY KEY,text nvarchar (500))");
            await VSQLite.CreateTable<NoteRow>();

            await VSQLite.ExecuteEntity(new NoteRow { uid = "a", id = "7", text = "hello" });

            var row = await VSQLite.ExecuteReader<NoteRow>("select * from Note where uid='a'");
            Assert.Equal("7", row.id);
            Assert.Equal("hello", row.text);
        }
    }
}
