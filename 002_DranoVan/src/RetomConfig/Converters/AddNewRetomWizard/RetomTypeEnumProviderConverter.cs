/*
 * Passes a sequence of RetomTypeEnum on without UNDEFINED, as a lazy filter, so the placeholder
 * member is never offered. Any other value is returned unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RetDriver.Info;
using RetDriver.Info.Base;
using DranoVan.Windows.Base;

namespace DranoVan.RetomConfig.Converters.AddNewRetomWizard
{
    public class RetomTypeEnumProviderConverter : ConvertorBase
    {
        public override object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            var retomList = value as IEnumerable<RetomTypeEnum>;
            if(retomList == null) return value;
            return retomList.Where(p => p != RetomTypeEnum.UNDEFINED);
        }
    }
}
