/*
 * Passes the bound value through unchanged in Convert and leaves ConvertBack to the base class, so
 * converting back behaves as ConvertorBase defines.
 */
using DranoVan.Windows.Base;
using System;

namespace DranoVan.RetomConfig.Converters
{
    public class DiscreteInputTriggerConverter : ConvertorBase
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return base.ConvertBack(value, targetType, parameter, culture);
        }
    }
}
