using CalvaZa.Tools;
using CalvaZa.Tools.Linq;
using CalvaZa.Threading.PipePool;
using RetDriver.Info;
using RetDriver.Info.Base;
using RetDriver.Server;
using DranoVan.Threading.Communication.Base;
using DranoVan.Threading.Communication.Enums;
using DranoVan.Windows.Base;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using ProgrammType = CalvaZa.Programms.ApplicationPluginConstants.ProgrammType;

namespace DranoVan.Threading.Communication.Server
{
    /// <summary>
    /// Класс, реализующий сервер обмена сообщений с Parm3.
    /// </summary>
    public class MessageServer : IDisposable, ILocalizationClassBase, IInfoClientServer, IPool, IMainWindowVMClientServer
    {
        #region Static members
        /// <summary>
        /// Переменная, содержащая в себе идентификатор для запрашиваемого сервера
        /// </summary>
        private static string _guid = null;

        /// <summary>
        /// Переменная, содержащая в себе информацию о том, запущен сервер или нет.
        /// </summary>
        public static bool IsServerStarted { get; private set; }

        /// <summary>
        /// Переменная, содержащая в себе информацию о том, является ли процесс сервером для работы с ParmView. Необходимо для корректного завершения работы потока 
        /// при закрытии программы ParmView.
        /// </summary>
        private static bool _isServer = false;

        /// <summary>
        /// Переменная, содержащая в себе информацию о том, является ли процесс сервером для работы с ParmView. Необходимо для корректного завершения работы потока 
        /// при закрытии программы ParmView.
        /// </summary>
        public static bool IsServer { get { return _isServer; } set { _isServer = value; } }

        /// <summary>
        /// Переменная, содержащая в себе ссылку на сервер
        /// </summary>
        private static MessageServer _server = null;

        /// <summary>
        /// Функция, возвращающая ссылку на сервер
        /// </summary>
        /// <returns>Возвращает ссылку на сервер</returns>
        public static MessageServer GetServer()
        {
            return _server;
        }
        #endregion

        #region public properties
        /// <summary>
        /// Static value shared by all instances. It reflects whichever server was constructed last.
        /// </summary>
        public string GUID { get { return _guid; } }

        /// <summary>
        /// Переменная, содержащая в себе информацию о том, подключен ли к серверу хотя бы один клиент.
        /// </summary>
        public bool IsConnected { get; private set; }

        public bool IsClient { get; private set; }

        public event EventHandler<MessageEventReciveArg> EventRecive;

        /// <summary>
        /// True only while some connected pool holds master, whatever its remote type.
        /// </summary>
        public bool IsClientConnected { get { return _serverPools.Any(x => x.IsConnected && x.IsMaster); } }

        #endregion

        #region private members
        /// <summary>
        /// Переменная, содержащая в себе массив потоков выполнения сервера.
        /// </summary>
        private BasePool[] _serverPools = null;

        /// <summary>
        /// Переменная, содержащая в себе информация, освобождены ли уже данные или нет.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Переменная, содержащих информацию о том, работает ли Parm3 в расширенном режиме или нет.
        /// </summary>
        private bool _isAdvancedMode = false;

        /// <summary>
        /// Переменная, содержащая в себе локально сохраненную конфигурацию из Parm3, переданную Parm3 при старте. Данная конфигурация является noRetom,
        /// только.
        /// </summary>
        private Func<System.Xml.Linq.XElement> _getRetomConfigXMLFunc = null;

        /// <summary>
        /// Переменная, содержащая в себе функцию устранвливающую конфигурацию на основе переданного XML. Обработчик вызывается в ядерном Parm3.
        /// </summary>
        private Func<IPool, XElement, Action, String> _setRetomConfigXMLAction = null;

        /// <summary>
        /// Переменная, содержащая в себе функцию определяющую наличие запущенного драйвера на основе переданного GUID клиента.
        /// </summary>
        private Func<Guid, String> _getRetomDriverGUIDFunc = null;

        /// <summary>
        /// Переменная, содержащая в себе функцию создания нового драйвера.
        /// </summary>
        private Func<RetomTypeEnum, int, Guid, ICommunication, String> _createRetomDriverFunc = null;

        /// <summary>
        /// Переменная, содержащая в себе функцию удаления запущенного драйвера.
        /// </summary>
        private Func<Guid, Int32> _removeRetomDriverInstanceFunc = null;
        #endregion

