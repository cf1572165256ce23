/*
 * Turns a bound value into a BitmapImage by using its string form as a relative URI; conversion is
 * one-way, since ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace pelriLin.Pages.StarCoins
{
    [ValueConversion(typeof(object), typeof(BitmapImage))]
    public class Buy2BitmapImageConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            var image = new BitmapImage(new Uri(value.ToString(), UriKind.Relative));
            return image;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
