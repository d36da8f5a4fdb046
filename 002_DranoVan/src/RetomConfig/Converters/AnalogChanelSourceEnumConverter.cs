/*
 * Restricts a sequence of source types to Current and Voltage for a selection list, and leaves
 * ConvertBack to the base class.
 */
using RetDriver.Info.Base;
using RetDriver.Info.ViewModel;
using DranoVan.Windows;
using DranoVan.Windows.Base;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Markup;

namespace DranoVan.RetomConfig.Converters
{
    internal class AnalogChanelSourceEnumConverter : ConvertorBase<AnalogChanelSourceEnumConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be an IEnumerable<SourceTypeEnum>. Otherwise source is null and Where
            // throws ArgumentNullException. The filter keeps the input order.
            IEnumerable<SourceTypeEnum> source = value as IEnumerable<SourceTypeEnum>;
            return source.Where(type => type == SourceTypeEnum.Current || type == SourceTypeEnum.Voltage);
        }
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return base.ConvertBack(value, targetType, parameter, culture);
        }
    }
}
