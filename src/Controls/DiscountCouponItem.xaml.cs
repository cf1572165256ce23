/*
 * Shows one coupon. Each text property reads and writes a named label or text block directly
 * instead of using bindings, so an assignment shows at once. Only btnUse gets the control as its
 * DataContext, which lets a click handler reach the coupon's data through it.
 */
using System.Windows;
using System.Windows.Controls;

namespace pelriLin.Controls
{
    /// <summary>
    /// 优惠券（代金券、折扣券）展示项
    /// </summary>
    public partial class DiscountCouponItem : UserControl
    {
        private string isOvertime;

        public DiscountCouponItem()
        {
            InitializeComponent();
            // 使用按钮的 DataContext 即本优惠券
            btnUse.DataContext = this;
        }

        /// <summary>
        /// 适用商品：1 云手机，2 云盘，3 星盘，4 星币
        /// </summary>
        public int productId { get; set; }

        /// <summary>
        /// 是否即将过期（"1"：剩余3天及以内）
        /// </summary>
        public string IsOvertime
        {
            get { return isOvertime; }
            set
            {
                isOvertime = value;
                // Only the exact text "1" shows lbOvertime; null or any other value collapses it
                // and hides whatever Overtime put there.
                lbOvertime.Visibility = value == "1" ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 剩余天数
        /// </summary>
        public string Overtime
        {
            // Writes the same label that IsOvertime shows or hides, so the day count is visible
            // only while IsOvertime is "1".
            get { return lbOvertime.Content as string; }
            set { lbOvertime.Content = value; }
        }

        /// <summary>
        /// 优惠券名称
        /// </summary>
        public string HeadContent
        {
            get { return lbHead.Content as string; }
            set { lbHead.Content = value; }
        }

        /// <summary>
        /// 优惠额（折扣券为折扣）
        /// </summary>
        public string DiscountPrice
        {
            get { return lbDiscountPrice.Content as string; }
            // Fills both lbDiscountPrice and lbDiscount with one value, but the getter reads only
            // lbDiscountPrice.
            set { lbDiscountPrice.Content = lbDiscount.Content = value; }
        }

        /// <summary>
        /// 使用门槛
        /// </summary>
        public string Price
        {
            get { return lbPrice.Content as string; }
            set { lbPrice.Content = value; }
        }

        /// <summary>
        /// 适用商品
        /// </summary>
        public string Products
        {
            get { return lbProducts.Content as string; }
            set { lbProducts.Content = value; }
        }

        /// <summary>
        /// 有效期
        /// </summary>
        public string Indate
        {
            get { return lbIndate.Content as string; }
            set { lbIndate.Content = value; }
        }

        /// <summary>
        /// 说明
        /// </summary>
        public string Explain
        {
            get { return tbExplain.Text; }
            set { tbExplain.Text = value; }
        }

        /// <summary>
        /// 使用状态
        /// </summary>
        public string whetherUseName
        {
            get { return lbWhetherUse.Content as string; }
            set { lbWhetherUse.Content = value; }
        }
    }
}
