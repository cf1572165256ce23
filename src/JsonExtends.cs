/*
 * Wraps Json.NET. Every serializing method uses default settings. ToEntity reads with ReadSettings
 * and special-cases blank input and plain strings, and the string overload of Json<T> forwards to
 * it. IsValidJson is a separate check for object or array text.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace pelriLin
{
    /// <summary>
    /// JSON 序列化扩展
    /// </summary>
    public static class JsonExtends
    {
        /// <summary>
        /// Nulls are skipped and unknown members ignored. DateParseHandling.None keeps date-like
        /// text as strings instead of DateTime when reading into untyped tokens.
        /// </summary>
        static readonly JsonSerializerSettings ReadSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
        };

        /// <summary>
        /// 反序列化
        /// </summary>
        public static T Json<T>(this string json) => ToEntity<T>(json);

        /// <summary>
        /// 序列化
        /// </summary>
        public static string Json(this object obj) => ToJson(obj);

        /// <summary>
        /// 序列化
        /// </summary>
        public static string Json<T>(this T obj, Formatting formatting) => JsonConvert.SerializeObject(obj, formatting);

        /// <summary>
        /// 序列化
        /// </summary>
        public static string ToJson(this object obj) => JsonConvert.SerializeObject(obj);

        /// <summary>
        /// 序列化
        /// </summary>
        public static string ToJson(this object obj, Formatting formatting) => JsonConvert.SerializeObject(obj, formatting);

        /// <summary>
        /// 反序列化；空文本得到默认值，string 接受不带引号的原文
        /// </summary>
        public static T ToEntity<T>(this string json)
        {
            // Blank input gives default(T): null for reference types and 0 for numbers.
            if (string.IsNullOrWhiteSpace(json))
                return default(T);
            // For string, text without a leading quote is returned unchanged and untrimmed: abc
            // gives abc, while "abc" in quotes is parsed to abc.
            if (typeof(T) == typeof(string) && !json.TrimStart().StartsWith("\""))
                return (T)(object)json;
            return JsonConvert.DeserializeObject<T>(json, ReadSettings);
        }

        /// <summary>
        /// 是否为 JSON 对象或数组
        /// </summary>
        public static bool IsValidJson(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                return false;
            json = json.Trim();
            // A cheap bracket check runs first, so scalars such as 1 or true return false without
            // parsing.
            if (!(json.StartsWith("{") && json.EndsWith("}")) && !(json.StartsWith("[") && json.EndsWith("]")))
                return false;
            try
            {
                JToken.Parse(json);
                return true;
            }
            catch (JsonReaderException)
            {
                return false;
            }
        }
    }
}
