/*
 * Turns a RetomSyncRunningModeEnum value into the bool returned by the static
 * MainWindowViewModel.IsProgramSyncModeEnabled, and any other value into false. ConvertBack is
 * inherited from the base class.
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
    internal class ProgramSyncModeEnabledConverter : ConvertorBase<ProgramSyncModeEnabledConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is RetomSyncRunningModeEnum)
            {
                return MainWindowViewModel.IsProgramSyncModeEnabled((RetomSyncRunningModeEnum)value);
            }
            return false;
        }


    }
}