        public event EventHandler ConnectedEvent = null;
        public event EventHandler DisconnectedEvent = null;

        /// <summary>
        /// Конструктор для класса.
        /// </summary>
        public MessageServer(String id = null)
        {
            IsClient = false;
            // _server, _guid and IsServerStarted are static and are overwritten by each
            // constructor, so GetServer returns the last server created.
            _server = this;

            // An id gives a separate pipe name: id "2" yields PipeName + "_2". A null or empty id
            // uses the bare pipe name.
            if (!String.IsNullOrEmpty(id))
                _guid = String.Format("{0}_{1}", Constants.PipeName, id);
            else
                _guid = Constants.PipeName;

            IsServerStarted = true;

            // Every pool uses the same pipe name. Their count is fixed by Constants.NumThreads,
            // and the loops below assume that length.
            _serverPools = new BasePool[Constants.NumThreads];

            for (int i = 0; i < Constants.NumThreads; i++)
            {
                _serverPools[i] = new BasePool(false, _guid);
                // Each pool calls back into this server for master decisions, config access checks
                // and advanced mode, so those rules hold across all pools.
                _serverPools[i].GetProgrammRunByUIDFunc = IsProgrammRunByUID;
                _serverPools[i].GetMasterMode = GetMasterMode;
                _serverPools[i].ReleaseMasterMode = ResetMasterMode;
                _serverPools[i].ConnectedEvent += ServerConnectedEvent;
                _serverPools[i].DisconnectedEvent += ServerDisconnectedEvent;
                _serverPools[i].SetRetomConfigCheckAccess = MessageServer_SetRetomConfigCheckAccess;
                _serverPools[i].CommandQueryEvent += MessageServer_CommandQueryEvent;
                _serverPools[i].GetAdvancedModeFunction = GetPoolAdvancedMode;
                _serverPools[i].SetAdvancedModeAction = SetAdvancedMode;
                _serverPools[i].EventRecive += MessageServer_EventRecive;
            }
        }

        /// <summary>
        /// Works before any server exists, returning the bare pipe name.
        /// </summary>
        public static String GetGUID()
        {
            if(String.IsNullOrEmpty(_guid))
                return Constants.PipeName;
            else
                return _guid;
        }

        #region Режим расширенного доступа
        /// <summary>
        /// Функция установки расширенного режима. 
        /// </summary>
        /// <param name="isAdvanced">boolean переменная, устанавливающая режим доступа. true - расширенный режим, false - обычный режим.</param>
        public Action<bool, object> SetAdvancedModeAction { get; set; }

        /// <summary>
        /// Функция вызова обработчика получения режима работы ParmView
        /// </summary>
        public Func<bool> GetAdvancedModeFunction { get; set; }

        public void SetAdvancedMode(bool isAdvanced)
        {
        }

        /// <summary>
        /// Функция получения расширенного режима. 
        /// </summary>
        /// <returns>boolean переменная, содержащая в себе информацию для какого режима устанавлена программа. true - расширенный режим, false - обычный режим</returns>
        public bool GetAdvancedMode()
        {
            return false;
        }
        #endregion

        /// <summary>
        /// Функция установки языка для каждого отдельного клиента.
        /// </summary>
        /// <param name="Loc">Параметр, передающий язык в формате 'ru'(для русского языка) и 'en'(для анлгийского)</param>
        public void SetLocalization(string Loc)
        {
            // Only pools connected at this moment receive the language. A pool that connects later
            // does not get it from here.
            for (int i = 0; i < Constants.NumThreads; i++)
            {
                if (_serverPools[i] != null)
                {
                    if (_serverPools[i].IsConnected)
                        _serverPools[i].SetLocalization(Loc);
                }
            }
        }

        /// <summary>
        /// Функция получения текущего языка. Данная функция бездействующая.
        /// </summary>
        /// <returns>Пустая строка</returns>
        public string GetLocalization()
        {
            return "";
        }

        /// <summary>
        /// Установка шаблона для каждого отдельного клиента.
        /// </summary>
        /// <param name="Template">Шаблон в формате XML.</param>
        public void SetTemplate(string Template)
        {
            for (int i = 0; i < Constants.NumThreads; i++)
            {
                if (_serverPools[i] != null)
                {
                    if (_serverPools[i].IsConnected)
                        _serverPools[i].SetTemplate(Template);
                }
            }
        }

