/*
 * Implements both ends of a named-pipe link that carries XML messages. InitServer or InitClient
 * opens the pipe, and StartQuery starts a background read thread. The two sides then swap Hello
 * elements before IsConnected turns true. SendQuery writes each outgoing message as one root
 * element under a lock. The read thread splits incoming messages, sends Hello to ParseHelloQuery
 * and other elements to the derived ParseQuery overloads, and returns any collected Results. The
 * Send*Function methods send a Command or Event and block until a one-shot handler on
 * CommandQueryEvent, fed through InvokeQueryEvent, sees its result or the wait times out.
 */
using CalvaZa.Programms;
using CalvaZa.Tools;
using CalvaZa.XML;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Xsl;


using System.Windows;
using System.Windows.Threading;


using CalvaZa.Resources;
using CalvaZa.Log;
using ProgrammType = CalvaZa.Programms.ApplicationPluginConstants.ProgrammType;

namespace CalvaZa.Threading.PipePool
{
    /// <summary>
    /// Класс "Клиент"-"Сервер"
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class Pool<T> : IDisposable, IPool
        where T : EventArgsHandled, ICommandEventArgs
    {
        /* Меняя значение переменной, мы можем регулировать время ожидания завершения выполнения дочерних команд.
         * Если присупствуют долгие медленные команды, время можно увеличить                 
         * Все без предела осмысленности
         * */
        protected const int _constWaitCommand = 60000;
        /// <summary>
        /// Реализует базовый канал клиент-сервер
        /// </summary>
        /// <param name="query"></param>
        /// <param name="xresult"></param>
        protected abstract void ParseQuery(XElement query, XElement xresult);

        #region events/delegate

        /// <summary>
        /// Событие команды. 
        /// В основном выступает мостиком между запросами и функциями, которые необходимо выполнить по запросу.
        /// В основном, вызывается в цикле POOL.
        /// </summary>
        public event EventHandler<T> CommandQueryEvent;

        #endregion

        #region Settings

        /// <summary>
        /// Writer settings shared by every outgoing message and by the in-memory buffers.
        /// CloseOutput = false lets each using block dispose its XmlWriter without closing the
        /// pipe, since a new writer is created on the same stream for every message.
        /// </summary>
        private readonly XmlWriterSettings query_writer_settings = new XmlWriterSettings
        {
            Encoding = Encoding.UTF8,
            Indent = false, CloseOutput = false, CheckCharacters = false
        };
        /// <summary>
        /// Fragment conformance lets a reader start on whatever the peer wrote next without
        /// demanding a single document root. ReadThread creates a fresh reader per message on the
        /// same pipe, so disposing that reader must leave the stream open.
        /// </summary>
        private readonly XmlReaderSettings query_reader_settings = new XmlReaderSettings
        { /* ДЛЯ КОРРЕКТНОЙ ОБРАБОТКИ ИСПОЛЬЗОВАТЬ ТОЛЬКО CLOSEINPUT = FALSE! */
            CloseInput = false,
            CheckCharacters = false,
            ConformanceLevel = ConformanceLevel.Fragment
        };

        /// <summary>
        /// Held by WriteCommandResult, WriteCommandResultXml and WriteEventResult, so two threads
        /// writing results to one writer, or building standalone replies, do not interleave their
        /// elements.
        /// </summary>
        private readonly object query_result_locker = new object();
        /// <summary>
        /// Taken only inside the handler of the first SendCommandFunction overload, so two result
        /// events for that command cannot both pass the Handled check at the same moment.
        /// </summary>
        private readonly object _event_locker = new object();

        /// <summary>
        /// текущий поток из канала.
        /// </summary>
        protected PipeStream _pipeStream = null;
        /// <summary>
        /// Background thread running ReadThread; StartQuery creates a new one on every call, and
        /// Dispose checks it.
        /// </summary>
        protected Thread _readThread = null;
        /// <summary>
        /// Signalled in ReadThread's finally block; Dispose waits up to 100 ms on it before
        /// aborting the read thread.
        /// </summary>
        private readonly ManualResetEvent _readThreadClosed = new ManualResetEvent(false);

        /// <summary>
        /// Состояние канала соединения
        /// </summary>
        protected bool _isConnected = false;

        /// <summary>
        /// Является ли данный POOL - клиентом
        /// </summary>
        protected bool _isClient = true;

        /// <summary>
        /// Событие, изменяющее состояние при получении сообщения hello.
        /// </summary>
        private readonly ManualResetEventSlim _helloMessageEvent = null;

        /// <summary>
        /// True once this side has written its Hello message. ParseHelloQuery reads it so that a
        /// peer's Hello is answered only once, and a failed write leaves it false.
        /// </summary>
        protected bool _isSendHelloMesage = false;

        /// <summary>
        /// Set true by InitServer and false by Dispose.
        /// </summary>
        protected bool _isListening = false;
        /// <summary>
        /// Created by InitServer and signalled by Dispose; WaitForConnectionEx takes such an event
        /// as the signal to stop waiting for a client.
        /// </summary>
        protected ManualResetEventSlim _cancelEvent = null;

        /// <summary>
        /// True only between an accepted Hello in ParseHelloQuery and the end of the read loop.
        /// SendQuery and the void Send*Function methods refuse to send while it is false.
        /// </summary>
        public bool IsConnected { get { return this._isConnected; } }
        /// <summary>
        /// Starts as true and becomes false only when InitServer runs.
        /// </summary>
        public bool IsClient { get { return this._isClient; } }

        /// <summary>
        /// Событие наступает при установлении соединения
        /// </summary>
        public event EventHandler ConnectedEvent;

        /// <summary>
        /// Событие наступает при разрыве соединения
        /// </summary>
        public event EventHandler DisconnectedEvent;

        #endregion

        /// <summary>
        /// Creates the hello signal that StartQuery waits on and ties disposal to the creating
        /// thread's WPF dispatcher.
        /// </summary>
        protected Pool()
        {
            _helloMessageEvent = new ManualResetEventSlim(false);

            // Dispatcher.CurrentDispatcher returns the calling thread's dispatcher and creates one
            // if the thread has none, so the pool is disposed when that dispatcher finishes
            // shutting down.
            Dispatcher dp = Dispatcher.CurrentDispatcher;
            if(dp != null)
            {
                dp.ShutdownFinished += (s, e) => { this.Dispose(); };
            }
        }

        /// <summary>
        /// Overridable wait in milliseconds. It is the client's Hello wait in InitClient and the
        /// default reply wait for every Send*Function call whose WaitTimeout is null.
        /// </summary>
        protected virtual int ConstWaitCommand { get { return _constWaitCommand; } }

        /// <summary>
        /// Pipe ACLs and WaitForPipeDrain exist on Windows only; Mono on Unix throws
        /// PlatformNotSupportedException for them.
        /// </summary>
        private static readonly bool _isWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

        /// <summary>
        /// Connects to a server pipe named giud on the local machine, then runs StartQuery and
        /// waits for the Hello exchange. A null name does nothing.
        /// </summary>
        protected virtual void InitClient(string giud)
        {
            if(giud == null) return;
            // "." is the local machine. The server side also opens its pipe with
            // PipeOptions.Asynchronous, and Impersonation lets the server act with this client's
            // security context.
            _pipeStream = new NamedPipeClientStream(".", giud, PipeDirection.InOut, PipeOptions.Asynchronous, TokenImpersonationLevel.Impersonation);
            Debug.WriteLine(String.Format("Connecting to server {0}...\n", giud));
            // A connect failure, including the 5000 ms timeout, is only logged; the method returns
            // without showing the message box.
            try
            {
                ((NamedPipeClientStream)_pipeStream).Connect(5000);
            }
            catch(Exception ex) { Logging.LogWriteException(ex); return; }

            // Because of short-circuiting, StartQuery runs only when the pipe connected. The error
            // box shows when the pipe is down or no Hello arrived within ConstWaitCommand, and in
            // the second case StartQuery has already closed the pipe.
            if(!_pipeStream.IsConnected || !StartQuery(ConstWaitCommand))
                ShowConnectError(giud);
        }

        // Kept apart from InitClient: a method that names a WPF type cannot even start where WPF is
        // missing (Mono), and only this failure path needs one.
        private static void ShowConnectError(string giud)
        {
            Debug.WriteLine(String.Format("ERROR connecting to server {0} ...\n", giud));
            MessageBox.Show(String.Format("ERROR connecting to server {0} ...\n", giud));
        }

        /// <summary>
        /// Creates the server end of pipe guid, allowing up to NumThreads server instances under
        /// that name, and starts the read path through StartQuery.
        /// </summary>
        protected void InitServer(string guid, int NumThreads)
        {
            // Marks this pool as the server side, which IsClient then reports.
            _isClient = false;

            // Mono on Unix makes the pipe a socket file: it has no pipe ACL (PlatformNotSupportedException)
            // nor WindowsIdentity.Owner (NotImplementedException), so there the pipe is made without one.
            PipeSecurity pipeSa = null;
            if(_isWindows)
            {
                pipeSa = new PipeSecurity();

                // Grants the current user reading and writing of data, attributes and extended
                // attributes, creating further instances of the pipe, and reading its permissions.
                pipeSa.AddAccessRule(
                    new PipeAccessRule(WindowsIdentity.GetCurrent().User,
                                       PipeAccessRights.ReadData | PipeAccessRights.WriteData |
                                       PipeAccessRights.ReadAttributes | PipeAccessRights.WriteAttributes |
                                       PipeAccessRights.ReadExtendedAttributes | PipeAccessRights.WriteExtendedAttributes |
                                       PipeAccessRights.CreateNewInstance | PipeAccessRights.ReadPermissions,
                                       AccessControlType.Allow));
                // Grants the owner of the current process identity full control of the pipe.
                pipeSa.AddAccessRule(new PipeAccessRule(System.Security.Principal.WindowsIdentity.GetCurrent().Owner,
                                                        PipeAccessRights.FullControl,
                                                        AccessControlType.Allow));
            }

            // Created before the stream, so Dispose has an event to signal even if creating the
            // pipe throws.
            _cancelEvent = new ManualResetEventSlim(false);
            try
            {
                // Byte mode with 4096-byte in and out buffers. pipeSa is null off Windows, so
                // there the pipe gets default security.
                _pipeStream = new NamedPipeServerStream(guid, PipeDirection.InOut, NumThreads,
                                                        PipeTransmissionMode.Byte, PipeOptions.Asynchronous,
                                                        4096, 4096,
                                                        pipeSa);

                // _isListening is raised before StartQuery, which is called with its default -1
                // and so waits 500 ms for a Hello.
                _isListening = true;
                StartQuery();
            }
            catch (Exception ex)
            {
                // Any failure creating the pipe or starting the read is logged and swallowed, so
                // the caller gets no exception and IsConnected stays false.
                Logging.LogWriteException(ex);
            }

        }

        /// <summary>
        /// Starts a new read thread, then blocks until a Hello has been processed or the timeout
        /// passes. On timeout it marks the link down, closes the pipe and returns false. A timeout
        /// of zero or less becomes 500 ms: the server's call with -1 waits 500 ms, while InitClient
        /// passes ConstWaitCommand, 60000 ms unless overridden.
        /// </summary>
        public virtual bool StartQuery(int millisecondsTimeout = -1)
        {
            // The pool itself is passed as the thread argument; ReadThread works only on the
            // instance fields.
            _readThread = new Thread(new ParameterizedThreadStart(ReadThread));
            _readThread.Start(this);

            // _helloMessageEvent is never reset in this class, so once a Hello has been seen, a
            // later StartQuery returns true at once.
            if(!_helloMessageEvent.Wait(millisecondsTimeout > 0 ? millisecondsTimeout : 500))
            {
                _isConnected = false;
                _pipeStream.Close();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Packs the two out values of ProgrammUID.GetProgrammGUID into one tuple for the Hello
        /// message.
        /// </summary>
        private Tuple<int, ProgrammType> GetProgrammGUID()
        {
            int UID;
            ProgrammType ProgramType;
            ProgrammUID.GetProgrammGUID(out UID, out ProgramType);
            return new Tuple<int, ProgrammType>(UID, ProgramType);
        }

        #region Работа с запросами

        /// <summary>
        /// Writes this side's Hello: &lt;query&gt;&lt;Hello&gt; with Version, UID and Type,
        /// followed by an XQuery element that SendHelloMesageXQuery fills. It does nothing if the
        /// pipe is missing or down, or if a Hello was already sent.
        /// </summary>
        protected virtual void SendHelloMesage()
        {
            if(_pipeStream == null || !_pipeStream.IsConnected || _isSendHelloMesage) return;
            // In design mode no program id is looked up, and UID and Type go out as empty strings.
            var guid = DesignMode.IsInDesignMode ? null : GetProgrammGUID();
            try
            {
                // Written straight to the pipe rather than through SendQuery, because SendQuery
                // refuses to send until IsConnected is true, and IsConnected itself waits for the
                // Hello exchange.
                using(var xmlwrite = XmlWriter.Create(_pipeStream, query_writer_settings))
                {
                    xmlwrite.WriteStartElement("query");

                    //hallo element
                    xmlwrite.WriteStartElement("Hello");
                    // The peer compares this value with its own PoolConstants.PoolVersion in
                    // ParseHelloQuery and refuses it if it is newer.
                    xmlwrite.WriteElementString("Version", PoolConstants.PoolVersion.ToString());
                    // Empty UID and Type values leave the peer's _connected_uid at -1 and its
                    // program type at NotGroup.
                    xmlwrite.WriteElementString("UID", guid != null ? guid.Item1.ToString() : "");
                    xmlwrite.WriteElementString("Type", guid != null ? guid.Item2.ToString() : "");
                    xmlwrite.WriteEndElement();

                    //XQuery element
                    xmlwrite.WriteStartElement("XQuery");
                    // Derived classes add extra handshake data here; the peer receives it through
                    // ResiveHelloMesageXQuery.
                    SendHelloMesageXQuery(xmlwrite);
                    xmlwrite.WriteEndElement();

                    xmlwrite.WriteEndElement();
                    // On Windows this blocks until the peer has read every byte written; elsewhere
                    // the call is skipped because the pipe there does not support it.
                    if(_isWindows) _pipeStream.WaitForPipeDrain();
                }
                // Set only after the writer is disposed and the data drained. A failed write
                // leaves the flag false, so a later Hello from the peer triggers another attempt.
                _isSendHelloMesage = true;
            }
            catch(Exception ex)
            {
                Logging.LogWriteException<Pool<T>>(ex);
                _isSendHelloMesage = false;
                return;
            }
        }

        /// <summary>
        /// Hook called inside the open XQuery element of the outgoing Hello. Whatever it writes
        /// must be complete nodes, because the base closes the element afterwards.
        /// </summary>
        protected virtual void SendHelloMesageXQuery(XmlWriter writer)
        {
            //do nothing
        }

        /// <summary>
        /// Hook called by ParseHelloQuery with the reader positioned on the XQuery element that
        /// follows the peer's Hello.
        /// </summary>
        protected virtual void ResiveHelloMesageXQuery(XmlReader reader)
        {
            //do nothing
        }

        /// <summary>
        /// цикл обработки
        /// </summary>
        /// <param name="inData"></param>
        [Obfuscation(Exclude=false, Feature="-ctrl flow;")]
        protected virtual void ReadThread(object inData)
        {
            // Read loop run on _readThread. Each pass opens a new XmlReader on the pipe, takes one
            // top-level element as a message and dispatches its children. It stops when the pipe
            // is gone or disconnected or the stream ends, and returns at once if the pipe is not
            // connected yet.
            if(_pipeStream == null || !_pipeStream.IsConnected) return;
            try
            {
                while(_pipeStream != null && _pipeStream.IsConnected)
                {
                    try
                    {
                        // On Windows the pipe is read directly; elsewhere it is wrapped in
                        // MessageReadStream. The reader is disposed after each message, and
                        // query_reader_settings keeps that from closing the pipe.
                        using(XmlReader xmlreader = XmlReader.Create(_isWindows ? (Stream)_pipeStream : new MessageReadStream(_pipeStream), query_reader_settings))
                        {
                            // Rechecked after the reader is created, since Dispose on another
                            // thread may have closed the pipe or set the field to null in the
                            // meantime.
                            if(_pipeStream == null || !_pipeStream.IsConnected) { return; }

                            // Read returns false when the stream has ended; the else branch below
                            // then leaves the loop.
                            if(xmlreader.Read())
                            {
                                if(xmlreader.IsStartElement())
                                {
                                    // ReadSubtree confines parsing to this one message element, so
                                    // a handler that reads too far cannot run into the next
                                    // message.
                                    using(XmlReader subReader = xmlreader.ReadSubtree())
                                    {
                                        // MoveToContent puts subReader on the message's own
                                        // element, so the following Read steps into its children.
                                        subReader.MoveToContent();
                                        // Collects replies that the XElement-based ParseQuery
                                        // adds. They are sent back as one message when this
                                        // message ends.
                                        XElement xresult = new XElement("Results");
      
                                        while(subReader.Read())
                                        {
                                            // Name equals LocalName only for elements without a
                                            // namespace prefix, so prefixed elements are not
                                            // dispatched.
                                            if(subReader.NodeType == XmlNodeType.Element &&
                                                subReader.Name == subReader.LocalName)
                                            {
                                                switch(subReader.LocalName)
                                                {
                                                    case "Hello":
                                                        // ParseHelloQuery consumes the Hello element and, if
                                                        // present, the XQuery element that follows it.
                                                        ParseHelloQuery(subReader);
                                                        break;
                                                    default:
                                                        // The streaming ParseQuery overload gets the first
                                                        // chance. When it returns false, which the base
                                                        // version always does, XNode.ReadFrom loads the
                                                        // element, moves the reader past it, and passes it
                                                        // to the abstract XElement overload together with
                                                        // xresult.
                                                        if(!ParseQuery(subReader, xresult))
                                                        {
                                                            XElement query = (XElement)XNode.ReadFrom(subReader);
                                                            if(query != null)
                                                            {
                                                                ParseQuery(query, xresult);
                                                            }
                                                        }
                                                        break;
                                                }

                                            }
                                            // The first end element the loop stops on ends the
                                            // message. Collected results are sent back as a
                                            // <Results> element inside SendQuery's root wrapper,
                                            // and the inner loop stops.
                                            if(subReader.NodeType == XmlNodeType.EndElement)
                                            {
                                                if(xresult.HasElements) SendQuery(xresult);
                                                break;
                                            }
                                        }

                                    }

                                }
                            }
                            // end of stream: the partner closed the pipe (on Unix IsConnected stays true)
                            else break;
                        }
                    }
                    catch(Exception ex) { Logging.LogWriteException(ex); }
                }
            }
            finally
            {
                // Runs however the loop ends. The closed signal is set before the callbacks, so a
                // Dispose called from OnDisconnected or a DisconnectedEvent handler on this thread
                // finds it set and does not abort the thread.
                _isConnected = false;
                _readThreadClosed.Set();
                OnDisconnected();

                // Copied to a local, so a handler removed on another thread between the check and
                // the call cannot leave a null delegate to invoke.
                EventHandler handler = DisconnectedEvent;
                if(handler != null) handler(this, new EventArgs());
            }
        }

        /// <summary>
        /// Метод анализа запросов и выполнения.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        protected virtual bool ParseQuery(XmlReader reader, XElement xresult)
        {
            // The default streaming handler declines every element, so the XElement overload
            // handles them all. An override that returns true must have read the element itself,
            // because the loop then just reads on.
            return false;
        }

        #region Параметры Hello-Запроса
        /// <summary>
        /// The peer's program id from its Hello. It is reset to -1 on every Hello and changes only
        /// when a numeric UID arrives.
        /// </summary>
        protected int _connected_uid = -1;
        /// <summary>
        /// The peer's program type from its Hello. It stays NotGroup when the Type element is
        /// missing, empty, or does not parse as ProgrammType.
        /// </summary>
        protected ProgrammType _connected_programm_type = ProgrammType.NotGroup;

        /// <summary>
        /// Reads the peer's Hello: resets the peer fields, reads Version, UID and Type in any
        /// order, and skips other children. A following XQuery goes to ResiveHelloMesageXQuery. It
        /// then answers with this side's Hello if that is not sent yet and releases StartQuery. The
        /// link becomes connected, and ConnectedEvent and OnConnected fire, only when the version
        /// check passes.
        /// </summary>
        private void ParseHelloQuery(XmlReader reader)
        {
            if(reader == null) return;

            this._connected_uid = -1;
            this._connected_programm_type = ProgrammType.NotGroup;

            reader.MoveToContent();
            // isOk stays true when there is no Version element; only a newer, unparsable or empty
            // version turns it false.
            bool isOk = true;
            if(reader.Name.ToString() == "Hello")
            {
                //если это пустой элемент, то больше нечего анализировать.
                bool isEmpty = reader.IsEmptyElement;
                
                // The loop calls Read itself only for non-element nodes and unknown elements.
                // ReadElementContentAsString moves past a whole known element, so the next pass
                // already sits on the following node. The loop stops at </Hello>, after one pass
                // for <Hello/>, or at the end of input.
                do
                {
                    if(reader.NodeType == XmlNodeType.Element)
                    {
                        switch(reader.LocalName)
                        {
                            case "Version":
                                if(!reader.IsEmptyElement)
                                {
                                    var version = reader.ReadElementContentAsString();
                                    try
                                    {
                                        Version ver = new Version(version);
                                        // Only a peer version newer than ours is refused. For
                                        // example, with our version 2.0, a peer sending 2.1 fails
                                        // while 1.9 or 2.0 passes.
                                        if(ver > PoolConstants.PoolVersion)
                                        {
                                            isOk = false;
                                            Logging.LogWriteLine<Pool<T>>(
                                                String.Format(CalvaZaLogLocalization.Pool.Unsupported_server_version.GetValue(),
                                                              ver.ToString(), PoolConstants.PoolVersion.ToString()),
                                                Logging.LogLevelEnum.LogLevelError);
                                        }
                                    }
                                    catch(Exception ex)
                                    {
                                        // A version string that Version cannot parse, such as
                                        // "abc", is logged and refused like a newer one.
                                        Logging.LogWriteException<Pool<T>>(ex);
                                        isOk = false;
                                    }
                                }
                                else
                                {
                                    isOk = false;
                                    Logging.LogWriteLine<Pool<T>>(CalvaZaLogLocalization.Pool.Empty_element_with_version.GetValue(),
                                                         Logging.LogLevelEnum.LogLevelError);
                                    // An empty element has no end tag, so one Read steps past it.
                                    reader.Read();
                                }

                                break;
                            case "UID":
                                if(!reader.IsEmptyElement)
                                {
                                    try
                                    {
                                        int uid;
                                        // A non-numeric UID leaves _connected_uid at -1. The catch
                                        // covers ReadElementContentAsString throwing when the
                                        // element holds child elements.
                                        if(Int32.TryParse(reader.ReadElementContentAsString(), out uid))
                                            this._connected_uid = uid;
                                    }
// ReSharper disable EmptyGeneralCatchClause
                                    catch
// ReSharper restore EmptyGeneralCatchClause
                                    {
                                        this._connected_uid = -1;
                                    }
                                }
                                else
                                {
                                    reader.Read();
                                    this._connected_uid = -1;
                                }
                                break;
                            case "Type":
                                if(!reader.IsEmptyElement)
                                {
                                    try
                                    {
                                        ProgrammType type;
                                        // Enum.TryParse accepts a member name or a number;
                                        // anything else leaves the type at NotGroup.
                                        if(Enum.TryParse(reader.ReadElementContentAsString(), out type))
                                            this._connected_programm_type = type;
                                    }
// ReSharper disable EmptyGeneralCatchClause
                                    catch
// ReSharper restore EmptyGeneralCatchClause
                                    {
                                        this._connected_programm_type = ProgrammType.NotGroup;
                                    }
                                }
                                else
                                {
                                    reader.Read();
                                    this._connected_programm_type = ProgrammType.NotGroup;
                                }
                                break;
                            default:
                                reader.Read();
                                break;
                        }
                    }
                    else { reader.Read(); continue;}

                } while(!(reader.NodeType == XmlNodeType.EndElement && reader.LocalName.Equals("Hello")) && !isEmpty &&
                        reader.NodeType != XmlNodeType.None);

                // Steps off </Hello> so the reader can look at the sibling that follows.
                if(reader.NodeType == XmlNodeType.EndElement) reader.Read();

                //если есть дополнительная информация за пределами элемента.
                if(reader.LocalName == "XQuery")
                {
                    // The XQuery sibling written by the peer's SendHelloMesage is passed to the
                    // hook.
                    ResiveHelloMesageXQuery(reader);
                }

                // Within this class SendHelloMesage is called only from here. The side that
                // receives a Hello first answers it here, and the other side skips this step
                // because its flag is already set.
                if(!_isSendHelloMesage) SendHelloMesage();

                if(isOk)
                {
                    // The connected state, ConnectedEvent and OnConnected all happen on the read
                    // thread before StartQuery is released.
                    _isConnected = true;
                    if(ConnectedEvent != null) ConnectedEvent(this, new EventArgs());
                    OnConnected();
                }
                // Set even when the version was refused, so a waiting StartQuery returns true
                // while IsConnected stays false.
                _helloMessageEvent.Set();
            }
        }
        #endregion

        /// <summary>
        /// Sends one XElement inside the root wrapper; a null element sends an empty root.
        /// </summary>
        protected virtual bool SendQuery(XElement query)
        {
            return this.SendQuery((writer) => { if(query != null) { query.WriteTo(writer); } });
        }

        protected virtual bool SendQuery(XmlReader reader)
        {
            // MoveToContent skips leading declarations and whitespace, so WriteNode copies the
            // current element, its subtree and default attributes.
            return SendQuery((writer) => { if(reader != null) { reader.MoveToContent(); writer.WriteNode(reader, true); } });
        }

        /// <summary>
        /// Serializes whole messages on the pipe, so writes from several threads are not
        /// interleaved.
        /// </summary>
        readonly object _objectLocker = new object();

        /// <summary>
        /// Core send. Whatever writer_action writes is wrapped in a &lt;root&gt; element and
        /// flushed, and on Windows the method waits until the peer has read it. It returns false
        /// without writing when the Hello exchange has not completed or the pipe is down, and on a
        /// write error after printing the message to the console.
        /// </summary>
        private bool SendQuery(Action<XmlWriter> writer_action)
        {
            if(!IsConnected || _pipeStream == null || !_pipeStream.IsConnected) return false;

            //шлем запрос на сервер
            lock(_objectLocker)
            {
                try
                {
                    using(XmlWriter xmlwrite = XmlWriter.Create(_pipeStream, query_writer_settings))
                    {

                        xmlwrite.WriteStartElement("root");
                        if(writer_action != null)
                        {
                            writer_action(xmlwrite);
                        }
                        xmlwrite.WriteEndElement();
                        xmlwrite.Flush();
                    }
                    if(_isWindows) _pipeStream.WaitForPipeDrain();
                }
                catch(Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    return false;
                }

            }
            return true;
        }
        #endregion

        #region Другие события
        /// <summary>
        /// Hook run on the read thread after ConnectedEvent, once a Hello is accepted.
        /// </summary>
        protected virtual void OnConnected()
        {

        }

        /// <summary>
        /// Hook run from ReadThread's finally block, before DisconnectedEvent.
        /// </summary>
        protected virtual void OnDisconnected()
        {
        }
        #endregion

        /// <summary>
        /// The finalizer path cleans up no managed members; Dispose(false) only marks the pool
        /// disposed.
        /// </summary>
        ~Pool()
        {
            Dispose(false);
        }

        private bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            // Focing for spression finalization and destructor will not called.
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs once. It stops listening, signals the cancel event, and closes a connected pipe so
        /// the read loop ends. It then gives the read thread 100 ms to finish before aborting it,
        /// and disposes and drops the pipe. The dispatcher shutdown hooked in the constructor also
        /// reaches this path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if(!disposed)
            {
                if(disposing)
                {
                    _isListening = false;
                    if (_cancelEvent != null) _cancelEvent.Set();
                    //для начала резрываем соединения и закрываем каналы
                    if(_pipeStream != null && _pipeStream.IsConnected)
                    {
                        _pipeStream.Close();
                    }

                    Thread readThread = _readThread;
                    if(readThread != null && !_readThreadClosed.WaitOne(100))
                    {
                        readThread.Abort();
                    }
                    if(_pipeStream != null) _pipeStream.Dispose();

                    // With the field null, later calls to ReadThread, SendHelloMesage and
                    // SendQuery return early.
                    _pipeStream = null;
                }

                disposed = true;
            }
        }

        /// <summary>
        /// Waits for a client on stream or for cancelEvent, with no timeout. It returns true when a
        /// client connected and false when cancelled, in which case the stream is closed. Any
        /// exception from starting or ending the wait is rethrown here.
        /// </summary>
        protected bool WaitForConnectionEx(NamedPipeServerStream stream, ManualResetEventSlim cancelEvent)
        {
            Exception fail = null;
            bool _isClosing = false;
            ManualResetEventSlim connectEvent = new ManualResetEventSlim(false);
            try
            {
                stream.BeginWaitForConnection(ar =>
                {
                    // After cancellation _isClosing is set, so a callback that fires later neither
                    // calls EndWaitForConnection nor signals.
                    if (ar == null || _isClosing) return;
                    
                        try
                        {
                            stream.EndWaitForConnection(ar);
                        }
                        catch(Exception ex)
                        {
                            // An error from EndWaitForConnection is handed to the waiting thread
                            // through fail and thrown there.
                            fail = ex;
                        }
                        connectEvent.Set();
                    
                }, null);
            }
            catch(Exception ex)
            {
                // A failure to start waiting is passed on the same way: connectEvent is set so
                // WaitAny returns, and fail is rethrown.
                Logging.LogWriteLine(ex.Message, Logging.LogLevelEnum.LogLevelError);
                fail = ex;
                connectEvent.Set();
            }

            //ожидаем события
            if(WaitHandle.WaitAny(new[] { connectEvent.WaitHandle, cancelEvent.WaitHandle }) == 1)
            {
                // Index 1 is the cancel event. WaitAny reports the lowest signalled index, so if
                // the client connected at the same time, the connection wins.
                _isClosing = true;
                stream.Close();
                return false;
            }
            else
            {
                connectEvent.Reset();
                if(fail != null) throw fail;
                return true;
            }
        }

        #region SendCommandFunction/Event
        /// <summary>
        /// Метод реализует послабление запроса на сервер и дальнейшую обработку результата по таймауту.
        /// </summary>
        /// <param name="CommandEnum"></param>
        /// <param name="xQuery"></param>
        /// <param name="postCommandAction"></param>
        /// <param name="WaitTimeout">таймаут загружаеться из постоянной переменной. Посмотреть ее можно в заголовке. /// </param>
        protected void SendCommandFunction(Enum CommandEnum, XObject xQuery, Action postCommandAction = null,
                                           bool WithOutLogging = false, int? WaitTimeout = null)
        {
            // Blocks the caller until the peer answers CommandEnum or the timeout passes. A
            // one-shot handler on CommandQueryEvent catches the first unhandled non-post result
            // for the command and records its code. If postCommandAction is given, the handler
            // stays subscribed to catch the post-action result as well. result_code stays -1 when
            // no answer came.
            int result_code = -1;

            // Unlike the generic overloads, nothing is registered or sent before the Hello
            // exchange has completed.
            if (!IsConnected) return;
            var stopWatch = new Stopwatch();
            stopWatch.Start();

            if (!WithOutLogging) Logging.LogWriteLine(String.Format("Pool: {0} -- Start", CommandEnum.ToString()), Logging.LogLevelEnum.LogLevelPool);
            var complite = new ManualResetEvent(false);
            bool isResultAction = false;
            // isPostAction is true when postCommandAction is null; the handler then unsubscribes
            // right after the result.
            bool isPostAction = postCommandAction == null;

            EventHandler<T> myEventMethod = null;
            myEventMethod = (sender, e) =>
            {
                lock(_event_locker)
                {
                    // In the result branch, IsCommandResive events are skipped. Setting Handled
                    // keeps a second subscriber, such as another call waiting on the same command,
                    // from taking the same result.
                    if(e.Command.Equals(CommandEnum) && !e.Handled && !e.IsPostAction && !e.IsCommandResive)
                    {
                        e.Handled = true;
                        result_code = e.Result;
                        complite.Set();
                        isResultAction = true;
                        // & on booleans evaluates both sides but gives the same answer as &&; both
                        // sides are true exactly when no post action was given.
                        if(postCommandAction == null & isPostAction)
                        {
                            this.CommandQueryEvent -= myEventMethod;
                            myEventMethod = null;
                        }
                    }
                    // In the post-action branch, BeginInvoke starts the action on a pool thread
                    // with EndInvoke as its callback. The handler unsubscribes only if the main
                    // result already came. The two branches differ on IsPostAction, so one event
                    // never enters both.
                    if(e.Command.Equals(CommandEnum) && !e.Handled && e.IsPostAction && !e.IsCommandResive)
                    {
                        e.Handled = true;
                        if(postCommandAction != null) postCommandAction.BeginInvoke(postCommandAction.EndInvoke, null);
                        if(myEventMethod != null & isResultAction)
                        {
                            this.CommandQueryEvent -= myEventMethod;
                            myEventMethod = null;
                        }
                    }
                }
            };
            this.CommandQueryEvent += myEventMethod;

            // The message has the shape <Commands><Command
            // ID="name"><XQuery>payload</XQuery></Command></Commands>, with an empty XQuery when
            // xQuery is null; SendQuery adds the outer root. ID is CommandEnum.ToString(), for
            // example "Save" for an enum member named Save.
            bool result = xQuery == null
                              ? SendQuery(
                                  new XElement("Commands",
                                               new XElement("Command",
                                                            new XAttribute("ID", CommandEnum.ToString()),
                                                            new XElement("XQuery", "")
                                                   )))
                              : SendQuery(
                                  new XElement("Commands",
                                               new XElement("Command",
                                                            new XAttribute("ID", CommandEnum.ToString()),
                                                            new XElement("XQuery", xQuery)
                                                   )));

            if(result)
            {

                // Waits ConstWaitCommand, 60000 ms by default, unless WaitTimeout is given.
                if(complite.WaitOne(!WaitTimeout.HasValue ? ConstWaitCommand : WaitTimeout.Value))
                {
                    stopWatch.Stop();
                    if (!WithOutLogging) Logging.LogWriteLine(String.Format("Pool: {0} -- Completed -- Elapsed = {1}ms", CommandEnum.ToString(), stopWatch.Elapsed.Milliseconds), Logging.LogLevelEnum.LogLevelPool);
                    // After an answer, the action runs at once on this thread only if the code is
                    // above 1. With code 1, as WriteCommandOKResult writes, it runs only when a
                    // post-action result arrives; code 0 runs nothing here either.
                    if(result_code > 1 && postCommandAction != null) postCommandAction();

                }
                else
                {
                    stopWatch.Stop();
                    if (!WithOutLogging) Logging.LogWriteLine(String.Format("Pool: {0} -- Timeout", CommandEnum.ToString()), Logging.LogLevelEnum.LogLevelError);
                    // On timeout, and on send failure below, the action runs synchronously, so the
                    // caller's continuation still runs without an answer.
                    if(postCommandAction != null) postCommandAction();
                }
            }
            else
            {
                stopWatch.Stop();
                if (!WithOutLogging) Logging.LogWriteLine(String.Format("Pool: {0} -- Error", CommandEnum.ToString()), Logging.LogLevelEnum.LogLevelError);
                if(postCommandAction != null) postCommandAction();
            }

            // With no post action, the handler is removed here if the result never came. With a
            // post action, it stays subscribed until its post-action result arrives.
            if(myEventMethod != null & isPostAction)
            {
                this.CommandQueryEvent -= myEventMethod;
                myEventMethod = null;
            }
        }

        /// <summary>
        /// Метод реализует послабление запроса на сервер и дальнейшую обработку результата по таймауту.
        /// </summary>
        /// <param name="CommandEnum"></param>
        /// <param name="xQuery"></param>
        /// <param name="postCommandAction"></param>
        /// <param name="WaitTimeout">таймаут загружаеться из постоянной переменной. Посмотреть ее можно в заголовке. /// </param>
        protected void SendCommandFunction(Enum CommandEnum, XObject xQuery, Action<XElement> postCommandAction, bool WithOutLogging = false, int? WaitTimeout = null)
        {
            // Follows the Action overload, but the continuation receives the result's Query when a
            // post-action result triggers it, and null when it runs here after success, timeout or
            // failure. Its handler does not take _event_locker.
            int result_code = -1;

            if(!IsConnected) return;
            var stopWatch = new Stopwatch();
            stopWatch.Start();

            if (!WithOutLogging) Logging.LogWriteLine(String.Format("Pool: {0} -- Start", CommandEnum.ToString()), Logging.LogLevelEnum.LogLevelPool);
            var complite = new ManualResetEvent(false);
            bool isResultAction = false;
            bool isPostAction = postCommandAction == null;

            EventHandler<T> myEventMethod = null;
            myEventMethod = (sender, e) =>
            {
                if(e.Command.Equals(CommandEnum) && !e.Handled && !e.IsPostAction && !e.IsCommandResive)
                {
                    e.Handled = true;
                    result_code = e.Result;
                    complite.Set();
                    isResultAction = true;
                    if(postCommandAction == null & isPostAction)
                    {
                        this.CommandQueryEvent -= myEventMethod;
                        myEventMethod = null;
                    }
                }
                if(e.Command.Equals(CommandEnum) && !e.Handled && e.IsPostAction && !e.IsCommandResive)
                {
                    e.Handled = true;
                    // e.Query is handed to the action on a pool thread.
                    if(postCommandAction != null) postCommandAction.BeginInvoke(e.Query, postCommandAction.EndInvoke, null);
                    if(myEventMethod != null & isResultAction)
                    {
                        this.CommandQueryEvent -= myEventMethod;
                        myEventMethod = null;
                    }
                }
            };
            this.CommandQueryEvent += myEventMethod;

            bool result = xQuery == null
                              ? SendQuery(
                                  new XElement("Commands",
                                               new XElement("Command",
                                                            new XAttribute("ID", CommandEnum.ToString()),
                                                            new XElement("XQuery", "")
                                                   )))
                              : SendQuery(
                                  new XElement("Commands",
                                               new XElement("Command",
                                                            new XAttribute("ID", CommandEnum.ToString()),
                                                            new XElement("XQuery", xQuery)
                                                   )));

            if(result)
            {

                if(complite.WaitOne(!WaitTimeout.HasValue ? ConstWaitCommand : WaitTimeout.Value))
                {
                    stopWatch.Stop();
                    if (!WithOutLogging) Logging.LogWriteLine(String.Format("Pool: {0} -- Completed -- Elapsed = {1}ms", CommandEnum.ToString(), stopWatch.Elapsed.Milliseconds), Logging.LogLevelEnum.LogLevelPool);
                    if(result_code > 1 && postCommandAction != null) postCommandAction(null);

                }
                else
                {
                    stopWatch.Stop();
                    if (!WithOutLogging) Logging.LogWriteLine(String.Format("Pool: {0} -- Timeout", CommandEnum.ToString()), Logging.LogLevelEnum.LogLevelError);
                    if(postCommandAction != null) postCommandAction(null);
                }
            }
            else
            {
                stopWatch.Stop();
                if (!WithOutLogging) Logging.LogWriteLine(String.Format("Pool: {0} -- Error", CommandEnum.ToString()), Logging.LogLevelEnum.LogLevelError);
                if(postCommandAction != null) postCommandAction(null);
            }

            if(myEventMethod != null & isPostAction)
            {
                this.CommandQueryEvent -= myEventMethod;
                myEventMethod = null;
            }
        }


        protected Tout SendCommandFunction<Tout>(Enum CommandEnum, XObject xQuery = null, Action postCommandAction = null, int? WaitTimeout = null,
                                                                     bool WithOutLogging = false)
        {
            // Returns the value parsed from the first matching result, or default(Tout) when no
            // result arrives in time or the send fails. There is no early return when not
            // connected; SendQuery then fails and the Error path runs.
            Tout result = default(Tout);
            int result_code = -1;
            var stopWatch = new Stopwatch();
            stopWatch.Start();

            if (!WithOutLogging) Logging.LogWriteLine(String.Format("Pool: {0} -- Start", CommandEnum.ToString()), Logging.LogLevelEnum.LogLevelPool);
            var complite = new ManualResetEvent(false);
            bool isResultAction = false;
            bool isPostAction = postCommandAction == null;

            EventHandler<T> myEventMethod = null;
            myEventMethod = (sender, e) =>
            {
                if(e.Command.Equals(CommandEnum) && !e.Handled && !e.IsPostAction && !e.IsCommandResive)
                {
                    e.Handled = true;
                    result_code = e.Result;
                    // For XElement, a CDATA first child is parsed as XML text; otherwise the first
                    // child node is returned. Other types are parsed from Query.Value by GetValue.
                    // For example, CDATA holding "<a x='1'/>" gives element a, and text "15" read
                    // as int gives 15.
                    if(e.Query != null)
                    {
                        if(typeof(Tout) == typeof(XElement))
                        {
                            if(e.Query.FirstNode is XCData) result = (Tout)(Object)XElement.Parse(e.Query.Value);
                            else result = (Tout)(Object)e.Query.FirstNode;
                        }
                        else
                        {
                            result = this.GetValue<Tout>(e.Query.Value);
                        }
                    }
                    complite.Set();
                    isResultAction = true;
                    if(postCommandAction == null & isPostAction)
                    {
                        this.CommandQueryEvent -= myEventMethod;
                        myEventMethod = null;
                    }
                }
                if(e.Command.Equals(CommandEnum) && !e.Handled && e.IsPostAction && !e.IsCommandResive)
                {
                    e.Handled = true;
                    if(postCommandAction != null) postCommandAction.BeginInvoke(postCommandAction.EndInvoke, null);
                    if(myEventMethod != null & isResultAction)
                    {
                        this.CommandQueryEvent -= myEventMethod;
                        myEventMethod = null;
                    }
                }
            };
            this.CommandQueryEvent += myEventMethod;

            bool result_send = xQuery == null
                              ? SendQuery(
                                  new XElement("Commands",
                                               new XElement("Command",
                                                            new XAttribute("ID", CommandEnum.ToString()),
                                                            new XElement("XQuery", "")
                                                   )))
                              : SendQuery(
                                  new XElement("Commands",
                                               new XElement("Command",
                                                            new XAttribute("ID", CommandEnum.ToString()),
                                                            new XElement("XQuery", xQuery)
                                                   )));

            if(result_send)
            {

                if(complite.WaitOne(!WaitTimeout.HasValue ? ConstWaitCommand : WaitTimeout.Value))
                {
                    stopWatch.Stop();
                    if (!WithOutLogging) Logging.LogWriteLine(String.Format("Pool: {0} -- Completed -- Elapsed = {1}ms", CommandEnum.ToString(), stopWatch.Elapsed.Milliseconds), Logging.LogLevelEnum.LogLevelPool);
                    if(result_code > 1 && postCommandAction != null) postCommandAction();

                }
                else
                {
                    stopWatch.Stop();
                    if (!WithOutLogging) Logging.LogWriteLine(String.Format("Pool: {0} -- Timeout", CommandEnum.ToString()), Logging.LogLevelEnum.LogLevelError);
                    if(postCommandAction != null) postCommandAction();
                }
            }
            else
            {
                stopWatch.Stop();
                // This Error line is written even when WithOutLogging is true.
                Logging.LogWriteLine(String.Format("Pool: {0} -- Error", CommandEnum.ToString()), Logging.LogLevelEnum.LogLevelError);
                if(postCommandAction != null) postCommandAction();
            }

            if(myEventMethod != null & isPostAction)
            {
                this.CommandQueryEvent -= myEventMethod;
                myEventMethod = null;
            }
            return result;
        }

        /// <summary>
        /// Метод реализует послабление запроса на сервер и дальнейшую обработку результата по таймауту.
        /// </summary>
        /// <param name="CommandEnum"></param>
        /// <param name="xQuery"></param>
        /// <param name="postCommandAction"></param>
        /// <param name="WaitTimeout">таймаут загружаеться из постоянной переменной. Посмотреть ее можно в заголовке. /// </param>
        protected Tout SendCommandFunctionXML<Tout>(Enum CommandEnum, XObject xQuery = null, Action<XElement> postCommandAction = null, int? WaitTimeout = null)
        {
            // Works like SendCommandFunction<Tout> but takes an Action<XElement> continuation and
            // always logs. For XElement it returns the first child node as is, without parsing
            // CDATA.
            Tout result = default(Tout);
            int result_code = -1;
            var stopWatch = new Stopwatch();
            stopWatch.Start();

            Logging.LogWriteLine(String.Format("Pool: {0} -- Start", CommandEnum.ToString()), Logging.LogLevelEnum.LogLevelPool);
            var complite = new ManualResetEvent(false);
            bool isResultAction = false;
            bool isPostAction = postCommandAction == null;

            EventHandler<T> myEventMethod = null;
            myEventMethod = (sender, e) =>
            {
                if(e.Command.Equals(CommandEnum) && !e.Handled && !e.IsPostAction && !e.IsCommandResive)
                {
                    e.Handled = true;
                    result_code = e.Result;
                    if(e.Query != null)
                    {
                        if(typeof(Tout) == typeof(XElement)) result = (Tout)(Object)e.Query.FirstNode;
                        else result = this.GetValue<Tout>(e.Query.Value);
                    }
                    complite.Set();
                    isResultAction = true;
                    if(postCommandAction == null & isPostAction)
                    {
                        this.CommandQueryEvent -= myEventMethod;
                        myEventMethod = null;
                    }
                }
                if(e.Command.Equals(CommandEnum) && !e.Handled && e.IsPostAction && !e.IsCommandResive)
                {
                    e.Handled = true;
                    if(postCommandAction != null)
                    {
                        try
                        {
                            postCommandAction.BeginInvoke(e.Query, postCommandAction.EndInvoke, null);
                        }
                        catch(Exception ex)
                        {
                            Logging.LogWriteException<Pool<T>>(ex);
                            // A failure to queue the callback is logged and rethrown as
                            // InvalidOperationException from inside the handler, so it reaches the
                            // code that raised CommandQueryEvent.
                            throw new InvalidOperationException("Не удалось выполнить CallBack", ex);
                        }
                    }
                    if(myEventMethod != null & isResultAction)
                    {
                        this.CommandQueryEvent -= myEventMethod;
                        myEventMethod = null;
                    }
                }
            };
            this.CommandQueryEvent += myEventMethod;

            bool result_send = xQuery == null
                              ? SendQuery(
                                  new XElement("Commands",
                                               new XElement("Command",
                                                            new XAttribute("ID", CommandEnum.ToString()),
                                                            new XElement("XQuery", "")
                                                   )))
                              : SendQuery(
                                  new XElement("Commands",
                                               new XElement("Command",
                                                            new XAttribute("ID", CommandEnum.ToString()),
                                                            new XElement("XQuery", xQuery)
                                                   )));

            if(result_send)
            {

                if(complite.WaitOne(!WaitTimeout.HasValue ? ConstWaitCommand : WaitTimeout.Value))
                {
                    stopWatch.Stop();
                    Logging.LogWriteLine(String.Format("Pool: {0} -- Completed -- Elapsed = {1}ms", CommandEnum.ToString(), stopWatch.Elapsed.Milliseconds), Logging.LogLevelEnum.LogLevelOK);
                    if(result_code > 1 && postCommandAction != null) postCommandAction(null);

                }
                else
                {
                    stopWatch.Stop();
                    Logging.LogWriteLine(String.Format("Pool: {0} -- Timeout", CommandEnum.ToString()), Logging.LogLevelEnum.LogLevelError);
                    if(postCommandAction != null) postCommandAction(null);
                }
            }
            else
            {
                stopWatch.Stop();
                Logging.LogWriteLine(String.Format("Pool: {0} -- Error", CommandEnum.ToString()), Logging.LogLevelEnum.LogLevelError);
                if(postCommandAction != null) postCommandAction(null);
            }

            if(myEventMethod != null & isPostAction)
            {
                this.CommandQueryEvent -= myEventMethod;
                myEventMethod = null;
            }
            return result;
        }

        protected Tout SendCommandFunctionWriter<Tout>(Enum CommandEnum, Action<XmlWriter> writer_action, Action<XmlReader> postCommandAction = null, int? WaitTimeout = null)
        {
            // Builds the request with writer_action instead of an XObject and gives the
            // continuation an XmlReader over the result. The request is first written into a
            // MemoryStream, then streamed to the pipe through SendQuery(XmlReader).
            Tout result = default(Tout);
            int result_code = -1;
            var stopWatch = new Stopwatch();
            stopWatch.Start();

            Logging.LogWriteLine(String.Format("Pool: {0} -- Start", CommandEnum.ToString()), Logging.LogLevelEnum.LogLevelPool);
            var complite = new ManualResetEvent(false);
            bool isResultAction = false;
            bool isPostAction = postCommandAction == null;

            EventHandler<T> myEventMethod = null;
            myEventMethod = (sender, e) =>
            {
                if (e.Command.Equals(CommandEnum) && !e.Handled && !e.IsPostAction && !e.IsCommandResive)
                {
                    e.Handled = true;
                    result_code = e.Result;
                    if (e.Query != null)
                    {
                        if (typeof(Tout) == typeof(XElement))
                        {
                            if (e.Query.FirstNode is XCData) result = (Tout)(Object)XElement.Parse(e.Query.Value);
                            else result = (Tout)(Object)e.Query.FirstNode;
                        }
                        else if(typeof(Tout) == typeof(IXmlSerializable))
                        {
                            // This branch is taken only when Tout is exactly IXmlSerializable. The
                            // first child is copied to memory and read back through the
                            // XmlDeserialize extension.
                            using (MemoryStream memStream = new MemoryStream())
                            {
                                using (XmlWriter writer = XmlWriter.Create(memStream, query_writer_settings))
                                {
                                    ((XElement)e.Query.FirstNode).WriteTo(writer);
                                }

                                memStream.Seek(0, SeekOrigin.Begin);

                                using (var reader = XmlReader.Create(memStream, query_reader_settings))
                                {
                                    reader.MoveToContent();
                                    result = (Tout)reader.XmlDeserialize();
                                }
                            }
                        }
                        else
                        {
                            result = this.GetValue<Tout>(e.Query.Value);
                        }
                    }
                    complite.Set();
                    isResultAction = true;
                    if (postCommandAction == null & isPostAction)
                    {
                        this.CommandQueryEvent -= myEventMethod;
                        myEventMethod = null;
                    }
                }
                if (e.Command.Equals(CommandEnum) && !e.Handled && e.IsPostAction && !e.IsCommandResive)
                {
                    e.Handled = true;
                    if (postCommandAction != null)
                    {
                        // The post-action copy runs on a pool thread. The handler waits on
                        // waite_event only until the Query child is copied into memory, so the
                        // raising thread is released before postCommandAction itself runs.
                        AutoResetEvent waite_event = new AutoResetEvent(false);
                        ThreadPool.QueueUserWorkItem(new WaitCallback((param) =>
                            {
                                using (MemoryStream memStream = new MemoryStream())
                                {
                                    using (XmlWriter writer = XmlWriter.Create(memStream, query_writer_settings))
                                    {
                                        ((XElement)e.Query.FirstNode).WriteTo(writer);
                                    }

                                    memStream.Seek(0, SeekOrigin.Begin);
                                    waite_event.Set();

                                    using (var reader = XmlReader.Create(memStream, query_reader_settings))
                                    {
                                        reader.MoveToContent();
                                        postCommandAction(reader);
                                    }
                                }
                            }));
                        
                        waite_event.WaitOne();
                    }
                    if (myEventMethod != null & isResultAction)
                    {
                        this.CommandQueryEvent -= myEventMethod;
                        myEventMethod = null;
                    }
                }
            };
            this.CommandQueryEvent += myEventMethod;

            bool result_send = false;

            // The writer_action output is completed into a full Commands element in memory and
            // then read back; MoveToContent puts the reader on Commands for SendQuery to copy.
            using (MemoryStream memStream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(memStream, query_writer_settings))
                {
                    writer.WriteStartElement("Commands");
                    writer.WriteStartElement("Command");
                    writer.WriteAttributeString("ID", CommandEnum.ToString());
                    writer.WriteStartElement("XQuery");
                    if (writer_action != null) writer_action(writer);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }

                // Rewinds so the reader starts at the first byte written.
                memStream.Position = 0;
                using (XmlReader reader = XmlReader.Create(memStream, query_reader_settings))
                {
                    reader.MoveToContent();
                    result_send = this.SendQuery(reader);
                }
            }

            if (result_send)
            {

                if (complite.WaitOne(!WaitTimeout.HasValue ? ConstWaitCommand : WaitTimeout.Value))
                {
                    stopWatch.Stop();
                    Logging.LogWriteLine(String.Format("Pool: {0} -- Completed -- Elapsed = {1}ms", CommandEnum.ToString(), stopWatch.Elapsed.Milliseconds), Logging.LogLevelEnum.LogLevelOK);
                    // The same rule as the other overloads: a code above 1 runs the continuation
                    // here with a null reader.
                    if (result_code > 1 && postCommandAction != null) postCommandAction(null);

                }
                else
                {
                    stopWatch.Stop();
                    Logging.LogWriteLine(String.Format("Pool: {0} -- Timeout", CommandEnum.ToString()), Logging.LogLevelEnum.LogLevelError);
                    if (postCommandAction != null) postCommandAction(null);
                }
            }
            else
            {
                stopWatch.Stop();
                Logging.LogWriteLine(String.Format("Pool: {0} -- Error", CommandEnum.ToString()), Logging.LogLevelEnum.LogLevelError);
                if (postCommandAction != null) postCommandAction(null);
            }

            if (myEventMethod != null & isPostAction)
            {
                this.CommandQueryEvent -= myEventMethod;
                myEventMethod = null;
            }
            return result;
        }

        protected void SendCommandFunctionWriter(Enum CommandEnum, Action<XmlWriter> writer_action, Action<XmlReader> postCommandAction = null, int? WaitTimeout = null)
        {
            // Void form of SendCommandFunctionWriter. Its result and post-action checks are joined
            // by else if, and it does not check IsConnected before sending.
            int result_code = -1;
            var stopWatch = new Stopwatch();
            stopWatch.Start();

            Logging.LogWriteLine(String.Format("Pool: {0} -- Start", CommandEnum.ToString()), Logging.LogLevelEnum.LogLevelPool);
            var complite = new ManualResetEvent(false);
            bool isResultAction = false;
            bool isPostAction = postCommandAction == null;

            EventHandler<T> myEventMethod = null;
            myEventMethod = (sender, e) =>
            {
                if (e.Command.Equals(CommandEnum) && !e.Handled && !e.IsPostAction && !e.IsCommandResive)
                {
                    e.Handled = true;
                    result_code = e.Result;
                    complite.Set();
                    isResultAction = true;
                    if (postCommandAction == null & isPostAction)
                    {
                        this.CommandQueryEvent -= myEventMethod;
                        myEventMethod = null;
                    }
                }
                else if (e.Command.Equals(CommandEnum) && !e.Handled && e.IsPostAction && !e.IsCommandResive)
                {
                    e.Handled = true;
                    if (postCommandAction != null)
                    {
                        AutoResetEvent waite_event = new AutoResetEvent(false);
                        ThreadPool.QueueUserWorkItem(new WaitCallback((param) =>
                        {
                            using (MemoryStream memStream = new MemoryStream())
                            {
                                using (XmlWriter writer = XmlWriter.Create(memStream, query_writer_settings))
                                {
                                    ((XElement)e.Query.FirstNode).WriteTo(writer);
                                }

                                memStream.Seek(0, SeekOrigin.Begin);
                                waite_event.Set();

                                using (var reader = XmlReader.Create(memStream, query_reader_settings))
                                {
                                    reader.MoveToContent();
                                    postCommandAction(reader);
                                }
                            }
                        }));

                        waite_event.WaitOne();
                    }
                    if (myEventMethod != null & isResultAction)
                    {
                        this.CommandQueryEvent -= myEventMethod;
                        myEventMethod = null;
                    }
                }
            };
            this.CommandQueryEvent += myEventMethod;

            bool result_send = false;

            using (MemoryStream memStream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(memStream, query_writer_settings))
                {
                    writer.WriteStartElement("Commands");
                    writer.WriteStartElement("Command");
                    writer.WriteAttributeString("ID", CommandEnum.ToString());
                    writer.WriteStartElement("XQuery");
                    if (writer_action != null) writer_action(writer);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }

                memStream.Position = 0;
                using (XmlReader reader = XmlReader.Create(memStream, query_reader_settings))
                {
                    reader.MoveToContent();
                    result_send = this.SendQuery(reader);
                }
            }

            if (result_send)
            {

                if (complite.WaitOne(!WaitTimeout.HasValue ? ConstWaitCommand : WaitTimeout.Value))
                {
                    stopWatch.Stop();
                    Logging.LogWriteLine(String.Format("Pool: {0} -- Completed -- Elapsed = {1}ms", CommandEnum.ToString(), stopWatch.Elapsed.Milliseconds), Logging.LogLevelEnum.LogLevelPool);
                    if (result_code > 1 && postCommandAction != null) postCommandAction(null);

                }
                else
                {
                    stopWatch.Stop();
                    Logging.LogWriteLine(String.Format("Pool: {0} -- Timeout", CommandEnum.ToString()), Logging.LogLevelEnum.LogLevelError);
                    if (postCommandAction != null) postCommandAction(null);
                }
            }
            else
            {
                stopWatch.Stop();
                Logging.LogWriteLine(String.Format("Pool: {0} -- Error", CommandEnum.ToString()), Logging.LogLevelEnum.LogLevelError);
                // After a failed send, the continuation runs only while IsConnected is still true;
                // on a broken channel only the Channel_broken message is logged.
                if(IsConnected)
                {
                    if(postCommandAction != null) postCommandAction(null);
                }
                else Logging.LogWriteLine(CalvaZaLogLocalization.Pool.Channel_broken.GetValue(), Logging.LogLevelEnum.LogLevelError);
            }

            if (myEventMethod != null & isPostAction)
            {
                this.CommandQueryEvent -= myEventMethod;
                myEventMethod = null;
            }
        }

