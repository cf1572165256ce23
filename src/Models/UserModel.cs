using System.Collections.Generic;

namespace pelriLin.Models
{
    /// <summary>
    /// 登录方式
    /// </summary>
    public enum LoginMethod
    {
        /// <summary>
        /// 账号密码
        /// </summary>
        _00 = 0,
        /// <summary>
        /// 微信
        /// </summary>
        _01 = 1,
        /// <summary>
        /// QQ
        /// </summary>
        _02 = 2,
        /// <summary>
        /// 其他第三方
        /// </summary>
        _03 = 3,
        WeChart = _01,
        QQ = _02,
    }

    /// <summary>
    /// 登录用户
    /// </summary>
    public class UserModel
    {
        /// <summary>
        /// 账号
        /// </summary>
        public string username { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        public string username2 { get; set; }
        /// <summary>
        /// 显示用（打码）手机号
        /// </summary>
        public string username3 { get; set; }
        /// <summary>
        /// 加密后的密码
        /// </summary>
        public string password { get; set; }
        /// <summary>
        /// 明文密码
        /// </summary>
        public string password2 { get; set; }
        /// <summary>
        /// 状态：2 未设置密码，3 需绑定手机号
        /// </summary>
        public string status { get; set; }
        /// <summary>
        /// 登录令牌
        /// </summary>
        public string token { get; set; }
        /// <summary>
        /// 登录方式
        /// </summary>
        public LoginMethod LoginMethod { get; set; }
        /// <summary>
        /// 云盘服务地址
        /// </summary>
        public string nextCloudIp { get; set; }
        /// <summary>
        /// 云盘内网地址
        /// </summary>
        public string nextLocalNetworkIp { get; set; }
        /// <summary>
        /// 赠送的优惠券
        /// </summary>
        public List<CouponList> couponList { get; set; }
        /// <summary>
        /// 切换账号列表的显示标记
        /// </summary>
        public object tag { get; set; }
    }

    /// <summary>
    /// 客服信息
    /// </summary>
    public class CustomerInfo
    {
        public string qqUrl { get; set; }
    }
}
