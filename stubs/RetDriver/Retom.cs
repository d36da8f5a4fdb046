// Stand-in for the RetDriver device driver library of the Retom test devices: the device object,
// its communication settings and the working-device collection.
// Channel layout of the stand-in (the same for every type but IEC61850, which has no channels):
// current outputs I1..I6 (0..15 A, AC and DC), voltage outputs U1..U4 (0..300 V, AC and DC),
// analog inputs AIN1..AIN2 (0..300 V), binary inputs BI1..BI8, binary outputs BO1..BO4 and one
// Aux DC output (0..300 V DC).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using CalvaZa.NotifyPropertyChanged;
using RetDriver.Driver.Core;
using RetDriver.Info.Base;
using RetDriver.Info.Enums;
using RetDriver.Info.Extensions;
using RetDriver.Info.Find;
using RetDriver.Info.Psinc;

namespace RetDriver.Info
{
    public class Retom : InfoObject
    {
        private RetomTypeEnum _type;
        private int _retomSN = -1;
        private DefaultVirtualOutputConfigEnum _currentOutputsGrouping;
        private DefaultVirtualOutputConfigEnum _voltageOutputsGrouping;
        private RetomAddonsEnum _addons;
        private double _oscilloscopeTime;
        private RetomChanelStatusEnum _retomChanelStatus;

        public Retom(RetomTypeEnum type) : this(type, Guid.NewGuid()) { }

        /// <summary>
        /// An empty GUID is replaced by a new one, so every device object has its own identity.
        /// </summary>
        public Retom(RetomTypeEnum type, Guid guid)
        {
            GUID = guid == Guid.Empty ? Guid.NewGuid() : guid;
            Communication = new ViewModel.Communication();
            Driver = new RetomDriver(this);
            Type = type;
            _currentOutputsGrouping = this.GetDefaultCurrentGroup();
            _voltageOutputsGrouping = this.GetDefaultVoltageGroup();
        }

        public event EventHandler<RetomADCEventArgs> RetomADCEvent;
        public event EventHandler RetomAnalogOutputsActiveItemsChanged;
        public event EventHandler RetomDigitalInputsActiveItemsChanged;

        public Guid GUID { get; internal set; }

        /// <summary>
        /// Setting the type rebuilds the device channels for it.
        /// </summary>
        public RetomTypeEnum Type
        {
            get => _type;
            set
            {
                _type = value;
                BuildChanels();
                RaisePropertyChanged(nameof(Type));
            }
        }

        public int RetomSN { get => _retomSN; set => Set(ref _retomSN, value); }
        public ICommunication Communication { get; }
        public RetomDriver Driver { get; }
        /// <summary>The info whose working device this is.</summary>
        public IInfo RetomInfo { get; internal set; }
        public DefaultVirtualOutputConfigEnum CurrentOutputsGrouping { get => _currentOutputsGrouping; set => Set(ref _currentOutputsGrouping, value); }
        public DefaultVirtualOutputConfigEnum VoltageOutputsGrouping { get => _voltageOutputsGrouping; set => Set(ref _voltageOutputsGrouping, value); }
        public RetomAddonsEnum Addons { get => _addons; set => Set(ref _addons, value); }
        public double OscilloscopeTime { get => _oscilloscopeTime; set => Set(ref _oscilloscopeTime, value); }
        public RetomChanelStatusEnum RetomChanelStatus { get => _retomChanelStatus; set => Set(ref _retomChanelStatus, value); }

        public bool IsConnected => Driver.IsConnected;
        public bool IsPowerOn => Driver.IsPowerOn;
        /// <summary>True once a driver instance was opened for the device.</summary>
        public bool IsDriver => Driver.IsCreated;
        public bool IsAssociated => Communication.IsAssociated == true;
        /// <summary>Set while the device is powered.</summary>
        public ManualResetEvent PowerOnEvent { get; } = new ManualResetEvent(false);
        public Version FirmwareVersion => Driver.FirmwareVersion;
        public Version RequiredVersion => RetomDriver.RequiredFirmware;
        public bool HasNativeCustomAnalogChannelsSupport => Type == RetomTypeEnum.IEC61850;
        public bool CanTimeSynchronization => Type == RetomTypeEnum.Retom26 || Type == RetomTypeEnum.AzimuthGRCC;

