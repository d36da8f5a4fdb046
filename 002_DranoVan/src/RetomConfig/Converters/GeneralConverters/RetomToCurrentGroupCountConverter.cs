/*
 * Reports the current group count of the first Retom among the inputs as a double, or 0.0 if there
 * is none.
 */
using RetDriver.Info;
using RetDriver.Info.Extensions;
using DranoVan.Windows.Base;
using System;
using System.Globalization;
using System.Linq;

namespace DranoVan.RetomConfig.Converters.GeneralConverters
{
    public class RetomToCurrentGroupCountConverter : MultiChainConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var device = (Retom)values.FirstOrDefault(x => x is Retom);
            if (device == null) return 0.0;
            return System.Convert.ToDouble(device.GetCurrentGroupCount());
        }
    }
}
