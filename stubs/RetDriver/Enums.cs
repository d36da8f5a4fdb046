// Stand-in for the RetDriver device driver library of the Retom test devices: the enumerations
// that the callers use. Names and members are those the callers spell; the values are the
// stand-in's own (device types carry their model number, e.g. (int)Retom61850 == 61850).
using System;

namespace RetDriver.Info.Base
{
    /// <summary>
    /// Device type. _51, _61, _71 and _61850 are the first model of each series, so a type
    /// compares below the next series' marker (RetomTypeConverter relies on that order).
    /// </summary>
    public enum RetomTypeEnum
    {
        UNDEFINED = 0,
        None = UNDEFINED,
        Retom26 = 26,
        _51 = 51,
        Retom51 = _51,
        Retom52 = 52,
        Retom54 = 54,
        _61 = 61,
        Retom61 = _61,
        Retom62 = 62,
        _71 = 71,
        Retom71 = _71,
        AzimuthGRCC = 100,
        _61850 = 61850,
        Retom61850 = _61850,
        IEC61850 = _61850,
    }

    public enum ConnectTypeEnum
    {
        USB,
        ETHERNET,
        COM,
    }

    /// <summary>
    /// Kind of a channel. Command stands for every kind where a caller filters channels.
    /// </summary>
    public enum SourceTypeEnum
    {
        None,
        _NONE = None,
        Current,
        Voltage,
        Command,
        Output,
        HIGH,
        LOW,
        GR1,
        GR2,
    }

    public enum AnalogChanelIDEnum
    {
        Not_Set = -1,
        A = 0,
        B = 1,
        C = 2,
        N = 3,
        Dc = 8,
    }

    public enum AnalogDataUnionEnum
    {
        Analog32bitInt,
        Analog32bitFlot,
        FloatUnion,
        Accumulate,
        Equal,
        Subtract,
        EXTERNAL,
        INTERNAL,
        I01S,
        I03S,
        UD,
    }

    public enum DigitalIOTypeEnum
    {
        Output,
        SOE,
        EXTERNAL_RELAY,
    }

    public enum DigitalOutputTriggerEnum
    {
        None,
        Control,
        Blocking,
        Alarm,
    }

    public enum InputTriggerEnum
    {
        None,
        Off,
    }

    public enum VirtualTypeEnum
    {
        RetomAnalogChannel,
        ExtractieEvent,
    }

    /// <summary>
    /// Kind of an Info change. The first five are categories; the collection events carry no
    /// category, while the item events carry the category of their item.
    /// </summary>
    [Flags]
    public enum InfoChangeEventEnum
    {
        None = 0,
        NONE = None,
        Retom = 0x1,
        AnalogInput = 0x2,
        AnalogOutput = 0x4,
        DigitalInput = 0x8,
        DigitalOutput = 0x10,
        EventRetomInfoRetomsCollectionChanged = 0x20,
        WorkingRetoms = EventRetomInfoRetomsCollectionChanged,
        EventRetomInfoAnalogOutputChanelsCollectionChanged = 0x40,
        EventRetomInfoAnalogInputChanelsCollectionChanged = 0x80,
        EventRetomInfoDigitalInputsCollectionChanged = 0x100,
        EventRetomInfoDigitalOutputsCollectionChanged = 0x200,
        EventRetomInfoRetomsCollectionItemChanged = 0x400 | Retom,
        AnalogOutputChanged = 0x800 | AnalogOutput,
        UpdateProtectionMmsLogics = 0x1000,
    }

    [Flags]
    public enum AnalogChanelStatusEnum
    {
        Normal = 0x1,
        Fault = 0x2,
        IsFault = Fault,
        Overload = 0x4,
        IsOverload = Overload,
        Overheat = 0x8,
        ExternVoltage = 0x10,
        Shutdown = 0x20,
        RangeOver = 0x40,
        IsRun = 0x80,
        IsActive = 0x100,
        IsControl = 0x200,
        IsSubstitution = 0x400,
        IsSourceDisconnect = 0x800,
        IsInfoMissing = 0x1000,
        IsSourceMissing = 0x2000,
    }

    [Flags]
    public enum RetomChanelStatusEnum
    {
        Fault = 0x1,
        Overload = 0x2,
        Overheat = 0x4,
        ExternVoltage = 0x8,
        Shutdown = 0x10,
        RangeOver = 0x20,
    }
}

namespace RetDriver.Info.Enums
{
    /// <summary>
    /// How a device's physical current or voltage outputs are laid out as virtual channels
    /// (see RetomAnalogGroupingExtension). None leaves the layout to the user.
    /// </summary>
    public enum DefaultVirtualOutputConfigEnum
    {
        None,
        NoAction,
        CUSTOM,
        SIX_I,
        SIX_I_MAIN,
        SIX_I_RESERVE,
        TransferTrip,
    }

    public enum RetomSyncRunningModeEnum
    {
        Invalid,
        OperateMode,
        EthernetSyncWaitAnswer,
    }

    [Flags]
    public enum RetomAddonsEnum
    {
        None = 0,
        DigitalExpansion = 0x1,
        LapFault = 0x2,
        SD = 0x4,
    }
}

namespace RetDriver.Info.Find
{
    /// <summary>
    /// State of a device as the finder sees it; also the type of ICommunication.NET_RetomFindStatus.
    /// The NET_RETOMFIND_STATUS_* values equal those of RetomFindStatus, so one casts to the other.
    /// </summary>
    public enum RetomStatusEnum
    {
        Unknown,
        Progress,
        Finded,
        PingFailed,
        Busy,
        DueToBlockedPorts,
        NetAddressAnotherSubnet,
        NetAddressCompare,
        NetMaskCompare,
        NetNotParametr,
        NetWaiting,
        NET_RETOMFIND_STATUS_RETOM_NOT_FOUND = 100,
        NET_RETOMFIND_STATUS_UNKNOWN = 101,
        NET_RETOMFIND_STATUS_DUBLICATE_IP = 102,
    }

    /// <summary>
    /// Raw result codes of the network search.
    /// </summary>
    public enum RetomFindStatus
    {
        NET_RETOMFIND_STATUS_RETOM_NOT_FOUND = 100,
        NET_RETOMFIND_STATUS_UNKNOWN = 101,
        NET_RETOMFIND_STATUS_DUBLICATE_IP = 102,
    }
}

namespace RetDriver.Driver
{
    /// <summary>
    /// Signal of Info.RetomEvent.
    /// </summary>
    public enum RetomStatusEnum
    {
        Connected,
        Disconnected,
        PowerOn,
        PowerOff,
        ConnectOK,
        ConnectError,
        Test_Complite,
        AddWatchDogEvent,
        RemoveWatchDogCommandEvent,
        RemoveWatchDogCommandTimeOutEvent,
        AutoReset,
        AutoResetCompleted,
    }
}

namespace RetDriver.Server
{
    public enum DriverCommandsEnum
    {
        eDC_NONE,
        PowerOn,
        RANGE_SET,
        CALIBRATION,
        START_TEST,
        STOP_TEST,
        STOP,
        NODE_RESET,
        FACTORY_SHUTDOWN,
        AUTO_RESET,
    }
}

namespace RetDriver.Info.Psinc
{
    /// <summary>
    /// Slot of the TM-9 module a device reports; the default (0) means none reported.
    /// </summary>
    public enum TM_9States
    {
        TM_9_SlotRetom30Num0 = 1,
        TM_9_SlotRetom35Num2 = 2,
    }

    public static class RetomReportPSINC
    {
        public static class Common
        {
            public static bool EnableNewIndexing { get; set; }
        }
    }
}
