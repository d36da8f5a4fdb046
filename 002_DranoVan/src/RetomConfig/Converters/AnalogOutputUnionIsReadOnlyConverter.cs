/*
 * Maps a count to a read-only flag, where counts above 1 make the bound field read-only.
 */
using RetDriver.Info.Base;
using RetDriver.Info.ViewModel;
using DranoVan.Windows;
using DranoVan.Windows.Base;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace DranoVan.RetomConfig.Converters
{
    [ValueConversion(typeof(int), typeof(bool))]
    internal class AnalogOutputUnionIsReadOnlyConverter : ConvertorBase
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value is treated as read-only.
            if (value == null) return true;

            // Example: 0 or 1 gives false and 2 gives true. A boxed value that is not an int
            // throws InvalidCastException when unboxed.
            return ((int)value > 1);
        }
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return base.ConvertBack(value, targetType, parameter, culture);
        }
    }
}
