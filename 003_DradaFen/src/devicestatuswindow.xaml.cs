/*
 * Hosts a WPF window that finds, connects to and drives a device through a shared model object,
 * and logs each step. Model events may arrive on other threads, so every list, label and button
 * update is queued to the window's Dispatcher. ExecuteParameters sorts a controller's parameters
 * into a setting batch and check-point writes. _ExecuteNextParameter then runs them one step at a
 * time, with each written event starting the next step. Closing is turned into hiding until
 * CanBeClosed(true) is called or the host main window closes. Only then is the shared model
 * released.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace DradaFen;

/// <summary>
/// One setting to be written: Section and Name come from splitting a parameter key on '@', and
/// Value is the parameter value unchanged.
/// </summary>
public class SettingInfo
{
    public string Section = "";
    public string Name = "";
    public string Value = "";
}

/// <summary>
/// Carries no data; handlers read the current state from the model's DeviceState and Device
/// instead.
/// </summary>
public class DeviceStatusEventArgs : EventArgs
{
}

public static class SybenorDeviceModelFactory
{
    /// <summary>
    /// Lazily creates the single model; repeated calls return the same object until
    /// ReleaseSybenorDeviceModel runs.
    /// </summary>
    public static IDeviceModel GetSybenorDeviceModel()
    {
        // The model is created on first request and kept until ReleaseSybenorDeviceModel, so every
        // caller gets the same instance.
        if (_model == null) _model = new SybenorDeviceOleModel();

        return _model;
    }

    /// <summary>
    /// Disposes the shared model and clears the field, so the next GetSybenorDeviceModel builds a
    /// new one; it expects a model to have been created first.
    /// </summary>
    public static void ReleaseSybenorDeviceModel()
    {
        _model.Dispose();
        _model = null;
    }

    private static SybenorDeviceOleModel _model = null;
}

public partial class DeviceStatusWindow : Window
{
    #region Ключ проверочной точки ................................................

    /// <summary>
    /// Returns the number in the first space-separated token, with '[' and ']' trimmed from both
    /// ends. For example, "[12] выход" gives tokens "[12]" and "выход", then "12]", then "12", then
    /// 12. An empty or all-space string returns 0, and so does a first token that is not an
    /// unsigned number, because TryParse leaves cpKey at 0.
    /// </summary>
    public uint ParseCheckPointKey(string cpStr)
    {
        var arrayOfSepar = new[] { ' ' };
        var bracketFrom = '[';
        var bracketTo = ']';

        // RemoveEmptyEntries drops runs of spaces, so leading spaces do not make an empty first
        // token.
        var cpArray = cpStr.Split(arrayOfSepar, StringSplitOptions.RemoveEmptyEntries);

        if (cpArray.Length == 0) return 0;

        var bracketKey = cpArray[0].Trim(bracketFrom).Trim(bracketTo);
        uint.TryParse(bracketKey, out var cpKey);

        return cpKey;
    }

    #endregion Ключ проверочной точки ................................................

    public DeviceStatusWindow()
    {
        InitializeComponent();

        // Port names are read once here; ports added later do not appear until a new window is
        // built.
        _ports = SerialPort.GetPortNames();
        comboBoxPort.ItemsSource = _ports.ToList();
        comboBoxPort.SelectedIndex = 0;

        comboBoxRate.ItemsSource = _rates.ToList();
        comboBoxRate.SelectedIndex = 0;

        // Connect stays disabled until a device is found; _UpdateButtonsState enables it on Found
        // or Connected.
        buttonConnect.IsEnabled = false;
        buttonConnect.Content = "Подключить";

        _model = SybenorDeviceModelFactory.GetSybenorDeviceModel();

        // Handlers are attached before Load, so events raised while loading already reach this
        // window.
        _model.ErrorEvent += OnErrorEvent;

        _model.Connected += OnConnected;
        _model.Disconnected += OnDisconnected;

        _model.FindBegun += OnFindBegun;
        _model.FindEnded += OnFindEnded;
        _model.Found += OnFound;

        _model.SettingsRead += OnSettingsRead;
        _model.SettingsWritten += OnSettingsWritten;

        _model.TestingModeChecked += OnTestingModeChecked;
        _model.CheckPointRead += OnCheckPointRead;
        _model.CheckPointWritten += OnCheckPointWritten;

        _model.ProgressDone += OnProgressDone;

        _model.ActivationStarted += OnActivationStarted;
        _model.ActivationEnded += OnActivationEnded;

        _model.AnalogValuesRead += OnAnalogValuesRead;

        _model.TimeOut += OnTimeOut;

        _model.Load();

        // The window only hides until the host's main window closes; then it closes for good and
        // the shared model is released.
        var mainWindow = Application.Current?.MainWindow;
        if (mainWindow != null && mainWindow != this)
            mainWindow.Closed += (sender, e) => { CanBeClosed(true); Close(); };
        // The window's Closed event releases the shared model; any later call to
        // GetSybenorDeviceModel creates a fresh one.
        Closed += (sender, e) => SybenorDeviceModelFactory.ReleaseSybenorDeviceModel();
    }

    /// <summary>
    /// Starts a search for one address on the serial port or the Ethernet endpoint, whichever the
    /// check box selects.
    /// </summary>
    private void ButtonFind_Click(object sender, RoutedEventArgs e)
    {
        // No new search is started while the model is activating.
        if (_model.DeviceState.Status == DeviceStatus.Activating) return;

        var findInfo = new FindInfo();
        findInfo.ComPort = (string)comboBoxPort.SelectedItem;
        // The unboxing cast works because _rates holds uint values, so the selected item is a
        // boxed uint.
        findInfo.BaudRate = (uint)comboBoxRate.SelectedItem;

        // An empty or unparsable address gives 0, as does an empty TCP port below.
        ushort.TryParse(textBoxAddress.Text, out var beginAddress);
        findInfo.BeginAddress = beginAddress;
        // Begin and end are equal, so exactly one address is scanned.
        findInfo.EndAddress = findInfo.BeginAddress;

        findInfo.Ethernet = checkBoxIP.IsChecked == true;
        findInfo.IP = textBoxIPAddress.Text;

        int.TryParse(textBoxTCP.Text, out var tcpPort);
        findInfo.Port = tcpPort;

        _SetFindLogEntry(findInfo);

        var findStarted = _model.BeginFind(findInfo);
        if (!findStarted)
            _SetWaitLogEntry();
    }

    /// <summary>
    /// Toggles the link: disconnects when connected, otherwise connects to the device the last
    /// search reported.
    /// </summary>
    private void ButtonConnect_Click(object sender, RoutedEventArgs e)
    {
        if (_model.DeviceState.Status == DeviceStatus.Activating) return;

        if (_model.DeviceState.Status == DeviceStatus.Connected)
        {
            _SetDisconnectLogEntry();
            _model.Disconnect();
            // The UI is refreshed and logged right away by calling the Disconnected handler
            // directly, as if the model had raised the event.
            OnDisconnected(this, null);
        }
        else
        {
            // All connection data is copied from _model.Device, so this branch relies on an
            // earlier find having filled it.
            var connectInfo = new ConnectInfo();
            connectInfo.Address = _model.Device.Address;
            connectInfo.BaudRate = _model.Device.BaudRate;
            connectInfo.ComPort = _model.Device.ComPort;
            connectInfo.CreationDateTime = _model.Device.CreationDateTime;
            connectInfo.DeviceType = _model.Device.DeviceType;
            connectInfo.Number = _model.Device.Number;
            connectInfo.Version = _model.Device.Version;
            connectInfo.Ethernet = _model.Device.Ethernet;
            connectInfo.IP = _model.Device.IP;
            connectInfo.Port = _model.Device.Port;

            _SetConnectLogEntry(connectInfo);
            _model.Connect(connectInfo);
        }
    }

    #region Перечень очерёдности параметров.................................................
    /// <summary>
    /// Pending command queues for one ExecuteParameters call; null means no chain is running, which
    /// makes completion events ignore _ExecuteNextParameter.
    /// </summary>
    private Dictionary<string, string> _internalSettingCommands = null;
    /// <summary>
    /// Index of the next setting to send; it jumps to the setting count once the whole batch is
    /// sent.
    /// </summary>
    private int _currentSettingCommandIndex = 0;
    private Dictionary<string, string> _internalCPCommands = null;
    /// <summary>
    /// Index of the next check-point entry; it advances by one per write.
    /// </summary>
    private int _currentCPCommandIndex = 0;
    #endregion Перечень очерёдности параметров.................................................


    #region Требования обязательных методов системы, названия методов не менять

    /// <summary>
    /// Set false on the first Activated event of the window.
    /// </summary>
    public bool IsFirstStart { get; set; } = true;
    /// <summary>
    /// When true, the next completed connect, check-point read, analog read or finished command
    /// chain closes the window once and clears this flag.
    /// </summary>
    public bool AutomaticClose { set; get; } = false;
    /// <summary>
    /// Decides whether a blocked close hides the window or leaves it visible.
    /// </summary>
    public bool CanHide { set; get; } = true;
    /// <summary>
    /// Holds the analog values text from the last completed analog read.
    /// </summary>
    public string Result { set; get; } = "";

    private readonly uint[] _rates = { 115200, 19200 };
    private string[] _ports = null;
    private IDeviceModel _model = null;
    /// <summary>
    /// Ready means connected with no timeout seen; once OnTimeOut sets the flag, this returns false
    /// even while connected.
    /// </summary>
    public bool IsModelReady()
    {
        if (IsTimeOut()) return false;

        return _model?.DeviceState.Status == DeviceStatus.Connected;
    }

    /// <summary>
    /// Starts true at each ExecuteParameters call; errors, timeouts and writes that fail to start
    /// set it to false.
    /// </summary>
    private bool _resultOfCommands = true;
    public bool IsResultOk()
    {
        return _resultOfCommands;
    }

    private bool _timeOutHappened = false;
    public bool IsTimeOut()
    {
        return _timeOutHappened;
    }

    /// <summary>
    /// Logs and asks the model to read the check point; the result arrives later through
    /// OnCheckPointRead.
    /// </summary>
    public bool ReadCheckPoint()
    {
        _SetReadCheckPointLogEntry();
        return _model.ReadCheckPoint();
    }

    /// <summary>
    /// Returns whether the model accepted the write; completion is reported by OnCheckPointWritten.
    /// </summary>
    public bool WriteCheckPoint(uint checkPoint)
    {
        _SetWriteCheckPointLogEntry(checkPoint);
        return _model.WriteCheckPoint(checkPoint);
    }

    public bool WriteCheckPoint(string checkPoint)
    {
        _SetWriteCheckPointLogEntry(checkPoint);
        return _model.WriteCheckPoint(checkPoint);
    }

    /// <summary>
    /// Each setting is logged before the model gets the whole list; OnSettingsWritten reports the
    /// end.
    /// </summary>
    public bool WriteSettings(List<SettingInfo> settings)
    {
        _SetWriteSettingsLogEntry(settings);
        return _model.WriteSettings(settings);
    }

    public bool ReadAnalogValues()
    {
        _SetReadAnalogValuesLogEntry();
        return _model.ReadAnalogValues();
    }
    #endregion Требования обязательных методов системы, названия методов не менять

    #region Методы, вызываемые из контроллера при выполнении команд

    // Последовательность параметров
    // 1. ЕТМ (Контрольный выход)
    // 2. ТОВ время отключения выключателя (Регулируемые параметры)
    // 3. тсигн время действия сигнала (Регулируемые параметры)
    // 4. тблок время блокировки (Регулируемые параметры)
    // 5. IЭТМ ток срабатывания первой ступени (Регулируемые параметры)
    // 6. IЭТО ток срабатывания второй ступени (Регулируемые параметры)


    public Dictionary<string, string> ExecuteParameters(Dictionary<string, string> parameters)
    {
        // сбрасывается в false при ошибке или превышении времени ожидания in OnErrorEvent(), in OnTimeOut()
        _resultOfCommands = true;
        // Only an analog read of this call fills Result again.
        Result = "";


        // Collects parameters this window does not handle, so the caller gets them back.
        var internalParameters = new Dictionary<string, string>();

        foreach (var p in parameters)
        {
            // Any key starting with "AV" switches the whole call to an analog read. The other
            // parameters are neither run nor returned, and the result is an empty dictionary.
            if (p.Key.StartsWith("AV"))
            {
                _ExecuteAV();
                return internalParameters;
            }
        }




        // Fresh queues and zeroed indices replace any earlier chain before the new one starts.
        _internalSettingCommands = new Dictionary<string, string>();
        _currentSettingCommandIndex = 0;
        _internalCPCommands = new Dictionary<string, string>();
        _currentCPCommandIndex = 0;

        string cpKey = null, cpValue = null;
        string settingKey = null, settingValue = null;

        foreach (var p in parameters)
        {
            // "Контрольный выход"
            if (p.Key.StartsWith("Контрольный выход"))
            {
                cpKey = p.Key;
                cpValue = p.Value;
                // Keys come from a dictionary and are unique, so Add cannot meet a duplicate here.
                _internalCPCommands.Add(cpKey, cpValue);

                continue;
            }

            //  "Регулируемые параметры"
            if (p.Key.StartsWith("Регулируемые параметры"))
            {
                settingKey = p.Key;
                settingValue = p.Value;
                _internalSettingCommands.Add(settingKey, settingValue);

                continue;
            }

            // все остальные параметры
            internalParameters.Add(p.Key, p.Value);
        }

        // Starts only the first step; the rest runs as written events arrive, so the method
        // returns before the device work ends.
        _ExecuteNextParameter();

        return internalParameters;
    }

    private bool _ExecuteAV()
    {
        return ReadAnalogValues();
    }

    /// <summary>
    /// Advances the command chain by one step. All settings go first as one batch, then check
    /// points one by one. For 2 settings and 1 check point: the first call sends both settings and
    /// sets the index to 2. OnSettingsWritten then sends the check point and moves its index to 1.
    /// OnCheckPointWritten finds both queues exhausted and ends the chain.
    /// </summary>
    private void _ExecuteNextParameter()
    {
        // A completion event after the chain has ended, or before one starts, does nothing here.
        if (_internalSettingCommands == null || _internalCPCommands == null) return;

        // With empty queues Count - 1 is -1, so index 0 already counts as done and the chain ends
        // on the first call.
        if(_currentSettingCommandIndex > _internalSettingCommands.Count - 1 && _currentCPCommandIndex > _internalCPCommands.Count - 1)
        {
            _internalSettingCommands.Clear();
            // Setting the queues to null marks the chain as finished for the guard above.
            _internalSettingCommands = null;

            _internalCPCommands.Clear();
            _internalCPCommands = null;

            if (AutomaticClose)
            {
                AutomaticClose = false;
                // Close is queued on the Dispatcher because this can run on a model event thread.
                Dispatcher.BeginInvoke(new CloseThisWindowCallback(_CloseThisWindow), Array.Empty<object>());
            }

            return;
        }

        // регулируемые параметры
        if (_currentSettingCommandIndex <= _internalSettingCommands.Count - 1)
        {
            var settingsInfo = new List<SettingInfo>();
            foreach (var setting in _internalSettingCommands)
            {
                var settingInfo = new SettingInfo();

                var settingKeyDevide = new[] { '@' };
                // Keys must hold an '@' with text on both sides, as in "Регулируемые
                // параметры@ТОВ" giving Section "Регулируемые параметры" and Name "ТОВ"; with no
                // second part, index 1 is out of range.
                var settingStrings = setting.Key.Split(settingKeyDevide, StringSplitOptions.RemoveEmptyEntries);

                settingInfo.Section = settingStrings[0];
                settingInfo.Name = settingStrings[1];
                settingInfo.Value = setting.Value;

                settingsInfo.Add(settingInfo);
            }

            // The index is moved past the batch before writing, so the OnSettingsWritten callback
            // goes on to check points.
            _currentSettingCommandIndex = _internalSettingCommands.Count;
            if (!WriteSettings(settingsInfo))
            {
                _resultOfCommands = false;
                // If the write was refused, no written event will come, so the chain is advanced
                // here directly to avoid stalling.
                _ExecuteNextParameter();
            }

            return;
        }

        // контрольный выход
        if (_currentCPCommandIndex <= _internalCPCommands.Count - 1)
        {
            var cpCommand = _internalCPCommands.ElementAt(_currentCPCommandIndex);
            // The check-point number is taken from the parameter value, not its key, through
            // ParseCheckPointKey.
            var cpKey = ParseCheckPointKey(cpCommand.Value);

            // Incremented before the write so that both the written event and the failure path
            // move to the next entry.
            _currentCPCommandIndex++;
            if (!WriteCheckPoint(cpKey))
            {
                _resultOfCommands = false;
                _ExecuteNextParameter();
            }
            
            return;
        }
    }
    #endregion Методы, вызываемые из контроллера при выполнении команд

    #region Работа класса

    #region Подробнее про Update табло журнала
    // Блокировка обновлений по событиям таблицы журнала.
    // Так как события вызываются из других потоков, то возникает ошибка доступа к родительскому потоку по таймауту.
    // https://learn.microsoft.com/en-us/dotnet/desktop/wpf/controls/dispatcher-concepts?view=netframeworkdesktop-4.8
    #endregion Подробнее про Update табло журнала


    private void _CloseThisWindow()
    {
        Close();
    }
    /// <summary>
    /// Runs on the UI thread. It adds a line such as "14:03:07 &gt;&gt;  Поиск завершен" and
    /// scrolls it into view so the newest entry is visible.
    /// </summary>
    private void _UpdateListBox(string logStr)
    {
        var time = DateTime.Now;
        var logItem = time.ToString("HH:mm:ss") + " " + _logPrefix + "  " + logStr;
        listBoxLog.Items.Add(logItem);

        var item = listBoxLog.Items[listBoxLog.Items.Count - 1];
        listBoxLog.ScrollIntoView(item);
    }

    private void _UpdateDeviceInfo()
    {
        textDevice.Text = _model.Device.Number.ToString();
        textType.Text = _model.Device.DeviceType;
        // CreationDateTime is an OLE Automation date number; '/' in the format is the culture's
        // date separator.
        textVersion.Text = _model.Device.Version + " от " + DateTime.FromOADate(_model.Device.CreationDateTime).ToString("dd/MM/yyyy");

        switch (_model.DeviceState.Status)
        {
            case DeviceStatus.Connected:
                textState.Text = "подключено";
                break;
            case DeviceStatus.Activating:
                textState.Text = "подключение...";
                break;
            default:
                textState.Text = "не подключено";
                break;
        }
    }

    /// <summary>
    /// Statuses other than these three, such as Activating, leave the buttons as they are.
    /// </summary>
    private void _UpdateButtonsState()
    {
        switch (_model.DeviceState.Status)
        {
            case DeviceStatus.Connected:
                buttonConnect.IsEnabled = true;
                buttonConnect.Content = "Отключить";
                buttonFind.IsEnabled = false;
                break;
            case DeviceStatus.Disconnected:
                buttonConnect.IsEnabled = false;
                buttonConnect.Content = "Подключить";
                buttonFind.IsEnabled = true;
                break;
            case DeviceStatus.Found:
                buttonConnect.IsEnabled = true;
                buttonConnect.Content = "Подключить";
                buttonFind.IsEnabled = true;
                break;
        }
    }

    /// <summary>
    /// Queues the log line on the UI thread; this and the two helpers below may be called from
    /// model threads.
    /// </summary>
    private void _AddLogEntry(string logStr)
    {
        Dispatcher.BeginInvoke(new UpdateListBoxCallback(_UpdateListBox), logStr);
    }
    private void _SetButtons()
    {
        Dispatcher.BeginInvoke(new UpdateButtonsStateCallback(_UpdateButtonsState), Array.Empty<object>());
    }
    private void _FillDeviceInfo()
    {
        Dispatcher.BeginInvoke(new UpdateDeviceInfoCallback(_UpdateDeviceInfo), Array.Empty<object>());
    }

    private void _SetReadCheckPointLogEntry()
    {
        var logStr = "Чтение: контрольный выход";
        _AddLogEntry(logStr);

    }
    private void _SetOnReadCheckPointLogEntry()
    {
        var logStr = "Чтение завершено: \"" + _model.DeviceState.CheckPointValue + "\"";
        _AddLogEntry(logStr);
    }

    private void _SetWriteCheckPointLogEntry(uint checkPoint)
    {
        var logStr = "Запись: контрольный выход " + checkPoint;
        _AddLogEntry(logStr);
    }
    private void _SetWriteCheckPointLogEntry(string checkPoint)
    {
        var logStr = "Запись: контрольный выход \"" + checkPoint + "\"";
        _AddLogEntry(logStr);
    }
    private void _SetOnWrittenCheckPointLogEntry()
    {
        var logStr = "Запись завершена: \"" + _model.DeviceState.CheckPointValue + "\"";
        _AddLogEntry(logStr);
    }

    private void _SetWriteSettingsLogEntry(List<SettingInfo> settings)
    {
        foreach (var s in settings)
        {
            var logStr = "Запись уставки: \"" + s.Name + "\" <-- \"" + s.Value + "\"";
            _AddLogEntry(logStr);
        }
    }

    private void _SetReadAnalogValuesLogEntry()
    {
        var logStr = "Чтение текущих значений аналоговых входов";
        _AddLogEntry(logStr);
    }

    private void _SetOnAnalogValuesReadLogEntry()
    {
        var logStr = "Чтение завершено";
        _AddLogEntry(logStr);
    }

    private void _SetOnWrittenSettingsLogEntry()
    {
        var logStr = "Запись уставок завершена";
        _AddLogEntry(logStr);
    }



    private void _SetErrorLogEntry()
    {
        var logStr = "Ошибка " + _model.DeviceState.Error.Source + ": " + _model.DeviceState.Error.WideDescription;
        _AddLogEntry(logStr);
    }
    private void _SetTimeOutLogEntry()
    {
        var logStr = "Ошибка: превышено время ожидания ответа от устройства";
        _AddLogEntry(logStr);
    }

    /// <summary>
    /// The log shows IP and TCP port for Ethernet, or COM port and baud rate otherwise, followed by
    /// the device address.
    /// </summary>
    private void _SetFindLogEntry(FindInfo findInfo)
    {
        var logStr = string.Empty;
        if (findInfo.Ethernet)
            logStr = "Поиск: " + findInfo.IP + ", " +
                    findInfo.Port +", " + findInfo.BeginAddress;
        else
            logStr = "Поиск: " + findInfo.ComPort + ", " +
                    findInfo.BaudRate + ", " + findInfo.BeginAddress;

        _AddLogEntry(logStr);
    }
    private void _SetFoundLogEntry()
    {
        var logStr = "Найдено: №" + _model.Device.Number
            + ", тип " + _model.Device.DeviceType
            + ", версия " + _model.Device.Version
            + " от " + DateTime.FromOADate(_model.Device.CreationDateTime).ToString("dd/MM/yyyy");
        _AddLogEntry(logStr);
    }

    private void _SetConnectLogEntry(ConnectInfo connectInfo)
    {
        var logStr = string.Empty;
        if (connectInfo.Ethernet)
            logStr = "Подключение: " + connectInfo.IP + ", " +
                    connectInfo.Port + ", " + connectInfo.Address;
        else
            logStr = "Подключение: " + connectInfo.ComPort + ", " +
                    connectInfo.BaudRate + ", " + connectInfo.Address;
        _AddLogEntry(logStr);
    }

    private void _SetWaitLogEntry()
    {
    }
    private void _SetFindEndedLogEntry()
    {
        var logStr = "Поиск завершен";
        _AddLogEntry(logStr);
    }
    private void _SetConnectedLogEntry()
    {
        var logStr = "Подключено: №" + _model.Device.Number
            + ", тип " + _model.Device.DeviceType
            + ", версия " + _model.Device.Version
            + " от " + DateTime.FromOADate(_model.Device.CreationDateTime).ToString("dd/MM/yyyy");
        _AddLogEntry(logStr);
    }
    private void _SetDisconnectLogEntry()
    {
        var logStr = "Отключение устройства...";
        _AddLogEntry(logStr);
    }
    private void _SetDisconnectedLogEntry()
    {
        var logStr = "Устройство отключено";
        _AddLogEntry(logStr);
    }

    private void _SetActivationStartedLogEntry()
    {
        var logStr = "Чтение файла конфигурации...";
        _AddLogEntry(logStr);
    }
    private void _SetActivationEndedLogEntry()
    {
        var logStr = "Файл конфигурации считан";
        _AddLogEntry(logStr);
    }

    #region Блок обработки событий от библиотеки универсального проекта
    /// <summary>
    /// After a connect from an automatic run, the window closes. Window_Closing turns that into a
    /// hide unless CanBeClosed(true) was called.
    /// </summary>
    private void OnConnected(object sender, DeviceStatusEventArgs eventArg)
    {
        _FillDeviceInfo();
        _SetButtons();

        _SetConnectedLogEntry();

        if (AutomaticClose)
        {
            AutomaticClose = false;
            Dispatcher.BeginInvoke(new CloseThisWindowCallback(_CloseThisWindow), Array.Empty<object>());
        }
    }

    /// <summary>
    /// An error marks the current command run as failed but does not advance or stop the chain.
    /// </summary>
    private void OnErrorEvent(object sender, DeviceStatusEventArgs eventArg)
    {
        _resultOfCommands = false;

        _SetErrorLogEntry();
    }
    private void OnFindBegun(object sender, DeviceStatusEventArgs eventArg)
    {
        // ничего не делать сейчас
    }
    private void OnFindEnded(object sender, DeviceStatusEventArgs eventArg)
    {
        _SetFindEndedLogEntry();
    }
    private void OnFound(object sender, DeviceStatusEventArgs eventArg)
    {
        _FillDeviceInfo();
        _SetButtons();

        _SetFoundLogEntry();
    }
    private void OnDisconnected(object sender, DeviceStatusEventArgs eventArg)
    {
        _FillDeviceInfo();
        _SetButtons();

        _SetDisconnectedLogEntry();
    }

    private void OnTestingModeChecked(object sender, DeviceStatusEventArgs eventArg)
    {
        // для устройств Экра тестовый класс не нужен
    }
    private void OnCheckPointRead(object sender, DeviceStatusEventArgs eventArg)
    {
        _SetOnReadCheckPointLogEntry();

        if (AutomaticClose)
        {
            AutomaticClose = false;
            Dispatcher.BeginInvoke(new CloseThisWindowCallback(_CloseThisWindow), Array.Empty<object>());
        }
    }
    /// <summary>
    /// Each written check point drives the chain to its next step.
    /// </summary>
    private void OnCheckPointWritten(object sender, DeviceStatusEventArgs eventArg)
    {
        _SetOnWrittenCheckPointLogEntry();

        _ExecuteNextParameter();
    }

    private void OnSettingsRead(object sender, DeviceStatusEventArgs eventArg)
    {
    }
    /// <summary>
    /// The setting batch is complete; the chain continues with the check points.
    /// </summary>
    private void OnSettingsWritten(object sender, DeviceStatusEventArgs eventArg)
    {
        _SetOnWrittenSettingsLogEntry();

        _ExecuteNextParameter();
    }

    private void OnActivationStarted(object sender, DeviceStatusEventArgs eventArg)
    {
        _FillDeviceInfo();

        _SetActivationStartedLogEntry();
    }
    private void OnActivationEnded(object sender, DeviceStatusEventArgs eventArg)
    {
        _SetActivationEndedLogEntry();
    }
    private void OnAnalogValuesRead(object sender, DeviceStatusEventArgs eventArg)
    {
        // Result is filled before a possible automatic close, so the caller can read it after the
        // window goes away.
        Result = _model.GetAnalogValuesAsString();

        _SetOnAnalogValuesReadLogEntry();

        if (AutomaticClose)
        {
            AutomaticClose = false;
            Dispatcher.BeginInvoke(new CloseThisWindowCallback(_CloseThisWindow), Array.Empty<object>());
        }
    }

    private void OnProgressDone(object sender, DeviceStatusEventArgs eventArg)
    {
        // ничего не делать
    }

    /// <summary>
    /// Sets both the failed-result flag and the sticky timeout flag that IsModelReady checks.
    /// </summary>
    private void OnTimeOut(object sender, DeviceStatusEventArgs eventArg)
    {
        _resultOfCommands = false;
        _timeOutHappened = true;
        _SetTimeOutLogEntry();
    }
    #endregion Блок обработки событий от библиотеки универсального проекта

    #endregion Работа класса

    #region Окно закрывается только заданной командой
    private bool _canBeClosed = false;
    /// <summary>
    /// Must be called with true before Close actually closes the window; the main-window Closed
    /// handler does this.
    /// </summary>
    public void CanBeClosed(bool value)
    {
        _canBeClosed = value;
    }

    /// <summary>
    /// Blocked closes are cancelled and, if CanHide is set, the window is hidden instead, which
    /// keeps the model and its event handlers alive.
    /// </summary>
    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        if (!_canBeClosed)
        {
            e.Cancel = true;
            if (CanHide)
                Hide();
        }
    }
    #endregion Окно закрывается только заданной командой

    #region Запрет ввода нецелочисленных значений в Адрес
    private void TextBoxAddress_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        var re = new Regex("[^0-9]+"); // 0-9
        // Marking the event handled drops typed text that contains any non-digit.
        e.Handled = re.IsMatch(e.Text);
    }
    #endregion Запрет ввода нецелочисленных значений в Адрес

    #region Для задания первоначальных значений Повесить на событие Activated, снять после первого выполнения

    /// <summary>
    /// Only clears IsFirstStart the first time; later activations change nothing here.
    /// </summary>
    private void Window_Activated(object sender, EventArgs e)
    {
        // вызывается каждый  раз,когда  мы устанавливаем окно поверх любого другого окна, даже если оно само по себе уже является окном верхнего уровня (несвёрнуто и не спрятано за другим окном).
        if (IsFirstStart)
            IsFirstStart = false;
    }
    #endregion Для задания первоначальных значений Повесить на событие Activated, снять после первого выполнения


    // Чекбокс isChecked на форму - как условие между двумя контроллами textBox: SerialPort - EthernetIP, textRate - EthernetPort
    #region Ethernet connection ++++++++++++++++++++

    private void CheckBoxIP_Click(object sender, RoutedEventArgs e)
    {
        if (checkBoxIP.IsChecked == true)
        {
            labelIP.Visibility = Visibility.Visible;
            labelTCP.Visibility = Visibility.Visible;
            textBoxIPAddress.Visibility = Visibility.Visible;
            textBoxTCP.Visibility = Visibility.Visible;

            // Hidden keeps the controls' layout space, so switching modes does not move the other
            // fields.
            labelPort.Visibility = Visibility.Hidden;
            labelRate.Visibility = Visibility.Hidden;
            comboBoxPort.Visibility = Visibility.Hidden;
            comboBoxRate.Visibility = Visibility.Hidden;
        }

        else
        {
            labelIP.Visibility = Visibility.Hidden;
            labelTCP.Visibility = Visibility.Hidden;
            textBoxIPAddress.Visibility = Visibility.Hidden;
            textBoxTCP.Visibility = Visibility.Hidden;
            
            labelPort.Visibility = Visibility.Visible;
            labelRate.Visibility = Visibility.Visible;
            comboBoxPort.Visibility = Visibility.Visible;
            comboBoxRate.Visibility = Visibility.Visible;
        }
    }

    // Запрет ввода нецелочисленных значений в IP
    private void TextBoxIPAddress_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // The IP box also accepts dots; other characters are dropped, but the form of the address
        // is not checked.
        var re = new Regex("[^.0-9]+"); // 0-9
        e.Handled = re.IsMatch(e.Text);
    }

    // Запрет ввода нецелочисленных значений в TCP
    private void TextBoxTCP_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        var re = new Regex("[^0-9]+"); // 0-9
        e.Handled = re.IsMatch(e.Text);
    }
    #endregion Ethernet connection    ---------------------


    /// <summary>
    /// Delegate types passed to Dispatcher.BeginInvoke to run the UI updates on the window thread.
    /// </summary>
    public delegate void UpdateListBoxCallback(string logStr);
    public delegate void UpdateButtonsStateCallback();
    public delegate void UpdateDeviceInfoCallback();
    public delegate void CloseThisWindowCallback();

    #region Глобальные

    #region окно: создаётся в первую очередь

    /// <summary>
    /// Prefix placed after the timestamp of every log line.
    /// </summary>
    private string _logPrefix = ">>";
    #endregion окно: создаётся в первую очередь
    #endregion Глобальные
}
