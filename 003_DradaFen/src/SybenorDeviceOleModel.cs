/*
 * Adapts the test server's connector to the application's IDeviceModel and IDeviceState
 * interfaces. Commands such as find, connect, read and write of settings and check points are
 * forwarded to the connector, which answers through its events. Each OnOle* handler relays one of
 * those events as the matching public event of this class, with null event arguments. State
 * properties hold no data of their own: each read copies the connector's DeviceState into a cached
 * field and returns it, keeping the last copy when DeviceState is null. Connect is guarded by a
 * 30-second timer that raises TimeOut unless the connector's Connected event stops it first.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Threading.Tasks;
using SybenorTestServerV11;

namespace DradaFen
{
    internal class SybenorDeviceOleModel : IDeviceModel, IDeviceState, IDisposable
    {
        /// <summary>
        /// Win32 device-namespace prefix that BeginFind puts in front of the port name.
        /// </summary>
        const string _portPrefix = @"\\.\";
        private bool _disposed = false;
        /// <summary>
        /// The only link to the test server: every command and every state getter goes through it,
        /// and _InternalDispose sets it to null.
        /// </summary>
        private SybenorTestServerV11.SybenorTestConnector _sybenorConnector;
        private DeviceInfo _deviceInfo;
        private DeviceStatus _status;
        /// <summary>
        /// Each cached field here is overwritten by its getter on every property read, and is
        /// returned as it stands when the connector has no DeviceState.
        /// </summary>
        private RequestState _request;
        private InternalProcess _process;
        private InternalResult _result;
        private ProgressInfo _progress;
        private ErrorInfo _error;
        private UInt32 _checkPointKey;
        private string _checkPointValue;
        /// <summary>
        /// Armed by Connect and disarmed by OnOleConnected or by its own Elapsed handler, it limits
        /// how long a connect may go unanswered.
        /// </summary>
        private System.Timers.Timer _timerOut;

        /// <summary>
        /// Creates the server connector, the caches and the connect timer, and attaches the
        /// server's events to the OnOle* handlers.
        /// </summary>
        public SybenorDeviceOleModel()
        {
            _sybenorConnector = new SybenorTestConnector();
            _deviceInfo = new DeviceInfo();
            _progress = new ProgressInfo();
            _error = new ErrorInfo();
            // 30000 ms is the connect timeout. The timer starts disabled and AutoReset stays true,
            // so OnTimerEvent disables it to make it fire only once.
            _timerOut = new System.Timers.Timer(30000);
            _timerOut.Elapsed += OnTimerEvent;

            // The relays below raise the public events synchronously on whatever thread the
            // connector uses, with no marshaling to a UI thread.
            _sybenorConnector.Connected += OnOleConnected;
            _sybenorConnector.Disconnected += OnOleDisconnected;
            _sybenorConnector.ErrorEvent += OnOleErrorEvent;
            _sybenorConnector.FindStarted += OnOleFindStarted;
            _sybenorConnector.FindEnded += OnOleFindEnded;
            _sybenorConnector.Found += OnOleFound;
            _sybenorConnector.CheckPointRead += OnOleCheckPointRead;
            _sybenorConnector.CheckPointWritten += OnOleCheckPointWritten;
            _sybenorConnector.SettingsRead += OnOleSettingsRead;
            _sybenorConnector.SettingsWritten += OnOleSettingsWritten;
            _sybenorConnector.ProgressDone += OnOleProgressDone;
            _sybenorConnector.ActivationStarted += OnOleActivationStarted;
            _sybenorConnector.ActivationEnded += OnOleActivationEnded;
            _sybenorConnector.AnalogValuesRead += OnOleAnalogValuesRead;
        }

        #region sybenor ole answers

        /// <summary>
        /// сервер установил соединение с устройством
        /// </summary>
        protected void OnOleConnected()
        {
            // Stopping the timer before raising Connected keeps OnTimerEvent from reporting a
            // timeout for a connect that succeeded, provided the timer has not fired yet.
            _timerOut.Enabled = false;
            OnConnected();
        }

        /// <summary>
        /// разрыв соединения с устройством
        /// </summary>
        protected void OnOleDisconnected()
        {
            OnDisconnected();
        }

        /// <summary>
        /// произошло событие, приводящее к невыполнению запроса
        /// </summary>
        protected void OnOleErrorEvent()
        {
            OnErrorEvent();
        }

        /// <summary>
        /// сервер начал отвечать устройствам в указанном диапазоне адресов
        /// </summary>
        protected void OnOleFindStarted()
        {
            OnFindBegun();
        }
        
        /// <summary>
        /// сервер окончил искать устройство
        /// </summary>
        protected void OnOleFindEnded()
        {
            OnFindEnded();
        }

        /// <summary>
        /// сервер нашел хотя бы одно устройство
        /// </summary>
        protected void OnOleFound()
        {
            OnFound();
        }

        /// <summary>
        /// сервер считал текущий уровень доступа
        /// </summary>
        protected void OnOleCheckPointRead()
        {
            OnCheckPointRead();
        }

        /// <summary>
        /// сервер записал уровень доступа в текущий
        /// </summary>
        protected void OnOleCheckPointWritten()
        {
            OnCheckPointWritten();
        }

        /// <summary>
        /// сервер считал список уставок и сигналов
        /// </summary>
        protected void OnOleSettingsRead()
        {
            OnSettingsRead();
        }

        /// <summary>
        /// сервер записал в устройство указанные уставки
        /// </summary>
        protected void OnOleSettingsWritten()
        {
            OnSettingsWritten();
        }
      

        /// <summary>
        /// сервер закончил выполнение текущей задачи
        /// </summary>
        protected void OnOleProgressDone()
        {
            OnProgressDone();
        }
        
        /// <summary>
        /// сервер включил устройство на время тестирования
        /// </summary>
        protected void OnOleActivationStarted()
        {
            OnActivationStarted();
        }
        
        /// <summary>
        /// сервер выключил устройство по окончании тестирования
        /// </summary>
        protected void OnOleActivationEnded()
        {
            OnActivationEnded();
        }
        
        /// <summary>
        /// сервер считал значения аналоговых сигналов
        /// </summary>
        protected void OnOleAnalogValuesRead()
        {
            OnAnalogValuesRead();
        }     

        #endregion
        #region getters
        /// <summary>
        /// Copies every device field from the connector when it has a DeviceState. Otherwise it
        /// returns the cached info unchanged, which before any copy is the default built in the
        /// constructor.
        /// </summary>
        private DeviceInfo _GetDeviceInfo()
        {
            if (_sybenorConnector.DeviceState != null)
            {             
                _deviceInfo.ComPort = _sybenorConnector.DeviceState.Device.ComPort;
                _deviceInfo.BaudRate = _sybenorConnector.DeviceState.Device.BaudRate;
                _deviceInfo.Address = _sybenorConnector.DeviceState.Device.Address;
                _deviceInfo.DeviceType = _sybenorConnector.DeviceState.Device.DeviceType;
                _deviceInfo.Version = _sybenorConnector.DeviceState.Device.Version;
                _deviceInfo.ProtectionType = _sybenorConnector.DeviceState.Device.ProtectionType;
                _deviceInfo.Number = _sybenorConnector.DeviceState.Device.Number;
                _deviceInfo.Series = _sybenorConnector.DeviceState.Device.Series;
                _deviceInfo.ID = _sybenorConnector.DeviceState.Device.ID;
                _deviceInfo.CreationDateTime = _sybenorConnector.DeviceState.Device.CreationDateTime;
                _deviceInfo.IP = _sybenorConnector.DeviceState.Device.IP;
                _deviceInfo.Port = _sybenorConnector.DeviceState.Device.Port;
                // The connector reports Ethernet as a number: 0 maps to false and any other value
                // maps to true.
                if (_sybenorConnector.DeviceState.Device.Ethernet == 0)
                {
                    _deviceInfo.Ethernet = false;
                }
                else
                {
                    _deviceInfo.Ethernet = true;
                } 
            }
            return _deviceInfo;
        }

        /// <summary>
        /// Maps the server's status enum to this model's. A status without a case leaves _status as
        /// it was, so the previous status, or the enum default before any mapping, is returned.
        /// </summary>
        private DeviceStatus _GetDeviceStatus()
        {
            if (_sybenorConnector.DeviceState != null)
            {
                switch (_sybenorConnector.DeviceState.Status)
                {
                    case DeviceStatusEnum.Activating: _status = DeviceStatus.Activating; break;
                    case DeviceStatusEnum.Connected: _status = DeviceStatus.Connected; break;
                    case DeviceStatusEnum.Disconnected: _status = DeviceStatus.Disconnected; break;
                    case DeviceStatusEnum.Found: _status = DeviceStatus.Found; break;
                }
            }
            return _status;
        }

        /// <summary>
        /// Only RequestInProcess and RequestReady are mapped; any other value keeps the last mapped
        /// request state.
        /// </summary>
        private RequestState _GetRequestState()
        {
            if (_sybenorConnector.DeviceState != null)
            {
                switch (_sybenorConnector.DeviceState.Request)
                {
                    case RequestStateEnum.RequestInProcess: _request = RequestState.InProgress; break;
                    case RequestStateEnum.RequestReady: _request = RequestState.Ready; break;
                }
            }
            return _request;
        }

        /// <summary>
        /// WritingCheckPoint maps to WritingCheckPointKey and the rest map by name; an unlisted
        /// process keeps the previous value.
        /// </summary>
        private InternalProcess _GetInternalProcess()
        {
            if (_sybenorConnector.DeviceState != null)
            {
                switch (_sybenorConnector.DeviceState.Process)
                {
                    case InternalProcessEnum.Connecting: _process = InternalProcess.Connecting; break;
                    case InternalProcessEnum.Disconnecting: _process = InternalProcess.Disconnecting; break;
                    case InternalProcessEnum.Finding: _process = InternalProcess.Finding; break;
                    case InternalProcessEnum.ProcessReady: _process = InternalProcess.Ready; break;
                    case InternalProcessEnum.ReadingCheckPoint: _process = InternalProcess.ReadingCheckPoint; break;
                    case InternalProcessEnum.ReadingSetting: _process = InternalProcess.ReadingSetting; break;
                    case InternalProcessEnum.ReadingTestMode: _process = InternalProcess.ReadingTestMode; break;
                    case InternalProcessEnum.WritingCheckPoint: _process = InternalProcess.WritingCheckPointKey; break;
                    case InternalProcessEnum.WritingSetting: _process = InternalProcess.WritingSetting; break;
                }
            }
            return _process;
        }

        /// <summary>
        /// NoResult, OkResult and ErrorResult map to NoResult, Ok and Error; other values keep the
        /// last result.
        /// </summary>
        private InternalResult _GetInternalResult()
        {
            if (_sybenorConnector.DeviceState != null)
            {
                switch (_sybenorConnector.DeviceState.Result)
                {
                    case InternalResultEnum.ErrorResult: _result = InternalResult.Error; break;
                    case InternalResultEnum.NoResult: _result = InternalResult.NoResult; break;
                    case InternalResultEnum.OkResult: _result = InternalResult.Ok; break;
                }
            }
            return _result;
        }

        /// <summary>
        /// The connector's progress message and percent are copied into _progress on each read of
        /// Progress.
        /// </summary>
        private ProgressInfo _GetProgressInfo()
        {
            if (_sybenorConnector.DeviceState != null)
            {
                _progress.Message = _sybenorConnector.DeviceState.Progress.Message;
                _progress.Percent = _sybenorConnector.DeviceState.Progress.Percent;
            }
            return _progress;
        }

        private ErrorInfo _GetErrorInfo()
        {
            // Category, code, source and both descriptions are copied from the connector's error
            // on each read of Error.
            if (_sybenorConnector.DeviceState != null)
            {
                _error.Category = _sybenorConnector.DeviceState.Error.Category;
                _error.Code = _sybenorConnector.DeviceState.Error.Code;
                _error.Source = _sybenorConnector.DeviceState.Error.Source;
                _error.ShortDescription = _sybenorConnector.DeviceState.Error.ShortDescription;
                _error.WideDescription = _sybenorConnector.DeviceState.Error.WideDescription;
            }
            return _error;
        }

        private UInt32 _GetCheckPointKey()
        {
            if (_sybenorConnector.DeviceState != null)
            {
                _checkPointKey = _sybenorConnector.DeviceState.CheckPointKey;
            }
            return _checkPointKey;
        }

        /// <summary>
        /// Unlike the other getters, this one does not keep an old value when data are missing:
        /// with no connector or no DeviceState, the null-conditional chain yields null, and that
        /// null is cached and returned.
        /// </summary>
        private string _GetCheckPointValue()
        {
            _checkPointValue = _sybenorConnector?.DeviceState?.CheckPointValue;
            return _checkPointValue;
        }
        #endregion

        #region IDeviceState
        /// <summary>
        /// сведения об устройстве
        /// </summary>
        public DeviceInfo Device
        {
            get { return _GetDeviceInfo(); }
        }

        /// <summary>
        /// состояние модели устройства
        /// </summary>
        public IDeviceState DeviceState
        {
            // The model itself implements IDeviceState, so the returned state reads live values
            // through the getters above rather than a snapshot.
            get { return this; }
        }

        /// <summary>
        /// состояние соединения с устройством
        /// </summary>
        public DeviceStatus Status
        {
            get { return _GetDeviceStatus(); }
        }

        /// <summary>
        /// состояние запроса
        /// </summary>
        public RequestState Request
        {
            get { return _GetRequestState(); }
        }

        /// <summary>
        /// текущий внутренний процесс
        /// </summary>
        public InternalProcess Process
        {
            get { return _GetInternalProcess(); }
        }

        /// <summary>
        /// результат внутреннего процесса
        /// </summary>
        public InternalResult Result
        {
            get { return _GetInternalResult(); }
        }

        /// <summary>
        /// информация о прогрессе текущего процесса
        /// </summary>
        public ProgressInfo Progress
        {
            get { return _GetProgressInfo(); }
        }

        /// <summary>
        /// контроллер ошибок
        /// </summary>
        public ErrorInfo Error
        {
            get { return _GetErrorInfo(); }
        }

        /// <summary>
        /// ключ контрольной точки
        /// </summary>
        public UInt32 CheckPointKey
        {
            get { return _GetCheckPointKey(); }
        }

        /// <summary>
        /// значение контрольной точки
        /// </summary>
        public string CheckPointValue
        {
            get { return _GetCheckPointValue(); }
        }
        #endregion

        #region IDeviceModel
        /// <summary>
        /// загрузить драйвер/инициализировать устройство
        /// </summary>
        public bool Load()
        {
            // Pass-through to the connector; its result is returned unchanged.
            return _sybenorConnector.Load();
        }

        /// <summary>
        /// статическая загрузка драйвера, для устройств, не управляемых драйвером
        /// </summary>
        public bool LoadStatic()
        {
            // Not supported by this model: returns false without touching the connector.
            return false;
        }

        /// <summary>
        /// начать поиск устройства в указанном диапазоне
        /// </summary>
        public bool BeginFind(FindInfo info)
        {
            // FindInfo - структура, в которой указан диапазон адресов для посылки тестовых запросов
            SybenorTestServerV11.FindInfo findInfo = new SybenorTestServerV11.FindInfo();
            // The port name gets the \\.\ prefix, e.g. COM12 becomes \\.\COM12, the form Windows
            // requires for port numbers above 9; the other fields are copied as given.
            findInfo.ComPort = _portPrefix + info.ComPort;
            findInfo.BaudRate = info.BaudRate;
            findInfo.BeginAddress = info.BeginAddress;
            findInfo.EndAddress = info.EndAddress;
            // Ethernet is sent as a number: -32768 for true and 0 for false.
            if (info.Ethernet)
            {
                findInfo.Ethernet = -32768;
            }
            else
            {
                findInfo.Ethernet = 0;
            }
            findInfo.IP = info.IP;
            findInfo.Port = info.Port;

            return _sybenorConnector.BeginFind(findInfo);
        }

        /// <summary>
        /// остановить поиск устройства
        /// </summary>
        public bool EndFind()
        {
            // Maps to the connector's StopFind and returns its result.
            return _sybenorConnector.StopFind();
        }

        /// <summary>
        /// установить соединение с устройством
        /// </summary>

        public async void Connect(ConnectInfo connectInfo)
        {
            // The timeout is armed before the blocking connect call, and OnOleConnected disarms it
            // on success. The connect runs on a worker thread so the caller's thread is not
            // blocked, and its return value is discarded. A call that throws is caught here and,
            // like a connect that never answers, is reported by the timeout.
            _timerOut.Enabled = true;
            // Because the method is async void, the caller cannot await it or observe its
            // completion; the outcome arrives only through Connected or TimeOut.
            try
            {
                await Task.Run(() =>
                {
                    return _sybenorConnector.ConnectFoundDevice();
                });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so TimeOut subscribers are called off the caller's thread.
        /// </summary>
        protected void OnTimerEvent(Object source, ElapsedEventArgs e)
        {
            // No connect answer came in time: the timer disarms itself and reports the timeout.
            _timerOut.Enabled = false;
            OnTimeOut();
        }

        /// <summary>
        /// проверить включен ли вход "Нет рабочего напряжения"
        /// </summary>
        /// <returns>true - если вход обесточен, вход не может быть записан, false - если обесточен, можно писать</returns>
        public bool CheckTestingMode()
        {
            // Returns false without querying the device.
            return false;
        }

        /// <summary>
        /// прочитать текущий уровень доступа
        /// </summary>
        public bool ReadCheckPoint()
        {
            return _sybenorConnector.ReadCheckPoint();
        }

        /// <summary>
        /// записать ключ контрольной точки устройства
        /// </summary>
        public bool WriteCheckPoint(UInt32 checkPoint)
        {
            // If the requested key equals the one the connector last reported, nothing is written.
            // CheckPointWritten is raised synchronously and true is returned, so subscribers see
            // the same event as after a real write. Otherwise the write is started on the
            // connector.
            if (_sybenorConnector.DeviceState.CheckPointKey == checkPoint)
            {
                OnCheckPointWritten();
                return true;
            }
            else
                return _sybenorConnector.WriteCheckPointKey(checkPoint);
        }

        /// <summary>
        /// записать значение контрольной точки устройства
        /// </summary>
        /// <param name="checkPoint">новое значение уравня доступа</param>
        /// <returns>true - если записано успешно</returns>
        public bool WriteCheckPoint(string checkPoint)
        {
            // Writes the value form of the check point; the key overload and the value overload
            // call different connector methods.
            return _sybenorConnector.WriteCheckPointValue(checkPoint);
        }

        /// <summary>
        /// прочитать уставки устройства
        /// </summary>
        /// <returns>true - если прочитана успешно</returns>
        public bool ReadSettings()
        {
            return _sybenorConnector.ReadSettings();
        }

        /// <summary>
        /// записать уставки в устройство
        /// </summary>
        /// <param name="settings">список уставок</param>
        /// <returns>true - если записано успешно</returns>
        public bool WriteSettings(List<SettingInfo> settings)
        {
            // PrepareSettingWrite is called before the settings are added, and the batch is
            // written only after every setting has been added.
            _sybenorConnector.PrepareSettingWrite();
            foreach (SettingInfo Setting in settings)
            {
                SybenorTestServerV11.TagInfo tagInfo;
                // Every setting is sent as a string tag with index 0, carrying its section, name
                // and value text.
                tagInfo.Section = Setting.Section;
                tagInfo.Name = Setting.Name;
                tagInfo.ValueAsString = Setting.Value;
                tagInfo.TagType = TagTypeEnum.StringTag;
                tagInfo.TagIndex = 0;
                _sybenorConnector.AddSettingToWrite(tagInfo);
            }
            // Every path returns true. When the connector refuses the batch, or its write call
            // returns false, SettingsWritten is raised here directly, so a caller waiting for that
            // event gets it on these paths too. A write the connector accepts leaves the event to
            // OnOleSettingsWritten.
            if (_sybenorConnector.CanWriteSetting()) //Примечание: может вернуть false если уставки не явлюятся изменяемыми
            {
                if (_sybenorConnector.WriteSettings())
                {
                    return true;
                }
                else
                {
                    OnSettingsWritten();
                    return true;
                }
            }
            else
            {
                OnSettingsWritten();
                return true;
            }
        }

        /// <summary>
        /// прочитать значения аналоговых сигналов
        /// </summary>
        /// <returns>true - если прочитана успешно</returns>
        public bool ReadAnalogValues()
        {
            return _sybenorConnector.ReadAnalogValues();
        }

        /// <summary>
        /// Builds two keys for one analog tag: N&lt;index+1&gt;_ followed by the name, with spaces,
        /// '/' and '-' turned into '_', '//' into par and the listed Cyrillic fragments into Latin
        /// ones, then transliterated; _m and _a label the first and second part of the value. The
        /// replacements run left to right, so a double space becomes a single '_', and '//' becomes
        /// par before single '/' is replaced. Example: index 2 and name Uа ВН give N3_Ua_HV before
        /// transliteration, then the keys N3_Ua_HV_m and N3_Ua_HV_a.
        /// </summary>
        private string[] _TransformAVName(string name, int index)
        {
            string st = @"N" + (index+1).ToString() + "_" +
                name.Replace("  ", "_").Replace(' ', '_').Replace("ни", "ni").Replace("ик", "ik").
                Replace("3Iо", "3I0").Replace("Iа", "Ia").
                Replace("Iс", "Ic").Replace("Uа", "Ua").Replace("Uс", "Uc").
                Replace("шон", "shon").Replace("ЛВ", "LB").Replace("ОВ", "RB").Replace("В1", "B1").Replace("В2", "B2").
                Replace("//", "par").Replace("ВН", "HV").Replace("СН", "MV").Replace("НН", "LV").
                Replace("Рез", "Rez").Replace("РП", "RP").Replace('/','_').Replace('-','_').
                Replace("BН", "HV").Replace("CН", "MV").Replace("HН", "LV").Replace("ВH", "HV").Replace("СH", "MV").Replace("НH", "LV").
                Replace("Iш2", "Ishon");
            // рус. 'В' (U+0412)
            // рус. 'І' (U+0406)
            // рус. 'Н' (U+041D)
            // латин. 'B' (U+0042)
            // латин. 'H' (U+0048)
            st = Transliterater.ConvertToLatin(st);
            string[] arr = new string[2] { st + "_m", st + "_a" };
            return arr;
        }

        /// <summary>
        /// Splits a value such as "12,5 / 30" on '/', dropping empty pieces, and returns one slot
        /// per piece. The first two pieces are trimmed and have ',' turned into '.', giving 12.5
        /// and 30. Pieces past the second stay null, and a value with no pieces gives an empty
        /// array.
        /// </summary>
        private string[] _TransformAVValue(string value)
        {
            string[] arr = value.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string[] arr2 = new string[arr.Length];
            if (arr.Length > 0)
                arr2[0]=arr[0].Trim().Replace(',', '.');
            if (arr.Length > 1)
                arr2[1]=arr[1].Trim().Replace(',', '.');
            return arr2;
        }

        /// <summary>
        /// Concatenates name;value; pairs for every analog tag in the connector's current
        /// AnalogValues. A two-part value gives e.g. N1_Ua_m;12.5;N1_Ua_a;30;, and a one-part value
        /// gives only the _m pair. Any exception in the loop discards the text built so far and
        /// returns an empty string.
        /// </summary>
        public string GetAnalogValuesAsString()
        {
            string tr = string.Empty;
            ISybenorAnalogTagContainer analogValues = null;
            try
            {
                analogValues = _sybenorConnector.DeviceState.AnalogValues;
                SybenorTestServerV11.TagInfo tag;
                uint cnt = analogValues.AnalogCount;
                for (int ii = 0; ii < cnt; ii++)
                {
                    analogValues.AnalogItem(ii, out tag);
                    string[] arrNames = _TransformAVName(tag.Name, tag.TagIndex);
                    string[] arrValues = _TransformAVValue(tag.ValueAsString);
                    if (arrValues.Length > 1)
                        tr += arrNames[0] + ";" + arrValues[0] + ";"+
                            arrNames[1] + ";" + arrValues[1] + ";";
                    else
                        tr += arrNames[0] + ";" + arrValues[0] + ";";
                }
                
            }
            catch
            {
                analogValues = null;  
                tr = string.Empty;
            }
            analogValues = null;
            return tr;
        }

        /// <summary>
        /// отсоединиться от устройства
        /// </summary>
        /// <returns>false если операция произошла успешно</returns>
        public bool Disconnect()
        {
            // A connector exception is swallowed and reported as false.
            try
            {
                return _sybenorConnector.Disconnect();
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// выгрузить драйвер
        /// </summary>
        /// <returns>false если операция произошла успешно</returns>
        public bool UnLoad()
        {
            // As in Disconnect, an exception from the connector is turned into false.
            try
            {
                return _sybenorConnector.Unload();
            }
            catch
            {
                return false;
            }
        }
        #endregion
        #region IDeviceModelEvents
        /// <summary>
        /// Every On* raiser below uses a null-conditional invoke, so raising an event with no
        /// subscribers does nothing. Each passes null args unless a caller supplies some, and none
        /// of the relays in this class do.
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



        #endregion
        // инициализация и освобождение управляемых и неуправляемых ресурсов
        #region IDisposable interface implementstion
        public void Dispose()
        {
            // GC.SuppressFinalize after disposing keeps the finalizer from running
            // _InternalDispose a second time.
            _InternalDispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// освобождение ресурсов.
        /// </summary>
        protected virtual void _InternalDispose()
        {
            // The _disposed flag makes repeated Dispose calls, and a finalizer run after Dispose,
            // do nothing.
            if (_disposed)
                return;
            // UnLoad runs before the reference is cleared because it calls through
            // _sybenorConnector; after this the model cannot be used.
            this.UnLoad();
            _sybenorConnector = null;
            _disposed = true;
        }

        /// <summary>
        /// Деструктор
        /// </summary>
        ~SybenorDeviceOleModel()
        {
            // When Dispose was never called, the finalizer path unloads the connector on the
            // finalizer thread.
            _InternalDispose();
        }
        #endregion
    }
}
