/*
 * Returns the bound value unchanged in both directions, so the binding passes the width through as
 * is.
 */
using DranoVan.Windows.Base;
using System;
using System.Globalization;

namespace DranoVan.RetomConfig.Converters.BinaryInputsConverters
{
    public class ActualWidthToColumnWidthConverter : ConvertorBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
