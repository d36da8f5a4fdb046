/*
 * Exercises the Sybenor device model through find, connect, write, read-back and disconnect, and
 * through two ways a connect can fail. xUnit builds a new instance for each test, so the
 * constructor sets the two environment settings, takes the model from the factory, hooks every
 * event to append its name to _events, and loads the model; Dispose releases it and clears the
 * settings afterwards. Each test then compares the whole ordered event list. Reflection reaches
 * private fields (_sybenorConnector, its _settings, _timerOut), so renaming them breaks these
 * tests.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using DradaFen;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Sybenor device model as DeviceStatusWindow drives it, on the simulated test server of
    /// stubs/SybenorTestServerV11 (the machine setting SYBENOR_TEST_DEVICE names its port).
    /// </summary>
    public class DeviceModelTests : IDisposable
    {
        private readonly IDeviceModel _model;
        /// <summary>
        /// Event names in the order raised; tests compare the full list, so one extra, missing or
        /// reordered event fails them.
        /// </summary>
        private readonly List<string> _events = new List<string>();
        /// <summary>
        /// Set by both Connected and ErrorEvent, so a wait on it returns on success or failure
        /// alike.
        /// </summary>
        private readonly ManualResetEventSlim _connectEnded = new ManualResetEventSlim();

        public DeviceModelTests()
        {
            // Only COM7 is named here; the test that finds on COM8 relies on that to find nothing.
            Environment.SetEnvironmentVariable("SYBENOR_TEST_DEVICE", "COM7");
            // Two analog names split by ';'; the first test expects them back as N1_Ia_HV_m and
            // N2_Tok_nulya_m, numbered from 1 in this order.
            Environment.SetEnvironmentVariable("SYBENOR_TEST_ANALOGS", "Iа ВН;Ток нуля");
            _model = SybenorDeviceModelFactory.GetSybenorDeviceModel();
            _model.FindBegun += (s, e) => _events.Add("FindBegun");
            _model.Found += (s, e) => _events.Add("Found");
            _model.FindEnded += (s, e) => _events.Add("FindEnded");
            _model.ActivationStarted += (s, e) => _events.Add("ActivationStarted");
            _model.ActivationEnded += (s, e) => _events.Add("ActivationEnded");
            _model.Connected += (s, e) => { _events.Add("Connected"); _connectEnded.Set(); };
            _model.ErrorEvent += (s, e) => { _events.Add("ErrorEvent"); _connectEnded.Set(); };
            _model.CheckPointWritten += (s, e) => _events.Add("CheckPointWritten");
            _model.SettingsWritten += (s, e) => _events.Add("SettingsWritten");
            _model.CheckPointRead += (s, e) => _events.Add("CheckPointRead");
            _model.SettingsRead += (s, e) => _events.Add("SettingsRead");
            _model.AnalogValuesRead += (s, e) => _events.Add("AnalogValuesRead");
            _model.Disconnected += (s, e) => _events.Add("Disconnected");
            // A false Load fails the constructor, and with it whichever test was about to run.
            Assert.True(_model.Load());
        }

        public void Dispose()
        {
            // Clearing the settings after the release keeps them from reaching other test classes
            // in the same process.
            SybenorDeviceModelFactory.ReleaseSybenorDeviceModel();
            Environment.SetEnvironmentVariable("SYBENOR_TEST_DEVICE", null);
            Environment.SetEnvironmentVariable("SYBENOR_TEST_ANALOGS", null);
        }

        /// <summary>
        /// Searches the single address 5 on the given port at 115200 baud, then connects with the
        /// port, baud rate and address the model reports for its device.
        /// </summary>
        private void FindAndConnect(string port)
        {
            // As ButtonFind_Click and ButtonConnect_Click do it.
            var findInfo = new FindInfo { ComPort = port, BaudRate = 115200, BeginAddress = 5, EndAddress = 5, IP = "", Port = 0 };
            // Returns true even when nothing answers, as the COM8 test relies on; the expected
            // lists put FindEnded before anything Connect raises.
            Assert.True(_model.BeginFind(findInfo));
            _model.Connect(new ConnectInfo { ComPort = _model.Device.ComPort, BaudRate = _model.Device.BaudRate, Address = _model.Device.Address });
            // Bounded at 10 s so a connect that never ends fails the test instead of hanging it.
            Assert.True(_connectEnded.Wait(10000));
        }

        /// <summary>
        /// Reads the connector's private settings dictionary, whose keys join section and name with
        /// '@'.
        /// </summary>
        private Dictionary<string, string> SettingsInDevice()
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            var connector = _model.GetType().GetField("_sybenorConnector", flags).GetValue(_model);
            return (Dictionary<string, string>)connector.GetType().GetField("_settings", flags).GetValue(connector);
        }

        [Fact]
        public void DeviceIsFoundConnectedWrittenReadBackAndDisconnected()
        {
            FindAndConnect("COM7");
            Assert.Equal(DeviceStatus.Connected, _model.DeviceState.Status);
            Assert.Equal((ushort)5, _model.Device.Address);

            // Check point 12 is written here and must come back in DeviceState.CheckPointKey after
            // ReadCheckPoint.
            Assert.True(_model.WriteCheckPoint(12u));
            var settings = new List<SettingInfo> { new SettingInfo { Section = @"Регулируемые параметры\ДЗ", Name = "Ток срабатывания", Value = "5" } };
            Assert.True(_model.WriteSettings(settings));

            Assert.True(_model.ReadCheckPoint());
            Assert.Equal(12u, _model.DeviceState.CheckPointKey);
            Assert.True(_model.ReadSettings());
            Assert.Equal("5", SettingsInDevice()[@"Регулируемые параметры\ДЗ@Ток срабатывания"]);

            // The analog inputs read their zero state; the names become Latin keys.
            Assert.True(_model.ReadAnalogValues());
            // Each key is followed by its value and a ';', the last one included.
            Assert.Equal("N1_Ia_HV_m;0;N2_Tok_nulya_m;0;", _model.GetAnalogValuesAsString());

            _model.Disconnect();
            Assert.Equal(DeviceStatus.Disconnected, _model.DeviceState.Status);
            // Every call above must raise exactly one event, in call order, after the six of find
            // and connect.
            Assert.Equal(new[] { "FindBegun", "Found", "FindEnded", "ActivationStarted", "ActivationEnded", "Connected",
                "CheckPointWritten", "SettingsWritten", "CheckPointRead", "SettingsRead", "AnalogValuesRead", "Disconnected" }, _events);
        }

        [Fact]
        public void ConnectWithNothingFoundReportsTheError()
        {
            // With nothing found there is no Found and no activation; Connect ends in ErrorEvent,
            // which releases the wait.
            FindAndConnect("COM8");

            Assert.Equal(new[] { "FindBegun", "FindEnded", "ErrorEvent" }, _events);
            Assert.Equal(DeviceStatus.Disconnected, _model.DeviceState.Status);
            Assert.Equal(InternalResult.Error, _model.DeviceState.Result);
            Assert.Equal("Устройство не найдено", _model.DeviceState.Error.WideDescription);
        }

        [Fact]
        public void ConnectNeverAnsweredRaisesTimeOut()
        {
            // The server with its driver unloaded refuses the connect without any answer; the 30 s
            // connect timer is shortened so the test need not wait for it.
            var timer = (System.Timers.Timer)_model.GetType().GetField("_timerOut", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_model);
            // 100 ms lets the timer fire well inside the 10 s wait below.
            timer.Interval = 100;
            var timedOut = new ManualResetEventSlim();
            _model.TimeOut += (s, e) => { _events.Add("TimeOut"); timedOut.Set(); };
            // Unloaded before Connect so nothing answers and only the timer can end the attempt.
            Assert.True(_model.UnLoad());

            _model.Connect(new ConnectInfo { ComPort = "COM7", BaudRate = 115200, Address = 5 });

            Assert.True(timedOut.Wait(10000));
            // Only TimeOut: neither Connected nor ErrorEvent may be raised on this path.
            Assert.Equal(new[] { "TimeOut" }, _events);
        }
    }
}
