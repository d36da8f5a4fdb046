/*
 * Integration tests that run a MessageServer and MessageClient objects in one process over a real
 * named pipe. Each test builds its own server under a fresh GUID through Server, and clients
 * connect by the composed pipe name. The tests cover commands and their results, refusals and
 * timeouts, server events, log lines forwarded to the server, and disconnect detection on both
 * sides. The static constructor must run before any client or server is made. Nested using blocks
 * dispose the clients before the server.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using CalvaZa.Log;
using CalvaZa.Threading.PipePool;
using CalvaZa.Tools;
using DranoVan;
using DranoVan.Threading.Communication.Base;
using DranoVan.Threading.Communication.Client;
using DranoVan.Threading.Communication.Enums;
using DranoVan.Threading.Communication.Server;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The pipe channel between the programs: a MessageServer (the host) and a MessageClient (a
    /// program) over a real named pipe, which Mono makes a socket file.
    /// </summary>
    public class PipeTests
    {
        /// <summary>
        /// This runs once before the first test. If the private field were renamed, GetField would
        /// return null and the type initializer would fail every test in the class.
        /// </summary>
        static PipeTests()
        {
            // The Hello asks DesignMode, which asks WPF (PresentationFramework, missing under Mono);
            // outside a designer its answer is false.
            typeof(DesignMode).GetField("_isInDesignMode", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }

        /// <summary>
        /// A program that waits two seconds for a result (and for the server's Hello) instead of
        /// the pool's minute.
        /// </summary>
        private class QuickClient : MessageClient
        {
            public QuickClient(string guid) : base(guid) { }

            /// <summary>
            /// Two seconds keeps the timeout test well under the server handler's five-second wait.
            /// </summary>
            protected override int ConstWaitCommand => 2000;
        }

        /// <summary>
        /// The server takes the bare id, while clients need Constants.PipeName, an underscore and
        /// that id.
        /// </summary>
        private static MessageServer Server(out string pipe)
        {
            string id = Guid.NewGuid().ToString("N");
            pipe = Constants.PipeName + "_" + id;
            return new MessageServer(id);
        }

        [Fact]
        public void CommandsOfTheClientReachTheServerAndTheirResultsComeBack()
        {
            using (var server = Server(out var pipe))
            using (var client = new MessageClient(pipe))
            using (var other = new MessageClient(pipe))
            {
                // The client's GetAdvancedMode is expected to return what this server function
                // gives.
                server.GetAdvancedModeFunction = () => true;
                Assert.True(client.GetAdvancedMode());

                object advancedBy = null;
                bool? relayed = null;
                // The sender handed to the server's action is the server itself, as Assert.Same
                // below checks.
                server.SetAdvancedModeAction = (mode, sender) => advancedBy = mode ? sender : null;
                other.SetAdvancedModeAction = (mode, sender) => relayed = mode;
                client.SetAdvancedMode(true);
                Assert.Same(server, advancedBy);
                // the server hands the new mode on to the other connected programs
                Assert.True(relayed);

                XElement config = null;
                // Returning null accepts the configuration; the next test shows a returned string
                // turning into the client's exception message.
                server.SetRetomConfigXMLAction = (pool, xml, done) => { config = xml; return null; };
                client.SetRetomConfig(new XElement("Info", new XAttribute("OscilloscopeTime", "2.5")));
                Assert.Equal("2.5", (string)config.Attribute("OscilloscopeTime"));
            }
        }

        [Fact]
        public void CommandRefusedOrUnansweredEndsInBasePoolException()
        {
            using (var server = Server(out var pipe))
            using (var client = new QuickClient(pipe))
            {
                server.SetRetomConfigXMLAction = (pool, xml, done) => "refused";
                var refused = Assert.Throws<BasePoolException>(() => client.SetRetomConfig(new XElement("Info")));
                Assert.Equal("refused", refused.Message);

                var busy = new ManualResetEventSlim();
                // The handler blocks for up to five seconds, longer than the QuickClient's
                // two-second wait, so the client gives up first.
                server.GetAdvancedModeFunction = () => busy.Wait(5000);
                var timeout = Assert.Throws<BasePoolException>(() => client.GetAdvancedMode());
                Assert.Equal(PoolErrors.Command_ResultNotResive, timeout.ResultCode);
                // Setting the event releases the still-blocked server handler once the timeout has
                // been checked.
                busy.Set();
            }
        }

        [Fact]
        public void EventOfTheServerReachesTheClient()
        {
            using (var server = Server(out var pipe))
            using (var client = new MessageClient(pipe))
            {
                // the handler runs on the client's read thread
                var received = new System.Collections.Concurrent.BlockingCollection<MessageEventReciveArg>();
                client.EventRecive += (s, e) => received.Add(e);
                for (int i = 0; i < 5; i++)
                    server.SendEvent(EventsEnum.StartEvent, new XElement("Retom", i));
                for (int i = 0; i < 5; i++)
                {
                    Assert.True(received.TryTake(out var e, 5000));
                    Assert.Equal(EventsEnum.StartEvent, e.Event);
                    // Events are expected in the order they were sent.
                    Assert.Equal(i.ToString(), (string)e.Query.Element("Retom"));
                }
            }
        }

        [Fact]
        public void LogLinesOfTheClientSentInARowAllGoToTheLogOfTheServer()
        {
            using (var server = Server(out var pipe))
            using (var client = new MessageClient(pipe))
            {
                // what Logging does with each line once SetBasePool(client) is set
                string id = Guid.NewGuid().ToString();
                for (int i = 0; i < 20; i++)
                    client.LogWriteLine("pipe log " + id + " " + i + ".", Logging.LogLevelEnum.Warning);
                for (int i = 0; i < 20; i++)
                {
                    // The server's log is expected to prefix each line with its level in brackets.
                    string line = "[Warning] pipe log " + id + " " + i + ".";
                    // SpinUntil polls for up to five seconds because each line reaches the log
                    // only through the server.
                    Assert.True(SpinWait.SpinUntil(() => LogContains(line), 5000), line);
                }
            }
        }

        // Read beside the writer: a reader that shares the file for reading only makes Logging's
        // append fail, and Logging drops the line.
        private static bool LogContains(string line)
        {
            // The pause spaces out the repeated file opens made by SpinUntil's polling.
            Thread.Sleep(50);
            if (!File.Exists(Logging.LogFilePath)) return false;
            using (var log = new StreamReader(new FileStream(Logging.LogFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return log.ReadToEnd().Contains(line);
        }

        [Fact]
        public void ClientReportsDisconnectedWhenTheServerIsDisposed()
        {
            // The server is not in a using block because the test disposes it midway.
            var server = Server(out var pipe);
            using (var client = new MessageClient(pipe))
            {
                var disconnected = new ManualResetEventSlim();
                client.DisconnectedEvent += (s, e) => disconnected.Set();
                server.Dispose();
                Assert.True(disconnected.Wait(5000));
                Assert.False(client.IsConnected);
            }
        }

        [Fact]
        public void ServerReportsDisconnectedWhenTheClientLeaves()
        {
            using (var server = Server(out var pipe))
            {
                var connected = new ManualResetEventSlim();
                var disconnected = new ManualResetEventSlim();
                server.ConnectedEvent += (s, e) => connected.Set();
                server.DisconnectedEvent += (s, e) => disconnected.Set();
                using (var client = new MessageClient(pipe))
                    Assert.True(connected.Wait(5000));
                Assert.True(disconnected.Wait(5000));
                Assert.False(server.IsConnected);
            }
        }
    }
}
