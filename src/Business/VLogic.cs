/*
 * Wraps server endpoints for customer info, star-coin payment and records, orders, disk space,
 * area-site switching, coupons, instant-messaging friends, backup status and behavior logging as
 * static async calls. Each method builds a URL from ApiUri, sends a GET or POST with the
 * "application/json" content type, and parses the reply text with Json<T>(). Every request except
 * CommunicationStarNote carries VContext.AuthorizationHeader. The methods share no state of their
 * own and do not depend on one another. The paged list methods turn a failed or empty reply into
 * an empty result; the rest return the parsed ApiResult so the caller can check IsSuccess and msg.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;
using pelriLin;
using pelriLin.Common;
using pelriLin.Controls;
using pelriLin.Models;
using pelriLin.Pages.CustomerNotice;
using pelriLin.Pages.IM;
using pelriLin.Pages.IM.IMClass;
using static pelriLin.Pages.IM.IMFriendList;
using pelriLin.Pages.StarCoins;
using pelriLin.tools;
using pelriLin.Windows;

namespace pelriLin.Business
{
    /// <summary>
    /// Stateless holder of static request methods; the only outside state it reads is VContext for
    /// the auth header and, in GetUserStaCoin, the current user.
    /// </summary>
    public class VLogic
    {
        public static async ValueTask<ApiResult<CustomerInfo>> CustomerInfo()
        {
            // A plain authenticated GET with no query string; the whole reply is parsed as
            // ApiResult<CustomerInfo>, so a failed call still comes back as a result object for
            // the caller to inspect.
            var json =await Http.GetAsync(ApiUri.CustomerInfo, "application/json", VContext.AuthorizationHeader);
            return json.Json<ApiResult<CustomerInfo>>();
        }


        /// <summary>
        /// 支付
        /// </summary>
        /// <returns></returns>
        public static async ValueTask<ApiResult> PayStarCoin(string myOrderNum)
        {
            // Awaiting this delay hands control back to the caller before the blocking Http.Post
            // below runs. That post is synchronous and has a 3000 ms timeout, unlike the 10000 ms
            // used by PayStarCoinAsync.
            await Task.Delay(1);
            var param = new
            {
                myOrderNum
            }.Json();
            return Http.Post(ApiUri.CPhoneStarcoin, param, "application/json", timeOut: 3000, headers: VContext.AuthorizationHeader).Json<ApiResult>();
        }

        /// <summary>
        /// Same request as PayStarCoin, but sent through Http.PostAsync with a 10000 ms timeout and
        /// no artificial delay.
        /// </summary>
        public static async ValueTask<ApiResult> PayStarCoinAsync(string myOrderNum)
        {
            var param = new
                {
                myOrderNum
                }.Json();
            var json = await Http.PostAsync(ApiUri.CPhoneStarcoin, param, "application/json", 10000, VContext.AuthorizationHeader);
            return json.Json<ApiResult>();
        }

        public static async ValueTask<List<OrderObj>> GetOrderList(int pageNum, int pageSize)
        {
            // The query always asks for classify=finish and client=pc, so only finished orders
            // come back; paging comes from pageNum and pageSize.
            var json =await Http.GetAsync($"{ApiUri.CPhoneOrderList}?classify=finish&client=pc&pageNum={pageNum}&pageSize={pageSize}", "application/json", VContext.AuthorizationHeader);
            var b = json.Json<ApiResult<DataEx<OrderObj>>>();
            // A failed call, or a data payload whose text is "[]" or "", gives an empty list
            // instead of whatever As() would return. Callers can therefore loop over the result
            // without a null check.
            if (b.IsSuccess&&b.data.ToString()!="[]"&&b.data.ToString()!="")
            {
                // On success only the list inside the payload is kept, and any other fields of the
                // DataEx are dropped.
                return b.As().list;
            }
            else
            {
                return new List<OrderObj>();
            }
        }

        /// <summary>
        /// 获取交易结果
        /// </summary>
        /// <returns></returns>
        public static async ValueTask<ApiResult<PayResult>> GetOrderResult(string myOrderNum)
        {
            var result = await Http.GetAsync(ApiUri.MoneyOrderResult + "?myOrderNum=" + myOrderNum, "application/json", VContext.AuthorizationHeader);
            return result.Json<ApiResult<PayResult>>();
        }

        public static async ValueTask<List<StarOrderItem>> GetStarDiskOrderList(int pageNum, int pageSize)
        {
            // Same paging pattern as GetOrderList, with no classify or client filter in the query.
            var json =await Http.GetAsync($"{ApiUri.StarDiskGetDetails}?pageNum={pageNum}&pageSize={pageSize}", "application/json", VContext.AuthorizationHeader);
            var b = json.Json<ApiResult<DataEx<StarOrderItem>>>();
            if (b.IsSuccess&&b.data.ToString()!="[]"&&b.data.ToString()!="")
            {
                return b.As().list;
            }
            else
            {
                return new List<StarOrderItem>();
            }
        }

        public static async ValueTask<List<DiskSpaceObj>> GetDiskSpaceList(int pageNum, int pageSize)
        {
            // Same paging and empty-result handling as GetOrderList, against the disk-space
            // details endpoint.
            var json =await Http.GetAsync($"{ApiUri.CPhoneDiskSpaceDetails}?pageNum={pageNum}&pageSize={pageSize}", "application/json", VContext.AuthorizationHeader);
            var b = json.Json<ApiResult<DataEx<DiskSpaceObj>>>();
            if (b.IsSuccess&&b.data.ToString()!="[]"&&b.data.ToString()!="")
            {
                return b.As().list;
            }
            else
            {
                return new List<DiskSpaceObj>();
            }
        }

        /// <summary>
        /// 获取星币获得记录
        /// </summary>
        public static async ValueTask<DataEx<vrecord>> GetStarCoinGetList(int pageNum, int pageSize)
        {
            // Unlike the order and disk lists, the star-coin record methods return the whole
            // DataEx from As(), not just its list.
            var json =await Http.GetAsync($"{ApiUri.StarcoinRecordGet_1}?pageNum={pageNum}&pageSize={pageSize}", "application/json", VContext.AuthorizationHeader);
            var b = json.Json<ApiResult<DataEx<vrecord>>>();
            if (b.IsSuccess&&b.data.ToString()!="[]"&&b.data.ToString()!="")
            {
                return b.As();
            }
            else
            {
                // On failure or an empty payload the caller gets a freshly constructed
                // DataEx<vrecord>, not null. What its list holds then depends on that type's
                // initializer.
                return new DataEx<vrecord>();
            }
        }

        /// <summary>
        /// 获取星币使用记录
        /// </summary>
        public static async ValueTask<DataEx<vrecord>> GetStarCoinUseList(int pageNum, int pageSize)
        {
            // Same shape as GetStarCoinGetList, against the usage-record endpoint.
            var json =await Http.GetAsync($"{ApiUri.StarcoinRecordUse_1}?pageNum={pageNum}&pageSize={pageSize}", "application/json", VContext.AuthorizationHeader);
            var b = json.Json<ApiResult<DataEx<vrecord>>>();
            if (b.IsSuccess&&b.data.ToString()!="[]"&&b.data.ToString()!="")
            {
                return b.As();
            }
            else
            {
                return new DataEx<vrecord>();
            }
        }

        /// <summary>
        /// 获取星币兑换记录
        /// </summary>
        public static async ValueTask<DataEx<vrecord>> GetStarCoinBuyList(int pageNum, int pageSize)
        {
            // Unlike the other two record calls, this query adds type=c before the paging
            // parameters.
            var json =await Http.GetAsync($"{ApiUri.StarcoinRecord5_1}?type=c&pageNum={pageNum}&pageSize={pageSize}", "application/json", VContext.AuthorizationHeader);
            var b = json.Json<ApiResult<DataEx<vrecord>>>();
            if (b.IsSuccess&&b.data.ToString()!="[]"&&b.data.ToString()!="")
            {
                return b.As();
            }
            else
            {
                return new DataEx<vrecord>();
            }
        }

        /// <summary>
        ///     PC星币充值办理会员接口
        /// </summary>
        public static async ValueTask<ApiResult<OrderObj>> StarCoinsPayOrder(string id, string couponId)
        {
            // Creates a payment order on the shared order-create endpoint. id is sent as params1,
            // and payWay and goodsType are fixed numbers. StarDiskPayOrder posts to the same
            // endpoint and differs by goodsType and its extra fields.
            var result = await Http.PostAsync(ApiUri.MoneyOrderCreate,
                new
                {
                    params1 = id,
                    payWay = 3,
                    couponId = couponId,
                    goodsType =2
                }.Json(),
                "application/json", 10000, VContext.AuthorizationHeader);
            return result.Json<ApiResult<OrderObj>>();
        }
        public static async ValueTask<ApiResult<OrderObj>> StarDiskPayOrder(string id, string diskName, string couponId, string userCardId)
        {
            // Posts to the same order-create endpoint as StarCoinsPayOrder with goodsType 6, and
            // also sends the disk name and user card id along with the coupon.
            string args = new
            {
                params1 = id,
                goodsType = 6,
                payWay = 3,
                diskName = diskName,
                couponId = couponId,
                userCardId = userCardId
            }.Json();
            var result = await Http.PostAsync(ApiUri.MoneyOrderCreate,
                args,
                "application/json", 10000, VContext.AuthorizationHeader);
            return result.Json<ApiResult<OrderObj>>();
        }

        public static async ValueTask<ApiResult<Coupons>> GetCouponList(int products)
        {
            // The products value is passed through unchanged, and keyword is fixed.
            var param = new
            {
                products = products,
                keyword = "",
            }.Json();
            var result = await Http.PostAsync($"{ApiUri.getUserCouponSort}",
                    param,
                    "application/json", 10000, VContext.AuthorizationHeader);
            return result.Json<ApiResult<Coupons>>();
        }

        public static async ValueTask<ApiResult<DataEx<AreaSite>>> GetAreaSiteList()
        {
            // A parameterless authenticated GET; the reply is parsed as a DataEx of AreaSite
            // entries.
            var result = await Http.GetAsync($"{ApiUri.GetAreaSiteList}",
                  "application/json", VContext.AuthorizationHeader);
            return result.Json<ApiResult<DataEx<AreaSite>>>();
        }

        public static async ValueTask<ApiResult<DataEx<AreaSite>>> AreaSiteSwitchStart(long userCardId, int areaId)
        {
            // Both ids go into the URL path as segments, userCardId then areaId, and the request
            // is a GET even though it starts a switch.
            var result = await Http.GetAsync($"{ApiUri.AreaSiteSwitchStart}/{userCardId}/{areaId}",
                  "application/json", VContext.AuthorizationHeader);
            return result.Json<ApiResult<DataEx<AreaSite>>>();
        }

        public static async ValueTask<ApiResult<DataEx<AreaSite>>> AreaSiteSwitchSuspend(long userCardId)
        {
            // Only the card id is sent, as one path segment; the reply is parsed into the same
            // AreaSite shape as the other area-site calls.
            var result = await Http.GetAsync($"{ApiUri.AreaSiteSwitchSuspenddel}/{userCardId}",
                  "application/json", VContext.AuthorizationHeader);
            return result.Json<ApiResult<DataEx<AreaSite>>>();
        }
        /// <summary>
        /// 我的好友列表
        /// </summary>
        /// <returns></returns>
        public static async ValueTask<ApiResult<List<IMFriendInfo>>> GetFriendsByName(string name = null)
        {
            // With the default null name, the string concatenation yields a query of "?name=" with
            // no value.
            var result = await Http.GetAsync(ApiUri.selectFriendListByName + "?name=" + name, "application/json", VContext.AuthorizationHeader);
            return result.Json<ApiResult<List<IMFriendInfo>>>();
        }

        /// <summary>
        /// 找好友
        /// </summary>
        /// <returns></returns>
        public static async ValueTask<ApiResult<IMFriendInfoEx2>> GetFriendsBySearchContent(string searchContent = null)
        {
            // If findUserMailList is null, the ?? substitutes an empty URL string. The JSON key is
            // written as searcheContent.
            var result = await Http.PostAsync(ApiUri.findUserMailList ??
                "", new
                {
                    searcheContent = searchContent
                }.Json(), "application/json", 10000, VContext.AuthorizationHeader);
            return result.Json<ApiResult<IMFriendInfoEx2>>();
        }
        public static async ValueTask<ApiResult<IMFriendInfoEx>> GetFriendInfo(string id)
        {
            // The friend id goes into the query string as id.
            var result = await Http.GetAsync(ApiUri.findFriendDetails + "?id=" + id, "application/json", VContext.AuthorizationHeader);
            return result.Json<ApiResult<IMFriendInfoEx>>();
        }
        public static async ValueTask<ApiResult<IMFriendInfoEx>> FindIMFriendInfo(string phoneNumber)
        {
            // The body is a one-field JSON object built by string concatenation around
            // phoneNumber.
            var result = await Http.PostAsync(ApiUri.findFriendByPhone, "{\"phoneNumber\":\"" + phoneNumber + "\" }", "application/json", 10000, VContext.AuthorizationHeader);
            return result.Json<ApiResult<IMFriendInfoEx>>();
        }
        public static async ValueTask<(bool IsSuccess, string Message)> DeleteIMFriend(string id)
        {
            // Posts the id in a one-field JSON body; only the success flag and message are passed
            // back, as a tuple.
            var result = await Http.PostAsync(ApiUri.delFriend, "{\"id\":\"" + id + "\" }", "application/json", 10000, VContext.AuthorizationHeader);
            var b = result.Json<ApiResult>();
            return (b.IsSuccess, b.msg);
        }
        public static async ValueTask<ApiResult<IMFriendInfo>> AddIMFriend(string id)
        {
            // Sent as a GET with the target passed as userId, and the reply is parsed as the added
            // friend's info.
            var result = await Http.GetAsync(ApiUri.addFriend + "?userId=" + id, "application/json", VContext.AuthorizationHeader);
            return result.Json<ApiResult<IMFriendInfo>>();
        }

        public static async ValueTask<ApiResult<List<IMFriendInfo>>> FindNewFriends()
        {
            // The cast on null selects the string-body overload of PostAsync, so the request is
            // sent with no body content.
            var result = await Http.PostAsync(ApiUri.findNewFriends, (string)null, "application/json", 10000, VContext.AuthorizationHeader);
            return result.Json<ApiResult<List<IMFriendInfo>>>();
        }
        public static async ValueTask<ApiResult> FindNewFriendCount()
        {
            // Returns an untyped ApiResult, so reading the count from the reply is left to the
            // caller.
            var result = await Http.GetAsync(ApiUri.findMsgAndNewFriendCount, "application/json", VContext.AuthorizationHeader);
            return result.Json<ApiResult>();
        }
        public static async ValueTask<ApiResult<IMFriendInfo>> AgreeFriendApply(string id)
        {
            // Same one-field JSON body pattern as DeleteIMFriend, but the reply is parsed as the
            // accepted friend's info.
            var result = await Http.PostAsync(ApiUri.agreeFriendApply, "{\"id\":\"" + id + "\" }", "application/json", 10000, VContext.AuthorizationHeader);
            return result.Json<ApiResult<IMFriendInfo>>();
        }

        public static async ValueTask<ApiResult<SendStarCoins>> SendStarCoins(string id, string code, long starCoinsNum)
        {
            // The recipient id, code and a long coin amount are serialized together into one JSON
            // body.
            var result = await Http.PostAsync(ApiUri.sendStarCoins, new
            {
                recipientId = id,
                code = code,
                starCoinsNum = starCoinsNum,
            }.Json(), "application/json", 10000, VContext.AuthorizationHeader);
            return result.Json<ApiResult<SendStarCoins>>();
        }

        /// <summary>
        /// 获取备份状态
        /// </summary>
        /// <param name="diskName"></param>
        /// <returns></returns>
        public static async ValueTask<ApiResult<DataEx<object>>> GetBackupStatus(string diskName,string username,int isAuthPhone=0)
        {
            // diskName, username and isAuthPhone become three path segments in that order;
            // isAuthPhone defaults to 0.
            var json=await Http.GetAsync(ApiUri.CPhoneGetBackUpsList+$"/{ diskName}/{username}/{isAuthPhone}", "application/json", VContext.AuthorizationHeader);
            return json.Json<ApiResult<DataEx<object>>>();
        }


        /// <summary>
        /// 验证配置
        /// </summary>
        /// <returns></returns>
        public static async ValueTask<ApiResult> CommunicationStarNote()
        {
            // The only call sent without the authorization header. The cast on null picks the
            // header-dictionary overload, and the config key is fixed in the query string.
            var json = await Http.GetAsync(ApiUri.SystemConfigSwitch+ "?configKey=communication_star_note", "application/json",(Dictionary<string, string>)null);
            return json.Json<ApiResult>();
        }

        /// <summary>
        /// 发送星币协商
        /// </summary>
        /// <returns></returns>
        public static async ValueTask<ApiResult> GetUserStaCoin(string coinsNum,int recordId)
        {
            // The username comes from VContext.User.username2, not from a parameter, and this body
            // is serialized with ToJson() instead of Json().
            var json = await Http.PostAsync(ApiUri.GetUserStarNote,
                new { 
                    username =VContext.User.username2,
                    coinsNum =coinsNum,
                    recordId= recordId,
                }.ToJson(), 
                "application/json", 10000, VContext.AuthorizationHeader);
            return json.Json<ApiResult>();
        }

        /// <summary>
        /// 保存用户操作行为记录
        /// </summary>
        /// <returns></returns>
        public static async void UserAddBehaviorInfo(string cardId,string sn,int analyseType,DateTime start)
        {
            // The method is async void, so callers cannot await it. Catching here keeps a failed
            // post from escaping as an unobserved exception and logs it through ex.Log() instead.
            try
            {
                // startTime comes from the given start, and endTime is taken at the moment of the
                // call, so the span runs from start until now. The server's reply is not read.
                var result = await Http.PostAsync(ApiUri.UserAddBehaviorInfo,
                   new
                   {
                       UserCardId = cardId,
                       sn = sn,
                       analyseType = analyseType,
                       startTime = start.GetMillisecondTimestampUTC1970(),
                       endTime = CommonEx.MillisecondTimestampUTC1970
                   }.ToJson(),
                   "application/json", 10000, VContext.AuthorizationHeader);
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        /// <summary>
        /// 获取配置红点开关状态
        /// </summary>
        /// <returns>返回:true: 为有优惠券，显示按钮，红点，false:是无卷</returns>
        public static async ValueTask<bool> IsCouponTemplet()
        {
            // Asks for the user's currently effective coupons; the parsed payload is a
            // CouponTemplets from the coupon page.
            var result = await Http.GetAsync(ApiUri.getEffectiveCoupon,
                "application/json", VContext.AuthorizationHeader);
            var resu = result.Json<ApiResult<pelriLin.Pages.Coupon.Index.CouponTemplets>>();
            // True only when effectiveCount is above zero; for example, a count of 0 means no
            // coupon, and the button and red dot are hidden.
            return resu.As().effectiveCount > 0;
        }
    }
}
