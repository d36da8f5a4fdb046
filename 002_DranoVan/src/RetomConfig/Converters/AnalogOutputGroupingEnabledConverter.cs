/*
 * Turns a DefaultVirtualOutputConfigEnum value into a bool telling whether grouping of analog
 * outputs is enabled. The decision is left to static checks on MainWindowViewModel. The parameter
 * "current" or "voltage", in any letter case, picks which check runs.
 */
using RetDriver.Info.Enums;
using DranoVan.Windows;
using DranoVan.Windows.Base;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Markup;

namespace DranoVan.RetomConfig.Converters
{
    internal class AnalogOutputGroupingEnabledConverter : ConvertorBase<AnalogOutputGroupingEnabledConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null
                && value is DefaultVirtualOutputConfigEnum
                && parameter is string)
            {
                var p = (parameter as string).ToLower();
                if (p.Equals("current"))
                {
                    return MainWindowViewModel.IsAnalogCurrentOutputsGroupingEnabled((DefaultVirtualOutputConfigEnum)value);
                }
                else if (p.Equals("voltage"))
                {
                    return MainWindowViewModel.IsAnalogVoltageOutputsGroupingEnabled((DefaultVirtualOutputConfigEnum)value);
                }
            }
            // A value of another type, a missing or non-string parameter, or any other parameter
            // text gives false.
            return false;
        }
    }
}
