/*
 * Enables an analog channel when its source type (the second value) equals the first value or is
 * _NONE. If either value is not a SourceTypeEnum, the channel stays enabled.
 */
using RetDriver.Info.Base;

using System;
using System.Globalization;
using System.Linq;

namespace DranoVan.RetomConfig.Converters
{
    internal class IsEnableRetomAnalogChanelConverter : DranoVan.Windows.Base.MultiConvertorBase<IsEnableRetomAnalogChanelConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Count() >= 2 && values[0] is SourceTypeEnum && values[1] is SourceTypeEnum)
            {
                return ((SourceTypeEnum)values[0] == (SourceTypeEnum)values[1] || (SourceTypeEnum)values[1] == SourceTypeEnum._NONE);
            }

            return true;
        }
    }
}
