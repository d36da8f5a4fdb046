/*
 * Multi-value converter: values[0] is the wanted RetomTypeEnum and values[1] is the Retom
 * sequence. It returns a new List of the Retoms of that Type, or null when there are not exactly
 * two values or either has the wrong type.
 */
using RetDriver.Info;
using RetDriver.Info.Base;
using DranoVan.Windows.Base;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DranoVan.RetomConfig.Converters.AddNewRetomWizard
{
    public class RetomListByTypeConverter : MultiConvertorBase
    {
        public override object Convert(object[] values, System.Type targetType, 
            object parameter, CultureInfo culture)
        {
            if (values.Count() != 2)
                return null;

            if (!(values[0] is RetomTypeEnum) ||
                !(values[1] is IEnumerable<Retom>))
                return null;

            var alist = values[1] as IEnumerable<Retom>;
            var retomtype = (RetomTypeEnum)values[0];

            return (alist.Where(x => x.Type == retomtype)).ToList();
        }
    }
}
