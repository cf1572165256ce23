namespace pelriLin
{
    /// <summary>
    /// 个人信息
    /// </summary>
    public class PersonalInfoModel
    {
        /// <summary>
        /// 昵称
        /// </summary>
        public string surfaceName { get; set; }
        public string sex { get; set; }
        /// <summary>
        /// 所在地（省 市，空格分隔）
        /// </summary>
        public string workAddr { get; set; }
        public string education { get; set; }
        public string job { get; set; }
        public string phone { get; set; }
        public string email { get; set; }
    }

    /// <summary>
    /// 首页活动弹窗
    /// </summary>
    public class ActivityE
    {
        public System.Collections.Generic.List<ActivityModel> activity { get; set; }
    }

    /// <summary>
    /// 活动
    /// </summary>
    public class ActivityModel
    {
        public string id { get; set; }
        public string title { get; set; }
        /// <summary>
        /// 内容（富文本）
        /// </summary>
        public string content { get; set; }
        /// <summary>
        /// 图片地址
        /// </summary>
        public string fdfsUrlOne { get; set; }
        /// <summary>
        /// 0 打开链接
        /// </summary>
        public string type { get; set; }
        /// <summary>
        /// 跳转参数(json 文本)
        /// </summary>
        public string Params { get; set; }
        public ActivityParams BParams => Params?.Json<ActivityParams>() ?? new ActivityParams();
    }

    public class ActivityParams
    {
        public string url { get; set; }
    }
}
