/*
 * Data shapes for the legacy chat: push payloads, conversation summaries, the stored chat-bubble
 * row, and request and reply envelopes for saving or sending cloud-phone and cloud-disk files.
 * ChatInfo is the only type with behaviour. It wraps one SQLite file holding a single chat table,
 * with one row per integer id and each message stored as the JSON of a TImchart. Each ChatInfo
 * operation opens its own connection and disposes it before returning, so an instance holds only
 * the connection string and no open connection between calls.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using Newtonsoft.Json;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// 旧版聊天推送的消息内容
    /// </summary>
    public class WebAllFriendInfo
    {
        /// <summary>
        /// id and fileType are plain int, so a missing value reads as 0, while the nullable fields
        /// read as null.
        /// </summary>
        public int id { get; set; }
        public int? groupId { get; set; }
        public int? userId { get; set; }
        public int? createUserId { get; set; }
        public int fileType { get; set; }
        public int? msgType { get; set; }
        public string timestamp { get; set; }
        public string createTime { get; set; }
        public string ctime { get; set; }
        public string surfaceName { get; set; }
        public string content { get; set; }
        public string headImgUrl { get; set; }
        public string fileName { get; set; }
        public string fileSize { get; set; }
        public string thumbnail { get; set; }
        public string fileUrl { get; set; }
        public string fileTime { get; set; }
        public string coinsNum { get; set; }
        public string username { get; set; }
    }

    /// <summary>
    /// 旧版聊天的会话（CloudPhoneBLL.GetAllFriendInfo）
    /// </summary>
    public class AllFriendInfo
    {
        public int id { get; set; }
        public string surfaceName { get; set; }
        public int msgUnReadNum { get; set; }
        public string ctime { get; set; }
        public string content { get; set; }
        public string headImgUrl { get; set; }
    }

    /// <summary>
    /// 旧版聊天气泡（IMChatTextControl）存入本地的一行
    /// </summary>
    public class TImchart
    {
        /// <summary>
        /// Add serializes this type with JsonConvert, so the property names are the JSON keys in
        /// every stored row. Renaming a property changes the key for new rows, and older rows no
        /// longer fill that property when read back.
        /// </summary>
        public int? msgType { get; set; }
        public int? userId { get; set; }
        public int? createUserId { get; set; }
        public int? id { get; set; }
        public int? groupId { get; set; }
        public string myPho { get; set; }
        public string oterPho { get; set; }
        public string contnetPho { get; set; }
        public string contentMes { get; set; }
        public string xingbiFname { get; set; }
        public string fileUrl { get; set; }
        public string guid { get; set; }
        public string ctime { get; set; }
        public string filesize { get; set; }
        public string times { get; set; }
        public string NewFriname { get; set; }
        public string coins { get; set; }
    }

    /// <summary>
    /// 保存到云手机的文件
    /// </summary>
    public class SaveListResult
    {
        public string path { get; set; }
        public string fileType { get; set; }
        public string fileName { get; set; }
        public int length { get; set; }
    }

    /// <summary>
    /// 旧版聊天的一个会话文件：表 chat(id, msg)，msg 为 TImchart 的 JSON
    /// </summary>
    public class ChatInfo
    {
        private readonly string connectionString;

        /// <summary>
        /// With create true the file is always made afresh, and CreateFile replaces any file
        /// already at the path, so that history is lost. With create false a file is made only if
        /// none exists.
        /// </summary>
        public ChatInfo(string dbPath, bool create)
        {
            if (create || !File.Exists(dbPath))
            {
                SQLiteConnection.CreateFile(dbPath);
            }
            connectionString = "data source=" + dbPath + ";version=3;";
            // Runs on every construction. IF NOT EXISTS leaves an existing table and its rows
            // untouched, and INTEGER PRIMARY KEY makes id the rowid.
            Execute("CREATE TABLE IF NOT EXISTS chat(id integer PRIMARY KEY, msg text)", null);
        }

        public void Add(int id, TImchart row)
        {
            // REPLACE removes any row with the same id before inserting, so each id keeps one row.
            // For example, Add(7, a) then Add(7, b) leaves a single row 7 holding b's JSON.
            Execute("replace into chat(id, msg) values(@id, @msg)", new Dictionary<string, object> { { "@id", id }, { "@msg", JsonConvert.SerializeObject(row) } });
        }

        public bool Delete(int id)
        {
            // ExecuteNonQuery returns the number of rows removed, so the result is false when no
            // row had that id.
            return Execute("delete from chat where id = @id", new Dictionary<string, object> { { "@id", id } }) > 0;
        }

        /// <summary>
        /// 分页读取；page 为跳过的行数，pageSize 为行数；取全部、按 id 排序（调用方的 where、order 均为空）
        /// </summary>
        public DataSet GetListByPage(string where, string order, int page, int pageSize)
        {
            // Rows come back in ascending id order. For example, page 20 with pageSize 20 returns
            // the 21st to 40th rows.
            string sql = "select id, msg from chat order by id limit @count offset @skip";
            var ds = new DataSet();
            // The connection is not opened here because the data adapter opens a closed connection
            // for Fill and closes it again afterwards.
            using (var connection = new SQLiteConnection(connectionString))
            using (var command = new SQLiteCommand(sql, connection))
            {
                command.Parameters.AddWithValue("@count", pageSize);
                command.Parameters.AddWithValue("@skip", page);
                using (var adapter = new SQLiteDataAdapter(command))
                {
                    // Fill creates one table whose columns are id then msg; callers read Tables[0]
                    // and index the columns by 0 and 1.
                    adapter.Fill(ds);
                }
            }
            return ds;
        }

        /// <summary>
        /// args may be null for statements without parameters. Each key must match a parameter name
        /// in the SQL, including the @.
        /// </summary>
        private int Execute(string sql, Dictionary<string, object> args)
        {
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                {
                    if (args != null)
                    {
                        foreach (var arg in args)
                        {
                            command.Parameters.AddWithValue(arg.Key, arg.Value);
                        }
                    }
                    return command.ExecuteNonQuery();
                }
            }
        }
    }
}

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// 旧版 {type:"chat"} 推送
    /// </summary>
    public class WebSocketMessage
    {
        public string type { get; set; }
        public WebAllFriendInfo data { get; set; }
    }

    /// <summary>
    /// 聊天回执 {type, im, data}，与 IMHandler 发出的回执同形
    /// </summary>
    public class ImReplyMessage<T1, T2, T3>
    {
        /// <summary>
        /// Each field's type comes from its generic argument, so the caller decides how type, im
        /// and data serialize.
        /// </summary>
        public ImReplyMessage(T1 type, T2 im, T3 data)
        {
            this.type = type;
            this.im = im;
            this.data = data;
        }

        public T1 type { get; set; }
        public T2 im { get; set; }
        public T3 data { get; set; }
    }

    /// <summary>
    /// 验证码请求 {type, phone}
    /// </summary>
    public class PhoneCodeRequest<T1, T2>
    {
        public PhoneCodeRequest(T1 type, T2 phone)
        {
            this.type = type;
            this.phone = phone;
        }

        public T1 type { get; set; }
        public T2 phone { get; set; }
    }

    /// <summary>
    /// 保存到云手机的请求
    /// </summary>
    public class IMfileListMsg<T>
    {
        public string type { get; set; }
        public string msgType { get; set; }
        public string sn { get; set; }
        public T instructions { get; set; }
        public string timestamp { get; set; }
    }

    public class iminstructions
    {
        public List<SaveListResult> list { get; set; }
    }

    /// <summary>
    /// 保存到云手机的回执
    /// </summary>
    public class SaveCloudResult<T>
    {
        public int status { get; set; }
        public T data { get; set; }
    }

    public class SaveCloudResult1
    {
    }

    /// <summary>
    /// 旧版聊天发送云手机文件的指令
    /// </summary>
    public class UploadArgs
    {
        public string timestamp { get; set; }
        public int? id { get; set; }
        public List<FileListItem> list { get; set; }
    }

    public class FileListItem
    {
        public string name { get; set; }
        public string location { get; set; }
    }

    /// <summary>
    /// 云手机文件发送结果
    /// </summary>
    public class UploadResult<T>
    {
        public int status { get; set; }
        public T data { get; set; }
        public string timestamp { get; set; }
    }

    public class UploadFileData
    {
        public string fileCompany { get; set; }
        public string fileName { get; set; }
        public string fileSize { get; set; }
        public string fileUrl { get; set; }
        public int? id { get; set; }
        public int? msgType { get; set; }
        public string thumbnail { get; set; }
        public int? videoTime { get; set; }
    }
}
