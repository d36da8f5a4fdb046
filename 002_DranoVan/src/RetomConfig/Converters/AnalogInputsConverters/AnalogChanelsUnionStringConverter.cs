/*
 * Builds a display string from values[0], an AnalogDataUnionEnum, and values[1], a sequence of
 * channels whose names are joined with " + " for EXTERNAL and " = " for INTERNAL. It returns null
 * on a wrong value count, a non-enum first value, a non-sequence second value or any other union
 * kind.
 */
using Microsoft.Win32;
using System;
using RetDriver.Info.Base;
using DranoVan.Windows.Base;
using RetDriver.Info;
using DranoVan.RetomConfig.ViewModel;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DranoVan.RetomConfig.Converters.AnalogInputsConverters
{
    public class AnalogChanelsUnionStringConverter : MultiConvertorBase
    {
        public override object Convert(object[] values,
            System.Type targetType,
            object parameter,
            CultureInfo culture)
        {
            if (values.Count() != 2 ||
                !(values[0] is AnalogDataUnionEnum))
                return null;

            var tunion = (AnalogDataUnionEnum)values[0];

            var vchanel = values[1] as IEnumerable<IAnalogInfo>;
            if (vchanel == null)
                return null;

            switch (tunion)
            {
                case AnalogDataUnionEnum.EXTERNAL:
                    // values[1] may itself be a channel that enumerates its members; then its own
                    // name heads the string. Example: channel U with members Ua and Ub gives "U =
                    // Ua + Ub" for EXTERNAL and "U = Ua = Ub" for INTERNAL.
                    if (values[1] is IAnalogInfo)
                        return ((IAnalogChannelInfo)((IAnalogInfo)values[1])).Name + " = " 
                            + String.Join(" + ", vchanel.Select(x => ((IAnalogChannelInfo)x).Name));
                    else
                        return String.Join(" + ", vchanel.Select(x => ((IAnalogChannelInfo)x).Name));

                case AnalogDataUnionEnum.INTERNAL:

                    if (values[1] is IAnalogInfo)
                        return ((IAnalogChannelInfo)((IAnalogInfo)values[1])).Name + " = " +
                            String.Join(" = ", vchanel.Select(x => ((IAnalogChannelInfo)x).Name));
                    else
                        return String.Join(" = ", vchanel.Select(x => ((IAnalogChannelInfo)x).Name));
            }
            return null;
        }
    }
}
