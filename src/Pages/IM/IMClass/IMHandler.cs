/*
 * Receives instant-messaging events from the shared WebSocket, stores each incoming message and
 * its sender in the local IMMessage and IMFriend tables, acknowledges it to the server, and then
 * raises OnIMMessage for the UI. ResetHandler must run before any other instance member, because
 * it creates the database object, registers the socket handlers and then asks the server for
 * offline messages. Send results that come back over the socket update the stored row, matched by
 * its timestamp. File uploads go through CloudPhoneBLL, and the message row is stored with Status
 * 0 on success or 2 on failure. Static helpers turn Unix timestamps into display text and map file
 * extensions to a label and a message type number.
 */
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using pelriLin.Common;
using pelriLin.tools;
using static pelriLin.tools.CloudPhoneBLL;

namespace pelriLin.Pages.IM.IMClass
{
    public class IMHandler
    {
        /// <summary>
        /// Stays null until ResetHandler runs, and every query and insert method goes through it.
        /// </summary>
        IMDb db;
        /// <summary>
        /// A one-slot gate that makes the read-count-then-replace sequence in
        /// InsertIMFriendData(IMMessageData) run one message at a time. Without it, two messages
        /// from the same username could both read the same old UnreadNumber, and one increment
        /// would be lost.
        /// </summary>
        private readonly SemaphoreSlim friendLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Raised only after an incoming message has been handed to storage and acknowledged to the
        /// server.
        /// </summary>
        public event EventHandler<IMMessage> OnIMMessage;
        /// <summary>
        /// Raised for a chatMsgReturn whose status is "3" and for every applyAddFriend reply.
        /// </summary>
        public event EventHandler<ApiResult<IMMessageReturnData>> OnIMMessageReturnResult;

        public IMHandler()
        {
            
        }
        /// <summary>
        /// Each call builds a new IMDb and registers the socket handlers again, so later queries
        /// use the new database object.
        /// </summary>
        public void ResetHandler()
        {
            db = new IMDb();
            Register();
        }

