/*
 * Defines a user control for one day cell in a sign-in calendar, plus the enum of states a cell
 * can be in. Every property is a WPF dependency property, so XAML can bind, style and animate it.
 * The wrappers only call GetValue and SetValue, so bindings bypass them and any logic added to a
 * setter would not run on binding updates. Each registration uses nameof, so the registered name
 * matches the CLR property that XAML refers to.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace pelriLin.Pages.Main
{
    public partial class SigninDay
    {
        public SigninDay()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Text shown for the day; it defaults to an empty string, so an unset cell renders blank.
        /// </summary>
        public string Day
        {
            get => (string)GetValue(DayP);
            set => SetValue(DayP, value);
        }
        /// <summary>
        /// Registration runs once in the static initializer, and registering the same name twice on
        /// this type would throw.
        /// </summary>
        private readonly static DependencyProperty DayP =
           DependencyProperty.Register(nameof(Day), typeof(string), typeof(SigninDay), new PropertyMetadata(""));

        public Brush DayForeground
        {
            get => (Brush)GetValue(DayForegroundP);
            set => SetValue(DayForegroundP, value);
        }

        /// <summary>
        /// A single brush instance created from the colour string serves as the shared default for
        /// every cell.
        /// </summary>
        private readonly static DependencyProperty DayForegroundP =
           DependencyProperty.Register(nameof(DayForeground), typeof(Brush), typeof(SigninDay), new PropertyMetadata(CommonEx.Brush("#BBBBBB")));

        public FontWeight DayFontWeight
        {
            get => (FontWeight)GetValue(DayFontWeightP);
            set => SetValue(DayFontWeightP, value);
        }

        private readonly static DependencyProperty DayFontWeightP =
           DependencyProperty.Register(nameof(DayFontWeight), typeof(FontWeight), typeof(SigninDay), new PropertyMetadata(FontWeights.Normal));

        public Brush DayBorderBrush
        {
            get => (Brush)GetValue(DayBorderBrushP);
            set => SetValue(DayBorderBrushP, value);
        }

        /// <summary>
        /// The default transparent brush means a cell shows no visible border until one is set.
        /// </summary>
        private readonly static DependencyProperty DayBorderBrushP =
           DependencyProperty.Register(nameof(DayBorderBrush), typeof(Brush), typeof(SigninDay), new PropertyMetadata(CommonEx.Brush("Transparent")));

        /// <summary>
        /// Count defaults to an empty string, like Day.
        /// </summary>
        public string Count { get => (string)GetValue(CountP); set => SetValue(CountP, value); }
        private readonly static DependencyProperty CountP =
           DependencyProperty.Register(nameof(Count), typeof(string), typeof(SigninDay), new PropertyMetadata(""));

        /// <summary>
        /// The CLR name BackgroundEx is registered through DayBackgroundP; XAML must use
        /// BackgroundEx and the default is white.
        /// </summary>
        public Brush BackgroundEx
        {
            get => (Brush)GetValue(DayBackgroundP);
            set => SetValue(DayBackgroundP, value);
        }
        private readonly static DependencyProperty DayBackgroundP =
           DependencyProperty.Register(nameof(BackgroundEx), typeof(Brush), typeof(SigninDay), new PropertyMetadata(Brushes.White));

        public ImageSource BackgroundImage
        {
            get => (ImageSource)GetValue(BackgroundImageP);
            set => SetValue(BackgroundImageP, value);
        }
        /// <summary>
        /// No metadata is given, so the default value is null and no image is shown until one is
        /// set.
        /// </summary>
        private readonly static DependencyProperty BackgroundImageP =
           DependencyProperty.Register(nameof(BackgroundImage), typeof(ImageSource), typeof(SigninDay));

        public SigninDayStauts Stauts
        {
            get => (SigninDayStauts)GetValue(StautsP);
            set => SetValue(StautsP, value);
        }
        /// <summary>
        /// Cells start in YDay (today, not yet signed in) unless a status is assigned.
        /// </summary>
        private readonly static DependencyProperty StautsP =
           DependencyProperty.Register(nameof(Stauts), typeof(SigninDayStauts), typeof(SigninDay), new PropertyMetadata(SigninDayStauts.YDay));


        public double SizeEx
        {
            get => (double)GetValue(SizeExP);
            set => SetValue(SizeExP, value);
        }
        /// <summary>
        /// The default size is 29 device-independent units.
        /// </summary>
        private readonly static DependencyProperty SizeExP =
           DependencyProperty.Register(nameof(SizeEx), typeof(double), typeof(SigninDay), new PropertyMetadata(29d));

        public Visibility TextVisibility
        {
            get => (Visibility)GetValue(TextVisibilityP);
            set => SetValue(TextVisibilityP, value);
        }
        /// <summary>
        /// Setting this to Collapsed or Hidden hides the cell text while the image stays.
        /// </summary>
        private readonly static DependencyProperty TextVisibilityP =
           DependencyProperty.Register(nameof(TextVisibility), typeof(Visibility), typeof(SigninDay), new PropertyMetadata(System.Windows.Visibility.Visible));

        public VerticalAlignment ImgVerticalAlignment
        {
            get => (VerticalAlignment)GetValue(ImgVerticalAlignmentP);
            set => SetValue(ImgVerticalAlignmentP, value);
        }
        private readonly static DependencyProperty ImgVerticalAlignmentP =
           DependencyProperty.Register(nameof(ImgVerticalAlignment), typeof(VerticalAlignment), typeof(SigninDay), new PropertyMetadata(VerticalAlignment.Top));

        public Thickness ImgThickness
        {
            get => (Thickness)GetValue(ImgThicknessP);
            set => SetValue(ImgThicknessP, value);
        }
        /// <summary>
        /// The image sits 5 units below the top edge by default, matching the Top alignment default
        /// above.
        /// </summary>
        private readonly static DependencyProperty ImgThicknessP =
           DependencyProperty.Register(nameof(ImgThickness), typeof(Thickness), typeof(SigninDay), new PropertyMetadata(new Thickness(0, 5, 0, 0)));
    }
    /// <summary>
    /// Each state combines position in time (today, past or upcoming) with whether a sign-in
    /// happened or is possible, giving six cases.
    /// </summary>
    public enum SigninDayStauts
    {
        /// <summary>
        /// 今日
        /// 签到
        /// </summary>
        YDay,
        /// <summary>
        /// 今日
        /// 已签到
        /// </summary>
        YDaySiginet,
        /// <summary>
        /// 已过去
        /// 已签到
        /// </summary>
        XDaySiginet,
        /// <summary>
        /// 已过去
        /// 未签到
        /// </summary>
        XDayUnsiginet,
        /// <summary>
        /// 未开始，即未到
        /// 可签到
        /// </summary>
        RDaySiginet,
        /// <summary>
        /// 未开始，即未到
        /// 不可签到
        /// </summary>
        RDayUnSiginet,
    }
}
