/*
 * Binding converter that turns the bound value into a bool with Convert.ToBoolean, so an integer 0
 * gives false and any other integer true; ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace QueueDisplay.Converter
{
    public class IntToBoaleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToBoolean(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
