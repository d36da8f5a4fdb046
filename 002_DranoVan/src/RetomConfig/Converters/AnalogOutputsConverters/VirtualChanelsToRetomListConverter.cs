/*
 * Output-side counterpart that groups the member channels of each VirtualAnalogOutputInfo by
 * parent Retom into VirtualChanelsRetomStruct values. Unlike the input-side version, it returns an
 * unmaterialized query: the whole pipeline, including each group's channel scan, reruns on every
 * enumeration. Retoms are deduplicated with Distinct, which uses Retom's own equality, while group
 * members are matched by GUID.
 */
using RetDriver.Info;
using RetDriver.Info.Base;
using DranoVan.Windows.Base;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DranoVan.RetomConfig.Converters.AnalogOutputsConverters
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

            if (chanels == null) return null;
            var sortedChanels = chanels
                // выборка виртуальных каналов
                .Where(vchanel => vchanel is VirtualAnalogOutputInfo)
                .Select(vchanel => (VirtualAnalogOutputInfo)vchanel)
                .SelectMany(p => p, (p, child) => new { p, child })
                .Where(a => ((IAnalogChannelInfo)a.child).ParentRetom != null)
                .Select(a => a.child);
            // узлы РЭТОМ -> канал
            return sortedChanels
                .Select(x => ((IAnalogChannelInfo)x).ParentRetom).Distinct()
                .Select(x => new VirtualChanelsRetomStruct(
                    x,
                    sortedChanels.Where(p => ((IAnalogChannelInfo)p).ParentRetom.GUID.Equals(x.GUID)).ToArray()
                    ));
        }

        /// <summary>
        /// Pairs a Retom with its channel array and caches the first channel so it can be bound to
        /// directly.
        /// </summary>
        public struct VirtualChanelsRetomStruct
        {
            public Retom Retom { get; private set; }
            public IAnalogInfo[] Chanels { get; private set; }
            public IAnalogInfo FirstChanel { get; private set; }

            /// <summary>
            /// Calling this() zero-initializes the struct before the auto-properties are set.
            /// FirstChanel stays null for a null or empty array.
            /// </summary>
            internal VirtualChanelsRetomStruct(Retom retom, 
                IAnalogInfo[]  chanels)
                : this()
            {
                this.Retom = retom;
                this.Chanels = chanels;
                if (chanels != null && chanels.Length > 0)
                  this.FirstChanel = chanels[0];
            }
        }
    }
}
