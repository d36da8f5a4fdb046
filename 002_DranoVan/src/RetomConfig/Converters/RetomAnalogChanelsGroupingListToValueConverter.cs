/*
 * Chooses, by the lower-cased converter parameter, which analog output grouping data to show for a
 * bound Retom. This is either the selected current or voltage group, or the list of default
 * voltage or current groupings.
 */
using RetDriver.Info;
using RetDriver.Info.Enums;
using RetDriver.Info.Extensions;
using DranoVan.RetomConfig.ViewModel;
using DranoVan.Windows.Base;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;

namespace DranoVan.RetomConfig.Converters
{
    internal class RetomAnalogChanelsGroupingListToValueConverter : ConvertorBase
    {
        private readonly ObservableCollection<Tuple<DefaultVirtualOutputConfigEnum, Retom>> list = null;

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var retom = value as Retom;
            if (retom == null)
                return null;

            // Any parameter other than the three names falls to the default case and yields the
            // current-output list.
            switch ((((string)parameter)).ToLower())
            {
                case "curentselected":
                    if (list != null)
                        return retom.CurrentOutputsGrouping;
                    else
                        return RetomAnalogGroupingExtension.GetCurrentGroup(retom);
                case "voltageselected":
                    if (list != null)
                        return retom.VoltageOutputsGrouping;
                    else
                        return RetomAnalogGroupingExtension.GetVoltageGroup(retom);
                case "voltage":
                    // Each default option is paired with the same retom in a Tuple, so every list
                    // item carries both the option and its device. The sequence is lazy.
                    return RetomAnalogGroupingExtension.GetDefaultVoltageOutputsList(retom).Select(item => Tuple.Create(item, retom));
                default: 
                    return RetomAnalogGroupingExtension.GetDefaultCurrentOutputsList(retom).Select(item => Tuple.Create(item, retom));
            }
        }
    }
}
