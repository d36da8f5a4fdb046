/*
 * Finds the oscillator list of the device behind a virtual analog output. It follows first
 * children until it reaches a channel that has a ParentRetom.
 */
using RetDriver.Info;
using RetDriver.Info.Base;
using DranoVan.Windows.Base;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace DranoVan.RetomConfig.Converters
{
    [ValueConversion(typeof(IAnalogInfo), typeof(IList<SystemOscillator>))]
    internal class VirtualGroupToRetom : ConvertorBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is VirtualAnalogOutputInfo info)
            {
                var rel = info as AnalogOutputInfo;
                // Each step goes to Childs[0] while the node has children but no device, e.g.
                // virtual V, then child W, then channel A on a device gives A's device list.
                // Reaching a leaf without a device, or a child that is not an AnalogOutputInfo,
                // ends the walk with null.
                while (rel != null && rel.Count > 0 && rel.ParentRetom == null)
                    rel = rel.Childs[0] as AnalogOutputInfo;
                if (rel != null && rel.ParentRetom != null)
                    return rel.ParentRetom.SystemOscillatorList;
                else return null;
            }
            else return null;
        }
    }
}
