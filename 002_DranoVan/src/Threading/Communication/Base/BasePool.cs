using CalvaZa.Log;
using CalvaZa.Threading.PipePool;
using CalvaZa.Tools;
using DranoVan.Threading.Communication.Enums;
using DranoVan.Threading.Communication.Resources;
using DranoVan.Windows.Base;
using RetDriver.Info;
using RetDriver.Info.Base;
using RetDriver.Server;
using System;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using System.Xml.Serialization;
using ProgrammType = CalvaZa.Programms.ApplicationPluginConstants.ProgrammType;

namespace DranoVan.Threading.Communication.Base
{
    /// <summary>
    /// One end of the pipe channel between the programs: the client of a program, or one of the
    /// server instances of the host (MessageServer). The client opens the handshake with its Hello,
    /// the server answers with its own. A command waits for its result as long as the pool waits
    /// for a command (ConstWaitCommand); one that cannot be sent, gets no answer in time or is
    /// refused ends in a BasePoolException, one given while not connected is not sent. The commands
    /// of the partner run on the read thread, and the hooks answer them.
    /// </summary>
    public class BasePool : Pool<BaseCommandEventArgs>, IMainWindowVMClientServer, ILocalizationClassBase, IInfoClientServer, ILogPool
    {
        private bool _isMaster = false;

        public BasePool(bool isClient, string guid)
        {
            _isClient = isClient;
            if (isClient)
                InitClient(guid);
            else
                InitServer(guid, Constants.NumThreads);
        }

        #region Properties and hooks

        /// <summary>
        /// This program owns the device. The server sets it on its instance, the client learns it by
        /// the IsMaster command.
        /// </summary>
        public bool IsMaster
        {
            get { return _isMaster; }
            set
            {
                if (_isMaster == value) return;
                _isMaster = value;
                if (MasterChangeEvent != null) MasterChangeEvent(this, EventArgs.Empty);
            }
        }

        public event EventHandler MasterChangeEvent;

        /// <summary>
        /// An event of the partner (SendEvent).
        /// </summary>
        public event EventHandler<MessageEventReciveArg> EventRecive;

        /// <summary>
        /// Type and UID of the partner program, from its Hello.
        /// </summary>
        public ProgrammType Remote_Type { get { return _connected_programm_type; } }
        public int Remote_UID { get { return _connected_uid; } }

        public Func<int, bool> GetProgrammRunByUIDFunc { get; set; }
        public Func<BasePool, IntPtr, bool> GetMasterMode { get; set; }
        public Action<BasePool> ReleaseMasterMode { get; set; }
        public Func<IPool, bool> SetRetomConfigCheckAccess { get; set; }
        public Func<bool> GetAdvancedModeFunction { get; set; }
        public Action<bool, object> SetAdvancedModeAction { get; set; }
        public Func<XElement> GetRetomConfigXMLFunc { get; set; }
        /// <summary>
        /// Applies a configuration; gets the pool, the configuration and the action that tells the
        /// partner it is done, and gives back an error text or null.
        /// </summary>
        public Func<IPool, XElement, Action, string> SetRetomConfigXMLAction { get; set; }
        public Func<Guid, string> GetRetomDriverGUIDFunc { get; set; }
        public Func<RetomTypeEnum, int, Guid, ICommunication, string> CreateRetomDriverFunc { get; set; }
        public Func<Guid, int> RemoveRetomDriverInstanceFunc { get; set; }

        #endregion

        #region Commands to the partner

