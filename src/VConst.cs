using pelriLin.Models;

namespace pelriLin
{
    /// <summary>
    /// 常量
    /// </summary>
    public class VConst
    {
        /// <summary>
        /// 验证码已发送
        /// </summary>
        public const string PHONE_CODE_MSG = "验证码已发送";

        /// <summary>
        /// 授权码
        /// </summary>
        public static string Certification = "";
        /// <summary>
        /// 文件服务器授权码
        /// </summary>
        public static string FileServerCertification = "";
        /// <summary>
        /// 程序名称
        /// </summary>
        public static string ProductName = "";

        /// <summary>
        /// 文件服务
        /// </summary>
        public static string FileServer = null;
    }
}
