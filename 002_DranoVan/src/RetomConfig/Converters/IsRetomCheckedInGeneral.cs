/*
 * Tells whether a bound Retom is among the working devices in Info.RetomInfo.WorkingRetoms. A
 * non-Retom value or a missing list gives false.
 */
using RetDriver.Info;
using DranoVan.Windows.Base;
using System;

namespace DranoVan.RetomConfig.Converters
{
    internal class IsRetomCheckedInGeneral : ConvertorBase<IsRetomCheckedInGeneral>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var retom = value as Retom;
            if (retom != null && Info.RetomInfo != null && Info.RetomInfo.WorkingRetoms != null)
            {
                // Matches on serial number and type together rather than on object identity, so a
                // separate instance describing the same device still counts.
                foreach (var item in Info.RetomInfo.WorkingRetoms)
                    if (retom.RetomSN == item.RetomSN && retom.Type == item.Type)
                        return true;
                return false;
            }
            return false;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return base.ConvertBack(value, targetType, parameter, culture);
        }
    }
}
