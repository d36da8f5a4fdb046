/*
 * Tells whether a channel list contains the device's base output channel. That is the lowest Index
 * among the device's analog output channels that have a Parent.
 */
using RetDriver.Info;
using RetDriver.Info.Base;
using DranoVan.Windows.Base;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DranoVan.RetomConfig.Converters.AnalogOutputsConverters
{
    public class IsBaseChanel : MultiChainConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
                return false;
            var device = (Retom)values.FirstOrDefault(x => x is Retom);
            var channels = (IList<IAnalogInfo>)values.FirstOrDefault(x => x is IList<IAnalogInfo>);
            if (device == null
                || channels == null
                || !channels.Any(x => x != null))
                return false;
            if (!device.RetomAnalogOutputChanels.Any(x => x.Parent != null))
                return false;
            // Min on an empty sequence throws, which is why the check above returns false first.
            // With parented channels at indices 3 and 5, index is 3.
            var index = device.RetomAnalogOutputChanels.Where(x => x.Parent != null).Min(x => x.Index);
            return channels.Any(x => x != null && x.Index == index);
        }
    }
}
