/*
 * Wraps VSQLite for the local chat store. The constructor opens the database file and starts
 * creating the message and friend tables. Every query method awaits that single creation task
 * before running its SQL. Callers can therefore query right after construction without waiting
 * themselves.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using pelriLin.Common;

namespace pelriLin.Pages.IM.IMClass
{
    /// <summary>
    /// 聊天本地库：基于 VSQLite，首次使用前建好 IMMessage、IMFriend 表
    /// </summary>
    public class IMDb
    {
        /// <summary>
        /// The stored task is awaited again by each call: once it has completed, awaiting it
        /// returns at once, and if it faulted, every later call rethrows that fault.
        /// </summary>
        private readonly Task tables;

        /// <summary>
        /// The default file sits under AppDataDir in a folder named after the current user's
        /// username.
        /// </summary>
        public IMDb() : this(Path.Combine(VWindow.AppDataDir, "Users/" + VContext.User.username + "/dalmelio.db"))
        {
        }

        /// <summary>
        /// 使用指定的库文件
        /// </summary>
        public IMDb(string dbFile)
        {
            VSQLite.Open(dbFile);
            tables = CreateTables();
        }

        private static async Task CreateTables()
        {
            // The message table is created before the friend table.
            await VSQLite.CreateTable<IMMessageData>();
            await VSQLite.CreateTable<IMFriendData>();
        }

        public async ValueTask<T> ExecuteScalar<T>(string sql)
        {
            await tables;
            return await VSQLite.ExecuteScalar<T>(sql);
        }

        public async ValueTask<T> ExecuteReader<T>(string sql) where T : new()
        {
            await tables;
            return await VSQLite.ExecuteReader<T>(sql);
        }

        public async ValueTask<List<T>> ExecuteReaderList<T>(string sql) where T : new()
        {
            await tables;
            return await VSQLite.ExecuteReaderList<T>(sql);
        }

        public async ValueTask<int> ExecuteNonQuery(string sql)
        {
            await tables;
            return await VSQLite.ExecuteNonQuery(sql);
        }
    }
}
