using System.Windows.Media.Imaging;

namespace pelriLin.Pages.CloudPhone
{
    public class AccoutAuth
    {
        /// <summary>
        /// 云盘名称
        /// </summary>
        public string mainUser { get; set; }
        /// <summary>
        /// 账号名称
        /// </summary>
        public string diskName { get; set; }
        /// <summary>
        /// 类别
        /// </summary>
        public string type { get; set; }
    }

    public class switchResult
    {
        /// <summary>
        /// SN
        /// </summary>
        public string sn { get; set; }
        /// <summary>
        /// 类别
        /// </summary>
        public string type { get; set; }
    }

    public class EnablePhone
    {
        /// <summary>
        /// sn号
        /// </summary>
        public string SN { get; set; }
        /// <summary>
        /// 0-未知， 1-开启， 2-关闭
        /// </summary>
        public int EnableType { get; set; }
        /// <summary>
        /// 状态信息
        /// </summary>
        public string EnableTypeMsg { get; set; }
        /// <summary>
        /// IP地址
        /// </summary>
        public string IP { get; set; }
        /// <summary>
        /// 手机名
        /// </summary>
        public string PhoneName { get; set; }
    }

    public class Banner
    {
        /// <summary>
        /// ID
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 链接
        /// </summary>
        public string fdfsUrlOne { get; set; }
        /// <summary>
        /// 类别
        /// # 类型;0-url, 1-文章, 2-套餐升级
        /// </summary>
        public int type { get; set; }
        /// <summary>
        /// 参数
        /// </summary>
        public string Params { get; set; }
        /// <summary>
        /// 参数对象
        /// </summary>
        public BannerParams BParams { get; set; }
        /// <summary>
        /// 图片路径
        /// </summary>
        public string ImagePath { get; set; }
        /// <summary>
        /// 图片资源
        /// </summary>
        public BitmapSource ImageSource { get; set; }
    }

    public class BannerParams
    {
        /// <summary>
        /// 链接
        /// </summary>
        public string url { get; set; }
    }
}
