/*
 * Shows short-lived topmost toast windows that close themselves after a delay. The text overloads
 * all funnel into Show(Window, ...). It ignores a request whose text matches the last shown toast,
 * builds the window, attaches an owner and moves the toast along with that owner. It then styles
 * the toast by state and starts a DispatcherTimer whose tick closes it and clears the remembered
 * text. The image overload and VToastBoxNew reuse the sizing, owner and timer steps without the
 * text check.
 */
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
    public partial class VToastBox : Window
    {
        /// <summary>
        /// Shared by all instances: Show compares incoming text against it, and TimerTick resets it
        /// so the same text can appear again.
        /// </summary>
        static string content_ = "";
        static Point? Offset = null;
        /// <summary>
        /// The owner's last known position, kept so that each LocationChanged event yields only the
        /// movement since the previous event.
        /// </summary>
        private Point? OwnerLocationOld = null;

        public VToastBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The window is sized 30 larger than w and h, so the defaults give 90 by 200. It is centred
        /// on the owner (the main window when none is given); the offset argument is not used.
        /// </summary>
        public static void Show(Window owner, string content, double w = 60, double h = 170, int ms = 2000,
            VToastState state = VToastState.None, Point? offset = null)
        {
            // The check ignores state, so ShowError("x") followed by ShowSuccess("x") within 2000
            // ms shows only the first toast.
            if (content_ == content)
            {
                return;
            }

            content_ = content;

            VToastBox toastEX = new VToastBox
            {
                Width = w + 30,
                Height = h + 30,
                Topmost = true
            };

            try
            {
                toastEX.Owner = owner ?? VWindow.MainWindow;
            }
            catch (Exception)
            {
                // A window that has never been shown cannot own the toast.
                toastEX.Owner = null;
            }
            
            // Owner tracking is set up only when an owner was actually attached; the starting
            // position becomes the baseline for the first move.
            if (toastEX.Owner != null)
            {
                toastEX.OwnerLocationOld = new Point(toastEX.Owner.Left, toastEX.Owner.Top);
                toastEX.Owner.LocationChanged += toastEX.Owner_LocationChanged;
                toastEX.Owner.MouseMove += Owner_MouseMove;
            }

            // Styling comes before the content and Show, so the first frame already has its final
            // colours; None leaves the XAML defaults.
            SetState(toastEX, state);

            toastEX.lblContent.Content = content;
            toastEX.Show();
            toastEX.StartCloseTimer(ms);
        }

        private static void Owner_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private void Owner_LocationChanged(object sender, EventArgs e)
        {
            Window owner = sender as Window;
            if (OwnerLocationOld != null)
            {
                // The delta is old minus new. If the owner moves from Left 100 to 130, x is -30
                // and Left grows by 30, so the toast shifts exactly as far as the owner did.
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
                // The baseline is reset so the next event does not apply this movement a second
                // time.
                OwnerLocationOld = new Point(owner.Left, owner.Top);
            }
        }

        public static void Show(DependencyObject page, string content, double w = 60, double h = 170, 
            int ms = 2000, VToastState state = VToastState.None, Point? offset = null)
        {
            // A page that sits in no window gives null here, and the main Show then falls back to
            // VWindow.MainWindow.
            Show(Window.GetWindow(page), content, w, h, ms, state, offset);
        }

        public static void Show(DependencyObject page, string content, VToastState ToastState)
        {
            Show(Window.GetWindow(page), content, 60, 170, 2000, ToastState, null);
        }

        public static void Show(string content, double w = 60, double h = 170, 
            int delayMsec = 2000, VToastState state = VToastState.None, Point? offset = null)
        {
            Show(Application.Current.MainWindow, content, w, h, delayMsec, state, offset);
        }

        /// <summary>
        /// 图片提示：只显示图片，关闭后调用toastCallback
        /// </summary>
        public static void Show(DependencyObject owner, ImageSource image, double w = 60, double h = 170,
            Action toastCallback = null, int toastDuration = 2000)
        {
            // This overload never reads or writes content_ and does not follow owner moves, so
            // identical images can stack.
            VToastBox toastEX = new VToastBox
            {
                Width = w + 30,
                Height = h + 30,
                Topmost = true
            };
            try
            {
                toastEX.Owner = Window.GetWindow(owner) ?? VWindow.MainWindow;
            }
            catch (Exception)
            {
                toastEX.Owner = null;
            }
            toastEX.img.Source = image;
            toastEX.img.Visibility = Visibility.Visible;
            toastEX.lblContent.Visibility = Visibility.Collapsed;
            // The callback runs when the timer closes the window; a null callback is skipped.
            toastEX.Closed += (s, e) => toastCallback?.Invoke();
            toastEX.Show();
            toastEX.StartCloseTimer(toastDuration);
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
        /// Success, Warning, Error and Invalid each set the background, border colour, a border
        /// thickness of 2, the text colour and an icon from a relative URI. None and any other
        /// value leave the box unchanged. The enum aliases share values, so Info and Warn get the
        /// Warning look.
        /// </summary>
        internal static void SetState(VToastBox box, VToastState state = VToastState.None)
        {
            switch (state)
            {
                case VToastState.None:
                    break;
                case VToastState.Success:
                    box.border.Background = CommonEx.Brush<SolidColorBrush>("#F1FFED");
                    box.border.BorderBrush = CommonEx.Brush<SolidColorBrush>("#D5F5C4");
                    box.border.BorderThickness = new Thickness(2);
                    box.lblContent.Foreground = CommonEx.Brush<SolidColorBrush>("#41C600");
                    box.img.Source = new BitmapImage(new Uri("../Images/chenggong_icon.png", UriKind.Relative));
                    box.img.Visibility = Visibility.Visible;
                    break;
                case VToastState.Warning:
                    box.border.Background = CommonEx.Brush<SolidColorBrush>("#FFF5EA");
                    box.border.BorderBrush = CommonEx.Brush<SolidColorBrush>("#FFEBD2");
                    box.border.BorderThickness = new Thickness(2);
                    box.lblContent.Foreground = CommonEx.Brush<SolidColorBrush>("#F59A23");
                    box.img.Source = new BitmapImage(new Uri("../Images/tishi_icon.png", UriKind.Relative));
                    box.img.Visibility = Visibility.Visible;
                    break;
                case VToastState.Error:
                    box.border.Background = CommonEx.Brush<SolidColorBrush>("#FFF0F0");
                    box.border.BorderBrush = CommonEx.Brush<SolidColorBrush>("#FDE3E4");
                    box.border.BorderThickness = new Thickness(2);
                    box.lblContent.Foreground = CommonEx.Brush<SolidColorBrush>("#F56C6C");
                    box.img.Source = new BitmapImage(new Uri("../Images/jinggao_icon.png", UriKind.Relative));
                    box.img.Visibility = Visibility.Visible;
                    break;
                case VToastState.Invalid:
                    box.border.Background = CommonEx.Brush<SolidColorBrush>("#DCDFE6");
                    box.border.BorderBrush = CommonEx.Brush<SolidColorBrush>("#DCDCDC");
                    box.border.BorderThickness = new Thickness(2);
                    box.lblContent.Foreground = CommonEx.Brush<SolidColorBrush>("#666666");
                    box.img.Source = new BitmapImage(new Uri("../Images/shibai_hui_icon.png", UriKind.Relative));
                    box.img.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }

        internal void StartCloseTimer(int ms)
        {
            // Each toast gets its own timer, so toasts shown together close on their own
            // schedules.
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
            // Stopping the timer and removing the handler makes the tick run once and lets the
            // timer be released.
            param.Stop();
            param.Tick -= TimerTick;
            
            // The main window is activated before the toast closes, so focus returns there rather
            // than staying with the closing toast.
            VWindow.MainWindow.Activate();

            if (Owner != null)
                Owner.LocationChanged -= Owner_LocationChanged;
            Close();
            // Cleared after every close, including toasts from VToastBoxNew, so this also unblocks
            // text that a different toast is still showing.
            content_ = "";
        }
    }

    /// <summary>
    /// 提示框状态；Info、Normal、Warn 是 Warning、None、Warning 的别名
    /// </summary>
    public enum VToastState
    {
        None,
        Success,
        Warning,
        Error,
        Invalid,
        Info = Warning,
        Normal = None,
        Warn = Warning
    }

    /// <summary>
    /// 由调用方创建实例的提示框，不受同文本去重限制
    /// </summary>
    public class VToastBoxNew : VToastBox
    {
        /// <summary>
        /// Works on the toast argument, not on this. The owner is assigned as given with no
        /// fallback to the main window, and the owner's moves are not tracked.
        /// </summary>
        public void Show(VToastBoxNew toast, Window owner, string content, double w, double h, int ms, VToastState state)
        {
            toast.Width = w + 30;
            toast.Height = h + 30;
            toast.Topmost = true;
            try
            {
                toast.Owner = owner;
            }
            catch (Exception)
            {
                toast.Owner = null;
            }
            SetState(toast, state);
            toast.lblContent.Content = content;
            toast.Show();
            toast.StartCloseTimer(ms);
        }
    }
}
