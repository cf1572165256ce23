namespace pelriLin.Models
{
    public class CouponModel
    {
        public int id { get; set; }
        /// <summary>
        /// 优惠券面值
        /// </summary>
        public string couponValue { get; set; }
        /// <summary>
        /// 优惠券最大面值
        /// </summary>
        public double maxValue { get; set; }
        /// <summary>
        /// 优惠券名称
        /// </summary>
        public string couponName { get; set; }
        ///<summary>
        ///可以通用的产品天数
        ///</summary>
        public string onlyDay { get; set; }
        /// <summary>
        /// 使用商品id
        /// </summary>
        public string products { get; set; }
        /// <summary>
        /// 失效时间
        /// </summary>
        public string expirationTime { get; set; }

        /// <summary>
        /// 顯示名字
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// 优惠券的类型
        /// </summary>
        public int couponType { get; set; }

        /// <summary>
        /// 使用状态
        /// </summary>
        public int useStatus { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        public string termOfValidity { get; set; }

    }
}
