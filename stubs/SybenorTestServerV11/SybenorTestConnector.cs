// Stand-in for the SybenorTestServerV11 COM test server (the types the device model calls). There
// is no COM server and no hardware here: the connector is a plain class that simulates one Sybenor
// device. It keeps the state that the requests set (found, connected, control output, settings)
// and answers from it through the server's events; it makes up no measurements.
// The device is found only on the port that this machine's setting names: the environment
// variable SYBENOR_TEST_DEVICE holds a COM port ("COM3") or, for Ethernet, "<IP>:<TCP port>".
// SYBENOR_TEST_ANALOGS may name the device's analog inputs (separated by ';'); they read "0".
using System;
using System.Collections.Generic;
using System.Linq;

namespace SybenorTestServerV11
{
    public enum DeviceStatusEnum { Disconnected, Found, Activating, Connected }

    public enum RequestStateEnum { RequestReady, RequestInProcess }

    public enum InternalProcessEnum
    {
        ProcessReady, Connecting, Disconnecting, Finding, ReadingCheckPoint, ReadingSetting,
        ReadingTestMode, WritingCheckPoint, WritingSetting
    }

    public enum InternalResultEnum { NoResult, OkResult, ErrorResult }

    public enum TagTypeEnum { StringTag }

    public struct FindInfo
    {
        public string ComPort;
        public uint BaudRate;
        public ushort BeginAddress;
        public ushort EndAddress;
        /// <summary>0 = serial link, any other value (-32768 from automation) = Ethernet</summary>
        public short Ethernet;
        public string IP;
        public int Port;
    }

    public struct TagInfo
    {
        public string Section;
        public string Name;
        public string ValueAsString;
        public TagTypeEnum TagType;
        public int TagIndex;
    }

    public class DeviceInfo
    {
        public string ComPort = "";
        public uint BaudRate;
        public ushort Address;
        public string DeviceType = "";
        public string Version = "";
        public string ProtectionType = "";
        public ushort Number;
        public ushort Series;
        public uint ID;
        public double CreationDateTime;
        public string IP = "";
        public int Port;
        public short Ethernet;
    }

    public class ProgressInfo
    {
        public string Message = "";
        public byte Percent;
    }

    public class ErrorInfo
    {
        public byte Category;
        public int Code;
        public string Source = "";
        public string ShortDescription = "";
        public string WideDescription = "";
    }

    public interface ISybenorAnalogTagContainer
    {
        uint AnalogCount { get; }
        void AnalogItem(int index, out TagInfo tag);
    }

    public class DeviceState
    {
        public DeviceInfo Device { get; } = new DeviceInfo();
        public DeviceStatusEnum Status { get; internal set; }
        public RequestStateEnum Request { get; internal set; }
        public InternalProcessEnum Process { get; internal set; }
        public InternalResultEnum Result { get; internal set; }
        public ProgressInfo Progress { get; } = new ProgressInfo();
        public ErrorInfo Error { get; } = new ErrorInfo();
        public uint CheckPointKey { get; internal set; }
        public string CheckPointValue { get; internal set; } = "";
        public ISybenorAnalogTagContainer AnalogValues { get; internal set; }
    }

    internal class AnalogTagContainer : ISybenorAnalogTagContainer
    {
        private readonly List<TagInfo> _tags;

        public AnalogTagContainer(List<TagInfo> tags) { _tags = tags; }

        public uint AnalogCount => (uint)_tags.Count;

        public void AnalogItem(int index, out TagInfo tag) { tag = _tags[index]; }
    }

    /// <summary>
    /// The server's connector. Each request runs at once and raises its events before it returns.
    /// </summary>
    public class SybenorTestConnector
    {
        private const string _deviceSetting = "SYBENOR_TEST_DEVICE";
        private const string _analogsSetting = "SYBENOR_TEST_ANALOGS";
        private const string _source = "SybenorTestServer";

        private readonly Dictionary<string, string> _settings = new Dictionary<string, string>();
        private readonly List<TagInfo> _settingsToWrite = new List<TagInfo>();

        public event Action Connected;
        public event Action Disconnected;
        public event Action ErrorEvent;
        public event Action FindStarted;
        public event Action FindEnded;
        public event Action Found;
        public event Action CheckPointRead;
        public event Action CheckPointWritten;
        public event Action SettingsRead;
        public event Action SettingsWritten;
        public event Action ProgressDone;
        public event Action ActivationStarted;
        public event Action ActivationEnded;
        public event Action AnalogValuesRead;

        /// <summary>
        /// The state of the simulated device; null until Load and after Unload
        /// </summary>
        public DeviceState DeviceState { get; private set; }

        public bool Load()
        {
            if (DeviceState == null)
                DeviceState = new DeviceState();
            return true;
        }

        public bool Unload()
        {
            DeviceState = null;
            return true;
        }

