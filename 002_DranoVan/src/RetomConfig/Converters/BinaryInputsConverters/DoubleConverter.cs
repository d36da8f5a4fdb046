/*
 * Lets double values through in both directions and replaces anything else, null included, with
 * NaN. The target never receives a non-double.
 */
using DranoVan.Windows.Base;
using System;
using System.Globalization;

namespace DranoVan.RetomConfig.Converters.BinaryInputsConverters
{
    internal class DoubleConverter : ConvertorBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double)
                return (double)value;
            else return double.NaN;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double)
                return (double)value;
            else return double.NaN;
        }
    }
}
