/*
 * A binding converter that turns every value into null and throws on ConvertBack, so bindings that
 * use it work one way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DranoVan.Windows
{
    public class UnionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any TwoWay or OneWayToSource binding fails here on its first write back.
            throw new InvalidOperationException("IsNullConverter can only be used OneWay.");
        }
    }
}
