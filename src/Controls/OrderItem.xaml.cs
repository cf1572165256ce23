/*
 * A WPF user control that shows one order record through string dependency properties, most of
 * which only store values for the XAML to bind to. A few CLR setters also act on named elements,
 * mostly by making a panel visible. WPF bindings, styles and XAML attributes call SetValue
 * directly and skip these wrappers, so those side effects run only when the properties are
 * assigned from code. The three price setters read the current Quantity, so Quantity must be
 * assigned first for their panels to appear. Setters only ever show panels and never hide them
 * again; UserControl_Loaded then applies the BuyType and payType rules once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace pelriLin.Controls
{
    /// <summary>
    /// OrderItem.xaml 的交互逻辑
    /// </summary>
    public partial class OrderItem : UserControl
    {
        public OrderItem()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Storage for couponValue; its setter shows spCouponValue when the value has any
        /// non-whitespace character, and null, empty or blank values leave the panel as it was.
        /// </summary>
        public static readonly DependencyProperty couponValueProperty = DependencyProperty.Register("couponValue", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));
        public string couponValue
        {
            get { return (string)GetValue(couponValueProperty); }
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    spCouponValue.Visibility = Visibility.Visible;
                }
                SetValue(couponValueProperty, value);
            }
        }


        /// <summary>
        /// Its setter shows spQuantity only for a count above one; the same parse is repeated by
        /// the three price setters below.
        /// </summary>
        public static readonly DependencyProperty QuantityProperty = DependencyProperty.Register("Quantity", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));
        public string Quantity
        {
            get { return (string)GetValue(QuantityProperty); }
            set
            {
                int num;
                // Trim strips the unit character only from the ends before parsing, so "3台" gives
                // 3 and shows the panel, "1台" gives 1 and does not, and unparsable text makes
                // TryParse leave num at 0.
                int.TryParse((value ?? string.Empty).Trim(new char[] { '台' }), out num);
                if (!string.IsNullOrWhiteSpace(value) && num > 1)
                {
                    spQuantity.Visibility = Visibility.Visible;
                }
                SetValue(QuantityProperty, value);
            }
        }
        public static readonly DependencyProperty singlePriceProperty = DependencyProperty.Register("singlePrice", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));
        public string singlePrice
        {
            get { return (string)GetValue(singlePriceProperty); }
            set
            {
                int num;
                // This parses the Quantity already stored, not the incoming price. If Quantity is
                // still at its default "", num is 0 and spsingleTotalAmount stays hidden even for
                // a non-empty price.
                int.TryParse((this.Quantity ?? string.Empty).Trim(new char[] { '台' }), out num);
                if (!string.IsNullOrWhiteSpace(value) && num > 1)
                {
                    spsingleTotalAmount.Visibility = Visibility.Visible;
                }
                SetValue(singlePriceProperty, value);
            }
        }
        /// <summary>
        /// Shows sptotalAmount under the same rule as singlePrice: a non-blank value and a stored
        /// Quantity above one.
        /// </summary>
        public static readonly DependencyProperty totalAmountProperty = DependencyProperty.Register("totalAmount", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));
        public string totalAmount
        {
            get { return (string)GetValue(totalAmountProperty); }
            set
            {
                int num;
                int.TryParse((this.Quantity ?? string.Empty).Trim(new char[] { '台' }), out num);
                if (!string.IsNullOrWhiteSpace(value) && num > 1)
                {
                    sptotalAmount.Visibility = Visibility.Visible;
                }
                SetValue(totalAmountProperty, value);
            }
        }
        /// <summary>
        /// Uses the same Quantity test as totalAmount and targets the same sptotalAmount panel, so
        /// either setter can reveal it.
        /// </summary>
        public static readonly DependencyProperty amountPriceProperty = DependencyProperty.Register("amountPrice", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));
        public string amountPrice
        {
            get { return (string)GetValue(amountPriceProperty); }
            set
            {
                int num;
                int.TryParse((this.Quantity ?? string.Empty).Trim(new char[] { '台' }), out num);
                if (!string.IsNullOrWhiteSpace(value) && num > 1)
                {
                    sptotalAmount.Visibility = Visibility.Visible;
                }
                SetValue(amountPriceProperty, value);
            }
        }
        /// <summary>
        /// The registered name is "OrderPrice", not the field name, so bindings and SetValue by
        /// name must use "OrderPrice".
        /// </summary>
        public static readonly DependencyProperty PriceProperty = DependencyProperty.Register("OrderPrice", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));
        public string OrderPrice
        {
            get { return (string)GetValue(PriceProperty); }
            set { SetValue(PriceProperty, value); }
        }

        public static readonly DependencyProperty PriceStrProperty = DependencyProperty.Register("OrderPriceStr", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));
        public string OrderPriceStr
        {
            get { return (string)GetValue(PriceStrProperty); }
            set { SetValue(PriceStrProperty, value); }
        }

        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));
        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }
        public static readonly DependencyProperty OrderNoProperty = DependencyProperty.Register("OrderNo", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));
        public string OrderNo
        {
            get { return (string)GetValue(OrderNoProperty); }
            set { SetValue(OrderNoProperty, value); }
        }
        /// <summary>
        /// Its setter writes the value straight into xlbDiskName as well as the dependency
        /// property. A binding would update only the property, so the label changes only through
        /// this wrapper or a XAML binding of its own.
        /// </summary>
        public static readonly DependencyProperty DiskNameProperty = DependencyProperty.Register("DiskName", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));
        public string DiskName
        {
            get { return (string)GetValue(DiskNameProperty); }
            set { xlbDiskName.Content = value; SetValue(DiskNameProperty, value); }
        }
        public static readonly DependencyProperty VersionTypeProperty = DependencyProperty.Register("VersionType", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));
        public string VersionType
        {
            get { return (string)GetValue(VersionTypeProperty); }
            set
            {
                SetValue(VersionTypeProperty, value);
            }
        }
        public static readonly DependencyProperty BuyTypeProperty = DependencyProperty.Register("BuyType", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));
        public string BuyType
        {
            get { return (string)GetValue(BuyTypeProperty); }
            set { SetValue(BuyTypeProperty, value); }
        }
        public static readonly DependencyProperty DiscountProperty = DependencyProperty.Register("Discount", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));
        public string Discount
        {
            get { return (string)GetValue(DiscountProperty); }
            set
            {
                SetValue(DiscountProperty, value);
            }
        }
        public static readonly DependencyProperty PayTypeProperty = DependencyProperty.Register("PayType", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));
        public string PayType
        {
            get { return (string)GetValue(PayTypeProperty); }
            set { SetValue(PayTypeProperty, value); }
        }
        public static readonly DependencyProperty PayAwayProperty = DependencyProperty.Register("PayAway", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));
        public string PayAway
        {
            get { return (string)GetValue(PayAwayProperty); }
            set { SetValue(PayAwayProperty, value); }
        }
        public static readonly DependencyProperty CtimeProperty = DependencyProperty.Register("Ctime", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));
        public string Ctime
        {
            get { return (string)GetValue(CtimeProperty); }
            set { SetValue(CtimeProperty, value); }
        }

        public static readonly DependencyProperty ExceptTimeProperty = DependencyProperty.Register("ExceptTime", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));
        public string ExceptTime
        {
            get { return (string)GetValue(ExceptTimeProperty); }
            set { SetValue(ExceptTimeProperty, value); }
        }
        public static readonly DependencyProperty PayTimeProperty = DependencyProperty.Register("PayTime", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));
        public string PayTime
        {
            get { return (string)GetValue(PayTimeProperty); }
            set { SetValue(PayTimeProperty, value); }
        }

        public static readonly DependencyProperty GiveStarNumProperty = DependencyProperty.Register("GiveStarNum", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));
        public string GiveStarNum
        {
            get { return (string)GetValue(GiveStarNumProperty); }
            set { SetValue(GiveStarNumProperty, value); }
        }
        public static readonly DependencyProperty RenewRbdMoneyProperty = DependencyProperty.Register("RenewRbdMoney", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));
        public string RenewRbdMoney
        {
            get { return (string)GetValue(RenewRbdMoneyProperty); }
            set { SetValue(RenewRbdMoneyProperty, value); }
        }
        public static readonly DependencyProperty RenewRbdDayProperty = DependencyProperty.Register("RenewRbdDay", typeof(string), typeof(OrderItem), new FrameworkPropertyMetadata(""));
        public string RenewRbdDay
        {
            get { return (string)GetValue(RenewRbdDayProperty); }
            set { SetValue(RenewRbdDayProperty, value); }
        }

        /// <summary>
        /// A plain CLR property, not a dependency property, so it cannot be a binding target; it is
        /// read only in UserControl_Loaded and must be set before the control loads to have any
        /// effect.
        /// </summary>
        public int payType { get; set; }

        /// <summary>
        /// Setting Height to NaN is WPF's Auto, so sp grows to fit all its content while the box is
        /// checked.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            this.sp.Height = double.NaN;
        }

        /// <summary>
        /// Restores the fixed 65-unit height, clipping sp back to its collapsed size.
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.sp.Height = 65;
        }

        /// <summary>
        /// A fresh shadow is built on each hover. Direction -90 equals 270 degrees, which in WPF
        /// points down, so with ShadowDepth 3 the faint blue shadow falls just below the control.
        /// </summary>
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Effect = new System.Windows.Media.Effects.DropShadowEffect()
            {
                BlurRadius = 8,
                Color = CommonEx.Color("#3666F2"),
                Opacity = 0.09,
                ShadowDepth = 3,
                Direction = -90
            };
        }

        /// <summary>
        /// Clearing Effect removes the hover shadow completely instead of dimming it.
        /// </summary>
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Effect = null;
        }

        /// <summary>
        /// Runs each time the control enters a visual tree. The panel changes depend on BuyType and
        /// payType as they stand at that moment, and later changes to either are not reflected.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // This is an exact string match, so extra whitespace or a different wording leaves
            // both renewal panels at whatever visibility the XAML gives them.
            if (BuyType == "续费")
            {
                spRenewRbdMoney.Visibility = spRenewRbdDay.Visibility = Visibility.Visible;
            }
            // For payType 5 the time label is retitled and the price, discount and payment panels
            // are hidden. Hidden, unlike Collapsed, still reserves their space, so the layout
            // keeps its shape.
            if (payType == 5)
            {
                lbcreateTime.Content = "兑换时间";
                spPrice.Visibility = Visibility.Hidden;
                spYouHui.Visibility = Visibility.Hidden;
                spPayType.Visibility = Visibility.Hidden;
                spPayWay.Visibility = Visibility.Hidden;
                spPayTime.Visibility = Visibility.Hidden;
            }
        }
    }
}