        public bool BeginFind(FindInfo info)
        {
            if (!_Begin(InternalProcessEnum.Finding, false))
                return false;
            FindStarted?.Invoke();

            var device = DeviceState.Device;
            var setting = Environment.GetEnvironmentVariable(_deviceSetting) ?? "";
            var port = info.Ethernet != 0 ? info.IP + ":" + info.Port : (info.ComPort ?? "").Replace(@"\\.\", "");
            if (setting.Length == 0 || !string.Equals(setting.Trim(), port, StringComparison.OrdinalIgnoreCase)
                || info.BeginAddress > info.EndAddress)
            {
                DeviceState.Status = DeviceStatusEnum.Disconnected;
                _End(InternalResultEnum.NoResult, FindEnded);
                return true;
            }

            device.ComPort = info.ComPort;
            device.BaudRate = info.BaudRate;
            device.Address = info.BeginAddress;
            device.Ethernet = info.Ethernet;
            device.IP = info.IP;
            device.Port = info.Port;
            DeviceState.Status = DeviceStatusEnum.Found;
            Found?.Invoke();
            _End(InternalResultEnum.OkResult, FindEnded);
            return true;
        }

        public bool StopFind()
        {
            return DeviceState != null;
        }

        public bool ConnectFoundDevice()
        {
            if (!_Begin(InternalProcessEnum.Connecting, false))
                return false;
            if (DeviceState.Status != DeviceStatusEnum.Found)
                return _Fail("Устройство не найдено");

            DeviceState.Status = DeviceStatusEnum.Activating;
            ActivationStarted?.Invoke();
            ActivationEnded?.Invoke();
            DeviceState.Status = DeviceStatusEnum.Connected;
            _End(InternalResultEnum.OkResult, Connected);
            return true;
        }

        public bool ReadCheckPoint()
        {
            if (!_Begin(InternalProcessEnum.ReadingCheckPoint, true))
                return false;
            _End(InternalResultEnum.OkResult, CheckPointRead);
            return true;
        }

        public bool WriteCheckPointKey(uint key)
        {
            if (!_Begin(InternalProcessEnum.WritingCheckPoint, true))
                return false;
            DeviceState.CheckPointKey = key;
            _End(InternalResultEnum.OkResult, CheckPointWritten);
            return true;
        }

        public bool WriteCheckPointValue(string value)
        {
            if (!_Begin(InternalProcessEnum.WritingCheckPoint, true))
                return false;
            DeviceState.CheckPointValue = value;
            _End(InternalResultEnum.OkResult, CheckPointWritten);
            return true;
        }

        public bool ReadSettings()
        {
            if (!_Begin(InternalProcessEnum.ReadingSetting, true))
                return false;
            _End(InternalResultEnum.OkResult, SettingsRead);
            return true;
        }

        public void PrepareSettingWrite()
        {
            _settingsToWrite.Clear();
        }

        public void AddSettingToWrite(TagInfo tag)
        {
            _settingsToWrite.Add(tag);
        }

        public bool CanWriteSetting()
        {
            return DeviceState?.Status == DeviceStatusEnum.Connected && _settingsToWrite.Count > 0;
        }

        public bool WriteSettings()
        {
            if (!_Begin(InternalProcessEnum.WritingSetting, true))
                return false;
            foreach (var tag in _settingsToWrite)
                _settings[tag.Section + "@" + tag.Name] = tag.ValueAsString;
            _settingsToWrite.Clear();
            _End(InternalResultEnum.OkResult, SettingsWritten);
            return true;
        }

        public bool ReadAnalogValues()
        {
            if (!_Begin(InternalProcessEnum.ProcessReady, true))
                return false;
            var names = (Environment.GetEnvironmentVariable(_analogsSetting) ?? "")
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            DeviceState.AnalogValues = new AnalogTagContainer(names.Select((name, i) => new TagInfo
            {
                Section = "", Name = name, ValueAsString = "0", TagType = TagTypeEnum.StringTag, TagIndex = i
            }).ToList());
            _End(InternalResultEnum.OkResult, AnalogValuesRead);
            return true;
        }

        public bool Disconnect()
        {
            if (!_Begin(InternalProcessEnum.Disconnecting, true))
                return false;
            DeviceState.Status = DeviceStatusEnum.Disconnected;
            _End(InternalResultEnum.OkResult, Disconnected);
            return true;
        }

        /// <summary>
        /// Starts a request: refused while the driver is not loaded or another request runs; a
        /// request that needs the device fails with ErrorEvent unless it is connected.
        /// </summary>
        private bool _Begin(InternalProcessEnum process, bool needsConnection)
        {
            if (DeviceState == null || DeviceState.Request == RequestStateEnum.RequestInProcess)
                return false;
            DeviceState.Request = RequestStateEnum.RequestInProcess;
            DeviceState.Process = process;
            DeviceState.Result = InternalResultEnum.NoResult;
            if (needsConnection && DeviceState.Status != DeviceStatusEnum.Connected)
                return _Fail("Устройство не подключено");
            return true;
        }

        private void _End(InternalResultEnum result, Action answer)
        {
            DeviceState.Request = RequestStateEnum.RequestReady;
            DeviceState.Process = InternalProcessEnum.ProcessReady;
            DeviceState.Result = result;
            answer?.Invoke();
            ProgressDone?.Invoke();
        }

        private bool _Fail(string description)
        {
            DeviceState.Error.Source = _source;
            DeviceState.Error.ShortDescription = description;
            DeviceState.Error.WideDescription = description;
            _End(InternalResultEnum.ErrorResult, ErrorEvent);
            return false;
        }
    }
}
