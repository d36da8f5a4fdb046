// Stand-in for the interop types of the native Sybenor device library daSystem.dll (entry point,
// device, tags, requests and the callback interfaces), in the namespace the device model imports.
// There is no native library and no hardware here: SybenorDeviceAccessPoint hands out a simulated
// device that keeps the state the calls set (found, connected, control output) and answers through
// the callbacks at once. It is found only on the COM port that this machine's setting names: the
// environment variable SYBENOR_TEST_DEVICE (e.g. "COM3").
using System;

namespace CalvaZa.Module
{
    public struct TSYSAlert
    {
        public byte Category;
        public int Code;
        public string Source;
        public string ShortDescription;
        public string WideDescription;
    }

    public struct TDADeviceID
    {
        public uint ID;
        public ushort Series;
        public ushort Number;
    }

    public struct TDADeviceInfo
    {
        public ushort Address;
        public double CreationDateTime;
        public string DeviceType;
        public string Version;
        public string ProtectionType;
        public TDADeviceID ID;
    }

    public interface ISYSCallbackConnector
    {
        void AssignCallback(object sink);
    }

    public interface IDAEntryPointEvents
    {
        void OnAlert(ref TSYSAlert alert);
        void OnEndFind();
        void OnFind(ref TDADeviceInfo deviceInfo);
        void OnFindStatus(string caption);
        void OnProgressFind(byte percentDone);
    }

    public interface IDADeviceEvents
    {
        void OnActivationStatus(string caption);
        void OnBeginActivation();
        void OnChangeActiveTagGroup();
        void OnEndActivation();
        void OnProgressActivation(byte percentDone);
        void OnStatus();
    }

    public interface IHSRequestEvents
    {
        void OnEndHandling(object sender);
        void OnProgressHandling(object sender, byte percentDone);
    }

    public interface IHSRequest
    {
        void AssignEvents(object sink);
    }

    public interface IHSTag
    {
        void Update(bool immediate, out IHSRequest request);
        void ApplyChanges(out IHSRequest request);
    }

    public interface IHSMapTag
    {
        uint ActiveKey();
        void ActiveValue(out string value);
        void SetNewActiveKey(uint key);
        void SetNewActiveValue(string value);
    }

    public interface IHSTagList
    {
    }

    public interface IDAEntryPoint6
    {
        void BeginFind(string port, uint baudRate, ushort beginAddress, ushort endAddress);
        void StopFind();
        void SetConfigDir(string configDir);
        void Device(out IDADevice device);
    }

    public interface IDADevice
    {
        void Status(out byte status);
        void CheckPoint(out IHSTag tag);
        void TestingMode(out IHSTag tag);
        void Connect(string port, uint baudRate, ref TDADeviceInfo deviceInfo);
        bool Disconnect();
    }

    public static class SybenorDeviceAccessPoint
    {
        /// <summary>
        /// Object type 2 is the entry point; any other type gives null and E_FAIL.
        /// </summary>
        public static uint CreateSystemObjectMain(byte objType, out IDAEntryPoint6 entryObj)
        {
            entryObj = objType == 2 ? new SimulatedEntryPoint() : null;
            return entryObj == null ? 0x80004005 : 0;
        }

        internal static bool IsSimulatedPort(string port)
        {
            var setting = Environment.GetEnvironmentVariable("SYBENOR_TEST_DEVICE") ?? "";
            return setting.Length > 0 && string.Equals(setting.Trim(), (port ?? "").Replace(@"\\.\", ""),
                StringComparison.OrdinalIgnoreCase);
        }
    }

    internal class SimulatedEntryPoint : IDAEntryPoint6, ISYSCallbackConnector
    {
        private readonly SimulatedDevice _device = new SimulatedDevice();
        private IDAEntryPointEvents _sink;

        public void AssignCallback(object sink) { _sink = sink as IDAEntryPointEvents; }

        public void SetConfigDir(string configDir) { }

        public void Device(out IDADevice device) { device = _device; }

        public void BeginFind(string port, uint baudRate, ushort beginAddress, ushort endAddress)
        {
            if (SybenorDeviceAccessPoint.IsSimulatedPort(port) && beginAddress <= endAddress)
            {
                var info = new TDADeviceInfo { Address = beginAddress, DeviceType = "", Version = "", ProtectionType = "" };
                _sink?.OnFind(ref info);
            }
            _sink?.OnEndFind();
        }

        public void StopFind() { }
    }

    internal class SimulatedDevice : IDADevice, ISYSCallbackConnector
    {
        private readonly SimulatedMapTag _checkPoint = new SimulatedMapTag();
        private readonly SimulatedMapTag _testingMode = new SimulatedMapTag();
        private byte _status = 1;
        private object _sink;

        public void AssignCallback(object sink) { _sink = sink; }

        public void Status(out byte status) { status = _status; }

        public void CheckPoint(out IHSTag tag) { tag = _checkPoint; }

        public void TestingMode(out IHSTag tag) { tag = _testingMode; }

        public void Connect(string port, uint baudRate, ref TDADeviceInfo deviceInfo)
        {
            if (!SybenorDeviceAccessPoint.IsSimulatedPort(port))
            {
                var alert = new TSYSAlert { Source = "daSystem.dll", ShortDescription = "Устройство не отвечает", WideDescription = "Устройство не отвечает" };
                (_sink as IDAEntryPointEvents)?.OnAlert(ref alert);
                return;
            }
            var events = _sink as IDADeviceEvents;
            events?.OnBeginActivation();
            events?.OnEndActivation();
            _status = 0;
            events?.OnStatus();
        }

        public bool Disconnect()
        {
            _status = 1;
            (_sink as IDADeviceEvents)?.OnStatus();
            return true;
        }
    }

    /// <summary>
    /// A map tag (key and value of the active entry). Changes take effect on ApplyChanges; each
    /// request reports its end as soon as events are assigned to it.
    /// </summary>
    internal class SimulatedMapTag : IHSTag, IHSMapTag, IHSRequest
    {
        private uint _key;
        private string _value = "";
        private uint? _newKey;
        private string _newValue;

        public uint ActiveKey() { return _key; }

        public void ActiveValue(out string value) { value = _value; }

        public void SetNewActiveKey(uint key) { _newKey = key; }

        public void SetNewActiveValue(string value) { _newValue = value; }

        public void Update(bool immediate, out IHSRequest request) { request = this; }

        public void ApplyChanges(out IHSRequest request)
        {
            if (_newKey.HasValue) _key = _newKey.Value;
            if (_newValue != null) _value = _newValue;
            _newKey = null;
            _newValue = null;
            request = this;
        }

        public void AssignEvents(object sink) { (sink as IHSRequestEvents)?.OnEndHandling(this); }
    }
}