        private void Register()
        {
            try
            {
                // The eight types registered to OnMessage are stored as received messages. The six
                // registered to OnMessageResult are replies or results, and OnMessageResult sorts
                // them by type.
                VWindow.WebSocket.RegisterMessageEvent("chatMsg", OnMessage);
                VWindow.WebSocket.RegisterMessageEvent("fileMsg", OnMessage);
                VWindow.WebSocket.RegisterMessageEvent("forwardMsg", OnMessage);
                VWindow.WebSocket.RegisterMessageEvent("offLineMsg", OnMessage);
                VWindow.WebSocket.RegisterMessageEvent("starCoinMsg", OnMessage);
                VWindow.WebSocket.RegisterMessageEvent("giveStarNoteMsg", OnMessage);
                VWindow.WebSocket.RegisterMessageEvent("voiceMsg", OnMessage);
                VWindow.WebSocket.RegisterMessageEvent("costomerServiceMsg", OnMessage);
                VWindow.WebSocket.RegisterMessageEvent("chatMsgReturn", OnMessageResult);
                VWindow.WebSocket.RegisterMessageEvent("forwardMsgReturn", OnMessageResult);
                VWindow.WebSocket.RegisterMessageEvent("imUploadResult", OnMessageResult);
                VWindow.WebSocket.RegisterMessageEvent("imDownloadResult", OnMessageResult);
                VWindow.WebSocket.RegisterMessageEvent("applyAddFriend", OnMessageResult);
                VWindow.WebSocket.RegisterMessageEvent("applyFriend", OnMessageResult);

                // Sent only after the handlers are registered, so the server's offLineMsg reply
                // already has a handler to reach.
                IMOffLineMsg();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 发送主动获取离线消息请求。
        /// </summary>
        public static void IMOffLineMsg()
        {
            // The server's answer comes back as an offLineMsg event and is handled by OnMessage
            // like any other incoming message.
            VWindow.WebSocket.Send(new { type = "im", im = "offLineMsg" }.Json());
        }

        private void OnMessage(string data)
        {
            try
            {
                IMMessage msg = data.Json<IMMessage>();
                // An offLineMsg reply with status 1 is dropped here, so nothing is stored or
                // acknowledged for it.
                if (msg.type == "offLineMsg" && msg.status == 1)
                {
                    return;
                }
                IMMessageData msgData = msg.data;
                // The "N" format gives 32 hex digits with no dashes. This uid is the local key
                // that DeleteIMMessage(string) removes a single row by.
                string uid = Guid.NewGuid().ToString("N");
                // SendOrReceive 1 marks the row as received, and Status starts at 0.
                msgData.SendOrReceive = 1;
                msgData.Status = 0;
                msgData.uid = uid;

                // A sender with friendType 1 and a blank name gets a fixed display name, so the
                // friend list row is not left blank.
                if (msgData.friendType == 1 && string.IsNullOrWhiteSpace( msgData.surfaceName))
                {
                    msgData.surfaceName = "官方客服";
                }
                // Both inserts are async void and are not awaited, so the acknowledgement and
                // OnIMMessage can go out before the rows are written.
                this.InsertIMMessageData(msgData);
                this.InsertIMFriendData(msgData);
                // Customer-service messages are acknowledged with their own reply type. Both
                // replies carry the server's message id.
                if (msg.type == "costomerServiceMsg")
                {
                    VWindow.WebSocket.Send(new { type = "im", im = "costomerServiceReplyMsg", data = msgData.id }.Json());
                }
                else
                {
                    VWindow.WebSocket.Send(new { type = "im", im = "replyMsg", data = msgData.id }.Json());
                }

                this.OnIMMessage?.Invoke(this, msg);
            }
            catch (Exception ex)
            {
                // If anything above throws, the error is logged, and no acknowledgement is sent
                // when the failure comes before Send.
                VLoggin.Log(ex);
            }
        }
        /// <summary>
        /// Status is compared as a string. imUploadResult and imDownloadResult match none of the
        /// branches, so they are parsed and then do nothing here.
        /// </summary>
        private async void OnMessageResult(string data)
        {
            try
            {
                ApiResult<IMMessageReturnData> msg = data.Json<ApiResult<IMMessageReturnData>>();
                if (msg.type == "chatMsgReturn")
                {
                    // Status "0" writes the status and server id into the local row. Status "3" is
                    // passed to subscribers, and any other status is ignored.
                    if (msg.status == "0")
                    {
                        // The row is found by timestamp, which InsertIMMessageData set from ctime
                        // or createTime when the message was stored.
                        await this.UpdateNativeMessage(msg.data.timestamp.ToString(), msg.status, msg.data.id.ToString());
                    }
                    else if (msg.status == "3")
                    {
                        this.OnIMMessageReturnResult?.Invoke(this, msg);
                    }

                }
                else if (msg.type == "applyFriend")
                {
                    // The raw text is parsed again as an IMMessage, so a friend application is
                    // stored, added to the friend list and acknowledged like a chat message.
                    this.OnMessage(data);
                }
                else if (msg.type == "applyAddFriend")
                {
                    this.OnIMMessageReturnResult?.Invoke(this, msg);
                }
                else if (msg.type == "forwardMsgReturn" && msg.status == "0")
                {
                    await this.UpdateNativeMessage(msg.data.timestamp.ToString(), msg.status, msg.data.id.ToString());
                }
            }
            catch (Exception ex)
            {
                VLoggin.Log(ex);
            }
        }

        /// <summary>
        /// Upserts the friend row for the message's username under friendLock. The unread count is
        /// read as the stored value plus one, so a stored 4 becomes 5. When no row exists, the
        /// count is set to 1 and the new object becomes the row; otherwise the fields are merged
        /// with ToEntityByCopy before writing.
        /// </summary>
        public async void InsertIMFriendData(IMMessageData msgData)
        {
            await friendLock.WaitAsync();
            try
            {
                string vals = "", cols = "";
                IMFriendData fd = new IMFriendData
                {
                    friendType = msgData.friendType,
                    remarkName = msgData.remarkName,
                    createUserId = msgData.createUserId ?? 0,
                    groupId = msgData.groupId ?? 0,
                    content = msgData.content,
                    ctime = msgData.createTime,
                    headImgUrl = msgData.headImgUrl,
                    surfaceName = msgData.surfaceName,
                    Username = msgData.username,
                };
                fd.UnreadNumber = await db.ExecuteScalar<int>("select UnreadNumber+1 from IMFriend where username='" + msgData.username?.Replace("'", "''") + "'");

                IMFriendData fdOld = await db.ExecuteReader<IMFriendData>("select * from IMFriend where username='" + msgData.username?.Replace("'", "''") + "'");
                if (fdOld == null)
                {
                    fd.UnreadNumber = 1;
                    fdOld = fd;
                }
                else
                {
                    fdOld.ToEntityByCopy(fd);
                }

                // Builds the column and value lists from every public property of the runtime
                // type. Each value is written as quoted text with single quotes doubled, so O'Neil
                // becomes 'O''Neil', and a null is written as an empty string.
                foreach (System.Reflection.PropertyInfo pi in fdOld.GetType().GetProperties())
                {
                    object obj2 = pi.GetValue(fdOld, null);
                    cols += "," + pi.Name;
                    vals += ",'" + (obj2 == null ? "" : obj2.ToString().Replace("'", "''")) + "'";
                }
                // Substring(1) drops the leading comma. REPLACE INTO inserts the row, or replaces
                // an existing row that conflicts on a unique key.
                await db.ExecuteNonQuery("replace into IMFriend(" + cols.Substring(1) + ") values(" + vals.Substring(1) + ")");
            }
            catch (Exception ex)
            {
                VLoggin.Log(ex);
            }
            finally
            {
                // Released in finally, so a failed query still frees the gate for the next
                // message.
                friendLock.Release();
            }
        }

        /// <summary>
        /// Same merge-and-replace as the message overload, but it leaves the unread count alone and
        /// does not take friendLock. It can therefore interleave with message-driven updates for
        /// the same username.
        /// </summary>
        public async void InsertIMFriendData(IMFriendData fd)
        {
            IMFriendData fdOld = await db.ExecuteReader<IMFriendData>("select * from IMFriend where username='" + fd.Username?.Replace("'", "''") + "'");
            if (fdOld == null)
            {
                fdOld = fd;
            }
            else
            {
                fdOld.ToEntityByCopy(fd);
            }

            string vals = "", cols = "";
            foreach (System.Reflection.PropertyInfo pi in fdOld.GetType().GetProperties())
            {
                object obj2 = pi.GetValue(fdOld, null);
                cols += "," + pi.Name;
                vals += ",'" + (obj2 == null ? "" : obj2.ToString().Replace("'", "''")) + "'";
            }
            await db.ExecuteNonQuery("replace into IMFriend(" + cols.Substring(1) + ") values(" + vals.Substring(1) + ")");
        }

        /// <summary>
        /// Writes every public property of the message as one IMMessage row, replacing a row that
        /// conflicts on a unique key.
        /// </summary>
        public async void InsertIMMessageData(IMMessageData msgData)
        {
            try
            {
                // The timestamp is taken from ctime unless ctime is blank or "0", then from
                // createTime, and is otherwise left as it was. For example, with ctime "0" and
                // createTime "12345", timestamp becomes "12345".
                if (!string.IsNullOrWhiteSpace(msgData.ctime) && msgData.ctime != "0")
                {
                    msgData.timestamp = msgData.ctime;
                }
                else if (!string.IsNullOrWhiteSpace(msgData.createTime))
                {
                    msgData.timestamp = msgData.createTime;
                }

                string vals = "", cols = "";
                foreach (System.Reflection.PropertyInfo pi in msgData.GetType().GetProperties())
                {
                    object obj2 = pi.GetValue(msgData, null);
                    cols += "," + pi.Name;

                    // An IMCustomerContent value is stored as JSON text so it can be read back as
                    // an object. Every other type is stored through ToString.
                    if (pi.PropertyType == typeof(IMCustomerContent) && obj2 != null)
                    {
                        vals += ",'" + obj2.Json().Replace("'", "''") + "'";
                    }
                    else
                    {
                        vals += ",'" + (obj2 == null ? "" : obj2.ToString().Replace("'", "''")) + "'";
                    }
                }
                await db.ExecuteNonQuery("replace into IMMessage(" + cols.Substring(1) + ") values(" + vals.Substring(1) + ")");
            }
            catch (Exception ex)
            {
                VLoggin.Log(ex);
            }
        }


        public async ValueTask<List<IMMessageData>> FindNativeMessageList(string groupid)
        {
            // Returns every stored message of one conversation. The query sets no sort order.
            return await db.ExecuteReaderList<IMMessageData>("select * from IMMessage where groupid='" + groupid?.Replace("'", "''") + "'");
        }
        public async ValueTask<List<IMMessageData>> FindNativeMessageList(string groupid, int start, int end)
        {
            // start and end are row offsets, and end minus start is the page size. For example,
            // start 20 and end 40 give limit 20,20: the 20 newest rows are skipped and the next 20
            // are returned, newest first.
            return await db.ExecuteReaderList<IMMessageData>(string.Format("SELECT * FROM [IMMessage] where groupid='{0}' order by createtime desc limit {1},{2}", groupid?.Replace("'", "''"), start, end - start));
        }

        /// <summary>
        /// 搜索消息列表。
        /// </summary>
        /// <param name="content">搜索的单词</param>
        /// <returns></returns>
        public async ValueTask<List<IMFriendData2>> FindNativeMessageByContent(string content)
        {
            // One row per conversation whose messages contain the word. MessageCount is text: the
            // match count joined to a fixed suffix. The filter is on the joined message table, so
            // friends with no matching message are left out.
            return await db.ExecuteReaderList<IMFriendData2>(@"SELECT a.surfaceName, a.headImgUrl, a.groupid,a.username,b.createUserId, count(1)||'条相关聊天记录' MessageCount FROM[IMFriend] a
                                                                LEFT OUTER JOIN[IMMessage] b on b.groupid = a.groupid
                                                                where b.content like '%" + content?.Replace("'", "''") + @"%'
                                                                group by a.groupid");
        }
        public async ValueTask<List<IMFriendData>> FindNativeFriendList()
        {
            return await db.ExecuteReaderList<IMFriendData>("select * from IMFriend");
        }

        public async ValueTask<IMMessageData> FindNativeMessageData(string timestamp)
        {
            // Looks in both columns, because a stored timestamp may have come from either ctime or
            // createTime.
            return await db.ExecuteReader< IMMessageData>("select * from IMMessage where timestamp='" + timestamp?.Replace("'", "''") + "' or createTime='"+ timestamp?.Replace("'", "''") + "'");
        }

        public async ValueTask<List<IMFriendData>> UpdateNativeMessage(string timestamp, string status, string id)
        {
            // Sets status and the server id on the row whose timestamp matches. OnMessageResult
            // calls this when a send succeeds.
            return await db.ExecuteReaderList<IMFriendData>("update IMMessage set status='" + status?.Replace("'", "''") + "',id='" + id?.Replace("'", "''") + "' where timestamp='" + timestamp?.Replace("'", "''") + "'");
        }
        public async ValueTask<List<IMFriendData>> UpdateNativeMessageRecordId(int id, int recordId)
        {
            // The id is compared as quoted text, because OnMessageResult stores the id through a
            // string.
            return await db.ExecuteReaderList<IMFriendData>($"update IMMessage set recordId={recordId} where id='{id}'");
        }
        /// <summary>
        /// Removes every message of a conversation, while the string overload removes one message
        /// by its local uid.
        /// </summary>
        public async ValueTask<int> DeleteIMMessage(int groupid)
        {
            return await this.db.ExecuteNonQuery($"delete from IMMessage where groupId='{groupid}'");
        }
        public async ValueTask<int> DeleteIMMessage(string uid)
        {
            return await this.db.ExecuteNonQuery($"delete from IMMessage where uid='{uid?.Replace("'", "''")}'");
        }

        public async ValueTask<int> DeleteIMFriend(string username)
        {
            return await this.db.ExecuteNonQuery($"delete from IMFriend where username='{username?.Replace("'", "''")}'");
        }

        public async ValueTask<bool> IsIMFriend(string username)
        {
            // True when at least one IMFriend row has this username.
            return await this.db.ExecuteScalar<int>($"select count(username) from IMFriend where username='{username?.Replace("'", "''")}'") > 0;
        }

        public async ValueTask<int> UpdateIMFriendName(string name, string groupId)
        {
            // name must not be null, because Replace is called on it without a null check. The
            // groupId value is matched against the username column.
            return await this.db.ExecuteNonQuery("update IMFriend set remarkName='" + name.Replace("'", "''") + "' where username = '" + groupId?.Replace("'", "''") + "'");
        }

        /// <summary>
        /// 上传文件.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public async Task UploadFile(IMMessageData data)
        {
            // Takes one of two paths. If filepath exists on disk, the file is sent with SendFile
            // and its returned id is registered with UploadLocalIM. Otherwise the path goes
            // through CloudDiskFileSend. groupId must have a value on both paths, since .Value is
            // read. Any failure stores the message with Status 2.
            localwenJian file = null;
            if (System.IO.File.Exists(data.filepath))
            {
                var upResult = await CloudPhoneBLL.SendFile(data.filepath);
                // Code 0 means the send succeeded, and upResult.data holds the file id, converted
                // to a long for UploadLocalIM.
                if (upResult != null && upResult.code == 0)
                {
                    file = await CloudPhoneBLL.UploadLocalIM(data.groupId.Value, DataExtend.ToInt64(upResult.data));

                    if (file != null)
                    {
                        // Server-assigned times, file details and the message id replace the local
                        // values before the row is stored. Only this path records fileId.
                        data.ctime = file.ctime.ToString();
                        if (file.createTime.HasValue)
                        {
                            data.createTime = file.createTime.ToString();
                        }

                        data.fileCompany = file.fileCompany;
                        data.fileName = file.fileName;
                        data.fileSize = file.fileSize;
                        data.fileTime = file.fileTime;
                        data.fileUrl = file.fileUrl;
                        data.id = file.msgId;
                        data.msgType = file.msgType;
                        data.thumbnail = file.thumbnail;
                        data.videoTime = file.videoTime.ToString();
                        data.fileId = upResult.data;
                        data.Status = 0;

                        this.InsertIMMessageData(data);
                    }
                    else
                    {
                        data.Status = 2;
                        this.InsertIMMessageData(data);
                    }
                }
                else
                {
                    data.Status = 2;
                    this.InsertIMMessageData(data);
                }
            }
            else
            {
                // The password-derived value and both network addresses are each AES-encrypted in
                // ECB mode with PKCS7 padding before being passed along.
                var result = await CloudPhoneBLL.CloudDiskFileSend(data.filepath, VAES.AesEncrypt("SZX" + VContext.User.password2 + "szx", "<AES_KEY>", null, System.Security.Cryptography.CipherMode.ECB, System.Security.Cryptography.PaddingMode.PKCS7),
                                     VAES.AesEncrypt(VContext.User.nextLocalNetworkIp ?? "", "<AES_KEY>", null, System.Security.Cryptography.CipherMode.ECB, System.Security.Cryptography.PaddingMode.PKCS7),
                                     VAES.AesEncrypt(VContext.User.nextCloudIp ?? "", "<AES_KEY>", null, System.Security.Cryptography.CipherMode.ECB, System.Security.Cryptography.PaddingMode.PKCS7));

                // Here status 0 marks success, and result.data goes to UploadLocalIM directly.
                if (result != null && result.status == 0)
                {
                    file = await CloudPhoneBLL.UploadLocalIM(data.groupId.Value, result.data);
                }
                else
                {
                    file = null;
                }
                if (file != null)
                {
                    data.ctime = file.ctime.ToString();
                    if (file.createTime.HasValue)
                    {
                        data.createTime = file.createTime.ToString();
                    }

                    data.fileCompany = file.fileCompany;
                    data.fileName = file.fileName;
                    data.fileSize = file.fileSize;
                    data.fileTime = file.fileTime;
                    data.fileUrl = file.fileUrl;
                    data.id = file.msgId;
                    data.msgType = file.msgType;
                    data.thumbnail = file.thumbnail;
                    data.videoTime = file.videoTime.ToString();
                    data.Status = 0;

                    this.InsertIMMessageData(data);
                }
                else
                {
                    data.Status = 2;
                    this.InsertIMMessageData(data);
                }
            }
        }

        /// <summary>
        /// 获取时间戳
        /// </summary>
        /// <returns></returns>
        public static string GetTimeStamp()
        {
            // Whole milliseconds since the Unix epoch in UTC, so 1.5 seconds after the epoch gives
            // "1500".
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return Convert.ToInt64(ts.TotalMilliseconds).ToString();
        }
        //时间戳转为C#格式时间
        public static string GetTime(string timeStamp)
        {
            var now = DateTime.Now;
            var format = "yyyy/MM/dd";
            DateTime dtStart = DateTime.SpecifyKind(GetDateTime(timeStamp), DateTimeKind.Utc).ToLocalTime();
            var ts2 = now.Date - dtStart.Date;

            if (ts2.TotalDays == 1)
                return "昨日";
            else if (ts2.TotalDays > 1)
                return dtStart.ToString(format);
            else
                return dtStart.Hour.ToString("00") + ":" + dtStart.Minute.ToString("00");

        }
        public static string GetTime3(string timeStamp)
        {
            var now = DateTime.Now;
            var format = "yyyy/MM/dd";
            // Length is read before the null test, so a null timeStamp throws. Only the first 10
            // digits are kept as seconds, so "1700000000123" becomes "1700000000".
            if (timeStamp.Length > 10 && timeStamp != null)
            {
                timeStamp = timeStamp.Substring(0, 10);
            }
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0));
            // Appending seven zeros turns seconds into ticks, since one second is 10,000,000
            // ticks.
            long lTime = long.Parse(timeStamp + "0000000");
            TimeSpan toNow = new TimeSpan(lTime);
            DateTime dtResult = dtStart.Add(toNow);

            // When all four parts are zero, the gap is under one second in either direction, and
            // that gives the just-now label. Yesterday or earlier shows the date, and anything
            // else shows HH:mm.
            var ts = now - dtResult;
            var ts2 = now.Date - dtResult.Date;

            if (ts.Days == 0 && ts.Hours == 0 && ts.Minutes == 0 && ts.Seconds == 0)
                return "刚刚";
            else if (ts2.TotalDays >= 1)
                return dtResult.ToString(format);
            else
                return dtResult.Hour.ToString("00") + ":" + dtResult.Minute.ToString("00");

        }
        /// <summary>
        /// Same conversion as GetTime3, but with a separate yesterday label, and both labels have a
        /// space between their characters.
        /// </summary>
        public static string GetTime2(string timeStamp)
        {
            var now = DateTime.Now;
            var format = "yyyy/MM/dd";
            if (timeStamp.Length > 10 && timeStamp != null)
            {
                timeStamp = timeStamp.Substring(0, 10);
            }
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0));
            long lTime = long.Parse(timeStamp + "0000000");
            TimeSpan toNow = new TimeSpan(lTime);
            DateTime dtResult = dtStart.Add(toNow);

            var ts = now - dtResult;
            var ts2 = now.Date - dtResult.Date;

            if (ts.Days == 0 && ts.Hours == 0 && ts.Minutes == 0 && ts.Seconds == 0)
                return "刚 刚";
            else if (ts2.TotalDays == 1)
                return "昨 日";
            else if (ts2.TotalDays > 1)
                return dtResult.ToString(format);
            else
                return dtResult.Hour.ToString("00") + ":" + dtResult.Minute.ToString("00");

        }
        /// <summary>
        /// 时间戳转C#格式时间
        /// </summary>
        /// <param name="timeStamp">Unix时间戳格式</param>
        /// <returns>C#格式时间</returns>
        public static DateTime GetDateTime(string timeStamp)
        {
            long lTime = long.Parse(timeStamp);
            return new DateTime(1970, 1, 1, 0, 0, 0, 0).AddMilliseconds(lTime);
        }

        public static DateTime GetDateTime2(string timeStamp)
        {
            // Reads seconds from the first 10 digits and returns local time, like GetTime2 and
            // GetTime3. A null timeStamp throws on the Length check.
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0));
            if (timeStamp.Length > 10 && timeStamp != null)
            {
                timeStamp = timeStamp.Substring(0, 10);
            }
            long lTime = long.Parse(timeStamp + "0000000");
            TimeSpan toNow = new TimeSpan(lTime);
            return dtStart.Add(toNow);
        }


