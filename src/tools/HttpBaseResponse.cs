namespace pelriLin.tools
{
    /// <summary>
    /// CloudPhoneBLL 请求的附带结果：服务端返回的提示信息与数据
    /// </summary>
    public class HttpBaseResponse
    {
        /// <summary>
        /// 返回信息
        /// </summary>
        public string msg { get; set; }
        /// <summary>
        /// 返回数据
        /// </summary>
        public string data { get; set; }
    }
}
