/*
 * Shows one coupon as a card whose text properties write straight into labels, so the label
 * content is the stored value. couponValue keeps its own copy and writes it to both the amount
 * label and the discount label. IsUsed and IsExpired both feed ShowState, which drives one shared
 * status label. Is shows or hides the go-use button, and clicking that button raises OnGoUse.
 * couponType, productId and surfaceDay are plain stored values that change nothing on screen here.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace pelriLin.Pages.Coupon
{
    /// <summary>
    /// 优惠券模板（由接口返回的 JSON 直接填充）
    /// </summary>
    public partial class CouponTemplet : UserControl
    {
        /// <summary>
        /// Kept apart from the labels because the value goes into two of them; the getter returns
        /// this copy, not either label.
        /// </summary>
        private string couponValueText;
        private bool isUsed;
        private bool isExpired;
        /// <summary>
        /// Starts true without touching the button, so the button's visibility changes only when Is
        /// is set.
        /// </summary>
        private bool isUse = true;

        public CouponTemplet()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 去使用
        /// </summary>
        public event EventHandler OnGoUse;

        /// <summary>
        /// 优惠券名称
        /// </summary>
        public string couponName
        {
            // The as cast gives null when the label holds anything other than a string.
            get { return lbName.Content as string; }
            set { lbName.Content = value; }
        }

        /// <summary>
        /// 优惠额（折扣券为折扣）
        /// </summary>
        public string couponValue
        {
            get { return couponValueText; }
            // The chained assignment puts the same string into lbValue and lbZhekou.
            set { couponValueText = value; lbValue.Content = lbZhekou.Content = value; }
        }

        /// <summary>
        /// 优惠券的类型（4：折扣券）
        /// </summary>
        public int couponType { get; set; }

        /// <summary>
        /// 使用门槛
        /// </summary>
        public string useThreshold
        {
            get { return lbThreshold.Content as string; }
            set { lbThreshold.Content = value; }
        }

        /// <summary>
        /// 适用商品
        /// </summary>
        public string products
        {
            get { return lbProducts.Content as string; }
            set { lbProducts.Content = value; }
        }

        /// <summary>
        /// 适用商品ID：1 云手机，2 云盘，3 星盘，4 星币
        /// </summary>
        public string productId { get; set; }

        /// <summary>
        /// 失效时间（"有效期至 yyyy-MM-dd HH:mm:ss"）
        /// </summary>
        public string expirationTime
        {
            get { return lbTime.Content as string; }
            set { lbTime.Content = value; }
        }

        /// <summary>
        /// 剩余天数
        /// </summary>
        public string surplusDay { get; set; }

        /// <summary>
        /// 显示的剩余天数
        /// </summary>
        public string DayContent
        {
            get { return lbDay.Content as string; }
            set { lbDay.Content = value; }
        }

        /// <summary>
        /// 说明
        /// </summary>
        public string explain
        {
            get { return tbExplain.Text; }
            set { tbExplain.Text = value; }
        }

        /// <summary>
        /// 已使用
        /// </summary>
        public bool IsUsed
        {
            get { return isUsed; }
            // Each setter re-runs ShowState, so the shown state does not depend on which flag is
            // set first.
            set { isUsed = value; ShowState(); }
        }

        /// <summary>
        /// 已过期
        /// </summary>
        public bool IsExpired
        {
            get { return isExpired; }
            set { isExpired = value; ShowState(); }
        }

        /// <summary>
        /// 可以去使用
        /// </summary>
        public bool Is
        {
            get { return isUse; }
            // Collapsed also frees the button's layout space.
            set { isUse = value; btnGoUse.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        private void ShowState()
        {
            // Used wins over expired: with both flags true the label reads 已使用, and with neither
            // it is empty.
            lbState.Content = isUsed ? "已使用" : isExpired ? "已过期" : "";
            // The label shows only when at least one flag is true.
            lbState.Visibility = isUsed || isExpired ? Visibility.Visible : Visibility.Collapsed;
        }

        private void btnGoUse_Click(object sender, RoutedEventArgs e)
        {
            // The sender is this control and the args carry nothing, so a handler reads the coupon
            // through the sender; with no subscriber nothing happens.
            OnGoUse?.Invoke(this, EventArgs.Empty);
        }
    }
}
