using System;
using System.Collections.Generic;

namespace DradaFen
{
    /// <summary>
    /// A device model as DeviceStatusWindow drives it: each request starts an operation on the
    /// device and returns whether it was started; how it ended is reported by the events, and the
    /// state is read through DeviceState.
    /// </summary>
    public interface IDeviceModel
    {
        DeviceInfo Device { get; }
        IDeviceState DeviceState { get; }

        bool Load();
        bool LoadStatic();
        bool BeginFind(FindInfo info);
        bool EndFind();
        void Connect(ConnectInfo connectInfo);
        bool CheckTestingMode();
        bool ReadCheckPoint();
        bool WriteCheckPoint(uint checkPoint);
        bool WriteCheckPoint(string checkPoint);
        bool ReadSettings();
        bool WriteSettings(List<SettingInfo> settings);
        bool ReadAnalogValues();
        string GetAnalogValuesAsString();
        bool Disconnect();
        bool UnLoad();

        event EventHandler<DeviceStatusEventArgs> Connected;
        event EventHandler<DeviceStatusEventArgs> ErrorEvent;
        event EventHandler<DeviceStatusEventArgs> FindBegun;
        event EventHandler<DeviceStatusEventArgs> FindEnded;
        event EventHandler<DeviceStatusEventArgs> Found;
        event EventHandler<DeviceStatusEventArgs> Disconnected;
        event EventHandler<DeviceStatusEventArgs> TestingModeChecked;
        event EventHandler<DeviceStatusEventArgs> CheckPointRead;
        event EventHandler<DeviceStatusEventArgs> CheckPointWritten;
        event EventHandler<DeviceStatusEventArgs> SettingsRead;
        event EventHandler<DeviceStatusEventArgs> SettingsWritten;
        event EventHandler<DeviceStatusEventArgs> ProgressDone;
        event EventHandler<DeviceStatusEventArgs> ActivationStarted;
        event EventHandler<DeviceStatusEventArgs> ActivationEnded;
        event EventHandler<DeviceStatusEventArgs> AnalogValuesRead;
        event EventHandler<DeviceStatusEventArgs> TimeOut;
    }
}
