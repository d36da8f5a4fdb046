/*
 * Exported through MEF, the integrator drives a device status window on the WPF dispatcher while
 * the caller's thread waits on a ManualResetEvent. Execute first splits a '#'-separated parameter
 * string into command/value pairs. From a worker thread it then shows the shared window once to
 * connect and again to run the commands. Each close of the window hands back a result. Commands
 * the window returns, or all of them when the automatic result is not OK, are listed in a message
 * box for manual switching, and the worker waits until it closes. ExecuteOld is a separate path
 * that uses a new window per call and an optional file log.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using CalvaZa.Log;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using DradaFen;
using MessageBox = DranoVan.Windows.Core.MessageBox;

namespace RetEngine_Sybenor
{
    /// <summary>
    /// Holds state that has to outlive any single integrator instance.
    /// </summary>
    public static class RetSybenorWrapper
    {
        /// <summary>
        /// One device window shared by every call. Execute creates it lazily on the dispatcher
        /// thread and then reuses it, so its first-start and model-ready state carries over between
        /// calls.
        /// </summary>
        public static DeviceStatusWindow statusWindow = null;
    }

    /// <summary>
    /// MEF composition exposes the class under the contract name "RetActionManager" rather than by
    /// its type.
    /// </summary>
    [Export("RetActionManager")]
    public class RetSybenorIntegrator
    {
        /// <summary>
        /// Log file path, set by ExecuteOld through _CreateLogFile and appended to by _LogMessages.
        /// </summary>
        string _logFile = string.Empty;
        /// <summary>
        /// Gates _LogMessages: ExecuteOld turns it on and Execute turns it off, so the file log
        /// only gets entries from the ExecuteOld path.
        /// </summary>
        bool _logging = false;

        public RetSybenorIntegrator()
        {
        }

        /// <summary>
        /// Returns a fixed display name for this action.
        /// </summary>
        public string GetName()
        {
            return "Экра";
        }

        /// <summary>
        /// Opens the editor modally and keeps the edited text only when the window sets m_result to
        /// 1. A null input is shown as "[]" but comes back as "" when the edit is not accepted.
        /// </summary>
        public string Edit(string parameters)
        {
            MainWindow wnd = new MainWindow();
            wnd.m_nameParam = parameters ?? "[]";
            wnd.ShowDialog();
            if (wnd.m_result == 1)
                parameters = wnd.m_nameParam;
            return parameters ?? "";
        }

        /// <summary>
        /// Writes the input and the result to the file log and returns the window's m_strOut, which
        /// may be null.
        /// </summary>
        public object ExecuteOld(string parameters)
        {
            _logging = true;
            _logFile = _CreateLogFile();
            _LogMessages(LogEntryType.Send, parameters ?? "null");
            
            // On the dispatcher thread ShowDialog can run directly. From any other thread the
            // window has to be created on the dispatcher, and this thread waits on an event
            // instead; waiting on the dispatcher thread itself would keep the queued work from
            // ever running.
            if (Thread.CurrentThread == Application.Current.Dispatcher.Thread)
            {
               
                WndExtApp wnd = new WndExtApp();
                wnd.paramCommand = parameters ?? "[]";
                wnd.ShowDialog();
                // The window is shown at most twice; the second window's RetryReadAV is not
                // checked.
                if (wnd.RetryReadAV)
                {
                    wnd = new WndExtApp();
                    wnd.paramCommand = parameters ?? "[]";
                    wnd.ShowDialog();
                }

               _LogMessages(LogEntryType.Return, wnd.m_strOut ?? "null");
                return wnd.m_strOut;
            }
            else
            {
                bool retryReadAV = false;
                string outResult = string.Empty;
                ManualResetEvent EventFinished = new ManualResetEvent(false);
                // BeginInvoke returns at once. The Closed handler copies the results out before
                // signalling, so they are already set when WaitOne returns.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                   
                    WndExtApp wnd = new WndExtApp();
                    wnd.paramCommand = parameters ?? "[]";
                    wnd.Closed += (sender, e) => { retryReadAV = wnd.RetryReadAV; outResult = wnd.m_strOut; EventFinished.Set(); };

                    wnd.Topmost = true;
                    wnd.Show();
                }));
                EventFinished.WaitOne();
                // Same single retry as above; the second Closed handler's retryReadAV value is not
                // acted on.
                if (retryReadAV)
                {
                    EventFinished = new ManualResetEvent(false);
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                       
                        WndExtApp wnd = new WndExtApp();
                        wnd.paramCommand = parameters ?? "[]";
                        wnd.Closed += (sender, e) => { retryReadAV = wnd.RetryReadAV; outResult = wnd.m_strOut; EventFinished.Set(); };

                        wnd.Topmost = true;
                        wnd.Show();
                    }));
                    EventFinished.WaitOne();
                }

                _LogMessages(LogEntryType.Return, outResult ?? "null");
                return outResult;
            }
        }
        /// <summary>
        /// Turns "#"-separated segments into a dictionary. Any segment starting with "devOut" makes
        /// the result just {"AV": "AV"}. Otherwise each segment is split on ';', and segments
        /// fitting neither rule below are dropped. Dictionary.Add throws on a repeated key, and
        /// parameters must not be null.
        /// </summary>
        private Dictionary<string,string> _ParseParameters(string parameters)
        {
            Dictionary<string, string> prmsCommandAndValue = new Dictionary<string, string>();

            char[] commandSeparator = { '#' };
            char[] valueSeparator = { ';' };
            var pairs = parameters.Split(commandSeparator, StringSplitOptions.RemoveEmptyEntries);
            foreach (var pair in pairs)
            {
                if (pair.StartsWith("devOut"))
                {
                    prmsCommandAndValue.Add("AV", "AV");
                    return prmsCommandAndValue;
                }
            }

                foreach (var pair in pairs)
            {
                string pairString = pair;
                var keyVal = pairString.Split(valueSeparator, StringSplitOptions.RemoveEmptyEntries);
                // Needs at least two parts; the trimmed first part is the key and the second part,
                // untrimmed, is the value. Any further parts are ignored.
                if (keyVal.Length >= 2 && keyVal[0].Trim().StartsWith("Контрольный"))
                {    
                    prmsCommandAndValue.Add(keyVal[0].Trim(), keyVal[1]);
                }
                else if (keyVal.Length == 3 && keyVal[0].Trim().StartsWith("Уставки"))
                {
                    pairString = keyVal[0].Trim().Replace("_", "\\");
                    pairString = pairString.Remove(0, 7);
                    pairString = "Регулируемые параметры" + pairString;
                    pairString = pairString + "@" + keyVal[1].Trim();
                    prmsCommandAndValue.Add(pairString, keyVal[2].Trim());
                }
            }
            return prmsCommandAndValue;
        }

        /// <summary>
        /// Logs the input through Logging, not the file log. On the worker path it can block
        /// through up to three waits: connection, command run, and the manual-switching message
        /// box.
        /// </summary>
        public object Execute(string parameters)
        {
            _logging = false;
            Logging.LogWriteLine($"Список параметров на входе модели терминала ЭКРА:\r\n{parameters}");


            if (Thread.CurrentThread == Application.Current.Dispatcher.Thread)
            {

                // On the dispatcher thread nothing is parsed or shown. The window is created if
                // needed and its current Result comes back at once, since waiting here would block
                // the dispatcher.
                if (RetSybenorWrapper.statusWindow == null)
                    RetSybenorWrapper.statusWindow = new DeviceStatusWindow();

                return RetSybenorWrapper.statusWindow.Result;
            }
            else
            {
                string outResult = string.Empty;
                ManualResetEvent EventFinished = new ManualResetEvent(false);

                bool manual = false;
                bool secondShow = false;
                bool automaticResult = false;
                string fullCommandLine = "";
                string manualCommandLine = "";
                // Parsed on the calling thread before any UI work is queued.
                Dictionary<string, string> paramsDic = _ParseParameters(parameters);
                Dictionary<string, string> paramsManualDic = null;

                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (RetSybenorWrapper.statusWindow == null)
                    {
                        RetSybenorWrapper.statusWindow = new DeviceStatusWindow();                        
                    }

                    // First start is a connection pass only. Its close reports the connection
                    // result, and secondShow asks the worker to queue the command pass afterwards.
                    if (RetSybenorWrapper.statusWindow.IsFirstStart)
                    {
                        RetSybenorWrapper.statusWindow.AutomaticClose = true;
                        // Each run's handler removes itself, so that it runs for this close only.
                        System.ComponentModel.CancelEventHandler onClosing = null;
                        onClosing = (sender, e) =>
                        {
                            RetSybenorWrapper.statusWindow.Closing -= onClosing;
                            outResult = RetSybenorWrapper.statusWindow.Result;
                            automaticResult = RetSybenorWrapper.statusWindow.IsResultOk();
                            Logging.LogWriteLine($"Результат подключения модели терминала ЭКРА: {automaticResult.ToString()}");
                            EventFinished.Set();
                        };
                        RetSybenorWrapper.statusWindow.Closing += onClosing;
                        secondShow = true;
                        Logging.LogWriteLine("Подключение модели терминала ЭКРА");
                        RetSybenorWrapper.statusWindow.Topmost = true;
                        RetSybenorWrapper.statusWindow.Show();
                        // Leaves the action so that no commands are run in this pass.
                        return;
                    }
                    else if (RetSybenorWrapper.statusWindow.IsModelReady())
                    {
                        RetSybenorWrapper.statusWindow.AutomaticClose = true;
                        // Each run's handler removes itself, so that it runs for this close only.
                        System.ComponentModel.CancelEventHandler onClosing = null;
                        onClosing = (sender, e) =>
                        {
                            RetSybenorWrapper.statusWindow.Closing -= onClosing;
                            outResult = RetSybenorWrapper.statusWindow.Result;
                            automaticResult = RetSybenorWrapper.statusWindow.IsResultOk();
                            Logging.LogWriteLine($"Результат выполнения команд моделью терминала ЭКРА: {automaticResult.ToString()}");
                            EventFinished.Set();
                        };
                        RetSybenorWrapper.statusWindow.Closing += onClosing;
                        secondShow = false;
                        RetSybenorWrapper.statusWindow.Topmost = true;
                        RetSybenorWrapper.statusWindow.Show();

                        // The window is shown before ExecuteParameters runs. Any pairs it hands
                        // back make the run manual and later appear in the message box.
                        paramsManualDic = RetSybenorWrapper.statusWindow.ExecuteParameters(paramsDic);
                        if (paramsManualDic?.Count > 0)
                            manual = true;
                        fullCommandLine = "Полный набор команд для модели терминала ЭКРА:\r\n";
                        foreach (KeyValuePair<string, string> pair in paramsDic)
                        {
                            fullCommandLine += (pair.Key + ": " + pair.Value + "\r\n");
                        }
                        Logging.LogWriteLine(fullCommandLine);
                        manualCommandLine = "Набор команд для модели терминала ЭКРА, которые будут выполнены вручную:\r\n";
                        foreach (KeyValuePair<string, string> pair in paramsManualDic)
                        {
                            manualCommandLine += (pair.Key + ": " + pair.Value + "\r\n");
                        }
                        Logging.LogWriteLine(manualCommandLine);
                    }
                    else
                    {
                        // No window is waited on here. The event is set at once and every command
                        // falls through to manual switching.
                        manual = true;
                        automaticResult = false;
                        secondShow = false;
                        EventFinished.Set();
                    }
                }));

                // The worker blocks until a Closing handler or the not-ready branch sets the
                // event.
                EventFinished.WaitOne();


                if (secondShow)
                {
                    // A fresh event, because the old one is already set. The closures capture this
                    // variable, so handlers attached after this line signal the new event.
                    EventFinished = new ManualResetEvent(false);
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Second pass after the connection window closed. If the model still isn't
                        // ready, everything goes to manual switching.
                        if (RetSybenorWrapper.statusWindow.IsModelReady())
                        {
                            RetSybenorWrapper.statusWindow.AutomaticClose = true;

                            // Each run's handler removes itself, so that it runs for this close only.
                            System.ComponentModel.CancelEventHandler onClosing = null;
                            onClosing = (sender, e) =>
                            {
                                RetSybenorWrapper.statusWindow.Closing -= onClosing;
                                outResult = RetSybenorWrapper.statusWindow.Result;
                                automaticResult = RetSybenorWrapper.statusWindow.IsResultOk();
                                Logging.LogWriteLine($"Результат выполнения команд моделью терминала ЭКРА: {automaticResult.ToString()}");
                                EventFinished.Set();
                            };
                            RetSybenorWrapper.statusWindow.Closing += onClosing;

                            RetSybenorWrapper.statusWindow.Topmost = true;
                            RetSybenorWrapper.statusWindow.Show();

                            paramsManualDic = RetSybenorWrapper.statusWindow.ExecuteParameters(paramsDic);
                            if (paramsManualDic?.Count > 0)
                                manual = true;
                            fullCommandLine = "Полный набор команд для модели терминала ЭКРА:\r\n";
                            foreach (KeyValuePair<string, string> pair in paramsDic)
                            {
                                fullCommandLine += (pair.Key + ": " + pair.Value + "\r\n");
                            }
                            Logging.LogWriteLine(fullCommandLine);
                            manualCommandLine = "Набор команд для модели терминала ЭКРА, которые будут выполнены вручную:\r\n";
                            foreach (KeyValuePair<string, string> pair in paramsManualDic)
                            {
                                manualCommandLine += (pair.Key + ": " + pair.Value + "\r\n");
                            }
                            Logging.LogWriteLine(manualCommandLine);
                        }
                        else
                        {
                            manual = true;
                            automaticResult = false;
                            EventFinished.Set();
                        }
                    }));
                    EventFinished.WaitOne();
                }

                // A failed or missing automatic result forces the manual step, even when no
                // commands were handed back.
                if (automaticResult == false)
                    manual = true;
                if (paramsManualDic?.Count > 0)
                    manual = true;
                Logging.LogWriteLine("Выполнение команд по переключению в терминале ЭКРА вручную: " + manual.ToString());
                if (manual)
                {
                    Logging.LogWriteLine("Этап ручного переключения в терминале ЭКРА");
                    if (automaticResult == false)
                    {
                        // When automation failed, every parsed command is listed, not only the
                        // ones the window handed back.
                        paramsManualDic = paramsDic;
                    }
                    string messageText = "";
                    // Each entry becomes "key:", then the value, then a blank line, e.g.
                    // "k:\r\n5\r\n\r\n".
                    foreach (KeyValuePair<string, string> pair in paramsManualDic)
                    {
                        messageText += pair.Key + ":\r\n" + pair.Value + "\r\n\r\n";
                    }
                    Logging.LogWriteLine("Текст сообщения для ручного переключения в терминале ЭКРА:\r\n" + messageText);
                    MessageBox messageBox = null;
                    string caption = "Переключения в терминале";
                    MessageBoxButton button = MessageBoxButton.OK;
                    MessageBoxImage icon = MessageBoxImage.None;
                    MessageBoxResult defaultResult = MessageBoxResult.None;
                    EventFinished = new ManualResetEvent(false);

                    // Invoke is synchronous, so the Closed handler is attached before this thread
                    // starts waiting. The box is shown non-modally so the dispatcher keeps running
                    // while the worker waits for the user to close it.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {

                        messageBox = MessageBox.Create(null, messageText, caption, button, icon, defaultResult, null);
                        messageBox.ShowInTaskbar = true;
                        messageBox.Topmost = true;

                        messageBox.Closed += (sender, e) => EventFinished.Set();

                        messageBox.Show();
                        messageBox.Activate();
                    }));
                    EventFinished.WaitOne();
                }
                // Stays empty when no window close set a result, as in the not-ready branch.
                return outResult;
            }
        }

        /// <summary>
        /// GetTempFileName creates an empty file, which is deleted at once; only its directory is
        /// used.
        /// </summary>
        string _CreateLogFile()
        {
            string file = Path.GetTempFileName();
            File.Delete(file);

            // The timestamp follows the current culture. Spaces, colons and slashes are replaced,
            // so "10:15:30" becomes "10-15-30".
            return Path.GetDirectoryName(file) + "\\" + @"results_" + DateTime.Now.ToString().Replace(' ', '_').Replace(':', '-').Replace('/','.') + ".log";
        }

        /// <summary>
        /// Does nothing unless _logging is set. Writes one line made of the time, " &gt; " for Send
        /// or " &lt; " for Return, and the strings joined by spaces.
        /// </summary>
        void _LogMessages(LogEntryType type, params string[] strings_to_log)
        {
            if (!_logging)
                return;
            string sign = string.Empty;

            switch (type)
            {
                case LogEntryType.Send:
                    sign = " > ";
                    break;
                case LogEntryType.Return:
                    sign = " < ";
                    break;
            }
            string time = DateTime.Now.ToString();
            string joined = String.Join(" ", strings_to_log);
            string resultString = time + sign + joined;

            object locker = new object();
            lock (locker)
            {
                // OpenOrCreate followed by a seek to the end makes each call append rather than
                // overwrite.
                using (var fs = new FileStream(_logFile, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    using (var sw = new StreamWriter(fs, System.Text.Encoding.Default))
                    {
                        sw.BaseStream.Seek(0, SeekOrigin.End);
                        sw.WriteLine(resultString);
                    }
                }
            }
        }

        /// <summary>
        /// Direction marker for file log lines: Send for the incoming parameters, Return for the
        /// result.
        /// </summary>
        enum LogEntryType
        {
            Send,
            Return
        }
    }
}
