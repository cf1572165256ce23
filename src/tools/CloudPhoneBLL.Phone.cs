/*
 * Wraps the cloud phone endpoints: listing and fetching phones, trials, reboot and reset,
 * renaming, control rights, authorization sharing, backup and restore, orders, and chunked file
 * upload. Each method reports failure in one fixed way: null, an empty list, false, or a fallback
 * code, so callers must know which one applies. Q escapes query values and turns null into an
 * empty value. A resumable upload runs in order. GetsizeAsync finds where to resume, the chunk
 * overload of UploadFileDuandianAsync sends each chunk, and then either the completion overload or
 * UploadFileDuandianFail writes the upload record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using pelriLin.Business;
using pelriLin.Common;
using pelriLin.Controls;
using pelriLin.Models;
using vClientManage.Common;

namespace pelriLin.tools
{
    /// <summary>
    /// 云手机：列表、试用、重启/恢复出厂、改名、授权、备份、订单、上传文件
    /// </summary>
    public static partial class CloudPhoneBLL
    {
        /// <summary>
        /// Q(null) gives "" and Q("a b") gives "a%20b"; non-string values go through ToString
        /// first.
        /// </summary>
        private static string Q(object v)
        {
            return Uri.EscapeDataString(v?.ToString() ?? "");
        }

        #region 云手机列表
        /// <summary>
        /// 获取用户的云手机列表(失败为空列表)
        /// </summary>
        public static async Task<List<CloudPhoneObj>> GetCloudPhoneObjs()
        {
            var res = await ApiGet<ApiResult<DiskInfoList<CloudPhoneObj>>>(ApiUri.CPhoneListGet);
            // Three cases give an empty list: a failed reply, missing data, or data whose diskInfo
            // is null. The result is never null.
            return (res != null && res.IsSuccess ? res.As()?.diskInfo : null) ?? new List<CloudPhoneObj>();
        }

        /// <summary>
        /// 获取单台云手机，失败返回 null
        /// </summary>
        public static async Task<CloudPhoneObj> GetPhoneObj(int userCardId, HttpBaseResponse Msg)
        {
            var res = await ApiGet<ApiResult<CloudPhoneObj>>(ApiUri.CPhoneSingleGet + "?userCardId=" + userCardId);
            return ApiOk(res, Msg) ? res.As() : null;
        }

        /// <summary>
        /// 是否有免费试用资格
        /// </summary>
        public static async Task<bool> GetTrail()
        {
            var res = await ApiGet<ApiResult<bool>>(ApiUri.CPhoneCardTrialX);
            // Success alone is not enough; data must also be true.
            return res != null && res.IsSuccess && res.data is true;
        }

        /// <summary>
        /// 领取免费试用云手机，成功后返回新的云手机列表(失败为空列表)
        /// </summary>
        public static async Task<List<CloudPhoneObj>> GetCardTrial()
        {
            var res = await ApiPost<ApiResult>(ApiUri.CPhoneCardTrial, null);
            // On success a second request reloads the list. A failed claim returns an empty list,
            // which looks the same as having no phones.
            return ApiOk(res, null) ? await GetCloudPhoneObjs() : new List<CloudPhoneObj>();
        }

        /// <summary>
        /// 获取云手机的连接地址，失败返回 null
        /// </summary>
        public static async Task<RbdObj> GetRbd(int cardId, HttpBaseResponse Msg, long userCardId)
        {
            var res = await ApiGet<ApiResult<RbdObj>>(ApiUri.CPhoneGetRbd + "?userCardId=" + userCardId);
            return ApiOk(res, Msg) ? res.As() : null;
        }

        /// <summary>
        /// 重启
        /// </summary>
        public static async Task<bool> Reboot(string sn, long userCardId)
        {
            // Null is passed in place of Msg, so only the bool reaches the caller.
            return ApiOk(await ApiPost<ApiResult>(ApiUri.CPhoneReboot, new { sn, userCardId }), null);
        }

        /// <summary>
        /// 恢复出厂
        /// </summary>
        public static async Task<bool> Reset(string sn, long userCardId)
        {
            // Same body as Reboot, sent to a different endpoint.
            return ApiOk(await ApiPost<ApiResult>(ApiUri.CPhoneReset, new { sn, userCardId }), null);
        }

        /// <summary>
        /// 推广活动链接，失败返回 null
        /// </summary>
        public static async Task<PromoteObj> GetPromote(HttpBaseResponse Msg)
        {
            var res = await ApiGet<ApiResult<PromoteObj>>(ApiUri.CPhonePromote);
            return ApiOk(res, Msg) ? res.As() : null;
        }

        /// <summary>
        /// 修改云手机名称
        /// </summary>
        public static async Task<bool> UpdateName(string sn, string diskName, string oldDiskName, HttpBaseResponse Msg)
        {
            // Sent as a PUT, so it goes through Http.PutAsync instead of ApiPost, and the raw
            // reply is read as ApiResult before the ApiOk check.
            var res = (await Http.PutAsync(ApiUri.CPhoneUpdateName, new { sn, diskName, oldDiskName }.ToJson(), "application/json", VContext.AuthorizationHeader)).Json<ApiResult>();
            return ApiOk(res, Msg);
        }

        /// <summary>
        /// 把文字复制到云手机剪贴板
        /// </summary>
        public static async Task<bool> CopyToPhone(string sn, string content, HttpBaseResponse Msg)
        {
            return ApiOk(await ApiPost<ApiResult>(ApiUri.CPhoneConfigCopy, new { sn, content }), Msg);
        }
        #endregion

        #region 控制权
        /// <summary>
        /// 申请控制权：0 获得；1 拒绝(Msg)；2 正被他人控制
        /// </summary>
        public static async Task<int> GetAuthLim(string sn, HttpBaseResponse Msg, long userCardId)
        {
            // Any failure collapses to 1, the same value as a refusal, so a failed call cannot be
            // told apart from a denied request.
            var res = await ApiGet<ApiResult<int>>(ApiUri.CPhoneGetAuthLim + "?sn=" + Q(sn) + "&userCardId=" + userCardId);
            return ApiOk(res, Msg) ? res.As() : 1;
        }

        /// <summary>
        /// 抢回控制权
        /// </summary>
        public static async Task<bool> GetReAuthLim(string sn, HttpBaseResponse Msg, long userCardId)
        {
            // Only the reply's success matters; no data is read.
            return ApiOk(await ApiGet<ApiResult>(ApiUri.CPhoneReGetAuthLim + "?sn=" + Q(sn) + "&userCardId=" + userCardId), Msg);
        }

        /// <summary>
        /// 上报控制状态(1 控制中 0 未控制)，同步调用
        /// </summary>
        public static bool UploadAuthState(string sn, int state, HttpBaseResponse Msg, long userCardId)
        {
            // Uses the blocking Http.Post, so the calling thread waits for the reply.
            var res = Http.Post(ApiUri.CPhoneUploadAuthState, new { sn, state, userCardId }.ToJson(), "application/json", 10000, VContext.AuthorizationHeader).Json<ApiResult>();
            return ApiOk(res, Msg);
        }

        /// <summary>
        /// 取消云盘文件授权(关闭投屏窗口时)
        /// </summary>
        public static async Task FileOCC(HttpBaseResponse Msg)
        {
            // Uses CloundAuthorizationHeader and the signed-in user's name rather than sn or a
            // card id. VContext.User must be non-null here, or reading username throws.
            var res = (await Http.PostAsync(ApiUri.CloundFileOCC, new { username = VContext.User.username }.ToJson(), "application/json", 10000, VContext.CloundAuthorizationHeader)).Json<ApiResult>();
            // The outcome reaches the caller only through Msg; nothing is returned.
            ApiOk(res, Msg);
        }
        #endregion

        #region 授权
        /// <summary>
        /// 授权云手机(account 为空时生成授权码)，失败返回 null
        /// </summary>
        public static async Task<SetAuthPhoneMsg> SetAuth(string account, string sn, int days, int isControl, HttpBaseResponse Msg, long? userCardId)
        {
            // account is sent as subUser and isControl as authority.
            var res = await ApiPost<ApiResult<SetAuthPhoneMsg>>(ApiUri.CPhoneSetAuth, new { subUser = account, sn, days, authority = isControl, userCardId });
            // A success with empty data still yields a new SetAuthPhoneMsg, so a non-null result
            // always means success and null always means failure.
            return ApiOk(res, Msg) ? (res.As() ?? new SetAuthPhoneMsg()) : null;
        }

        /// <summary>
        /// 用授权码获取云手机，失败返回 null
        /// </summary>
        public static async Task<object> GetAuthPhone(string authCode, HttpBaseResponse Msg)
        {
            var res = await ApiPost<ApiResult>(ApiUri.CPhoneGetAuth, new { authCode });
            // In the same way, a success with no data returns an empty string, so null is kept for
            // failure only.
            return ApiOk(res, Msg) ? (res.data ?? (object)string.Empty) : null;
        }

        /// <summary>
        /// 别人授权给我的云手机
        /// </summary>
        public static async Task<List<AuthRecord>> GetAuthList(HttpBaseResponse Msg)
        {
            var res = await ApiGet<ApiResult<List<AuthRecord>>>(ApiUri.CPhoneGetAuthList);
            // A failure and missing data both give an empty list.
            return (ApiOk(res, Msg) ? res.As() : null) ?? new List<AuthRecord>();
        }

        /// <summary>
        /// 我的授权记录
        /// </summary>
        public static async Task<List<AuthRecord>> GetAuthRecords(HttpBaseResponse Msg)
        {
            var res = await ApiGet<ApiResult<List<AuthRecord>>>(ApiUri.CPhoneGetAuthRecordList);
            // Uses the same empty-list fallback as GetAuthList, but reads from the records
            // endpoint.
            return (ApiOk(res, Msg) ? res.As() : null) ?? new List<AuthRecord>();
        }

        /// <summary>
        /// 授权记录详情，失败返回 null
        /// </summary>
        public static async Task<AuthRecord> GetAuthRecordDetails(long id, HttpBaseResponse Msg)
        {
            var res = await ApiGet<ApiResult<AuthRecord>>(ApiUri.CPhoneGetAuthRecordDetails + "?id=" + id);
            return ApiOk(res, Msg) ? res.As() : null;
        }

        /// <summary>
        /// 取消授权
        /// </summary>
        public static async Task<bool> RevokeAuth(long id, HttpBaseResponse Msg)
        {
            // Sent as a DELETE with the id in the query and no body.
            var res = (await Http.DeleteAsync(ApiUri.CPhoneGetAuthCancel + "?id=" + id, null, "application/json", VContext.AuthorizationHeader)).Json<ApiResult>();
            return ApiOk(res, Msg);
        }
        #endregion

        #region 备份
        /// <summary>
        /// 是否有备份空间
        /// </summary>
        public static async Task<bool> GetBackUpsAuthorization(string diskName, string username, HttpBaseResponse Msg)
        {
            var res = await ApiGet<ApiResult<bool>>(ApiUri.CPhoneHasAuthorization + "?diskName=" + Q(diskName) + "&username=" + Q(username));
            // True only when the call succeeds and data is true.
            return ApiOk(res, Msg) && res.data is true;
        }

        /// <summary>
        /// 备份
        /// </summary>
        public static async Task<bool> SetBackUps(long userCardId, string diskName, string username, HttpBaseResponse Msg)
        {
            return ApiOk(await ApiPost<ApiResult>(ApiUri.CPhoneBackUp, new { userCardId, diskName, username }), Msg);
        }

        /// <summary>
        /// 备份记录(失败为空列表)
        /// </summary>
        public static async Task<List<GetBackUpObj>> GetBackUpList(string diskName, string username, int authPhone, HttpBaseResponse Msg)
        {
            // The reply comes from VLogic.GetBackupStatus rather than from a request made here.
            // The list is read from the field named "list" and falls back to an empty list.
            var res = await VLogic.GetBackupStatus(diskName, username, authPhone);
            return (ApiOk(res, Msg) ? res.As<List<GetBackUpObj>>("list") : null) ?? new List<GetBackUpObj>();
        }

        /// <summary>
        /// 还原
        /// </summary>
        public static async Task<bool> GetRecovery(string diskName, string username, HttpBaseResponse Msg)
        {
            return ApiOk(await ApiPost<ApiResult>(ApiUri.CPhoneRecovery, new { diskName, username }), Msg);
        }
        #endregion

        #region 订单
        /// <summary>
        /// 下单(购买/续费云手机)，失败返回 null
        /// </summary>
        public static async Task<OrderObj> OrderCreate(int mealId, int buyOrRenew, string phoneType, HttpBaseResponse Msg, int quantity, string sn, string diskName, int rbdType, int couponId, long? userCardId)
        {
            // mealId goes as params1 and quantity as params2. goodsType is 1 only when buyOrRenew
            // is 1 and 2 otherwise, so 0 or 3 both give 2. payWay is fixed at 3.
            var res = await ApiPost<ApiResult<OrderObj>>(ApiUri.CPhoneOrderCreate, new { params1 = mealId, params2 = quantity, goodsType = buyOrRenew == 1 ? 1 : 2, payWay = 3, couponId, diskName, userCardId, rbdType });
            return ApiOk(res, Msg) ? res.As() : null;
        }

        /// <summary>
        /// 云手机订单
        /// </summary>
        public static async Task<List<OrderObj>> GetOrderList()
        {
            // Passes 1 and 100 to VLogic.GetOrderList and returns its list as is.
            return await VLogic.GetOrderList(1, 100);
        }
        #endregion

        #region 上传文件到云手机
        /// <summary>
        /// 云手机上传空间，失败返回 null
        /// </summary>
        public static async Task<CloudPhoneSpace> GetCloudPhoneSpace(string userCardId)
        {
            // userCardId is a string here and is escaped by Q.
            var res = await ApiGet<ApiResult<CloudPhoneSpace>>(ApiUri.CloudPhoneLeftSpace + "?userCardId=" + Q(userCardId));
            return res != null && res.IsSuccess ? res.As() : null;
        }

        /// <summary>
        /// 上传记录(失败为空列表)
        /// </summary>
        public static async Task<List<UpRecordItem>> GetUpRecord(string userCardId)
        {
            var res = await ApiGet<ApiResult<List<UpRecordItem>>>(ApiUri.CPhoneUplaodRecord + "?userCardId=" + Q(userCardId));
            // A failure gives an empty list, never null.
            return (res != null && res.IsSuccess ? res.As() : null) ?? new List<UpRecordItem>();
        }

        /// <summary>
        /// 断点续传：服务端已收到的块(下一块从 schunk 开始)，失败返回 null
        /// </summary>
        public static async Task<UploadSizeObj> GetsizeAsync(string fileName, string md5, long userCardId)
        {
            // The file name and md5 are escaped. The result tells the upload loop which chunk to
            // send first.
            var res = await ApiGet<ApiResult<UploadSizeObj>>(ApiUri.DuanDianXuchuanGetsize + "?fileName=" + Q(fileName) + "&md5=" + Q(md5) + "&userCardId=" + userCardId);
            return res != null && res.IsSuccess ? res.As() : null;
        }

        /// <summary>
        /// 上传一块(ss.bytes，第 ss.schunk 块，共 ss.schunks 块)；返回 是否成功、服务端信息、服务端状态
        /// </summary>
        public static async Task<(bool isSuccess, string message, int schunk)> UploadFileDuandianAsync(UploadItem ss, long userCardId)
        {
            // Each chunk request carries the file name, md5, chunk index, chunk count and total
            // size in the query; chunk 2 of 5 gives "&schunk=2&schunks=5".
            var url = ApiUri.DuanDianXuchuan + "?userCardId=" + userCardId + "&fileName=" + Q(ss.filename) + "&md5=" + Q(ss.md5)
                + "&schunk=" + ss.schunk + "&schunks=" + ss.schunks + "&size=" + ss.totalSize;
            // The "file" field points at ss.filePath, and ss itself is passed where the other
            // uploads pass a progress callback.
            var res = (await Http.PostFileBar(url, new Dictionary<string, string> { { "file", ss.filePath } }, ss, VContext.AuthorizationHeader)).Json<ApiResult>();
            if (res == null)
            {
                // A null reply gives a fixed network-error message and schunk 0.
                return (false, "网络异常，请稍后再试", 0);
            }
            // message is data's text when data exists and msg otherwise. schunk is read from data
            // only on success with object-valued data, and is 0 otherwise. For example, success
            // with data {"schunk":4} gives (true, that object's JSON text, 4).
            return (res.IsSuccess, res.data == null ? res.msg : res.data.ToString(), res.IsSuccess && res.data is Newtonsoft.Json.Linq.JObject ? res.As<int>("schunk") : 0);
        }

        /// <summary>
        /// 上传完成：写上传记录
        /// </summary>
        public static async Task<bool> UploadFileDuandianAsync(string message, long userCardId, int schunk, string localPath)
        {
            var model = new { userCardId, code = schunk, fileName = Path.GetFileName(localPath), localPath, data = message, uploadStatus = 0 };
            return ApiOk(await ApiPost<ApiResult>(ApiUri.CPhoneUplaodRecord, model), null);
        }

        /// <summary>
        /// 上传失败：写上传记录
        /// </summary>
        public static async Task<bool> UploadFileDuandianFail(CloudPhoneUploadFile model)
        {
            // Posts the caller's model unchanged to the same record endpoint as the completion
            // overload.
            return ApiOk(await ApiPost<ApiResult>(ApiUri.CPhoneUplaodRecord, model), null);
        }
        #endregion
    }
}
