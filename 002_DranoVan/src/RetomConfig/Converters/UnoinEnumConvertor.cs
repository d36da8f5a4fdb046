/*
 * Filters a sequence of AnalogDataUnionEnum by the converter parameter. "Current" keeps I01S and
 * I03S, any other non-null parameter also keeps UD, and a null parameter gives the same set as
 * "Current".
 */
using RetDriver.Info.Base;
using DranoVan.Windows.Base;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DranoVan.RetomConfig.Converters
{
    internal class UnoinEnumConvertor : ConvertorBase<UnoinEnumConvertor>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var items = value as IEnumerable<AnalogDataUnionEnum>;

            // The check is an exact, case-sensitive match against the string "Current".
            if (parameter != null && parameter.Equals("Current"))
            {
                return items.Where(x => x == AnalogDataUnionEnum.I01S || x == AnalogDataUnionEnum.I03S);
            }
            else
                return items.Where(x => x == AnalogDataUnionEnum.I01S || x == AnalogDataUnionEnum.I03S || (parameter != null && x == AnalogDataUnionEnum.UD));
        }

    }
}
