/*
 * Specializes RetomAnalogItemsBehavor so that its column items are the given Retom's analog input
 * channels.
 */
using System.Collections.Generic;
using RetDriver.Info;
using RetDriver.Info.Base;
using DranoVan.RetomConfig.Converters.BinaryInputsConverters;
using RetDriver.Info.ViewModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using RetDriver.Info.Extensions;

namespace DranoVan.RetomConfig.Base.AnalogInputsBase
{
    public class RetomAnalogInputItemsBehavor : RetomAnalogItemsBehavor
    {
        protected override IEnumerable<IAnalogInfo> GetColumnItems(Retom retom)
        {
            // Returns the Retom's RetomAnalogInputChanels sequence without filtering it.
            return retom.RetomAnalogInputChanels;
        }
    }
}
