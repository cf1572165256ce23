/*
 * Backs one expandable order row in WPF: fourteen string dependency properties, all defaulting to
 * an empty string, carry the order's fields to the XAML, while the code-behind handles only
 * presentation. The two CheckBox handlers switch sp between a fixed height of 65 and one of 280,
 * and the mouse handlers attach and remove a drop shadow as the pointer enters and leaves. The
 * Loaded handler decides once whether spCoupon is shown, so CouponValue has to hold its final
 * value by the time the control loads for the section to match it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace pelriLin.Controls
{
    /// <summary>
    /// 磁盘订单记录控件
    /// </summary>
    public partial class DiskOrderItem : UserControl
    {
        /// <summary>
        /// 实付金额
        /// </summary>
        public static readonly DependencyProperty PriceProperty = DependencyProperty.Register(nameof(OrderPrice), typeof(string), typeof(DiskOrderItem), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// 实付金额数量字符串
        /// </summary>
        public static readonly DependencyProperty PriceStrProperty = DependencyProperty.Register(nameof(OrderPriceStr), typeof(string), typeof(DiskOrderItem), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// 订单描述
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(nameof(Description), typeof(string), typeof(DiskOrderItem), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// 订单编号
        /// </summary>
        public static readonly DependencyProperty OrderNoProperty = DependencyProperty.Register(nameof(OrderNo), typeof(string), typeof(DiskOrderItem), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// 磁盘名称
        /// </summary>
        public static readonly DependencyProperty DiskNameProperty = DependencyProperty.Register(nameof(DiskName), typeof(string), typeof(DiskOrderItem), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// 客户端类型
        /// </summary>
        public static readonly DependencyProperty VersionTypeProperty = DependencyProperty.Register(nameof(VersionType), typeof(string), typeof(DiskOrderItem), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// 订单类型
        /// </summary>
        public static readonly DependencyProperty BuyTypeProperty = DependencyProperty.Register(nameof(BuyType), typeof(string), typeof(DiskOrderItem), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// 优惠信息
        /// </summary>
        public static readonly DependencyProperty DiscountProperty = DependencyProperty.Register(nameof(Discount), typeof(string), typeof(DiskOrderItem), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// 付款方式
        /// </summary>
        public static readonly DependencyProperty PayTypeProperty = DependencyProperty.Register(nameof(PayType), typeof(string), typeof(DiskOrderItem), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// 付款方式
        /// </summary>
        public static readonly DependencyProperty PayAwayProperty = DependencyProperty.Register(nameof(PayAway), typeof(string), typeof(DiskOrderItem), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// 下单时间
        /// </summary>
        public static readonly DependencyProperty CtimeProperty = DependencyProperty.Register(nameof(Ctime), typeof(string), typeof(DiskOrderItem), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// 失效时间
        /// </summary>
        public static readonly DependencyProperty ExceptTimeProperty = DependencyProperty.Register(nameof(ExceptTime), typeof(string), typeof(DiskOrderItem), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// 付款时间
        /// </summary>
        public static readonly DependencyProperty PayTimeProperty = DependencyProperty.Register(nameof(PayTime), typeof(string), typeof(DiskOrderItem), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// 优惠信息
        /// </summary>
        public static readonly DependencyProperty CouponValueProperty = DependencyProperty.Register(nameof(CouponValue), typeof(string), typeof(DiskOrderItem), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// 初始化磁盘订单记录控件
        /// </summary>
        public DiskOrderItem()
        {
            // InitializeComponent loads the XAML and creates the named elements sp and spCoupon
            // that the handlers below use, so it has to run before any of those handlers can fire.
            InitializeComponent();
        }

        /// <summary>
        /// 实付金额
        /// </summary>
        public string OrderPrice
        {
            // The property is registered under the name OrderPrice although the field is
            // PriceProperty, so XAML attributes and bindings use OrderPrice. Unset values read as
            // "" rather than null because of the metadata default. WPF bindings call SetValue
            // directly and skip this wrapper, so logic added to these getters or setters would not
            // run for bound values.
            get { return (string)GetValue(PriceProperty); }
            set { SetValue(PriceProperty, value); }
        }

        /// <summary>
        /// 实付金额数量
        /// </summary>
        public string OrderPriceStr
        {
            get { return (string)GetValue(PriceStrProperty); }
            set { SetValue(PriceStrProperty, value); }
        }

        /// <summary>
        /// 订单描述
        /// </summary>
        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        /// <summary>
        /// 订单编号
        /// </summary>
        public string OrderNo
        {
            get { return (string)GetValue(OrderNoProperty); }
            set { SetValue(OrderNoProperty, value); }
        }

        /// <summary>
        /// 磁盘名称
        /// </summary>
        public string DiskName
        {
            get { return (string)GetValue(DiskNameProperty); }
            set { SetValue(DiskNameProperty, value); }
        }

        /// <summary>
        /// 客户端类型
        /// </summary>
        public string VersionType
        {
            get { return (string)GetValue(VersionTypeProperty); }
            set { SetValue(VersionTypeProperty, value); }
        }

        /// <summary>
        /// 订单类型
        /// </summary>
        public string BuyType
        {
            get { return (string)GetValue(BuyTypeProperty); }
            set { SetValue(BuyTypeProperty, value); }
        }

        /// <summary>
        /// 优惠信息
        /// </summary>
        public string Discount
        {
            get { return (string)GetValue(DiscountProperty); }
            set { SetValue(DiscountProperty, value); }
        }

        /// <summary>
        /// 付款方式
        /// </summary>
        public string PayType
        {
            get { return (string)GetValue(PayTypeProperty); }
            set { SetValue(PayTypeProperty, value); }
        }

        /// <summary>
        /// 付款方式
        /// </summary>
        public string PayAway
        {
            // PayAway has its own PayAwayProperty, separate from PayType, so the two can carry
            // different strings even though both are documented the same way.
            get { return (string)GetValue(PayAwayProperty); }
            set { SetValue(PayAwayProperty, value); }
        }

        /// <summary>
        /// 下单时间
        /// </summary>
        public string Ctime
        {
            get { return (string)GetValue(CtimeProperty); }
            set { SetValue(CtimeProperty, value); }
        }

        /// <summary>
        /// 失效时间
        /// </summary>
        public string ExceptTime
        {
            get { return (string)GetValue(ExceptTimeProperty); }
            set { SetValue(ExceptTimeProperty, value); }
        }

        /// <summary>
        /// 付款时间
        /// </summary>
        public string PayTime
        {
            get { return (string)GetValue(PayTimeProperty); }
            set { SetValue(PayTimeProperty, value); }
        }

        /// <summary>
        /// 优惠信息
        /// </summary>
        public string CouponValue
        {
            // CouponValue is the only one of these properties the code-behind reads; an empty
            // string or null hides the coupon section when the control loads.
            get { return (string)GetValue(CouponValueProperty); }
            set { SetValue(CouponValueProperty, value); }
        }

        /// <summary>
        /// 点击-增加高度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Checking sets an explicit height of 280 on sp, so the expanded state takes exactly
            // that height and does not follow the size of its content.
            sp.Height = 280;
        }

        /// <summary>
        /// 点击-减少高度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking restores the fixed 65, so repeated toggling flips between the two values
            // with no stored previous height.
            sp.Height = 65;
        }

        /// <summary>
        /// 鼠标事件-添加阴影
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // A new DropShadowEffect is created on every enter. Direction -90 equals 270 degrees,
            // which in WPF points straight down, so with ShadowDepth 3 the shadow sits 3 units
            // below the control, blurred over 8 at 9% opacity. The colour is what CommonEx.Color
            // returns for #3666F2.
            Effect = new DropShadowEffect()
            {
                BlurRadius = 8,
                Color = CommonEx.Color("#3666F2"),
                Opacity = 0.09,
                ShadowDepth = 3,
                Direction = -90,
            };
        }

        /// <summary>
        /// 鼠标事件-去除阴影
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Setting Effect to null removes whatever effect the control holds, not only the hover
            // shadow, so an effect assigned elsewhere would also be cleared when the pointer
            // leaves.
            Effect = null;
        }

        /// <summary>
        /// 源数据填入UI后触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Both "" and null count as no coupon: "" is the registered default when nothing is
            // set, and null can arrive if a caller or binding assigns it explicitly. The check
            // runs only on Loaded, so a later change to CouponValue leaves the visibility as it is
            // until the control loads again.
            if (CouponValue == "" || CouponValue == null)
            {
                // Collapsed rather than Hidden takes spCoupon out of layout, so it uses no space
                // inside the row.
                spCoupon.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Visible is set explicitly, so a row that loads again after its coupon was filled
                // in shows the section even if an earlier load collapsed it.
                spCoupon.Visibility = Visibility.Visible;
            }
        }
    }
}
