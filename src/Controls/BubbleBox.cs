/*
 * Draws a chat bubble itself: OnRender skips the Border's own drawing and paints a rounded body
 * and a triangular arrow, both filled with Background. Placement picks the arrow's side, its
 * change callback moves Padding to that side so content never sits over the arrow, and
 * AffectsRender triggers the redraw.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace pelriLin.Controls
{
    /// <summary>
    /// 聊天气泡：圆角背景加一个指向头像的小三角（在左上或右上）
    /// </summary>
    public class BubbleBox : Border
    {
        /// <summary>
        /// 小三角的位置
        /// </summary>
        public enum BubbleBoxPlacement
        {
            LeftTop,
            RightTop
        }

        private const double Arrow = 6;

        public static readonly DependencyProperty PlacementProperty = DependencyProperty.Register("Placement",
            typeof(BubbleBoxPlacement), typeof(BubbleBox),
            new FrameworkPropertyMetadata(BubbleBoxPlacement.LeftTop, FrameworkPropertyMetadataOptions.AffectsRender, OnPlacementChanged));

        public BubbleBox()
        {
            Background = Brushes.White;
            // Matches the LeftTop default, because the change callback does not run for the
            // default value.
            Padding = new Thickness(Arrow, 0, 0, 0);
        }

        public BubbleBoxPlacement Placement
        {
            get { return (BubbleBoxPlacement)GetValue(PlacementProperty); }
            set { SetValue(PlacementProperty, value); }
        }

        private static void OnPlacementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (BubbleBox)d;
            box.Padding = box.Placement == BubbleBoxPlacement.LeftTop ? new Thickness(Arrow, 0, 0, 0) : new Thickness(0, 0, Arrow, 0);
        }

        protected override void OnRender(DrawingContext dc)
        {
            double w = ActualWidth, h = ActualHeight;
            // Too small for a body plus arrow; without this the body Rect would get a zero or
            // negative width, and Rect throws on a negative width.
            if (w <= Arrow || h <= 0)
                return;
            bool left = Placement == BubbleBoxPlacement.LeftTop;
            // Example: with width 100 on the left, the body spans x 6 to 100 and the arrow runs
            // (6,10) to (0,16) to (6,22). On the right, the body spans 0 to 94 and the tip is at x
            // 100.
            var body = new Rect(left ? Arrow : 0, 0, w - Arrow, h);
            dc.DrawRoundedRectangle(Background, null, body, 4, 4);

            double x = left ? Arrow : w - Arrow;
            double tip = left ? 0 : w;
            var arrow = new StreamGeometry();
            using (var ctx = arrow.Open())
            {
                ctx.BeginFigure(new Point(x, 10), true, true);
                ctx.LineTo(new Point(tip, 16), true, false);
                ctx.LineTo(new Point(x, 22), true, false);
            }
            arrow.Freeze();
            dc.DrawGeometry(Background, null, arrow);
        }
    }
}
