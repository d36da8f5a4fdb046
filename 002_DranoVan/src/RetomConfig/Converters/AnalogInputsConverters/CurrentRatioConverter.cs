/*
 * Shows a ratio as its reciprocal and stores the reciprocal back, so both directions compute 1/x:
 * 4.0 shows as 0.25 and 0.25 returns to 4.0. A non-double or NaN gives 0.0, and 0.0 itself gives
 * positive infinity.
 */
using System;
using RetDriver.Info.Base;
using DranoVan.Windows.Base;
using RetDriver.Info;

namespace DranoVan.RetomConfig.Converters.AnalogInputsConverters
{
    public class CurrentRatioConverter : ConvertorBase
    {
        public override object Convert(Object value, System.Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is double && !double.IsNaN((double)value))
                return 1.0 / (double)value;
            else
                return 0.0;
        }

        public override object ConvertBack(Object value, System.Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is double && !double.IsNaN((double)value))
                return 1.0 / (double)value;
            else
                return 0.0;
        }
    }
}
