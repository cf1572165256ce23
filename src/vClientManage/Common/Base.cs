/*
 * Plain property bags for the server's replies, each holding the shared status, msg and data
 * fields. Several classes also carry the fields of one payload item beside that envelope, so the
 * same type can take either the whole reply or a single item. IMWindow_Loaded reads
 * findMsgCountAndNewFriendCount: status 0 counts as success there, and applyCount drives the
 * pending-request badge.
 */
namespace vClientManage.Common
{
    /// <summary>
    /// Envelope fields and the fields of one friend entry share this class, so one type can take
    /// either shape of reply.
    /// </summary>
    public class addFriend
    {
        public int status { get; set; }
        public string msg { get; set; }
        /// <summary>
        /// Typed as object so that any payload shape, whether an object, an array or a number, can
        /// be held without a matching class.
        /// </summary>
        public object data { get; set; }



        public string surfaceName { get; set; }
        public string headImgUrl { get; set; }
        public string myHeadImgUrl { get; set; }
        public int userId { get; set; }
        public int friendId { get; set; }
        public string username { get; set; }
        public string friendUserName { get; set; }
        public int groupId { get; set; }
        public string content { get; set; }
    }
    public class sendStarCoins
    {
        public int status { get; set; }
        public string msg { get; set; }
        public object data { get; set; }

        /// <summary>
        /// The coin amount is kept as a string, so callers must parse it before doing any
        /// arithmetic.
        /// </summary>
        public string coinsNum { get; set; }
        public string content { get; set; }
        public int id { get; set; }
        public int msgType { get; set; }
    }
    public class applyAddFriend
    {
        public int status { get; set; }
        public string msg { get; set; }
    }
    /// <summary>
    /// 同意朋友申请
    /// </summary>
    public class agreeFriendApply
    {
        public int status { get; set; }
        public string msg { get; set; }
        public object data { get; set; }



        public int userId { get; set; }
        public int friendId { get; set; }
        public string username { get; set; }
        public string friendUsername { get; set; }
        public int groupId { get; set; }
        public string surfaceName { get; set; }
        public string myHeadImgUrl { get; set; }
        public string friendHeadImgUrl { get; set; }
        public string content { get; set; }
    }
    public class delMsgByIds
    {
        public int status { get; set; }
        public string msg { get; set; }
    }

    public class findWhetherFriend
    {
        public int status { get; set; }
        public string msg { get; set; }
    }

    public class uploadLocal
    {
        public int status { get; set; }
        public string msg { get; set; }
        public object data { get; set; }



        public int msgId { get; set; }
        public int msgType { get; set; }
        public long ctime { get; set; }
        public string fileUrl { get; set; }
        public int thumbnail { get; set; }
        public int videoTime { get; set; }
        public float fileSize { get; set; }
        public string fileCompany { get; set; }
    }
    public class downloadLocalFile
    {
        public int status { get; set; }
        public string msg { get; set; }
    }
    public class cloudFileUpload
    {
        public int status { get; set; }
        public string msg { get; set; }
        /// <summary>
        /// Unlike the object-typed data elsewhere, this reply's data is a plain integer and the one
        /// below is a string, so a payload of any other shape will not fit these fields.
        /// </summary>
        public int data { get; set; }
    }
    public class saveFileReachCloud
    {
        public int status { get; set; }
        public string msg { get; set; }
        public string data { get; set; }
    }
    public class oneKeyRead
    {
        public int status { get; set; }
        public string msg { get; set; }
    }

    public class findMsgCountAndNewFriendCount
    {
        public int status { get; set; }
        public string msg { get; set; }
        public object data { get; set; }


        /// <summary>
        /// When applyCount is above zero, IMWindow_Loaded shows the badge with this number, for
        /// example 3; at zero or below, the badge stays hidden.
        /// </summary>
        public int unReadCount { get; set; }
        public int applyCount { get; set; }
    }
    public class selectFriendListByName
    {
        public int status { get; set; }
        public string msg { get; set; }
        public object data { get; set; }

        /// <summary>
        /// Fields of one matched friend, set beside the envelope; groupId is an int here, as in
        /// addFriend and agreeFriendApply.
        /// </summary>
        public int userId { get; set; }
        public string surfaceName { get; set; }
        public string headImgUrl { get; set; }
        public string phoneNumber { get; set; }
        public string username { get; set; }
        public int groupId { get; set; }
    }
    public class getImPromoteUrl
    {
        public int status { get; set; }
        public string msg { get; set; }
        public object data { get; set; }

        public string imgUrl { get; set; }
        public string url { get; set; }
        public string title { get; set; }
        public string content { get; set; }
    }
    public class updateRemark
    {
        public int status { get; set; }
        public string msg { get; set; }
    }
}
