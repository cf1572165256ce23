/*
 * Declares an empty ButtonHelper and an ImageHelper that registers three attached properties of
 * type object, so any element can carry separate images for its mouse-over, mouse-out and selected
 * states. No change callbacks are registered, so setting a value does nothing by itself, and a
 * style or template must read these values and swap images on its own triggers.
 */
using System.Windows;

namespace pelriLin
{
    public class ButtonHelper
    {
    }

    /// <summary>
    /// 图标附件帮助类
    /// </summary>
    public class ImageHelper
    {
        /// <summary>
        /// Typed object with a null default, so GetMouseOverImage returns null for an element that
        /// was never given a value.
        /// </summary>
        public static readonly DependencyProperty MouseOverImageProperty =
            DependencyProperty.RegisterAttached("MouseOverImage", typeof(object), typeof(ImageHelper));

        public static object GetMouseOverImage(DependencyObject obj)
        {
            return obj.GetValue(MouseOverImageProperty);
        }

        public static void SetMouseOverImage(DependencyObject obj, object value)
        {
            obj.SetValue(MouseOverImageProperty, value);
        }



        public static readonly DependencyProperty MouseOutImageProperty =
            DependencyProperty.RegisterAttached("MouseOutImage", typeof(object), typeof(ImageHelper));

        public static object GetMouseOutImage(DependencyObject obj)
        {
            return obj.GetValue(MouseOutImageProperty);
        }

        public static void SetMouseOutImage(DependencyObject obj, object value)
        {
            obj.SetValue(MouseOutImageProperty, value);
        }

        public static readonly DependencyProperty SelectedImageProperty =
            DependencyProperty.RegisterAttached("SelectedImage", typeof(object), typeof(ImageHelper));

        public static object GetSelectedImage(DependencyObject obj)
        {
            return obj.GetValue(SelectedImageProperty);
        }

        public static void SetSelectedImage(DependencyObject obj, object value)
        {
            obj.SetValue(SelectedImageProperty, value);
        }
    }
}
