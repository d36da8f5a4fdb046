/*
 * Ignores its input and supplies the LOW and HIGH members of SourceTypeEnum, for example as a
 * selection list.
 */
using RetDriver.Info;
using RetDriver.Info.Base;
using DranoVan.Windows.Base;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DranoVan.RetomConfig.Converters.AnalogInputsConverters
{
    public class SourceTypeEnumToListConverter : ConvertorBase
    {
        /// <summary>
        /// Built on first use and shared by every instance. It is a deferred query, so each
        /// enumeration re-filters the value array read once from Enum.GetValues.
        /// </summary>
        static IEnumerable<SourceTypeEnum> _list = null;

        public override object Convert(object value, System.Type targetType,
            object parameter, CultureInfo culture)
        {
            if(_list == null)
                _list = ((IEnumerable)Enum.GetValues(typeof(SourceTypeEnum))).Cast<SourceTypeEnum>()
                    .Where(x => x == SourceTypeEnum.LOW || x == SourceTypeEnum.HIGH);

            return _list;
        }
    }
}
