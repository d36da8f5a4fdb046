/*
 * Multi-converter that returns true when the second value, an analog channel, is one of the items
 * of the VirtualAnalogOutputInfo in the first value.
 */
using RetDriver.Info;
using RetDriver.Info.Base;
using DranoVan.Windows.Base;

using System;
using System.Globalization;
using System.Windows.Data;

namespace DranoVan.RetomConfig.Converters
{
    [ValueConversion(typeof(object), typeof(bool))]
    internal class IsSelectedAnalogChanel : DranoVan.Windows.Base.MultiConvertorBase<IsSelectedAnalogChanel>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var selectedAnalogoiutput = values[0] as VirtualAnalogOutputInfo;
            var currentElement = values[1] as IAnalogInfo;
            if (selectedAnalogoiutput != null && currentElement != null)
            {
                foreach (var selectedItem in selectedAnalogoiutput)
                {
                    // Compares references, so only the very same channel instance counts. Either
                    // value being of the wrong type gives false.
                    if (selectedItem == currentElement)
                        return true;
                }
            }
            return false;
        }
    }
}
