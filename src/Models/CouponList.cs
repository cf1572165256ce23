namespace pelriLin.Models
{
    /// <summary>
    /// 汽车平台赠送优惠券 模型类
    /// </summary>
    public class CouponList
    {
        public int? productId { get; set; }
        /// <summary>
        /// 优惠券名称        
        /// </summary>
        public string couponName { get; set; }

        public string couponValue { get; set; }
        /// <summary>
        /// 使用商品id
        /// </summary>
        public string products { get; set; }
        /// <summary>
        /// 失效时间
        /// </summary>
        public string expirationTime { get; set; }
        /// <summary>
        /// 使用门槛
        /// </summary>
        public string useThreshold { get; set; }
        /// <summary>
        /// 说明
        /// </summary>
        public string explain { get; set; }
        /// <summary>
        /// 优惠券的类型
        /// </summary>
        public int couponType { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public string expirationStartTime { get; set; }
    }
}
