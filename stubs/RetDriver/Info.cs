// Stand-in for the RetDriver device driver library of the Retom test devices: the live
// configuration (Info), its commands to the devices, its events and their arguments. The devices
// are the simulated ones of RetDriver.Info.Find.RetomFind; the commands keep their state.
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using CalvaZa.Log;
using RetDriver.Driver;
using RetDriver.Info.Base;
using RetDriver.Info.Commands;
using RetDriver.Info.Mms;
using RetDriver.Server;

namespace RetDriver.Info
{
    /// <summary>
    /// The program's one live configuration, with the devices it works with.
    /// </summary>
    public class Info : InfoBase
    {
        private static readonly object Lock = new object();
        private static Info _info;
        private IInfoClientServer _client;

        private Info()
        {
            RetomCommands = new InfoCommands(this);
        }

        public static Info RetomInfo
        {
            get
            {
                lock (Lock)
                    return _info ?? (_info = new Info());
            }
        }

        /// <summary>Type offered for a device added by hand.</summary>
        public static RetomTypeEnum DefaultRetom => RetomTypeEnum.Retom51;

        public static Info GetInfo() => RetomInfo;

        /// <summary>
        /// The pool through which the configuration is shared with the other programs.
        /// </summary>
        public static void SetPool(IInfoClientServer pool) => RetomInfo._client = pool;

        public event EventHandler<RetomEventArgs> RetomEvent;

        // Raised by a real device's driver: the simulated devices never run a test, fault, record
        // an oscillogram, report MMS or sync states or progress, so these stay silent.
        public event EventHandler<RetomStartStopEventArgs> StartEvent;
        public event EventHandler<RetomStartStopEventArgs> StopEvent;
        public event EventHandler<RetomFaultArgs> RetomFaults;
        public event EventHandler<MmsFaultEventArgs> MmsFaults;
        public event EventHandler<MmsStateEventArgs> MmsStateChanged;
        public event EventHandler<SyncStateEventArgs> SyncStateChanged;
        public event ProgressChangedEventHandler ProgressChanged;

        public IInfoClientServer Client => _client;
        public InfoCommands RetomCommands { get; }
        public StatusInfo StatusInfo { get; } = new StatusInfo();
        /// <summary>Log of the driver's errors.</summary>
        public ILogPool ErrorLogger { get; } = new DriverLog();
        /// <summary>Runs the driver's events on the caller's thread (the UI) when set.</summary>
        public Action<Action> DispatcherFunction { get; set; }
        /// <summary>State word set by the pipe host.</summary>
        public int InfoStatus { get; set; }

        public bool Empty => WorkingRetoms.Count == 0;
        public bool IsConnected => WorkingRetoms.Count > 0 && WorkingRetoms.All(x => x.IsConnected);
        public bool IsDisconnected => !WorkingRetoms.Any(x => x.IsConnected);
        public bool IsPowerOn => WorkingRetoms.Count > 0 && WorkingRetoms.All(x => x.IsPowerOn);
        public bool IsPowerOff => !WorkingRetoms.Any(x => x.IsPowerOn);
        /// <summary>True while a test runs on the devices; the simulated devices run none.</summary>
        public bool IsRunning => false;

        /// <summary>
        /// A synchronised run needs every device able to synchronise its time.
        /// </summary>
        public bool IsRetomSyncRunningModeSupported =>
            RetomSyncRunningMode == Enums.RetomSyncRunningModeEnum.Invalid || WorkingRetoms.All(x => x.CanTimeSynchronization);

        /// <summary>
        /// Takes a device out of the configuration, and its channels out of the virtual ones.
        /// </summary>
        public void RemoveWorkingRetom(Retom retom, bool deleteChanels)
        {
            if (deleteChanels)
                Extensions.InfoDefaultExtensions.DeleteRetomChanels(this, retom);
            WorkingRetoms.Remove(retom);
        }