        protected void SendCommandFunctionReader(Enum CommandEnum, XmlReader reader, Action<XmlReader> postCommandAction = null)
        {
            // Copies the reader's current node, with its subtree and default attributes, into the
            // XQuery element, and waits ConstWaitCommand.
            SendCommandFunctionWriter(CommandEnum, (writer) => { writer.WriteNode(reader, true); }, postCommandAction);
        }
        #endregion

        #region Event

        /// <summary>
        /// Метод реализует послабление запроса на сервер и дальнейшую обработку результата по таймауту.
        /// </summary>
        /// <param name="EventEnum"></param>
        /// <param name="xQuery"></param>
        /// <param name="WaitTimeout">таймаут загружаеться из постоянной переменной. Посмотреть ее можно в заголовке. /// </param>
        protected void SendEventFunction(Enum EventEnum, XObject xQuery, int? WaitTimeout = null)
        {
            // Sends <Events><Event ID="name"><XQuery>payload</XQuery></Event></Events> and blocks
            // until a matching result arrives or the timeout passes. There is no continuation, and
            // the handler removes itself on the first match. Log lines carry a leading asterisk to
            // set events apart from commands.
            if(!IsConnected) return;
            var stopWatch = new Stopwatch();
            stopWatch.Start();

            Logging.LogWriteLine(String.Format("*Pool: {0} -- Start", EventEnum.ToString()), Logging.LogLevelEnum.LogLevelNA);
            var complite = new ManualResetEvent(false);

            EventHandler<T> myEventMethod = null;
            myEventMethod = (sender, e) =>
            {
                if(e.Command.Equals(EventEnum) && !e.Handled && !e.IsPostAction && !e.IsCommandResive)
                {
                    e.Handled = true;
                    complite.Set();
                    // The handler unsubscribes itself from inside the event.
                    this.CommandQueryEvent -= myEventMethod;
                    myEventMethod = null;
                }
            };
            this.CommandQueryEvent += myEventMethod;

            bool result = xQuery == null
                              ? SendQuery(
                                  new XElement("Events",
                                               new XElement("Event",
                                                            new XAttribute("ID", EventEnum.ToString()),
                                                            new XElement("XQuery", "")
                                                   )))
                              : SendQuery(
                                  new XElement("Events",
                                               new XElement("Event",
                                                            new XAttribute("ID", EventEnum.ToString()),
                                                            new XElement("XQuery", xQuery)
                                                   )));

            if(result)
            {

                if(complite.WaitOne(!WaitTimeout.HasValue ? ConstWaitCommand : WaitTimeout.Value))
                {
                    stopWatch.Stop();
                    Logging.LogWriteLine(String.Format("*Pool: {0} -- Completed -- Elapsed = {1}ms", EventEnum.ToString(), stopWatch.Elapsed.Milliseconds), Logging.LogLevelEnum.LogLevelOK);
                }
                else
                {
                    stopWatch.Stop();
                    Logging.LogWriteLine(String.Format("*Pool: {0} -- Timeout", EventEnum.ToString()), Logging.LogLevelEnum.LogLevelError);
                }
            }
            else
            {
                stopWatch.Stop();
                Logging.LogWriteLine(String.Format("*Pool: {0} -- Error", EventEnum.ToString()), Logging.LogLevelEnum.LogLevelError);
            }

            // Removes the handler when no result came in time.
            if(myEventMethod != null)
            {
                this.CommandQueryEvent -= myEventMethod;
                myEventMethod = null;
            }
        }


