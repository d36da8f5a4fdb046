/*
 * Filters digital channels to those whose ChanelType equals the DigitalIOTypeEnum given as the
 * parameter, for example only inputs or only outputs. Otherwise the value passes through
 * unchanged.
 */
using Microsoft.Win32;
using System;
using RetDriver.Info.Base;
using DranoVan.Windows.Base;
using RetDriver.Info;
using DranoVan.RetomConfig.ViewModel;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DranoVan.RetomConfig.Converters.AddNewRetomWizard
{
    public class DigitalTypeSelectorConverter : ConvertorBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var dchanels = value as IEnumerable<IDigitalData>;
            if (dchanels == null ||
                !(parameter is DigitalIOTypeEnum))
                return value;
            // Выборка только входных = HI_IN | LR_IN  или выходных = HI_OUT,...  каналов
            var param = (DigitalIOTypeEnum)parameter;
            // Evaluated lazily; each element must implement IHardwareDigitalData or the cast
            // throws during enumeration.
            return dchanels.Where(p => ((IHardwareDigitalData)p).ChanelType == param);
        }
    }
}