        public ObservableCollectionEx<AnalogOutputInfo> RetomAnalogOutputChanels { get; } = new ObservableCollectionEx<AnalogOutputInfo>();
        public ObservableCollectionEx<AnalogInputInfo> RetomAnalogInputChanels { get; } = new ObservableCollectionEx<AnalogInputInfo>();
        public ObservableCollectionEx<DigitalInputInfo> RetomDigitalInputs { get; } = new ObservableCollectionEx<DigitalInputInfo>();
        public ObservableCollectionEx<DigitalOutputInfo> RetomDigitalOutputs { get; } = new ObservableCollectionEx<DigitalOutputInfo>();
        public ObservableCollectionEx<AnalogOutputInfo> RetomAuxDCChanels { get; } = new ObservableCollectionEx<AnalogOutputInfo>();
        /// <summary>The generators of the analog outputs, one per output.</summary>
        public IList<SystemOscillator> SystemOscillatorList { get; } = new List<SystemOscillator>();

        public int GetMinValidSN() => Type.GetMinValidSN();

        public bool IsValidSN(int retomSN) => retomSN >= Type.GetMinValidSN() && retomSN <= Type.GetMaxValidSN();

        /// <summary>
        /// Called after the device was connected or disconnected; refreshes its state bindings.
        /// </summary>
        public void OnConnect()
        {
            RaisePropertyChanged(nameof(IsConnected));
            RaisePropertyChanged(nameof(IsPowerOn));
        }

        public void OnDisconnect() => OnConnect();

        /// <summary>
        /// The stand-in has no IEC 61850 settings window, so there is nothing to close.
        /// </summary>
        public void Close61850SettingsWindow() { }

        /// <summary>
        /// The stand-in keeps no IEC 61850 settings apart from the model, so nothing is pending.
        /// </summary>
        public void Update61850Settings() { }

        public override string ToString() => Resources.LanguageResource.GetNameByType(null, Type) + " " + RetomSN;

        private void BuildChanels()
        {
            RetomAnalogOutputChanels.Clear();
            RetomAnalogInputChanels.Clear();
            RetomDigitalInputs.Clear();
            RetomDigitalOutputs.Clear();
            RetomAuxDCChanels.Clear();
            SystemOscillatorList.Clear();
            if (Type == RetomTypeEnum.IEC61850)
                return;
            var phases = new[] { AnalogChanelIDEnum.A, AnalogChanelIDEnum.B, AnalogChanelIDEnum.C, AnalogChanelIDEnum.N };
            for (int i = 0; i < 10; i++)
            {
                bool current = i < 6;
                var chanel = Output(current ? "I" + (i + 1) : "U" + (i - 5), i, current ? SourceTypeEnum.Current : SourceTypeEnum.Voltage, current ? 15 : 300, true);
                chanel.ChanelType = chanel.ChanelTypeDefault = phases[current ? i % 3 : i - 6];
                chanel.SystemOscillator = new SystemOscillator { IsBase = i == 0 };
                SystemOscillatorList.Add(chanel.SystemOscillator);
                RetomAnalogOutputChanels.Add(chanel);
            }
            for (int i = 0; i < 2; i++)
            {
                var chanel = new AnalogInputInfo { Name = "AIN" + (i + 1), Index = i, SourceType = SourceTypeEnum.HIGH, ParentRetom = this };
                Range(chanel, 300, true);
                RetomAnalogInputChanels.Add(chanel);
            }
            for (int i = 0; i < 8; i++)
                RetomDigitalInputs.Add(new DigitalInputInfo { Name = "BI" + (i + 1), Index = i, ChanelType = DigitalIOTypeEnum.SOE, ParentRetom = this });
            for (int i = 0; i < 4; i++)
                RetomDigitalOutputs.Add(new DigitalOutputInfo { Name = "BO" + (i + 1), Index = i, ChanelType = DigitalIOTypeEnum.Output, ParentRetom = this });
            var auxDC = Output("AuxDC", 0, SourceTypeEnum.Voltage, 300, false);
            auxDC.ChanelType = auxDC.ChanelTypeDefault = AnalogChanelIDEnum.Dc;
            auxDC.IsEnabled = false;
            RetomAuxDCChanels.Add(auxDC);
            foreach (var chanel in RetomAnalogOutputChanels)
                chanel.PropertyChanged += (s, e) => { if (IsActiveChange(e)) RetomAnalogOutputsActiveItemsChanged?.Invoke(this, EventArgs.Empty); };
            foreach (var chanel in RetomDigitalInputs)
                chanel.PropertyChanged += (s, e) => { if (IsActiveChange(e)) RetomDigitalInputsActiveItemsChanged?.Invoke(this, EventArgs.Empty); };
        }