        public void SetIsMaster(bool isMaster) { Command(BasePoolCommands.IsMaster, isMaster); }
        public void ServerIsBusy(int programmUID) { Command(BasePoolCommands.ServerIsBusy, programmUID); }
        public void ServerIsFree(int programmUID) { Command(BasePoolCommands.ServerIsFree, programmUID); }
        public void SetLocalization(string language) { Command(BasePoolCommands.SetLocalization, language); }
        public string GetLocalization() { return (string)Command(BasePoolCommands.GetLocalization); }
        public void SetTemplate(string template) { Command(BasePoolCommands.SetTemplate, template); }
        public XElement GetRetomConfig() { return Value(Command(BasePoolCommands.GetRetomConfig)); }
        public void SetRetomConfig(XElement config) { Command(BasePoolCommands.SetRetomConfig, config); }
        public string GetRetomDriverGUID(Guid guid) { return (string)Command(BasePoolCommands.GetRetomDriverGUID, guid); }
        public int RemoveRetomDriverInstance(Guid guid) { return (int?)Command(BasePoolCommands.RemoveRetomDriverInstance, guid) ?? -1; }
        public bool CheckAccess() { return (bool?)Command(BasePoolCommands.CheckAccess) == true; }
        public void Release() { Command(BasePoolCommands.Release); }
        public bool CheckProgrammRun(int programmUID) { return (bool?)Command(BasePoolCommands.CheckProgrammRun, programmUID) == true; }
        public void SetAdvancedMode(bool isAdvanced) { Command(BasePoolCommands.SetAdvancedMode, isAdvanced); }
        public bool GetAdvancedMode() { return (bool?)Command(BasePoolCommands.GetAdvancedMode) == true; }

        public void SetStatusInfo(IXmlSerializable info)
        {
            var status = new XDocument();
            using (var writer = status.CreateWriter())
            {
                writer.WriteStartElement("StatusInfo");
                info.WriteXml(writer);
                writer.WriteEndElement();
            }
            Command(BasePoolCommands.SetStatusInfo, status.Root);
        }

        public void SendEvent(EventsEnum eventEnum, XObject xQuery)
        {
            SendEventFunction(eventEnum, xQuery);
        }

        /// <summary>
        /// A line of Logging (SetBasePool) for the partner's log. It waits for no answer, so logging
        /// never waits for the partner; a line that cannot be sent throws, and Logging writes it to
        /// its own file.
        /// </summary>
        public void LogWriteLine(string message, Logging.LogLevelEnum level)
        {
            if (!SendQuery(CommandQuery(BasePoolCommands.LogWriteLine, new object[] { new XAttribute("Level", level), message })))
                throw new BasePoolException(BasePoolCommands.LogWriteLine, PoolErrors.Command_ErrorSendCommand);
        }

        /// <summary>
        /// Sends a command and waits for its result element; null when not connected.
        /// </summary>
        private XElement Command(BasePoolCommands command, params object[] query)
        {
            if (!IsConnected) return null;

            BaseCommandEventArgs answer = null;
            var done = new ManualResetEventSlim(false);
            EventHandler<BaseCommandEventArgs> handler = (s, e) =>
            {
                if (e.Command.Equals(command) && !e.Handled && !e.IsPostAction && !e.IsCommandResive)
                {
                    e.Handled = true;
                    answer = e;
                    done.Set();
                }
            };
            CommandQueryEvent += handler;
            try
            {
                if (!SendQuery(CommandQuery(command, query)))
                    throw new BasePoolException(command, PoolErrors.Command_ErrorSendCommand);
                if (!done.Wait(ConstWaitCommand))
                    throw new BasePoolException(command, PoolErrors.Command_ResultNotResive);
            }
            finally
            {
                CommandQueryEvent -= handler;
            }

            if (answer.Result != 1)
                throw new BasePoolException(answer.Query.Value, LanguageResource.GetResource().SetRetomConfigCommand_ErrorTitle);
            return answer.Query;
        }

        private static XElement CommandQuery(BasePoolCommands command, object[] query)
        {
            return new XElement("Commands", new XElement("Command", new XAttribute("ID", command), new XElement("XQuery", query)));
        }

        private static XElement Value(XElement query)
        {
            return query == null ? null : query.Elements().FirstOrDefault();
        }

        #endregion

