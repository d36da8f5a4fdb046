/*
 * Removes IEC61850 devices from a Retom sequence and returns a deferred query that runs again each
 * time it is enumerated. A null value is returned as it came.
 */
using RetDriver.Info;
using DranoVan.Windows.Base;
using System.Collections.Generic;
using System.Linq;

namespace DranoVan.RetomConfig.Converters.GeneralConverters
{
    public class WorkingRetomsConverter : ChainConverter
    {
        public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var collection = (IEnumerable<Retom>)value;
            if (collection != null)
                return collection.Where(x => x.Type != RetDriver.Info.Base.RetomTypeEnum.IEC61850);
            else return value;
        }
    }
}
