using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using static pelriLin.CommonEx;

namespace pelriLin.Windows
{
    public partial class VToastBoxIM : Window
    {
        /// <summary>
        /// Text of the toast currently on screen; a call with the same text is ignored until the
        /// close timer resets this to empty.
        /// </summary>
        static string content_ = "";
        static Point? Offset = null;
        private Point? OwnerLocationOld = null;

        public VToastBoxIM()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The window is sized 30 larger than w and h, so the defaults give 90 by 200. The owner
        /// and offset arguments are not used for placement.
        /// </summary>
        public static void Show(Window owner, string content, double w = 60, double h = 170, int ms = 2000,
            VToastState state = VToastState.None, Point? offset = null)
        {
            if (content_ == content)
            {
                return;
            }

            content_ = content;

            VToastBoxIM toastEX = new VToastBoxIM
            {
                Width = w + 30,
                Height = h + 30,
                Topmost = true
            };

            try
            {
                toastEX.Owner = MainWindow.iMWindow;
            }
            catch (Exception)
            {
                toastEX.Owner = VWindow.GetIM<IMWindow>();
            }
            
            // The owner's starting position is recorded so later moves can be replayed on the
            // toast as a delta.
            toastEX.OwnerLocationOld = new Point(toastEX.Owner.Left, toastEX.Owner.Top);
            toastEX.Owner.LocationChanged += toastEX.Owner_LocationChanged;
            toastEX.Owner.MouseMove += Owner_MouseMove;

            SetState(toastEX, state);

            toastEX.lblContent.Content = content;
            toastEX.Show();
            toastEX.StartCloseTimer(ms);
        }

        private static void Owner_MouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Shifts the toast by the same amount the owner moved: an owner going from Left 100 to 140
        /// gives x = -40, so Left grows by 40. The stored position is then updated so each event
        /// applies only the new movement.
        /// </summary>
        private void Owner_LocationChanged(object sender, EventArgs e)
        {
            Window owner = sender as Window;
            if (OwnerLocationOld != null)
            {
                double? x = OwnerLocationOld?.X - owner.Left;
                double? y = OwnerLocationOld?.Y - owner.Top;
                if (x > 0)
                    Left -= (double)x;
                if (y > 0)
                    Top -= (double)y;
                if (x < 0)
                    Left += Math.Abs((double)x);
                if (y < 0)
                    Top += Math.Abs((double)y);
                OwnerLocationOld = new Point(owner.Left, owner.Top);
            }
        }

        public static void Show(Page page, string content, double w = 60, double h = 170, 
            int ms = 2000, VToastState state = VToastState.None, Point? offset = null)
        {
            Show(Window.GetWindow(page), content, w, h, ms, state, offset);
        }

        public static void Show(string content, double w = 60, double h = 170, 
            int ms = 2000, VToastState state = VToastState.None, Point? offset = null)
        {
            Show(Application.Current.MainWindow, content, w, h, ms, state, offset);
        }

        public static void Show(string content, VToastState state)
        {
            Show(Application.Current.MainWindow, content, 60, 170, 
                ms: 2000, state: state, offset: null);
        }

        public static void ShowNone(string content)
        {
            Show(Application.Current.MainWindow, content, 60, 170, 
                2000, VToastState.None, null);
        }
        public static void ShowWarning(string content)
        {
            Show(Application.Current.MainWindow, content, 60, 170,
                2000, VToastState.Warning, null);
        }
        public static void ShowSuccess(string content)
        {
            Show(Application.Current.MainWindow, content, 60, 170, 
                2000, VToastState.Success, null);
        }
        public static void ShowError(string content)
        {
            Show(Application.Current.MainWindow, content, 60, 170, 
                2000, VToastState.Error, null);
        }
        public static void ShowInvalid(string content)
        {
            Show(Application.Current.MainWindow, content, 60, 170, 
                2000, VToastState.Invalid, null);
        }
        /// <summary>
        /// None leaves the XAML defaults and keeps the icon collapsed; every other state sets
        /// background, border, text colour and an icon, and makes the icon visible.
        /// </summary>
        private static void SetState(VToastBoxIM box, VToastState state = VToastState.None)
        {
            switch (state)
            {
                case VToastState.None:
                    break;
                case VToastState.Success:
                    box.border.Background = Brush<SolidColorBrush>("#F1FFED");
                    box.border.BorderBrush = Brush<SolidColorBrush>("#D5F5C4");
                    box.border.BorderThickness = new Thickness(2);
                    box.lblContent.Foreground = Brush<SolidColorBrush>("#41C600");
                    // Relative image paths resolve against the application's base URI, so the
                    // Images folder must sit where these paths expect.
                    box.img.Source = new BitmapImage(new Uri("../Images/chenggong_icon.png", UriKind.Relative));
                    box.img.Visibility = Visibility.Visible;
                    break;
                case VToastState.Warning:
                    box.border.Background = Brush<SolidColorBrush>("#FFF5EA");
                    box.border.BorderBrush = Brush<SolidColorBrush>("#FFEBD2");
                    box.border.BorderThickness = new Thickness(2);
                    box.lblContent.Foreground = Brush<SolidColorBrush>("#F59A23");
                    box.img.Source = new BitmapImage(new Uri("../Images/tishi_icon.png", UriKind.Relative));
                    box.img.Visibility = Visibility.Visible;
                    break;
                case VToastState.Error:
                    box.border.Background = Brush<SolidColorBrush>("#FFF0F0");
                    box.border.BorderBrush = Brush<SolidColorBrush>("#FDE3E4");
                    box.border.BorderThickness = new Thickness(2);
                    box.lblContent.Foreground = Brush<SolidColorBrush>("#F56C6C");
                    box.img.Source = new BitmapImage(new Uri("../Images/jinggao_icon.png", UriKind.Relative));
                    box.img.Visibility = Visibility.Visible;
                    break;
                case VToastState.Invalid:
                    box.border.Background = Brush<SolidColorBrush>("#DCDFE6");
                    box.border.BorderBrush = Brush<SolidColorBrush>("#DCDCDC");
                    box.border.BorderThickness = new Thickness(2);
                    box.lblContent.Foreground = Brush<SolidColorBrush>("#666666");
                    box.img.Source = new BitmapImage(new Uri("../Images/shibai_hui_icon.png", UriKind.Relative));
                    box.img.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Each toast owns one timer, started after Show, which fires once after ms milliseconds
        /// (2000 by default).
        /// </summary>
        private void StartCloseTimer(int ms)
        {
            var timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(ms)
            };
            timer.Tick += TimerTick;
            timer.Start();
        }

        private void TimerTick(object sender, EventArgs e)
        {
            var param = (DispatcherTimer)sender;
            // Stopping and detaching here makes the tick fire only once and lets the timer be
            // collected.
            param.Stop();
            param.Tick -= TimerTick;
            
            VWindow.MainWindow.Activate();

            // The owner handler is removed before closing so the owner no longer holds a reference
            // to this closed toast.
            Owner.LocationChanged -= Owner_LocationChanged;
            Close();
            // Clearing the text last allows the same message to be shown again once this toast is
            // gone.
            content_ = "";
        }
    }
}