        #region Commands of the partner

        /// <summary>
        /// Commands and events of the partner get their results in xresult; results of the partner
        /// go to the commands that wait for them.
        /// </summary>
        protected override void ParseQuery(XElement query, XElement xresult)
        {
            foreach (var item in query.Elements())
            {
                string id = (string)item.Attribute("ID");
                switch (item.Name.LocalName)
                {
                    case "Command":
                        BasePoolCommands command;
                        object answer = null;
                        bool known = Enum.TryParse(id, out command), ok = false;
                        try
                        {
                            ok = known && Execute(command, item.Element("XQuery"), out answer);
                        }
                        catch (Exception ex)
                        {
                            Logging.LogWriteException(ex);
                            answer = ex.Message;
                        }
                        // a log line has nobody waiting for its result
                        if (!known || command != BasePoolCommands.LogWriteLine)
                            xresult.Add(new XElement("Result", new XAttribute("Command", id), new XAttribute("Result", ok ? 1 : 0), answer));
                        if (known) InvokeQueryEvent(new BaseCommandEventArgs(command, ok ? "1" : "0", item, false, true));
                        break;
                    case "Event":
                        EventsEnum eventID;
                        bool isEvent = Enum.TryParse(id, out eventID);
                        try
                        {
                            if (isEvent && EventRecive != null) EventRecive(this, new MessageEventReciveArg(eventID, item.Element("XQuery")));
                        }
                        catch (Exception ex)
                        {
                            Logging.LogWriteException(ex);
                        }
                        xresult.Add(new XElement("Result", new XAttribute("Event", id), new XAttribute("Result", isEvent ? 1 : 0)));
                        break;
                    case "Result":
                        Enum resultID = item.Attribute("Command") != null ? ParseID<BasePoolCommands>((string)item.Attribute("Command"))
                                                                          : ParseID<EventsEnum>((string)item.Attribute("Event"));
                        if (resultID != null)
                            InvokeQueryEvent(new BaseCommandEventArgs(resultID, (string)item.Attribute("Result"), item, (bool?)item.Attribute("IsPostAction") == true));
                        break;
                }
            }
        }

        private static Enum ParseID<TEnum>(string id) where TEnum : struct, Enum
        {
            TEnum value;
            return Enum.TryParse(id, out value) ? value : null;
        }

