/*
 * Stand-in for the outside BraberenControls library (no package registry serves it): only
 * BraberenControls.ProcessBars.CycleProcessBar1, the small ring that Controls/BackUpDetailItem.xaml
 * shows while a backup is in progress. It is compiled into the client from src/pelriLin.csproj.
 * It draws a ring with a highlighted arc that turns once a second while the control is visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace BraberenControls.ProcessBars
{
    public class CycleProcessBar1 : Control
    {
        private readonly RotateTransform rotate = new RotateTransform();

        public CycleProcessBar1()
        {
            RenderTransform = rotate;
            RenderTransformOrigin = new Point(0.5, 0.5);
            IsVisibleChanged += (s, e) =>
            {
                if ((bool)e.NewValue)
                    rotate.BeginAnimation(RotateTransform.AngleProperty,
                        new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1)) { RepeatBehavior = RepeatBehavior.Forever });
                else
                    rotate.BeginAnimation(RotateTransform.AngleProperty, null);
            };
        }

        protected override void OnRender(DrawingContext dc)
        {
            double size = Math.Min(ActualWidth, ActualHeight);
            if (size <= 2)
                return;
            double thickness = Math.Max(2, size / 8);
            double r = (size - thickness) / 2;
            var center = new Point(ActualWidth / 2, ActualHeight / 2);
            dc.DrawEllipse(null, new Pen(new SolidColorBrush(Color.FromRgb(0xE4, 0xE7, 0xED)), thickness), center, r, r);

            // 四分之一圆弧
            var arc = new StreamGeometry();
            using (var ctx = arc.Open())
            {
                ctx.BeginFigure(new Point(center.X, center.Y - r), false, false);
                ctx.ArcTo(new Point(center.X + r, center.Y), new Size(r, r), 0, false, SweepDirection.Clockwise, true, false);
            }
            arc.Freeze();
            dc.DrawGeometry(null, new Pen(new SolidColorBrush(Color.FromRgb(0x36, 0x66, 0xF2)), thickness), arc);
        }
    }
}
