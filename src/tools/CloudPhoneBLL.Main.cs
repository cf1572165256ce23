/*
 * Fetches the customer-service center address; success is whatever ApiOk reports for the reply,
 * with Msg passed along.
 */
using System.Threading.Tasks;

namespace pelriLin.tools
{
    public static partial class CloudPhoneBLL
    {
        /// <summary>
        /// 获取客服中心地址，成功时地址在 Msg.data
        /// </summary>
        public static async Task<bool> GetCusUrl(HttpBaseResponse Msg)
        {
            var res = await ApiGet<ApiResult>(ApiUri.CPhoneCusUrl);
            return ApiOk(res, Msg);
        }
    }
}
