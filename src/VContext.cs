/*
 * Holds the signed-in session as static, process-wide state: the current user, login flags and
 * time, service addresses, and fixed lists for forms. The API, cloud disk and ticket headers are
 * rebuilt on every read from User and ticketServicePass, so they follow whoever is logged in at
 * that moment. CpuNum runs its WMI query once and caches the answer. Headers shapes the API header
 * dictionary, and SR<T> gives one shared instance per type.
 */
using System;
using System.Collections.Generic;
using System.Management;
using pelriLin.Business;
using pelriLin.Models;

namespace pelriLin
{
    /// <summary>
    /// 程序运行上下文（当前登录用户及其请求头）
    /// </summary>
    public static class VContext
    {
        /// <summary>
        /// 当前用户，未登录时为空用户
        /// </summary>
        public static UserModel User
        {
            get { return user; }
            // The setter swaps null for a fresh empty UserModel and the field starts non-null, so
            // reading User through this property never yields null.
            set { user = value ?? new UserModel(); }
        }
        private static UserModel user = new UserModel();

        /// <summary>
        /// 是否已登录
        /// </summary>
        public static bool IsLogin { get; set; }

        /// <summary>
        /// 登录方式
        /// </summary>
        public static LoginMethod LoginMethod { get; set; }

        /// <summary>
        /// 登录时间（UTC 毫秒）
        /// </summary>
        public static long LoginTime { get; set; }

        /// <summary>
        /// 本次登录的访问记录 id
        /// </summary>
        public static string UserVisitId { get; set; }

        /// <summary>
        /// 企业QQ地址
        /// </summary>
        public static string qqUrl { get; set; }

        /// <summary>
        /// 问题单系统地址
        /// </summary>
        public static string ticketSystemIp { get; set; }

        /// <summary>
        /// 问题单系统口令
        /// </summary>
        public static string ticketServicePass { get; set; }

        /// <summary>
        /// 是否有体验卡
        /// </summary>
        public static bool HCardTrial { get; set; }

        /// <summary>
        /// 数据上报
        /// </summary>
        public static VDataReporting DataReporting { get; } = new VDataReporting();

        /// <summary>
        /// 接口请求头（由当前用户的 token 得出；未登录时不带 Authorization，读出为 ""）
        /// </summary>
        public static Headers AuthorizationHeader => new Headers(User?.token);

        /// <summary>
        /// 云盘（NextCloud）请求头
        /// </summary>
        public static Dictionary<string, string> CloundAuthorizationHeader => new Dictionary<string, string> { { "Authorization", User?.token ?? "" } };

        /// <summary>
        /// 问题单系统请求头
        /// </summary>
        public static Dictionary<string, string> QuestionAuthorizationHeader => new Dictionary<string, string> { { "Authorization", ticketServicePass ?? "" } };

        /// <summary>
        /// Null means not looked up yet; "" means the lookup ran and found nothing or failed.
        /// </summary>
        private static string cpuNum;
        /// <summary>
        /// 设备号（CPU 序列号）
        /// </summary>
        public static string CpuNum
        {
            get
            {
                if (cpuNum == null)
                {
                    // Set to "" before querying so that even a failed query leaves a cached value
                    // and the WMI search is not repeated.
                    cpuNum = "";
                    try
                    {
                        using (var searcher = new ManagementObjectSearcher("select ProcessorId from Win32_Processor"))
                        {
                            foreach (var item in searcher.Get())
                            {
                                // Only the first processor returned is read; a missing ProcessorId
                                // becomes "".
                                cpuNum = item["ProcessorId"]?.ToString() ?? "";
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged rather than thrown, and the getter then returns "".
                        VLoggin.Log(ex);
                    }
                }
                return cpuNum;
            }
        }

        /// <summary>
        /// 学历
        /// </summary>
        public static List<string> Educations { get; } = new List<string> { "小学", "初中", "高中", "中专", "大专", "本科", "硕士", "博士" };

        /// <summary>
        /// 职业
        /// </summary>
        public static List<string> Occupations { get; } = new List<string> { "学生", "教师", "公务员", "医护人员", "IT/互联网", "金融", "销售", "服务业", "制造业", "自由职业", "个体经营", "其他" };

        /// <summary>
        /// 省市（[{name, city:[{name}]}]）
        /// </summary>
        public static dynamic Citys { get; } = CityData.Load();
    }

    /// <summary>
    /// 请求头：空的 Authorization 不加入（HttpClient 不接受空值），读取不存在的头得到 ""
    /// </summary>
    public class Headers : Dictionary<string, string>
    {
        /// <summary>
        /// A null or empty token adds no Authorization entry, so a logged-out user sends no such
        /// header.
        /// </summary>
        public Headers(string token)
        {
            if (!string.IsNullOrEmpty(token)) Add("Authorization", token);
        }

        /// <summary>
        /// The new indexer is read-only and hides the base one only through a Headers-typed
        /// reference; a missing key reads as "" instead of throwing KeyNotFoundException, and
        /// entries must be added with Add.
        /// </summary>
        public new string this[string key] => TryGetValue(key, out var value) ? value : "";
    }

    /// <summary>
    /// 单例
    /// </summary>
    public static class SR<T> where T : new()
    {
        /// <summary>
        /// A static property initializer runs once per closed generic type, so SR&lt;X&gt;.Instace
        /// is one shared X for the process; T needs a public parameterless constructor.
        /// </summary>
        public static T Instace { get; } = new T();
    }
}
