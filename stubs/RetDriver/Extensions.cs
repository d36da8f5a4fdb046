// Stand-in for the RetDriver device driver library of the Retom test devices: the default
// virtual configuration of a device and the groupings of its analog outputs.
// Default layout: every device channel gets a virtual channel of its own, named after its phase
// (Ia, Ib, Ic / Ua, Ub, Uc, Un), three currents or four voltages to a group; binary inputs and
// outputs and analog inputs make one group each. Current groupings: SIX_I (and the others) two
// groups I1-I3 and I4-I6; SIX_I_MAIN one group with I1+I4, I2+I5, I3+I6 accumulated;
// SIX_I_RESERVE one group I1-I3, I4-I6 left free.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CalvaZa.NotifyPropertyChanged;
using RetDriver.Info.Base;
using RetDriver.Info.Enums;

namespace RetDriver.Info.Extensions
{
    public static class InfoDefaultExtensions
    {
        public static void ResetVirtualConfigurationToDefault(this Retom retom, IInfo info)
        {
            retom.ResetVirtualAnalogOutputsToDefault(info);
            retom.ResetVirtualAnalogInputsToDefault(info);
            retom.ResetVirtualDigitalInputsToDefault(info);
            retom.ResetVirtualDigitalOutputsToDefault(info);
        }

        /// <summary>
        /// Rebuilds the device's virtual outputs from its groupings; resetGrouping first puts the
        /// groupings back to the device's defaults.
        /// </summary>
        public static void ResetVirtualAnalogOutputsToDefault(this Retom retom, IInfo info, bool resetGrouping = false)
        {
            if (resetGrouping)
            {
                retom.CurrentOutputsGrouping = retom.GetDefaultCurrentGroup();
                retom.VoltageOutputsGrouping = retom.GetDefaultVoltageGroup();
            }
            info.VirtualAnalogOutputChanels.DeleteRetomChanels(retom.RetomAnalogOutputChanels, SourceTypeEnum.Command, true);
            foreach (var source in new[] { SourceTypeEnum.Current, SourceTypeEnum.Voltage })
            {
                var outputs = retom.RetomAnalogOutputChanels.Where(x => x.SourceType == source).ToList();
                var grouping = source == SourceTypeEnum.Current ? retom.CurrentOutputsGrouping : DefaultVirtualOutputConfigEnum.None;
                int phases = source == SourceTypeEnum.Current ? 3 : 4;
                if (grouping == DefaultVirtualOutputConfigEnum.SIX_I_MAIN || grouping == DefaultVirtualOutputConfigEnum.SIX_I_RESERVE)
                {
                    var main = outputs.Take(phases).Select((x, i) => grouping == DefaultVirtualOutputConfigEnum.SIX_I_MAIN
                        ? outputs.Where((y, j) => j % phases == i).ToArray() : new[] { x });
                    AddGroup(info, retom, source, main);
                }
                else
                    for (int i = 0; i < outputs.Count; i += phases)
                        AddGroup(info, retom, source, outputs.Skip(i).Take(phases).Select(x => new[] { x }));
            }
        }

        public static void ResetVirtualAnalogInputsToDefault(this Retom retom, IInfo info)
        {
            info.VirtualAnalogInputChanels.DeleteRetomChanels(retom.RetomAnalogInputChanels, true);
            AddGroup(info.VirtualAnalogInputChanels, retom.RetomAnalogInputChanels, retom, "AIN",
                x => new VirtualAnalogInputInfo { SourceType = x.SourceType, Union = AnalogDataUnionEnum.Analog32bitFlot });
        }

        public static void ResetVirtualDigitalInputsToDefault(this Retom retom, IInfo info)
        {
            info.VirtualDigitalInputs.DeleteRetomChanels(retom.RetomDigitalInputs, true);
            AddGroup(info.VirtualDigitalInputs, retom.RetomDigitalInputs, retom, "BI",
                x => new VirtualDigitalInputInfo { ChanelType = x.ChanelType, Trigger = x.Trigger });
        }

        public static void ResetVirtualDigitalOutputsToDefault(this Retom retom, IInfo info)
        {
            info.VirtualDigitalOutputs.DeleteRetomChanels(retom.RetomDigitalOutputs, true);
            AddGroup(info.VirtualDigitalOutputs, retom.RetomDigitalOutputs, retom, "BO",
                x => new VirtualDigitalOutputInfo { ChanelType = x.ChanelType });
        }

