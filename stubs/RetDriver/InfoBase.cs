// Stand-in for the RetDriver device driver library of the Retom test devices: the configuration
// model (working devices, the four virtual channel collections and the MMS report records), its
// change events and its XML form (the content of a .retx file's RetomsSettings element):
//   <Info IsGroupDigitalInputs= IsOscilloscopeOn= OscilloscopeTime= RetomSyncRunningMode=>
//     <WorkingRetoms><Retom Type="model number" RetomSN= GUID= CurrentOutputsGrouping= VoltageOutputsGrouping=
//         Addons= OscilloscopeTime= ConnectionType= IPAddress= Netmask= Gateway=>
//       <AnalogOutputs|AnalogInputs|DigitalInputs|DigitalOutputs|AuxDC><Chanel Index= .../></...>
//     </Retom></WorkingRetoms>
//     <AnalogOutputs|AnalogInputs|DigitalInputs|DigitalOutputs>
//       <Group Name= ...><Chanel Name= ...><Ref Retom="device GUID" Index="device channel"/></Chanel></Group>
//     </...>
//     <MmsReports><Record Path="IP|RCB|Variable" IsEnabled=/></MmsReports>
//   </Info>
// Values marked [Value] (AnalogData.Value) are read only while ValueAttribute.LoadValue is set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using CalvaZa.NotifyPropertyChanged;
using RetDriver.Info.Enums;
using RetDriver.Info.Mms;
using RetDriver.Info.Model;

namespace RetDriver.Info.Model
{
    public class InfoModel : Base.InfoObject
    {
        public RetomCollection WorkingRetoms { get; } = new RetomCollection();
        public ObservableCollectionEx<AnalogOutputInfo> VirtualAnalogOutputChanels { get; } = new ObservableCollectionEx<AnalogOutputInfo>();
        public ObservableCollectionEx<AnalogInputInfo> VirtualAnalogInputChanels { get; } = new ObservableCollectionEx<AnalogInputInfo>();
        public ObservableCollectionEx<DigitalInputInfo> VirtualDigitalInputs { get; } = new ObservableCollectionEx<DigitalInputInfo>();
        public ObservableCollectionEx<DigitalOutputInfo> VirtualDigitalOutputs { get; } = new ObservableCollectionEx<DigitalOutputInfo>();
        public ObservableCollectionEx<AnalogOutputInfo> VirtualAuxDCChanels { get; } = new ObservableCollectionEx<AnalogOutputInfo>();
    }
}

namespace RetDriver.Info.Base
{
    public class InfoBase : InfoModel, IInfo, IDisposable
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private readonly List<Action> _detach = new List<Action>();
        private bool _isGroupDigitalInputs;
        private bool? _isOscilloscopeOn = false;
        private double _oscilloscopeTime = 1.0;
        private RetomSyncRunningModeEnum _syncMode;

        public InfoBase()
        {
            Track(WorkingRetoms, InfoChangeEventEnum.EventRetomInfoRetomsCollectionChanged, InfoChangeEventEnum.EventRetomInfoRetomsCollectionItemChanged,
                (r, on) => r.RetomInfo = on ? this : (r.RetomInfo == this ? null : r.RetomInfo));
            Track(VirtualAnalogOutputChanels, InfoChangeEventEnum.EventRetomInfoAnalogOutputChanelsCollectionChanged, InfoChangeEventEnum.AnalogOutputChanged);
            Track(VirtualAnalogInputChanels, InfoChangeEventEnum.EventRetomInfoAnalogInputChanelsCollectionChanged, InfoChangeEventEnum.AnalogInput);
            Track(VirtualDigitalInputs, InfoChangeEventEnum.EventRetomInfoDigitalInputsCollectionChanged, InfoChangeEventEnum.DigitalInput);
            Track(VirtualDigitalOutputs, InfoChangeEventEnum.EventRetomInfoDigitalOutputsCollectionChanged, InfoChangeEventEnum.DigitalOutput);
            Track(MmsLogic.MmsReportManager.Records, InfoChangeEventEnum.UpdateProtectionMmsLogics, InfoChangeEventEnum.UpdateProtectionMmsLogics);
        }

        /// <summary>
        /// Raised for a change of a collection (with the added items as NewData and the removed
        /// ones as OldData) and for a property change of an item in one (with Sender and PropertyName).
        /// </summary>
        public event EventHandler<InfoEventArgs> InfoChangeEvent;

        /// <summary>Raised when FromXElement has finished.</summary>
        public event EventHandler InfoChangeCompliteLoadEvent;