        internal void RaiseRetomEvent(Retom retom, RetomStatusEnum signal, object value = null)
        {
            Dispatch(() => RetomEvent?.Invoke(retom, new RetomEventArgs(signal, value)));
            Dispatch(() => RaisePropertyChanged(nameof(IsConnected)));
        }

        private void Dispatch(Action action)
        {
            if (DispatcherFunction != null)
                DispatcherFunction(action);
            else
                action();
        }

        private sealed class DriverLog : ILogPool
        {
            public void LogWriteLine(string message, Logging.LogLevelEnum level) => Logging.LogWriteLine("RetDriver: " + message, level);
        }
    }

    /// <summary>
    /// A failed driver command. InnerException holds the cause.
    /// </summary>
    public class InfoException : Exception
    {
        public InfoException(string message, string title, Exception inner) : base(message, inner ?? new InvalidOperationException(message))
        {
            ExceptionTitle = title;
        }

        public string ExceptionTitle { get; }
    }

    /// <summary>
    /// Options of the device state the other programs see.
    /// </summary>
    public class StatusInfo : InfoObject, IXmlSerializable
    {
        private bool? _auxDCStartOff, _auxDCFaultOff;

        /// <summary>Switch the Aux DC output off when a test starts.</summary>
        public bool? AuxDCStartOff { get => _auxDCStartOff; set => Set(ref _auxDCStartOff, value); }
        /// <summary>Switch the Aux DC output off on a device fault.</summary>
        public bool? AuxDCFaultOff { get => _auxDCFaultOff; set => Set(ref _auxDCFaultOff, value); }

        public XmlSchema GetSchema() => null;

        public void ReadXml(XmlReader reader)
        {
            var xml = (XElement)XNode.ReadFrom(reader);
            AuxDCStartOff = bool.TryParse((string)xml.Attribute("AuxDCStartOff"), out var start) ? start : (bool?)null;
            AuxDCFaultOff = bool.TryParse((string)xml.Attribute("AuxDCFaultOff"), out var fault) ? fault : (bool?)null;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("AuxDCStartOff", AuxDCStartOff?.ToString() ?? "");
            writer.WriteAttributeString("AuxDCFaultOff", AuxDCFaultOff?.ToString() ?? "");
        }
    }

    public class RetomEventArgs : EventArgs
    {
        public RetomEventArgs(RetomStatusEnum signal, object value)
        {
            Signal = signal;
            Value = value;
        }

        public bool Handled { get; set; }
        public RetomStatusEnum Signal { get; }
        public object Value { get; }
    }

    public class RetomStartStopEventArgs : EventArgs
    {
    }

    /// <summary>
    /// A device fault: Message is the serialized EmergencyStateRetom.
    /// </summary>
    public class RetomFaultArgs : EventArgs
    {
        public string Message { get; set; }
        public PowerFaults Power { get; } = new PowerFaults();
        public ConnectFaults Connect { get; } = new ConnectFaults();

        public class PowerFaults
        {
            public bool RedButton { get; set; }
            public bool AuxDC { get; set; }
            public bool AuxDC_ShC { get; set; }
            public bool Overheat { get; set; }
            public bool Shutdown { get; set; }
            public bool Over14A { get; set; }
            public bool Over20A { get; set; }
        }

        public class ConnectFaults
        {
            public bool TimeOut { get; set; }
        }
    }

    public class RetomADCEventArgs : EventArgs
    {
        /// <summary>Oscillogram recorded by the device.</summary>
        public string ComtradeFile { get; set; }
    }

    public enum SyncStateEnum
    {
        Exception,
    }

    public class SyncStateStructure
    {
        public SyncStateEnum Type { get; set; }
        public object Data { get; set; }
    }

    public class SyncStateEventArgs : EventArgs
    {
        public SyncStateStructure Data { get; set; }
    }