        protected void SendEventFunction(Enum EventEnum, XmlReader reader)
        {
            // Routes to the Action<XmlWriter> overload, copying the reader's current node; a null
            // reader sends an empty XQuery.
            SendEventFunction(EventEnum, (p) => { if(reader != null) p.WriteNode(reader, true); });
        }

        /// <summary>
        /// Writer-based form of SendEventFunction: the Events message is built in memory and
        /// streamed through SendQuery(XmlReader).
        /// </summary>
        protected void SendEventFunction(Enum EventEnum, Action<XmlWriter> write_action, int? WaitTimeout = null)
        {
            if (!IsConnected) return;
            var stopWatch = new Stopwatch();
            stopWatch.Start();

            Logging.LogWriteLine(String.Format("*Pool: {0} -- Start", EventEnum.ToString()), Logging.LogLevelEnum.LogLevelNA);
            var complite = new ManualResetEvent(false);

            EventHandler<T> myEventMethod = null;
            myEventMethod = (sender, e) =>
            {
                if (e.Command.Equals(EventEnum) && !e.Handled && !e.IsPostAction && !e.IsCommandResive)
                {
                    e.Handled = true;
                    complite.Set();
                    this.CommandQueryEvent -= myEventMethod;
                    myEventMethod = null;
                }
            };
            this.CommandQueryEvent += myEventMethod;

            bool result = false;

            // Memory round trip: the complete Events element is written first, then read back so
            // SendQuery copies it as one node.
            using (MemoryStream memStream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(memStream, query_writer_settings))
                {
                    writer.WriteStartElement("Events");
                    writer.WriteStartElement("Event");
                    writer.WriteAttributeString("ID", EventEnum.ToString());
                    writer.WriteStartElement("XQuery");
                    if (write_action != null) write_action(writer);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }

                memStream.Position = 0;
                using (XmlReader reader = XmlReader.Create(memStream, query_reader_settings))
                {
                    reader.MoveToContent();
                    result = this.SendQuery(reader);
                }
            }

