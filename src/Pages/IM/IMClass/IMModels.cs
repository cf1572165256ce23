/*
 * Data shapes for chat. IMMessageData and IMFriendData map to the local IMMessage and IMFriend
 * tables through their TableName and PrimaryKey attributes. IMMessage wraps a pushed message
 * around an IMMessageData, and IMMessageReturnData holds the id and timestamp sent back after a
 * send. IMFriendData2 and IMFriendInfo carry search and server results together with client-side
 * display fields such as HeadImage.
 */
using System.Windows.Media;
using pelriLin.Common;

namespace pelriLin.Pages.IM.IMClass
{
    /// <summary>
    /// 聊天消息（本地表 IMMessage 的一行，也是推送消息的 data）；属性顺序即列顺序
    /// </summary>
    [TableName("IMMessage")]
    [PrimaryKey("uid")]
    public class IMMessageData
    {
        /// <summary>
        /// 0 发送，1 接收
        /// </summary>
        public int SendOrReceive { get; set; }
        /// <summary>
        /// 0 成功，1 上传中，2 失败
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// uid is the key, marked on both the class and the property; the server id below is
        /// nullable, so a row can exist with no id.
        /// </summary>
        [PrimaryKey("uid")]
        public string uid { get; set; }
        /// <summary>
        /// Nullable, unlike the string uid key.
        /// </summary>
        public int? id { get; set; }
        public int? groupId { get; set; }
        public int? createUserId { get; set; }
        /// <summary>
        /// 1 客服
        /// </summary>
        public int friendType { get; set; }
        /// <summary>
        /// type is a string while msgType is a nullable int; they are separate fields.
        /// </summary>
        public string type { get; set; }
        public int? msgType { get; set; }
        public int? fileType { get; set; }
        public string content { get; set; }
        public string surfaceName { get; set; }
        public string remarkName { get; set; }
        public string username { get; set; }
        public string headImgUrl { get; set; }
        public string createTime { get; set; }
        /// <summary>
        /// createTime, ctime and timestamp are all stored as plain strings; nothing here parses
        /// them.
        /// </summary>
        public string ctime { get; set; }
        public string timestamp { get; set; }
        public string fileName { get; set; }
        public string fileUrl { get; set; }
        public string fileCompany { get; set; }
        public string fileSize { get; set; }
        public string fileTime { get; set; }
        public string thumbnail { get; set; }
        public string videoTime { get; set; }
        public string filepath { get; set; }
        public string coinsNum { get; set; }
        public string fileId { get; set; }
        public int recordId { get; set; }
        /// <summary>
        /// A nested object, unlike the scalar values in the other columns.
        /// </summary>
        public IMCustomerContent customerContent { get; set; }
    }

    /// <summary>
    /// 客服消息内容
    /// </summary>
    public class IMCustomerContent
    {
        public string title { get; set; }
        public string messageDescribe { get; set; }
        public string messageBody { get; set; }
    }

    /// <summary>
    /// 推送的聊天消息
    /// </summary>
    public class IMMessage
    {
        public string type { get; set; }
        public int status { get; set; }
        /// <summary>
        /// Reuses the table row type, so a pushed message's data has the same shape as a stored
        /// message.
        /// </summary>
        public IMMessageData data { get; set; }
    }

    /// <summary>
    /// 发送消息后的回执
    /// </summary>
    public class IMMessageReturnData
    {
        public int? id { get; set; }
        public string timestamp { get; set; }
    }

    /// <summary>
    /// 聊天好友（本地表 IMFriend 的一行）；属性顺序即列顺序
    /// </summary>
    [TableName("IMFriend")]
    [PrimaryKey("Username")]
    public class IMFriendData
    {
        /// <summary>
        /// Keyed by Username, so the table holds one row per username.
        /// </summary>
        [PrimaryKey("Username")]
        public string Username { get; set; }
        public int createUserId { get; set; }
        public int groupId { get; set; }
        public string content { get; set; }
        public string ctime { get; set; }
        public string surfaceName { get; set; }
        public string remarkName { get; set; }
        public string headImgUrl { get; set; }
        /// <summary>
        /// An int here, while the conversation entry control keeps its unread count as a string.
        /// </summary>
        public int UnreadNumber { get; set; }
        public int friendType { get; set; }
    }

    /// <summary>
    /// 按内容搜索到的聊天记录
    /// </summary>
    public class IMFriendData2
    {
        public string surfaceName { get; set; }
        public string headImgUrl { get; set; }
        public int groupId { get; set; }
        public string Username { get; set; }
        public int createUserId { get; set; }
        /// <summary>
        /// Held as a string, not a number.
        /// </summary>
        public string MessageCount { get; set; }
        public string remarkName { get; set; }
        /// <summary>
        /// An image, not a value from the query; it must be filled in on the client.
        /// </summary>
        public ImageSource HeadImage { get; set; }
    }

    /// <summary>
    /// 服务器返回的好友信息
    /// </summary>
    public class IMFriendInfo
    {
        public int? id { get; set; }
        public int userId { get; set; }
        /// <summary>
        /// Nullable: IMForwardMessageSelector compares it with an int GroupId, and a null groupId
        /// never equals it, so such friends stay in that list.
        /// </summary>
        public int? groupId { get; set; }
        public string username { get; set; }
        public string surfaceName { get; set; }
        public string remarkName { get; set; }
        public string headImgUrl { get; set; }
        public string phoneNumber { get; set; }
        public string sex { get; set; }
        public string workAddr { get; set; }
        public string education { get; set; }
        public string job { get; set; }
        public string applyContent { get; set; }
        public string status { get; set; }
        public string friendUsername { get; set; }
        public string friendHeadImgUrl { get; set; }
        public bool whetherFriend { get; set; }
        /// <summary>
        /// HeadImage and NewName are filled on the client; IMForwardMessageSelector sets NewName to
        /// the remark name, or the surface name when the remark is blank.
        /// </summary>
        public ImageSource HeadImage { get; set; }
        public string BeforeName { get; set; }
        public string KeywordName { get; set; }
        public string AfterName { get; set; }
        public string NewName { get; set; }
        public string GroupType { get; set; }
        public int GroupIndex { get; set; }
    }
}