        /// <summary>
        /// Функция получения текущего шаблона.
        /// </summary>
        /// <returns>Пустая строка.</returns>
        public string GetTemplate()
        {
            return "";
        }

        /// <summary>
        /// Функция установки функции получения информации о конфигурации переданной Parm3 при запуске.
        /// </summary>
        public Func<XElement> GetRetomConfigXMLFunc
        {
            get { return _getRetomConfigXMLFunc; }
            set
            {
                _getRetomConfigXMLFunc = value;

                // The handler is pushed to every pool at assignment. After Dispose the pool array
                // is null, so this setter then throws.
                foreach (var item in _serverPools)
                    item.GetRetomConfigXMLFunc = value;
            }
        }

        /// <summary>
        /// Функция вызова обработчика вызова действия установки конфигурации.
        /// </summary>
        public Func<IPool, XElement, Action, string> SetRetomConfigXMLAction
        {
            get
            {
                return _setRetomConfigXMLAction;
            }
            set
            {
                _setRetomConfigXMLAction = value;

                foreach (var item in _serverPools)
                    item.SetRetomConfigXMLAction = value;
            }
        }

        public Func<IPool, Boolean> SetRetomConfigCheckAccess { get; set; }

        /// <summary>
        /// Функция установки обработчика получения GUID запущенного драйвера.
        /// </summary>
        public Func<Guid, String> GetRetomDriverGUIDFunc
        {
            get { return _getRetomDriverGUIDFunc; }
            set
            {
                _getRetomDriverGUIDFunc = value;
                foreach (var item in _serverPools)
                    item.GetRetomDriverGUIDFunc = value;
            }
        }

        /// <summary>
        /// Функция установки обработчика создания драйвера.
        /// </summary>
        public Func<RetomTypeEnum, int, Guid, ICommunication, String> CreateRetomDriverFunc
        {
            get { return _createRetomDriverFunc; }
            set
            {
                _createRetomDriverFunc = value;
                foreach (var item in _serverPools)
                    item.CreateRetomDriverFunc = value;
            }
        }

        /// <summary>
        /// Функция установки обработчика удаления задействованного драйвера.
        /// </summary>
        public Func<Guid, Int32> RemoveRetomDriverInstanceFunc
        {
            get { return _removeRetomDriverInstanceFunc; }
            set
            {
                _removeRetomDriverInstanceFunc = value;
                foreach (var item in _serverPools)
                    item.RemoveRetomDriverInstanceFunc = value;
            }
        }

        /// <summary>
        /// Функция установки обработчика проверки запущенного ParmView,
        /// по уникальному идентификатору.
        /// </summary>
        public Func<int, bool> GetProgrammRunByUIDFunc { get; set; }

        /// <summary>
        /// Функция получения конфигурации настроек Parm3. Функция бездействующая.
        /// </summary>
        /// <returns>null</returns>
        public XElement GetRetomConfig()
        {
            return null;
        }

        /// <summary>
        /// Функция установки конфигурации на Parm3. 
        /// </summary>
        /// <param name="config">Объект, сериализованный в XML, содержащий в себе информацию о конфигурации Parm3.</param>
        public void SetRetomConfig(XElement config = null)
        {
            // A null config is replaced with the serialized global instrument info, built anew for
            // each connected pool.
            var lst = from x in _serverPools where x != null && x.IsConnected select x;
            foreach (var item in lst)
                item.SetRetomConfig(config ?? RetDriver.Info.Info.RetomInfo.XSerialize());
        }

        /// <summary>
        /// Функция получения GUID драйвера.
        /// </summary>
        /// <param name="guid">GUID, идентифицирующий драйвер.</param>
        /// <returns>null.</returns>
        public string GetRetomDriverGUID(Guid guid)
        {
            return null;
        }

        /// <summary>
        /// Функция создания драйвера.
        /// </summary>
        /// <param name="typer">Тип прибора.</param>
        /// <param name="RetomSN">Серийный номер прибора.</param>
        /// <param name="guid">Уникальный идентификатор драйвера.</param>
        /// <param name="communication">Объект коммуникации.</param>
        /// <returns>null.</returns>
        public string CreateRetomDriver(RetomTypeEnum typer, int RetomSN, Guid guid, ICommunication communication)
        {
            return null;
        }

