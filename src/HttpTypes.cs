/*
 * Shapes for request outcomes. IApiResult describes a response with status, code, messages and
 * dynamic data, and HttpError a server error body. HttpResult is an outcome built locally, coded
 * with negative status texts.
 */
using System;

namespace pelriLin
{
    /// <summary>
    /// 接口返回结果
    /// </summary>
    public interface IApiResult<T>
    {
        string type { get; set; }
        string status { get; set; }
        string code { get; set; }
        string msg { get; set; }
        string msg_error { get; set; }
        dynamic data { get; set; }
        bool IsSuccess { get; }
        T As();
    }

    /// <summary>
    /// 不指定数据类型的接口返回结果（As() 得到 data 的文本）
    /// </summary>
    public class ApiResult : ApiResult<string>
    {
    }

    /// <summary>
    /// 服务端异常返回（Spring 错误体）
    /// </summary>
    public class HttpError
    {
        public string timestamp { get; set; }
        public string status { get; set; }
        public string error { get; set; }
        public string message { get; set; }
        public string path { get; set; }
    }

    /// <summary>
    /// 本地生成的请求错误结果
    /// </summary>
    public class HttpResult
    {
        /// <summary>
        /// 一般错误
        /// </summary>
        public const string Error = "-1";
        /// <summary>
        /// 网络错误
        /// </summary>
        public const string NetworkError = "-2";
        /// <summary>
        /// 服务器错误
        /// </summary>
        public const string ServerError = "-3";

        /// <summary>
        /// The status is text, so it can hold the constants above directly.
        /// </summary>
        public string status { get; set; }
        public string msg { get; set; }
        public string msg_error { get; set; }

        /// <summary>
        /// 带提示信息的错误结果
        /// </summary>
        public static HttpResult SetMsg(string code, string msg)
        {
            // msg_error stays null here; only SetError fills it.
            return new HttpResult { status = code, msg = msg };
        }

        /// <summary>
        /// 带错误详情的错误结果
        /// </summary>
        public static HttpResult SetError(string code, string error)
        {
            // The message is picked by code alone. NetworkError gets the network text, and every
            // other code, Error and ServerError included, gets the busy-server text.
            return new HttpResult
            {
                status = code,
                msg = code == NetworkError ? "网络连接失败，请检查网络" : "服务器繁忙，请稍后再试",
                msg_error = error
            };
        }
    }
}
