/*
 * Looks up the network status for a bound Retom by its GUID in a bound dictionary. A wrong value
 * type or a missing key yields null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using RetDriver.Info;
using DranoVan.RetomConfig.ViewModel;
using DranoVan.Windows.Base;

namespace DranoVan.RetomConfig.Converters
{
    public class RetomNetStatusDictionaryConverter : MultiConvertorBase
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var retom = values[0] as Retom;
            var dict = values[1] as Dictionary<Guid, RetomNetStatus>;
            if (retom == null || dict == null)
                return null;
            RetomNetStatus retNetStatus = null;
            // TryGetValue leaves retNetStatus null when the GUID is absent.
            dict.TryGetValue(retom.GUID, out retNetStatus);
            return retNetStatus;
        }
    }
}
