/*
 * Wraps the chat endpoints for friends, messages and chat files, all sent with
 * AuthorizationHeader. Replies are read in one of three ways. ImData keeps only data on success,
 * ImReply keeps the whole reply with an object-valued data merged in, and some methods read the
 * raw reply with Json. Callers then judge success by null, by a status field, or by a numeric
 * code. For files, the id carried in the reply from SendFile is the value UploadLocalIM takes as
 * fileId to post the file into a conversation.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using pelriLin.Pages.IM;
using vClientManage.Common;

namespace pelriLin.tools
{
    /// <summary>
    /// 聊天：好友、消息、聊天文件
    /// </summary>
    public static partial class CloudPhoneBLL
    {
        /// <summary>
        /// 把回复读成 T；data 是对象时其字段也并入 T（这些回复类同时带有外层与 data 的字段）
        /// </summary>
        private static T ImReply<T>(string json) where T : class
        {
            // Blank input returns null before parsing. JObject.Parse throws on text that is not a
            // JSON object, and that exception is not caught here.
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }
            var jo = JObject.Parse(json);
            // Fills T from the top-level fields first.
            var result = jo.ToObject<T>();
            // Only an object-valued data is merged; an array, null or scalar data leaves the
            // top-level values as they are.
            if (jo["data"] is JObject data)
            {
                // Fields in data overwrite same-named top-level ones, so
                // {"status":0,"data":{"status":3}} yields status 3.
                JsonConvert.PopulateObject(data.ToString(), result);
            }
            return result;
        }

        /// <summary>
        /// 回复成功时读出 data，否则 default
        /// </summary>
        private static T ImData<T>(string json)
        {
            // A failed reply and an unreadable one both give default(T), which is null for
            // reference types. A null result therefore cannot tell a failed call apart from an
            // absent data.
            var res = json.Json<ApiResult<T>>();
            return res != null && res.IsSuccess ? res.data : default(T);
        }

        #region 好友
        /// <summary>
        /// 按名称查找好友；失败为 null
        /// </summary>
        public static async Task<selectFriendListByName[]> SelectFriendListByName(string name)
        {
            // A null name is sent as an empty value. Escaping keeps spaces or '&' inside the one
            // query field.
            return ImData<selectFriendListByName[]>(await Http.GetAsync(ApiUri.selectFriendListByName + "?name=" + Uri.EscapeDataString(name ?? ""), "application/json", VContext.AuthorizationHeader));
        }

        /// <summary>
        /// 是否好友：0 是，3 不是，3001 已不在对方列表，500 网络异常
        /// </summary>
        public static async Task<int> FindWhetherFriend(string username)
        {
            try
            {
                var res = ImReply<findWhetherFriend>(await Http.GetAsync(ApiUri.findWhetherFriend + "?username=" + Uri.EscapeDataString(username ?? ""), "application/json", VContext.AuthorizationHeader));
                // A blank body maps to 500, the same code used for a network failure.
                return res == null ? 500 : res.status;
            }
            catch (pelriLin.Common.LogoutException)
            {
                // Logout is rethrown so it propagates to the caller instead of being turned into
                // 500.
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception, including unreadable JSON raised inside ImReply, is logged
                // and reported as 500.
                VLoggin.Log(ex);
                return 500;
            }
        }

        /// <summary>
        /// 按手机号找用户；没有为 null
        /// </summary>
        public static async Task<BaseListResponseF<BaseIMF>> SearchFriend(string phoneNumber)
        {
            // The body is {"phoneNumber": ...}; the user list is taken from data only on success.
            return ImData<BaseListResponseF<BaseIMF>>(await Http.PostAsync(ApiUri.findFriendByPhone, new { phoneNumber }.ToJson(), "application/json", 10000, VContext.AuthorizationHeader));
        }

        public static async Task<addFriend> AddFriend(int userId)
        {
            // The whole reply is returned, or null when the body is blank, and the caller reads
            // its fields.
            return ImReply<addFriend>(await Http.GetAsync(ApiUri.addFriend + "?userId=" + userId, "application/json", VContext.AuthorizationHeader));
        }

        /// <summary>
        /// 发送好友申请，返回 status（0 成功）
        /// </summary>
        public static async Task<int> ApplyAddFriend(int userId, string content)
        {
            // -1 stands for "no reply" and is kept apart from any status the server sends.
            var res = ImReply<applyAddFriend>(await Http.PostAsync(ApiUri.applyAddFriend, new { userId, content }.ToJson(), "application/json", 10000, VContext.AuthorizationHeader));
            return res == null ? -1 : res.status;
        }

        public static async Task<bool> UpdateRemark(string remarkName, string groupId)
        {
            // Success means a readable reply with status 0. Because ImReply merges data, a status
            // inside an object-valued data overrides the outer one.
            var res = ImReply<updateRemark>(await Http.PostAsync(ApiUri.updateRemark, new { remarkName, groupId }.ToJson(), "application/json", 10000, VContext.AuthorizationHeader));
            return res != null && res.status == 0;
        }

        /// <summary>
        /// 删除一条新朋友申请记录
        /// </summary>
        public static async Task<bool> DelFriendRecode(int id)
        {
            // Reads the reply as delMsgByIds, the same type used by DelMsgByIds and
            // DelFriendRecodeById; only status 0 counts as success.
            var res = ImReply<delMsgByIds>(await Http.PostAsync(ApiUri.delFriendRecode, new { id }.ToJson(), "application/json", 10000, VContext.AuthorizationHeader));
            return res != null && res.status == 0;
        }

        public static async Task<findMsgCountAndNewFriendCount> FindMsgCountAndNewFriendCount()
        {
            // Returned as read, or null for a blank body.
            return ImReply<findMsgCountAndNewFriendCount>(await Http.GetAsync(ApiUri.findMsgAndNewFriendCount, "application/json", VContext.AuthorizationHeader));
        }

        public static async Task<getImPromoteUrl> GetImPromoteUrl()
        {
            // A non-zero status turns the whole reply into null, so a non-null result always has
            // status 0.
            var res = ImReply<getImPromoteUrl>(await Http.GetAsync(ApiUri.getImPromoteUrl, "application/json", VContext.AuthorizationHeader));
            return res != null && res.status == 0 ? res : null;
        }
        #endregion

        #region 消息
        public static async Task<delMsgByIds> DelMsgByIds(int[] ids)
        {
            // The ids go as a JSON array under "ids". The reply is returned unchecked, so the
            // caller must test its status.
            return ImReply<delMsgByIds>(await Http.PostAsync(ApiUri.delMsgByIds, new { ids }.ToJson(), "application/json", 10000, VContext.AuthorizationHeader));
        }

        /// <summary>
        /// 所有会话；失败为 null
        /// </summary>
        public static async Task<List<AllFriendInfo>> GetAllFriendInfo(string name)
        {
            return ImData<List<AllFriendInfo>>(await Http.GetAsync(ApiUri.AllFriendInfo + "?name=" + Uri.EscapeDataString(name ?? ""), "application/json", VContext.AuthorizationHeader));
        }

        public static async Task<bool> DelFriendRecodeById(int id)
        {
            // Differs from DelFriendRecode only by endpoint; the body shape and success rule are
            // the same.
            var res = ImReply<delMsgByIds>(await Http.PostAsync(ApiUri.delFriendRecodeById, new { id }.ToJson(), "application/json", 10000, VContext.AuthorizationHeader));
            return res != null && res.status == 0;
        }

        public static async Task<findUserMsgById<findUserMsg<findUser<find>>>> FindUserMsgById(int id, int page)
        {
            // Read with Json directly, so data is not merged into the top-level object. id and
            // page are integers and need no escaping.
            return (await Http.GetAsync(ApiUri.findUserMsgById + "?id=" + id + "&page=" + page, "application/json", VContext.AuthorizationHeader)).Json<findUserMsgById<findUserMsg<findUser<find>>>>();
        }

        /// <summary>
        /// 赠送星币；Msg 带回服务器的提示
        /// </summary>
        public static async Task<sendStarCoins> SendStarCoins(int? groupId, string code, int starCoinsNum, HttpBaseResponse Msg)
        {
            // groupId is sent under the name recipientId.
            var json = await Http.PostAsync(ApiUri.sendStarCoins, new { recipientId = groupId, code, starCoinsNum }.ToJson(), "application/json", 10000, VContext.AuthorizationHeader);
            var res = ImReply<sendStarCoins>(json);
            // Msg.msg is replaced only when both Msg and the reply exist; otherwise Msg is left as
            // the caller passed it.
            if (Msg != null && res != null)
            {
                Msg.msg = res.msg;
            }
            return res;
        }

        /// <summary>
        /// 聊天的视频开关："1" 不能发视频
        /// </summary>
        public static async Task<VideoSwitch> CommunicationVideo()
        {
            // The config key is fixed, so this reads that one switch only.
            return ImData<VideoSwitch>(await Http.GetAsync(ApiUri.SystemConfigSwitch + "?configKey=communication_video", "application/json", VContext.AuthorizationHeader));
        }
        #endregion

        #region 文件
        /// <summary>
        /// 上传本地文件到文件服务器；data 为文件 id
        /// </summary>
        public static async Task<Delreply> SendFile(string filePath)
        {
            // The reply is read raw as Delreply with no success check. The file id it carries is
            // what UploadLocalIM expects as fileId.
            return (await Http.File(ApiUri.sendFile, filePath, "file", VContext.AuthorizationHeader)).Json<Delreply>();
        }

        /// <summary>
        /// 把已上传的文件作为聊天消息发出
        /// </summary>
        public static async Task<localwenJian> UploadLocalIM(int groupId, long fileId)
        {
            // Only the ids are sent, so the file must already be on the file server.
            return ImData<localwenJian>(await Http.PostAsync(ApiUri.uploadLocal, new { groupId, fileId }.ToJson(), "application/json", 10000, VContext.AuthorizationHeader));
        }

        /// <summary>
        /// 把云盘文件交给文件服务器；data 为文件 id
        /// </summary>
        public static async Task<cloudDiskFileSend> CloudDiskFileSend(string path, string password, string localNetworkIp, string cloudIp)
        {
            // The path, password and both addresses travel in the JSON body. The raw reply is
            // returned for the caller to check.
            return (await Http.PostAsync(ApiUri.cloudDiskFileSend, new { path, password, localNetworkIp, cloudIp }.ToJson(), "application/json", 10000, VContext.AuthorizationHeader)).Json<cloudDiskFileSend>();
        }

        /// <summary>
        /// 网盘空间是否够存下 fileSize 字节
        /// </summary>
        public static async Task<selectCloudDiskSpace> SelectCloudDiskSpace(int groupId, string fileSize)
        {
            // fileSize is inserted as the caller's string, and groupId is an integer.
            return (await Http.GetAsync(ApiUri.selectCloudDiskSpace + "?groupId=" + groupId + "&fileSize=" + fileSize, "application/json", VContext.AuthorizationHeader)).Json<selectCloudDiskSpace>();
        }

        /// <summary>
        /// 旧版聊天：上传本地文件并发给会话
        /// </summary>
        public static async Task<localwenJian> UploadLocalAsync(string filePath, int? groupId, string fileType)
        {
            // A null groupId becomes an empty value, so groupId null with fileType "img" gives
            // "?groupId=&fileType=img".
            return ImData<localwenJian>(await Http.File(ApiUri.uploadLocal + "?groupId=" + groupId + "&fileType=" + Uri.EscapeDataString(fileType ?? ""), filePath, "file", VContext.AuthorizationHeader));
        }

        /// <summary>
        /// 旧版聊天：发送云盘文件，paths 以 ';' 分隔
        /// </summary>
        public static async Task<localwenJian[]> CloudFileUpload(string paths, int? groupId, string timestamp)
        {
            // paths is sent as one string and is not split here.
            return ImData<localwenJian[]>(await Http.PostAsync(ApiUri.cloudFileUpload, new { paths, groupId, timestamp }.ToJson(), "application/json", 10000, VContext.AuthorizationHeader));
        }

        /// <summary>
        /// 旧版聊天：把聊天文件存到网盘，ids 以 ',' 分隔
        /// </summary>
        public static async Task<saveFileReachCloud> SaveFileReachCloud(string ids)
        {
            // ids is sent as one string and is not split here; the raw reply is returned.
            return (await Http.PostAsync(ApiUri.saveFileReachCloud, new { ids }.ToJson(), "application/json", 10000, VContext.AuthorizationHeader)).Json<saveFileReachCloud>();
        }
        #endregion
    }
}
