/*
 * Turns a sequence of analog channels into a (min, max) magnitude tuple. Only the first channel's
 * RangeList is read. With no ranges, the first channel's hardware Min and Max are used. Otherwise
 * the result is the widest span over the ranges whose IsDC is false, or over every range if there
 * are none of those. Non-sequence or empty input is returned unchanged.
 */
using System;
using System.Collections;
using RetDriver.Info;
using DranoVan.Windows.Base;
using System.Globalization;
using RetDriver.Info.Base;
using System.Collections.Generic;
using System.Linq;

namespace DranoVan.RetomConfig.Converters.AddNewRetomWizard
{
    public class AnalogChanelListMaxRangeConverter : ConvertorBase
    {
        public override object Convert(object value, System.Type targetType,
            object parameter, CultureInfo culture)
        {
            var achanels = value as IEnumerable<IAnalogInfo>;
            
            if (achanels == null || achanels.Count() == 0)
               return value;

            // Диапазон для представления доступных каналов выбирается 
            // из диапазонов которые представленны в каналах 
            var ranges = ((IAnalogChannelInfo)achanels.First()).RangeList;

            if (ranges == null || ranges.Count == 0)
                return new Tuple<double, double>(((IHardwareAnalogData)achanels.First().Magnitude).Min, ((IHardwareAnalogData)achanels.First().Magnitude).Max);

            // NaN means no range has been seen yet, so the first range seeds each bound. Example:
            // ranges AC [0,10], AC [-5,5] and DC [0,100] give (-5,10); with only the DC range, the
            // second loop gives (0,100).
            double minMV = double.NaN, maxMV = double.NaN;
            // выбираем диапазон AC напряжений 
            foreach (var range in ranges.Where(p => p.IsDC == false))
            {
                minMV = double.IsNaN(minMV) ? range.Magnitude.MinValue : Math.Min(minMV, range.Magnitude.MinValue);
                maxMV = double.IsNaN(maxMV) ? range.Magnitude.MaxValue : Math.Max(maxMV, range.Magnitude.MaxValue);
            }
            // Если AC диапазон не определен определяем общий диапазон
            if (double.IsNaN(minMV) || double.IsNaN(maxMV))
            {
                foreach (var range in ranges)
                {
                    minMV = double.IsNaN(minMV) ? range.Magnitude.MinValue : Math.Min(minMV, range.Magnitude.MinValue);
                    maxMV = double.IsNaN(maxMV) ? range.Magnitude.MaxValue : Math.Max(maxMV, range.Magnitude.MaxValue);
                }
            }
            return new Tuple<double, double>(minMV, maxMV);
        }
    }
}
