/*
 * Collects attached properties that styles and templates read to give ordinary controls a flag, a
 * URL, a tag, an image, watermark text with its colour and font size, a corner radius and a focus
 * border brush. Most are plain storage with defaults and no callbacks. The password section is the
 * exception: turning IsMonitoring on for a PasswordBox subscribes a shared static handler that
 * copies the password's length into PasswordLength. This gives XAML something to trigger on,
 * because the password text itself is not a dependency property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace pelriLin
{
    public class UI
    {
        public static readonly DependencyProperty IsProperty
            = DependencyProperty.RegisterAttached("IsProperty", typeof(bool), typeof(UI), new PropertyMetadata(false));

        public static bool GetIs(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsProperty);
        }

        public static void SetIs(DependencyObject obj, bool value)
        {
            obj.SetValue(IsProperty, value);
        }



        public static readonly DependencyProperty UrlProperty
            = DependencyProperty.RegisterAttached("UrlProperty", typeof(string), typeof(UI));

        public static string GetUrl(DependencyObject obj)
        {
            return (string)obj.GetValue(UrlProperty);
        }

        public static void SetUrl(DependencyObject obj, string value)
        {
            obj.SetValue(UrlProperty, value);
        }



        /// <summary>
        /// Registered with UI as owner, so it is a separate property from FrameworkElement's own
        /// Tag, and the two can hold different values on the same element.
        /// </summary>
        public static readonly DependencyProperty TagProperty =
            DependencyProperty.RegisterAttached("TagProperty", typeof(object), typeof(UI));

        public static object GetTag(DependencyObject obj)
        {
            return obj.GetValue(TagProperty);
        }

        public static void SetTag(DependencyObject obj, object value)
        {
            obj.SetValue(TagProperty, value);
        }



        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.RegisterAttached("ImageProperty", typeof(object), typeof(UI));

        public static object GetImage(DependencyObject obj)
        {
            return obj.GetValue(ImageProperty);
        }

        public static void SetImage(DependencyObject obj, object value)
        {
            obj.SetValue(ImageProperty, value);
        }

        public static readonly DependencyProperty WatermarkTextProperty =
            DependencyProperty.RegisterAttached("WatermarkText", typeof(string), typeof(UI), new PropertyMetadata(""));

        public static string GetWatermarkText(DependencyObject obj)
        {
            return (string)obj.GetValue(WatermarkTextProperty);
        }

        /// <summary>
        /// Takes object, so the type is checked only when SetValue runs, and anything other than a
        /// string or null makes it throw.
        /// </summary>
        public static void SetWatermarkText(DependencyObject obj, object value)
        {
            obj.SetValue(WatermarkTextProperty, value);
        }

        /// <summary>
        /// The default brush is created once at registration and is shared by every element that
        /// does not set its own colour.
        /// </summary>
        public static readonly DependencyProperty WatermarkColorProperty =
            DependencyProperty.RegisterAttached("WatermarkColor", typeof(SolidColorBrush), typeof(UI), new PropertyMetadata("#BBBBBB".Brush()));

        public static SolidColorBrush GetWatermarkColor(DependencyObject obj)
        {
            return (SolidColorBrush)obj.GetValue(WatermarkColorProperty);
        }

        public static void SetWatermarkColor(DependencyObject obj, SolidColorBrush value)
        {
            obj.SetValue(WatermarkColorProperty, value);
        }

        /// <summary>
        /// Defaults to 12 device-independent units, and because the setter accepts object, a value
        /// that is not a double fails inside SetValue.
        /// </summary>
        public static readonly DependencyProperty WatermarkFontSizeProperty =
            DependencyProperty.RegisterAttached("WatermarkFontSize", typeof(double), typeof(UI), new PropertyMetadata(12d));

        public static double GetWatermarkFontSize(DependencyObject obj)
        {
            return (double)obj.GetValue(WatermarkFontSizeProperty);
        }

        public static void SetWatermarkFontSize(DependencyObject obj, object value)
        {
            obj.SetValue(WatermarkFontSizeProperty, value);
        }

        /// <summary>
        /// Defaults to zero on all four corners, which gives square edges until a style sets a
        /// radius.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.RegisterAttached("CornerRadius", typeof(CornerRadius), typeof(UI), new PropertyMetadata(new CornerRadius(0)));

        public static CornerRadius GetCornerRadius(DependencyObject obj)
        {
            return (CornerRadius)obj.GetValue(CornerRadiusProperty);
        }

        public static void SetCornerRadius(DependencyObject obj, object value)
        {
            obj.SetValue(CornerRadiusProperty, value);
        }

        public static readonly DependencyProperty FocusedBorderBrushProperty =
            DependencyProperty.RegisterAttached("FocusedBorderBrush", typeof(Brush), typeof(UI), new PropertyMetadata("#E9E9E9".Brush()));

        public static Brush GetFocusedBorderBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(FocusedBorderBrushProperty);
        }

        public static void SetFocusedBorderBrush(DependencyObject obj, object value)
        {
            obj.SetValue(FocusedBorderBrushProperty, value);
        }

        #region 监听密码框文本长度

        public static readonly DependencyProperty IsMonitoringProperty =
          DependencyProperty.RegisterAttached("IsMonitoring", typeof(bool), typeof(UI), new UIPropertyMetadata(false, OnIsMonitoringChanged));

        /// <summary>
        /// Holds the length last copied by PasswordChanged and stays 0 until the first change after
        /// monitoring starts, so a password set before IsMonitoring became true is not reflected.
        /// </summary>
        public static readonly DependencyProperty PasswordLengthProperty =
            DependencyProperty.RegisterAttached("PasswordLength", typeof(int), typeof(UI), new UIPropertyMetadata(0));

        public static bool GetIsMonitoring(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsMonitoringProperty);
        }

        public static void SetIsMonitoring(DependencyObject obj, bool value)
        {
            obj.SetValue(IsMonitoringProperty, value);
        }

        public static int GetPasswordLength(DependencyObject obj)
        {
            return (int)obj.GetValue(PasswordLengthProperty);
        }

        public static void SetPasswordLength(DependencyObject obj, int value)
        {
            obj.SetValue(PasswordLengthProperty, value);
        }


        /// <summary>
        /// Ignores anything that is not a PasswordBox, and turning the flag off removes the handler
        /// so the box stops updating PasswordLength.
        /// </summary>
        private static void OnIsMonitoringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is PasswordBox pwdBox))
                return;

            // The callback fires only when the value actually changes, so setting true twice in a
            // row does not subscribe the handler twice.
            if ((bool)e.NewValue)
                pwdBox.PasswordChanged += PasswordChanged;
            else
                pwdBox.PasswordChanged -= PasswordChanged;
        }

        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (!(sender is PasswordBox pwdBox))
                return;
            // Writes to the sender, so one static handler serves every monitored box: typing a
            // fourth character sets that box's PasswordLength to 4.
            SetPasswordLength(pwdBox, pwdBox.Password.Length);
        }
        #endregion
    }
}
