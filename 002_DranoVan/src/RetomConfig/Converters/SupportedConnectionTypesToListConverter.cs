/*
 * Expands a ConnectTypeEnum flags value into the list of enum members it shares any bit with.
 * ConvertBack is left to the base class.
 */
using RetDriver.Info.Base;
using DranoVan.Windows.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace DranoVan.RetomConfig.Converters
{
    internal class SupportedConnectionTypesToListConverter : ConvertorBase<SupportedConnectionTypesToListConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            List<ConnectTypeEnum> result = Enum.GetValues(typeof(ConnectTypeEnum))
                                                    .Cast<ConnectTypeEnum>()
                                                    .Where(item => (item & (ConnectTypeEnum)value) > 0)
                                                    .ToList();
            return result;
        }
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return base.ConvertBack(value, targetType, parameter, culture);
        }
    }
}
