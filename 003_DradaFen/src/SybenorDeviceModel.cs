/*
 * Wraps a native device-access library and turns its callbacks into a state machine built from
 * Status, Request, Process and Result, plus .NET events. The library is reached either by loading
 * daSystem.dll at run time or through a statically bound entry. Load or LoadStatic must succeed
 * before BeginFind, Connect, Disconnect or the checkpoint calls, because those use the entry point
 * and device objects that loading obtains. A public call sets Process to a busy value and starts a
 * native operation. The library then calls back OnFind, OnEndFind, OnStatus, OnEndHandling or
 * OnAlert, which check the current Process, return it to Ready and raise the matching event.
 * Checkpoint reads and writes go through a map tag fetched when the connection completes, and a
 * write is confirmed by reading the tag back.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;

using CalvaZa.Module;


namespace DradaFen
{
    /// <summary>
    /// The instance passes itself to AssignCallback and AssignEvents, so every native callback runs
    /// against the same state fields that the public methods set.
    /// </summary>
    internal class SybenorDeviceModel : IDAEntryPointEvents,
                                     IDADeviceEvents,
                                     IHSRequestEvents,
                                     IDeviceModel,
                                     IDeviceState,
                                     IDisposable
    {
        /// <summary>
        /// Module handle from LoadLibrary. It stays zero when LoadStatic is used instead of Load.
        /// </summary>
        private IntPtr _handleDll = IntPtr.Zero;
        private IntPtr _addressFunc = IntPtr.Zero;
        /// <summary>
        /// Delegate bound to the exported CreateSystemObject6 function by Load.
        /// </summary>
        private CreateSystemObjectMain _CreateEntry = null;
        /// <summary>
        /// Makes Load and LoadStatic idempotent: once set, a second call returns true without
        /// creating another entry point.
        /// </summary>
        private bool _loaded = false;
        private bool _disposed = false;
        /// <summary>
        /// Prepended to port names, so "COM10" is passed to the library as "\\.\COM10", the Win32
        /// device-namespace form that also works for port numbers above 9.
        /// </summary>
        const string _portPrefix = @"\\.\";
        const string _sybenorLibraryFolder = "SybenorSystem";
        public DeviceInfo Device { get; } = new DeviceInfo();
        private IDAEntryPoint6 _entryPoint = null;
        private IDADevice _device = null;
        private IHSTagList _tagsList = null;
        private IHSRequest _request = null;
        /// <summary>
        /// Fetched only in OnStatus when a connection completes. Before that it is null, so the
        /// checkpoint methods throw inside their try blocks and return false with Result set to
        /// Error.
        /// </summary>
        private IHSTag _checkPoint = null;
        private IHSTag _testingMode = null;
        /// <summary>
        /// Status tracks the link, while Request, Process and Result track the current operation.
        /// Each completion path sets Process back to Ready, which is the guard that BeginFind,
        /// Connect and the checkpoint calls test before starting.
        /// </summary>
        public DeviceStatus Status { get; private set; } = DeviceStatus.Disconnected;
        public RequestState Request { get; private set; } = RequestState.Ready;
        public InternalProcess Process { get; private set; } = InternalProcess.Ready;
        public InternalResult Result { get; private set; } = InternalResult.NoResult;
        public ProgressInfo Progress { get; private set; } = new ProgressInfo();
        public ErrorInfo Error { get; private set; } = new ErrorInfo();
        /// <summary>
        /// Exposes the same object through its IDeviceState view.
        /// </summary>
        public IDeviceState DeviceState { get { return this; } }
        /// <summary>
        /// Ends whatever operation is pending. An alert during activation drops Status back to
        /// Disconnected; any other Status is kept. The alert fields are copied into Error before
        /// ErrorEvent is raised, so handlers can read them from the sender.
        /// </summary>
        public void OnAlert(ref TSYSAlert alert)
        {
            if (Status == DeviceStatus.Activating)
                Status = DeviceStatus.Disconnected;
            Request = RequestState.Ready;
            Process = InternalProcess.Ready;
            Result = InternalResult.Error;
            Error.Category = alert.Category;
            Error.Code = alert.Code;
            Error.Source = alert.Source;
            Error.ShortDescription = alert.ShortDescription;
            Error.WideDescription = alert.WideDescription;
            OnErrorEvent();
        }
        /// <summary>
        /// Called when a search scan finishes. Result NoResult separates "scan over" from a found
        /// device, which sets Result to Ok.
        /// </summary>
        public void OnEndFind()
        {
            Request = RequestState.Ready;
            Process = InternalProcess.Ready;
            Result = InternalResult.NoResult;
            OnFindEnded();
        }
        /// <summary>
        /// Copies the found device's identity into Device and raises Found. Any exception during
        /// the copy is swallowed, so Found is not raised for that device and nothing propagates
        /// back into the library.
        /// </summary>
        public void OnFind(ref TDADeviceInfo deviceInfo)
        {
            try
            {
                Status = DeviceStatus.Found;
                Request = RequestState.Ready;
                Process = InternalProcess.Ready;
                Result = InternalResult.Ok;
                Device.Address = deviceInfo.Address;
                Device.CreationDateTime = deviceInfo.CreationDateTime;
                Device.DeviceType = deviceInfo.DeviceType;
                Device.Number = deviceInfo.ID.Number;
                Device.Series = deviceInfo.ID.Series;
                Device.ID = deviceInfo.ID.ID;
                Device.Version = deviceInfo.Version;
                Device.ProtectionType = deviceInfo.ProtectionType;
                OnFound();
            }
            catch { }
        }
        /// <summary>
        /// Caption and progress callbacks are accepted and ignored.
        /// </summary>
        public void OnFindStatus(string caption)
        {

        }
        public void OnProgressFind(byte percentDone)
        {

        }
        public void OnActivationStatus(string caption)
        {

        }
        /// <summary>
        /// Puts the model into the same state that Connect sets, then raises ActivationStarted.
        /// </summary>
        public void OnBeginActivation()
        {
            Status = DeviceStatus.Activating;
            Request = RequestState.InProgress;
            Process = InternalProcess.Connecting;
            Result = InternalResult.NoResult;
            OnActivationStarted();
        }
        public void OnChangeActiveTagGroup()
        {

        }
        /// <summary>
        /// Leaves Process at Connecting. The connection is declared complete only by OnStatus,
        /// which requires Process to be Connecting.
        /// </summary>
        public void OnEndActivation()
        {
            Status = DeviceStatus.Activating;
            Request = RequestState.InProgress;
            Process = InternalProcess.Connecting;
            Result = InternalResult.NoResult;
            OnActivationEnded();
        }
        public void OnProgressActivation(byte percentDone)
        {

        }
        /// <summary>
        /// Reads the device status byte and settles the pending connect or disconnect from it.
        /// Example: status 0 while Connecting gives Connected; status 1, or any other status, while
        /// Disconnecting gives Disconnected; status 3 or 4 in any other Process starts a
        /// disconnect. Exceptions, including a null _device, are swallowed.
        /// </summary>
        public void OnStatus()
        {
            try
            {
                byte status = 0;
                _device.Status(out status);
                // A status of 0 outside Connecting changes nothing.
                if (status == 0 && Process == InternalProcess.Connecting)
                {
                    Status = DeviceStatus.Connected;
                    Request = RequestState.Ready;
                    Process = InternalProcess.Ready;
                    Result = InternalResult.Ok;
                    // The tags are fetched here so that later checkpoint calls have a tag to work
                    // on.
                    _device.CheckPoint(out _checkPoint);
                    _device.TestingMode(out _testingMode);
                    OnConnected();
                }
                else if (status == 1 && Process == InternalProcess.Disconnecting)
                {
                    Status = DeviceStatus.Disconnected;
                    Request = RequestState.Ready;
                    Process = InternalProcess.Ready;
                    Result = InternalResult.Ok;
                    OnDisconnected();
                }
                else if(Process == InternalProcess.Disconnecting)
                {
                    Status = DeviceStatus.Disconnected;
                    Request = RequestState.Ready;
                    Process = InternalProcess.Ready;
                    Result = InternalResult.Ok;
                    OnDisconnected();
                }
                else if (status == 3 || status ==4 )
                {
                    Disconnect();
                }
            }
            catch { }
        }
        /// <summary>
        /// Handles completion of a tag request. The library calls it asynchronously, and the
        /// checkpoint methods call it directly with null when a request finishes at once. It
        /// dispatches on Process; in any Process other than the three checkpoint states it does
        /// nothing.
        /// </summary>
        public void OnEndHandling(object sender)
        {
            if (Process == InternalProcess.ReadingCheckPoint)
            {
                // The key and value are taken from the tag after the update, so they reflect what
                // the device now holds.
                CheckPointKey = (_checkPoint as IHSMapTag).ActiveKey();
                string value;
                (_checkPoint as IHSMapTag).ActiveValue(out value);
                CheckPointValue = value;
                Request = RequestState.Ready;
                Process = InternalProcess.Ready;
                Result = InternalResult.Ok;
                OnCheckPointRead();
            }
            else if (Process == InternalProcess.WritingCheckPointKey)
            {
                CheckPointKey = (_checkPoint as IHSMapTag).ActiveKey();
                string value;
                (_checkPoint as IHSMapTag).ActiveValue(out value);
                CheckPointValue = value;
                // A key write counts only if the device reports the requested key. Example:
                // writing 5 while the device reports 0 ends in the wrong-checkpoint error.
                if(CheckPointKey==_CheckPointKeyToWrite)
                { 
                    Request = RequestState.Ready;
                    Process = InternalProcess.Ready;
                    Result = InternalResult.Ok;
                    OnCheckPointWritten();
                }
                else
                {
                    _SetWrongCheckPointError();
                    OnErrorEvent();
                }
            }
            else if (Process == InternalProcess.WritingCheckPointValue)
            {
                CheckPointKey = (_checkPoint as IHSMapTag).ActiveKey();
                string value;
                (_checkPoint as IHSMapTag).ActiveValue(out value);
                CheckPointValue = value;
                // Compared with string ==, which is an ordinal comparison, so a difference only in
                // case or whitespace counts as a mismatch.
                if (CheckPointValue == _CheckPointValueToWrite)
                {
                    Request = RequestState.Ready;
                    Process = InternalProcess.Ready;
                    Result = InternalResult.Ok;
                    OnCheckPointWritten();
                }
                else
                {
                    _SetWrongCheckPointError();
                    OnErrorEvent();
                }
            }
        }
        public void OnProgressHandling(object sender, byte percentDone)
        {

        }
        /// <summary>
        /// Last key and value read back from the device. They are updated by ReadCheckPoint and by
        /// both write paths.
        /// </summary>
        public uint CheckPointKey { get; private set; } = 0;
        public string CheckPointValue { get; private set; } = "";
        /// <summary>
        /// The requested key and value are kept so the completion handler can compare them with
        /// what the device reports.
        /// </summary>
        private uint _CheckPointKeyToWrite = 0;
        private string _CheckPointValueToWrite = "";
        
        /// <summary>
        /// Sets category 2 and a fixed message. Error.Code is not touched, so it keeps the value
        /// from any earlier error.
        /// </summary>
        private void _SetWrongCheckPointError()
        {
            Request = RequestState.Ready;
            Process = InternalProcess.Ready;
            Result = InternalResult.Error;
            Error.Category = 2;
            Error.Source = "daSystem.dll";
            Error.ShortDescription = "Неверное значение контрольного выхода";
            Error.WideDescription = "Неверное значение контрольного выхода";
        }

        /// <summary>
        /// Must match the native export: a byte object type and an out entry-point interface,
        /// returning a uint code.
        /// </summary>
        private delegate uint CreateSystemObjectMain(byte objType,
                                                     out IDAEntryPoint6 entryObj);
        /// <summary>
        /// SetLastError = true on each import is what lets _SetLoadError read the failing call's
        /// code through Marshal.GetLastWin32Error.
        /// </summary>
        private static class Kernel
        {// WinAPI, offered within the kernel32.dll library
         // Used to dynamically load the requested library into memory
            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern IntPtr LoadLibrary(string libname);

            // Free the loaded DLL
            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool FreeLibrary(IntPtr hModule);

            // Get the appropriate function address from the loaded DLL
            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern IntPtr GetProcAddress(
                IntPtr hModule,
                string lpProcName);
        }
        /// <summary>
        /// Turns the last Win32 error code into Error, using Win32Exception to get the system
        /// message text for that code, with category 3. Request and Process are left unchanged.
        /// </summary>
        private void _SetLoadError()
        {
            var errorCode = Marshal.GetLastWin32Error();
            var message = new Win32Exception(
                           Marshal.GetLastWin32Error()).Message;
            Result = InternalResult.Error;
            Error.Code = errorCode;
            Error.Category = 3;
            Error.ShortDescription = message;
            Error.WideDescription = message;
            Error.Source = "daSystem.dll";
        }
        /// <summary>
        /// Fills Error with the same content for a LoadStatic failure.
        /// </summary>
        private void _SetLoadStaticError()
        {
            var errorCode = Marshal.GetLastWin32Error();
            var message = new Win32Exception(
                           Marshal.GetLastWin32Error()).Message;
            Result = InternalResult.Error;
            Error.Code = errorCode;
            Error.Category = 3;
            Error.ShortDescription = message;
            Error.WideDescription = message;
            Error.Source = "daSystem.dll";
        }
        /// <summary>
        /// Order matters: load the module, bind the export, create the entry point, assign
        /// callbacks, set the config directory, then obtain the device and assign its callbacks as
        /// well.
        /// </summary>
        public bool Load()
        {
            if (_loaded)
                return true;

            try
            {
                string libName = @"daSystem.dll";
                // A bare file name, so Windows resolves it through its standard DLL search order.
                _handleDll = Kernel.LoadLibrary(libName);

                if (_handleDll == IntPtr.Zero)
                {
                    _SetLoadError();
                    OnErrorEvent();
                    return false;
                }
                _addressFunc = Kernel.GetProcAddress(_handleDll, "CreateSystemObject6");
                _CreateEntry = Marshal.GetDelegateForFunctionPointer<CreateSystemObjectMain>(_addressFunc);

                // Success is judged by whether an entry point came back through the out parameter.
                var err= _CreateEntry(2, out _entryPoint);

                // Returns false without setting Error or raising ErrorEvent. _loaded stays false,
                // so a later call tries again.
                if (_entryPoint == null )
                        return false;
                
                (_entryPoint as ISYSCallbackConnector).AssignCallback(this);
                _entryPoint.SetConfigDir(@"C:\ProgramData\SYBENOR\Common\Devices");
                // The device object gets its own callback assignment, so both native objects
                // report to this instance.
                _entryPoint.Device(out _device);
                (_device as ISYSCallbackConnector).AssignCallback(this);
            }
            catch
            {
                // Any exception in the sequence is reported as a load error and raises ErrorEvent.
                _SetLoadError();
                OnErrorEvent();
                _loaded = false;
                return false;
            }

            // Set only after the whole sequence has succeeded.
            _loaded = true;
            return true;
        }
        /// <summary>
        /// Same sequence as Load, but uses the statically bound entry in SybenorDeviceAccessPoint
        /// instead of LoadLibrary.
        /// </summary>
        public bool LoadStatic()
        {
            if (_loaded)
                return true;

            try
            {
                // Uses the same object type and the same steps as Load. No module handle or
                // delegate is involved.
                var err = SybenorDeviceAccessPoint.CreateSystemObjectMain(2, out _entryPoint);

                if (_entryPoint == null)
                    return false;

                (_entryPoint as ISYSCallbackConnector).AssignCallback(this);
                _entryPoint.SetConfigDir(@"C:\ProgramData\SYBENOR\Common\Devices");
                _entryPoint.Device(out _device);
                (_device as ISYSCallbackConnector).AssignCallback(this);
            }
            catch
            {
                // The failure is reported the same way as in Load.
                _SetLoadStaticError();
                OnErrorEvent();
                _loaded = false;
                return false;
            }
            _loaded = true;
            return true;
        }

        /// <summary>
        /// Refused unless Ready. The port and baud rate are stored in Device before the scan
        /// starts. Each device found in the address range then arrives through OnFind, and the end
        /// of the scan through OnEndFind.
        /// </summary>
        public bool BeginFind(FindInfo info)
        {
            if (Process != InternalProcess.Ready)
                return false;
            Request = RequestState.InProgress;
            Process = InternalProcess.Finding;
            Result = InternalResult.NoResult;
            Device.ComPort = info.ComPort;
            Device.BaudRate = info.BaudRate;
            // The port is passed in device-namespace form, for example "\\.\COM3".
            _entryPoint.BeginFind(_portPrefix + info.ComPort, info.BaudRate, info.BeginAddress, info.EndAddress);
            OnFindBegun();
            return true;
        }
        /// <summary>
        /// Stops the scan without a Ready guard, reports Ok and raises FindEnded itself.
        /// </summary>
        public bool EndFind()
        {
            _entryPoint.StopFind();
            Request = RequestState.Ready;
            Process = InternalProcess.Ready;
            Result = InternalResult.Ok;
            OnFindEnded();
            return true;
        }
        /// <summary>
        /// Returns silently when busy. Only Number identifies the device, since ID and Series are
        /// passed as zero. Completion comes later, when OnStatus sees status 0.
        /// </summary>
        public void Connect(ConnectInfo connectInfo)
        {
            if (Process != InternalProcess.Ready)
                return;
            Status = DeviceStatus.Activating;
            Request = RequestState.InProgress;
            Process = InternalProcess.Connecting;
            Result = InternalResult.NoResult;
            Device.ComPort = connectInfo.ComPort;

            TDADeviceInfo info = new TDADeviceInfo()
            {
                Address = connectInfo.Address,
                CreationDateTime = connectInfo.CreationDateTime,
                DeviceType = connectInfo.DeviceType,
                Version = connectInfo.Version,
                ID = { ID = 0, Series = 0, Number = connectInfo.Number },
                ProtectionType = ""
            };
            // The device info is passed by ref to the native Connect.
            _device.Connect(_portPrefix + connectInfo.ComPort, connectInfo.BaudRate, ref info);
        }
        public bool CheckTestingMode()
        {

            return false;
        }
        /// <summary>
        /// Returns false when busy, or when the update throws. In the throw case, Result becomes
        /// Error but ErrorEvent is not raised. True means the read was started or finished, not
        /// that it succeeded.
        /// </summary>
        public bool ReadCheckPoint()
        {
            if (Process != InternalProcess.Ready)
                return false;
            try
            {
                Request = RequestState.InProgress;
                Process = InternalProcess.ReadingCheckPoint;
                Result = InternalResult.NoResult;
                // If the update returns no request object, the read has completed at once and its
                // completion is handled here directly.
                _checkPoint.Update(false, out _request);
                // Subscribes to the request so that its completion reaches OnEndHandling.
                _request?.AssignEvents(this);               
                if (_request == null)
                    OnEndHandling(null);
            }
            catch
            {
                Request = RequestState.Ready;
                Process = InternalProcess.Ready;
                Result = InternalResult.Error;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sets a new active key and applies it. If no request object comes back, the result is
        /// checked here at once. A mismatch with a nonzero key resets the key to 0 while Process
        /// stays WritingCheckPointKey.
        /// </summary>
        public bool WriteCheckPoint(uint checkPoint)
        {
            if (Process != InternalProcess.Ready)
                return false;
            try
            {
                Request = RequestState.InProgress;
                Process = InternalProcess.WritingCheckPointKey;
                Result = InternalResult.NoResult;
                _CheckPointKeyToWrite = checkPoint;
                (_checkPoint as IHSMapTag).SetNewActiveKey(checkPoint);
                _checkPoint.ApplyChanges(out _request);
                _request?.AssignEvents(this);
                if(_request==null)
                {
                    // CheckPointKey is read back from the device after this write.
                    CheckPointKey = (_checkPoint as IHSMapTag).ActiveKey();
                    // Example: writing 7 while the device reports 7 gives Ok. If the device
                    // reports 3, key 0 is applied, and OnEndHandling then compares 0 with 7 and
                    // reports the wrong-checkpoint error.
                    if (CheckPointKey==_CheckPointKeyToWrite)
                    {
                        Request = RequestState.Ready;
                        Process = InternalProcess.Ready;
                        Result = InternalResult.Ok;
                        OnCheckPointWritten();
                    }
                    else
                    {
                        // With a reported key of 0 there is nothing to reset, so the error is
                        // raised directly.
                        if (CheckPointKey!=0)
                        {
                            (_checkPoint as IHSMapTag).SetNewActiveKey(0);
                            _checkPoint.ApplyChanges(out _request);
                            _request?.AssignEvents(this);
                            if (_request == null)
                                OnEndHandling(null);
                        }
                        else
                        {
                            _SetWrongCheckPointError();
                            OnErrorEvent();
                        }
                    }
                }
            }
            catch
            {
                Request = RequestState.Ready;
                Process = InternalProcess.Ready;
                Result = InternalResult.Error;
                return false;
            }
            return true;

        }
        /// <summary>
        /// Same flow as the key overload, but it compares the value read back. The reset still sets
        /// key 0, and OnEndHandling then compares the value the device reports after that reset.
        /// </summary>
        public bool WriteCheckPoint(string checkPoint)
        {
            if (Process != InternalProcess.Ready)
                return false;
            try
            {
                Request = RequestState.InProgress;
                Process = InternalProcess.WritingCheckPointValue;
                Result = InternalResult.NoResult;
                _CheckPointValueToWrite = checkPoint;
                (_checkPoint as IHSMapTag).SetNewActiveValue(checkPoint);
                _checkPoint.ApplyChanges(out _request);
                _request?.AssignEvents(this);
                if (_request == null)
                {
                    // CheckPointKey and CheckPointValue are read back from the device after this write.
                    CheckPointKey = (_checkPoint as IHSMapTag).ActiveKey();
                    string value;
                    (_checkPoint as IHSMapTag).ActiveValue(out value);
                    CheckPointValue = value;
                    if (CheckPointValue == _CheckPointValueToWrite)
                    {
                        Request = RequestState.Ready;
                        Process = InternalProcess.Ready;
                        Result = InternalResult.Ok;
                        OnCheckPointWritten();
                    }
                    else
                    {
                        // With a key already at 0, the mismatch is reported at once.
                        if(CheckPointKey != 0)
                        {
                            (_checkPoint as IHSMapTag).SetNewActiveKey(0);
                            _checkPoint.ApplyChanges(out _request);
                            _request?.AssignEvents(this);
                            if (_request == null)
                                OnEndHandling(null);
                        }
                        else
                        {
                            _SetWrongCheckPointError();
                            OnErrorEvent();
                        }
                    }
                }
            }
            catch
            {
                Request = RequestState.Ready;
                Process = InternalProcess.Ready;
                Result = InternalResult.Error;
                return false;
            }
            return true;
        }

        public bool ReadSettings()
        {
            return false;
        }
        public bool WriteSettings(List<SettingInfo> settings)
        {
            return false;
        }
        public bool ReadAnalogValues()
        {
            return false;
        }
        public string GetAnalogValuesAsString()
        {
            return string.Empty;
        }
        /// <summary>
        /// Marks the device Disconnected immediately, with no Ready guard, so it can cut across a
        /// pending operation. The Disconnected event fires later, from OnStatus while Process is
        /// Disconnecting.
        /// </summary>
        public bool Disconnect()
        {
            Status = DeviceStatus.Disconnected;
            Request = RequestState.InProgress;
            Process = InternalProcess.Disconnecting;
            Result = InternalResult.NoResult;
            bool ret= _device.Disconnect();
            return ret; 
        }
        /// <summary>
        /// Clears _loaded so that a later Load or LoadStatic runs the full sequence again and
        /// replaces the entry point and device objects.
        /// </summary>
        public bool UnLoad()
        {
            bool ret = true;
            try
            {
                _addressFunc = IntPtr.Zero;
                _handleDll = IntPtr.Zero;
                _loaded = false;
            }
            catch { ret = false; }
            return ret;
        }

        /// <summary>
        /// Each event is raised with null arguments unless a caller passes some. Handlers read the
        /// outcome from the sender's Status, Result, Error and checkpoint properties.
        /// </summary>
        public event EventHandler<DeviceStatusEventArgs> Connected;
        protected virtual void OnConnected(DeviceStatusEventArgs eventArg = null)
        {
            Connected?.Invoke(this, eventArg);
        }
        public event EventHandler<DeviceStatusEventArgs> ErrorEvent;
        protected virtual void OnErrorEvent(DeviceStatusEventArgs eventArg = null)
        {
            ErrorEvent?.Invoke(this, eventArg);
        }
        public event EventHandler<DeviceStatusEventArgs> FindBegun;
        protected virtual void OnFindBegun(DeviceStatusEventArgs eventArg = null)
        {
            FindBegun?.Invoke(this, eventArg);
        }
        public event EventHandler<DeviceStatusEventArgs> FindEnded;
        protected virtual void OnFindEnded(DeviceStatusEventArgs eventArg = null)
        {
            FindEnded?.Invoke(this, eventArg);
        }
        public event EventHandler<DeviceStatusEventArgs> Found;
        protected virtual void OnFound(DeviceStatusEventArgs eventArg = null)
        {
            Found?.Invoke(this, eventArg);
        }
        public event EventHandler<DeviceStatusEventArgs> Disconnected;
        protected virtual void OnDisconnected(DeviceStatusEventArgs eventArg = null)
        {
            Disconnected?.Invoke(this, eventArg);
        }
        public event EventHandler<DeviceStatusEventArgs> TestingModeChecked;
        protected virtual void OnTestingModeChecked(DeviceStatusEventArgs eventArg = null)
        {
            TestingModeChecked?.Invoke(this, eventArg);
        }
        public event EventHandler<DeviceStatusEventArgs> CheckPointRead;
        protected virtual void OnCheckPointRead(DeviceStatusEventArgs eventArg = null)
        {
            CheckPointRead?.Invoke(this, eventArg);
        }
        public event EventHandler<DeviceStatusEventArgs> CheckPointWritten;
        protected virtual void OnCheckPointWritten(DeviceStatusEventArgs eventArg = null)
        {
            CheckPointWritten?.Invoke(this, eventArg);
        }
        public event EventHandler<DeviceStatusEventArgs> SettingsRead;
        protected virtual void OnSettingsRead(DeviceStatusEventArgs eventArg = null)
        {
            SettingsRead?.Invoke(this, eventArg);
        }
        public event EventHandler<DeviceStatusEventArgs> SettingsWritten;
        protected virtual void OnSettingsWritten(DeviceStatusEventArgs eventArg = null)
        {
            SettingsWritten?.Invoke(this, eventArg);
        }
        public event EventHandler<DeviceStatusEventArgs> ProgressDone;
        protected virtual void OnProgressDone(DeviceStatusEventArgs eventArg = null)
        {
            ProgressDone?.Invoke(this, eventArg);
        }
        public event EventHandler<DeviceStatusEventArgs> ActivationStarted;
        protected virtual void OnActivationStarted(DeviceStatusEventArgs eventArg = null)
        {
            ActivationStarted?.Invoke(this, eventArg);
        }
        public event EventHandler<DeviceStatusEventArgs> ActivationEnded;
        protected virtual void OnActivationEnded(DeviceStatusEventArgs eventArg = null)
        {
            ActivationEnded?.Invoke(this, eventArg);
        }
        public event EventHandler<DeviceStatusEventArgs> AnalogValuesRead;
        protected virtual void OnAnalogValuesRead(DeviceStatusEventArgs eventArg = null)
        {
            AnalogValuesRead?.Invoke(this, eventArg);
        }
        public event EventHandler<DeviceStatusEventArgs> TimeOut;
        protected virtual void OnTimeOut(DeviceStatusEventArgs eventArg = null)
        {
            TimeOut?.Invoke(this, eventArg);
        }

        /// <summary>
        /// SuppressFinalize stops the finalizer from running the cleanup a second time after an
        /// explicit Dispose.
        /// </summary>
        public void Dispose()
        {
            _InternalDispose();
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Guarded by _disposed, so Dispose and the finalizer can both reach it safely. It drops
        /// every native object reference and marks the instance unloaded.
        /// </summary>
        protected virtual void _InternalDispose()
        {
            if (_disposed)
                return;
            UnLoad();
            _handleDll = IntPtr.Zero;
            _addressFunc=IntPtr.Zero;
            _CreateEntry=null;
            _loaded = false;
            _entryPoint = null;
            _device = null;
            _tagsList = null;
            _request = null;
            _checkPoint = null;
            _testingMode = null;
            _disposed = true;
        }
        /// <summary>
        /// Runs the same cleanup when Dispose was never called.
        /// </summary>
        ~SybenorDeviceModel()
        {
            _InternalDispose();
        }

    }

}
