/*
 * Turns a bound value's text into a BitmapImage loaded from a relative URI; a null value throws,
 * and converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace pelriLin
{
    [ValueConversion(typeof(string), typeof(BitmapImage))]
    public class ImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new BitmapImage(new Uri(value.ToString(), UriKind.Relative));
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
