/*
 * Declares a converter whose Convert is inherited unchanged from ConvertorBase. The only override
 * passes ConvertBack straight through to the base.
 */
using DranoVan.Windows.Base;
using System;
using System.Globalization;
using System.Windows;

namespace DranoVan.RetomConfig.Converters
{
    internal class NullToBooleanConverter : ConvertorBase<NullToBooleanConverter>
    {                
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return base.ConvertBack(value, targetType, parameter, culture);
        }
    }
}
