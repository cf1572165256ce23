global using PayResult = pelriLin.Common.PayResult;
// 钱包页(Pages.Wallet)用它自己的 PayResult(字符串字段)，主页面(Pages.Main)的 PayResult 是页面；其余调用方先找到这个

namespace pelriLin.Common
{
    /// <summary>
    /// 订单支付结果查询
    /// </summary>
    public class PayResult
    {
        /// <summary>
        /// 0-未支付/失败，1-支付成功
        /// </summary>
        public int payResult { get; set; }
        public string time { get; set; }
        /// <summary>
        /// 支付方式，0 微信支付，1 支付宝支付 2 余额支付，3 账号支付，4星币支付
        /// </summary>
        public int payType { get; set; }
        public string StarCoin { get; set; }
        public string price { get; set; }
    }
}
