// Stand-in for the RetDriver device driver library of the Retom test devices: the per-device
// driver over a simulated device (see Find.cs). It keeps the connected, powered and Aux DC state
// and the firmware version of the device it reached; it makes up no measurements.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using RetDriver.Info;
using RetDriver.Info.Find;
using RetDriver.Server;

namespace RetDriver.Driver.Core
{
    public class RetomDriver
    {
        private const string Title = "RetDriver";
        internal static readonly Version RequiredFirmware = new Version(1, 0);
        private readonly Retom _retom;
        private SimulatedDevice _device;
        private bool _auxDCOn;
        private double _auxDCValue;

        internal RetomDriver(Retom retom)
        {
            _retom = retom;
        }

        public bool IsConnected { get; private set; }
        public bool IsPowerOn { get; private set; }
        internal bool IsCreated { get; private set; }
        internal Version FirmwareVersion => _device?.Firmware;

        public RetomFirmwareVersionStruct GetRetomFirmwareVersion()
        {
            CheckConnected();
            return new RetomFirmwareVersionStruct { CurrentVersionName = _device.Type + " firmware", CurrentVersion = _device.Firmware.ToString() };
        }

        /// <summary>
        /// Switches the Aux DC output; the two flags say whether a test start or a fault switches
        /// it off again.
        /// </summary>
        public void SetAuxDCSettings(bool isOn, bool startOff, bool faultOff, double value)
        {
            CheckConnected();
            _auxDCOn = isOn;
            _auxDCValue = value;
        }

        /// <summary>
        /// Stops the running test; the simulated device runs none, so it only reports back.
        /// </summary>
        public void StopProcess(Action<Exception> done)
        {
            done?.Invoke(null);
        }

        public void PowerOff()
        {
            if (!IsPowerOn)
                return;
            IsPowerOn = false;
            _auxDCOn = false;
            _retom.PowerOnEvent.Reset();
            Raise(Driver.RetomStatusEnum.PowerOff);
        }

        /// <summary>
        /// Device clock in 100 ns ticks from 1970: the simulated device keeps none, so 0 while
        /// connected.
        /// </summary>
        public ulong? GetRetomTime() => IsConnected ? 0UL : (ulong?)null;

        internal void Connect()
        {
            if (IsConnected)
                return;
            _device = RetomFind.Locate(_retom)
                ?? throw new InfoException(_retom.Type + " " + _retom.RetomSN + " is not found.", Title, null);
            IsCreated = true;
            IsConnected = true;
            _device.Driver = this;
            _retom.Communication.FWVersion = _device.Firmware;
            Raise(Driver.RetomStatusEnum.Connected);
        }

        internal void Disconnect()
        {
            if (!IsConnected)
                return;
            PowerOff();
            IsConnected = false;
            if (_device.Driver == this)
                _device.Driver = null;
            Raise(Driver.RetomStatusEnum.Disconnected);
        }

        internal void PowerOn()
        {
            CheckConnected();
            if (IsPowerOn)
                return;
            IsPowerOn = true;
            _retom.PowerOnEvent.Set();
            Raise(Driver.RetomStatusEnum.PowerOn);
        }

        internal void CheckConnected()
        {
            if (!IsConnected)
                throw new InfoException(_retom.Type + " " + _retom.RetomSN + " is not connected.", Title, null);
        }

        internal void CheckPowered()
        {
            CheckConnected();
            if (!IsPowerOn)
                throw new InfoException(_retom.Type + " " + _retom.RetomSN + " is not powered.", Title, null);
        }

        private void Raise(Driver.RetomStatusEnum signal) => (_retom.RetomInfo as Info.Info)?.RaiseRetomEvent(_retom, signal);
    }

    public struct RetomFirmwareVersionStruct
    {
        public string CurrentVersion { get; set; }
        public string CurrentVersionName { get; set; }
    }

    public static class RetomDriverID
    {
        /// <summary>
        /// Identifier of the driver instance of a device, made from the device object's hash.
        /// </summary>
        public static Guid ToGuid(int id)
        {
            var bytes = new byte[16];
            BitConverter.GetBytes(id).CopyTo(bytes, 0);
            return new Guid(bytes);
        }
    }
}

namespace RetDriver.Driver
{
    /// <summary>
    /// A device command the watchdog waits for (RetomEventArgs.Value).
    /// </summary>
    public class WatchDogEvent
    {
        public DriverCommandsEnum Command { get; set; }
    }

    /// <summary>
    /// Fault state of a device, as carried by RetomFaultArgs.Message:
    /// &lt;Emergency&gt;&lt;Analog IsFault=&gt;&lt;Output Index= Overload= Overheat= ExternVoltage= Upower= RangeOver=/&gt;&lt;/Analog&gt;&lt;/Emergency&gt;
    /// </summary>
    public class EmergencyStateRetom
    {
        public EmergencyInfoData EmergencyInfo { get; } = new EmergencyInfoData();

        /// <summary>
        /// Reads a state; an empty or unreadable message gives a state without faults.
        /// </summary>
        public static EmergencyStateRetom Deserialize(string message)
        {
            var state = new EmergencyStateRetom();
            XElement analog;
            try
            {
                analog = string.IsNullOrEmpty(message) ? null : XElement.Parse(message).Element("Analog");
            }
            catch (System.Xml.XmlException)
            {
                analog = null;
            }
            if (analog == null)
                return state;
            state.EmergencyInfo.Analog.IsFault = (bool?)analog.Attribute("IsFault") ?? false;
            state.EmergencyInfo.Analog.Outputs = analog.Elements("Output").Select(x => new EmergencyAnalogOutput
            {
                Index = (int?)x.Attribute("Index"),
                Overload = Enum.TryParse((string)x.Attribute("Overload"), out EmergencyAnalogOutput.OverLoadEnum o) ? o : EmergencyAnalogOutput.OverLoadEnum.None,
                Overheat = (bool?)x.Attribute("Overheat"),
                ExternVoltage = (bool?)x.Attribute("ExternVoltage"),
                Upower = (bool?)x.Attribute("Upower"),
                RangeOver = (bool?)x.Attribute("RangeOver"),
            }).ToList();
            return state;
        }

        public class EmergencyInfoData
        {
            public EmergencyAnalogData Analog { get; } = new EmergencyAnalogData();
        }

        public class EmergencyAnalogData
        {
            public bool IsFault { get; set; }
            public IList<EmergencyAnalogOutput> Outputs { get; set; } = new List<EmergencyAnalogOutput>();
        }

        public class EmergencyAnalogOutput
        {
            public enum OverLoadEnum
            {
                None,
                Overload,
            }

            public int? Index { get; set; }
            public OverLoadEnum Overload { get; set; }
            public bool? Overheat { get; set; }
            public bool? ExternVoltage { get; set; }
            public bool? Upower { get; set; }
            public bool? RangeOver { get; set; }
        }
    }
}
