/*
 * Specializes RetomAnalogItemsBehavor for analog outputs. Its column items are the Retom's output
 * channels, and it refreshes through UpdateRetom whenever the Retom reports that its active output
 * items changed.
 */
using System;
using System.Collections.Generic;
using RetDriver.Info;
using RetDriver.Info.Base;
using DranoVan.RetomConfig.Converters.BinaryInputsConverters;
using RetDriver.Info.ViewModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using RetDriver.Info.Extensions;
using DranoVan.RetomConfig.Base.AnalogInputsBase;

namespace DranoVan.RetomConfig.Base.AnalogOutputsBase
{
    public class RetomAnalogOutputItemsBehavor : RetomAnalogItemsBehavor
    {
        protected override void AttachRetomListeners(Retom retom)
        {
            retom.RetomAnalogOutputsActiveItemsChanged += Retom_RetomAnalogOutputsActiveItemsChanged;
        }

        protected override void DetachRetomListeners(Retom retom)
        {
            // Removes the same handler that AttachRetomListeners added, so a detached Retom no
            // longer triggers refreshes here.
            retom.RetomAnalogOutputsActiveItemsChanged -= Retom_RetomAnalogOutputsActiveItemsChanged;
        }

        protected override IEnumerable<IAnalogInfo> GetColumnItems(Retom retom)
        {
            return retom.RetomAnalogOutputChanels;
        }

        private void Retom_RetomAnalogOutputsActiveItemsChanged(object sender, EventArgs e)
        {
            // The sender and event data are ignored; every change leads to the same
            // UpdateRetom(null) call.
            UpdateRetom(null);
        }
    }
}