        /// <summary>
        /// Takes the device channels of the given kind (Command: every kind) out of their virtual
        /// channels; deleteEmpty then removes the virtual channels left empty.
        /// </summary>
        public static void DeleteRetomChanels(this ObservableCollectionEx<AnalogOutputInfo> virtuals, IEnumerable<AnalogOutputInfo> chanels, SourceTypeEnum source, bool deleteEmpty)
        {
            Delete(virtuals, chanels.Where(x => source == SourceTypeEnum.Command || x.SourceType == source), deleteEmpty);
        }

        public static void DeleteRetomChanels(this ObservableCollectionEx<AnalogInputInfo> virtuals, IEnumerable<AnalogInputInfo> chanels, bool deleteEmpty)
        {
            Delete(virtuals, chanels, deleteEmpty);
        }

        public static void DeleteRetomChanels(this ObservableCollectionEx<DigitalInputInfo> virtuals, IEnumerable<DigitalInputInfo> chanels, bool deleteEmpty)
        {
            Delete(virtuals, chanels, deleteEmpty);
        }

        public static void DeleteRetomChanels(this ObservableCollectionEx<DigitalOutputInfo> virtuals, IEnumerable<DigitalOutputInfo> chanels, bool deleteEmpty)
        {
            Delete(virtuals, chanels, deleteEmpty);
        }

        /// <summary>
        /// Takes all the device's channels out of the info's virtual channels.
        /// </summary>
        internal static void DeleteRetomChanels(IInfo info, Retom retom)
        {
            info.VirtualAnalogOutputChanels.DeleteRetomChanels(retom.RetomAnalogOutputChanels, SourceTypeEnum.Command, true);
            info.VirtualAnalogInputChanels.DeleteRetomChanels(retom.RetomAnalogInputChanels, true);
            info.VirtualDigitalInputs.DeleteRetomChanels(retom.RetomDigitalInputs, true);
            info.VirtualDigitalOutputs.DeleteRetomChanels(retom.RetomDigitalOutputs, true);
        }

        private static void Delete<T>(IList<T> virtuals, IEnumerable chanels, bool deleteEmpty) where T : class
        {
            var nodes = chanels.OfType<IChanelNode>().ToList();
            var parents = nodes.Select(x => x.ParentNode).Where(x => x != null).Distinct().ToList();
            nodes.ForEach(x => x.Detach());
            if (!deleteEmpty)
                return;
            foreach (var parent in parents.Where(x => x.Count == 0))
            {
                parent.Detach();
                virtuals.Remove(parent as T);
                (parent as IDisposable)?.Dispose();
            }
        }

        private static void AddGroup(IInfo info, Retom retom, SourceTypeEnum source, IEnumerable<AnalogOutputInfo[]> chanels)
        {
            var group = new VirtualAnalogOutputInfo { SourceType = source, Name = (source == SourceTypeEnum.Current ? "I " : "U ") + retom };
            foreach (var outputs in chanels)
            {
                var chanel = new VirtualAnalogOutputInfo
                {
                    SourceType = source,
                    ChanelType = outputs[0].ChanelTypeDefault,
                    Name = (source == SourceTypeEnum.Current ? "I" : "U") + outputs[0].ChanelTypeDefault.ToString().ToLower(),
                    Union = outputs.Length > 1 ? AnalogDataUnionEnum.Accumulate : AnalogDataUnionEnum.FloatUnion,
                };
                foreach (var output in outputs)
                {
                    chanel.Add(output);
                    output.IsEnabled = true;
                    chanel.SystemOscillatorList.Add(output.SystemOscillator);
                    group.SystemOscillatorList.Add(output.SystemOscillator);
                }
                var data = (VirtualAnalogData)chanel.Magnitude;
                data.Max = data.HardMax;
                data.Min = data.HardMin;
                group.Add(chanel);
                info.VirtualAnalogOutputChanels.Add(chanel);
            }
        }

