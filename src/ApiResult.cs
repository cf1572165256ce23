/*
 * Wraps a response envelope that has string status fields and a dynamic data payload, and converts
 * that payload into typed objects. IsSuccess is true only when status is "0". As() turns the whole
 * payload into text, rewrites empty and null values, and parses it into T. As<V> follows a dotted
 * path through the payload and parses the node it reaches. Both return default when data is null.
 */
using Newtonsoft.Json;
using System;
using System.Linq;

namespace pelriLin
{
    public class ApiResult<T>: IApiResult<T>
    {
        /// <summary>
        /// 返回标志：0表示成功，非0表示错误（ERROR_CODE），1表示缺少参数，2表示……，以此类推
        /// </summary>
        public string type { get; set; }
        /// <summary>
        /// 返回状态说明
        /// </summary>
        public string status { get; set; }
        /// <summary>
        /// ERROR_CODE
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 返回信息
        /// </summary>
        public string msg { get; set; }
        /// <summary>
        /// 错误信息，当status:-1时打印的错误信息
        /// </summary>
        public string msg_error { get; set; }
        /// <summary>
        /// 返回数据集
        /// </summary>
        public dynamic data { get; set; }

        /// <summary>
        /// 成功标识
        /// </summary>
        public bool IsSuccess { get { return this.status == "0";  } }

        /// <summary>
        /// msg 是否包含其中任一词
        /// </summary>
        public bool State(params string[] words)
        {
            // False when msg is null or words is empty; matching is case-sensitive substring
            // search.
            return this.msg != null && words.Any(x => this.msg.Contains(x));
        }

        public T As()
        {
            if (this.data == null)
                return default(T);

            // Example: {"a":null,"b":1} becomes {"a":"","b":1}; a null with no comma after it is
            // left unchanged.
            string result = this.data.ToString().Replace(": ,", ":\"\",").Replace(  ": null,", ":\"\",").Replace( ":null,", ":\"\",");
            return result.ToEntity<T>();
        }

        /// <summary>
        /// 转格式
        /// </summary>
        /// <typeparam name="V"></typeparam>
        /// <param name="path">如果是数组，则第一个元素 path='0'</param>
        public V As<V>(string path)
        {
            if (this.data == null)
                return default(V);

            if (string.IsNullOrWhiteSpace(path))
                return default(V);

            // 以 "data" 开头的路径从 data 本身算起（data 可以是数值/文本）
            var keys = path.Split('.');
            // "data.items.0" starts at data and indexes "items" then "0"; "items.0" leaves d null,
            // so the first key is read from data.
            dynamic d = keys[0] == "data" ? this.data : null;
            foreach (var item in keys.Skip(keys[0] == "data" ? 1 : 0))
            {
                if (d != null)
                {
                    d = d[item];
                }
                else
                {
                    d = this.data[item];
                }
            }

            if (d == null)
                return default(V);

            // Unlike As(), the node's text is parsed without the null-to-empty rewriting.
            return JsonExtends.ToEntity<V>(d.ToString());
        }
    }
}
