using System.Collections.Generic;
using System.Threading.Tasks;

namespace pelriLin.tools
{
    /// <summary>
    /// 云手机业务接口（各功能区的方法分别写在 CloudPhoneBLL.&lt;Area&gt;.cs 中）
    /// </summary>
    public static partial class CloudPhoneBLL
    {
        /// <summary>
        /// 请求的统一结果处理：把 ApiResult 的 msg（与 data 的文本）交给 Msg，返回是否成功
        /// </summary>
        private static bool ApiOk<T>(ApiResult<T> res, HttpBaseResponse Msg)
        {
            if (Msg != null)
            {
                Msg.msg = res == null ? "网络异常，请稍后再试" : res.msg;
                Msg.data = res?.data?.ToString();
            }
            return res != null && res.IsSuccess;
        }

        /// <summary>
        /// GET 并解析为 T（带登录头）
        /// </summary>
        private static async Task<T> ApiGet<T>(string url, Dictionary<string, string> headers = null)
        {
            return (await Http.GetAsync(url, "application/json", headers ?? VContext.AuthorizationHeader)).Json<T>();
        }

        /// <summary>
        /// POST json 并解析为 T（带登录头）
        /// </summary>
        private static async Task<T> ApiPost<T>(string url, object args, Dictionary<string, string> headers = null)
        {
            return (await Http.PostAsync(url, args == null ? null : args.ToJson(), "application/json", 10000, headers ?? VContext.AuthorizationHeader)).Json<T>();
        }
    }
}