        /// <summary>
        /// 获得文件类型
        /// </summary>
        /// <param name="ext"></param>
        /// <returns></returns>
        public static (string, int)? GetMsgType(string ext)
        {
            // The match is exact and case-sensitive, so ".JPG" falls to the default of ("[文件]",
            // 2). Audio shares type 6 with documents, and GIF alone gets 7. Every branch returns a
            // value, so the result is never null.
            switch (ext)
            {
                case ".txt":
                    return ("[文件]", 6);
                case ".doc":
                    return ("[文件]", 6);
                case ".docx":
                    return ("[文件]", 6);
                case ".xls":
                    return ("[文件]", 6);
                case ".xlsx":
                    return ("[文件]", 6);
                case ".ppt":
                    return ("[文件]", 6);
                case ".pptx":
                    return ("[文件]", 6);
                case ".pdf":
                    return ("[文件]", 6);
                case ".mp4":
                    return ("[视频]", 5);
                case ".flv":
                    return ("[视频]", 5);
                case ".avi":
                    return ("[视频]", 5);
                case ".rm":
                    return ("[视频]", 5);
                case ".rmvb":
                    return ("[视频]", 5);
                case ".mpeg":
                    return ("[视频]", 5);
                case ".asf":
                    return ("[视频]", 5);
                case ".mpg":
                    return ("[视频]", 5);
                case ".dat":
                    return ("[视频]", 5);
                case ".3gp":
                    return ("[视频]", 5);
                case ".mov":
                    return ("[视频]", 5);

                case ".jpg":
                    return ("[图片]", 3);
                case ".png":
                    return ("[图片]", 3);
                case ".bmp":
                    return ("[图片]", 3);
                case ".jpeg":
                    return ("[图片]", 3);
                case ".ico":
                    return ("[图片]", 3);
                case ".gif":
                    return ("[GIF]", 7);

                case ".mp3":
                    return ("[音频]", 6);
                case ".wma":
                    return ("[音频]", 6);
                case ".midi":
                    return ("[音频]", 6);
                case ".wav":
                    return ("[音频]", 6);
                case ".cda":
                    return ("[音频]", 6);
                default:
                    return ("[文件]", 2);
            }
        }
    }
}
