/*
 * Plain data holder for one purchase order record with no logic of its own, so callers set and
 * read every field. Here exceptTime is an int, while phoneList keeps a field of the same name as a
 * string.
 */
namespace vClientManage.Common
{
    public class resultData
    {
        public int payType { get; set; }
        public string description { get; set; }
        public int buyType { get; set; }
        public string myOrderNum { get; set; }
        public string diskName { get; set; }
        /// <summary>
        /// 会员套餐名
        /// </summary>
        public string buyVipType { get; set; }
        public string finishTime { get; set; }
        public int exceptTime { get; set; }
        public string ctime { get; set; }
        public string username { get; set; }
        public int buyTime { get; set; }
    }
}