            if (result)
            {

                if (complite.WaitOne(!WaitTimeout.HasValue ? ConstWaitCommand : WaitTimeout.Value))
                {
                    stopWatch.Stop();
                    Logging.LogWriteLine(String.Format("*Pool: {0} -- Completed -- Elapsed = {1}ms", EventEnum.ToString(), stopWatch.Elapsed.Milliseconds), Logging.LogLevelEnum.LogLevelOK);
                }
                else
                {
                    stopWatch.Stop();
                    Logging.LogWriteLine(String.Format("*Pool: {0} -- Timeout", EventEnum.ToString()), Logging.LogLevelEnum.LogLevelError);
                }
            }
            else
            {
                stopWatch.Stop();
                Logging.LogWriteLine(String.Format("*Pool: {0} -- Error", EventEnum.ToString()), Logging.LogLevelEnum.LogLevelError);
            }

            if (myEventMethod != null)
            {
                this.CommandQueryEvent -= myEventMethod;
                myEventMethod = null;
            }
        }


        //получаем данные от Client
        protected void InvokeQueryEvent(T EventArg)
        {
            // Entry point for derived classes. It passes a decoded result to CommandQueryEvent's
            // handlers through the InvokeAsFiFo extension, and those handlers are what release the
            // waiting Send*Function calls.
            this.CommandQueryEvent.InvokeAsFiFo(this, EventArg);
        }

        #endregion

        #region Парсинг и поточкие команды с XMLReader, XMLWriter . Пока это только для save сервера, но может и для других.

        protected static bool ParseElemXmlReader(XmlReader reader, IDictionary<string, Func<XmlReader, bool>> parse_array, Func<XmlReader, bool> def_elem_parser = null)
        {
            // Element-only form: there are no attribute handlers, and children are dispatched by
            // name.
            return ParseXmlReader(reader, null, parse_array, null, def_elem_parser);
        }
        protected static bool ParseAttrXmlReader(XmlReader reader, IDictionary<string, Func<XmlReader, bool>> parse_array, Func<XmlReader, bool> def_attr_parser = null)
        {
            // Attribute-only form: the dictionary is passed as the attribute handlers, so child
            // elements are skipped.
            return ParseXmlReader(reader, parse_array, null, def_attr_parser);
        }

         /// <summary>
         /// Streaming parser for the element under reader. Each attribute goes to parse_attr and
         /// each child element to parse_array by name, and unknown names go to the default parsers.
         /// All boolean results are ANDed, and the reader ends after the element's end tag. It
         /// returns false for a null reader, for no dictionaries, or for an empty element.
         /// </summary>
         protected static bool ParseXmlReader(XmlReader reader,
                                              IDictionary<string, Func<XmlReader, bool>> parse_attr,
                                              IDictionary<string, Func<XmlReader, bool>> parse_array, 
                                              Func<XmlReader, bool> def_attr_parser = null, Func<XmlReader, bool> def_elem_parser = null)
        {
            if(reader == null || (parse_array == null && parse_attr == null) || reader.IsEmptyElement) return false;

            bool result = true;
            string parse_elem_name = reader.LocalName;

            if(parse_attr != null && reader.MoveToFirstAttribute())
            {
                do 
                {
                    // The dictionary is scanned with FirstOrDefault; a missing key gives the
                    // default pair, which the next line detects. continue inside the do-while
                    // jumps to the MoveToNextAttribute test.
                    var parser = parse_attr.FirstOrDefault(x => x.Key.Equals(reader.LocalName));
                    if(parser.Equals(default(KeyValuePair<string, Func<XmlReader, bool>>)))
                    {
                        if(def_attr_parser != null) result &= def_attr_parser(reader);
                        continue;
                    }
                    else
                    {
                        result &= parser.Value(reader);
                    }
                } while(reader.MoveToNextAttribute());

                // Returns from the attributes to the element, so ReadStartElement can consume it.
                reader.MoveToContent();
            }

            reader.ReadStartElement();
            // Name of the first node inside the element. Later, an unknown child with this name is
            // stepped into instead of skipped.
            string parse_array_name = reader.LocalName;

            //если массива плагинов нету, то ищем только элемент Plugins
            if(parse_array == null || reader.IsEmptyElement)
            {
                // With no child handlers, or an empty first child, everything up to the end tag is
                // skipped.
                reader.MoveToContent();
                while(!(reader.LocalName == parse_elem_name && reader.NodeType == XmlNodeType.EndElement))
                    reader.Read();

                reader.ReadEndElement();
                // True only when attribute handlers were given and all of them returned true.
                return result && parse_attr != null;
            }

            //если плагины есть
            while(true)
            {
                reader.MoveToContent();

                //пока не закончим обработку текущего элемента, начинаем парсить дочерние элементы
                if(reader.NodeType == XmlNodeType.Element)
                {
                    // Each child handler must move the reader past its element; a handler that
                    // leaves the reader in place is called again for the same element without end.
                    var parser = parse_array.FirstOrDefault(x => x.Key.Equals(reader.LocalName));
                    //если не найден парсер соответствующий имени, то читаем XML как есть
                    if(parser.Equals(default(KeyValuePair<string, Func<XmlReader, bool>>)))
                    {
                        if(def_elem_parser == null)
                        {
                            // Example: for <Plugins><Group><Plugin/></Group></Plugins> with only a
                            // Plugin handler, Group is the first child name, so Read steps into it
                            // and its Plugin children reach the handler. An unknown child of
                            // another name is skipped whole by ReadInnerXml.
                            if(reader.LocalName == parse_array_name) reader.Read(); else reader.ReadInnerXml();
                        }
                        else result &= def_elem_parser(reader);
                        continue;
                    }
                    else result &= parser.Value(reader);
                }
                // Stops at the element's own end tag or at the end of input; the next line steps
                // over inner end tags.
                if((reader.LocalName == parse_elem_name && reader.NodeType == XmlNodeType.EndElement) || reader.EOF)
                {
                    break;
                }

                if(reader.NodeType == XmlNodeType.EndElement) reader.Read();
            }

            // Consumes the outer end tag, leaving the reader on the node after the element.
            reader.ReadEndElement();
            return result;
        }
        #endregion

        #region Результат команды
        /// <summary>
        /// Метод записывает XML результата выполнения команды
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="CommandID">Команда</param>
        /// <param name="OutValue">Дополнительные данные</param>
        protected void WriteCommandOKResult(XmlWriter writer, Enum CommandID, string OutValue = null)
        {
            // Code 1 marks success. SendCommandFunction treats 1 as finished and leaves any
            // continuation to a later post-action result.
            WriteCommandResult(writer, CommandID, 1, OutValue);
        }

        /// <summary>
        /// Метод записывает XML результата выполнения команды
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="CommandID">Команда</param>
        /// <param name="OutValue">Параметр ОШИБКИ</param>
        protected void WriteCommandErrorResult(XmlWriter writer, Enum CommandID, string OutValue = null)
        {
            // Code 0 marks failure.
            WriteCommandResult(writer, CommandID, 0, OutValue);
        }

        /// <summary>
        /// Метод записывает XML результата выполнения команды
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="CommandID">Команда</param>
        /// <param name="ResultAttribite">Результат</param>
        /// <param name="OutValue">Дополнительные данные</param>
        /// <param name="IsPostAction"></param>
        protected void WriteCommandResult(XmlWriter writer, Enum CommandID, int ResultAttribite = 1, string OutValue = null, bool? IsPostAction = null)
        {
            // Writes <Result Command="name" Result="code">, with an optional IsPostAction
            // attribute and CDATA text, into writer. When writer is closed or failed, or
            // IsPostAction is true, it writes into a fresh in-memory <Results> element instead and
            // sends that to the peer at once.
            lock (query_result_locker)
            {

                MemoryStream memStream = null;
                // IsPostAction == true compares the nullable, so null counts as false.
                if (writer.WriteState == WriteState.Closed || writer.WriteState == WriteState.Error || IsPostAction == true)
                {

                    memStream = new MemoryStream();
                    writer = XmlWriter.Create(memStream, query_writer_settings);

                    writer.WriteStartElement("Results");
                }

                writer.WriteStartElement("Result");
                writer.WriteAttributeString("Command", CommandID.ToString());
                writer.WriteAttributeString("Result", XmlConvert.ToString(ResultAttribite));
                if (IsPostAction != null) writer.WriteAttributeString("IsPostAction", XmlConvert.ToString(IsPostAction.Value));

                // Both null and empty OutValue write no text.
                if (!String.IsNullOrEmpty(OutValue)) writer.WriteCData(OutValue);

                writer.WriteEndElement();

                // The standalone reply is closed, rewound and copied to the pipe with SendQuery.
                if (memStream != null)
                {
                    writer.WriteEndElement();
                    writer.Flush();
                    writer.Close();
                    memStream.Position = 0;

                    using (var readMem = XmlReader.Create(memStream, query_reader_settings))
                    {
                        readMem.MoveToContent();
                        this.SendQuery(readMem);
                    }

                    memStream.Flush();
                }
            }
        }


        /// <summary>
        /// Same as WriteCommandResult, except that write_action supplies the body of Result instead
        /// of a CDATA string, and the memory buffer is disposed afterwards.
        /// </summary>
        protected void WriteCommandResultXml(XmlWriter writer, Enum CommandID, int ResultAttribite = 1, Action<XmlWriter> write_action = null, bool? IsPostAction = null)
        {
            lock (query_result_locker)
            {

                MemoryStream memStream = null;
                if (writer.WriteState == WriteState.Closed || writer.WriteState == WriteState.Error || IsPostAction == true)
                {

                    memStream = new MemoryStream();
                    writer = XmlWriter.Create(memStream, query_writer_settings);

                    writer.WriteStartElement("Results");
                }

                writer.WriteStartElement("Result");
                writer.WriteAttributeString("Command", CommandID.ToString());
                writer.WriteAttributeString("Result", XmlConvert.ToString(ResultAttribite));
                if (IsPostAction != null) writer.WriteAttributeString("IsPostAction", XmlConvert.ToString(IsPostAction.Value));

                if (write_action != null)
                {
                    write_action(writer);
                }

                writer.WriteEndElement();

                if (memStream != null)
                {
                    writer.WriteEndElement();
                    writer.Flush();
                    writer.Close();
                    memStream.Position = 0;

                    using (var readMem = XmlReader.Create(memStream, query_reader_settings))
                    {
                        readMem.MoveToContent();
                        this.SendQuery(readMem);
                    }

                    memStream.Flush();
                    memStream.Dispose();
                }
            }
        }


        /// <summary>
        /// Метод передает выполнение команды <paramref name="commandID"/> функции <paramref name="comamnd"/>
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="commandID"></param>
        /// <param name="comamnd"></param>
        protected void InvokeCommandID(XmlReader reader, Enum commandID, Action<Enum, XmlReader, XmlWriter> comamnd)
        {
            // Runs comamnd with the request reader and a writer inside an in-memory <Results>
            // element, then sends that element as one reply; a null comamnd gives an error result
            // for commandID. Results written with IsPostAction true inside comamnd are sent at
            // once, ahead of this batch.
            using (MemoryStream memStream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(memStream, query_writer_settings))
                {
                    writer.WriteStartElement("Results");

                    if (comamnd != null)
                    {
                        comamnd(commandID, reader, writer);
                    }
                    else
                    {
                        WriteCommandErrorResult(writer, commandID);
                    }

                    writer.WriteEndElement();
                }
                memStream.Position = 0;
                using (var reader2 = XmlReader.Create(memStream, query_reader_settings))
                {
                    reader2.MoveToContent();
                    SendQuery(reader2);
                }

            }
        }
        #endregion

        #region Event Result

        protected void WriteEventOKResult(XmlWriter writer, Enum eventID, string OutValue = null)
        {
            // Event result with code 1, as for commands.
            WriteEventResult(writer, eventID, 1, OutValue);
        }

        protected void WriteEventErrorResult(XmlWriter writer, Enum eventID, string OutValue = null)
        {
            // Event result with code 0.
            WriteEventResult(writer, eventID, 0, OutValue);
        }

        protected void WriteEventResult(XmlWriter writer, Enum eventID, int ResultAttribite = 1, string OutValue = null, bool? IsPostAction = null)
        {
            // The string form wraps OutValue in CDATA and writes nothing for null or empty.
            WriteEventResult(writer, eventID, ResultAttribite, (p) => { if(!String.IsNullOrEmpty(OutValue)) p.WriteCData(OutValue); }, IsPostAction);
        }

        /// <summary>
        /// Event counterpart of WriteCommandResultXml: it writes an Event attribute instead of
        /// Command and follows the same standalone-send rules.
        /// </summary>
        protected void WriteEventResult(XmlWriter writer, Enum eventID, int ResultAttribite, Action<XmlWriter> writer_action, bool? IsPostAction = null)
        {
            lock (query_result_locker)
            {
                MemoryStream memStream = null;
                if (writer.WriteState == WriteState.Closed || writer.WriteState == WriteState.Error || IsPostAction == true)
                {
                    memStream = new MemoryStream();
                    writer = XmlWriter.Create(memStream, query_writer_settings);
                    writer.WriteStartElement("Results");
                }
                writer.WriteStartElement("Result");
                writer.WriteAttributeString("Event", eventID.ToString());
                writer.WriteAttributeString("Result", XmlConvert.ToString(ResultAttribite));

                if (IsPostAction != null) writer.WriteAttributeString("IsPostAction", XmlConvert.ToString(IsPostAction.Value));
                if (writer_action != null)
                {
                    writer_action(writer);
                }

                writer.WriteEndElement();

                if (memStream != null)
                {
                    writer.WriteEndElement();
                    writer.Flush();
                    writer.Close();
                    memStream.Position = 0;

                    using (var readMem = XmlReader.Create(memStream, query_reader_settings))
                    {
                        readMem.MoveToContent();
                        this.SendQuery(readMem);
                    }

                    memStream.Flush();
                    memStream.Dispose();
                }
            }
        }

        /// <summary>
        /// Метод передает выполнение Event <paramref name="eventID"/> функции <paramref name="eventFunc"/>
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="eventID"></param>
        /// <param name="eventFunc"></param>
        protected void InvokeEventID(XmlReader reader, Enum eventID, Action<Enum, XmlReader, XmlWriter> eventFunc)
        {
            // Event counterpart of InvokeCommandID: a null eventFunc gives an error result for
            // eventID.
            using (MemoryStream memStream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(memStream, query_writer_settings))
                {
                    writer.WriteStartElement("Results");

                    if (eventFunc != null)
                    {
                        eventFunc(eventID, reader, writer);
                    }
                    else
                    {
                        WriteEventErrorResult(writer, eventID);
                    }

                    writer.WriteEndElement();
                }
                memStream.Position = 0;
                using (var reader2 = XmlReader.Create(memStream, query_reader_settings))
                {
                    reader2.MoveToContent();
                    SendQuery(reader2);
                }

            }
        }

        #endregion

        #region Parse Value
        /// <summary>
        /// Matches the TryParse(string, out value) shape of the built-in parse methods, so they can
        /// be passed as method groups.
        /// </summary>
        private delegate bool TryParse<T1>(string str, out T1 value);

        private T1 GetValue<T1>(string str, TryParse<T1> parseFunc)
        {
            // The success flag is ignored. On failure the built-in TryParse methods leave the
            // default value, so for example "abc" read as int gives 0.
            parseFunc(str, out T1 value);
            return value;
        }

        /// <summary>
        /// Picks the parser by the TypeCode of T1. Convert.ChangeType to the same code returns the
        /// parsed value as object, so it can be cast to T1. For example, "42" gives 42 for int and
        /// "true" gives true for bool. Types with code Object, DBNull or Empty get default(T1).
        /// Numeric and date parsers use the current culture.
        /// </summary>
        private T1 GetValue<T1>(string str)
        {
            var defValue = default(T1);
            var type = Type.GetTypeCode(typeof(T1));
            switch (type)
            {
                
                case TypeCode.Boolean: return (T1)Convert.ChangeType(GetValue<bool>(str, bool.TryParse), type);
                case TypeCode.Byte: return (T1)Convert.ChangeType(GetValue<byte>(str, byte.TryParse), type);
                case TypeCode.Char: return (T1)Convert.ChangeType(GetValue<char>(str, char.TryParse), type);
                case TypeCode.DateTime: return (T1)Convert.ChangeType(GetValue<DateTime>(str, DateTime.TryParse), type);
                case TypeCode.Decimal: return (T1)Convert.ChangeType(GetValue<decimal>(str, decimal.TryParse), type);
                case TypeCode.Double: return (T1)Convert.ChangeType(GetValue<double>(str, double.TryParse), type);
                case TypeCode.Empty: break;
                case TypeCode.Int16: return (T1)Convert.ChangeType(GetValue<short>(str, short.TryParse), type);
                case TypeCode.Int32: return (T1)Convert.ChangeType(GetValue<int>(str, int.TryParse), type);
                case TypeCode.Int64: return (T1)Convert.ChangeType(GetValue<long>(str, long.TryParse), type);
                case TypeCode.SByte: return (T1)Convert.ChangeType(GetValue<sbyte>(str, sbyte.TryParse), type);
                case TypeCode.Single: return (T1)Convert.ChangeType(GetValue<float>(str, float.TryParse), type);
                // A string is returned as given, with null staying null.
                case TypeCode.String: return (T1)Convert.ChangeType(str, type);
                case TypeCode.UInt16: return (T1)Convert.ChangeType(GetValue<ushort>(str, ushort.TryParse), type);
                case TypeCode.UInt32: return (T1)Convert.ChangeType(GetValue<uint>(str, uint.TryParse), type);
                case TypeCode.UInt64: return (T1)Convert.ChangeType(GetValue<ulong>(str, ulong.TryParse), type);
            }

            return defValue;
        }
        
        #endregion

    }
}
