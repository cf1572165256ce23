/*
 * Wraps the payment-side calls: paying an order by WeChat or star coins, checking an order's
 * result, listing coupons, and the two-step activation-code flow. Methods that take Msg gate their
 * result on ApiOk(res, Msg), while the others test IsSuccess directly. ActivationCodeUse reads
 * what a code offers, and ActivationCodeExchange then redeems it with the chosen buyType and
 * phoneId.
 */
using System;
using System.Threading.Tasks;
using pelriLin.Common;
using vClientManage.Common;

namespace pelriLin.tools
{
    /// <summary>
    /// 支付、订单结果、星币、优惠券、激活码
    /// </summary>
    public static partial class CloudPhoneBLL
    {
        /// <summary>
        /// 获取微信支付二维码（十六进制字节数组），失败返回 null，提示信息在 Msg
        /// </summary>
        public static async Task<string[]> GetWeChatQRCode(string myOrderNum, HttpBaseResponse Msg)
        {
            // Posts through Http.PostAsync<T> with the header given explicitly instead of going
            // through ApiPost. The string array is returned only when ApiOk passes.
            var res = await Http.PostAsync<ApiResult<string[]>>(ApiUri.CPhoneWeChatPay, new { myOrderNum }.ToJson(), "application/json", 10000, VContext.AuthorizationHeader);
            return ApiOk(res, Msg) ? res.As() : null;
        }

        /// <summary>
        /// 星币支付订单
        /// </summary>
        public static async Task<bool> CoinPayAwayCoin(string myOrderNum, HttpBaseResponse Msg)
        {
            var res = await ApiPost<ApiResult>(ApiUri.CPhoneStarcoin, new { myOrderNum });
            return ApiOk(res, Msg);
        }

        /// <summary>
        /// 查询订单支付结果，未支付或查询失败返回 null
        /// </summary>
        public static async Task<PayResult> GetOrderResultAsync(string myOrderNum)
        {
            // The order number is escaped, and a null order number becomes an empty value.
            var res = await ApiGet<ApiResult<PayResult>>(ApiUri.MoneyOrderResult + "?myOrderNum=" + Uri.EscapeDataString(myOrderNum ?? ""));
            return res != null && res.IsSuccess ? res.As() : null;
        }

        /// <summary>
        /// 未使用的优惠券
        /// </summary>
        public static async Task<getEffectiveCoupon<UserCoupon>> GetEffectiveCoupon()
        {
            // Effective and invalid coupons come from separate endpoints and use separate wrapper
            // types.
            var res = await ApiGet<ApiResult<getEffectiveCoupon<UserCoupon>>>(ApiUri.getEffectiveCoupon);
            return res != null && res.IsSuccess ? res.As() : null;
        }

        /// <summary>
        /// 已使用、已过期的优惠券
        /// </summary>
        public static async Task<getInvalidCoupon<Use>> GetInvalidCoupon()
        {
            var res = await ApiGet<ApiResult<getInvalidCoupon<Use>>>(ApiUri.getInvalidCoupon);
            return res != null && res.IsSuccess ? res.As() : null;
        }

        /// <summary>
        /// 使用激活码（兑换星币，或返回可兑换的云手机套餐与可续费的云手机），失败返回 null
        /// </summary>
        public static async Task<ActivationCode<PhoneList>> ActivationCodeUse(string code, int? phoneId, int? buyType, HttpBaseResponse Msg)
        {
            // The optional parts are appended only when they have a value, so code "A B", phoneId
            // 5 and buyType null give "?code=A%20B&phoneId=5".
            var url = ApiUri.StarcoinActivation + "?code=" + Uri.EscapeDataString(code ?? "")
                + (phoneId.HasValue ? "&phoneId=" + phoneId.Value : "")
                + (buyType.HasValue ? "&buyType=" + buyType.Value : "");
            var res = await ApiGet<ApiResult<ActivationCode<PhoneList>>>(url);
            return ApiOk(res, Msg) ? res.As() : null;
        }

        /// <summary>
        /// 激活码兑换云手机套餐（buyType 1：新购，2：续费 phoneId），失败返回 null
        /// </summary>
        public static async Task<ActivationCode<ResultData>> ActivationCodeExchange(string code, int? phoneId, int buyType, HttpBaseResponse Msg)
        {
            // phoneId may be null in the body, while buyType is always sent.
            var res = await ApiPost<ApiResult<ActivationCode<ResultData>>>(ApiUri.ExchangeActivationCode, new { code, phoneId, buyType });
            return ApiOk(res, Msg) ? res.As() : null;
        }
    }
}