        /// <summary>
        /// Функция удаления прибора, используя его идентификатор.
        /// </summary>
        /// <param name="guid">Идентификатор прибора.</param>
        /// <returns>Возвращает -1</returns>
        public int RemoveRetomDriverInstance(Guid guid)
        {
            return -1;
        }

        /// <summary>
        /// Функция определяющая состояние мастера. 
        /// </summary>
        /// <returns>Возвращает false.</returns>
        public bool CheckAccess()
        {
            return false;
        }

        public void Release()
        {
        }

        #region private members
        /// <summary>
        /// Decides whether the requesting pool gets master. At most one pool of a real remote type
        /// holds master. NotApplicable pools always get it and never block others.
        /// </summary>
        private Boolean GetMasterMode(BasePool sender, IntPtr hWnd)
        {
            if (sender.Remote_Type == ProgrammType.NotGroup)
            {
                // The local flag is set before the remote notice is queued, so later checks here
                // already see the new state. The remote call runs on the thread pool, so this
                // method does not wait for it.
                sender.IsMaster = true;

                ThreadPool.QueueUserWorkItem(
                  (a) =>
                  {
                      sender.SetIsMaster(true);
                  });

                return true;
            }

            var _isLocalMaster = sender.Remote_Type != ProgrammType.NotGroup;

            _isLocalMaster &= !_serverPools.Any(
                srv => srv.IsConnected &&
                       srv.IsMaster &&
                       srv != sender &&
                       srv.Remote_Type != ProgrammType.NotGroup);

            // The remote side is notified only when the flag actually changes.
            if (sender.IsMaster != _isLocalMaster)
            {
                sender.IsMaster = _isLocalMaster;

                ThreadPool.QueueUserWorkItem(
                  (a) =>
                  {
                      sender.SetIsMaster(_isLocalMaster);
                  });
            }

            if (_isLocalMaster)
            {
                // Records the new master in the global instrument info, with a value derived from
                // its UID.
                if (RetDriver.Info.Info.RetomInfo != null)
                    RetDriver.Info.Info.RetomInfo.InfoStatus = sender.Remote_UID ^ 999;

                // Every other connected pool, NotApplicable ones included, is told which program
                // now holds the instrument.
                _serverPools
                    .Where(srv => srv.IsConnected && srv != sender)
                    .ForEach(srv => srv.ServerIsBusy(sender.Remote_UID));
            }

            return _isLocalMaster;
        }
        /// <summary>
        /// Does nothing unless the pool held master. It is also used on disconnect, where the pool
        /// may already be disconnected; it then gets no notice itself, but the others are still
        /// freed.
        /// </summary>
        private void ResetMasterMode(BasePool sender)
        {
            if (sender.IsMaster)
            {
                sender.IsMaster = false;

                // Connection is checked again inside the work item because the pipe can close
                // before it runs. Errors are logged only while the pool is still connected.
                if (sender.IsConnected)
                    ThreadPool.QueueUserWorkItem(
                        (a) =>
                        {
                            if (sender.IsConnected)
                            {
                                try
                                {
                                    sender.SetIsMaster(false);
                                }
                                catch (Exception ex)
                                {
                                    if (sender.IsConnected)
                                        CalvaZa.Log.Logging.LogWriteException(ex);
                                }
                            }
                        });

                try
                {
                    // Other connected pools of a real remote type learn that the instrument was
                    // released by this UID.
                    foreach (var server in _serverPools)
                    {
                        if (server.IsConnected && server != sender && server.Remote_Type != ProgrammType.NotGroup)
                            server.ServerIsFree(sender.Remote_UID);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while notifying is rethrown wrapped, so the caller sees it after
                    // IsMaster is already false.
                    throw new Exception("Error reset MAster Mode", ex);
                }
            }
        }
        #endregion

        public bool CheckProgrammRun(int programmUID)
        {
            return false;
        }

        /// <summary>
        /// Проверка запущенного процесса по уникальному идентификатору через установленный обработчик.
        /// </summary>
        /// <param name="programmUID">UID процесса.</param>
        private bool IsProgrammRunByUID(int programmUID)
        {
            // Read at call time, so the handler may be set or replaced after construction. Without
            // one, every program is reported as not running.
            if (GetProgrammRunByUIDFunc == null) return false;
            return GetProgrammRunByUIDFunc(programmUID);
        }


        #region IMainWindowVMClientServer members

        /// <summary>
        /// Функция отправки ссылки для отслеживания изменения состояния на сервер.
        /// </summary>
        /// <param name="info">Ссылка на объект отслеживаемой информации.</param>
        public void SetStatusInfoRef(StatusInfo info)
        {
            _serverPools
                .Where(x => x.IsConnected)
                .ForEach(x => x.SetStatusInfo(info));

            // A handler is added on every call, so calling twice with the same object sends each
            // change twice. Each property change resends the whole object to connected pools.
            info.PropertyChanged += delegate (Object s, PropertyChangedEventArgs e)
            {
                SetStatusInfo(info);
            };
        }

        /// <summary>
        /// Функция обновления состояния
        /// </summary>
        /// <param name="info"></param>
        public void SetStatusInfo(IXmlSerializable info)
        {
            _serverPools
                .Where(x => x != null && x.IsConnected)
                .ForEach(x => x.SetStatusInfo(info));
        }

        /// <summary>
        /// Функция получения информации из обозреватебя.
        /// </summary>
        /// <param name="action">Обработчик, заполняющий Explorer.</param>
        public void GetStatusInfo(Action<XmlReader> action)
        {

        }

        public void SendEvent(EventsEnum eventEnum, XObject xQuery)
        {
            // Sent to every pool, connected or not, unlike the other broadcasts.
            foreach (BasePool item in _serverPools)
            {
                item.SendEvent(eventEnum, xQuery);
            }
        }

        #endregion
        #region Dispose pattern

        /// <summary>
        /// Деструктор для данного класса.
        /// </summary>
        ~MessageServer()
        {
            // The finalizer path touches no pools, since they may already be finalized.
            Dispose(false);
        }

        /// <summary>
        /// Освобождение ресурсов
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Освоождение памяти в базовом классе
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls a no-op.
            if (!disposed)
            {
                if (disposing)
                {
                    if (_serverPools != null)
                    {
                        for (int i = 0; i < Constants.NumThreads; i++)
                        {
                            if (_serverPools[i] != null)
                            {
                                _serverPools[i].Dispose();
                                _serverPools[i] = null;
                            }
                        }
                    }

                    // After this, members that iterate the pools throw, so the server is not to be
                    // used once disposed.
                    _serverPools = null;
                }
                disposed = true;
            }
        }

