// Stand-in for the RetDriver device driver library of the Retom test devices: the MMS report
// records of IEC 61850 devices and the driver's strings.
using System;
using System.Globalization;
using CalvaZa.NotifyPropertyChanged;
using RetDriver.Info.Base;

namespace RetDriver.Info.Mms
{
    public class MmsLogic
    {
        public MmsReportManager MmsReportManager { get; } = new MmsReportManager();
    }

    public class MmsReportManager
    {
        /// <summary>When set, MMS faults are not shown to the user.</summary>
        public bool MuteMmsFaults { get; set; }
        /// <summary>The report variables of the configuration, kept in its XML.</summary>
        public ObservableCollectionEx<MmsReportVariablePathManagerRecord> Records { get; } = new ObservableCollectionEx<MmsReportVariablePathManagerRecord>();
    }

    /// <summary>
    /// One report variable: device address, report control block and variable. The path is read
    /// as "IP|RCB|Variable" when it has that form, and follows the three as they are edited.
    /// </summary>
    public class MmsReportVariablePathManagerRecord : InfoObject
    {
        private string _ip, _rcb, _variable;

        public MmsReportVariablePathManagerRecord(object path, bool isEnabled)
        {
            IsEnabled = isEnabled;
            var parts = path?.ToString().Split('|');
            if (parts != null && parts.Length == 3)
            {
                _ip = parts[0];
                _rcb = parts[1];
                _variable = parts[2];
            }
            else
                _variable = path?.ToString();
        }

        public object Path => _ip == null && _rcb == null ? _variable : _ip + "|" + _rcb + "|" + _variable;
        public bool IsEnabled { get; }
        public string IP { get => _ip; set => Set(ref _ip, value); }
        public string RCB { get => _rcb; set => Set(ref _rcb, value); }
        public string Variable { get => _variable; set => Set(ref _variable, value); }
    }

    public class MmsStateEventArgs : EventArgs
    {
    }

    public class MmsFaultEventArgs : EventArgs
    {
        public string Exception { get; set; }
    }
}

namespace RetDriver.Resources
{
    public interface ILanguageResource
    {
        string Logging_Driver_Fault_Power_RedButton { get; }
        string Logging_Driver_Fault_Power_AuxDC { get; }
        string Logging_Driver_Fault_Power_AuxDC_ShC { get; }
        string Logging_Driver_Fault_Power_Overheat { get; }
        string Logging_Driver_Fault_Power_Shutdown { get; }
        string Logging_Driver_Fault_Power_Over14A { get; }
        string Logging_Driver_Fault_Power_Over20A { get; }
        string Logging_Driver_Fault_Connect_TimeOut { get; }
        string Logging_Driver_Fault_Channel_Overload { get; }
        string Logging_Driver_Fault_Channel_Overheat { get; }
        string Logging_Driver_Fault_Channel_ExternVoltage { get; }
        string Logging_Driver_Fault_Channel_Shutdown { get; }
        string Logging_Driver_Fault_Channel_RangeOver { get; }
        string Logging_Driver_Fault_Unknown { get; }
    }

    /// <summary>
    /// The driver's texts; the stand-in has them in English only. {0} is the device name, {1} its
    /// serial number, {2} the channel names.
    /// </summary>
    public class LanguageResource : ILanguageResource
    {
        private static readonly LanguageResource Instance = new LanguageResource();

        public static ILanguageResource GetResource(CultureInfo culture = null) => Instance;

        public static string GetNameByType(ILanguageResource resource, RetomTypeEnum type)
        {
            switch (type)
            {
                case RetomTypeEnum.UNDEFINED: return "Unknown device";
                case RetomTypeEnum.IEC61850: return "RETOM-61850";
                case RetomTypeEnum.AzimuthGRCC: return "Azimuth GRCC";
                default: return "RETOM-" + (int)type;
            }
        }

        public static string GetSerialNumberByType(ILanguageResource resource, RetomTypeEnum type, int retomSN) =>
            retomSN > 0 ? "No. " + retomSN : "";

        public string Logging_Driver_Fault_Power_RedButton => "{0} {1}: the emergency button is pressed.";
        public string Logging_Driver_Fault_Power_AuxDC => "{0} {1}: Aux DC output fault.";
        public string Logging_Driver_Fault_Power_AuxDC_ShC => "{0} {1}: Aux DC output short circuit.";
        public string Logging_Driver_Fault_Power_Overheat => "{0} {1}: power supply overheat.";
        public string Logging_Driver_Fault_Power_Shutdown => "{0} {1}: power supply shutdown.";
        public string Logging_Driver_Fault_Power_Over14A => "{0} {1}: output current above 14 A.";
        public string Logging_Driver_Fault_Power_Over20A => "{0} {1}: output current above 20 A.";
        public string Logging_Driver_Fault_Connect_TimeOut => "{0} {1}: the device does not answer.";
        public string Logging_Driver_Fault_Channel_Overload => "{0} {1}: overload of channels {2}.";
        public string Logging_Driver_Fault_Channel_Overheat => "{0} {1}: overheat of channels {2}.";
        public string Logging_Driver_Fault_Channel_ExternVoltage => "{0} {1}: external voltage on channels {2}.";
        public string Logging_Driver_Fault_Channel_Shutdown => "{0} {1}: channels {2} are shut down.";
        public string Logging_Driver_Fault_Channel_RangeOver => "{0} {1}: channels {2} are out of range.";
        public string Logging_Driver_Fault_Unknown => "{0} {1}: unknown fault.";
    }
}
