/*
 * Binding converter that parses the bound value's text as a TimeSpan and shows it as mm:ss, or as
 * hh:mm:ss once it reaches an hour; ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace QueueDisplay.Converter
{
    class TimeSpanToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var ts = TimeSpan.Parse(value.ToString());
            // Days are never shown: 1.02:03:04 has Hours equal to 2, so it prints 02:03:04, while
            // 00:07:09 prints 07:09.
            if (ts.Hours == 0)
            {
                return ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
            }
            return ts.Hours.ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
