/*
 * Reduces a set of channels to one output grouping setting. Only AnalogInfo items are read.
 */
using RetDriver.Info;
using RetDriver.Info.Base;
using RetDriver.Info.Enums;
using RetDriver.Info.ViewModel;
using DranoVan.Windows.Base;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DranoVan.RetomConfig.Converters.AnalogOutputsConverters
{
    public class VirtualAnalogChanelToRetomGroupSettings : ChainConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IEnumerable<object> collection) || !collection.Any())
                return DefaultVirtualOutputConfigEnum.NoAction;
            var analogs = collection.Where(x => x is AnalogInfo).Select(x => (AnalogInfo)x);
            if (!analogs.Any())
                return DefaultVirtualOutputConfigEnum.NoAction;
            // Current channels use their device's current grouping and Voltage channels its
            // voltage grouping. A channel with no ParentRetom or another source type gives
            // NoAction.
            var proporties = analogs.Select(e =>
            {
                switch (e.SourceType)
                {
                    case SourceTypeEnum.Current:
                        if (e.ParentRetom != null)
                            return e.ParentRetom.CurrentOutputsGrouping;
                        break;
                    case SourceTypeEnum.Voltage:
                        if (e.ParentRetom != null)
                            return e.ParentRetom.VoltageOutputsGrouping;
                        break;
                }
                return DefaultVirtualOutputConfigEnum.NoAction;
            }).Distinct();
            // A single NoAction among the distinct results makes the whole answer NoAction.
            // Otherwise the first distinct grouping is returned, e.g. two current channels on
            // devices that both use the same grouping give that grouping.
            if (!proporties.Any() || proporties.Any(x => x == DefaultVirtualOutputConfigEnum.NoAction))
                return DefaultVirtualOutputConfigEnum.NoAction;
            return proporties.First();
        }
    }
}