        /// <summary>
        /// Runs a command of the partner; false with an error text in answer when it is refused.
        /// CreateRetomDriver (whose ICommunication has no form on the wire), StartFind, StopFind,
        /// GetLogPath and GetStatusInfo are sent by nothing and are refused.
        /// </summary>
        private bool Execute(BasePoolCommands command, XElement query, out object answer)
        {
            answer = null;
            switch (command)
            {
                case BasePoolCommands.LogWriteLine:
                    Logging.LogWriteLine((string)query, (Logging.LogLevelEnum)Enum.Parse(typeof(Logging.LogLevelEnum), (string)query.Attribute("Level")));
                    return true;
                // The language and the template go to LocalizationClassBase, which passes a change on
                // to its pool: off the read thread, which must stay free to read the result.
                case BasePoolCommands.SetLocalization:
                    string language = (string)query;
                    ThreadPool.QueueUserWorkItem(a => LocalizationClassBase.SetLanguage(this, language));
                    return true;
                case BasePoolCommands.GetLocalization:
                    answer = LocalizationClassBase.GetLanguage();
                    return true;
                case BasePoolCommands.SetTemplate:
                    string template = (string)query;
                    ThreadPool.QueueUserWorkItem(a => LocalizationClassBase.SetTemplate(this, template));
                    return true;
                case BasePoolCommands.GetRetomConfig:
                    answer = GetRetomConfigXMLFunc == null ? null : GetRetomConfigXMLFunc();
                    return true;
                case BasePoolCommands.SetRetomConfig:
                    if (SetRetomConfigCheckAccess != null && !SetRetomConfigCheckAccess(this))
                    {
                        answer = LanguageResource.GetResource().SetRetomConfigCommand_IsNotMaster;
                        return false;
                    }
                    // Without a hook (a program's client) the configuration becomes this program's.
                    XElement config = Value(query);
                    answer = SetRetomConfigXMLAction != null
                        ? SetRetomConfigXMLAction(this, config, () => SendQuery(new XElement("Results", new XElement("Result",
                              new XAttribute("Command", command), new XAttribute("Result", 1), new XAttribute("IsPostAction", true)))))
                        : ApplyRetomConfig(config);
                    return String.IsNullOrEmpty((string)answer);
                case BasePoolCommands.GetRetomDriverGUID:
                    answer = GetRetomDriverGUIDFunc == null ? null : GetRetomDriverGUIDFunc((Guid)query);
                    return true;
                case BasePoolCommands.RemoveRetomDriverInstance:
                    answer = RemoveRetomDriverInstanceFunc == null ? -1 : RemoveRetomDriverInstanceFunc((Guid)query);
                    return true;
                case BasePoolCommands.IsMaster:
                    IsMaster = (bool)query;
                    return true;
                case BasePoolCommands.CheckAccess:
                    answer = GetMasterMode != null && GetMasterMode(this, IntPtr.Zero);
                    return true;
                case BasePoolCommands.Release:
                    if (ReleaseMasterMode != null) ReleaseMasterMode(this);
                    return true;
                case BasePoolCommands.GetAdvancedMode:
                    answer = GetAdvancedModeFunction != null && GetAdvancedModeFunction();
                    return true;
                case BasePoolCommands.SetAdvancedMode:
                    if (SetAdvancedModeAction != null) SetAdvancedModeAction((bool)query, this);
                    return true;
                case BasePoolCommands.CheckProgrammRun:
                    answer = GetProgrammRunByUIDFunc != null && GetProgrammRunByUIDFunc((int)query);
                    return true;
                case BasePoolCommands.ServerIsBusy:
                    OnServerBusy((int)query);
                    return true;
                case BasePoolCommands.ServerIsFree:
                    OnServerFree((int)query);
                    return true;
                case BasePoolCommands.SetStatusInfo:
                    using (var reader = Value(query).CreateReader())
                    {
                        reader.MoveToContent();
                        Info.RetomInfo.StatusInfo.ReadXml(reader);
                    }
                    return true;
                default:
                    return false;
            }
        }

        private static string ApplyRetomConfig(XElement config)
        {
            Info.RetomInfo.FromXElementWithValue(config);
            return null;
        }

        protected virtual void OnServerBusy(int programmUID)
        {
        }

        protected virtual void OnServerFree(int programmUID)
        {
        }

        #endregion

        #region Connection

        /// <summary>
        /// The client opens the handshake and waits for the server's Hello. A server instance does
        /// not wait: its read thread waits for a client, and for the next one when a client leaves.
        /// </summary>
        public override bool StartQuery(int millisecondsTimeout = -1)
        {
            if (_isClient)
            {
                SendHelloMesage();
                return base.StartQuery(millisecondsTimeout);
            }

            _readThread = new Thread(ReadThread) { IsBackground = true };
            _readThread.Start(this);
            return true;
        }

        protected override void ReadThread(object inData)
        {
            if (_isClient)
            {
                base.ReadThread(inData);
                return;
            }

            var server = (NamedPipeServerStream)_pipeStream;
            try
            {
                while (_isListening && WaitForConnectionEx(server, _cancelEvent))
                {
                    base.ReadThread(inData);
                    _isSendHelloMesage = false;
                    if (_isListening) server.Disconnect();
                }
            }
            catch (Exception ex)
            {
                // Dispose closes the pipe under the waiting thread
                if (_isListening) Logging.LogWriteException(ex);
            }
        }

        #endregion
    }
}