        private static void AddGroup<TVirtual, TDevice>(IList<TVirtual> virtuals, IEnumerable<TDevice> chanels, Retom retom, string name, Func<TDevice, TVirtual> create)
            where TVirtual : class
            where TDevice : class
        {
            var list = chanels.ToList();
            if (list.Count == 0)
                return;
            var group = create(list[0]);
            ((IVirtualGroupChanel)group).Name = name + " " + retom;
            foreach (var device in list)
            {
                var chanel = create(device);
                ((IVirtualGroupChanel)chanel).Name = ((IChanelNode)device).Name;
                ((IChanelNode)chanel).AddNode(device);
                ((IChanelNode)group).AddNode(chanel);
                virtuals.Add(chanel);
            }
        }
    }

    public static class RetomAnalogGroupingExtension
    {
        public static event EventHandler<RetomAnalogGroupingEventArg> CurrentGroupChangedEvent;
        public static event EventHandler<RetomAnalogGroupingEventArg> VoltageGroupChangedEvent;

        public static DefaultVirtualOutputConfigEnum GetCurrentGroup(this Retom retom) => retom.CurrentOutputsGrouping;

        public static DefaultVirtualOutputConfigEnum GetVoltageGroup(this Retom retom) => retom.VoltageOutputsGrouping;

        public static DefaultVirtualOutputConfigEnum GetDefaultCurrentGroup(this Retom retom) =>
            HasOutputs(retom, SourceTypeEnum.Current) ? DefaultVirtualOutputConfigEnum.SIX_I : DefaultVirtualOutputConfigEnum.None;

        public static DefaultVirtualOutputConfigEnum GetDefaultVoltageGroup(this Retom retom) => DefaultVirtualOutputConfigEnum.None;

        public static IEnumerable<DefaultVirtualOutputConfigEnum> GetDefaultCurrentOutputsList(this Retom retom) =>
            HasOutputs(retom, SourceTypeEnum.Current)
                ? new[] { DefaultVirtualOutputConfigEnum.SIX_I, DefaultVirtualOutputConfigEnum.SIX_I_MAIN, DefaultVirtualOutputConfigEnum.SIX_I_RESERVE, DefaultVirtualOutputConfigEnum.CUSTOM }
                : new DefaultVirtualOutputConfigEnum[0];

        public static IEnumerable<DefaultVirtualOutputConfigEnum> GetDefaultVoltageOutputsList(this Retom retom) =>
            HasOutputs(retom, SourceTypeEnum.Voltage)
                ? new[] { DefaultVirtualOutputConfigEnum.None, DefaultVirtualOutputConfigEnum.CUSTOM }
                : new DefaultVirtualOutputConfigEnum[0];

        /// <summary>
        /// Sets the current grouping and takes the device's current outputs out of the info's
        /// virtual channels; ResetVirtualAnalogOutputsToDefault then lays them out anew.
        /// </summary>
        public static void SetDefaultCurrentGroup(this Retom retom, DefaultVirtualOutputConfigEnum group, IInfo info)
        {
            retom.CurrentOutputsGrouping = group;
            info.VirtualAnalogOutputChanels.DeleteRetomChanels(retom.RetomAnalogOutputChanels, SourceTypeEnum.Current, true);
            CurrentGroupChangedEvent?.Invoke(retom, new RetomAnalogGroupingEventArg(retom));
        }

        public static void SetDefaultVoltageGroup(this Retom retom, DefaultVirtualOutputConfigEnum group, IInfo info)
        {
            retom.VoltageOutputsGrouping = group;
            info.VirtualAnalogOutputChanels.DeleteRetomChanels(retom.RetomAnalogOutputChanels, SourceTypeEnum.Voltage, true);
            VoltageGroupChangedEvent?.Invoke(retom, new RetomAnalogGroupingEventArg(retom));
        }

        public static int GetCurrentGroupCount(this Retom retom)
        {
            int count = retom.RetomAnalogOutputChanels.Count(x => x.SourceType == SourceTypeEnum.Current);
            if (count == 0)
                return 0;
            return retom.CurrentOutputsGrouping == DefaultVirtualOutputConfigEnum.SIX_I_MAIN || retom.CurrentOutputsGrouping == DefaultVirtualOutputConfigEnum.SIX_I_RESERVE
                ? 1 : (count + 2) / 3;
        }

        public static int GetVoltageGroupCount(this Retom retom) => HasOutputs(retom, SourceTypeEnum.Voltage) ? 1 : 0;

        private static bool HasOutputs(Retom retom, SourceTypeEnum source) => retom.RetomAnalogOutputChanels.Any(x => x.SourceType == source);
    }
}
