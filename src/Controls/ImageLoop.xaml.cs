/*
 * Shows a three-panel image carousel over a bound sequence, with one radio button per item as a
 * position indicator. Setting BindSource either shows a placeholder brush on every panel or calls
 * Bind, which creates the radio buttons, places items on the three Grid panels and starts a timer
 * that checks the next radio button on each tick. Checking a radio button raises SelectChanged,
 * records its index and calls Loop, which animates the panels into new slots and reloads panel
 * images once the animations complete. gList holds the panels in the slot order Loop expects and
 * is rebuilt in those completion callbacks; root stays disabled until then. Clicking a narrow side
 * panel selects its item, and clicking the wide center panel opens a link taken from its Banner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using pelriLin.Common;
using pelriLin.Pages.CloudPhone;

namespace pelriLin.Controls
{
    public partial class ImageLoop : UserControl
    {
        /// <summary>
        /// Created by Bind only when there are at least two items, so it stays null for a single
        /// item; that is why every use is null-conditional.
        /// </summary>
        private DispatcherTimer timer;
        /// <summary>
        /// Index of the radio button the timer will check next; Rdo_Checked also overwrites it with
        /// the index of the button just checked, so Loop reads it as the current position.
        /// </summary>
        private int CureentInx{ get; set; }
        /// <summary>
        /// Index that was current before the running Loop call; Loop subtracts it from CureentInx
        /// to choose between a one-step slide and a full refresh.
        /// </summary>
        private int CureentInxOld { get; set; }
        /// <summary>
        /// True while Bind checks the first radio button, so Rdo_Checked ignores that check and
        /// neither raises SelectChanged nor animates.
        /// </summary>
        private bool IsBind { get; set; }
        public event EventHandler<ImageLoopSelectedEventArgs> SelectChanged;
        /// <summary>
        /// Member name passed to Val&lt;BitmapSource&gt; to get each item's image for a panel
        /// background.
        /// </summary>
        public string DisplayMember { get; set; }
        public event EventHandler<ImageLoopSelectedEventArgs> Clicked;
        private int BannerCount;

        public ImageLoop()
        {
            this.InitializeComponent();
            this.Unloaded += ImageLoop_Unloaded;
            // All three panels share one handler, which tells side panels from the center panel by
            // their current width.
            xImage1.MouseLeftButtonDown += new MouseButtonEventHandler(XImage_MouseLeftButtonUp);
            xImage2.MouseLeftButtonDown += new MouseButtonEventHandler(XImage_MouseLeftButtonUp);
            xImage3.MouseLeftButtonDown += new MouseButtonEventHandler(XImage_MouseLeftButtonUp);
        }

        /// <summary>
        /// Side panels are animated to width 266 and the center panel to 303, so a width below 303
        /// marks a side panel.
        /// </summary>
        private void XImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var img = sender as Grid;
            if (img.Width < 303)
            {
                if (img.DataContext == null)
                {
                    return;
                }
                // Stopping and restarting the timer resets its interval, so the automatic advance
                // does not fire just after a click; if no item matches, the timer stays stopped.
                timer?.Stop();
                int inx = 0;
                foreach (var item in BindSource_)
                {
                    // Plain reference equality on object: the panel's DataContext must be the same
                    // instance as an item in BindSource_.
                    if (item == img.DataContext)
                    {
                        timer?.Start();
                        ((RadioButton)xRdos.Children[inx]).IsChecked = true;
                        break;
                    }
                    inx++;
                }
            }
            else
            {
                // Guard flag: it is raised before the shell call and lowered on every exit, so a
                // click that arrives while a link is being opened is dropped.
                if (BannerCount > 0)
                {
                    return;
                }
                BannerCount = 1;
                var m = (sender as Grid).DataContext as Banner;
                if (m == null)
                {
                    BannerCount = 0;
                    return;
                }
                // Type 0 opens the banner's own url, if it has one; any other type opens the fixed
                // jump address with the Authorization header value appended as the token query
                // parameter.
                if (m.type == 0)
                {
                    if (m.BParams.url != null)
                    {
                        WindowsShell.Start(m.BParams.url);
                    }
                }
                else
                {
                    WindowsShell.Start(ApiUri.BannerJumpAddress + "?token=" + VContext.AuthorizationHeader["Authorization"]);
                }
                BannerCount = 0;
            }
        }

        /// <summary>
        /// Panels in slot order as Loop uses them: index 0 left, 1 center, 2 right. Each slide's
        /// completion callback rebuilds it with the new order.
        /// </summary>
        List<Grid> gList = new List<Grid>();

        /// <summary>
        /// Clearing the radio buttons makes the timer stop itself on its next tick, and nulling
        /// BindSource_ makes pending Loop callbacks return before they touch the data.
        /// </summary>
        private void ImageLoop_Unloaded(object sender, RoutedEventArgs e )
        {
            xImage1.MouseLeftButtonDown -= new MouseButtonEventHandler(XImage_MouseLeftButtonUp);
            xImage2.MouseLeftButtonDown -= new MouseButtonEventHandler(XImage_MouseLeftButtonUp);
            xImage3.MouseLeftButtonDown -= new MouseButtonEventHandler(XImage_MouseLeftButtonUp);
            timer?.StopX();
            xRdos.Children.Clear();
            BindSource_ = null;
        }

        /// <summary>
        /// Must be called only with a non-empty BindSource_, because it indexes Children[0] and
        /// calls First; the BindSource setter guarantees this.
        /// </summary>
        private void Bind()
        {
            IsBind = true;
            // A previous timer is stopped before the radio buttons are rebuilt, so it cannot tick
            // against a half-built row.
            timer?.StopX();
            xRdos.Children.Clear();
            this.DataContext = BindSource_;
            int inx = 0;
            foreach (var item in BindSource_)
            {
                RadioButton rdo = new RadioButton();
                rdo.DataContext = item;
                rdo.Style = FindResource("rdoStyle") as Style;
                rdo.Checked += Rdo_Checked;
                if (inx > 0)
                {
                    // Every button after the first gets a 7-unit left margin to space the row.
                    rdo.Margin = new Thickness(7, 0, 0, 0);
                }
                // The stored index is read back with GetTag in Rdo_Checked to set CureentInx.
                rdo.SetTag(inx);
                inx++;
                xRdos.Children.Add(rdo);
            }
            ((RadioButton)xRdos.Children[0]).IsChecked = true;

            // The first item goes on the center panel, the second on the right one, and the last
            // on the left one. With three items, for example, xImage2 shows item 0, xImage3 item 1
            // and xImage1 item 2.
            xImage2.DataContext = BindSource_.First();
            ((Border)xImage2.Children[0]).Background = new ImageBrush(xImage2.DataContext.Val<BitmapSource>(DisplayMember));
            if (BindSource_.Count() >= 2)
            {
                xImage3.DataContext = BindSource.ElementAt(1);
                ((Border)xImage3.Children[0]).Background = new ImageBrush(xImage3.DataContext.Val<BitmapSource>(DisplayMember)); ;
            }
            if (BindSource_.Count() >= 3)
            {
                xImage1.DataContext = BindSource.Last();
                ((Border)xImage1.Children[0]).Background = new ImageBrush(xImage1.DataContext.Val<BitmapSource>(DisplayMember));
            }
            // Loop treats these three children as the left, center and right panels, so root's
            // child order sets the starting slot roles.
            gList.Add(root.Children[0] as Grid);
            gList.Add(root.Children[1] as Grid);
            gList.Add(root.Children[2] as Grid);
            IsBind = false;

            // A single item has nothing to rotate to, so no timer is created.
            if (BindSource_.Count() == 1)
            {
                return;
            }

            // The first tick checks button 1. Because CureentInxOld is still 0, op is 1 and Loop
            // slides forward one step.
            CureentInx = 1;

            timer = VTimer.Timer(3000, t => {
                // The buttons are cleared on unload and when the source becomes empty; the timer
                // stops itself then instead of indexing an empty row.
                if (xRdos.Children.Count == 0)
                {
                    t.StopX();
                    return;
                }
                // Wraps to the first button. With three items, the tick after index 2 checks
                // button 0, so op is -2 and Loop takes the full-refresh branch.
                if (CureentInx >= xRdos.Children.Count)
                {
                    CureentInx = 0;
                }
                ((RadioButton)xRdos.Children[CureentInx]).IsChecked = true;
                // After a user click, CureentInx already equals the checked index. The next tick
                // re-checks that button, which raises no Checked event, and then moves on, so
                // rotation resumes one tick later.
                CureentInx++;
            });
        }

        private IEnumerable<object> BindSource_;

        public IEnumerable<object> BindSource 
        { 
            get 
            {
                return BindSource_;
            } 
            set 
            {
                // The value is stored before the empty check, so a null source also makes Loop and
                // the pending callbacks return early.
                BindSource_ = value;
                if (value == null || !value.Any())
                {
                    // Null or empty input resets all three panels to the bannerImage resource
                    // brush and removes the indicators instead of binding.
                    timer?.StopX();
                    ((Border)xImage1.Children[0]).Background = this.ResourceValue<ImageBrush>("bannerImage");
                    ((Border)xImage2.Children[0]).Background = this.ResourceValue<ImageBrush>("bannerImage");
                    ((Border)xImage3.Children[0]).Background = this.ResourceValue<ImageBrush>("bannerImage");
                    xRdos.Children.Clear();
                    return;
                }
                Bind();
            } 
        }

        private void Rdo_Checked(object sender, RoutedEventArgs e)
        {
            if (IsBind)
            {
                return;
            }
            var rdo = sender as RadioButton;
            this.SelectChanged?.Invoke(this, new ImageLoopSelectedEventArgs(rdo.DataContext));
            // SelectChanged is raised before CureentInx changes, so handlers run while the
            // previous index is still stored.
            CureentInx = Convert.ToInt32(((RadioButton)sender).GetTag());
            this.Loop();
        }

        private void Loop()
        {
            if (BindSource_ == null)
            {
                return;
            }
            // Blocks clicks on the panels until an animation completion callback sets IsEnabled
            // back to true.
            this.root.IsEnabled = false;
            var g1 = gList[0];
            var g2 = gList[1];
            var g3 = gList[2];
            g1.TranslatePoint(new Point(), this.root);
            g2.TranslatePoint(new Point(), this.root);
            g3.TranslatePoint(new Point(), this.root);
           
            double num = 0;
            // Example: moving from button 1 to 2 gives op 1 (slide forward), from 2 to 1 gives -1
            // (slide back), and wrapping from 2 to 0 gives -2 (full refresh).
            int op = CureentInx - CureentInxOld;
            // Neighbor indices wrap in the callbacks: inxl -1 means the last item, and inxr equal
            // to Count means the first item.
            int inxl = CureentInx - 1;
            int inxr = CureentInx + 1;
            // With two items, only the center and right panels swap. Each panel's Tag names its
            // home slot, and the target offset is measured from that slot. For example, g2 tagged
            // g2 moves +235 to the right slot, and g3 tagged g3 moves -217 to the center.
            if (BindSource_.Count() == 2)
            {
                if (g2.Tag.ToString() == "g2")
                {
                    num = 235;
                }
                if (g2.Tag.ToString() == "g3")
                {
                    num = 0;
                }
                this.TranslateAnimation(g2, g2.RenderTransform.Value.OffsetX, num);
                this.OpacityAnimation(g2.Children[1], 0.2);
                this.ZIndexAnimation(g2, 0);
                this.WidthAndHeightAnimation(g2, 266, 114);

                if (g3.Tag.ToString() == "g2")
                {
                    num = 0;
                }
                if (g3.Tag.ToString() == "g3")
                {
                    num = -217;
                }
                this.OpacityAnimation(g3.Children[1]);
                this.ZIndexAnimation(g3, 2);
                this.TranslateAnimation(g3, g3.RenderTransform.Value.OffsetX, num, null, (s, e) => {
                    this.Dispatcher.Invoke(() => {
                        // The center and right entries swap. No images are reloaded, because both
                        // items are already shown.
                        gList.Clear();
                        gList.Add(g1);
                        gList.Add(g3);
                        gList.Add(g2);
                        this.root.IsEnabled = true;
                    });
                });
                this.WidthAndHeightAnimation(g3, 303, 129.6);
            }
            else
            {
                
                // Sliding back: the left panel grows into the center, the center panel moves right
                // and the right panel wraps around to the left. Offsets depend on each panel's
                // home Tag; for example, a panel tagged g1 moves +217 to reach the center.
                if (op == -1 && BindSource_.Count() >= 3)
                {
                    if (g1.Tag.ToString() == "g3")
                    {
                        num = -217;
                    }
                    if (g1.Tag.ToString() == "g1")
                    {
                        num = 217;
                    }
                    this.TranslateAnimation(g1, g1.RenderTransform.Value.OffsetX, num, null, (s, e) => {
                        this.Dispatcher.Invoke(() => {
                            gList.Clear();
                            if (BindSource_ == null)
                            {
                                return;
                            }
                            // The panel that wrapped to the left now shows the item before the new
                            // current one.
                            g3.DataContext = inxl < 0 ? BindSource_.Last() : BindSource_.ElementAt(inxl);
                            ((Border)g3.Children[0]).Background = new ImageBrush(g3.DataContext.Val<BitmapSource>(DisplayMember)); ;
                            gList.Add(g3);
                            gList.Add(g1);
                            gList.Add(g2);
                            this.root.IsEnabled = true;
                        });
                    });
                    this.ZIndexAnimation(g1, 2);
                    this.WidthAndHeightAnimation(g1, 303, 129.6);
                    this.OpacityAnimation(g1.Children[1]);

                    this.WidthAndHeightAnimation(g2, 266, 114);
                    this.OpacityAnimation(g2.Children[1], 0.2);
                    this.ZIndexAnimation(g2, 0);
                    num = 0;
                    if (g2.Tag.ToString() == "g2")
                    {
                        num = 235;
                    }
                    if (g2.Tag.ToString() == "g1")
                    {
                        // A panel whose home is the left slot travels two side steps, 2 × 235 =
                        // 470, to reach the right slot.
                        num = 235 * 2;
                    }
                    this.TranslateAnimation(g2, g2.RenderTransform.Value.OffsetX, num);

                    this.WidthAndHeightAnimation(g3, 266, 114);
                    this.OpacityAnimation(g3.Children[1], 0.2);
                    this.ZIndexAnimation(g3, 0);
                    num = 0;
                    if (g3.Tag.ToString() == "g2")
                    {
                        num = -235;
                    }
                    if (g3.Tag.ToString() == "g3")
                    {
                        num = -235 * 2;
                    }
                    this.TranslateAnimation(g3, g3.RenderTransform.Value.OffsetX, num);
                }
                // Sliding forward, the mirror of the case above: the right panel grows into the
                // center, the center panel moves left and the left panel wraps around to the
                // right. For example, a panel tagged g3 moves -217 to reach the center.
                if (op == 1 && BindSource_.Count() >= 3)
                {
                    if (g1.Tag.ToString() == "g2")
                    {
                        num = 235;
                    }
                    if (g1.Tag.ToString() == "g1")
                    {
                        num = 235 * 2;
                    }
                    this.TranslateAnimation(g1, g1.RenderTransform.Value.OffsetX, num);
                    this.ZIndexAnimation(g1, 0);
                    this.WidthAndHeightAnimation(g2, 266, 114);
                    this.OpacityAnimation(g2.Children[1], 0.2);
                    this.ZIndexAnimation(g2, 0);
                    num = 0;
                    if (g2.Tag.ToString() == "g2")
                    {
                        num = -235;
                    }
                    if (g2.Tag.ToString() == "g3")
                    {
                        num = -235 * 2;
                    }
                    this.TranslateAnimation(g2, g2.RenderTransform.Value.OffsetX, num);

                    this.WidthAndHeightAnimation(g3, 303, 129.6);
                    this.OpacityAnimation(g3.Children[1]);
                    this.ZIndexAnimation(g3, 2);
                    num = 0;
                    if (g3.Tag.ToString() == "g1")
                    {
                        num = 217;
                    }
                    if (g3.Tag.ToString() == "g3")
                    {
                        num = -217;
                    }
                    this.TranslateAnimation(g3, g3.RenderTransform.Value.OffsetX, num, null, (s, e) => {
                        this.Dispatcher.Invoke(() => {
                            gList.Clear();
                            if (BindSource_ == null)
                            {
                                return;
                            }
                            // The panel that wrapped to the right now shows the item after the new
                            // current one, and gList becomes [g2, g3, g1].
                            g1.DataContext = inxr >= BindSource_.Count() ? BindSource_.First() : BindSource_.ElementAt(inxr);
                            ((Border)g1.Children[0]).Background = new ImageBrush(g1.DataContext.Val<BitmapSource>(DisplayMember));
                            gList.Add(g2);
                            gList.Add(g3);
                            gList.Add(g1);
                            this.root.IsEnabled = true;
                        });
                    });
                }
                // Taken for jumps and wrap-arounds. The slots keep their panels: each side panel
                // swings 294.5 toward the center and back to its start offset, the center pulses
                // in scale, and then all three images are reloaded around the new index.
                if (op != 1 && op != -1)
                {
                    if (g1.Tag.ToString() == "g1")
                    {
                        num = 294.5;
                    }
                    if (g1.Tag.ToString() == "g2")
                    {
                        num = 0;
                    }
                    if (g1.Tag.ToString() == "g3")
                    {
                        num = -294.5;
                    }
                    this.TranslateAnimation(g1, g1.RenderTransform.Value.OffsetX, num, g1.RenderTransform.Value.OffsetX);
                    this.ScaleAnimation(g2);
                    num = 0;
                    if (g3.Tag.ToString() == "g1")
                    {
                        num = 294.5;
                    }
                    if (g3.Tag.ToString() == "g2")
                    {
                        num = 0;
                    }
                    if (g3.Tag.ToString() == "g3")
                    {
                        num = -294.5;
                    }
                    this.TranslateAnimation(g3, g3.RenderTransform.Value.OffsetX, num, g3.RenderTransform.Value.OffsetX, (s, e) => {
                        if (BindSource_ == null)
                        {
                            return;
                        }
                        g1.DataContext = inxl < 0 ? BindSource_.Last() : BindSource_.ElementAt(inxl);
                        ((Border)g1.Children[0]).Background = new ImageBrush(g1.DataContext.Val<BitmapSource>(DisplayMember));
                        // This callback runs after CureentInxOld was set to CureentInx below, so
                        // it reads the new current index here.
                        g2.DataContext = BindSource_.ElementAt(CureentInxOld);
                        ((Border)g2.Children[0]).Background = new ImageBrush(g2.DataContext.Val<BitmapSource>(DisplayMember));
                        g3.DataContext = inxr >= BindSource_.Count() ? BindSource_.First() : BindSource_.ElementAt(inxr);
                        ((Border)g3.Children[0]).Background = new ImageBrush(g3.DataContext.Val<BitmapSource>(DisplayMember));
                        this.root.IsEnabled = true;
                    });
                }
            }
            // Updated immediately, not when the animations finish, so the next Loop call computes
            // op from this index.
            CureentInxOld = CureentInx;
        }

        /// <summary>
        /// Pulses the ScaleTransform at index 1 of the element's TransformGroup: 1 at 0 ms, the
        /// given scale at 100 ms, and back to 1 at 200 ms.
        /// </summary>
        private void ScaleAnimation(UIElement element, double scale = 0.9)
        {
            var animationw = new DoubleAnimationUsingKeyFrames();
            animationw.KeyFrames.Add(new LinearDoubleKeyFrame(1, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0))));
            animationw.KeyFrames.Add(new LinearDoubleKeyFrame(scale, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0,0,100))));
            animationw.KeyFrames.Add(new LinearDoubleKeyFrame(1, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 200))));

            var animationh = new DoubleAnimationUsingKeyFrames();
            animationh.KeyFrames.Add(new LinearDoubleKeyFrame(1, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0))));
            animationh.KeyFrames.Add(new LinearDoubleKeyFrame(scale, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 100))));
            animationh.KeyFrames.Add(new LinearDoubleKeyFrame(1, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 200))));
            Storyboard storyboard = new Storyboard();
            Storyboard.SetTarget(animationw, element);
            Storyboard.SetTarget(animationh, element);
            Storyboard.SetTargetProperty(animationw, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(ScaleTransform.ScaleX)"));
            Storyboard.SetTargetProperty(animationh, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(ScaleTransform.ScaleY)"));
            storyboard.Children.Add(animationw);
            storyboard.Children.Add(animationh);
            storyboard.Begin();
        }

        /// <summary>
        /// 执行平移动画
        /// </summary>
        /// <param name="element"></param>
        /// <param name="x1">起始x轴位置</param>
        /// <param name="x2">目标x轴位置</param>
        /// <param name="x3">再次移动位置</param>
        /// <param name="action">动画执行完毕回调</param>
        private void TranslateAnimation(UIElement element, double x1 = 0, double x2 = 0, double? x3 = null, Action<object, EventArgs> action = null)
        {
            // Without x3, the element moves from x1 to x2 over 200 ms. With x3, it reaches x2 at
            // 100 ms and x3 at 200 ms, which the full-refresh branch uses to swing a panel out and
            // back.
            var animation = new DoubleAnimationUsingKeyFrames();
            animation.KeyFrames.Add(new LinearDoubleKeyFrame(x1, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0))));
            animation.KeyFrames.Add(new LinearDoubleKeyFrame(x2, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, x3.HasValue ? 100 : 200))));
            if (x3.HasValue)
            {
                animation.KeyFrames.Add(new LinearDoubleKeyFrame(x3.Value, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 200))));
            }
            Storyboard storyboard = new Storyboard();
            Storyboard.SetTarget(animation, element);
            // Requires RenderTransform to be a TransformGroup with a TranslateTransform at index
            // 0. Callers read the start value from RenderTransform.Value.OffsetX because the held
            // end value of an earlier storyboard stays on the transform.
            Storyboard.SetTargetProperty(animation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(TranslateTransform.X)"));
            storyboard.Children.Add(animation);
            // Completion callbacks are how Loop reorders gList and re-enables root, so an
            // animation that never completes leaves root disabled.
            storyboard.Completed += (ss, e) => {
                action?.Invoke(ss, e);
            };
            storyboard.Begin();
        }

        /// <summary>
        /// 执行透明度动画
        /// </summary>
        /// <param name="element"></param>
        /// <param name="opacity">透明度目标值</param>
        private void OpacityAnimation(UIElement element, double opacity = 0)
        {
            var animation = new DoubleAnimationUsingKeyFrames();
            // Starts from the element's current Opacity, so repeated calls continue from wherever
            // the previous animation left off.
            animation.KeyFrames.Add(new LinearDoubleKeyFrame(element.Opacity, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0))));
            animation.KeyFrames.Add(new LinearDoubleKeyFrame(opacity, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 200))));
            Storyboard storyboard = new Storyboard();
            Storyboard.SetTarget(animation, element);
            Storyboard.SetTargetProperty(animation, new PropertyPath(UIElement.OpacityProperty));
            storyboard.Children.Add(animation);
            storyboard.Begin();
        }

        /// <summary>
        /// 执行层次动画
        /// </summary>
        /// <param name="element"></param>
        /// <param name="zIndex">目标值</param>
        private void ZIndexAnimation(Panel element, int zIndex = 0)
        {
            // Integer keyframes interpolate linearly; for example, going from 0 to 2 passes
            // through 1 about halfway through the 200 ms.
            var animation = new Int32AnimationUsingKeyFrames();
            animation.KeyFrames.Add(new LinearInt32KeyFrame(Panel.GetZIndex(element), KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0))));
            animation.KeyFrames.Add(new LinearInt32KeyFrame(zIndex, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 200))));
            Storyboard storyboard = new Storyboard();
            Storyboard.SetTarget(animation, element);
            Storyboard.SetTargetProperty(animation, new PropertyPath(Panel.ZIndexProperty));
            storyboard.Children.Add(animation);
            storyboard.Begin();
        }

        /// <summary>
        /// 执行 宽度和高度 动画
        /// </summary>
        /// <param name="element"></param>
        /// <param name="w">目标宽度</param>
        /// <param name="h">目标高度</param>
        private void WidthAndHeightAnimation(FrameworkElement element, double w = 0, double h = 0)
        {
            var animationw = new DoubleAnimationUsingKeyFrames();
            // Starts from the rendered ActualWidth and ActualHeight, not from Width and Height, so
            // a size reached by an earlier animation becomes the new start.
            animationw.KeyFrames.Add(new LinearDoubleKeyFrame(element.ActualWidth, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0))));
            animationw.KeyFrames.Add(new LinearDoubleKeyFrame(w, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 200))));
            var animationh = new DoubleAnimationUsingKeyFrames();
            animationh.KeyFrames.Add(new LinearDoubleKeyFrame(element.ActualHeight, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0))));
            animationh.KeyFrames.Add(new LinearDoubleKeyFrame(h, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 200))));
            Storyboard storyboard = new Storyboard();
            Storyboard.SetTarget(animationw, element);
            Storyboard.SetTarget(animationh, element);
            Storyboard.SetTargetProperty(animationw, new PropertyPath(FrameworkElement.WidthProperty));
            Storyboard.SetTargetProperty(animationh, new PropertyPath(FrameworkElement.HeightProperty));
            storyboard.Children.Add(animationw);
            storyboard.Children.Add(animationh);
            storyboard.Begin();
        }

        /// <summary>
        /// 执行效果动画
        /// </summary>
        /// <param name="element"></param>
        /// <param name="effect">目标效果</param>
        /// <param name="action">执行完毕后回调</param>
        private void EffectAnimation(UIElement element, Effect effect, Action<object, EventArgs> action = null)
        {
            // Discrete keyframes keep the old effect for 200 ms and then switch to the new one all
            // at once, with no blending.
            var animation = new ObjectAnimationUsingKeyFrames();
            animation.KeyFrames.Add(new DiscreteObjectKeyFrame(element.Effect, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0))));
            animation.KeyFrames.Add(new DiscreteObjectKeyFrame(effect, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 200))));
            Storyboard storyboard = new Storyboard();
            Storyboard.SetTarget(animation, element);
            Storyboard.SetTargetProperty(animation, new PropertyPath(UIElement.EffectProperty));
            storyboard.Children.Add(animation);
            storyboard.Completed += (ss, e) => {
                action?.Invoke(ss, e);
            };
            storyboard.Begin();
        }
    }

    /// <summary>
    /// Carries the item behind the radio button that was checked, that is, its DataContext, to
    /// SelectChanged handlers.
    /// </summary>
    public class ImageLoopSelectedEventArgs : EventArgs
    {
        public ImageLoopSelectedEventArgs(object item)
        {
            this.Item = item;
        }
        public object Item { get; set; }
    }
}
