/*
 * Multi-converter that returns true when the second bound value is contained in the first, which
 * must be an IList. A wrong value count or a non-list gives false.
 */
using RetDriver.Info.Base;

using System;
using System.Collections;
using System.Globalization;
using System.Linq;

namespace DranoVan.RetomConfig.Converters
{
    public class IsElementInListConverter : DranoVan.Windows.Base.MultiConvertorBase
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Count() != 2)
                return false;

            IList list = values[0] as IList;
            object element = values[1];

            return list != null && list.Contains(element);
        }
    }
}
