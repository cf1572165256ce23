namespace pelriLin.Common
{
    /// <summary>
    /// 订单（下单接口返回；钱包充值、星币、云盘、云手机订单共用）
    /// </summary>
    public class OrderObj
    {
        /// <summary>
        /// 云手机名称
        /// </summary>
        public string diskName { get; set; }
        /// <summary>
        /// 价格
        /// </summary>
        public string totalAmount { get; set; }
        /// <summary>
        /// 价格
        /// </summary>
        public string priceCoins { get; set; }
        /// <summary>
        /// 价格
        /// </summary>
        public string price { get; set; }
        /// <summary>
        /// 购买类型，0-新购，1-续费
        /// </summary>
        public string buyVipType { get; set; }
        /// <summary>
        /// 总价
        /// </summary>
        public string totalCoins { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string description { get; set; }
        public string ctime { get; set; }
        public string myOrderNum { get; set; }
        /// <summary>
        /// 星币
        /// </summary>
        public int starCoin { get; set; }
        /// <summary>
        /// 赠送星币
        /// </summary>
        public int giveStarNum { get; set; }
        /// <summary>
        /// 优惠内容
        /// </summary>
        public string preferentialContent { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public string quantity { get; set; }
        /// <summary>
        /// 套餐金额
        /// </summary>
        public string cloudPhoneMoney { get; set; }
        /// <summary>
        /// 续费星盘金额
        /// </summary>
        public string rbdMoney { get; set; }
        /// <summary>
        /// 优惠券类型（4：折扣券）
        /// </summary>
        public int couponType { get; set; }
        /// <summary>
        /// 优惠额（折扣券为折扣）
        /// </summary>
        public string couponValue { get; set; }
        /// <summary>
        /// 支付方式，0 微信支付，1 支付宝支付 2 余额支付，3 账号支付，4星币支付，5激活码兑换
        /// </summary>
        public int payType { get; set; }
        /// <summary>
        /// 激活码
        /// </summary>
        public string activationCode { get; set; }
        /// <summary>
        /// 购买类型（2：续费）
        /// </summary>
        public int buyType { get; set; }
        /// <summary>
        /// 续费星盘天数
        /// </summary>
        public string renewRbdDay { get; set; }
        /// <summary>
        /// 续费星盘金额
        /// </summary>
        public string renewRbdMoney { get; set; }
        /// <summary>
        /// 支付状态
        /// </summary>
        public string finishPay { get; set; }
        /// <summary>
        /// 支付时间
        /// </summary>
        public string finishTime { get; set; }
        /// <summary>
        /// 到期时间
        /// </summary>
        public string exceptTime { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public string singlePrice { get; set; }
        /// <summary>
        /// 总价
        /// </summary>
        public string amountPrice { get; set; }
    }
}
