/*
 * Enables the master/slave option when the list holds at least two devices of one type, either
 * AzimuthGRCC or Retom26. A non-list value gives false.
 */
using RetDriver.Info;
using RetDriver.Info.Base;
using DranoVan.Windows.Base;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DranoVan.RetomConfig.Converters.GeneralConverters
{
    public class MasterSlaveEnableDevicesConverter : ChainConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IList list))
                return false;

            var devices = list.OfType<Retom>();

            return CanSync(devices, RetomTypeEnum.AzimuthGRCC) || CanSync(devices, RetomTypeEnum.Retom26);
        }

        private bool CanSync(IEnumerable<Retom> devices, RetomTypeEnum retomType)
        {
            var selected = devices.OfType<Retom>().Where(x => x.Type == retomType);
            // Skip(1).Any() checks for a second match without counting the whole sequence.
            return selected.Any() && selected.Skip(1).Any();
        }
    }
}
