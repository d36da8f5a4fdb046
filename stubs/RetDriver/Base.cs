// Stand-in for the RetDriver device driver library of the Retom test devices: the base of the
// data model (interfaces, channel tree, analog values). Only what the callers use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using CalvaZa.NotifyPropertyChanged;
using RetDriver.Info.Enums;
using RetDriver.Info.Find;
using RetDriver.Info.Psinc;

namespace RetDriver.Info.Base
{
    /// <summary>
    /// Base of the model objects: a setter that reports the change.
    /// </summary>
    public abstract class InfoObject : PropertyChangedBase
    {
        protected bool Set<T>(ref T field, T value, [CallerMemberName] string name = "")
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            RaisePropertyChanged(name);
            return true;
        }
    }

    public interface IInfo
    {
        RetomCollection WorkingRetoms { get; }
        ObservableCollectionEx<AnalogOutputInfo> VirtualAnalogOutputChanels { get; }
        ObservableCollectionEx<AnalogInputInfo> VirtualAnalogInputChanels { get; }
        ObservableCollectionEx<DigitalInputInfo> VirtualDigitalInputs { get; }
        ObservableCollectionEx<DigitalOutputInfo> VirtualDigitalOutputs { get; }
        bool IsGroupDigitalInputs { get; set; }
        bool? IsOscilloscopeOn { get; set; }
        double OscilloscopeTime { get; set; }
        RetomSyncRunningModeEnum RetomSyncRunningMode { get; set; }
        /// <summary>Device that leads a synchronised run; null while no sync mode is set.</summary>
        Retom Master { get; }
    }

    public interface ICommunication
    {
        ConnectTypeEnum ConnectionType { get; set; }
        IPAddress NET_IPAddress { get; set; }
        IPAddress NET_Netmask { get; set; }
        IPAddress NET_IPGateway { get; set; }
        string NET_RETOM_MAC { get; set; }
        string NET_Associated_MAC { get; set; }
        RetomStatusEnum NET_RetomFindStatus { get; set; }
        IPStatus NET_IPStatus { get; set; }
        bool? IsAssociated { get; set; }
        bool IsBusy { get; set; }
        string BufferData { get; set; }
        Version FWVersion { get; set; }
        string USB_Identify { get; set; }
        TM_9States TM_9 { get; set; }
        void CopyFrom(ICommunication other);
    }

    public interface IHardwareAnalogData
    {
        double Max { get; }
        double Min { get; }
    }

    public interface IAnalogInfo : INotifyPropertyChanged
    {
        Guid GUID { get; }
        string Name { get; set; }
        int Index { get; }
        AnalogChanelIDEnum ChanelType { get; set; }
        AnalogChanelIDEnum ChanelTypeDefault { get; }
        SourceTypeEnum SourceType { get; set; }
        bool? IsEnabled { get; set; }
        AnalogData Magnitude { get; }
        Retom ParentRetom { get; }
        AnalogInfo Parent { get; }
    }

    public interface IAnalogChannelInfo : IAnalogInfo
    {
        IList<AnalogRangeInfo> RangeList { get; }
    }

    public interface IDigitalData
    {
        int Index { get; }
        string Name { get; set; }
        bool IsBlocked { get; set; }
    }

    public interface IHardwareDigitalData
    {
        DigitalIOTypeEnum ChanelType { get; set; }
    }

    /// <summary>
    /// A user-defined group or channel (the Virtual*Info classes).
    /// </summary>
    public interface IVirtualGroupChanel
    {
        string Name { get; set; }
    }

    /// <summary>
    /// Marks the set values (not the settings) of a channel. They are read from XML only while
    /// LoadValue is true, or by InfoBase.FromXElementWithValue.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ValueAttribute : Attribute
    {
        public static bool LoadValue { get; set; }
    }

    /// <summary>
    /// Limits and set value of a channel. For a device channel Max and Min are its hardware range.
    /// </summary>
    public class AnalogData : InfoObject, IHardwareAnalogData
    {
        private double _max, _min, _value;

        public AnalogInfo Parent { get; internal set; }
        public double Max { get => _max; set => Set(ref _max, value); }
        public double Min { get => _min; set => Set(ref _min, value); }
        [Value]
        public double Value { get => _value; set => Set(ref _value, value); }
    }

    /// <summary>
    /// Limits of a virtual channel. The hard range comes from the device channels it holds:
    /// summed when they are accumulated, else the narrowest; unbounded while it holds none.
    /// </summary>
    public class VirtualAnalogData : AnalogData
    {
        private double _ratio = 1.0;

        public double Ratio { get => _ratio; set => Set(ref _ratio, value); }

        public double HardMax => Hard(x => x.Max, Enumerable.Min, double.PositiveInfinity);

        public double HardMin => Hard(x => x.Min, Enumerable.Max, double.NegativeInfinity);

        private double Hard(Func<AnalogData, double> get, Func<IEnumerable<double>, double> narrow, double none)
        {
            var values = Parent == null ? new double[0] : Parent.Where(x => x.Magnitude != null).Select(x => get(x.Magnitude)).ToArray();
            if (values.Length == 0)
                return none;
            return Parent.Union == AnalogDataUnionEnum.Accumulate ? values.Sum() : narrow(values);
        }
    }

    public class SystemOscillator : InfoObject
    {
        private bool _isBase;

        public bool IsBase { get => _isBase; set => Set(ref _isBase, value); }
    }

    /// <summary>
    /// One hardware range of a device channel.
    /// </summary>
    public class AnalogRangeInfo
    {
        public AnalogRangeInfo(bool isDC, double min, double max)
        {
            IsDC = isDC;
            Magnitude = new RangeMagnitude { MinValue = min, MaxValue = max };
        }

        public bool IsDC { get; }
        public RangeMagnitude Magnitude { get; }
    }

    public class RangeMagnitude
    {
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
    }

    public class InfoEventArgs : EventArgs
    {
        public InfoEventArgs(InfoChangeEventEnum changeType, object sender, object newData, IList oldData, string propertyName = null)
        {
            InfoChangeType = changeType;
            Sender = sender;
            NewData = newData;
            OldData = oldData;
            PropertyName = propertyName;
        }

        public InfoChangeEventEnum InfoChangeType { get; }
        public object Sender { get; }
        public object NewData { get; }
        public IList OldData { get; }
        public string PropertyName { get; }
    }

    /// <summary>
    /// A node of the channel tree: a device channel, or a virtual channel holding device
    /// channels, or a group holding virtual channels. Adding an item makes this node its Parent.
    /// </summary>
    public abstract class ChanelNode<TItem, TParent> : InfoObject, IList<TItem>, INotifyCollectionChanged, IDisposable, IChanelNode
        where TItem : class
        where TParent : class
    {
        private readonly ObservableCollection<TItem> _items = new ObservableCollection<TItem>();
        private string _name;
        private TParent _parent;

        protected ChanelNode()
        {
            GUID = Guid.NewGuid();
            _items.CollectionChanged += (s, e) => CollectionChanged?.Invoke(this, e);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public Guid GUID { get; internal set; }
        public int Index { get; internal set; }
        public string Name { get => _name; set => Set(ref _name, value); }
        public Retom ParentRetom { get; internal set; }
        public TParent Parent { get => _parent; internal set => Set(ref _parent, value); }
        public int Count => _items.Count;
        public bool IsReadOnly => false;

        public TItem this[int index]
        {
            get => _items[index];
            set { RemoveAt(index); Insert(index, value); }
        }

        public void Add(TItem item) => Insert(_items.Count, item);

        public void Insert(int index, TItem item)
        {
            _items.Insert(index, item);
            if (item is ChanelNode<TItem, TParent> node)
                node.Parent = this as TParent;
        }

        public bool Remove(TItem item)
        {
            int index = _items.IndexOf(item);
            if (index < 0)
                return false;
            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            var node = _items[index] as ChanelNode<TItem, TParent>;
            _items.RemoveAt(index);
            if (node != null && ReferenceEquals(node.Parent, this))
                node.Parent = null;
        }

        public void Clear()
        {
            foreach (var node in _items.OfType<ChanelNode<TItem, TParent>>().Where(x => ReferenceEquals(x.Parent, this)))
                node.Parent = null;
            _items.Clear();
        }

        public bool Contains(TItem item) => _items.Contains(item);
        public int IndexOf(TItem item) => _items.IndexOf(item);
        public void CopyTo(TItem[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);
        public IEnumerator<TItem> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Releases the items: they leave this node.
        /// </summary>
        public virtual void Dispose() => Clear();

        IChanelNode IChanelNode.ParentNode => Parent as IChanelNode;

        void IChanelNode.Detach() => (Parent as ChanelNode<TItem, TParent>)?.Remove(this as TItem);

        void IChanelNode.AddNode(object item) => Add((TItem)item);
    }

    /// <summary>
    /// What the XML form needs of every node.
    /// </summary>
    internal interface IChanelNode : IEnumerable
    {
        string Name { get; }
        int Index { get; }
        int Count { get; }
        Retom ParentRetom { get; }
        IChanelNode ParentNode { get; }
        void Detach();
        void AddNode(object item);
    }

    /// <summary>
    /// An analog channel (output or input) of the tree; its Magnitude's changes are reported as
    /// its own.
    /// </summary>
    public class AnalogInfo : ChanelNode<IAnalogInfo, AnalogInfo>, IAnalogChannelInfo
    {
        private AnalogChanelIDEnum _chanelType = AnalogChanelIDEnum.Not_Set;
        private SourceTypeEnum _sourceType;
        private bool? _isEnabled = true;
        private AnalogDataUnionEnum _union = AnalogDataUnionEnum.FloatUnion;
        private VirtualTypeEnum _virtualType = VirtualTypeEnum.RetomAnalogChannel;

        protected AnalogInfo(AnalogData magnitude)
        {
            Magnitude = magnitude;
            magnitude.Parent = this;
            magnitude.PropertyChanged += (s, e) => RaisePropertyChanged(e.PropertyName);
        }

        public AnalogChanelIDEnum ChanelType { get => _chanelType; set => Set(ref _chanelType, value); }
        public AnalogChanelIDEnum ChanelTypeDefault { get; internal set; } = AnalogChanelIDEnum.Not_Set;
        public SourceTypeEnum SourceType { get => _sourceType; set => Set(ref _sourceType, value); }
        public bool? IsEnabled { get => _isEnabled; set => Set(ref _isEnabled, value); }
        public AnalogDataUnionEnum Union { get => _union; set => Set(ref _union, value); }
        public VirtualTypeEnum VirtualType { get => _virtualType; set => Set(ref _virtualType, value); }
        public AnalogData Magnitude { get; }
        public IList<IAnalogInfo> Childs => this;
        public IList<SystemOscillator> SystemOscillatorList { get; } = new ObservableCollection<SystemOscillator>();
        public IList<AnalogRangeInfo> RangeList { get; } = new List<AnalogRangeInfo>();
    }

    /// <summary>
    /// Makes device objects of a type.
    /// </summary>
    public static class Retoms
    {
        public static Retom GetRetom(RetomTypeEnum type, int retomSN)
        {
            return new Retom(type) { RetomSN = retomSN };
        }
    }

    /// <summary>
    /// Serial-number ranges of the device types (51 series: 51 below 3000, 52 below 4000, then 54;
    /// 61 series: 61 below 2000, then 62).
    /// </summary>
    public static class RetomTypeExtensions
    {
        public static int GetMinValidSN(this RetomTypeEnum type)
        {
            switch (type)
            {
                case RetomTypeEnum.Retom52: return 3000;
                case RetomTypeEnum.Retom54: return 4000;
                case RetomTypeEnum.Retom62: return 2000;
                default: return 1;
            }
        }

        public static int GetMaxValidSN(this RetomTypeEnum type)
        {
            switch (type)
            {
                case RetomTypeEnum.Retom51: return 2999;
                case RetomTypeEnum.Retom52: return 3999;
                case RetomTypeEnum.Retom61: return 1999;
                default: return 99999;
            }
        }
    }
}
