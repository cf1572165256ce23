/*
 * Drives one disk-plan option in WPF: five string dependency properties carry size, unit, price,
 * period type and star value to the XAML, three Brush properties hold colours that default to grey
 * 102,102,102, and two plain bool fields hold the option's state. Setting IsDiskCheck restyles
 * txtCustomerMsg, _rt's stroke, xline's border and the three colour properties together, and uses
 * the gradient brt for the selected stroke. The mouse handlers add and reset a hover stroke, but
 * read isDiskCheck first, so they leave the selected look untouched.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace pelriLin.Controls
{
    /// <summary>
    /// 磁盘套餐选项控件
    /// </summary>
    public partial class DiskSetmeal : UserControl
    {
        /// <summary>
        /// 磁盘规格值
        /// </summary>
        public static readonly DependencyProperty DiskSizeProperty = DependencyProperty.Register(nameof(DiskSize), typeof(string), typeof(DiskSetmeal), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// 磁盘规格单位
        /// </summary>
        public static readonly DependencyProperty DiskCompanyProperty = DependencyProperty.Register(nameof(DiskCompany), typeof(string), typeof(DiskSetmeal), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// 总计实际付费额
        /// </summary>
        public static readonly DependencyProperty DiskTotalPriceProperty = DependencyProperty.Register(nameof(DiskTotalPrice), typeof(string), typeof(DiskSetmeal), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// 有效期类型
        /// </summary>
        public static readonly DependencyProperty DiskTimeTypeProperty = DependencyProperty.Register(nameof(DiskTimeType), typeof(string), typeof(DiskSetmeal), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// 磁盘套餐推荐值
        /// </summary>
        public static readonly DependencyProperty DiskTotalStarProperty = DependencyProperty.Register(nameof(DiskTotalStar), typeof(string), typeof(DiskSetmeal), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// 磁盘套餐选项颜色（主要判断）
        /// </summary>
        public static readonly DependencyProperty DiskCheckInfoColorProperty = DependencyProperty.Register(nameof(DiskCheckInfoColor), typeof(Brush), typeof(DiskSetmeal), new PropertyMetadata(new SolidColorBrush(Color.FromRgb(102, 102, 102))));

        /// <summary>
        /// 磁盘套餐选项颜色2
        /// </summary>
        public static readonly DependencyProperty DiskCheckInfoColor2Property = DependencyProperty.Register(nameof(DiskCheckInfoColor2), typeof(Brush), typeof(DiskSetmeal), new PropertyMetadata(new SolidColorBrush(Color.FromRgb(102, 102, 102))));

        /// <summary>
        /// 磁盘套餐选项颜色3
        /// </summary>
        public static readonly DependencyProperty DiskCheckInfoColor3Property = DependencyProperty.Register(nameof(DiskCheckInfoColor3), typeof(Brush), typeof(DiskSetmeal), new PropertyMetadata(new SolidColorBrush(Color.FromRgb(102, 102, 102))));

        private bool hasDiskPreferentialInfo = false;

        /// <summary>
        /// Shared by IsDiskCheck and both mouse handlers; the handlers read this field, not the
        /// current stroke on _rt, to decide whether a hover stroke may be applied.
        /// </summary>
        private bool isDiskCheck = false;

        /// <summary>
        /// One gradient instance per control, created with an empty stop collection that the
        /// constructor fills. The points 0,0 and 1,1 run it diagonally from the top-left to the
        /// bottom-right corner, because the default mapping is relative to the bounding box.
        /// </summary>
        private LinearGradientBrush brt = new LinearGradientBrush
        {
            StartPoint = new Point(0, 0),
            EndPoint = new Point(1, 1),
            GradientStops = new GradientStopCollection(),
        };

        /// <summary>
        /// 初始化磁盘套餐选项控件
        /// </summary>
        public DiskSetmeal()
        {
            // InitializeComponent creates txtCustomerMsg, _rt and xline, which IsDiskCheck and the
            // mouse handlers use. The gradient stops are then added once per instance, and every
            // later selection reuses the same brt.
            InitializeComponent();
            // The stroke shades from #5682FF at offset 0, the top-left, to #285CF1 at offset 1,
            // the bottom-right.
            brt.GradientStops.Add(new GradientStop() { Color = CommonEx.Color("#5682FF"), Offset = 0 });
            brt.GradientStops.Add(new GradientStop() { Color = CommonEx.Color("#285CF1"), Offset = 1 });
        }

        /// <summary>
        /// 磁盘规格值
        /// </summary>
        public string DiskSize
        {
            get { return (string)GetValue(DiskSizeProperty); }
            set { SetValue(DiskSizeProperty, value); }
        }

        /// <summary>
        /// 磁盘规格单位
        /// </summary>
        public string DiskCompany
        {
            get { return (string)GetValue(DiskCompanyProperty); }
            set { SetValue(DiskCompanyProperty, value); }
        }

        /// <summary>
        /// 总计实际付费额
        /// </summary>
        public string DiskTotalPrice
        {
            get { return (string)GetValue(DiskTotalPriceProperty); }
            set { SetValue(DiskTotalPriceProperty, value); }
        }

        /// <summary>
        /// 有效期类型
        /// </summary>
        public string DiskTimeType
        {
            get { return (string)GetValue(DiskTimeTypeProperty); }
            set { SetValue(DiskTimeTypeProperty, value); }
        }

        /// <summary>
        /// 磁盘套餐推荐值
        /// </summary>
        public string DiskTotalStar
        {
            get { return (string)GetValue(DiskTotalStarProperty); }
            set { SetValue(DiskTotalStarProperty, value); }
        }

        /// <summary>
        /// 磁盘套餐选项颜色（主要判断）
        /// </summary>
        public Brush DiskCheckInfoColor
        {
            get { return (Brush)GetValue(DiskCheckInfoColorProperty); }
            set { SetValue(DiskCheckInfoColorProperty, value); }
        }

        /// <summary>
        /// 磁盘套餐选项颜色2
        /// </summary>
        public Brush DiskCheckInfoColor2
        {
            get { return (Brush)GetValue(DiskCheckInfoColor2Property); }
            set { SetValue(DiskCheckInfoColor2Property, value); }
        }

        /// <summary>
        /// 磁盘套餐选项颜色3
        /// </summary>
        public Brush DiskCheckInfoColor3
        {
            get { return (Brush)GetValue(DiskCheckInfoColor3Property); }
            set { SetValue(DiskCheckInfoColor3Property, value); }
        }

        /// <summary>
        /// 磁盘套餐选择优惠信息
        /// </summary>
        public bool DiskHasPreferentialInfo
        {
            get { return hasDiskPreferentialInfo; }
            set
            {
                hasDiskPreferentialInfo = value;
            }
        }

        /// <summary>
        /// 磁盘套餐选项被选上？
        /// </summary>
        public bool IsDiskCheck
        {
            get { return isDiskCheck; }
            set
            {
                // The field is stored before restyling, so the mouse handlers see the new state at
                // once. The setter applies the whole look on every assignment and does not check
                // whether the value changed.
                isDiskCheck = value;
                if (isDiskCheck)
                {
                    txtCustomerMsg.Foreground = CommonEx.Brush("#3666F2");
                    txtCustomerMsg.Background = CommonEx.Brush("#E0E8FF");
                    // The gradient brt replaces any hover stroke, and because the mouse handlers
                    // skip selected options it stays until IsDiskCheck is set to false.
                    _rt.Stroke = brt;
                    DiskCheckInfoColor2 = CommonEx.Brush("#333333");
                    DiskCheckInfoColor3 = CommonEx.Brush("#FFFFFF");
                    // These three are dependency properties, so anything bound to them picks up
                    // #F5222D, #333333 and #FFFFFF here without further code.
                    DiskCheckInfoColor = CommonEx.Brush("#F5222D");
                    xline.BorderBrush = CommonEx.Brush("#3666F2");
                    // Opacity is set on the brush only after it has been assigned, so the border
                    // shows #3666F2 at 10% opacity; the unselected branch uses black at 5%.
                    xline.BorderBrush.Opacity = 0.1;
                }
                else
                {
                    txtCustomerMsg.Foreground = CommonEx.Brush("#999999");
                    txtCustomerMsg.Background = CommonEx.Brush("#F6F6F6");
                    // #EDEEF0 is the same resting stroke the mouse-leave handler restores, so
                    // deselecting while the pointer is over the control drops the hover #D4D4D4
                    // until the pointer enters again.
                    _rt.Stroke = CommonEx.Brush("#EDEEF0");
                    DiskCheckInfoColor2 = CommonEx.Brush("#7E8495");
                    DiskCheckInfoColor3 = CommonEx.Brush("#666666");
                    DiskCheckInfoColor = CommonEx.Brush("#333333");
                    xline.BorderBrush = CommonEx.Brush("#000000");
                    xline.BorderBrush.Opacity = 0.05;
                }
            }
        }

        /// <summary>
        /// 添加外边框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover styling applies only to unselected options; a selected option keeps its
            // gradient stroke while the pointer is over it.
            if (!isDiskCheck)
            {
                _rt.Stroke = CommonEx.Brush("#D4D4D4");
            }
        }

        /// <summary>
        /// 重置外边框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!isDiskCheck)
            {
                // Leaving restores the resting stroke from the unselected branch of IsDiskCheck;
                // the two values must stay in step, or an option would look different after a
                // hover than before it.
                _rt.Stroke = CommonEx.Brush("#EDEEF0");
            }
        }
    }
}
