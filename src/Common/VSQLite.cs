/*
 * Gives the client one SQLite file per user and static helpers over it. Open points the helpers
 * at the current user's file. Each query helper then opens its own connection, runs one
 * command and closes it. CreateTable uses IsTableExists, IsFieldExists and AddTableField to create
 * a table or add missing nvarchar(500) columns. ExecuteEntity loads an existing row by key through
 * ExecuteReader, merges it with the given object and writes it back with a replace into that
 * names its columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace pelriLin.Common
{
    public class VSQLite
    {
        /// <summary>
        /// Points the helpers at dbFile (the logged-in user's file, so a switched account gets its
        /// own store). Missing folders and the file are created here.
        /// </summary>
        public static void Open(string dbFile)
        {
            if (!Directory.Exists(Path.GetDirectoryName(dbFile)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(dbFile));
            }

            if (!File.Exists(dbFile))
            {
                SQLiteConnection.CreateFile(dbFile);
            }

            ConnectionString = "data source=" + dbFile + ";version=3;";
        }

        private static string ConnectionString { get; set; }

        /// <summary>
        /// The table name comes from TableNameAttribute, or the class name if it is absent, and
        /// columns come from T's public properties. The returned task ends when the table is ready.
        /// </summary>
        public static async Task CreateTable<T>()
        {
            string typeStr = "nvarchar (500)";
            var type = typeof(T);
            var atr = type.GetCustomAttribute<TableNameAttribute>();
            var tname = atr == null ? type.Name : atr.Name;


            string str = "";
            //表格式已存在
            if (await IsTableExists(tname) > 0)
            {
                // Only adds missing columns; existing ones are never dropped or retyped.
                foreach (var item in type.GetProperties())
                {
                    bool p = await IsFieldExists(tname, item.Name) > 0;
                    if (p == false)
                    {
                        await AddTableField(tname, item.Name, typeStr);
                    }
                }

            }
            else
            {
                str = "";
                foreach (var item in type.GetProperties())
                {
                    // The key is a property marked by PrimaryKeyAttribute, or the property named by
                    // a class-level PrimaryKeyAttribute.
                    if (item.GetCustomAttribute<PrimaryKeyAttribute>() != null || item.Name == type.GetCustomAttribute<PrimaryKeyAttribute>()?.Name)
                    {
                        str += "," + item.Name + " " + typeStr + " PRIMARY KEY";
                    }
                    else
                    {
                        str += "," + item.Name + " " + typeStr;
                    }
                }
                // Each column gets a leading comma and Substring(1) drops the first, e.g. ",Id
                // nvarchar (500) PRIMARY KEY,Age nvarchar (500)". With no public properties str is
                // empty and Substring(1) throws ArgumentOutOfRangeException.
                await ExecuteNonQuery("CREATE TABLE IF NOT EXISTS " + tname + "(" + (str.Substring(1)) + ")");
            }
        }

        /// <summary>
        /// Same steps, driven by names; the key is the field equal to primaryKey by exact,
        /// case-sensitive comparison, and no key is declared if none matches.
        /// </summary>
        public static async void CreateTable(string tableName, string primaryKey, params string[] fields)
        {
            string typeStr = "nvarchar (500)";
            string str = "";
            //表格式已存在
            if (await IsTableExists(tableName) > 0)
            {
                foreach (var item in fields)
                {
                    bool p = await IsFieldExists(tableName, item) > 0;
                    if (p == false)
                    {
                        await AddTableField(tableName, item, typeStr);
                    }
                }
            }
            else
            {
                str = "";
                foreach (var item in fields)
                {
                    if (primaryKey == item)
                    {
                        str += "," + item + " " + typeStr + " PRIMARY KEY";
                    }
                    else
                    {
                        str += "," + item + " " + typeStr;
                    }
                }
                await ExecuteNonQuery("CREATE TABLE IF NOT EXISTS " + tableName + "(" + (str.Substring(1)) + ")");
            }
        }

        public static async ValueTask<int> ExecuteNonQuery(string sql)
        {
            using (SQLiteConnection Connection = new SQLiteConnection(ConnectionString))
            {
                Connection.Open();
                SQLiteCommand command = new SQLiteCommand(sql, Connection);
                try
                {
                    var count = await command.ExecuteNonQueryAsync();
                    Connection.Close();
                    return count;
                }
                finally
                {
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// An empty result gives an empty list, never null. CloseConnection makes reader.Close also
        /// close the connection.
        /// </summary>
        public static async ValueTask<List<T>> ExecuteReaderList<T>(string sql) where T : new()
        {
            using (SQLiteConnection Connection = new SQLiteConnection(ConnectionString))
            {
                Connection.Open();
                SQLiteCommand command = new SQLiteCommand(sql, Connection);
                try
                {
                    var reader = await command.ExecuteReaderAsync(CommandBehavior.CloseConnection);
                    if (!reader.HasRows)
                    {
                        reader.Close();
                        return new List<T>();
                    }
                    var obj = reader.ToEntityList<T>();
                    reader.Close();
                    return obj;
                }
                finally
                {
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// Only the first mapped row is returned; with no rows the result is default(T), null for
        /// classes, which ExecuteEntity uses to detect a new key.
        /// </summary>
        public static async ValueTask<T> ExecuteReader<T>(string sql) where T : new()
        {
            using (SQLiteConnection Connection = new SQLiteConnection(ConnectionString))
            {
                Connection.Open();
                SQLiteCommand command = new SQLiteCommand(sql, Connection);
                try
                {
                    var reader = await command.ExecuteReaderAsync(CommandBehavior.CloseConnection);
                    if (!reader.HasRows)
                    {
                        reader.Close();
                        return default(T);
                    }
                    var obj = reader.ToEntityList<T>();
                    reader.Close();
                    return obj[0];
                }
                finally
                {
                    command.Dispose();
                }
            }
        }

        public static async ValueTask<T> ExecuteScalar<T>(string sql)
        {
            using (SQLiteConnection Connection = new SQLiteConnection(ConnectionString))
            {
                Connection.Open();
                SQLiteCommand command = new SQLiteCommand(sql, Connection);
                try
                {
                    var obj = await command.ExecuteScalarAsync();
                    // A missing or NULL result gives default(T), e.g. 0 for int; otherwise the
                    // value is converted, so a count read back as Int64 1 becomes Int32 1.
                    if (obj == null || obj is DBNull)
                    {
                        return default(T);
                    }
                    return (T)Convert.ChangeType(obj, typeof(T));
                }
                finally
                {
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// All statements in sql commit together; on any exception they are rolled back, the error
        /// is logged and -1 is returned instead of a row count.
        /// </summary>
        public static async ValueTask<int> ExecuteNonQueryTrans(string sql)
        {
            using (SQLiteConnection Connection = new SQLiteConnection(ConnectionString))
            {
                Connection.Open();
                SQLiteTransaction trans = Connection.BeginTransaction();

                try
                {
                    using (SQLiteCommand command = new SQLiteCommand(sql, Connection, trans))
                    {
                        int i = await command.ExecuteNonQueryAsync();
                        trans.Commit();
                        return i;
                    }
                }
                catch (Exception e)
                {
                    trans.Rollback();
                    VLoggin.Log(e);
                    return -1;
                }
                finally
                {
                    Connection.Close();
                }
            }
        }

        /// <summary>
        /// 先查询指定主键是否存在，如若存在先将值拷贝到存在的数据上再执行插入/替换，否则直接插入/替换
        /// </summary>
        public static async ValueTask<int> ExecuteEntity<T>(T entity) where T : new()
        {
            // The key property is named by the class-level PrimaryKeyAttribute's Name, read from
            // the runtime type of entity.
            var type = entity.GetType();
            var atr = type.GetCustomAttribute<TableNameAttribute>();
            var pk = type.GetCustomAttribute<PrimaryKeyAttribute>();
            var tname = atr == null ? type.Name : atr.Name;
            if (pk == null)
            {
                throw new Exception(tname + " " + type.FullName + " 没有指定主键");
            }

            var keyValue = type.GetProperty(pk.Name).GetValue(entity);
            // A null key is searched as the empty string, and quotes are doubled, so a'b is
            // matched as 'a''b'.
            var itemSrc = await ExecuteReader<T>(string.Format("select * from {0} where {1}='{2}'", tname, pk.Name, keyValue == null ? "" : keyValue.ToString().Replace("'", "''")));
            // When the key exists, ToEntityByCopy is applied to the stored row with the new entity
            // and that row is saved; otherwise the entity is saved as given.
            if (itemSrc != null)
            {
                itemSrc.ToEntityByCopy(entity);
            }
            else
            {
                itemSrc = entity;
            }
            //创建插入Sql
            var str = "";
            var cols = "";
            // Values follow GetProperties order with a matching column list, so the table's column
            // order does not matter. Every value is quoted text and null becomes
            // empty, e.g. a null Name then Age 3 give ,'','3'.
            foreach (var item in type.GetProperties())
            {
                var val = item.GetValue(itemSrc);
                cols += "," + item.Name;
                str += ",'" + (val == null ? "" : val.ToString().Replace("'", "''")) + "'";
            }

            // replace into deletes a row with the same key before inserting, so this updates only
            // when the key column is PRIMARY KEY.
            return await ExecuteNonQuery("replace into " + tname + "(" + (cols.Substring(1)) + ") values(" + (str.Substring(1)) + ")");
        }


        public static async ValueTask<int> IsFieldExists(string tableName, string fieldName)
        {
            // Gives 1 when tableName has a column named fieldName, compared without case, else 0.
            string sql = "select count(name) from pragma_table_info('" + tableName + "') where name = '" + fieldName + "' COLLATE NOCASE";
            return await ExecuteScalar<Int32>(sql);
        }

        public static async ValueTask<int> IsTableExists(string tableName)
        {
            // Any schema object of that name counts, not only tables.
            string sql = "select count(*) from sqlite_master where name = '" + tableName + "'";
            return await ExecuteScalar<Int32>(sql);
        }

        public static async ValueTask<int> AddTableField(string tableName, string fieldName, string fieldType)
        {
            return await ExecuteNonQuery("alter table " + tableName + " add COLUMN " + fieldName + " " + fieldType + "");
        }
    }
}
