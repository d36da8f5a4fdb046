/*
 * Returns true when the second of two digital inputs has the first as its Parent. Both a two-item
 * Tuple and a two-element array are accepted. Any other shape, a wrong length, or items that are
 * not DigitalInputInfo give false.
 */
using RetDriver.Info;
using DranoVan.Windows.Base;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace DranoVan.RetomConfig.Converters.BinaryInputsConverters
{
    [ValueConversion(typeof(object), typeof(bool))]
    public class IsCheckedConverter : ConvertorBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DigitalInputInfo parent = null;
            DigitalInputInfo check_value = null;
            if (value is Tuple<object, object> tuple)
            {
                parent = tuple.Item1 as DigitalInputInfo;
                check_value = tuple.Item2 as DigitalInputInfo;
            }
            else if (value is object[] array)
            {
                if (array.Count() == 2)
                {
                    parent = array[0] as DigitalInputInfo;
                    check_value = array[1] as DigitalInputInfo;
                }
            }
            if (parent != null && check_value != null)
            {
                return check_value.Parent == parent;
            }
            else return false;
        }
    }
}
