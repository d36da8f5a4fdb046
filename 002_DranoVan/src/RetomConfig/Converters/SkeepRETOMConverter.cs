/*
 * Removes from a bound Retom sequence every device whose type equals the converter parameter. The
 * parameter must be a RetomTypeEnum value, not text; otherwise the sequence is returned
 * unfiltered.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RetDriver.Info;
using RetDriver.Info.Base;
using DranoVan.Windows.Base;

namespace DranoVan.RetomConfig.Converters
{
  public  class SkeepRETOMConverter : ChainConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            RetomTypeEnum retomType;
            var retomsCollection = value as IEnumerable<Retom>;
            if (retomsCollection == null || !(parameter is RetomTypeEnum))
                return value;
            retomType = (RetomTypeEnum) parameter;
            return retomsCollection.Where((x) => x.Type != retomType);
        }
    }
}