    public class RetomAnalogGroupingEventArg : EventArgs
    {
        public RetomAnalogGroupingEventArg(Retom retom)
        {
            Retom = retom;
        }

        public Retom Retom { get; }
    }
}

namespace RetDriver.Info.Commands
{
    /// <summary>
    /// Commands to all working devices. Each runs off the caller's thread and ends in the success
    /// or the error callback (an InfoException).
    /// </summary>
    public class InfoCommands
    {
        private const string Title = "RetDriver";
        private readonly Info _info;

        internal InfoCommands(Info info)
        {
            _info = info;
        }

        /// <summary>Set by a success callback that refuses the result; the command is undone and
        /// the error callback gets ExceptionMessage.</summary>
        public bool IsExcepts { get; set; }
        public string ExceptionMessage { get; set; }

        public void ConnectCommand(Action<InfoCommands> ok, Action<InfoException> error = null)
        {
            Run(r => r.Driver.Connect(), ok, error, true, () => ForEach(r => r.Driver.Disconnect()));
        }

        public void DisconnectCommand(Action<InfoCommands> ok, Action<InfoException> error = null)
        {
            Run(r => r.Driver.Disconnect(), ok, error);
        }

        public void PowerOnCommand(Action<InfoCommands> ok, Action<InfoException> error = null)
        {
            Run(r => r.Driver.PowerOn(), ok, error, true, () => ForEach(r => r.Driver.PowerOff()));
        }

        public void PowerOffCommand(Action<InfoCommands> ok, Action<InfoException> error = null)
        {
            Run(r => r.Driver.PowerOff(), ok, error);
        }

        public void StopProcessCommand(Action<InfoCommands> ok, Action<InfoException> error = null)
        {
            Run(r => r.Driver.StopProcess(null), ok, error);
        }

        /// <summary>Writes the configuration into the powered devices.</summary>
        public void LowLewelInit(Action<InfoCommands> ok)
        {
            Run(r => r.Driver.CheckPowered(), ok, null, true);
        }

        /// <summary>Writes the channel settings into the powered devices.</summary>
        public void SendRetomSettings()
        {
            ForEach(r => r.Driver.CheckPowered());
        }

        public void SetRetomSyncRunningMode(Action<InfoCommands> ok = null)
        {
            Run(r => r.Driver.CheckConnected(), ok, null, true);
        }

        public void OnConnect() => _info.WorkingRetoms.ToList().ForEach(x => x.OnConnect());

        public void OnDisconnect() => OnConnect();

        private void ForEach(Action<Retom> action) => _info.WorkingRetoms.ToList().ForEach(action);

        /// <summary>
        /// A command that needs devices refuses an empty configuration at once; device errors come
        /// through the callback.
        /// </summary>
        private void Run(Action<Retom> command, Action<InfoCommands> ok, Action<InfoException> error, bool needDevices = false, Action undo = null)
        {
            if (needDevices && _info.WorkingRetoms.Count == 0)
                throw new InfoException("No device is selected.", Title, null);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    ForEach(command);
                }
                catch (InfoException ex)
                {
                    _info.ErrorLogger.LogWriteLine(ex.Message, Logging.LogLevelEnum.Error);
                    error?.Invoke(ex);
                    return;
                }
                IsExcepts = false;
                ok?.Invoke(this);
                if (IsExcepts)
                {
                    _info.ErrorLogger.LogWriteLine(ExceptionMessage, Logging.LogLevelEnum.Error);
                    undo?.Invoke();
                    error?.Invoke(new InfoException(ExceptionMessage, Title, null));
                }
            });
        }
    }
}

namespace RetDriver.Server
{
    /// <summary>
    /// The pipe pool that shares the configuration between the programs.
    /// </summary>
    public interface IInfoClientServer
    {
        bool IsConnected { get; }
        void SetRetomConfig(XElement config);
        int RemoveRetomDriverInstance(Guid guid);
    }
}