        #endregion

        private void ServerConnectedEvent(object sender, EventArgs e)
        {
            // IsConnected is true if at least one pool is connected at the moment of this connect.
            bool isConnected = false;
            foreach (var server in _serverPools)
                isConnected |= server.IsConnected;

            IsConnected = isConnected;

            BasePool basePool = sender as BasePool;
            // The newly connected pool is told which program holds the instrument. Only the first
            // real-type master is reported, and foreach gives the queued lambda its own copy of
            // server.
            foreach (var server in _serverPools)
            {
                if (server.IsMaster && server.Remote_Type != ProgrammType.NotGroup)
                {
                    ThreadPool.QueueUserWorkItem(
                        (a) =>
                        {
                            basePool.ServerIsBusy(server.Remote_UID);
                        });
                    break;
                }
            }

            if (ConnectedEvent != null)
                ConnectedEvent(sender, e);
        }
        private void ServerDisconnectedEvent(object sender, EventArgs e)
        {
            // The pools are read at the moment; during Dispose they are dropped one by one.
            var pools = _serverPools;
            IsConnected = pools != null && pools.Any(x => x != null && x.IsConnected);

            BasePool basePool = sender as BasePool;
            // Only a disconnect of the master matters. For a real remote type, every powered
            // working instrument with a driver is stopped, and the stop callback powers it off.
            if (basePool.IsMaster)
            {
                RetDriver.Info.Info info = RetDriver.Info.Info.GetInfo();
                if (info != null && basePool.Remote_Type != ProgrammType.NotGroup)
                {
                    foreach (var retIn in info.WorkingRetoms)
                    {
                        if ((retIn.IsDriver) && (retIn.IsPowerOn))
                        {
                            retIn.Driver.StopProcess(
                                ex =>
                                {
                                    retIn.Driver.PowerOff();
                                });
                        }
                    }
                }

                // ResetMasterMode clears IsMaster and frees the instrument for the other pools.
                ResetMasterMode(basePool);
                basePool.IsMaster = false;
            }

            if (DisconnectedEvent != null)
                DisconnectedEvent(sender, e);
        }
        private bool MessageServer_SetRetomConfigCheckAccess(IPool sender)
        {
            // The master may always set config; a non-master may only while no pool holds master.
            // Here any master counts, including NotApplicable pools.
            if (sender is BasePool && ((BasePool)sender).IsMaster)
                return true;
            else
            {
                foreach (var server in _serverPools)
                {
                    if (server.IsMaster)
                        return false;
                }
                return true;
            }
        }
        private void MessageServer_CommandQueryEvent(object sender, BaseCommandEventArgs e)
        {
            // Acts only on a received SetRetomConfig command, before its post action.
            if (e.Command.Equals(BasePoolCommands.SetRetomConfig))
            {
                if (!e.IsPostAction)
                {
                    if (e.IsCommandResive)
                    {
                        BasePool srv = sender as BasePool;
                        // проверка на наличие мастера. Если мастер есть и srv не мастер, то блокировку игнорируем
                        // если srv - не мастер, но мастера не существует, то srv считается новым мастером и приоритетным в установке.
                        bool isMasterExists = false;
                        foreach (BasePool server in _serverPools)
                            if(server.IsMaster && server.Remote_Type != ProgrammType.NotGroup)
                            {
                                isMasterExists = true;
                                break;
                            }

                        // The sender's config is relayed when the sender is NotApplicable or holds
                        // master. It is also relayed when no real-type master exists, and the
                        // sender then takes priority.
                        if (srv.Remote_Type == ProgrammType.NotGroup || srv.IsMaster || !isMasterExists)
                        {
                            // Receivers are connected pools other than the sender that are
                            // NotApplicable or are the manual-control program.
                            foreach (var server in _serverPools
                                .Where(x => x != sender
                                    && x.IsConnected
                                    && (x.Remote_Type == ProgrammType.NotGroup || x.Remote_UID == CalvaZa.Programms.ProgrammUID.ManualControl)))
                            {
                                // Each relay runs on the thread pool. Query must start with an
                                // element: either an XQuery wrapper whose first child is the
                                // config, or the config itself. A text first node fails the cast.
                                ThreadPool.QueueUserWorkItem((a) =>
                                {
                                    // Смена сетевого идентификатора прибора - индивидуальная для каждого прибора.
                                    if (((XElement)e.Query.FirstNode).Name.LocalName == "XQuery")
                                        server.SetRetomConfig((XElement)((XElement)e.Query.FirstNode).FirstNode);
                                    else
                                        server.SetRetomConfig(((XElement)e.Query.FirstNode));
                                });
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Функция получения режима работы для потоков сервера.
        /// </summary>
        /// <returns>Результат обработчика GetAdvancedModeFunction, если он установлен, иначе локально сохраненный режим.</returns>
        private bool GetPoolAdvancedMode()
        {
            // A set handler takes precedence over the locally stored mode.
            if (GetAdvancedModeFunction == null)
                return _isAdvancedMode;
            else
                return GetAdvancedModeFunction();
        }

        /// <summary>
        /// Функция установки отдельного ParmView процесса в расширенный или обычный режим работы.
        /// </summary>
        /// <param name="param">boolean переменная. Если true, то ParmView будет установлен в расширенный режим,
        /// если false - то в обычный режим</param>
        /// <param name="sender"></param>
        private void SetAdvancedMode(bool param, object sender)
        {
            // Without a handler the mode is stored locally. With one, the handler gets this
            // server, not the pool, as sender.
            if (SetAdvancedModeAction == null)
                _isAdvancedMode = param;
            else
                SetAdvancedModeAction(param, this);

            // Only a change coming from a pool is relayed, and the originating pool is skipped so
            // it is not told its own change.
            if (sender is BasePool)
            {
                foreach (var item in _serverPools)
                {
                    if (item.IsConnected && item != sender)
                        item.SetAdvancedMode(param);
                }
            }
        }
        private void MessageServer_EventRecive(object s, MessageEventReciveArg e)
        {
            // Re-raised with this server as sender, so subscribers never see the pool.
            if (EventRecive != null)
                EventRecive(this, e);
        }
    }
}
