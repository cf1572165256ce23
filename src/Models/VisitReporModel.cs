namespace pelriLin.Models
{
    /// <summary>
    /// 会员用户访问信息
    /// </summary>
    public class VisitReporModel
    {
        /// <summary>
        /// 用户访问设备IP地址
        /// </summary>
        public string addIp { get; set; }

        /// <summary>
        /// 用户访问网址地址
        /// </summary>
        public string url { get; set; }

        /// <summary>
        /// 访问网址对应的供应商名称
        /// </summary>
        public string nserName { get; set; }

        public int accessType { get{ return 5; } }

        public int loginType { get; set; } = 2;
      

        /// <summary>
        /// 设备名称
        /// </summary>
        public string mobileDevices { get; set; }
    }
}
