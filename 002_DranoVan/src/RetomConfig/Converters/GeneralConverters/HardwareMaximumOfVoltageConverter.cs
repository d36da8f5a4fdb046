/*
 * Finds the largest voltage magnitude across the connected devices, leaving out IEC61850 entries.
 * The parameter picks DC ranges ("dc" in any letter case) or non-DC ones. The result is cached per
 * instance and returned again when the input is missing, empty or gives no value.
 */
using RetDriver.Info;
using DranoVan.Windows.Base;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DranoVan.RetomConfig.Converters.GeneralConverters
{
    public class HardwareMaximumOfVoltageConverter : ConvertorBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isDC;
            if (!(value is IEnumerable<Retom> source))
                return _last_value;
            else if (IsEmpty(source))
                return _last_value;
            else
            {
                if (parameter is string nameContain)
                    isDC = nameContain.ToLower().Equals("dc");
                else isDC = false;
                var collection = source.Where(retom => retom.Type != RetDriver.Info.Base.RetomTypeEnum.IEC61850)
                                       .Select(retom => retom.RetomAnalogOutputChanels
                                                             .Where(chanel => chanel.SourceType == RetDriver.Info.Base.SourceTypeEnum.Voltage)
                                                             .Select(chain => chain.RangeList
                                                                                   .Where(range => range.IsDC == isDC)
                                                                                   .Select(rainge => (double?)rainge.Magnitude.MaxValue)
                                                                                   .Max())
                                                             .Max());
                // Nulls from devices without matching voltage ranges are ignored. If every entry
                // is null, or all devices were filtered out, maximum is null and the cache is
                // kept.
                var maximum = collection.Max();
                if (maximum.HasValue)
                    _last_value = maximum.Value;
                return _last_value;
            }
        }
        private static bool IsEmpty<T>(IEnumerable<T> source)
        {
            if (source == null)
                return true;
            return !source.Any();
        }
        /// <summary>
        /// Until a value is found, the result is unbounded.
        /// </summary>
        private double _last_value = double.PositiveInfinity;
    }
}
