/*
 * Reduces a RetomTypeEnum to the first member of its family and returns it as an int, relying on
 * the members' numeric order. Anything below _61 maps to _51, below _71 to _61, and below _61850
 * to _71.
 */
using System;
using System.Globalization;
using System.Windows;
using RetDriver.Info.Base;
using DranoVan.Windows.Base;
using DranoVan.RetomConfig.View;

namespace DranoVan.RetomConfig.Converters
{
    public class RetomTypeConverter : ConvertorBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var retomType = (RetomTypeEnum)value;
            if (retomType < RetomTypeEnum._61)
                return (int)RetomTypeEnum._51;
            if (retomType < RetomTypeEnum._71)
                return (int)RetomTypeEnum._61;
            if (retomType < RetomTypeEnum._61850)
                return (int)RetomTypeEnum._71;
            return (int)RetomTypeEnum._61850;
        }
    }
}