        public bool IsGroupDigitalInputs { get => _isGroupDigitalInputs; set => Set(ref _isGroupDigitalInputs, value); }
        public bool? IsOscilloscopeOn { get => _isOscilloscopeOn; set => Set(ref _isOscilloscopeOn, value); }
        public double OscilloscopeTime { get => _oscilloscopeTime; set => Set(ref _oscilloscopeTime, value); }
        public RetomSyncRunningModeEnum RetomSyncRunningMode { get => _syncMode; set => Set(ref _syncMode, value); }
        public MmsLogic MmsLogic { get; } = new MmsLogic();
        public Retom Master => RetomSyncRunningMode == RetomSyncRunningModeEnum.Invalid ? null : WorkingRetoms.FirstOrDefault();
        /// <summary>True while FromXElement runs.</summary>
        public bool LoadXmlData { get; private set; }

        protected virtual void OnInfoChange(InfoEventArgs e) => InfoChangeEvent?.Invoke(this, e);

        public virtual void Dispose()
        {
            _detach.ForEach(x => x());
            _detach.Clear();
        }

        /// <summary>
        /// Keeps a handler on each item of the collection, also across a Clear.
        /// </summary>
        private void Track<T>(ObservableCollectionEx<T> items, InfoChangeEventEnum collectionChange, InfoChangeEventEnum itemChange, Action<T, bool> attach = null)
            where T : INotifyPropertyChanged
        {
            var tracked = new List<T>();
            PropertyChangedEventHandler onItem = (s, e) => OnInfoChange(new InfoEventArgs(itemChange, s, null, null, e.PropertyName));
            NotifyCollectionChangedEventHandler onCollection = (s, e) =>
            {
                var added = items.Except(tracked).ToList();
                var removed = tracked.Except(items).ToList();
                foreach (var item in removed)
                {
                    item.PropertyChanged -= onItem;
                    tracked.Remove(item);
                    attach?.Invoke(item, false);
                }
                foreach (var item in added)
                {
                    item.PropertyChanged += onItem;
                    tracked.Add(item);
                    attach?.Invoke(item, true);
                }
                OnInfoChange(new InfoEventArgs(collectionChange, this, added, removed));
            };
            items.CollectionChanged += onCollection;
            _detach.Add(() =>
            {
                items.CollectionChanged -= onCollection;
                tracked.ForEach(x => x.PropertyChanged -= onItem);
            });
        }

        #region XML

        public XElement XSerialize() => ToXElement();

        public XElement ToXElement()
        {
            return new XElement("Info",
                new XAttribute("IsGroupDigitalInputs", IsGroupDigitalInputs),
                new XAttribute("IsOscilloscopeOn", IsOscilloscopeOn?.ToString() ?? ""),
                new XAttribute("OscilloscopeTime", OscilloscopeTime.ToString("R", Inv)),
                new XAttribute("RetomSyncRunningMode", RetomSyncRunningMode),
                new XElement("WorkingRetoms", WorkingRetoms.Select(WriteRetom)),
                WriteVirtual("AnalogOutputs", VirtualAnalogOutputChanels, x => x.Parent as AnalogOutputInfo),
                WriteVirtual("AnalogInputs", VirtualAnalogInputChanels, x => x.Parent as AnalogInputInfo),
                WriteVirtual("DigitalInputs", VirtualDigitalInputs, x => x.Parent),
                WriteVirtual("DigitalOutputs", VirtualDigitalOutputs, x => x.Parent),
                new XElement("MmsReports", MmsLogic.MmsReportManager.Records.Select(x =>
                    new XElement("Record", new XAttribute("Path", x.Path ?? ""), new XAttribute("IsEnabled", x.IsEnabled)))));
        }

