/*
 * Turns a union kind (values[0]) and a channel collection (values[1]) into a formula string:
 * EXTERNAL or Accumulate joins the names with " + ", INTERNAL or Equal joins them with " = ", and
 * Subtract gives them signs. If the collection is itself an IAnalogInfo, its own name comes first,
 * followed by " = ". Any other count or type of inputs returns null.
 */
using RetDriver.Info;
using RetDriver.Info.Base;
using DranoVan.Windows.Base;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DranoVan.RetomConfig.Converters.AnalogOutputsConverters
{
    public class AnalogChanelsUnionStringConverter : MultiConvertorBase
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Count() != 2)
                return null;
            if (!(values[0] is AnalogDataUnionEnum))
                return null;
            AnalogDataUnionEnum union = (AnalogDataUnionEnum)values[0];
            if (!(values[1] is IEnumerable<IAnalogInfo> list))
                return null;
            switch (union)
            {
                // The analog inputs' external union reads as a sum, their internal one as equal.
                case AnalogDataUnionEnum.EXTERNAL:
                case AnalogDataUnionEnum.Accumulate:
                    // values[1] counts here when one object is both a named channel and the
                    // collection of its members, e.g. V over A and B gives "V = A + B".
                    if (values[1] is IAnalogInfo)
                        return ((IAnalogInfo)values[1]).Name + " = " + string.Join(" + ", list.Select(x => x.Name));
                    else
                        return string.Join(" + ", list.Select(x => x.Name));
                case AnalogDataUnionEnum.INTERNAL:
                case AnalogDataUnionEnum.Equal:
                    if (values[1] is IAnalogInfo)
                        return ((IAnalogInfo)values[1]).Name + " = " + string.Join(" = ", list.Select(x => x.Name));
                    else return string.Join(" = ", list.Select(x => x.Name));
                // The sign comes from position: even indices get "- " and odd ones "+ ", but only
                // if there is more than one member. V over A, B, C gives "V = - A + B - C", while
                // V over A alone gives "V = + A".
                case AnalogDataUnionEnum.Subtract:
                    if (values[1] is IAnalogInfo)
                        return ((IAnalogInfo)values[1]).Name + " = "+string.Join(" ", list.Select((x, i) => string.Format("{0}{1}",
                               ((i % 2 == 0) && (list.Count() > 1) ? "- " : "+ "), x.Name)));
                    else
                        return string.Join(" + ", list.Select((x, i) => string.Format("{0}{1}",
                               ((i % 2 == 0) && (list.Count() > 1) ? "- " : "+ "), x.Name)));
                // Union kinds without a case here show no text.
                default: return null;
            }
        }
    }
}
