/*
 * Produces a random digit code and a bitmap of it: a white background, four random lines, and each
 * digit drawn in its own slot with a random dark colour and tilt.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace pelriLin.Common
{
    /// <summary>
    /// 生成图形验证码：随机数字画在带干扰线的图片上
    /// </summary>
    public static class VerifyCodeImage
    {
        /// <summary>
        /// 只用数字：注销账号只接受四位数字
        /// </summary>
        private const string Chars = "0123456789";
        private static readonly Random random = new Random();

        public static ImageSource GetImage(out string code, int length = 4, int width = 80, int height = 30)
        {
            var chars = new char[length];
            for (int i = 0; i < length; i++)
            {
                chars[i] = Chars[random.Next(Chars.Length)];
            }
            code = new string(chars);

            var visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, width, height));
                // Always draws four lines, whatever the code length.
                for (int i = 0; i < 4; i++)
                {
                    dc.DrawLine(new Pen(RandomBrush(), 1),
                        new Point(random.Next(width), random.Next(height)),
                        new Point(random.Next(width), random.Next(height)));
                }
                double cell = (double)width / length;
                for (int i = 0; i < length; i++)
                {
                    // The font size is 70% of the height, which is 21 for the default height of
                    // 30.
                    var text = new FormattedText(chars[i].ToString(), CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                        new Typeface("Arial"), height * 0.7, RandomBrush(), 1.0);
                    // Each digit is centred in an equal slot. Width 80 and length 4 give slots of
                    // 20, so a 12-wide digit at i = 2 starts at x = 44.
                    double x = i * cell + (cell - text.Width) / 2;
                    double y = (height - text.Height) / 2;
                    // The tilt ranges from -20 to 20 degrees, since the upper bound of Next is
                    // exclusive. It rotates about the digit's horizontal centre and the image's
                    // vertical middle.
                    dc.PushTransform(new RotateTransform(random.Next(-20, 21), x + text.Width / 2, height / 2.0));
                    dc.DrawText(text, new Point(x, y));
                    dc.Pop();
                }
            }
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            // Freezing makes the bitmap read-only and usable from other threads.
            bitmap.Freeze();
            return bitmap;
        }

        private static Brush RandomBrush()
        {
            // Each channel stays below 160, which keeps text and lines darker than the white
            // background.
            return new SolidColorBrush(Color.FromRgb((byte)random.Next(0, 160), (byte)random.Next(0, 160), (byte)random.Next(0, 160)));
        }
    }
}
