/*
 * Drives one renewal-plan option in WPF: three dependency properties give the XAML the period, the
 * price and an integer star value, and two Brush properties supply colours that start as grey
 * 102,102,102. The two bool properties are plain CLR properties rather than dependency properties,
 * so they cannot be binding targets and act only through their setters. Setting IsDiskCheck swaps
 * both colour properties and _rt's fill between selected and unselected values, and setting
 * DiskHasPreferentialInfo shows or removes spOriginalPrice.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace pelriLin.Controls
{
    /// <summary>
    /// 磁盘续费套餐选项控件
    /// </summary>
    public partial class DiskRenewMeal : UserControl
    {
        /// <summary>
        /// 磁盘续费有效期
        /// </summary>
        public static readonly DependencyProperty DiskRenewTimeProperty = DependencyProperty.Register(nameof(DiskRenewTime), typeof(string), typeof(DiskRenewMeal), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// 磁盘续费总计实付额
        /// </summary>
        public static readonly DependencyProperty DiskRenewTotalPriceProperty = DependencyProperty.Register(nameof(DiskRenewTotalPrice), typeof(string), typeof(DiskRenewMeal), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// 磁盘续费推荐值
        /// </summary>
        public static readonly DependencyProperty DiskRenewTotalStarProperty = DependencyProperty.Register(nameof(DiskRenewTotalStar), typeof(int), typeof(DiskRenewMeal), new FrameworkPropertyMetadata(0));

        /// <summary>
        /// 磁盘续费套餐选中时颜色信息（主要判断）
        /// </summary>
        public static readonly DependencyProperty DiskCheckInfoColorProperty = DependencyProperty.Register(nameof(DiskCheckInfoColor), typeof(Brush), typeof(DiskRenewMeal), new PropertyMetadata(new SolidColorBrush(Color.FromRgb(102, 102, 102))));

        /// <summary>
        /// 磁盘续费套餐选中时颜色信息2
        /// </summary>
        public static readonly DependencyProperty DiskCheckInfoColor2Property = DependencyProperty.Register(nameof(DiskCheckInfoColor2), typeof(Brush), typeof(DiskRenewMeal), new PropertyMetadata(new SolidColorBrush(Color.FromRgb(102, 102, 102))));

        /// <summary>
        /// 初始化磁盘续费套餐选项控件
        /// </summary>
        public DiskRenewMeal()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 磁盘续费有效期
        /// </summary>
        public string DiskRenewTime
        {
            get { return (string)GetValue(DiskRenewTimeProperty); }
            set { SetValue(DiskRenewTimeProperty, value); }
        }

        /// <summary>
        /// 磁盘续费总计实付额
        /// </summary>
        public string DiskRenewTotalPrice
        {
            get { return (string)GetValue(DiskRenewTotalPriceProperty); }
            set { SetValue(DiskRenewTotalPriceProperty, value); }
        }

        /// <summary>
        /// 磁盘续费推荐值
        /// </summary>
        public int DiskRenewTotalStar
        {
            get { return (int)GetValue(DiskRenewTotalStarProperty); }
            set { SetValue(DiskRenewTotalStarProperty, value); }
        }

        /// <summary>
        /// 磁盘续费套餐选中时颜色信息（主要判断）
        /// </summary>
        public Brush DiskCheckInfoColor
        {
            get { return (Brush)GetValue(DiskCheckInfoColorProperty); }
            set { SetValue(DiskCheckInfoColorProperty, value); }
        }

        /// <summary>
        /// 磁盘续费套餐选中时颜色信息2
        /// </summary>
        public Brush DiskCheckInfoColor2
        {
            get { return (Brush)GetValue(DiskCheckInfoColor2Property); }
            set { SetValue(DiskCheckInfoColor2Property, value); }
        }

        /// <summary>
        /// Backing field for DiskHasPreferentialInfo; it starts false, but the setter has not run
        /// yet, so spOriginalPrice keeps whatever visibility and height the XAML gives it until the
        /// first assignment.
        /// </summary>
        private bool hasDiskPreferentialInfo = false;

        /// <summary>
        /// 磁盘续费套餐选中时优惠信息
        /// </summary>
        public bool DiskHasPreferentialInfo
        {
            get { return hasDiskPreferentialInfo; }
            set
            {
                hasDiskPreferentialInfo = value;
                if (hasDiskPreferentialInfo)
                {
                    spOriginalPrice.Visibility = Visibility.Visible;
                    // NaN is WPF's Auto height, so the panel sizes itself to its content again
                    // after having been forced to 0.
                    spOriginalPrice.Height = double.NaN;
                }
                else
                {
                    // Hidden alone would still reserve layout space, so the height is also set to
                    // 0, which makes the panel take no room while it stays in the tree.
                    spOriginalPrice.Visibility = Visibility.Hidden;
                    spOriginalPrice.Height = 0;
                }
            }
        }

        /// <summary>
        /// Backing field for IsDiskCheck; as with the other flag, _rt's fill and the colour
        /// properties keep their initial values until the setter first runs.
        /// </summary>
        private bool isDiskCheck = false;

        /// <summary>
        /// 磁盘续费套餐被选中？
        /// </summary>
        public bool IsDiskCheck
        {
            get { return isDiskCheck; }
            set
            {
                isDiskCheck = value;
                if (isDiskCheck)
                {
                    // Selected state: 240,70,70 for DiskCheckInfoColor, 199,180,121 for
                    // DiskCheckInfoColor2 and 255,238,201 for _rt's fill. New brushes are made on
                    // every assignment, so setting true twice just replaces them with equal ones.
                    DiskCheckInfoColor = new SolidColorBrush(Color.FromRgb(240, 70, 70));
                    DiskCheckInfoColor2 = new SolidColorBrush(Color.FromRgb(199, 180, 121));
                    _rt.Fill = new SolidColorBrush(Color.FromRgb(255, 238, 201));
                }
                else
                {
                    // Unselected state restores the grey 102,102,102 that both registrations use
                    // as their default, plus a white fill, so after deselection both colour
                    // properties read as they did before any selection.
                    DiskCheckInfoColor = new SolidColorBrush(Color.FromRgb(102, 102, 102));
                    DiskCheckInfoColor2 = new SolidColorBrush(Color.FromRgb(102, 102, 102));
                    _rt.Fill = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                }
            }
        }
    }
}
