/*
 * Plain property holders for order and coin records, with no logic. Almost every value is kept as
 * text, amounts and times included, and parsing it is left to whoever reads them.
 */
namespace pelriLin
{
    /// <summary>
    /// 云手机扩容订单
    /// </summary>
    public class StarOrderItem
    {
        public string myOrderNum { get; set; }
        public string diskName { get; set; }
        public string bSize { get; set; }
        public string payType { get; set; }
        public string singleStar { get; set; }
        public string singleMoney { get; set; }
        public string validTime { get; set; }
        public string finishTime { get; set; }
        public string cTime { get; set; }
        public string exceptTime { get; set; }
        public string finishPay { get; set; }
        public string StarOrderDescription { get; set; }
        /// <summary>
        /// Both this and Money are plain text; nothing here ties them to bSize or singleMoney.
        /// </summary>
        public string StarOrderPrice { get; set; }
        public string Money { get; set; }
    }

    /// <summary>
    /// 云盘空间订单
    /// </summary>
    public class DiskSpaceObj
    {
        public string myOrderNum { get; set; }
        public string buyType { get; set; }
        public string cloudSize { get; set; }
        /// <summary>
        /// An int, unlike the text fields around it, so coupon types compare as numbers.
        /// </summary>
        public int couponType { get; set; }
        public string couponValue { get; set; }
        public string termOfValidity { get; set; }
        public string totalPriceValue { get; set; }
        public string ctime { get; set; }
        public string expireTime { get; set; }
        public string payType { get; set; }
        public string finishTime { get; set; }
    }

    /// <summary>
    /// 星币记录
    /// </summary>
    public class vrecord
    {
        /// <summary>
        /// Num is an int, while the id beside it is text.
        /// </summary>
        public int Num { get; set; }
        public string id { get; set; }
        public string content { get; set; }
        public string singleCoins { get; set; }
        public string totalAmount { get; set; }
        public string totalStarCoin { get; set; }
        public string myOrderNum { get; set; }
        public string finishPay { get; set; }
        public string payType { get; set; }
        public string buyTime { get; set; }
        public string ctime { get; set; }
        public string time { get; set; }
    }
}
