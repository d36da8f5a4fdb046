/*
 * Filters a collection of analog channels by source type, chosen with the converter parameter
 * "current" or "voltage" in any letter case. Channels of a Retom61850 device give an empty list,
 * and a missing or unknown parameter gives null.
 */
using RetDriver.Info.Base;
using RetDriver.Info.Enums;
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
    internal class AnalogChanelConverter : ConvertorBase<AnalogChanelConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;

            IEnumerable<IAnalogInfo> source = (IEnumerable<IAnalogInfo>)value;
            // Only the first channel's parent device is checked, so the whole collection is
            // treated as belonging to one device. An empty collection skips the check.
            if (source.Any() && ((IAnalogChannelInfo)source.First()).ParentRetom.Type == RetomTypeEnum.Retom61850)
                return Enumerable.Empty<IAnalogInfo>();

            // из current/voltage
            if (parameter is string)
            {
                // The result is a lazy Where query that is evaluated each time the binding target
                // enumerates it.
                if (((string)parameter).ToLower().Equals("current"))
                    return source.Where(x => ((IAnalogChannelInfo)x).SourceType == SourceTypeEnum.Current);
                else if (parameter is string && ((string)parameter).ToLower().Equals("voltage"))
                    return source.Where(x => ((IAnalogChannelInfo)x).SourceType == SourceTypeEnum.Voltage);

            }


            return null;
        }

    }
}