        /// <summary>
        /// A channel became active or inactive: enabled or disabled, or moved into or out of a
        /// virtual channel.
        /// </summary>
        private static bool IsActiveChange(System.ComponentModel.PropertyChangedEventArgs e) => e.PropertyName == "IsEnabled" || e.PropertyName == "Parent";

        private AnalogOutputInfo Output(string name, int index, SourceTypeEnum source, double max, bool ac)
        {
            var chanel = new AnalogOutputInfo { Name = name, Index = index, SourceType = source, ParentRetom = this };
            Range(chanel, max, ac);
            return chanel;
        }

        private static void Range(AnalogInfo chanel, double max, bool ac)
        {
            if (ac)
                chanel.RangeList.Add(new AnalogRangeInfo(false, 0, max));
            chanel.RangeList.Add(new AnalogRangeInfo(true, 0, max));
            chanel.Magnitude.Max = max;
        }
    }

    public class RetomCollection : ObservableCollectionEx<Retom>
    {
        /// <summary>
        /// Removes the given devices; the argument may be this collection itself.
        /// </summary>
        public void RemoveRange(IEnumerable<Retom> retoms)
        {
            foreach (var retom in retoms.ToList())
                Remove(retom);
        }
    }
}

namespace RetDriver.Info.ViewModel
{
    /// <summary>
    /// How a device is reached and what the finder last learned of it.
    /// </summary>
    public class Communication : InfoObject, ICommunication
    {
        private ConnectTypeEnum _connectionType = ConnectTypeEnum.ETHERNET;
        private IPAddress _ipAddress, _netmask, _gateway;
        private string _retomMac, _associatedMac, _bufferData, _usbIdentify;
        private RetomStatusEnum _findStatus = RetomStatusEnum.Unknown;
        private IPStatus _ipStatus = IPStatus.Unknown;
        private bool? _isAssociated;
        private bool _isBusy;
        private Version _fwVersion;
        private TM_9States _tm9;

        public ConnectTypeEnum ConnectionType { get => _connectionType; set => Set(ref _connectionType, value); }
        public IPAddress NET_IPAddress { get => _ipAddress; set => Set(ref _ipAddress, value); }
        public IPAddress NET_Netmask { get => _netmask; set => Set(ref _netmask, value); }
        public IPAddress NET_IPGateway { get => _gateway; set => Set(ref _gateway, value); }
        public string NET_RETOM_MAC { get => _retomMac; set => Set(ref _retomMac, value); }
        public string NET_Associated_MAC { get => _associatedMac; set => Set(ref _associatedMac, value); }
        public RetomStatusEnum NET_RetomFindStatus { get => _findStatus; set => Set(ref _findStatus, value); }
        public IPStatus NET_IPStatus { get => _ipStatus; set => Set(ref _ipStatus, value); }
        public bool? IsAssociated { get => _isAssociated; set => Set(ref _isAssociated, value); }
        public bool IsBusy { get => _isBusy; set => Set(ref _isBusy, value); }
        public string BufferData { get => _bufferData; set => Set(ref _bufferData, value); }
        public Version FWVersion { get => _fwVersion; set => Set(ref _fwVersion, value); }
        public string USB_Identify { get => _usbIdentify; set => Set(ref _usbIdentify, value); }
        public TM_9States TM_9 { get => _tm9; set => Set(ref _tm9, value); }

        public void CopyFrom(ICommunication other)
        {
            ConnectionType = other.ConnectionType;
            NET_IPAddress = other.NET_IPAddress;
            NET_Netmask = other.NET_Netmask;
            NET_IPGateway = other.NET_IPGateway;
            NET_RETOM_MAC = other.NET_RETOM_MAC;
            NET_Associated_MAC = other.NET_Associated_MAC;
            NET_RetomFindStatus = other.NET_RetomFindStatus;
            NET_IPStatus = other.NET_IPStatus;
            IsAssociated = other.IsAssociated;
            IsBusy = other.IsBusy;
            BufferData = other.BufferData;
            FWVersion = other.FWVersion;
            USB_Identify = other.USB_Identify;
            TM_9 = other.TM_9;
        }
    }
}
