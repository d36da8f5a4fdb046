/*
 * Binding converter that unboxes the bound value as RetomTypeEnum and returns whether the device
 * check reports that type as working, so a null or non-enum value throws.
 */
using RetDriver.Info;
using RetDriver.Info.Base;
using System;

namespace DranoVan.RetomConfig.View.RetomListDialogs.Converters
    {
    public class IsDeviceWorking: Windows.Converters.InlineConverter
        {
        public override object InlineConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
            return DranoVan.Tools.CheckRetom.IsRetomWork((RetomTypeEnum)value);
            }
        }
    }