        /// <summary>
        /// Loads the whole configuration. Devices already present (same GUID) are kept and
        /// updated, so their driver state stays; the virtual channels are rebuilt.
        /// </summary>
        public void FromXElement(XElement xml)
        {
            LoadXmlData = true;
            try
            {
                IsGroupDigitalInputs = Bool(xml, "IsGroupDigitalInputs") ?? false;
                IsOscilloscopeOn = Bool(xml, "IsOscilloscopeOn");
                OscilloscopeTime = Double(xml, "OscilloscopeTime") ?? OscilloscopeTime;
                RetomSyncRunningMode = Enum<RetomSyncRunningModeEnum>(xml, "RetomSyncRunningMode") ?? RetomSyncRunningModeEnum.Invalid;

                foreach (var chanel in VirtualAnalogOutputChanels.Concat<AnalogInfo>(VirtualAnalogInputChanels).ToList())
                    chanel.Parent?.Remove(chanel);
                VirtualAnalogOutputChanels.ToList().ForEach(x => x.Dispose());
                VirtualAnalogInputChanels.ToList().ForEach(x => x.Dispose());
                foreach (var chanel in VirtualDigitalInputs.ToList())
                {
                    chanel.Parent?.Remove(chanel);
                    chanel.Dispose();
                }
                foreach (var chanel in VirtualDigitalOutputs.ToList())
                {
                    chanel.Parent?.Remove(chanel);
                    chanel.Dispose();
                }
                VirtualAnalogOutputChanels.Clear();
                VirtualAnalogInputChanels.Clear();
                VirtualDigitalInputs.Clear();
                VirtualDigitalOutputs.Clear();

                var retoms = (xml.Element("WorkingRetoms")?.Elements("Retom") ?? Enumerable.Empty<XElement>()).Select(ReadRetom).ToList();
                WorkingRetoms.RemoveRange(WorkingRetoms.Except(retoms));
                for (int i = 0; i < retoms.Count; i++)
                {
                    int at = WorkingRetoms.IndexOf(retoms[i]);
                    if (at < 0)
                        WorkingRetoms.Insert(i, retoms[i]);
                    else if (at != i)
                        WorkingRetoms.Move(at, i);
                }

                ReadVirtual(xml.Element("AnalogOutputs"), VirtualAnalogOutputChanels, () => new VirtualAnalogOutputInfo(), r => r.RetomAnalogOutputChanels);
                ReadVirtual(xml.Element("AnalogInputs"), VirtualAnalogInputChanels, () => new VirtualAnalogInputInfo(), r => r.RetomAnalogInputChanels);
                ReadVirtual(xml.Element("DigitalInputs"), VirtualDigitalInputs, () => new VirtualDigitalInputInfo(), r => r.RetomDigitalInputs);
                ReadVirtual(xml.Element("DigitalOutputs"), VirtualDigitalOutputs, () => new VirtualDigitalOutputInfo(), r => r.RetomDigitalOutputs);

                var records = MmsLogic.MmsReportManager.Records;
                records.Clear();
                foreach (var record in xml.Element("MmsReports")?.Elements("Record") ?? Enumerable.Empty<XElement>())
                    records.Add(new MmsReportVariablePathManagerRecord((string)record.Attribute("Path"), Bool(record, "IsEnabled") ?? false));
            }
            finally
            {
                LoadXmlData = false;
            }
            InfoChangeCompliteLoadEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// FromXElement that also reads the set values.
        /// </summary>
        public void FromXElementWithValue(XElement xml)
        {
            bool load = ValueAttribute.LoadValue;
            ValueAttribute.LoadValue = true;
            try
            {
                FromXElement(xml);
            }
            finally
            {
                ValueAttribute.LoadValue = load;
            }
        }

        private static XElement WriteRetom(Retom retom)
        {
            var c = retom.Communication;
            return new XElement("Retom",
                new XAttribute("Type", (int)retom.Type),
                new XAttribute("RetomSN", retom.RetomSN),
                new XAttribute("GUID", retom.GUID),
                new XAttribute("CurrentOutputsGrouping", retom.CurrentOutputsGrouping),
                new XAttribute("VoltageOutputsGrouping", retom.VoltageOutputsGrouping),
                new XAttribute("Addons", retom.Addons),
                new XAttribute("OscilloscopeTime", retom.OscilloscopeTime.ToString("R", Inv)),
                new XAttribute("ConnectionType", c.ConnectionType),
                new XAttribute("IPAddress", c.NET_IPAddress?.ToString() ?? ""),
                new XAttribute("Netmask", c.NET_Netmask?.ToString() ?? ""),
                new XAttribute("Gateway", c.NET_IPGateway?.ToString() ?? ""),
                new XElement("AnalogOutputs", retom.RetomAnalogOutputChanels.Select(x => WriteNode(x))),
                new XElement("AnalogInputs", retom.RetomAnalogInputChanels.Select(x => WriteNode(x))),
                new XElement("DigitalInputs", retom.RetomDigitalInputs.Select(x => WriteNode(x))),
                new XElement("DigitalOutputs", retom.RetomDigitalOutputs.Select(x => WriteNode(x))),
                new XElement("AuxDC", retom.RetomAuxDCChanels.Select(x => WriteNode(x))));
        }

        private Retom ReadRetom(XElement xml)
        {
            var guid = Guid.Parse((string)xml.Attribute("GUID"));
            var type = Enum<Base.RetomTypeEnum>(xml, "Type") ?? Base.RetomTypeEnum.UNDEFINED;
            var retom = WorkingRetoms.FirstOrDefault(x => x.GUID == guid && x.Type == type) ?? new Retom(type, guid);
            retom.RetomSN = (int?)xml.Attribute("RetomSN") ?? -1;
            retom.CurrentOutputsGrouping = Enum<DefaultVirtualOutputConfigEnum>(xml, "CurrentOutputsGrouping") ?? retom.CurrentOutputsGrouping;
            retom.VoltageOutputsGrouping = Enum<DefaultVirtualOutputConfigEnum>(xml, "VoltageOutputsGrouping") ?? retom.VoltageOutputsGrouping;
            retom.Addons = Enum<RetomAddonsEnum>(xml, "Addons") ?? RetomAddonsEnum.None;
            retom.OscilloscopeTime = Double(xml, "OscilloscopeTime") ?? retom.OscilloscopeTime;
            retom.Communication.ConnectionType = Enum<ConnectTypeEnum>(xml, "ConnectionType") ?? retom.Communication.ConnectionType;
            retom.Communication.NET_IPAddress = Address(xml, "IPAddress");
            retom.Communication.NET_Netmask = Address(xml, "Netmask");
            retom.Communication.NET_IPGateway = Address(xml, "Gateway");
            ReadNodes(xml.Element("AnalogOutputs"), retom.RetomAnalogOutputChanels);
            ReadNodes(xml.Element("AnalogInputs"), retom.RetomAnalogInputChanels);
            ReadNodes(xml.Element("DigitalInputs"), retom.RetomDigitalInputs);
            ReadNodes(xml.Element("DigitalOutputs"), retom.RetomDigitalOutputs);
            ReadNodes(xml.Element("AuxDC"), retom.RetomAuxDCChanels);
            return retom;
        }

        private static XElement WriteVirtual<T>(string name, IEnumerable<T> chanels, Func<T, T> parent) where T : class
        {
            var root = new XElement(name);
            var groups = new Dictionary<T, XElement>();
            foreach (var chanel in chanels)
            {
                var node = WriteNode(chanel);
                foreach (var item in ((IEnumerable)chanel).OfType<Base.IChanelNode>().Where(x => x.ParentRetom != null))
                    node.Add(new XElement("Ref", new XAttribute("Retom", item.ParentRetom.GUID), new XAttribute("Index", item.Index)));
                var group = parent(chanel);
                if (group == null)
                    root.Add(node);
                else
                {
                    if (!groups.TryGetValue(group, out var groupNode))
                    {
                        groupNode = WriteNode(group);
                        groupNode.Name = "Group";
                        groups.Add(group, groupNode);
                        root.Add(groupNode);
                    }
                    groupNode.Add(node);
                }
            }
            return root;
        }

        private void ReadVirtual<T>(XElement xml, IList<T> target, Func<T> create, Func<Retom, IEnumerable<T>> deviceChanels)
            where T : class
        {
            if (xml == null)
                return;
            foreach (var element in xml.Elements())
            {
                T group = null;
                var chanels = new[] { element };
                if (element.Name == "Group")
                {
                    group = create();
                    ReadNode(element, group);
                    chanels = element.Elements("Chanel").ToArray();
                }
                foreach (var chanelXml in chanels)
                {
                    var chanel = create();
                    ReadNode(chanelXml, chanel);
                    foreach (var reference in chanelXml.Elements("Ref"))
                    {
                        var retom = WorkingRetoms.FirstOrDefault(x => x.GUID == Guid.Parse((string)reference.Attribute("Retom")));
                        var device = retom == null ? null : deviceChanels(retom).FirstOrDefault(x => ((Base.IChanelNode)x).Index == (int)reference.Attribute("Index"));
                        if (device != null)
                        {
                            ((Base.IChanelNode)device).Detach();
                            ((Base.IChanelNode)chanel).AddNode(device);
                        }
                    }
                    ((Base.IChanelNode)group)?.AddNode(chanel);
                    target.Add(chanel);
                }
            }
        }

        private static XElement WriteNode(object node)
        {
            var xml = new XElement("Chanel", new XAttribute("Index", ((Base.IChanelNode)node).Index));
            if (node is Base.AnalogInfo analog)
            {
                xml.Add(new XAttribute("Name", analog.Name ?? ""),
                    new XAttribute("ChanelType", analog.ChanelType), new XAttribute("SourceType", analog.SourceType),
                    new XAttribute("IsEnabled", analog.IsEnabled?.ToString() ?? ""), new XAttribute("Union", analog.Union),
                    new XAttribute("VirtualType", analog.VirtualType), new XAttribute("Max", analog.Magnitude.Max.ToString("R", Inv)),
                    new XAttribute("Min", analog.Magnitude.Min.ToString("R", Inv)), new XAttribute("Value", analog.Magnitude.Value.ToString("R", Inv)));
                if (analog.Magnitude is Base.VirtualAnalogData data)
                    xml.Add(new XAttribute("Ratio", data.Ratio.ToString("R", Inv)));
            }
            else if (node is DigitalInputInfo input)
                WriteDigital(xml, input, input.Trigger);
            else if (node is DigitalOutputInfo output)
                WriteDigital(xml, output, output.Trigger);
            return xml;
        }

        private static void WriteDigital<T>(XElement xml, DigitalInfo<T> node, object trigger) where T : DigitalInfo<T>
        {
            xml.Add(new XAttribute("Name", node.Name ?? ""), new XAttribute("ChanelType", node.ChanelType),
                new XAttribute("IsEnabled", node.IsEnabled), new XAttribute("IsBlocked", node.IsBlocked), new XAttribute("Trigger", trigger));
        }

        private static void ReadNodes<T>(XElement xml, IEnumerable<T> nodes)
        {
            foreach (var element in xml?.Elements("Chanel") ?? Enumerable.Empty<XElement>())
            {
                var node = nodes.FirstOrDefault(x => ((Base.IChanelNode)x).Index == ((int?)element.Attribute("Index") ?? -1));
                if (node != null)
                    ReadNode(element, node);
            }
        }

        private static void ReadNode(XElement xml, object node)
        {
            if (node is Base.AnalogInfo analog)
            {
                analog.Name = (string)xml.Attribute("Name");
                analog.ChanelType = Enum<Base.AnalogChanelIDEnum>(xml, "ChanelType") ?? analog.ChanelType;
                analog.SourceType = Enum<Base.SourceTypeEnum>(xml, "SourceType") ?? analog.SourceType;
                analog.IsEnabled = Bool(xml, "IsEnabled");
                analog.Union = Enum<Base.AnalogDataUnionEnum>(xml, "Union") ?? analog.Union;
                analog.VirtualType = Enum<Base.VirtualTypeEnum>(xml, "VirtualType") ?? analog.VirtualType;
                analog.Magnitude.Max = Double(xml, "Max") ?? analog.Magnitude.Max;
                analog.Magnitude.Min = Double(xml, "Min") ?? analog.Magnitude.Min;
                if (ValueAttribute.LoadValue)
                    analog.Magnitude.Value = Double(xml, "Value") ?? analog.Magnitude.Value;
                if (analog.Magnitude is Base.VirtualAnalogData data)
                    data.Ratio = Double(xml, "Ratio") ?? data.Ratio;
            }
            else if (node is DigitalInputInfo input)
            {
                ReadDigital(xml, input);
                input.Trigger = Enum<Base.InputTriggerEnum>(xml, "Trigger") ?? input.Trigger;
            }
            else if (node is DigitalOutputInfo output)
            {
                ReadDigital(xml, output);
                output.Trigger = Enum<Base.DigitalOutputTriggerEnum>(xml, "Trigger") ?? output.Trigger;
            }
        }

        private static void ReadDigital<T>(XElement xml, DigitalInfo<T> node) where T : DigitalInfo<T>
        {
            node.Name = (string)xml.Attribute("Name");
            node.ChanelType = Enum<Base.DigitalIOTypeEnum>(xml, "ChanelType") ?? node.ChanelType;
            node.IsEnabled = Bool(xml, "IsEnabled") ?? node.IsEnabled;
            node.IsBlocked = Bool(xml, "IsBlocked") ?? node.IsBlocked;
        }

        private static bool? Bool(XElement xml, string name) => bool.TryParse((string)xml.Attribute(name), out var value) ? value : (bool?)null;

        private static double? Double(XElement xml, string name) =>
            double.TryParse((string)xml.Attribute(name), NumberStyles.Float, Inv, out var value) ? value : (double?)null;

        private static TEnum? Enum<TEnum>(XElement xml, string name) where TEnum : struct =>
            System.Enum.TryParse((string)xml.Attribute(name), out TEnum value) ? value : (TEnum?)null;

        private static IPAddress Address(XElement xml, string name) => IPAddress.TryParse((string)xml.Attribute(name), out var value) ? value : null;

        #endregion
    }
}
