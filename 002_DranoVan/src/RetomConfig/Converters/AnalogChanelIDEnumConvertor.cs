/*
 * Narrows the channel IDs an analog output may choose, so that outputs of one source type do not
 * take an ID already used by another entry in its Parent. values[0] holds all IDs and values[1]
 * holds the output being edited. The result depends on the output's source type and on the IDs
 * taken by Parent entries of that type.
 */
using RetDriver.Info.Base;
using RetDriver.Info.ViewModel;
using DranoVan.Windows;
using DranoVan.Windows.Base;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Markup;

namespace DranoVan.RetomConfig.Converters
{
    internal class AnalogChanelIDEnumConvertor : MultiConvertorBase<AnalogChanelIDEnumConvertor>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Keeps IDs whose integer value lies from Not_Set up to 3 inclusive. If values[0] is
            // not a sequence of IDs this stays null, and the input is returned unfiltered.
            IEnumerable<AnalogChanelIDEnum> values_enabled = values[0] is IEnumerable<AnalogChanelIDEnum> ?
                        ((IEnumerable<AnalogChanelIDEnum>)values[0]).Where(x => (int)x >= (int)AnalogChanelIDEnum.Not_Set && !((int)x > 3)) : null;

            var list = new List<AnalogChanelIDEnum>();
            // active
            var virtualOutput = values[1] as AnalogInfo;
            if (virtualOutput != null && values_enabled != null)
            {
                if (virtualOutput.SourceType == SourceTypeEnum.Voltage && virtualOutput.ChanelType == AnalogChanelIDEnum.Not_Set)
                {
                    // A voltage output with no ID assigned is offered only Not_Set.
                    return values_enabled.Where(x => (int)x == (int)AnalogChanelIDEnum.Not_Set);
                }
                else if (virtualOutput.SourceType == SourceTypeEnum.Current)
                {
                    // Example: the output has type A, Parent's current entries use A and B, and
                    // the enabled IDs are Not_Set, A, B and C, so the result is Not_Set, A and C.
                    // The query is lazy and reads Parent when it is enumerated.
                    return values_enabled
                        .Where(type => type == virtualOutput.ChanelType || (int)type == (int)AnalogChanelIDEnum.Not_Set || !virtualOutput.Parent.Where(x => x.SourceType == virtualOutput.SourceType).Select(x => x.ChanelType).Contains(type));
                }
                else
                {

                    // Reached for voltage outputs that already have an ID, and for any other
                    // source type.
                    IEnumerable<IAnalogInfo> items = virtualOutput.Parent.Where(x => x != null && x.SourceType == virtualOutput.SourceType);
                    // Here Not_Set is offered only if it is the output's own ID. Example: the
                    // output has type B, the entries use A and B, and the enabled IDs are Not_Set,
                    // A, B and C, so the result is B and C. With no matching entries, control
                    // falls through to the unfiltered return.
                    if (items.Count() > 0)
                        return values_enabled
                            .Where(type => type == virtualOutput.ChanelType || ((int)type != (int)AnalogChanelIDEnum.Not_Set && !items.Select(x => x.ChanelType).Contains(type)));

                }




            }
            return values[0];
        }

    }
}
