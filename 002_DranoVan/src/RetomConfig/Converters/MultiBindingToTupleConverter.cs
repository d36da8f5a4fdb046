/*
 * Packs two or three multi-binding values into one Tuple object, in binding order. Any other
 * count, including one, returns the raw values array unchanged.
 */
using System;
using System.Globalization;
using System.Linq;

namespace DranoVan.RetomConfig.Converters
{
    public class MultiBindingToTupleConverter : DranoVan.Windows.Base.MultiConvertorBase
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Count() == 2)
            {
                return Tuple.Create(values[0], values[1]);
            }
            else if (values.Count() == 3)
            {
                return Tuple.Create(values[0], values[1], values[2]);
            }

            return values;
        }
    }
}
