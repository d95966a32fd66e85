/*
 * Converts the bound value to a DateTime and shows only its minute and second fields, so 14:05:30
 * displays as 05:30; converting back always returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace QueueDisplay.Converter
{
    class DateToTimeOnlyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDateTime(value).ToString("mm:ss");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
