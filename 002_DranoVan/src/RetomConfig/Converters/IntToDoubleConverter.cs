/*
 * Converts a boxed int to a double for display, and a double back to an int, through
 * ConvertionHelper.ConvertTo.
 */
using Dynamics.Frameworks.Relay;
using System;
using System.Windows.Data;

namespace DranoVan.RetomConfig.Converters
{
    public class IntToDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            if (value is int)
            {
                return ConvertionHelper.ConvertTo<double>((int)value);
            }
            // Only an exact boxed int is converted. Null or another numeric type, such as a boxed
            // long, gives 0.0.
            return 0.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            if (value is double)
            {
                return ConvertionHelper.ConvertTo<int>((double)value);
            }
            // Likewise, any value that is not a boxed double converts back to 0.
            return 0;
        }
    }
}
