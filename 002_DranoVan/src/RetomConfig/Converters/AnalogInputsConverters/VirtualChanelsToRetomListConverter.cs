/*
 * Groups the member channels of every VirtualAnalogOutputInfo in the input by their parent Retom.
 * Members without a ParentRetom are dropped, and the result is a list of (Retom, member list)
 * tuples in order of first appearance. Example: members A of R1, B of R2 and C of R1 give [(R1,
 * [A, C]), (R2, [B])].
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RetDriver.Info;
using RetDriver.Info.Base;
using DranoVan.Windows.Base;

namespace DranoVan.RetomConfig.Converters.AnalogInputsConverters
{
    /// <summary>
    /// Конвертер, который объединяет виртуальные каналы 
    /// с указанным типом РЭТОМА, 
    /// провязаные виртаульным каналом.
    /// </summary>
    [System.Windows.Data.ValueConversion(typeof(IEnumerable<IAnalogInfo>),
        typeof(System.Tuple<Retom, IEnumerable<IAnalogInfo>>))]
    public class VirtualChanelsToRetomListConverter : ConvertorBase
    {
        public override object Convert(object value, 
            System.Type targetType,
            object parameter,
            CultureInfo culture)
        {
            var chanels = (value as IEnumerable<IAnalogInfo>);

            if (chanels == null)
                return null;

            // Created on each call. HashSet.Add returns false for a GUID already seen, so only the
            // first member of each Retom starts a group.
            var pRetomGuids = new HashSet<System.Guid>();

            var sortedChanels = chanels
                // выборка виртуальных каналов
                .Where(vchanel => vchanel is VirtualAnalogOutputInfo)
                .Select(vchanel => (VirtualAnalogOutputInfo)vchanel)
                .SelectMany(p => p, (p, child) => new { p, child })
                .Where(a => ((IAnalogChannelInfo)a.child).ParentRetom != null)
                .Select(a => a.child);
            // узлы РЭТОМ -> канал
            var groupedChanels = sortedChanels
                .Select(x => ((IAnalogChannelInfo)x).ParentRetom).Where(x => pRetomGuids.Add(x.GUID))
                .Select(x => new System.Tuple<Retom, IList<IAnalogInfo>>(
                    x,
                    sortedChanels.Where(p => ((IAnalogChannelInfo)p).ParentRetom.GUID.Equals(x.GUID)).ToList()
                    )).ToList();

            // Grouping has already run in full through ToList, so enumerating the result again
            // does not re-test the GUID set.
            return groupedChanels;
        }
    }
}
