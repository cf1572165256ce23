namespace pelriLin.Models
{
    public class UpgradeVerisonInfo
    {
        public string id { get; set; }
        public string fileId { get; set; }
        /// <summary>
        /// 下载地址
        /// </summary>
        public string downUrl { get; set; }
        /// <summary>
        /// 新版本格式（如：2.0.0.29）
        /// </summary>
        public string newVersion { get; set; }

        public string newVersionInfo { get; set; }

        /// <summary>
        /// 版本code
        /// </summary>
        public int? versionCode { get; set; }
        public string type { get; set; }

        /// <summary>
        /// 大小，字节数，前端计算M级
        /// </summary>
        public long fileSize { get; set; }

        public string createTime { get; set; }
        /// <summary>
        /// 文件MD5值
        /// </summary>
        public string md5 { get; set; }

        /// <summary>
        /// 升级类型，true，强制升级，false，静默升级（静默升级为提醒升级）
        /// </summary>
        public bool necessary { get; set; }
    }
}
