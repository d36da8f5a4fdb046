/*
 * Multi-binding converter that reports whether the device in the second value matches, by type and
 * serial number, any device in the collection in the first value.
 */
using CalvaZa.NotifyPropertyChanged;
using RetDriver.Info;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DranoVan.RetomConfig.View.RetomListDialogs.Converters
    {
    class IsWorkingRetomConverter: DranoVan.Windows.Base.MultiConvertorBase
        {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
            // Any count other than two values, or a null or wrongly typed value, gives false
            // instead of throwing.
            if (values.Length != 2)
                return false;
            Retom newRetom = values[1] as Retom;
            if (newRetom == null) return false;
            IEnumerable<Retom> oldRetoms = values[0] as IEnumerable<Retom>;
            if (oldRetoms == null)
                return false;

            return oldRetoms.Any(x => x.Type == newRetom.Type && x.RetomSN == newRetom.RetomSN);

            }
        }
    }
