/*
 * Code-behind for a selectable price-package card. Dependency properties carry the price strings
 * and five brushes. The IsCheck setter switches all five brushes and the message colours between a
 * selected and an unselected palette, using the gradient brt for CheckInfoColor1 when selected.
 * HasPreferentialInfo shows or hides the discount label and original price, and on false also
 * overwrites CustomStatement. Both setters touch named XAML elements, so they only work after
 * InitializeComponent has run in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace pelriLin.Controls
{
    /// <summary>
    /// PhoneSetmeal.xaml 的交互逻辑
    /// </summary>
    public partial class PhoneSetmeal : UserControl
    {
        /// <summary>
        /// Price text is kept as a string, so any formatting is the caller's job.
        /// </summary>
        public static readonly DependencyProperty PriceProperty = DependencyProperty.Register("Price", typeof(string), typeof(PhoneSetmeal), new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty OriginalPriceProperty = DependencyProperty.Register("OriginalPrice", typeof(string), typeof(PhoneSetmeal), new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty MenuProperty = DependencyProperty.Register("Menu", typeof(string), typeof(PhoneSetmeal), new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty PreferentialInfoProperty = DependencyProperty.Register("PreferentialInfo", typeof(string), typeof(PhoneSetmeal), new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty CustomStatementProperty = DependencyProperty.Register("CustomStatement", typeof(string), typeof(PhoneSetmeal), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// Brush defaults are RGB 102 grey, except CheckInfoColor3, which defaults to a lighter RGB
        /// 153.
        /// </summary>
        public static readonly DependencyProperty CheckInfoColor1Property = DependencyProperty.Register("CheckInfoColor1", typeof(Brush), typeof(PhoneSetmeal), new PropertyMetadata(new SolidColorBrush(System.Windows.Media.Color.FromRgb(102, 102, 102))));

        public static readonly DependencyProperty CheckInfoColorProperty = DependencyProperty.Register("CheckInfoColor", typeof(Brush), typeof(PhoneSetmeal), new PropertyMetadata(new SolidColorBrush(System.Windows.Media.Color.FromRgb(102, 102, 102))));

        public static readonly DependencyProperty CheckInfoColor2Property = DependencyProperty.Register("CheckInfoColor2", typeof(Brush), typeof(PhoneSetmeal), new PropertyMetadata(new SolidColorBrush(System.Windows.Media.Color.FromRgb(102, 102, 102))));

        public static readonly DependencyProperty CheckInfoColor3Property = DependencyProperty.Register("CheckInfoColor3", typeof(Brush), typeof(PhoneSetmeal), new PropertyMetadata(new SolidColorBrush(System.Windows.Media.Color.FromRgb(153, 153, 153))));

        public static readonly DependencyProperty CheckInfoColor4Property = DependencyProperty.Register("CheckInfoColor4", typeof(Brush), typeof(PhoneSetmeal), new PropertyMetadata(new SolidColorBrush(System.Windows.Media.Color.FromRgb(102, 102, 102))));
        /// <summary>
        /// Vertical gradient from top centre to bottom centre. Its stops are added in the
        /// constructor, and the same instance is reused on every selection.
        /// </summary>
        System.Windows.Media.LinearGradientBrush brt = new LinearGradientBrush() { StartPoint = new Point(0.5, 0), EndPoint = new Point(0.5, 1), GradientStops = new GradientStopCollection() };
        public PhoneSetmeal()
        {
            InitializeComponent();
            this.MouseEnter += moveIn;
            this.MouseLeave += moveOut;
            // MouseButtonEventArgs derives from MouseEventArgs, so the same moveOut handler also
            // serves left-button presses.
            this.MouseLeftButtonDown += moveOut;

            // Offset 0 is the top colour and offset 1 the bottom, matching the StartPoint and
            // EndPoint of brt.
            brt.GradientStops.Add(new GradientStop() { Color = CommonEx.Color("#5682FF"), Offset = 0 });
            brt.GradientStops.Add(new GradientStop() { Color = CommonEx.Color("#285CF1"), Offset = 1 });
        }

        private void moveOut(object sender, MouseEventArgs e)
        {
        }

        private void moveIn(object sender, MouseEventArgs e)
        {
        }

        public string Price
        {
            get { return (string)GetValue(PriceProperty); }
            set { SetValue(PriceProperty, value); }
        }

        public string OriginalPrice
        {
            get { return (string)GetValue(OriginalPriceProperty); }
            set { SetValue(OriginalPriceProperty, value); }
        }

        public string Menu
        {
            get { return (string)GetValue(MenuProperty); }
            set { SetValue(MenuProperty, value); }
        }

        public string PreferentialInfo
        {
            get { return (string)GetValue(PreferentialInfoProperty); }
            set { SetValue(PreferentialInfoProperty, value); }
        }

        public string CustomStatement
        {
            get { return (string)GetValue(CustomStatementProperty); }
            set { SetValue(CustomStatementProperty, value); }
        }

        public Brush CheckInfoColor
        {
            get { return (Brush)GetValue(CheckInfoColorProperty); }
            set { SetValue(CheckInfoColorProperty, value); }
        }

        public Brush CheckInfoColor1
        {
            get { return (Brush)GetValue(CheckInfoColor1Property); }
            set { SetValue(CheckInfoColor1Property, value); }
        }

        public Brush CheckInfoColor2
        {
            get { return (Brush)GetValue(CheckInfoColor2Property); }
            set { SetValue(CheckInfoColor2Property, value); }
        }

        public Brush CheckInfoColor3
        {
            get { return (Brush)GetValue(CheckInfoColor3Property); }
            set { SetValue(CheckInfoColor3Property, value); }
        }

        public Brush CheckInfoColor4
        {
            get { return (Brush)GetValue(CheckInfoColor4Property); }
            set { SetValue(CheckInfoColor4Property, value); }
        }

        /// <summary>
        /// Plain field-backed property, not a dependency property, so its setter applies the
        /// visibility changes directly each time it is assigned.
        /// </summary>
        private bool hasPreferentialInfo = false;

        public bool HasPreferentialInfo
        {
            get { return hasPreferentialInfo; }
            set
            {
                hasPreferentialInfo = value;
                if (hasPreferentialInfo)
                {
                    lbNewUserHalfPrice.Visibility = Visibility.Visible;
                    spOriginalPrice.Visibility = Visibility.Visible;
                }
                else
                {
                    // Hidden rather than Collapsed, so the card keeps its layout size whether or
                    // not a discount is shown.
                    lbNewUserHalfPrice.Visibility = Visibility.Hidden;
                    // Assigned only on false. Setting HasPreferentialInfo back to true does not
                    // restore the earlier CustomStatement text.
                    CustomStatement = "不限次数";
                    spOriginalPrice.Visibility = Visibility.Hidden;
                }
            }
        }

        private bool isCheck = false;

        public bool IsCheck
        {
            get { return isCheck; }
            set
            {
                // For example, true gives blue text on a light blue message box, a bold price, a
                // red CheckInfoColor, white CheckInfoColor3 and 4, and the gradient as
                // CheckInfoColor1. False gives greys and normal weight. The defaults differ from
                // this unselected palette: CheckInfoColor starts at RGB 102 but false sets
                // #333333, so a card never assigned IsCheck looks different from one set to false.
                isCheck = value;
                if (isCheck)
                {
                    txtCustomerMsg.Foreground = CommonEx.Brush("#3666F2");
                    txtCustomerMsg.Background = CommonEx.Brush("#E0E8FF");
                    CheckInfoColor3 = CommonEx.Brush("#FFFFFF");
                    CheckInfoColor4 = CommonEx.Brush("#FFFFFF");
                    CheckInfoColor = CommonEx.Brush("#F5222D");
                    lbPrice.FontWeight = FontWeights.Bold;
                    // The shared gradient instance is assigned here rather than a fresh brush.
                    CheckInfoColor1 = brt;
                }
                else
                {
                    txtCustomerMsg.Foreground = CommonEx.Brush("#999999");
                    txtCustomerMsg.Background = CommonEx.Brush("#F6F6F6");
                    CheckInfoColor3 = CommonEx.Brush("#666666");
                    CheckInfoColor4 = CommonEx.Brush("#666666");
                    CheckInfoColor = CommonEx.Brush("#333333");
                    lbPrice.FontWeight = FontWeights.Normal;
                    CheckInfoColor1 = CommonEx.Brush("#E9E9E9");
                }
            }
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
        }
    }
}
