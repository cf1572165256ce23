/*
 * Queues tracking records and posts them in batches as JSON to a reporting endpoint. Report turns
 * each argument into a username/timestamp/visitType record under a lock on the shared list. Submit
 * takes a snapshot of that list, clears it and posts the snapshot. If the response is missing or
 * unsuccessful, the batch goes back to the front of the queue, so its order is kept for the next
 * attempt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace pelriLin.Business
{
    /// <summary>
    /// 埋点访问类型
    /// </summary>
    public enum VDRVisitType
    {
        /// <summary>
        /// 注册页勾选协议
        /// </summary>
        _1 = 1,
        /// <summary>
        /// 注销账号
        /// </summary>
        _2 = 2,
        /// <summary>
        /// 打开注册页
        /// </summary>
        _3 = 3,
        /// <summary>
        /// 登录
        /// </summary>
        _10 = 10,
        /// <summary>
        /// 点击活动弹窗
        /// </summary>
        _14 = 14,
        /// <summary>
        /// 备份
        /// </summary>
        _16 = 16,
        /// <summary>
        /// 切换站点
        /// </summary>
        _17 = 17,
        /// <summary>
        /// 续费云手机
        /// </summary>
        _18 = 18,
        /// <summary>
        /// 购买云手机
        /// </summary>
        _19 = 19,
        /// <summary>
        /// 购买云盘
        /// </summary>
        _20 = 20,
        /// <summary>
        /// 购买星币
        /// </summary>
        _22 = 22,
    }

    /// <summary>
    /// 埋点记录：账号、时间戳、访问类型
    /// </summary>
    public class VDataReportArgs<T1, T2, T3>
    {
        public T1 username { get; set; }
        public T2 timestamp { get; set; }
        public T3 visitType { get; set; }

        public VDataReportArgs(T1 username, T2 timestamp, T3 visitType)
        {
            this.username = username;
            this.timestamp = timestamp;
            this.visitType = visitType;
        }
    }

    /// <summary>
    /// 数据上报（埋点）：记录先入队，定时或立即批量提交
    /// </summary>
    public class VDataReporting
    {
        /// <summary>
        /// Shared between Report and the continuation of the async Submit, so every access happens
        /// inside lock(items).
        /// </summary>
        private readonly List<object> items = new List<object>();

        /// <summary>
        /// 上报：args/arg2 为（账号, 时间戳, 访问类型）形状的记录，按属性顺序取值；
        /// 无参数或 immediately 为 true 时提交队列
        /// </summary>
        public void Report(object args = null, object arg2 = null, bool immediately = false)
        {
            lock (items)
            {
                // Null arguments are skipped, so Report(x) queues one record and Report() queues
                // none.
                foreach (var item in new[] { args, arg2 }.Where(x => x != null))
                {
                    items.Add(ToRecord(item));
                }
            }
            // Calling Report with no records requests a flush; when immediately is false and
            // records are given, they only wait in the queue.
            if (immediately || (args == null && arg2 == null))
            {
                Submit();
            }
        }

        /// <summary>
        /// 统一为 {username, timestamp, visitType}
        /// </summary>
        private static object ToRecord(object args)
        {
            // Values are taken in the order reflection returns the properties, so new { u, t, v }
            // becomes username=u, timestamp=t, visitType=v. An object with fewer than three
            // properties is queued unchanged, and any property after the third is ignored.
            var values = args.GetType().GetProperties().Select(p => p.GetValue(args)).ToArray();
            if (values.Length < 3)
                return args;
            return new VDataReportArgs<string, long, int>(values[0]?.ToString(), Convert.ToInt64(values[1]), Convert.ToInt32(values[2]));
        }

        /// <summary>
        /// Callers cannot await an async void method, and it returns at its first await, so Report
        /// does not wait for the network.
        /// </summary>
        private async void Submit()
        {
            List<object> list;
            lock (items)
            {
                if (items.Count == 0)
                    return;
                // Snapshot and clear happen together under the lock, so records reported during
                // the post go into a new batch.
                list = items.ToList();
                items.Clear();
            }
            try
            {
                var res = (await Http.PostAsync(ApiUri.DataReporting, list.ToJson(), "application/json", 10000, VContext.AuthorizationHeader)).Json<ApiResult>();
                if (res == null || !res.IsSuccess)
                {
                    lock (items)
                    {
                        // The batch is requeued ahead of anything reported in the meantime. If the
                        // post throws instead, the batch is logged and dropped.
                        items.InsertRange(0, list);
                    }
                }
            }
            catch (Exception ex)
            {
                VLoggin.Log(ex);
            }
        }
    }
}
