/*
 * Returns true when the bound IList holds at least one AzimuthGRCC device; any other value returns
 * false.
 */
using RetDriver.Info;
using DranoVan.Windows.Base;
using System;
using System.Collections;
using System.Globalization;
using System.Linq;

namespace DranoVan.RetomConfig.Converters.AnalogOutputsConverters
{
    public class DCCurrentSwirchDevicesConverter: ChainConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var list = value as IList;
            if (list == null)
                return false;
            return list.OfType<Retom>().Any(x => x.Type == RetDriver.Info.Base.RetomTypeEnum.AzimuthGRCC);
        }
    }
}
