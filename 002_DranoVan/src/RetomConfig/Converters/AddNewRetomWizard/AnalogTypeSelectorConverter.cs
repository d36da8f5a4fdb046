/*
 * Filters analog channels to those whose SourceType equals the SourceTypeEnum passed as the
 * converter parameter. If the value is not a channel sequence, or the parameter is not a
 * SourceTypeEnum, the value is returned unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System;
using RetDriver.Info.Base;
using DranoVan.Windows.Base;
using RetDriver.Info;
using System.Globalization;
using DranoVan.RetomConfig.ViewModel;
using System.Windows;

namespace DranoVan.RetomConfig.Converters.AddNewRetomWizard
{
    public class AnalogTypeSelectorConverter : ConvertorBase
    {
        public override object Convert(object value, 
            Type targetType, 
            object parameter, 
            CultureInfo culture)
        {
            var achanels = value as IEnumerable<IAnalogInfo>;
            if (achanels == null ||
                !(parameter is SourceTypeEnum))
                return value;

            // Выборка только входных каналов определенного AC или DC
            var param = (SourceTypeEnum)parameter;
            // The filter is lazy, so a channel that does not implement IAnalogChannelInfo throws
            // only when the result is enumerated.
            return achanels.Where(p => ((IAnalogChannelInfo)p).SourceType == param);
        }
    }
}
